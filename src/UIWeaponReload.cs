/*
 * Shows a reload progress fill for the weapon type of the linked PlayerRacks. Start caches the
 * weapon images and child animators, hides all children and derives the type from the rack's
 * prefab name. Each frame, UpdateTimer turns the rack's TimeReload into a fraction, and once that
 * fraction drops to 0.3 or below, the type's update fades its image pair in and fills the front
 * image. At 0.95 the fill snaps to full and a scale animation plays. After CheckEndAnim sees that
 * animation end, LerpAppearDisappear fades the pair out and hides it. Pairs sit at indices 0-1,
 * 2-3, 4-5 and 6-7.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIWeaponReload : MonoBehaviour
{
    float maxReloadTime = 10;
    public float reloadTime;
    float reloadTimePercent;
    bool isReloaded = true;

    [SerializeField]
    public GameObject Rack;
    PlayerRacks playerRack;
    string WeaponName;

    [SerializeField]
    //Tous les gameobjects d'armes
    GameObject[] tabWeapons;
    //UI des armes
    Image[] tabImagesWeapons;

    //Tous les animateurs et game objects dans l'UI
    GameObject[] childs;
    Animator[] childsAnimators;

    WeaponsType myType;

    void Start ()
    {
        tabImagesWeapons = new Image[tabWeapons.Length];
        for(int i=0;i<tabWeapons.Length;i++)
        {
            tabImagesWeapons[i] = tabWeapons[i].GetComponent<Image>();
        }

        // childs has one slot beyond the child count, while childsAnimators has exactly one slot
        // per child. The type updates use indices 0 to 7, so at least eight children are expected.
        childs = new GameObject[transform.childCount+1];
        childsAnimators = new Animator[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            childs[i] = transform.GetChild(i).gameObject;
            childsAnimators[i] = childs[i].GetComponent<Animator>();
        }

        // The first image's colour is the shared visible colour, and the hidden colour is the same
        // with alpha 0.
        appearColor = tabImagesWeapons[0].color;//Image pistolet
        disappearColor = appearColor;
        disappearColor.a = 0;

        playerRack = Rack.GetComponent<PlayerRacks>();
        maxReloadTime = playerRack.maxTimeReload;
        WeaponName = playerRack.weaponsPrefab.name;

        DeactivateUnused();

        InitType();
    }


    /// <summary>
    /// Contains is case-sensitive, so "Shotgun" does not match GUN. Order still matters, so a name
    /// containing both SMG and GUN becomes GUN. With no match, myType keeps its default.
    /// </summary>
    private void InitType()
    {
        if (WeaponName.Contains("GUN"))
        {
            myType = WeaponsType.GUN;
        }
        else if(WeaponName.Contains("SMG"))
        {
            myType = WeaponsType.SMG;
        }
        else if (WeaponName.Contains("Shotgun"))
        {
            myType = WeaponsType.SHOTGUN;
        }
        else if (WeaponName.Contains("AR"))
        {
            myType = WeaponsType.AR;
        }

    }

    // Update is called once per frame
    void Update ()
    {
        UpdateTimer();
        updateActivesObjects();
    }

    void UpdateTimer()
    {
        // Only values strictly between 0 and maxReloadTime refresh reloadTime; outside that range
        // the last value is kept. Example: TimeReload 4 gives reloadTime 6, and with maxReloadTime
        // 10 that is 0.6.
        if (playerRack.TimeReload > 0 && playerRack.TimeReload < maxReloadTime)
        {
            reloadTime = maxReloadTime - playerRack.TimeReload ;
        }

        reloadTimePercent = reloadTime / maxReloadTime;
    }

    ///Update UI en fonction de l'arme utilisée.
    //Sur les switchs, il y a en premier l'image d'arrière plan puis l'image au premier plan.
    void updateActivesObjects()
    {

        if (!isReloaded)
        {
            switch (myType)
            {
                case WeaponsType.GUN:

                    updatePistol();
                    break;
                case WeaponsType.SMG:

                    updateRifle();
                    break;
                case WeaponsType.SHOTGUN:

                    updateShotgun();
                    break;
                case WeaponsType.AR:

                    updateAssault();
                    break;
                default:
                    break;
            }


        }else if (isReloaded && reloadTimePercent <= 0.3f && reloadTimePercent != 0)
        {
            isReloaded = false;
        }


        //Update disappear anim
        switch (myType)
        {
            case WeaponsType.GUN:
                
                // This runs every frame regardless of isReloaded, so a fade-out can finish after
                // the fill cycle has ended.
                CheckEndAnim(0);
                LerpAppearDisappear(tabImagesWeapons[0], tabImagesWeapons[1]);
                break;
            case WeaponsType.SMG:

                CheckEndAnim(2);
                LerpAppearDisappear(tabImagesWeapons[2], tabImagesWeapons[3]);
                break;
            case WeaponsType.SHOTGUN:

                CheckEndAnim(4);
                LerpAppearDisappear(tabImagesWeapons[4], tabImagesWeapons[5]);
                break;
            case WeaponsType.AR:

                CheckEndAnim(6);
                LerpAppearDisappear(tabImagesWeapons[6], tabImagesWeapons[7]);
                break;
            default:
                break;
        }

    }

    void updatePistol()
    {
        // An inactive image object sets appearing, and LerpAppearDisappear then reactivates the
        // pair and fades it in.
        if (!tabWeapons[0].gameObject.activeSelf)//Si l'arme est activé, on appear les armes
        {
            appearing = true;
        }


        tabImagesWeapons[1].fillAmount = reloadTimePercent;
        // For example, a fill of 0.96 snaps to 1 and ends the cycle.
        if (tabImagesWeapons[1].fillAmount >= 0.95f)
        {
            tabImagesWeapons[1].fillAmount = 1.0f;
            isReloaded = true;//indique qu'on a fini de recharger
            appearing = false;//Fait are l'interface disparaitre

            if (childs[0] != null && childs[0].gameObject.activeSelf)//Active l'animation de fin (juste une petite scale)
            {
                // Both images in the pair get appearBool, but CheckEndAnim watches only the first
                // one's animator.
                childsAnimators[0].SetBool("appearBool", true);
                childsAnimators[1].SetBool("appearBool", true);
            }
        }
    }

    void updateRifle()
    {
        if (!tabWeapons[2].gameObject.activeSelf) { appearing = true; }


        tabImagesWeapons[3].fillAmount = reloadTimePercent;
        if (tabImagesWeapons[3].fillAmount >= 0.95f)
        {
            tabImagesWeapons[3].fillAmount = 1.0f;
            isReloaded = true;
            appearing = false;

            if (childs[2] != null && childs[2].gameObject.activeSelf)
            {
                childsAnimators[2].SetBool("appearBool", true);
                childsAnimators[3].SetBool("appearBool", true);
            }
        }
    }

    void updateShotgun()
    {
        if (!tabWeapons[4].gameObject.activeSelf) { appearing = true; }

        tabImagesWeapons[5].fillAmount = reloadTimePercent;
        if (tabImagesWeapons[5].fillAmount >= 0.95f)
        {
            tabImagesWeapons[5].fillAmount = 1.0f;
            isReloaded = true;
            appearing = false;

            if (childs[4] != null && childs[4].gameObject.activeSelf)
            {
                childsAnimators[4].SetBool("appearBool", true);
                childsAnimators[5].SetBool("appearBool", true);
            }
        }
    }

    void updateAssault()
    {
        if (!tabWeapons[6].gameObject.activeSelf) { appearing = true; }

        tabImagesWeapons[7].fillAmount = reloadTimePercent;
        if (tabImagesWeapons[7].fillAmount >= 0.95f)
        {
            tabImagesWeapons[7].fillAmount = 1.0f;
            isReloaded = true;
            appearing = false;

            if (childs[6] != null && childs[6].gameObject.activeSelf)
            {
                childsAnimators[6].SetBool("appearBool", true);
                childsAnimators[7].SetBool("appearBool", true);
            }
        }
    }

    bool appearing = false;
    Color appearColor;
    Color disappearColor;
    bool scaled = true;
    void LerpAppearDisappear(Image _imageBack, Image _imageFront)
    {

        if(appearing)
        {
            _imageBack.gameObject.SetActive(true);
            _imageFront.gameObject.SetActive(true);

            // Each frame moves the colour a tenth of the remaining distance, so alpha goes 0, 0.1,
            // 0.19 and only approaches the target.
            _imageBack.color = Color.Lerp(_imageBack.color, appearColor, 0.1f);
            _imageFront.color = Color.Lerp(_imageFront.color, appearColor, 0.1f);

        }
        else if(!appearing && scaled)
        {
            _imageBack.color = Color.Lerp(_imageBack.color, disappearColor, 0.1f);
            _imageFront.color = Color.Lerp(_imageFront.color, disappearColor, 0.1f);

            // Unity's Color equality is approximate, so the repeated lerp eventually counts as
            // equal.
            if (_imageBack.color == disappearColor)
            {
                _imageBack.gameObject.SetActive(false);
                _imageFront.gameObject.SetActive(false);
                // Setting scaled to false stops further fade-out until CheckEndAnim sees ScaleAnim
                // finish again.
                scaled = false;
            }
        }

    }
    
    void CheckEndAnim(int _index)
    {
        //Caches le canvas quand l'anim est finis
        if (childsAnimators[_index].isActiveAndEnabled)
        {
            // A normalizedTime above 1 means the state has played through once. Outside a
            // transition and in ScaleAnim, that marks the end animation as done.
            if ((childsAnimators[_index].GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f) && !childsAnimators[_index].IsInTransition(0))
            {
                if (childsAnimators[_index].GetCurrentAnimatorStateInfo(0).IsName("ScaleAnim"))
                {
                    scaled = true;
                }
            }
        }
    }

    void DeactivateUnused()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Every child is hidden at start, and each type's pair is reactivated later through
            // LerpAppearDisappear.
            childs[i].gameObject.SetActive(false);
        }
        
    }
}
