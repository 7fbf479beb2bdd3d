using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveController : MonoBehaviour
{
    Mesh mesh;
    MeshCollider meshCollider;
    GameObject player;
    /// <summary>
    /// W is in degrees per second and is converted below. k scales each vertex's local x into
    /// phase.
    /// </summary>
    float A = 0.5f, W = Mathf.PI * 100, k = 10;
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        mesh = GetComponent<MeshFilter>().mesh;
        meshCollider = GetComponent<MeshCollider>();
        StartCoroutine(Wave());
    }

    IEnumerator Wave()
    {
        while (true)
        {
            // Follows the player on x; because x is also part of the phase, the wave pattern stays
            // fixed in world space as the player moves.
            transform.position = new Vector3(player.transform.position.x, transform.position.y, transform.position.z);
            Vector3[] newVerts = mesh.vertices;
            for (int i = 0; i < newVerts.Length; i++)
            {
                // Heights are rebuilt from each vertex's x every time, so the amplitude never
                // accumulates between updates.
                newVerts[i] = new Vector3(newVerts[i].x, (A * Mathf.Sin(Mathf.Deg2Rad * W * Time.time + (newVerts[i].x * k) + transform.position.x)), newVerts[i].z);
            }
            // The MeshCollider keeps its original shape because it is never reassigned.
            mesh.vertices = newVerts;
            yield return new WaitForSeconds(0.01f);
        }
    }
}
