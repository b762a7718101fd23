/// <summary>
/// Serializable state of one item, kept by reference in the level's save (SaveLevel.levelItems).
/// </summary>
[System.Serializable]
public class ItemDatas
{
    public enum ItemType
    {
        door,
        key,
        portal,
        ressource,
        blueprint,
        energyTrap,
        transmutationPortal,
        coreslot,
        cell,
        decoy,
        respawnTerminal,
        energysource,
        entropysource,
        energypath,
        entropypath,
        memoryPath,
        empathyPath
    }

    // Must be unique in the level: GameManager.SetUpItems adds it to a dictionary.
    public string itemId;
    public ItemType itemType;
    public bool isUsed;
    // Portals only; ItemPortal works it out from the global flags.
    public bool isOperational;
}
