using UnityEngine;

/// <summary>
/// A dropped decoy draws enemies (UnitAI looks for decoy items) for as long as it stays.
/// </summary>
public class ItemDecoy : MonoBehaviour
{
    // value is the decoy's lifetime in seconds.
    public void Setup(float value)
    {
        Invoke(nameof(RemoveDecoy), value);
    }

    /// <summary>
    /// Leaves itemList and its tile before it goes, so its id is free for the next drop there.
    /// </summary>
    private void RemoveDecoy()
    {
        Item item = gameObject.GetComponent<Item>();
        GameManager.Gm.itemList.Remove(item.itemDatas.itemId);
        item.tile.RemoveItem();
        Destroy(gameObject);
    }
}
