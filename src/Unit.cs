/*
 * Keeps one game unit's state in its unitDatas and derives its stats from base values plus its two
 * plugin slots. SetParam writes the base values for the unit's type, and TestPluginsActive counts
 * how many slots hold a given blueprint type. Awake caches the sibling components and the
 * energy-cost table. InitUnit then places the unit on its tile, applies SetParam and registers the
 * unit by id. While isLive is true, Update runs each frame: it ticks the freeze and down-time
 * counters, follows tile visibility, re-runs SetParam when the type or faction changes, and eases
 * the light colour. The Wounds setter drives the damage visuals, HurtUnit and KillUnit or
 * CompanionLiberation remove a unit, and CheckItemCollision reacts to the item on the current
 * tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;
using DG.Tweening;
using Cinemachine;
using Managers;
using System;

public class Unit : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// SetParam and SetModel both switch on this value. GetUnitScanLabel gives giantbug and
    /// sentryprime fixed labels and uses the enum name for every other type.
    /// </summary>
    public enum UnitType
    {
        node,
        companion,
        sentry,
        errand,
        giantbug,
        disrupter,
        sentryprime
    }

    /// <summary>
    /// SetParam picks the light colour, link ray and health image from the faction. InitUnit and
    /// KillUnit register or deregister player units in the team dictionary.
    /// </summary>
    public enum UnitFaction
    {
        player,
        enemy,
        neutral
    }

    /// <summary>
    /// CompanionLiberation sets Liberated just before it saves this unit's data.
    /// </summary>
    public enum UnitState
    {
        Standart,
        Liberated,
        Destroyed
    }
    #endregion
    #region Param

    #region variables / data

    [Header("vars")]
    public UnitDatas unitDatas = new UnitDatas();

    /// <summary>
    /// While false, Update returns at once, so freezing, down time, visibility tracking and colour
    /// easing all stand still.
    /// </summary>
    public bool isLive = false;

    /// <summary>
    /// SetParam copies one of these three colours into desiredUnitColor, and Update eases mainLight
    /// toward it.
    /// </summary>
    public Color32 colorPlayer = new Color32(51, 153, 255, 255);
    public Color32 colorNeutral = new Color32(129, 107, 255, 255);
    public Color32 colorEnemy = new Color32(219, 5, 46, 255);

    [Header("refs")]
    public UnitInteract unitInteract;

    public UnitMovement unitMovement;

    public UnitConvert unitConvert;

    public UnitAI unitAI;

    public UnitSpecialActions unitSpecialActions;

    public UnitAudio unitAudio;

    public UnitUI unitUI;

    /// <summary>
    /// Besides storing the tile in unitDatas, the setter writes the tile into
    /// GameManager.Gm.occupiedTiles under this unit as key, so the two stay in step.
    /// </summary>
    public Tile Tile
    {
        get { return unitDatas.TileRef; }
        set
        {
            unitDatas.TileRef = value;
            GameManager.Gm.occupiedTiles[this] = unitDatas.TileRef;
        }
    }
    public bool UnitIsNode
    {
        get { return unitDatas.unitIsNode; }
        set { unitDatas.unitIsNode = value; }
    }

    public string UnitName
    {
        get { return unitDatas.unitName; }
        set { unitDatas.unitName = value; }
    }

    /// <summary>
    /// After storing the flag, the setter refreshes team links and the range toggle, so changing it
    /// has immediate UI effects.
    /// </summary>
    public bool StickyAi
    {
        get { return unitDatas.stickyAi; }
        set
        {
            unitDatas.stickyAi = value;
            GameManager.Gm.UpdateTeamLinks(true);
            CanvasManager.Can.UpdateRangeToggle();
        }
    }

    public float distToNode;

    public Tile virtualTile;
    public Tile currMovingTile;

    //ai Stuff

    public float distanceToClosest;
    public Unit closestUnit;

    public int linkToNode;
    public float virtualDistanceToClosest;
    public Unit virtualClosestUnit;
    #endregion
    #region Scanning

    /// <summary>
    /// Records what DisplayUnit last applied. Update compares it with the tile's display flags, and
    /// SetModel reapplies it to a newly built mesh.
    /// </summary>
    public bool isDisplayed;
    /// <summary>
    /// InitUnit clears this flag and UnitLeaveLevel sets it.
    /// </summary>
    public bool isOutOfLevel;

    public ScanCard scanCard;

    /// <summary>
    /// Example: a sentry gives "sentry" from the enum name, while a giantbug gives "Flatter".
    /// </summary>
    public string GetUnitScanLabel()
    {
        // returns unit type label
        string unitScanLabel = "no data";
        switch (unitDatas.unitType)
        {
            case UnitType.giantbug:
                unitScanLabel = "Flatter";
                break;

            case UnitType.sentryprime:
                unitScanLabel = "Sentry Prime";
                break;

            default:
                unitScanLabel = unitDatas.unitType.ToString();
                break;
        }
        return unitScanLabel;
    }

    public string GetUnitScanId()
    {
        // returns unit id
        return unitDatas.unitId;
    }

    /// <summary>
    /// Only the errand type gets a note; every other type returns an empty string.
    /// </summary>
    public string GetUnitScanNote()
    {
        // returns unit note
        string unitScanNote = "";
        switch (unitDatas.unitType)
        {
            case UnitType.errand:
                unitScanNote = "Connect to control";
                break;

            default:
                unitScanNote = "";
                break;
        }
        return unitScanNote;
    }


    #endregion
    #region BackSaving
    /// <summary>
    /// InitUnit records these two values, and Update refreshes them after each rebuild. Update
    /// compares them with the live unitDatas, and any difference triggers SetParam, which rebuilds
    /// the stats and the model.
    /// </summary>
    private UnitFaction unitFactionOld;
    private UnitType unitTypeOld;
    #endregion

    #region State/Status

    /// <summary>
    /// The effect's active flag stands for the previous state, so the effect and the stressed audio
    /// change only on a real transition. Setting the same value twice does not restart the audio.
    /// </summary>
    public bool AgrassiveState
    {
        get { return agressiveState; }
        set
        {
            if (value == true && agressiveEffect.activeSelf == false)
            {
                agressiveEffect.SetActive(true);
                gameObject.GetComponent<UnitAudio>().PlayStressed();
            }
            else if (value == false && agressiveEffect.activeSelf == true)
            {
                agressiveEffect.SetActive(false);
                gameObject.GetComponent<UnitAudio>().StopStressed();
            }
            agressiveState = value;
        }
    }
    private bool agressiveState;

    /// <summary>
    /// Damage visuals switch on when wounds go above zero and off when they return to zero or
    /// below. The marker scale uses LifePoints, which includes plugin bonuses: 1 wound on a 5-point
    /// unit gives 20. Every assignment also calls TestIfAlertLeaking.
    /// </summary>
    public float Wounds
    {
        get { return unitDatas.wounds; }
        set
        {
            if (value > 0 && damagedEffect.activeSelf == false)
            {
                damagedEffect.SetActive(true);
                woundsMarker.SetActive(true);
                gameObject.GetComponent<UnitAudio>().PlayDamaged();
            }
            else if (value <= 0 && damagedEffect.activeSelf == true)
            {
                damagedEffect.SetActive(false);
                woundsMarker.SetActive(false);
                gameObject.GetComponent<UnitAudio>().StopDamaged();
            }
            // The marker size is a percentage of life points. Example: 1 wound on 3 life gives
            // about 33.3.
            woundsMarker.GetComponent<RectTransform>().sizeDelta = new Vector2((100 * value) / LifePoints, (100 * value) / LifePoints);
            unitDatas.wounds = value;
            TeamManager.Tm.TestIfAlertLeaking();
        }
    }
    /// <summary>
    /// Clamps at zero. Example: 3 life points with 4 wounds returns 0, which is the death test in
    /// HurtUnit.
    /// </summary>
    public float CurrentLifePoints
    {
        get
        {
            if (LifePoints - unitDatas.wounds < 0)
            {
                return 0;
            }
            return LifePoints - unitDatas.wounds;
        }
    }
    private float lifePoints;
    /// <summary>
    /// Within each plugin type, the one-slot and two-slot cases exclude each other: attack adds 1
    /// or 2 and protect adds 2 or 4. Example: base 3 with one attack and one protect plugin gives 3
    /// + 1 + 2 = 6. SetParam writes 3 into lifePoints, replacing any structure_cap increments from
    /// NodeUpgrade.
    /// </summary>
    public float LifePoints
    {
        get
        {
            float lifeMod = 0;
            if (unitDatas.pluginsActive[0] == ItemBlueprint.BlueprintType.attack && unitDatas.pluginsActive[1] != ItemBlueprint.BlueprintType.attack
                || unitDatas.pluginsActive[0] != ItemBlueprint.BlueprintType.attack && unitDatas.pluginsActive[1] == ItemBlueprint.BlueprintType.attack)
            {
                lifeMod += 1;
            }
            if (unitDatas.pluginsActive[0] == ItemBlueprint.BlueprintType.attack && unitDatas.pluginsActive[1] == ItemBlueprint.BlueprintType.attack)
            {
                lifeMod += 2;
            }
            if (unitDatas.pluginsActive[0] == ItemBlueprint.BlueprintType.protect && unitDatas.pluginsActive[1] != ItemBlueprint.BlueprintType.protect
                || unitDatas.pluginsActive[0] != ItemBlueprint.BlueprintType.protect && unitDatas.pluginsActive[1] == ItemBlueprint.BlueprintType.protect)
            {
                lifeMod += 2;
            }
            if (unitDatas.pluginsActive[0] == ItemBlueprint.BlueprintType.protect && unitDatas.pluginsActive[1] == ItemBlueprint.BlueprintType.protect)
            {
                lifeMod += 4;
            }
            return lifePoints + lifeMod;
        }
    }

    /// <summary>
    /// Each filled slot adds one second of down time. Example: a companion's base of 1 with one
    /// plugin gives 2.
    /// </summary>
    public float DownTimeVal
    {
        get
        {
            float downMod = 0;
            if (unitDatas.pluginsActive[0] != ItemBlueprint.BlueprintType.none)
            {
                downMod += 1;
            }
            if (unitDatas.pluginsActive[1] != ItemBlueprint.BlueprintType.none)
            {
                downMod += 1;
            }
            return downTimeVal + downMod;
        }
    }
    /// <summary>
    /// Any protect plugin subtracts 1 in total, each scout adds 2, and each repair or gather adds
    /// 1. Example: a companion's base of 4 with scout and protect gives 4 - 1 + 2 = 5.
    /// </summary>
    public float MoveDistance
    {
        get
        {
            int mod = 0;
            mod -= (TestPluginsActive(ItemBlueprint.BlueprintType.protect) > 0) ? 1 : 0;
            mod += (TestPluginsActive(ItemBlueprint.BlueprintType.scout)) * 2;
            mod += (TestPluginsActive(ItemBlueprint.BlueprintType.repair));
            mod += (TestPluginsActive(ItemBlueprint.BlueprintType.gather));
            return moveDistance + mod;
        }
    }
    /// <summary>
    /// Scout plugins add 2 for one slot and 4 for two.
    /// </summary>
    public float MoveStrength
    {
        get
        {
            int strMod = (TestPluginsActive(ItemBlueprint.BlueprintType.scout));
            if (strMod == 1)
            {
                strMod = 2;
            }
            else if (strMod == 2)
            {
                strMod = 4;
            }
            return moveStrength + strMod;
        }
    }
    [SerializeField]
    private float moveDistance;
    [SerializeField]
    private float moveStrength;
    /// <summary>
    /// SetParam sets this to 4, or to 1 for the giantbug.
    /// </summary>
    public float moveMaxPathLength;
    private float downTimeVal;
    private float attackDistance;
    /// <summary>
    /// Attack plugins add 1 for one slot and 3 for two.
    /// </summary>
    public float AttackDistance
    {
        get
        {
            int mod = TestPluginsActive(ItemBlueprint.BlueprintType.attack);
            if (mod == 2)
            {
                mod = 3;
            }
            return attackDistance + mod;
        }
    }

    [SerializeField]
    private float attackStrengthBase = 0;
    public float AttackStrengthBase
    {
        get { return attackStrengthBase; }
    }
    /// <summary>
    /// Attack plugins add 2 for one slot and 4 for two. Example: a companion's base of 0 with two
    /// attack plugins gives 4, and a sentry with no plugins gives 3.
    /// </summary>
    public float AttackStrength
    {
        get
        {
            int attMod = TestPluginsActive(ItemBlueprint.BlueprintType.attack);
            if (attMod == 1)
            {
                attMod = 2;
            }
            else if (attMod == 2)
            {
                attMod = 4;
            }
            return AttackStrengthBase + attMod;
        }
    }
    [SerializeField]
    private float defenseStrengthBase;
    public float DefenseStrengthBase
    {
        get { return defenseStrengthBase; }
    }

    [SerializeField]
    private float defenseModifier = 0;
    /// <summary>
    /// The shield rows show base plus modifier, rounded, and leave out the plugin bonuses that
    /// DefenseStrength adds. The UI is updated before the new value is stored.
    /// </summary>
    public float DefenseModifier
    {
        get { return defenseModifier; }
        set
        {
            gameObject.GetComponent<UnitUI>().UpdateShieldRows(Mathf.RoundToInt(value + DefenseStrengthBase));
            defenseModifier = value;
        }
    }

    /// <summary>
    /// Attack plugins add 1 or 3 and protect plugins add 2 or 4. Example: base 1 with one attack
    /// and one protect plugin gives 1 + 0 + 1 + 2 = 4.
    /// </summary>
    public float DefenseStrength
    {
        get
        {
            int attMod = TestPluginsActive(ItemBlueprint.BlueprintType.attack);
            if (attMod == 2)
            {
                attMod = 3;
            }
            int protMod = TestPluginsActive(ItemBlueprint.BlueprintType.protect);
            if (protMod == 1)
            {
                protMod = 2;
            }
            else if (protMod == 2)
            {
                protMod = 4;
            }
            return DefenseStrengthBase + defenseModifier + attMod + protMod;
        }
    }

    /// <summary>
    /// Returns 0 for non-node units and before the first convert upgrade. Upgrade level n gives 1 +
    /// (n - 1) * 0.2, so level 3 gives 1.4.
    /// </summary>
    public float ConvertDistance
    {
        get
        {
            if (!unitDatas.unitIsNode || TeamManager.Tm.teamDatas.nodeUpgradeConvert == 0)
            {
                return 0;
            }
            return 1 + ((TeamManager.Tm.teamDatas.nodeUpgradeConvert - 1) * 0.2f);
        }
    }

    /// <summary>
    /// For a node, this is the convert upgrade level itself, so it is 0 until the first upgrade.
    /// </summary>
    public float ConvertStrength
    {
        get
        {
            if (!unitDatas.unitIsNode)
            {
                return 0;
            }
            return TeamManager.Tm.teamDatas.nodeUpgradeConvert;
        }
    }
    [SerializeField]
    private int viewDistance;
    /// <summary>
    /// Scout plugins add 3 for one slot and 5 for two.
    /// </summary>
    public int ViewDistance
    {
        get
        {
            int viewMod = TestPluginsActive(ItemBlueprint.BlueprintType.scout);
            if (viewMod == 1)
            {
                viewMod = 3;
            }
            else if (viewMod == 2)
            {
                viewMod = 5;
            }
            return viewDistance + viewMod;
        }
    }
    /// <summary>
    /// Uses the same formula as ConvertDistance, driven by the move-tile upgrade level.
    /// </summary>
    public float MovetileDistance
    {
        get
        {
            if (!unitDatas.unitIsNode || TeamManager.Tm.teamDatas.nodeUpgradeMoveTile == 0)
            {
                return 0;
            }
            return 1 + ((TeamManager.Tm.teamDatas.nodeUpgradeMoveTile - 1) * 0.2f);
        }
    }
    public float MovetileStrength
    {
        get
        {
            if (!unitDatas.unitIsNode)
            {
                return 0;
            }
            return TeamManager.Tm.teamDatas.nodeUpgradeMoveTile;
        }
    }

    [SerializeField]
    private int healDistance = 0;
    /// <summary>
    /// Repair plugins add 1 for one slot and 3 for two.
    /// </summary>
    public int HealDistance
    {
        get
        {
            int healMod = TestPluginsActive(ItemBlueprint.BlueprintType.repair);
            if (healMod == 2)
            {
                healMod = 3;
            }
            return healDistance + healMod;
        }
    }

    [SerializeField]
    private float healStrength = 0;
    /// <summary>
    /// Each repair plugin adds 1.
    /// </summary>
    public float HealStrength
    {
        get
        {
            int healMod = TestPluginsActive(ItemBlueprint.BlueprintType.repair);
            return healStrength + healMod;
        }
    }
    [SerializeField]
    private int techDistance = 0;
    /// <summary>
    /// Swaptile, flatten and decoy plugins all add to this distance. Example: one swaptile and one
    /// decoy plugin give +2.
    /// </summary>
    public int TechDistance
    {
        get
        {
            int mod = TestPluginsActive(ItemBlueprint.BlueprintType.swaptile);
            mod += TestPluginsActive(ItemBlueprint.BlueprintType.flatten);
            mod += TestPluginsActive(ItemBlueprint.BlueprintType.decoy);
            return techDistance + mod;
        }
    }

    [SerializeField]
    private float techStrength = 0;
    /// <summary>
    /// Uses the same combined plugin count as TechDistance.
    /// </summary>
    public float TechStrength
    {
        get
        {
            int mod = TestPluginsActive(ItemBlueprint.BlueprintType.swaptile);
            mod += TestPluginsActive(ItemBlueprint.BlueprintType.flatten);
            mod += TestPluginsActive(ItemBlueprint.BlueprintType.decoy);
            return techStrength + mod;
        }
    }
    [SerializeField]
    private int hackDistance = 0;
    /// <summary>
    /// Hack plugins add 1 for one slot and 3 for two.
    /// </summary>
    public int HackDistance
    {
        get
        {
            int hackMod = TestPluginsActive(ItemBlueprint.BlueprintType.hack);
            if (hackMod == 2)
            {
                hackMod = 3;
            }
            return hackDistance + hackMod;
        }
    }

    [SerializeField]
    private float hackStrength = 0;
    /// <summary>
    /// Each hack plugin adds 1.
    /// </summary>
    public float HackStrength
    {
        get
        {
            int hackMod = TestPluginsActive(ItemBlueprint.BlueprintType.hack);
            return hackStrength + hackMod;
        }
    }

    [SerializeField]
    private float gatherRate;

    /// <summary>
    /// Each gather plugin adds 1. CheckItemCollision passes this rate to
    /// ItemRessources.StartCollect.
    /// </summary>
    public float GatherRate
    {
        get
        {
            int gatherMod = TestPluginsActive(ItemBlueprint.BlueprintType.gather);
            return gatherRate + gatherMod;
        }
    }


    public Light mainLight;
    /// <summary>
    /// The target colour for mainLight. SetParam sets it from the faction, and Update moves the
    /// light toward it.
    /// </summary>
    Color32 desiredUnitColor;

    #endregion
    #region disrupt

    private float disruptDistance = 0;
    public float DisruptDistance
    {
        get
        {
            float distMod = 0;
            return disruptDistance + distMod;
        }
    }

    [SerializeField]
    private float disruptStrength;
    /// <summary>
    /// InitUnit compares this with AttackStrength to decide how many attack rows to show.
    /// </summary>
    public float DisruptStrength
    {
        get
        {
            return disruptStrength;
        }
    }
    #endregion
    #endregion

    #region Actions
    /// <summary>
    /// Set when a unit steps onto a ressource item and starts collecting it.
    /// </summary>
    public ItemRessources collectingRessources;
    public ItemEnergyTrap itemEnergyTrap;
    /// <summary>
    /// SetParam resets this flag to false. While it is true, InitiateDownTime uses the fixed player
    /// formula instead of the random one.
    /// </summary>
    public bool stressedState = false;
    /// <summary>
    /// Together with actionLoopDelta, this sets the centre and spread of the random down time for
    /// non-player units.
    /// </summary>
    public float actionLoopPause;
    public float actionLoopDelta;
    public bool isActive;
    /// <summary>
    /// Update counts this down while the game is not paused, and it drives the fill of
    /// downTimeImage.
    /// </summary>
    public float downTimeCpt = 0;
    public bool actionActive;
    public bool downTimeActive;
    public Image downTimeImage;
    public Image selectImage;
    public GameObject selectMarker;
    public GameObject overMarker;
    public Image healthImage;
    public Image behaviourImage;

    #region Overhead

    // selection

    private void OnEnable()
    {
        // Every Unit subscribes, and OnDisable unsubscribes. A unit deactivated by UnitLeaveLevel
        // therefore stops reacting to selection.
        EventManager.OnSelectUnit += SelectUnit;
    }

    private void OnDisable()
    {
        EventManager.OnSelectUnit -= SelectUnit;
    }

    /// <summary>
    /// Stops the tracked effect coroutines before the object goes away.
    /// </summary>
    private void OnDestroy()
    {

        if (upgradeCoroutine != null)
        {
            StopCoroutine(upgradeCoroutine);
        }

        if (disbandCoroutine != null)
        {
            StopCoroutine(disbandCoroutine);
        }
    }

    /// <summary>
    /// The component lookups must happen before InitUnit, SetParam or the property setters run,
    /// because those use the cached references.
    /// </summary>
    private void Awake()
    {
        unitInteract = gameObject.GetComponent<UnitInteract>();
        unitMovement = gameObject.GetComponent<UnitMovement>();
        unitConvert = gameObject.GetComponent<UnitConvert>();
        unitAI = gameObject.GetComponent<UnitAI>();
        unitSpecialActions = gameObject.GetComponent<UnitSpecialActions>();
        unitAudio = gameObject.GetComponent<UnitAudio>();
        unitUI = gameObject.GetComponent<UnitUI>();
        unitLinkRay = unitLinkRayObj.GetComponent<UnitLinkRay>();

        // energy cost per action
        energyCost[UnitAction.ActionType.Attack] = 5f;
        energyCost[UnitAction.ActionType.Move] = 0f;
        energyCost[UnitAction.ActionType.Collect] = 0f;
        energyCost[UnitAction.ActionType.Convert] = 5f;
        energyCost[UnitAction.ActionType.Disband] = 0f;
        energyCost[UnitAction.ActionType.Movetile] = 2f;
        energyCost[UnitAction.ActionType.Repair] = 2f;
        energyCost[UnitAction.ActionType.Swaptile] = 8f;
        energyCost[UnitAction.ActionType.Hack] = 3f;
        energyCost[UnitAction.ActionType.Flatten] = 3f;
        energyCost[UnitAction.ActionType.Decoy] = 3f;
        energyCost[UnitAction.ActionType.Respawn] = 3f;
        energyCost[UnitAction.ActionType.FollowAll] = 0f;
        energyCost[UnitAction.ActionType.UnfollowAll] = 0f;
        energyCost[UnitAction.ActionType.Follow] = 0f;
        energyCost[UnitAction.ActionType.Unfollow] = 0f;

        // Expects children named "MainContainer" and, under it, "MeshContainer". SetModel replaces
        // the contents of the second one.
        mainContTransform = transform.Find("MainContainer");
        meshContTransform = mainContTransform.Find("MeshContainer");
        chargingParticules.SetActive(false);
        // The GameObject's name overwrites any unitName stored in the data.
        unitDatas.unitName = gameObject.name;

        // drop missing attraction tiles
        for (int i = unitDatas.attractionTiles.Count - 1; i >= 0; i--)
        {
            if (unitDatas.attractionTiles[i] == null)
            {
                unitDatas.attractionTiles.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// An empty id keeps the id already in unitDatas. The tile is set first so it receives this id.
    /// The type and faction are recorded before SetParam, so Update does not rebuild the unit again
    /// on the next frame.
    /// </summary>
    public void InitUnit(string id = "")
    {
        if (!string.IsNullOrEmpty(id))
        {
            unitDatas.unitId = id;
        }
        InitUnitTile();
        unitTypeOld = unitDatas.unitType;
        unitFactionOld = unitDatas.unitFaction;
        isOutOfLevel = false;
        SetParam();

        UnitsManager.Um.unitListGlobal.Add(unitDatas.unitId, this);
        if (unitDatas.unitFaction == UnitFaction.player)
        {
            // Removing any existing entry first lets a unit with the same id be re-initialised and
            // replace the entry instead of colliding.
            if (TeamManager.Tm.unitDictPlayer.ContainsKey(unitDatas.unitId))
            {
                TeamManager.Tm.unitDictPlayer.Remove(unitDatas.unitId);
            }
            TeamManager.Tm.unitDictPlayer.Add(unitDatas.unitId, this);
            CanvasManager.Can.AddTeamCard(gameObject);
            TeamManager.Tm.ResetUnitsNums();
        }

        // Shows the larger of the two strengths. Example: a disrupter with attack 0 and disrupt 3
        // shows 3 rows.
        int attackRows = (AttackStrength > DisruptStrength) ? Mathf.RoundToInt(AttackStrength) : Mathf.RoundToInt(DisruptStrength);
        unitUI.UpdateAttackStrengthRows(attackRows);
        downTimeImage.enabled = false;
    }

    /// <summary>
    /// Finds the tile under the unit's x/z position. The Tile setter also records occupancy, and
    /// the starting tile is kept as baseTile.
    /// </summary>
    public void InitUnitTile()
    {
        Tile = MapManager.Map.GetTileAt(transform.position.x, transform.position.z);
        Tile.UnitId = unitDatas.unitId;
        unitDatas.baseTile = Tile;
    }

    private void Update()
    {
        if (!isLive)
        {
            return;
        }

        // The freeze timer counts down even while the game is paused, unlike down time. Once the
        // timer is at or below zero, the unit is unfrozen and the hack effect is hidden.
        if (unitDatas.isFrozen)
        {
            if (unitDatas.frozenTimer > 0)
            {
                unitDatas.frozenTimer -= Time.deltaTime;
            }
            else
            {
                unitDatas.isFrozen = false;
                hackEffect.SetActive(false);
            }
        }

        // follow tile visibility
        if (isDisplayed && !Tile.isDisplayed && !Tile.displaying)
        {
            DisplayUnit(false);
        }
        else if (!isDisplayed && Tile.isDisplayed)
        {
            DisplayUnit(true);
        }

        // Only player units show the down-time image. The countdown stops while the game is
        // paused. Once it reaches zero or below, the counter is reset to exactly 0 and the image
        // is hidden.
        if (downTimeCpt > 0)
        {
            if (unitDatas.unitFaction == UnitFaction.player)
            {
                downTimeImage.enabled = true;
            }
            if (!GameManager.Gm.gameIsPaused)
            {
                downTimeCpt -= Time.deltaTime;
            }
        }
        else if (downTimeActive)
        {
            downTimeActive = false;
            downTimeImage.enabled = false;
            downTimeCpt = 0;
        }
        // Example: 1.5 seconds left with a DownTimeVal of 3 gives a fill of 0.5.
        downTimeImage.fillAmount = downTimeCpt / DownTimeVal;

        // Rebuilds the stats and the model whenever other code changes the type or faction, for
        // example through conversion.
        if (unitDatas.unitType != unitTypeOld || unitDatas.unitFaction != unitFactionOld)
        {
            SetParam();
            unitTypeOld = unitDatas.unitType;
            unitFactionOld = unitDatas.unitFaction;
        }

        // Each frame covers a fraction 4 * deltaTime of the remaining gap, so the colour
        // approaches the target gradually. At 60 fps that fraction is about 0.067.
        if (mainLight.color != desiredUnitColor)
        {
            mainLight.color = Color32.Lerp(mainLight.color, desiredUnitColor, 4f * Time.deltaTime);
        }
    }

    #endregion

    #region death

    /// <summary>
    /// Spawns the death effect, clears the tile and removes every aggro marker in both cases. A
    /// node's death calls GameOver and leaves the object in place. Any other unit is deregistered
    /// and destroyed, and unit numbers are reset in both cases.
    /// </summary>
    public void KillUnit()
    {
        
        EffectsManager.Em.SpawnDeathFx(this.transform.position);

        Tile.UnitId = null;
        ClearAggroEffect();

        if (unitDatas.unitType == UnitType.node)
        {
            MasterManager.Mm.GameOver();
        }
        else
        {

            // remove from dict, remove card UI
            UnitsManager.Um.unitListGlobal.Remove(unitDatas.unitId);
            if (unitDatas.unitFaction == UnitFaction.player)
            {
                TeamManager.Tm.RemoveAllUnitPlug(unitDatas.unitId);
                TeamManager.Tm.unitDictPlayer.Remove(unitDatas.unitId);
                // store unit in levelDatas for backup
                SaveManager.Sm.curSavedLevel.levelUnitsLost.Add(unitDatas.Clone());
                CanvasManager.Can.RemoveTeamCard(this.gameObject);
            }
            // The unit is still registered nowhere at this point, so the relation update and the
            // node selection no longer include it.
            GameManager.Gm.UpdateUnitsRelations(false);

            GameManager.Gm.SelectNode();

            Destroy(this.gameObject);
        }

        TeamManager.Tm.ResetUnitsNums();
    }
    #endregion

    #region actionsType
    public GameObject chargingParticules;
    public Dictionary<UnitAction.ActionType, float> energyCost = new Dictionary<UnitAction.ActionType, float>();

    /// <summary>
    /// The attack cost grows with wounds: Round((2 / LifePoints) * Wounds). Example: 1 wound on 3
    /// life points gives Round(0.667) = 1, and an unwounded unit pays 0.
    /// </summary>
    public void ConsumeEnergy(UnitAction.ActionType actionType)
    {
        if (actionType == UnitAction.ActionType.Attack)
        {
            TeamManager.Tm.EnergyCur -= Mathf.Round((2 / LifePoints) * Wounds);
        }
        else
        {
            // Reads the table filled in Awake. An action type missing from energyCost would throw
            // KeyNotFoundException here.
            TeamManager.Tm.EnergyCur -= energyCost[actionType];
        }
    }
    #endregion
    #region display

    /// <summary>
    /// When hiding the unit, it also stops the movement sound and removes the aggro marker this
    /// unit placed on its target. Non-player units also refresh and show or hide their scan card.
    /// isDisplayed is written last, so Update sees the new state on the next frame.
    /// </summary>
    public void DisplayUnit(bool b = false)
    {
        Helpers.ChangeObjectVisibility(transform, b);

        if (b == false)
        {
            unitAudio.StopMove();
            if (unitAI.aggroTargetUnit != null)
            {
                unitAI.aggroTargetUnit.ClearAggroEffect(this);
                unitAI.aggroTargetUnit = null;
            }
        }
        if (unitDatas.unitFaction != UnitFaction.player)
        {
            scanCard.SetStatus();
            CanvasManager.Can.DisplayUnitScanCard(this, b);

        }
        isDisplayed = b;
    }
    #endregion

    #region collision

    /// <summary>
    /// Looks up the item on the current tile through Tile.itemId. Only player units react. Each
    /// item type has its own branch, and types without a case are ignored.
    /// </summary>
    public void CheckItemCollision()
    {
        if (Tile.itemId != null)
        {
            if (unitDatas.unitFaction == UnitFaction.player)
            {
                Item item = GameManager.Gm.itemList[Tile.itemId].GetComponent<Item>();

                switch (item.itemDatas.itemType)
                {
                    case ItemDatas.ItemType.key:
                        if (item.itemDatas.isUsed == false && unitDatas.unitFaction == UnitFaction.player)
                        {

                            item.gameObject.GetComponent<ItemKey>().door.GetComponent<ItemDoor>().ActivateKey(item.gameObject);
                            item.gameObject.GetComponent<ItemKey>().PickupKey();
                        }
                        break;
                    case ItemDatas.ItemType.portal:


                        ItemPortal portalScript = item.GetComponent<ItemPortal>();

                        // If this is the last portal and more than one player unit remains, the
                        // code only queues a message. Otherwise the node or a companion leaves,
                        // and other unit types do nothing.
                        if (portalScript.IsOperational)
                        {
                            // test if last portal and units left
                            if (portalScript.isLastPortal && TeamManager.Tm.unitDictPlayer.Count > 1)
                            {

                                DialogboxManager.Dm.AddMessageStack(new string[] { "411" });
                            }
                            else
                            {
                                // stop if companion to transmut left behind
                                if (unitDatas.unitType == UnitType.node)
                                {
                                    // The return exits the whole method, so the node stays on its
                                    // tile and in the level.
                                    if (TeamManager.Tm.CompanionRemaining() > 0)
                                    {
                                        DialogboxManager.Dm.AddMessageStack(new string[] { "410" });
                                        return;
                                    }
                                    // The tile is cleared first. UnitLeaveLevel then deactivates
                                    // the node before the remaining units are disbanded and the
                                    // next level is loaded.
                                    Tile.UnitId = null;
                                    portalScript.TiggerPortalEffect();
                                    // check if end of the level : end of the game
                                    if (portalScript.isEndOfGame)
                                    {
                                        MasterManager.Mm.GameEnded();
                                    }
                                    else
                                    {
                                        DialogboxManager.Dm.AddMessageStack(new string[] { "400" });
                                        UnitLeaveLevel();
                                        TeamManager.Tm.DisbandAllLeftUnits();
                                        item.UseItem(true, 0f);
                                        MasterManager.Mm.GotoLevel(portalScript.toLevel);
                                    }
                                }
                                else if (unitDatas.unitType == UnitType.companion)
                                {
                                    // The companion leaves the level, and selection returns to the
                                    // node.
                                    Tile.UnitId = null;
                                    portalScript.TiggerPortalEffect();
                                    DialogboxManager.Dm.AddMessageStack(new string[] { "401" });
                                    UnitLeaveLevel();
                                    GameManager.Gm.SelectNode();
                                }
                            }
                        }
                        break;
                    case ItemDatas.ItemType.blueprint:

                        if (item.itemDatas.isUsed == false)
                        {
                            ItemBlueprint itemBlueprint = item.gameObject.GetComponent<ItemBlueprint>();
                            itemBlueprint.PickupBlueprint();
                            TeamManager.Tm.ComputeBluePrint(itemBlueprint);
                            // The message depends on the blueprint type. Types in neither list,
                            // such as hack, are still picked up and computed but queue no message.
                            if (itemBlueprint.blueprintType == ItemBlueprint.BlueprintType.convert || itemBlueprint.blueprintType == ItemBlueprint.BlueprintType.movetile)
                            {
                                DialogboxManager.Dm.AddMessageStack(new string[] { "106" });
                                break;
                            }
                            else if (itemBlueprint.blueprintType == ItemBlueprint.BlueprintType.gather || itemBlueprint.blueprintType == ItemBlueprint.BlueprintType.attack ||
                            itemBlueprint.blueprintType == ItemBlueprint.BlueprintType.swaptile || itemBlueprint.blueprintType == ItemBlueprint.BlueprintType.flatten ||
                            itemBlueprint.blueprintType == ItemBlueprint.BlueprintType.decoy || itemBlueprint.blueprintType == ItemBlueprint.BlueprintType.protect ||
                            itemBlueprint.blueprintType == ItemBlueprint.BlueprintType.repair || itemBlueprint.blueprintType == ItemBlueprint.BlueprintType.scout)
                            {
                                DialogboxManager.Dm.AddMessageStack(new string[] { "114" });
                                break;
                            }
                        }
                        break;
                    case ItemDatas.ItemType.ressource:
                        ItemRessources ressourceRef = item.gameObject.GetComponent<ItemRessources>();

                        DialogboxManager.Dm.AddMessageStack(new string[] { "104" });
                        // Starts collection at this unit's GatherRate and keeps the item so this
                        // unit can refer to it later.
                        ressourceRef.StartCollect(gameObject, GatherRate);
                        collectingRessources = ressourceRef;
                        break;
                    case ItemDatas.ItemType.energyTrap:
                        itemEnergyTrap = item.gameObject.GetComponent<ItemEnergyTrap>();
                        itemEnergyTrap.StartCollect(gameObject);
                        break;
                    case ItemDatas.ItemType.transmutationPortal:

                        ItemTransmutationPortal transmutationPortalRef = item.gameObject.GetComponent<ItemTransmutationPortal>();
                        // Only non-node units are liberated here. Liberation destroys the unit.
                        if (UnitIsNode == false)
                        {
                            transmutationPortalRef.TiggerTransmutEffect();
                            CompanionLiberation();
                        }
                        break;
                    case ItemDatas.ItemType.coreslot:
                        // Only the node activates a core slot, and only while it is unused.
                        if (item.itemDatas.isUsed == false && UnitIsNode == true)
                        {
                            item.gameObject.GetComponent<ItemCoreSlot>().ActivateElement();
                        }
                        break;
                    case ItemDatas.ItemType.cell:
                        if (item.itemDatas.isUsed == false && unitDatas.unitFaction == UnitFaction.player)
                        {
                            item.gameObject.GetComponent<ItemCell>().PickupCell();
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    #endregion

    #region convert collection

    /// <summary>
    /// Every enabled unit receives each selection event, so exactly one marker shows when a unit is
    /// selected. The selected unit hides its numbers canvas, and all others show theirs.
    /// </summary>
    private void SelectUnit(Unit unit)
    {
        if (unit == this)
        {
            selectMarker.SetActive(true);
            unitUI.numsCanvasGroup.alpha = 0;
        }
        else
        {
            selectMarker.SetActive(false);
            unitUI.numsCanvasGroup.alpha = 1;
        }
    }

    /// <summary>
    /// The unit is parented under an object found by the name "WarpZone", so that object must exist
    /// in the scene. The team card is disabled rather than removed. Deactivating the GameObject
    /// triggers OnDisable.
    /// </summary>
    private void UnitLeaveLevel()
    {
        isOutOfLevel = true;
        Tile.UnitId = null;
        ClearAggroEffect();
        gameObject.transform.SetParent(GameObject.Find("WarpZone").transform);
        CanvasManager.Can.DisableTeamCard(this.gameObject);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike KillUnit, this saves the live unitDatas rather than a Clone. The unit is removed from
    /// both dictionaries before the plugins are restored and the object is destroyed.
    /// </summary>
    private void CompanionLiberation()
    {
        Tile.UnitId = null;
        unitDatas.unitState = UnitState.Liberated;
        DialogboxManager.Dm.AddMessageStack(new string[] { "405", "406" });
        if (GameManager.Gm.companionsStasis != null)
        {
            GameManager.Gm.companionsStasis.AddStasis();
        }

        UnitsManager.Um.unitListGlobal.Remove(unitDatas.unitId);
        TeamManager.Tm.unitDictPlayer.Remove(unitDatas.unitId);
        SaveManager.Sm.curSavedLevel.levelUnitsSaved.Add(unitDatas);
        CanvasManager.Can.RemoveTeamCard(this.gameObject);
        TeamManager.Tm.RestorePluginFromUnit(unitDatas.unitId);

        GameManager.Gm.UpdateUnitsRelations(false);
        GameManager.Gm.SelectNode();
        Destroy(this.gameObject);
    }

    #endregion

    #region TextAndGraphics

    #region meshes

    public GameObject unitCapt;
    public GameObject unitPeon;
    public GameObject unitMob;
    public GameObject unitSentryPrime;
    public GameObject unitErrand;
    public GameObject unitGiantbug;
    public GameObject unitDisrupter;

    public GameObject unitMeshGameObject;
    public UnitMesh unitMesh;
    [SerializeField]
    private Transform meshContTransform;
    #region vfxs
    [SerializeField]
    private GameObject agressiveEffect;
    [SerializeField]
    private GameObject shootEffect;
    [SerializeField]
    private GameObject hurtEffect;
    [SerializeField]
    private GameObject damagedEffect;
    [SerializeField]
    private GameObject shieldEffect;
    [SerializeField]
    private GameObject convertEffect;
    [SerializeField]
    private GameObject disbandEffect;
    [SerializeField]
    private GameObject upgradeEffect;
    [SerializeField]
    private GameObject hackEffect;
    [SerializeField]
    private GameObject woundsMarker;

    public ParticleSystem energyTrail;
    #endregion

    #endregion

    #region LinkRay

    public GameObject unitLinkRayObj;
    public UnitLinkRay unitLinkRay;

    #endregion

    #region Unit Effects

    #region setaggroEffect

    public GameObject aggroEffectPrefab;
    public Transform aggroEffectContainer;

    [Serializable]
    public class AggroEffectItem
    {
        public Unit attackerUnit;
        public AggroEffect aggroEffect;
        public AggroEffectItem(Unit _attackerUnit, AggroEffect _aggroEffect)
        {
            attackerUnit = _attackerUnit;
            aggroEffect = _aggroEffect;
        }
    }

    public List<AggroEffectItem> aggroEffectItemsList = new List<AggroEffectItem>();


    /// <summary>
    /// Each attacker gets at most one marker, and repeat calls return early. The flag is true when
    /// the attacker's strength beats this unit's defense: 4 against 3 gives true, and 3 against 3
    /// gives false.
    /// </summary>
    public void SetAggroEffect(Unit attacker)
    {

        for (int i = 0; i < aggroEffectItemsList.Count; i++)
        {
            if (aggroEffectItemsList[i].attackerUnit == attacker)
            {
                return;
            }
        }

        AggroEffect aggroEffectRef = Instantiate(aggroEffectPrefab, aggroEffectContainer).GetComponent<AggroEffect>();
        aggroEffectRef.SetEffect(attacker.transform, (attacker.AttackStrength > DefenseStrength));
        aggroEffectItemsList.Add(new AggroEffectItem(attacker, aggroEffectRef));
    }

    /// <summary>
    /// A null attacker clears every marker, as KillUnit and UnitLeaveLevel do. The loop runs
    /// backwards because entries are removed while it walks.
    /// </summary>
    public void ClearAggroEffect(Unit attacker = null)
    {
        for (int i = aggroEffectItemsList.Count - 1; i >= 0; i--)
        {
            if (attacker == null || aggroEffectItemsList[i].attackerUnit == attacker)
            {
                Destroy(aggroEffectItemsList[i].aggroEffect.gameObject);
                aggroEffectItemsList.Remove(aggroEffectItemsList[i]);
            }
        }
    }

    /// <summary>
    /// Recomputes each marker's strength comparison, which is needed after attack or defense values
    /// change, for example through plugins.
    /// </summary>
    public void UpdateAggroEffect()
    {
        foreach (AggroEffectItem aggroEffectItem in aggroEffectItemsList)
        {
            aggroEffectItem.aggroEffect.UpdateEffect(aggroEffectItem.attackerUnit.AttackStrength > this.DefenseStrength);
        }
    }
    #endregion

    #endregion
    public bool blinkNewSkill;

    /// <summary>
    /// Player units and stressed units wait DownTimeVal plus the delay. Other units wait a random
    /// time. Example: a sentry has DownTimeVal 2, pause 3 and delta 1, so it waits between 4 and 6
    /// seconds plus the delay. A giantbug draws from -1 to 1, and Update treats any value not above
    /// zero as no down time.
    /// </summary>
    public void InitiateDownTime(float actionDelay)
    {
        actionActive = false;
        if (stressedState == true || unitDatas.unitFaction == UnitFaction.player)
        {
            // companion
            downTimeCpt = DownTimeVal + actionDelay;
        }
        else
        {
            // cube
            downTimeCpt = UnityEngine.Random.Range(DownTimeVal + actionLoopPause - actionLoopDelta, DownTimeVal + actionLoopPause + actionLoopDelta) + actionDelay;
        }
        downTimeActive = true;
    }

    /// <summary>
    /// Update counts frozenTimer down and clears the freeze and the hack effect when it runs out.
    /// </summary>
    public void FreezeUnit(float time)
    {
        unitDatas.frozenTimer = time;
        unitDatas.isFrozen = true;
        hackEffect.SetActive(true);
    }

    /// <summary>
    /// The Wounds setter refreshes the visuals first, then the clamped life total decides. Example:
    /// 3 life points with 2 wounds, hurt by 1, gives 0 and calls KillUnit. Otherwise the health
    /// image turns orange.
    /// </summary>
    public void HurtUnit(int val)
    {
        Wounds += val;
        if (CurrentLifePoints == 0)
        {
            KillUnit();
        }
        else
        {
            healthImage.color = new Color32(255, 111, 0, 140);
        }
    }

    /// <summary>
    /// Wounds stop at 0, where the colour resets.
    /// </summary>
    public void HealUnit(float val)
    {
        // Example: 2 wounds healed by 3 clamp to 0, so the health colour resets.
        Wounds = Mathf.Max(0, Wounds - val);
        if (Wounds == 0)
        {
            healthImage.color = new Color32(43, 134, 166, 140);
        }
    }
    #endregion
    #region energyTrail

    [SerializeField]
    private Transform mainContTransform;

    #endregion
    #region ModelSetUp
    /// <summary>
    /// set model and other params based on unit and faction
    /// </summary>

    public void SetParam()
    {
        stressedState = false;
        lifePoints = 3;
        downTimeVal = 1;
        moveDistance = 4;
        moveStrength = 1;
        moveMaxPathLength = 4;
        attackDistance = 0;
        attackStrengthBase = 0;
        defenseStrengthBase = 1;
        viewDistance = 4;

        gatherRate = 1;

        healDistance = 0;
        healStrength = 0;

        actionLoopPause = 3f;
        actionLoopDelta = 1f;

        techDistance = 0;
        techStrength = 0;

        hackDistance = 0;
        hackStrength = 0;

        disruptDistance = 0;
        disruptStrength = 0;

        switch (unitDatas.unitType)
        {
            case UnitType.node:
                downTimeVal = 0;
                moveDistance = 4;
                moveMaxPathLength = 4;
                defenseStrengthBase = 2;
                viewDistance = 5;
                break;
            case UnitType.sentry:
                downTimeVal = 2;
                viewDistance = 5;
                attackStrengthBase = 3;
                attackDistance = 2;
                defenseStrengthBase = 3;
                moveDistance = 2;
                break;
            case UnitType.sentryprime:
                downTimeVal = 3;
                viewDistance = 5;
                attackStrengthBase = 4;
                attackDistance = 2;
                defenseStrengthBase = 3;
                moveDistance = 3;
                break;
            case UnitType.disrupter:
                downTimeVal = 2;
                viewDistance = 5;
                disruptDistance = 2;
                disruptStrength = 3;
                moveDistance = 1;
                break;
            case UnitType.giantbug:
                downTimeVal = 0;
                moveDistance = 10;
                moveMaxPathLength = 1;
                moveStrength = 10f;
                actionLoopPause = 0;
                actionLoopDelta = 1;
                viewDistance = 40;
                break;
            default:
                break;
        }

        switch (unitDatas.unitFaction)
        {
            case UnitFaction.player:
                desiredUnitColor = colorPlayer;
                // A player node neither activates nor deactivates the link ray, so it keeps its
                // current state.
                if (unitDatas.unitType != UnitType.node)
                {
                    unitLinkRayObj.SetActive(true);
                }
                healthImage.enabled = true;
                break;
            case UnitFaction.neutral:
                desiredUnitColor = colorNeutral;
                unitLinkRayObj.SetActive(false);
                healthImage.enabled = false;
                unitUI.SetNum(-1);
                break;
            case UnitFaction.enemy:
                desiredUnitColor = colorEnemy;
                unitLinkRayObj.SetActive(false);
                healthImage.enabled = false;
                unitUI.SetNum(-1);
                break;
            default:
                break;
        }
        SetModel();
    }

    [SerializeField]
    private List<GameObject> plugMeshesLeft;

    [SerializeField]
    private List<GameObject> plugMeshesRight;

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the old mesh children still exist while the
    /// new prefab is created at local zero. A companion also rebuilds the plug meshes for both of
    /// its slots.
    /// </summary>
    private void SetModel()
    {
        foreach (Transform child in meshContTransform)
        {
            Destroy(child.gameObject);
        }

        GameObject matchingObj;

        switch (unitDatas.unitType)
        {
            case UnitType.node:
                matchingObj = unitCapt;
                break;
            case UnitType.companion:
                matchingObj = unitPeon;
                break;
            case UnitType.sentry:
                matchingObj = unitMob;
                break;
            case UnitType.errand:
                matchingObj = unitErrand;
                break;
            case UnitType.giantbug:
                matchingObj = unitGiantbug;
                break;
            case UnitType.disrupter:
                matchingObj = unitDisrupter;
                break;
            case UnitType.sentryprime:
                matchingObj = unitSentryPrime;
                break;
            default:
                matchingObj = unitPeon;
                break;
        }

        unitMeshGameObject = Instantiate(matchingObj, meshContTransform, false);
        unitMeshGameObject.transform.localPosition = Vector3.zero;

        unitMesh = unitMeshGameObject.GetComponent<UnitMesh>();

        if (unitDatas.unitType == UnitType.companion)
        {
            CompanionPlugMeshesUpgrade(0, unitDatas.pluginsActive[0]);
            CompanionPlugMeshesUpgrade(1, unitDatas.pluginsActive[1]);
        }

        // The new mesh takes the current isDisplayed state, so a rebuild does not reveal a hidden
        // unit.
        Helpers.ChangeObjectVisibility(transform, isDisplayed);
    }
    #endregion

    #region Upgrades

    /// <summary>
    /// Ignored for non-node units. The first convert upgrade also adds a companion slot. energy_cap
    /// raises the cap by 4, and structure_cap raises the base life points by 1.
    /// </summary>
    public void NodeUpgrade(ItemBlueprint blueprint)
    {
        if (unitDatas.unitType != UnitType.node)
        {
            return;
        }
        DisplayUpgradeEffect();
        switch (blueprint.blueprintType)
        {
            case ItemBlueprint.BlueprintType.convert:
                if (TeamManager.Tm.teamDatas.nodeUpgradeConvert == 0)
                {
                    DialogboxManager.Dm.AddMessageStack(new string[] { "101" });
                    TeamManager.Tm.CompanionSlots += 1;
                }
                TeamManager.Tm.teamDatas.nodeUpgradeConvert++;
                break;
            case ItemBlueprint.BlueprintType.movetile:
                TeamManager.Tm.teamDatas.nodeUpgradeMoveTile++;
                break;
            case ItemBlueprint.BlueprintType.energy_cap:
                TeamManager.Tm.EnergyCap += 4;
                break;
            case ItemBlueprint.BlueprintType.companion_cap:
                TeamManager.Tm.CompanionSlots += 1;
                break;
            case ItemBlueprint.BlueprintType.structure_cap:
                lifePoints += 1;
                break;
            case ItemBlueprint.BlueprintType.material_cap:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// When removing, the slot is cleared and its mesh is looked up from the cleared slot.
    /// </summary>
    public void CompanionUpgrade(ItemBlueprint.BlueprintType type, int slotIndex, bool adding = true)
    {
        if (adding == true)
        {
            unitDatas.pluginsActive[slotIndex] = type;
        }
        else
        {
            unitDatas.pluginsActive[slotIndex] = ItemBlueprint.BlueprintType.none;
        }
        // The plug mesh is refreshed from the slot's new value. If this unit is selected, its tile
        // actions are recomputed, because plugin changes alter ranges and strengths.
        DisplayUpgradeEffect();
        CompanionPlugMeshesUpgrade(slotIndex, unitDatas.pluginsActive[slotIndex]);

        if (GameManager.Gm.selectedUnit == this)
        {
            GameManager.Gm.StoreAllTileActions();
        }
    }

    /// <summary>
    /// Maps the blueprint type to an index into the mesh lists. Attack, none and any other unlisted
    /// type use index 0, so both lists need at least nine entries. Slot 1 uses the left list and
    /// slot, and any other slot uses the right.
    /// </summary>
    private void CompanionPlugMeshesUpgrade(int slotIndex, ItemBlueprint.BlueprintType type)
    {
        int meshIndex = 0;

        switch (type)
        {
            case ItemBlueprint.BlueprintType.scout:
                meshIndex = 1;
                break;
            case ItemBlueprint.BlueprintType.repair:
                meshIndex = 2;
                break;
            case ItemBlueprint.BlueprintType.protect:
                meshIndex = 3;
                break;
            case ItemBlueprint.BlueprintType.gather:
                meshIndex = 4;
                break;
            case ItemBlueprint.BlueprintType.swaptile:
                meshIndex = 5;
                break;
            case ItemBlueprint.BlueprintType.flatten:
                meshIndex = 6;
                break;
            case ItemBlueprint.BlueprintType.decoy:
                meshIndex = 7;
                break;
            case ItemBlueprint.BlueprintType.hack:
                meshIndex = 8;
                break;
            default:
                meshIndex = 0;
                break;
        }

        if (slotIndex == 1)
        {
            foreach (Transform child in unitMesh.plugSlotLeft)
            {
                Destroy(child.gameObject);
            }
            Instantiate(plugMeshesLeft[meshIndex], unitMesh.plugSlotLeft, false);
        }
        else
        {
            foreach (Transform child in unitMesh.plugSlotRight)
            {
                Destroy(child.gameObject);
            }
            Instantiate(plugMeshesRight[meshIndex], unitMesh.plugSlotRight, false);
        }
    }
    #endregion

    #region VFX params handling    

    /// <summary>
    /// These references let a restart or OnDestroy stop the coroutine that is running.
    /// </summary>
    IEnumerator upgradeCoroutine;
    IEnumerator disbandCoroutine;

    /// <summary>
    /// Stopping the previous run first means the 5-second timer counts from the latest call.
    /// Otherwise an earlier run could hide the effect too soon.
    /// </summary>
    public void DisplayUpgradeEffect()
    {
        if (upgradeCoroutine != null)
        {
            StopCoroutine(upgradeCoroutine);
        }
        upgradeCoroutine = DisplayUpgradeEffectCoroutine();

        StartCoroutine(upgradeCoroutine);
    }

    public IEnumerator DisplayUpgradeEffectCoroutine()
    {

        upgradeEffect.SetActive(true);
        yield return new WaitForSeconds(5f);
        upgradeEffect.SetActive(false);
    }


    /// <summary>
    /// This coroutine does not start itself and is not tracked. The caller must pass it to
    /// StartCoroutine, and overlapping runs are not cancelled.
    /// </summary>
    public IEnumerator DisplayConvertEffect()
    {
        convertEffect.SetActive(true);
        yield return new WaitForSeconds(5f);
        convertEffect.SetActive(false);
    }

    /// <summary>
    /// Works like DisplayUpgradeEffect: a new call restarts the 5-second timer.
    /// </summary>
    public void DisplayDisbandEffect()
    {
        if (disbandCoroutine != null)
        {
            StopCoroutine(disbandCoroutine);
        }
        disbandCoroutine = DisplayDisbandEffectCoroutine();

        StartCoroutine(disbandCoroutine);
    }

    private IEnumerator DisplayDisbandEffectCoroutine()
    {
        disbandEffect.SetActive(true);
        yield return new WaitForSeconds(5f);
        disbandEffect.SetActive(false);
    }

    #endregion

    #region utils
    /// <summary>
    /// Counts how many of slots 0 and 1 hold the given type, so the result is 0, 1 or 2.
    /// pluginsActive must have at least two entries. Passing none counts the empty slots.
    /// </summary>
    public int TestPluginsActive(ItemBlueprint.BlueprintType blueprintType)
    {
        int testCount = 0;
        for (int i = 0; i < 2; i++)
        {
            if (unitDatas.pluginsActive[i] == blueprintType)
            {
                testCount += 1;
            }
        }
        return testCount;
    }
    #endregion
    #endregion
}
