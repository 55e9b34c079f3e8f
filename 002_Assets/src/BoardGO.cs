/*
 * Draws one player's 9×8 forest floor as a Unity UI board and animates changes to it. Content is
 * built on four layers: treasure squares, leaf tiles, animal tiles and treasure tokens.
 * UpdateContent despawns everything and rebuilds it from the game model, and Update triggers it
 * again whenever the board's rect size changes. PlaceTile, PlaceSquirrelTile and PlaceAnimalTile
 * fly a tile from the UI onto a cell, then add the final board copy and particles, and return a
 * promise that resolves once the follow-up animations have had time to play. AreaCompleted and
 * BoardCompleted flash and collect tokens. Every cell position is the centre of a 9-column by
 * 8-row grid measured from the centre of a parent rect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using LayoutRebuilder = UnityEngine.UI.LayoutRebuilder;

using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Controller;

/// <summary>
/// With Minimap set, the board draws in a flat style: smaller treasure squares, solid tile colours,
/// a mono-colour material, and no visible treasure tokens.
/// </summary>
public class BoardGO : MonoBehaviour
{
	/// <summary>
	/// These four layers are emptied and refilled together by InitBoard and UpdateContent; AddTile
	/// and AddAnimalTile append to the tiles and animals layers.
	/// </summary>
	public Transform TreasureSquaresContent;
	public Transform TilesContent;
	public Transform AnimalsContent;
	public Transform TreasureTokensContent;
	/// <summary>
	/// One rect per scoring area, indexed by the areaIndex passed to AreaCompleted; its world
	/// corners decide which tokens belong to the area.
	/// </summary>
	public RectTransform[] Areas;
	/// <summary>
	/// Flashed white and back to clear by BoardCompleted.
	/// </summary>
	public Image Glow;
	/// <summary>
	/// Optional label for the board number; every use checks it for null first.
	/// </summary>
	public Text Number;
	public bool Minimap;
	
	/// <summary>
	/// The player whose floor is shown. Guid.Empty means no board is bound, so GetPlayer and
	/// GetForestFloor return null and Update skips the rebuild.
	/// </summary>
	public Guid PlayerId;
	
	/// <summary>
	/// Last seen rect size of this board. It is used to detect resizes and by GetPosition.
	/// </summary>
	private Vector2 size;
	
	/// <summary>
	/// Caches the initial size so the first Update does not rebuild unless the rect has really
	/// changed.
	/// </summary>
	private void Awake()
	{
		size = GetComponent<RectTransform>().rect.size;
	}
	
	/// <summary>
	/// Cell positions and sizes are baked into localPosition and sizeDelta when content is built,
	/// so a resize would leave them stale; a full rebuild from the current game recomputes them.
	/// </summary>
	private void Update()
	{
		if (size != GetComponent<RectTransform>().rect.size) {
			size = GetComponent<RectTransform>().rect.size;
			// A rebuild needs both a bound player and loaded game data; without them the new size
			// is still stored, but nothing is redrawn.
			if (PlayerId != Guid.Empty && GameHolderBase<garvoVo.Logic.INS.Model.Game, Player, Statistics>.Instance.GetCurrentGameData() != null) {
				UpdateContent(PlayerId, GameHolderBase<garvoVo.Logic.INS.Model.Game, Player, Statistics>.Instance.GetCurrentGameData().Data);
			}
		}
	}
	
	/// <summary>
	/// Unbinds the player and empties all four layers, leaving a blank board with "?" as its
	/// number.
	/// </summary>
	public void InitBoard()
	{
		PlayerId = Guid.Empty;
		
		// Children are first gathered from each layer and only then despawned, so no child is
		// despawned while its parent's children are still being enumerated.
		var despawnList = new List<GameObject>();
		foreach (Transform treasureSquare in TreasureSquaresContent) {
			despawnList.Add(treasureSquare.gameObject);
		}
		foreach (Transform tile in TilesContent) {
			despawnList.Add(tile.gameObject);
		}
		foreach (Transform animal in AnimalsContent) {
			despawnList.Add(animal.gameObject);
		}
		foreach (Transform token in TreasureTokensContent) {
			despawnList.Add(token.gameObject);
		}
		for (int i = 0; i < despawnList.Count; i++) {
			TrashMan.despawn(despawnList[i]);
		}
		if (Number) {
			Number.text = "?";
		}
	}
	
	/// <summary>
	/// Binds the board to playerId and redraws it from scratch, in order: treasure squares, leaf
	/// tiles, animal tiles, then visible tokens (full board only). Tiles are placed instantly and
	/// are not draggable.
	/// </summary>
	public void UpdateContent(Guid playerId, Game game)
	{
		PlayerId = playerId;
		
		// The floor is found through PlayerId, so PlayerId must be set before this lookup.
		var forestFloor = GetForestFloor(game);
		
		var despawnList = new List<GameObject>();
		foreach (Transform treasureSquare in TreasureSquaresContent) {
			despawnList.Add(treasureSquare.gameObject);
		}
		foreach (Transform tile in TilesContent) {
			despawnList.Add(tile.gameObject);
		}
		foreach (Transform animal in AnimalsContent) {
			despawnList.Add(animal.gameObject);
		}
		foreach (Transform token in TreasureTokensContent) {
			despawnList.Add(token.gameObject);
		}
		for (int i = 0; i < despawnList.Count; i++) {
			TrashMan.despawn(despawnList[i]);
		}
		if (Number) {
			// Board ids wrap in sixes and ids above 6 get a star. For example, id 8 gives (7 % 6)
			// + 1 = 2, shown as "2*"; id 6 gives "6".
			Number.text = ((forestFloor.Id - 1) % 6 + 1) + (forestFloor.Id > 6 ? "*" : String.Empty);
		}
		
		BB9x8 berriesBB = forestFloor.BerriesBB;
		BB9x8 nutsBB = forestFloor.NutsBB;
		BB9x8 mushroomsBB = forestFloor.MushroomsBB;
		BB9x8 feathersBB = forestFloor.FeathersBB;
		BB9x8 occupiedBB = forestFloor.OccupiedBB;
		BB9x8 openholesBB = forestFloor.OpenholesBB;
		
		// y runs over the 8 rows and x over the 9 columns of the BB9x8 bitboards.
		for (int y = 0; y < 8; y++) {
			for (int x = 0; x < 9; x++) {
				GameObject treasureSquare = null;
				// If a cell were set in several treasure bitboards, the first match wins, in the
				// order berries, nuts, mushrooms, feathers; the same order is used for tokens
				// later.
				if (BB9x8.SquareOn(berriesBB, x, y)) {
					treasureSquare = TrashMan.spawn(Minimap ? Prefabholder._.GetBerrySquareMinimap() : Prefabholder._.GetBerrySquare(), new Vector3(), new Quaternion());
				} else if (BB9x8.SquareOn(nutsBB, x, y)) {
					treasureSquare = TrashMan.spawn(Minimap ? Prefabholder._.GetNutSquareMinimap() : Prefabholder._.GetNutSquare(), new Vector3(), new Quaternion());
				} else if (BB9x8.SquareOn(mushroomsBB, x, y)) {
					treasureSquare = TrashMan.spawn(Minimap ? Prefabholder._.GetMushroomSquareMinimap() : Prefabholder._.GetMushroomSquare(), new Vector3(), new Quaternion());
				} else if (BB9x8.SquareOn(feathersBB, x, y)) {
					treasureSquare = TrashMan.spawn(Minimap ? Prefabholder._.GetFeatherSquareMinimap() : Prefabholder._.GetFeatherSquare(), new Vector3(), new Quaternion());
				}
				if (treasureSquare) {
					treasureSquare.transform.SetParent(TreasureSquaresContent);
					var container = TreasureSquaresContent.GetComponent<RectTransform>().rect.size;
					// Centre of cell (x, y) relative to the container's centre. With a 360×320
					// container, cell (0,0) lands at (20 − 180, 20 − 160) = (−160, −140) and cell
					// (8,7) at (160, 140).
					treasureSquare.transform.localPosition = new Vector3(container.x / 18 + container.x / 9 * x - container.x / 2, container.y / 16 + container.y / 8 * y - container.y / 2);
					// Minimap squares are drawn at 75% of a cell so neighbouring squares stay
					// apart. Full-board squares fill the cell.
					if (Minimap) {
						treasureSquare.GetComponent<RectTransform>().sizeDelta = new Vector2(container.x / 9 * 0.75F, container.y / 8 * 0.75F);
					} else {
					    treasureSquare.GetComponent<RectTransform>().sizeDelta = new Vector2(container.x / 9, container.y / 8);
					}
					treasureSquare.transform.localScale = Vector3.one;
					treasureSquare.transform.localRotation = Quaternion.identity;
					if (treasureSquare.transform.GetComponentInChildren<SpriteRandomizer>()) {
						// The sprite choice is keyed by board id and cell, so the same square gets
						// the same key on every rebuild.
						treasureSquare.transform.GetComponentInChildren<SpriteRandomizer>().SetSprite(new int[3]{ forestFloor.Id, x, y } );
					}
					// On the minimap, a square is hidden once a tile covers it, unless that cell
					// is an open hole. On the full board every square stays active.
					treasureSquare.SetActive(!Minimap || !BB9x8.SquareOn(occupiedBB, x, y) || BB9x8.SquareOn(openholesBB, x, y));
				}
			}
		}
		
		// Each tuple gives a piece id, orientation, flip flag and anchor coordinate. The prefab's
		// own pivot is applied first so the anchor cell lines up with the computed cell centre.
		foreach (var pieceCoordinateTuple in forestFloor.PieceTuples) {
			var newTile = TrashMan.spawn(Prefabholder._.GetTile(pieceCoordinateTuple.PieceId), new Vector3(), new Quaternion());
			newTile.GetComponent<RectTransform>().pivot = newTile.GetComponent<TileGO>().pivot;
			// A reused tile keeps the orientation it had; the turns start from the default.
			newTile.GetComponent<TileGO>().InstantResetOrientation();
			newTile.GetComponent<TileGO>().DoInstantOrientation(pieceCoordinateTuple.Orientation, pieceCoordinateTuple.Flipped);
			newTile.transform.SetParent(TilesContent);
			newTile.transform.localScale = Vector3.one;
			var container = TilesContent.GetComponent<RectTransform>().rect.size;
			newTile.transform.localPosition = new Vector3(container.x / 18 + container.x / 9 * pieceCoordinateTuple.Coordinate.X - container.x / 2, container.y / 16 + container.y / 8 * pieceCoordinateTuple.Coordinate.Y - container.y / 2);
			// Tile size is given in cells and scaled by the cell width (container width / 9) on
			// both axes.
			newTile.GetComponent<RectTransform>().sizeDelta = newTile.GetComponent<TileGO>().size * container.x / 9;
			newTile.GetComponent<TileGO>().DragHandler.SetDragable(false);
			if (newTile.GetComponent<TileGO>().TileIndex == (int)AnimalType.Squirrel1) {
				// Squirrel tiles key their sprite by game, player and position in PieceTuples, so
				// each squirrel on a board can differ while staying the same across rebuilds.
				newTile.GetComponentInChildren<SpriteRandomizer>(true).SetSprite(new int[3]{ game.Id.GetHashCode(), playerId.GetHashCode(), forestFloor.PieceTuples.IndexOf(pieceCoordinateTuple) } );
			}
			newTile.GetComponent<TileGO>().SetPlaced();
			newTile.GetComponent<TileGO>().UpdateState(game);
			if (Minimap) {
				// Minimap colour is chosen by the first decimal digit of the tile index. For
				// example, 42 starts with "4" and takes the tile-4 colour; an index starting with
				// any other digit keeps its colour, though it still gets the mono material.
				if (newTile.GetComponent<TileGO>().TileIndex.ToString().StartsWith("3")) {
					newTile.GetComponent<TileGO>().TileImage.color = ColorHolder.Instance.GetTile3Color();
				} else if (newTile.GetComponent<TileGO>().TileIndex.ToString().StartsWith("4")) {
					newTile.GetComponent<TileGO>().TileImage.color = ColorHolder.Instance.GetTile4Color();
				} else if (newTile.GetComponent<TileGO>().TileIndex.ToString().StartsWith("5")) {
					newTile.GetComponent<TileGO>().TileImage.color = ColorHolder.Instance.GetTile5Color();
				} else if (newTile.GetComponent<TileGO>().TileIndex.ToString().StartsWith("6")) {
					newTile.GetComponent<TileGO>().TileImage.color = ColorHolder.Instance.GetSquirrelColor();
				}							
				newTile.GetComponent<TileGO>().TileImage.material = MaterialHolder.Instance.GetMonoColor();
			}
		}
		
		// Animal tiles go through the same steps as leaf tiles but are parented under
		// AnimalsContent. On the minimap they get the animal colour instead of a per-digit colour.
		foreach (var pieceCoordinateTuple in forestFloor.AnimalTuples) {
			var newTile = TrashMan.spawn(Prefabholder._.GetTile(pieceCoordinateTuple.PieceId), new Vector3(), new Quaternion());
			newTile.GetComponent<RectTransform>().pivot = newTile.GetComponent<TileGO>().pivot;
			newTile.GetComponent<TileGO>().InstantResetOrientation();
			newTile.GetComponent<TileGO>().DoInstantOrientation(pieceCoordinateTuple.Orientation, pieceCoordinateTuple.Flipped);
			newTile.transform.SetParent(AnimalsContent);
			newTile.transform.localScale = Vector3.one;
			var container = AnimalsContent.GetComponent<RectTransform>().rect.size;
			newTile.transform.localPosition = new Vector3(container.x / 18 + container.x / 9 * pieceCoordinateTuple.Coordinate.X - container.x / 2, container.y / 16 + container.y / 8 * pieceCoordinateTuple.Coordinate.Y - container.y / 2);
			newTile.GetComponent<RectTransform>().sizeDelta = newTile.GetComponent<TileGO>().size * container.x / 9;
			newTile.GetComponent<TileGO>().DragHandler.SetDragable(false);
			if (Minimap) {
				// This tints the first child Image before UpdateState runs. TileImage is then
				// recoloured after it.
				newTile.transform.GetComponentInChildren<Image>().color = new Color(0.75F, 0.75F, 0.25F);
			}
			newTile.GetComponent<TileGO>().SetPlaced();
			newTile.GetComponent<TileGO>().UpdateState(game);
			if (Minimap) {
				newTile.GetComponent<TileGO>().TileImage.color = ColorHolder.Instance.GetAnimalColor();
				newTile.GetComponent<TileGO>().TileImage.material = MaterialHolder.Instance.GetMonoColor();
			}						
		}
		
		// Tokens are drawn only on the full board. A token appears where the visible-treasures
		// bitboard is set and a treasure bitboard names its type.
		if (!Minimap) {
			BB9x8 visibleTreasuresBB = forestFloor.VisibleTreasuresBB;

			for (int y = 0; y < 8; y++) {
				for (int x = 0; x < 9; x++) {
					if (BB9x8.SquareOn(visibleTreasuresBB, x, y)) {
						GameObject treasureToken = null;
						if (BB9x8.SquareOn(berriesBB, x, y)) {
							treasureToken = TrashMan.spawn(Prefabholder._.GetBerryToken(), new Vector3(), new Quaternion());
						} else if (BB9x8.SquareOn(nutsBB, x, y)) {
							treasureToken = TrashMan.spawn(Prefabholder._.GetNutToken(), new Vector3(), new Quaternion());
						} else if (BB9x8.SquareOn(mushroomsBB, x, y)) {
							treasureToken = TrashMan.spawn(Prefabholder._.GetMushroomToken(), new Vector3(), new Quaternion());
						} else if (BB9x8.SquareOn(feathersBB, x, y)) {
							treasureToken = TrashMan.spawn(Prefabholder._.GetFeatherToken(), new Vector3(), new Quaternion());
						}
						if (treasureToken) {
							treasureToken.transform.SetParent(TreasureTokensContent);
							var container = TreasureTokensContent.GetComponent<RectTransform>().rect.size;
							treasureToken.transform.localPosition = new Vector3(container.x / 18 + container.x / 9 * x - container.x / 2, container.y / 16 + container.y / 8 * y - container.y / 2);
							// Tokens use 87.5% of a cell, so the square beneath shows as a rim.
							treasureToken.GetComponent<RectTransform>().sizeDelta = new Vector2(container.x / 9 * 0.875F, container.y / 8 * 0.875F);
							treasureToken.transform.localScale = Vector3.one;
							treasureToken.transform.localRotation = Quaternion.identity;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Animates one leaf tile moving from the common path (fromPlayerId empty) or from a player's
	/// path onto startCoordinate. If moveTile is false, only the board copy, particles and hole
	/// token run. The returned promise resolves after the tile is added, particles have run, and
	/// any treasure token revealed at holeCoordinate has popped in.
	/// </summary>
	public Promises.Promise PlaceTile(Guid playerId, int tileIndex, int bagIndex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayerId, Coordinate holeCoordinate, bool moveTile, Game game = null)
	{
		var def = new Promises.Deferred();
		
		if (game == null) {
			game = GameHolderBase<garvoVo.Logic.INS.Model.Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
		}

		TileGO tile = null;
		var isScrolling = false;
		
		// Taking from the common path scrolls it to the start and enlarges the next remaining
		// tile. Index 1 is used when the tile at index 0 is the one leaving, otherwise index 0.
		if (fromPlayerId == Guid.Empty) {
			isScrolling = true;
			CommonPathManager.Instance.ScrollToBeginning();
			// Guards against the common path having no tile left to promote.
			if (CommonPathManager.Instance.Content.GetComponentsInChildren<TileGO>().Length > (moveTile ? 1 : 0)) {
				var nextTile = CommonPathManager.Instance.Content.GetComponentsInChildren<TileGO>()[moveTile ? 1 : 0];
				// The tile gets its big size but is scaled down by small/big, so it looks
				// unchanged. Tweening scale to one then grows it smoothly, while the layout is
				// rebuilt on each update to follow the container.
				nextTile.GetComponent<RectTransform>().sizeDelta = nextTile.GetComponent<TileGO>().size * CommonPathManager.Instance.bigTileSize;

				var oldContainerSize = nextTile.container.GetComponent<TileContainer>().GetRequiredSize(nextTile);
				var oldContainerPosition = (Vector2) nextTile.container.GetComponent<TileContainer>().GetOffsetPosition(nextTile);
				nextTile.transform.localScale = new Vector3(CommonPathManager.Instance.smallTileSize / CommonPathManager.Instance.bigTileSize, CommonPathManager.Instance.smallTileSize / CommonPathManager.Instance.bigTileSize, 1);
				nextTile.transform.GetComponentInChildren<Image>().color = CommonPathManager.Instance.bigTileColor;
				nextTile.SetMiniature(false);
				nextTile.UpdateState(game);

				Go.to(nextTile.container.transform, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().vector2Prop("sizeDelta", oldContainerSize).onUpdate(onUpdate1 => LayoutRebuilder.ForceRebuildLayoutImmediate(nextTile.container.transform.parent.gameObject.GetComponent<RectTransform>())));
				Go.to(nextTile.transform, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().scale(Vector3.one).localPosition(oldContainerPosition));
			}
			
			// With moveTile, the moving tile is taken from the common path at bagIndex.
			if (moveTile) {
				tile = CommonPathManager.Instance.Content.GetComponentsInChildren<TileGO>()[bagIndex];
			}
		} else if (moveTile) {
			// A tile from another player's path is fetched by its bag index from that player's
			// info.
			tile = MainGameScreenManager.Instance.GetPlayerInfo(fromPlayerId).GetTileInPlayerPath(bagIndex);
		}
		
		if (moveTile) {
			// The tile is moved onto the animation plane so it can travel across the screen
			// independent of its path's layout.
			tile.transform.SetParent(MainGameScreenManager.Instance.AnimationPlane);
			tile.SetPlaced();
			tile.SetMiniature(false);
			tile.UpdateState(game);

			var container = MainGameScreenManager.Instance.Board.TilesContent.GetComponent<RectTransform>().rect.size;
			// The size is switched to the board-cell size, and the scale compensates so nothing
			// jumps. For example, a 60×60 tile going to an 80×80 footprint gets scale 0.75 (still
			// 60 on screen) and then tweens to scale 1.
			var newSize = new Vector2(tile.size.x * container.x / 9, tile.size.y * container.y / 8);
			tile.transform.localScale = new Vector3(tile.GetComponent<RectTransform>().sizeDelta.x / newSize.x, tile.GetComponent<RectTransform>().sizeDelta.y / newSize.y, 1);
			tile.GetComponent<RectTransform>().sizeDelta = newSize;
			// World position of the target cell centre, so the tween can use world-space position
			// while the tile sits under the animation plane.
			var target = TilesContent.TransformPoint(new Vector3(container.x / 18 + container.x / 9 * startCoordinate.X - container.x / 2, container.y / 16 + container.y / 8 * startCoordinate.Y - container.y / 2));
			
			Go.to(tile.transform, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).position(target).scale(Vector3.one).vector2Prop("pivot", tile.pivot));
			// Orientation 0 unflipped only needs rotation tweened back to identity. Any other
			// orientation is left to the tile's own DoOrientation animation.
			if (orientation == 0 && !flipped) {
				Go.to(tile.transform, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().localRotation(Quaternion.identity));
			} else {
				tile.DoOrientation(orientation, flipped);
			}
			
			// The emptied container shrinks to zero with a layout rebuild each update so its
			// neighbours close the gap, and is despawned at the end.
			Go.to(tile.container, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().vector2Prop("sizeDelta", Vector2.zero).onUpdate(onUpdate1 => LayoutRebuilder.ForceRebuildLayoutImmediate(tile.container.parent.gameObject.GetComponent<RectTransform>())).onComplete(onComplete1 => TrashMan.despawn(tile.container.gameObject)));
		}

		var fromPlayerInfo = MainGameScreenManager.Instance.GetPlayerInfo(fromPlayerId);
		// When a tile is taken from the first slot of another player's path, with path 0 now empty
		// and path 1 still holding tiles, the first tile of path 1 is moved into a new container
		// at the front of path 0. This does not apply to the player in PlayerInfos[0].
		if (fromPlayerId != Guid.Empty && fromPlayerId != MainGameScreenManager.Instance.PlayerInfos[0].PlayerId && bagIndex == 0 && fromPlayerInfo.playerPaths.Length >= 2 && fromPlayerInfo.playerPaths[0].Content.GetComponentsInChildren<TileGO>().Length == 0 && fromPlayerInfo.playerPaths[1].Content.GetComponentsInChildren<TileGO>().Length > 0) {
			isScrolling = true;
			TileGO nextTile = MainGameScreenManager.Instance.GetPlayerInfo(fromPlayerId).playerPaths[1].GetComponentInChildren<TileGO>();
			
			var oldContainer = nextTile.container;
			
			var oldTileSize = nextTile.GetComponent<RectTransform>().sizeDelta;
			// Path tiles are sized at 20 units per cell of tile size.
			var newTileSize = nextTile.size * 20;
			var positionInPlayer = nextTile.transform.position;
			
			nextTile.GetComponent<RectTransform>().sizeDelta = newTileSize;
			nextTile.SetMiniature(false);
			
			var newContainer = TrashMan.spawn(Prefabholder.Instance.GetTileContainer(), new Vector3(), new Quaternion());
			newContainer.transform.SetParent(MainGameScreenManager.Instance.GetPlayerInfo(fromPlayerId).playerPaths[0].Content);
			newContainer.transform.SetAsFirstSibling();
			newContainer.GetComponent<TileContainer>().padding = 10;
			newContainer.transform.localScale = Vector3.one;
			// The tile is added to the new container only to measure its resting local position
			// and the container's natural size. The container is then collapsed, and the tile is
			// put back in its old container and world position, so the animation starts from where
			// it was.
			newContainer.GetComponent<TileContainer>().Add(nextTile, false);
			
			var positionInContainer = nextTile.transform.localPosition;
			var newContainerSize = (Vector3)newContainer.GetComponent<RectTransform>().sizeDelta;
			newContainer.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			oldContainer.GetComponent<TileContainer>().AddNoFit(nextTile);
			nextTile.transform.position = positionInPlayer;
			// The scale makes the larger new size look like the old size until the tween brings it
			// to one.
			nextTile.transform.localScale = new Vector3(oldTileSize.x / newTileSize.x, oldTileSize.y / newTileSize.y, 1);
			nextTile.transform.SetParent(MainGameScreenManager.Instance.AnimationPlane);
			nextTile.DragHandler.SetDragable(false);
			nextTile.container = newContainer.transform;
			nextTile.UpdateState(game);

			Go.to(oldContainer.transform, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().vector2Prop("sizeDelta", Vector2.zero).onUpdate(onUpdate1 => LayoutRebuilder.ForceRebuildLayoutImmediate(oldContainer.transform.parent.gameObject.GetComponent<RectTransform>())).onComplete(onComplete1 => TrashMan.despawn(oldContainer.gameObject)));
			// The new container grows while the old one shrinks; on completion the tile is
			// parented into the new container for good.
			Go.to(newContainer.transform, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().vector2Prop("sizeDelta", (Vector2)newContainerSize).onUpdate(onUpdate1 => LayoutRebuilder.ForceRebuildLayoutImmediate(newContainer.transform.parent.gameObject.GetComponent<RectTransform>())).onComplete(onComplete1 => newContainer.GetComponent<TileContainer>().Add(nextTile, false)));
			var positionTween = new PositionTweenProperty(newContainer.transform.position + positionInContainer);
			positionTween.setEaseType(GoEaseType.Linear);
			// The end point is reset on every update because the new container keeps moving while
			// the layout rebuilds, so the tile lands on its final slot.
			Go.to(nextTile.transform, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().addTweenProperty(positionTween).scale(Vector3.one).onUpdate(onUpdate1 => positionTween.resetWithNewEndValue(newContainer.transform.position + positionInContainer)));
		}
		
		// Plays only when another player takes a tile that came from the player in PlayerInfos[0].
		if (playerId != MainGameScreenManager.Instance.PlayerInfos[0].PlayerId && fromPlayerId == MainGameScreenManager.Instance.PlayerInfos[0].PlayerId) {
			SoundManager.Instance.Play("TileStolen");
		}
		
		// With a move or a path rearrangement, the follow-up waits for the two-duration tweens to
		// finish; otherwise it runs immediately.
		Run.After(moveTile || isScrolling ? ParameterHolder.Instance.GUIMovementDuration * 2 : 0, () =>
		{
			// The permanent board copy is created from the prefab, not from the animated tile. The
			// planes used for the flight are then cleared.
			AddTile(tileIndex, orientation, flipped, startCoordinate, game);
			MainGameScreenManager.Instance.ClearAnimationPlane();
			MainGameScreenManager.Instance.ClearDragPlane();
			MainGameScreenManager.Instance.ClearFloatingBoardPlane();
			
			// The game model's piece is oriented temporarily here and reset below. This assumes
			// orientation can be reached by clockwise turns from the reset state.
			SpawnParticleEffect(tileIndex, orientation, flipped, startCoordinate, game).Done( () =>
			{
				var forestFloor = GetForestFloor(game);
				var piece = game.GetAllPieces()[tileIndex];
				PieceController.ResetOrientation(piece);
				if (piece.Flipped != flipped) {
					PieceController.Flip(piece);
				}
				while (piece.Orientation != orientation) {
					PieceController.TurnClockwise(piece);
				}
				BB9x8 currentHoleBB = piece.currentHoleBB(startCoordinate);

				BB9x8 berriesBB = forestFloor.BerriesBB;
				BB9x8 nutsBB = forestFloor.NutsBB;
				BB9x8 mushroomsBB = forestFloor.MushroomsBB;
				BB9x8 feathersBB = forestFloor.FeathersBB;
				
				var flag = false;
				
				// A treasure token is revealed only at holeCoordinate, using the same type
				// precedence as the board build.
				int x = holeCoordinate.X, y = holeCoordinate.Y;
				GameObject treasureToken = null;
				if (BB9x8.SquareOn(berriesBB, x, y)) {
					treasureToken = TrashMan.spawn(Prefabholder._.GetBerryToken(), new Vector3(), new Quaternion());
				} else if (BB9x8.SquareOn(nutsBB, x, y)) {
					treasureToken = TrashMan.spawn(Prefabholder._.GetNutToken(), new Vector3(), new Quaternion());
				} else if (BB9x8.SquareOn(mushroomsBB, x, y)) {
					treasureToken = TrashMan.spawn(Prefabholder._.GetMushroomToken(), new Vector3(), new Quaternion());
				} else if (BB9x8.SquareOn(feathersBB, x, y)) {
					treasureToken = TrashMan.spawn(Prefabholder._.GetFeatherToken(), new Vector3(), new Quaternion());
				}
				if (treasureToken) {
					SoundManager.Instance.Play("TreasureSpawn");

					flag = true;
					treasureToken.transform.SetParent(TreasureTokensContent);
					var container = TreasureTokensContent.GetComponent<RectTransform>().rect.size;
					treasureToken.transform.localPosition = new Vector3(container.x / 18 + container.x / 9 * x - container.x / 2, container.y / 16 + container.y / 8 * y - container.y / 2);
					treasureToken.GetComponent<RectTransform>().sizeDelta = new Vector2(container.x / 9 * 0.875F, container.y / 8 * 0.875F);
					treasureToken.transform.localRotation = Quaternion.identity;
					// The token starts at zero scale and bounces to full size over one duration.
					treasureToken.transform.localScale = Vector3.zero;
					Go.to(treasureToken.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.BounceOut).scale(1));
				}
				
				// Restores the shared model piece to its reset orientation after the temporary
				// change.
				PieceController.ResetOrientation(piece);
			
				// If a token was revealed, resolving waits one more duration for its bounce to
				// end.
				if (flag) {
					Run.After(ParameterHolder.Instance.GUIMovementDuration, () =>
					{
						def.Resolve();
					});
				} else {
					def.Resolve();
				}
			});
		});
		
		return def.Promise();
	}
	
	/// <summary>
	/// Places a squirrel tile (always orientation 0, not flipped) at startCoordinate. With
	/// moveTile, a copy of the tile from the nut supply or the main supply flies in and fades in.
	/// The promise resolves once the particle effect's wait is over.
	/// </summary>
	public Promises.Promise PlaceSquirrelTile(Guid playerId, Coordinate startCoordinate, bool useNut, bool moveTile, Game game = null)
	{
		var def = new Promises.Deferred();
		if (game == null) {
			game = GameHolderBase<garvoVo.Logic.INS.Model.Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
		}

		if (moveTile) {
			TileGO newTile;
			if (useNut) {
				newTile = MainGameScreenManager.Instance.SquirrelSupplyManager.NutSupplySpawnContainer.GetComponentInChildren<TileGO>();
			} else {
				newTile = MainGameScreenManager.Instance.SquirrelSupplyManager.MainSupplySpawnContainer.GetComponentInChildren<TileGO>();
			}
			// A spawned copy is animated so the supply keeps its own tile. It is first placed
			// under the original's parent at the same position, then moved to the animation plane.
			var clonedTile = TrashMan.spawn(newTile.gameObject, newTile.transform.position, newTile.transform.rotation).GetComponent<TileGO>();
			clonedTile.transform.SetParent(newTile.transform.parent);
			clonedTile.transform.localScale = Vector3.one;
			clonedTile.name = newTile.name;
			// Turning CloneOnDrag off stops the flying copy from acting like a supply tile.
			clonedTile.DragHandler.CloneOnDrag = false;
			clonedTile.DragHandler.transform.localScale = Vector3.one;
			clonedTile.transform.SetParent(MainGameScreenManager.Instance.AnimationPlane);
			clonedTile.SetPlaced();
			clonedTile.SetMiniature(false);
			clonedTile.UpdateState(game);
			// The key uses the current number of board tiles. AddTile later uses childCount − 1
			// after adding the new tile, which is the same number, so the flying copy and the
			// board copy get the same key.
			clonedTile.transform.GetComponentInChildren<SpriteRandomizer>().SetSprite(new int[3]{ game.Id.GetHashCode(), playerId.GetHashCode(), TilesContent.childCount });

			var container = MainGameScreenManager.Instance.Board.TilesContent.GetComponent<RectTransform>().rect.size;
			var newSize = new Vector2(clonedTile.size.x * container.x / 9, clonedTile.size.y * container.y / 8);
			clonedTile.GetComponent<RectTransform>().sizeDelta = newSize;
			// The image starts fully transparent and fades to white over one duration while the
			// tile travels for two.
			clonedTile.TileImage.color = new Color(1, 1, 1, 0);
			clonedTile.TileImage.enabled = true;
			var target = TilesContent.TransformPoint(new Vector3(container.x / 18 + container.x / 9 * startCoordinate.X - container.x / 2, container.y / 16 + container.y / 8 * startCoordinate.Y - container.y / 2));
			Go.to(clonedTile.transform, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).position(target).vector2Prop("pivot", clonedTile.pivot));
			Go.to(clonedTile.TileImage, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).colorProp("color", Color.white));
		}
		
		// Follow-up waits for the two-duration flight, or runs at once when nothing flew.
		Run.After(moveTile ? ParameterHolder.Instance.GUIMovementDuration * 2 : 0, () =>
		{
			AddTile((int)AnimalType.Squirrel1, 0, false, startCoordinate, game);
			MainGameScreenManager.Instance.ClearAnimationPlane();
			MainGameScreenManager.Instance.ClearDragPlane();
			MainGameScreenManager.Instance.ClearFloatingBoardPlane();
			
			SpawnParticleEffect((int)AnimalType.Squirrel1, 0, false, startCoordinate, game).Done( () =>
			{
				def.Resolve();
			});
		});
		
		return def.Promise();
	}

	/// <summary>
	/// Places an animal tile at startCoordinate. Tokens pop in on every treasure cell it covers,
	/// and for indices 65–67 a bonus token is also collected. All collected tokens fly to the
	/// treasure counter, and the counts are credited to playerId.
	/// </summary>
	public Promises.Promise PlaceAnimalTile(Guid playerId, int tileIndex, int orientation, bool flipped, Coordinate startCoordinate, bool moveTile, Game game = null)
	{
		var def = new Promises.Deferred();

		if (game == null) {
			game = GameHolderBase<garvoVo.Logic.INS.Model.Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
		}

		if (moveTile) {
			// Animal tile indices start at 61, so index 61 uses TilePositions[0], 62 uses [1], and
			// so on.
			var tile = AnimalsManager.Instance.TilePositions[tileIndex - 61].GetComponentInChildren<TileGO>();
			tile.transform.SetParent(MainGameScreenManager.Instance.AnimationPlane);
			tile.SetPlaced();
			tile.SetMiniature(false);
			tile.UpdateState(game);
			
			var container = MainGameScreenManager.Instance.Board.TilesContent.GetComponent<RectTransform>().rect.size;
			var newSize = new Vector2(tile.size.x * container.x / 9, tile.size.y * container.y / 8);
			// Same size-and-scale trick as in PlaceTile: the tile keeps its on-screen size and
			// then grows to the cell footprint.
			tile.transform.localScale = new Vector3(tile.GetComponent<RectTransform>().sizeDelta.x / newSize.x, tile.GetComponent<RectTransform>().sizeDelta.y / newSize.y, 1);
			tile.GetComponent<RectTransform>().sizeDelta = newSize;
			var target = TilesContent.TransformPoint(new Vector3(container.x / 18 + container.x / 9 * startCoordinate.X - container.x / 2, container.y / 16 + container.y / 8 * startCoordinate.Y - container.y / 2));
			
			Go.to(tile.transform, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).position(target).scale(Vector3.one).vector2Prop("pivot", tile.pivot));
			if (orientation == 0 && !flipped) {
				Go.to(tile.transform, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().localRotation(Quaternion.identity));
			} else {
				tile.DoOrientation(orientation, flipped);
			}
		}

		Run.After(moveTile ? ParameterHolder.Instance.GUIMovementDuration * 2 : 0, () =>
		{
			AddAnimalTile(tileIndex, orientation, flipped, startCoordinate, game);
			MainGameScreenManager.Instance.ClearAnimationPlane();
			MainGameScreenManager.Instance.ClearDragPlane();
			MainGameScreenManager.Instance.ClearFloatingBoardPlane();
			
			SpawnParticleEffect(tileIndex, orientation, flipped, startCoordinate, game).Done( () =>
			{
				var forestFloor = GetForestFloor(game);
				var piece = game.GetAllPieces()[tileIndex];
				PieceController.ResetOrientation(piece);
				if (piece.Flipped != flipped) {
					PieceController.Flip(piece);
				}
				while (piece.Orientation != orientation) {
					PieceController.TurnClockwise(piece);
				}
				BB9x8 currentBB = piece.currentBB(startCoordinate);

				BB9x8 berriesBB = forestFloor.BerriesBB;
				BB9x8 nutsBB = forestFloor.NutsBB;
				BB9x8 mushroomsBB = forestFloor.MushroomsBB;
				BB9x8 feathersBB = forestFloor.FeathersBB;
				
				var flag = false;
				
				var treasures = new int[4] {0, 0, 0, 0};
				
				// Each cell under the oriented animal may reveal a token. The treasures array
				// counts them by TreasureTokenGO type, which is used as an index from 0 to 3.
				for (int y = 0; y < 8; y++) {
					for (int x = 0; x < 9; x++) {
						if (BB9x8.SquareOn(currentBB, x, y)) {
							GameObject treasureToken = null;
							if (BB9x8.SquareOn(berriesBB, x, y)) {
								treasureToken = TrashMan.spawn(Prefabholder._.GetBerryToken(), new Vector3(), new Quaternion());
							} else if (BB9x8.SquareOn(nutsBB, x, y)) {
								treasureToken = TrashMan.spawn(Prefabholder._.GetNutToken(), new Vector3(), new Quaternion());
							} else if (BB9x8.SquareOn(mushroomsBB, x, y)) {
								treasureToken = TrashMan.spawn(Prefabholder._.GetMushroomToken(), new Vector3(), new Quaternion());
							} else if (BB9x8.SquareOn(feathersBB, x, y)) {
								treasureToken = TrashMan.spawn(Prefabholder._.GetFeatherToken(), new Vector3(), new Quaternion());
							}
							if (treasureToken) {
								flag = true;
								treasures[(int) treasureToken.GetComponent<TreasureTokenGO>().type]++;
								treasureToken.transform.SetParent(TreasureTokensContent);
								var container = TreasureTokensContent.GetComponent<RectTransform>().rect.size;
								treasureToken.transform.localPosition = new Vector3(container.x / 18 + container.x / 9 * x - container.x / 2, container.y / 16 + container.y / 8 * y - container.y / 2);
								treasureToken.GetComponent<RectTransform>().sizeDelta = new Vector2(container.x / 9 * 0.875F, container.y / 8 * 0.875F);
								treasureToken.transform.localRotation = Quaternion.identity;
								treasureToken.transform.localScale = Vector3.zero;
								// Timing per token: a one-duration bounce in, then a half-duration
								// delay and a one-duration flight to its counter, then despawn.
								// That is 2.5 durations in total.
								Go.to(treasureToken.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.BounceOut).scale(1).onComplete(onComplete1 => { treasureToken.transform.SetParent(MainGameScreenManager.Instance.AnimationPlane); Go.to(treasureToken.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setDelay(ParameterHolder.Instance.GUIMovementDuration * 0.5F).setEaseType(GoEaseType.QuadInOut).position(TreasureCounterManager.Instance.Tokens[(int) treasureToken.GetComponent<TreasureTokenGO>().type].position).onComplete(onComplete2 => TrashMan.despawn(treasureToken))); } ));
							}
						}
					}
				}
				
				PieceController.ResetOrientation(piece);

				// Indices 65–67 map to BonusTokens[0–2]. A copy of the bonus box is animated, and
				// the original is hidden.
				if (tileIndex >= 65 && tileIndex <= 67) {
					var box = AnimalsManager.Instance.BonusTokens[tileIndex - 65];
					var treasureToken = TrashMan.spawn(box, new Vector3(), new Quaternion());
					treasureToken.transform.SetParent(box.transform.parent);
					treasureToken.transform.localScale = Vector3.one;
					treasureToken.transform.localPosition = box.transform.localPosition;
					box.SetActive(false);
					
					flag = true;
					treasures[(int) treasureToken.GetComponent<TreasureTokenGO>().type]++;
					Go.to(treasureToken.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.Punch).scale(2).onComplete(onComplete1 => {
						var container = TreasureTokensContent.GetComponent<RectTransform>().rect.size;
						// After the punch, the token is resized to a board-token size. The scale
						// compensates so it keeps its current look, then it tweens to scale one
						// while flying to the counter.
						treasureToken.transform.localScale = new Vector2(treasureToken.GetComponent<RectTransform>().sizeDelta.x / (container.x / 9 * 0.875F), treasureToken.GetComponent<RectTransform>().sizeDelta.y / (container.y / 8 * 0.875F));
						treasureToken.GetComponent<RectTransform>().sizeDelta = new Vector2(container.x / 9 * 0.875F, container.y / 8 * 0.875F);
						treasureToken.transform.SetParent(MainGameScreenManager.Instance.AnimationPlane);
						Go.to(treasureToken.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setDelay(ParameterHolder.Instance.GUIMovementDuration * 0.5F).setEaseType(GoEaseType.QuadInOut).scale(1).position(TreasureCounterManager.Instance.Tokens[(int) treasureToken.GetComponent<TreasureTokenGO>().type].position).onComplete(onComplete2 => TrashMan.despawn(treasureToken)));
					}));
				}
				
				// Counters are credited after 2.5 durations, when the token flights arrive.
				for (int i = 0; i < 4; i++) {
					if (treasures[i] > 0) {
						// A fresh copy of i is needed because the lambda would otherwise capture
						// the loop variable, which is shared across all iterations.
						var index = i;
						Run.After(ParameterHolder.Instance.GUIMovementDuration * 2.5f, () =>
						{
							TreasureCounterManager.Instance.AddTreasures(playerId, (TreasureType) index, treasures[index]);
						});
					}
				}
				
				// Shows the remaining count of this animal from game.AnimalTiles. The label's
				// parent is hidden when the count reaches zero.
				AnimalsManager.Instance.ValueText[tileIndex - 61].text = game.AnimalTiles[tileIndex - 61].ToString();
				AnimalsManager.Instance.ValueText[tileIndex - 61].transform.parent.gameObject.SetActive(game.AnimalTiles[tileIndex - 61] > 0);
			
				// With tokens in flight, resolving waits 3.5 durations, one more than the
				// 2.5-duration flights.
				if (flag) {
					Run.After(ParameterHolder.Instance.GUIMovementDuration * 3.5F, () =>
					{
						def.Resolve();
					});
				} else {
					def.Resolve();
				}
			});
		});
		
		return def.Promise();
	}

	/// <summary>
	/// Flashes one scoring area, then collects every treasure token whose world position lies
	/// inside that area's world rect. The tokens are punched, flown to the counters, and credited
	/// to this board's PlayerId.
	/// </summary>
	public Promises.Promise AreaCompleted(int areaIndex, Game game = null)
	{
		var def = new Promises.Deferred();
		if (game == null) {
			game = GameHolderBase<garvoVo.Logic.INS.Model.Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
		}

		SoundManager.Instance.Play("AreaFilled");
		// The area image tweens to white over one duration and back to clear over another.
		Go.to(Areas[areaIndex].GetComponentInChildren<Image>(), ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).colorProp("color", Color.white).onComplete(onComplete1 => Go.to(Areas[areaIndex].GetComponentInChildren<Image>(), ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).colorProp("color", Color.clear))));
		
		var origCorners = new Vector3[4];
		var ownedTokens = new List<Transform>();
		foreach (Transform token in TreasureTokensContent) {
			// World corners 0 and 2 are the bottom-left and top-right, which form an axis-aligned
			// rect in world space; each token is tested against it.
			Areas[areaIndex].GetWorldCorners(origCorners);
			var centerRect = new Rect(origCorners[0], origCorners[2] - origCorners[0]);
			if (centerRect.Contains(token.position)) {
				ownedTokens.Add(token);
			}
		}
		
		if (ownedTokens.Count > 0) {
			var treasures = new int[4] {0, 0, 0, 0};
			foreach (var child in ownedTokens) {
				treasures[(int)child.GetComponent<TreasureTokenGO>().type]++;
				child.SetParent(MainGameScreenManager.Instance.AnimationPlane);
				// Timing per token: a half-duration delay, a two-duration punch, then a
				// one-duration flight, so each arrives at 3.5 durations.
				Go.to(child, ParameterHolder.Instance.GUIMovementDuration * 2, new GoTweenConfig().setDelay(ParameterHolder.Instance.GUIMovementDuration * 0.5F).setEaseType(GoEaseType.Punch).scale(1.5F).onComplete(onComplete1 => Go.to(child, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).position(TreasureCounterManager.Instance.Tokens[(int) child.GetComponent<TreasureTokenGO>().type].position).onComplete(onComplete2 => TrashMan.despawn(child.gameObject)))));
			}
			for (int i = 0; i < 4; i++) {
				if (treasures[i] > 0) {
					var index = i;
					// Counts are credited when the flights land at 3.5 durations.
					Run.After(ParameterHolder.Instance.GUIMovementDuration * 3.5f, () =>
					{
						TreasureCounterManager.Instance.AddTreasures(PlayerId, (TreasureType) index, treasures[index]);
					});
				}
			}
			// Resolves one duration after the tokens arrive.
			Run.After(ParameterHolder.Instance.GUIMovementDuration * 4.5f, () =>
			{
				def.Resolve();
			});
		} else {
			// With no tokens, resolving waits only for the two-duration flash.
			Run.After(ParameterHolder.Instance.GUIMovementDuration * 2, () =>
			{
				def.Resolve();
			});
		}
		
		return def.Promise();
	}
	
	/// <summary>
	/// Flashes Glow white and back over two durations and resolves when the flash ends.
	/// </summary>
	public Promises.Promise BoardCompleted(Game game = null)
	{
		var def = new Promises.Deferred();
		if (game == null) {
			game = GameHolderBase<garvoVo.Logic.INS.Model.Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
		}

		SoundManager.Instance.Play("BoardFilled");
		Go.to(Glow, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).colorProp("color", Color.white).onComplete(onComplete1 => Go.to(Glow, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.QuadInOut).colorProp("color", Color.clear))));
		Run.After(ParameterHolder.Instance.GUIMovementDuration * 2, () =>
		{
			def.Resolve();
		});

		return def.Promise();
	}
	
	/// <summary>
	/// Plays one particle effect and sound per cell covered by the piece at startCoordinate with
	/// the given orientation. It resolves after three durations, whether or not any effect was
	/// spawned.
	/// </summary>
	public Promises.Promise SpawnParticleEffect(int tileIndex, int orientation, bool flipped, Coordinate startCoordinate, Game game = null)
	{
		var def = new Promises.Deferred();

		if (game == null) {
			game = GameHolderBase<garvoVo.Logic.INS.Model.Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
		}

		// Orients the shared model piece temporarily to get its footprint bitboard, then resets it
		// below.
		var piece = game.GetAllPieces()[tileIndex];
		PieceController.ResetOrientation(piece);
		if (piece.Flipped != flipped) {
			PieceController.Flip(piece);
		}
		while (piece.Orientation != orientation) {
			PieceController.TurnClockwise(piece);
		}
		BB9x8 currentBB = piece.currentBB(startCoordinate);

		for (int x = 0; x < 9; x++) {
			for (int y = 0; y < 8; y++) {
				if (BB9x8.SquareOn(currentBB, x, y)) {
					// Positions are measured from the main board's own rect, not from one of its
					// content layers.
					var boardSize = MainGameScreenManager.Instance.Board.GetComponent<RectTransform>().rect.size;
					var effectPosition = new Vector3(boardSize.x / 18 + boardSize.x / 9 * x - boardSize.x / 2, boardSize.y / 16 + boardSize.y / 8 * y - boardSize.y / 2);
					var worldPosition = MainGameScreenManager.Instance.Board.transform.TransformPoint(effectPosition);
					// The effect scale follows the board's world scale, normalised to a
					// 360-unit-wide board. For example, a 720-wide board doubles it.
					var worldScale = MainGameScreenManager.Instance.Board.transform.lossyScale * boardSize.x / 360F;
					GameObject particles = null;
					// The effect is chosen by the first digit of tileIndex (3, 4, 5 or 6). With
					// any other leading digit no effect or sound is used for that cell.
					switch (tileIndex.ToString()[0]) {
					case '3':
						particles = Prefabholder.Instance.GetGreenLeafParticleEffect(); 
						SoundManager.Instance.Play("PutGreenLeaves");
						break;
					case '4':
						particles = Prefabholder.Instance.GetYellowLeafParticleEffect();
						SoundManager.Instance.Play("PutYellowLeaves");
						break;
					case '5':
						particles = Prefabholder.Instance.GetRedLeafParticleEffect();
						SoundManager.Instance.Play("PutRedLeaves");
						break;
					case '6':
						particles = Prefabholder.Instance.GetAnimalParticleEffect();
						SoundManager.Instance.Play("PlaceSquirrel");
						break;
					}
					if (particles != null) {
						var emission = particles.GetComponent<ParticleSystem>().main;
						// Simulation speed is set on the object from Prefabholder before it is
						// spawned, so the effect plays in two durations. For example, a duration
						// of 0.25 gives speed 2.
						emission.simulationSpeed = 1 / (ParameterHolder.Instance.GUIMovementDuration * 2);
						foreach (var child in particles.GetComponentsInChildren<ParticleSystem>()) {
							var childEmission = child.main;
							childEmission.simulationSpeed = 1 / (ParameterHolder.Instance.GUIMovementDuration * 2);
						}
						var effect = TrashMan.spawn(particles, worldPosition, new Quaternion());
						effect.transform.localScale = worldScale;
					}
				}
			}
		}
		
		PieceController.ResetOrientation(piece);
		
		// Callers chain on this promise, so the three-duration wait sets when tokens and
		// resolution follow the particles.
		Run.After(ParameterHolder.Instance.GUIMovementDuration * 3, () => {
			def.Resolve();
		});
		return def.Promise();
	}
	
	/// <summary>
	/// Instantly adds the final copy of a leaf or squirrel tile at startCoordinate under
	/// TilesContent, using the same steps as the rebuild in UpdateContent.
	/// </summary>
	public void AddTile(int tileIndex, int orientation, bool flipped, Coordinate startCoordinate, Game game = null)
	{
		if (game == null) {
			game = GameHolderBase<garvoVo.Logic.INS.Model.Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
		}
		var newTile = TrashMan.spawn(Prefabholder._.GetTile(tileIndex), new Vector3(), new Quaternion());
		newTile.GetComponent<RectTransform>().pivot = newTile.GetComponent<TileGO>().pivot;
		newTile.GetComponent<TileGO>().InstantResetOrientation();
		newTile.GetComponent<TileGO>().DoInstantOrientation(orientation, flipped);
		newTile.transform.SetParent(TilesContent);
		newTile.transform.localScale = Vector3.one;
		var container = TilesContent.GetComponent<RectTransform>().rect.size;
		newTile.transform.localPosition = new Vector3(container.x / 18 + container.x / 9 * startCoordinate.X - container.x / 2, container.y / 16 + container.y / 8 * startCoordinate.Y - container.y / 2);
		newTile.GetComponent<RectTransform>().sizeDelta = newTile.GetComponent<TileGO>().size * container.x / 9;
		newTile.GetComponent<TileGO>().DragHandler.SetDragable(false);
		// childCount − 1 is this tile's place among the board tiles, matching the key used by the
		// flying copy in PlaceSquirrelTile.
		if (newTile.GetComponent<TileGO>().TileIndex == (int)AnimalType.Squirrel1) {
			newTile.transform.GetComponentInChildren<SpriteRandomizer>().SetSprite(new int[3]{ game.Id.GetHashCode(), PlayerId.GetHashCode(), TilesContent.childCount - 1 } );
		}
		newTile.GetComponent<TileGO>().SetPlaced();
		newTile.GetComponent<TileGO>().UpdateState(game);
		if (Minimap) {
			if (newTile.GetComponent<TileGO>().TileIndex.ToString().StartsWith("3")) {
				newTile.GetComponent<TileGO>().TileImage.color = ColorHolder.Instance.GetTile3Color();
			} else if (newTile.GetComponent<TileGO>().TileIndex.ToString().StartsWith("4")) {
				newTile.GetComponent<TileGO>().TileImage.color = ColorHolder.Instance.GetTile4Color();
			} else if (newTile.GetComponent<TileGO>().TileIndex.ToString().StartsWith("5")) {
				newTile.GetComponent<TileGO>().TileImage.color = ColorHolder.Instance.GetTile5Color();
			} else if (newTile.GetComponent<TileGO>().TileIndex.ToString().StartsWith("6")) {
				newTile.GetComponent<TileGO>().TileImage.color = ColorHolder.Instance.GetSquirrelColor();
			}							
			newTile.GetComponent<TileGO>().TileImage.material = MaterialHolder.Instance.GetMonoColor();
		}
	}

	/// <summary>
	/// Instantly adds the final copy of an animal tile at startCoordinate under AnimalsContent,
	/// styled like animal tiles in UpdateContent.
	/// </summary>
	public void AddAnimalTile(int tileIndex, int orientation, bool flipped, Coordinate startCoordinate, Game game = null)
	{
		if (game == null) {
			game = GameHolderBase<garvoVo.Logic.INS.Model.Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
		}
		var newTile = TrashMan.spawn(Prefabholder._.GetTile(tileIndex), new Vector3(), new Quaternion());
		newTile.GetComponent<RectTransform>().pivot = newTile.GetComponent<TileGO>().pivot;
		newTile.GetComponent<TileGO>().InstantResetOrientation();
		newTile.GetComponent<TileGO>().DoInstantOrientation(orientation, flipped);
		newTile.transform.SetParent(AnimalsContent);
		newTile.transform.localScale = Vector3.one;
		var container = AnimalsContent.GetComponent<RectTransform>().rect.size;
		newTile.transform.localPosition = new Vector3(container.x / 18 + container.x / 9 * startCoordinate.X - container.x / 2, container.y / 16 + container.y / 8 * startCoordinate.Y - container.y / 2);
		newTile.GetComponent<RectTransform>().sizeDelta = newTile.GetComponent<TileGO>().size * container.x / 9;
		newTile.GetComponent<TileGO>().DragHandler.SetDragable(false);
		if (Minimap) {
			newTile.transform.GetComponentInChildren<Image>().color = new Color(0.75F, 0.75F, 0.25F);
		}
		newTile.GetComponent<TileGO>().SetPlaced();
		newTile.GetComponent<TileGO>().UpdateState(game);
		if (Minimap) {
			newTile.GetComponent<TileGO>().TileImage.color = ColorHolder.Instance.GetAnimalColor();
			newTile.GetComponent<TileGO>().TileImage.material = MaterialHolder.Instance.GetMonoColor();
		}
	}
	
	/// <summary>
	/// Returns null when no player is bound; otherwise returns the entry of AllForestFloors at the
	/// player's BoardId.
	/// </summary>
	public garvoVo.Logic.INS.Model.ForestFloor GetForestFloor(garvoVo.Logic.INS.Model.Game game)
	{
		if (GetPlayer(game) == null) {
			return null;
		}
		return game.AllForestFloors[GetPlayer(game).BoardId];
	}
	
	/// <summary>
	/// Returns null when PlayerId is Guid.Empty; otherwise looks PlayerId up in game.Players.
	/// </summary>
	public Player GetPlayer(garvoVo.Logic.INS.Model.Game game)
	{
		if (PlayerId == Guid.Empty) {
			return null;
		}
		return game.Players[PlayerId];
	}
	
	/// <summary>
	/// World position of a cell centre, computed from the cached size, so it reflects the rect size
	/// last seen by Awake or Update.
	/// </summary>
	public Vector3 GetPosition(garvoVo.Logic.INS.Model.Coordinate coordinate)
	{
		return transform.TransformPoint(new Vector3(size.x / 18 + size.x / 9 * coordinate.X - size.x / 2, size.y / 16 + size.y / 8 * coordinate.Y - size.y / 2));
	}
}
