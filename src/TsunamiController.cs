using UnityEngine;

public class TsunamiController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Moves 5 units per second down its local y; the world direction depends on the object's
        // rotation.
        transform.Translate(0, -5 * Time.deltaTime, 0);
    }
}
