/*
 * Every two seconds spawns a random prop from the array 80 units to the right, at a random height
 * from 5 to 30 and depth 14.
 */
using System.Collections;
using UnityEngine;

public class PropSpawner : MonoBehaviour
{
    public GameObject[] props;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Spawn());
    }

    IEnumerator Spawn()
    {
        while (true)
        {
            GameObject newObject = Instantiate(props[Random.Range(0, props.Length)]);

            newObject.transform.position = new Vector3(transform.position.x + 80, Random.Range(5f, 30f), 14);

            yield return new WaitForSeconds(2);
        }
    }
}
