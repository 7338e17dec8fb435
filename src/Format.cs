/*
 * Spawns one of the first three prefabs, at random and turned 90 degrees about x. It uses
 * spawnOnStart on Start or Create, and respawnPoint when an Armik collider enters this trigger.
 */
using UnityEngine;

public class Format : MonoBehaviour
{
    public GameObject[] prefabs;
    public Transform respawnPoint;
    public Transform spawnOnStart;
    private int rand;
    // Start is called before the first frame update
    void Start()
    {
        Create();
    }

    public void Create()
    {
        // The int overload excludes 3, so the index is 0, 1 or 2.
        rand = Random.Range(0, 3);

        Instantiate(prefabs[rand], spawnOnStart.position, Quaternion.Euler(new Vector3(90, 0, 0)));
    }

    void OnTriggerEnter(Collider plat)
    {
        rand = Random.Range(0, 3);
        if (plat.gameObject.tag == "Armik")
        {

            Instantiate(prefabs[rand], respawnPoint.position, Quaternion.Euler(new Vector3(90, 0, 0)));

        }

    }
}
