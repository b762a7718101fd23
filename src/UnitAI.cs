/*
 * Decides and runs the actions of non-player units, and lists for the UI the actions any unit can
 * take on each tile. Each frame Update checks an idle, non-player unit. It calls
 * GetActionsInRange, which runs a cost-ordered search outward from the unit's tile and collects
 * move, attack, disrupt and decoy candidates. CheckForAiActions then sorts those candidates, picks
 * one action by a fixed priority and sets actionActive so no new decision starts while that action
 * runs. AllTileActionInRange runs two separate searches that fill every map tile's unitActionsList
 * and register reachable tiles with GameManager. Aggro counters and the attraction tiles in
 * unitDatas carry over between decisions, and CheckMoveEndTile releases a target tile once the
 * unit reaches it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UnitAI : MonoBehaviour
{
	private Unit thisUnit;
	private UnitMovement thisUnitMovement;
	private UnitSpecialActions thisUnitSpecialActions;

	/// <summary>
	/// Maps each action kind to the down time passed to InitiateDownTime. The values are filled in
	/// Awake, so a lookup before Awake throws KeyNotFoundException.
	/// </summary>
	public Dictionary<ActionDelayType, float> actionDelayValue = new Dictionary<ActionDelayType, float>();
	public enum ActionDelayType {NONE, DEFAULT, MOVE, ATTACK}

	/// <summary>
	/// Set to true at the start of every GetActionsInRange search and cleared if the search reaches
	/// the unit's base tile. CheckForAiActions only sends the unit home while it stays true.
	/// </summary>
	private bool awayFromTileBase;

	/// <summary>
	/// After each decision this points at the same list instance as actionTilesOutput, because
	/// GetActionsInRange returns that reused list. Sorting actionTiles therefore reorders
	/// actionTilesOutput too.
	/// </summary>
	[SerializeField] private List<UnitActionInRange> actionTiles;
	[SerializeField] private List<UnitActionInRange> actionTilesOutput = new List<UnitActionInRange>();
	[SerializeField] private List<MapManager.GraphItem> potentialTiles = new List<MapManager.GraphItem>();
	[SerializeField] private List<Tile> testedTiles = new List<Tile>();

	public Unit aggroTargetUnit;
	[Header("read only")]
	[SerializeField] private int aggroAttemptMax = 3;
	[SerializeField] private int aggroAttemptCounter;
	[SerializeField] private Unit aggroAttemptTarget;

	/// <summary>
	/// Number of decisions without a target tile before a random attraction tile is picked. The
	/// counter starts at this value in Awake.
	/// </summary>
	[SerializeField] private int attractAttemptMax = 10;
	[SerializeField] private int attractAttemptCounter;

	[SerializeField] private Tile moveTarget;
	[SerializeField] private int moveDistance;
	[SerializeField] private List<Tile> moveTargets = new List<Tile>();
	[SerializeField] private Tile aggroTile;
	[SerializeField] private Tile attackTarget;
	[SerializeField] private Tile disruptTarget;
	[SerializeField] private Tile decoyTile;

	private void Awake()
	{
		thisUnit = gameObject.GetComponent<Unit>();
		thisUnitMovement = gameObject.GetComponent<UnitMovement>();
		thisUnitSpecialActions = GetComponent<UnitSpecialActions>();

		attractAttemptCounter = attractAttemptMax;
		actionDelayValue.Add(ActionDelayType.NONE, 0);
		actionDelayValue.Add(ActionDelayType.DEFAULT, 1.4f);
		actionDelayValue.Add(ActionDelayType.MOVE, 4f);
		actionDelayValue.Add(ActionDelayType.ATTACK, 3f);
	}

	private void Update()
	{
		// A decision runs only when the game is unpaused, the unit is not player faction, no down
		// time is active and no action is in progress.
		if (!GameManager.Gm.gameIsPaused && thisUnit.unitDatas.unitFaction != Unit.UnitFaction.player)
		{
			if (!thisUnit.downTimeActive)
			{
				if (!thisUnit.actionActive)
				{
					actionTiles = GetActionsInRange();
					// A frozen unit, or one with nothing in view, waits out a down time of 1
					// before it searches again.
					if (actionTiles.Count > 0 && !thisUnit.unitDatas.isFrozen)
					{
						CheckForAiActions();
					}
					else
					{
						thisUnit.InitiateDownTime(1f);
					}
				}
			}
		}
	}

	// OUTPUT
	public List<UnitActionInRange> GetActionsInRange()
	{
		// 1. Get Tiles
		awayFromTileBase = true;
		// The three working lists are reused across calls, so they are cleared before every
		// search.
		actionTilesOutput.Clear();
		potentialTiles.Clear();
		testedTiles.Clear();

		Tile currentTile = null;
		MapManager.GraphItem current = null;
		// Seeds the search with the unit's own tile at cost 0 and step count 0.
		potentialTiles.Add(new MapManager.GraphItem(thisUnit.Tile, 0.0f, 0.0f, null));	// Ask for start tile

		while(potentialTiles.Count>0)
		{
			current = null;
			// Linear scan of the open list for the lowest accumulated cost. This makes the search
			// Dijkstra-like but quadratic in the number of tiles.
			foreach (MapManager.GraphItem item in potentialTiles)
			{
				if (current == null || item.dist < current.dist)
				{
					current = item;
				}
			}

			// The search ends at the first popped tile that is more steps away than ViewDistance,
			// and every tile still open is dropped.
			if (current.distAbs > thisUnit.ViewDistance)
			{
				break;
			}

			currentTile = current.tile;

			// If the search reaches the base tile, the unit counts as being at home.
			if (current.tile == thisUnit.unitDatas.baseTile)
			{
				awayFromTileBase = false;
			}

			// 2. Check Actions on each Tiles
			// Move
			if (!currentTile.blocking && currentTile.UnitId == null && !currentTile.npcForbidden && current.dist <= thisUnit.MoveDistance && current.distAbs <= thisUnit.moveMaxPathLength)
			{
				// A Move candidate needs a free, non-blocking, NPC-allowed tile whose cost is
				// within MoveDistance and whose step count is within moveMaxPathLength. For
				// example, cost 3 over 2 steps passes when MoveDistance is 3 and moveMaxPathLength
				// is 2.
				actionTilesOutput.Add(new UnitActionInRange(current.tile, current.dist, current.distAbs, UnitActionInRange.ActionType.Move));
			}

			// Attack
			if (currentTile.UnitId != null && CheckIfIsEnemy(UnitsManager.Um.unitListGlobal[currentTile.UnitId]) && thisUnit.AttackStrength > 0)
			{
				// Any enemy unit in view becomes an Attack candidate, but only if this unit has
				// attack strength.
				actionTilesOutput.Add(new UnitActionInRange(current.tile, current.dist, current.distAbs, UnitActionInRange.ActionType.Attack));
			}

			// Disrupt
			if (currentTile.UnitId != null && UnitsManager.Um.unitListGlobal[currentTile.UnitId].unitDatas.unitType == Unit.UnitType.companion && thisUnit.DisruptStrength > 0)
			{
				// Any companion in view becomes a Disrupt candidate, with no faction test of its
				// own.
				actionTilesOutput.Add(new UnitActionInRange(current.tile, current.dist, current.distAbs, UnitActionInRange.ActionType.Disrupt));
			}

			// Decoy Attraction
			if (thisUnit.unitDatas.unitFaction == Unit.UnitFaction.enemy && !string.IsNullOrEmpty(currentTile.itemId) && GameManager.Gm.itemList[currentTile.itemId].GetComponent<Item>().itemDatas.itemType == ItemDatas.ItemType.decoy)
			{
				// Only enemy-faction units look for decoys, and only on tiles whose item is of
				// decoy type.
				actionTilesOutput.Add(new UnitActionInRange(current.tile, current.dist, current.distAbs, UnitActionInRange.ActionType.DecoyAttraction));
			}

			// A tile still queued takes the cheaper cost when a later route reaches it.
			testedTiles.Add(current.tile);
			// A popped tile leaves the open list for good, and testedTiles stops its neighbours
			// from adding it back.
			potentialTiles.Remove(current);

			foreach(Tile neighbour in currentTile.neighbours)
			{
				// Cost accumulates through UnitStepCheck while the step count always grows by 1.
				// For example, a current cost of 2 plus a step cost of 1.5 gives 3.5 at step count
				// n+1.
				float newDist = current.dist + MapManager.Map.UnitStepCheck(current.tile, neighbour, thisUnit);
				float newDistAbs = current.distAbs + 1f;
				bool inPotential = false;
				foreach (MapManager.GraphItem potential in potentialTiles)
				{
					if (potential.tile == neighbour)
					{
						inPotential = true;
						if (newDist < potential.dist)
						{
							potential.dist = newDist;
							potential.distAbs = newDistAbs;
						}
						break;
					}
				}

				// A neighbour is added only if it is untested, not already queued and not
				// blocking, so blocking tiles are never expanded.
				if (!testedTiles.Contains(neighbour) && !inPotential && !neighbour.blocking)
				{
					potentialTiles.Add(new MapManager.GraphItem(neighbour, newDist, newDistAbs, null));
				}
			}
		}

		return actionTilesOutput;
	}

	// OUTPUT
	public void AllTileActionInRange()
	{
		// Units that are out of the level, liberated or destroyed leave every tile's action list
		// as it was.
		if (thisUnit.isOutOfLevel || thisUnit.unitDatas.unitState == Unit.UnitState.Liberated || thisUnit.unitDatas.unitState == Unit.UnitState.Destroyed)
		{
			return;
		}

		// Near actions
		float curDist = thisUnit.ViewDistance;
		// curDist becomes the largest of the view, movetile, convert, heal, tech and hack
		// distances, so one search covers every ranged action. For example, view 4 and hack 6 give
		// 6.
		if (curDist < thisUnit.MovetileDistance)
		{
			curDist = thisUnit.MovetileDistance;
		}
		if (curDist < thisUnit.ConvertDistance)
		{
			curDist = thisUnit.ConvertDistance;
		}
		if (curDist < thisUnit.HealDistance)
		{
			curDist = thisUnit.HealDistance;
		}
		if (curDist < thisUnit.TechDistance)
		{
			curDist = thisUnit.TechDistance;
		}
		if (curDist < thisUnit.HackDistance)
		{
			curDist = thisUnit.HackDistance;
		}

		Item curItem = null;
		Tile startTile = thisUnit.Tile;
		// Every step here costs 1, so this priority queue pops tiles in order of step count.
		Priority_Queue.SimplePriorityQueue<Tile> BFS = new Priority_Queue.SimplePriorityQueue<Tile>();
		BFS.Enqueue(startTile, 0);
		Dictionary<Tile, float> distDict = new Dictionary<Tile, float>();
		// Every map tile starts at infinite distance and loses its old actions, so tiles outside
		// range end with empty lists. Neighbour lookups expect each neighbour to appear in
		// mapTiles.
		foreach (Tile tile in MapManager.Map.mapTiles)
		{
			if (tile == thisUnit.Tile)
			{
				distDict.Add(tile, 0);
			}
			else
			{
				distDict.Add(tile, Mathf.Infinity);
			}
			tile.unitActionsList.Clear();
		}
		while (BFS.Count > 0)
		{
			bool actionIsPossible = false;
			Tile curr = BFS.Dequeue();

			// Tiles come out in order of distance, so the first one past curDist means no later
			// tile is in range.
			if (distDict[curr] > curDist)
			{
				break;
			}

			curItem = curr.GetTileItem();

			// Movetile
			if (distDict[curr] <= thisUnit.MovetileDistance && thisUnit.MovetileStrength >= curr.movetileStrength)
			{
				// Movetile needs the tile within MovetileDistance and this unit's MovetileStrength
				// to be at least the tile's movetileStrength. The unit's own tile can qualify.
				curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Movetile, thisUnit, curr));
				actionIsPossible = true;
			}

			// Convert
			if (curr != thisUnit.Tile && distDict[curr] <= thisUnit.ConvertDistance && curr.UnitId != null && UnitsManager.Um.unitListGlobal[curr.UnitId].unitDatas.unitType == Unit.UnitType.errand && TeamManager.Tm.CompanionSlots >= TeamManager.Tm.unitDictPlayer.Count && thisUnit.ConvertStrength > 0)
			{
				// Convert excludes the unit's own tile and needs an errand unit on the tile, a
				// positive ConvertStrength, and CompanionSlots at least equal to the current
				// player team count.
				curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Convert, thisUnit, curr));
				actionIsPossible = true;
			}

			if (distDict[curr] <= thisUnit.ConvertDistance && curItem != null && curItem.itemDatas.itemType == ItemDatas.ItemType.respawnTerminal)
			{
				// Respawn reuses ConvertDistance as its range.
				curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Respawn, thisUnit, curr));
				actionIsPossible = true;
			}

			// Disband
			if (curr != thisUnit.Tile && curr.UnitId != null && UnitsManager.Um.unitListGlobal[curr.UnitId].unitDatas.unitType == Unit.UnitType.companion)
			{
				// Disband has no distance test beyond curDist and applies to any companion on
				// another tile.
				curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Disband, thisUnit, curr));
				actionIsPossible = true;
			}

			// Repair
			if (distDict[curr] <= thisUnit.HealDistance && curr.UnitId != null && !CheckIfIsEnemy(UnitsManager.Um.unitListGlobal[curr.UnitId]) && thisUnit.HealStrength > 0 && UnitsManager.Um.unitListGlobal[curr.UnitId].Wounds > 0)
			{
				// Repair can target the unit's own tile, because only faction, heal strength and
				// wounds are tested.
				curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Repair, thisUnit, curr));
				actionIsPossible = true;
			}

			// Hack
			if (distDict[curr] <= thisUnit.HackDistance && thisUnit.HackStrength > 0 && curr.UnitId != null && UnitsManager.Um.unitListGlobal[curr.UnitId].unitDatas.unitFaction != Unit.UnitFaction.player)
			{
				// Hack applies to any non-player unit in range, neutral units included.
				curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Hack, thisUnit, curr));
				actionIsPossible = true;
			}

			// Swaptile
			if (thisUnit.TestPluginsActive(ItemBlueprint.BlueprintType.swaptile) > 0 && distDict[curr] <= thisUnit.TechDistance && thisUnit.TechStrength > 0 && curr.tileDatas.tileType != Tile.TileType.BLACK)
			{
				// Swaptile, Flatten and Decoy each need their plugin active, positive
				// TechStrength, TechDistance range and a tile type other than BLACK. Decoy also
				// needs itemId to be null.
				curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Swaptile, thisUnit, curr));
				actionIsPossible = true;
			}

			// Flatten
			if (thisUnit.TestPluginsActive(ItemBlueprint.BlueprintType.flatten) > 0 && distDict[curr] <= thisUnit.TechDistance && thisUnit.TechStrength > 0 && curr.tileDatas.tileType != Tile.TileType.BLACK)
			{
				curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Flatten, thisUnit, curr));
				actionIsPossible = true;
			}

			// Decoy
			if (thisUnit.TestPluginsActive(ItemBlueprint.BlueprintType.decoy) > 0 && distDict[curr] <= thisUnit.TechDistance && thisUnit.TechStrength > 0 && curr.tileDatas.tileType != Tile.TileType.BLACK && curr.itemId == null)
			{
				curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Decoy, thisUnit, curr));
				actionIsPossible = true;
			}

			// FollowAgent
			if (curr == thisUnit.Tile && curr.UnitId != null && UnitsManager.Um.unitListGlobal[curr.UnitId].unitDatas.unitType == Unit.UnitType.companion)
			{
				// Offers Follow or Unfollow on the unit's own tile, chosen by that companion's
				// current StickyAi.
				if (UnitsManager.Um.unitListGlobal[curr.UnitId].StickyAi)
				{
					curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Unfollow, thisUnit, curr));
				}
				else
				{
					curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Follow, thisUnit, curr));
				}
			}

			// Node follow action
			if (curr == thisUnit.Tile && curr.UnitId != null && UnitsManager.Um.unitListGlobal[curr.UnitId].UnitIsNode)
			{
				// stickyActiveTired is set if any non-node player unit lacks StickyAi, and
				// stickyActiveNotTired if any has it. Both FollowAll and UnfollowAll can be
				// offered together.
				bool stickyActiveTired = false;
				bool stickyActiveNotTired = false;
				foreach (Unit player in TeamManager.Tm.UnitListPlayer)
				{
					if (!player.UnitIsNode && player.StickyAi)
					{
						stickyActiveNotTired = true;
					}
					if (!player.UnitIsNode && !player.StickyAi)
					{
						stickyActiveTired = true;
					}
				}

				if (stickyActiveTired)
				{
					curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.FollowAll, thisUnit, curr));
				}
				if (stickyActiveNotTired)
				{
					curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.UnfollowAll, thisUnit, curr));
				}
			}

			// Follow, Unfollow, FollowAll and UnfollowAll do not set actionIsPossible, so those
			// alone do not mark a tile as reachable.
			if (actionIsPossible && !GameManager.Gm.newReachabledTiles.Contains(curr))
			{
				GameManager.Gm.newReachabledTiles.Add(curr);
			}

			foreach (Tile neighbour in curr.neighbours)
			{
				float alt = distDict[curr] + 1;
				if (alt < distDict[neighbour])
				{
					distDict[neighbour] = alt;

					BFS.Enqueue(neighbour, alt);
				}
			}
		}

		// MoveAction
		curDist = thisUnit.MoveDistance;
		// The second search measures real movement cost with UnitStepCheck and is capped by
		// MoveDistance.
		BFS.Clear();
		BFS.Enqueue(startTile, 0);
		distDict.Clear();
		foreach (Tile tile in MapManager.Map.mapTiles)
		{
			if (tile == thisUnit.Tile)
			{
				distDict.Add(tile, 0);
			}
			else
			{
				distDict.Add(tile, Mathf.Infinity);
			}
		}

		// The start tile holds this unit, so disableStart lets it pass the empty-tile test once
		// and have its neighbours expanded. Occupied or blocking tiles are never expanded after
		// that.
		bool disableStart = true;
		while (BFS.Count > 0)
		{
			Tile curr = BFS.Dequeue();

			if (distDict[curr] > curDist)
			{
				break;
			}

			if ((curr.UnitId == null || disableStart) && !curr.blocking)
			{
				disableStart = false;
				if (curr != thisUnit.Tile)
				{
					bool doMove = true;
					if(thisUnit.unitDatas.unitFaction == Unit.UnitFaction.player)
					{
						// A player unit gets Move only on tiles where TestTeamLinks returns an
						// empty list.
						doMove = GameManager.Gm.TestTeamLinks(thisUnit, curr).Count == 0;
					}

					if(doMove)
					{
						curr.unitActionsList.Add(new UnitAction(UnitAction.ActionType.Move, thisUnit, curr));

						if (!GameManager.Gm.newReachabledTiles.Contains(curr))
						{
							GameManager.Gm.newReachabledTiles.Add(curr);
						}
					}
				}

				foreach (Tile neighbour in curr.neighbours)
				{
					float alt = distDict[curr] + MapManager.Map.UnitStepCheck(curr, neighbour, thisUnit);

					if (alt < distDict[neighbour])
					{
						distDict[neighbour] = alt;

						BFS.Enqueue(neighbour, alt);
					}
				}
			}
		}

		// GameManager is refreshed once, after both searches have filled newReachabledTiles.
		GameManager.Gm.UpdateReachabledTiles();
	}

	/// <summary>
	/// Splits the player team into node units, which act as link anchors, and followers ordered by
	/// ascending ViewDistance. It then repeatedly tries to path each follower toward any node, and
	/// each follower that finds a path gets that node as linkTarget and is moved one step if
	/// needed. Returns false if any in-level follower is left without a link.
	/// </summary>
	private bool TestFollowTeamLinks()
	{
		List<Unit> linkUnits = new List<Unit>();
		List<Unit> followers = new List<Unit>(TeamManager.Tm.unitDictPlayer.Values.ToList());
		List<Unit> runningList = new List<Unit>();

		bool progress = true;

		for (int i = followers.Count - 1; i >= 0; i--)
		{
			Unit thisTeamUnit = followers[i];
			if (thisTeamUnit.isOutOfLevel)
			{
				followers.Remove(thisTeamUnit);
			}
			else if (thisTeamUnit.UnitIsNode)
			{
				linkUnits.Add(thisTeamUnit);
				followers.RemoveAt(i);
			}
		}

		while (followers.Count > 0)
		{
			Unit minViewUnit = null;
			float lowestViewDist = Mathf.Infinity;
			foreach (Unit follower in followers)
			{
				// Because the test is <=, the later entry wins among followers with equal view
				// distances.
				if (follower.ViewDistance <= lowestViewDist)
				{
					minViewUnit = follower;
					lowestViewDist = follower.ViewDistance;
				}
			}

			if (minViewUnit != null)
			{
				followers.Remove(minViewUnit);
				runningList.Add(minViewUnit);
			}
		}

		// Rounds repeat while any follower linked, because moved units can change later path
		// results.
		while (progress)
		{
			progress = false;

			// The loop runs backwards so that RemoveAt(i) does not skip the next follower.
			for (int i = runningList.Count - 1; i >= 0; i--)
			{
				Unit follower = runningList[i];

				foreach (Unit linkUnit in linkUnits)
				{
					Tile tilePath = MapManager.Map.GetTileOnPath(follower, follower.Tile, linkUnit.Tile, TeamManager.Tm.teamDatas.stickyGroupAi | follower.StickyAi);

					if (tilePath != null)
					{
						follower.unitDatas.linkTarget = linkUnit.gameObject;

						if (tilePath != follower.Tile)
						{
							follower.unitMovement.MoveUnitTo(tilePath, 0);
						}

						progress = true;
						runningList.RemoveAt(i);
						break;
					}
				}
			}
		}

		for (int i = 0; i < runningList.Count; i++)
		{
			if(!runningList[i].isOutOfLevel)
			{
				return false;
			}
		}
		
		return true;
	}

	private bool CheckIfIsEnemy(Unit targetUnit)
	{
		// && binds tighter than ||, so this is true only for a player and enemy pair in either
		// order. Neutral or same-faction pairs give false.
		if (thisUnit.unitDatas.unitFaction == Unit.UnitFaction.player && targetUnit.unitDatas.unitFaction == Unit.UnitFaction.enemy || targetUnit.unitDatas.unitFaction == Unit.UnitFaction.player && thisUnit.unitDatas.unitFaction == Unit.UnitFaction.enemy)
		{
			return true;
		}
		return false;
	}

	private void CheckForAiActions()
	{
		moveTarget = null;
		moveTargets = new List<Tile>();
		aggroTile = null;
		attackTarget = null;
		disruptTarget = null;
		decoyTile = null;

		thisUnit.stressedState = false;
		thisUnit.AgrassiveState = false;
		// actionActive stays true until something outside this method clears it, and that blocks
		// new decisions in Update.
		thisUnit.actionActive = true;

		Unit agroUnit = null;

		// An ascending cost sort puts moveTargets in order from cheapest to costliest.
		actionTiles.Sort(
			delegate (UnitActionInRange A, UnitActionInRange B)
			{
				return A.distance.CompareTo(B.distance);
			}
		);

		foreach (UnitActionInRange uaa in actionTiles)
		{
			// The cost is floored before the comparison. For example, 3.7 floors to 3 and passes
			// when MoveDistance is 3.
			if (uaa.action == UnitActionInRange.ActionType.Move && Mathf.FloorToInt(uaa.distance) <= thisUnit.MoveDistance)
			{
				moveTargets.Add(uaa.tile);
			}
		}

		// The descending re-sort makes the loop below visit the nearest candidates last, so they
		// overwrite decoyTile, aggroTile, attackTarget and disruptTarget. For example, attacks at
		// cost 5 and 2 leave attackTarget at cost 2.
		actionTiles.Sort(
			delegate (UnitActionInRange A, UnitActionInRange B)
			{
				return B.distance.CompareTo(A.distance);
			}
		);

		foreach (UnitActionInRange uaa in actionTiles)
		{
			if (thisUnit.unitDatas.unitFaction == Unit.UnitFaction.enemy)
			{
				//Decoy Attraction
				if (uaa.distance != Mathf.Infinity && uaa.action == UnitActionInRange.ActionType.DecoyAttraction)
				{
					decoyTile = uaa.tile;
					thisUnitMovement.faceAction(decoyTile);
				}

				// Find aggro target
				if (!string.IsNullOrEmpty(uaa.tile.UnitId) && AggroMotivationCheck(UnitsManager.Um.unitListGlobal[uaa.tile.UnitId], uaa.action) > 0)
				{
					thisUnit.stressedState = true;
					thisUnit.AgrassiveState = true;
					aggroTile = uaa.tile;
					thisUnitMovement.faceAction(aggroTile);

					agroUnit = UnitsManager.Um.unitListGlobal[uaa.tile.UnitId];

					// Attack
					if (uaa.distance != Mathf.Infinity)
					{
						if (uaa.action == UnitActionInRange.ActionType.Attack && Mathf.FloorToInt(uaa.distance) <= thisUnit.AttackDistance && !RootManager.Rm.debugNonAggressiveMode)
						{
							attackTarget = uaa.tile;
						}

						// Disrupt
						if (uaa.action == UnitActionInRange.ActionType.Disrupt && Mathf.FloorToInt(uaa.distance) <= thisUnit.DisruptDistance && !RootManager.Rm.debugNonAggressiveMode)
						{
							disruptTarget = uaa.tile;
						}
					}
				}
			}
		}

		// The old target's aggro effect is cleared only when the new target differs, and the new
		// one is then marked.
		if (aggroTargetUnit != null && agroUnit != aggroTargetUnit)
		{
			aggroTargetUnit.ClearAggroEffect(thisUnit);
		}

		aggroTargetUnit = agroUnit;

		if (aggroTargetUnit != null)
		{
			aggroTargetUnit.SetAggroEffect(thisUnit);
		}

		// Alignment for giantbugs
		if (thisUnit.unitDatas.unitType == Unit.UnitType.giantbug && thisUnit.unitSpecialActions.GiantBugIsNotAlign())
		{
			thisUnit.InitiateDownTime(actionDelayValue[ActionDelayType.DEFAULT]);
			thisUnit.unitSpecialActions.GiantBugAlignTile();
			return;
		}
			// If attackTile, attack
		else if (attackTarget != null && (decoyTile == null || decoyTile == thisUnit.Tile))
		{
			thisUnit.InitiateDownTime(actionDelayValue[ActionDelayType.ATTACK]);
			GameManager.Gm.ResolveAttack(thisUnit, UnitsManager.Um.unitListGlobal[attackTarget.UnitId]);
			GameManager.Gm.UpdateUnitsRelations();
			return;
		}
			// If decoyTile, attrack
		else if (decoyTile != null)
		{
			// Unit relations are refreshed only when MoveUnitTo returns a positive value.
			if (thisUnitMovement.MoveUnitTo(decoyTile) > 0)
			{
				GameManager.Gm.UpdateUnitsRelations();
			}
			return;
		}
			// If disruptTile, Disrupt
		else if (disruptTarget != null)
		{
			thisUnit.InitiateDownTime(actionDelayValue[ActionDelayType.ATTACK]);
			GameManager.Gm.ResolveDisrupt(thisUnit, UnitsManager.Um.unitListGlobal[disruptTarget.UnitId]);
			GameManager.Gm.UpdateUnitsRelations();
			return;
		}

		// If aggroTile, go towards aggro
		else if (aggroTile != null)
		{
			if (thisUnitMovement.MoveUnitTo(aggroTile) > 0)
			{
				GameManager.Gm.UpdateUnitsRelations();
			}
			else if (thisUnit.unitDatas.unitType == Unit.UnitType.sentryprime && aggroTile.movetileStrength < 10)
			{
				// A sentryprime that cannot move toward its aggro tile shifts that tile instead,
				// when its movetileStrength is below 10.
				thisUnitSpecialActions.SentryMoveTile(aggroTile);
				GameManager.Gm.UpdateUnitsRelations();
			}
			return;
		}

		// Else Hold Position
		else if (UnityEngine.Random.Range(0f, 100f) > 95f)
		{
			// Random.Range(0,100) > 95 gives about a 5% chance to idle this turn.
			thisUnit.InitiateDownTime(actionDelayValue[ActionDelayType.DEFAULT]);
			return;
		}
		else if (thisUnit.unitDatas.unitType == Unit.UnitType.sentryprime && !thisUnit.stressedState)
		{
			// stressedState is only set together with aggroTile, and that branch has already
			// returned, so every sentryprime reaching this point holds.
			thisUnit.InitiateDownTime(actionDelayValue[ActionDelayType.DEFAULT]);
			return;
		}

		
		// If targetTile, goes towards target

		if (thisUnit.unitDatas.targetTile == null && thisUnit.unitDatas.attractionTiles.Count > 0)
		{
			// With attractAttemptMax at 10, the tenth decision without a target picks a random
			// attraction tile. It then moves that tile to the backup list and resets the counter.
			attractAttemptCounter--;
			if (attractAttemptCounter <= 0)
			{
				attractAttemptCounter = attractAttemptMax;
				int targetIndex = Random.Range(0, thisUnit.unitDatas.attractionTiles.Count);
				thisUnit.unitDatas.targetTile = thisUnit.unitDatas.attractionTiles[targetIndex];
				thisUnit.unitDatas.attractionTiles.RemoveAt(targetIndex);
				thisUnit.unitDatas.attractionTilesBackup.Add(thisUnit.unitDatas.targetTile);
			}
		}

		// A target tile takes precedence over returning to base, and returning to base takes
		// precedence over random wandering.
		if (thisUnit.unitDatas.targetTile != null)
		{
			if (thisUnitMovement.MoveUnitTo(thisUnit.unitDatas.targetTile) > 0)
			{
				GameManager.Gm.UpdateUnitsRelations();
			}
		}

			// If baseTile, go towards BaseTile
		else if (thisUnit.unitDatas.baseTile != null && awayFromTileBase && thisUnit.unitDatas.useBaseTile)
		{
			if (thisUnitMovement.MoveUnitTo(thisUnit.unitDatas.baseTile) > 0)
			{
				GameManager.Gm.UpdateUnitsRelations();
			}
		}

		
			// Else If is range, move a random Tile
		else if (moveTargets.Count > 0)
		{
			// The previous tile is dropped unless it is the only option, which keeps the unit from
			// stepping straight back.
			if (thisUnitMovement.previousTile && moveTargets.Count > 1 && moveTargets.Contains(thisUnitMovement.previousTile))
			{
				moveTargets.Remove(thisUnitMovement.previousTile);
			}

			if (thisUnit.unitDatas.unitType == Unit.UnitType.giantbug)
			{
				// moveTargets is sorted by ascending cost, so a giant bug always takes the
				// costliest reachable tile.
				moveTarget = moveTargets[moveTargets.Count - 1];
			}
			else 
			{
				moveTarget = moveTargets[UnityEngine.Random.Range(0, moveTargets.Count)];
			}
			thisUnitMovement.MoveUnitTo(moveTarget);
			GameManager.Gm.UpdateUnitsRelations();
		}
		// Nothing to do: wait, so that the next look can decide again.
		else
		{
			thisUnit.InitiateDownTime(actionDelayValue[ActionDelayType.DEFAULT]);
		}
	}

	/// <summary>
	/// When the unit arrives on its target tile, the target is cleared. If no attraction tiles
	/// remain, the backup is restored so the cycle can start again.
	/// </summary>
	public void CheckMoveEndTile()
	{
		if (thisUnit.unitDatas.targetTile != null && thisUnit.Tile == thisUnit.unitDatas.targetTile)
		{
			thisUnit.unitDatas.targetTile = null;
			if (thisUnit.unitDatas.attractionTiles.Count == 0)
			{
				thisUnit.unitDatas.attractionTiles = new List<Tile>(thisUnit.unitDatas.attractionTilesBackup);
				thisUnit.unitDatas.attractionTilesBackup.Clear();
			}
		}
	}

	/// <summary>
	/// Returns 1 to keep aggro on a target and 0 otherwise. Against a strong target that stays in
	/// view, the Attack results run 0,1,1,1,0,1,... because a zero resets the counter and records
	/// the target, and later matches count up to aggroAttemptMax. Weak targets return 1 without
	/// touching the counters.
	/// </summary>
	private int AggroMotivationCheck(Unit target, UnitActionInRange.ActionType actionType)
	{
		// Motivation to attack
		if (actionType == UnitActionInRange.ActionType.Attack && target.DefenseStrength < thisUnit.AttackStrength)
		{
			return 1;
		}
		// Motivation to attack despite being stronger
		else if (actionType == UnitActionInRange.ActionType.Attack)
		{
			if(target == aggroAttemptTarget && aggroAttemptCounter < aggroAttemptMax)
			{
				aggroAttemptCounter ++;
				return 1;
			}
		}
		// Motivation to disrupt
		if (actionType == UnitActionInRange.ActionType.Disrupt && target.DefenseStrength < thisUnit.DisruptStrength)
		{
			return 1;
		}

		aggroAttemptCounter = 0;
		aggroAttemptTarget = target;
		return 0;
	}
}
