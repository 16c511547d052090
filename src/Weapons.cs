/*
 * Base for weapons with a Rigidbody and separate grab and hit colliders. Each hand-off sets
 * colliders, kinematic state, parent, Statetakable and takenBy together. Stored or held weapons
 * are kinematic with the hit collider on, racked ones kinematic with only the grab collider on,
 * and thrown ones dynamic with both colliders on. OnInstantiate and OnDrop set these outside the
 * grab cycle.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public abstract class Weapons : Takable, ITakable {
    [SerializeField] protected Collider hitCollider;
    [SerializeField] protected Rigidbody rigid;

    protected abstract float DamageDeal { get; set; }

    public abstract bool Attack(FireWeapons.ShootingType type);

    /// <summary>
    /// Takable's fallbacks plus a BoxCollider for hits and the required Rigidbody; base.Awake is
    /// not called.
    /// </summary>
    protected override void Awake () {
        if (takeCollider == null)
            takeCollider = GetComponent<SphereCollider> ();
        if (hitCollider == null)
            hitCollider = GetComponent<BoxCollider> ();
        if (rigid == null)
            rigid = GetComponent<Rigidbody> ();
        if (takePos == null)
            takePos = transform.GetChild (0);
        takenBy = OVRInput.Controller.None;
    }

    public override Transform TakenPos {
        get { return takePos; }
    }

    public override Collider TakeCollider {
        get { return takeCollider; }
    }

    public override Collider HitCollider {
        get { return hitCollider; }
    }

    public override void Loot(GameObject target) { // S'appelle pour storer une arme dans le dos
        gameObject.transform.SetParent(target.transform);
        takeCollider.enabled = false;
        hitCollider.enabled = true;
        // Kinematic, so physics does not fight the parent while the weapon eases in.
        rigid.isKinematic = true;
        Statetakable = TakableState.Taking;
    }

    public override void Loot(GameObject target, OVRInput.Controller Controller) { // S'appelle quand la main se ferme sur l'item
        // A grab is refused only once the weapon is Taked; while still Taking, another controller
        // can take it over.
        if (takablestate != TakableState.Taked) {
            gameObject.transform.SetParent (target.transform);
            takeCollider.enabled = false;
            hitCollider.enabled = true;
            rigid.isKinematic = true;
            Statetakable = TakableState.Taking;
            takenBy = Controller;
        }
    }

    public override void Rack (GameObject target) { // S'appelle quand l'utilisateur lache l'item
        gameObject.transform.SetParent(target.transform);
        takeCollider.enabled = true;
        hitCollider.enabled = false;
        rigid.isKinematic = true;
        Statetakable = TakableState.Taking;
        takenBy = OVRInput.Controller.None;
    }

    public override void Throw(Vector3 strenght) { // S'appelle quand l'utilisateur lance l'item
        transform.parent = null;
        takeCollider.enabled = true;
        hitCollider.enabled = true;
        rigid.isKinematic = false;
        // The impulse is doubled: strenght (0, 1, 3) applies (0, 2, 6).
        rigid.AddForce(strenght * 2, ForceMode.Impulse);
        Statetakable = TakableState.NotTaken;
        takenBy = OVRInput.Controller.None;
    }

    public override void Throw(Vector3 strenght, Vector3 torque) { // S'appelle quand l'utilisateur lance l'item
        transform.parent = null;
        takeCollider.enabled = true;
        hitCollider.enabled = true;
        rigid.isKinematic = false;
        rigid.AddForce(strenght * 2, ForceMode.Impulse);
        // Torque is applied as given, without doubling.
        rigid.AddTorque(torque, ForceMode.Impulse);
        Statetakable = TakableState.NotTaken;
        takenBy = OVRInput.Controller.None;
    }

    public override Rigidbody Rigidbody {
        get { return rigid; }
    }

    /// <summary>
    /// Resolves references as Awake does, then leaves the weapon inert: both colliders off and
    /// kinematic, with its state untouched.
    /// </summary>
    public void OnInstantiate () {
        if (takeCollider == null)
            takeCollider = GetComponent<SphereCollider> ();
        if (hitCollider == null)
            hitCollider = GetComponent<BoxCollider> ();
        if (rigid == null)
            rigid = GetComponent<Rigidbody> ();
        if (takePos == null)
            takePos = transform.GetChild (0);
        takenBy = OVRInput.Controller.None;
        takeCollider.enabled = false;
        hitCollider.enabled = false;
        rigid.isKinematic = true;
    }

    /// <summary>
    /// Lets the weapon fall with only the grab collider on; Statetakable is not changed.
    /// </summary>
    public void OnDrop () {
        takenBy = OVRInput.Controller.None;
        takeCollider.enabled = true;
        hitCollider.enabled = false;
        rigid.isKinematic = false;
        transform.parent = null;
    }
}
