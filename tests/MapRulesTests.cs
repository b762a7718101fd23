// MapManager's rules: unit paths (blocked tiles, steps higher than MoveStrength, the range limit) and the fog.
using System.Linq;
using Xunit;
using static TestGame;

public class MapRulesTests
{
    // The node starts at 5 1 with a wall (column 6, rows 0-2) on its right, a pillar five steps high at 4 1
    // and a tile two steps high at 5 0, 3 2 and 4 2 one step high. A vessel stands on a pillar at 12 1, a cell always in view at 13 5.
    // Past a gap, a sentry prime is walled in at 16 2 with 17 2, 17 3 and 16 4 level with it and 16 3 two steps high.
    const string Level = @"
map
b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 . k0 k0 k0 k0
b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 . k0 b0 k0 k0
b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 b0 . k0 b2 b0 k0
b0 b0 b0 b1 b1 b0 k0 b0 b0 b0 b0 b0 b0 b0 . k0 b0 b0 k0
b0 b0 b0 b0 b5 b0 k0 b0 b0 b0 b0 b0 w3 b0 . k0 k0 k0 k0
b0 b0 b0 b0 b0 b2 k0 b0 b0 b0 b0 b0 b0 b0 . k0 k0 k0 k0
end
spawn 5 1
unit vessel errand neutral 12 1
item far_cell cell 13 5 visible
unit prime sentryprime enemy 16 2
";

    [Fact]
    public void PathsGoAroundWallsAndTooHighStepsWithinTheMoveRange()
    {
        System.Collections.Generic.List<UnitActionInRange> primeSees = null;
        NewGame(Levels(("level_00A", Level)), () => primeSees = Unit("prime").unitAI.GetActionsInRange());
        var node = Node;
        Assert.Equal(4f, node.MoveDistance);
        Assert.Equal(1f, node.MoveStrength);

        // around the wall: four flat steps, the most the node may walk
        var path = Map.GetUnitPathTo(node, Tile(7, 1));
        Assert.Equal(new[] { Tile(5, 1), Tile(5, 2), Tile(6, 3), Tile(7, 2), Tile(7, 1) }, path.Select(p => p.tile));
        Assert.Equal(4f, path.Last().dist);
        Assert.DoesNotContain(path, p => p.tile.blocking);
        Assert.Contains(UnitAction.ActionType.Move, Actions(7, 1));
        Assert.DoesNotContain(UnitAction.ActionType.Move, Actions(6, 1));

        // two steps up (1 world unit) is within MoveStrength and costs 1 + 1; three (from 5 0) is never entered
        Assert.Equal(2f, Map.GetUnitPathTo(node, Tile(5, 0)).Last().dist);
        Assert.Contains(UnitAction.ActionType.Move, Actions(5, 0));
        Assert.NotEqual(Tile(4, 1), Map.GetUnitPathTo(node, Tile(4, 1), true).Last().tile);
        Assert.DoesNotContain(UnitAction.ActionType.Move, Actions(4, 1));

        // the straight line to 2 4 crosses 4 2 and 3 2: the path takes the flat detour, at the cost the move pass offers
        var detour = Map.GetUnitPathTo(node, Tile(2, 4));
        Assert.Equal(new[] { Tile(5, 1), Tile(5, 2), Tile(4, 3), Tile(3, 3), Tile(2, 4) }, detour.Select(p => p.tile));
        Assert.Equal(4f, detour.Last().dist);
        Assert.Contains(UnitAction.ActionType.Move, Actions(2, 4));

        // a far tile: the ranged search stops within MoveDistance, the full one gets there
        var ranged = Map.GetUnitPathTo(node, Tile(11, 1)).Last();
        Assert.NotEqual(Tile(11, 1), ranged.tile);
        Assert.True(ranged.dist <= 4);
        Assert.Equal(Tile(11, 1), Map.GetUnitPathTo(node, Tile(11, 1), true).Last().tile);
        Assert.Empty(Actions(9, 1));

        // the default action walks that path to the end
        Assert.Equal("", Do("act 7 1"));
        Assert.Same(Tile(7, 1), node.Tile);
        Assert.Null(Tile(5, 1).UnitId);
        Assert.True(Until(() => !node.unitMovement.IsMoving, 3));
        Assert.Equal(Tile(7, 1).transform.position, node.transform.position);

        // costs take the cheapest route, also when a tile was first found up a step: the prime's 16 4 (first found
        // from 16 3) costs 3, within its move, and 3 1 costs 4 from 5 0; a tile past the gap is out of reach
        Assert.Contains(primeSees, a => a.tile == Tile(16, 4) && a.action == UnitActionInRange.ActionType.Move && a.distance == 3f);
        Assert.Equal(4f, Map.GetTilesDistance(Tile(5, 0), 10, Tile(3, 1)));
        Assert.Equal(-1f, Map.GetTilesDistance(Tile(5, 1), 100, Tile(16, 2)));
    }

    [Fact]
    public void TheFogLiftsWithinViewDistanceOfPlayerUnitsAndFallsBehindThem()
    {
        NewGame(Levels(("level_00A", Level)));
        var vessel = Unit("vessel");
        // view 5: 9 world units around the node's tile, straight-line
        Assert.True(Tile(0, 1).isDisplayed);      // 7.5 units
        Assert.False(Tile(12, 1).isDisplayed);    // 10.5 units
        Assert.False(vessel.isDisplayed);
        Assert.True(Tile(13, 5).isDisplayed);     // an item always in view keeps its tile up

        Do("act 7 1");
        Assert.True(Until(() => !Node.unitMovement.IsMoving, 3));
        Do("wait 1.6");
        Assert.False(Tile(0, 1).isDisplayed);
        Assert.Equal(-15f, Tile(0, 1).transform.position.y, 1);
        Assert.True(Tile(12, 1).isDisplayed);
        Assert.Equal(Tile(12, 1).desiredPosition, Tile(12, 1).transform.position);
        Assert.True(vessel.isDisplayed);
        Assert.True(Tile(13, 5).isDisplayed);
    }
}
