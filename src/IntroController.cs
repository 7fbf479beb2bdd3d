using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Loads scene 1 once the orthographic size has dropped to 7 or less; something else must
        // shrink it.
        if (GetComponent<Camera>().orthographicSize <= 7)
        {
            SceneManager.LoadScene(1);
        }
    }
}
