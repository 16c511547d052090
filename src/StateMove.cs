/*
 * Moves a ranged unit into weapon range of the player and hands off to a shoot state once it has
 * line of sight. Each UpdateState runs HuntTarget. Out of range, it keeps a destination beside the
 * player, and DestinationTimer passes that destination to the agent through UpdateDest. In range
 * at the end of its path, it either switches to StateShootInt or chases the player's position.
 * UpdateDestination records whether the path is complete, and CantReach or an invalid path sends
 * the unit to StateWaitInt. ResetDest runs the same checks right away on every active StateMove.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class StateMove : State
{
    #region Variables
    StateMachineAI stateMachineAI;

    #region SerializeField Variables
    [SerializeField] private float AgentSpeed = 4f;
    [SerializeField] private int StateShootInt, StateWaitInt;
    #endregion
    #region Public Variables
    public Vector3 TargetDestination;
    #endregion
    #region Private Variables
    private float Weaponrange;
    #endregion
    #region Other

    /// <summary>
    /// Limits how often paths are requested: HuntTarget ticks it, and its event runs UpdateDest.
    /// </summary>
    private Timer DestinationTimer = new Timer(0.3f);
    /// <summary>
    /// Set to false by a partial path; CantReach does nothing while this is true.
    /// </summary>
    private bool CanReach = true;
    #endregion
    #endregion
    #region Functions
    public override void InitState()
    {
        stateMachineAI = StateMachineRef as StateMachineAI;
        stateMachineAI.AIAgent.speed = AgentSpeed;
        // The Animator's Velocity follows the agent's configured speed, not its actual velocity.
        stateMachineAI.Anim.SetFloat("Velocity", stateMachineAI.AIAgent.speed);
        TargetDestination = gameObject.transform.position;
        DestinationTimer.OnEvent = UpdateDest;
        DestinationTimer.SetEnabled(true);
        // Reads the weapon script, so the state machine must have HasWeapon set.
        Weaponrange = stateMachineAI.EquippedWeaponScript.WeaponRange;
    }

    public override void UpdateState()
    {
        HuntTarget();
    }

    public override void LateUpdateState()
    {

    }

    public override void QuitState()
    {
        // Lets the agent move again after it was stopped on the switch to the shoot state.
        stateMachineAI.AIAgent.isStopped = false;
    }

    private void HuntTarget()
    {
        Vector3 DistanceToPlayer = Player.PlayerTransform.position - transform.position;
        stateMachineAI.Anim.SetFloat("Velocity", stateMachineAI.AIAgent.speed);
        // Compares squared distances to avoid square roots; with Weaponrange 20 the threshold is
        // 400.
        if (DistanceToPlayer.sqrMagnitude > (Weaponrange * Weaponrange))
        {
            if ((Player.PlayerTransform.position - TargetDestination).sqrMagnitude > (Weaponrange * Weaponrange)) // target destination is out of range
            {
                NewDest();
            }
            stateMachineAI.AIAgent.isStopped = false;
            DestinationTimer.Update();
        }
        // Only within range: remainingDistance is also small while the agent has no path yet.
        else if (stateMachineAI.AIAgent.remainingDistance <= stateMachineAI.AIAgent.stoppingDistance + 1f) //Reached End of path
        {
            var plrInView = stateMachineAI.IsNotObstructed(Player.PlayerTransform.root.gameObject);
            if (plrInView)
            {
                stateMachineAI.SetState(StateShootInt);
                stateMachineAI.AIAgent.isStopped = true;
            }
            else
            {
                // The view is blocked, so head straight for the player until a clear line opens
                // up.
                TargetDestination = Player.PlayerTransform.position;
                DestinationTimer.Update();
                stateMachineAI.AIAgent.isStopped = false;
            }
        }
    }

    private void NewDest()
    {
        var dir = Player.PlayerTransform.position - transform.position;
        // Int Random.Range gives -45..44, so the point lies 45 to 134 degrees about the up axis
        // from the unit-to-player direction.
        var RotateTo = Quaternion.LookRotation(dir) * Quaternion.AngleAxis(90 + UnityEngine.Random.Range(-45, 45), Vector3.up); // 90 degrees to the side, +-45 around the up axis.
        // Distance from the player: with Weaponrange 20 and stoppingDistance 1 it falls between 3
        // and 17, inside range with some margin.
        this.TargetDestination = Player.PlayerTransform.position + RotateTo * new Vector3(UnityEngine.Random.Range(Weaponrange * 0.15f, Weaponrange - stateMachineAI.AIAgent.stoppingDistance - 2), 0, 0);
    }

    /// <summary>
    /// Makes the same choice as HuntTarget, but right away; it relies on stateMachineAI having been
    /// set by InitState.
    /// </summary>
    public void PlayerTeleported()
    {
        if ((Player.PlayerTransform.position - transform.position).sqrMagnitude < (Weaponrange * Weaponrange))
        {
            var plrInView = stateMachineAI.IsNotObstructed(Player.PlayerTransform.root.gameObject);
            if (plrInView)
            {
                stateMachineAI.SetState(StateShootInt);
                stateMachineAI.AIAgent.isStopped = true;
            }
            else
            {
                TargetDestination = Player.PlayerTransform.position;
                DestinationTimer.Update();
                stateMachineAI.AIAgent.isStopped = false;
            }
        }
        else // plr is out of range
        {
            NewDest();
        }
    }

    public static void ResetDest()
    {
        // FindObjectsOfType returns only active objects, so inactive units are not reset.
        StateMove[] moves = FindObjectsOfType<StateMove>();
        foreach (var item in moves)
        {
            Debug.Log("Reset: " + item.gameObject); // Reseting whole list of demons
            item.PlayerTeleported();
        }
    }

    private void UpdateDest()
    {
        UpdateDestination(TargetDestination);
        CantReach();
    }

    public void UpdateDestination(Vector3 pos)
    {
        // Skips recalculation while the agent's destination is already within 1 unit of pos; the
        // squared distance is compared with 1.
        if ((stateMachineAI.AIAgent.destination - pos).sqrMagnitude > 1) //only update if the distance between pos is > 1
        {
            NavMeshPath path = new NavMeshPath();
            NavMeshHit hit;
            // Snaps pos to the nearest navmesh point within 150 units, over all areas (mask ~0).
            NavMesh.SamplePosition(pos, out hit, 150.0f, ~0);
            stateMachineAI.AIAgent.CalculatePath(hit.position, path);
            stateMachineAI.AIAgent.SetPath(path);
            if (path.status == NavMeshPathStatus.PathComplete)
            {
                CanReach = true;
            }
            else if (path.status == NavMeshPathStatus.PathPartial)
            {
                CanReach = false;
            }
            else if (path.status == NavMeshPathStatus.PathInvalid)
            {
                // Resets CanReach so CantReach stays idle, and switches to the wait state
                // directly.
                CanReach = true;
                stateMachineAI.SetState(StateWaitInt);
            }
        }
    }

    private void CantReach() //Enter wait if can't reach
    {
        if (CanReach) { return; } // can reach => Doesnt bother
        NavMeshHit hit;
        // Snaps the unit's own position within 2 units; once it is within stoppingDistance of the
        // partial path's end, it waits there.
        NavMesh.SamplePosition(transform.position, out hit, 2f, ~0); // distance from true position to destination
        var distancetotargetpos = (stateMachineAI.AIAgent.destination - hit.position).sqrMagnitude;
        if (distancetotargetpos <= stateMachineAI.AIAgent.stoppingDistance * stateMachineAI.AIAgent.stoppingDistance)
        {
            stateMachineAI.SetState(StateWaitInt);
        }
    }
    #endregion
}
