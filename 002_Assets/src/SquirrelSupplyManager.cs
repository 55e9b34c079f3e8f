/*
 * Keeps the squirrel image in step with the main supply tile, greying it out while that tile
 * cannot be placed. It also refreshes the nut supply tile when one exists.
 */
using UnityEngine;

using garvoVo.Logic.INS.Model;

public class SquirrelSupplyManager : MonoBehaviour
{
	public TileContainer MainSupplySpawnContainer;
	public TileContainer NutSupplySpawnContainer;

	public UnityEngine.UI.Image SquirrelImage;

	public void Init()
	{
		this.SquirrelImage.material = null;
	}

	public void UpdateTileStates(Game game)
	{
		// The tile state is refreshed before IsPlaceable is read, so the colour reflects this
		// game.
		this.MainSupplySpawnContainer.GetComponentInChildren<TileGO>().UpdateState(game);
		this.SquirrelImage.material = this.MainSupplySpawnContainer.GetComponentInChildren<TileGO>().IsPlaceable()
			? null
			: zfMonoBehaviourSingleton<MaterialHolder>.Instance.GetGrayScale();

		// The nut container may hold no tile, so it is checked for null first.
		if (this.NutSupplySpawnContainer.GetComponentInChildren<TileGO>() != null)
		{
		this.NutSupplySpawnContainer.GetComponentInChildren<TileGO>().UpdateState(game);
		}
	}
}
