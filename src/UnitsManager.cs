/*
 * Keeps one persistent units manager that moves unit data between the scene and the save.
 * RetreivePlacedUnit records each unit under GameManager.Gm.unitsCont into the current save level
 * together with the tile under it. ClearPlaceHolderUnits destroys those objects and the warp
 * zone's children, and InstantiateSavedUnits spawns units from saved data. SetUpUnits resets
 * occupancy and the team cards, then initialises every unit under the container.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitsManager : MonoBehaviour
{
    private static UnitsManager _um;
    public static UnitsManager Um => _um;

    public Dictionary<string, Unit> unitListGlobal;

    private void Awake()
    {
        if (_um != null && _um != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _um = this;
        }

        // The kept instance survives scene loads, so unitListGlobal outlives the scene that filled
        // it.
        DontDestroyOnLoad(this.gameObject);
    }

    #region < RETRIEVING UNITS PLACED >

    public void RetreivePlacedUnit()
    {
        if (GameManager.Gm.unitsCont == null) { Debug.LogError("Custom : GameManager.Gm.unitsCont is Null in RetreivePlacedUnit"); return; }

        if (GameManager.Gm.unitsCont != null)
        {
            foreach (Transform child in GameManager.Gm.unitsCont.transform)
            {
                Unit unit = child.GetComponent<Unit>();
                // The tile is found from world x and z only; the height is ignored.
                unit.unitDatas.TileRef = MapManager.Map.GetTileAt(child.position.x, child.position.z);
                // Appended rather than replaced, so calling this twice for one level records each
                // unit twice.
                SaveManager.Sm.curSavedLevel.levelUnits.Add(unit.unitDatas);
            }
        }
    }

    public void ClearPlaceHolderUnits()
    {
        if (GameManager.Gm.unitsCont != null)
        {
            foreach (Transform child in GameManager.Gm.unitsCont.transform)
            {
                Destroy(child.gameObject);
            }
        }else { Debug.LogError("Custom : GameManager.Gm.unitsCont is Null in ClearPlaceHolderUnits"); }

        // A null container only logs an error; the other container is still cleared.
        if (GameManager.Gm.warpZone != null)
        {
            foreach (Transform child in GameManager.Gm.warpZone.transform)
            {
                Destroy(child.gameObject);
            }
        }else { Debug.LogError("Custom : GameManager.Gm.warpZone is Null in ClearPlaceHolderUnits"); }
    }

    #endregion

    #region < SAVED UNITS >

    public void InstantiateSavedUnits(List<UnitDatas> unitDatasList)
    {
        if (GameManager.Gm.unitsCont == null) { Debug.LogError("Custom : GameManager.Gm.unitsCont is Null in InstantiateSavedUnits"); return; }

        if (unitDatasList.Count > 0)
        {
            foreach (UnitDatas item in unitDatasList)
            {
                // Spawned at the saved tile's position, then parented to whatever object is named
                // UnitsCont, found by name.
                GameObject unitObj = Instantiate(GameManager.Gm.prefab_unit, item.TileRef.transform.position, Quaternion.identity);
                unitObj.transform.SetParent(GameObject.Find("UnitsCont").transform);
                unitObj.SetActive(true);

                Unit unit = unitObj.GetComponent<Unit>();
                unit.isOutOfLevel = false;
                unit.unitDatas = item.Clone();
            }
        }
    }

    #endregion

    #region < UNITS SET UP >

    public void SetUpUnits()
    {
        // All three are emptied and the team cards removed before any unit is initialised.
        unitListGlobal.Clear();
        GameManager.Gm.occupiedTiles.Clear();
        GameManager.Gm.occupiedTilesVirtual.Clear();

        CanvasManager.Can.RemoveAllTeamCard();

        foreach (Transform child in GameManager.Gm.unitsCont.transform)
        {
            Unit unit = child.GetComponent<Unit>();
            // Units on the player team keep their own unitId; every other unit is initialised with
            // an empty string.
            if (TeamManager.Tm.unitDictPlayer.ContainsValue(unit))
            {
                unit.InitUnit(unit.unitDatas.unitId);
            }
            else
            {
                unit.InitUnit("");
            }

            // Every unit whose faction is not the enum default gets a scan card; the map counts
            // only default-faction units as saved or lost.
            if (unit.unitDatas.unitFaction != default(Unit.UnitFaction))
            {
                CanvasManager.Can.InitUnitScanCards(unit);
            }

            unit.isLive = true;
        }
        CanvasManager.Can.UpdateTeamCardEmpty();
        TeamManager.Tm.UpdateTeamStatsDisplay();
        CanvasManager.Can.EnabledAllTeamCard();
    }

    #endregion

}
