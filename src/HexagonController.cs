using UnityEngine;

/// <summary>
/// HUD object that holds the hit markers; each hit adds a DamagedTriangle under it.
/// </summary>
public class HexagonController : MonoBehaviour
{
    static HexagonController Instance;

    // Kept inactive, so the copy is enabled only once it knows its shooter.
    [SerializeField]
    DamagedTriangle DamagedTrianglePrefab;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The marker places itself from the shooter in DamagedTriangle.OnEnable.
    /// </summary>
    public static void DamagedFrom(Vector2 direction, Transform shooter)
    {
        DamagedTriangle marker = Instantiate(Instance.DamagedTrianglePrefab, Instance.transform);
        marker.FromShooter = shooter;
        marker.gameObject.SetActive(true);
    }
}
