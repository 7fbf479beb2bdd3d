/*
 * Moves a swimming character in two dimensions: each frame velocity is set straight from both
 * input axes, the body eases toward its facing direction and the camera is placed behind and above
 * it. Event triggers work as they do for the walking player.
 */
using UnityEngine;

public class SwimmerController : MonoBehaviour
{
    Camera mainCamera;
    Rigidbody rigidBody;
    Animator animator;
    float speed = 6;
    /// <summary>
    /// cameraDistance fixes the camera's z and cameraHeight its offset above the swimmer.
    /// </summary>
    public float cameraDistance = -6, cameraHeight = 4;
    float direction = 1;
    // Start is called before the first frame update
    void Start()
    {
        mainCamera = Camera.main;
        rigidBody = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        animator.SetBool("IsSwimming", true);
    }

    // Update is called once per frame
    void Update()
    {
        // Reset vel
        rigidBody.velocity = new Vector3(0, 0, 0);

        // Process input
        rigidBody.velocity = new Vector3(speed * Input.GetAxisRaw("Horizontal"), speed * Input.GetAxisRaw("Vertical"), 0);

        // Update direction
        if (Input.GetAxisRaw("Horizontal") != 0)
        {
            // Only nonzero input changes direction, so the swimmer keeps facing the last way it
            // moved.
            direction = Mathf.Sign(Input.GetAxisRaw("Horizontal"));
        }

        // Update rotation
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, -90 * direction + 180, 0), 10 * Time.deltaTime);

        // Update camera
        mainCamera.transform.position = new Vector3(transform.position.x - 3, transform.position.y + cameraHeight, cameraDistance);
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.tag == "Event")
        {
            coll.transform.GetChild(0).GetComponent<Light>().color = Color.green;

            coll.GetComponent<EventController>().ActivateEvent();
        }
    }
}
