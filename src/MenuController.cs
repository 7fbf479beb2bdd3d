using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Jump") || Input.GetButtonDown("Interact"))
        {
            // Starting from the menu clears any double jump carried over from an earlier run.
            PlayerPrefs.SetInt("doublejump", 0);
            SceneManager.LoadScene(4);
        }

        // GetKey fires every frame while held, so holding Escape is enough.
        if (Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
