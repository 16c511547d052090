/*
 * Each Shoot casts CountDisperted randomly spread rays from the muzzle and applies hits to
 * enemies, drones and hit reactors. Start builds one LineRenderer per pellet on children of the
 * third child, so pellet i always draws on line i.
 */
using System.Collections.Generic;
using UnityEngine;

public class Shotgun : FireWeapons {
    const float MaxDispersion = 2;
    const float MaxCountDisperted = 10;

    /// <summary>
    /// Each axis of a pellet's offset falls in [-Dispersion/2, Dispersion/2].
    /// </summary>
    [SerializeField]
    [Range (0.1f, MaxDispersion)]
    float Dispersion;

    [SerializeField]
    [Range (1, MaxCountDisperted)]
    int CountDisperted;

    [SerializeField]
    Material lineRendMat;

    List<LineRenderer> lineList;

    /// <summary>
    /// Needs the third child to have at least CountDisperted children.
    /// </summary>
    private void Start()
    {
        takablestate = TakableState.NotTaken;
        Transform multiPos = transform.GetChild(2);
        lineList = new List<LineRenderer>();
        for (int i = 0; i < CountDisperted; i++)
        {
            LineRenderer line = multiPos.GetChild(i).gameObject.AddComponent(typeof(LineRenderer)) as LineRenderer;
            line.material = lineRendMat;
            line.startWidth = 0.01f;
            line.endWidth = 0.01f;
            lineList.Add(line);
        }
    }

    protected override void Shoot() {
        // Vibrates the holding controller at frequency 0.75 and amplitude 0.5.
        OVRInput.SetControllerVibration(0.75f, 0.5f, takenBy);
        ResetVibrationTimer();
        for (int i = 0; i < CountDisperted; i++) {
            RaycastHit _hit;
            // With Dispersion 1, up to ±0.5 per axis is added to the forward vector, and the Ray
            // constructor normalizes the sum.
            Ray _ray = new Ray(canonHole.transform.position, canonHole.transform.forward + new Vector3(
                        Random.Range(-Dispersion, Dispersion) / 2,
                        Random.Range(-Dispersion, Dispersion) / 2,
                        Random.Range(-Dispersion, Dispersion) / 2
                    ));
            // Only layers 10 and 12 are tested, triggers are ignored, and the range is 5000 units.
            // Every hit counts as a shot; a layer 12 hit also counts as missed.
            if (Physics.Raycast (_ray, out _hit, 5000f, (1 << 10) | (1 << 12), QueryTriggerInteraction.Ignore)) {
                fx.Shoot (_ray, _hit, lineList[i]);
                GlobalController.Shots++;
                // The enemy is looked up on the hit root, the drone and reactor only on the hit
                // transform itself; if both an enemy and a drone are found, only the enemy takes
                // damage.
                StateMachineAI enemy = _hit.transform.root.GetComponent<StateMachineAI> ();
                Vie_Drone drone = _hit.transform.GetComponent<Vie_Drone> ();
                OnColliderEnnemi onCol = _hit.transform.GetComponent<OnColliderEnnemi> ();
                if (_hit.transform.gameObject.layer == 10) {
                    Impact.Instance.CreateImpactOnEnemy (_hit);
                } else {
                    Impact.Instance.CreateImpact(_hit);
                    GlobalController.MissedShots++;
                }

                if (onCol)
                    onCol.Hit (_hit.point, _ray.direction, 40f);

                if (enemy)
                    enemy.TakeDamage ((int) DamageDeal);
                else if (drone)
                    drone.TakeDamage ((int) DamageDeal, _ray.direction * 40f);
            } else
                fx.Shoot (_ray, lineList[i]);
        }

        // The trigger and the single particle fire once per shot, not once per pellet.
        if (anim)
            anim.SetTrigger ("Shot");
        if (ps)
            ps.Emit (1);
    }

    protected override float DamageDeal {
        get {
            return Damage;
        }
        set {
            Damage = value;
        }
    }
}
