/*
 * Keeps the level's tile graph and answers movement, distance and visibility queries on it, with
 * one instance reachable through Map. MapLoadData copies saved tile data onto the children of the
 * "TilesCont" object and moves them into place. MapSetup then lists those children in mapTiles and
 * links each one to the tiles found at six offsets around it. Every search below walks mapTiles
 * and those neighbour lists, so MapSetup has to run before any of them. GetUnitPathTo charges for
 * height and blocks on other units, GetAbsPathTo and GetNthTilesFromPoints spread out from a tile
 * by steps, and DisplayVisibleRadius sets tile visibility from the player units' positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Priority_Queue;
using DG.Tweening;

public class MapManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first MapManager to run Awake and read through Map.
    /// </summary>
    private static MapManager _map;

    /// <summary>
    /// Converts a tile's Y level into a world height in SetYWorldCoord.
    /// </summary>
    public float tileStep = 0.5f;
    public List<Tile> mapTiles;
    public GameObject tilePrefab;
    public List<GameObject> reachableTiles;
    List<GameObject> reachableTilesOld;
    public List<GameObject> convertableTiles;
    public List<GameObject> movableTiles;
    public List<GameObject> attackableTiles;
    public GameObject tilesCont;

    public static MapManager Map
    {
        get
        {
            return _map;
        }
    }

    /// <summary>
    /// The first instance keeps _map. Any later instance destroys its own GameObject and leaves
    /// _map as it is.
    /// </summary>
    void Awake()
    {
        if (_map != null && _map != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _map = this;
        }
    }

    /// <summary>
    /// For each child of the container, the first saved entry with the same tileId replaces the
    /// tile's data with data.Clone(). The tile is then moved to the saved X, Y and Z. Children with
    /// no matching entry keep their current data and position. Duplicate ids in the list resolve to
    /// the first match.
    /// </summary>
    public void MapLoadData(List<TileDatas> levelTilesdatas)
    {
        // GameObject.Find returns null when no object has this name, and the loop below then fails
        // on tilesCont.transform.
        tilesCont = GameObject.Find("TilesCont");

        Tile thisTile;

        foreach (Transform item in tilesCont.transform)
        {
            thisTile = item.GetComponent<Tile>();

            foreach (TileDatas data in levelTilesdatas)
            {
                if (thisTile.tileDatas.tileId == data.tileId)
                {
                    thisTile.tileDatas = data.Clone();
                    if (thisTile.tileDatas.doorPathActive)
                    {
                        thisTile.displayDoorPath(0);
                    }
                    item.position = new Vector3(thisTile.tileDatas.X, thisTile.tileDatas.Y, thisTile.tileDatas.Z);
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Rebuilds mapTiles from the container's children, so tileIndex is the child's position in
    /// that order. Each tile's world position is copied into tileDatas before its neighbour offsets
    /// are computed from it. InitTile runs only after that tile's neighbour list is complete.
    /// </summary>
    public void MapSetup()
    {

        Debug.Log("MapSetup");

        if (tilesCont == null) { tilesCont = GameObject.Find("TilesCont"); }
        // A fresh list makes a second call start over instead of appending a duplicate copy of
        // every tile.
        this.mapTiles = new List<Tile>();
        
        Tile thisTile;
        // These are the spacings between neighbouring tile centres. For a tile at (0, 0) the six
        // probes are (-1.5, -0.9), (-1.5, 0.9), (0, 1.8), (1.5, 0.9), (1.5, -0.9) and (0, -1.8).
        float tileWidth = 1.5f;
        float tileHeight = 1.8f;
        float[,] positionModifier;

        foreach (Transform item in tilesCont.transform)
        {
            thisTile = item.gameObject.GetComponent<Tile>();
            this.mapTiles.Add(thisTile);
            thisTile.tileIndex = this.mapTiles.Count - 1;

            thisTile.tileDatas.X = item.position.x;
            thisTile.tileDatas.Z = item.position.z;
            thisTile.tileDatas.Y = item.position.y;
            
            thisTile.neighbours = new List<Tile>(); // need to clear previous created list (for some reason it was not cleared in last Gm.init (world restart))

            positionModifier = new float[,] {
                { thisTile.tileDatas.X - tileWidth, thisTile.tileDatas.Z - tileHeight / 2},
                { thisTile.tileDatas.X - tileWidth, thisTile.tileDatas.Z + tileHeight / 2},
                { thisTile.tileDatas.X, thisTile.tileDatas.Z + tileHeight},
                { thisTile.tileDatas.X + tileWidth, thisTile.tileDatas.Z + tileHeight / 2},
                { thisTile.tileDatas.X + tileWidth, thisTile.tileDatas.Z - tileHeight / 2},
                { thisTile.tileDatas.X, thisTile.tileDatas.Z - tileHeight}
            };

            for (int i = 0; i < 6; i++)
            {
                float modifierX = positionModifier[i, 0];
                float modifierZ = positionModifier[i, 1];

                // Offsets with no tile under them are skipped, so edge tiles end up with fewer
                // than six neighbours.
                if (GetTileAt(modifierX, modifierZ) != null){
                    thisTile.neighbours.Add(GetTileAt(modifierX, modifierZ));
                }
            }
            thisTile.InitTile();
        }
    }

    /// <summary>
    /// Worked example: with tileStep 0.5, a level Y of 3 gives a world height of 1.5.
    /// </summary>
    public float SetYWorldCoord(float y)
    {
        return y * tileStep;
    }

    /// <summary>
    /// Casts a vertical capsule of radius 0.5 from y 100 down to y -100 at (X, Z), on the tile
    /// layers only. It returns the Tile of the first hit collider that has one, or null. Lookups
    /// therefore depend on the tile colliders, not on tileDatas.
    /// </summary>
    public Tile GetTileAt(float X, float Z)
    {

        float startCapsule = 100f;
        float endCapsule = -100f;
        int maskTiles = 1 << 11; // layer 11 - tiles hitbox (via 2048)
        int maskWalkable = 1 << 29; // walkable floor tiles (via 536870912)
        int finalMask = maskTiles | maskWalkable;

        Collider[] hitColliders = Physics.OverlapCapsule(new Vector3(X, startCapsule, Z), new Vector3(X, endCapsule, Z), 0.5f,
        finalMask);
        Tile tile;
        foreach (Collider hitCollider in hitColliders)
        {
            tile = hitCollider.gameObject.GetComponent<Tile>();
            if (tile != null)
            {
                return tile;
            }
        }
        return null;
    }

    /* PATHFINDING */

    [Serializable]
    public class GraphItem {
        /// <summary>
        /// dist holds the accumulated move cost and distAbs the number of steps. In GetUnitPathTo
        /// they are filled from gScore and gScorePath.
        /// </summary>
        public Tile tile;
        public float dist; // distance depending on tile type between the base tile and her neighbours
        public float distAbs; // distance between tiles
        public GraphItem prev; // to remember previous
        public List<GraphItem> neighbours;

        public GraphItem(Tile tile, float dist, float distAbs, GraphItem _prev = null)
        {
            this.tile = tile;
            this.dist = dist;
            this.prev = _prev;
            this.distAbs = distAbs;
        }
    }

    /// <summary>
    /// A* search from unit.Tile, where each step costs UnitStepCheck and tiles are ordered by cost
    /// plus TileDistHeuristic. The search stops when the target is dequeued, when the queue
    /// empties, or (unless fullPath) when a dequeued tile costs more than the floored MoveDistance.
    /// The returned path runs from the source to the last tile dequeued, so it may end short of
    /// targetTile. It comes back empty only if the first dequeue already exceeds the move limit.
    /// </summary>
    public List<GraphItem> GetUnitPathTo(Unit unit, Tile targetTile, bool fullPath = false, bool virtualPositions = false, bool IsMoving = false)
    {
        Tile sourceTile = unit.Tile;
        List<GraphItem> returnedPath = new List<GraphItem>();
        Tile current;
        // The limit is floored, so a MoveDistance of 3.7 allows a cost of 3.
        int unitMove = Mathf.FloorToInt(unit.MoveDistance);

        SimplePriorityQueue<Tile> openSet = new SimplePriorityQueue<Tile>();
        openSet.Enqueue(sourceTile, 0);

        Tile last = null;

        // Both maps start at Infinity for every tile except the source. gScore follows the cost
        // with height, and gScorePath counts the steps along the same best route.
        Dictionary<Tile, float> gScore = new Dictionary<Tile, float>();
        Dictionary<Tile, float> gScorePath = new Dictionary<Tile, float>();
        Dictionary<Tile, Tile> cameFrom = new Dictionary<Tile, Tile>();

        foreach (Tile tile in mapTiles)
        {
            if (tile == sourceTile)
            {
                gScore.Add(tile, 0);
                gScorePath.Add(tile, 0);
            }
            else
            {
                gScore.Add(tile, Mathf.Infinity);
                gScorePath.Add(tile, Mathf.Infinity);
            }
        }

        while (openSet.Count > 0)
        {
            current = openSet.Dequeue();
            
            // Worked example: with unitMove 3, dequeuing a tile whose cost is 4 ends the search,
            // and last stays on the previous tile.
            if (!fullPath && gScore[current] > unitMove){ // break if path is longer than allowed
                break;
            }

            // last is set before the target check, so reaching the target leaves last equal to
            // targetTile.
            last = current;
            if (current == targetTile){ // break if destination has been reached
                break;
            }

            foreach (Tile neighbour in current.neighbours)
            {
                if (!neighbour.blocking)
                {
                    // A tile held by a unit (the virtual one when virtualPositions is set) can't
                    // be entered or crossed. The target is the exception, so a path can end on an
                    // occupied tile.
                    if (
                        neighbour != targetTile &&
                        !string.IsNullOrEmpty(virtualPositions ? neighbour.unitIdVirtual : neighbour.UnitId)
                    ){
                        continue;
                    }

                    // A climb above MoveStrength gives Infinity, and Infinity < Infinity is false,
                    // so such a neighbour is never queued from this tile.
                    float tentativeGScore = gScore[current] + UnitStepCheck(current, neighbour, unit);
                    float tentativeGScorePath = gScorePath[current] + 1;

                    if (tentativeGScore < gScore[neighbour])
                    {
                        gScore[neighbour] = tentativeGScore;
                        gScorePath[neighbour] = tentativeGScorePath;
                        cameFrom[neighbour] = current;

                        float fScore = tentativeGScore + TileDistHeuristic(targetTile.desiredPosition, neighbour.desiredPosition);

                        openSet.Enqueue(neighbour, fScore);
                    }
                }
            }
        }

        // Follows cameFrom back to the source, then reverses the list. For S → A → T the result is
        // [S(0, 0), A(cost, 1), T(cost, 2)].
        if(last != null){
            returnedPath.Add(new GraphItem(last, gScore[last], gScorePath[last], null));
            while (last != sourceTile && last != null)
            {
                last = cameFrom[last];
                returnedPath.Add(new GraphItem(last, gScore[last], gScorePath[last], null));
            }
            returnedPath.Reverse();
        }
        
        return returnedPath;
    }

    /// <summary>
    /// Dijkstra search where every step costs 1, using a linear scan for the closest open tile.
    /// Only tiles that are not blocking, or that hold a door item, pass the search on to their
    /// neighbours. A blocking tile can still be the last step. The result runs from the first step
    /// after source up to target. It is empty when source equals target or when target can't be
    /// reached, because target's prevTile then stays null and the single entry is removed.
    /// </summary>
    public List<Tile> GetAbsPathTo(Tile source, Tile target)
    {
        List<Tile> path = new List<Tile>();
        Dictionary<Tile, float> dist = new Dictionary<Tile, float>();
        Dictionary<Tile, Tile> prevTile = new Dictionary<Tile, Tile>();
        List<Tile> tilesPossibl = new List<Tile>();

        dist[source] = 0;
        prevTile[source] = null;

        foreach (Tile tileP in mapTiles)
        {
            if(tileP != source)
            {
                dist[tileP] = Mathf.Infinity;
                prevTile[tileP] = null;
            }
            tilesPossibl.Add(tileP);

        }

        bool isSource = true;
        while (tilesPossibl.Count > 0)
        {
            Tile u = null;
            foreach (Tile tilePos in tilesPossibl)
            {
                // Strict < means a tie goes to the earliest tile in mapTiles order. Tiles still at
                // Infinity are picked once nothing closer is left.
                if (u == null || dist[tilePos] < dist[u])
                {
                    u = tilePos;
                }
            }

            if (u == target) // break if the destination is reached
            {
                break;
            }

            tilesPossibl.Remove(u);
            
            if (!u.blocking || (u.GetTileItem() != null && u.GetTileItem().itemDatas.itemType == ItemDatas.ItemType.door))
            {
                if(isSource == true)
                {
                    isSource = false;
                }

                foreach (Tile neighbour in u.neighbours)
                {
                    float newDist = dist[u] + 1;
                    if (newDist < dist[neighbour])
                    {
                        dist[neighbour] = newDist;
                        prevTile[neighbour] = u;
                    }
                }
            }
        }

        // Walks prevTile back from target, reverses, then drops the source so the path starts with
        // the first move.
        Tile pathTile = target;

        while (pathTile != null)
        {
            path.Add(pathTile);
            pathTile = prevTile[pathTile];
        }
        path.Reverse();
        path.RemoveAt(0);

        return path;
    }

    /// <summary>
    /// Picks where a unit should move toward target, using the full path from unit.Tile; source is
    /// only what gets returned when no move is needed. The unit stays put when the path has at most
    /// one node, or when, with closestToTarget false, the path has no more than ViewDistance nodes.
    /// For example, with costs 0 to 5 on six nodes, ViewDistance 2 and MoveDistance 3, both
    /// branches return path[3].
    /// </summary>
    public Tile GetTileOnPath(Unit unit, Tile source, Tile target, bool closestToTarget = false){
        List<GraphItem> path = GetUnitPathTo(unit, target, true);
        if (path.Count <= 1 || (path.Count <= unit.ViewDistance && !closestToTarget)){ // an unit will not try to move if it does not need to
            return source;
        }

        if (closestToTarget){
            // Scans backward from the node before the target. It returns the first node that is
            // affordable and no more than ViewDistance steps from the end, which is the affordable
            // tile closest to the target.
            for (int i = (path.Count - 2); i >= 0; i--) {
                if (
                    path[i].dist <= unit.MoveDistance
                    && (path.Count - 1 - i) <= unit.ViewDistance
                ){
                    return path[i].tile;
                }
            }
        } else{
            // Scans forward from the start. It returns the first affordable node within
            // ViewDistance steps of the end, or null as soon as a node costs more than
            // MoveDistance.
            for (int i = 0; i < (path.Count - 1); i++) {
                if (
                    (path.Count - 1 - i) <= unit.ViewDistance
                    && path[i].dist <= unit.MoveDistance
                ){
                    return path[i].tile;
                } else if (path[i].dist > unit.MoveDistance){
                    return null;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Resets each tile's virtual occupant to its real one, so searches run with virtualPositions
    /// start from the actual unit positions.
    /// </summary>
    public void ClearVirtualUnits(){
        foreach (Tile tile in mapTiles)
        {
            tile.unitIdVirtual = tile.UnitId;
        }
    }

    /* VISIBILITY */

    public void DisplayVisibleRadius()
    {
        // turn everything unvisible
        foreach (Tile tile in mapTiles)
        {
            tile.visible = false;
        }

        Vector2 viewerPosition;
        Tile viewerTile;

        // A tile is visible when its XZ distance from any in-level player unit's tile is at most
        // ViewDistance × 1.8. With ViewDistance 2 the reach is 3.6, which covers two straight
        // steps of 1.8. Flags are only ever set to true here, so the views of several units
        // combine, and UpdateVisibility runs once all of them are applied.
        foreach (KeyValuePair<string, Unit> character in TeamManager.Tm.unitDictPlayer)
        {
            if (!character.Value.isOutOfLevel){
                float viewMaxDist = character.Value.ViewDistance * 1.8f; // 1.8 is the size of Y when X is 1.5
                viewerTile = character.Value.Tile;
                foreach (Tile tile in mapTiles)
                {
                    viewerPosition = new Vector2(viewerTile.transform.position.x, viewerTile.transform.position.z);

                    Vector2 tilePosition = new Vector2(tile.transform.position.x, tile.transform.position.z);

                    float tileDist = Vector2.Distance(viewerPosition, tilePosition);

                    if (tileDist <= viewMaxDist)
                    {
                        tile.visible = true;
                    }
                }
            }
        }

        foreach (Tile tile in mapTiles)
        {
            tile.UpdateVisibility();
        }
    }

    /// <summary>
    /// Grows outward from the tile in order of cost (StepCheck) until limit tiles have been
    /// collected. A tile still queued takes the cheaper cost when another route reaches it. A limit
    /// of 0 returns an empty list.
    /// </summary>
    public List<Tile> GetNthTilesFromPoints(Tile tile, int limit, bool spawnTest = false)
    {
        List<Tile> returnedTiles = new List<Tile>();
        List<Tile> tileChecked = new List<Tile>();
        List<GraphItem> tilesPossible = new List<GraphItem>();

        tilesPossible.Add(new GraphItem(tile, 0, 0, null));
        
        while (tilesPossible.Count > 0)
        {
            // The start tile counts toward the limit. With limit 3, the start and the two cheapest
            // tiles are returned.
            if(tileChecked.Count >= limit){
                break;
            }

            // Linear scan for the cheapest open item. A tie goes to the item queued earliest.
            GraphItem u = null;
            foreach (GraphItem graphTile in tilesPossible)
            {
                if (u == null || graphTile.dist < u.dist)
                {
                    u = graphTile;
                }
            }

            // With spawnTest, a spawnFree tile goes into returnedTiles instead of the result, so
            // it doesn't count toward limit. Its neighbours are still expanded.
            if (spawnTest == true && u.tile.spawnFree){
                returnedTiles.Add(u.tile);
            }else{
                tileChecked.Add(u.tile);
            }

            tilesPossible.Remove(u);

            foreach (Tile neighbour in u.tile.neighbours)
            {
                float newDist = u.dist + StepCheck(u.tile, neighbour);
                float newDistAbs = u.distAbs + 1;
                bool isQueued = false;
                foreach (GraphItem t in tilesPossible)
                {
                    if (t.tile == neighbour)
                    {
                        isQueued = true;
                        // A tile already queued takes the cheaper cost.
                        if (newDist < t.dist)
                        {
                            t.dist = newDist;
                            t.distAbs = newDistAbs;
                        }
                        break;
                    }
                }
                // A tile already taken or queued is never added again, so no tile appears twice in
                // the result.
                if (
                    !returnedTiles.Contains(neighbour)
                    && !tileChecked.Contains(neighbour)
                    && !isQueued
                ){
                    tilesPossible.Add(new GraphItem(neighbour, newDist, newDistAbs, null));
                }
            }
        }
        return tileChecked;
    }

    /// <summary>
    /// Returns the cost from sourceTile to targetTile, or -1 once the cheapest open tile already
    /// costs more than distMax or the target cannot be reached. absolutePath makes every step cost 1.
    /// </summary>
    public float GetTilesDistance(Tile sourceTile, int distMax, Tile targetTile, bool absolutePath = false)
    {
        // dist holds the candidate cost of a neighbour, and distReal the cost of the tile just
        // settled.
        float dist = 0;
        float distReal = 0;
        List<GraphTileItem> tilesPossibl = new List<GraphTileItem>();
        tilesPossibl.Add(new GraphTileItem(sourceTile, 0, null, 0));
        GraphTileItem u;

        List<GraphTileItem> tileChecked = new List<GraphTileItem>();

        while (tilesPossibl.Count > 0)
        {
            u = null;
            foreach (GraphTileItem graphTile in tilesPossibl)
            {
                if (u == null || graphTile.dist < u.dist)
                {
                    u = graphTile;
                }
            }

            // Worked example: with distMax 2 on flat ground, the third step costs 3, which is more
            // than 2, so the search returns -1.
            if(u == null || u.dist > distMax)
            {
                distReal = -1;
                break;
            }

            tileChecked.Add(u);
            tilesPossibl.Remove(u);

            distReal = u.dist;

            if (u.tile == targetTile) // break if the destination has been reached
            {
                break;
            }
           
            foreach (Tile neighbour in u.tile.neighbours)
            {
                // Settled tiles are skipped. absolutePath ignores height, so each step adds
                // exactly 1.
                if (!GraphTileItemIsInList(tileChecked, neighbour))
                {
                    dist = absolutePath ? distReal + 1f : distReal + StepCheck(u.tile, neighbour);

                    // A tile already queued takes the cheaper cost.
                    GraphTileItem queued = tilesPossibl.Find(item => item.tile == neighbour);
                    if (queued == null) tilesPossibl.Add(new GraphTileItem(neighbour, dist));
                    else if (dist < queued.dist) queued.dist = dist;
                }
            }
            
        }
        // The open tiles can run out before the target is reached.
        return GraphTileItemIsInList(tileChecked, targetTile) ? distReal : -1;
    }
    /// <summary>
    /// Linear check for whether any item in the list wraps tile t.
    /// </summary>
    private bool GraphTileItemIsInList(List<GraphTileItem> l, Tile t){
        foreach (GraphTileItem item in l)
        {
            if (item.tile == t)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Floors the straight-line distance in steps of 1.8 (the widest neighbour spacing), so it
    /// never exceeds the cost left.
    /// </summary>
    private int TileDistHeuristic(Vector3 a, Vector3 b){ // use for pathfinding
        // Worked example: a distance of 5.4 gives 3, and 5.3 gives 2.
        return Mathf.FloorToInt(Vector3.Distance(a, b) / 1.8f);
    }

    [Serializable]
    public class GraphTileItem {
        public Tile tile;
        public float dist;
        public float cost;
        public GraphTileItem prevGraphTileItem;
        public List<GraphTileItem> neighbours = new List<GraphTileItem>();

        /// <summary>
        /// When dist is omitted it defaults to Infinity. GetTilesDistance always passes a dist.
        /// </summary>
        public GraphTileItem(Tile _tile, float _dist = Mathf.Infinity, GraphTileItem _prevGraphTileItem = null, float _cost = 0)
        {
            this.tile = _tile;
            this.dist = _dist;
            this.prevGraphTileItem = _prevGraphTileItem;
            this.cost = _cost;
        }
    }

    /// <summary>
    /// Cost is 1 plus the height gap. Going from Y 2 to Y 0.5 costs 2.5, the same in either
    /// direction.
    /// </summary>
    public float StepCheck(Tile a, Tile b) // pathfind heuristic step cost
    {
        return (1 + Mathf.Abs(b.tileDatas.Y - a.tileDatas.Y));
    }
    /// <summary>
    /// Same cost as StepCheck, but a gap above MoveStrength is impassable. With MoveStrength 1, a
    /// gap of 1 costs 2 and a gap of 1.5 gives Infinity.
    /// </summary>
    public float UnitStepCheck(Tile a, Tile b, Unit unit) // pathfind heuristic step cost
    {
        float step = 1;
        if (Mathf.Abs(b.tileDatas.Y - a.tileDatas.Y) <= unit.MoveStrength){
            step += Mathf.Abs(b.tileDatas.Y - a.tileDatas.Y);
        }else{
            step = Mathf.Infinity;
        }
        return step;
    }
    
    /// <summary>
    /// The path starts one step past the key's tile. The loop stops one short of the end, so the
    /// door's own tile is not marked. Each marked tile gets its step index, starting at 0 next to
    /// the key.
    /// </summary>
    public void HlPathKeyDoor(ItemKey k)
    {
        List<Tile> path = GetAbsPathTo(k.thisItem.tile, k.door.thisItem.tile);

        for (int i = 0; i < path.Count - 1; i++)
        {
            path[i].displayDoorPath(i);
        }
    }


}
