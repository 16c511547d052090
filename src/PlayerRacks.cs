/*
 * A player rack slot that keeps one weapon on hand. Awake picks the weapon and upgrade prefabs by
 * this object's name from InitWeaponsOnRack in a parent; Start spawns the first weapon. When the
 * weapon moves to another parent, Update forgets it and spawns a new one ReloadTime seconds later,
 * while TimeReload reports the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerRacks : MonoBehaviour {

    [HideInInspector]
    public GameObject weaponsPrefab;
    [HideInInspector]
    public GameObject upgradePrefab;
    GameObject go;
    [SerializeField]
    float ReloadTime;
    float time;

    [SerializeField]
    RackSpacePlayer Rackspace;
    OVRCameraRig rig;

    private void Awake()
    {
        weaponsPrefab = GetComponentInParent<InitWeaponsOnRack>().GetGoodWeapon(name);
        upgradePrefab = GetComponentInParent<InitWeaponsOnRack>().GetGoodUpgrade(name);
    }

    // Use this for initialization
    void Start()
    {
        time = Time.time;
        go = null;
        InstantiateWeapon();
    }

    // Update is called once per frame
    void Update()
    {
        // A weapon reparented away counts as taken and restarts the countdown. A weapon destroyed
        // while still here compares equal to null without resetting time.
        if(go&&go.transform.parent&&go.transform.parent!=transform)
        {
            go = null;
            time = Time.time;
        }
        // With ReloadTime 5 and a weapon taken at t = 10, the next one spawns once Time.time
        // passes 15.
        if((time+ReloadTime<Time.time)&&go==null)
        {
            InstantiateWeapon();
        }
    }
    public void InstantiateWeapon()
    {
        go = Instantiate(weaponsPrefab, transform.position, Quaternion.identity, transform);
        Quaternion rot = Quaternion.Euler(new Vector3(90, 0, 0));
        Weapons weap = go.GetComponent<Weapons>();

        weap.Statetakable = TakableState.NotTaken;
        weap.Rigidbody.isKinematic = true;
        weap.TakeCollider.enabled = true;
        weap.HitCollider.enabled = false;
        go.transform.localRotation = rot;
        InstantiateUpgrade();
    }
    public void InstantiateUpgrade()
    {
        Weapons weap = go.GetComponent<Weapons>();
        // Only FireWeapons have upgrade slots; the first slot whose type matches the upgrade's ADD
        // type gets it, and break keeps it to one.
        if (weap is FireWeapons)
        {
            foreach (UpgradesRacks u in (weap as FireWeapons).GetUpgradePosList)
            {
                if (upgradePrefab && u.Type == upgradePrefab.GetComponent<WeaponsUpgrades>().GetADDType())
                {
                    u.upgrade = upgradePrefab;
                    u.InstantiateNewUpgrade();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Seconds left while empty, e.g. 3 at t = 12 in the example above; 0 while a weapon sits here.
    /// </summary>
    public float TimeReload
    {
        get
        {
            if (go == null)
            {
                return time + ReloadTime - Time.time;
            }
            else
            {
                return 0f;
            }
        }
    }

    public float maxTimeReload
    {
        get
        {
            return ReloadTime;
        }
    }
}
