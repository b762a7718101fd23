/*
 * Holds one AI candidate action on a tile, with its accumulated path cost in distance and its step
 * count in distanceAbs.
 */
using UnityEngine;

[System.Serializable]
public class UnitActionInRange
{
	public Tile tile;
	public float distance;
	public float distanceAbs;
	public ActionType action;

	public enum ActionType
	{
		None,
		Move,
		Attack,
		Disrupt,
		DecoyAttraction
	}

	public UnitActionInRange(Tile _tile, float _distance, float _distanceAbs, ActionType _action)
	{
		tile = _tile;
		distance = _distance;
		distanceAbs = _distanceAbs;
		action = _action;
	}
}
