/*
 * Firing state for a heavy AI. On entry it stops the agent and starts aiming, then tracks the
 * player for LockingTime. After that it freezes the aim point and, once ChargingTime has also
 * passed, fires one Bullet along the frozen direction. It then switches to the state at
 * StateMoveInt and hands over the current turret angle. Every LateUpdate it swings the turret top
 * toward the aim point, adding at most 45 degrees per second to TopAngle. StateMachineRef must be
 * a StateMachineAI.
 */
using UnityEngine;

public class StateShootHeavy : State
{
	StateMachineAI stateMachineAI;

    [SerializeField]
    float Range = 75;

    [SerializeField]
    private int StateMoveInt;

    [SerializeField]
    Transform ShootTransform;

    [SerializeField]
    private float LockingTime = 5.0f;

    [SerializeField]
    private float ChargingTime = 1.0f;

    [SerializeField]
    private GameObject Bullet;

    private float TopAngle = 0.0f;

    public GameObject TopSection;

    private Timer LockingTimer;
    private Timer ChargingTimer;

    private bool IsLocked = false;

    private Vector3 PlayerPosition;
    private Vector3 TargetDirection;

    public override void InitState()
    {
        // For any other machine type the cast gives null, and the next line would then throw.
        this.stateMachineAI = this.StateMachineRef as StateMachineAI;
        stateMachineAI.AIAgent.isStopped = true;
        stateMachineAI.Anim.SetFloat("Velocity", 0.0f);
        stateMachineAI.Anim.SetBool("IsRotating", false);
        stateMachineAI.Anim.SetTrigger("IsAiming");

        // Both timers are rebuilt on each entry from the current LockingTime and ChargingTime.
        LockingTimer = new Timer(LockingTime);
        LockingTimer.OnEvent = TargetLocked;
        LockingTimer.SetEnabled(true);

        ChargingTimer = new Timer(ChargingTime);
        ChargingTimer.OnEvent = Shoot;
        ChargingTimer.SetEnabled(true);

        IsLocked = false;
    }

    public override void UpdateState()
    {
        LockingTimer.Update();
        // Charging advances only after the lock.
        if (IsLocked)
            ChargingTimer.Update();
    }

    public override void LateUpdateState()
    {
        // Position and direction are sampled only until the lock, so the shot goes where the
        // player was at lock time, not at firing time.
        if (!IsLocked)
        {
            PlayerPosition = Player.PlayerTransform.position;
            TargetDirection = (Player.PlayerTransform.position - (ShootTransform.position + ShootTransform.forward * .5f)).normalized;
        }

        RotateTop(PlayerPosition);
    }

    private void TargetLocked()
    {
        LockingTimer.ResetTime();
        IsLocked = true;
        stateMachineAI.Anim.SetTrigger("IsCharging");
    }

    private void Shoot()
    {
        ChargingTimer.ResetTime();
        stateMachineAI.Anim.SetTrigger("Fired");
        // The bullet spawns half a unit ahead of ShootTransform, the same point TargetDirection
        // was measured from, and travels at 80 units per second.
        GameObject Temp = GameObject.Instantiate(Bullet, ShootTransform.position + ShootTransform.forward * .5f, Quaternion.identity);
        Rigidbody rb = Temp.GetComponent<Rigidbody>();
        BulletScript bScript = Temp.GetComponent<BulletScript>();
        bScript.shooter = this.transform;

        rb.velocity = TargetDirection * 80.0f;

        // SetState runs QuitState here and the move state's InitState before TopAngle is handed
        // over.
        stateMachineAI.SetState(StateMoveInt);
        GetComponent<StateMoveHeavy>().SetTopAngle(TopAngle);
    }

    void RotateTop(Vector3 Target)
    {
        // The rotation is rebuilt from TopAngle each frame, so TopAngle alone holds the turret's
        // heading.
        TopSection.transform.rotation = Quaternion.AngleAxis(-90, Vector3.forward) * Quaternion.AngleAxis(90 - TopAngle, Vector3.right);

        Vector3 toTarget = Target - TopSection.transform.position;
        toTarget.y = 0;
        toTarget.Normalize();

        //Calculate angle rotate difference
        float angle = -12.5f; //aim offset
        Vector3 currentTopUp = (Quaternion.AngleAxis(angle, Vector3.up)) * TopSection.transform.up;
        Vector3 currentTopFwd = (Quaternion.AngleAxis(angle, Vector3.up)) * TopSection.transform.forward;

        // This is the angle between the flattened target direction and the top's up axis after the
        // -12.5 degree offset. Acos gives 0 to 180, and a NaN from rounding is treated as 0.
        float toIdentity = Mathf.Clamp((Mathf.Acos(Vector3.Dot(toTarget, currentTopUp)) * Mathf.Rad2Deg), 0, 360);
        if (float.IsNaN(toIdentity))
            toIdentity = 0;

        float offFace = Vector3.Dot(toTarget, currentTopFwd);

        float RotSpeed = 45.0f;
        float RotAmount = RotSpeed * Time.deltaTime;
        // The step is capped at the remaining angle. For example, at 60 fps the step is 0.75
        // degrees, so with 0.5 left it turns 0.5. The sign of offFace then picks the turning
        // direction.
        if (RotAmount > toIdentity) RotAmount = toIdentity;

        RotAmount *= offFace >= 0 ? -1 : 1;
        TopAngle += RotAmount;
    }

    public override void QuitState()
    {
        stateMachineAI.AIAgent.isStopped = true;
    }

    public void SetTopAngle(float Angle)
    {
        TopAngle = Angle;
    }

    #region gizmos
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, Range);
    }
    #endregion
}
