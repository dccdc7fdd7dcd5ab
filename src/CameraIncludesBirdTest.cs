/*
 * Each frame tests which birds the camera can see and writes debug scores for them. A bird passes
 * when a ray toward its position is not blocked by another collider and its collider bounds touch
 * the view frustum; EvaluateBird then reports visible border points, how directly it faces the
 * camera, and its distance from screen centre.
 */
using TMPro;
using UnityEngine;

public class CameraIncludesBirdTest : MonoBehaviour
{
    public GameObject yesObject;
    public GameObject noObject;

    public Bird[] birds;
    public Camera cam;
    public TextMeshProUGUI bird1dist;
    public TextMeshProUGUI bird2dist;
    public TextMeshProUGUI bird1dot;
    public TextMeshProUGUI bird2dot;
    public TextMeshProUGUI bird1points;
    public TextMeshProUGUI bird2points;

    private void Update()
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
        for (int i = 0; i < birds.Length; i++)
        {
            var bird = birds[i];
            //visual check
            RaycastHit hit;
            Vector3 rayDir = bird.transform.position - cam.transform.position;
            float distance = rayDir.magnitude;
            // A ray that hits nothing within the distance does not skip the bird; only a hit on
            // another object does.
            if (Physics.Raycast(cam.transform.position, rayDir.normalized, out hit, distance))
            {
                Debug.DrawLine(cam.transform.position, hit.point, Color.red);
                if (hit.collider.gameObject != bird.gameObject)
                {
                    continue;
                }
            }

            //frustum check
            if (GeometryUtility.TestPlanesAABB(planes, bird.GetComponent<Collider>().bounds))
            {
                //we can see it              
                EvaluateBird(bird, i);
            }
        }
    }

    public void EvaluateBird(Bird bird, int index)
    {
        int pointCount = bird.BorderPoints.Length;
        int goodPointCount = 0;
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
        foreach (var p in bird.BorderPoints)
        {
            // A zero-size box turns the frustum test into a point-inside-view test.
            Bounds pointBounds = new Bounds(p.position, Vector3.zero);
            if (GeometryUtility.TestPlanesAABB(planes, pointBounds))
            {
                RaycastHit hit;
                Vector3 rayDir = p.position - cam.transform.position;
                float distance = rayDir.magnitude;
                // Counted only if the first collider the ray meets is the bird's own.
                if (Physics.Raycast(cam.transform.position, rayDir.normalized, out hit, distance))
                {
                    if (hit.collider.gameObject == bird.gameObject)
                    {
                        goodPointCount++;
                    }
                }
            }
        }
        // Index 0 writes to the bird1 fields and every other index to the bird2 fields.
        if (index == 0)
        {
            bird1points.text = goodPointCount + "/" + pointCount;
        }
        else
        {
            bird2points.text = goodPointCount + "/" + pointCount;
        }
        //check angle for the bird
        Vector3 camDir = cam.transform.forward;
        camDir.Scale(new Vector3(1, 0, 1));
        camDir.Normalize();
        Vector3 otherDir = bird.ForwardDirection;
        otherDir.Scale(new Vector3(1, 0, 1));
        otherDir.Normalize();
        // Both directions are flattened to the horizontal plane and negated, so a bird facing
        // straight at the camera scores 1 and one facing away scores -1.
        var facing = -Vector3.Dot(camDir, otherDir);
        if (index == 0)
        {
            bird1dot.text = "" + facing;
        }
        else
        {
            bird2dot.text = "" + facing;
        }
        //centered point around the eye
        var viewportPoint = cam.WorldToViewportPoint(bird.transform.position);
        var center = new Vector3(0.5f, 0.5f, 0);
        // The Vector2 conversion drops viewport depth; 0 means screen centre and about 0.71 a
        // corner.
        var distancePoints = Vector2.Distance(viewportPoint, center);
        if (index == 0)
        {
            bird1dist.text = "" + distancePoints;
        }
        else
        {
            bird2dist.text = "" + distancePoints;
        }
    }
}
