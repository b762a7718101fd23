/*
 * Holds the save state for a run: one SaveGameData with the team, a snapshot per level and global
 * flags, plus a working copy of the level being played. CreateSave starts a fresh save with a
 * single node unit and opens the name form, and SetSaveName then launches the game. LoadLevelDatas
 * restores a level from its snapshot or builds a new one, then rebuilds units, team and map.
 * SaveGame later writes the working level, the live team and the global flags back. Snapshots are
 * cloned on the way in and out, so edits made during play reach the save only through SaveGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GlobalDataItem
{
    public string label;
    public bool isActive;

    public GlobalDataItem(string _label, bool _isActive = false)
    {
        label = _label;
        isActive = _isActive;
    }
}

public class SaveManager : MonoBehaviour {

    #region Singleton
    private static SaveManager _sm;

    public static SaveManager Sm
    {
        get
        {
            return _sm;
        }
    }

    /// <summary>
    /// The first instance becomes the shared one, and any later duplicate destroys its own object;
    /// the object is kept across scene loads.
    /// </summary>
    private void Awake()
    {
        if (_sm != null && _sm != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _sm = this;
        }
        DontDestroyOnLoad(gameObject);
    }
    #endregion

    [SerializeField]
    public SaveGameData saveGameData;
    /// <summary>
    /// Working copy of the level being played; LoadLevelDatas sets it and SaveGame writes a clone
    /// of it back.
    /// </summary>
    public SaveLevel curSavedLevel;

    public List<GlobalDataItem> curGlobalData = new List<GlobalDataItem>();

    public void CreateSave()
    {
        saveGameData = new SaveGameData();
        InitializeTeam();

        LandingManager.Lm.saveNameForm.alpha = 1;
        LandingManager.Lm.saveNameForm.interactable = true;
        LandingManager.Lm.saveNameForm.blocksRaycasts = true;

        LandingManager.Lm.InitNewGameField();
    }

    public void InitializeTeam()
    {
        UnitDatas node = new UnitDatas();
        node.unitId = "unit_node";
        node.unitName = "node";
        node.unitIsNode = true;
        node.unitFaction = Unit.UnitFaction.player;
        node.unitType = Unit.UnitType.node;

        TeamDatas teamData = new TeamDatas();
        teamData.unitDatasList.Add(node);
        teamData.unitNodeId = node.unitId;

        // Stored as a clone, so the local teamData is not shared with the save.
        saveGameData.teamDatas = teamData.Clone();
    }

    public void SetSaveName(string saveName)
    {
        saveGameData.saveName = saveName;

        RootManager.Rm.LaunchGame();
    }

    public void LoadSave()
    {
        
    }

    public void SaveGame(string levelName, string nextLevelName)
    {
        // Records nextLevelName as reachable from the current level before the level is stored.
        UpdateLevelPath(curSavedLevel, nextLevelName);
        // Drops the earlier snapshot of this level, at most one entry, so after the Add below the
        // list holds one entry per name; the break also stops the loop right after the list
        // changes.
        foreach (SaveLevel savedLevel in saveGameData.savedLevels)
        {
            if (savedLevel.levelName == levelName)
            {
                saveGameData.savedLevels.Remove(savedLevel);
                break;
            }
        }
        saveGameData.savedLevels.Add(curSavedLevel.Clone());
        saveGameData.teamDatas = TeamManager.Tm.teamDatas.Clone();
        // The cloned team's unit list is replaced with clones of the units now in the player
        // dictionary, so disbanded units are left out.
        saveGameData.teamDatas.unitDatasList = SaveUnits();
        saveGameData.previousLevel = levelName;
        // Copies of the items, so later changes to curGlobalData do not alter the save.
        saveGameData.globalData = curGlobalData.ConvertAll(item => new GlobalDataItem(item.label, item.isActive));
    }

    public SaveLevel CreateNewSavedLevel(string levelName)
    {
        return new SaveLevel
        {
            levelName = levelName,
            levelTiles = SaveTiles(),
            levelItems = ItemsManager.Im.ItemsSaveDatas()
        };
    }

    List<TileDatas> SaveTiles()
    {
        List<TileDatas> tmpTileDatas = new List<TileDatas>();
        foreach (Transform levelTile in GameObject.Find("TilesCont").transform)
        {
            tmpTileDatas.Add(levelTile.GetComponent<Tile>().tileDatas);
        }
        return tmpTileDatas;
    }

    List<UnitDatas> SaveUnits()
    {
        List<UnitDatas> tmpTeamDatas = new List<UnitDatas>();
        foreach (KeyValuePair<string, Unit> teamUnit in TeamManager.Tm.unitDictPlayer)
        {
            tmpTeamDatas.Add(teamUnit.Value.unitDatas.Clone());
        }
        return tmpTeamDatas;
    }

    public string GetLastActiveLevelName()
    {
        return saveGameData.curLevelName;
    }

    public SaveLevel GetSaveLevel(string levelName)
    {
        SaveLevel tmpSaveLevel = null;
        foreach (SaveLevel savedLevel in saveGameData.savedLevels)
        {
            if (savedLevel.levelName == levelName)
            {
                tmpSaveLevel = savedLevel;
                break;
            }
        }
        return tmpSaveLevel;
    }

    /// <summary>
    /// Returns true only on the first call for a save whose firstLaunch flag is set, and clears the
    /// flag.
    /// </summary>
    public bool IsFisrtLaunch()
    {
        if(saveGameData.firstLaunch)
        {
            saveGameData.firstLaunch = false;
            return true;
        }
        return false;
    }

    #region LOAD LEVEL
    public IEnumerator LoadLevelDatas(string levelName)
    {
        saveGameData.curLevelName = levelName;

        //Level Creation
        bool isSavedLevel = false;
        foreach (SaveLevel savedLevel in saveGameData.savedLevels)
        {
            if (savedLevel.levelName == levelName)
            {
                curSavedLevel = savedLevel.Clone();
                isSavedLevel = true;
                break;
            }
        }

        if (isSavedLevel)
        {
            // After the map is rebuilt from the stored tiles, the working copy takes its tiles
            // from the scene's TilesCont children.
            MapManager.Map.MapLoadData(curSavedLevel.levelTiles);
            curSavedLevel.levelTiles = SaveTiles();
            ItemsManager.Im.ItemsLoadData(curSavedLevel.levelItems);
        }
        else
        {
            curSavedLevel = CreateNewSavedLevel(levelName);
            UnitsManager.Um.RetreivePlacedUnit();
        }

        UnitsManager.Um.ClearPlaceHolderUnits();
        // Yields once after the placeholder units are cleared and before the saved units are
        // instantiated.
        yield return new WaitForSeconds(0);
        UnitsManager.Um.InstantiateSavedUnits(curSavedLevel.levelUnits);

        //Team Load
        TeamManager.Tm.teamDatas = saveGameData.teamDatas.Clone();

        MapManager.Map.MapSetup();
        TeamManager.Tm.InstantiateTeamUnits();

        GameManager.Gm.SetUp();
    }
    #endregion


    public GlobalDataItem GetGlobalDataItem(string label)
    {
        foreach (GlobalDataItem item in curGlobalData)
        {
            if (item.label == label)
            {
                return item;
            }
        }
        return null;
    }

    public int GetElementActiveCount()
    {
        int count = 0;
        // Counts how many of the four element flags are set, from 0 to 4; each label must exist in
        // curGlobalData, since GetGlobalDataItem returns null for a missing one.
        if (GetGlobalDataItem("elementActiveEnergy").isActive)
            count++;
        if (GetGlobalDataItem("elementActiveEntropy").isActive)
            count++;
        if (GetGlobalDataItem("elementActiveEmpathy").isActive)
            count++;
        if (GetGlobalDataItem("elementActiveMemory").isActive)
            count++;
        return count;
    }

    public void UpdateLevelPath(SaveLevel level, string pathTo)
    {
        if(level != null && !level.levelPath.Contains(pathTo))
            level.levelPath.Add(pathTo);
    }

}
