/*
 * Serializable state for one unit, with Clone making a copy and TileRef keeping the cached tile
 * and its stored position in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UnitDatas
{
	public UnitDatas Clone()
	{
		// isFrozen, frozenTimer and targetTile are not copied, so the copy keeps their declared
		// defaults.
		UnitDatas result = new UnitDatas
		{
			unitId = unitId,
			unitIsNode = unitIsNode,
			unitName = unitName,
			unitFaction = unitFaction,
			unitType = unitType,
			unitState = unitState,
			hasBeenCompanion = hasBeenCompanion,
			wounds = wounds,
			pluginsActive = new ItemBlueprint.BlueprintType[2]
		};
		// A fresh two-slot array lets the copy's plugins change independently; the source array
		// needs at least two entries.
		result.pluginsActive[0] = pluginsActive[0];
		result.pluginsActive[1] = pluginsActive[1];
		result.stickyAi = stickyAi;
		result.linkTarget = linkTarget;
		result.tile = tile;
		result.baseTile = baseTile;
		result.useBaseTile = useBaseTile;
		result.tilePosition = tilePosition;
		// Assigning list references makes both objects share the same attraction lists.
		result.attractionTiles = attractionTiles;
		result.attractionTilesBackup = attractionTilesBackup;
		return result;
	}

	public string unitId;

	public bool unitIsNode;

	public string unitName;

	public Unit.UnitFaction unitFaction = Unit.UnitFaction.neutral;

	public Unit.UnitType unitType = Unit.UnitType.errand;

	public Unit.UnitState unitState;

	public bool hasBeenCompanion;

	public float wounds;

	public ItemBlueprint.BlueprintType[] pluginsActive = new ItemBlueprint.BlueprintType[2];

	public bool stickyAi;

	public GameObject linkTarget;

	public bool isFrozen;

	public float frozenTimer;

	public bool useBaseTile = true;

	public Tile tile;

	public Tile baseTile;

	public Vector3 tilePosition;

	public Tile targetTile;

	public List<Tile> attractionTiles = new List<Tile>();

	public List<Tile> attractionTilesBackup = new List<Tile>();

	public Tile TileRef
	{
		get
		{
			// Resolves the tile from the stored x and z and caches it for later reads.
			if (tile == null)
			{
				tile = MapManager.Map.GetTileAt(tilePosition.x, tilePosition.z);
			}
			return tile;
		}
		set
		{
			tile = value;
			// Needs a non-null tile, since its transform is read; storing its position lets the
			// getter rebuild the tile later.
			tilePosition = tile.transform.position;
		}
	}
}
