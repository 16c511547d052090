/*
 * Melee weapon. Once grabbed it eases into its grip pose, then pins itself by freezing every
 * Rigidbody axis. It cuts anything carrying OnColliderEnnemiCut on contact and releases its
 * constraints when thrown. Its capsule is the grab collider, and Start sets damage to 10.
 */
using UnityEngine;

public class Sabre : BladedWeapons {
    float Damage;

    public Sabre () : base () { }
    /// <summary>
    /// Runs in place of Weapons.Awake without calling it; serialized references win over these
    /// GetComponent fallbacks.
    /// </summary>
    protected override void Awake () {
        if (takeCollider == null)
            takeCollider = GetComponent<CapsuleCollider> ();
        if (hitCollider == null)
            hitCollider = GetComponent<BoxCollider> ();
        if (rigid == null)
            rigid = GetComponent<Rigidbody> ();
        if (takePos == null)
            takePos = transform.GetChild (0);
        takenBy = OVRInput.Controller.None;
    }


    void Start () {
        takablestate = TakableState.NotTaken;
        Damage = 10;
        takeCollider.enabled = true;
        hitCollider.enabled = true;
    }

    /// <summary>
    /// Each Taking frame closes 10% of the remaining gap, so a gap of 0.1 falls below the 0.005
    /// arrival threshold after 29 frames (0.1·0.9^29 ≈ 0.0047). While Taking, the object needs a
    /// parent and a grandparent.
    /// </summary>
    protected override void Update () {
        switch (takablestate) {
            case TakableState.NotTaken:
                break;
            case TakableState.Taking:
                Vector3 _takePosition = takePos.localPosition;
                Vector3 _takeangle = takePos.localEulerAngles;
                // Under the right hand the grip pose is mirrored by negating the Y angle and the X
                // offset; unlike Takable, this check ignores takenBy.
                if (transform.parent.parent.name == "RightHandAnchor") {
                    _takeangle.y *= -1;
                    _takePosition.x *= -1;
                }
                gameObject.transform.localPosition = Vector3.Lerp (gameObject.transform.localPosition, -_takePosition, 0.1f);
                gameObject.transform.localRotation = Quaternion.Lerp (gameObject.transform.localRotation, Quaternion.Euler (_takeangle), 0.1f); 
                if (Vector3.Distance(gameObject.transform.localPosition, -_takePosition) < 0.005f)
                {
                    takablestate = TakableState.Taked;
                    // Dynamic but with every axis frozen, so physics cannot move it out of the
                    // hand.
                    rigid.isKinematic = false;
                    rigid.constraints = RigidbodyConstraints.FreezePositionX
                                        | RigidbodyConstraints.FreezePositionY
                                        | RigidbodyConstraints.FreezePositionZ
                                        | RigidbodyConstraints.FreezeRotationX
                                        | RigidbodyConstraints.FreezeRotationY
                                        | RigidbodyConstraints.FreezeRotationZ;
                }
                break;
            case TakableState.Taked:
                break;
        }
    }

    /// <summary>
    /// Always returns false, whatever the type.
    /// </summary>
    public override bool Attack (FireWeapons.ShootingType type) {
        return false;
    }

    public override void Throw (Vector3 strenght) {
        base.Throw (strenght);
        // Base Throw leaves the constraints frozen; clearing them here is what lets the thrown
        // body move.
        rigid.constraints = RigidbodyConstraints.None;
        rigid.isKinematic = false;
    }

    public override void Throw (Vector3 strenght, Vector3 torque) {
        base.Throw (strenght, torque);
        rigid.constraints = RigidbodyConstraints.None;
        rigid.isKinematic = false;
    }

    /// <summary>
    /// Fires in any state, whether held, thrown or resting.
    /// </summary>
    private void OnCollisionEnter (Collision collision)
    {
        OnColliderEnnemiCut onColliderEnemyCut = collision.collider.gameObject.GetComponent<OnColliderEnnemiCut>();
        if (onColliderEnemyCut)
            onColliderEnemyCut.Cut();
    }

    protected override float DamageDeal {
        get {
            return Damage;
        }
        set {
            Damage = value;
        }
    }
}
