/*
 * Countdown that fires OnEvent each time maxTime elapses, advanced only when its owner calls
 * Update, and idle until SetEnabled(true) or Toggle. Overshoot carries into the next period, so
 * one long frame can fire several events. SetMaxIterations caps the number of events; the default
 * -1 means unlimited.
 */
using UnityEngine;


public class Timer
{
    public delegate void OnTimerEvent();
    public OnTimerEvent OnEvent;

    private float maxTime;
    private float time;
    private bool enabled;
    private int maxIterations;
    private int iterationsLeft;
    
    public Timer(float MaxTime = 1.0f)
    {
        time = maxTime = MaxTime;
        enabled = false;
        // Unlimited until SetMaxIterations is called; iterationsLeft stays 0 and is ignored in
        // that case.
        maxIterations = -1; // -1 = Infinite iterations
    }
    public void SetMaxIterations(int MaxIterations)
    {
        iterationsLeft = maxIterations = MaxIterations;
    }
    public void ResetIterations()
    {
        iterationsLeft = maxIterations;
    }
    public void SetMaxTime(float MaxTime)
    {
        maxTime = MaxTime;
    }
    public void ResetTime()
    {
        time = maxTime;
    }
    public void Toggle()
    {
        SetEnabled(!enabled);
    }
    public void SetEnabled(bool Enabled)
    {
        enabled = Enabled;
    }
    public void Update()
    {
        // Deltatime update
        if (enabled)
        {
            time -= Time.deltaTime;
            // OnEvent has to be set before the first expiry, since invoking a null delegate
            // throws.
            while(time <= 0.0f && ((iterationsLeft > 0 && maxIterations >= 0) || maxIterations < 0))
            {
                --iterationsLeft;

                // Keeps the overshoot: with maxTime 1 and time -0.3, the next period starts at
                // 0.7.
                time = maxTime + time;
                OnEvent();
            }
        }

        // Once the allowed iterations are used up, time is pinned to 0.
        if (maxIterations >= 0 && iterationsLeft <= 0)
            time = 0.0f;
    }
    /// <summary>
    /// This overload takes the elapsed time from the caller and applies no iteration limit.
    /// </summary>
    public void Update(float ElapsedTime)
    {
        if (enabled)
        {
            time -= ElapsedTime;
            while (time <= 0.0f)
            {
                time = maxTime + time;
                OnEvent();
            }
        }
    }
    override public string ToString()
    {
        string str = "Timer: "
                   + "\n-Time = " + time
                   + "\n-MaxTime = " + maxTime
                   + "\n-Iterations left = " + iterationsLeft
                   + "\n-Max iterations = " + maxIterations
                   + "\n-Enabled: " + enabled;
        return str;
    }

}
