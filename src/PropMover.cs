using UnityEngine;

public class PropMover : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Moves 10 units per second along its own local negative x.
        transform.Translate(-10 * Time.deltaTime, 0, 0);
    }

}
