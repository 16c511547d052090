// The rules and branches that the game rests on.
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Host;

public class RulesTests
{
    static string TimeLeft(Timer t) => t.ToString().Split('\n')[1];

    [Fact]
    public void TimerCarriesTheOvershootAndKeepsItsIterationLimit()
    {
        Load(null);
        int fired = 0;
        var timer = new Timer(1f) { OnEvent = () => fired++ };
        timer.SetEnabled(true);
        // After frames of 0.8 s and 1.5 s (2.3 s in all), two 1 s periods fire and the 0.3 s
        // overshoot carries over, so 0.7 s is left rather than a fresh 1 s.
        Engine.Frame(0.8f);
        timer.Update();
        Engine.Frame(1.5f);
        timer.Update();
        Assert.Equal(2, fired);
        // TimeLeft gives a line of the form "-Time = 0", so Substring(8) drops the eight-character
        // prefix before the number is parsed.
        Assert.Equal(0.7f, float.Parse(TimeLeft(timer).Substring(8)), 4);

        var once = new Timer(0.5f) { OnEvent = () => fired++ };
        // With a limit of one iteration, a 2 s frame covers four 0.5 s periods but fires only
        // once, and the second Update fires nothing more.
        once.SetMaxIterations(1);
        once.SetEnabled(true);
        fired = 0;
        Engine.Frame(2f);
        once.Update();
        once.Update();
        Assert.Equal(1, fired);
        Assert.Equal("-Time = 0", TimeLeft(once));
        // Both resets are needed before the timer fires again: the iteration count and the time
        // left, which sits at 0.
        once.ResetIterations();
        once.ResetTime();
        Engine.Frame(0.5f);
        once.Update();
        Assert.Equal(2, fired);

        // The overload with an elapsed time ignores the limit: from 0, 1.6 s covers four periods.
        once.Update(1.6f);
        // fired was 2, so 2 + 4 = 6.
        Assert.Equal(6, fired);
        // Toggle turns off the timer enabled earlier, so even a 5 s elapsed time fires nothing.
        once.Toggle();
        once.Update(5f);
        Assert.Equal(6, fired);
    }

    [Fact]
    public void EqualScoresShareARankAndTheNextSkipsThePlaces()
    {
        // The 1 passed to Load is not used by the assertions; the ranking starts at the 3 given to
        // SetScoreLines.
        Load("Monde1_EndLevel", 1);
        var scores = new List<APIScore>();
        foreach (var (name, points) in new[] { ("a", 100), ("b", 90), ("c", 90), ("d", 80), ("e", 80), ("f", 70) })
            scores.Add(new APIScore { PlayerName = name, Points = points });
        // Ranks start at 3, ties share a rank and the next rank skips past them: 100 is 3rd, the
        // two 90s are 4th, the two 80s are 6th (4 + 2) and 70 is 8th (6 + 2).
        EndGameController.SetScoreLines(scores, 3);
        Engine.Frame(Dt);
        var lines = new List<string>();
        foreach (ScoreLine line in Object.FindObjectsOfType<ScoreLine>()) lines.Add(Text(line.transform.GetChild(0)) + " " + Text(line.transform.GetChild(1)));
        Assert.Equal(new[] { "3) a 100", "4) b 90", "4) c 90", "6) d 80", "6) e 80", "8) f 70" }, lines);
        // The second line found is expected to sit at y = 0.8 - 5 in its parent's space.
        Assert.Equal(new Vector3(0, 0.8f - 5, 0), Object.FindObjectsOfType<ScoreLine>()[1].transform.localPosition);
    }

    [Fact]
    public void EndOfLevelPostsTheScoreAndShowsTheRanking()
    {
        // The missions come from the menu, as in the game, so the score is not sent before they are known.
        MenuTests.SignedInMenu("4242421", "Dana");
        // Sets 5000 points, 4 shots and 1 miss before the end scene opens, so the summary has
        // known values.
        Reset(3);
        GlobalController.Score = 5000;
        GlobalController.Shots = 4;
        GlobalController.MissedShots = 1;
        // Three share first place; the ranks after them count all three.
        foreach (var (id, name, points) in new[] { ("81", "Soren", 800000), ("82", "Wren", 800000), ("83", "Farah", 800000), ("84", "Ivo", 700000), ("85", "Lea", 600000), ("86", "Mo", 500000) })
            PostScore(id, name, 3, points);
        // Opening the end-of-level scene posts Dana's score and fills the ranking that is checked
        // below.
        Open("Monde1_EndLevel");
        Transform ui = Find("EndGameUI(Clone)").transform;
        // Accuracy is (4 - 1) / 4 = 75%.
        Assert.Equal("Accuracy: 75%", Text(ui.GetChild(3).GetChild(0).GetChild(1)));
        Assert.Equal("Score: 5000", Text(ui.GetChild(3).GetChild(0).GetChild(2)));
        // The score lines are only checked once Answered reports that a ScoreLine exists, since
        // they appear after the server answers rather than at once.
        Assert.True(Answered(() => Object.FindObjectOfType<ScoreLine>() != null));
        var lines = Object.FindObjectsOfType<ScoreLine>().Select(l => Text(l.transform.GetChild(0)) + " " + Text(l.transform.GetChild(1))).ToArray();
        // Dana's 5000 comes after the six posted scores, so it is 7th, and only the first seven
        // lines are compared.
        Assert.Equal(new[] { "1) Soren 800000", "1) Wren 800000", "1) Farah 800000", "4) Ivo 700000", "5) Lea 600000", "6) Mo 500000", "7) Dana 5000" }, lines.Take(7));

        Reset(3);
        GlobalController.Score = 10;
        // With the server stopped, the post fails. The summary still shows, with 100% accuracy for
        // a run with no recorded shots, and the status text reports the error.
        StopServer();
        try
        {
            Open("Monde1_EndLevel");
            Assert.Equal("Accuracy: 100%", Text(Find("EndGameUI(Clone)").transform.GetChild(3).GetChild(0).GetChild(1)));
            Transform status = Find("EndGameUI(Clone)").transform.GetChild(2).GetChild(0).GetChild(1);
            Assert.True(Answered(() => Text(status) == "An error occured while sending your score."));
        }
        finally { StartServer(); }
    }

    [Fact]
    public void ScoreHashMirrorsAndCountsTheFields()
    {
        // GenerateHash is private and static, so it is reached through reflection.
        MethodInfo hash = typeof(APIClient).GetMethod("GenerateHash", BindingFlags.NonPublic | BindingFlags.Static);
        // "12Al" + "0001" + "0873" + "ce" + "5f0c" + "67" + "156" + "06" + "17", each digit d becoming 9 - d and each
        // letter its mirror in the alphabet; short remainders are padded ("0005", "5005").
        Assert.Equal("87Zo99989126xv4u9x328439382", hash.Invoke(null, new object[] { "1234567", "Alice", "5f0c1a2b3c4d5e6f70000001", 873 }));
        // Uses short fields and a small number to check the padding of short remainders.
        Assert.Equal("87Zozy879994Zozy873249949183", hash.Invoke(null, new object[] { "1234567", "Al", "ab12", 5 }));
    }

    /// <summary>
    /// A state that counts how often the machine enters and leaves it.
    /// </summary>
    class Step : State
    {
        public int inits, quits;
        public override void InitState() => inits++;
        public override void UpdateState() { }
        public override void LateUpdateState() { }
        public override void QuitState() => quits++;
    }

    [Fact]
    public void SetStateIgnoresIndicesPastTheEndAndTheCurrentState()
    {
        Load(null);
        GameObject go = Scenes.Make("Machine");
        Step first = go.AddComponent<Step>(), second = go.AddComponent<Step>();
        var machine = go.AddComponent<StateMachine>().Set("States", new State[] { first, second });
        // Awake enters the first state once and gives it a reference to the machine.
        machine.Awake();
        Assert.Equal((1, 0), (first.inits, first.quits));
        Assert.Same(machine, first.StateMachineRef);
        // Choosing the current state (0) or an index past the end (2) neither quits nor re-enters
        // any state.
        machine.SetState(0);
        machine.SetState(2);
        Assert.Equal((1, 0), (first.inits, first.quits));
        // A real switch quits the old state once and then enters the new one.
        machine.SetState(1);
        Assert.Equal((1, 1, 1), (first.inits, first.quits, second.inits));
        Assert.Same(machine, second.StateMachineRef);
    }

    [Fact]
    public void GetPointClampsBelowAndGivesAnEmptyEntryPastTheEnd()
    {
        Load(null);
        GameObject a = Scenes.Make("A"), b = Scenes.Make("B");
        CheckpointPath path = Scenes.Make("Path").AddComponent<CheckpointPath>()
            .Set("Path", new[] { new PathAndZone(a, 4), new PathAndZone(b, 5) });
        // A negative index clamps to the first entry.
        Assert.Equal(a, path.GetPoint(-3).Path);
        Assert.Equal(5, path.GetPoint(1).Zone);
        // An index past the end gives an entry with a null Path and a Zone of 0.
        Assert.Null(path.GetPoint(2).Path);
        Assert.Equal(0, path.GetPoint(2).Zone);
        // An empty path gives the same kind of entry for index 0.
        Assert.Null(Scenes.Make("Empty").AddComponent<CheckpointPath>().Set("Path", new PathAndZone[0]).GetPoint(0).Path);
    }

    [Fact]
    public void ObjectivesNeedMoreThanTheirActivationValue()
    {
        var kills = new Objectives("Killstreak", "Kill 10 robots", ActivationType.Amount, 10, 0);
        // Reaching exactly the activation value of 10 is not enough; 11 points activates the
        // objective.
        kills.AddPoints(10);
        Assert.False(kills.Activated());
        kills.AddPoints(1);
        Assert.True(kills.Activated());
        // An event objective ignores points and is only activated by Activate.
        var sniper = new Objectives("360 Noscope", "Find the hidden sniper", ActivationType.Event);
        Assert.False(sniper.Activated());
        sniper.Activate();
        Assert.True(sniper.Activated());
    }

    [Fact]
    public void RackPicksTheUpgradeAndWeaponOfItsSide()
    {
        Reset(1);
        WeaponsManager.notLoaded = false;
        InitWeaponsOnRack rack = Scenes.Make("Racks").AddComponent<InitWeaponsOnRack>().Set("ADDS", Scenes.Assets.Upgrades)
            .Set("pistol", Scenes.Assets.Pistol).Set("katana", Scenes.Assets.Katana).Set("shotgun", Scenes.Assets.Shotgun);
        // Maps each add-on to the index of its prefab in Scenes.Assets.Upgrades.
        var expected = new Dictionary<ADDSOBJECT, int> { [ADDSOBJECT.AR_MAG] = 0, [ADDSOBJECT.LASER] = 1, [ADDSOBJECT.OPTIC1] = 2,
            [ADDSOBJECT.OPTIC2] = 3, [ADDSOBJECT.PISTOL_MAG] = 4, [ADDSOBJECT.REDDOT1] = 5, [ADDSOBJECT.REDDOT2] = 6,
            [ADDSOBJECT.SILENCOR1] = 7, [ADDSOBJECT.SILENCOR2] = 8, [ADDSOBJECT.SMG_MAG] = 9 };
        foreach (var e in expected)
        {
            // The add-on type is read from the prefab itself, so each pair set on the belt matches
            // that prefab.
            ADDSTYPE type = Scenes.Assets.Upgrades[e.Value].GetComponent<WeaponsUpgrades>().GetADDType();
            WeaponsManager.GetWeaponsOnBelt.RightWeapon.SetAdd(new ADDS(type, e.Key));
            WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetAdd(new ADDS(type, e.Key));
            Assert.Equal(Scenes.Assets.Upgrades[e.Value], rack.GetGoodUpgrade("RackRight"));
            Assert.Equal(Scenes.Assets.Upgrades[e.Value], rack.GetGoodUpgrade("RackLeft"));
        }
        // Pairing LASER with the SIGHT type finds no upgrade for the left rack.
        WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetAdd(new ADDS(ADDSTYPE.SIGHT, ADDSOBJECT.LASER));
        Assert.Null(rack.GetGoodUpgrade("RackLeft"));
        // The katana rack gives no upgrade.
        Assert.Null(rack.GetGoodUpgrade("RackKatana"));
        // The weapon follows the side named by the rack: the left rack gives the shotgun just set,
        // and the katana rack gives the katana.
        WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetWeapon(WeaponsType.SHOTGUN);
        Assert.Equal(Scenes.Assets.Shotgun, rack.GetGoodWeapon("RackLeft"));
        Assert.Equal(Scenes.Assets.Pistol, rack.GetGoodWeapon("RackRight"));
        Assert.Equal(Scenes.Assets.Katana, rack.GetGoodWeapon("RackKatana"));
    }

    [Fact]
    public void RobotLiveCallsUnAnimateThenKillOnDeath()
    {
        Load(null);
        RobotLive live = Scenes.Make("Life").AddComponent<RobotLive>();
        var calls = new List<string>();
        live.Animate += () => calls.Add("animate");
        live.UnAnimate += () => calls.Add("unanimate");
        live.Kill += () => calls.Add("kill");
        // Setting Isanimated to false raises UnAnimate alone.
        live.Isanimated = false;
        // Each IsStillAlive = false raises UnAnimate and then Kill, and a second false repeats
        // both.
        live.IsStillAlive = false;
        live.IsStillAlive = false;
        Assert.Equal(new[] { "unanimate", "unanimate", "kill", "unanimate", "kill" }, calls);
        Assert.False(live.IsStillAlive);
    }

    [Fact]
    public void LoadoutLoadsOnlyOnce()
    {
        Reset();
        WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetWeapon(WeaponsType.AR);
        SaveLoadClass.SaveWeapons();
        WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetWeapon(WeaponsType.SMG);
        // The first LoadWeapons replaces SMG with the saved AR.
        WeaponsManager.LoadWeapons();
        Assert.Equal(WeaponsType.AR, WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetWeapon());
        WeaponsManager.GetWeaponsOnBelt.LeftWeapon.SetWeapon(WeaponsType.SMG);
        // A second LoadWeapons leaves SMG in place, so the loadout loads only once.
        WeaponsManager.LoadWeapons();
        Assert.Equal(WeaponsType.SMG, WeaponsManager.GetWeaponsOnBelt.LeftWeapon.GetWeapon());
    }
}
