/*
 * Shows one row in the plugin-choice list. A click asks TeamManager to plug this row's plugin type
 * into slot slotIndex of unit unitId, and UIPluginToAssignCont fills all three values when it
 * builds the row.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


public class UIPluginToAssign : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] Text label;

    public string unitId;
    public int slotIndex;

    private PluginCollectedItem pluginItem;
    public PluginCollectedItem PluginItem {
        get => pluginItem;
        set {
            pluginItem = value;
            label.text = value.type.ToString();
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        TeamManager.Tm.PlugUnit(unitId, pluginItem.type, slotIndex);
    }
}
