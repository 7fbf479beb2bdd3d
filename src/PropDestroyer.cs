using UnityEngine;

/// <summary>
/// Removes scenery once it is more than 30 units behind the camera on x.
/// </summary>
public class PropDestroyer : MonoBehaviour
{
    Camera mainCamera;

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position.x + 30 < mainCamera.transform.position.x)
        {
            Destroy(gameObject);
        }
    }
}
