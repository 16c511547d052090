/*
 * Tracks a drone's hit points. Each hit is reported to UIMultiplier. The first hit that brings
 * them to zero or below also reports a kill, stops IA_Drone and drops the body with the hit's
 * impulse.
 */
using UnityEngine;

/// <summary>
/// Vie du drone : à 0 il meurt une seule fois, tombe et disparaît après DestroyDelay secondes.
/// </summary>
public class Vie_Drone : MonoBehaviour
{
    [SerializeField]
    int HP = 10;

    [SerializeField]
    float DestroyDelay = 5.0f;

    bool dead;

    public void TakeDamage(int damage)
    {
        // With a zero force, the dying drone simply falls.
        TakeDamage(damage, Vector3.zero);
    }

    public void TakeDamage(int damage, Vector3 force)
    {
        HP -= damage;
        UIMultiplier.Instance.updatePlayerShoot(damage);
        if (HP <= 0 && !dead)
        {
            HP = 0;
            dead = true;
            UIMultiplier.Instance.updatePlayerKills();
            GetComponent<IA_Drone>().enabled = false;

            Rigidbody body = GetComponent<Rigidbody>();
            body.isKinematic = false;
            body.useGravity = true;
            body.AddForce(force, ForceMode.Impulse);
            Destroy(gameObject, DestroyDelay);
        }
    }
}
