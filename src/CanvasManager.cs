/*
 * Runs the HUD through the static Can accessor: it keeps the team card row in step with the
 * player's units, stacks scan cards for items and units, and switches between the config, map, log
 * and main menu panels. Panel changes take two steps: ChangePanel closes whatever currentPanelType
 * names, then GetNextPanel opens nextPanelType and sets which HUD buttons show, pausing the game
 * for config and map. Card order follows TeamManager's player unit list, and selection events from
 * EventManager refresh which card is highlighted.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CanvasManager : MonoBehaviour
{
    /// <summary>
    /// Single instance behind Can; Awake destroys the game object of any later duplicate.
    /// </summary>
    private static CanvasManager _can;

    [Header("refs")]
    [SerializeField] private GameObject teamCardsHolder;
    [SerializeField] private GameObject teamCardsEmptyHolder;
    [SerializeField] private GameObject teamUnitCard;
    [SerializeField] private GameObject teamUnitCardEmpty;
    [SerializeField] private TextMeshProUGUI availableSlotText;
    /// <summary>
    /// Cards in creation order; that order is also the order in which displayed cards are stacked.
    /// </summary>
    [SerializeField] private List<ScanCard> scanCardsList;
    [SerializeField] private Transform scanCardsContainer;
    [SerializeField] private GameObject scanCardPrefab;

    public UIRessourcesAmount uiRessourcesAmount;
    public InfoUnitCard infoUnitCard;
    public GameObject gameOverPanel;
    public GameObject fadeScreen;
    public GameObject helpBoard;

    [SerializeField] private GameObject mainMenu;
    public CanvasGroup mainMenuCanvasGroup;
    public RectTransform mainMenuRectTransform;
    private Sequence displayMainMenulSeq;
    [SerializeField] private AnimationCurve displayMainMenuCurveAlpha;
    [SerializeField] private AnimationCurve hideMainMenuCurveAlpha;

    [SerializeField] private GameObject prefsMenu;
    [SerializeField] private GameObject prefsMenuBtn;

    [SerializeField] private UIButtonHud mapUIButtonHud;
    [SerializeField] private UIButtonHud configUIButtonHud;
    [SerializeField] private UIButtonHud logUIButtonHud;
    [SerializeField] private UIButtonHud menuUIButtonHud;
    public OverActionMenu overActionMenu;
    [SerializeField] private CanvasGroup canvasGroup;
    public GameObject btnUnitconfig;

    /// <summary>
    /// Set by FadeHud; while true, UpdateTeamCardPlugin does nothing.
    /// </summary>
    public bool hudFaded;

    /// <summary>
    /// None means no panel is open and all four HUD buttons are shown.
    /// </summary>
    public enum PanelType
    {
        None,
        Config,
        Map,
        Log,
        Menu
    }

    [Header("read only")]
    public bool configPanelOpened;
    public bool mapPanelOpened;
    public bool logsPanelOpened;
    public bool menuPanelOpened;
    public bool helpPanelOpened;

    /// <summary>
    /// nextPanelType holds the request only between ChangePanel and GetNextPanel, which moves it
    /// into currentPanelType and resets it to None.
    /// </summary>
    public PanelType nextPanelType;
    public PanelType currentPanelType;

    public static CanvasManager Can
    {
        get { return _can; }
    }

    private void Awake()
    {
        if (_can != null && _can != this)
            Destroy(this.gameObject);
        else
        {
            _can = this;
        }
    }

    /// <summary>
    /// Subscribes only while enabled; OnDisable removes the same handler so a disabled manager
    /// stops receiving selection events.
    /// </summary>
    private void OnEnable()
    {
        EventManager.OnSelectUnit += UpdateTeamSelection;
    }

    private void OnDisable()
    {
        EventManager.OnSelectUnit -= UpdateTeamSelection;
    }

    /// <summary>
    /// Hiding turns interaction off at once and fades over 0.3 s; showing turns it back on at once
    /// and fades over 0.9 s. Showing also clears the selected unit's new-skill blink flag. A
    /// selected unit must exist, since it is read on both paths.
    /// </summary>
    public void FadeHud(bool faded = true)
    {
        hudFaded = faded;
        if (faded)
        {
            canvasGroup.interactable = false;
            canvasGroup.DOFade(0, 0.3f).SetEase(Ease.InCubic);
        }
        else
        {
            canvasGroup.interactable = true;
            canvasGroup.DOFade(1, 0.9f).SetEase(Ease.InCubic);
        }
        if (GameManager.Gm.selectedUnit.blinkNewSkill && hudFaded==false)
        {
            GameManager.Gm.selectedUnit.blinkNewSkill = false;
        }
    }

    /// <summary>
    /// Cross-fades the screen image to alpha a over 0.4 s, then deactivates the object 0.5 s later,
    /// just after the fade ends.
    /// </summary>
    public void FadeScreen(float a = 0.0f, float d = 0.0f)
    {
        fadeScreen.GetComponent<Image>().CrossFadeAlpha(a, 0.4f, false);
        Invoke("DeactivateFadescreen", 0.5f);
    }

    /// <summary>
    /// Called through Invoke by its name string, so renaming it breaks the delayed call.
    /// </summary>
    void DeactivateFadescreen()
    {
        fadeScreen.SetActive(false);
    }

    public void DisplayGameoverPanel()
    {
        gameOverPanel.SetActive(true);
    }

    /// <summary>
    /// The highlight comes from GameManager's selected unit, read inside SetCardActive.
    /// </summary>
    public void UpdateTeamSelection(Unit unit)
    {
        SetCardActive();
    }

    /// <summary>
    /// Parents the new card without keeping its world position so it fits the layout group, then
    /// reorders every card.
    /// </summary>
    public void AddTeamCard(GameObject unitObj)
    {
        GameObject tuc = GameObject.Instantiate(teamUnitCard);
        tuc.GetComponent<TeamUnitCard>().unitObj = unitObj;
        tuc.transform.SetParent(teamCardsHolder.transform, false);
        UpdateTeamCardNums();
    }

    /// <summary>
    /// Refreshes the name on every card in the row, then renumbers them all.
    /// </summary>
    public void UpdateTeamCard(GameObject unitObj)
    {
        Debug.Log("UpdateTeamCard");
        foreach (Transform child in teamCardsHolder.transform)
        {
            child.GetComponent<TeamUnitCard>().UpdateName();
        }
        UpdateTeamCardNums();
    }

    /// <summary>
    /// Removes every card bound to unitObj and refreshes the slot text. Renumbering is delayed
    /// because Destroy only takes effect at the end of the frame, so the cards being removed would
    /// still be counted.
    /// </summary>
    public void RemoveTeamCard(GameObject unitObj)
    {
        foreach (Transform child in teamCardsHolder.transform)
        {
            if (unitObj == child.GetComponent<TeamUnitCard>().unitObj)
            {
                Destroy(child.gameObject);
            }
        }
        UpdateTeamCardEmpty();
        StartCoroutine(DelayedUpdateTeamCardNums());
    }

    IEnumerator DelayedUpdateTeamCardNums()
    {
        // Even a zero wait resumes on a later frame, after destroyed children have left the
        // hierarchy.
        yield return new WaitForSeconds(0f);
        UpdateTeamCardNums();
    }

    public void RemoveAllTeamCard()
    {
        foreach (Transform child in teamCardsHolder.transform)
        {
            Destroy(child.gameObject);
        }
        // Deferred for the same reason as in RemoveTeamCard.
        StartCoroutine(DelayedUpdateTeamCardNums());
    }

    /// <summary>
    /// Disables only the cards bound to unitObj; EnabledAllTeamCard turns every card back on.
    /// </summary>
    public void DisableTeamCard(GameObject unitObj)
    {
        foreach (Transform child in teamCardsHolder.transform)
        {
            if (unitObj == child.GetComponent<TeamUnitCard>().unitObj)
            {
                child.GetComponent<TeamUnitCard>().cardEnabled(false);
            }
        }
    }

    public void EnabledAllTeamCard()
    {
        foreach (Transform child in teamCardsHolder.transform)
        {
            child.GetComponent<TeamUnitCard>().cardEnabled(true);
        }
    }

    /// <summary>
    /// Fills each card's two plugin slots. For node units, slot 1 shows lift tile when
    /// MovetileStrength is positive and slot 2 shows control when ConvertStrength is positive;
    /// otherwise each slot is cleared. For other units, a nonzero pluginsActive entry is shown by
    /// its number, an empty entry offers an add button when TeamManager reports available collected
    /// items, and otherwise the slot is cleared with true. Cards without a unit are skipped.
    /// </summary>
    public void UpdateTeamCardPlugin(bool addNew = false)
    {
        if (!hudFaded)
        {
            foreach (Transform child in teamCardsHolder.transform)
            {
                Unit u = child.GetComponent<TeamUnitCard>().thisUnit;
                if (u != null)
                {
                    if (u.UnitIsNode)
                    {
                        if (u.MovetileStrength > 0)
                        {
                            child.GetComponent<TeamUnitCard>().plugin1.GetComponent<UITeamUnitCardPlugin>()
                                .SetupPlugin("lift tile");
                        }
                        else
                        {
                            child.GetComponent<TeamUnitCard>().plugin1.GetComponent<UITeamUnitCardPlugin>().ClearPlugin();
                        }

                        if (u.ConvertStrength > 0)
                        {
                            child.GetComponent<TeamUnitCard>().plugin2.GetComponent<UITeamUnitCardPlugin>()
                                .SetupPlugin("control");
                        }
                        else
                        {
                            child.GetComponent<TeamUnitCard>().plugin2.GetComponent<UITeamUnitCardPlugin>().ClearPlugin();
                        }
                    }
                    else
                    {
                        if (u.unitDatas.pluginsActive[0] != 0)
                        {
                            child.GetComponent<TeamUnitCard>().plugin1.GetComponent<UITeamUnitCardPlugin>()
                                .SetupPlugin(u.unitDatas.pluginsActive[0].ToString());
                        }
                        else if (TeamManager.Tm.GetAvailableCollectedItem() > 0)
                        {
                            child.GetComponent<TeamUnitCard>().plugin1.GetComponent<UITeamUnitCardPlugin>()
                                .ActivateAddButton(addNew);
                        }
                        else
                        {
                            child.GetComponent<TeamUnitCard>().plugin1.GetComponent<UITeamUnitCardPlugin>().ClearPlugin(true);
                        }

                        if (u.unitDatas.pluginsActive[1] != 0)
                        {
                            child.GetComponent<TeamUnitCard>().plugin2.GetComponent<UITeamUnitCardPlugin>()
                                .SetupPlugin(u.unitDatas.pluginsActive[1].ToString());
                        }
                        else if (TeamManager.Tm.GetAvailableCollectedItem() > 0)
                        {
                            child.GetComponent<TeamUnitCard>().plugin2.GetComponent<UITeamUnitCardPlugin>()
                                .ActivateAddButton(addNew);
                        }
                        else
                        {
                            child.GetComponent<TeamUnitCard>().plugin2.GetComponent<UITeamUnitCardPlugin>().ClearPlugin(true);
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Two passes. First each card moves to the sibling index of its unit's place in
    /// UnitListPlayer, so with units A, B, C the card for C ends third. Then cards are numbered 0,
    /// 1, 2 in the resulting hierarchy order. A card whose unit is not in the list is not moved,
    /// but it is still numbered wherever it ends up.
    /// </summary>
    private void UpdateTeamCardNums()
    {
        int cnt = 0;
        foreach (Unit u in TeamManager.Tm.UnitListPlayer)
        {
            foreach (Transform child in teamCardsHolder.transform)
            {
                if (child.GetComponent<TeamUnitCard>().thisUnit == u)
                {
                    child.SetSiblingIndex(cnt);
                }
            }
            cnt++;
        }
        cnt = 0;
        foreach (Transform child in teamCardsHolder.transform)
        {
            child.GetComponent<TeamUnitCard>().SetNumValue(cnt);
            cnt++;
        }
    }

    public void UpdateTeamCardEmpty()
    {
        //first check if there are companion slots avaible
        int nbEmptySlots = 0;
        // With no companion slots the count stays 0. Otherwise it is slots minus one less than the
        // dictionary count: 3 slots and 2 entries give 3 - 1 = 2 and the plural "available slots
        // [2]".
        if (TeamManager.Tm.teamDatas.companionSlots > 0)
        {
            nbEmptySlots = TeamManager.Tm.teamDatas.companionSlots - (TeamManager.Tm.unitDictPlayer.Count - 1);
        }

        if (nbEmptySlots > 1)
            availableSlotText.text = "available slots [" + nbEmptySlots.ToString() + "]";
        else
            availableSlotText.text = "available slot [" + nbEmptySlots.ToString() + "]";
    }

    /// <summary>
    /// Marks as active only the card whose unit id matches the selected unit's id and deactivates
    /// the rest; cards without a unit are left untouched. Needs a selected unit.
    /// </summary>
    public void SetCardActive()
    {
        string id = GameManager.Gm.selectedUnit.unitDatas.unitId;
        foreach (Transform child in teamCardsHolder.transform)
        {
            TeamUnitCard card = child.GetComponent<TeamUnitCard>();
            if (card.thisUnit != null)
            {
                card.SetCardActive((id == card.thisUnit.unitDatas.unitId) ? true : false);
            }
        }
    }

    /// <summary>
    /// Marks as hovered only the card whose unit id equals unitId; every other card that has a unit
    /// is un-hovered.
    /// </summary>
    public void SetCardOver(string unitId = "")
    {
        foreach (Transform child in teamCardsHolder.transform)
        {
            TeamUnitCard card = child.GetComponent<TeamUnitCard>();
            if (card.thisUnit != null)
            {
                card.SetCardOver((unitId == card.thisUnit.unitDatas.unitId) ? true : false);
            }
        }
    }

    public void UpdateRangeToggle()
    {
        foreach (Transform child in teamCardsHolder.transform)
        {
            TeamUnitCard card = child.GetComponent<TeamUnitCard>();
            card.UpdateToggleRange();
        }
    }

    /// <summary>
    /// Fills the info card only when asked to show and given an object; every other call clears it.
    /// </summary>
    public void DisplayInfoCard(bool b, GameObject unitObj = null)
    {
        if (b && unitObj != null)
        {
            infoUnitCard.SetupCard(unitObj);
        }
        else
        {
            infoUnitCard.ClearCard();
        }
    }

    /// <summary>
    /// Destroys the card objects and empties the list in the same call, so the list holds no
    /// destroyed cards afterwards.
    /// </summary>
    public void ClearScanCards()
    {
        foreach (Transform child in scanCardsContainer)
        {
            Destroy(child.gameObject);
        }
        scanCardsList.Clear();
    }

    /// <summary>
    /// The item gets a back reference to its card before InitItem runs.
    /// </summary>
    public void InitItemScanCards(Item item)
    {
        GameObject newScanObject = GameObject.Instantiate(scanCardPrefab, scanCardsContainer);
        ScanCard newScanCard = newScanObject.GetComponent<ScanCard>();
        scanCardsList.Add(newScanCard);
        newScanCard.cardType = ScanCard.CardType.Item;
        item.scanCard = newScanCard;
        newScanCard.InitItem(item);
    }

    public void InitUnitScanCards(Unit unit)
    {
        GameObject newScanObject = GameObject.Instantiate(scanCardPrefab, scanCardsContainer);
        ScanCard newScanCard = newScanObject.GetComponent<ScanCard>();
        scanCardsList.Add(newScanCard);
        newScanCard.cardType = ScanCard.CardType.Unit;
        unit.scanCard = newScanCard;
        newScanCard.InitUnit(unit);
    }

    /// <summary>
    /// Shows or hides the item's card, then restacks all displayed cards from y = 0 in list order,
    /// 28 units apart, each over 0.2 s. If the second of three cards is hidden, the first goes to 0
    /// and the third to 28.
    /// </summary>
    public void DisplayItemScanCard(Item item, bool display)
    {
        float yPos = 0;
        foreach (ScanCard card in scanCardsList)
        {
            if (card.item == item)
            {
                card.DisplayCard(display);
            }
            if (card.isDisplayed)
            {
                card.thisRectTransform.DOLocalMoveY(yPos, 0.2f).SetEase(Ease.InOutCubic);
                yPos += 28;
            }
        }
    }

    /// <summary>
    /// Same restacking as DisplayItemScanCard, matched by unit.
    /// </summary>
    public void DisplayUnitScanCard(Unit unit, bool display)
    {
        float yPos = 0;
        foreach (ScanCard card in scanCardsList)
        {
            if (card.unit == unit)
            {
                card.DisplayCard(display);
            }
            if (card.isDisplayed)
            {
                card.thisRectTransform.DOLocalMoveY(yPos, 0.2f).SetEase(Ease.InOutCubic);
                yPos += 28;
            }
        }
    }

    /// <summary>
    /// Makes sure the card is shown and restacked, then sets the over state on the first item card
    /// for that item only.
    /// </summary>
    public void SelectItemScanCard(Item item, bool isSelected)
    {
        DisplayItemScanCard(item, true);
        foreach (ScanCard card in scanCardsList)
        {
            if (card.cardType == ScanCard.CardType.Item && card.item == item)
            {
                card.SetOverState(isSelected);
                break;
            }
        }
    }

    /// <summary>
    /// Same as SelectItemScanCard, matched by unit.
    /// </summary>
    public void SelectUnitScanCard(Unit unit, bool isSelected)
    {
        DisplayUnitScanCard(unit, true);
        foreach (ScanCard card in scanCardsList)
        {
            if (card.cardType == ScanCard.CardType.Unit && card.unit == unit)
            {
                card.SetOverState(isSelected);
                break;
            }
        }
    }

    /// <summary>
    /// Closing step: tears down the open panel's button, content and, for config and map, the
    /// pause, then calls GetNextPanel. Log closing leaves pause alone, matching GetNextPanel, which
    /// does not pause for it.
    /// </summary>
    public void ChangePanel(PanelType panelType)
    {
        nextPanelType = panelType;
        switch (currentPanelType)
        {
            case (PanelType.None):
                {
                    GetNextPanel();
                    break;
                }
            case (PanelType.Config):
                {
                    AudioManager.Am.PlayWindowOpen();
                    configUIButtonHud.ForceClose();
                    TeamManager.Tm.DisplayConfigPanel(false);
                    GameManager.Gm.SetActivePause(false);
                    GetNextPanel();
                    break;
                }
            case PanelType.Map:
                {
                    AudioManager.Am.PlayWindowOpen();
                    mapUIButtonHud.ForceClose();
                    UIMapManager.UiMap.DisplayMap(false);
                    GameManager.Gm.SetActivePause(false);
                    GetNextPanel();
                    break;
                }
            case PanelType.Log:
                {
                    AudioManager.Am.PlayWindowOpen();
                    logUIButtonHud.ForceClose();
                    DialogboxManager.Dm.DisplayLogs(false);
                    GetNextPanel();
                    break;
                }
            case PanelType.Menu:
                {
                    DisplayMainMenu(false);
                    GetNextPanel();
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Opening step: makes the request current and sets HUD button visibility. Config and map hide
    /// the other buttons, log keeps all four, and menu hides only its own. Config also refreshes
    /// team stats and stops the unit config button blinking before pausing.
    /// </summary>
    public void GetNextPanel()
    {
        currentPanelType = nextPanelType;
        nextPanelType = PanelType.None;
        switch (currentPanelType)
        {
            case (PanelType.None):
                {
                    mapUIButtonHud.Display(true);
                    menuUIButtonHud.Display(true);
                    configUIButtonHud.Display(true);
                    logUIButtonHud.Display(true);
                    break;
                }
            case (PanelType.Config):
                {
                    mapUIButtonHud.Display(false);
                    menuUIButtonHud.Display(false);
                    configUIButtonHud.Display(true);
                    logUIButtonHud.Display(false);
                    AudioManager.Am.PlayWindowOpen();
                    TeamManager.Tm.UpdateTeamStatsDisplay();
                    btnUnitconfig.GetComponent<UIButtonHud>().SetBlink(false);
                    configUIButtonHud.ForceOpen();
                    TeamManager.Tm.DisplayConfigPanel(true);
                    GameManager.Gm.SetActivePause(true);
                    break;
                }
            case PanelType.Map:
                {
                    mapUIButtonHud.Display(true);
                    menuUIButtonHud.Display(false);
                    configUIButtonHud.Display(false);
                    logUIButtonHud.Display(false);
                    mapUIButtonHud.ForceOpen();
                    AudioManager.Am.PlayWindowOpen();
                    UIMapManager.UiMap.DisplayMap(true);
                    GameManager.Gm.SetActivePause(true);
                    break;
                }
            case PanelType.Log:
                {
                    mapUIButtonHud.Display(true);
                    menuUIButtonHud.Display(true);
                    configUIButtonHud.Display(true);
                    logUIButtonHud.Display(true);
                    logUIButtonHud.ForceOpen();
                    AudioManager.Am.PlayWindowOpen();
                    DialogboxManager.Dm.DisplayLogs(true);
                    break;
                }
            case PanelType.Menu:
                {
                    mapUIButtonHud.Display(true);
                    menuUIButtonHud.Display(false);
                    configUIButtonHud.Display(true);
                    logUIButtonHud.Display(true);
                    DisplayMainMenu(true);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    #region Button call Panels
    /// <summary>
    /// Each button toggles: pressing the button of the open panel requests None, which closes it
    /// and shows all HUD buttons again.
    /// </summary>
    public void ButtonCallConfig()
    {
        ChangePanel(currentPanelType == PanelType.Config ? PanelType.None : PanelType.Config);
    }

    public void ButtonCallMap()
    {
        ChangePanel(currentPanelType == PanelType.Map ? PanelType.None : PanelType.Map);
    }

    public void ButtonCallLog()
    {
        ChangePanel(currentPanelType == PanelType.Log ? PanelType.None : PanelType.Log);
    }

    public void ButtonCallMenu()
    {
        ChangePanel(currentPanelType == PanelType.Menu ? PanelType.None : PanelType.Menu);
    }
    #endregion

    /// <summary>
    /// Kills any running menu fade so show and hide cannot overlap, then fades over 0.4 s.
    /// Interaction and raycast blocking change only when the fade completes, so a shown menu takes
    /// clicks only after fading in and a hidden one keeps taking them until faded out.
    /// </summary>
    public void DisplayMainMenu(bool displayIt)
    {
        if (displayIt)
        {
            displayMainMenulSeq.Kill();
            displayMainMenulSeq = DOTween.Sequence();
            displayMainMenulSeq.Append(mainMenuCanvasGroup.DOFade(1, 0.4f).SetEase(displayMainMenuCurveAlpha));
            displayMainMenulSeq.OnComplete(() =>
            {
                mainMenuCanvasGroup.interactable = true;
                mainMenuCanvasGroup.blocksRaycasts = true;
            });
        }
        else
        {
            displayMainMenulSeq.Kill();
            displayMainMenulSeq = DOTween.Sequence();
            displayMainMenulSeq.Append(mainMenuCanvasGroup.DOFade(0, 0.4f).SetEase(hideMainMenuCurveAlpha));
            displayMainMenulSeq.OnComplete(() =>
            {
                mainMenuCanvasGroup.interactable = false;
                mainMenuCanvasGroup.blocksRaycasts = false;
            });
        }
    }

    /// <summary>
    /// Pause follows the help board: the game is paused exactly while it is visible.
    /// </summary>
    public void ToggleHelpDisplay()
    {
        AudioManager.Am.PlayWindowOpen();
        helpBoard.SetActive(!helpBoard.activeSelf);
        GameManager.Gm.SetActivePause(helpBoard.activeSelf);
    }

    #region MainMenu
    /// <summary>
    /// Swaps the main menu for the preferences menu and pauses; interaction is on at once while the
    /// 0.4 s fade-in runs.
    /// </summary>
    public void DisplayPrefsMenu()
    {
        GameManager.Gm.SetActivePause(true);
        mainMenu.SetActive(false);
        prefsMenuBtn.SetActive(true);
        prefsMenu.GetComponent<CanvasGroup>().interactable = true;
        prefsMenu.GetComponent<CanvasGroup>().blocksRaycasts = true;
        prefsMenu.GetComponent<CanvasGroup>().DOFade(1, 0.4f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// Reverses DisplayPrefsMenu; interaction is removed at once while the 0.2 s fade-out runs.
    /// </summary>
    public void HidePrefsMenu()
    {
        GameManager.Gm.SetActivePause(false);
        mainMenu.SetActive(true);
        prefsMenuBtn.SetActive(false);
        prefsMenu.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetEase(Ease.OutCubic);
        prefsMenu.GetComponent<CanvasGroup>().interactable = false;
        prefsMenu.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }
    #endregion

}
