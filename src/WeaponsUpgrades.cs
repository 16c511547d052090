/*
 * Grabbable attachment exposing its slot type, concrete attachment and an Inspector-set Stat; grab
 * behavior comes from Takable.
 */
using UnityEngine;

public class WeaponsUpgrades : Takable {

    [SerializeField]
    ADDSTYPE mType;

    [SerializeField]
    ADDSOBJECT mObj;

    [SerializeField]
    float stat;


    public float Stat {
        get {
            return stat;
        }
    }

    public ADDSTYPE GetADDType()
    {
        return mType;
    }

    public ADDSOBJECT GetADDObject()
    {
        return mObj;
    }
}
