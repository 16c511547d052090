using UnityEngine;

/// <summary>
/// Placed in the scene for a zone; when the player reaches that zone's checkpoint its enemies are
/// instantiated at its place.
/// </summary>
public class EnemySpawner : MonoBehaviour
{
    [SerializeField]
    int Zone;

    [SerializeField]
    GameObject[] Enemies;

    public static void ActivateAllSpawners(int zone)
    {
        foreach (EnemySpawner spawner in FindObjectsOfType<EnemySpawner>())
        {
            if (spawner.Zone == zone)
            {
                spawner.Spawn();
            }
        }
    }

    void Spawn()
    {
        foreach (GameObject enemy in Enemies)
        {
            Instantiate(enemy, transform.position, transform.rotation);
        }
    }
}
