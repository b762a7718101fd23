// UnitAI's choice of action for enemies: aggro and attack in range, the repeated try on a unit as strong as its shot,
// the decoy's pull, the patrol.
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class AiRulesTests
{
    static GameObject Shot() => EngineHost.AllObjects.LastOrDefault(g => g.name == "LaserShot001(Clone)");

    [Fact]
    public void ASentryClosesInOnAWeakerPlayerUnitAndShootsItInRange()
    {
        // the sentry (attack 3, range 2, moves 2) sees the node (defence 2) three tiles away
        NewGame(Levels(("level_00A", @"
map
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
b0 b0 b0 b0
end
spawn 1 1
unit guard sentry enemy 1 4
")));
        Unit node = Node, guard = Unit("guard");
        Assert.True(Until(() => node.Wounds > 0, 20));
        Assert.NotSame(Tile(1, 4), guard.Tile);
        Assert.InRange(Map.GetTilesDistance(guard.Tile, 2, node.Tile), 1f, 2f);
        Assert.Same(node, guard.unitAI.aggroTargetUnit);
        Assert.Contains(node.aggroEffectItemsList, a => a.attackerUnit == guard);
        // stressed: its effect shows while it hunts
        Assert.True(guard.AgrassiveState);
        Assert.True(((GameObject)B.Get(guard, "agressiveEffect")).activeSelf);
        Assert.False(((GameObject)B.Get(Shot().GetComponent<Shot001>(), "shieldFx")).activeSelf);
        Assert.Equal(1f, node.Wounds);
    }

    [Fact]
    public void ASentryTriesAgainOnAUnitAsStrongAsItsShotWithoutHurtingIt()
    {
        // a walled lane: the node at the bottom, the shield companion (protect 2 + base 1 = the sentry's 3; scout lets
        // it keep the node in sight 7 tiles away) and the sentry above it at the end of the lane; below the shield a
        // rise of three steps, so the sentry has no tile to step to
        NewGame(Levels(("level_00A", @"
map
k0 b0 k0
k0 b0 k0
k0 b3 k0
k0 b0 k0
k0 b0 k0
k0 b0 k0
k0 b0 k0
k0 b0 k0
k0 b0 k0
end
spawn 1 0
unit shield companion player 1 7 plugins=protect,scout
unit guard sentry enemy 1 8
")));
        Unit shield = Unit("shield"), guard = Unit("guard");
        Assert.Equal(3f, shield.DefenseStrength);
        Assert.Same(Node.gameObject, shield.unitDatas.linkTarget);
        // the first look finds no weaker unit; a later one aims at the same unit again and fires
        Assert.True(Until(() => Shot() != null, 40));
        Assert.Same(shield, guard.unitAI.aggroTargetUnit);
        Assert.True(((GameObject)B.Get(Shot().GetComponent<Shot001>(), "shieldFx")).activeSelf);
        Do("wait 1");
        Assert.Equal(0f, shield.Wounds);
        Assert.Equal(0f, Node.Wounds);
    }

    [Fact]
    public void ADecoyDrawsASentryAwayFromTheUnitItHunts()
    {
        NewGame(Levels(("level_00A", @"
map
b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0
end
spawn 1 1
unit lure companion player 1 2 plugins=decoy,none
unit guard sentry enemy 5 5
")));
        Unit lure = Unit("lure"), guard = Unit("guard");
        Select(lure);
        Do("act 0 3 Decoy");
        Assert.Equal("decoyTile_0_3", Tile(0, 3).itemId);
        Assert.True(Until(() => guard.Tile == Tile(0, 3), 25));
        Assert.Equal(0f, lure.Wounds);
    }

    // The sentry is walled off from the node. Its patrol tile 12 4 holds an item it may not wander onto.
    const string PatrolLevel = @"
map
b0 b0 b0 b0 b0 b0 k0 b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0 k0 b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0 k0 b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0 k0 b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0 k0 b0 b0 b0 b0 b0 b0
b0 b0 b0 b0 b0 b0 k0 b0 b0 b0 b0 b0 b0
end
spawn 1 1
item mark cell 12 4 npcforbidden
unit guard sentry enemy 9 2 patrol=";

    [Fact]
    public void AnIdleSentryWalksItsPatrolAndStartsItOver()
    {
        NewGame(Levels(("level_00A", PatrolLevel + "12,4")));
        var guard = Unit("guard");
        var ud = guard.unitDatas;
        Assert.True(Until(() => ud.targetTile != null, 150));
        Assert.Same(Tile(12, 4), ud.targetTile);
        Assert.Empty(ud.attractionTiles);
        Assert.True(Until(() => guard.Tile == Tile(12, 4) && !guard.unitMovement.IsMoving, 40));
        Assert.Null(ud.targetTile);
        Assert.Equal(new[] { Tile(12, 4) }, ud.attractionTiles);
        Assert.Empty(ud.attractionTilesBackup);
    }

    [Fact]
    public void ASentryThatPicksThePatrolTileItStandsOnStartsItsPatrolOver()
    {
        // the patrol tile is the sentry's own; its idle count is run down so that its first look picks it
        NewGame(Levels(("level_00A", PatrolLevel + "9,2")), () => B.Set(Unit("guard").unitAI, "attractAttemptCounter", 1));
        var guard = Unit("guard");
        Assert.True(Until(() => (int)B.Get(guard.unitAI, "attractAttemptCounter") != 1, 10));   // picked at its first look
        Assert.Same(Tile(9, 2), guard.Tile);
        Do("wait 12");
        Assert.True(guard.unitDatas.targetTile == null, "the sentry keeps its patrol target while standing on it");
        Assert.Equal(new[] { Tile(9, 2) }, guard.unitDatas.attractionTiles);
    }
}
