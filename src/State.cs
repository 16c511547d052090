/*
 * Base for states run by StateMachine, which sets StateMachineRef and calls these hooks.
 */
using UnityEngine;

public abstract class State : MonoBehaviour
{
	public StateMachine StateMachineRef;

	public abstract void InitState();
	public abstract void UpdateState();
	public abstract void LateUpdateState();
	public abstract void QuitState();
}
