/*
 * Rack slot that spawns a non-grabbable copy of its upgrade for a weapon and applies magazine
 * stats.
 */
using UnityEngine;

public class UpgradesRacks : MonoBehaviour {

    [SerializeField]
    ADDSTYPE type;

    public FireWeapons weapon;

    public GameObject upgrade;

    public ADDSTYPE Type {
        get {
            return type;
        }
    }

    public void InstantiateNewUpgrade () {
        if (upgrade != null) {
            // Read from the prefab before upgrade is replaced by the clone, which is then placed
            // at the prefab's grip pose.
            WeaponsUpgrades upgrades = upgrade.GetComponent<WeaponsUpgrades> ();
            upgrade = Instantiate (upgrade, transform.position, Quaternion.identity, transform);
            upgrade.transform.localRotation = upgrades.TakenPos.localRotation;
            upgrade.transform.localPosition = upgrades.TakenPos.localPosition;
            upgrade.layer = LayerMask.NameToLayer("Default");
            if (Type == ADDSTYPE.MAGS) {
                // For MAGS, Stat 5 turns 12/12 into 17/17.
                weapon.loadermax += upgrades.Stat;
                weapon.loadercurrent += upgrades.Stat;
            }
            Destroy (upgrade.GetComponent<Takable>());
        }
    }
}
