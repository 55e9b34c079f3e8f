/*
 * Plain data holder for a tile path layout: big-tile count, tile sizes, a 45-degree rotation and
 * tile colours.
 */
using UnityEngine;
using garvoVo.Logic.INS.Model;

public class PathGO {
    public int bigTiles;

    public float bigTileSize = 25;
    public float smallTileSize = 15;
    public Vector3 rotation = new Vector3(0, 0, 45);

    public Color bigTileColor = new Color(1, 1, 1, 1);
    public Color smallTileColor = new Color(0, 0, 0, 0.8f);
}
