/*
 * Charges while Interact is held and throws a stone on release, unless the player is drowning.
 */
using UnityEngine;

public class SlingshotController : MonoBehaviour
{
    PlayerController playerController;
    Animator animator;
    public GameObject stone;
    public float charge;

    // Start is called before the first frame update
    void Start()
    {
        playerController = GetComponent<PlayerController>();
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!playerController.drown)
        {
            if (Input.GetButton("Interact"))
            {
                // Charge grows 30 per second up to 20, so full power takes about 0.67 seconds.
                charge = Mathf.Min(20, charge + 30 * Time.deltaTime);
                animator.SetBool("IsThrowing", true);
            }

            if (Input.GetButtonUp("Interact"))
            {
                GameObject newStone = Instantiate(stone);

                // The factor maps the player's yaw to a facing sign: 90 gives 1 and 270 gives -1,
                // so the stone appears 0.75 units ahead and 1 up.
                newStone.transform.position = transform.position + ((-1f / 90f) * transform.rotation.eulerAngles.y + 2) * new Vector3(0.75f, 0, 0) + new Vector3(0, 1f, 0);
                newStone.GetComponent<Rigidbody>().AddForce(((-1f / 90f) * transform.rotation.eulerAngles.y + 2) * charge, charge, 0, ForceMode.Impulse);

                charge = 0;
                animator.SetBool("IsThrowing", false);
            }
        }
    }
}
