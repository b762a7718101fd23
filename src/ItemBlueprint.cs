using UnityEngine;

public class ItemBlueprint : MonoBehaviour
{
    /// <summary>
    /// none must stay first: 0 in UnitDatas.pluginsActive means an empty slot.
    /// </summary>
    public enum BlueprintType
    {
        none,
        scout,
        repair,
        protect,
        gather,
        swaptile,
        flatten,
        decoy,
        hack,
        attack,
        convert,
        movetile,
        energy_cap,
        companion_cap,
        structure_cap,
        material_cap
    }

    // node: upgrades the node at once (convert, movetile, the caps); companion: a plugin to assign.
    public enum BluePrintTarget
    {
        node,
        companion
    }

    public BlueprintType blueprintType;
    public BluePrintTarget blueprintTarget;

    private Item thisItem;

    void Awake()
    {
        thisItem = gameObject.GetComponent<Item>();
    }

    public void PickupBlueprint()
    {
        // Used once: the collision only picks up an unused blueprint.
        thisItem.UseItem(true, 0);
    }
}
