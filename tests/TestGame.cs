// Shared by the tests: starts the game as host/ does and plays typed commands on it. The engine stand-in is static,
// so tests run one at a time.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    public static readonly string Samples = Path.Combine(AppContext.BaseDirectory, "levels");

    /// <summary>A fresh folder holding the given level files (name, text in the host's level format).</summary>
    public static string Levels(params (string name, string text)[] files)
    {
        string dir = Directory.CreateTempSubdirectory("levels").FullName;
        foreach (var (name, text) in files) File.WriteAllText(Path.Combine(dir, name + ".txt"), text);
        return dir;
    }

    /// <summary>Starts the game with fresh PlayerPrefs on the landing screen.</summary>
    public static void Start(string levelsDir = null)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Directory.CreateTempSubdirectory("prefs").FullName);
        HostGame.Start(levelsDir ?? Samples);
    }

    /// <summary>Runs typed commands; returns what they print.</summary>
    public static string Do(params string[] commands) => string.Concat(commands.Select(HostGame.Execute));

    /// <summary>Runs frames until the condition holds (at most the given seconds of game time).</summary>
    public static bool Until(Func<bool> done, float seconds = 10)
    {
        for (int i = 0; i < seconds * 30 && !done(); i++) HostGame.Run(1);
        return done();
    }

    /// <summary>
    /// Landing -> new game -> a save name -> the opening level played, its opening messages closed. Whatever
    /// <paramref name="loaded"/> does runs while the opening messages still hold the game.
    /// </summary>
    public static void NewGame(string levelsDir = null, Action loaded = null)
    {
        Start(levelsDir);
        Assert.Equal("", Do("click NewGame", "type tester"));
        Assert.True(Until(() => Gm && Gm.selectedUnit && Dm.messageBoxIsOn), "the level did not load");
        loaded?.Invoke();
        CloseMessages();
        WaitLevel(SaveManager.Sm.saveGameData.curLevelName);
    }

    /// <summary>Frames until the level is loaded, the team placed and the screen faded in.</summary>
    public static void WaitLevel(string name)
    {
        Assert.True(Until(() => EngineHost.LoadedScenes.Contains(name) && Gm.selectedUnit && Gm.selectedUnit.isLive && !Faded()),
            name + " did not load");
    }

    static bool Faded() => GameObject.Find("Fader").GetComponent<CanvasGroup>().blocksRaycasts;

    /// <summary>Closes the message box as a user does, with Space, until nothing waits.</summary>
    public static void CloseMessages()
    {
        HostGame.Run(2);
        for (int i = 0; i < 40 && (Dm.messageBoxIsOn || Dm.messageStack.Count > 0); i++) Do("key space");
        Assert.False(Dm.messageBoxIsOn);
        Do("wait 0.4");
    }

    public static GameManager Gm => GameManager.Gm;
    public static TeamManager Tm => TeamManager.Tm;
    public static MapManager Map => MapManager.Map;
    public static DialogboxManager Dm => DialogboxManager.Dm;
    public static SaveManager Sm => SaveManager.Sm;
    public static Unit Node => Tm.unitDictPlayer[Tm.teamDatas.unitNodeId];
    public static Unit Unit(string id) => UnitsManager.Um.unitListGlobal[id];
    public static Tile Tile(int c, int r) => Map.mapTiles.Single(t => t.name == "Tile_" + c + "_" + r);
    public static Item Item(string id) => Gm.itemList[id];
    /// <summary>"C R" of a tile, as the typed commands name it.</summary>
    public static string Cell(Tile t) => t.name.Substring(5).Replace('_', ' ');
    /// <summary>Selects a player unit as a user does: the ring's default on its tile.</summary>
    public static void Select(Unit u) { Do("act " + Cell(u.Tile)); Assert.Same(u, Gm.selectedUnit); }
    /// <summary>The ring's default on a tile (a move), then frames until the selected unit has arrived.</summary>
    public static void Walk(int c, int r)
    {
        Assert.Equal("", Do("act " + c + " " + r));
        Assert.Same(Tile(c, r), Gm.selectedUnit.Tile);
        Assert.True(Until(() => !Gm.selectedUnit.unitMovement.IsMoving, 5));
        HostGame.Run(1);
    }
    /// <summary>The action kinds the selected unit is offered on a tile.</summary>
    public static UnitAction.ActionType[] Actions(int c, int r) => Tile(c, r).unitActionsList.Select(a => a.actionType).ToArray();
}
