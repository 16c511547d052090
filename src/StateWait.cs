/*
 * Idle aiming state for an AI. It keeps the aim animation on and, on each .3 second timer event,
 * checks two conditions. It leaves for the shoot state when the player is within the equipped
 * weapon's range and not obstructed. It leaves for the move state when a path toward the player is
 * found. StateMachineRef must be a StateMachineAI.
 */
using UnityEngine;
using UnityEngine.AI;
public class StateWait : State
{
    StateMachineAI stateMachineAI;

    [SerializeField]
    private int StateShootInt;

    [SerializeField]
    private int StateMoveInt;

	float Weaponrange;

    /// <summary>
    /// These timers are created once with the component and reused on every entry.
    /// </summary>
    Timer TryPath = new Timer(.3f);
    Timer TryShoot = new Timer(.3f);

    public override void InitState()
    {
        stateMachineAI = this.StateMachineRef as StateMachineAI;
        stateMachineAI.Anim.SetBool("IsAiming", true);

        Weaponrange = stateMachineAI.EquippedWeaponScript.WeaponRange;

        TryPath.OnEvent = TryFindPath;
        TryPath.SetEnabled(true);

        TryShoot.OnEvent = TryToShoot;
        TryShoot.SetEnabled(true);
    }

    public override void UpdateState()
    {
        stateMachineAI.Anim.SetFloat("Velocity", stateMachineAI.AIAgent.velocity.magnitude);

        // The path check runs first. If both checks switch state in the same frame, the second
        // SetState replaces the state just entered.
        TryPath.Update();
        TryShoot.Update();
    }

    public override void LateUpdateState()
    {

    }

    public override void QuitState()
    {
        stateMachineAI.Anim.SetBool("IsAiming", false);
        // Leaving resets Velocity to the agent's configured speed, not its actual velocity.
        stateMachineAI.Anim.SetFloat("Velocity", stateMachineAI.AIAgent.speed);
    }

    void TryToShoot()
    {
        // Squared distances are compared to avoid a square root; for example, a range of 30
        // accepts the player within 900 squared units.
        if ((Player.PlayerTransform.position - this.transform.position).sqrMagnitude < Weaponrange * Weaponrange && stateMachineAI.IsNotObstructed(Player.PlayerTransform.root.gameObject))
            stateMachineAI.SetState(StateShootInt);
    }

    void TryFindPath()
    {
        NavMeshPath path = new NavMeshPath();
        NavMeshHit PlayerPos;
        // Snaps the player's position to the nearest NavMesh point within 150 units, across all
        // areas.
        NavMesh.SamplePosition(Player.PlayerTransform.position, out PlayerPos, 150.0f, -1);

        stateMachineAI.AIAgent.CalculatePath(PlayerPos.position, path);

        NavMeshHit LastCornerPos;

        if (path.status == NavMeshPathStatus.PathComplete)
        {
            stateMachineAI.SetState(StateMoveInt);
        }
        else if (path.status == NavMeshPathStatus.PathPartial)
        {
            // For a partial path, the state moves only if the reachable end is at least the
            // stopping distance from the agent's current destination, so an unchanged end point
            // keeps it waiting.
            NavMesh.SamplePosition(path.corners[path.corners.Length - 1], out LastCornerPos, 2.0f, -1);
            float d = (stateMachineAI.AIAgent.destination - LastCornerPos.position).sqrMagnitude;

            float stop = stateMachineAI.AIAgent.stoppingDistance;
            if (d >= stop * stop)
            {
                stateMachineAI.SetState(StateMoveInt);
            }
        }
    }
}
