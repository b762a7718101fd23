using System.Collections;
using UnityEngine;

/// <summary>
/// Component on every item. GameManager.SetUpItems registers it under itemDatas.itemId, gives it
/// its tile and scan card, then sets isLive.
/// </summary>
public class Item : MonoBehaviour
{
    public bool isLive;

    // Initialised here so the path pieces' OnEnable and a fresh Instantiate can read it at once.
    public ItemDatas itemDatas = new ItemDatas();

    public Tile tile;
    public bool isAlwaysVisible;
    // A closed door must block its tile; UseItem on a door clears it.
    public bool blocking;
    public bool npcForbidden;

    // Stays null for items that get no card, such as a dropped decoy.
    public ScanCard scanCard;

    private Vector3 desiredPosition;

    private void LateUpdate()
    {
        // Follows its tile as EventTrigger does, so the item rises and sinks with it.
        if (isLive && tile.transform.position != desiredPosition)
        {
            desiredPosition = tile.transform.position;
            transform.position = desiredPosition;
        }
    }

    #region Scanning

    public string GetItemScanLabel()
    {
        // returns item type label
        return itemDatas.itemType.ToString();
    }

    public string GetItemScanId()
    {
        // returns item id
        return itemDatas.itemId;
    }

    public string GetItemScanNote()
    {
        // returns item note
        string itemScanNote = "";
        switch (itemDatas.itemType)
        {
            case ItemDatas.ItemType.ressource:
                itemScanNote = "Stand still to recharge";
                break;

            case ItemDatas.ItemType.respawnTerminal:
                itemScanNote = "Echo transfer: 1 cell";
                break;

            default:
                itemScanNote = "";
                break;
        }
        return itemScanNote;
    }

    #endregion

    /// <summary>
    /// isUsed (and a door's blocking) change at once; the piece's own visual and the scan card
    /// follow after the delay, which the sources grow by 0.1 s per step along a path.
    /// </summary>
    public void UseItem(bool b, float delay)
    {
        itemDatas.isUsed = b;
        if (itemDatas.itemType == ItemDatas.ItemType.door)
        {
            blocking = !b;
        }
        StartCoroutine(UsedStateAnim(b, delay));
    }

    private IEnumerator UsedStateAnim(bool b, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (scanCard != null)
        {
            scanCard.SetStatus();
        }

        switch (itemDatas.itemType)
        {
            case ItemDatas.ItemType.energypath:
                GetComponent<ItemEnergyPath>().ActiveStateAnim(b);
                break;
            case ItemDatas.ItemType.entropypath:
                GetComponent<ItemEntropyPath>().ActiveStateAnim(b);
                break;
            case ItemDatas.ItemType.key:
            case ItemDatas.ItemType.cell:
            case ItemDatas.ItemType.blueprint:
                // A picked-up item leaves the board; it stays registered on its tile as used.
                gameObject.SetActive(!b);
                break;
            default:
                break;
        }
    }
}
