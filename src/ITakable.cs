/*
 * Contract for grabbable items: loot into a hand or holder, rack, throw, and expose the grip
 * transform, collider, rigidbody, grab state and holding controller.
 */
using UnityEngine;

public interface ITakable {
    void Loot(GameObject target);
    void Loot(GameObject target, OVRInput.Controller TakenBy);
    void Rack(GameObject target);
    void Throw(Vector3 strenght);

    Transform TakenPos { get; }
    Collider TakeCollider { get; }
    Rigidbody Rigidbody { get; }
    TakableState Statetakable { get; set; }
    OVRInput.Controller TakenBy { get; }
}
