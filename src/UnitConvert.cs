/*
 * Turns this unit into a player companion by resetting its faction and type, dropping its roaming
 * and base targets, recomputing its parameters and making it follow. The first conversion also
 * registers the unit in the team, adds its UI card and messages, and removes it from the saved
 * level's unit list. Relations and unit numbering are refreshed at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitConvert : MonoBehaviour
{
	private Unit thisUnit;

	void Awake()
    {
		thisUnit = gameObject.GetComponent<Unit>();
    }

	public void ConvertUnit()
	{
		StartCoroutine(thisUnit.DisplayConvertEffect());
		thisUnit.unitDatas.unitFaction = Unit.UnitFaction.player;
		thisUnit.unitDatas.unitType = Unit.UnitType.companion;
		thisUnit.unitDatas.hasBeenCompanion = true;
		thisUnit.unitDatas.attractionTiles.Clear();
		thisUnit.unitDatas.attractionTilesBackup.Clear();
		thisUnit.unitDatas.targetTile = null;
		thisUnit.unitDatas.baseTile = null;
		thisUnit.SetParam();
		thisUnit.unitDatas.stickyAi = true;
		// A unit that is already in the team only has its card refreshed.
		if (!TeamManager.Tm.unitDictPlayer.ContainsKey(thisUnit.unitDatas.unitId))
		{
			TeamManager.Tm.unitDictPlayer.Add(thisUnit.unitDatas.unitId, thisUnit);
			CanvasManager.Can.AddTeamCard(gameObject);
			CanvasManager.Can.UpdateTeamCardEmpty();
			DialogboxManager.Dm.AddMessageStack(new string[] {"107", "112"} );

			// The loop runs backwards so that removing an entry keeps the remaining indices valid.
			for (int i = SaveManager.Sm.curSavedLevel.levelUnits.Count - 1; i>= 0; i--)
			{
				if (SaveManager.Sm.curSavedLevel.levelUnits[i].unitId == thisUnit.unitDatas.unitId)
				{
					SaveManager.Sm.curSavedLevel.levelUnits.Remove(SaveManager.Sm.curSavedLevel.levelUnits[i]);
				}
			}
		}
		else
		{
			CanvasManager.Can.UpdateTeamCard(gameObject);
		}
		thisUnit.scanCard.SetStatus();
		CanvasManager.Can.DisplayUnitScanCard(thisUnit, false);

		GameManager.Gm.UpdateUnitsRelations(false);
		TeamManager.Tm.ResetUnitsNums();
	}

	public void AlertDisbandUnit()
	{
		// Tints the behaviour image red, close to opaque, and ClearAlertDisbandUnit makes it fully
		// transparent again.
		thisUnit.behaviourImage.color = new Color32(255, 0, 0, 225);
	}

	public void ClearAlertDisbandUnit()
	{
		thisUnit.behaviourImage.color = new Color32(0, 0, 0, 0);
	}
}
