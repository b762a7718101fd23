/*
 * A serializable record of one action a unit can take on a tile, which UnitAI.AllTileActionInRange
 * adds to each tile's list. HasEnoughRessources asks GameManager for the energy check every time
 * it is read.
 */
using UnityEngine;

[System.Serializable]
public class UnitAction
{
	public enum ActionType
	{
		Move,
		Movetile,
		Convert,
		Disband,
		Attack,
		Collect,
		Repair,
		Swaptile,
		Hack,
		Flatten,
		Decoy,
		Respawn,
		FollowAll,
		UnfollowAll,
		Follow,
		Unfollow,
		Select,
		SelectCurrent,
		None
	}
	public ActionType actionType;

	[SerializeField] public Unit actor;
	[SerializeField] public Tile tileTarget;
	[SerializeField] public string value;

	public UnitAction(ActionType _actionType, Unit _actor, Tile tileTarget = null)
	{
		actionType = _actionType;
		actor = _actor;
		this.tileTarget = tileTarget;
	}

	public bool HasEnoughRessources
	{
		get
		{
			return  GameManager.Gm.TestRessourcesEnergy(actor, actionType);
		}
	}
}
