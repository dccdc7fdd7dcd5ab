/*
 * A camera mod placed on the camera itself, which attaches at Start if a HandheldCamera sits on
 * the same object.
 */
using UnityEngine;

public abstract class CameraBehaviourMod: CameraMod
{
    protected void Start()
    {
        if(transform.TryGetComponent<HandheldCamera>(out cameraRef))
           OnAttach(cameraRef);
    }
}
