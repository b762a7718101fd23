using UnityEngine;

/// <summary>
/// One piece of a memory path. No source or tower drives it: a piece is lit (isUsed) while it sits
/// level with each neighbouring memory piece.
/// </summary>
public class ItemMemoryPath : MonoBehaviour
{
    private Item thisItem;

    void Awake()
    {
        thisItem = gameObject.GetComponent<Item>();
    }

    /// <summary>
    /// The moved piece and its memory neighbours are checked again, since their levels changed
    /// relative to it.
    /// </summary>
    public void CheckConnection()
    {
        CheckLevel();
        foreach (Tile tile in thisItem.tile.neighbours)
        {
            if (IsMemoryPiece(tile))
            {
                tile.GetTileItem().GetComponent<ItemMemoryPath>().CheckLevel();
            }
        }
    }

    private void CheckLevel()
    {
        bool b = true;
        foreach (Tile tile in thisItem.tile.neighbours)
        {
            if (IsMemoryPiece(tile) && !Mathf.Approximately(tile.tileDatas.Y, thisItem.tile.tileDatas.Y))
            {
                b = false;
            }
        }
        thisItem.UseItem(b, 0);
    }

    private bool IsMemoryPiece(Tile tile)
    {
        return tile.itemId != null && tile.GetTileItem().itemDatas.itemType == ItemDatas.ItemType.memoryPath;
    }
}
