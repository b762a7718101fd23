/*
 * Shows one collected plugin as a hoverable entry; a click rebuilds a list with one row per
 * eligible player unit, so the player can choose which unit gets this plugin. PluginItem must be
 * set before DisplayList runs, because every row copies this plugin's type. Hovering tints the
 * entry's Image, and leaving the entry restores the tint and hides the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UIPluginForAssignCont : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] private GameObject pluginForAssignPrefab;
    [SerializeField] private GameObject pluginForAssignList;
    [SerializeField] private Text label;

    private PluginCollectedItem pluginItem;
    public PluginCollectedItem PluginItem {
        get => pluginItem;
        // The setter also relabels the entry with the plugin type's name, so the value must be
        // non-null.
        set {
            pluginItem = value;
            label.text = value.type.ToString();
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        transform.GetComponent<Image>().color = new Color32(80, 227, 194, 255);
    }

    public void OnPointerExit(PointerEventData eventData) {
        transform.GetComponent<Image>().color = new Color32(223, 222, 218, 255);
        // Leaving the entry closes an open unit list, so the list stays visible only while the
        // pointer is on the entry.
        pluginForAssignList.SetActive(false);
    }    

    public void OnPointerClick(PointerEventData eventData) {
        DisplayList();
    }

    public void DisplayList() {
        // Old rows are destroyed before new ones are built, so repeated clicks do not stack
        // duplicate units.
        foreach (Transform child in pluginForAssignList.transform) {
            Destroy(child.gameObject);
        }
            
        foreach (var item in TeamManager.Tm.unitDictPlayer) {
            Debug.Log(item.Value.unitDatas.unitName);
            Debug.Log(item.Value.unitDatas.pluginsActive[0]);
            Debug.Log(item.Value.unitDatas.pluginsActive[1]);

            // The unit whose key equals the team's unitNodeId is skipped. A unit is listed when
            // either of its two slots holds 0, so slots [0, X] qualify and two non-zero slots do
            // not.
            if (item.Key != TeamManager.Tm.teamDatas.unitNodeId) {
                if (item.Value.unitDatas.pluginsActive[0] == 0 || item.Value.unitDatas.pluginsActive[1] == 0) {    
                    GameObject pluginForAssignItem = Instantiate(pluginForAssignPrefab) as GameObject;
                    // Passing false keeps the prefab's local layout under the list instead of its
                    // world position.
                    pluginForAssignItem.transform.SetParent(pluginForAssignList.transform, false);
                    pluginForAssignItem.GetComponent<UIPluginForAssign>().UnitItem = item.Value;
                    pluginForAssignItem.GetComponent<UIPluginForAssign>().pluginType = this.PluginItem.type;
                }
            }
        }
        pluginForAssignList.SetActive(true);
    }
}
