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

        // with 3 left, the trap's first bite (4) stops at 0, and 0 ends the game at once
        Tm.EnergyCur = 3;
        var team = Tm.teamDatas;
        Walk(2, 4);
        Assert.Equal(0f, team.energyCur);
        Assert.True(Until(() => EngineHost.LoadedScenes.Contains("gameover"), 0.2f));
    }

    [Fact]
    public void CollectedPluginsWaitUnassignedUntilOneIsPluggedIntoASlotThenUnplugged()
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
item bp_repair_1 blueprint 2 1 bp=repair
item bp_repair_2 blueprint 2 0 bp=repair
")));
        var mate = Unit("mate");
        Walk(2, 1);
        CloseMessages();
        Walk(2, 0);
        var plugins = Tm.teamDatas.collectedPlugins;
        Assert.Equal(new[] { ItemBlueprint.BlueprintType.repair, ItemBlueprint.BlueprintType.repair }, plugins.Select(p => p.type));
        Assert.All(plugins, p => Assert.Null(p.unitId));
        Assert.Equal(2, Tm.GetAvailableCollectedItem());

        // the vessels.config panel: the companion's second slot, then a repair plugin offered there
        Assert.Equal("", Do("click ConfigButton", "wait 0.5", "click Plug2Empty", "click repair", "wait 0.1"));
        Assert.Equal(new[] { ItemBlueprint.BlueprintType.none, ItemBlueprint.BlueprintType.repair }, mate.unitDatas.pluginsActive);
        Assert.Equal(new[] { "mate", null }, plugins.Select(p => p.unitId));
        Assert.Equal(1f, mate.HealStrength);
        Assert.Equal("PlugLeft2(Clone)", Assert.Single(mate.unitMesh.plugSlotLeft.Cast<Transform>()).name);

        // remove, confirm: the slot empties, its plugin leaves the collection, the other stays free, the empty plug shows
        Assert.Equal("", Do("click Plug2", "click Del", "click Confirm", "wait 0.1"));
        Assert.Equal(ItemBlueprint.BlueprintType.none, mate.unitDatas.pluginsActive[1]);
        Assert.Null(Assert.Single(plugins).unitId);
        Assert.Equal(0f, mate.HealStrength);
        Assert.Equal("PlugLeft0(Clone)", Assert.Single(mate.unitMesh.plugSlotLeft.Cast<Transform>()).name);
    }
}
