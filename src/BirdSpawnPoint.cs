/*
 * Holds spline groups for a spawn point; Start and Update are empty.
 */
using Fusion;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;


public class BirdSpawnPoint : MonoBehaviour
{
    public SplineGroup[] SplineGroups;
    


    void Start()
    {
    }

    void Update()
    {
    }
}
