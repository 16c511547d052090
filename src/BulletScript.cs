using UnityEngine;

/// <summary>
/// Enemy bullet: destroyed when it hits something, or after LifeTime seconds.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class BulletScript : MonoBehaviour
{
    public Transform shooter;
    public float InitialVelocity;

    [SerializeField]
    float LifeTime = 5.0f;

    void Start()
    {
        Destroy(gameObject, LifeTime);
    }

    void OnCollisionEnter(Collision collision)
    {
        Destroy(gameObject);
    }
}
