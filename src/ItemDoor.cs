using UnityEngine;

public class ItemDoor : MonoBehaviour
{
    public Item thisItem;

    void Awake()
    {
        thisItem = gameObject.GetComponent<Item>();
    }

    /// <summary>
    /// Opens the door: it stops blocking its tile, and the tiles from the key to the door light
    /// up.
    /// </summary>
    public void ActivateKey(GameObject keyObj)
    {
        thisItem.UseItem(true, 0);
        thisItem.tile.UpdateItem();
        MapManager.Map.HlPathKeyDoor(keyObj.GetComponent<ItemKey>());
        DialogboxManager.Dm.AddMessageStack(new string[] { "105" });
    }
}
