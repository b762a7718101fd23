/*
 * Walks outward from this source's tile over neighbouring tiles, using each energy path item that
 * names this object as its source and marking it powered or not.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemEnergySource : MonoBehaviour
{
   
    [SerializeField] private List<Tile> tilesChecked = new List<Tile>();

    private Item thisItem;

    void Start()
    {
       thisItem = gameObject.GetComponent<Item>();
    }

    public void CheckPath(){
        var tile = thisItem.tile;
        // The visited list is cleared each walk and shared by all branches, so each tile is
        // reached once, by the first branch to get there.
        tilesChecked.Clear();
        tilesChecked.Add(tile);
        CheckNeighbours(tile, true, 0);
    }

    private void CheckNeighbours(Tile t, bool p, float delay){        
        foreach (var tile in t.neighbours)
        {
            if(!tilesChecked.Contains(tile)){
                tilesChecked.Add(tile);
                // detect next path item
                if(tile.itemId != null && tile.GetTileItem().itemDatas.itemType == ItemDatas.ItemType.energypath)
                {
                    if(tile.GetTileItem().GetComponent<ItemEnergyPath>().pathSource == gameObject){                        
                        // Power needs a height step under 1 and a powered parent, so everything
                        // past the first bad step is unpowered: Y 0 to 0.5 passes, 0.5 to 1.5 does
                        // not. The delay grows by 0.1 s per step, so items switch in sequence.
                        bool powered = Mathf.Abs(t.tileDatas.Y - tile.tileDatas.Y) < 1f & p;
                        tile.GetTileItem().UseItem(powered, delay);
                        CheckNeighbours(tile, powered, delay + 0.1f);
                    }
                }
            }
        }
    }

}
