/*
 * Empty marker; GameplayBird finds it in the mesh to locate the head.
 */
using UnityEngine;

public class HeadMarker : MonoBehaviour
{
}
