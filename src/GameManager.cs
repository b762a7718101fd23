/*
 * Runs one level as a single scene-wide instance. Init finds the scene containers, resets pause
 * and time scale, and creates empty registries. SetUp then places triggers and items on their map
 * tiles, sets up units, selects the node unit and computes the first team links, so Init must run
 * before SetUp. A player order goes from SelectTile or another caller into currentUnitAction, then
 * through ValidAction to ResolveAction, or into storedActions while paused; SetActivePause(false)
 * replays that queue. Every resolved action ends in UpdateUnitsRelations, which rebuilds team
 * links, visibility, defence modifiers and the selected unit's tile actions.
 */
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later instance destroys its own GameObject, so Gm always returns
    /// the first one.
    /// </summary>
    private static GameManager _gm;
    /// <summary>
    /// While true, ValidAction queues orders in storedActions instead of resolving them.
    /// </summary>
    public bool gameIsPaused;
    public bool gameHasMessageOn;
    public Unit selectedUnit;
    /// <summary>
    /// Keyed by itemDatas.itemId and filled by SetUpItems and DecoyDrop; Dictionary.Add throws on a
    /// repeated key, so item ids must be unique.
    /// </summary>
    public Dictionary<string, Item> itemList;
    public Dictionary<string, GameObject> triggerList;
    public GameObject unitsCont;
    public GameObject itemsCont;
    public GameObject triggerCont;
    public GameObject fxCont;
    public GameObject spawnCont;
    public GameObject warpZone;
    public CompanionsStasis companionsStasis;

    [SerializeField] private CanvasGroup pauseActiveAlert;
    [SerializeField] private Tweener pauseActiveAlertTweener;

    public UnitAction currentUnitAction;
    public UIRessourcesAmount uIRessourcesAmount;
    public GameObject uIAlertEnergy;

    /// <summary>
    /// ValidAction removes an actor's earlier entry before adding a new one, so each actor has at
    /// most one pending order; entries are resolved in insertion order.
    /// </summary>
    private List<UnitAction> storedActions = new List<UnitAction>(); // liste d'actions stockées (pour pause de l'action)
    /// <summary>
    /// Tiles whose reachable highlight is on now; UpdateReachabledTiles compares them with
    /// newReachabledTiles.
    /// </summary>
    public List<Tile> curReachabledTiles = new List<Tile>();
    /// <summary>
    /// Filled by callers between calls to UpdateReachabledTiles, which empties it after applying
    /// it.
    /// </summary>
    public List<Tile> newReachabledTiles = new List<Tile>();

    public Dictionary<Unit, Tile> occupiedTiles = new Dictionary<Unit, Tile>();
    public Dictionary<Unit, Tile> occupiedTilesVirtual = new Dictionary<Unit, Tile>();

    [SerializeField] private List<Unit> selectUnitPlayerList = new List<Unit>();
    [SerializeField] private List<Unit> updateTeamLinksUnitsListOk = new List<Unit>();
    [SerializeField] private List<Unit> updateTeamLinksUnitsListRemaining = new List<Unit>();

    private float updateTeamLinksDist;
    private float updateTeamLinksDistTemp;
    private Tile updateTeamLinksTargetTile;
    private Unit updateTeamLinksUnitRef;
    private Tile updateTeamLinksClosestVisitedTile;
    private Tile updateTeamLinksNewClosestVisitedTile;
    private List<Tile> updateTeamLinksMovePathTmp = new List<Tile>();
    private List<Tile> updateTeamLinksMovePath = new List<Tile>();
    private List<Tile> updateTeamLinksMovePathOut = new List<Tile>();
    private List<Tile> updateTeamLinksVisitedTile = new List<Tile>();
    private List<Tile> updateTeamLinksUnvistedTile = new List<Tile>();
    private int updateTeamLinksLastPathCount;

    public static GameManager Gm
    {
        get { return _gm; }
    }

    #region prefabs

    [Header("Prefabs")]
    [SerializeField] private GameObject pfLaserShot001;
    public GameObject prefab_unit;
    [SerializeField] private GameObject prefabItemDecoy;

    #endregion prefabs

    /// <summary>
    /// Subscribes only while enabled; OnDisable removes the same handlers so a disabled or
    /// destroyed instance stops receiving events.
    /// </summary>
    private void OnEnable()
    {
        EventManager.OnAbordAction += AbordAction;
        EventManager.OnSelectUnit += SelectUnit;
    }

    private void OnDisable()
    {
        EventManager.OnAbordAction -= AbordAction;
        EventManager.OnSelectUnit -= SelectUnit;
    }

    void Awake()
    {
        //Check if instance already exists
        if (_gm != null && _gm != this)
        {
            Destroy(gameObject);
            return;
        }

        _gm = this;
    }

    public void Init()
    {
        // Camera and audio are reset first, so a level starts with ambiance 0 and no loops left
        // over from a previous level.
        CameraManager.Cam.ResetCamAxis();

        AudioManager.Am.StopAllLoops();
        AudioManager.Am.PlayAmbiance(0);

        // GameObject.Find returns null when no object has the name; SetUp iterates triggerCont and
        // itemsCont, so both must exist in the scene.
        unitsCont = GameObject.Find("UnitsCont");
        itemsCont = GameObject.Find("ItemsCont");
        triggerCont = GameObject.Find("TriggerCont");
        fxCont = GameObject.Find("FxCont");
        spawnCont = GameObject.Find("SpawnCont");
        warpZone = GameObject.Find("WarpZone");

        gameIsPaused = false;
        gameHasMessageOn = false;
        // Restores normal time flow in case an earlier screen changed it; gameIsPaused alone does
        // not touch timeScale.
        Time.timeScale = 1;

        // New dictionaries replace the old ones, so triggers, items and units from a previous
        // level are not kept.
        triggerList = new Dictionary<string, GameObject>();
        itemList = new Dictionary<string, Item>();
        UnitsManager.Um.unitListGlobal = new Dictionary<string, Unit>();
    }

    public void SetUp()
    {
        // Scan cards are cleared before SetUpItems creates one per item.
        CanvasManager.Can.ClearScanCards();
        SetUpTrigger();
        SetUpItems();
        UnitsManager.Um.SetUpUnits();
        // The node unit is selected before UpdateUnitsRelations, because StoreAllTileActions reads
        // selectedUnit and needs a unit in it.
        EventManager.SelectUnit(TeamManager.Tm.unitDictPlayer[TeamManager.Tm.teamDatas.unitNodeId]);

        // setup base buff
        UpdateUnitsRelations(false);
        // unitListGlobal must hold the key "unit_node" by this point, or the lookup throws.
        CameraManager.Cam.SetExternalTarget(UnitsManager.Um.unitListGlobal["unit_node"].transform.position);
        // Invoke calls the method by its name string after 2 seconds, so renaming FadeSceneOn
        // would stop the call without a compile error.
        Invoke("FadeSceneOn", 2f);

        if (SaveManager.Sm.IsFisrtLaunch() && !RootManager.Rm.debugStartMode)
        {
            DisplayInitialMessage();
        }
        else
        {
            CanvasManager.Can.FadeHud(false);
        }

        if (RootManager.Rm.debugStartMode)
        {
            // Each debug upgrade is granted only while its counter is still zero, so a repeated
            // SetUp does not stack them.
            if (TeamManager.Tm.teamDatas.nodeUpgradeConvert == 0)
            {
                TeamManager.Tm.CompanionSlots += 1;
                TeamManager.Tm.teamDatas.nodeUpgradeConvert += 1;
            }

            if (TeamManager.Tm.teamDatas.nodeUpgradeMoveTile == 0)
            {
                TeamManager.Tm.teamDatas.nodeUpgradeMoveTile += 1;
            }
        }
    }

    private void FadeSceneOn()
    {
        CanvasManager.Can.FadeScreen(0, 0);
        CanvasManager.Can.SetCardActive();
    }

    private void DisplayInitialMessage()
    {
        // These ids are message keys handed to DialogboxManager, which shows them as a stack.
        DialogboxManager.Dm.AddMessageStack(new[] { "001", "002", "003", "005", "006" });
    }

    private void SetUpTrigger()
    {
        GameObject curTrigger;
        EventTrigger curEvt;

        foreach (Transform trigger in triggerCont.transform)
        {
            curTrigger = trigger.gameObject;
            curEvt = curTrigger.GetComponent<EventTrigger>();
            // The instance id makes each trigger key distinct within the session.
            curEvt.itemId = "item_" + curTrigger.GetInstanceID();
            // The tile is looked up from the trigger's x and z world position, so a trigger must
            // sit over a map tile.
            curEvt.tile = MapManager.Map.GetTileAt(curTrigger.transform.position.x, curTrigger.transform.position.z);
            curEvt.tile.GetComponent<Tile>().AddTrigger(curEvt.itemId);
        }
    }

    private void SetUpItems()
    {
        Item curItem;

        foreach (Transform item in itemsCont.transform)
        {
            curItem = item.gameObject.GetComponent<Item>();
            // The item's tile registration and its dictionary entry share the same itemId.
            itemList.Add(curItem.itemDatas.itemId, curItem);
            curItem.tile = MapManager.Map.GetTileAt(item.position.x, item.position.z);
            curItem.tile.AddItem(curItem.itemDatas.itemId);

            // Always-visible items force the neighbouring tiles visible as well.
            if (curItem.isAlwaysVisible)
            {
                curItem.tile.isAlwaysVisible = isActiveAndEnabled;

                foreach (Tile tile in curItem.tile.neighbours)
                {
                    tile.isAlwaysVisible = true;
                }
            }

            // Energy and entropy sources run CheckPath only after they are registered on their
            // tile.
            if (curItem.itemDatas.itemType == ItemDatas.ItemType.energysource) item.GetComponent<ItemEnergySource>().CheckPath();
            if (curItem.itemDatas.itemType == ItemDatas.ItemType.entropysource) item.GetComponent<ItemEntropySource>().CheckPath();
            CanvasManager.Can.InitItemScanCards(curItem);
            // isLive is set last, after tile registration and the scan card.
            curItem.isLive = true;
        }
    }

    /// <summary>
    /// Flood-fill over the player team that answers which units would lose contact if testedUnit
    /// stood on testedTile. Node units are linked from the start. Any other unit joins when
    /// GetTilesDistance, using that unit's ViewDistance, gives a positive result toward any linked
    /// unit's tile. Wherever testedUnit shows up on either side of the test, testedTile stands in
    /// for its real tile.
    /// </summary>
    public List<Unit> TestTeamLinks(Unit testedUnit, Tile testedTile)
    {
        List<Unit> unlinkedUnits = new List<Unit>();
        List<Unit> linkedUnits = new List<Unit>();

        Tile curTileA;
        Tile curTileB;

        foreach (Unit unit in TeamManager.Tm.UnitListPlayer)
        {
            if (!unit.isOutOfLevel)
            {
                if (unit.unitDatas.unitType == Unit.UnitType.node)
                {
                    linkedUnits.Add(unit);
                }
                else
                {
                    unlinkedUnits.Add(unit);
                }
            }
        }

        // Passes repeat until one pass links nothing. After RemoveAt, the next unit shifts into
        // index i and is skipped by i++, but the extra pass checks it again.
        bool unitIsLinked = true;

        // Example: node N, unit A in range of N, unit B in range only of A. A is linked first, B
        // on a later pass against [N, A], and the next pass adds nothing, so the method returns an
        // empty list.
        while (unitIsLinked)
        {
            unitIsLinked = false;
            for (int i = 0; i < unlinkedUnits.Count(); i++)
            {
                curTileA = unlinkedUnits[i].Tile;

                for (int j = 0; j < linkedUnits.Count(); j++)
                {
                    curTileB = linkedUnits[j].Tile;

                    if (unlinkedUnits[i].unitDatas.unitId == testedUnit.unitDatas.unitId)
                    {
                        curTileA = testedTile;
                    }
                    else if (linkedUnits[j].unitDatas.unitId == testedUnit.unitDatas.unitId)
                    {
                        curTileB = testedTile;
                    }

                    if (MapManager.Map.GetTilesDistance(curTileA, unlinkedUnits[i].ViewDistance, curTileB, false) > 0)
                    {
                        unitIsLinked = true;
                        linkedUnits.Add(unlinkedUnits[i]);
                        unlinkedUnits.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        return unlinkedUnits;
    }

    public void UpdateUnitsRelations(bool companionFollowNode = false)
    {
        // Links go first because UpdateTeamLinks can move or disband units; visibility and actions
        // are then computed from the new positions.
        UpdateTeamLinks(companionFollowNode);
        UpdateActionAndVisibility();
    }

    public void UpdateActionAndVisibility()
    {
        MapManager.Map.DisplayVisibleRadius();
        // Defence factors run before the action refresh, so StoreAllTileActions sees the updated
        // DefenseModifier values.
        CheckDefenseFactors();
        StoreAllTileActions();
    }

    /// <summary>
    /// Rebuilds every player unit's link target in three phases. Phase 1 links units in range of an
    /// already linked unit. Phase 2 moves the rest one tile toward one. Phase 3 disbands whatever
    /// remains. companionFollowNode lets sticky-AI units follow a moving node.
    /// </summary>
    public void UpdateTeamLinks(bool companionFollowNode = false)
    {
        // With fewer than two player units only the node can exist, so there is nothing to link.
        if (TeamManager.Tm.unitDictPlayer.Count < 2)
        {
            return;
        }

        List<Unit> unitsListOk = new List<Unit>();
        List<Unit> unitsListOkTmp = new List<Unit>();
        List<Unit> unitsListRemaining = new List<Unit>(TeamManager.Tm.unitDictPlayer.Values.ToList());
        List<Unit> unitsListRemainingOrdered = new List<Unit>();
        
        // Iterating backwards keeps indices valid while removing: out-of-level units are dropped,
        // nodes seed the linked list, and others get their path length to the node.
        for(int i = unitsListRemaining.Count - 1; i >= 0; i--)
        {
            Unit unit = unitsListRemaining[i];
            
            if (unit.isOutOfLevel)
            {
                unitsListRemaining.Remove(unit);
            }
            else if (unit.UnitIsNode)
            {
                unitsListOk.Add(unit);
                unitsListRemaining.RemoveAt(i);
            }
            else
            {
                unit.distToNode = MapManager.Map.GetAbsPathTo(unit.Tile, TeamManager.Tm.unitDictPlayer[TeamManager.Tm.teamDatas.unitNodeId].Tile).Count;
            }
        }

        // order units by distance to node
        float curDist;
        Unit curUnitChosen;

        // Selection sort by distToNode, ascending. The initial infinity with <= makes sure some
        // unit is chosen on every pass, so the loop ends; on a tie the last one in list order
        // wins.
        while (unitsListRemaining.Count > 0)
        {
            curUnitChosen = null;
            curDist = float.PositiveInfinity;

            foreach (Unit unit in unitsListRemaining)
            {
                if (unit.distToNode <= curDist)
                {
                    curUnitChosen = unit;
                    curDist = unit.distToNode;
                }
            }

            if (curUnitChosen != null)
            {
                unitsListRemaining.Remove(curUnitChosen);
                unitsListRemainingOrdered.Add(curUnitChosen);
            }
        }

        bool canStillLink = true;
        float moveDelay = 0;

        // Stops at the first unit that cannot link, even if units farther from the node could.
        while (canStillLink && unitsListRemainingOrdered.Count > 0)
        {
            canStillLink = false;

            Unit curLinkedUnit = unitsListRemainingOrdered[0];
            unitsListOkTmp.Clear();
            curDist = float.PositiveInfinity;
            int linkToNodeTmp = 1000;

            // search for the closest linked unit, preferring the one closer to node
            foreach (Unit ok in unitsListOk)
            {
                int pathCountTiles = MapManager.Map.GetAbsPathTo(curLinkedUnit.Tile, ok.Tile).Count;

                if(pathCountTiles < curDist)
                {
                    curDist = pathCountTiles;
                    curLinkedUnit.distanceToClosest = pathCountTiles;
                    curLinkedUnit.closestUnit = ok;
                    linkToNodeTmp = ok.linkToNode;
                }
                else if(pathCountTiles == curDist && ok.linkToNode <= linkToNodeTmp)
                {
                    curDist = pathCountTiles;
                    curLinkedUnit.distanceToClosest = pathCountTiles;
                    curLinkedUnit.closestUnit = ok;
                    linkToNodeTmp = ok.linkToNode;
                }
            }

            // Sticky-AI units, team-wide or per unit, never link here; they are handled in the
            // movement phase.
            if (!TeamManager.Tm.teamDatas.stickyGroupAi && !curLinkedUnit.StickyAi)
            {
                if (curLinkedUnit.distanceToClosest <= curLinkedUnit.ViewDistance)
                {
                    canStillLink = true;
                }
            }

            if (canStillLink)
            {
                curLinkedUnit.unitDatas.linkTarget = curLinkedUnit.closestUnit.gameObject;
                // linkToNode counts hops back to the node along the chain of link targets.
                curLinkedUnit.linkToNode = curLinkedUnit.closestUnit.linkToNode + 1;
                unitsListOk.Add(curLinkedUnit);
                unitsListRemainingOrdered.RemoveAt(0);
            }
        }

        // move the remaining units toward the linked units they can reach
        canStillLink = true;

        while (canStillLink && unitsListRemainingOrdered.Count > 0)
        {
            canStillLink = false;

            Unit curLinkedUnit = unitsListRemainingOrdered[0];
            unitsListOkTmp.Clear();
            curDist = float.PositiveInfinity;
            int linkToNodeTmp = 1000;

            // search for the closest linked unit, preferring the one closer to node
            foreach (Unit ok in unitsListOk)
            {
                int pathCountTiles = MapManager.Map.GetAbsPathTo(curLinkedUnit.Tile, ok.Tile).Count;

                if (pathCountTiles < curDist)
                {
                    curDist = pathCountTiles;
                    curLinkedUnit.distanceToClosest = pathCountTiles;
                    curLinkedUnit.closestUnit = ok;
                    linkToNodeTmp = ok.linkToNode;
                }
                else if (pathCountTiles == curDist && ok.linkToNode <= linkToNodeTmp)
                {
                    curDist = pathCountTiles;
                    curLinkedUnit.distanceToClosest = pathCountTiles;
                    curLinkedUnit.closestUnit = ok;
                    linkToNodeTmp = ok.linkToNode;
                }
            }

            // set up moveTile path between remaining units and linkedUnits
            Tile testMove = MapManager.Map.GetTileOnPath(curLinkedUnit, curLinkedUnit.Tile, curLinkedUnit.closestUnit.Tile, companionFollowNode && (TeamManager.Tm.teamDatas.stickyGroupAi || curLinkedUnit.StickyAi));

            // A non-null tile counts as a link even when it is the unit's own tile; only null ends
            // this phase.
            if (testMove != null)
            {
                if (testMove != curLinkedUnit.Tile)
                {
                    // Delays add up, so units set off in turn. Example: the first mover waits 0.1
                    // to 0.3 s and the second 0.2 to 0.6 s.
                    moveDelay += Random.Range(0.1f, 0.3f);
                    curLinkedUnit.unitMovement.MoveUnitTo(testMove, moveDelay);
                }

                canStillLink = true;
            }
                        
            if (canStillLink)
            {
                curLinkedUnit.unitDatas.linkTarget = curLinkedUnit.closestUnit.gameObject;
                curLinkedUnit.linkToNode = curLinkedUnit.closestUnit.linkToNode + 1;
                unitsListOk.Add(curLinkedUnit);
                unitsListRemainingOrdered.RemoveAt(0);
            }
        }

        // Units that could neither link nor move are disbanded with false as the second argument;
        // ResolveAction passes true for explicit disbands.
        for (int i = 0; i < unitsListRemainingOrdered.Count; i++)
        {
            if (!unitsListRemainingOrdered[i].isOutOfLevel)
            {
                TeamManager.Tm.DisbandUnit(unitsListRemainingOrdered[i], false);
            }
        }
    }

    /// <summary>
    /// Clears disband and link-ray alerts on every in-level non-node unit; SelectTile calls it
    /// before a Move order is validated.
    /// </summary>
    public void ClearAlertTeamLinks()
    {
        foreach (KeyValuePair<string, Unit> kV in TeamManager.Tm.unitDictPlayer)
        {
            if (!kV.Value.isOutOfLevel && kV.Value.unitDatas.unitType != Unit.UnitType.node)
            {
                kV.Value.unitConvert.ClearAlertDisbandUnit();
                kV.Value.unitLinkRay.ToggleAlert(false);
            }
        }
    }

    /// <summary>
    /// Each player unit gets a defence bonus from nearby player units. Units one tile away add
    /// Ceil(DefenseStrengthBase / 3), and units two tiles away add Ceil(DefenseStrengthBase / 6).
    /// Example: a neighbour with base 4 adds 2, and the same unit two tiles away adds 1.
    /// </summary>
    private void CheckDefenseFactors()
    {
        float depthFactor = 3;
        List<Tile> curTileListDone = new List<Tile>();
        List<Tile> curTileListNext = new List<Tile>();

        foreach (KeyValuePair<string, Unit> kP in UnitsManager.Um.unitListGlobal)
        {
            if (kP.Value.unitDatas.unitFaction == Unit.UnitFaction.player)
            {
                curTileListDone.Clear();
                curTileListNext.Clear();
                float defenceFactor = 0;

                foreach (Tile tile in kP.Value.Tile.neighbours)
                {
                    // The done list keeps a tile from counting twice, even if it shows up again in
                    // a neighbour list.
                    if (!curTileListDone.Contains(tile))
                    {
                        curTileListDone.Add(tile);
                        defenceFactor += AddDefenseFactors(kP.Value, tile, depthFactor);
                    }
                }

                curTileListNext = new List<Tile>(curTileListDone);
                // Adding the unit's own tile after the first ring keeps it out of the second ring.
                curTileListDone.Add(kP.Value.Tile);

                foreach (Tile tile in curTileListNext)
                {
                    foreach (Tile nextTile in tile.neighbours)
                    {
                        if (!curTileListDone.Contains(nextTile))
                        {
                            curTileListDone.Add(nextTile);
                            defenceFactor += AddDefenseFactors(kP.Value, nextTile, depthFactor * 2);
                        }
                    }
                }

                // UpdateAggroEffect runs right after the modifier changes, so the visual matches
                // the new value.
                kP.Value.DefenseModifier = defenceFactor;
                kP.Value.UpdateAggroEffect();
            }
        }
    }

    private float AddDefenseFactors(Unit unit, Tile tile, float depthFactor)
    {
        float factor = 0;

        // A null UnitId means an empty tile. A non-null id must be a key in unitListGlobal.
        if(tile.UnitId != null)
        {
            if(UnitsManager.Um.unitListGlobal[tile.UnitId].unitDatas.unitFaction == Unit.UnitFaction.player && UnitsManager.Um.unitListGlobal[tile.UnitId].unitDatas.unitFaction == unit.unitDatas.unitFaction)
            {
                // Only player units on the same faction as the measured unit count; enemy
                // neighbours add nothing.
                factor += Mathf.Ceil(UnitsManager.Um.unitListGlobal[tile.UnitId].DefenseStrengthBase / depthFactor);
            }      
        }

        return factor;
    }

    /// <summary>
    /// Needs a non-null currentUnitAction. Only Move orders resolve at once; other types keep the
    /// target until ValidAction is called elsewhere.
    /// </summary>
    public void SelectTile(Tile tile)
    {
        currentUnitAction.tileTarget = tile;

        if (currentUnitAction.actionType == UnitAction.ActionType.Move)
        {
            ClearAlertTeamLinks();
            ValidAction();
        }
    }

    public void SelectUnit(Unit unit)
    {
        // The select sound plays only when switching away from a different unit.
        if (selectedUnit != null && selectedUnit != unit)
        {
            AudioManager.Am.PlayUnitSel();
        }

        selectedUnit = unit;
        CameraManager.Cam.SetExternalTarget(selectedUnit.transform.position);

        if (currentUnitAction != null)
        {
            // Changing unit drops any half-built order, and tile actions are then recomputed for
            // the new unit.
            ResetAction();
        }

        StoreAllTileActions();
    }

    /// <summary>
    /// Cycles through player units in dictionary value order and wraps to the first after the last.
    /// If selectedUnit is not in the list, the index stays -1, so index 0 is chosen.
    /// </summary>
    public void SelectNextUnit()
    {
        selectUnitPlayerList.Clear();
        selectUnitPlayerList = TeamManager.Tm.unitDictPlayer.Values.ToList();
        Unit unitToSelect = null;
        if (selectedUnit == null)
        {
            unitToSelect = selectUnitPlayerList[0];
        }
        else
        {
            int unitIndex = -1;
            foreach (Unit unitListed in selectUnitPlayerList)
            {
                if (unitListed == selectedUnit)
                {
                    unitIndex = selectUnitPlayerList.IndexOf(unitListed);
                    break;
                }
            }

            if (unitIndex == selectUnitPlayerList.Count - 1)
            {
                unitToSelect = selectUnitPlayerList[0];
            }
            else
            {
                unitToSelect = selectUnitPlayerList[unitIndex + 1];
            }
        }

        // An out-of-level unit is made the current selection only to step past it; the recursive
        // call then moves on to the one after, with a select sound for each skip.
        if (unitToSelect.isOutOfLevel)
        {
            AudioManager.Am.PlayUnitSel();
            selectedUnit = unitToSelect;
            SelectNextUnit();
        }
        else
        {
            EventManager.SelectUnit(unitToSelect);
        }
    }

    public void SelectNode()
    {
        EventManager.SelectUnit(TeamManager.Tm.unitDictPlayer[TeamManager.Tm.teamDatas.unitNodeId]);
    }

    /// <summary>
    /// Uses the same order as SelectNextUnit. An index past the end, or an out-of-level unit, is
    /// ignored.
    /// </summary>
    public void SelectUnitByNum(int numIndex)
    {
        selectUnitPlayerList.Clear();
        selectUnitPlayerList = TeamManager.Tm.unitDictPlayer.Values.ToList();
        if (selectUnitPlayerList.Count > numIndex && !selectUnitPlayerList[numIndex].isOutOfLevel)
            EventManager.SelectUnit(selectUnitPlayerList[numIndex]);
    }

    public void SetActivePause(bool pause)
    {
        gameIsPaused = pause;

        // Pausing fades the alert in after a 0.3 s delay; resuming fades it out at once and then
        // resolves queued orders. The running tween is killed first so two fades never fight.
        if (gameIsPaused)
        {
            pauseActiveAlertTweener.Kill();
            pauseActiveAlertTweener = pauseActiveAlert.DOFade(1, 0.3f).SetEase(Ease.OutCubic).SetDelay(0.3f);
        }
        else
        {
            pauseActiveAlertTweener.Kill();
            pauseActiveAlertTweener = pauseActiveAlert.DOFade(0, 0.3f).SetEase(Ease.OutCubic);
            UnpileStoredActions();
        }
    }

    public void StoreAllTileActions()
    {
        // Needs a selected unit; it rebuilds that unit's in-range tile actions and resets the
        // hover action menu.
        selectedUnit.unitAI.AllTileActionInRange();
        CanvasManager.Can.overActionMenu.ResetMenu();
    }

    private void DeletePreviousAction(Unit unit)
    {
        for (int i = 0; i < storedActions.Count; i++)
        {
            if (storedActions[i].actor == unit)
            {
                storedActions.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Any queued action of the same actor is dropped first, so the new order supersedes it. While
    /// paused the action is queued instead of resolved.
    /// </summary>
    public void ValidAction()
    {
        DeletePreviousAction(currentUnitAction.actor);
        if (gameIsPaused) storedActions.Add(currentUnitAction);
        else ResolveAction(currentUnitAction);
        ResetAction();        
    }

    /// <summary>
    /// Applies one order immediately. Orders aimed at a unit look up curTile.UnitId in
    /// unitListGlobal, so the target tile must hold a unit. Every branch except Move starts a
    /// downtime: Attack uses the ATTACK delay and the others use NONE.
    /// </summary>
    private void ResolveAction(UnitAction unitAction)
    {
        Unit unit = unitAction.actor;
        Tile curTile = unitAction.tileTarget;
        bool followUpdate = false;
        unit.actionActive = true;

        switch (unitAction.actionType)
        {           
            case UnitAction.ActionType.Move:
                // Only a moving node sets followUpdate, which becomes companionFollowNode so
                // sticky companions step after it.
                if (unit.UnitIsNode)
                {
                    followUpdate = true;
                }

                unit.unitMovement.MoveUnitTo(unitAction.tileTarget);
                break;

            case UnitAction.ActionType.Movetile:
                if (unit.UnitIsNode)
                {
                    followUpdate = true;
                }
                unit.unitMovement.faceAction(unitAction.tileTarget);
                // value must parse as a float; float.Parse throws otherwise and uses the current
                // culture's number format.
                curTile.SetStepLevel(float.Parse(unitAction.value));
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.Convert:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                UnitsManager.Um.unitListGlobal[curTile.UnitId].unitConvert.ConvertUnit();
                DialogboxManager.Dm.AddMessageStack(new[] { "303", "115"});
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.Disband:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                TeamManager.Tm.DisbandUnit(UnitsManager.Um.unitListGlobal[curTile.UnitId], true);
                DialogboxManager.Dm.AddMessageStack(new[] { "310"});
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.Attack:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                ResolveAttack(unitAction.actor, UnitsManager.Um.unitListGlobal[curTile.UnitId]);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.ATTACK]);
                break;

            case UnitAction.ActionType.Repair:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                UnitsManager.Um.unitListGlobal[curTile.UnitId].HealUnit(unit.HealStrength);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.Hack:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                // Freeze amount is HackStrength times 10; for example, strength 3 gives 30.
                UnitsManager.Um.unitListGlobal[curTile.UnitId].FreezeUnit(unitAction.actor.HackStrength * 10);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.Swaptile:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                SwapTile(unitAction.tileTarget);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.Flatten:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                FlattenTile(unitAction.tileTarget);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.Decoy:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                DecoyDrop(unitAction.tileTarget, unitAction.actor);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.Respawn:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                RespawnCall(unitAction.tileTarget);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.FollowAll:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                FollowNode(true);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.UnfollowAll:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                FollowNode(false);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.Follow:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                FollowNode(true, unitAction.actor);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;

            case UnitAction.ActionType.Unfollow:
                unit.unitMovement.faceAction(unitAction.tileTarget);
                FollowNode(false, unitAction.actor);
                unit.InitiateDownTime(unit.unitAI.actionDelayValue[UnitAI.ActionDelayType.NONE]);
                break;
        }

        // Energy is charged for every action type except Move and Respawn, and only for player
        // units.
        if (unitAction.actionType != UnitAction.ActionType.Move &&
            unitAction.actionType != UnitAction.ActionType.Respawn &&
            unit.unitDatas.unitFaction == Unit.UnitFaction.player)
        {
            unit.ConsumeEnergy(unitAction.actionType);
        }

        // Each resolved order rebuilds links, visibility and actions, so a replayed queue does
        // this once per order.
        UpdateUnitsRelations(followUpdate);
    }

    private void UnpileStoredActions()
    {
        // Orders resolve in the order they were queued; the list is cleared only after the loop,
        // because changing it during foreach would throw.
        foreach (UnitAction storedAction in storedActions)
        {
            ResolveAction(storedAction);
        }

        storedActions.Clear();
    }

    /// <summary>
    /// Sets StickyAi, which UpdateTeamLinks reads. With target null every non-node player unit
    /// changes; otherwise only that unit. Node units never change.
    /// </summary>
    public void FollowNode(bool follow, Unit target = null)
    {
        foreach (Unit unit in TeamManager.Tm.UnitListPlayer)
        {
            if (!unit.UnitIsNode)
            {
                if (target == unit || target == null)
                {
                    unit.StickyAi = follow;
                }
            }
        }
    }

    public bool TestRessourcesEnergy(Unit unit, UnitAction.ActionType actionType)
    {
        // Strictly less than: cost 5 with energy 5 returns false.
        return unit.energyCost[actionType] < TeamManager.Tm.EnergyCur;
    }

    public void ResolveAttack(Unit attacker, Unit defender)
    {
        Vector3 attackPos = attacker.unitMesh.firePoint.position;
        Vector3 defensePos = defender.unitMesh.impactPoint.position;
        Vector3 heading = defensePos - attackPos;
        // The bool passed to Fire is true when the shot does not beat the defence.
        Instantiate(pfLaserShot001, heading / 2, Quaternion.LookRotation(heading.normalized)).GetComponent<Shot001>().Fire(attackPos, defensePos, (attacker.AttackStrength <= defender.DefenseStrength));

        // Damage is exactly 1 and needs attack strictly above defence; 3 against 3 does nothing.
        if (attacker.AttackStrength > defender.DefenseStrength)
        {
            defender.HurtUnit(1);
            DialogboxManager.Dm.AddMessageStack(new[] { "302" });
        }
    }

    public void ResolveDisrupt(Unit attacker, Unit defender)
    {
        Vector3 attackPos = attacker.unitMesh.firePoint.position;
        Vector3 defensePos = defender.unitMesh.impactPoint.position;
        Vector3 heading = defensePos - attackPos;
        // The shot is always flagged true here, whatever the outcome.
        Instantiate(pfLaserShot001, heading / 2, Quaternion.LookRotation(heading.normalized)).GetComponent<Shot001>().Fire(attackPos, defensePos, true);

        // Disbands the defender outright when DisruptStrength is strictly greater than
        // DefenseStrength.
        if (attacker.DisruptStrength > defender.DefenseStrength)
        {
            TeamManager.Tm.DisbandUnit(defender, true);
            DialogboxManager.Dm.AddMessageStack(new[] { "310" });
        }
    }

    private void SwapTile(Tile tile)
    {
        // Toggles BLUE and WHITE; any other type becomes BLUE.
        if (tile.tileDatas.tileType == Tile.TileType.BLUE)
        {
            tile.SwapTileType(Tile.TileType.WHITE);
        }
        else
        {
            tile.SwapTileType(Tile.TileType.BLUE);
        }
    }

    /// <summary>
    /// Only BLUE neighbours change; the target tile and other types stay as they are. Example: Y
    /// 1.5 and tileStep 0.5 set each blue neighbour to step level 3.
    /// </summary>
    public void FlattenTile(Tile tile)
    {
        foreach (Tile curtile in tile.neighbours)
        {
            if (curtile.tileDatas.tileType == Tile.TileType.BLUE)
            {
                curtile.SetStepLevel(tile.tileDatas.Y / MapManager.Map.tileStep, true);
            }
        }
    }

    private void DecoyDrop(Tile tile, Unit actor)
    {
        GameObject itemObj = Instantiate(prefabItemDecoy,
                                         tile.transform.position,
                                         Quaternion.identity,
                                         itemsCont.transform);

        Item item = itemObj.GetComponent<Item>();

        // The id comes from the tile id, so it is unique per tile and itemList.Add needs no other
        // id source.
        item.itemDatas.itemId = "decoy" + tile.tileDatas.tileId;
        itemList.Add(item.itemDatas.itemId, item);
        item.tile = tile;
        item.tile.AddItem(item.itemDatas.itemId);
        item.isLive = true;
        // The value passed to Setup grows with TechStrength; strength 2 gives 10 + 30 = 40.
        itemObj.GetComponent<ItemDecoy>().Setup(10 + actor.TechStrength * 15);
    }

    /// <summary>
    /// Logs and does nothing unless the tile holds a respawn terminal item; otherwise it uses one
    /// cell of that terminal.
    /// </summary>
    private void RespawnCall(Tile tile)
    {
        Item item = tile.GetTileItem();

        if (item == null)
        {
            Debug.Log("RespawnCall Error : tile item null");
        }
        else
        {
            if (item.itemDatas.itemType == ItemDatas.ItemType.respawnTerminal)
            {
                item.GetComponent<ItemRespawnTerminal>().UseCell();
            }
            else
            {
                Debug.Log("RespawnCall Error : tile item not typeof respawnTerminal");
            }
        }
    }

    /// <summary>
    /// Clears the order being built and also drops the selected unit's queued order, so nothing
    /// from it resolves on unpause.
    /// </summary>
    private void AbordAction()
    {
        ResetAction();

        if (selectedUnit != null)
        {
            DeletePreviousAction(selectedUnit);
        }
    }

    public void ResetAction()
    {
        if (currentUnitAction != null)
        {
            currentUnitAction = null;
        }
    }

    /// <summary>
    /// Turns the highlight on or off only for tiles whose state changed. Example: current {A, B}
    /// and new {B, C} switch A off and C on, leaving B alone. The copy and Clear then make the new
    /// list the current one.
    /// </summary>
    public void UpdateReachabledTiles()
    {
        foreach (Tile tile in curReachabledTiles)
        {
            if (!newReachabledTiles.Contains(tile)) tile.tileInteract.UiReachableTile(false);
        }

        foreach (Tile tile in newReachabledTiles)
        {
            if (!curReachabledTiles.Contains(tile)) tile.tileInteract.UiReachableTile(true);
        }

        curReachabledTiles = new List<Tile>(newReachabledTiles);
        newReachabledTiles.Clear();
    }

    public void ClearBeforeLeaveLevel()
    {
        // The list is emptied without calling UiReachableTile, so highlights are not switched off
        // here.
        curReachabledTiles.Clear();
        CanvasManager.Can.overActionMenu.ClearOverActionMenu();
    }
}
