/*
 * Lists one unit as a target for a plugin of pluginType: setting UnitItem also shows the unit's
 * name, hovering scales the icon up, and a click asks TeamManager to plug that plugin type into
 * the unit.
 */
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UIPluginForAssign : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] Text label;
    [SerializeField] GameObject ico;
    Unit unitItem;
    public Unit UnitItem
    {
        get{return unitItem;}
        set
        {
            unitItem = value;
            // A null value throws here, since the label reads its unitDatas.
            label.text = value.unitDatas.unitName;
        }
    }

    public ItemBlueprint.BlueprintType pluginType;

    public void OnPointerEnter(PointerEventData eventData) {
        ico.transform.DOScale(1.05f, 0.2f).SetEase(Ease.OutCubic);
    }
    public void OnPointerExit(PointerEventData eventData) {
        ico.transform.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("add plugin to unit");
        TeamManager.Tm.PlugUnit(UnitItem.unitDatas.unitId, pluginType, -1);
    }
}
