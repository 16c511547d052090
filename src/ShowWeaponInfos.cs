/*
 * Shows the name, icon, fire rate, shot type and magazine size of the weapon held by the hand that
 * PCButtonsScript passes through SetterActiveHand. Start collects the icon group's children and
 * hides them all. LoadWeaponInfos then shows only the icon matching the weapon and fills the four
 * texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowWeaponInfos : MonoBehaviour {

    // Initailized by PCButtonsScript
    HandsWeapon activeHand;

    [SerializeField] GameObject refIconGroup;
    GameObject[] Icons;

    [SerializeField] Text Name;
    [SerializeField] Text FireRate;
    [SerializeField] Text ShotType;
    [SerializeField] Text Magazine;

    // Use this for initialization
    void Start () {
        Icons = new GameObject[refIconGroup.transform.childCount];

        for (int i = 0; i < refIconGroup.transform.childCount; i++)
        {
            Icons[i] = refIconGroup.transform.GetChild(i).gameObject;
            Icons[i].SetActive(false);
        }
    }

    private void OnEnable()
    {
        
    }

    // Update is called once per frame
    void Update () {

    }
    public void LoadWeaponInfos()
    {
        // With no hand set, nothing on the panel changes. Start must have filled Icons before this
        // runs.
        if (activeHand != null)
        {
            Name.text = "NAME : ";

            // The checks are case-sensitive and run in this order, so a name holding "AR" wins
            // over "GUN", and "Shotgun" is only reached when none of the others match. An
            // unmatched name leaves just "NAME : " and the previous icon.
            if (activeHand.EquippedWeapon.name.Contains("AR"))
            {
                Name.text += "Assault Rifle";
                DisableAllIcons();
                Icons[0].SetActive(true);

            }
            else if (activeHand.EquippedWeapon.name.Contains("GUN"))
            {
                Name.text += "Pistol";
                DisableAllIcons();
                Icons[1].SetActive(true);
            }

            else if (activeHand.EquippedWeapon.name.Contains("SMG"))
            {
                Name.text += "Sub-Machine Gun";
                DisableAllIcons();
                Icons[2].SetActive(true);
            }

            else if (activeHand.EquippedWeapon.name.Contains("Shotgun"))
            {
                Name.text += "Shotgun";
                DisableAllIcons();
                Icons[3].SetActive(true);
            }
            FireWeapons weapon = activeHand.EquippedWeapon.GetComponent<FireWeapons>();
            FireRate.text = "FIRERATE : " + weapon.FireRate;

            // Other shooting modes leave the previous shot-type text in place.
            if (weapon.ShootingMode == FireWeapons.ShootingType.Autofire)
                ShotType.text = "SHOT TYPE : Auto";
            else if (weapon.ShootingMode == FireWeapons.ShootingType.TriggerOneByOne)
                ShotType.text = "SHOT TYPE : Single";

            Magazine.text = "MAGAZINE : " + weapon.MaxLoad;

        }
    }

    private void DisableAllIcons()
    {
        // Loops over the group's current child count, which must not exceed the size Icons had at
        // Start.
        for (int i = 0; i < refIconGroup.transform.childCount; i++)
        {
            Icons[i].SetActive(false);
        }
    }
    public HandsWeapon SetterActiveHand
    {
        set
        {
            activeHand = value;
        }
    }
}
