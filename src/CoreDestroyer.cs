/*
 * Marks the boss's weak point: a child light turns on once the player's x reaches it, and a hit
 * from a Rock-tagged collider stops the parent BossController, freezes player movement and
 * throwing, turns the light white and drops the remaining pieces.
 */
using UnityEngine;

public class CoreDestroyer : MonoBehaviour
{
    GameObject player;
    bool lightOn;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {
        if (player.transform.position.x >= transform.position.x && !lightOn)
        {
            lightOn = true;
            transform.GetChild(0).GetComponent<Light>().enabled = true;
        }
    }

    void OnCollisionEnter(Collision coll)
    {
        if (coll.collider.tag == "Rock")
        {
            transform.parent.GetComponent<BossController>().StopAttacking();
            player.GetComponent<PlayerController>().enabled = false;
            player.GetComponent<SlingshotController>().enabled = false;

            transform.GetChild(0).GetComponent<Light>().color = Color.white;

            // Starts at 1 because child 0 holds the light.
            for (int x = 1; x < transform.childCount; x++)
            {
                transform.GetChild(x).GetComponent<Rigidbody>().isKinematic = false;
            }
        }
    }
}
