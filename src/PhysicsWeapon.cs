/*
 * Turns a robot part into a grabbable weapon and a hit target. Awake attaches OnColliderEnnemiCut
 * to the Rigidbody property's object and OnColliderEnnemi to each body in rigids, so hits on them
 * come back here as Hit or Cut. Update runs the grab state machine (NotTaken, Taking, Taked) until
 * the part settles, and keeps the cable between CablePos and Parent. Cut and OnJointBreak detach
 * the part from its RobotsWeapons owner, which is then told to Kill; Animate, UnAnimate and Kill
 * are called by that owner to switch kinematic state. DeletePart runs when a disappear shader
 * raises DestroyObj.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhysicsWeapon : Weapons {
    [SerializeField]
    private RobotsWeapons WeaponsRagDoll;

    [SerializeField]
    private Transform CablePos;

    [SerializeField]
    private List<Rigidbody> rigids;

    public CharacterJoint joint;
    private GameObject cable;
    [SerializeField]
    private Material mat;

    /// <summary>
    /// Disappear shaders of the children; element 0 stands for all of them when deciding whether
    /// the part is dead.
    /// </summary>
    private RobotDisappearShaderManager[] robotDisappearShader;


    /// <summary>
    /// Transform this part sat under at Awake; Throw returns it there and the cable stretches
    /// toward it. Cut and OnJointBreak set it to null.
    /// </summary>
    private Transform Parent;

    protected override  void Awake()
    {
		base.Awake ();
        // Each child shader gets DeletePart on DestroyObj and is marked alive, so the part is
        // destroyed only once that shader later raises the event.
        robotDisappearShader = GetComponentsInChildren<RobotDisappearShaderManager>();
        foreach (RobotDisappearShaderManager r in robotDisappearShader)
        {
            r.DestroyObj += new RobotDisappearShaderManager.Delete(DeletePart);
            r.isDead = false;
        }
        Parent = transform.parent;
        // Only parts with a RobotsWeapons owner fetch their CharacterJoint here; otherwise joint
        // keeps whatever the public field already holds.
        if (WeaponsRagDoll)
            joint = GetComponent<CharacterJoint>();
        if (!CablePos)
            CablePos = transform;
        OnColliderEnnemi onCollider;
        // The Rigidbody property's object gets the cutting variant with break force 20, and each
        // body in rigids a plain one with 40, all recovering after 2 s; a Hit(pos, dir, 30) cuts
        // through the first but only pushes through the others. AddComponent runs the new
        // component's Awake before these fields are set, so its timer gets RecoverTime again in
        // StartHit.
        onCollider = Rigidbody.gameObject.AddComponent<OnColliderEnnemiCut>();
        onCollider.weap = this;
        onCollider.BreakForce = 20f;
        onCollider.RecoverTime = 2f;
        foreach (Rigidbody r in rigids)
        {
            onCollider = r.gameObject.AddComponent<OnColliderEnnemi>();
            onCollider.BreakForce = 40f;
            onCollider.RecoverTime = 2f;
            onCollider.weap = this;
        }
    }

    protected override  void Update()
    {
        // A free body that physics has put to sleep counts as settled: every shader is flagged
        // dead, which stops the state machine below and makes Loot ignore the part.
        if (!rigid.isKinematic && rigid.IsSleeping())
        {
            foreach (RobotDisappearShaderManager r in robotDisappearShader)
            {
                r.isDead = true;
            }
        }
        // Needs at least one RobotDisappearShaderManager among the children, since only element 0
        // is read.
        if (!robotDisappearShader[0].isDead)
        {
            switch (takablestate)
            {
                case TakableState.NotTaken:
                    // While the part hangs on its robot, its joint cannot break.
                    if(joint)
                    {
                        joint.breakForce = Mathf.Infinity;
                        joint.breakTorque = Mathf.Infinity;
                    }
                    break;
                case TakableState.Taking:
                    // size stays zero, so the part is pulled toward its new parent's origin.
                    Vector3 size = Vector3.zero;

                    
                    
                    // All bodies go kinematic so physics does not fight the lerp below.
                    foreach (Rigidbody r in rigids)
                    {
                        r.isKinematic = true;
                        r.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    }
                    rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    rigid.isKinematic = true;
                    rigid.constraints = RigidbodyConstraints.None;
                    
                    // Each frame covers 10% of the remaining distance: starting 0.1 m away it
                    // needs 29 frames to get under 0.005 m (0.1 × 0.9^29 ≈ 0.0047).
                    gameObject.transform.localPosition = Vector3.Lerp(gameObject.transform.localPosition,-size , 0.1f);
                    gameObject.transform.localRotation = Quaternion.Lerp(gameObject.transform.localRotation, Quaternion.Euler(takePos.localRotation.eulerAngles), 0.1f);
                    // The 0.005 m distance test ends the approach even while rotation is still
                    // off; the pose is then snapped exactly and the state moves to Taked.
                    if ((gameObject.transform.localPosition == -size && gameObject.transform.localRotation == Quaternion.Euler(takePos.localRotation.eulerAngles)) || Vector3.Distance(gameObject.transform.localPosition, -size)<0.005f )
                    {
                        gameObject.transform.localPosition = -size;
                        gameObject.transform.localRotation = Quaternion.Euler(takePos.localRotation.eulerAngles);
                        takablestate = TakableState.Taked;
                    }
                    break;
                case TakableState.Taked:
                    // The main body becomes dynamic but fully frozen, so it still raises
                    // OnCollisionEnter without drifting from the hand.
                    foreach (Rigidbody r in rigids)
                    {
                        r.isKinematic = false;
                        r.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    }
                    rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    rigid.isKinematic = false;
                    rigid.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
                    // Finite break limits let a hard pull on a held, still attached part tear its
                    // joint, which calls OnJointBreak.
                    if (joint)
                    {
                        joint.breakForce = 50f;
                        joint.breakTorque = 25f;
                    }    
                    break;
            }
        }
        // The cable sits halfway between CablePos and Parent, points at Parent, is turned -90
        // degrees, and its y scale is half the joint-to-Parent distance; joint and Parent must be
        // set while a cable exists.
        if (cable != null)
        {

            cable.transform.position = CablePos.position + (Parent.transform.position - CablePos.position) / 2; //gestion cable

            cable.transform.LookAt(Parent.transform.position);

            cable.transform.Rotate(transform.localToWorldMatrix * cable.transform.right, -90);
            cable.transform.localScale = new Vector3(cable.transform.localScale.x, Vector3.Distance(joint.transform.position, Parent.transform.position) / 2, cable.transform.localScale.z);

        }
    }

    #region interface
    /// <summary>
    /// This part deals no damage, so the TakeDamage calls in OnCollisionEnter pass 0.
    /// </summary>
    protected override float DamageDeal
    {
        get
        {
            return 0f;
        }
        set
        {
            
        }
    }

    /// <summary>
    /// Ignored once the part is dead. Parenting to the hand makes Update start the Taking approach;
    /// a part already Taked keeps that state so a regrab does not replay it.
    /// </summary>
    public  override void Loot(GameObject target, OVRInput.Controller Controller)
    {
        if (!robotDisappearShader[0].isDead)
        {
            gameObject.transform.SetParent(target.transform);
            takeCollider.enabled = false;
            hitCollider.enabled = true;
            if (Statetakable != TakableState.Taked)
            {
                Statetakable = TakableState.Taking;
            }
            takenBy = Controller;
        }
    }

    /// <summary>
    /// Returns the part to Parent (the scene root after a cut) and makes every body dynamic. Only a
    /// part with no joint gets the doubled impulse and torque; a jointed part just falls back
    /// against its robot.
    /// </summary>
    public  override void Throw(Vector3 strenght,Vector3 torque)
    {
        Vector3 buffpos = transform.position;
        transform.parent = Parent;
        transform.position = buffpos;
        takeCollider.enabled = true;
        hitCollider.enabled = true;
        Statetakable = TakableState.NotTaken;
        takenBy = OVRInput.Controller.None;
        foreach (Rigidbody r in rigids)
        {
            r.isKinematic = false;
            r.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }
        rigid.useGravity = true;
        rigid.constraints = RigidbodyConstraints.None;
        rigid.isKinematic = false;
        rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        if (!joint)
        {
            rigid.AddForce(strenght * 2, ForceMode.Impulse);
            rigid.AddTorque(torque, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Parts never fire.
    /// </summary>
    public override bool Attack(FireWeapons.ShootingType type)
    {
        return false;
    }
    #endregion


    /// <summary>
    /// Called by Unity when a joint on this object breaks. With an owner, cable and links are
    /// dropped, the part leaves the owner's Parts and the owner is killed; clearing WeaponsRagDoll
    /// makes later calls do nothing.
    /// </summary>
    private void OnJointBreak(float breakForce)
    {
        if (WeaponsRagDoll)
        {
            if (cable)
            {
                Destroy(cable);
            }
            cable = null;
            joint = null;
            Parent = null;
            WeaponsRagDoll.Parts.Remove(this);
            WeaponsRagDoll.Kill();
            WeaponsRagDoll = null;
        }

    }

    /// <summary>
    /// Detaches the part at its current world pose, destroys joint and cable, and lets every body
    /// fall with discrete collision detection. As in OnJointBreak, the owner is killed at most
    /// once.
    /// </summary>
    public void Cut(Rigidbody rigidcoliding)
    {
        Vector3 buffpos = transform.position;
        Quaternion buffrot = transform.rotation;
        transform.parent = null;
        transform.position = buffpos;
        transform.rotation = buffrot;
        Parent = null;
        if (joint)
        {
            Destroy(joint);
            joint = null;
        }
        if (cable)
        {
            Destroy(cable);
        }
        cable = null;
        foreach (Rigidbody r in rigids)
        {
            r.isKinematic = false;
            r.collisionDetectionMode = CollisionDetectionMode.Discrete;
        }
        rigid.isKinematic = false;
        rigid.collisionDetectionMode = CollisionDetectionMode.Discrete;
        if (WeaponsRagDoll)
        {
            WeaponsRagDoll.Parts.Remove(this);
            WeaponsRagDoll.Kill();
            WeaponsRagDoll = null;
        }
    }

    private void DeletePart()
    {
        Destroy(transform.gameObject);
    }

    /// <summary>
    /// Only a part that is not held is made kinematic, loses its take collider and tag, and
    /// disables this component so Update stops.
    /// </summary>
    public void Animate()
    {
        if(Statetakable == TakableState.NotTaken)
        {
            foreach (Rigidbody r in rigids)
            {
                r.isKinematic = true;
                r.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }
            rigid.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rigid.isKinematic = true;
            takeCollider.enabled = false;
            gameObject.tag = "Untagged";
            this.enabled = false;
        }

    }
    /// <summary>
    /// Physics comes back only for parts not held, but tag, take collider and this component are
    /// restored in every case.
    /// </summary>
    public void UnAnimate()
    {
        if (Statetakable == TakableState.NotTaken)
        {
            foreach (Rigidbody r in rigids)
            {
                r.isKinematic = false;
                r.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }
            rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            rigid.isKinematic = false;
        }
        gameObject.tag = "Weapon";
        takeCollider.enabled = true;
        this.enabled = true;
    }
    /// <summary>
    /// Every body becomes dynamic and the take collider is enabled again, while the tag stays
    /// Untagged.
    /// </summary>
    public void Kill()
    {
        foreach (Rigidbody r in rigids)
        {
            r.isKinematic = false;
            r.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }
        rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        rigid.isKinematic = false;
        gameObject.tag = "Untagged";
        takeCollider.enabled = true;
    }

    /// <summary>
    /// collision.impulse divided by fixedDeltaTime is applied again as an impulse at the first
    /// contact: 0.2 with a 0.02 s step pushes with 10. The push always goes to this weapon's main
    /// body.
    /// </summary>
    public void Hit(Collision collision, Rigidbody hitted)
    {
        rigid.isKinematic = false;
        rigid.AddForceAtPosition(collision.impulse / Time.fixedDeltaTime, collision.contacts[0].point, ForceMode.Impulse);
    }
    /// <summary>
    /// OnColliderEnnemi passes dir normalized, so the impulse magnitude equals stenght.
    /// </summary>
    public void Hit(Vector3 pos, Vector3 dir, float stenght, Rigidbody hitted)
    {
        rigid.isKinematic = false;
        rigid.AddForceAtPosition(dir * stenght, pos, ForceMode.Impulse);
    }




    /// <summary>
    /// Only a held part deals hits. The struck object's OnColliderEnnemi is pushed, and damage goes
    /// to a StateMachineAI on the struck root if there is one, else to a Vie_Drone on the struck
    /// transform.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (takablestate == TakableState.Taked)
        {
            StateMachineAI stateMachine = collision.transform.root.GetComponent<StateMachineAI>();
            Vie_Drone vieDrone = collision.transform.GetComponent<Vie_Drone> ();
            OnColliderEnnemi onCollider = collision.transform.GetComponent<OnColliderEnnemi>();
            if (onCollider)
            {
                onCollider.Hit(collision);
            }
            if (stateMachine)
            {
                stateMachine.TakeDamage((int)DamageDeal);
            }
            else if(vieDrone)
            {
                vieDrone.TakeDamage((int)DamageDeal);
            }
        }

    }
}
