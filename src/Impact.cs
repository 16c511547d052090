using UnityEngine;

/// <summary>
/// The scene's impact effects: one is put where a shot lands, facing along the surface normal.
/// </summary>
public class Impact : MonoBehaviour
{
    public static Impact Instance;

    [SerializeField]
    GameObject ImpactPrefab;

    [SerializeField]
    GameObject ImpactEnemyPrefab;

    [SerializeField]
    float LifeTime = 1.0f;

    void Awake()
    {
        Instance = this;
    }

    public void CreateImpact(RaycastHit hit)
    {
        Create(ImpactPrefab, hit);
    }

    public void CreateImpactOnEnemy(RaycastHit hit)
    {
        Create(ImpactEnemyPrefab, hit);
    }

    void Create(GameObject prefab, RaycastHit hit)
    {
        GameObject impact = Instantiate(prefab, hit.point, Quaternion.LookRotation(hit.normal));
        Destroy(impact, LifeTime);
    }
}
