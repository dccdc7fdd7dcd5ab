/*
 * Rigidbody and Vector3 extensions that either stop all motion or take another vector's height.
 */
using UnityEngine;

public static class BFBFUtils
{
    public static void Freeze(this Rigidbody rigidbody, bool SetKinematic = false) {
        rigidbody.linearVelocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        // Kinematic can be switched on here, but never off.
        rigidbody.isKinematic = rigidbody.isKinematic || SetKinematic;
    }

    public static Vector3 WithHeightOf(this Vector3 vector, Vector3 other) {
        return new Vector3(vector.x, other.y, vector.z);
    }
}
