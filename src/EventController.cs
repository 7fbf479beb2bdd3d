/*
 * Runs the action chosen in the inspector when the player or swimmer triggers it: enabling the
 * Tsunami's downward motion, or loading build scene 3.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EventController : MonoBehaviour
{
    public enum CustomEventType {StartTsunami, Stage2};
    public CustomEventType customEventType;

    public void ActivateEvent()
    {
        switch (customEventType)
        {
            case CustomEventType.StartTsunami:
                GameObject.FindGameObjectWithTag("Tsunami").GetComponent<TsunamiController>().enabled = true;
                break;
            case CustomEventType.Stage2:
				SceneManager.LoadScene(3);
				break;
        }
    }
}
