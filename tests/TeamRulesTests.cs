// TeamManager's rules: energy clamped to its cap and game over at 0 (with the gauges that show them), plugins collected,
// plugged and unplugged.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class TeamRulesTests
{
    static int Cells(Component gauge, string grid) => ((GameObject)B.Get(gauge, grid)).transform.childCount;

    [Fact]
    public void EnergyStopsAtItsCapAndTheGameIsOverAtZero()
    {
        NewGame(Levels(("level_00A", @"
map
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
end
spawn 1 1
item cell_1 cell 1 2
item cell_2 cell 1 3
item cell_3 cell 1 4
item trap energyTrap 2 4
")));
        // three cells: the config panel's gauge, a cell per two, rounds 1.5 up
        for (int r = 2; r <= 4; r++)
        {
            Walk(1, r);
            CloseMessages();
        }
        var stats = EngineHost.AllObjects.Select(g => g.GetComponent<UIRessourcesStats>()).Single(s => s != null);
        Assert.Equal(3, Tm.teamDatas.cells);
        Assert.Equal("3", ((Text)B.Get(stats, "cText")).text);
        Assert.Equal(2, Cells(stats, "cGridCur"));

        // over the cap: kept at 20, and the HUD gauge shows 20 (10 cells), not what was asked
        Tm.EnergyCur = 25;
        Assert.Equal(20f, Tm.teamDatas.energyCur);
        Assert.Equal(10, Cells(Gm.uIRessourcesAmount, "eGridCur"));

        // the trap drains to 0, and 0 ends the game
        var team = Tm.teamDatas;
        Walk(2, 4);
        Assert.True(Until(() => EngineHost.LoadedScenes.Contains("gameover"), 15));
        Assert.Equal(0f, team.energyCur);
    }

    [Fact]
    public void APluginIsCollectedThenPluggedIntoACompanionAndUnplugged()
    {
        NewGame(Levels(("level_00A", @"
map
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
end
spawn 1 1
unit mate companion player 1 2
item bp_repair blueprint 2 1 bp=repair
")));
        var mate = Unit("mate");
        Walk(2, 1);
        var plugin = Assert.Single(Tm.teamDatas.collectedPlugins);
        Assert.Equal(ItemBlueprint.BlueprintType.repair, plugin.type);
        Assert.Null(plugin.unitId);
        CloseMessages();

        // the vessels.config panel: the companion's first empty slot, then the plugin offered there
        Assert.Equal("", Do("click ConfigButton", "wait 0.5", "click Plug1Empty", "click repair"));
        Assert.Equal(ItemBlueprint.BlueprintType.repair, mate.unitDatas.pluginsActive[0]);
        Assert.Equal("mate", plugin.unitId);
        Assert.Equal(1f, mate.HealStrength);
        Do("wait 0.1");
        Assert.Equal("PlugRight2(Clone)", Assert.Single(mate.unitMesh.plugSlotRight.Cast<Transform>()).name);

        // remove, confirm: the slot empties, the plugin is gone from the collection, the empty plug shows
        Assert.Equal("", Do("click Plug1", "click Del", "click Confirm", "wait 0.1"));
        Assert.Equal(ItemBlueprint.BlueprintType.none, mate.unitDatas.pluginsActive[0]);
        Assert.Empty(Tm.teamDatas.collectedPlugins);
        Assert.Equal(0f, mate.HealStrength);
        Assert.Equal("PlugRight0(Clone)", Assert.Single(mate.unitMesh.plugSlotRight.Cast<Transform>()).name);
    }
}
