/*
 * Switches a heavy robot between animated and physics-driven states in response to events from its
 * RobotLive. Animate makes every part and every listed rigidbody kinematic and disables this
 * script. UnAnimate and Kill make them dynamic again, and Kill also unsubscribes all three
 * handlers. While the root body is dynamic and nearly still, Update marks every disappear-shader
 * manager as dead, and their DestroyObj event destroys the whole robot. Awake also attaches
 * OnHeavyhit to each weak point so that FireWeapons can damage the robot through it.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeavyBots : MonoBehaviour
{



    [SerializeField]
    List<HeavyParts> parts;

    [SerializeField]
    Rigidbody rootrigid;

    [SerializeField]
    List<Rigidbody> RigidsnotWeapons;

    RobotDisappearShaderManager[] shader;

    RobotLive LiveRobot;

    RobotLive.Living kill;

    RobotLive.Living animate;

    RobotLive.Living unAnimate;

    [SerializeField]
    List<GameObject> WeakPoints;

    public List<HeavyParts> Parts { get { return parts; } }

    protected void Awake()
    {
        LiveRobot = GetComponent<RobotLive>();
        if (LiveRobot)
        {
            // The handlers are kept in fields so that Kill can remove the same delegate instances
            // it added.
            animate = delegate 
            {
                foreach (HeavyParts parties in parts)
                {
                    parties.Animate();
                }
                rootrigid.isKinematic = true;
                foreach (Rigidbody rigi in RigidsnotWeapons)
                {
                    rigi.isKinematic = true;
                }
                // Disabling the script stops Update, so no settle check runs while the robot is
                // animated.
                this.enabled = false;
            };
            
            LiveRobot.Animate += animate;

            unAnimate = delegate
            {
                foreach (HeavyParts parties in parts)
                {
                    parties.UnAnimate();
                }
                rootrigid.isKinematic = false;
                foreach (Rigidbody rigi in RigidsnotWeapons)
                {
                    rigi.isKinematic = false;
                }
                this.enabled = true;
            };

            LiveRobot.UnAnimate += unAnimate;

            kill = delegate
            {
                // The script is re-enabled so Update can detect when the body comes to rest.
                this.enabled = true;
                foreach (HeavyParts parties in parts)
                {
                    parties.Kill();
                }
                rootrigid.isKinematic = false;
                foreach (Rigidbody rigi in RigidsnotWeapons)
                {
                    rigi.isKinematic = false;
                }

                LiveRobot.Animate -= animate;
                LiveRobot.UnAnimate -= unAnimate;
                LiveRobot.Kill -= kill;
            };



            LiveRobot.Kill += kill;
        }
        if (parts == null)
        {
            parts = new List<HeavyParts>();
        }

        shader = GetComponentsInChildren<RobotDisappearShaderManager>();

        foreach (RobotDisappearShaderManager robotshader in shader)
        {
            // Each child manager's DestroyObj event destroys the whole robot object.
            robotshader.DestroyObj += DeleteBot;
        }

        if (WeakPoints.Count > 0)
        {
            foreach (GameObject Weak in WeakPoints)
            {
                Weak.AddComponent<OnHeavyhit>();
            }
        }
    }

    void DeleteBot()
    {
        if (transform)
        {
            Destroy(transform.gameObject);
            
        }
    }

    protected void Update()
    {
        if (!rootrigid.isKinematic)
        {
            // An sqrMagnitude of 0.001 corresponds to a speed of about 0.0316, so anything slower
            // counts as settled.
            if (rootrigid.velocity.sqrMagnitude < 0.001f)
            {
                foreach (RobotDisappearShaderManager robotshader in shader)
                {
                    robotshader.isDead = true;
                }
            }
        }
    }

    public void Kill()
    {
        // Without a RobotLive, Kill does nothing.
        if (LiveRobot)
        {
            LiveRobot.IsStillAlive = false;

        }
    }


}
