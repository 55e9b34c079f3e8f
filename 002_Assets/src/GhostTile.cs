/*
 * A tile object that also carries a board coordinate, an orientation number and a flipped flag.
 */
using garvoVo.Logic.INS.Model;
using UnityEngine;

public class GhostTile : TileGO
{
	public int orientation;
	public bool flipped;

	public Coordinate coordinate;
}
