/*
 * Runs one State at a time, chosen by its index in States, and forwards Update and LateUpdate to
 * it. On each switch it calls QuitState on the old state before InitState on the new one.
 */
using UnityEngine;

public class StateMachine : MonoBehaviour 
{
    #region memberVariables
    [Header("States")]
    [SerializeField]
	protected State[] States;

    [SerializeField]
    public int StartState = 0;

    [SerializeField]
    private State CurrentState;

    /// <summary>
    /// -1 means no state has been entered, so the first SetState from Awake proceeds even for index
    /// 0.
    /// </summary>
    private int CurrentIndex = -1;
    #endregion

    public virtual void Awake()
    {
        this.SetState(this.StartState);
    }

    public virtual void Update()
    {
        if (this.CurrentState != null)
			this.CurrentState.UpdateState ();
    }
    public virtual void LateUpdate()
	{
        if (this.CurrentState != null) 
			CurrentState.LateUpdateState(); 
	}

    // public methods
    public void SetState(int index)
    {
        // An index at or past the end is ignored. Re-entering the current index is also a no-op,
        // so InitState never runs twice in a row for the same state.
        if (index >= States.Length)
        {
            return;
        }
        if (CurrentIndex == index)
            return;

        CurrentIndex = index;
        if (this.CurrentState != null)
        {
            this.CurrentState.QuitState();
        }
        this.CurrentState = States[index];
        // A state keeps the first machine assigned to it.
        if (this.CurrentState.StateMachineRef == null)
            this.CurrentState.StateMachineRef = this;

        this.CurrentState.InitState();
    }
}
