// SaveManager's level snapshots: one per level name, a revisit restores the level as it was left, a restart as it was
// entered, the first launch reported once.
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class SaveRulesTests
{
    const string LevelA = @"
map
b0 b0 b0 b0 b0
b0 b0 b0 b0 b0
b0 b0 b0 b0 b0
b3 b0 b0 b0 b0
end
spawn 1 1
spawn 3 1 from=level_00B
unit mate errand neutral 0 0
item bp_convert blueprint 1 0 bp=convert
item bp_movetile blueprint 1 2 bp=movetile
item portal_00A_00B portal 2 2 to=level_00B
";
    const string LevelB = @"
map
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
end
spawn 1 0 from=level_00A
item portal_00B_00A portal 2 1 to=level_00A
";

    /// <summary>The companion through the portal first, then the node.</summary>
    static void Leave(int c, int r)
    {
        Do("key 2", "act " + c + " " + r, "wait 2", "key 1");
        Walk(c, r);
    }

    [Fact]
    public void EachLevelKeepsOneSnapshotAndARevisitFindsItAsItWasLeft()
    {
        NewGame(Levels(("level_00A", LevelA), ("level_00B", LevelB)));
        Assert.False(Sm.saveGameData.firstLaunch);

        // in A: pick up the movetile blueprint, lift 0 2, convert the vessel and lower its pillar, leave through the
        // portal after it
        Walk(1, 2);
        CloseMessages();
        Do("act 0 2 MoveTileUp");
        Assert.Equal(1f, Tile(0, 2).tileDatas.Y);
        Walk(1, 0);
        CloseMessages();
        Do("act 0 0 Convert");
        CloseMessages();
        Do("act 0 0 MoveTileDown");
        Leave(2, 2);
        WaitLevel("level_00B");
        Assert.Equal(new[] { "level_00A" }, Sm.saveGameData.savedLevels.Select(l => l.levelName));
        Assert.Equal(new[] { "level_00B" }, Sm.GetSaveLevel("level_00A").levelPath);
        Assert.Same(Tile(1, 0), Node.Tile);
        // the companion came along, its card numbered as the key that selects it
        var mate = Unit("mate");
        var card = EngineHost.AllObjects.Select(g => g.GetComponent<TeamUnitCard>()).Single(c => c && c.thisUnit == mate);
        Assert.Equal(1, ((System.Collections.Generic.List<GameObject>)B.Get(card, "nums")).FindIndex(n => n.activeSelf));
        Do("key 2");
        Assert.Same(mate, Gm.selectedUnit);

        // back in A: at the spawn for B, the tile still lifted, the blueprint still gone, the upgrade kept
        Leave(2, 1);
        WaitLevel("level_00A");
        Assert.Same(Tile(3, 1), Node.Tile);
        Assert.Equal(1f, Tile(0, 2).tileDatas.Y);
        Assert.True(Item("bp_movetile").itemDatas.isUsed);
        Assert.False(Item("bp_movetile").gameObject.activeSelf);
        Assert.Equal(1f, Tm.teamDatas.nodeUpgradeMoveTile);
        Assert.False(Dm.messageBoxIsOn);
        // the opening messages came with the first level only
        Assert.Single(Dm.currentLogs, m => m == "... connection");

        // a tile lifted on this visit: a restart brings it back to where it stood when entered, lifted again it is kept
        Do("act 4 2 MoveTileUp");
        Assert.Equal(1f, Tile(4, 2).tileDatas.Y);
        Do("click MenuButton", "wait 1", "click restart");
        WaitLevel("level_00A");
        Assert.Equal((1f, 0f), (Tile(0, 2).tileDatas.Y, Tile(4, 2).tileDatas.Y));
        Do("act 4 2 MoveTileUp");

        // and out again: still one snapshot per level
        Leave(2, 2);
        WaitLevel("level_00B");
        Assert.Equal(new[] { "level_00A", "level_00B" }, Sm.saveGameData.savedLevels.Select(l => l.levelName).OrderBy(n => n));
        Assert.Equal(1f, Sm.GetSaveLevel("level_00A").levelTiles.Single(t => t.tileId == "Tile_0_2").Y);
        Leave(2, 1);
        WaitLevel("level_00A");
        Assert.Equal((1f, 1f), (Tile(0, 2).tileDatas.Y, Tile(4, 2).tileDatas.Y));
    }
}
