/*
 * Runs a charged beam attack for a unit with a rotating top section. InitState stops the agent,
 * fires the aiming and charging triggers and builds three timers. UpdateState first ticks the
 * warmup timer while tilting TopAngle up. Once RayWarmed sets RayWarmedUp, it ticks the duration
 * and hit timers, tilts back and calls DoRay every frame. LateUpdateState writes TopAngle into the
 * top section after animation. RayDone removes the beam, returns to StateMoveInt and passes
 * TopAngle to StateMoveHeavy, which in turn passes its angle in through SetTopAngle when it
 * switches here.
 */
using UnityEngine;
using UnityEngine.AI;

public class StateRay : State
{
    #region Variables
    StateMachineAI stateMachineAI;

    #region Serialized Variables
    /// <summary>
    /// Range is only drawn as a gizmo; the beam raycast uses its own 300-unit limit.
    /// </summary>
    [SerializeField] private float Range = 75f, LockingTime= 5f, ChargingTime = 1f, RayDuration = 3f, RayWarmup = 2f, TotalRotation = 45f;
    [SerializeField] private int StateMoveInt;
    [SerializeField] private LayerMask RayCollision;
    [SerializeField] private Transform ShootTransform;
    [SerializeField] private GameObject Beam;
    #endregion

    #region Public Variables
    public GameObject TopSection;
    #endregion

    #region Other Variables
    private float TopAngle;
    private GameObject InstBeam;
    private bool IsLocked;
    private Vector3 PlayerPosition;
    /// <summary>
    /// HitPlayer limits damage: CanHitPlr re-arms CanHitPlayer each time the timer fires.
    /// </summary>
    private Timer RayWarmupTimer, RayDurationTimer, HitPlayer;
    private bool RayWarmedUp, CanHitPlayer;
    #endregion

    #endregion

    public override void InitState()
    {
        stateMachineAI = StateMachineRef as StateMachineAI;
        stateMachineAI.AIAgent.isStopped = true;
        stateMachineAI.Anim.SetFloat("Velocity", 0);
        stateMachineAI.Anim.SetBool("IsRotating", false);
        stateMachineAI.Anim.SetTrigger("IsAiming");
        stateMachineAI.Anim.SetTrigger("IsCharging");

        RayWarmupTimer = new Timer(RayWarmup);
        RayWarmupTimer.OnEvent = RayWarmed;
        RayWarmupTimer.SetEnabled(true);
        RayDurationTimer = new Timer(RayDuration);
        RayDurationTimer.OnEvent = RayDone;
        RayDurationTimer.SetEnabled(true);
        HitPlayer = new Timer(0.1f);
        HitPlayer.OnEvent = CanHitPlr;
        HitPlayer.SetEnabled(true);

        // Cleared on every entry so each attack starts with the warmup phase.
        IsLocked = false;
        RayWarmedUp = false;
    }

    public override void UpdateState()
    {
        if (RayWarmedUp == false)
        {
            RayWarmupTimer.Update();
            // Warmup tilts at half the sweep rate: with TotalRotation 45 and RayWarmup 2, that is
            // 11.25 degrees per second, or 22.5 in total if the timer fires at 2 s.
            TopAngle += (TotalRotation / RayWarmup) / 2f * Time.deltaTime;
        }
        else
        {
            RayDurationTimer.Update();
            HitPlayer.Update();
            // The firing phase sweeps back the full TotalRotation: 45 / 3 gives 15 degrees per
            // second, so after 3 s the top ends 22.5 degrees below where warmup began.
            TopAngle -= (TotalRotation / RayDuration) * Time.deltaTime;
            DoRay();
        }
    }

    public override void LateUpdateState()
    {
        RotateTop();
    }

    private void DoRay()
    {
        // The beam is created on the first firing frame, parented to ShootTransform and turned 180
        // degrees about its up axis.
        if (InstBeam == null)
        {
            InstBeam = Instantiate(Beam, ShootTransform.position, Quaternion.identity, ShootTransform);
            InstBeam.transform.localPosition = Vector3.zero;
            InstBeam.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
        }
        RaycastHit hit;
        Ray ray = new Ray(ShootTransform.position, ShootTransform.forward);
        // hit.point only has meaning when hasHit is true, so the no-hit branch replaces length and
        // end with a fixed 200 units straight ahead.
        var hasHit = Physics.Raycast(ray, out hit, 300, RayCollision,QueryTriggerInteraction.Ignore);
        var toHit = (hit.point - ShootTransform.position);
        var length = toHit.magnitude;
        var end = hit.point;
        if (!hasHit)
        {
            length = 200;
            end = ShootTransform.position + ShootTransform.forward * length;
        }
        else
        {
            // Looks for Player on the root of the hit collider, so any child collider of the
            // player counts as a hit.
            Player player = hit.transform.root.GetComponent<Player>();
            if (player && CanHitPlayer)
            {
                // Deals 25 damage, then none until HitPlayer has run 0.1 s again.
                DetectBulletCollide.DamagePlayer(25);
                CanHitPlayer = false;
                HitPlayer.ResetTime();
            }
        }
        var cyl1 = InstBeam.transform.Find("Cyl1");
        var cyl2 = InstBeam.transform.Find("Cyl2");
        // Each cylinder's Y scale is a quarter of the beam length, and both are placed at the end
        // point.
        cyl1.localScale = new Vector3(0.15f, length * 0.25f, 0.15f);
        cyl2.localScale = new Vector3(0.3f, length * 0.25f, 0.3f);
        cyl1.position = end;
        cyl2.position = end;
    }

    private void RayWarmed()
    {
        RayWarmupTimer.ResetTime();
        RayWarmedUp = true;

        stateMachineAI.Anim.SetTrigger("Raying");
    }
    private void RayDone()
    {
        // Resets the timer so the next attack's firing phase starts from zero.
        RayDurationTimer.ResetTime();
        RayWarmedUp = false;
        stateMachineAI.SetState(StateMoveInt);
        // Passes the current tilt to StateMoveHeavy so its top section carries on from the same
        // angle.
        gameObject.GetComponent<StateMoveHeavy>().SetTopAngle(TopAngle);
        stateMachineAI.Anim.SetTrigger("Rayed");
        Destroy(InstBeam);
    }

    private void RotateTop()
    {
        TopSection.transform.rotation = Quaternion.AngleAxis(-90, Vector3.forward) * Quaternion.AngleAxis(90 - TopAngle, Vector3.right);
    }

    private void CanHitPlr()
    {
        CanHitPlayer = true;
    }

    public override void QuitState()
    {
        // Leaves the agent stopped; StateMoveHeavy's RotateFirst releases it once the unit faces
        // its destination.
        stateMachineAI.AIAgent.isStopped = true;
    }

    public void SetTopAngle(float Angle)
    {
        TopAngle = Angle;
    }
    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, Range);
    }
}
