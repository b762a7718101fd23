// One test per job of the start (issue 6), played with the typed commands of the host author's job scripts on the
// sample levels (or a small level of the test's own), asserting on the game's own objects.
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

/// <summary>
/// Each test replays typed command scripts through Do from a fresh landing screen and then asserts
/// on the game's own objects. The shared arrays below are prefixes that build on one another: A1
/// expects the state INTRO leaves, A2a the state after A1, and so on. A prefix changed or reordered
/// therefore shifts every later test that uses it. Sp(n) gives n pairs of "key space" and "wait
/// 0.5", used to page through n queued messages.
/// </summary>
public class JobTests
{
    // ---- the job scripts' prefixes ----
    static string[] Sp(int n) => Enumerable.Range(0, n).SelectMany(_ => new[] { "key space", "wait 0.5" }).ToArray();
    /// <summary>
    /// Flattens a mix of single commands and command arrays into one script, keeping order. A part
    /// that is neither string[] nor string throws InvalidCastException. Example: C("a", Sp(1), "b")
    /// gives "a", "key space", "wait 0.5", "b".
    /// </summary>
    static string[] C(params object[] parts) => parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();

    /// <summary>
    /// Clicks NewGame, types the save name, waits for the level, pages through twelve opening
    /// messages, then waits two seconds more. Almost every Play call starts with it.
    /// </summary>
    static readonly string[] INTRO = C("click NewGame", "type Ada", "wait 2", Sp(12), "wait 2");
    // convert vessel_1 (blueprints convert, movetile and a companion slot on the way)
    static readonly string[] A1 = C("act 2 2", "wait 1.5", Sp(6), "act 2 0", "wait 1.5", Sp(4), "act 4 0", "wait 1.5",
        "act 5 1", "wait 1.5", "act 6 2 Convert", "wait 1", Sp(12));
    // free vessel_1 from its pillar, walk the node to 4 2
    static readonly string[] A2a = C("act 6 1 MoveTileUp", "wait 1.5", "key 2", "act 6 1", "wait 1.5", "act 7 1", "wait 1.5",
        "key 1", "act 4 2", "wait 1.5");
    /// <summary>
    /// Walks the node to 3 3 and pages four messages. RepairHealsTheDamagedCompanion and the
    /// vessels config test play it before any step that clicks "repair".
    /// </summary>
    static readonly string[] A2b = C("act 3 3", "wait 2", Sp(4));   // the repair blueprint
    /// <summary>
    /// Opens the config panel, clicks the repair plugin and then vessel_1 to plug it in, and closes
    /// the panel. It only works after A2b.
    /// </summary>
    static readonly string[] PlugRepair = C("click ConfigButton", "wait 0.5", "click repair", "click vessel_1", "wait 0.5",
        "click ConfigButton", "wait 1");
    // straight to level_00B: key, door, the path's end piece lowered, the portal
    static readonly string[] TO_B = C("act 2 2", "wait 1.5", Sp(6), "act 2 0", "wait 1.5", Sp(4), "act 2 4", "wait 1.5",
        "act 3 6", "wait 1.5", Sp(4), "act 6 4", "wait 1.5", "act 9 4", "wait 1.5", "act 11 3", "wait 1.5",
        "act 12 3 MoveTileDown", "wait 2", "act 12 6", "wait 7", Sp(4));
    // in level_00B: convert vessel_3, pick the cell, hack and decoy, plug them into vessel_3
    static readonly string[] B1 = C("act 2 5", "wait 1.5", Sp(4), "act 2 6 Convert", "wait 1", Sp(10), "act 1 5 MoveTileUp",
        "wait 1.5", "act 3 3", "wait 1.5", Sp(4), "act 3 1", "wait 1.5", Sp(4), "act 1 0", "wait 2", Sp(6), "click ConfigButton",
        "wait 0.5", "click vessel_3/Plug1Empty", "click hack", "wait 0.5", "click vessel_3/Plug2Empty", "click decoy", "wait 0.5",
        "click ConfigButton", "wait 1");

    /// <summary>Starts on the landing screen, seeds the enemies' dice, plays the prefixes (each step must go through).</summary>
    static void Play(int seed, params string[][] parts)
    {
        // Start loads the landing screen, so every Play begins from the same place whatever the
        // previous test left.
        Start();
        // The seed is set after Start and before any prefix, so a given seed replays the same
        // enemy choices. The combat tests depend on this, with seeds 3 and 4 chosen for the
        // outcome they assert.
        UnityEngine.Random.InitState(seed);
        // Do returns an empty string only when every command went through. Running the prefixes
        // one array at a time makes a failure stop at the first part whose report is not empty.
        foreach (var p in parts) Assert.Equal("", Do(p));
    }

    static int H(int c, int r) => Mathf.RoundToInt(Tile(c, r).tileDatas.Y / Map.tileStep);
    static float Energy => Tm.EnergyCur;
    /// <summary>
    /// Reads the private messageList through B.Get, so assertions compare against the game's own
    /// text and not a copy. An unknown id throws KeyNotFoundException.
    /// </summary>
    static string Msg(string id) => ((Dictionary<string, DialogMessage>)B.Get(Dm, "messageList"))[id].message;
    /// <summary>
    /// True when the named scene is among the loaded ones. Tests that need it to be the only scene
    /// compare LoadedScenes with Equal instead.
    /// </summary>
    static bool Scene(string name) => EngineHost.LoadedScenes.Contains(name);
    static string CamTile()
    {
        // Maps the camera manager's private desiredPosition to a column and row through
        // HostGame.TileCell.
        var (c, r) = HostGame.TileCell((Vector3)B.Get(CameraManager.Cam, "desiredPosition"));
        return c + " " + r;
    }
    /// <summary>
    /// Single throws if the item is absent from the level's save or appears twice, so each lookup
    /// also checks that the id is unique there.
    /// </summary>
    static ItemDatas Saved(string level, string item) => Sm.GetSaveLevel(level).levelItems.Single(i => i.itemId == item);

    // ---- start, new game, preferences ----
    [Fact]
    public void StartTheLandingScreenOffersNewGameContinuePreferencesAndQuit()
    {
        Start();
        string shown = Do("show");
        // The landing screen is the only scene loaded at start.
        Assert.Equal(new[] { "landing" }, EngineHost.LoadedScenes);
        // The "show" output lists each button as "Name: label". Each of the four has to be
        // present.
        foreach (var b in new[] { "NewGame: new game", "Continue: continue", "Preferences: preferences", "Quit: quit" })
            Assert.Contains(b, shown);
        Assert.Equal("", Do("click Quit"));
        // The click goes through and the host records a quit request.
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void NewGameANameStartsTheOpeningLevelAtTheSpawnAndTheOpeningMessagesFollow()
    {
        Start();
        // The click, the name and two seconds of waiting are enough to load level_00A and put the
        // node on its spawn at 1 1.
        Assert.Equal("", Do("click NewGame", "type Ada", "wait 2"));
        Assert.True(Scene("level_00A"));
        Assert.Equal("Ada", Sm.saveGameData.saveName);
        Assert.Same(Tile(1, 1), Node.Tile);
        var box = (Text)B.Get(Dm, "messageboxText");
        // The opening messages in the order they are expected. Message 004 is not in the list.
        var ids = new[] { "001", "002", "003", "005", "006" };
        for (int i = 0; i < ids.Length; i++)
        {
            Assert.True(Dm.messageBoxIsOn);
            Assert.Equal(Msg(ids[i]), Dm.messageStack[0].message);
            // While a message is still typing, the first space only completes the text. Without
            // this the next line would compare a partial text.
            if (Dm.promptIsPrinting) Do("key space");   // ends the typing
            Assert.Equal(Msg(ids[i]), box.text);
            // Even i (0, 2, 4) advance with space and odd i (1, 3) with a click on the box, so
            // both ways of moving on are covered.
            Do(i % 2 == 0 ? "key space" : "click MessageBox");   // next
        }
        Assert.Contains("instantiating Ada vessel", Msg("002"));
        Assert.False(Dm.messageBoxIsOn);
        // The log holds exactly these five messages in order, so nothing else was logged during
        // the opening.
        Assert.Equal(ids.Select(Msg), Dm.currentLogs);
        Do("wait 1");
        // A second after the last message closes, the game is running again.
        Assert.False(Gm.gameIsPaused);
        Assert.Contains("ConfigButton: vessels.config", Do("show"));
    }

    [Fact]
    public void PreferencesSlidersAndResolutionAreKeptAndReadBackByTheNextStart()
    {
        Start();
        // Each slider takes a value and the resolution button applies 1600 x 900. All of it has to
        // go through before the values are read back.
        Assert.Equal("", Do("click Preferences", "slider MouseSensitivity 2", "slider PadSensitivity 1.5",
            "slider KeyboardSensitivity 0.5", "click 1600 x 900"));
        Assert.Equal((1600, 900), (Screen.width, Screen.height));
        Assert.Equal((2f, 1.5f, 0.5f), (RootManager.Rm.MouseSensitivity, RootManager.Rm.PadSensitivity, RootManager.Rm.KeyboardSensitivity));
        // The value reached PlayerPrefs storage as well as the live RootManager field.
        Assert.Equal(2f, PlayerPrefs.GetFloat("MouseSensitivity"));

        // Restarting the host over the same samples and preferences directory makes RootManager
        // read the sensitivities back from storage. The next line proves they survived.
        HostGame.Start(Samples);   // the same PLAYERPREFS_DIR
        Assert.Equal((2f, 1.5f, 0.5f), (RootManager.Rm.MouseSensitivity, RootManager.Rm.PadSensitivity, RootManager.Rm.KeyboardSensitivity));
        Do("click Preferences");
        // The preferences panel also shows the stored value on its slider.
        Assert.Contains("slider PadSensitivity = 1.5", Do("show"));
    }

    // ---- camera, selection, move ----
    [Fact]
    public void CameraKeysAndTheRightButtonOrbitScaledByTheSensitivities()
    {
        // The preferences come before INTRO, so the changed sensitivities are already in effect
        // when the level starts.
        Play(1, C("click Preferences", "slider MouseSensitivity 2", "slider KeyboardSensitivity 0.5", "click Back"), INTRO);
        var cam = CameraManager.Cam;
        var fl = (CinemachineFreeLook)B.Get(cam, "mainCamCnm");
        float x = fl.m_XAxis.Value, y = fl.m_YAxis.Value;
        // Per the comment, one second is 30 frames at 5 per frame, scaled by the keyboard
        // sensitivity: 30 * 5 * 0.5 = 75 added to the X axis.
        Do("hold Right 1");                        // 30 frames of 5 per unit of keyboard sensitivity
        Assert.Equal(x + 30 * 5 * 0.5f, fl.m_XAxis.Value, 3);
        Do("hold W 0.5");
        // Half a second is 15 frames. Each adds 0.04 * 0.2 * 0.5 = 0.004 to the Y axis, so 0.06 in
        // all.
        Assert.Equal(y + 15 * 0.04f * 0.2f * 0.5f, fl.m_YAxis.Value, 4);
        x = fl.m_XAxis.Value; y = fl.m_YAxis.Value;
        // X grows by 40 times camOrbitalFactorX times the mouse sensitivity 2. Y grows by +20 for
        // a delta of -20, so the vertical orbit is inverted.
        Do("orbit 40 -20");                         // mouse delta times the orbit factors and the mouse sensitivity
        Assert.Equal(x + 40 * (float)B.Get(cam, "camOrbitalFactorX") * 2, fl.m_XAxis.Value, 3);
        Assert.Equal(y + 20 * (float)B.Get(cam, "camOrbitalFactorY") * 2, fl.m_YAxis.Value, 3);
    }

    [Fact]
    public void SelectionTabNumbersTeamCardAndTheRingEachSelectAUnitAndTheCameraFollows()
    {
        Play(1, INTRO, A1);
        // Each command has to select the listed unit. "act 6 2" selects vessel_1 because it stands
        // on 6 2.
        foreach (var (cmd, id) in new[] { ("key Tab", "vessel_1"), ("key 1", "unit_node"), ("click vessel_1", "vessel_1"),
                     ("key 1", "unit_node"), ("act 6 2", "vessel_1") })
        {
            Assert.Equal("", Do(cmd));
            Assert.Same(Unit(id), Gm.selectedUnit);
            // After each selection the camera's target cell is the selected unit's tile.
            Assert.Equal(Cell(Unit(id).Tile), CamTile());
        }
        // released in the ring's abort zone: nothing is selected
        Assert.Equal("no Abort on 6 2\n", Do("key 1", "act 6 2 Abort"));
        Assert.Same(Node, Gm.selectedUnit);
    }

    [Fact]
    public void MoveTheNodeWalksItsPathTheFogLiftsAndTheCompanionFollows()
    {
        Play(1, INTRO, A1, A2a);
        Unit node = Node, v1 = Unit("vessel_1");
        Assert.Same(Tile(4, 2), node.Tile);
        Assert.False(Tile(2, 7).isDisplayed);
        // the reachable tiles are lit, the hovered one is highlighted
        Assert.Equal("", Do("hover 3 3", "wait 0.3"));
        var hl = Tile(3, 3).tileInteract;
        // The hovered tile shows the reachable colour, and its selection image carries the
        // highlight colour.
        Assert.Equal(new Color32(114, 172, 221, 255), (Color32)hl.reachableImage.color);
        Assert.Equal(new Color32(80, 227, 194, 255), (Color32)hl.selectionImage.color);
        Assert.Equal("", Do("act 3 3"));
        // The node's Tile changes to the target as soon as the order is given and the old tile is
        // freed, while the body is still walking.
        Assert.Same(Tile(3, 3), node.Tile);
        Assert.Null(Tile(4, 2).UnitId);
        var path = new List<Tile> { Tile(4, 2) };
        // Samples the walk for at most 150 frames, one frame at a time. Each frame it finds the
        // tile whose x and z match the node's position within 0.01.
        for (int f = 0; f < 150 && node.unitMovement.IsMoving; f++)
        {
            var on = Map.mapTiles.FirstOrDefault(t => Mathf.Abs(t.transform.position.x - node.transform.position.x) < 0.01f
                                                      && Mathf.Abs(t.transform.position.z - node.transform.position.z) < 0.01f);
            // A tile is added only when it differs from the last one recorded, so frames spent
            // crossing or standing on one tile don't add duplicates.
            if (on != null && on != path[^1]) path.Add(on);
            HostGame.Run(1);
        }
        Assert.False(node.unitMovement.IsMoving);
        Assert.Same(Tile(3, 3), path[^1]);
        // With at least three tiles, the path passed through at least one tile between start and
        // end instead of jumping.
        Assert.True(path.Count >= 3, "the walk went straight: " + string.Join(",", path.Select(t => t.name)));
        // Each step of the recorded path goes to a neighbour of the tile before it.
        for (int i = 1; i < path.Count; i++) Assert.Contains(path[i], path[i - 1].neighbours);
        Assert.True(Tile(2, 7).isDisplayed);
        Assert.True(Until(() => !v1.unitMovement.IsMoving, 3));
        // The following companion ends next to the node and keeps its link to it.
        Assert.Contains(v1.Tile, node.Tile.neighbours);
        Assert.Same(node.gameObject, v1.unitDatas.linkTarget);
    }

    // ---- terrain, companions ----
    [Fact]
    public void TerrainLiftFlattenSwapAndLowerChangeHeightsAndTypesForEnergy()
    {
        Play(1, INTRO, A1);
        // 15 is the starting 20 minus the convert's 5 spent in A1.
        Assert.Equal(15f, Energy);
        // Lifting 6 1 raises it two steps, to H 2, for 2 energy (15 to 13).
        Assert.Equal("", Do("act 6 1 MoveTileUp"));
        Assert.Equal(2, H(6, 1));
        Assert.Equal(13f, Energy);

        // recharge at the resource point, the node picks flatten and swaptile; vessel_1 takes both
        Assert.Equal("", Do(C(A2a.Skip(1).ToArray(), A2b, "act 1 5")));
        Assert.True(Until(() => Energy == 20, 20));
        CloseMessages();
        // Picks the blueprints at 1 4 and 4 4, plugs flatten and swaptile into vessel_1's two
        // empty slots, and selects it with "key 2".
        Assert.Equal("", Do(C("act 1 4", "wait 1.5", Sp(4), "act 4 4", "wait 1.5", Sp(4), "click ConfigButton", "wait 0.5", "click vessel_1/Plug1Empty",
            "click flatten", "wait 0.5", "click vessel_1/Plug2Empty", "click swaptile", "wait 0.5", "click ConfigButton", "wait 1", "key 2")));
        Assert.Same(Tile(3, 4), Unit("vessel_1").Tile);

        // Flattening around the white 3 5 at height 1 brings its six blue neighbours to height 1
        // for 3 energy (20 to 17).
        Assert.Equal("", Do("act 3 5 Flatten"));    // the white 3 5 at h1: its blue neighbours come level
        foreach (var (c, r) in new[] { (3, 4), (3, 6), (2, 5), (4, 5), (2, 6), (4, 6) }) Assert.Equal(1, H(c, r));
        Assert.Equal(17f, Energy);
        // Swapping 2 5 to white costs 8 (17 to 9).
        Assert.Equal("", Do("act 2 5 SwapTile"));
        Assert.Equal(Tile.TileType.WHITE, Tile(2, 5).tileDatas.tileType);
        Assert.Equal(9f, Energy);
        // "key 1" selects the node again. Lowering 4 5 one step below the ground costs 2 (9 to 7).
        Assert.Equal("", Do("key 1", "act 4 5 MoveTileDown"));
        Assert.Equal(-1, H(4, 5));
        Assert.Equal(7f, Energy);
    }

    [Fact]
    public void CompanionsConvertUnfollowFollowOneOrAllAndDisband()
    {
        Play(1, INTRO, A1);
        var v1 = Unit("vessel_1");
        Assert.Equal((Unit.UnitFaction.player, Unit.UnitType.companion), (v1.unitDatas.unitFaction, v1.unitDatas.unitType));
        Assert.Same(v1, Tm.unitDictPlayer["vessel_1"]);
        Assert.True(v1.StickyAi);
        Assert.Equal(15f, Energy);
        // Filtering the log down to messages 113, 303 and 115 gives exactly 303 then 115. So 113
        // was never logged, and the order of the other two is fixed.
        Assert.Equal(new[] { Msg("303"), Msg("115") }, Dm.currentLogs.Where(m => new[] { "113", "303", "115" }.Select(Msg).Contains(m)));
        // Each command is followed by a check on vessel_1's follow flag. "key 2" only selects
        // vessel_1 and must leave the flag as it was.
        foreach (var (cmd, follows) in new[] { ("act 5 1 UnfollowAll", false), ("act 5 1 FollowAll", true),
                     ("key 2", true), ("act 6 2 Unfollow", false), ("act 6 2 Follow", true) })
        {
            Assert.Equal("", Do(cmd));
            Assert.Equal(follows, v1.StickyAi);
        }
        // Disbanding turns vessel_1 back into a neutral errand and removes it from the player's
        // units. Messages 306 and 310 are logged.
        Assert.Equal("", Do("key 1", "act 6 2 Disband", "wait 1"));
        Assert.Equal((Unit.UnitFaction.neutral, Unit.UnitType.errand), (v1.unitDatas.unitFaction, v1.unitDatas.unitType));
        Assert.False(Tm.unitDictPlayer.ContainsKey("vessel_1"));
        Assert.Contains(Msg("306"), Dm.currentLogs);
        Assert.Contains(Msg("310"), Dm.currentLogs);
    }

    // ---- combat ----
    [Fact]
    public void CombatEnemiesSeeApproachAndAttackTheNodeWhoseDeathBringsGameOver()
    {
        // Seed 4 with this route makes one sentry come after the node at the door of level_00B.
        Play(4, INTRO, TO_B, C("act 3 0", "wait 1.5", Sp(4), "act 4 3"));
        Unit node = Node;
        // The enemies are collected once, here, so start holds each one's tile before any of them
        // moves.
        var enemies = UnitsManager.Um.unitListGlobal.Values.Where(u => u.unitDatas.unitFaction == Unit.UnitFaction.enemy).ToList();
        var start = enemies.ToDictionary(u => u, u => u.Tile);
        Assert.True(Until(() => node.Wounds == 1, 60), "no enemy hurt the node");
        // Single requires exactly one sentry aiming at the node, and throws if none or two do.
        var attacker = enemies.Single(u => u.unitAI.aggroTargetUnit == node && u.unitDatas.unitType == Unit.UnitType.sentry);
        Assert.NotSame(start[attacker], attacker.Tile);
        // Message 302 counts whether it is already in the log or still in the queue.
        Assert.Contains(Msg("302"), Dm.currentLogs.Concat(Dm.messageStack.Select(m => m.message)));
        Assert.True(Until(() => node.Wounds == 2, 15));
        Assert.True(Until(() => Scene("gameover"), 15));
        Assert.Equal(new[] { "gameover" }, EngineHost.LoadedScenes);
    }

    [Fact]
    public void CombatHackFreezesAUnitForAWhile()
    {
        Play(1, INTRO, TO_B, B1, C("act 3 3", "wait 2", "key 2", "act 3 5", "wait 1.5"));
        var v4 = Unit("vessel_4");
        // "key 2" selected vessel_3, which carries the hack plugin plugged in by B1.
        Assert.Same(Unit("vessel_3"), Gm.selectedUnit);
        float e = Energy;
        Assert.False(v4.unitDatas.isFrozen);
        Assert.Equal("", Do("act 4 5 Hack"));
        Assert.True(v4.unitDatas.isFrozen);
        // Hacking costs 3 energy.
        Assert.Equal(e - 3, Energy);
        Do("wait 5");
        // Still frozen after five seconds. Per the plugin rule of ten seconds per hack plugin, it
        // thaws within the next fifteen.
        Assert.True(v4.unitDatas.isFrozen);
        Assert.True(Until(() => !v4.unitDatas.isFrozen, 15));
    }

    [Fact]
    public void CombatADecoyDrawsAnEnemyThatKillsTheCompanionAndTheRespawnTerminalSpendsACellToBringItBack()
    {
        Play(3, INTRO, TO_B, B1, C("act 3 0", "wait 1.5", Sp(4), "act 4 2", "wait 1.5", "key 2", "act 5 3", "wait 1.5"));
        var v3 = Unit("vessel_3");
        Assert.Equal(1, Tm.teamDatas.cells);
        // The decoy is registered as an item named after its cell, decoyTile_6_3.
        Assert.Equal("", Do("act 6 3 Decoy"));
        Assert.True(Gm.itemList.ContainsKey("decoyTile_6_3"));
        // An enemy counts as lured once it stands on the decoy's tile.
        Unit Lured() => UnitsManager.Um.unitListGlobal.Values.FirstOrDefault(u => u.unitDatas.unitFaction == Unit.UnitFaction.enemy && u.Tile == Tile(6, 3));
        Assert.True(Until(() => Lured() != null, 20), "no enemy came to the decoy");
        // !v3 relies on Unity's bool conversion, which turns false once the object is destroyed.
        Assert.True(Until(() => !v3, 30), "vessel_3 did not die");
        Assert.False(UnitsManager.Um.unitListGlobal.ContainsKey("vessel_3"));
        // No collected plugin names vessel_3 as its owner after its death.
        Assert.DoesNotContain(Tm.teamDatas.collectedPlugins, p => p.unitId == "vessel_3");

        CloseMessages();
        // The node walks to 3 3 and uses the respawn terminal at 4 4, spending the only cell
        // (cells 1 to 0).
        Assert.Equal("", Do("key 1", "act 3 3", "wait 1.5", "act 4 4 Respawn", "wait 1"));
        Assert.Equal(0, Tm.teamDatas.cells);
        // A new vessel_3 is found under the same id and is back in the team.
        var back = Unit("vessel_3");
        Assert.Equal((Unit.UnitFaction.player, Unit.UnitType.companion), (back.unitDatas.unitFaction, back.unitDatas.unitType));
        Assert.Contains("echo transferred", string.Join(" ", Dm.currentLogs));
    }

    // ---- repair, energy ----
    [Fact]
    public void RepairHealsTheDamagedCompanion()
    {
        Play(1, INTRO, A1, A2a, A2b, PlugRepair);
        var v1 = Unit("vessel_1");
        // vessel_1 carries one wound when the prefixes end. Repair clears it for 2 energy.
        Assert.Equal(1f, v1.Wounds);
        float e = Energy;
        Assert.Equal("", Do("key 2", "act 4 3 Repair"));
        Assert.Equal(0f, v1.Wounds);
        Assert.Equal(e - 2, Energy);
    }

    [Fact]
    public void EnergyTheTrapDrainsATooCostlyActionIsRefusedTheResourceRechargesAndZeroBringsGameOver()
    {
        Play(1, INTRO, C("act 2 2", "wait 1.5", Sp(6), "act 4 3", "wait 1.5", "act 7 5", "wait 1.5", "act 8 6"));
        // Stepping onto the trap at 8 6 drains energy to 4 or less.
        Assert.True(Until(() => Energy <= 4, 10));  // the trap drains
        Assert.Equal("", Do("act 7 4", "wait 1.5", "act 7 2", "wait 1.5"));
        float e = Energy;
        // e is above zero and at most 5. Convert costs 5, and a cost equal to all the energy left
        // is refused, so even e = 5 must be refused.
        Assert.True(e > 0 && e <= 5);
        Do("act 6 2 Convert");                      // convert costs 5: refused
        Assert.Equal(Unit.UnitFaction.neutral, Unit("vessel_1").unitDatas.unitFaction);
        Assert.Equal(e, Energy);
        // The first two queued messages are 309 and then 113.
        Assert.Equal(new[] { Msg("309"), Msg("113") }, Dm.messageStack.Take(2).Select(m => m.message));
        CloseMessages();

        Assert.Equal("", Do("act 4 3", "wait 1.5", "act 1 5"));
        // Standing on the resource point at 1 5 brings energy back to 20.
        Assert.True(Until(() => Energy == 20, 20)); // the resource point recharges
        CloseMessages();
        Assert.Equal("", Do("act 4 3", "wait 1.5", "act 7 5", "wait 1.5", "act 8 6"));
        // Walking back onto the trap drains the energy to nothing, and the game over scene loads.
        Assert.True(Until(() => Scene("gameover"), 20));
    }

    // ---- items and levels ----
    [Fact]
    public void ItemsKeyDoorEnergyPathTowerAndPortalLeadToTheNextLevelAndBackAsItWasLeft()
    {
        Play(1, INTRO, TO_B);
        Assert.True(Scene("level_00B"));
        // Arriving from level_00A puts the node on 1 3, level_00B's spawn for that portal.
        Assert.Same(Tile(1, 3), Node.Tile);         // the spawn for level_00A
        Assert.Equal((1f, 1f), (Tm.teamDatas.nodeUpgradeConvert, Tm.teamDatas.nodeUpgradeMoveTile));   // blueprints upgraded the node
        // Each item used on the way is marked used in level_00A's save.
        foreach (var id in new[] { "key_1", "door_1", "path_1", "path_2", "portal_00A_00B" }) Assert.True(Saved("level_00A", id).isUsed, id);
        Assert.True(Saved("level_00A", "portal_00A_00B").isOperational);
        Assert.True(Sm.GetGlobalDataItem("mainKeyActiveEnergy").isActive);

        Assert.Equal("", Do("act 0 5", "wait 1.5", "act 0 6", "wait 7"));
        WaitLevel("level_00A");
        Assert.Same(Tile(11, 6), Node.Tile);        // the spawn for level_00B
        // The end piece lowered in TO_B is still at height 0 when the level is loaded again.
        Assert.Equal(0, H(12, 3));
        foreach (var id in new[] { "bp_convert", "key_1", "door_1", "path_2" }) Assert.True(Item(id).itemDatas.isUsed, id);
        // bp_scout was never picked up, so it stays unused after the reload.
        Assert.False(Item("bp_scout").itemDatas.isUsed);
        // vessel_1 is back on 6 2, where the prefixes left it.
        Assert.Same(Tile(6, 2), Unit("vessel_1").Tile);
        Assert.True(Item("portal_00A_00B").itemDatas.isOperational);
    }

    [Fact]
    public void ItemsTransmutationLiberatesACompanionACoreSlotActivatesItsElementAndTheEndPortalEndsTheGame()
    {
        Play(1, INTRO, TO_B, B1);
        Assert.Equal("", Do("key 2", "act 0 1", "wait 1.5"));   // vessel_3 onto the transmutation portal
        // On the transmutation portal, vessel_3 leaves the live units but stays in the level's
        // saved units, and the stasis count is 1.
        Assert.False(UnitsManager.Um.unitListGlobal.ContainsKey("vessel_3"));
        Assert.Contains(Sm.curSavedLevel.levelUnitsSaved, u => u.unitId == "vessel_3");
        Assert.Equal(1, Gm.companionsStasis.stasisCount);
        // Its two plugins, hack and decoy, stay collected but no unit holds them.
        Assert.All(Tm.teamDatas.collectedPlugins, p => Assert.Null(p.unitId));
        Assert.Equal(2, Tm.teamDatas.collectedPlugins.Count);

        Assert.Equal("", Do(C(Sp(6), "act 2 3", "wait 1.5", "act 3 5", "wait 1.5", "act 4 6", "wait 1.5")));
        // Using the core activates the global elementActiveEnergy flag. The end portal at 4 0 then
        // ends the game.
        Assert.True(Item("core_energy").itemDatas.isUsed);
        Assert.True(Sm.GetGlobalDataItem("elementActiveEnergy").isActive);
        Assert.Equal("", Do(C(Sp(4), "act 3 3", "wait 1.5", "act 4 0")));
        Assert.True(Until(() => Scene("gameended"), 10));
    }

    // ---- vessels config, messages, map, HUD ----
    [Fact]
    public void VesselsConfigListsTheCompanionsAndAPluginPluggedAndUnpluggedChangesTheStats()
    {
        Play(1, INTRO, A1, A2a, A2b);
        var v1 = Unit("vessel_1");
        // The heal distance is read before plugging, so the +1 from repair can be checked against
        // it.
        int dist = v1.HealDistance;
        Assert.Equal(0f, v1.HealStrength);
        Assert.Equal("", Do("click ConfigButton", "wait 0.5"));
        Assert.Equal(CanvasManager.PanelType.Config, CanvasManager.Can.currentPanelType);
        Assert.Contains("UnitName: vessel_1", Do("show"));
        Assert.Equal("", Do("click repair", "click vessel_1", "wait 0.5"));
        // Plugging assigns the repair plugin to vessel_1.
        Assert.Equal("vessel_1", Tm.teamDatas.collectedPlugins.Single(p => p.type == ItemBlueprint.BlueprintType.repair).unitId);
        // Heal strength goes from 0 to 1 and the distance grows by one.
        Assert.Equal((1f, dist + 1), (v1.HealStrength, v1.HealDistance));
        // Deleting the plugin through its slot and confirming removes it from the collected
        // plugins altogether. Both stats return to their earlier values.
        Assert.Equal("", Do("click vessel_1/Plug1", "click vessel_1/Del", "click vessel_1/Confirm", "wait 0.5"));
        Assert.DoesNotContain(Tm.teamDatas.collectedPlugins, p => p.type == ItemBlueprint.BlueprintType.repair);   // deleted
        Assert.Equal((0f, dist), (v1.HealStrength, v1.HealDistance));
    }

    [Fact]
    public void MessagesTriggersShowTitlesAndMessagesTypedClosedByClickAndLogged()
    {
        Play(1, INTRO);
        var title = (Text)B.Get(Dm, "titleboxtext");
        var box = (Text)B.Get(Dm, "messageboxText");
        // Stepping on 2 1 triggers the area title.
        Assert.Equal("", Do("act 2 1", "wait 0.3"));          // the area title trigger
        Assert.Equal("sector 00A", title.text);
        Assert.Contains("Title: sector 00A", Do("show"));
        Assert.Equal("", Do("wait 1.5", "act 3 1", "wait 0.5")); // step0: message 007
        Assert.True(Dm.messageBoxIsOn);
        Assert.Equal(Msg("007"), Dm.messageStack[0].message);
        // After half a second more the box holds more characters than before but fewer than the
        // whole message, so the text is being typed.
        int typed = box.text.Length;
        Do("wait 0.5");
        Assert.True(box.text.Length > typed && box.text.Length < Msg("007").Length, "not typing: " + box.text);
        // Space completes the typing.
        Do("key space");
        Assert.Equal(Msg("007"), box.text);
        // The click closes the box, and the message becomes the newest log entry.
        Do("click MessageBox");
        Assert.False(Dm.messageBoxIsOn);
        Assert.Equal(Msg("007"), Dm.currentLogs[^1]);

        Assert.Equal("", Do("click LogButton", "wait 1"));
        Assert.Equal(1f, Dm.logsCanvasGroup.alpha);
        string logs = ((Text)B.Get(Dm, "logsboxText")).text;
        // The log text starts with a dot and the newest message, so entries run newest first.
        // Older ones, like 001 at 836, are followed by " /.".
        Assert.StartsWith("." + Msg("007"), logs);
        Assert.Contains("." + Msg("001") + " /.", logs);
    }

    [Fact]
    public void MapShowsTheVisitedLevelsWithTheirPathsAndItemStates()
    {
        // Goes to level_00B and back through its portal, so both levels and both paths have been
        // visited.
        Play(1, INTRO, TO_B, C("act 0 5", "wait 1.5", "act 0 6", "wait 7", Sp(4)));
        WaitLevel("level_00A");
        Assert.Equal("", Do("click MapButton", "wait 1"));
        Assert.Equal(CanvasManager.PanelType.Map, CanvasManager.Can.currentPanelType);
        string shown = Do("show");
        // The map lists both levels, both paths, each portal's state, and the door and used-item
        // pictures.
        foreach (var s in new[] { "Name: level_00A", "Name: level_00B", "level_00A_level_00B: path", "level_00B_level_00A: path",
                     "map portal level_00A 00A_00B: used", "map portal level_00B 00B_00A: used", "map portal level_00B 00B_end: operational",
                     "Pict_doorOpen(Clone)", "Pict_doorClose(Clone)", "Pict_itemUsed(Clone)" })
            Assert.Contains(s, shown);
    }

    [Fact]
    public void HudAndMenusPanelsHelpPauseRestartExitContinueAndQuit()
    {
        // Stepping on 3 1 shows message 007, and the four space presses page it away.
        Play(1, INTRO, C("act 3 1", "wait 0.5", Sp(4)));
        var can = CanvasManager.Can;
        // Each HUD button opens its panel and a second click closes it again.
        foreach (var (button, panel) in new[] { ("ConfigButton", CanvasManager.PanelType.Config), ("MapButton", CanvasManager.PanelType.Map),
                     ("LogButton", CanvasManager.PanelType.Log) })
        {
            Assert.Equal("", Do("click " + button, "wait 1"));
            Assert.Equal(panel, can.currentPanelType);
            Assert.Equal("", Do("click " + button, "wait 1"));
            Assert.Equal(CanvasManager.PanelType.None, can.currentPanelType);
        }
        Assert.Equal("", Do("click HelpButton", "wait 0.5"));
        Assert.True(can.helpBoard.activeSelf);
        Assert.Equal("", Do("click HelpButton", "wait 0.5"));
        Assert.False(can.helpBoard.activeSelf);

        Do("hover 2 2");
        // While the left button is held, the output shows the game paused and the ring's move
        // entry. Once released, the node walks to 2 2 and picks up bp_convert.
        string held = Do("hold lmb 1 show");       // holding the ring pauses; released, the node moves
        Assert.Contains("  paused", held);
        Assert.Contains("PointerMove: move", held);
        Assert.False(Gm.gameIsPaused);
        Assert.True(Until(() => Item("bp_convert").itemDatas.isUsed, 3));
        CloseMessages();

        Assert.Equal("", Do("click MenuButton", "wait 1"));
        Assert.Equal(CanvasManager.PanelType.Menu, can.currentPanelType);
        Assert.Equal(1f, can.mainMenuCanvasGroup.alpha);
        // While the menu is open the menu button is hidden, so clicking it returns an error
        // report.
        Assert.NotEqual("", Do("click MenuButton"));     // hidden while the menu is open; its back button closes it
        Assert.Equal("", Do("click MenuBack", "wait 1"));
        Assert.Equal(CanvasManager.PanelType.None, can.currentPanelType);
        Assert.Equal("", Do("click MenuButton", "wait 1"));
        Assert.Equal(CanvasManager.PanelType.Menu, can.currentPanelType);
        // Opening and leaving the preferences from the menu must not break the restart that
        // follows.
        Assert.Equal("", Do("click Preferences", "wait 0.5", "click PrefsBack", "wait 0.5", "click restart"));
        WaitLevel("level_00A");
        // The restart reloads the level from its save, with the node back on 1 1 and bp_convert
        // unused again.
        Assert.Same(Tile(1, 1), Node.Tile);         // back at the level start, from the save
        Assert.False(Item("bp_convert").itemDatas.isUsed);

        // Exiting to title leaves only the landing scene, and "continue" reloads level_00A.
        Assert.Equal("", Do("click MenuButton", "wait 1", "click exit to title", "wait 2"));
        Assert.Equal(new[] { "landing" }, EngineHost.LoadedScenes);
        Assert.Equal("", Do("click continue"));
        WaitLevel("level_00A");
        Assert.Equal("", Do("click MenuButton", "wait 1", "click QuitGame"));
        Assert.True(EngineHost.QuitRequested);
    }

    // ---- game over and game ended, on a level of the test's own: an energy trap and the end portal by the spawn ----
    [Fact]
    public void GameOverRetryReloadsTheLevelAndGameEndedTitleReturnsToTheLandingAndQuitEnds()
    {
        NewGame(Levels(("level_00A", @"
map
b0 b0 b0
b0 b0 b0
b0 b0 b0
end
spawn 1 1
item trap energyTrap 0 1
item portal_end portal 2 1 end
")));
        // The trap at 0 1 drains the energy until the game over scene loads.
        Assert.Equal("", Do("act 0 1"));
        Assert.True(Until(() => Scene("gameover"), 30));
        Assert.Equal("", Do("click retry"));
        WaitLevel("level_00A");
        // Retry reloads the level with the node on the spawn and energy back at 20.
        Assert.Same(Tile(1, 1), Node.Tile);
        Assert.Equal(20f, Energy);

        Assert.Equal("", Do("act 2 1"));
        Assert.True(Until(() => Scene("gameended"), 10));
        Assert.Equal("", Do("wait 1", "click title"));
        // Clicking title reaches the landing screen. After continue, the end portal ends the game
        // a second time, and quit sets QuitRequested.
        Assert.True(Until(() => EngineHost.LoadedScenes.SequenceEqual(new[] { "landing" }), 5));
        Assert.Equal("", Do("click continue"));
        WaitLevel("level_00A");
        Assert.Equal("", Do("act 2 1"));
        Assert.True(Until(() => Scene("gameended"), 10));
        Assert.Equal("", Do("wait 1", "click quit"));
        Assert.True(EngineHost.QuitRequested);
    }

    // ---- scan and info cards ----
    [Fact]
    public void ScanAndInfoCardsHoveringAnItemAnEnemyOrOwnUnit()
    {
        Play(1, INTRO, TO_B);
        // Finds the one ScanCard among all objects that passes the filter. Single throws on none
        // or several.
        ScanCard Card(Func<ScanCard, bool> f) => EngineHost.AllObjects.Select(g => g.GetComponent<ScanCard>()).Single(c => c != null && f(c));
        Assert.Equal("", Do("hover 0 4"));
        var bp = Card(c => c.item == Item("bp_attack"));
        // Hovering 0 4 selects bp_attack's card, with a green status.
        Assert.True(bp.isSelected);
        Assert.Equal(ScanCard.ScanStatus.Green, bp.scanStatus);
        Do("wait 1");
        string shown = Do("show");
        Assert.Contains("Kind: blueprint", shown);
        Assert.Contains("Id: bp_attack", shown);

        Assert.Equal("", Do("hover 1 3", "wait 1"));
        shown = Do("show");
        // Hovering the node on 1 3 shows its name and "no data" as its type.
        Assert.Contains("Name: node", shown);
        Assert.Contains("Type: no data", shown);

        // enemies come into sight of the node at the door
        Assert.Equal("", Do("act 4 3", "wait 1.5"));
        // An enemy counts as seen when it stands on a revealed tile and has stopped moving, so its
        // tile is stable to hover.
        Unit Seen() => UnitsManager.Um.unitListGlobal.Values.FirstOrDefault(u => u.unitDatas.unitFaction == Unit.UnitFaction.enemy
                                                                                 && u.Tile.isDisplayed && !u.unitMovement.IsMoving);
        Assert.True(Until(() => Seen() != null, 20));
        var enemy = Seen();
        Assert.Equal("", Do("hover " + Cell(enemy.Tile)));
        var card = Card(c => c.unit == enemy);
        Assert.True(card.isSelected);
        // The enemy's card is selected with a red status, and the blueprint's card is no longer
        // selected.
        Assert.Equal(ScanCard.ScanStatus.Red, card.scanStatus);
        Assert.False(bp.isSelected);
        // the info card's name in red for the enemy, back to white for the node
        var name = (Text)B.Get(CanvasManager.Can.infoUnitCard, "textName");
        // The info card writes the enemy's name in red (1, 0.419, 0.419) and the node's in white.
        Assert.Equal(new Color(1, 0.419f, 0.419f, 1), name.color);
        Do("hover " + Cell(Node.Tile), "wait 1");
        Assert.Equal(Color.white, name.color);
    }

    // ---- the unit jobs the sample levels don't script (issue 4) ----
    [Fact]
    public void GiantBugLevelsTheBlueTilesAroundIt()
    {
        // the bug on a step-1 tile ringed by blue tiles at 0, 2 and 3; black all round; the node apart at 0 0
        NewGame(Levels(("level_00A", @"
map
k0 k0 k0
k0 k0 k0
b3 b0 b2
b0 b1 b2
k0 b0 k0
b0 k0 b0
end
spawn 0 0
unit bug giantbug enemy 1 2
")));
        // The six neighbours of the bug's tile 1 2. Rows count up from the map's last line, so 1 2
        // is the b1 cell, and these six hold heights 0, 0, 0, 2, 3 and 2.
        var ring = new[] { (1, 1), (1, 3), (0, 2), (2, 2), (0, 3), (2, 3) };
        // Every ring tile reaches height 1, the bug's own: 0 3 comes down from 3, 2 2 down from 2,
        // and 1 1 up from 0.
        Assert.True(Until(() => ring.All(t => H(t.Item1, t.Item2) == 1), 10), "the ring was not levelled");
        Assert.Equal(1, H(1, 2));
        // The node's tile at 0 0 is not in the ring and keeps height 0.
        Assert.Equal(0, H(0, 0));
        // Levelling changes heights only, and every ring tile stays blue.
        Assert.All(ring, t => Assert.Equal(Tile.TileType.BLUE, Tile(t.Item1, t.Item2).tileDatas.tileType));
    }

    [Fact]
    public void SentryPrimeLiftsTheBlueTileOfAUnitItCannotReach()
    {
        // the prime on a step-4 pillar, the node two tiles below it
        NewGame(Levels(("level_00A", @"
map
b0 b0 b0
b0 b0 b0
b0 b4 b0
b0 b0 b0
b0 b0 b0
b0 b0 b0
end
spawn 1 1
unit prime sentryprime enemy 1 3
")));
        var prime = Unit("prime");
        // The prime cannot reach the node, so it lifts the node's blue tile.
        Assert.True(Until(() => H(1, 1) > 0, 10), "the node's tile was not lifted");
        // The first lift is exactly two steps, from 0 to 2.
        Assert.Equal(2, H(1, 1));                   // at most two steps at a time, as Movetile
        // The prime stays on its pillar while lifting.
        Assert.Same(Tile(1, 3), prime.Tile);
        // The lifting stops at 4, the prime's own height. Four more seconds leave it there.
        Assert.True(Until(() => H(1, 1) == 4, 10)); // then up to the prime's own height, no further
        Do("wait 4");
        Assert.Equal(4, H(1, 1));
        Assert.Equal(Tile.TileType.BLUE, Tile(1, 1).tileDatas.tileType);
        // The node rides the tile and is still on 1 1 at the top.
        Assert.Same(Tile(1, 1), Node.Tile);
    }
}
