/*
 * Draws scene gizmos for four lens distance thresholds around an anchor, as flat rings lifted
 * slightly off the ground, as wire spheres, or both. Each enabled lens goes through DrawLens,
 * which sets that lens's colour and then calls the ring or sphere routines. These routines trace
 * circles as chains of short line segments. The sphere is either the built-in wire sphere or a
 * denser mesh of latitude, longitude and axis circles. GetDistance exposes the same thresholds to
 * other code.
 */
using UnityEngine;

[ExecuteAlways]
[DisallowMultipleComponent]
public class LensDistanceVisualizer : MonoBehaviour
{
    [Header("Anchor")]
    [Tooltip("If null, uses this transform position.")]
    public Transform playerSpawn;

    [Header("Visibility Toggles")]
    public bool showKit = true;
    public bool showTelephoto = true;
    public bool showUltraTele = true;
    public bool showSuperTelephoto = true;

    [Header("Distances (meters)")]
    [Min(0f)] public float kitMinDistance = 0f;
    [Min(0f)] public float telephotoMinDistance = 10f;
    [Min(0f)] public float ultraTeleMinDistance = 20f;
    [Min(0f)] public float superTelephotoMinDistance = 35f;

    [Header("Draw Mode")]
    [Tooltip("Draw true 3D distance spheres (wire spheres).")]
    public bool drawWireSpheres = false;

    [Tooltip("Draw XZ rings (recommended for spline placement).")]
    public bool drawGroundRings = true;

    [Tooltip("Only draw when selected.")]
    public bool onlyWhenSelected = false;

    [Tooltip("Draw labels in Scene view.")]
    public bool drawLabels = true;

    [Header("Ring Rendering")]
    [Range(16, 256)] public int ringSegments = 96;


    [Header("Dense Sphere Wireframe")]
    public bool drawDenseSphere = true;

    [Range(2, 24)] public int sphereLatitudeRings = 8;
    [Range(2, 24)] public int sphereLongitudeRings = 10;

    [Tooltip("Y offset for ground rings so they don't z-fight the floor.")]
    public float ringHeightOffset = 0.02f;

    [Header("Label Rendering")]
    public float labelHeight = 0.25f;
    public Vector3 labelOffset = new Vector3(0f, 0, 0f);

    /// <summary>
    /// Falls back to this object's own position when no spawn point is set.
    /// </summary>
    private Vector3 AnchorPos => playerSpawn != null ? playerSpawn.position : transform.position;

    /// <summary>
    /// Skipped when drawing is restricted to selection.
    /// </summary>
    private void OnDrawGizmos() {
        if (onlyWhenSelected) return;
        DrawAll();
    }

    private void OnDrawGizmosSelected() {
        DrawAll();
    }

    private void DrawAll() {
        if (onlyWhenSelected && !IsSelectedInEditor()) return;

        Vector3 anchor = AnchorPos;

        if (showKit) DrawLens(anchor, LensType.Kit, kitMinDistance);
        if (showTelephoto) DrawLens(anchor, LensType.Telephoto, telephotoMinDistance);
        if (showUltraTele) DrawLens(anchor, LensType.UltraTele, ultraTeleMinDistance);
        if (showSuperTelephoto) DrawLens(anchor, LensType.SuperTelephoto, superTelephotoMinDistance);
    }

    private void DrawLens(Vector3 anchor, LensType lens, float radius) {
        // A zero or negative radius skips every lens except Kit, whose default minimum is 0; even
        // then the ring and dense-sphere routines draw nothing at that radius.
        if (radius <= 0f && lens != LensType.Kit) return;

        // The colour is set first because every later Gizmos call for this lens uses it.
        Gizmos.color = GetLensColor(lens);

        if (drawWireSpheres) {

            if (drawDenseSphere) {
                DrawWireSphereDense(anchor, radius, ringSegments, sphereLatitudeRings, sphereLongitudeRings);
            } else {
                Gizmos.DrawWireSphere(anchor, radius);
            }
        }

        if (drawGroundRings)
            DrawRingXZ(anchor + Vector3.up * ringHeightOffset, radius, ringSegments);

    }

    /// <summary>
    /// Each lens gets a distinct colour at 0.9 alpha, and unknown values fall back to opaque white.
    /// </summary>
    private static Color GetLensColor(LensType lens) {
        switch (lens) {

            case LensType.Kit:
                return new Color(1f, 1f, 1f, 0.9f);

            case LensType.Telephoto:
                return new Color(0.2f, 0.9f, 1f, 0.9f);

            case LensType.UltraTele:
                return new Color(1f, 0.85f, 0.2f, 0.9f);

            case LensType.SuperTelephoto:
                return new Color(1f, 0.35f, 0.35f, 0.9f);

            default:
                return Color.white;

        }
    }

    private static void DrawRingXZ(Vector3 center, float radius, int segments) {
        if (radius <= 0f) return;

        // This is the angle per segment; at the default 96 segments it is 2π/96, about 3.75°.
        float step = (Mathf.PI * 2f) / Mathf.Max(segments, 3);

        // Drawing starts at angle zero on the +X side, and the loop ends at 2π so the last line
        // closes back onto this point.
        Vector3 prev = center + new Vector3(Mathf.Cos(0f), 0f, Mathf.Sin(0f)) * radius;

        for (int i = 1; i <= segments; i++) {

            float a = i * step;
            Vector3 next = center + new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a)) * radius;

            Gizmos.DrawLine(prev, next);
            prev = next;
        }
    }

    private bool IsSelectedInEditor() {
        return false;
    }

    // Optional: call this from other scripts to query distance
    public float GetDistance(LensType lens) {
        return lens switch
        {
            LensType.Kit => kitMinDistance,
            LensType.Telephoto => telephotoMinDistance,
            LensType.UltraTele => ultraTeleMinDistance,
            LensType.SuperTelephoto => superTelephotoMinDistance,
            _ => 0f
        };
    }

    /// <summary>
    /// Builds the dense look from three groups of circles: horizontal latitude rings stacked
    /// between the poles, vertical meridians rotated around Y, and fixed great circles in the axis
    /// planes.
    /// </summary>
    private static void DrawWireSphereDense(Vector3 center, float radius, int segments, int latRings, int lonRings) {
        if (radius <= 0f) return;

        // Increase effective arc resolution explicitly
        segments = Mathf.Max(segments, 24);

        // Ring counts are kept within 2..64 before they set the loop lengths.
        latRings = Mathf.Clamp(latRings, 2, 64);
        lonRings = Mathf.Clamp(lonRings, 2, 64);

        // Latitude rings: circles parallel to XZ plane at different heights
        // Excludes the exact poles (poles are just points because radius becomes 0)
        for (int i = 1; i < latRings; i++) {
            // With latRings at 8, i runs from 1 to 7, t from 1/8 to 7/8 and theta from −67.5° to
            // +67.5°; at i = 4, theta is 0 and the ring is the full-radius equator.
            float t = (float)i / latRings; // 0..1
            float theta = Mathf.Lerp(-Mathf.PI * 0.5f, Mathf.PI * 0.5f, t); // -90..+90 degrees
            float y = Mathf.Sin(theta) * radius;
            // The ring radius shrinks with the cosine so each circle lies on the sphere: at theta
            // 60° it is half the sphere radius, at a height of about 0.87 radius.
            float rr = Mathf.Cos(theta) * radius;

            Vector3 c = center + Vector3.up * y;
            DrawRing(c, Vector3.right, Vector3.forward, rr, segments);
        }

        // Longitude rings: circles spanning pole-to-pole (using rotated axes)
        for (int i = 0; i < lonRings; i++) {
            // With lonRings at 10, the meridian planes step by 36° around Y.
            float a = (i / (float)lonRings) * Mathf.PI * 2f;
            Vector3 axis = new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a)); // meridian plane rotates around Y
            // Pairing a horizontal axis with up gives a vertical great circle through both poles.
            DrawRing(center, axis.normalized, Vector3.up, radius, segments);
        }

        // Optional: draw a key meridian explicitly to anchor the dense look (especially if lonRings is small)
        DrawRing(center, Vector3.right, Vector3.forward, radius, segments); // equator-ish around Y
        // These fixed great circles in the XY and ZY planes are drawn on top of the rotated
        // meridians.
        DrawRing(center, Vector3.right, Vector3.up, radius, segments); // side meridian
        DrawRing(center, Vector3.forward, Vector3.up, radius, segments);
    }

    /// <summary>
    /// Traces center + (A·cos + B·sin)·radius; the axes are normalised here, and only perpendicular
    /// axes give a true circle rather than an ellipse.
    /// </summary>
    private static void DrawRing(Vector3 center, Vector3 axisA, Vector3 axisB, float radius, int segments) {
        if (radius <= 0f) return;

        axisA = axisA.normalized;
        axisB = axisB.normalized;

        float step = (Mathf.PI * 2f) / Mathf.Max(segments, 3);

        Vector3 prev = center + (axisA * Mathf.Cos(0f) + axisB * Mathf.Sin(0f)) * radius;

        for (int i = 1; i <= segments; i++) {
            float a = i * step;
            Vector3 next = center + (axisA * Mathf.Cos(a) + axisB * Mathf.Sin(a)) * radius;
            Gizmos.DrawLine(prev, next);
            prev = next;
        }
    }
}
