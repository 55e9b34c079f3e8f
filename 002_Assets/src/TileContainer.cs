/*
 * Holds a tile as a child, centres it and can resize itself to fit the tile plus padding on each
 * side. Containers flagged to despawn returnees neither record nor fit tiles, and they despawn
 * tiles that are allowed to go.
 */
using UnityEngine;

public class TileContainer : MonoBehaviour
{
    public TileGO Tile;
    public float padding;
    public bool despawnReturnees;

	/// <summary>
	/// Despawning needs both the container flag and allowDespawn; with only the flag, the tile is
	/// parented and centred but not recorded.
	/// </summary>
	public void Add(TileGO tile, bool allowDespawn = false)
	{
		if (despawnReturnees)
		{
			if (allowDespawn)
			{
				TrashMan.despawn(tile.gameObject);
				return;
			}
		}
		else
		{
			this.Tile = tile;
		}
		tile.container = this.transform;
		tile.transform.SetParent(this.transform);
		tile.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);

		if (tile.TileIcon)
		{
			if (!this.despawnReturnees)
				this.GetComponent<RectTransform>().sizeDelta = tile.TileIcon.rectTransform.rect.size + new Vector2(padding * 2, padding * 2);
			// Places the tile so that its icon, not its own origin, sits on the container's
			// centre; an unrotated icon at (10, 0) puts the tile at (-10, 0).
			tile.transform.localPosition = Quaternion.Inverse(tile.TileIcon.transform.localRotation)*-tile.TileIcon.transform.localPosition;
		}
		else
		{
			if (!this.despawnReturnees)
				this.GetComponent<RectTransform>().sizeDelta = tile.GetComponent<RectTransform>().sizeDelta + new Vector2(padding * 2, padding * 2);
			tile.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Records and reparents without resizing or moving the tile, so the caller must set its
	/// position and the container size.
	/// </summary>
	public void AddNoFit(TileGO tile)
	{
		this.Tile = tile;
		tile.container = this.transform;
		tile.transform.SetParent(this.transform);
		tile.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);

	}

	/// <summary>
	/// Gives the size Add would apply, without changing anything.
	/// </summary>
	public Vector2 GetRequiredSize(TileGO tile)
	{
		if (tile.TileIcon)
		{
			return tile.TileIcon.rectTransform.rect.size + new Vector2(padding * 2, padding * 2);
		}
		else
		{
			return tile.GetComponent<RectTransform>().sizeDelta + new Vector2(padding * 2, padding * 2);
		}
	}

	/// <summary>
	/// Gives the local position Add would apply, for callers that move the tile themselves.
	/// </summary>
	public Vector3 GetOffsetPosition(TileGO tile)
	{
		if (tile.TileIcon)
		{
			return Quaternion.Inverse(tile.TileIcon.transform.localRotation) * -tile.TileIcon.transform.localPosition;
		}
		else
		{
			return Vector3.zero;
		}
	}
}
