/*
 * Drives a drone that patrols a loop of Passage waypoints and, in scene "Monde1", turns toward the
 * player and fires when a raycast first hits the player layer. Each frame it picks a target, turns
 * the body by yaw only and the cannon fully toward it, then either moves or fires. Movement
 * follows the cannon's forward axis, so the drone reaches a waypoint only as the cannon turns
 * toward it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IA_Drone : MonoBehaviour      
{

    public GameObject[] Passage;
    RaycastHit hit;
    /// <summary>
    /// Index of the current waypoint. It is shared by Update, RotateDrone and MoovDrone, and is
    /// wrapped to 0 at the start of the next Update after it passes the end.
    /// </summary>
    int i;

    [SerializeField] GameObject TF_Player;
    [SerializeField] Transform RotationShoot;
    [SerializeField] Transform RShoot;
    [SerializeField] Transform LShoot;
    [SerializeField] GameObject Munition;
    [SerializeField] float speedDrone = 20f; //Vitesse de la moovement du drone en unité / 90
    [SerializeField] float distanceDetection = 10f; //Distance a laquelle le drone detecte le joueur unité / 90
    Vector3 direction = Vector3.zero;
    Vector3 targetChemin = Vector3.zero;
    GameObject munition;
    /// <summary>
    /// Counts down only on frames where Shoot runs, that is while the player is seen, so losing
    /// sight pauses the reload.
    /// </summary>
    float waitShoot = 2f; //Time.delta entre chaque tir
    bool ShootAltern = true; //Tir altern entre droite et gauche

    // Start is called before the first frame update
    void Start()
    {
        if (TF_Player == null)
        {
            // Falls back to the camera object by name when nothing is assigned in the inspector.
            TF_Player = GameObject.Find("CenterEyeAnchor");
        }
        for (int i = 0; i < Passage.Length; i++)
        {
            // Waypoint markers are hidden at runtime, so each Passage object needs a MeshRenderer.
            Passage[i].GetComponent<MeshRenderer>().enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        direction = Vector3.Normalize(TF_Player.transform.position - transform.position);

        if (i >= Passage.Length)
        {
            i = 0;
        }

        if (SceneManager.GetActiveScene().name == "Monde1")
        {
            // The mask includes layers 9 and 12, and the first hit decides. A layer-12 object in
            // front of the player blocks the drone's sight, and the drone keeps patrolling.
            if (Physics.Raycast(RotationShoot.position, direction, out hit, distanceDetection, 1 << 9 | 1 << 12)) //Layers 9 et 12
            {
                if (hit.collider.gameObject.layer == 9) //Layer : Player(9)
                {
                    RotateDrone(TF_Player);
                    Shoot();
                }
                else
                {
                    RotateDrone(Passage[i]);
                    MoovDrone();
                }
            }
            else
            {
                RotateDrone(Passage[i]);
                MoovDrone();
            }
        }
        else
        {
            RotateDrone(Passage[i]);
            MoovDrone();
        }
    }

    void RotateDrone(GameObject go)
    {
        targetChemin.Set(go.transform.position.x, go.transform.position.y, go.transform.position.z);
        RotateTowards(targetChemin);
        RotateCannonTowards(targetChemin);
    }

    void MoovDrone()
    {
        // Within 1 unit the drone stops moving for that frame and advances to the next waypoint.
        if (Vector3.Distance(transform.position, Passage[i].transform.position) > 1f)
        {
            // Moves along the cannon's forward direction, so the speed is speedDrone units per
            // second in that direction.
            transform.position += RotationShoot.forward *  speedDrone * Time.deltaTime;
        }
        else
        {
            i++;
        }
    }

    void Shoot()
    {
        if (waitShoot <= 0f)
        {
            // Fire alternates between the right and left muzzles. Each shot flips ShootAltern.
            if (ShootAltern)
            {
                munition = Instantiate(Munition, RShoot.position, Quaternion.identity);
                ShootAltern = false;
            }
            else
            {
                munition = Instantiate(Munition, LShoot.position, Quaternion.identity);
                ShootAltern = true;
            }
            // Launch speed is scaled by this frame's deltaTime, for example 500 × 0.02 = 10 units
            // per second at 50 frames per second.
            munition.GetComponent<Rigidbody>().velocity = RotationShoot.forward * 500f * Time.deltaTime;
            munition.GetComponent<BulletScript>().shooter = transform;
            waitShoot = 2f;
        }
        else
        {
            waitShoot = waitShoot - Time.deltaTime;
        }
    }

    void RotateTowards(Vector3 target)
    {
        Vector3 direction = target - transform.position;
        // Zeroing y keeps the body level, so it only yaws, while the cannon below also pitches.
        direction.y = 0;
        direction = direction.normalized;
        Quaternion rotation = Quaternion.LookRotation(direction);
        // The blend factor is 5 × deltaTime, clamped to 1. At 0.02 s per frame the body turns 10%
        // of the remaining angle each frame.
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Mathf.Clamp(Time.deltaTime * 5, 0, 1));
    }

    void RotateCannonTowards(Vector3 target) //Rotation du canon du drone
    {
        Vector3 direction = target - RotationShoot.position;
        direction = direction.normalized;
        Quaternion rotation = Quaternion.LookRotation(direction);
        RotationShoot.rotation = Quaternion.Slerp(RotationShoot.rotation, rotation, Mathf.Clamp(Time.deltaTime * 5, 0, 1));
    }

    void OnDrawGizmos() //Dessiner le parcours du drone
    {
        if (Passage.Length > 1)
        {
            // Draws one arrow from each waypoint to the next, then a closing arrow from the last
            // waypoint back to the first, matching the index wrap in Update.
            for (int i = 0; i < Passage.Length - 1; i++)
            {
                Vector3 dir = Passage[i+1].transform.position - Passage[i].transform.position;
                Color yellow = new Color(255, 255, 0);
                CustomGizmos.ForGizmo(Passage[i].transform.position, dir, yellow, 0.8f, 15f);
            }
            Vector3 dir2 = Passage[0].transform.position - Passage[Passage.Length - 1].transform.position;
            CustomGizmos.ForGizmo(Passage[Passage.Length - 1].transform.position, dir2 , 0.8f, 15f);
        }
    }
}
