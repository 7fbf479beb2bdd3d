/*
 * Drives the boss: it yaws to face the player and, once the player's x passes its own, starts a
 * looping attack that throws a heart every five seconds. StopAttacking halts that loop and reloads
 * build scene 0 two seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BossController : MonoBehaviour
{
    GameObject player;
    Animator animator;
    public GameObject heart;
    public IEnumerator attack;
    bool isAttacking;
    float attackCooldown = 3;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        animator = GetComponent<Animator>();

        // The single stored enumerator lets StopAttacking stop the same instance that Update
        // started.
        attack = Attack();
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(player.transform);
        // Keeps only the yaw from LookAt so the boss never tilts toward a player above or below
        // it.
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);

        // isAttacking is never cleared, so the attack loop starts at most once.
        if (player.transform.position.x > transform.position.x && !isAttacking)
        {
            isAttacking = true;
            StartCoroutine(attack);
        }
    }

    public void StopAttacking()
    {
        StopCoroutine(attack);
        StartCoroutine(EndGame());
    }

    IEnumerator Attack()
    {
        while (true)
        {
            animator.SetBool("IsAttacking", true);

            yield return new WaitForSeconds(1);

            GameObject newHeart = Instantiate(heart);
            newHeart.transform.parent = transform;
            // Parenting makes this offset follow the boss's rotation; unparenting then leaves the
            // heart at that spot in world space.
            newHeart.transform.localPosition = new Vector3(0f, 11, 2.5f);
            newHeart.transform.parent = null;

            for (int x = 0; x < newHeart.transform.childCount; x++)
            {
                newHeart.transform.GetChild(x).GetComponent<Rigidbody>().AddForce((player.transform.position.x - transform.position.x), Mathf.Abs(transform.position.y - player.transform.position.y) * 2, -Mathf.Abs(transform.position.z - player.transform.position.z), ForceMode.Impulse);
            }

            yield return new WaitForSeconds(1);

            animator.SetBool("IsAttacking", false);

            yield return new WaitForSeconds(attackCooldown);
        }
    }

    IEnumerator EndGame()
    {
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene(0);
    }
}
