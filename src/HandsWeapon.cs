/*
 * Drives one VR hand. Each frame, while the hand is empty, it targets the nearest takable inside
 * its trigger sphere, or failing that, the takable its forward ray hits. A targeted object is
 * marked by moving it to an outline layer. onGrabEvent turns the target into the equipped weapon,
 * GrabUpdate keeps looting it onto TakenPos while the grip is held and throws it on release, and
 * Activate forwards fire input to a FireWeapons. OnTriggerStay collects trigger contacts,
 * FixedUpdate clears them, and finger colliders follow animator flags only while the hand holds
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class HandsWeapon : MonoBehaviour {

    [SerializeField]
    HandsWeapon otherhand;
    Takable equippedWeapon;
    Takable targettedWeapon;

    [SerializeField]
    public OVRInput.Controller controller;

    [SerializeField]
    Transform Head;

    [SerializeField]
    private Transform TakenPos;

    Collider grabcollider;

    List<Takable> takableCollider;

    [SerializeField]
    Collider index;
    [SerializeField]
    Collider thumb;
    [SerializeField]
    Collider hand;
    [SerializeField]
    Animator animatorhands;


    /// <summary>
    /// This holds the layer the current target had before it was outlined, and -1 means no layer is
    /// saved.
    /// </summary>
    int previouslayer = -1;

    public Takable EquippedWeapon { get { return equippedWeapon; } }


    void Start ()
    {
        // A SphereCollider must be on the same object. It is forced to be a trigger so it senses
        // takables without pushing them.
        grabcollider = GetComponent<SphereCollider>();
        grabcollider.isTrigger = true;

        takableCollider = new List<Takable>();
    }
    
    protected Takable TargettedWeapon
    {
        get
        {
            return targettedWeapon;
        }
        set
        {
            
            // When the target is cleared, the saved layer is restored, or Default is used when no
            // layer was saved.
            if (value == null && targettedWeapon != null)
            {
                if (previouslayer > -1)
                {
                    targettedWeapon.gameObject.layer = previouslayer;
                    previouslayer = -1;

                    targettedWeapon = value;
                }
                else
                {
                    Debug.Log("Echec layer : " + previouslayer);
                    targettedWeapon.gameObject.layer = LayerMask.NameToLayer("Default");
                    targettedWeapon = value;
                }
            }
            // When switching targets, the old target's layer is restored first. Only an object
            // held by no controller becomes the new target. If the value is held, the old target
            // stays assigned with its layer already restored.
            if (value != null)
            {
                if (targettedWeapon != null)
                {
                    if (previouslayer > -1)
                    {
                        targettedWeapon.gameObject.layer = previouslayer;

                        
                    }
                    else
                    {
                        Debug.Log("Echec layer : " + previouslayer);
                        targettedWeapon.gameObject.layer = LayerMask.NameToLayer("Default");

                    }
                }

                
                if (value.TakenBy == OVRInput.Controller.None)
                {

                    previouslayer = value.gameObject.layer;
                    // The outline layer is looked up by name, and the layer saved in previouslayer
                    // lets the setter undo the change later.
                    value.gameObject.layer = LayerMask.NameToLayer("OultinedObjects");

                    targettedWeapon = value;
                }

                
            }

        }
    }

    public HandsWeapon Otherhand {get {return otherhand;}}

    void Update ()
    {
        if (!equippedWeapon)
        {
            RaycastHit handssight;
            bool haveatargettedweapon = false;
            float distance = float.PositiveInfinity;
            if (takableCollider.Count > 0)
            {
                // Each closer candidate goes through the setter at once. With takables at 0.3 and
                // then 0.1, the 0.3 one is outlined first, then restored when the 0.1 one takes
                // over.
                foreach (Takable Taka in takableCollider)
                {
                    float dist = (Taka.transform.position - transform.position).magnitude;
                    if (dist < distance)
                    {
                        distance = dist;
                        TargettedWeapon = Taka;
                        haveatargettedweapon = true;
                    }
                }
            }
            // The ray is a fallback, used only when no takable is inside the sphere. It has no
            // distance limit and uses the default layer mask.
            if (!haveatargettedweapon && Physics.Raycast(transform.position, transform.forward, out handssight))
            {
                Takable taka = handssight.collider.gameObject.GetComponent<Takable>();
                // A disabled collider is excluded, so a held weapon whose collider is turned off
                // is not retargeted.
                if (taka && handssight.collider.enabled)
                {
                    TargettedWeapon = handssight.collider.gameObject.GetComponent<Takable>();
                    haveatargettedweapon = true;
                }
            }
            if (!haveatargettedweapon)
            {
                TargettedWeapon = null;
            }
        }
        else
        {
            TargettedWeapon = null;
        }

        if (EquippedWeapon == null)
        {
            // The hand collider is enabled only when the IndexPushed, PoucePushed and MajeurPushed
            // flags are all true.
            index.enabled = animatorhands.GetBool("IndexPushed");
                thumb.enabled = animatorhands.GetBool("PoucePushed");
            hand.enabled = animatorhands.GetBool("IndexPushed") && animatorhands.GetBool("PoucePushed") && animatorhands.GetBool("MajeurPushed");
        }
        else
        {
            index.enabled = false;
            thumb.enabled = false;
            hand.enabled = false;
        }

    }
    


    public bool onGrabEvent()
    {
        if (!equippedWeapon)
        { //Si on grab avec rien dans la main
            // The object already equipped by the other hand is refused.
            if (TargettedWeapon && TargettedWeapon != Otherhand.equippedWeapon)
            { //Si on a une arme en vu
                equippedWeapon = TargettedWeapon;
                TargettedWeapon = null;
                return true;
            }
            // These fields are assigned directly, which skips the TargettedWeapon setter and its
            // layer handling.
            equippedWeapon = null;
            targettedWeapon = null;
        }

        return false;
    }
    
    public bool GrabUpdate(bool state)
    {
        if(state)
        {
            if (EquippedWeapon)
            {
                // This repeats every call while state is true and re-parents the weapon to
                // TakenPos under this controller.
                EquippedWeapon.Loot(TakenPos.gameObject, controller);
                return true;
            }

        }
        else
        {
            if (EquippedWeapon)
            {
                // Releasing the grip with a weapon equipped throws it.
                Throw();
            }
        }
        return false;
    }
    
    public void Activate(FireWeapons.ShootingType type)
    {
        if (EquippedWeapon is FireWeapons)
        {
            FireWeapons fire = (FireWeapons)EquippedWeapon;

            fire.Attack(type);
        }
    }

    public void Throw()
    {
        if (equippedWeapon)
        {

            //To retrieve Head Angle

            Vector3 angleroot =  Head.transform.localRotation.eulerAngles;
            // Only the head's local yaw is kept. Velocity is rotated by minus the yaw and angular
            // velocity by plus the yaw; with a 30 degree yaw, for example, the velocity turns by
            // -30 degrees about Y.
            Vector3 angletorque = angleroot;
            angletorque.x = 0;
            angletorque.z = 0;
            angleroot *= -1;
            angleroot.x = 0;
            angleroot.z = 0;
            // Multiplying a Matrix4x4 by a Vector3 converts it to a Vector4 with w 0, so the
            // hand's translation does not affect the vectors.
            equippedWeapon.Throw(   Matrix4x4.Rotate(Quaternion.Euler(angleroot)) * transform.localToWorldMatrix * OVRInput.GetLocalControllerVelocity(controller)  ,
                                    Matrix4x4.Rotate(Quaternion.Euler(angletorque)) * transform.localToWorldMatrix * OVRInput.GetLocalControllerAngularVelocity(controller));
            // Clearing the weapon after the throw lets Update search for targets again on the next
            // frame.
            equippedWeapon = null;
            TargettedWeapon = null;
        }

    }
    
    // OnTriggerStay refills this list every physics step, so it is cleared before each step and
    // kept for the frames between two steps.
    void FixedUpdate()
    {
        takableCollider.Clear();
    }

    private void OnTriggerStay(Collider other)
    {
        // Only enabled trigger colliders are collected, so a takable whose colliders are all
        // non-trigger or disabled is never listed.
        if (other.isTrigger && other.enabled)
        {
            Takable take = other.GetComponent<Takable>();

            if (take)
            {
                takableCollider.Add(take);
            }
        }
    }
}
