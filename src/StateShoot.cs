/*
 * Fires bullets at the player while the player stays in weapon range and in sight. InitState sets
 * the shot interval from the weapon's firerate and connects ShootTimer to Shoot. Each UpdateState
 * turns the unit toward the player, ticks the timer and returns to StateMoveInt once the player is
 * out of range. Shoot also returns to StateMoveInt when the view is blocked; otherwise it spawns a
 * bullet with random spread and emits muzzle particles.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class StateShoot : State
{
    #region Variables
    StateMachineAI stateMachineAI;

    #region Serialized Variables
    [SerializeField] private GameObject Bullet;
    [SerializeField] private int StateMoveInt;
    #endregion

    #region Private Variables
    private Vector3 LookingDirection;
    private float Weaponrange;
    #endregion

    private Timer ShootTimer = new Timer(1);
    #endregion

    public override void InitState()
    {
        stateMachineAI = StateMachineRef as StateMachineAI;
        stateMachineAI.Anim.SetFloat("Velocity", 1);
        stateMachineAI.Anim.SetBool("IsAiming", true);
        float firerate = stateMachineAI.EquippedWeaponScript.firerate;
        Weaponrange = stateMachineAI.EquippedWeaponScript.WeaponRange;
        // The interval works out to 60 / firerate: firerate 600 gives 0.1, and firerate 60 gives
        // 1.
        ShootTimer.SetMaxTime(1 / (firerate / 60f));
        ShootTimer.OnEvent = Shoot;
        ShootTimer.SetEnabled(true);
    }

    public override void UpdateState()
    {
        stateMachineAI.RotateTowards(Player.PlayerTransform);
        ShootTimer.Update();
        // The range check comes after the timer tick, so a shot can still fire on the frame the
        // player leaves range.
        if ((Player.PlayerTransform.position-transform.position).sqrMagnitude > Weaponrange * Weaponrange)
        {
            stateMachineAI.SetState(StateMoveInt);
        }
    }

    public override void LateUpdateState()
    {
    
        
    }

    private void Shoot()
    {
        // True means the line to the player is clear; false sends the unit back to moving without
        // firing.
        var playerObstructed = stateMachineAI.IsNotObstructed(Player.PlayerTransform.root.gameObject);
        if (playerObstructed == false )
        {
            stateMachineAI.SetState(StateMoveInt);
            return; //Get out before anything happens
        }
        var Inaccuracy = stateMachineAI.EquippedWeaponScript.InnacuracyAngle;
        var BulletSpeed = stateMachineAI.EquippedWeaponScript.BulletVelocity;
        // Aims from the head at the player, then adds a random tilt about the unit's right axis
        // and, below, a random turn about its up axis, each within plus or minus InnacuracyAngle
        // degrees.
        Vector3 dir = Quaternion.AngleAxis(UnityEngine.Random.Range(-Inaccuracy, Inaccuracy), transform.right) * (Player.PlayerTransform.position - (transform.position + stateMachineAI.HeadOffset)).normalized;
        dir = Quaternion.AngleAxis(UnityEngine.Random.Range(-Inaccuracy, Inaccuracy), transform.up) * dir;
        // Spawned half a unit ahead of the weapon, along the unit's facing.
        GameObject go = Instantiate(Bullet, stateMachineAI.InstantiatedEquippedWeapon.transform.position + transform.forward * 0.5f, Quaternion.LookRotation(dir));
        Rigidbody rb = go.GetComponent<Rigidbody>();
        rb.velocity = dir * BulletSpeed;
        BulletScript BScript = go.GetComponent<BulletScript>();
        // BulletScript is given the shooter and the launch speed, and the rigidbody's velocity is
        // also set directly above.
        BScript.shooter = transform;
        BScript.InitialVelocity = BulletSpeed;
        stateMachineAI.Anim.SetTrigger("Shoot");
        // Expects children named PS and ShootBeg on the weapon; per shot, PS emits 1 particle and
        // ShootBeg emits 5.
        var ps = stateMachineAI.InstantiatedEquippedWeapon.transform.Find("PS").GetComponent<ParticleSystem>();
        var ps1 = stateMachineAI.InstantiatedEquippedWeapon.transform.Find("ShootBeg").GetComponent<ParticleSystem>();
        if (ps)
        {
            ps.Emit(1);
        }
        if (ps1)
        {
            ps1.Emit(5);
        }
    }

    public override void QuitState()
    {
        // Clears the aiming pose and lets the agent move again after the stop applied when
        // switching here.
        stateMachineAI.AIAgent.isStopped = false;
        stateMachineAI.Anim.SetBool("IsAiming", false);
    }
}
