/*
 * Moves a held weapon between three states by reparenting it and switching its colliders and
 * rigidbody. Loot attaches it to a hand target, Rack attaches it to a holster target, and Throw
 * detaches it and launches it. Each path sets Statetakable and takenBy, so other code can tell who
 * holds the weapon. Concrete subclasses supply the damage through DamageDeal.
 */
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public abstract class BladedWeapons : Weapons
{
    ///sélectionné pour récupération, en indiquant l'objet sélectionné
    public override void Loot(GameObject target, OVRInput.Controller Controller)
    {
        // HandsWeapon.GrabUpdate calls this every update while the grip is held. Any state other
        // than Taked, including the Taking state set here, lets the attach steps run again.
        if (takablestate != TakableState.Taked)
        {
            gameObject.transform.SetParent(target.transform);
            takeCollider.enabled = false;
            hitCollider.enabled = true;
            // The kinematic body follows the parent hand instead of falling, and with
            // detectCollisions on, the enabled hit collider still registers contacts.
            rigid.isKinematic = true;
            rigid.detectCollisions = true;
            Statetakable = TakableState.Taking;
            takenBy = Controller;
        }
    }

    ///Lorqu'on remet en main dans l'étui
    public override void Rack(GameObject target)
    {
        gameObject.transform.SetParent(target.transform);
        takeCollider.enabled = true;
        hitCollider.enabled = false;
        rigid.isKinematic = false;
        // Rack also sets Taking, but takenBy becomes None, so no controller counts as holding the
        // weapon.
        Statetakable = TakableState.Taking;
        takenBy = OVRInput.Controller.None;
    }

    ///Graceful release of a weapon
    public override void Throw(Vector3 strenght)
    {
        transform.parent = null;
        takeCollider.enabled = true;
        hitCollider.enabled = true;
        rigid.isKinematic = false;
        // The impulse is twice the given vector, so a release velocity of (0,0,3) becomes an
        // impulse of (0,0,6).
        rigid.AddForce(strenght * 2, ForceMode.Impulse);
        Statetakable = TakableState.NotTaken;
        takenBy = OVRInput.Controller.None;
    }
    
    public override void Throw(Vector3 strenght, Vector3 torque)
    {
        transform.parent = null;
        takeCollider.enabled = true;
        hitCollider.enabled = true;
        rigid.isKinematic = false;
        rigid.AddForce(strenght * 2, ForceMode.Impulse);
        rigid.AddTorque(torque, ForceMode.Impulse);
        Statetakable = TakableState.NotTaken;
        takenBy = OVRInput.Controller.None;
    }

    protected abstract override float DamageDeal { get; set; }

}
