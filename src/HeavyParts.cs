/*
 * Controls one robot limb's rigidbodies on behalf of HeavyBots. Animate makes them kinematic with
 * discrete collision and disables this script. UnAnimate and Kill make them dynamic with
 * continuous dynamic collision. When the first rigidbody is dynamic and asleep, Update marks the
 * limb's disappear-shader managers as dead, and their DestroyObj event destroys the limb.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeavyParts : MonoBehaviour
{

    [SerializeField]
    HeavyBots WeaponsRagDoll;

    [SerializeField]
    List<Rigidbody> rigids;

    public CharacterJoint joint;

    [SerializeField]
    Material mat;

    RobotDisappearShaderManager[] robotDisappearShader;

    Transform Parent;
    // Use this for initialization
    protected void Awake()
    {
        robotDisappearShader = GetComponentsInChildren<RobotDisappearShaderManager>();
        foreach (RobotDisappearShaderManager robotshader in robotDisappearShader)
        {
            robotshader.DestroyObj += DeletePart;
            // Every manager starts out not dead, so Update alone decides when it fades.
            robotshader.isDead = false;
        }

        Parent = transform.parent;

        // The joint is fetched only when a HeavyBots reference is assigned.
        if (WeaponsRagDoll != null)
        {
            joint = GetComponent<CharacterJoint>();
        }
    }

    // Update is called once per frame
    protected void Update()
    {
        // Only rigids[0] is checked, so the list must contain at least one body.
        if (!rigids[0].isKinematic && rigids[0].IsSleeping())
        {
            foreach (RobotDisappearShaderManager robotshader in robotDisappearShader)
            {
                robotshader.isDead = true;
            }
        }

    }

    private void DeletePart()
    {
        Destroy(transform.gameObject);
    }

    public void Animate()
    {
        foreach (Rigidbody rigi in rigids)
        {
            rigi.isKinematic = true;
            rigi.collisionDetectionMode = CollisionDetectionMode.Discrete;
        }
        this.enabled = false;
    }

    public void UnAnimate()
    {
        foreach (Rigidbody rigi in rigids)
        {
            rigi.isKinematic = false;
            // Continuous dynamic detection is used while the limb moves freely, and Animate
            // switches back to discrete.
            rigi.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }
    }

    public void Kill()
    {
        foreach (Rigidbody rigi in rigids)
        {
            rigi.isKinematic = false;
            rigi.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }
    }
}
