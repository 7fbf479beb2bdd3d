/*
 * Removes a thrown stone when it hits anything but the player, and lets its trigger release every
 * child of a Breakable object to physics.
 */
using UnityEngine;

public class DestroyStone : MonoBehaviour
{
    void OnCollisionEnter(Collision coll)
    {
        if (coll.collider.tag != "Player")
        {
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.tag == "Breakable")
        {
            for (int x = 0; x < coll.transform.childCount; x++)
            {
                coll.transform.GetChild(x).GetComponent<Rigidbody>().isKinematic = false;
            }
        }
    }
}
