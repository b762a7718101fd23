using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the unit along MapManager's path. The unit takes its new tile at once, so links, sight
/// and actions can be recomputed straight away; the transform walks there afterwards, tile by
/// tile, and otherwise stays glued to its tile as the tile rises and sinks.
/// </summary>
public class UnitMovement : MonoBehaviour
{
    private Unit thisUnit;
    private Transform meshContTransform;

    [SerializeField] private float stepDuration = 0.3f;

    public Tile previousTile;

    public bool IsMoving { get; private set; }

    private IEnumerator moveCoroutine;

    private void Awake()
    {
        thisUnit = GetComponent<Unit>();
        meshContTransform = transform.Find("MainContainer").Find("MeshContainer");
    }

    private void LateUpdate()
    {
        if (thisUnit.isLive && !IsMoving)
        {
            transform.position = thisUnit.Tile.transform.position;
        }
    }

    /// <summary>
    /// Returns the number of tiles moved, 0 when the target cannot be reached. Down time starts on
    /// every call, moved or not, since it is what clears actionActive. Moving costs no energy.
    /// </summary>
    public int MoveUnitTo(Tile target, float delay = 0)
    {
        thisUnit.InitiateDownTime(thisUnit.unitAI.actionDelayValue[UnitAI.ActionDelayType.MOVE]);

        // Already there: the move ends at once.
        if (target == thisUnit.Tile)
        {
            thisUnit.unitAI.CheckMoveEndTile();
            return 0;
        }

        // Full path, then cut to MoveDistance: the search's own range cut can miss tiles that the
        // move pass called reachable. A path that ends elsewhere than the target is not taken.
        List<MapManager.GraphItem> path = MapManager.Map.GetUnitPathTo(thisUnit, target, true, false, IsMoving);
        if (path[path.Count - 1].tile != target)
        {
            return 0;
        }

        // Only the target can hold a unit; the unit then stops next to it.
        int end = 0;
        for (int i = 1; i < path.Count && path[i].dist <= thisUnit.MoveDistance; i++)
        {
            if (string.IsNullOrEmpty(path[i].tile.UnitId))
            {
                end = i;
            }
        }
        if (end == 0)
        {
            return 0;
        }

        List<Tile> steps = new List<Tile>();
        for (int i = 1; i <= end; i++)
        {
            steps.Add(path[i].tile);
        }

        // Leaving the tile stops whatever it was draining or recharging.
        if (thisUnit.itemEnergyTrap != null)
        {
            thisUnit.itemEnergyTrap.StopCollect();
            thisUnit.itemEnergyTrap = null;
        }
        if (thisUnit.collectingRessources != null)
        {
            thisUnit.collectingRessources.StopCollect();
            thisUnit.collectingRessources = null;
        }

        // Same order as InitUnitTile; the next unit's path sees this tile taken.
        previousTile = thisUnit.Tile;
        previousTile.UnitId = null;
        thisUnit.Tile = steps[end - 1];
        thisUnit.Tile.UnitId = thisUnit.unitDatas.unitId;

        // A unit already walking carries on from where its transform is.
        IsMoving = true;
        StopCoroutine(moveCoroutine);
        moveCoroutine = WalkPath(steps, delay);
        StartCoroutine(moveCoroutine);

        return end;
    }

    private IEnumerator WalkPath(List<Tile> steps, float delay)
    {
        yield return new WaitForSeconds(delay);
        thisUnit.unitAudio.PlayMove();

        foreach (Tile step in steps)
        {
            FaceTowards(step.transform.position);
            Vector3 start = transform.position;
            float t = 0;
            while (t < stepDuration)
            {
                t += Time.deltaTime;
                // Aims at the live tile position, which may still be moving.
                transform.position = Vector3.Lerp(start, step.transform.position, t / stepDuration);
                yield return null;
            }
        }

        thisUnit.unitAudio.StopMove();
        IsMoving = false;
        thisUnit.unitAI.CheckMoveEndTile();

        thisUnit.CheckItemCollision();

        // The ring offered nothing while moving, and a pickup may have changed what the unit can
        // do; a unit that an item took out of the level is left alone.
        if (GameManager.Gm.selectedUnit == thisUnit && thisUnit.gameObject.activeSelf)
        {
            GameManager.Gm.StoreAllTileActions();
        }
    }

    /// <summary>
    /// Turns the model towards the tile; the unit's own tile gives no direction, and the walk keeps
    /// its own heading.
    /// </summary>
    public void faceAction(Tile target)
    {
        if (IsMoving || target == null || target == thisUnit.Tile)
        {
            return;
        }
        FaceTowards(target.transform.position);
    }

    private void FaceTowards(Vector3 position)
    {
        Vector3 heading = position - transform.position;
        heading.y = 0;
        if (heading != Vector3.zero)
        {
            meshContTransform.rotation = Quaternion.LookRotation(heading);
        }
    }
}
