/*
 * Rebuilds its own children as one UIPluginToAssign row per collected plugin that is not yet
 * attached to a unit. Each row gets the unitId and slotIndex held here, so a click on the row
 * plugs the plugin into that unit's slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


public class UIPluginToAssignCont : MonoBehaviour
{
    [SerializeField] private GameObject pluginToAssignPrefab;
    public string unitId;
    public int slotIndex;

    
    public void DisplayList() {
        // Existing rows are removed first, so opening the list again does not duplicate entries.
        foreach (Transform child in gameObject.transform) {
            Destroy(child.gameObject);
        }

        foreach (var item in TeamManager.Tm.teamDatas.collectedPlugins) {
            // A null unitId marks a plugin as free; plugins already attached to a unit are left
            // out.
            if (item.unitId == null) {
                GameObject pluginToAssignItem = Instantiate(pluginToAssignPrefab) as GameObject;
                pluginToAssignItem.transform.SetParent(gameObject.transform, false);
                pluginToAssignItem.GetComponent<UIPluginToAssign>().PluginItem = item;
                pluginToAssignItem.GetComponent<UIPluginToAssign>().unitId = this.unitId;
                pluginToAssignItem.GetComponent<UIPluginToAssign>().slotIndex = this.slotIndex;
            }
        }
    }
}
