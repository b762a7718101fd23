// GameManager's rules: team links, defence from neighbours, the strict energy test, each action's effect and cost.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class GameRulesTests
{
    [Fact]
    public void CompanionsLinkInDistanceOrderAndOneCutFromTheChainIsDisbanded()
    {
        // "near" is 4 steps from the node, "far" 4 from "near" and 8 from the node, up a stair of one-step rises.
        NewGame(Levels(("level_00A", @"
map
b0 b0 b0
b1 b1 b1
b0 b0 b0
b1 b1 b1
b0 b0 b0
b1 b1 b1
b0 b0 b0
b0 b0 b0
b0 b0 b0
b0 b0 b0
b0 b0 b0
end
spawn 1 1
unit near companion player 1 5
unit far companion player 1 9
")));
        Unit node = Node, near = Unit("near"), far = Unit("far");
        Assert.Same(node.gameObject, near.unitDatas.linkTarget);
        Assert.Same(near.gameObject, far.unitDatas.linkTarget);
        Assert.Equal(new[] { 1, 2 }, new[] { near.linkToNode, far.linkToNode });
        Assert.Equal(3, Tm.unitDictPlayer.Count);

        // disbanding "near" cuts "far" off: too far to see the node, and the climb back costs more than it can walk
        Assert.Equal("", Do("act 1 5 Disband"));
        foreach (var u in new[] { near, far })
        {
            Assert.Equal(Unit.UnitFaction.neutral, u.unitDatas.unitFaction);
            Assert.Equal(Unit.UnitType.errand, u.unitDatas.unitType);
        }
        Assert.Same(Tile(1, 9), far.Tile);
        Assert.Equal(new[] { "unit_node" }, Tm.unitDictPlayer.Keys);
    }

    [Fact]
    public void DefenceGrowsWithPlayerUnitsWithinTwoTiles()
    {
        // companions 1, 2 and 3 steps above the node; a vessel (not of the team) next to it
        NewGame(Levels(("level_00A", @"
map
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 w3 b0
b0 b0 b0 b0
end
spawn 1 1
unit c1 companion player 1 2
unit c2 companion player 1 3
unit c3 companion player 1 4
unit vessel errand neutral 2 1
")));
        // ceil(base / 3) per player unit next to it, ceil(base / 6) per one two tiles away; node base 2, companions 1
        Assert.Equal(2f, Node.DefenseModifier);
        Assert.Equal(4f, Node.DefenseStrength);
        Assert.Equal(3f, Unit("c1").DefenseModifier);
        Assert.Equal(2f, Unit("c3").DefenseModifier);

        Walk(1, 0);
        Assert.Same(Tile(1, 0), Node.Tile);
        Assert.Equal(1f, Node.DefenseModifier);
        Assert.Equal(2f, Unit("c3").DefenseModifier);
    }

    // The node at 1 1, the movetile blueprint at 1 2, the convert one at 2 2, a vessel on a pillar at 3 2.
    const string ActionsLevel = @"
map
b0 b0 b0 b0 b0
b0 b0 b0 b0 b0
b0 b0 b0 w3 b0
b0 b0 b0 b0 b0
b0 b0 b0 b0 b0
end
spawn 1 1
item bp_movetile blueprint 1 2 bp=movetile
item bp_convert blueprint 2 2 bp=convert
unit vessel errand neutral 3 2
";

    [Fact]
    public void AnActionCostingAllTheEnergyLeftIsRefused()
    {
        NewGame(Levels(("level_00A", ActionsLevel)));
        Walk(1, 2);
        CloseMessages();
        Assert.Contains(UnitAction.ActionType.Movetile, Actions(2, 3));

        Tm.EnergyCur = 2;   // lifting costs 2
        Assert.False(Gm.TestRessourcesEnergy(Node, UnitAction.ActionType.Movetile));
        Do("act 2 3 MoveTileUp");
        Assert.Equal(0f, Tile(2, 3).tileDatas.Y);
        Assert.Equal(2f, Tm.EnergyCur);
        Assert.Contains("not enough resources", Dm.messageStack[0].message);
        CloseMessages();

        Tm.EnergyCur = 3;
        Do("act 2 3 MoveTileUp");
        Assert.Equal(1f, Tile(2, 3).tileDatas.Y);
        Assert.Equal(1f, Tm.EnergyCur);
    }

    [Fact]
    public void TheNodesActionsChangeTheBoardAndCostTheirEnergy()
    {
        NewGame(Levels(("level_00A", ActionsLevel)));
        Assert.Equal(0f, Tm.teamDatas.nodeUpgradeConvert);
        Assert.Empty(Actions(3, 2));

        // blueprints: control with a companion slot opened by the first one, then lifting tiles, offered on
        // arrival; moving is free
        Walk(2, 2);
        Assert.Equal(1f, Tm.teamDatas.nodeUpgradeConvert);
        Assert.Equal(1, Tm.CompanionSlots);
        CloseMessages();
        Walk(1, 2);
        Assert.Equal(1f, Tm.teamDatas.nodeUpgradeMoveTile);
        Assert.Contains(UnitAction.ActionType.Movetile, Actions(2, 3));
        CloseMessages();
        Walk(2, 2);
        Assert.Equal(20f, Tm.EnergyCur);

        // lift up and down: two steps each way, 2 energy each
        Do("act 2 3 MoveTileUp");
        Assert.Equal(1f, Tile(2, 3).tileDatas.Y);
        Assert.Equal(18f, Tm.EnergyCur);
        Do("act 2 3 MoveTileDown");
        Assert.Equal(0f, Tile(2, 3).tileDatas.Y);
        Assert.Equal(16f, Tm.EnergyCur);

        // convert: the vessel joins the team as a following companion, 5 energy; the slot is then taken
        var vessel = Unit("vessel");
        Assert.Equal("", Do("act 3 2 Convert"));
        Assert.Equal(Unit.UnitFaction.player, vessel.unitDatas.unitFaction);
        Assert.Equal(Unit.UnitType.companion, vessel.unitDatas.unitType);
        Assert.True(vessel.StickyAi);
        Assert.Same(vessel, Tm.unitDictPlayer["vessel"]);
        Assert.Equal(11f, Tm.EnergyCur);
        CloseMessages();
        Assert.DoesNotContain(UnitAction.ActionType.Convert, Actions(3, 2));

        // all stay, then disband: both free
        Do("act 2 2 UnfollowAll");
        Assert.False(vessel.StickyAi);
        Do("act 3 2 Disband");
        Assert.Equal(Unit.UnitFaction.neutral, vessel.unitDatas.unitFaction);
        Assert.False(Tm.unitDictPlayer.ContainsKey("vessel"));
        Assert.Equal(11f, Tm.EnergyCur);
    }

    [Fact]
    public void ThePluginActionsChangeTheBoardAndCostTheirEnergy()
    {
        NewGame(Levels(("level_00A", @"
map
b2 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 w3
b0 b0 b0 b0 b0 b0
end
spawn 1 1
unit medic companion player 2 2 plugins=repair,repair
unit tank companion player 3 2 plugins=protect,protect wounds=3
unit tech companion player 1 3 plugins=swaptile,flatten
unit hacker companion player 4 1 plugins=hack,decoy
unit vessel errand neutral 5 1
")));
        var tank = Unit("tank");
        Assert.Equal(7f, tank.LifePoints);
        // the config panel's hits bar: wounds out of the whole life
        var hits = EngineHost.AllObjects.Select(g => g.GetComponent<UIUnitStatsGp>()).Where(s => s != null)
            .Select(s => (GameObject)B.Get(s, "hits")).Single(h => h.GetComponent<Text>().text == "3");
        Assert.Equal(3f / 7, hits.transform.GetChild(0).GetComponent<Image>().fillAmount, 3);

        // repair: +1 life per repair plugin down to no wound, 2 energy; the wound marker is a share of the whole life
        Select(Unit("medic"));
        Do("act 3 2 Repair");
        Assert.Equal(1f, tank.Wounds);
        Assert.Equal(18f, Tm.EnergyCur);
        Assert.Equal(100f * 1 / 7, ((GameObject)B.Get(tank, "woundsMarker")).GetComponent<RectTransform>().sizeDelta.x, 3);
        Do("wait 2", "act 3 2 Repair");
        Assert.Equal(0f, tank.Wounds);
        Assert.Equal(new Color32(43, 134, 166, 140), (Color32)tank.healthImage.color);
        Tm.EnergyCur = 18;  // the actions below start from one repair's cost

        // swap a blue tile to white (8), then flatten around 0 5: its blue neighbours take its height, not the white one (3)
        Select(Unit("tech"));
        Do("act 1 5 SwapTile");
        Assert.Equal(Tile.TileType.WHITE, Tile(1, 5).tileDatas.tileType);
        Assert.Equal(10f, Tm.EnergyCur);
        Do("act 0 5 Flatten");
        Assert.Equal(new[] { 1f, 1f, 0f }, new[] { Tile(0, 4), Tile(1, 4), Tile(1, 5) }.Select(t => t.tileDatas.Y));
        Assert.Equal(7f, Tm.EnergyCur);

        // hack freezes 10 s per hack plugin (3); a decoy stays 10 + 15 s per tech point (3)
        Select(Unit("hacker"));
        Do("act 5 1 Hack");
        var vessel = Unit("vessel");
        Assert.True(vessel.unitDatas.isFrozen);
        Assert.InRange(vessel.unitDatas.frozenTimer, 9.5f, 10f);
        Do("act 4 0 Decoy");
        Assert.Equal(1f, Tm.EnergyCur);
        var decoy = Item("decoyTile_4_0");
        Assert.Same(Tile(4, 0), decoy.tile);
        Assert.Equal("decoyTile_4_0", Tile(4, 0).itemId);
        Do("wait 11");
        Assert.False(vessel.unitDatas.isFrozen);
        Assert.True(decoy);
        Do("wait 15");
        Assert.False(decoy);
        Assert.Null(Tile(4, 0).itemId);
        Assert.False(Gm.itemList.ContainsKey("decoyTile_4_0"));
    }
}
