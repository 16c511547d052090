/*
 * Picks a random animator "Path" each frame until "Drop" is set, and destroys the ship through a
 * Timer that only advances while destroyable is true.
 */
using UnityEngine;

public class Anim_SpaceShip : MonoBehaviour
{
    Animator animator;
    int i;
    public bool destroyable;
    Timer DestroyTimer;
    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();

        DestroyTimer = new Timer(15.0f);
        DestroyTimer.OnEvent = DestroySpaceship;
        DestroyTimer.SetEnabled(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (!animator.GetBool("Drop"))
        {
            // Random.Range with int bounds excludes the upper value, so Path is 0, 1 or 2.
            i = UnityEngine.Random.Range(0, 3);
            animator.SetInteger("Path", i);
        }

        if (destroyable)
        {
            // The timer advances only on frames where destroyable is true, so time spent
            // undestroyable does not count toward the 15-unit delay.
            DestroyTimer.Update();
        }
    }

    void DestroySpaceship()
    {
        Object.Destroy(gameObject);
    }
}
