using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the items' states in the level saves. Kept across scenes like UnitsManager.
/// </summary>
public class ItemsManager : MonoBehaviour
{
    private static ItemsManager _im;
    public static ItemsManager Im => _im;

    private void Awake()
    {
        if (_im != null && _im != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _im = this;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// First visit only, before SetUpItems: the live itemDatas of every child of ItemsCont, so
    /// later changes reach the level's save as they happen.
    /// </summary>
    public List<ItemDatas> ItemsSaveDatas()
    {
        List<ItemDatas> tmpItemDatas = new List<ItemDatas>();
        foreach (Transform child in GameManager.Gm.itemsCont.transform)
        {
            tmpItemDatas.Add(child.GetComponent<Item>().itemDatas);
        }
        return tmpItemDatas;
    }

    /// <summary>
    /// Revisit, before SetUpItems: a used item is used again (a door opens, a picked-up item goes),
    /// and the live data takes the saved entry's place so the save follows it again. The stored
    /// snapshot keeps its own list. isOperational is left as the portal worked it out.
    /// </summary>
    public void ItemsLoadData(List<ItemDatas> levelItems)
    {
        foreach (Transform child in GameManager.Gm.itemsCont.transform)
        {
            Item item = child.GetComponent<Item>();
            for (int i = 0; i < levelItems.Count; i++)
            {
                if (levelItems[i].itemId == item.itemDatas.itemId)
                {
                    if (levelItems[i].isUsed)
                    {
                        item.UseItem(true, 0);
                    }
                    levelItems[i] = item.itemDatas;
                    break;
                }
            }
        }
    }
}
