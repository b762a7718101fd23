/*
 * Picking up a cell marks its item used, adds one team cell, refreshes the team stats and queues
 * message 117.
 */
using UnityEngine;

public class ItemCell : MonoBehaviour
{
    private Item thisItem;

    void Awake()
    {
        thisItem = gameObject.GetComponent<Item>();
    }

    public void PickupCell()
    {
        thisItem.UseItem(true, 0);
        TeamManager.Tm.teamDatas.cells++;
        TeamManager.Tm.UpdateTeamStatsDisplay();
        DialogboxManager.Dm.AddMessageStack(new string[] { "117" });
    }
}
