using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Heavy unit. It roams randomly around SpawnPosition and turns its body before it walks. Its
/// turret tracks the player, and it attacks after staying aligned and in view for LockingTime.
/// </summary>
public class StateMoveHeavy : State
{
    #region Variables

    #region Movement Variables
    StateMachineAI stateMachineAI;
    [SerializeField] private float AgentSpeed = 4f;
    [SerializeField] private float LockingTime;
    [SerializeField] private float MaxMoveDistance = 5f;
    [SerializeField] private float MinNewDestDistance = 5f;
    #endregion

    #region Serialized Variables
    [SerializeField] private int StateShootInt;
    [SerializeField] private int StateRayInt;
    #endregion

    #region Public Variables
    public GameObject TopSection;
    public Vector3 TargetDestination, SpawnPosition = new Vector3();
    #endregion

    #region Private Variables
    private float TopAngle;
    private NavMeshPath ActualPath;
    private Vector3 dv1, dv2;
    #endregion

    #region Other Variables
    private Timer LockingTargetTimer, TargetInViewTimer;
    private bool IsTargetInView = false, IsAligned = false;
    #endregion
    #endregion

    public override void InitState()
    {
        stateMachineAI = StateMachineRef as StateMachineAI;
        stateMachineAI.AIAgent.speed = AgentSpeed;
        TargetDestination = gameObject.transform.position;

        // Timers are created here because LockingTime is only known once serialized values are
        // loaded.
        LockingTargetTimer = new Timer(LockingTime);
        LockingTargetTimer.OnEvent = TargetLocked;
        LockingTargetTimer.SetEnabled(true);
        TargetInViewTimer = new Timer(0.25f);
        TargetInViewTimer.OnEvent = TargetInView;
        TargetInViewTimer.SetEnabled(true);
        // Starts with an empty path object instead of null.
        ActualPath = new NavMeshPath(); //Fucntions as a null check so it doesnt stand still when there's no path
    }

    public override void UpdateState()
    {
        stateMachineAI.Anim.SetFloat("Velocity", stateMachineAI.AIAgent.velocity.magnitude);
        // On arrival, with stopping distance squared plus 1 as tolerance, it picks a new roam
        // point and snaps it to a reachable path end.
        if ((GetPosOnNavmesh(transform.position) - TargetDestination).sqrMagnitude <= stateMachineAI.AIAgent.stoppingDistance * stateMachineAI.AIAgent.stoppingDistance + 1f) //Reaches TR (UP)
        {
            RandomDestination();
            TargetDestination = UpdateDestination(TargetDestination, 0);
        }
        RotateFirst();
        TargetInViewTimer.Update();
        // The lock timer only advances while the target is in view. TargetInView resets it
        // whenever view or alignment is lost.
        if (IsTargetInView)
        {
            LockingTargetTimer.Update();
        }
    }

    public override void LateUpdateState()
    {
        // With no line of sight, the turret turns back to the body's forward direction.
        if (stateMachineAI.IsNotObstructed(Player.PlayerTransform.root.gameObject))
        {
            RotateTop(Player.PlayerTransform.position);
        }
        else
        {
            RotateTop(transform.position + transform.forward);
        }
    }

    public override void QuitState()
    {
        stateMachineAI.AIAgent.isStopped = false;
    }

    private void TargetInView()
    {
        if (IsAligned && stateMachineAI.IsNotObstructed(Player.PlayerTransform.root.gameObject)) //Player visible and perpendicular with target
        {
            IsTargetInView = true;
        }
        else
        {
            IsTargetInView = false;
            LockingTargetTimer.ResetTime();
        }
    }

    /// <summary>
    /// Hands the current turret angle to the chosen attack state, so the turret doesn't jump when
    /// the state changes.
    /// </summary>
    private void TargetLocked()
    {
        if (UnityEngine.Random.Range(0, 2) == 0) //RNG
        {
            stateMachineAI.SetState(StateShootInt);
            gameObject.GetComponent<StateShootHeavy>().SetTopAngle(TopAngle);
        }
        else
        {
            stateMachineAI.SetState(StateRayInt);
            gameObject.GetComponent<StateRay>().SetTopAngle(TopAngle);
        }
    }

    /// <summary>
    /// Returns the final path corner. Partial paths retry from their last corner, with at most 5
    /// retries. An invalid path has no corners: it returns the unit's own point on the navmesh, so
    /// the next frame picks another roam point.
    /// </summary>
    public Vector3 UpdateDestination(Vector3 pos, int Iteration)
    {
        NavMeshPath path = new NavMeshPath();
        NavMeshHit hit;
        NavMesh.SamplePosition(pos, out hit, 150.0f, ~0);
        stateMachineAI.AIAgent.CalculatePath(hit.position, path);
        if (Iteration >= 5) //JUST IN CASE
        {
            return path.corners[path.corners.Length - 1];
        }
        if (path.status == NavMeshPathStatus.PathPartial) // path sucks
        {
            return UpdateDestination(path.corners[path.corners.Length - 1], Iteration + 1); //recalculate and do some sort of recursion because partial paths fucking suck
        }
        if (path.status == NavMeshPathStatus.PathInvalid) // did not find a path
        {
            return GetPosOnNavmesh(transform.position);
        }
        ActualPath = path;
        stateMachineAI.AIAgent.SetPath(ActualPath);
        return path.corners[path.corners.Length - 1];
    }

    private Vector3 GetPosOnNavmesh(Vector3 Pos)
    {
        NavMeshHit hit;
        // The area mask is 1, only the first area, while the other lookups use all areas (~0).
        NavMesh.SamplePosition(Pos, out hit, 100f, 1);
        return hit.position;
    }

    /// <summary>
    /// Keeps drawing until the point lies at least MinNewDestDistance from the current target. If
    /// MaxMoveDistance is too small for that to be possible, this loop never ends.
    /// </summary>
    private void RandomDestination()
    {
        var destination = SpawnPosition + Quaternion.AngleAxis(UnityEngine.Random.Range(-360, 360), Vector3.up) * new Vector3(UnityEngine.Random.Range(0, MaxMoveDistance), 0, 0);
        while ((destination - TargetDestination).sqrMagnitude < MinNewDestDistance * MinNewDestDistance)
        {
            destination = SpawnPosition + Quaternion.AngleAxis(UnityEngine.Random.Range(-360, 360), Vector3.up) * new Vector3(UnityEngine.Random.Range(0, MaxMoveDistance), 0, 0);
        }
        TargetDestination = destination;
    }

    /// <summary>
    /// The body stops and turns on the spot while it faces more than 1 degree away from its
    /// destination. Only after that does it walk.
    /// </summary>
    private void RotateFirst()
    {
        Vector3 DirToMove = (TargetDestination - transform.position).normalized;
        Vector3 CurrentFw = transform.forward;
        Vector3 CurrentSd = transform.right;
        // Sign comes from the right vector, so a positive value means the destination lies to the
        // right.
        float Angle = Mathf.Acos(Vector3.Dot(DirToMove, CurrentFw)) * Mathf.Rad2Deg;
        float Sign = Vector3.Dot(DirToMove, CurrentSd);
        if (Angle > 1) // if is angled and not finished rotating
        {
            stateMachineAI.AIAgent.isStopped = true;
            Rotate(Angle, Sign);
        }
        else
        {
            stateMachineAI.Anim.SetBool("IsRotating", false);
            stateMachineAI.AIAgent.isStopped = false;
        }
    }

    private void RotateTop(Vector3 pos)
    {
        // The turret rotation is rebuilt from TopAngle every frame, and TopAngle is the only state
        // the turret keeps.
        TopSection.transform.rotation = Quaternion.AngleAxis(-90, Vector3.forward) * Quaternion.AngleAxis(90 - TopAngle, Vector3.right);
        var PlrVector = pos - TopSection.transform.position;
        PlrVector.y = 0;
        PlrVector.Normalize();
        dv1 = PlrVector;
        Vector3 TopVector = TopSection.transform.up;
        Vector3 TopVector2 = TopSection.transform.forward;
        dv2 = TopVector;
        // Acos returns NaN when the dot product rounds just past ±1, so NaN is treated as already
        // aligned.
        float angleDifference = Mathf.Clamp((Mathf.Acos(Vector3.Dot(PlrVector, TopVector)) * Mathf.Rad2Deg), 0, 360);
        if (float.IsNaN(angleDifference))
        {
            angleDifference = 0;
        }
        float sign = Vector3.Dot(PlrVector, TopVector2); //if sign is negative needs to rotate left
        float RotateSpeed = 45f;
        // The turret turns at 45 degrees per second, capped at the remaining angle so it doesn't
        // overshoot.
        float RotateDistance = RotateSpeed * Time.deltaTime;
        if (RotateDistance > angleDifference) // turn time does more rotation than needed
        {
            RotateDistance = angleDifference; // set rotation to the needed one
        }
        RotateDistance *= sign >= 0 ? -1 : 1; // consider sign
        TopAngle += RotateDistance;
        // IsAligned feeds TargetInView, so the lock can only build while the turret is within 1
        // degree.
        IsAligned = (angleDifference < 1) ? true : false;
    }

    public void SetTopAngle(float Angle)
    {
        TopAngle = Angle;
    }

    public void Rotate(float Angle, float Sign)
    {
        // The turn per frame is RotationSpeed times deltaTime, capped at the remaining angle. For
        // example, 90 deg/s at 0.02 s gives 1.8 degrees.
        float RotateSpeed = stateMachineAI.RotationSpeed * Time.deltaTime; // Angular Velocity
        if (RotateSpeed > Angle) // turn time does more rotation than needed
        {
            RotateSpeed = Angle; // set rotation to the needed one
        }
        int sign = Sign >= 0 ? 1 : -1; // consider if it is left or right, deltaY
        stateMachineAI.Anim.SetBool("IsRotating", true);
        stateMachineAI.Anim.SetFloat("RotateVel", -sign * RotateSpeed); //rotate in that direction, this is for the animation
        transform.Rotate(new Vector3(0, RotateSpeed * sign, 0)); //rotate in that direction
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(SpawnPosition == new Vector3() ? transform.position : SpawnPosition, MaxMoveDistance);
        if (dv1 != new Vector3())
        {
            CustomGizmos.ForGizmo(TopSection.transform.position, dv1 * 5f, 0.25f, 20f);
        }

        if (dv2 != new Vector3())
        {
            CustomGizmos.ForGizmo(TopSection.transform.position, dv2 * 5f, 0.25f, 20f);
        }
    }
}
