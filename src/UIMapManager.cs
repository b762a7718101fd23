/*
 * Fills and animates the world-map panel from save data. Start caches containers and collects
 * every level and path child, hiding each at alpha 0. DisplayMap(true) resets the three unit lists
 * and calls DisplayLevelData for the current level and for each saved level. Its DisplayPics step
 * draws element, item and unit pictograms and fills the saved and lost lists. Only then does
 * DisplayMapListData build the name labels and size the three containers, before a DOTween
 * sequence shows the panel; DisplayMap(false) fades it out. Levels and paths are matched to save
 * data by GameObject name.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMapManager : MonoBehaviour
{
    // Singleton system

    private static UIMapManager _uimap;
    public static UIMapManager UiMap => _uimap;

    // Ui Map Main Parameters

    public GameObject mapBoard;
    public CanvasGroup mapCanvasGroup;
    public RectTransform mapRectTransform;

    /// <summary>
    /// Current show or hide tween; each DisplayMap call kills it before building a new one, so two
    /// sequences never drive the panel at once.
    /// </summary>
    private Sequence displayPanelSeq;

    [SerializeField]
    private AnimationCurve displayCurvePosition = null;
    [SerializeField]
    private AnimationCurve displayCurveAlpha = null;
    [SerializeField]
    private AnimationCurve hideCurveAlpha = null;

    // Ui Map Labels

    [SerializeField]
    private GameObject unitPictEnemy = null;
    [SerializeField]
    private GameObject unitPictErrand = null;
    [SerializeField]
    private GameObject unitPictLeft = null;
    [SerializeField]
    private GameObject unitPictLost = null;

    [SerializeField]
    private GameObject unitLabel = null;

    [SerializeField]
    private GameObject doorClosePict = null;
    [SerializeField]
    private GameObject doorOpenPict = null;

    [SerializeField]
    private GameObject itemUsedPict = null;
    [SerializeField]
    private GameObject itemDefaultPict = null;
    
    [SerializeField]
    private GameObject elementOffPict = null;
    [SerializeField]
    private GameObject elementOnPict = null;

    // Ui Map Levels Parameters
    [SerializeField]
    private Transform UiMapLevelsCont = null;
    [SerializeField]
    private List<MapLevel> UiMapLevelsList = new List<MapLevel>();

    // Ui Map Levels Path Parameters
    [SerializeField]
    private Transform UiMapPathsCont = null;
    [SerializeField]
    private List<GameObject> UiMapPathsList = new List<GameObject>();

    // Ui Map Unit Lists Parameters
    [SerializeField]
    private Transform currentMainCont = null;
    private RectTransform currentMainContRectransform;
    [SerializeField]
    private Transform currentLabelCont = null;
    [SerializeField]
    private int currentMainContWidth;
    [SerializeField]
    private Transform savedMainCont = null;
    private RectTransform savedMainContRectransform;
    [SerializeField]
    private Transform savedLabelCont = null;
    [SerializeField]
    private int savedMainContWidth;
    [SerializeField]
    private Transform lostMainCont = null;
    private RectTransform lostMainContRectransform;
    [SerializeField]
    private Transform lostLabelCont = null;
    [SerializeField]
    private int lostMainContWidth;

    /// <summary>
    /// Rebuilt as empty lists on each DisplayMap(true); the saved and lost ones are filled by
    /// DisplayPics, the current one by DisplayMapListData.
    /// </summary>
    private List<UnitDatas> currentUnitList;
    private List<UnitDatas> savedUnitList;
    private List<UnitDatas> lostUnitList;

    /// <summary>
    /// A second instance destroys its GameObject and returns before it can overwrite _uimap.
    /// </summary>
    private void Awake()
    {
        if (_uimap != null && _uimap != this)
        {
            Destroy(this.gameObject);
            return;
        }

        _uimap = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        currentMainContRectransform = currentMainCont.GetComponent<RectTransform>();
        savedMainContRectransform = savedMainCont.GetComponent<RectTransform>();
        lostMainContRectransform = lostMainCont.GetComponent<RectTransform>();

        // Every child of the levels container must have MapLevel and CanvasGroup components; it
        // stays hidden at alpha 0 until DisplayLevelData reveals it.
        foreach (Transform child in UiMapLevelsCont)
        {
            UiMapLevelsList.Add(child.GetComponent<MapLevel>());
            child.GetComponent<CanvasGroup>().alpha = 0;
        }
        // Path children are hidden the same way and only become visible through DisplayPath.
        foreach (Transform child in UiMapPathsCont)
        {
            UiMapPathsList.Add(child.gameObject);
            child.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    /// <summary>
    /// isOn true rebuilds all map content from save data and then plays the show tween; false only
    /// plays the hide tween and leaves the content as it was.
    /// </summary>
    public void DisplayMap(bool isOn)
    {
        if (isOn)
        {
            // Fresh lists each time the map opens, so units from an earlier opening are not
            // counted again when DisplayPics adds to them.
            currentUnitList = new List<UnitDatas>();
            savedUnitList = new List<UnitDatas>();
            lostUnitList = new List<UnitDatas>();

            for (int i = 0; i < UiMapLevelsList.Count; i++)
            {
                // The current level is drawn with isCurrent true, reading
                // SaveManager.Sm.curSavedLevel, and the outer loop then moves on to the next
                // level.
                if (SaveManager.Sm.saveGameData.curLevelName == UiMapLevelsList[i].name)
                {
                    DisplayLevelData(i, true);
                    continue;
                }

                // Any other level is drawn only if its name appears in savedLevels; levels with no
                // entry stay at alpha 0.
                foreach (SaveLevel item in SaveManager.Sm.saveGameData.savedLevels)
                {
                    if (item.levelName == UiMapLevelsList[i].name)
                    {
                        DisplayLevelData(i, false);
                        continue;
                    }
                }
            }
            // Must run after the loop, since the saved and lost lists it turns into labels are
            // filled by DisplayPics during it.
            DisplayMapListData();

            displayPanelSeq.Kill();

            displayPanelSeq = DOTween.Sequence();
            // Zero-length tween that snaps the scale to 1.01, so the following scale-down to 1
            // starts from a slightly enlarged panel.
            displayPanelSeq.Append(mapRectTransform.DOScale(1.01f, 0.0f));
            displayPanelSeq.Append(mapCanvasGroup.DOFade(1f, 0.4f).SetEase(displayCurveAlpha));
            // Join makes the punch and the scale-down run during the same 0.4 s as the fade,
            // rather than after it.
            displayPanelSeq.Join(mapRectTransform.DOPunchPosition(new Vector3(0f, 20f, 0f), 0.4f, 10, 1f).SetEase(displayCurvePosition));
            displayPanelSeq.Join(mapRectTransform.DOScale(1f, 0.4f).SetEase(Ease.InCubic));
            // Input is enabled only once the show sequence finishes, so the panel can't be clicked
            // while it animates in.
            displayPanelSeq.OnComplete(() =>
            {
                mapCanvasGroup.interactable = true;
                mapCanvasGroup.blocksRaycasts = true;
            });
        }
        else
        {
            displayPanelSeq.Kill();
            displayPanelSeq = DOTween.Sequence();

            // Fade to 0 and grow to 1.01 together over 0.4 s; 1.01 is also the scale the next show
            // sequence snaps to first.
            displayPanelSeq.Append(mapCanvasGroup.DOFade(0f, 0.4f).SetEase(Ease.OutCubic));
            displayPanelSeq.Join(mapRectTransform.DOScale(1.01f, 0.4f).SetEase(Ease.OutCubic));
            // Input is switched off only at the end, so the panel still receives clicks during the
            // 0.4 s fade-out.
            displayPanelSeq.OnComplete(() =>
            {
                mapCanvasGroup.interactable = false;
                mapCanvasGroup.blocksRaycasts = false;
            });
        }
    }

    /// <summary>
    /// Rebuilds the three label columns (current team, saved, lost), computes each container width,
    /// and places the saved and lost containers to the right of the current one.
    /// </summary>
    private void DisplayMapListData()
    {
        // Destroy is deferred to the end of the frame, so the old labels are still children while
        // the new ones are added.
        foreach (Transform child in currentLabelCont)
        {
            Destroy(child.gameObject);
        }

        foreach (var item in TeamManager.Tm.unitDictPlayer)
        {
            if (!item.Value.unitDatas.unitIsNode)
            {
                currentUnitList.Add(item.Value.unitDatas);
            }
        }

        // A team with a single entry shows "none" instead of names; with two or more entries, each
        // non-node unit gets one label.
        if (TeamManager.Tm.unitDictPlayer.Count > 1)
        {
            foreach (var item in TeamManager.Tm.unitDictPlayer)
            {
                if (!item.Value.unitDatas.unitIsNode)
                {
                    GameObject go = Instantiate(unitLabel, currentLabelCont);
                    go.GetComponent<Text>().text = item.Value.unitDatas.unitName;
                }
            }
        }
        else
        {
            GameObject go = Instantiate(unitLabel, currentLabelCont);
            go.GetComponent<Text>().text = "none";
        }

        // Integer division runs before Mathf.Floor. The node gets no label, so 6 team entries are
        // 5 names: (6 - 2) / 4 = 1, and 18 + 60 * 2 = 138; 4 names still fit in one 78-wide slot.
        currentMainContWidth = (int)(18f + (60f * (Mathf.Floor((TeamManager.Tm.unitDictPlayer.Count - 2) / 4) + 1)));

        foreach (Transform child in savedLabelCont)
        {
            Destroy(child.gameObject);
        }

        if (savedUnitList.Count > 0)
        {
            foreach (var item in savedUnitList)
            {
                GameObject go = Instantiate(unitLabel, savedLabelCont);
                go.GetComponent<Text>().text = item.unitName;
            }
        }
        else
        {
            GameObject go = Instantiate(unitLabel, savedLabelCont);
            go.GetComponent<Text>().text = "none";
        }


        // For example, 5 saved units give 4 / 4 + 1 = 2 slots, so the width is 138. With 0 to 4
        // units the width is 78, which leaves room for the "none" label.
        savedMainContWidth = (int)(18f + (60f * (Mathf.Floor((savedUnitList.Count - 1) / 4) + 1)));

        foreach (Transform child in lostLabelCont)
        {
            Destroy(child.gameObject);
        }

        if (lostUnitList.Count > 0)
        {
            foreach (var item in lostUnitList)
            {
                GameObject go = Instantiate(unitLabel, lostLabelCont);
                go.GetComponent<Text>().text = item.unitName;
            }
        }
        else
        {
            GameObject go = Instantiate(unitLabel, lostLabelCont);
            go.GetComponent<Text>().text = "none";
        }

        // Same column rule as the saved list: 9 lost units give 8 / 4 = 2, so 18 + 60 * 3 = 198,
        // while 0 units give -1 / 4, which C# truncates to 0, and so 78.
        lostMainContWidth = (int)(18f + (60f * (Mathf.Floor((lostUnitList.Count - 1) / 4) + 1)));

        // Containers are laid out left to right with a 24 gap: with widths 138, 78 and 78 the
        // saved container sits at x 162 and the lost one at 138 + 24 + 78 + 24 = 264.
        savedMainCont.localPosition = new Vector2(currentMainContWidth + 24, 0);
        lostMainCont.localPosition = new Vector2(currentMainContWidth + 24 + savedMainContWidth + 24, 0);
    }

    /// <summary>
    /// Reveals one level panel, lights its recorded paths and redraws its pictograms; isCurrent
    /// selects the live save data and the highlighted frame.
    /// </summary>
    private void DisplayLevelData(int index, bool isCurrent)
    {
        UiMapLevelsList[index].GetComponent<CanvasGroup>().alpha = 1;
        DisplayPath(UiMapLevelsList[index].name);
        DisplayPics(index, isCurrent);
    }

    /// <summary>
    /// Path objects are named after the level, an underscore and a path entry, so a level lvl whose
    /// levelPath holds x lights the object lvl_x. Paths are only ever turned on here, never off.
    /// </summary>
    private void DisplayPath(string levelName)
    {
        foreach (GameObject item in UiMapPathsList)
        {
            // The same SaveLevel is looked up again for every path object; if the lookup returns
            // null, nothing is lit for this level.
            SaveLevel saveLevel = SaveManager.Sm.GetSaveLevel(levelName);

            if (saveLevel != null)
            {
                foreach (string pathName in saveLevel.levelPath)
                {
                    if (item.name == levelName + "_" + pathName)
                    {
                        item.GetComponent<CanvasGroup>().alpha = 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the level's five pictogram containers and rebuilds them from the chosen SaveLevel. It
    /// then appends that level's saved and lost units to the shared lists that DisplayMapListData
    /// reads later.
    /// </summary>
    private void DisplayPics(int index, bool isCurrent)
    {
        foreach (Transform child in UiMapLevelsList[index].EnnemyCont.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in UiMapLevelsList[index].ErrandsCont.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in UiMapLevelsList[index].DoorsCont.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in UiMapLevelsList[index].ItemCont.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in UiMapLevelsList[index].ElementsCont.transform)
        {
            Destroy(child.gameObject);
        }

        SaveLevel saveLevel = null;
        // The frame marks the current level and is switched off on every other one.
        UiMapLevelsList[index].SetFrameActive(isCurrent);
        // Retrieve the level to display
        if (isCurrent)
        {
            // The current level is read from curSavedLevel rather than searched for in
            // savedLevels; other levels take the first savedLevels entry with the same name.
            saveLevel = SaveManager.Sm.curSavedLevel;
        }
        else
        {
            foreach (SaveLevel item in SaveManager.Sm.saveGameData.savedLevels)
            {
                if (item.levelName == UiMapLevelsList[index].name)
                {
                    saveLevel = item;
                    break;
                }
            }
        }

        // With no data the containers stay empty, and this level adds nothing to the saved and
        // lost lists.
        if (saveLevel == null)
        {
            Debug.Log("Erreur : Level Null");
            return;
        }
        // Display Data
        #region < DISPLAY ELEMENTS >
        switch (saveLevel.levelName)
        {
            // One level shows four element markers in the fixed order energy, entropy, empathy,
            // memory, each on or off from its own global flag.
            case "level_D_000000":
                if (SaveManager.Sm.GetGlobalDataItem("elementActiveEnergy").isActive)
                {
                    Instantiate(elementOnPict, UiMapLevelsList[index].ElementsCont);
                }
                else
                {
                    Instantiate(elementOffPict, UiMapLevelsList[index].ElementsCont);
                }

                if (SaveManager.Sm.GetGlobalDataItem("elementActiveEntropy").isActive)
                {
                    Instantiate(elementOnPict, UiMapLevelsList[index].ElementsCont);
                }
                else
                {
                    Instantiate(elementOffPict, UiMapLevelsList[index].ElementsCont);
                }
                if (SaveManager.Sm.GetGlobalDataItem("elementActiveEmpathy").isActive)
                {
                    Instantiate(elementOnPict, UiMapLevelsList[index].ElementsCont);
                }
                else
                {
                    Instantiate(elementOffPict, UiMapLevelsList[index].ElementsCont);
                }
                if (SaveManager.Sm.GetGlobalDataItem("elementActiveMemory").isActive)
                {
                    Instantiate(elementOnPict, UiMapLevelsList[index].ElementsCont);
                }
                else
                {
                    Instantiate(elementOffPict, UiMapLevelsList[index].ElementsCont);
                }
                break;
            // The four levels from here on each show a single key marker driven by their own
            // global flag; any other level gets no element markers.
            case "level_G_010100":
                if (SaveManager.Sm.GetGlobalDataItem("mainKeyActiveEnergy").isActive)
                {
                    Instantiate(elementOnPict, UiMapLevelsList[index].ElementsCont);
                }
                else
                {
                    Instantiate(elementOffPict, UiMapLevelsList[index].ElementsCont);
                }
                break;
            case "level_Q_110010":
                if (SaveManager.Sm.GetGlobalDataItem("mainKeyActiveEmpathy").isActive)
                {
                    Instantiate(elementOnPict, UiMapLevelsList[index].ElementsCont);
                }
                else
                {
                    Instantiate(elementOffPict, UiMapLevelsList[index].ElementsCont);
                }
                break;
            case "level_N_101000":
                if (SaveManager.Sm.GetGlobalDataItem("mainKeyActiveMemory").isActive)
                {
                    Instantiate(elementOnPict, UiMapLevelsList[index].ElementsCont);
                }
                else
                {
                    Instantiate(elementOffPict, UiMapLevelsList[index].ElementsCont);
                }
                break;
            case "level_J_011110":
                if (SaveManager.Sm.GetGlobalDataItem("mainKeyActiveEntropy").isActive)
                {
                    Instantiate(elementOnPict, UiMapLevelsList[index].ElementsCont);
                }
                else
                {
                    Instantiate(elementOffPict, UiMapLevelsList[index].ElementsCont);
                }
                break;
            default:
                break;
        }
        #endregion

        #region < DISPLAY ITEMS >
        // Doors and blueprints add an open/used or closed/default pictogram; portals instead
        // recolour existing portal images; other item types draw nothing.
        foreach (ItemDatas item in saveLevel.levelItems)
        {
            switch (item.itemType)
            {
                case ItemDatas.ItemType.door:
                    if (item.isUsed)
                    {
                        Instantiate(doorOpenPict, UiMapLevelsList[index].DoorsCont);
                    }
                    else
                    {
                        Instantiate(doorClosePict, UiMapLevelsList[index].DoorsCont);
                    }
                    break;
                case ItemDatas.ItemType.portal:
                    // A portal image matches an item whose itemId is "portal_" followed by the
                    // image's name.
                    foreach (GameObject portal in UiMapLevelsList[index].portals)
                    {
                        if (item.itemId == "portal_" + portal.name)
                        {
                            // Three states take the three colours below in order: operational and
                            // used; not operational, whatever isUsed says; and operational but
                            // unused.
                            if (item.isOperational  && item.isUsed)
                            {
                                portal.GetComponent<Image>().color = new Color32(80, 227, 194, 255);
                            }
                            else if (!item.isOperational)
                            {
                                portal.GetComponent<Image>().color = new Color32(255, 46, 136, 255);
                            }
                            else
                            {
                                portal.GetComponent<Image>().color = new Color32(222, 222, 217, 255);
                            }
                        }
                    }
                    break;
                case ItemDatas.ItemType.blueprint:
                    if (item.isUsed)
                    {
                        Instantiate(itemUsedPict, UiMapLevelsList[index].ItemCont);
                    }
                    else
                    {
                        Instantiate(itemDefaultPict, UiMapLevelsList[index].ItemCont);
                    }
                    break;
                default:
                    break;
            }

        }
        #endregion

        #region < DISPLAY UNITS >
        // Enemies and neutral units are drawn; a neutral that has been a companion gets the left
        // pictogram, otherwise the errand one, and other factions get none.
        foreach (UnitDatas item in saveLevel.levelUnits)
        {
            if (item.unitFaction == Unit.UnitFaction.enemy)
            {
                Instantiate(unitPictEnemy, UiMapLevelsList[index].EnnemyCont);
            }
            else if (item.unitFaction == Unit.UnitFaction.neutral)
            {
                if (item.hasBeenCompanion)
                {
                    Instantiate(unitPictLeft, UiMapLevelsList[index].ErrandsCont);
                }
                else
                {
                    Instantiate(unitPictErrand, UiMapLevelsList[index].ErrandsCont);
                }
            }
        }
        // Only units of the default faction are counted as saved; they get no pictogram here, only
        // a label later.
        foreach (UnitDatas item in saveLevel.levelUnitsSaved)
        {
            if (item.unitFaction == default(Unit.UnitFaction))
            {
                savedUnitList.Add(item);
            }
        }
        foreach (UnitDatas item in saveLevel.levelUnitsLost)
        {
            // Lost default-faction units get a pictogram in the errands container as well as a
            // label.
            if (item.unitFaction == default(Unit.UnitFaction))
            {
                Instantiate(unitPictLost, UiMapLevelsList[index].ErrandsCont);
                lostUnitList.Add(item);
            }
        } 
        #endregion
    }
}
