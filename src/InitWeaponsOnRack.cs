/*
 * Maps the weapons and attachments on the saved belt to rack prefabs. The caller's object name
 * picks the slot: a name containing "Left" reads LeftWeapon, otherwise one containing "Right"
 * reads RightWeapon. The slot's weapon type or attachment type and object then select a serialized
 * prefab. Both methods load WeaponsManager first when it reports notLoaded, and a combination with
 * no match returns null.
 */
using UnityEngine;

public class InitWeaponsOnRack : MonoBehaviour {

    [SerializeField]
    GameObject katana, pistol, ar, smg, shotgun;
    [SerializeField]
    GameObject[] ADDS;

    public GameObject GetGoodUpgrade(string goName)
    {
        // Loading first ensures GetWeaponsOnBelt holds the saved belt before it is read.
        if (WeaponsManager.notLoaded)
        {
            WeaponsManager.LoadWeapons();
        }

        // "Left" is tested first, so a name containing both words is treated as the left slot.
        if (goName.Contains("Left"))//Left
        {
            switch (WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetAdds().GetAddType())
            {
                case ADDSTYPE.MAGS:
                    // Each inner switch only returns for objects valid for its type; a pairing
                    // such as MAGS with LASER breaks out and ends in the final null.
                    switch (WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetAdds().GetObject())
                    {
                        case ADDSOBJECT.AR_MAG:
                            return ADDS[0];
                           
                        case ADDSOBJECT.PISTOL_MAG:
                            return ADDS[4];
                           
                        case ADDSOBJECT.SMG_MAG:
                            return ADDS[9];
                           
                    }break;
                case ADDSTYPE.SIDE:
                    switch (WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetAdds().GetObject())
                    {
                        case ADDSOBJECT.LASER:
                            return ADDS[1];
                            
                    }

                    break;
                case ADDSTYPE.CANNONEND:
                    switch (WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetAdds().GetObject())
                    {
                        case ADDSOBJECT.SILENCOR1:
                            return ADDS[7];
                           
                        case ADDSOBJECT.SILENCOR2:
                            return ADDS[8];
                           
                    }
                    break;  
                case ADDSTYPE.SIGHT:  
                    switch (WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetAdds().GetObject())
                    {
                        case ADDSOBJECT.OPTIC1:
                            return ADDS[2];
                           
                        case ADDSOBJECT.OPTIC2:
                            return ADDS[3];
                            
                        case ADDSOBJECT.REDDOT1:
                            return ADDS[5];
                            
                        case ADDSOBJECT.REDDOT2:
                            return ADDS[6];
                            
                    }
                    break;
                    
            }
    }

    else if (goName.Contains("Right"))
    {
        // The right slot uses the same index table as the left one, so both hands share the
        // prefabs in ADDS.
        switch (WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetAdds().GetAddType())
        {
            case ADDSTYPE.MAGS:
                switch (WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetAdds().GetObject())
                {
                    case ADDSOBJECT.AR_MAG:
                        return ADDS[0];
                        
                    case ADDSOBJECT.PISTOL_MAG:
                        return ADDS[4];
                        
                    case ADDSOBJECT.SMG_MAG:
                        return ADDS[9];
                        
                }break;
            case ADDSTYPE.SIDE:
                switch (WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetAdds().GetObject())
                {
                    case ADDSOBJECT.LASER:
                        return ADDS[1];
                        
                }

                break;
            case ADDSTYPE.CANNONEND:
                switch (WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetAdds().GetObject())
                {
                    case ADDSOBJECT.SILENCOR1:
                        return ADDS[7];
                        
                    case ADDSOBJECT.SILENCOR2:
                        return ADDS[8];
                        
                }
                break;
            case ADDSTYPE.SIGHT:
                switch (WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetAdds().GetObject())
                {
                    case ADDSOBJECT.OPTIC1:
                        return ADDS[2];
                        
                    case ADDSOBJECT.OPTIC2:
                        return ADDS[3];
                        
                    case ADDSOBJECT.REDDOT1:
                        return ADDS[5];
                        
                    case ADDSOBJECT.REDDOT2:
                        return ADDS[6];
                        
                }
                break;

        }

    }
        // Reached for an unmatched attachment or a name containing neither "Left" nor "Right".
        return null;
    }

    public GameObject GetGoodWeapon(string goName)
    {
        if (WeaponsManager.notLoaded)
        {
            WeaponsManager.LoadWeapons();
        }


        if (goName.Contains("Left"))//Left
        {
            // GUN maps to pistol, while AR, SHOTGUN and SMG map to the fields of the same names.
            switch (WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetWeapon())
            {
                case WeaponsType.GUN:
                        return pistol;
                    

                case WeaponsType.AR:
                        return ar;
                  

                case WeaponsType.SHOTGUN:
                        return shotgun;
                    

                case WeaponsType.SMG:
                        return smg;
                   
            }

        }

        else if (goName.Contains("Right"))
        {
            switch (WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetWeapon())
            {
                case WeaponsType.GUN:
                        return pistol;
                    

                case WeaponsType.AR:
                        return ar;
                    

                case WeaponsType.SHOTGUN:
                       return shotgun;
                   

                case WeaponsType.SMG:
                        return smg;
                    
            }

        }
        else
        {
             // Only a name with neither "Left" nor "Right" gets the katana, so a sword rack is
             // told apart purely by its name.
             return katana;

        }

        // Reached when the slot holds a weapon type outside the four cases above.
        return null;

    }
}
