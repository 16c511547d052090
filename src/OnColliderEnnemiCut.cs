/*
 * Body part whose Cut call detaches the owning weapon through this rigidbody.
 */
using UnityEngine;

public class OnColliderEnnemiCut : OnColliderEnnemi
{

    public override void Cut()
    {
        weap.Cut(rigid);
    }

}
