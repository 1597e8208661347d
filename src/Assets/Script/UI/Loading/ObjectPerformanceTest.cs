/*
 * Stress-spawns 1000 copies of ObjectToSpawn at random points, with x from -8.5 to 8.5 and y from
 * -5 to 4, each named after its index. It yields a frame at every index divisible by 50, giving 20
 * pauses.
 */
#region

using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

#endregion

public class ObjectPerformanceTest : MonoBehaviour
{
    public GameObject ObjectToSpawn;

    private void Start()
    {
        StartCoroutine(SpawnObjects());
    }

    private IEnumerator SpawnObjects()
    {
        for (int i = 0; i < 1000; i++)
        {
            GameObject spawnedObject = Instantiate(ObjectToSpawn, new Vector2(Random.Range(-8.5f, 8.5f), Random.Range(-5f, 4f)), Quaternion.identity);
            spawnedObject.name = i.ToString();
            if (i % 50 == 0)
            {
                yield return null;
            }
        }
    }

    private void Update()
    {
    }
}
