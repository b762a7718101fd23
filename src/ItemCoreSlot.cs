using UnityEngine;

public class ItemCoreSlot : MonoBehaviour
{
    // One of "elementActiveEnergy", "elementActiveEntropy", "elementActiveEmpathy",
    // "elementActiveMemory".
    [SerializeField] private string elementLabel;

    private Item thisItem;

    void Awake()
    {
        thisItem = gameObject.GetComponent<Item>();
    }

    // The node reaches it once: the collision only calls an unused slot.
    public void ActivateElement()
    {
        thisItem.UseItem(true, 0);
        SaveManager.Sm.GetGlobalDataItem(elementLabel).isActive = true;
        DialogboxManager.Dm.AddMessageStack(new string[] { "116" });
    }
}
