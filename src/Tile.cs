/*
 * Holds one map tile's state and animates its height. InitTile records the laid-out position as
 * the target and sinks the tile, after which LateUpdate eases it toward desiredPosition each frame
 * unless a visibility tween is running, marked by displaying. SetStepLevel changes that target
 * height, and SwapTileType sets strength, blocking and which of three meshes shows. The item
 * methods copy blocking, NPC and portal flags from the item in GameManager's list. The UnitId
 * setter keeps the unit scan card in step with whichever unit stands on the tile while the pointer
 * is over it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Tile : MonoBehaviour
{
    public bool isLive;

//refs
    [Header("refs")]
    public TileInteract tileInteract; // script permettant d'appeler les fonctions de survol de tile
    public TileAudio tileAudio;
    [SerializeField]
    private bool fisrtLaunch;

    //vars
    [Header("vars")]
    public TileDatas tileDatas = new TileDatas();

    public int tileIndex;

    //voisins de la tuile
    public List<Tile> neighbours;

    public bool spawnFree;

    public int movetileStrength;

    public bool reachable;//visible en bleue par le player actif ou non
    public bool visible;
    public bool isAlwaysVisible;
    public bool blocking;
    public bool asportal;//le sol de la tuile peut servir de porte dimensionelle : le joueur peut essayer de switch 
    public bool npcForbidden;

    [SerializeField]
    private float tileDisabledPosition = -15;

    private string unitId;
    public string UnitId
    {
        get{ return unitId;}
        // Deselects the old unit's scan card first, then selects the new unit's card only if the
        // pointer is over the tile and the id is in the global unit list.
        set
        {
            if(unitId != null)
                CanvasManager.Can.SelectUnitScanCard(UnitsManager.Um.unitListGlobal[unitId], false);
            
            unitId = value;

            if(unitId != null && tileInteract.isOver && UnitsManager.Um.unitListGlobal.ContainsKey(unitId))
                CanvasManager.Can.SelectUnitScanCard(UnitsManager.Um.unitListGlobal[unitId], true);
            
            debugUnitId = value;
        }
    }
    public string debugUnitId;

    public string unitIdVirtual;

    public bool isDisplayed = true;

    public string itemId;

    public string triggerId;

    public Vector3 desiredPosition;
    public bool displaying;

    public List<UnitAction> unitActionsList = new List<UnitAction>();

    private float smooth = 4f;

    public GameObject doorPath;

    public GameObject triggerItem;

    public Transform tileMeshCont;
    
    [SerializeField]
    private List<Renderer> tileMeshRenderers;

    private void Awake()
    {
        tileInteract = gameObject.GetComponent<TileInteract>();
        tileAudio = gameObject.GetComponent<TileAudio>();
        fisrtLaunch = true;
        UnitId = null;

        itemId = null;
        triggerId = null;
        asportal = false;
        reachable = false;

        triggerItem = null;
    }

    public enum TileType { WHITE, BLUE, BLACK };

    /// <summary>
    /// Must run before LateUpdate moves anything: until isLive is set the tile stays put, and
    /// desiredPosition is taken from the pre-sink position.
    /// </summary>
    public void InitTile() //use for lauch and after MapReset
    {
        desiredPosition = transform.position;
        transform.position = new Vector3(transform.position.x, tileDisabledPosition, transform.position.z);
        isLive = true;
    }

    void LateUpdate()
    {
        if(!isLive)
            return;
        
        // displaying is true while a DOTween move owns the position, so the lerp does not fight
        // it.
        if (isDisplayed && transform.position != desiredPosition && !displaying)
        {
            // Each frame closes a fixed share of the remaining gap; at 60 fps, 0.0167 × 4 ≈ 6.7%,
            // so the tile slows as it nears its target.
            transform.position = Vector3.Lerp(transform.position, desiredPosition, Time.deltaTime * smooth);
        }
    }
    
    public void SetStepLevel(float amount, bool absolute = false)
    {
        // Absolute mode replaces the height; relative mode adds the converted amount, so two
        // relative calls of 1 stack.
        if(absolute)
            tileDatas.Y = MapManager.Map.SetYWorldCoord(amount); //On assigne directement la valeur du tileIndex de référent
        else
            tileDatas.Y += MapManager.Map.SetYWorldCoord(amount); //On assigne la d différence des valeurs des tileIndex de départ et d'arrivée
        
        // Only Y changes; x and z are taken from the current transform.
        desiredPosition = new Vector3(transform.position.x, tileDatas.Y, transform.position.z);
        GetComponent<TileAudio>().PlayMove();
        
		/*trying to trigger energy and entropy path connection when a tile is moved*/
		if(itemId != null)
		{
			Item currentItem = GameManager.Gm.itemList[itemId];
			if(currentItem.itemDatas.itemType == ItemDatas.ItemType.energypath)
            {
				currentItem.GetComponent<ItemEnergyPath>().CheckConnection();
            }
			if(currentItem.itemDatas.itemType == ItemDatas.ItemType.entropypath)
            {
				currentItem.GetComponent<ItemEntropyPath>().CheckConnection();
            }
			if(currentItem.itemDatas.itemType == ItemDatas.ItemType.memoryPath)
                currentItem.GetComponent<ItemMemoryPath>().CheckConnection();

			if(currentItem.itemDatas.itemType == ItemDatas.ItemType.empathyPath)
                currentItem.GetComponent<ItemEmpathyPath>().CheckConnection();
		}
        
    }

	public void AddItem(string newItemId)
	{
		itemId = newItemId;
		UpdateItem();
	}

	public void UpdateItem()
	{
		if(itemId != null)
		{
			Item item = GameManager.Gm.itemList[itemId];
			// Strength 100 is the BLACK wall type, whose blocking stays set regardless of the
			// item.
			if(movetileStrength < 100)
				blocking = item.blocking;
			npcForbidden = item.npcForbidden;
			
			if (item.itemDatas.itemType == ItemDatas.ItemType.portal)
				asportal = true;
			else
				asportal = false;
		}
	}

	public void RemoveItem()
	{
		itemId = null;
		npcForbidden = false;
		asportal = false;
	}

    public void AddTrigger(string newTriggerId)
    {
        triggerId = newTriggerId;
    }

    public void UpdateVisibility()
    {
        // Showing snaps into place on the very first call with a zero-length tween, and otherwise
        // rises over 1 s after a random 0 to 0.5 s delay, which staggers neighbouring tiles.
        if(visible && !isDisplayed)
        {
            isDisplayed = true;
            Helpers.ChangeObjectVisibility(transform, true);

            displaying = true;
            tileTweener.Kill();
            
            if(fisrtLaunch)
                tileTweener = transform.DOMoveY(desiredPosition.y, 0).OnComplete(SetTileActive);
            else
                tileTweener = transform.DOMoveY(desiredPosition.y, 1).SetDelay(Random.Range(0.0f, 0.5f)).SetEase(Ease.OutBack).OnComplete(SetTileActive); 
                
        }
        else if(!visible && isDisplayed && !isAlwaysVisible)
        {
            isDisplayed = false;
            displaying = true;
            tileTweener.Kill();
            // Sinks to a fixed -15, and SetTileInactive hides the object only once the tween ends.
            tileTweener = transform.DOMoveY(-15, 1).SetDelay(Random.Range(0.0f, 0.5f)).SetEase(Ease.InBack).OnComplete(SetTileInactive);        
        }
        // Cleared on any call, so only the first visibility update can snap.
        fisrtLaunch = false;
    }

    private Tweener tileTweener;
    private void SetTileActive()
    {
        displaying = false;
    }
    private void SetTileInactive()
    {
        Helpers.ChangeObjectVisibility(transform, false);
        displaying = false;
    }

    public Item GetTileItem()
    {
        if(itemId != null)
            return GameManager.Gm.itemList[itemId];
        else
            return null;
    }

    /// <summary>
    /// Needs at least three mesh renderers: index 0 is blue, 1 is white and 2 is black; strength
    /// goes 1, 10, 100.
    /// </summary>
    public void SwapTileType(TileType tType)
    {
        Debug.Log("SwapTileType");
        tileDatas.tileType = tType;

        switch (tType)
        {
            case TileType.BLUE://bleu = normal strength
                movetileStrength = 1;
                blocking = false;

                tileMeshRenderers[0].enabled = true;
                tileMeshRenderers[1].enabled = false;
                tileMeshRenderers[2].enabled = false;
                break;
            case TileType.WHITE://blanche = strong
                movetileStrength = 10;
                blocking = false;

                tileMeshRenderers[0].enabled = false;
                tileMeshRenderers[1].enabled = true;
                tileMeshRenderers[2].enabled = false;
                break;
            case TileType.BLACK://noire = mur
                movetileStrength = 100;
                blocking = true;

                tileMeshRenderers[0].enabled = false;
                tileMeshRenderers[1].enabled = false;
                tileMeshRenderers[2].enabled = true;
                break;
        }
    }

    public void displayDoorPath(int delay = 0)
    {
        tileDatas.doorPathActive = true;
        doorPath.SetActive(true);
        // Each delay step adds 0.1 s, so a delay of 3 starts the slide after 0.3 s, staggering
        // door path pieces.
        doorPath.transform.DOLocalMove(new Vector3(0, 0, 0), 0.2f).SetDelay(0.1f * delay).SetEase(Ease.OutCubic);
    }
}
