/*
 * Pistol that starts not taken and fires one shot per trigger press while its loader has
 * ammunition; Autofire requests sent while the trigger is held are refused.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pistolet : FireWeapons
{
    private void Start()
    {
        takablestate = TakableState.NotTaken;
    }
    

    #region interface
    // renvoi si oui ou non le type correspond au type de tir
    public override bool Attack(FireWeapons.ShootingType type)
    {
        // Switches on the weapon's own mode: only TriggerOneByOne fires, and only for a matching
        // request; loadercurrent 1 fires once and leaves 0.
        switch (Shootingtype)
        {
            case FireWeapons.ShootingType.Autofire:
                break;
            case FireWeapons.ShootingType.TriggerOneByOne:
                if (type == Shootingtype && loadercurrent > 0)
                {
                    Shoot();
                    loadercurrent--;
                    lastfire = Time.time;
                    return true;
                }
                break;
            default:
                return false;
        }
        return false;
    }


	#endregion
}
