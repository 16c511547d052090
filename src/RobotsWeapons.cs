/*
 * A whole robot that can be grabbed and thrown. Awake wires three handlers into the RobotLive on
 * the same object: animate freezes every body and disables this component, unAnimate hands parts
 * back to physics and re-enables it, and kill makes bodies dynamic and unsubscribes all three. A
 * PhysicsWeapon part that is cut or torn off leaves Parts and calls Kill, which sets IsStillAlive
 * false. Once the root body stops moving the disappear shaders are flagged dead, and DeleteBot
 * destroys the robot when one raises DestroyObj.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobotsWeapons : Takable {

    [SerializeField]
    List<PhysicsWeapon> parts;

    [SerializeField]
    Rigidbody rootrigid;
    [SerializeField]
    List<Rigidbody> RigidsnotWeapons;

    RobotDisappearShaderManager[] shader;
    RobotLive LiveRobot;

    RobotLive.Living kill, animate, unAnimate;


    public List<PhysicsWeapon> Parts
    {
        get
        {
            return parts;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        LiveRobot = GetComponent<RobotLive>();
        
        if (LiveRobot)
        {
            animate = delegate
            {
                foreach (PhysicsWeapon w in parts)
                {
                    w.Animate();
                }
                // Disabling this component stops Update while animation drives the bodies.
                rootrigid.isKinematic = true;
                foreach(Rigidbody r in RigidsnotWeapons)
                {
                    r.isKinematic = true;
                }
                this.enabled = false;
            };
            LiveRobot.Animate += animate;
            unAnimate = delegate
            {
                foreach (PhysicsWeapon w in parts)
                {
                    w.UnAnimate();
                }
                // The root stays kinematic here as well; only kill releases it.
                rootrigid.isKinematic = true;
                foreach (Rigidbody r in RigidsnotWeapons)
                {
                    r.isKinematic = true;
                }
                this.enabled = true;
            };
            LiveRobot.UnAnimate += unAnimate;
            kill = delegate
            {
                this.enabled = true;
                foreach (PhysicsWeapon w in parts)
                {
                    w.Kill();
                }
                // A robot killed while held keeps its root kinematic so it stays in the hand.
                if (Statetakable == TakableState.NotTaken)
                {
                    rootrigid.isKinematic = false;
                }
                else
                {
                    rootrigid.isKinematic = true;
                }
                foreach (Rigidbody r in RigidsnotWeapons)
                {
                    r.isKinematic = false;
                }
                // With all three handlers removed, later Isanimated changes from Throw or Loot no
                // longer touch the bodies.
                LiveRobot.Animate -= animate;
                LiveRobot.UnAnimate -= unAnimate;
                LiveRobot.Kill -= kill;
            };
            LiveRobot.Kill += kill;
        }
        if (parts == null)
        {
            parts = new List<PhysicsWeapon>(); 
        }
        shader = transform.GetComponentsInChildren<RobotDisappearShaderManager>();
        foreach (RobotDisappearShaderManager r in shader)
        {
            r.DestroyObj += new RobotDisappearShaderManager.Delete(DeleteBot);
        }
    }

    private void DeleteBot()
    {
        // Unsubscribing from every shader keeps the others from calling DeleteBot again.
        if (transform)
        {
            Destroy(transform.gameObject);
            foreach (RobotDisappearShaderManager r in shader)
            {
                r.DestroyObj -= DeleteBot;
            }
        }
    }

    protected override void Update()
    {
        // A dynamic root slower than about 0.03 m/s (squared speed 0.001) marks every shader dead,
        // which stops base.Update.
        if (!rootrigid.isKinematic)
        {
		    if (rootrigid.velocity.sqrMagnitude < 0.001f)
		    {
                foreach(RobotDisappearShaderManager r in shader)
                {
                    r.isDead = true;
                }
            }
        }
        // Needs at least one shader among the children.
        if(!shader[0].isDead)
            base.Update();
    }


    /// <summary>
    /// Racks leave robots alone.
    /// </summary>
    public override void Rack(GameObject target)
    {
    }
    /// <summary>
    /// On a live robot, Isanimated = true runs animate, which makes the root kinematic again right
    /// after the impulse; once kill has removed the handlers the throw moves it freely.
    /// </summary>
    override public void Throw(Vector3 strenght, Vector3 torque)
    {
        rootrigid.isKinematic = false;
        rootrigid.AddForce(strenght,ForceMode.Impulse) ; 
        rootrigid.AddTorque(torque, ForceMode.Impulse);                           //force seul root
        transform.parent = null;
        Statetakable = TakableState.NotTaken;
        takenBy = OVRInput.Controller.None;
        if (LiveRobot)
        {
            LiveRobot.Isanimated = true;
        }
    }
    /// <summary>
    /// Doubles the impulse. A dead robot gets Isanimated false, which after kill runs no handlers.
    /// </summary>
    public override void Throw(Vector3 strenght)
    {
        transform.parent = null;
        rootrigid.isKinematic = false;
        rootrigid.AddForce(strenght * 2, ForceMode.Impulse);
        Statetakable = TakableState.NotTaken;
        takenBy = OVRInput.Controller.None;
        if (LiveRobot)
        {
            if (LiveRobot.IsStillAlive)
            {
                LiveRobot.Isanimated = true;
            }
            else
            {
                LiveRobot.Isanimated = false;
            }
        }
    }

    /// <summary>
    /// Isanimated false runs unAnimate, re-enabling this component so base.Update can carry the
    /// grab; a robot already Taked ignores the call.
    /// </summary>
    public override void Loot(GameObject target,OVRInput.Controller Controller)
    {
        if (Statetakable != TakableState.Taked)
        {
            gameObject.transform.SetParent(target.transform);
            Statetakable = TakableState.Taking;
            takenBy = Controller;
            if (LiveRobot)
            {
                LiveRobot.Isanimated = false;
            }
        }
    }
    

    /// <summary>
    /// Death goes through RobotLive, so the UnAnimate and Kill handlers run in that order; without
    /// RobotLive nothing happens.
    /// </summary>
    public void Kill()
    {
        if (LiveRobot)
        {
            LiveRobot.IsStillAlive = false;
        }
    }
}
