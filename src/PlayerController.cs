/*
 * Controls the platforming player: FixedUpdate sets horizontal velocity and eases the camera's
 * height and depth, while Update handles jumps, facing and the camera's x. Tagged collisions track
 * ground and wall contact and trigger drowning, level exit or tsunami escape; triggers save
 * checkpoints, fire events and grant the double jump. While drown is set, input here and in
 * SlingshotController stops until Die restores the checkpoint three seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    Camera mainCamera;
	CheckpointController checkpointController;
    GameObject boss;
    Rigidbody rigidBody;
    Animator animator;
    bool grounded;
    public bool drown;
    public bool doubleJumpOptained;
    /// <summary>
    /// doubleJump is the one air jump left, refilled from doubleJumpOptained on every ground
    /// contact; backOnWall is true while touching a Wall-tagged collider.
    /// </summary>
    bool doubleJump, backOnWall;
	
	float speed = 6;
	float jumpForce = 18;
	float direction = 1;
    public float cameraDistance = -6, cameraHeight = 4;

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = Camera.main;
		checkpointController = mainCamera.GetComponent<CheckpointController>();
        rigidBody = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        boss = GameObject.FindGameObjectWithTag("Boss");

        if (PlayerPrefs.GetInt("doublejump", 0) == 1)
        {
            doubleJumpOptained = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!drown)
        {
            if (grounded && Input.GetButtonDown("Jump"))
            {
                // Zeroing vertical speed first gives every jump the same height, even while
                // falling.
                rigidBody.velocity = new Vector3(rigidBody.velocity.x, 0, 0);
                rigidBody.AddForce(0, jumpForce, 0, ForceMode.Impulse);
                animator.SetBool("IsJumping", true);
            }

            // Requiring !grounded means one press can't fire both jumps in the same frame while
            // standing.
            if (!grounded && doubleJump && Input.GetButtonDown("Jump"))
            {
                doubleJump = false;
                rigidBody.velocity = new Vector3(rigidBody.velocity.x, 0, 0);
                rigidBody.AddForce(0, jumpForce, 0, ForceMode.Impulse);
                animator.SetBool("IsJumping", true);
            }

            // direction 1 gives yaw 90 and -1 gives yaw 270; the Lerp turns toward it over several
            // frames.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, -90 * direction + 180, 0), 10 * Time.deltaTime);

            if (boss != null)
            {
                if (transform.position.x > boss.transform.position.x - 20)
                {
                    // Within 20 units of the boss the camera pulls back as the player climbs: at y
                    // 5 it eases toward z -12.
                    cameraDistance = Mathf.Lerp(cameraDistance, -7 - transform.position.y, 2 * Time.deltaTime);
                }
            }

            mainCamera.transform.position = new Vector3(transform.position.x - 3, mainCamera.transform.position.y, cameraDistance);

            if (transform.position.y < -10)
            {
                drown = true;
                StartCoroutine(Die());
            }
        }
    }

    void FixedUpdate()
    {
        if (!drown)
        {
            // Horizontal speed is set, not added, so releasing input stops the player at once, and
            // z is pinned to 0.
            if (Input.GetAxisRaw("Horizontal") != 0)
            {
                direction = Mathf.Sign(Input.GetAxisRaw("Horizontal"));
                rigidBody.velocity = new Vector3(speed * Input.GetAxisRaw("Horizontal"), rigidBody.velocity.y, 0);
                animator.SetBool("IsRunning", true);
            }
            else
            {
                rigidBody.velocity = new Vector3(0, rigidBody.velocity.y, 0);
                animator.SetBool("IsRunning", false);
            }

            mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, new Vector3(mainCamera.transform.position.x, transform.position.y + cameraHeight, cameraDistance), speed * Time.deltaTime);
        }
    }

    void OnCollisionEnter(Collision coll)
    {
        if (coll.collider.tag == "Ground")
        {
            grounded = true;
            doubleJump = doubleJumpOptained;
            animator.SetBool("IsJumping", false);
        }

        if (coll.collider.tag == "Water" && !drown)
        {
            // Water before x 390 drowns; past it the level ends, the double jump is stored in the
            // prefs and the next build scene loads.
            if (transform.position.x < 390)
            {
                drown = true;
                StartCoroutine(Die());
            } else
            {
                PlayerPrefs.SetInt("doublejump", 1);
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
                
            }
        }

        if (coll.collider.tag == "Wall")
        {
            backOnWall = true;
        }

        if (coll.collider.tag == "Tsunami" && !drown)
        {
            // Touching a wall disables the wave's MeshCollider so it passes through; otherwise the
            // wave drowns the player.
            if (backOnWall)
            {
                coll.collider.GetComponent<MeshCollider>().enabled = false;
            } else
            {
                drown = true;
                StartCoroutine(Die());
            }
        }
    }

    void OnCollisionStay(Collision coll)
    {
        // Repeating this every contact frame keeps grounded true if leaving another ground piece's
        // collider cleared it.
        if (coll.collider.tag == "Ground")
        {
            grounded = true;
            doubleJump = doubleJumpOptained;
        }

        if (coll.collider.tag == "Wall")
        {
            backOnWall = true;
        }
    }

    void OnCollisionExit(Collision coll)
    {
        if (coll.collider.tag == "Ground")
        {
            grounded = false;
        }

        if (coll.collider.tag == "Wall")
        {
            backOnWall = false;
        }
    }

	void OnTriggerEnter(Collider coll)
	{
		if (coll.tag == "Checkpoint" && !drown)
		{
            coll.transform.GetChild(0).GetComponent<Light>().color = Color.green;
			// Saves a spot one unit above the checkpoint plus the current double-jump state, so a
			// reload restores both.
			checkpointController.SetCheckpoint(coll.transform.position + new Vector3(0, 1, 0), doubleJumpOptained);
        }

		if (coll.tag == "Event")
		{
            coll.transform.GetChild(0).GetComponent<Light>().color = Color.green;

            coll.GetComponent<EventController>().ActivateEvent();
		}

		if (coll.tag == "PowerUp")
		{
            coll.transform.GetChild(0).GetComponent<Light>().color = Color.green;

            doubleJumpOptained = true;
            PlayerPrefs.SetInt("doublejump", 0);
        }
	}

    IEnumerator Die()
    {
        animator.SetBool("IsRunning", false);
        animator.SetBool("IsJumping", false);
        animator.SetBool("IsSinking", true);

        rigidBody.velocity = new Vector3(0, rigidBody.velocity.y, 0);
        yield return new WaitForSeconds(3);

        // drown clears before LoadCheckpoint so input resumes as the player reappears at the
        // checkpoint.
        drown = false;
        rigidBody.velocity = new Vector3(0, 0, 0);
        checkpointController.LoadCheckpoint();

        animator.SetBool("IsSinking", false);
    }
}
