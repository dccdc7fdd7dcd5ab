using UnityEngine;

/*
 This is a simple flag that when the current camera detects it, it will rotate to look at it.
 */

public class CameraTarget : MonoBehaviour
{
}
