// The menu, the accounts and the score server, the saves.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Host;

/// <summary>Reads the mission list that APIClient keeps.</summary>
public class MissionList : APIClient
{
    /// <summary>
    /// Exposes APIClient's static Missions through a subclass, so tests can read the fetched list,
    /// clear it to null before a load, or swap in a made-up list to steer which mission id a call
    /// sends.
    /// </summary>
    public static List<APIMission> Fetched { get => Missions; set => Missions = value; }
}

/// <summary>
/// Each test sets its own starting state through Host.Load or Host.Reset. All of them share one
/// score server, which the module initializer starts on a free loopback port, so scores posted by
/// earlier tests stay on it.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Looked up by name on every access, so after a scene reload it points at the new scene's
    /// Canvas rather than a destroyed one.
    /// </summary>
    static Transform Canvas => Find("Canvas").transform;
    /// <summary>
    /// Uses activeSelf, so a group counts as shown when its own flag is on, whatever its parents
    /// are doing; Transform.Find takes paths, so "Extras/RankingGroup" works as a name.
    /// </summary>
    static bool Shown(string group) => Canvas.Find(group).gameObject.activeSelf;
    /// <summary>
    /// Searches inactive children too, so a button on a hidden screen can be clicked. It calls
    /// onClick directly, with no pointer or EventSystem involved. First throws if no button has
    /// that name, which fails the test at once.
    /// </summary>
    static void Click(string button) => Canvas.GetComponentsInChildren<Button>(true).First(b => b.name == button).onClick.Invoke();

    /// <summary>
    /// Sets the user through environment variables, then loads the menu and waits in real time, up
    /// to 15 s, until the game has fetched the three missions from the server.
    /// </summary>
    internal static void SignedInMenu(string id, string name)
    {
        SignIn(id, name);
        // Clearing the list first keeps a list left by an earlier test from satisfying the wait
        // below.
        MissionList.Fetched = null;
        Load("Menu");
        // The null-conditional makes the condition false while nothing has arrived, instead of
        // throwing.
        Assert.True(Answered(() => MissionList.Fetched?.Count == 3));
    }

    [Fact]
    public void SignInSetsTheUserAndFetchesTheMissions()
    {
        SignedInMenu("1020304", "Alice");
        Assert.Equal("1020304", GlobalController.OculusId);
        Assert.Equal("Alice", GlobalController.OculusName);
        Assert.Equal(new[] { "First Contact", "Rampage", "Big Fish" }, MissionList.Fetched.Select(m => m.Name));
    }

    [Fact]
    public void WithoutSignedInUserTheApiCallsFail()
    {
        // Passing null to SetEnvironmentVariable deletes the variables, so the menu starts with no
        // user and OculusId keeps the "0" that Reset put there.
        SignIn(null, null);
        Load("Menu");
        Wait(0.2f);
        Assert.Equal("0", GlobalController.OculusId);
        APIError error = null;
        // No Answered wait follows, so the value error must reach its callback before
        // GetScoresForLocalUser returns, with no request sent.
        APIClient.GetScoresForLocalUser(s => Assert.Fail("answered"), e => error = e);
        Assert.True(error.isValueError);
        Assert.Equal("Oculus ID and Username empty.", error.message);
    }

    [Fact]
    public void LeaderboardShowsTheTenBestOfTheMission()
    {
        // Twelve players post 90000 to 90011 points on mission 2. Only ten fit on the board, so
        // Pilot11 with 90011 leads, Pilot10 comes next, and Pilot0 and Pilot1 drop off.
        for (int i = 0; i < 12; i++) PostScore("900" + i, "Pilot" + i, 2, 90000 + i);
        SignedInMenu("1020304", "Alice");
        // Set after the load, so the Extras button reads mission 2 when it builds the board.
        MissionsManager.activeMission = 2;
        Click("ExtraButton");
        Transform columns = Canvas.Find("Extras/RankingGroup/Columns");
        // Column 0 holds ranks, 2 holds names and 4 holds points; an empty rank column means the
        // HTTP answer has not come yet.
        Assert.True(Answered(() => Text(columns.GetChild(0)) != ""));
        Assert.Equal(string.Concat(Enumerable.Range(1, 10).Select(i => i + "\n")), Text(columns.GetChild(0)));
        Assert.StartsWith("Pilot11\nPilot10\n", Text(columns.GetChild(2)));
        // RemoveEmptyEntries drops the empty piece after the last newline, so exactly ten lines
        // means ten point rows.
        Assert.Equal(10, Text(columns.GetChild(4)).Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Length);
        Assert.StartsWith("90011\n", Text(columns.GetChild(4)));
    }

    [Fact]
    public void LeaderboardShowsErrorRowsOutOfRangeOrWhenTheServerIsDown()
    {
        SignedInMenu("1020304", "Alice");
        Transform columns = Canvas.Find("Extras/RankingGroup/Columns");
        // Mission 0 is outside 1 to 3, and the rows are checked without waiting: an out-of-range
        // index fills the board at once with N/A ranks, Error names and no points.
        MissionsManager.activeMission = 0;
        Click("ExtraButton");
        Assert.Equal(string.Concat(Enumerable.Repeat("N/A\n", 10)), Text(columns.GetChild(0)));
        Assert.Equal(string.Concat(Enumerable.Repeat("Error\n", 10)), Text(columns.GetChild(2)));
        Assert.Equal("", Text(columns.GetChild(4)));

        // The finally block restarts the server on the same URL, so a failed assertion here does
        // not leave later tests without it.
        StopServer();
        try
        {
            // Emptying the rank column lets the wait below see the new answer, not the N/A rows
            // left from mission 0.
            columns.GetChild(0).GetComponent<Text>().text = "";
            MissionsManager.activeMission = 1;
            Click("ExtraButton");
            Assert.True(Answered(() => Text(columns.GetChild(0)) != ""));
            // A server that cannot be reached gives N/A rows, like the out-of-range case.
            Assert.StartsWith("N/A\n", Text(columns.GetChild(0)));
        }
        finally { StartServer(); }
    }

    [Fact]
    public void ServerErrorsReachTheErrorCallbacks()
    {
        SignedInMenu("1020304", "Alice");
        // A single mission whose id the server does not know: index 1 resolves to it locally, and
        // the server answers 404 to both the read and the post.
        MissionList.Fetched = new List<APIMission> { new APIMission { LocalId = "not-a-mission", Name = "Nowhere" } };
        APIError read = null, post = null;
        APIClient.GetScoresForMission(1, s => Assert.Fail("answered"), e => read = e);
        APIClient.PostScore(1, 10, (s, r) => Assert.Fail("answered"), e => post = e);
        Assert.True(Answered(() => read != null && post != null));
        foreach (APIError e in new[] { read, post })
        {
            // A 404 is reported as an HTTP error only, and its message is the status line.
            Assert.True(e.isHttpError && !e.isNetworkError && !e.isValueError);
            Assert.Equal("HTTP/1.1 404 Not Found", e.message);
        }
        APIError range = null;
        // With a one-item list, index 2 is out of range and fails without any request, so no wait
        // is needed.
        APIClient.PostScore(2, 10, (s, r) => Assert.Fail("answered"), e => range = e);
        Assert.Equal("Mission index out of range", range.message);
        // Before the mission list has come, or when it could not be had, both calls fail the same way.
        MissionList.Fetched = null;
        APIError early = null, earlyPost = null;
        APIClient.GetScoresForMission(1, s => Assert.Fail("answered"), e => early = e);
        APIClient.PostScore(1, 10, (s, r) => Assert.Fail("answered"), e => earlyPost = e);
        Assert.Equal("Mission index out of range", early.message);
        Assert.Equal("Mission index out of range", earlyPost.message);
    }

    [Fact]
    public void LocalUserScoresComeWithTheirMissionNames()
    {
        // Two scores for one player, on missions 1 and 3. The check below expects the 300-point
        // Big Fish entry before the 120-point First Contact one, each labelled with its mission's
        // name.
        PostScore("5550001", "Erin", 1, 120);
        PostScore("5550001", "Erin", 3, 300);
        SignedInMenu("5550001", "Erin");
        List<APIScore> scores = null;
        APIClient.GetScoresForLocalUser(s => scores = s);
        Assert.True(Answered(() => scores != null));
        Assert.Equal(new[] { "Big Fish", "First Contact" }, scores.Select(s => s.MissionName));
        Assert.Equal(new[] { 300, 120 }, scores.Select(s => s.Points));
        Assert.All(scores, s => Assert.Equal("Erin", s.PlayerName));
    }

    [Fact]
    public void MenuButtonsSwitchTheScreens()
    {
        Load("Menu");
        Assert.True(Shown("Main"));
        Assert.False(Shown("Missions") || Shown("Extras") || Shown("Weapons") || Shown("SaveList") || Shown("PlayButton"));
        Click("MissionsButton");
        Assert.True(Shown("Missions") && !Shown("Main"));
        Click("MissionsBack");
        Assert.True(Shown("Main") && !Shown("Missions"));

        Click("WeaponsButton");
        Assert.True(Shown("Weapons") && !Shown("Main"));
        // Choosing a hand's weapon spawns the FlyingWeapons display, and leaving the Weapons
        // screen destroys it again.
        Click("RightWeaponButton");
        Assert.True(Find("FlyingWeapons") != null);
        Click("BackFromWeaponsButton");
        Assert.Null(Find("FlyingWeapons"));
        Click("SaveListButton");
        Assert.True(Shown("SaveList") && !Shown("Weapons"));

        Click("ExtraButton");
        // Extras opens on the rankings tab. The active tab's label is white and the other is 0.5
        // grey, as the next checks show.
        Assert.True(Shown("Extras") && Shown("Extras/RankingGroup") && !Shown("Extras/StatGroup"));
        Click("Stats");
        Assert.True(Shown("Extras/StatGroup") && !Shown("Extras/RankingGroup"));
        Assert.Equal(Color.white, Canvas.Find("Extras/Stats").GetComponentInChildren<Text>().color);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), Canvas.Find("Extras/Rankings").GetComponentInChildren<Text>().color);
        Click("Rankings");
        Assert.True(Shown("Extras/RankingGroup") && !Shown("Extras/StatGroup"));
        Click("MenuButton");
        Assert.True(Shown("Main") && !Shown("Extras") && !Shown("SaveList"));

        Click("QuitButton");
        // Quitting only sets a flag here, so the test process keeps running.
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void MusicPlaysIntroThenLoopAndTheTitleScrolls()
    {
        Load("Menu");
        SoundManager sound = Find<SoundManager>();
        AudioSource audio = sound.GetComponent<AudioSource>();
        // Both the clip and the scrolling title are set when the scene starts.
        Assert.Equal("Neon_Alley_intro", audio.clip.name);
        Assert.Equal("Alex Martin - Neon Alley ", Text(Find("TranslateController").transform.GetChild(0)));
        // 4.1 s is about 246 frames, longer than the intro, after which the looping clip plays.
        Wait(4.1f);
        Assert.Equal("Neon_Alley_loop", audio.clip.name);
        Assert.True(audio.loop && audio.isPlaying);

        // A song change fades first: one frame later the volume is below 1 and the old clip still
        // plays. Within 2 s Big Fish's intro plays at full volume, so going back from Neon Alley
        // wraps to the end of the list.
        sound.PreviousSong();
        Engine.Frame(Dt);
        Assert.True(audio.volume < 1 && audio.clip.name == "Neon_Alley_loop");
        Assert.True(Run(() => audio.clip.name == "Big_Fish_intro", 2));
        Assert.Equal(1f, audio.volume);
        Click("NextSongButton");
        // The title changes on the click, while the clip only follows once the fade is over.
        Assert.Equal("Alex Martin - Neon Alley ", Text(Find("TranslateController").transform.GetChild(0)));
        Assert.True(Run(() => audio.clip.name == "Neon_Alley_intro", 2));
        Click("PauseButton");
        Assert.False(audio.isPlaying);
        Click("PlayButton");
        Assert.True(audio.isPlaying);

        Transform title = Find("TranslateController").transform.GetChild(0);
        float z = title.position.z;
        Engine.Frame(Dt);
        // The title moves 0.01 along z each frame, checked to four decimals.
        Assert.Equal(z - 0.01f, title.position.z, 4);
        // It scrolls to the left of the player facing it, and wraps back behind the other copy.
        Assert.True(Run(() => title.position.z > z, 15));

        // Back from mission 2, the next song follows the one that plays.
        Load("Menu", 2);
        // Back from mission 2, the menu starts on that mission's song, and Next goes on to Big
        // Fish.
        Assert.Equal("Rampage_intro", Find<SoundManager>().GetComponent<AudioSource>().clip.name);
        Click("NextSongButton");
        Assert.Equal("Alex Martin - Big Fish ", Text(Find("TranslateController").transform.GetChild(0)));
    }

    [Fact]
    public void MissionsAndObjectivesAreBuiltShownAndSaved()
    {
        Load("Menu");
        Assert.Equal(new[] { "First Contact", "Rampage", "Big Fish" }, MissionsManager.mission.Select(m => m.GetTitle()));
        Click("MissionsButton");
        Engine.Frame(Dt);
        // Mission labels carry a trailing space, as do the song titles.
        Assert.Equal("First Contact ", Text(Find("Mission1").transform.GetChild(0)));
        // The menu writes the objectives file as it starts.
        Assert.True(File.Exists(Application.persistentDataPath + "/saveObjectives.hbep"));

        // A second start loads the saved objectives, and the filler shows the active mission's.
        ObjectivesManager.GetTabObjectives[0][1].Activate();
        // Engine.Reset is called without Host.Reset, so the save folder stays. Clearing
        // GetTabObjectives means the reopened menu must rebuild the objectives from that file.
        SaveLoadClass.SaveObjectives();
        ObjectivesManager.GetTabObjectives = null;
        Engine.Reset();
        MissionsManager.activeMission = 1;
        Open("Menu");
        Transform objectives = Canvas.Find("Objectives");
        // With activeMission 1 the filler shows mission 1's objectives. The row at index 1,
        // activated above, shows a full star; row 0 stays empty.
        Assert.Equal("#1 First Blood", Text(objectives.GetChild(0).GetChild(0)));
        Assert.Equal("Kill your first Robot", Text(objectives.GetChild(0).GetChild(1)));
        Assert.Equal("EmptyStar", objectives.GetChild(0).GetChild(2).GetComponent<Image>().sprite.name);
        Assert.Equal("FullStar", objectives.GetChild(1).GetChild(2).GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void WeaponLoadoutIsChosenShownAndSaved()
    {
        Load("Menu");
        HandsWeapon right = Find("RightHandAnchor").GetComponent<HandsWeapon>(), left = Find("LeftHandAnchor").GetComponent<HandsWeapon>();
        Click("RightWeaponButton");
        // Child 1 of the display holds the SMG; grabbing it with the right hand picks the right
        // belt weapon.
        Transform smg = Find("FlyingWeapons").transform.GetChild(1).GetChild(0);
        Assert.True(Grab(right, smg));
        Assert.True(Run(() => Find("WeaponStats") != null, 1));
        Assert.Equal(WeaponsType.SMG, WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetWeapon());
        Transform infos = Find("Infos").transform;
        Assert.Equal("NAME : Sub-Machine Gun", Text(infos.Find("Name")));
        Assert.Equal("SHOT TYPE : Auto", Text(infos.Find("ShotType")));
        // The plain SMG holds 25 rounds; MissionTests shows its mag upgrade raising that to 33.
        Assert.Equal("MAGAZINE : 25", Text(infos.Find("Magazine")));
        Assert.True(infos.Find("Icons/SMG").gameObject.activeSelf);

        Transform upgrades = Find("WeaponUpgrades").transform;
        var shown = Enumerable.Range(0, upgrades.childCount).Where(i => upgrades.GetChild(i).gameObject.activeSelf).ToArray();
        // Upgrades 0 and 4 are hidden for the SMG, and the other eight can be taken.
        Assert.Equal(new[] { 1, 2, 3, 5, 6, 7, 8, 9 }, shown);
        // Taking upgrade 9 with the other hand mounts the SMG mag on the right weapon within 1 s.
        Assert.True(Grab(left, upgrades.GetChild(9).GetChild(0)));
        Assert.True(Run(() => WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetAdds().GetObject() == ADDSOBJECT.SMG_MAG, 1));

        Click("ValidateButton");
        WeaponsManager.GetWeaponsOnBelt = null;
        // Validate writes the loadout; reading it back into a cleared belt proves the file holds
        // the SMG, its mag and the untouched default gun on the left.
        SaveLoadClass.LoadWeapons();
        Assert.Equal(WeaponsType.SMG, WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetWeapon());
        Assert.Equal(ADDSTYPE.MAGS, WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetAdds().GetAddType());
        Assert.Equal(WeaponsType.GUN, WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetWeapon());

        Click("ReleaseButton");
        // Release clears the chosen weapon's stats and upgrades, but the display of weapons to
        // choose from stays.
        Assert.True(Find("FlyingWeapons") != null && Find("WeaponStats") == null && Find("WeaponUpgrades") == null);
    }

    /// <summary>
    /// Reads a save as raw bytes, for byte-for-byte comparison of two writes.
    /// </summary>
    static byte[] Saved(string file) => File.ReadAllBytes(Application.persistentDataPath + "/" + file);

    [Fact]
    public void SavesRoundTripAndDelete()
    {
        Reset();
        StatisticsManager.GetStats = new Statistics(12.5f, 3);
        SaveLoadClass.SaveStatistics();
        byte[] stats = Saved("saveStatistics.hbep");
        StatisticsManager.GetStats = new Statistics();
        SaveLoadClass.LoadStatistics();
        SaveLoadClass.SaveStatistics();
        // Loading into a fresh Statistics and saving again gives the same bytes, so the load
        // restored every serialized field.
        Assert.Equal(stats, Saved("saveStatistics.hbep"));

        Settings settings = SettingsManager.GetSettings = new Settings();
        SaveLoadClass.SaveSettings();
        SaveLoadClass.LoadSettings();
        // Loading puts a new Settings object in place instead of filling the old one.
        Assert.NotSame(settings, SettingsManager.GetSettings);

        WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetWeapon(WeaponsType.SHOTGUN);
        SaveLoadClass.SaveWeapons();
        WeaponsManager.GetWeaponsOnBelt = null;
        SaveLoadClass.LoadWeapons();
        Assert.Equal(WeaponsType.SHOTGUN, WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetWeapon());

        foreach (var delete in new System.Action[] { SaveLoadClass.DeleteStatistics, SaveLoadClass.DeleteSettings, SaveLoadClass.DeleteObjectives, SaveLoadClass.DeleteWeapons })
            delete();
        // The four deletes together remove every file in the save folder.
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath));
        SaveLoadClass.LoadWeapons();
        // Loading with no file leaves the belt in memory as it was.
        Assert.Equal(WeaponsType.SHOTGUN, WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetWeapon());
    }

    [Fact]
    public void ManagersLoadTheirSavesAtStart()
    {
        Reset();
        StatisticsManager.GetStats = new Statistics(40f, 7);
        SaveLoadClass.SaveStatistics();
        byte[] stats = Saved("saveStatistics.hbep");
        WeaponsManager.GetWeaponsOnBelt.RightWeapon.SetWeapon(WeaponsType.AR);
        SaveLoadClass.SaveWeapons();
        StatisticsManager.GetStats = null;
        WeaponsManager.GetWeaponsOnBelt = null;
        Open("Menu");
        // The stats the menu loads at start serialize to the same bytes as the saved file.
        Assert.Equal(stats, WorldTests.Bytes(StatisticsManager.GetStats));
        Assert.Equal(WeaponsType.AR, WeaponsManager.GetWeaponsOnBelt.RightWeapon.GetWeapon());
        Assert.False(WeaponsManager.notLoaded);
    }

    [Fact]
    public void SaveFileNamingAForeignTypeIsRefused()
    {
        Reset();
        using (FileStream f = File.Create(Application.persistentDataPath + "/saveStatistics.hbep"))
            new BinaryFormatter().Serialize(f, new System.Collections.ArrayList { 1 });
        Assert.Throws<SerializationException>(() => SaveLoadClass.LoadStatistics());
        using (FileStream f = File.Create(Application.persistentDataPath + "/saveWeapons.hbep"))
            new BinaryFormatter().Serialize(f, new List<System.Uri>());
        Assert.Throws<SerializationException>(() => SaveLoadClass.LoadWeapons());
        // The refused file is closed, so the loadout can be saved over it.
        WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetWeapon(WeaponsType.SMG);
        SaveLoadClass.SaveWeapons();
        WeaponsManager.GetWeaponsOnBelt = null;
        SaveLoadClass.LoadWeapons();
        Assert.Equal(WeaponsType.SMG, WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetWeapon());
    }

    [Fact]
    public void MenuLaserClicksTheButtonItPointsAtAndMovesToTheOtherHand()
    {
        Load("Menu");
        HandsWeapon right = Find("RightHandAnchor").GetComponent<HandsWeapon>(), left = Find("LeftHandAnchor").GetComponent<HandsWeapon>();
        Assert.True(right.GetComponent<LineRenderer>().enabled);
        Assert.False(left.GetComponent<LineRenderer>().enabled);
        GameObject button = Find("MissionsButton");
        // Points the right hand at the button; the lamp placed next sits halfway along that line.
        right.transform.rotation = Quaternion.LookRotation(button.transform.position - right.transform.position);
        // An object on no menu layer in the way: the laser goes through it.
        Scenes.Make("Lamp", null, Vector3.Lerp(right.transform.position, button.transform.position, 0.5f)).AddComponent<BoxCollider>().size = 0.2f * Vector3.one;
        Engine.Frame(Dt);
        Assert.Equal(button, EventSystem.current.currentSelectedGameObject);
        // The laser's second point ends within 5 cm of the button, so it was not stopped at the
        // lamp.
        Assert.True(Vector3.Distance(button.transform.position, right.GetComponent<LineRenderer>().GetPosition(1)) < 0.05f);
        // The button is clicked on the trigger pull; the EventSystem selection alone did not open
        // Missions.
        Pull(OVRInput.RightHand);
        Assert.True(Shown("Missions"));

        // Button One pressed and released on the left hand moves the laser to that hand and turns
        // off the right one.
        OVRInput.LeftHand.ButtonOne = true;
        Engine.Frame(Dt);
        OVRInput.LeftHand.ButtonOne = false;
        Engine.Frame(Dt);
        Assert.True(left.GetComponent<LineRenderer>().enabled);
        Assert.False(right.GetComponent<LineRenderer>().enabled);
    }
}
