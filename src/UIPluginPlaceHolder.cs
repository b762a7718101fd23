/*
 * Shows an empty plugin slot. While the slot is not disabled, hovering tints and slightly enlarges
 * its icon, and a click opens listCont and makes its UIPluginToAssignCont rebuild the list of free
 * plugins. Leaving the slot closes that list again, so listCont must carry a UIPluginToAssignCont.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


public class UIPluginPlaceHolder : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] GameObject ico;
    public GameObject listCont;

    /// <summary>
    /// UIUnitStatsGp sets this for node units and when no collected plugin is free; nothing in this
    /// class clears it.
    /// </summary>
    public bool disabled = false;

    void Awake() {

    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (!disabled) {
            ico.GetComponent<Image>().color = new Color32(80, 227, 194, 255);
            ico.transform.DOScale(1.05f, 0.2f).SetEase(Ease.OutCubic);
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (!disabled) {
            ico.GetComponent<Image>().color = new Color32(223, 222, 218, 255);
            ico.transform.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
            listCont.SetActive(false);
        } 
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (!disabled) {
            // The list is shown before it is rebuilt, so new rows appear in an already active
            // container.
            listCont.SetActive(true);
            listCont.GetComponent<UIPluginToAssignCont>().DisplayList();
        }
    }
}
