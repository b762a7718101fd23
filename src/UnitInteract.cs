using UnityEngine;

/// <summary>
/// Hover feedback on the unit itself, driven by TileInteract while the pointer is over its tile;
/// the scan and team cards are TileInteract's own.
/// </summary>
public class UnitInteract : MonoBehaviour
{
    private Unit thisUnit;

    private void Awake()
    {
        thisUnit = GetComponent<Unit>();
    }

    public void SetOverActive(bool over)
    {
        thisUnit.overMarker.SetActive(over);
        CanvasManager.Can.DisplayInfoCard(over, gameObject);
    }
}
