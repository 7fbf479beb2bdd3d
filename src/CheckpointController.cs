using UnityEngine;

/// <summary>
/// Lives on the main camera, because PlayerController looks it up there, and restores the player,
/// the camera and the listed objects on respawn.
/// </summary>
public class CheckpointController : MonoBehaviour
{
    GameObject player;
    PlayerController playerController;
	public Vector3 savedPosition;
    public GameObject[] gameObjectsToCheck;
    PhysicsObjectCheckpoint[] physicsObjectCheckpoint;
	bool doubleJumpOptained;
    
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
		// Must match gameObjectsToCheck in length; every index is filled by the SetCheckpoint call
		// below.
		physicsObjectCheckpoint = new PhysicsObjectCheckpoint[gameObjectsToCheck.Length];
		playerController = player.GetComponent<PlayerController>();
		// The player's Start may not have run yet, so a double jump carried over in the prefs is read
		// here as PlayerController reads it.
		SetCheckpoint(player.transform.position, playerController.doubleJumpOptained || PlayerPrefs.GetInt("doublejump", 0) == 1);
    }

    public void LoadCheckpoint()
    {
        player.transform.position = savedPosition;
		// Mirrors the camera offset PlayerController uses: 3 units behind on x, cameraHeight
		// above, and cameraDistance as the z position.
		transform.position = new Vector3(savedPosition.x - 3, savedPosition.y + playerController.cameraHeight, playerController.cameraDistance);
		playerController.doubleJumpOptained = doubleJumpOptained;
        for (int x = 0; x < gameObjectsToCheck.Length; x++)
        {
			physicsObjectCheckpoint[x].LoadCheckpoint(gameObjectsToCheck[x]);
			if (gameObjectsToCheck[x].tag == "Tsunami")
			{
				// The tsunami was rewound with the other objects, so it is stopped again until its
				// start event fires.
				gameObjectsToCheck[x].GetComponent<TsunamiController>().enabled = false;
			}
        }
    }

    /// <summary>
    /// Snapshots every listed object at this moment, so objects that moved before the checkpoint
    /// respawn at their moved state.
    /// </summary>
    public void SetCheckpoint(Vector3 pos, bool doubleJump)
    {
        savedPosition = pos;
		doubleJumpOptained = doubleJump;
        for (int x = 0; x < gameObjectsToCheck.Length; x++)
        {
            physicsObjectCheckpoint[x] = new PhysicsObjectCheckpoint(gameObjectsToCheck[x]);
        }
    }
}
