using UnityEngine;

public class ItemKey : MonoBehaviour
{
    // The door this key opens (MapManager.HlPathKeyDoor lights the way to it).
    public ItemDoor door;
    public Item thisItem;

    void Awake()
    {
        thisItem = gameObject.GetComponent<Item>();
    }

    public void PickupKey()
    {
        thisItem.UseItem(true, 0);
    }
}
