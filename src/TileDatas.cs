/*
 * Serializable record of one tile's id, position, type and door-path flag; Clone returns a new
 * instance with every field copied.
 */
using System;

[Serializable]
public class TileDatas
{
    public string tileId;
    public float X;
    public float Z;
    public float Y;

    public Tile.TileType tileType;
    public bool doorPathActive;

    public TileDatas Clone()
    {
        return new TileDatas
        {
            tileId = tileId,
            X = X,
            Y = Y,
            Z = Z,
            tileType = tileType,
            doorPathActive = doorPathActive,
        };
    }
}
