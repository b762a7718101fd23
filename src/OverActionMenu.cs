/*
 * Shows a radial action menu that follows the mouse over the tile grid and runs the unit action
 * the player picks by dragging. Each frame Update raycasts from the cursor and passes the hit tile
 * to SetTarget, which on a change calls ResetMenu to read the tile's action list, enable one
 * button per action type, lay the buttons out on an arc and work out a default action from the
 * tile's unit or emptiness. Pressing the left button freezes the menu in place, pauses the game
 * and moves a virtual dot inside a circle; the nearest eligible button becomes SelectedButton,
 * which sets unitAction and the energy cost display. Releasing ends the drag and hands unitAction
 * to GameManager, or selects the tile's unit when no action remains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

//>>>>> Displays Action menu at the mouse position
public class OverActionMenu : MonoBehaviour
{
    /// <summary>
    /// The menu's own group: DisplayMenu drives its alpha, and Update makes it interactable and
    /// raycast-blocking only between press and release.
    /// </summary>
    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <summary>
    /// Background overlay that fades in when a drag starts and is cleared at once when it ends.
    /// </summary>
    [SerializeField]
    private CanvasGroup overlayBgCanvasGroup;

    /// <summary>
    /// Menu centre; the dot starts here on press and is put back here on release.
    /// </summary>
    [SerializeField]
    private RectTransform menuRectTransform;

    /// <summary>
    /// Every child is read as an OverActionButton in Update, so each child must carry that
    /// component.
    /// </summary>
    [SerializeField]
    private Transform buttonsCont;

    /// <summary>
    /// The dot the player steers while the button is held.
    /// </summary>
    [SerializeField]
    private RectTransform pointerIcoRect;

    /// <summary>
    /// Five pointer glyphs around the dot; the code sets their alphas so that at most one of them
    /// is normally visible.
    /// </summary>
    [SerializeField]
    private CanvasGroup pointerMoveCg;

    [SerializeField]
    private CanvasGroup pointerNotMoveCg;

    [SerializeField]
    private CanvasGroup pointerUnitCg;

    [SerializeField]
    private CanvasGroup pointerAbordCg;

    [SerializeField]
    private CanvasGroup pointerNullCg;

    /// <summary>
    /// Centre disc whose color and scale show whether the current tile offers anything to pick.
    /// </summary>
    [SerializeField]
    private UnityEngine.UI.Image mainCircle;
    /// <summary>
    /// Tweens are kept so each new one can kill the previous one and two tweens never fight over
    /// the same property.
    /// </summary>
    private DG.Tweening.Tweener mainCircleTwenerAlpha;
    private DG.Tweening.Tweener mainCircleTwenerScale;

    #region Buttons
    /// <summary>
    /// Each button GameObject is paired with its OverActionButton, cached in Start so ResetMenu can
    /// set zoom states without a lookup.
    /// </summary>
    [SerializeField]
    private GameObject btnMoveTileUp;
    private OverActionButton btnMovetileUpOver;

    [SerializeField]
    private GameObject btnMoveTileDown;
    private OverActionButton btnMoveTileDownOver;

    [SerializeField]
    private GameObject btnConvert;
    private OverActionButton btnConvertOver;

    [SerializeField]
    private GameObject btnHeal;
    private OverActionButton btnHealOver;

    [SerializeField]
    private GameObject btnSwapTile;
    private OverActionButton btnSwapTileOver;
    
    [SerializeField]
    private GameObject btnDisband;
    private OverActionButton btnDisbandOver;

    [SerializeField]
    private GameObject btnHack;
    private OverActionButton btnHackOver;

    [SerializeField]
    private GameObject btnFlatten;
    private OverActionButton btnFlattenOver;

    [SerializeField]
    private GameObject btnDecoy;
    private OverActionButton btnDecoyOver;

    [SerializeField]
    private GameObject btnRespawn;
    private OverActionButton btnRespawnOver;

    [SerializeField]
    private GameObject btnFollowAll;
    private OverActionButton btnFollowAllOver;

    [SerializeField]
    private GameObject btnUnFollowAll;
    private OverActionButton btnUnFollowAllOver;

    [SerializeField]
    private GameObject btnFollow;
    private OverActionButton btnFollowOver;

    [SerializeField]
    private GameObject btnUnFollow;
    private OverActionButton btnUnFollowOver;
    #endregion

    /// <summary>
    /// Buttons enabled for the current tile, in the order the tile's actions first named them; this
    /// order decides their place on the arc.
    /// </summary>
    private List<GameObject> btnActiveList = new List<GameObject>();

    private GameObject selectedButton;
    /// <summary>
    /// Setting this picks the action that a release would run and refreshes the cost display;
    /// Update assigns it every frame of a drag, so unitAction is recomputed from scratch each
    /// frame.
    /// </summary>
    public GameObject SelectedButton { 
        get { return selectedButton; } 
        set { 
            selectedButton = value;
            notEnoughRess = false; // reset blocking if not enough ress

            // Both move-tile buttons hold the same UnitAction object (ResetMenu gives them one
            // action), so the direction is written into its value when a button is chosen: "2" for
            // up, "-2" for down.
            if(selectedButton == btnMoveTileUp)     { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction;unitAction.value = "2"; }
            else if(selectedButton == btnMoveTileDown){ unitAction = selectedButton.GetComponent<OverActionButton>().unitAction;unitAction.value = "-2";}
            else if(selectedButton == btnConvert)   { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnHeal)      { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnSwapTile)  { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnHack)      { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnFlatten)   { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnDecoy)     { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnRespawn)   { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnDisband)   { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnFollowAll) { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnUnFollowAll){ unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnFollow)    { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else if(selectedButton == btnUnFollow)  { unitAction = selectedButton.GetComponent<OverActionButton>().unitAction; }
            else
            {
                // With no button under the dot, the default Move is only kept when the tile has no
                // unit; a tile with a unit leaves unitAction null, and EndDotSelection then falls
                // back to its Select branch.
                if(defaultUnitAction != null && defaultUnitAction.actionType == UnitAction.ActionType.Move && targetTile.UnitId == null)
                {
                    unitAction = defaultUnitAction;
                }
                else{ unitAction = null; }
            }

            if(selectedButton != null)
            {
                // Recorded here so that a release over a DISABLED button shows an alert instead of
                // running the action.
                notEnoughRess = !selectedButton.GetComponent<OverActionButton>().unitAction.HasEnoughRessources;
            }
            SetRessCost();
        }
    }

    #region Trigger Actions
    //Defined action, trigger when look over tile
    [SerializeField]
    private UnitAction.ActionType defaultActionType = UnitAction.ActionType.None;


    #endregion

    /// <summary>
    /// Set only through DisplayMenu; while false, presses and releases are ignored, but the menu
    /// still follows the mouse and targets tiles.
    /// </summary>
    [SerializeField]
    private bool isActive = false;
    [SerializeField]
    private bool isHoldDown = false;
    /// <summary>
    /// Tile currently under the menu; compared by reference in SetTarget so ResetMenu only runs
    /// when the tile changes.
    /// </summary>
    private Tile targetTile;
    
    /// <summary>
    /// mouseLastPoint is the mouse position from the previous drag frame; newDotPos is the dot's
    /// position, built up from mouse deltas rather than copied from the cursor.
    /// </summary>
    private Vector2 mouseLastPoint;
    private Vector2 newDotPos;

    /// <summary>
    /// Action that a release will execute; null means nothing runs and EndDotSelection may select a
    /// unit instead.
    /// </summary>
    [SerializeField]
    private UnitAction unitAction;
    /// <summary>
    /// True when the tile listed at least one action; together with a Select default it decides
    /// whether a press opens the drag at all.
    /// </summary>
    [SerializeField]
    private bool hadAction = false;
    /// <summary>
    /// The tile's Move action, kept only when the tile has no unit; used by the SelectedButton
    /// setter when the dot is over no button.
    /// </summary>
    private UnitAction defaultUnitAction;
    
    /// <summary>
    /// While true, Update stops moving the menu to the cursor and stops retargeting tiles, so the
    /// menu stays where the press happened.
    /// </summary>
    public bool lmbDown = false;

    private DG.Tweening.Tweener overlayBgTweener;

    /// <summary>
    /// Tracks whether the label is faded in, so HideLabel only starts a fade-out when one is
    /// needed.
    /// </summary>
    private bool labelOn = false;
    private IEnumerator fadeLabelCoroutine;

    [SerializeField]
    private UnityEngine.UI.Text eTxt;

    [SerializeField]
    private CanvasGroup costInfos;

    [SerializeField]
    private UnityEngine.UI.Image eBgLeft,eBgRight;

    [SerializeField]
    private UnityEngine.UI.Text label;

    private DG.Tweening.Tweener menufade;

    /// <summary>
    /// Cleared on every SelectedButton assignment and set again from the chosen button's action.
    /// </summary>
    private bool notEnoughRess = false;

    /// <summary>
    /// Tile hit by this frame's raycast, or null when the cursor is over UI or over nothing usable.
    /// </summary>
    private Tile pointerTargetTile;
    
    private void Awake()
    {
        // Registers in Awake so the reference exists before any Start method runs.
        PointersManager.Pm._overActionMenu = this;
    }

    private void Start()
    {
        // ResetMenu relies on these cached components, so it must not run before Start; in the
        // shown code it is only reached from SetTarget in Update, which comes after Start.
        btnMovetileUpOver = btnMoveTileUp.GetComponent<OverActionButton>();
        btnMoveTileDownOver = btnMoveTileDown.GetComponent<OverActionButton>();
        btnConvertOver = btnConvert.GetComponent<OverActionButton>();
        btnHealOver = btnHeal.GetComponent<OverActionButton>();
        btnSwapTileOver = btnSwapTile.GetComponent<OverActionButton>();
        btnHackOver = btnHack.GetComponent<OverActionButton>();
        btnFlattenOver = btnFlatten.GetComponent<OverActionButton>();
        btnDecoyOver = btnDecoy.GetComponent<OverActionButton>();
        btnRespawnOver = btnRespawn.GetComponent<OverActionButton>();
        btnDisbandOver = btnDisband.GetComponent<OverActionButton>();
        btnFollowAllOver = btnFollowAll.GetComponent<OverActionButton>();
        btnUnFollowAllOver = btnUnFollowAll.GetComponent<OverActionButton>();
        btnFollowOver = btnFollow.GetComponent<OverActionButton>();
        btnUnFollowOver = btnUnFollow.GetComponent<OverActionButton>();

        fadeLabelCoroutine = DisplayLabel();
    }

    private void Update()
    {
        if(!lmbDown)
        {
            // The menu's transform is positioned in screen pixels, so this same position also
            // serves as the ray origin below.
            transform.position = UnityEngine.InputSystem.Mouse.current.position.ReadValue();

            pointerTargetTile = null;
            RaycastHit hit;
            // The ray is skipped while the cursor is over UI, which leaves pointerTargetTile null
            // and so clears the target.
            if(!PointersManager.Pm.cursorIsOverUi && Physics.Raycast(Camera.main.ScreenPointToRay(transform.position), out hit, 1000f, LayerMask.GetMask("TilesLayer","TilesBlocker")))
            {
                // The mask accepts two layers, but only a hit on layer 11 yields a Tile; any other
                // hit counts as no tile.
                if(hit.collider.gameObject.layer == 11)
                {
                    pointerTargetTile = hit.collider.GetComponent<Tile>();
                }
            }
            
            // Called every frame, but SetTarget does nothing unless the tile differs from the
            // current one.
            SetTarget(pointerTargetTile);
        }

        if(isActive)
        {
            if(UnityEngine.InputSystem.Mouse.current.leftButton.wasPressedThisFrame && !lmbDown)
            {
                // A press opens the drag only when there is something to pick or a unit to select;
                // otherwise it is ignored.
                if(hadAction || defaultActionType == UnitAction.ActionType.Select)
                {
                    canvasGroup.interactable = true;
                    canvasGroup.blocksRaycasts = true;
                    StartDotSelection();
                    lmbDown = true;
                }
            }

            if(UnityEngine.InputSystem.Mouse.current.leftButton.wasReleasedThisFrame && lmbDown)
            {
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
                // Dropping unitAction keeps EndDotSelection from running an action the team cannot
                // pay for; AlertMessage runs first because it reads unitAction.
                if(notEnoughRess)
                {
                    AlertMessage();
                    unitAction = null;
                }
                
                // EndDotSelection must run before lmbDown is cleared, so the next Update does not
                // retarget the tile while the action is being sent.
                EndDotSelection();
                lmbDown = false;
            }
        }

        if(lmbDown)
        {
            // lRadius is 60% of half the menu width in screen pixels; e.g. a 200-wide menu at
            // scale factor 1 gives 60, while ResetMenu places buttons at 70, so the dot never sits
            // right on a button's centre.
            Vector2 mRtPos = GetComponent<RectTransform>().position;
            
            float lRadius = GetComponent<RectTransform>().rect.width * CanvasManager.Can.GetComponent<Canvas>().scaleFactor / 2f * 0.6f;

            // Only the mouse delta is added, so the dot moves relative to where the press started
            // and can still move while the cursor is outside the circle.
            Vector2 diff = UnityEngine.InputSystem.Mouse.current.position.ReadValue() - mouseLastPoint;
            mouseLastPoint = UnityEngine.InputSystem.Mouse.current.position.ReadValue();
            
            newDotPos += diff;

            //clamp pos to a circle of arbitrary radius
            newDotPos = Vector2.ClampMagnitude(newDotPos - mRtPos, lRadius);
            //translate pos to origin
            newDotPos = mRtPos + newDotPos;
            
            //Move pointer ico
            pointerIcoRect.position = newDotPos;
            
            // Distance from the centre, used below to detect the abort zone in the lower rim.
            float distWithCenter = Vector2.Distance(newDotPos, mRtPos);

            float minDist = Mathf.Infinity;

            GameObject closestButton = null;

            // Each enabled button is first returned to its resting state (notOverState); the
            // closest one is raised afterwards, so exactly one button at most shows the hover
            // state.
            foreach (Transform btn in buttonsCont)
            {
                OverActionButton actBtn = btn.GetComponent<OverActionButton>();
                if(actBtn.zoomState != OverActionButton.ZoomState.INACTIVE)
                {
                    float btnDist = Vector2.Distance(newDotPos, btn.GetComponent<RectTransform>().position);
                    float distMenuCtr = Vector2.Distance(newDotPos, mRtPos);
                    // A button qualifies when the dot is within half of lRadius of it and more
                    // than three quarters of lRadius from the centre; with lRadius 60 that is
                    // within 30 pixels of the button and beyond 45 from the centre, so the centre
                    // area never selects a button.
                    if( btnDist < minDist && btnDist < (lRadius * 0.5f) && distMenuCtr > (lRadius * 0.75f))
                    {
                        minDist = btnDist;
                        closestButton = btn.gameObject;
                    }
                    
                    actBtn.SetZoomState(actBtn.notOverState);
                }
            }

            if(closestButton != null)
            {
                // An affordable button shows ACTIVE, one the team cannot pay for shows ALERT; it
                // still becomes SelectedButton, and the release then alerts instead of acting.
                if(closestButton.GetComponent<OverActionButton>().zoomState == OverActionButton.ZoomState.ENABLED)
                {
                    closestButton.GetComponent<OverActionButton>().SetZoomState(OverActionButton.ZoomState.ACTIVE);
                }
                else if(closestButton.GetComponent<OverActionButton>().zoomState == OverActionButton.ZoomState.DISABLED)
                {
                    closestButton.GetComponent<OverActionButton>().SetZoomState(OverActionButton.ZoomState.ALERT);
                }
            }

            // Reassigned every frame, so leaving all buttons falls back to the default action at
            // once.
            SelectedButton = closestButton;
            
            if(selectedButton != null)
            {
                // While over a button, every pointer glyph is hidden and the rest of the frame's
                // pointer logic is skipped.
                ShowLabel();
                pointerMoveCg.alpha = 0f;
                pointerNotMoveCg.alpha = 0f;
                pointerUnitCg.alpha = 0f;
                pointerAbordCg.alpha = 0f;
                pointerNullCg.alpha = 0f;
                return;
            }
            else
            {
                HideLabel();
                // > abord zone
                if(distWithCenter >= (lRadius * 0.9f) && newDotPos.y < mRtPos.y)
                {
                    pointerMoveCg.alpha = 0f;
                    pointerNotMoveCg.alpha = 0f;
                    pointerUnitCg.alpha = 0f;
                    pointerAbordCg.alpha = 1f;
                    pointerNullCg.alpha = 0f;

                    // Only lasts until the next frame's SelectedButton assignment; the release
                    // reads it within the same frame.
                    unitAction = null;
                    return;
                }
                else
                {
                    // default action block
                    switch (defaultActionType)
                    {
                        // The glyph under the dot reflects the default that a release away from
                        // every button would use.
                        case UnitAction.ActionType.Move:
                            pointerMoveCg.alpha = 1f;
                            pointerNotMoveCg.alpha = 0f;
                            pointerUnitCg.alpha = 0f;
                            pointerNullCg.alpha = 0f;
                            break;
                        case UnitAction.ActionType.Select:
                            pointerMoveCg.alpha = 0f;
                            pointerNotMoveCg.alpha = 0f;
                            pointerUnitCg.alpha = 1f;
                            pointerNullCg.alpha = 0f;
                            break;
                        case UnitAction.ActionType.SelectCurrent:
                            pointerMoveCg.alpha = 0f;
                            pointerNotMoveCg.alpha = 0f;
                            pointerUnitCg.alpha = 0f;
                            pointerNullCg.alpha = 1f;
                            break;
                        default:
                            pointerMoveCg.alpha = 0f;
                            pointerNotMoveCg.alpha = 1f;
                            pointerUnitCg.alpha = 0f;
                            pointerNullCg.alpha = 0f;
                            break;
                    }
                    pointerAbordCg.alpha = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Clears the target without un-highlighting it or rebuilding the menu; since targetTile is
    /// then null, the next Update's SetTarget treats any tile, or the lack of one, as a change.
    /// </summary>
    public void ClearOverActionMenu()
    {
        targetTile = null;
        lmbDown = false;
    }
    
    private void StartDotSelection()
    {
        // The game stays paused from press to release; EndDotSelection lifts the pause.
        GameManager.Gm.SetActivePause(true);
        newDotPos = menuRectTransform.position;
        // Taking the mouse position here makes the first drag delta zero, so the dot starts
        // exactly at the menu centre.
        mouseLastPoint = new Vector2(UnityEngine.InputSystem.Mouse.current.position.ReadValue().x, UnityEngine.InputSystem.Mouse.current.position.ReadValue().y);
        overlayBgCanvasGroup.blocksRaycasts = true;

        // Any previous overlay tween is killed so a fade-out still running cannot override this
        // fade-in.
        overlayBgTweener.Kill();
        overlayBgTweener = overlayBgCanvasGroup.DOFade(1,0.3f).SetEase(Ease.OutCubic);
    }
    
    private void EndDotSelection()
    {
        HideLabel();
        // Puts the dot back so the next drag starts from the centre.
        pointerIcoRect.position = menuRectTransform.position;

        GameManager.Gm.SetActivePause(false);
        // on execute l'action sélectionné
        if(unitAction != null)
        {
            // No sound for an action of type None, but it is still handed to GameManager.
            if(unitAction.actionType != UnitAction.ActionType.None) AudioManager.Am.PlayUnitAct();
            GameManager.Gm.currentUnitAction = unitAction;
            GameManager.Gm.ValidAction();
        }
        else
        {
            // Reached whenever no action remains, so with a Select default targetTile must still
            // hold a unit id present in unitListGlobal. A release in the abort zone selects nothing.
            if(defaultActionType == UnitAction.ActionType.Select && pointerAbordCg.alpha == 0f && UnitsManager.Um.unitListGlobal[targetTile.UnitId] != GameManager.Gm.selectedUnit)
            {
                EventManager.SelectUnit(UnitsManager.Um.unitListGlobal[targetTile.UnitId]);
            }
        }
        
        overlayBgCanvasGroup.blocksRaycasts = false;
        overlayBgTweener.Kill();
        // A zero-length fade hides the overlay at once, unlike the 0.3 s fade-in.
        overlayBgTweener = overlayBgCanvasGroup.DOFade(0,0).SetEase(Ease.OutCubic);
    }
    

    /// <summary>
    /// Acts only on a real change; hiding sets alpha to 0 at once, showing fades in over 0.3 s, and
    /// the running fade is killed first so a pending fade-in cannot bring a hidden menu back.
    /// </summary>
    public void DisplayMenu(bool visible)
    {
        if(isActive != visible)
        {
            isActive = visible;
            menufade.Kill();
            if(!visible)
            {
                canvasGroup.alpha = 0;
            }
            else
            {
                menufade = canvasGroup.DOFade(1,0.3f).SetEase(Ease.OutCubic);
            }
        }
    }

    /// <summary>
    /// On a tile change, moves the hover highlight from the old tile to the new one, skipping BLACK
    /// tiles and tiles without a tileInteract, then rebuilds the menu through ResetMenu.
    /// </summary>
    public void SetTarget(Tile tile)
    {
        if(tile != targetTile)
        {
            // deactivate actual tile
            if(targetTile != null && targetTile.tileDatas.tileType != Tile.TileType.BLACK && targetTile.tileInteract != null)
            {
                targetTile.tileInteract.SetOverState(false);
            }
            // activate target tile
            if(tile != null && tile.tileDatas.tileType != Tile.TileType.BLACK && tile.tileInteract != null)
            {
                tile.tileInteract.SetOverState(true);
            }

            targetTile = tile;
            ResetMenu();
        }
    }

    /// <summary>
    /// Rebuilds the menu for targetTile: every button starts INACTIVE, glyphs and defaults are
    /// cleared, and only a tile whose selected unit is not moving gets buttons, a default action
    /// and a layout.
    /// </summary>
    public void ResetMenu()
    {
        btnMovetileUpOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnMoveTileDownOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnConvertOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnHealOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnSwapTileOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnHackOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnFlattenOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnDecoyOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnRespawnOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnDisbandOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnFollowAllOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnUnFollowAllOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnFollowOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        btnUnFollowOver.SetZoomState(OverActionButton.ZoomState.INACTIVE);
        
        pointerMoveCg.alpha = 0f;
        pointerNotMoveCg.alpha = 0f;
        pointerUnitCg.alpha = 0f;
        pointerAbordCg.alpha = 0f;
        pointerNullCg.alpha = 0f;

        defaultActionType = UnitAction.ActionType.None;
        defaultUnitAction = null;

        unitAction = null;
        hadAction = false;

        if(targetTile != null && GameManager.Gm.selectedUnit.unitMovement.IsMoving == false)
        {
            // A tile with no actions leaves hadAction false, so a press does nothing unless the
            // tile holds another player unit to select.
            if(targetTile.unitActionsList.Count > 0)
            {
                hadAction = true;
                btnActiveList.Clear();
                pointerMoveCg.alpha = 0f;
                // NotMove is the glyph shown unless a Move action below or a unit check later
                // replaces it.
                pointerNotMoveCg.alpha = 1f;
                
                foreach (UnitAction action in targetTile.unitActionsList)
                {
                    // Each action is told its target tile before any button can hold it, so
                    // whatever runs later acts on this tile.
                    action.tileTarget = targetTile;
                    switch (action.actionType)
                    {
                        case UnitAction.ActionType.Move :
                            // Move never gets a button: it becomes the default action, and only
                            // when the tile holds no unit.
                            if(targetTile.UnitId == null)
                            {
                                pointerMoveCg.alpha = 1f;
                                pointerNotMoveCg.alpha = 0f;
                                pointerNullCg.alpha = 0f;
                                defaultActionType = UnitAction.ActionType.Move;
                                defaultUnitAction = action;
                            }
                            break;
                        case UnitAction.ActionType.Movetile :
                            // For each button only the first action of its type is used; the
                            // Contains check skips later duplicates.
                            if(!btnActiveList.Contains(btnMoveTileUp))
                            {
                                btnActiveList.Add(btnMoveTileUp);
                                btnMovetileUpOver.unitAction = action;
                                if(!action.HasEnoughRessources)
                                {
                                    btnMovetileUpOver.SetZoomState(OverActionButton.ZoomState.DISABLED);
                                }
                                else
                                {
                                    btnMovetileUpOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                }
                                // notOverState keeps the resting state so Update can restore it
                                // after the dot leaves the button.
                                btnMovetileUpOver.notOverState = btnMovetileUpOver.zoomState;
                            }
                            if(!btnActiveList.Contains(btnMoveTileDown))
                            {
                                btnActiveList.Add(btnMoveTileDown);
                                btnMoveTileDownOver.unitAction = action;
                                if(!action.HasEnoughRessources)
                                {
                                    btnMoveTileDownOver.SetZoomState(OverActionButton.ZoomState.DISABLED);
                                }
                                else
                                {
                                    btnMoveTileDownOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                }
                                btnMoveTileDownOver.notOverState = btnMoveTileDownOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.Convert :
                            if(!btnActiveList.Contains(btnConvert))
                            {
                                btnActiveList.Add(btnConvert);
                                btnConvertOver.unitAction = action;
                                if(!action.HasEnoughRessources)
                                {
                                    btnConvertOver.SetZoomState(OverActionButton.ZoomState.DISABLED);
                                }
                                else
                                {
                                    btnConvertOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                }
                                btnConvertOver.notOverState = btnConvertOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.Disband :
                            if(!btnActiveList.Contains(btnDisband))
                            {
                                btnActiveList.Add(btnDisband);
                                btnDisbandOver.unitAction = action;
                                // Disband and the follow actions get no resource check and are
                                // always ENABLED.
                                btnDisbandOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                btnDisbandOver.notOverState = btnDisbandOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.Repair :
                            if(!btnActiveList.Contains(btnHeal))
                            {
                                btnActiveList.Add(btnHeal);
                                btnHealOver.unitAction = action;
                                if(!action.HasEnoughRessources)
                                {
                                    btnHealOver.SetZoomState(OverActionButton.ZoomState.DISABLED);
                                }
                                else
                                {
                                    btnHealOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                }
                                btnHealOver.notOverState = btnHealOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.Swaptile :
                            if(!btnActiveList.Contains(btnSwapTile))
                            {
                                btnActiveList.Add(btnSwapTile);
                                btnSwapTileOver.unitAction = action;
                                if(!action.HasEnoughRessources)
                                {
                                    btnSwapTileOver.SetZoomState(OverActionButton.ZoomState.DISABLED);
                                }
                                else
                                {
                                    btnSwapTileOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                }
                                btnSwapTileOver.notOverState = btnSwapTileOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.Hack :
                            if(!btnActiveList.Contains(btnHack))
                            {
                                btnActiveList.Add(btnHack);
                                btnHackOver.unitAction = action;
                                if(!action.HasEnoughRessources)
                                {
                                    btnHackOver.SetZoomState(OverActionButton.ZoomState.DISABLED);
                                }
                                else
                                {
                                    btnHackOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                }
                                btnHackOver.notOverState = btnHackOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.Flatten :
                            if(!btnActiveList.Contains(btnFlatten))
                            {
                                btnActiveList.Add(btnFlatten);
                                btnFlattenOver.unitAction = action;
                                if(!action.HasEnoughRessources)
                                {
                                    btnFlattenOver.SetZoomState(OverActionButton.ZoomState.DISABLED);
                                }
                                else
                                {
                                    btnFlattenOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                }
                                btnFlattenOver.notOverState = btnFlattenOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.Decoy :
                            if(!btnActiveList.Contains(btnDecoy))
                            {
                                btnActiveList.Add(btnDecoy);
                                btnDecoyOver.unitAction = action;
                                if(!action.HasEnoughRessources)
                                {
                                    btnDecoyOver.SetZoomState(OverActionButton.ZoomState.DISABLED);
                                }
                                else
                                {
                                    btnDecoyOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                }
                                btnDecoyOver.notOverState = btnDecoyOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.Respawn :
                            if(!btnActiveList.Contains(btnRespawn))
                            {
                                btnActiveList.Add(btnRespawn);
                                btnRespawnOver.unitAction = action;
                                if(!action.HasEnoughRessources)
                                {
                                    btnRespawnOver.SetZoomState(OverActionButton.ZoomState.DISABLED);
                                }
                                else
                                {
                                    btnRespawnOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                }
                                btnRespawnOver.notOverState = btnRespawnOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.FollowAll :
                            if(!btnActiveList.Contains(btnFollowAll))
                            {
                                btnActiveList.Add(btnFollowAll);
                                btnFollowAllOver.unitAction = action;
                                btnFollowAllOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                btnFollowAllOver.notOverState = btnFollowAllOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.UnfollowAll :
                            if(!btnActiveList.Contains(btnUnFollowAll))
                            {
                                btnActiveList.Add(btnUnFollowAll);
                                btnUnFollowAllOver.unitAction = action;
                                btnUnFollowAllOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                btnUnFollowAllOver.notOverState = btnUnFollowAllOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.Follow :
                            if(!btnActiveList.Contains(btnFollow))
                            {
                                btnActiveList.Add(btnFollow);
                                btnFollowOver.unitAction = action;
                                btnFollowOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                btnFollowOver.notOverState = btnFollowOver.zoomState;
                            }
                            break;
                        case UnitAction.ActionType.Unfollow :
                            if(!btnActiveList.Contains(btnUnFollow))
                            {
                                btnActiveList.Add(btnUnFollow);
                                btnUnFollowOver.unitAction = action;
                                btnUnFollowOver.SetZoomState(OverActionButton.ZoomState.ENABLED);
                                btnUnFollowOver.notOverState = btnUnFollowOver.zoomState;
                            }
                            break;
                        default:
                            break;
                    }
                }    

                // Recomputes unitAction from the new defaults and refreshes the cost display.
                SelectedButton = null;
                
                Vector2 mRtPos = GetComponent<RectTransform>().position;
            
                float lRadius = GetComponent<RectTransform>().rect.width * CanvasManager.Can.GetComponent<Canvas>().scaleFactor / 2f;
                lRadius *= 0.7f; // more space between button for error margin
                // 1.0472 radians is about 60 degrees, matching the 60 used for rotationZ, so
                // buttons sit 60 degrees apart along the arc.
                float angleSlice = 1.0472f;
                for (int btnIndex = 0; btnIndex < btnActiveList.Count; btnIndex++)
                {
                    // Angle 0 points straight up, and the list is centred on it; with three
                    // buttons the angles are +60, 0 and -60 degrees, so index 0 lands on the
                    // right, index 1 on top and index 2 on the left.
                    float angle = angleSlice * (btnActiveList.Count - 1) / 2 - angleSlice * btnIndex;
                    btnActiveList[btnIndex].GetComponent<RectTransform>().position = new Vector2(mRtPos.x + lRadius * Mathf.Sin(angle), mRtPos.y + lRadius * Mathf.Cos(angle));
                    // With three buttons this gives -60, 0 and +60 degrees, so each button faces
                    // outward from the centre; the icon gets the opposite rotation so it stays
                    // upright.
                    float rotationZ = - 60 * (btnActiveList.Count - 1) / 2 - 60 * -btnIndex;
                    btnActiveList[btnIndex].transform.localEulerAngles = new Vector3(0,0,rotationZ); 
                    btnActiveList[btnIndex].GetComponent<OverActionButton>().ico.transform.localEulerAngles = new Vector3(0,0,-rotationZ);       
                }
            }
            
            // A unit on the tile overrides the glyph; a unit not in the player's dictionary keeps
            // defaultActionType from the actions, or None, and so cannot be selected.
            if(targetTile.UnitId != null)
            {
                pointerNotMoveCg.alpha = 0f;
                pointerNullCg.alpha = 1f;

                if(TeamManager.Tm.unitDictPlayer.ContainsKey(targetTile.UnitId))
                {
                    // Hovering the unit already selected gives SelectCurrent, which a press does
                    // not react to; any other player unit gives Select, which lets a press open
                    // the drag even with no actions.
                    if(targetTile.UnitId == GameManager.Gm.selectedUnit.unitDatas.unitId)
                    {
                        pointerUnitCg.alpha = 0f;
                        pointerNullCg.alpha = 1f;

                        defaultActionType = UnitAction.ActionType.SelectCurrent;
                    }
                    else
                    {
                        pointerUnitCg.alpha = 1f;
                        pointerNullCg.alpha = 0f;

                        defaultActionType = UnitAction.ActionType.Select;
                    }
                    SelectedButton = null;
                }
            }
            else if(targetTile.itemId != null)
            {
                // An item on a unit-free tile only switches to the null glyph when a default
                // action exists.
                if(defaultActionType != UnitAction.ActionType.None)
                {
                    pointerNullCg.alpha = 1f;
                }
            }

            // The disc shows whether a press would do anything: full scale and the dark color when
            // it would, 0.8 scale and the other color when it would not.
            if(hadAction || defaultActionType == UnitAction.ActionType.Select)
            {
                mainCircleTwenerAlpha.Kill();
                mainCircleTwenerAlpha = mainCircle.DOColor(new Color(0.063f,0.063f,0.063f),0.3f).SetEase(Ease.OutCubic);
                mainCircleTwenerScale.Kill();
                mainCircleTwenerScale = mainCircle.rectTransform.DOScale(1,0.3f).SetEase(Ease.OutCubic);

                costInfos.DOFade(1,0.3f).SetEase(Ease.OutCubic);
            }
            else
            {
                mainCircleTwenerAlpha.Kill();
                mainCircleTwenerAlpha = mainCircle.DOColor(new Color(1f,0.18f,0.53f),0.3f).SetEase(Ease.OutCubic);
                mainCircleTwenerScale.Kill();
                mainCircleTwenerScale = mainCircle.rectTransform.DOScale(0.8f,0.3f).SetEase(Ease.OutCubic);
                
                costInfos.DOFade(0,0.3f).SetEase(Ease.OutCubic);
            }
        }


        // Runs for every tile change, including a null target or a moving unit, so the cursor
        // always matches the tile under the menu.
        if(targetTile != null && targetTile.tileDatas.tileType != Tile.TileType.BLACK)
        {
            PointersManager.Pm.UpdateCursorDisplay(PointersManager.CursorType.MenuAction);
        }
        else
        {
            PointersManager.Pm.UpdateCursorDisplay(PointersManager.CursorType.Default);
        }
    }

    /// <summary>
    /// Shows the energy cost of unitAction as text and as two half-ring fills; called from the
    /// SelectedButton setter, so it runs every drag frame.
    /// </summary>
    public void SetRessCost()
    {
        if(unitAction == null)
        {
            costInfos.DOFade(0,0.1f);
            eTxt.text = "";
            return;
        }
        {
            costInfos.DOFade(1,0.3f).SetEase(Ease.OutCubic);
            
            // Actions of type None show no number, but the fills below still look up their cost in
            // energyCost.
            if(unitAction.actionType == UnitAction.ActionType.None)
            {
                eTxt.text = "";
            }
            else
            {
                eTxt.text = GameManager.Gm.selectedUnit.energyCost[unitAction.actionType].ToString();
            }


            // Each half fills to 0.5 × cost ÷ current energy, capped at 0.5, so both halves
            // together show the cost as a share of the team's energy; with energy 8 and cost 2 the
            // quotient is 4 and each half fills to 0.125, a quarter of the ring. A quotient below
            // 1 pushes the value past 0.5, where the clamp stops it.
            eBgLeft.DOFillAmount(Mathf.Clamp(0.5f / (TeamManager.Tm.teamDatas.energyCur / GameManager.Gm.selectedUnit.energyCost[unitAction.actionType]),0,0.5f),0.2f).SetEase(Ease.OutCubic);
            eBgRight.DOFillAmount(Mathf.Clamp(0.5f / (TeamManager.Tm.teamDatas.energyCur / GameManager.Gm.selectedUnit.energyCost[unitAction.actionType]),0,0.5f),0.2f).SetEase(Ease.OutCubic);
            // The ring turns half-transparent red when GameManager reports the energy is not
            // enough, light blue otherwise.
            if(!GameManager.Gm.TestRessourcesEnergy(GameManager.Gm.selectedUnit, unitAction.actionType))
            {
                eBgLeft.color = new Color32(255,0,0,125);
                eBgRight.color = new Color32(255,0,0,125); 
                return;
            }
            else
            {
                eBgLeft.color = new Color32(102,200,255,255);
                eBgRight.color = new Color32(102,200,255,255);
            }
        }
    }


    /// <summary>
    /// Calls ShowLabel every 0.2 seconds and stops once a label has been shown.
    /// </summary>
    IEnumerator DisplayLabel()
    {
        while(labelOn == false)
        {
            yield return new WaitForSeconds(0.2f);
            ShowLabel();
        }
    }
    /// <summary>
    /// Only acts while a button is selected; the label text comes from that button's
    /// OverActionButton.
    /// </summary>
    private void ShowLabel()
    {
        // display label
        {
            if(selectedButton != null)
            {
                label.text = selectedButton.GetComponent<OverActionButton>().label;
                label.DOFade(1,0.3f).SetEase(Ease.OutCubic);
                labelOn = true;
            }
        }
    }
    /// <summary>
    /// Guarded by labelOn, so Update can call it every frame without restarting the fade.
    /// </summary>
    private void HideLabel()
    {
        if(labelOn == true)
        {
            label.DOFade(0,0.3f).SetEase(Ease.OutCubic);
            labelOn = false;
        }
    }

    /// <summary>
    /// Queues message "309" when the team lacks resources, and additionally "113" when the action
    /// is a Convert; it reads unitAction, so Update calls it before clearing that field.
    /// </summary>
    private void AlertMessage()
    {
        if(notEnoughRess)
        {
            DialogboxManager.Dm.AddMessageStack(new string[]{"309"});
        }
        if(unitAction.actionType == UnitAction.ActionType.Convert)
        {
            DialogboxManager.Dm.AddMessageStack(new string[]{"113"});
        }
    }
}
