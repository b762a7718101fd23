/*
 * Fills a unit stats panel from a Unit: its name, two plugin slots, and stat labels that each have
 * a fill bar. For node units the two slots show fixed "move tile" and "control" entries, each
 * visible only when the matching strength is above zero, and every slot widget is disabled. For
 * other units, each slot shows either the installed plugin as a UIPluginItem ready for removal, or
 * an empty placeholder whose assign list targets this unit when the team has free collected
 * plugins.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIUnitStatsGp : MonoBehaviour
{
    public Unit unit;

    [SerializeField] private UnityEngine.UI.Text unitName;

    [SerializeField] private GameObject plug1;
    [SerializeField] private GameObject plug1Empty;
    [SerializeField] private GameObject plug2;
    [SerializeField] private GameObject plug2Empty;
    
    [SerializeField] private GameObject structure;
    [SerializeField] private GameObject hits;

    [SerializeField] private GameObject mouvement_dist;
    [SerializeField] private GameObject mouvement_strength;

    [SerializeField] private GameObject view;

    [SerializeField] private GameObject gather;

    [SerializeField] private GameObject movetile_dist;
    [SerializeField] private GameObject movetile_strength;

    [SerializeField] private GameObject convert_dist;
    [SerializeField] private GameObject convert_strength;

    [SerializeField] private GameObject defense_strength;

    [SerializeField] private GameObject heal_dist;
    [SerializeField] private GameObject heal_strength;

    [SerializeField] private GameObject tech_dist;
    [SerializeField] private GameObject tech_strength;

    [SerializeField] private GameObject hack_dist;
    [SerializeField] private GameObject hack_strength;


    public void UpdateStats(Unit unit) {
        if (unit.UnitIsNode) {
            // Node use plugins to show special action
            plug1.GetComponent<UIPluginItem>().label.text = "move tile";
            plug1.SetActive(unit.MovetileStrength > 0);
            plug1Empty.SetActive(false);
            plug2.GetComponent<UIPluginItem>().label.text = "control";
            plug2.SetActive(unit.ConvertStrength > 0);
            plug2Empty.SetActive(false);

            // Disabling the slots stops their hover and click handling, so node slots cannot be
            // removed or filled.
            plug1.GetComponent<UIPluginItem>().disabled = true;
            plug2.GetComponent<UIPluginItem>().disabled = true;
            plug1Empty.GetComponent<UIPluginPlaceHolder>().disabled = true;
            plug2Empty.GetComponent<UIPluginPlaceHolder>().disabled = true;
        } else {
            // A 0 in pluginsActive means an empty slot; a non-zero value is the plugin type, and
            // its name becomes the label.
            if (unit.unitDatas.pluginsActive[0] != 0) {
                plug1.GetComponent<UIPluginItem>().unitId = unit.unitDatas.unitId;
                plug1.GetComponent<UIPluginItem>().pluginType = unit.unitDatas.pluginsActive[0];
                plug1.GetComponent<UIPluginItem>().label.text = unit.unitDatas.pluginsActive[0].ToString();
                plug1.SetActive(true);
                plug1Empty.SetActive(false);
            } else {
                plug1.SetActive(false);

                // The placeholder shows only when at least one collected plugin is free. Its list
                // container gets this unit's id, so a pick from the list goes to this unit.
                if (TeamManager.Tm.GetAvailableCollectedItem() > 0) {
                    plug1Empty.SetActive(true);
                    plug1Empty.GetComponent<UIPluginPlaceHolder>().listCont.GetComponent<UIPluginToAssignCont>().unitId = unit.unitDatas.unitId;                    
                } else {
                    plug1Empty.SetActive(false);
                    // With no free plugin the placeholder is hidden and also disabled, so it will
                    // not open a list.
                    plug1Empty.GetComponent<UIPluginPlaceHolder>().disabled = true;
                }
            }            

            if (unit.unitDatas.pluginsActive[1] != 0) {
                plug2.GetComponent<UIPluginItem>().unitId = unit.unitDatas.unitId;
                plug2.GetComponent<UIPluginItem>().pluginType = unit.unitDatas.pluginsActive[1];
                plug2.GetComponent<UIPluginItem>().label.text = unit.unitDatas.pluginsActive[1].ToString();
                plug2.SetActive(true);
                plug2Empty.SetActive(false);
            } else {
                plug2.SetActive(false);

                if (TeamManager.Tm.GetAvailableCollectedItem() > 0) {
                    plug2Empty.SetActive(true);
                    plug2Empty.GetComponent<UIPluginPlaceHolder>().listCont.GetComponent<UIPluginToAssignCont>().unitId = unit.unitDatas.unitId;                    
                } else {
                    plug2Empty.SetActive(false);
                    plug2Empty.GetComponent<UIPluginPlaceHolder>().disabled = true;
                }
            }          
        }
        

        // Node names are wrapped in a rich-text color tag; both forms end with " _".
        unitName.text = unit.UnitIsNode ? "<color=#52AEBCFF>" + unit.UnitName + " _</color>" : unit.UnitName + " _";


        // The third argument is the value that fills the bar: 7 structure points against a cap of
        // 10 give a fill of 0.7.
        SetDisplayedValue(structure, unit.CurrentLifePoints, 10);
        // Hits are measured against total life, so the bar shows wounds as a fraction of it.
        SetDisplayedValue(hits, unit.Wounds, unit.LifePoints);
        SetDisplayedValue(mouvement_dist, unit.MoveDistance, 10);
        SetDisplayedValue(mouvement_strength, unit.MoveStrength, 5);
        SetDisplayedValue(view, unit.ViewDistance, 10);
        SetDisplayedValue(gather, unit.GatherRate, 5);
        SetDisplayedValue(movetile_dist, unit.MovetileDistance, 5);
        SetDisplayedValue(movetile_strength, unit.MovetileStrength, 5);
        SetDisplayedValue(convert_dist, unit.ConvertDistance, 5);
        // With a cap of 1, any convert strength of 1 or more fills the bar.
        SetDisplayedValue(convert_strength, unit.ConvertStrength, 1);
        SetDisplayedValue(defense_strength, unit.DefenseStrength, 5);
        SetDisplayedValue(heal_dist, unit.HealDistance, 5);
        SetDisplayedValue(heal_strength, unit.HealStrength, 5);
        SetDisplayedValue(tech_dist, unit.TechDistance, 5);
        SetDisplayedValue(tech_strength, unit.TechStrength, 5);
        SetDisplayedValue(hack_dist, unit.HackDistance, 5);
        SetDisplayedValue(hack_strength, unit.HackStrength, 5);
    }


    /// <summary>
    /// obj must carry a Text, and its first child must carry the fill Image. A zero value shows "-"
    /// and an empty bar. fillAmount is clamped to 0..1, so a move distance of 12 against a cap of
    /// 10 shows a full bar.
    /// </summary>
    private void SetDisplayedValue(GameObject obj, float val, float cap) {
        obj.GetComponent<Text>().text = (val != 0) ? val.ToString() : "-";
        obj.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount = val/cap;
    }
}
