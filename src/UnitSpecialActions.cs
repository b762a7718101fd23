using UnityEngine;

/// <summary>
/// Terrain actions of two enemy types: the giant bug levels the tiles around it, as Flatten does,
/// and the sentry prime moves a blue tile to reach its target, as Movetile does.
/// </summary>
public class UnitSpecialActions : MonoBehaviour
{
    private Unit thisUnit;

    private void Awake()
    {
        thisUnit = GetComponent<Unit>();
    }

    /// <summary>
    /// True while a blue neighbour is not level with the bug's own tile.
    /// </summary>
    public bool GiantBugIsNotAlign()
    {
        foreach (Tile tile in thisUnit.Tile.neighbours)
        {
            if (tile.tileDatas.tileType == Tile.TileType.BLUE && !Mathf.Approximately(tile.tileDatas.Y, thisUnit.Tile.tileDatas.Y))
            {
                return true;
            }
        }
        return false;
    }

    // The caller has started the down time.
    public void GiantBugAlignTile()
    {
        GameManager.Gm.FlattenTile(thisUnit.Tile);
    }

    /// <summary>
    /// Moves the target tile towards the sentry's own height by at most the two steps of a Movetile
    /// action. The caller starts no down time, so this does.
    /// </summary>
    public void SentryMoveTile(Tile target)
    {
        thisUnit.unitMovement.faceAction(target);
        float steps = (thisUnit.Tile.tileDatas.Y - target.tileDatas.Y) / MapManager.Map.tileStep;
        target.SetStepLevel(Mathf.Clamp(steps, -2, 2));
        thisUnit.InitiateDownTime(thisUnit.unitAI.actionDelayValue[UnitAI.ActionDelayType.DEFAULT]);
    }
}
