/*
 * Snaps loose upgrades touching its trigger onto the first child RackByAdds whose Type matches. An
 * upgrade counts as loose only while no controller holds it and it has no parent.
 */
using UnityEngine;

public class UpgradeGrabber : MonoBehaviour
{
    RackByAdds[] listRack;

    private void Awake() {
        listRack = GetComponentsInChildren<RackByAdds>();
    }

    private void Update() {
    }

    private void OnTriggerStay(Collider other) {
        WeaponsUpgrades weapUpgrade = other.GetComponent<WeaponsUpgrades>();
        if(weapUpgrade) {
            // After Rack the upgrade has a parent, so later stays skip it.
            if(weapUpgrade.TakenBy == OVRInput.Controller.None && weapUpgrade.transform.parent == null) {
                foreach(RackByAdds item in listRack) {
                    if (weapUpgrade.GetADDType() == item.Type) {
                        weapUpgrade.Rack(item.gameObject);
                        break;
                    }
                }
            }
        }
        
    }
}
