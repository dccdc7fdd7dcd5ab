/*
 * Each frame while followTarget is on, turns this object to face the CameraTarget found once in
 * Start, passing it through WithHeightOf with its own position when keepHeight is set.
 */
using UnityEngine;

public class CameraRetarget : MonoBehaviour
{
    private CameraTarget target;
    public bool followTarget = true;
    public bool keepHeight = true;

    void Start()
    {
        if (!target)
            target = FindFirstObjectByType<CameraTarget>();
    }

    // Update is called once per frame
    void Update()
    {
        if (target && followTarget)
            if (keepHeight)
                transform.LookAt(target.transform.position.WithHeightOf(transform.position));
            else
                transform.LookAt(target.transform.position);
    }
    
    public void SetEnabled(bool value)
    {
        this.followTarget = value;
    }
}
