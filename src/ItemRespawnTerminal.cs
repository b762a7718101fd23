using System.Collections.Generic;
using UnityEngine;

public class ItemRespawnTerminal : MonoBehaviour
{
    private Item thisItem;

    void Awake()
    {
        thisItem = gameObject.GetComponent<Item>();
    }

    /// <summary>
    /// Spends a cell to bring the last unit lost in this level back as a companion, in a new
    /// vessel (unhurt, no plugins) on a free tile next to the terminal.
    /// </summary>
    public void UseCell()
    {
        List<UnitDatas> unitsLost = SaveManager.Sm.curSavedLevel.levelUnitsLost;

        if (TeamManager.Tm.teamDatas.cells <= 0)
        {
            DialogboxManager.Dm.AddMessageStack(new string[] { "409" });
            return;
        }
        if (unitsLost.Count == 0)
        {
            DialogboxManager.Dm.AddMessageStack(new string[] { "407" });
            return;
        }

        Tile tile = null;
        foreach (Tile neighbour in thisItem.tile.neighbours)
        {
            if (neighbour.UnitId == null && !neighbour.blocking)
            {
                tile = neighbour;
                break;
            }
        }
        if (tile == null) { return; }

        UnitDatas echo = unitsLost[unitsLost.Count - 1];
        unitsLost.Remove(echo);
        echo.wounds = 0;
        echo.pluginsActive = new ItemBlueprint.BlueprintType[2];
        echo.TileRef = tile;

        // Placed as a saved unit is, as the last child of UnitsCont.
        UnitsManager.Um.InstantiateSavedUnits(new List<UnitDatas> { echo });
        Transform unitsCont = GameManager.Gm.unitsCont.transform;
        Unit unit = unitsCont.GetChild(unitsCont.childCount - 1).GetComponent<Unit>();
        unit.InitUnit();
        unit.isLive = true;

        TeamManager.Tm.teamDatas.cells--;
        TeamManager.Tm.UpdateTeamStatsDisplay();
        CanvasManager.Can.UpdateTeamCardEmpty();
        GameManager.Gm.UpdateUnitsRelations(false);
        DialogboxManager.Dm.AddMessageStack(new string[] { "408" });
    }
}
