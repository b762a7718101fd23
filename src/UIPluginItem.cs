/*
 * Shows one filled plugin slot and runs a two-step removal. Hovering reveals a delete button,
 * DestroyPluginDel swaps it for a confirm button, and DestroyPluginConfirm asks TeamManager to
 * unplug the plugin found by unitId, pluginType and slotIndex. UIPluginItemRemoveBtn calls the
 * three DestroyPlugin methods. While disabled is true, hover changes nothing, so no removal button
 * appears.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class UIPluginItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public GameObject delBtn;
    public GameObject comfirmDelBtn;
    public UnityEngine.UI.Text label;

    public bool disabled = false;
    bool confirmState = false;
    
    public string unitId;
    public ItemBlueprint.BlueprintType pluginType;
    public int slotIndex;

    /// <summary>
    /// The delete button starts hidden, so it appears only while the pointer is over the slot.
    /// </summary>
    void Awake() {
        delBtn.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (!disabled) {
            delBtn.SetActive(true);
            comfirmDelBtn.SetActive(false);
        }
    }

    /// <summary>
    /// Leaving the slot hides both buttons, so a removal that was started but not confirmed is
    /// dropped.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData) {
        if (!disabled) {
            delBtn.SetActive(false);
            comfirmDelBtn.SetActive(false);
            confirmState = false;
        }
         
    }

    public void OnPointerClick(PointerEventData eventData) {
    }

    public void DestroyPluginDel() {
        delBtn.SetActive(false);
        comfirmDelBtn.SetActive(true);
    }

    public void DestroyPluginConfirm() {
        delBtn.SetActive(false);
        comfirmDelBtn.SetActive(false);
        TeamManager.Tm.UnplugUnit(unitId, pluginType, slotIndex);
    }

    /// <summary>
    /// Abort goes back to the first step: the delete button shows again and the confirm button
    /// hides.
    /// </summary>
    public void DestroyPluginAbord() {
        delBtn.SetActive(true);
        comfirmDelBtn.SetActive(false);
        confirmState = false;
    }
}
