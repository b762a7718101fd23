/*
 * Serializable classes that make up a save. SaveGameData is the root and holds the current and
 * previous level names, a snapshot per visited level, the team data and global values. SaveLevel
 * lists a level's tiles, items and units, including lost and saved units, and its path entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region classes

/// <summary>
/// Pairs a blueprint type with a unitId. Clone builds a new instance with the same two values.
/// </summary>
[Serializable]
public class PluginCollectedItem
{
    public ItemBlueprint.BlueprintType type;
    public string unitId;

    public PluginCollectedItem(ItemBlueprint.BlueprintType _type, string _unitId)
    {
        this.type = _type;
        this.unitId = _unitId;
    }

    public PluginCollectedItem Clone(){
        return(new PluginCollectedItem(this.type, this.unitId));
    }
}

[Serializable]
public class SaveGameData
{
    public string saveName;
    public string curLevelName;
    public string previousLevel;
    public List<SaveLevel> savedLevels = new List<SaveLevel>();
    public TeamDatas teamDatas = new TeamDatas();
    /// <summary>
    /// New saves start with this set to true.
    /// </summary>
    public bool firstLaunch = true;
    public List<GlobalDataItem> globalData = new List<GlobalDataItem>();
}

[Serializable]
public class SaveLevel 
{
    public string levelName;
    public List<TileDatas> levelTiles = new List<TileDatas>();
    public List<ItemDatas> levelItems = new List<ItemDatas>();
    public List<UnitDatas> levelUnits = new List<UnitDatas>();
    public List<UnitDatas> levelUnitsLost = new List<UnitDatas>();
    public List<UnitDatas> levelUnitsSaved = new List<UnitDatas>();
    public List<string> levelPath = new List<string>();

    /// <summary>
    /// Each list is copied into a new list, so adding or removing entries in the clone leaves the
    /// original's lists unchanged. The entries themselves are not cloned.
    /// </summary>
    public SaveLevel Clone()
    {
        SaveLevel newSaveLevel = new SaveLevel();

        newSaveLevel.levelName = this.levelName;
        newSaveLevel.levelTiles = new List<TileDatas>(this.levelTiles);
        newSaveLevel.levelItems = new List<ItemDatas>(this.levelItems);
        newSaveLevel.levelUnits = new List<UnitDatas>(this.levelUnits);
        newSaveLevel.levelUnitsLost = new List<UnitDatas>(this.levelUnitsLost);
        newSaveLevel.levelUnitsSaved = new List<UnitDatas>(this.levelUnitsSaved);
        newSaveLevel.levelPath = new List<string>(this.levelPath);

        return newSaveLevel;
    }
}

#endregion
