/*
 * Inspector settings for an AI's weapon; StateWait reads WeaponRange as its shooting distance.
 */
using UnityEngine;

public class WeaponAI : MonoBehaviour    
{
    //Handing Info
    public bool IsTwoHanded = true;
    public float WeaponRange = 30;

    //shooting 
    public float firerate = 10;     // bullets /s
    public float InnacuracyAngle = 5;
    public float BulletVelocity = 35;
}
