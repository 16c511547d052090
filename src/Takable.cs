/*
 * Base grabbable item. Loot and Rack parent it and set Taking; Update then eases it each frame
 * toward its grip pose until it settles as Taked. Throw unparents it back to NotTaken. takenBy
 * names the holding controller and is None while racked or free.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Takable : MonoBehaviour, ITakable {
    [SerializeField] protected Transform takePos;
    [SerializeField] protected Collider takeCollider;
    protected TakableState takablestate;
    protected OVRInput.Controller takenBy;

    /// <summary>
    /// Serialized references are kept; otherwise the SphereCollider becomes the grab collider and
    /// the first child the grip point.
    /// </summary>
    protected virtual void Awake () {
        if (takeCollider == null)
            takeCollider = GetComponent<SphereCollider> ();
        if (takePos == null)
            takePos = transform.GetChild (0);
        takenBy = OVRInput.Controller.None;
    }

    protected virtual void Update () {
        // Only Taking does any work; the other two states leave the transform alone.
        switch (takablestate) {
            case TakableState.NotTaken:
                break;
            case TakableState.Taking:
                Vector3 _takePosition = takePos.localPosition;
                Vector3 _takeangle = takePos.localEulerAngles;
                // Mirroring needs a holding controller, so racked items keep the raw pose.
                if (transform.parent.parent.name == "RightHandAnchor" && takenBy != OVRInput.Controller.None) {
                    _takeangle.y *= -1;
                    _takePosition.x *= -1;
                }
                // The target is the negated grip offset, and each frame closes 10% of the gap: 0.2
                // becomes 0.18, then 0.162.
                gameObject.transform.localPosition = Vector3.Lerp (gameObject.transform.localPosition, -_takePosition, 0.1f);
                gameObject.transform.localRotation = Quaternion.Lerp (gameObject.transform.localRotation, Quaternion.Euler (_takeangle), 0.1f);
                // Unity's == on Vector3 and Quaternion compares approximately, so the item settles
                // once both are within that tolerance.
                if(gameObject.transform.localPosition == -_takePosition && gameObject.transform.localRotation == Quaternion.Euler (_takeangle)) {
                    takablestate = TakableState.Taked;
                }
                break;
            case TakableState.Taked:
                break;
        }
    }

    public virtual Transform TakenPos {
        get { return takePos; }
    }

    public virtual Collider TakeCollider {
        get { return takeCollider; }
    }

    public virtual Collider HitCollider {
        get { return null; }
    }

    /// <summary>
    /// Hides the grab collider; takenBy is left unchanged.
    /// </summary>
    public virtual void Loot(GameObject target) { // S'appelle pour storer une arme dans le dos
        gameObject.transform.SetParent (target.transform);
        Statetakable = TakableState.Taking;
        if (takeCollider)
            takeCollider.enabled = false;
    }

    /// <summary>
    /// Leaves the grab collider as it was, unlike the storing overload.
    /// </summary>
    public virtual void Loot(GameObject target, OVRInput.Controller Controller) { // S'appelle quand la main se ferme sur l'item
        gameObject.transform.SetParent(target.transform);
        Statetakable = TakableState.Taking;
        takenBy = Controller;
    }

    /// <summary>
    /// Setting Taking makes Update ease the item into the holder pose as well.
    /// </summary>
    public virtual void Rack (GameObject target) { // S'appelle quand l'utilisateur lache l'item
        gameObject.transform.SetParent (target.transform);
        if (takeCollider)
            takeCollider.enabled = true;
        Statetakable = TakableState.Taking;
        takenBy = OVRInput.Controller.None;
    }

    /// <summary>
    /// The base does not use strenght; Weapons applies it as an impulse.
    /// </summary>
    public virtual void Throw(Vector3 strenght) { // S'appelle quand l'utilisateur lance l'item
        transform.parent = null;
        Statetakable = TakableState.NotTaken;
        if (takeCollider)
            takeCollider.enabled = true;
        takenBy = OVRInput.Controller.None;
    }

    public virtual void Throw (Vector3 strenght, Vector3 torque) { // S'appelle quand l'utilisateur lance l'item
        transform.parent = null;
        Statetakable = TakableState.NotTaken;
        if (takeCollider)
            takeCollider.enabled = true;
        takenBy = OVRInput.Controller.None;
    }

    public virtual Rigidbody Rigidbody {
        get { return null; }
    }

    public TakableState Statetakable {
        get { return takablestate; }
        set { takablestate = value; }
    }

    public OVRInput.Controller TakenBy {
        get { return takenBy; }
    } 
}
