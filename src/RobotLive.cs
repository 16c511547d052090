/*
 * Holds three callback lists for a robot's life. Setting Isanimated runs Animate or UnAnimate;
 * setting IsStillAlive false runs UnAnimate then Kill, and true runs Animate. Setters fire on
 * every assignment, even when the value does not change, and Start runs Animate once.
 */
using UnityEngine;

public class RobotLive : MonoBehaviour
{

    public Living Animate;
    public Living UnAnimate;
    public Living Kill;
    bool isanimated = true;
    public bool Isanimated
    {
        get
        {
            return isanimated;
        }
        set
        {
            if (value)
            {
                if(Animate!=null)
                    Animate();
            }
            else
            {
                if (UnAnimate != null)
                    UnAnimate();
            }
            isanimated = value;
        }
    }

    bool isStillAlive = true;
    public bool IsStillAlive
    {
        get
        {
            return isStillAlive;
        }
        set
        {
            
            if (!value)
            {
                    
                if (UnAnimate != null)
                    UnAnimate();
                if (Kill != null)
                    Kill();
                
            }
            else if (value)
            {
                if (Animate != null)
                    Animate();
            }
            isStillAlive = value;
        }
    }

    public void Start()
    {
        if (Animate != null)
            Animate();
    }
    /// <summary>
    /// Shared signature of all three lists: no arguments, no result.
    /// </summary>
    public delegate void Living();
}
