/*
 * Handles hover on a tile and animates its two highlight overlays. SetOverState shows or clears
 * the item and unit scan cards, marks the unit as hovered, turns the selected unit toward the tile
 * and lights the selection highlight when the tile has actions. UiSelectionTile and
 * UiReachableTile drive the selection and reachable overlays through two DOTween sequences that
 * each call kills and rebuilds. Update drops the info card once the tile has no unit or is no
 * longer visible.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TileInteract : MonoBehaviour
{
    private Tile thisTile;
    private bool hasInfoCard;

    public GameObject selectionHl;
    public RectTransform selectionRect;
    public Image selectionImage;
    public GameObject reachableHl;
    public RectTransform reachableRect;
    public Image reachableImage;

	public bool isOver;

    private Sequence seqOver;
    private Sequence seqReach;

    private void Awake()
    {
        thisTile = transform.GetComponent<Tile>();
        
        seqOver = DOTween.Sequence();
        seqReach = DOTween.Sequence();
    }

    void Update()
    {
        if(hasInfoCard)
        {
            //S'il n'y a plus d'unité sur la case ou si la tuile passe en fog, on désactive l'infoCard
            if(thisTile.UnitId == null || !gameObject.GetComponent<Tile>().visible)
                ClearOverInfos();
        }
    }
    
    public void SetOverState(bool over)
    {
        isOver = over;
        if(over)
        {
            if(thisTile.itemId != null)
                CanvasManager.Can.SelectItemScanCard(GameManager.Gm.itemList[thisTile.itemId], true);

            if(thisTile.UnitId != null)
            {
                UnitsManager.Um.unitListGlobal[thisTile.UnitId].unitInteract.SetOverActive(true);

                // Player units get the card over state instead of a scan card.
                if(UnitsManager.Um.unitListGlobal[thisTile.UnitId].unitDatas.unitFaction != Unit.UnitFaction.player)
                    CanvasManager.Can.SelectUnitScanCard(UnitsManager.Um.unitListGlobal[thisTile.UnitId], true);
                else
                    CanvasManager.Can.SetCardOver(UnitsManager.Um.unitListGlobal[thisTile.UnitId].unitDatas.unitId);
            }
            
            // Runs on every hover, so GameManager must always have a selected unit with a
            // UnitMovement.
            GameManager.Gm.selectedUnit.GetComponent<UnitMovement>().faceAction(thisTile);

            // The highlight appears only on tiles that offer at least one action.
            if(thisTile.unitActionsList.Count > 0)
                UiSelectionTile(true, false);
        }
        else
        {
            // Leaving clears the highlight and the alert team links whether or not anything was
            // shown.
            UiSelectionTile(false, false);
            GameManager.Gm.ClearAlertTeamLinks();
            
            if(thisTile.itemId != null)
                CanvasManager.Can.SelectItemScanCard(GameManager.Gm.itemList[thisTile.itemId], false);

            if(thisTile.UnitId != null)
            {
                UnitsManager.Um.unitListGlobal[thisTile.UnitId].unitInteract.SetOverActive(false);
                CanvasManager.Can.SetCardOver("");

                CanvasManager.Can.SelectUnitScanCard(UnitsManager.Um.unitListGlobal[thisTile.UnitId], false);
            }
        }
    }

    /// <summary>
    /// Both sequences are killed and started anew. alert switches the highlight to orange instead
    /// of teal.
    /// </summary>
    public void UiSelectionTile(bool show, bool alert)
    {
        // Both sequences are killed before the rebuild, so a fast hover change cannot leave an
        // older tween finishing over the new state.
        seqOver.Kill();
        seqReach.Kill();
        seqOver = DOTween.Sequence();
        seqReach = DOTween.Sequence();
        if (show)
        {
            if(alert)
                seqOver.Append(selectionImage.DOColor(new Color32(243, 146, 58, 255), 0.05f).SetEase(Ease.OutCubic));
            else
                seqOver.Append(selectionImage.DOColor(new Color32(80, 227, 194, 255), 0.05f).SetEase(Ease.OutCubic));
            // The shown scale is 0.96 by 1, and the hidden scale 0.767 by 0.8 keeps nearly the
            // same 0.96 ratio, so the frame shrinks evenly.
            seqOver.Join(selectionRect.DOScale(new Vector2(0.96f, 1f), 0.2f).SetEase(Ease.OutCubic));
            // While selected, the reachable overlay moves back to -0.02; when deselected it comes
            // forward to -0.1.
            seqReach.Append(reachableRect.DOLocalMoveZ(-0.02f, 0.2f).SetEase(Ease.OutCubic));
        }
        else
        {
            seqOver.Append(selectionImage.DOColor(new Color(255, 255, 255, 0f), 0.5f).SetEase(Ease.OutCubic));
            seqOver.Join(selectionRect.DOScale(new Vector2(0.767f, 0.8f), 0.5f).SetEase(Ease.OutCubic));
            seqReach.Append(reachableRect.DOLocalMoveZ(-0.1f, 0.2f).SetEase(Ease.OutCubic));
        }
    }
    
    public void UiReachableTile(bool show)
    {
        seqReach.Kill();
        seqReach = DOTween.Sequence();
        if(reachableImage != null || reachableRect)
        {
            if (show)
            {
                // Reachable tiles turn blue and come forward to -0.1, the reverse of the selection
                // case.
                seqReach.Append(reachableImage.DOColor(new Color32(114, 172, 221, 255), 0.2f).SetEase(Ease.OutCubic));
                seqReach.Join(reachableRect.DOScale(new Vector2(0.96f, 1f), 0.2f).SetEase(Ease.OutCubic));
                seqReach.Join(reachableRect.DOLocalMoveZ(-0.1f, 0.2f).SetEase(Ease.OutCubic));
            }
            else
            {
                seqReach.Append(reachableImage.DOColor(new Color(255, 255, 255, 0f), 0.5f).SetEase(Ease.OutCubic));
                // 0.672 by 0.7 again keeps the 0.96 width-to-height ratio of the shown scale.
                seqReach.Join(reachableRect.DOScale(new Vector2(0.672f, 0.7f), 0.5f).SetEase(Ease.OutCubic));
                seqReach.Join(reachableRect.DOLocalMoveZ(-0.02f, 0.2f).SetEase(Ease.OutCubic));
            }
        }
    }

    private void ClearOverInfos()
    {
        hasInfoCard = false;
        CanvasManager.Can.DisplayInfoCard(false, null);
    }
}
