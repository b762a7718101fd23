/*
 * Shows one team unit as a UI card: a row of life markers and a row of shield markers kept in sync
 * with the unit each frame, plus a name label, a range toggle and numbered badges. Update compares
 * the unit's rounded stats with cached counts and rebuilds a row only when they differ, growing or
 * trimming child markers and then laying them out again. Selection (isActive) and hover (isOver)
 * share the select-line tween, so each state's exit animation runs only when the other state is
 * off. Clicks, hover and name changes are routed through CanvasManager, GameManager and
 * EventManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cinemachine;
using DG.Tweening;

public class TeamUnitCard : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before Start, which reads its Unit component; every other method works
    /// through thisUnit from then on.
    /// </summary>
    public GameObject unitObj;
    public Unit thisUnit;

    [Header("Refs")]
    [SerializeField] private CanvasGroup cardCanvasGroup;
    [SerializeField] private CanvasGroup selectLineCanvasGroup;
    [SerializeField] private RectTransform selectLineRectTransform;
    [SerializeField] private CanvasGroup mainBackgroundCanvasGroup;
    [SerializeField] private RectTransform contentRectTransform;

    
    [SerializeField] private TextMeshProUGUI unitName;
    [SerializeField] private TextMeshProUGUI rangeText;
    [SerializeField] private Image rangePictFrame;

    [SerializeField] private Image plugin1Frame;
    [SerializeField] private Image plugin1Background;
    [SerializeField] private TextMeshProUGUI plugin1Text;

    [SerializeField] private Image plugin2Frame;
    [SerializeField] private Image plugin2Background;
    [SerializeField] private TextMeshProUGUI plugin2Text;
    

    [SerializeField] private CanvasGroup numsCanvasGroup;
    [SerializeField] private List<GameObject> nums;

    [Header("ReadOnly")]
    public bool isActive = false;
    /// <summary>
    /// Hover flag, paired with isActive so the select line stays shown while either one is true.
    /// </summary>
    bool isOver = false;

    [SerializeField] private GameObject lifeContainer;
    [SerializeField] private GameObject lifePointMarker;

    [SerializeField] private GameObject shieldsContainer;
    [SerializeField] private GameObject shieldsPointMarker;

    [SerializeField] private GameObject toggleRange;
    [SerializeField] private CanvasGroup toggleRangeOn;
    [SerializeField] private CanvasGroup toggleRangeOff;

    //SOCKET
    public GameObject plugin1 = null;
    public GameObject plugin2 = null;

    /// <summary>
    /// Rounded counts last drawn; Update redraws a row only when the unit's current values differ
    /// from these.
    /// </summary>
    int totalLifePoints;
    int currentLifePoints;

    int baseShieldPoints;
    int currentShieldPoints;

    /// <summary>
    /// Kept so each new animation can kill the one still running on the same targets before it
    /// starts.
    /// </summary>
    Sequence selectedLineSeq;
    Sequence cardSeq;

    Tweener tweenRangeToggle;

    void Start()
    {
        thisUnit = unitObj.GetComponent<Unit>();
        // Node units get no range toggle; all others fade it to match StickyAi.
        if(thisUnit.UnitIsNode) toggleRange.SetActive(false);
        else UpdateToggleRange();
        UpdateName();
        CanvasManager.Can.UpdateTeamCardPlugin(false);
    }

    
    void Update()
    {
        // Example: LifePoints 4 and Wounds 1.4 give a total of 4 and a current of RoundToInt(2.6)
        // = 3, so four markers are drawn and the last one blinks.
        if(totalLifePoints != Mathf.RoundToInt(thisUnit.LifePoints) || currentLifePoints != Mathf.RoundToInt(thisUnit.LifePoints - thisUnit.Wounds)) UpdateLifeDisplay(Mathf.RoundToInt(thisUnit.LifePoints), Mathf.RoundToInt(thisUnit.LifePoints - thisUnit.Wounds));
        if(baseShieldPoints != Mathf.RoundToInt(thisUnit.DefenseStrengthBase) || currentShieldPoints != Mathf.RoundToInt(thisUnit.DefenseStrength))UpdateShieldsDisplay(Mathf.RoundToInt(thisUnit.DefenseStrengthBase), Mathf.RoundToInt(thisUnit.DefenseStrength));
    }

    void UpdateLifeDisplay(int t, int c)
    {
        totalLifePoints = t;
        currentLifePoints = c;

        // Grows or trims the marker children to match totalLifePoints.
        if(lifeContainer.transform.childCount < totalLifePoints)
        {
            // Captured first because each SetParent raises childCount, which would shrink the loop
            // bound while markers are being added.
            int count = lifeContainer.transform.childCount;
            for (int i = 0; i < totalLifePoints - count; i++)
            { 
                GameObject lp = Instantiate(lifePointMarker);
                lp.transform.SetParent(lifeContainer.transform, false);
            }
        }
        else if (lifeContainer.transform.childCount > totalLifePoints)
        {
            int count = lifeContainer.transform.childCount;
            // Walks down from the last child, destroying indices count-1 through totalLifePoints,
            // so the first markers are kept.
            for (int i = count; i > totalLifePoints; i--)
            { 
                Destroy(lifeContainer.transform.GetChild(i-1).gameObject);
            }
        }
        SetLifePointColor();
        

        lifeContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -7.5f);
        // The shield row follows the last life pip slot.
        shieldsContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(totalLifePoints * 14 + 4, -7.5f);
        // Lays markers left to right, 14 units apart: three markers sit at x = 0, 14 and 28, and
        // the shield row starts at 3*14+4 = 46.
        int incre = 0;
        foreach (Transform child in lifeContainer.transform)
        {
            child.GetComponent<RectTransform>().anchoredPosition = new Vector2(incre, 0);
            incre += 14;
        }
    }

    /// <summary>
    /// Markers from index currentLifePoints up to totalLifePoints-1 blink as lost life; the rest
    /// stop blinking and are told whether the card is active.
    /// </summary>
    void SetLifePointColor()
    {
        //SetAll
        for (int i = 0; i < totalLifePoints; i++)
        {
            if(i >= currentLifePoints)
            {
                lifeContainer.transform.GetChild(i).gameObject.GetComponent<LifePointMarker>().StartBlinkAlert();
            }
            else
            {
                lifeContainer.transform.GetChild(i).gameObject.GetComponent<LifePointMarker>().StopBlinkAlert(isActive);
            }
        }
    }

    /// <summary>
    /// Uses the same grow-or-trim scheme as the life row, but sized by currentShieldPoints, with
    /// markers 9 units apart.
    /// </summary>
    public void UpdateShieldsDisplay(int t, int c)
    {
        baseShieldPoints = t;
        currentShieldPoints = c;

        if(shieldsContainer.transform.childCount < currentShieldPoints)
        {
            int count = shieldsContainer.transform.childCount;
            for (int i = 0; i < currentShieldPoints - count; i++)
            { 
                GameObject lp = Instantiate(shieldsPointMarker);
                lp.transform.SetParent(shieldsContainer.transform, false);
            }
        }
        else if(shieldsContainer.transform.childCount > currentShieldPoints)
        {
            int count = shieldsContainer.transform.childCount;
            for (int i = count; i > currentShieldPoints; i--)
            { 
                Destroy(shieldsContainer.transform.GetChild(i-1).gameObject);
            }
        }
        SetShieldPointColor();
        
        // Repeated here so the row stays after the life row even when only the shields changed.
        shieldsContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(totalLifePoints * 14 + 4, -7.5f);
        int incre = 0;
        foreach (Transform child in shieldsContainer.transform)
        {
            child.GetComponent<RectTransform>().anchoredPosition = new Vector2(incre, 0);
            incre += 9;
        }
    }

    void SetShieldPointColor()
    {
        //SetAll
        for (int i = 0; i < currentShieldPoints; i++)
        {
            // Markers at index baseShieldPoints or above are extra shields and take the first
            // color. Example: base 2 and current 3 give two markers in the second color and one in
            // the first; a current of 1, below the base, shows a single marker.
            if(i >= baseShieldPoints)
            {
                shieldsContainer.transform.GetChild(i).gameObject.GetComponent<Image>().color = new Color(0.313f, 0.89f, 0.76f);
            }
            else
            {
                shieldsContainer.transform.GetChild(i).gameObject.GetComponent<Image>().color = new Color(0.874f, 0.87f, 0.854f);
            }
        }
    }

    public void PointerClick(){
        // While any action other than None is pending, clicks on the card select nothing.
        if(GameManager.Gm.currentUnitAction == null || GameManager.Gm.currentUnitAction.actionType == UnitAction.ActionType.None)
        {
            EventManager.SelectUnit(thisUnit);
        }

    }

    public void PointerEnter(){
        CanvasManager.Can.SetCardOver(thisUnit.unitDatas.unitId);
    }

    public void PointerExit(){
        CanvasManager.Can.SetCardOver("");
    }

    public void UpdateName()
    {
        // Falls back to the unit type name when UnitName is an empty string.
        unitName.text = thisUnit.UnitName != "" ? thisUnit.UnitName : thisUnit.unitDatas.unitType.ToString();
    }

    public void SetCardActive(bool setActive)
    {
        // Activating shows the select line, hides the numbers and slides the content in over 0.2s;
        // deactivating fades the background out over 0.4s.
        isActive = setActive;
        if (isActive)
        {
            selectedLineSeq.Kill();
            selectedLineSeq = DOTween.Sequence();
            selectedLineSeq.Append(selectLineCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic));
            selectedLineSeq.Join(selectLineRectTransform.DOLocalMoveX(-6, 0.2f).SetEase(Ease.OutCubic));
            selectedLineSeq.Join(numsCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.OutCubic));

            cardSeq.Kill();
            cardSeq = DOTween.Sequence();
            cardSeq.Append(mainBackgroundCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic));
            cardSeq.Join(contentRectTransform.DOLocalMoveX(5, 0.2f).SetEase(Ease.OutCubic));
        }
        else
        {
            // A hovered card keeps its select line; SetCardOver hides it later if the card is no
            // longer active.
            if(!isOver)
            {
                selectedLineSeq.Kill();
                selectedLineSeq = DOTween.Sequence();
                selectedLineSeq.Append(selectLineCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.OutCubic));
                selectedLineSeq.Join(selectLineRectTransform.DOLocalMoveX(0, 0.2f).SetEase(Ease.OutCubic));
                selectedLineSeq.Join(numsCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic));
            }

            cardSeq.Kill();
            cardSeq = DOTween.Sequence();
            cardSeq.Append(mainBackgroundCanvasGroup.DOFade(0, 0.4f).SetEase(Ease.OutCubic));
            cardSeq.Join(contentRectTransform.DOLocalMoveX(0, 0.4f).SetEase(Ease.OutCubic));
        }

        // Markers are recolored because life markers stop blinking differently depending on
        // isActive.
        SetShieldPointColor();
        SetLifePointColor();

    }

    public void SetCardOver(bool setOver)
    {
        isOver = setOver;
        // Hover shows the select line but leaves the numbers as they are, unlike activation.
        if (isOver)
        {
            selectedLineSeq.Kill();
            selectedLineSeq = DOTween.Sequence();
            selectedLineSeq.Append(selectLineCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic));
            selectedLineSeq.Join(selectLineRectTransform.DOLocalMoveX(-6, 0.2f).SetEase(Ease.OutCubic));
        }
        else
        {
            if(!isActive)
            {
                selectedLineSeq.Kill();

                selectedLineSeq = DOTween.Sequence();
                selectedLineSeq.Append(selectLineCanvasGroup.DOFade(0, 0.2f).SetEase(Ease.OutCubic));
                selectedLineSeq.Join(selectLineRectTransform.DOLocalMoveX(0, 0.2f).SetEase(Ease.OutCubic));
                // Brings the numbers back when the card lost its active state while hovered.
                selectedLineSeq.Join(numsCanvasGroup.DOFade(1, 0.2f).SetEase(Ease.OutCubic));
            }
        }
    }

    public void ToggleRange()
    {
        // Only flips the flag; the toggle's fade changes when UpdateToggleRange runs.
        thisUnit.StickyAi = !thisUnit.StickyAi;
    }

    public void UpdateToggleRange()
    {
        // Kills any running fade so quick toggles don't overlap; on fades toggleRangeOn fully in,
        // off fades it out.
        tweenRangeToggle.Kill();

        if(thisUnit.StickyAi)
        {
            tweenRangeToggle = toggleRangeOn.DOFade(1, 0.3f).SetEase(Ease.OutCubic);
        }
        else
        {
            tweenRangeToggle = toggleRangeOn.DOFade(0, 0.3f).SetEase(Ease.OutCubic);
        }
    }

    public void cardEnabled(bool isEnable = true)
    {
        // A disabled card dims to 0.3 alpha and stops taking clicks and hover.
        cardCanvasGroup.alpha = isEnable? 1 : 0.3f;
        cardCanvasGroup.interactable = isEnable;
        cardCanvasGroup.blocksRaycasts = isEnable;
    }

    

    public void SetNumValue(int index)
    {
        // Shows only nums[index]; an index outside 0..Count-1 hides all of them.
        for (int i = 0; i < nums.Count; i++)
        {
            nums[i].SetActive(i == index);
        }
    }

}
