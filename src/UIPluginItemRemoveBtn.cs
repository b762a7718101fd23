/*
 * Forwards a click to one step of a UIPluginItem's removal flow. The bntType chosen in the
 * Inspector selects the delete, confirm or abort step. Hovering scales the button up 5% with a 0.2
 * s DOTween tween, and leaving scales it back.
 */
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.EventSystems;
using DG.Tweening;


public class UIPluginItemRemoveBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Del, Confirm and Abord map to DestroyPluginDel, DestroyPluginConfirm and DestroyPluginAbord
    /// on the linked item.
    /// </summary>
    enum BntType {
        Del,
        Confirm,
        Abord
    }

    [SerializeField] BntType bntType;


    [SerializeField] UIPluginItem pluginItem;


    public void OnPointerEnter(PointerEventData eventData) {
        transform.DOScale(1.05f, 0.2f).SetEase(Ease.OutCubic);
    }


    public void OnPointerExit(PointerEventData eventData) {
       transform.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
    }


    public void OnPointerClick(PointerEventData eventData) {
        switch (bntType) {
            case BntType.Del:
                pluginItem.DestroyPluginDel();
                break;
            case BntType.Confirm:
                pluginItem.DestroyPluginConfirm();
                break;
            case BntType.Abord:
                pluginItem.DestroyPluginAbord();
                break;
            default:
                break;
        }
    }
}
