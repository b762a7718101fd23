// SaveManager's level snapshots: one per level name, a revisit restores the level as it was left, the first launch
// reported once.
using System.Linq;
using Xunit;
using static TestGame;

public class SaveRulesTests
{
    const string LevelA = @"
map
b0 b0 b0 b0 b0
b0 b0 b0 b0 b0
b0 b0 b0 b0 b0
b0 b0 b0 b0 b0
end
spawn 1 1
spawn 3 1 from=level_00B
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

    [Fact]
    public void EachLevelKeepsOneSnapshotAndARevisitFindsItAsItWasLeft()
    {
        NewGame(Levels(("level_00A", LevelA), ("level_00B", LevelB)));
        Assert.False(Sm.saveGameData.firstLaunch);

        // in A: pick up the movetile blueprint, lift 0 2, leave through the portal
        Walk(1, 2);
        CloseMessages();
        Do("act 0 2 MoveTileUp");
        Assert.Equal(1f, Tile(0, 2).tileDatas.Y);
        Walk(2, 2);
        WaitLevel("level_00B");
        Assert.Equal(new[] { "level_00A" }, Sm.saveGameData.savedLevels.Select(l => l.levelName));
        Assert.Equal(new[] { "level_00B" }, Sm.GetSaveLevel("level_00A").levelPath);
        Assert.Same(Tile(1, 0), Node.Tile);

        // back in A: at the spawn for B, the tile still lifted, the blueprint still gone, the upgrade kept
        Walk(2, 1);
        WaitLevel("level_00A");
        Assert.Same(Tile(3, 1), Node.Tile);
        Assert.Equal(1f, Tile(0, 2).tileDatas.Y);
        Assert.True(Item("bp_movetile").itemDatas.isUsed);
        Assert.False(Item("bp_movetile").gameObject.activeSelf);
        Assert.Equal(1f, Tm.teamDatas.nodeUpgradeMoveTile);
        Assert.False(Dm.messageBoxIsOn);

        // and out again: still one snapshot per level
        Walk(2, 2);
        WaitLevel("level_00B");
        Assert.Equal(new[] { "level_00A", "level_00B" }, Sm.saveGameData.savedLevels.Select(l => l.levelName).OrderBy(n => n));
        Assert.Equal(1f, Sm.GetSaveLevel("level_00A").levelTiles.Single(t => t.tileId == "Tile_0_2").Y);
        // the opening messages came with the first level only
        Assert.Single(Dm.currentLogs, m => m == "... connection");
    }
}
