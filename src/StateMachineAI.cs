/*
 * Runs an enemy's state machine. Awake sets HP to full, caches the NavMeshAgent and Animator, may
 * mount a randomly chosen weapon in the hand, then hooks three handlers into a sibling RobotLive
 * component. States cast StateMachineRef to this class to read its public fields and to call
 * RotateTowards and IsNotObstructed as shared helpers. The base state machine is ticked only while
 * RobotLive reports the unit alive, and TakeDamage clears that flag when HP reaches zero. The kill
 * handler removes animation, navigation and every State component, drops the weapon as a physics
 * object and then destroys this component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;              

public class StateMachineAI : StateMachine
{
    #region Variables

    #region HideInInspector Variables
    /// <summary>
    /// Cached in Awake from this GameObject, and shared by every state through StateMachineRef.
    /// </summary>
    [HideInInspector] public NavMeshAgent AIAgent;
    [HideInInspector] public Animator Anim;
    [HideInInspector] public WeaponAI EquippedWeaponScript;
    /// <summary>
    /// The spawned weapon copy, parented to EquippingHand; it is assigned only when HasWeapon is
    /// true.
    /// </summary>
    [HideInInspector] public GameObject InstantiatedEquippedWeapon;
    #endregion

    #region Serialized Variables
    [Header("Weapons parameters")]                                         
    [SerializeField] private bool HasWeapon = true;
    /// <summary>
    /// Prefabs to pick from; with HasWeapon true, Awake indexes this array at random, so it needs
    /// at least one entry.
    /// </summary>
    [SerializeField] private GameObject[] EquippedWeapon;
    [SerializeField] private GameObject EquippingHand;
    #endregion

    #region Public Variables
    public Vector3 HeadOffset;
    /// <summary>
    /// Set to maxHP in Awake, lowered by TakeDamage and forced to 0 by the kill handler.
    /// </summary>
    public int HP;
    public int maxHP = 10;
    public float RotationSpeed;
    #endregion

    #region Serialized State Variables
    /// <summary>
    /// Layers that IsNotObstructed's ray can hit; anything outside this mask never blocks line of
    /// sight.
    /// </summary>
    [SerializeField] private LayerMask RaycastCollide;

    #endregion

    #region Private Variables

    #region Gizmos
    private Vector3 debugv1, debugv2, debugv3;
    #endregion

    #region Live
    /// <summary>
    /// Optional sibling component; without it, Update and LateUpdate never run the base state
    /// machine.
    /// </summary>
    RobotLive LiveRobot;
    /// <summary>
    /// Kept in fields so the kill handler can unsubscribe the same delegate instances it added.
    /// </summary>
    RobotLive.Living kill, animate, unAnimate;
    #endregion
    #endregion
    #endregion

    public override void Awake()
    {
        HP = maxHP;
        AIAgent = GetComponent<NavMeshAgent>();
        Anim = GetComponent<Animator>();

        if (AIAgent == null)
        {
            Debug.LogWarning("NO AIAGENT");
        }

        if (HasWeapon)
        {
            // Random.Range with ints excludes the upper bound, so any index from 0 to Length - 1
            // can be chosen.
            InstantiatedEquippedWeapon = Instantiate(EquippedWeapon[UnityEngine.Random.Range(0, EquippedWeapon.Length)], EquippingHand.transform);
            var weapons = InstantiatedEquippedWeapon.GetComponent<Weapons>();
            var TakePos = weapons.TakenPos;
            // Kinematic so the weapon stays in the hand; the kill handler turns physics back on
            // when it drops the weapon.
            InstantiatedEquippedWeapon.GetComponent<Rigidbody>().isKinematic = true;
            InstantiatedEquippedWeapon.transform.localPosition = Vector3.zero;
            InstantiatedEquippedWeapon.transform.rotation *= Quaternion.AngleAxis(-110f, Vector3.forward) * Quaternion.AngleAxis(90f, Vector3.right);
            // Moves the weapon so its TakenPos grip point lands on the hand, plus a fixed 0.05
            // offset along negative world X.
            InstantiatedEquippedWeapon.transform.position += (EquippingHand.transform.position - TakePos.position) + new Vector3(-0.05f, 0, 0);
            EquippedWeaponScript = InstantiatedEquippedWeapon.GetComponent<WeaponAI>();
            Anim.SetBool("IsTwoHanded", EquippedWeaponScript.IsTwoHanded);
            // Firerate divided by 60, then clamped to 1.4..1500: firerate 600 gives 10, while
            // firerate 30 gives 0.5, which is raised to 1.4.
            Anim.SetFloat("FireRate", Mathf.Clamp((EquippedWeaponScript.firerate / 60f), 1.4f, 1500f));
            weapons.OnInstantiate();
        }
        // Runs after the weapon is set up, because states read EquippedWeaponScript in their
        // InitState.
        base.Awake();

        //Live
        LiveRobot = this.GetComponent<RobotLive>();
        if (LiveRobot)
        {
            // Animate and UnAnimate switch the Animator, the agent and this component on or off
            // together.
            animate = () =>
            {
                if (Anim)
                {
                    Anim.enabled = true;
                }
                if (AIAgent)
                {
                    AIAgent.enabled = true;
                }
                this.enabled = true;
            };
            LiveRobot.Animate += animate;
            unAnimate = () =>
            {
                if (Anim)
                {
                    Anim.enabled = false;
                }
                if (AIAgent)
                {
                    AIAgent.enabled = false;
                }
                this.enabled = false;
            };
            LiveRobot.UnAnimate += unAnimate;
            // Runs once, because it unsubscribes itself and ends with Destroy(this); removing
            // every State component stops all further state logic.
            kill = () =>
            {
                HP = 0;
                UIMultiplier.Instance.updatePlayerKills();
                if (this.transform.GetComponent<AudioSource>())
                {
                    this.transform.GetComponent<AudioSource>().Play();
                }
                if (Anim)
                {
                    Destroy(Anim);
                }
                if (AIAgent)
                {
                    Destroy(AIAgent);
                }
                foreach (var component in this.gameObject.GetComponents<State>())
                {
                    Destroy(component);
                }
                LiveRobot.Kill -= kill;
                LiveRobot.Animate -= animate;
                LiveRobot.UnAnimate -= unAnimate;

                if (HasWeapon)
                {
                    InstantiatedEquippedWeapon.GetComponent<Weapons>().OnDrop();
                    InstantiatedEquippedWeapon.GetComponent<Rigidbody>().isKinematic = false;
                }
                Destroy(this);
            };
            LiveRobot.Kill += kill;
        }
    }

    public override void Update()
    {
        // With no RobotLive, or once TakeDamage has cleared IsStillAlive, the current state is no
        // longer ticked.
        if (LiveRobot && LiveRobot.IsStillAlive)
        {
            base.Update();
        }
    }

    public override void LateUpdate()
    {
        if (LiveRobot && LiveRobot.IsStillAlive)
        {
            base.LateUpdate();
        }
    }
    public void TakeDamage(int dam)
    {
        // The UI receives the full dam even when it exceeds the remaining HP: HP 3 and dam 5 give
        // -2, which is then set to 0, and 5 is reported.
        HP -= dam;
        UIMultiplier.Instance.updatePlayerShoot(dam);
        if (HP <= 0)
        {
            HP = 0;
            if (LiveRobot && LiveRobot.IsStillAlive) //Dies if was alive
            {
                LiveRobot.IsStillAlive = false;
            }
        }
    }
    /// <summary>
    /// Depth-first: each child is added before its own descendants; the parent itself is left out,
    /// and a leaf gives an empty list.
    /// </summary>
    private List<Transform> GetAllChildren(Transform parent)
    {
        List<Transform> AllChildren = new List<Transform>();

        foreach (Transform child in parent)
        {
            AllChildren.Add(child);
            List<Transform> Children = GetAllChildren(child);
            foreach (Transform childs in Children)
            {
                AllChildren.Add(childs);
            }
        }
        return AllChildren;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 255, 0);
        Gizmos.DrawLine(transform.position, transform.position + debugv1);
        Gizmos.color = new Color(255, 0, 00);
        Gizmos.DrawLine(transform.position, transform.position + debugv2);
        Gizmos.DrawLine(transform.position, transform.position + debugv3);
    }

    public void RotateTowards(Transform target)
    {
        // Flattened to the horizontal plane so the unit only turns about the vertical axis.
        Vector3 DirToRotate = target.position - transform.position;
        DirToRotate.y = 0;
        DirToRotate = DirToRotate.normalized;
        Quaternion RotateToWards = Quaternion.LookRotation(DirToRotate);
        // The Slerp factor is deltaTime * RotationSpeed, clamped to 0..1. With RotationSpeed 5 at
        // 0.02 s per frame, each frame covers 10% of the remaining angle, so the turn slows as it
        // closes in.
        transform.rotation = Quaternion.Slerp(transform.rotation, RotateToWards, Mathf.Clamp(Time.deltaTime * RotationSpeed, 0, 1));
    }

    public void RotateTowards(Vector3 target)
    {
        Vector3 DirToRotate = (target - transform.position).normalized;
        DirToRotate.y = 0;
        DirToRotate = DirToRotate.normalized;
        Quaternion RotateToWards = Quaternion.LookRotation(DirToRotate);
        transform.rotation = Quaternion.Slerp(transform.rotation, RotateToWards, Mathf.Clamp(Time.deltaTime * RotationSpeed, 0, 1));
    }

    public bool IsNotObstructed(GameObject go)
    {
        Vector3 StartPos = transform.position + HeadOffset;
        Vector3 Direction = go.transform.position - StartPos;
        Ray InRay = new Ray(StartPos, Direction);
        // The ray ends at the target's position, so objects behind the target are ignored; trigger
        // colliders are skipped.
        RaycastHit[] hits = Physics.RaycastAll(InRay, Direction.magnitude, RaycastCollide, QueryTriggerInteraction.Ignore);
        foreach (var hit in hits)
        {
            // Any hit whose root is not go's own transform blocks the view, so callers pass a root
            // object such as PlayerTransform.root.gameObject.
            if (hit.transform.root != go.transform) //Gets obstructed
            {
                return false;
            }
        }
        return true; //Doesnt get obstructed
    }
}
