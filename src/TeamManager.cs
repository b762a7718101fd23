/*
 * Keeps the player's team. TeamDatas is the team state stored in the save, and its deep Clone is
 * used whenever it moves in or out of the save. TeamManager owns the live copy and a dictionary of
 * spawned player units keyed by unit id. InstantiateTeamUnits spawns one unit per stored UnitDatas
 * at the spawn point that matches the previous level. The plugin methods then mark collected
 * plugins as assigned or free and refresh the stats panel, and DisbandUnit moves a unit out of the
 * team into the current level's saved units. The energy and companion-slot setters push each
 * change straight to the HUD.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Team state kept in the save; the defaults describe a new team with 20 of 20 energy and no cells,
/// slots or plugins.
/// </summary>
[System.Serializable]
public class TeamDatas
{
    public List<UnitDatas> unitDatasList = new List<UnitDatas>();
    public string unitNodeId = "unit_node";
    public float energyCap = 20;
    public float energyCur = 20;
    public int cells = 0;
    public int companionSlots = 0;
    public float nodeUpgradeConvert = 0f;
    public float nodeUpgradeMoveTile = 0f;
    public List<PluginCollectedItem> collectedPlugins = new List<PluginCollectedItem>();
    public bool stickyGroupAi = false;

    /// <summary>
    /// Deep copy: unit data and plugin entries are cloned one by one into new lists, so the copy
    /// and the source can change independently; the remaining fields are numbers, flags or strings.
    /// </summary>
    public TeamDatas Clone()
    {
        TeamDatas clonedDatas = new TeamDatas();

        clonedDatas.unitDatasList = new List<UnitDatas>();
        foreach (UnitDatas unitDatas in unitDatasList)
        {
            UnitDatas clonedUnitDatas = unitDatas.Clone();
            clonedDatas.unitDatasList.Add(clonedUnitDatas);
        }

        clonedDatas.unitNodeId = unitNodeId;
        clonedDatas.energyCap = energyCap;
        clonedDatas.energyCur = energyCur;
        clonedDatas.cells = cells;
        clonedDatas.companionSlots = companionSlots;
        clonedDatas.nodeUpgradeConvert = nodeUpgradeConvert;
        clonedDatas.nodeUpgradeMoveTile = nodeUpgradeMoveTile;
        clonedDatas.collectedPlugins = new List<PluginCollectedItem>();
        foreach (PluginCollectedItem pluginItem in collectedPlugins)
        {
            PluginCollectedItem clonedPlugin = pluginItem.Clone();
            clonedDatas.collectedPlugins.Add(clonedPlugin);
        }
        clonedDatas.stickyGroupAi = stickyGroupAi;

        return clonedDatas;
    }
}


public class TeamManager : MonoBehaviour {

    public TeamDatas teamDatas = new TeamDatas();
    /// <summary>
    /// Player units spawned in the level, keyed by unitDatas.unitId; the node is found under
    /// teamDatas.unitNodeId.
    /// </summary>
    public Dictionary<string, Unit> unitDictPlayer = new Dictionary<string, Unit>();

    #region Singleton
    private static TeamManager _tm;

    [SerializeField]
    private GameObject playerStatsPrefab;
    [SerializeField]
    private GameObject playerStatsEmptyPrefab;
    [SerializeField]
    private GameObject unassignedPluginPrefab;
    public GameObject teamStatsDisplay;
    public CanvasGroup configCanvasGroup;
    public RectTransform configRectTransform;
    Sequence displayPanelSeq;
    [SerializeField]
    AnimationCurve displayCurvePosition;
    [SerializeField]
    AnimationCurve displayCurveAlpha;
    [SerializeField]
    AnimationCurve hideCurveAlpha;
    [SerializeField]
    private GameObject teamStatsDisplayListCont;
    [SerializeField]
    private GameObject teamStatsDisplayPlugCont;
    [SerializeField]
    private UIRessourcesStats ressourcesDisplayCont;
    [SerializeField]
    private Text cellsAmountText;

    public static TeamManager Tm
    {
        get
        {
            return _tm;
        }
    }

    /// <summary>
    /// Assigning through the properties pushes the starting energy to the HUD through GameManager,
    /// so GameManager.Gm must already be set when this runs.
    /// </summary>
    private void Awake()
    {
        if (_tm != null && _tm != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _tm = this;
        }

        EnergyCap = teamDatas.energyCap;
        EnergyCur = teamDatas.energyCur;
    }
    #endregion


    /// <summary>
    /// Builds a new list on each read, in the dictionary's enumeration order, so adding to or
    /// removing from the result leaves unitDictPlayer unchanged.
    /// </summary>
    public List<Unit> UnitListPlayer {
        get
        {
            List<Unit> tmpList = new List<Unit>();
            foreach (KeyValuePair<string, Unit> unit in unitDictPlayer)
            {
                tmpList.Add(unit.Value);
            }
            return tmpList;
        }
    }

    public float EnergyCap
    {
        get
        {
            return teamDatas.energyCap;
        }
        set
        {
            teamDatas.energyCap = value;
            GameManager.Gm.uIRessourcesAmount.SetRessourcesUIMax(value);
        }
    }

    public float EnergyCur
    {
        get
        {
            return teamDatas.energyCur;
        }
        set
        {
            // Zero or below calls GameOver; a value above the cap is clamped, so setting 25 with a
            // cap of 20 stores 20.
            teamDatas.energyCur = value;
            if (teamDatas.energyCur <= 0)
            {                
                MasterManager.Mm.GameOver();
            }
            else if (teamDatas.energyCur > teamDatas.energyCap)
            {
                teamDatas.energyCur = teamDatas.energyCap;
            }
            // The alert check below compares the value passed in, not the clamped one; the card
            // and the sound are switched only when the card's active state changes, so repeated
            // sets do not replay the alert.
            GameManager.Gm.uIRessourcesAmount.SetRessourcesUICur(teamDatas.energyCur);

            //Alerts
            if(value < suppliesAlert)
            {
                if(!GameManager.Gm.uIAlertEnergy.activeSelf)
                {
                    //Affiche la carte
                    GameManager.Gm.uIAlertEnergy.SetActive(true);

                    //play alert
                    AudioManager.Am.PlayAlert((int)AudioManager.Alert.energy);
                }
            }
            else
            {
                if (GameManager.Gm.uIAlertEnergy.activeSelf)
                {
                    //Cache la carte
                    GameManager.Gm.uIAlertEnergy.SetActive(false);

                    //play alert
                    AudioManager.Am.StopAlert();
                }
            }
            
        }
    }

    /// <summary>
    /// Energy threshold below which the low-energy alert is shown.
    /// </summary>
    public int suppliesAlert = 10;

    public int CompanionSlots
    {
        get
        {
            return teamDatas.companionSlots;
        }
        set
        {
            teamDatas.companionSlots = value;
            CanvasManager.Can.UpdateTeamCardEmpty();
        }
    }

    public void InstantiateTeamUnits()
    {
        // Falls back to the first spawn point when no spawn point has a fromLevelID equal to the
        // level the team came from.
        Vector3 spawnPosition = GameManager.Gm.spawnCont.transform.GetChild(0).position;

        foreach (Transform spawnPoint in GameManager.Gm.spawnCont.transform)
        {
            if(spawnPoint.gameObject.GetComponent<SpawnPoint>().fromLevelID == SaveManager.Sm.saveGameData.previousLevel)
            {
                spawnPosition = spawnPoint.position;
                break;
            }
        }

        Tile tile = MapManager.Map.GetTileAt(spawnPosition.x, spawnPosition.z);
        // Asks the map for one tile per stored unit around the spawn tile; the camera starts on
        // the first of them.
        List<Tile> listSpawnTiles = MapManager.Map.GetNthTilesFromPoints(tile, teamDatas.unitDatasList.Count, true);

        CameraManager.Cam.InitLevelCamPostion(listSpawnTiles[0].transform);
        
        unitDictPlayer.Clear();
        foreach (UnitDatas unitDatas in teamDatas.unitDatasList)
        {
            // Each unit takes the first remaining tile, which is then removed, so units land on
            // separate tiles as long as the map returned enough of them.
            GameObject unit = Instantiate(GameManager.Gm.prefab_unit, listSpawnTiles[0].transform.position, Quaternion.identity);

            unit.transform.SetParent(GameObject.Find("UnitsCont").transform);

            Unit unitT = unit.GetComponent<Unit>();
            unitT.isOutOfLevel = false;
            unitT.unitDatas = unitDatas;
            // Wounds are reset to zero when the current level is level_K_111111 and are otherwise
            // taken from the stored data.
            unitT.Wounds = SaveManager.Sm.saveGameData.curLevelName == "level_K_111111"?0:unitDatas.wounds;
            unitDictPlayer.Add(unitT.unitDatas.unitId, unitT);

            listSpawnTiles.RemoveAt(0);
        }

        // Energy is raised to at least half the cap, rounded up: with a cap of 25 and 8 left, it
        // becomes ceil(12.5) = 13.
        if(EnergyCur < EnergyCap / 2)
        {
            EnergyCur = Mathf.Ceil(EnergyCap / 2);
        }

        GameManager.Gm.uIRessourcesAmount.SetRessourcesUIMax(EnergyCap);
        GameManager.Gm.uIRessourcesAmount.SetRessourcesUICur(EnergyCur);


        CanvasManager.Can.UpdateTeamCardEmpty();
    }

    #region ITEMS

    /// <summary>
    /// Node blueprints upgrade the node unit directly and flag its new skill; any other target adds
    /// a free plugin with no unit id to the collected list and makes the unit config button blink.
    /// </summary>
    public void ComputeBluePrint(ItemBlueprint blueprint)
    {
        if(blueprint.blueprintTarget == ItemBlueprint.BluePrintTarget.node)
        {
            unitDictPlayer[teamDatas.unitNodeId].NodeUpgrade(blueprint);
            unitDictPlayer[teamDatas.unitNodeId].blinkNewSkill = true;
        }
        else
        {
            PluginCollectedItem pluginItem = new PluginCollectedItem( blueprint.blueprintType, null );
            teamDatas.collectedPlugins.Add( pluginItem );

            CanvasManager.Can.btnUnitconfig.GetComponent<UIButtonHud>().SetBlink(true);
        }

        CanvasManager.Can.UpdateTeamCardPlugin(true);
    }

    public void PlugUnit(string unitId, ItemBlueprint.BlueprintType pluginType, int slotIndex = -1)
    {
        // With no slot given, picks the first empty slot of the two; if both are filled, slotIndex
        // stays -1 and is passed on as it is.
        if (slotIndex < 0)
        {
            if (unitDictPlayer[unitId].unitDatas.pluginsActive[0] == ItemBlueprint.BlueprintType.none)
            {
                slotIndex = 0;
            }
            else if (unitDictPlayer[unitId].unitDatas.pluginsActive[1] == ItemBlueprint.BlueprintType.none)
            {
                slotIndex = 1;
            }
        }
        // Marks the first free collected plugin of this type as owned by the unit; if none is
        // free, the unit is still upgraded below.
        foreach (PluginCollectedItem pluginItem in teamDatas.collectedPlugins)
        {
            if(pluginItem.unitId == null && pluginItem.type == pluginType)
            {
                pluginItem.unitId = unitId;
                break;
            }
        }
        

        unitDictPlayer[unitId].CompanionUpgrade(pluginType, slotIndex, true);

        UpdateTeamStatsDisplay();
        CanvasManager.Can.UpdateTeamCardPlugin(false);
    }

    public void UnplugUnit(string unitId, ItemBlueprint.BlueprintType pluginType, int slotIndex)
    {
        // Removes from the list the first collected plugin of this type held by the unit, so an
        // unplugged plugin does not go back to the free pool.
        foreach (PluginCollectedItem pluginItem in teamDatas.collectedPlugins)
        {
            if (pluginItem.unitId == unitId && pluginItem.type == pluginType)
            {
                teamDatas.collectedPlugins.Remove(pluginItem);
                break;
            }
        }

        unitDictPlayer[unitId].CompanionUpgrade(pluginType, slotIndex, false);


        UpdateTeamStatsDisplay();
        CanvasManager.Can.UpdateTeamCardPlugin(false);
    }

    public void RemoveAllUnitPlug(string unitId)
    {
        // Collects the indexes first and removes them from the highest down, so earlier removals
        // do not shift the indexes still waiting; matches at 1 and 3 remove 3, then 1.
        List<int> pluginToRemove = new List<int>();
        int index = 0;
        foreach (PluginCollectedItem pluginItem in teamDatas.collectedPlugins)
        {
            if (pluginItem.unitId == unitId)
                pluginToRemove.Add(index);
            index++;
        }
        for (int p = pluginToRemove.Count - 1; p >= 0; p--)
        {
            teamDatas.collectedPlugins.RemoveAt( pluginToRemove[p] );
        }
    }

    /// <summary>
    /// Unlike RemoveAllUnitPlug, keeps the plugins and frees them by clearing their unit id, so
    /// they show again as unassigned.
    /// </summary>
    public void RestorePluginFromUnit(string unitId)
    {
        foreach (PluginCollectedItem pluginItem in teamDatas.collectedPlugins)
        {
            if (pluginItem.unitId == unitId)
            {
                pluginItem.unitId = null;
            }
        }
        
        UpdateTeamStatsDisplay();
    }

    #endregion

    #region STATS UI

    /// <summary>
    /// Rebuilds the panel from scratch: the node first, then each other player unit, then empty
    /// cards for unused companion slots, so 3 slots with 1 companion add 2 empty cards. The node
    /// must be in unitDictPlayer under unitNodeId. Destroy takes effect at the end of the frame, so
    /// the old children are still there while the new ones are added.
    /// </summary>
    public void UpdateTeamStatsDisplay()
    {
        //CLEAR
        foreach (Transform child in teamStatsDisplayListCont.transform) { Destroy(child.gameObject); }
        
        //NODE
        GameObject playerStatsNode = Instantiate(playerStatsPrefab);
        playerStatsNode.transform.SetParent(teamStatsDisplayListCont.transform, false);
        playerStatsNode.GetComponent<UIUnitStatsGp>().UpdateStats( unitDictPlayer[ teamDatas.unitNodeId ] );

        //ALL UNITS
        int compUnitCount = 0;
        foreach (KeyValuePair<string, Unit> unit in unitDictPlayer)
        {
            if(unit.Key != teamDatas.unitNodeId)
            {
                GameObject playerStats = Instantiate(playerStatsPrefab);
                playerStats.transform.SetParent(teamStatsDisplayListCont.transform, false);
                playerStats.GetComponent<UIUnitStatsGp>().UpdateStats(unit.Value);
                compUnitCount++;
            }
        }
        if(compUnitCount < teamDatas.companionSlots)
        {
            for (int i = 0; i < teamDatas.companionSlots - compUnitCount; i++)
            {
                GameObject playerStats = Instantiate(playerStatsEmptyPrefab);
                playerStats.transform.SetParent(teamStatsDisplayListCont.transform, false);
            }
        }


        //COLLECTED PLUGINS
        //CLEAR
        foreach (Transform child in teamStatsDisplayPlugCont.transform) { Destroy(child.gameObject); }
        // Only plugins with no owning unit are listed, as cards that can be assigned.
        foreach (PluginCollectedItem pluginItem in teamDatas.collectedPlugins)
        {
            if (pluginItem.unitId == null)
            {
                GameObject pluginCont = Instantiate(unassignedPluginPrefab);
                pluginCont.transform.SetParent(teamStatsDisplayPlugCont.transform, false);
                pluginCont.GetComponent<UIPluginForAssignCont>().PluginItem = pluginItem;
            }
        }


        //RESSOURCES AMOUNT
        ressourcesDisplayCont.SetRessourcesUICur(teamDatas.energyCur);
        ressourcesDisplayCont.SetRessourcesUIMax(teamDatas.energyCap);
        
        
        ressourcesDisplayCont.SetCellsUICur(teamDatas.cells);
    }


    /// <summary>
    /// Number of collected plugins not assigned to any unit.
    /// </summary>
    public int GetAvailableCollectedItem()
    {
        int count = 0;
        foreach (PluginCollectedItem plugItem in teamDatas.collectedPlugins)
        {
            if(plugItem.unitId == null)
                count++;
        }
        return count;
    }

    #endregion


    #region UNIT
    /// <summary>
    /// Snapshot of the units to disband, because DisbandUnit removes entries from unitDictPlayer,
    /// and a dictionary cannot change while it is being enumerated.
    /// </summary>
    List<Unit> unitToDisdandList = new List<Unit>();

    /// <summary>
    /// Turns a team unit into a neutral errand: strips its plugins, removes it from unitDictPlayer
    /// and stores a clone of its data in the current level's saved units, so it stays in that
    /// level. followAndRelink chooses between a full update of unit relations and a plain refresh
    /// of actions and visibility.
    /// </summary>
    public void DisbandUnit( Unit unit, bool followAndRelink = true )
    {
        Debug.Log("DisbandUnit !! ");
        unit.DisplayDisbandEffect();
        unit.ClearAggroEffect();

        //Retire les plugs
        RemoveAllUnitPlug(unit.unitDatas.unitId);

        unit.unitDatas.unitType = Unit.UnitType.errand;
        unit.unitDatas.unitFaction = Unit.UnitFaction.neutral;

        unitDictPlayer.Remove(unit.unitDatas.unitId);
        SaveManager.Sm.curSavedLevel.levelUnits.Add(unit.unitDatas.Clone());

        unit.InitiateDownTime(2);
        unit.SetParam();
        
        CanvasManager.Can.RemoveTeamCard(unit.gameObject);

        //MAP STUFF
        if (followAndRelink)
            GameManager.Gm.UpdateUnitsRelations(false);
        else
            GameManager.Gm.UpdateActionAndVisibility();

        //SCAN CARD
        if (unit.scanCard == null)
        {
            // Creates the scan card on first use, so it exists before its status is set below.
            CanvasManager.Can.InitUnitScanCards(unit);
        }
        unit.scanCard.SetStatus();
        CanvasManager.Can.DisplayUnitScanCard(unit, true);
        DialogboxManager.Dm.AddMessageStack(new string[] { "306" });

        //Unselect if selected
        if (GameManager.Gm.selectedUnit == unit)
            GameManager.Gm.SelectNode();

        // Renumbers the remaining units after the removal.
        Tm.ResetUnitsNums();
    }

    public void DisbandAllLeftUnits()
    {
        unitToDisdandList.Clear();

        foreach (KeyValuePair<string, Unit> unit in unitDictPlayer)
        {
            // Units already out of the level stay in the team.
            if(!unit.Value.isOutOfLevel)
                unitToDisdandList.Add(unit.Value);
        }

        foreach (Unit unit in unitToDisdandList)
        {
            DisbandUnit(unit);
        }
    }

    /// <summary>
    /// Counts companions still in the level, leaving out the node and any unit marked out of level.
    /// </summary>
    public int CompanionRemaining()
    {
        int unitNum = 0;
        foreach (KeyValuePair<string, Unit> unit in unitDictPlayer)
        {
            if(!unit.Value.UnitIsNode && !unit.Value.isOutOfLevel)
            {
                unitNum++;
            }
        }
        return unitNum;
    }

    /// <summary>
    /// Turns the leak alert on if any stored unit has wounds and off otherwise; the check reads
    /// teamDatas, not the live units.
    /// </summary>
    public void TestIfAlertLeaking()
    {
        foreach (UnitDatas unit in teamDatas.unitDatasList)
        {
            if(unit.wounds > 0)
            {
                GameManager.Gm.uIRessourcesAmount.ActiveLeakAlert(true);

                return;
            }
        }
        GameManager.Gm.uIRessourcesAmount.ActiveLeakAlert(false);
    }

    #endregion ///END UNIT


    #region CONFIG DISPLAY
    public void DisplayConfigPanel(bool isOn)
    {
        if (isOn)
        {
            // Killing the running sequence first lets a show call interrupt a hide, and the other
            // way round, without two tweens fighting over the panel.
            displayPanelSeq.Kill();
            displayPanelSeq = DOTween.Sequence();
            // Jumps to scale 1.01 at once, then fades in, punches upward and settles to scale 1
            // together over 0.4 seconds; input is enabled only when the sequence finishes.
            displayPanelSeq.Append(configRectTransform.DOScale(1.01f, 0f));
            displayPanelSeq.Append(configCanvasGroup.DOFade(1f, 0.4f).SetEase(displayCurveAlpha));
            displayPanelSeq.Join(configRectTransform.DOPunchPosition(new Vector3(0, 20, 0), 0.4f, 10, 1f, false).SetEase(displayCurvePosition));
            displayPanelSeq.Join(configRectTransform.DOScale(1f, 0.4f).SetEase(Ease.InCubic));
            displayPanelSeq.OnComplete(() =>
            {
                configCanvasGroup.interactable = true;
                configCanvasGroup.blocksRaycasts = true;
            });
        }
        else
        {
            displayPanelSeq.Kill();
            displayPanelSeq = DOTween.Sequence();
            // Fades out and grows to 1.01 over 0.4 seconds; the panel keeps blocking input until
            // the fade ends.
            displayPanelSeq.Append(configCanvasGroup.DOFade(0f, 0.4f).SetEase(Ease.OutCubic));
            displayPanelSeq.Join(configRectTransform.DOScale(1.01f, 0.4f).SetEase(Ease.OutCubic));
            displayPanelSeq.OnComplete(() =>
            {
                configCanvasGroup.interactable = false;
                configCanvasGroup.blocksRaycasts = false;
            });
        }
    }
    #endregion

    
    /// <summary>
    /// Gives each player unit its index in UnitListPlayer order, starting at 0, as shown on its UI.
    /// </summary>
    public void ResetUnitsNums()
    {
        int index = 0;
        foreach (Unit unit in UnitListPlayer)
        {
            unit.unitUI.SetNum(index);
            index++;
        }
    }
}
