/*
 * Drives the menu's button panels. Start looks up scene objects by name, and InitGroups shows the
 * main panel. Each handler then swaps the active panels, recording the visible one in refCurrent
 * and its parent in refBack for Back. It also controls music and its title, starts a mission and
 * fills rankings from APIClient. Weapon setup is a chain: UpdateLeftWeapon or UpdateRightWeapon
 * marks the side, StartChooseWeapon and StartChooseADD wait for a hand to hold a weapon or upgrade
 * and write it to that side of the belt, and ValidateWeapon saves and destroys the picked objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PCButtonsScript : MonoBehaviour
{
    /// <summary>
    /// Marks which side of the belt the next chosen weapon or upgrade goes to. UpdateLeftWeapon and
    /// UpdateRightWeapon set them together, so at most one is true, and both coroutines read them.
    /// If neither is set, the coroutines write nothing to the belt.
    /// </summary>
    private bool leftGonnaUpdate;
    private bool rightGonnaUpdate;

    /// <summary>
    /// Objects picked in the coroutines, kept so ValidateWeapon can destroy them after saving.
    /// </summary>
    private GameObject destroyWeap;
    private GameObject destroyUpgrade;

    // Ref les Groupes
    private GameObject refFlyingWeapons;
    private GameObject refWeaponUpgrades;
    private GameObject refWeaponStats;

    private GameObject refLeftHand;
    private GameObject refRightHand;

    /// <summary>
    /// Hand found holding the picked weapon in ChoseWeapon; its weapon decides the belt type and
    /// feeds the upgrade panel.
    /// </summary>
    private HandsWeapon activeHand;
    private WeaponsUpgrades tempUpgrade;

    private GameObject refTranslator;
    private GameObject refMain;
    private GameObject refMissions;
    private GameObject refExtras;
    private GameObject refWeapons;
    private GameObject refSaveList;
    private GameObject refRankings;
    private GameObject refRankGroup;
    private GameObject refStatistics;
    private GameObject refStatGroup;
    /// <summary>
    /// Back hides refCurrent and shows refBack, and each panel handler sets both.
    /// </summary>
    private GameObject refCurrent;
    private GameObject refBack;
    private GameObject audioSource;

    private GameObject playButton;
    private GameObject pauseButton;

    void Start()
    {
        // GameObject.Find only returns active objects, so every one of these must be active in the
        // scene when Start runs. InitGroups hides most of them right after.
        refMain = GameObject.Find("Main");
        refMissions = GameObject.Find("Missions");
        refExtras = GameObject.Find("Extras");
        refWeapons = GameObject.Find("Weapons");
        refSaveList = GameObject.Find("SaveList");
        refRankings = GameObject.Find("Rankings");
        refRankGroup = GameObject.Find("RankingGroup");
        refStatistics = GameObject.Find("Stats");
        refStatGroup = GameObject.Find("StatGroup");
        refTranslator = GameObject.Find("TranslateController");
        refFlyingWeapons = GameObject.Find("FlyingWeapons");
        refWeaponUpgrades = GameObject.Find("WeaponUpgrades");
        refWeaponStats = GameObject.Find("WeaponStats");
        audioSource = GameObject.Find("SoundManager");
        playButton = GameObject.Find("PlayButton");
        pauseButton = GameObject.Find("PauseButton");
        refLeftHand = GameObject.Find("LeftHandAnchor");
        refRightHand = GameObject.Find("RightHandAnchor");

        // Stays null until a panel handler such as ChooseMissions or Extra sets it.
        refBack = null;

        InitGroups();
    }

    #region Buttons
    // Fonction gérant l'activation des différents groupes de bouttons
    private void InitGroups()
    {
        // Returns to the main panel and is shared by Start and BackToMenu. It does not reset
        // refCurrent or refBack.
        refMain.SetActive(true);
        refMissions.SetActive(false);
        refExtras.SetActive(false);
        refWeapons.SetActive(false);
        refSaveList.SetActive(false);
        playButton.SetActive(false);          // On désactive le bouton play s'il était tjr actif
        refFlyingWeapons.SetActive(false);
        refWeaponUpgrades.SetActive(false);
        refWeaponStats.SetActive(false);

        UpdateSongName();
    }

    /// <summary>
    /// Builds the displayed title from the name of the track that plays or is starting. Underscores
    /// become spaces and "intro"/"loop" are removed, so "Night_Run_intro" shows as "Night Run ".
    /// </summary>
    private void UpdateSongName()
    {
        // Both text children get the same title before the translator component is told to update.
        var txt1 = refTranslator.transform.GetChild(0).GetComponent<Text>();
        var txt2 = refTranslator.transform.GetChild(1).GetComponent<Text>();

        string song_name = audioSource.GetComponent<SoundManager>().Current.intro.name;
        song_name = song_name.Replace("_", " ");
        // string.Replace is case-sensitive, so only lowercase "intro" and "loop" are removed.
        song_name = song_name.Replace("intro", string.Empty);
        song_name = song_name.Replace("loop", string.Empty);

        txt1.text = txt2.text = "Alex Martin - " + song_name;
        refTranslator.GetComponent<MP3Translator>().UpdateTaille();
    }
        

    //Fonctions permettant d'afficher les missions
    public void ChooseMissions()
    {
        // Back from the missions panel returns to the main one.
        refMain.SetActive(false);
        refMissions.SetActive(true);

        refBack = refMain;
        refCurrent = refMissions;
    }

    public void LoadLevel(int _numberMission)
    {
        // The score is reset before leaving. LoadScene replaces the menu with Monde1 and then adds
        // Monde1_Background on top. These loads complete on the next frame, so activeMission set
        // after them is already in place for the new scenes. ObjectivesFiller reads it as 1-based,
        // with 0 meaning no mission.
        GlobalController.ResetScore();
        SceneManager.LoadScene("Monde1");
        SceneManager.LoadScene("Monde1_Background", LoadSceneMode.Additive);
        MissionsManager.activeMission = _numberMission;
    }
        
    public void NextSong()
    {
        audioSource.GetComponent<SoundManager>().NextSong();
        // Refreshes the title after the track changes, as PreviousSong also does.
        UpdateSongName();
    }

    public void PreviousSong()
    {
        audioSource.GetComponent<SoundManager>().PreviousSong();
        UpdateSongName();
    }

    public void PauseMusic()
    {
        // Pause and resume call the same toggle, so each flips the current state rather than
        // forcing paused or playing.
        audioSource.GetComponent<SoundManager>().PlayPause();
    }
    public void ResumeMusic()
    {
        audioSource.GetComponent<SoundManager>().PlayPause();
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void Extra()
    {
        // Opens the extras panel on its rankings tab and asks APIClient for the active mission's
        // scores. The three text columns are found before the request so that both callbacks can
        // fill them.
        refMain.SetActive(false);
        refExtras.SetActive(true);

        refStatGroup.SetActive(false);
        refRankGroup.SetActive(true);

        refCurrent = refExtras;
        refBack = refMain;

        var ranks = refExtras.transform.GetChild(0).GetChild(0).GetChild(0);
        var names = refExtras.transform.GetChild(0).GetChild(0).GetChild(2);
        var scores = refExtras.transform.GetChild(0).GetChild(0).GetChild(4);

        APIClient.GetScoresForMission(MissionsManager.activeMission, (apiscores) =>
        {
            // Columns are cleared, then at most ten scores are appended one per line, with ranks
            // from 1. For example, twelve scores give ranks 1 to 10 and the rest are skipped, and
            // fewer scores give fewer lines.
            ranks.GetComponent<Text>().text = string.Empty;
            names.GetComponent<Text>().text = string.Empty;
            scores.GetComponent<Text>().text = string.Empty;

            int count = 0;
            foreach (APIScore apiscoreInfo in apiscores)
            {
                if (count == 10)
                    break;
                ranks.GetComponent<Text>().text += (++count) + "\n";
                names.GetComponent<Text>().text += apiscoreInfo.PlayerName + "\n";
                scores.GetComponent<Text>().text += apiscoreInfo.Points + "\n";
            }

        }, (error) =>
        {
            // On error, ten placeholder rows are written to ranks and names while the scores
            // column stays empty.
            ranks.GetComponent<Text>().text = string.Empty;
            names.GetComponent<Text>().text = string.Empty;
            scores.GetComponent<Text>().text = string.Empty;

            for (int i = 0; i < 10; ++i)
            {
                ranks.GetComponent<Text>().text += "N/A\n";
                names.GetComponent<Text>().text += "Error\n";
            }

        });
    }
        
    public void Weapons()
    {
        // Opens the weapons panel with the weapon selectors, upgrades and stats hidden.
        refMain.SetActive(false);
        refWeapons.SetActive(true);
        refWeaponUpgrades.SetActive(false);
        refFlyingWeapons.SetActive(false);
        refWeaponStats.SetActive(false);

        refCurrent = refWeapons;
        refBack = refMain;
    }

    // Fonction sur le choix d'arme
    public void UpdateLeftWeapon()
    {
        // Shows the weapons to pick from and marks the left side as the target; UpdateRightWeapon
        // mirrors this for the right.
        refFlyingWeapons.SetActive(true);
        leftGonnaUpdate = true;
        rightGonnaUpdate = false;
    }

    public void UpdateRightWeapon()
    {
        refFlyingWeapons.SetActive(true);
        rightGonnaUpdate = true;
        leftGonnaUpdate = false;
    }
    #endregion

    #region ChooseWeapon
    public void StartChooseWeapon()
    {
        // WeaponGotChosen.Update calls this on every frame a slot is empty, and each call starts
        // its own coroutine.
        StartCoroutine(ChoseWeapon());
    }

    private IEnumerator ChoseWeapon()
    {
        // Hides the selectors and the weapons panel, then waits until either hand holds a weapon.
        refFlyingWeapons.SetActive(false);
        refWeapons.SetActive(false);

        //Atends le choix d'arme
        yield return new WaitUntil(() => (refRightHand.GetComponent<HandsWeapon>().EquippedWeapon != null ||
            refLeftHand.GetComponent<HandsWeapon>().EquippedWeapon != null));

        activeHand = null;
        // The right hand is checked first, so if both hands hold weapons the right one is used and
        // handed to the stats panel.
        if (refRightHand.GetComponent<HandsWeapon>().EquippedWeapon)
        {
            refWeaponStats.GetComponentInChildren<ShowWeaponInfos>().SetterActiveHand=refRightHand.GetComponent<HandsWeapon>();
            activeHand = refRightHand.GetComponent<HandsWeapon>();
        }
        else if (refLeftHand.GetComponent<HandsWeapon>().EquippedWeapon)
        {
            refWeaponStats.GetComponentInChildren<ShowWeaponInfos>().SetterActiveHand = refLeftHand.GetComponent<HandsWeapon>();
            activeHand = refLeftHand.GetComponent<HandsWeapon>();
        }

        if (rightGonnaUpdate)
        {
            // Names are lowercased and tested in order, so "shot" must come before "gun" for a
            // shotgun to map to SHOTGUN. A name matching none leaves the belt unchanged. For
            // example "SMG_01" fails "shot" and "gun" and becomes SMG.
            if (activeHand.EquippedWeapon.name.ToLower().Contains("shot"))
            {
                
                WeaponsManager.GetWeaponsOnBelt.RightWeapon.SetWeapon(WeaponsType.SHOTGUN);
            }
            else if (activeHand.EquippedWeapon.name.ToLower().Contains("gun"))
            {
                WeaponsManager.GetWeaponsOnBelt.RightWeapon.SetWeapon(WeaponsType.GUN);
                
            }
            else if (activeHand.EquippedWeapon.name.ToLower().Contains("smg"))
            {
                WeaponsManager.GetWeaponsOnBelt.RightWeapon.SetWeapon(WeaponsType.SMG);
            }
            else if (activeHand.EquippedWeapon.name.ToLower().Contains("ar"))
            {
                WeaponsManager.GetWeaponsOnBelt.RightWeapon.SetWeapon(WeaponsType.AR);
            }
        }
        else if (leftGonnaUpdate)
        {
            // Same name mapping, applied to the left side of the belt.
            if (activeHand.EquippedWeapon.name.ToLower().Contains("shot"))
            {
                WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetWeapon(WeaponsType.SHOTGUN);

            }
            else if (activeHand.EquippedWeapon.name.ToLower().Contains("gun"))
            {
                WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetWeapon(WeaponsType.GUN);
                
            }
            else if (activeHand.EquippedWeapon.name.ToLower().Contains("smg"))
            {
                WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetWeapon(WeaponsType.SMG);
            }
            else if (activeHand.EquippedWeapon.name.ToLower().Contains("ar"))
            {
                WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetWeapon(WeaponsType.AR);
            }
        }

        // Shows the stats panel before filling it from the hand set above. The upgrade panel then
        // gets the weapon as FireWeapons, which is null when the weapon is not one.
        refWeaponStats.SetActive(true);
        refWeaponStats.transform.GetChild(2).GetComponent<ShowWeaponInfos>().LoadWeaponInfos();
        refWeaponUpgrades.GetComponent<AddGotChosen>().RefWeapon = activeHand.EquippedWeapon as FireWeapons;
        refWeaponStats.SetActive(true);
        refWeaponUpgrades.SetActive(true);

        // Kept for ValidateWeapon, which destroys it once the choice is saved.
        destroyWeap = activeHand.EquippedWeapon.gameObject;
    }

    public void StartChooseADD()
    {
        StartCoroutine(ChoseADD());
    }
    private IEnumerator ChoseADD()
    {
        // Hides the upgrade panel and waits until either hand holds a WeaponsUpgrades; the right
        // hand is preferred when both do.
        refWeaponUpgrades.SetActive(false);

        yield return new WaitUntil(() => (refRightHand.GetComponent<HandsWeapon>().EquippedWeapon as WeaponsUpgrades != null ||
            refLeftHand.GetComponent<HandsWeapon>().EquippedWeapon as WeaponsUpgrades != null));
        
        tempUpgrade = null;
        if (refRightHand.GetComponent<HandsWeapon>().EquippedWeapon as WeaponsUpgrades)
        {
            tempUpgrade = refRightHand.GetComponent<HandsWeapon>().EquippedWeapon as WeaponsUpgrades; 
        }
        else if (refLeftHand.GetComponent<HandsWeapon>().EquippedWeapon as WeaponsUpgrades)
        {
            tempUpgrade = refLeftHand.GetComponent<HandsWeapon>().EquippedWeapon as WeaponsUpgrades;
        }
        
        // Starts as NONE and NONE, so a type or object outside the listed cases stays NONE.
        ADDS temp = new ADDS(ADDSTYPE.NONE, ADDSOBJECT.NONE);
        switch (tempUpgrade.GetADDType())
        {

            case ADDSTYPE.NONE:
                temp.SetType(ADDSTYPE.NONE);
                break;
            case ADDSTYPE.CANNONEND:
                temp.SetType(ADDSTYPE.CANNONEND);
                break;
            case ADDSTYPE.MAGS:
                temp.SetType(ADDSTYPE.MAGS);
                break;
            case ADDSTYPE.SIDE:
                temp.SetType(ADDSTYPE.SIDE);
                break;
            case ADDSTYPE.SIGHT:
                temp.SetType(ADDSTYPE.SIGHT);
                break;
        }
        switch (tempUpgrade.GetADDObject())
        {

            case ADDSOBJECT.NONE:
                temp.SetObject(ADDSOBJECT.NONE);
                break;
            case ADDSOBJECT.AR_MAG:
                temp.SetObject(ADDSOBJECT.AR_MAG);
                break;
            case ADDSOBJECT.LASER:
                temp.SetObject(ADDSOBJECT.LASER);
                break;
            case ADDSOBJECT.OPTIC1:
                temp.SetObject(ADDSOBJECT.OPTIC1);
                break;
            case ADDSOBJECT.OPTIC2:
                temp.SetObject(ADDSOBJECT.OPTIC2);
                break;
            case ADDSOBJECT.PISTOL_MAG:
                temp.SetObject(ADDSOBJECT.PISTOL_MAG);
                break;
            case ADDSOBJECT.REDDOT1:
                temp.SetObject(ADDSOBJECT.REDDOT1);
                break;
            case ADDSOBJECT.REDDOT2:
                temp.SetObject(ADDSOBJECT.REDDOT2);
                break;
            case ADDSOBJECT.SILENCOR1:
                temp.SetObject(ADDSOBJECT.SILENCOR1);
                break;
            case ADDSOBJECT.SILENCOR2:
                temp.SetObject(ADDSOBJECT.SILENCOR2);
                break;
            case ADDSOBJECT.SMG_MAG:
                temp.SetObject(ADDSOBJECT.SMG_MAG);
                break;
        }

        // Applied to the same side chosen for the weapon; with neither side marked, the upgrade is
        // not applied.
        if (rightGonnaUpdate)
        {
            WeaponsManager.GetWeaponsOnBelt.RightWeapon.SetAdd(temp);
        }
        else if (leftGonnaUpdate)
        {
            WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetAdd(temp);
        }
        
        destroyUpgrade = tempUpgrade.gameObject;
    }

    public void ReleasedWeapon()
    {
        // Goes back to picking a weapon after the held one is released.
        refFlyingWeapons.SetActive(true);
        refWeaponUpgrades.SetActive(false);
        refWeaponStats.SetActive(false);
    }

    public void ValidateWeapon()
    {
        refWeaponUpgrades.SetActive(false);
        refWeaponStats.SetActive(false);
        refWeapons.SetActive(true);
        // The belt is saved before the picked weapon and upgrade are destroyed.
        SaveLoadClass.SaveWeapons();

        if (destroyWeap != null)
        {
            Destroy(destroyWeap);
        }
        if (destroyUpgrade != null)
        {
            Destroy(destroyUpgrade);
        }
    }

    public void OpenSaveList()
    {
        // Swaps the weapons panel for the save list without changing refCurrent or refBack.
        refWeapons.SetActive(false);
        refSaveList.SetActive(true);
    }
    #endregion

    public void Ranking()
    {
        // Switches the extras tab: the selected tab's label turns white and the other's half-grey,
        // and Statistics does the reverse.
        refRankGroup.SetActive(true);
        refStatGroup.SetActive(false);

        // On change la color du boutton
        refRankings.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 1);
        refStatistics.GetComponentInChildren<Text>().color = new Color(0.5f, 0.5f, 0.5f, 1);
    }

    public void Statistics()
    {
        refRankGroup.SetActive(false);
        refStatGroup.SetActive(true);

        // On change la color du boutton
        refRankings.GetComponentInChildren<Text>().color = new Color(0.5f, 0.5f, 0.5f, 1);
        refStatistics.GetComponentInChildren<Text>().color = new Color(1, 1, 1, 1);
    }

    public void BackToMenu()
    {
        // Resets the panels through InitGroups to the same state as after Start.
        InitGroups();
    }

    public void BackFromWeaponSelection()
    {
        // Hides the selectors and upgrades, and makes Back return from the weapons panel to the
        // main one.
        refFlyingWeapons.SetActive(false);
        refWeaponUpgrades.SetActive(false);

        refCurrent = refWeapons;
        refBack = refMain;
    }

    public void Back()
    {
        // Hides the current panel and any open weapon selector, then shows the recorded parent.
        // After Extra, this hides the extras and shows the main panel.
        refCurrent.SetActive(false);

        if (refFlyingWeapons.activeSelf)
            refFlyingWeapons.SetActive(false);

        refBack.SetActive(true);
    }
}
