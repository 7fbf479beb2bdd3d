/*
 * Snapshots one object's position, Rigidbody velocities and kinematic flag, and Collider enabled
 * state so CheckpointController can put them back on reload. Missing components are skipped on
 * both sides, and their saved fields stay at zero or false.
 */
using UnityEngine;

public class PhysicsObjectCheckpoint
{
    Vector3 position;
    Vector3 velocity, angularVelocity;
    bool isKinematic;
    bool colliderEnabled;

    public PhysicsObjectCheckpoint(GameObject obj)
    {
        // Position is stored whether or not the object has physics components.
        position = obj.transform.position;
        Rigidbody rb = obj.GetComponent<Rigidbody>();
        if (rb != null)
        {
            velocity = rb.velocity;
            angularVelocity = rb.angularVelocity;
            isKinematic = rb.isKinematic;
        }
        Collider col = obj.GetComponent<Collider>();
        if (col != null) {
            colliderEnabled = obj.GetComponent<Collider>().enabled;
        }
    }

    public void LoadCheckpoint(GameObject obj)
    {
        Collider col = obj.GetComponent<Collider>();
        if (col != null)
        {
            obj.GetComponent<Collider>().enabled = colliderEnabled;
        }
        Rigidbody rb = obj.GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.velocity = velocity;
            rb.angularVelocity = angularVelocity;
            rb.isKinematic = isKinematic;
        }
        obj.transform.position = position;
    }
}
