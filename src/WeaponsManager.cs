/*
 * Data model and loader for the weapons on the belt. ADDS pairs an attachment slot type with a
 * concrete attachment, CompleteWeapon pairs a weapon type with one ADDS, and WeaponsToSave holds a
 * left and a right CompleteWeapon. WeaponsManager keeps one static WeaponsToSave and loads it
 * once, from whichever of Update or LoadWeapons runs first.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public struct ADDS
{
    ADDSTYPE mAddType;

    ADDSOBJECT mAddObject;

    public ADDS( ADDSTYPE addType, ADDSOBJECT addObject )
    {
        mAddType = addType;
        mAddObject = addObject;
    }

    public void SetType( ADDSTYPE addType )
    {
        mAddType = addType;
    }

    public void SetObject( ADDSOBJECT addObject )
    {
        mAddObject = addObject;
    }

    public void SetAdd( ADDS add )
    {
        mAddType = add.mAddType;
        mAddObject = add.mAddObject;
    }

    public ADDSTYPE GetAddType()
    {
        return mAddType;
    }

    public ADDSOBJECT GetObject()
    {
        return mAddObject;
    }
}

[System.Serializable]
public enum ADDSTYPE
{
    NONE,
    SIGHT,
    SIDE,
    CANNONEND,
    MAGS
};

[System.Serializable]
public enum ADDSOBJECT
{
    NONE,
    AR_MAG,
    PISTOL_MAG,
    SMG_MAG,
    LASER,
    OPTIC1,
    OPTIC2,
    REDDOT1,
    REDDOT2,
    SILENCOR1,
    SILENCOR2
};

public enum WeaponsType
{
    GUN,
    AR,
    SMG,
    SHOTGUN
};

[System.Serializable]
public class CompleteWeapon
{
    WeaponsType     mType;
    ADDS            mAdd;
    
    public CompleteWeapon()
    {
        mType     =   WeaponsType.GUN;
        // mAdd is a struct field, so SetAdd changes it in place; the default is GUN with no
        // attachment.
        mAdd.SetAdd(new ADDS(ADDSTYPE.NONE, ADDSOBJECT.NONE));
    }

    public CompleteWeapon(WeaponsType type, ADDS add1)
    {
        mType = type;
        mAdd.SetAdd(add1);
    }

    public WeaponsType GetWeapon()
    {
        return mType;
    }

    public void SetWeapon(WeaponsType type)
    {
        mType = type;
    }


    public void SetAdd( ADDS add )
    {
        mAdd.SetAdd(add);
    }
    /// <summary>
    /// Returns a copy of the struct, so calling setters on the result leaves this weapon unchanged;
    /// use SetAdd instead.
    /// </summary>
    public ADDS GetAdds()
    {
        return mAdd;
    }

    public void RemoveAdd()
    {
        mAdd.SetAdd( new ADDS( ADDSTYPE.NONE, ADDSOBJECT.NONE ) );
    }
   
}

[System.Serializable]
public class WeaponsToSave
{
    public CompleteWeapon LeftWeapon;
    public CompleteWeapon RightWeapon;

    public WeaponsToSave()
    {
        LeftWeapon = new CompleteWeapon();
        RightWeapon = new CompleteWeapon();

    }
}

public class WeaponsManager : MonoBehaviour
{
    protected static WeaponsToSave weaponsOnBelt;

    public static WeaponsToSave GetWeaponsOnBelt
    {
        get
        {
            // Created lazily, so callers never get null, even before loading.
            if( weaponsOnBelt == null )
            {
                weaponsOnBelt = new WeaponsToSave();
            }
            
            return weaponsOnBelt;
        }
        set { weaponsOnBelt = value; }
    }

    /// <summary>
    /// Static, so the load runs once for every WeaponsManager and scene until something sets this
    /// back to true.
    /// </summary>
    public static bool              notLoaded = true;


    private void Update() {
        if (notLoaded) {
            notLoaded = false;
            // A missing save file gives fresh defaults; otherwise SaveLoadClass.LoadWeapons reads
            // it.
            if (!File.Exists (Application.persistentDataPath + "/saveWeapons.hbep"))
                weaponsOnBelt = new WeaponsToSave ();
            else
                SaveLoadClass.LoadWeapons ();
        }
    }

    public static void LoadWeapons()
    {
        if ( notLoaded )
        {
            notLoaded = false;

            if (!File.Exists( Application.persistentDataPath + "/saveWeapons.hbep" ))
                weaponsOnBelt = new WeaponsToSave();
            else
                SaveLoadClass.LoadWeapons();
        }
    }
}
