/*
 * Offers a set of weapon attachments as choices. When enabled, it fills child slots with copies of
 * the ADDS prefabs that suit the referenced weapon. Each frame it looks for a slot that is active
 * but empty and reports that to the PCButtonsScript canvas. RefWeapon must be set before the
 * object is enabled, because only OnEnable reads it, and disabling clears and hides every slot.
 */
using UnityEngine;

public class AddGotChosen : MonoBehaviour {

    // inspector properties
    [SerializeField]
    private PCButtonsScript refCanvas;

    [SerializeField]
    private GameObject[] ADDS;


    // private variables
    private FireWeapons refWeapon;

    /// <summary>
    /// Setting this while the object is already enabled has no effect until the next enable.
    /// </summary>
    public FireWeapons RefWeapon
    {
        get
        {
            return refWeapon;
        }

        set
        {
            refWeapon = value;
        }
    }

    void Start () {

    }

    void OnEnable()
    {
        // Slot i under this transform pairs with ADDS[i], so the object needs at least as many
        // children as ADDS has entries. An entry without WeaponsUpgrades, a null RefWeapon, or a
        // weapon type other than the four below leaves its slot untouched.
        for (int i = 0; i < ADDS.Length; ++i)
        {
            WeaponsUpgrades temp = ADDS[i].GetComponent<WeaponsUpgrades>();
            if (temp && refWeapon != null)
            {
                if (refWeapon.Type == WeaponsType.SMG)
                {
                    // Magazine entries for other weapon types are skipped. For example, with an AR
                    // weapon a PISTOL_MAG or SMG_MAG entry leaves its slot hidden, while an AR_MAG
                    // entry is shown.
                    if (temp.GetADDObject() != ADDSOBJECT.AR_MAG && temp.GetADDObject() != ADDSOBJECT.PISTOL_MAG)
                    {
                        transform.GetChild(i).gameObject.SetActive(true);
                        GameObject.Instantiate(ADDS[i], transform.GetChild(i));
                    }
                }
                else if (refWeapon.Type == WeaponsType.AR)
                {
                    if (temp.GetADDObject() != ADDSOBJECT.PISTOL_MAG && temp.GetADDObject() != ADDSOBJECT.SMG_MAG)
                    {
                        transform.GetChild(i).gameObject.SetActive(true);
                        GameObject.Instantiate(ADDS[i], transform.GetChild(i));
                    }
                }
                else if (refWeapon.Type == WeaponsType.GUN )
                {
                    if (temp.GetADDObject() != ADDSOBJECT.SMG_MAG && temp.GetADDObject() != ADDSOBJECT.AR_MAG)
                    {
                        transform.GetChild(i).gameObject.SetActive(true);
                        GameObject.Instantiate(ADDS[i], transform.GetChild(i));
                    }
                }
                else if (refWeapon.Type == WeaponsType.SHOTGUN)
                {
                    // The shotgun branch excludes all three magazine kinds, so it shows only
                    // non-magazine entries.
                    if (temp.GetADDObject() != ADDSOBJECT.SMG_MAG && temp.GetADDObject() != ADDSOBJECT.AR_MAG && temp.GetADDObject() != ADDSOBJECT.PISTOL_MAG)
                    {
                        transform.GetChild(i).gameObject.SetActive(true);
                        GameObject.Instantiate(ADDS[i], transform.GetChild(i));
                    }
                }
            }
        }
    }

	void Update () {
	    // StartChooseADD is called on every frame that the check holds, not just once.
	    if (isChosen())
            refCanvas.StartChooseADD();
	}

    // check if there is an add chose
    public bool isChosen()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            // A slot counts as chosen when it is active yet empty, so filled slots and hidden
            // slots do not count. OnEnable fills every slot it activates, so this turns true only
            // once a copy has been removed from its slot.
            if (transform.GetChild(i).childCount == 0 && transform.GetChild(i).gameObject.activeSelf == true)
            {
                return true;
            }
        }
        return false;
    }

    void OnDisable()
    {
        DestroyNotChosenADDS();
    }

    public void DestroyNotChosenADDS()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            if(transform.GetChild(i).childCount != 0)
            {
                // Only the first child of each slot is destroyed. The slot is also hidden, so
                // isChosen ignores it even before the deferred Destroy completes.
                Destroy(transform.GetChild(i).GetChild(0).gameObject);
            }
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
