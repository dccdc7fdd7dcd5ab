/*
 * Marks a spawn point and exposes its world position and forward direction.
 */
using UnityEngine;

public class PlayerSpawnerTarget : MonoBehaviour
{
    public Texture2D gizmoTexture;
    public Vector3 Position => transform.position;
    public Vector3 Rotation => transform.forward;
}
