using UnityEngine;

public class PlatformMover : MonoBehaviour
{
    float origx;

    // Start is called before the first frame update
    void Start()
    {
        origx = transform.position.x;
    }

    // Update is called once per frame
    void Update()
    {
        // Sways 1.5 units either side of the starting x; Sin(5t) gives one full swing about every
        // 1.26 seconds.
        transform.position = new Vector3(Mathf.Sin(Time.time * 5) * 1.5f + origx, transform.position.y, transform.position.z);
    }
}
