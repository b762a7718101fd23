/*
 * Shows a scan card for either an Item or a Unit, fading it in and out and hiding it by itself
 * after a delay. DisplayCard shows or hides the card and restarts a countdown. Update runs that
 * countdown down and, once it ends while the card is not hovered, asks CanvasManager.Can to hide
 * the card for the stored item or unit. SetOverState animates the hover look, reveals the texts
 * with a scramble on the first hover, and then calls SetStatus to colour the status icon from the
 * item's or unit's data. InitItem or InitUnit must run before any hover, and cardType must match
 * whichever was used, because neither Init call sets it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScanCard : MonoBehaviour
{
    #region VARIABLES
    public enum CardType { Item, Unit };
    public enum ScanStatus { Default, Green, Red, Purple };

    /// <summary>
    /// Kept so that SetOverState can kill the running hover animation before it starts the opposite
    /// one.
    /// </summary>
    Sequence seqSelectedOn, seqSelectedOff;
    /// <summary>
    /// Each new status or display tween kills the stored one first, so two tweens never drive the
    /// same colour or alpha at once.
    /// </summary>
    Tweener statusTweener, displayTweener;

    [Header("Refs")]
    [SerializeField] CanvasGroup thisCanvasGroup;
    public RectTransform thisRectTransform;
    [SerializeField] RectTransform backgroundRectTransform;
    [SerializeField] CanvasGroup backgroundCanvasGroup;
    [SerializeField] RectTransform selectLineRectTransform;
    [SerializeField] CanvasGroup selectLineCanvasGroup;
    [SerializeField] RectTransform textGroupRectTransform;
    [SerializeField] RectTransform statusRectTransform;
    [SerializeField] Image statusImage;
    [SerializeField] CanvasGroup statusCanvasGroup;
    [SerializeField] TextMeshProUGUI textLabel, textId, textNote;
    [SerializeField] Transform statsContainer;
    [SerializeField] GameObject attackPictPrefab;


    [Header("ReadOnly")]
    public bool isSelected;
    public CardType cardType;
    public ScanStatus scanStatus;
    public Item item;
    public Unit unit;
    public bool isDisplayed;
    /// <summary>
    /// Filled by InitItem and InitUnit; the reveal in SetOverState reads the texts from the item or
    /// unit again instead.
    /// </summary>
    [SerializeField] string strLabel, strId, strNote;

    /// <summary>
    /// Set once on the first hover and never cleared in this class, so the scramble plays only once
    /// per card; SetStatus also reads it for units.
    /// </summary>
    [SerializeField] bool isRevealed;

    /// <summary>
    /// Seconds the card stays up after the last DisplayCard call before it asks to be hidden.
    /// </summary>
    [SerializeField] float fadeOutDelay = 4f;
    [SerializeField] float fadeOutTimer;
    [SerializeField] bool fadeOutWaiting;

    #endregion

    // Update is called once per frame
    void Update()
    {
        // Counts the timer down each frame. With the default delay of 4 at 60 fps, the hide
        // request comes about 240 frames after the last DisplayCard call.
        if (fadeOutWaiting)
        {
            if (fadeOutTimer > 0)
            {
                fadeOutTimer -= Time.deltaTime;
            }
            else
            {
                // While the card is hovered, fadeOutWaiting stays true and the timer stays at or
                // below zero, so the hide request comes on the first frame after the hover ends.
                if (!isSelected)
                {
                    fadeOutWaiting = false;
                    if (cardType == CardType.Item)
                    {
                        CanvasManager.Can.DisplayItemScanCard(item, false);
                    }
                    else
                    {
                        CanvasManager.Can.DisplayUnitScanCard(unit, false);
                    }
                }
            }
        }
    }

    #region SCANNING
    public void DisplayCard(bool display)
    {
        // The timer restarts even when the display state does not change, so repeated show calls
        // keep the card up. A hide call also starts the timer, which later sends one more hide
        // request.
        fadeOutTimer = fadeOutDelay;
        fadeOutWaiting = true;

        // If the card is already in the asked-for state, it returns here, so the running fade is
        // not restarted.
        if (isDisplayed == display)
        {
            return;
        }
        else
        {
            isDisplayed = display;

            // Killing the old fade lets a hide cut short a fade-in that is still running. The new
            // fade starts from the current alpha: 0.4 s to show, 0.2 s to hide.
            displayTweener.Kill();
            if (isDisplayed)
            {
                displayTweener = thisCanvasGroup.DOFade(1f, 0.4f).SetEase(Ease.OutCubic);
            }
            else
            {
                displayTweener = thisCanvasGroup.DOFade(0f, 0.2f).SetEase(Ease.OutCubic);
            }
        }
    }

    public void SetOverState(bool over)
    {
        // Both sequences are killed, so quick hover in and out leaves only the latest animation,
        // starting from wherever the last one stopped.
        seqSelectedOn.Kill();
        seqSelectedOff.Kill();

        isSelected = over;
        if (isSelected)
        {
            // On hover the background and the select line fade in, the text group moves 5 right,
            // the select line moves 5 left, and the texts turn dark. The note text turns dark only
            // for items.
            seqSelectedOn = DOTween.Sequence();
            seqSelectedOn.Append(backgroundCanvasGroup.DOFade(1f, 0.2f).SetEase(Ease.OutCubic));
            seqSelectedOn.Join(textGroupRectTransform.DOLocalMoveX(5f, 0.2f).SetEase(Ease.OutCubic));
            seqSelectedOn.Join(textLabel.DOColor(new Color(0.168f, 0.168f, 0.168f), 0.2f).SetEase(Ease.OutCubic));
            seqSelectedOn.Join(textId.DOColor(new Color(0.168f, 0.168f, 0.168f), 0.2f).SetEase(Ease.OutCubic));
            seqSelectedOn.Join(selectLineCanvasGroup.DOFade(1f, 0.2f).SetEase(Ease.OutCubic));
            seqSelectedOn.Join(selectLineRectTransform.DOLocalMoveX(-5f, 0.2f).SetEase(Ease.OutCubic));
            if (cardType == CardType.Item)
            {
                seqSelectedOn.Join(textNote.DOColor(new Color(0.168f, 0.168f, 0.168f), 0.2f).SetEase(Ease.OutCubic));
            }
        }
        else
        {
            seqSelectedOff = DOTween.Sequence();
            {
                seqSelectedOff.Append(backgroundCanvasGroup.DOFade(0f, 0.4f).SetEase(Ease.OutCubic));
                seqSelectedOff.Join(textGroupRectTransform.DOLocalMoveX(0f, 0.4f).SetEase(Ease.OutCubic));
                seqSelectedOff.Join(textLabel.DOColor(new Color(0.874f, 0.87f, 0.854f), 0.4f).SetEase(Ease.OutCubic));
                seqSelectedOff.Join(textId.DOColor(new Color(0.874f, 0.87f, 0.854f), 0.4f).SetEase(Ease.OutCubic));
                seqSelectedOff.Join(selectLineCanvasGroup.DOFade(0f, 0.4f).SetEase(Ease.OutCubic));
                seqSelectedOff.Join(selectLineRectTransform.DOLocalMoveX(0f, 0.4f).SetEase(Ease.OutCubic));
                if (cardType == CardType.Item)
                {
                    seqSelectedOff.Join(textNote.DOColor(new Color(0.874f, 0.87f, 0.854f), 0.4f).SetEase(Ease.OutCubic));
                }
            }
        }


        // The reveal runs on the first hover of either state change. Each text scrambles into its
        // final string over 0.8 s while the status icon fades in from zero.
        if (cardType == CardType.Item)
        {
            if (!isRevealed)
            {
                isRevealed = true;
                statusCanvasGroup.alpha = 0;
                textLabel.DOText(item.GetItemScanLabel(), 0.8f, true, ScrambleMode.All);
                textId.DOText(item.GetItemScanId(), 0.8f, true, ScrambleMode.All);
                textNote.DOText(item.GetItemScanNote(), 0.8f, true, ScrambleMode.All);
                statusCanvasGroup.DOFade(1f, 0.3f).SetEase(Ease.OutCubic);
            }
        }
        else
        {
            if (!isRevealed)
            {
                isRevealed = true;
                statusCanvasGroup.alpha = 0;
                textLabel.DOText(unit.GetUnitScanLabel(), 0.8f, true, ScrambleMode.All);
                textId.DOText(unit.GetUnitScanId(), 0.8f, true, ScrambleMode.All);
                statusCanvasGroup.DOFade(1f, 0.3f).SetEase(Ease.OutCubic);
                // Enemy units show attack icons and an empty note, errand units scramble in their
                // note, and any other unit leaves the note as it was.
                if (unit.unitDatas.unitFaction == Unit.UnitFaction.enemy)
                {
                    DisplayStats();
                    textNote.text = "";
                }
                else if (unit.unitDatas.unitType == Unit.UnitType.errand)
                {
                    textNote.DOText(unit.GetUnitScanNote(), 0.8f, true, ScrambleMode.All);
                }
            }
        }

        // Runs after isSelected and isRevealed are set, so the Default colour matches the hover
        // state and a unit's status reflects the reveal.
        SetStatus();
    }

    void DisplayStats()
    {
        // Clears icons from an earlier call before new ones are placed.
        foreach (Transform child in statsContainer)
        {
            Destroy(child.gameObject);
        }

        // Icons are placed 12 apart, starting at x = 5: an attack strength of 3 puts them at 5, 17
        // and 29. A strength of zero or less places none.
        float xPos = 5;
        for (int i = 0; i < unit.AttackStrength; i++)
        {
            GameObject go = Instantiate(attackPictPrefab, statsContainer);
            go.transform.localPosition = new Vector2(xPos, 0);
            xPos += 12;
        }
    }

    public void SetStatus()
    {
        if (cardType == CardType.Item)
        {
            switch (item.itemDatas.itemType)
            {
                default:
                    scanStatus = ScanStatus.Default;
                    break;
                case ItemDatas.ItemType.door:
                    scanStatus = item.itemDatas.isUsed == true ? ScanStatus.Green : ScanStatus.Red;
                    break;
                case ItemDatas.ItemType.key:
                    scanStatus = item.itemDatas.isUsed == true ? ScanStatus.Default : ScanStatus.Green;
                    break;
                case ItemDatas.ItemType.portal:
                    scanStatus = item.itemDatas.isOperational == true ? ScanStatus.Green : ScanStatus.Red;
                    break;
                case ItemDatas.ItemType.ressource:
                    // Needs an ItemRessources component on the item. Any energy left shows
                    // Default, and none shows Red.
                    scanStatus = item.gameObject.GetComponent<ItemRessources>().energyAmount > 0 ? ScanStatus.Default : ScanStatus.Red;
                    break;
                case ItemDatas.ItemType.blueprint:
                    scanStatus = item.itemDatas.isUsed == true ? ScanStatus.Default : ScanStatus.Green;
                    break;
            }

        }
        else
        {
            // An unrevealed unit always shows Default. Factions other than enemy and neutral show
            // Default whether revealed or not.
            switch (unit.unitDatas.unitFaction)
            {
                default:
                    scanStatus = ScanStatus.Default;
                    break;
                case Unit.UnitFaction.enemy:
                    scanStatus = isRevealed == true ? ScanStatus.Red : ScanStatus.Default;
                    break;
                case Unit.UnitFaction.neutral:
                    if (isRevealed)
                    {
                        // A revealed neutral unit shows Green if it has been a companion and
                        // Purple if not.
                        scanStatus = unit.unitDatas.hasBeenCompanion == true ? ScanStatus.Green : ScanStatus.Purple;
                    }
                    else
                    {
                        scanStatus = ScanStatus.Default;
                    }
                    break;
            }
        }
        statusTweener.Kill();
        switch (scanStatus)
        {
            case (ScanStatus.Default):
                // The Default colour follows the hover state, using the same dark and light
                // colours as the texts in SetOverState.
                if (isSelected)
                {
                    statusTweener = statusImage.DOColor(new Color(0.168f, 0.168f, 0.168f), 0.3f).SetEase(Ease.OutCubic);
                }
                else
                {
                    statusTweener = statusImage.DOColor(new Color(0.874f, 0.87f, 0.854f), 0.3f).SetEase(Ease.OutCubic);
                }
                break;
            case (ScanStatus.Green):
                statusTweener = statusImage.DOColor(new Color(0.313f, 0.89f, 0.76f), 0.3f).SetEase(Ease.OutCubic);
                break;
            case (ScanStatus.Red):
                statusTweener = statusImage.DOColor(new Color(1f, 0.18f, 0.533f), 0.3f).SetEase(Ease.OutCubic);
                break;
            case (ScanStatus.Purple):
                statusTweener = statusImage.DOColor(new Color(0.52f, 0.1f, 0.6f), 0.3f).SetEase(Ease.OutCubic);
                break;

        }
    }

    /// <summary>
    /// Stores the item and caches its scan strings, then fades in the status icon.
    /// </summary>
    public void InitItem(Item _item)
    {
        item = _item;
        strLabel = item.GetItemScanLabel();
        strId = item.GetItemScanId();
        strNote = item.GetItemScanNote();
        statusCanvasGroup.DOFade(1f, 0.3f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// Same as InitItem, except that no note string is cached, because unit notes are fetched only
    /// on reveal for errand units.
    /// </summary>
    public void InitUnit(Unit _unit)
    {
        unit = _unit;
        strLabel = unit.GetUnitScanLabel();
        strId = unit.GetUnitScanId();
        statusCanvasGroup.DOFade(1f, 0.3f).SetEase(Ease.OutCubic);
    }
    #endregion
}
