using System;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Controller;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Promises;

/// <summary>
/// Game Object for a tile.
/// </summary>
public class TileGO : MonoBehaviour {
    public int TileIndex;
    public int Orientation;
    public bool Flipped;
    public Coordinate Position;

    public Vector2 pivot = new Vector2(0.5f, 0.5f);

    public Vector2 size;

    /// <summary>
    /// The container (ContentMask) in which the tile is located
    /// </summary>
    public Transform container;

    /// <summary>
    /// The drag handler of the tile if it can be dragged
    /// </summary>
    public TileDragHandler DragHandler;

    public BlinkEffect BlinkEffect;

    public Image TileImage;

    /// <summary>
    /// The tile icon, used instead of TileImage in the trading selection window
    /// Used because tile icons have a different size and rotation
    /// </summary>
    public Image TileIcon;

    /// <summary>
    /// The box in which the virtual touch interaction occurs
    /// </summary>
    public GameObject TouchCollisionBox;

    /// <summary>
    /// If the tile is placed on the board already
    /// </summary>
    [SerializeField]
    private bool placed;

    /// <summary>
    /// If the tile can be placed on the board or not
    /// </summary>
    [SerializeField]
    private bool placeable;

    /// <summary>
    /// If the tile is only graphic for the trade selection menu
    /// </summary>
    [SerializeField]
    private bool miniature;

    /// <summary>
    /// If the tile is a ghost tile for the tutorial
    /// </summary>
    [SerializeField]
    private bool ghost;

    /// <summary>
    /// All possible rotations
    /// </summary>
    private Vector3[] unflippedrotations = {
    new Vector3(0, 0, 0),
    new Vector3(0, 0, -90),
    new Vector3(0, 0, -180),
    new Vector3(0, 0, -270)
  };

    /// <summary>
    /// The same set of rotations when the tile is flipped
    /// </summary>
    private Vector3[] flippedrotations = {
    new Vector3(0, 180, 0),
    new Vector3(180, 0, 90),
    new Vector3(0, 180, 180),
    new Vector3(180, 0, 270)
  };

    /// <summary>
    /// Resets the orientation to default
    /// </summary>
    public void ResetOrientation() {
        Orientation = 0;
        Flipped = false;
        Vector3 ang = unflippedrotations[0];
        DragHandler.SetDragable(false);
        // Dragging stays disabled until the tween completes, so a drag cannot start while the
        // rotation is still animating.
        Go.to(transform, (ParameterHolder.Instance.GUIMovementDuration / 3), new GoTweenConfig().localRotation(Quaternion.Euler(ang)).onComplete((t1) => {
            DragHandler.SetDragable(true);
        }));
    }

    /// <summary>
    /// Resets the orientation to default without animation
    /// </summary>
    public void InstantResetOrientation() {
        Orientation = 0;
        Flipped = false;
        transform.localRotation = Quaternion.Euler(unflippedrotations[0]);
    }

    /// <summary>
    /// Turns the tile clock-wise without animation
    /// </summary>
    public void InstantTurnClockwise() {
        Vector3 ang = Turn(true);
        transform.localRotation = Quaternion.Euler(ang);
    }

    /// <summary>
    /// Turns the tile clock-wise
    /// </summary>
    public Promise TurnClockwise() {
        Deferred def = new Deferred();

        Vector3 ang = Turn(true);
        // The model orientation changes at once, but the visual rotation only catches up when the
        // tween ends, which resolves the promise.
        DragHandler.SetDragable(false);
        Go.to(transform, (ParameterHolder.Instance.GUIMovementDuration / 3), new GoTweenConfig().localRotation(Quaternion.Euler(ang)).onComplete(
            (t1) => {
            DragHandler.SetDragable(true);
            def.Resolve();

        }));


        return def.Promise();
    }

    /// <summary>
    /// Turns the tile counter clock-wise without animation
    /// </summary>
    public void InstantTurnCounterClockwise() {
        Vector3 ang = Turn(false);
        transform.localRotation = Quaternion.Euler(ang);
    }

    /// <summary>
    /// Turns the tile counter clock-wise
    /// </summary>
    public Promise TurnCounterClockwise() {
        Deferred def = new Deferred();

        Vector3 ang = Turn(false);
        DragHandler.SetDragable(false);
        Go.to(transform, ParameterHolder.Instance.GUIMovementDuration / 3, new GoTweenConfig().localRotation(Quaternion.Euler(ang)).onComplete(
            (t1) => {
            DragHandler.SetDragable(true);
            def.Resolve();

        }));

        return def.Promise();
    }

    /// <summary>
    /// Flips the tile without animation
    /// </summary>
    public void InstantFlip() {
        Flipped = !Flipped;

        Vector3 ang = Flipped ? flippedrotations[Orientation] : unflippedrotations[Orientation];
        transform.localRotation = Quaternion.Euler(ang);
    }

    /// <summary>
    /// Flips the tile
    /// </summary>
    public Promise Flip() {
        Deferred def = new Deferred();
        // The flag is toggled before the target angle is chosen, so the angle comes from the table
        // for the new side at the current orientation.
        Flipped = !Flipped;

        Vector3 ang = Flipped ? flippedrotations[Orientation] : unflippedrotations[Orientation];
        DragHandler.SetDragable(false);
        Go.to(transform, (ParameterHolder.Instance.GUIMovementDuration / 3), new GoTweenConfig().localRotation(Quaternion.Euler(ang)).onComplete(
            (t1) => {
            DragHandler.SetDragable(true);

            def.Resolve();
        }));

        return def.Promise();
    }

    /// <summary>
    /// Flips the tile and turns it until it has the given orientation
    /// </summary>
    /// <param name="orientation">The orientation to be turned to</param>
    /// <param name="flipped">If the tile should be flipped</param>
    /// <param name="onDone">The action to be executed once the flipping and the 
    /// turning of the tile is done</param>
    public void DoOrientation(int orientation, bool flipped, System.Action onDone = null) {
        // Each step resolves before the next starts, so orientation 2 runs two clockwise turns one
        // after another, and orientation 3 takes one counter-clockwise turn instead of three
        // clockwise ones.
        if (!flipped && orientation == 0) {
            // The tile is already in the correct state
            if (onDone != null)
                onDone();
        } else if (orientation == 3) {
            // Orientation 3 is reached with a single counter-clockwise turn, after which the
            // remaining orientation is 0.
            TurnCounterClockwise().Done(() => { DoOrientation(0, flipped, onDone); });
        } else if (orientation > 0) {
            TurnClockwise().Done(() => { DoOrientation(orientation - 1, flipped, onDone); });
        } else if (flipped) {
            // Flipping happens last, after all turns, and clearing the flag ends the recursion on
            // the next call.
            flipped = false;
            Flip().Done(() => { DoOrientation(orientation, flipped, onDone); });
        }
    }

    /// <summary>
    /// Flips the tile and turns it until it has
    /// the given orientation without animation
    /// </summary>
    /// <param name="orientation">The orientation to be turned to</param>
    /// <param name="flipped">If the tile should be flipped</param>
    /// <param name="onDone">The action to be executed once the flipping and the 
    /// turning of the tile is done</param>
    public void DoInstantOrientation(int orientation, bool flipped, System.Action onDone = null) {
        if (!flipped && orientation == 0) {
            // The tile is already in the correct state
            if (onDone != null)
                onDone();
        } else if (orientation == 3) {
            InstantTurnCounterClockwise();
            DoInstantOrientation(0, flipped, onDone);
        } else if (orientation > 0) {
            InstantTurnClockwise();
            DoInstantOrientation(orientation - 1, flipped, onDone);
        } else if (flipped) {
            // Unlike the other branches, this continues through the animated DoOrientation, so the
            // final step and onDone wait for a tween.
            flipped = false;
            InstantFlip();
            DoOrientation(orientation, flipped, onDone);
        }

    }

    /// <summary>
    /// Implementation of the turning
    /// </summary>
    /// <param name="clockwise">If the tile should be turned clock-wise</param>
    private Vector3 Turn(bool clockwise) {
        // When flipped the visual direction is mirrored, so a clockwise turn steps the index down
        // instead of up; the index always wraps within 0..3.
        Orientation += clockwise ^ Flipped ? 1 : -1;
        if (Orientation < 0) Orientation = 3;
        if (Orientation > 3) Orientation = 0;

        // Orientation indexes both tables, so both must keep exactly four entries in the same
        // order.
        return Flipped ? flippedrotations[Orientation] : unflippedrotations[Orientation];
    }

    /// <summary>
    /// Copies the state from another tile
    /// </summary>
    /// <param name="tile">The tile to copy the state from</param>
    public void CopyState(TileGO tile) {
        miniature = tile.miniature;
        placed = tile.placed;
        placeable = tile.placeable;

        // Miniature and ghost tiles copy the flags but keep their look and drag state untouched.
        if (miniature) return;

        if (ghost) return;

        if (placed) {
            DragHandler.SetDragable(false);
            TileImage.color = Color.white;
            TileImage.material = null;
        } else {
            DragHandler.SetDragable(placeable);

            // Tiles that cannot be placed get a grey tint (0.75) and a grayscale material and
            // cannot be dragged.
            TileImage.color = placeable ? Color.white : new Color(0.75f, 0.75f, 0.75f);
            TileImage.material = placeable ? null : MaterialHolder.Instance.GetGrayScale();
        }
    }

    /// <summary>
    /// Updates the state of the tile. If the tile is not draggable it is turned gray.
    /// </summary>
    /// <param name="game">The game from which to get the state from</param>
    public void UpdateState(Game game) {
        if (!miniature && !ghost) {
            if (placed) {
                DragHandler.SetDragable(false);
                TileImage.color = Color.white;
                TileImage.material = null;
            } else {

                // With no local player in this game there is nothing to evaluate, and the raycast
                // box keeps its previous state.
                if (MainGameScreenManager.Instance.PlayerInfos[0].GetPlayer(game) == null) {
                    return;
                }

                // A tile is placeable only when the game rules allow it on the local player's
                // forest floor and the tutorial allows it too.
                placeable = IsPlaceableAndAllowed(game.AllForestFloors[MainGameScreenManager.Instance.PlayerInfos[0].GetPlayer(game).BoardId], game) && TutorialHelper.Instance.IsPlaceable(this);

                DragHandler.SetDragable(placeable);

                TileImage.color = placeable ? Color.white : new Color(0.75f, 0.75f, 0.75f);
                TileImage.material = placeable ? null : MaterialHolder.Instance.GetGrayScale();
            }

            // If the tile being handled becomes unplaceable, it is put back at once.
            if (!placeable && TileControlManager.Instance.CurrentTile == this) {
                TileControlManager.Instance.PlaceBack();
            }
        }

        // The touch box is active only for placeable, unplaced tiles whose direct parent is the
        // common path container or another player's first path container.
        bool raycast_target = false;
        if (container != null && placeable && !placed && !miniature && !ghost
            && transform.parent == container) {
            if (container.GetComponent<TileContainer>() == CommonPathManager.Instance.Content.GetComponentInChildren<TileContainer>()) {
                raycast_target = true;
            }

            foreach (PlayerInfo info in MainGameScreenManager.Instance.PlayerInfos) {
                if (info == MainGameScreenManager.Instance.PlayerInfos[0]) continue;
                if (container.GetComponent<TileContainer>() == info.playerPaths[0].Content.GetComponentInChildren<TileContainer>()) {
                    raycast_target = true;
                }
            }

        }

        if (TouchCollisionBox != null)
            TouchCollisionBox.SetActive(raycast_target);
    }

    /// <summary>
    /// Check if this tile is placeable in the forestfloor and for the current player
    /// </summary>
    /// <param name="forestFloor">The forest floor the check if the tile is placeable</param>
    /// <param name="game">The game from which to get the player</param>
    public bool IsPlaceableAndAllowed(ForestFloor forestFloor, Game game) {
        Player player = MainGameScreenManager.Instance.PlayerInfos[0].GetPlayer(game);

        // In a player's turn
        if (game.GamePhase == GamePhase.PlayerTurnPhase) {
            // Players whose input is awaited follow the per-source limits on Placed, Squirrel,
            // mushroom and treasure; everyone else may place only when the board shown belongs to
            // the local player.
            if (game.AwaitingInputFromPlayers.Contains(player.Id)) {
                // Current player building the tiles

                if (container.IsChildOf(AnimalsManager.Instance.Content)) {
                    return IsPlaceable(forestFloor, game);
                }

                if (container == MainGameScreenManager.Instance.SquirrelSupplyManager.NutSupplySpawnContainer.transform) {
                    return true;
                }

                if (container == MainGameScreenManager.Instance.SquirrelSupplyManager.MainSupplySpawnContainer.transform) {
                    if (game.Placed == 0 && !game.Squirrel) {
                        return IsPlaceable(forestFloor, game);
                    } else {
                        return false;
                    }
                }

                if (container.IsChildOf(MainGameScreenManager.Instance.PlayerPath.Content)) {
                    if (game.Squirrel) return false;
                    if (game.MushroomUsed) return false;

                    // A second tile from the own path needs a feather and FeatherUsable.
                    if (game.Placed == 0 || (game.Placed == 1 && player.Treasures[(int)TreasureType.Feather] > 0 && game.FeatherUsable)) {
                        return IsPlaceable(forestFloor, game);
                    } else {
                        return false;
                    }
                }

                if (container.IsChildOf(CommonPathManager.Instance.Content)) {
                    // The common path is usable only in two-player games.
                    if (game.Players.Count != 2) return false;
                    if (game.Squirrel) return false;

                    // && binds before ||, so this reads (Placed 0 and mushrooms > 0) or (Placed
                    // 1, mushroom used, exactly one mushroom player).
                    if (game.Placed == 0 && player.Treasures[(int)TreasureType.Mushroom] > 0 || (game.Placed == 1 && game.MushroomUsed && game.MushroomPlayers.Count == 1)) {
                        return IsPlaceable(forestFloor, game);
                    } else {
                        return false;
                    }
                }

                foreach (PlayerInfo info in MainGameScreenManager.Instance.PlayerInfos) {
                    if (container.IsChildOf(info.playerPaths[0].Content) && !game.MushroomPlayers.Contains(info.PlayerId) && !game.Squirrel) {
                        if (game.Placed == 0 && player.Treasures[(int)TreasureType.Mushroom] > 0 || (game.Placed == 1 && game.MushroomUsed)) {
                            return IsPlaceable(forestFloor, game);
                        }

                    }
                }
            } else {
                // Not the current player building the tiles
                if (MainGameScreenManager.Instance.Board.PlayerId == player.Id) {
                    // Tiles needs to be placed on the current players side
                    if (container.IsChildOf(AnimalsManager.Instance.Content)) {
                        return IsPlaceable(forestFloor, game);
                    }

                    if (container == MainGameScreenManager.Instance.SquirrelSupplyManager.NutSupplySpawnContainer.transform) {
                        return true;
                    }

                    // Squirrel Supply Tile
                    if (container == MainGameScreenManager.Instance.SquirrelSupplyManager.MainSupplySpawnContainer.transform) {
                        return IsPlaceable(forestFloor, game);
                    }

                    // Own player path
                    if (container.IsChildOf(MainGameScreenManager.Instance.PlayerPath.Content)) {
                        return IsPlaceable(forestFloor, game);
                    }

                    // Common path
                    if (container.IsChildOf(CommonPathManager.Instance.Content)) {
                        if (game.Players.Count != 2) return false;
                        if (player.Treasures[(int)TreasureType.Mushroom] <= 0) return false;

                        return IsPlaceable(forestFloor, game);
                    }

                    // Other players paths
                    foreach (PlayerInfo info in MainGameScreenManager.Instance.PlayerInfos) {
                        if (container.IsChildOf(info.playerPaths[0].Content)) {
                            if (player.Treasures[(int)TreasureType.Mushroom] <= 0) return false;

                            return IsPlaceable(forestFloor, game);
                        }
                    }
                }
            }
        } else {
            // Regular game phase, can place nut supply in any forest floor
            if (container == MainGameScreenManager.Instance.SquirrelSupplyManager.NutSupplySpawnContainer.transform) {
                return true;
            }
        }

        // Any container that matches no rule counts as not placeable.
        return false;
    }

    /// <summary>
    /// Checks if this tile is placeable on the given forest floor for the current player
    /// Resets the orientation of the piece to its original state after checking
    /// </summary>
    /// <param name="forestFloor">The forest floor the check if the tile is placeable</param>
    /// <param name="game">The game from which to get the player</param>
    public bool IsPlaceable(ForestFloor forestFloor, Game game) {
        // The check changes the shared model piece, so every exit has to restore the flip and
        // orientation it had before.
        Piece waterfallPiece = game.GetAllPieces()[TileIndex];

        bool initialFlip = waterfallPiece.Flipped;
        int initialOrientation = waterfallPiece.Orientation;

        PieceController.ResetOrientation(waterfallPiece);

        // Tries both sides and all four turns at every candidate top-left in the piece's X/Y
        // range, passing true to the controller calls, and stops at the first fit.
        for (int i = 0; i < 2; i++) {
            for (int j = 0; j < 4; j++) {
                for (int x = waterfallPiece.MinX();
                     x <= waterfallPiece.MaxX();
                     x++) {
                    for (int y = waterfallPiece.MinY();
                         y <= waterfallPiece.MaxY();
                         y++) {
                        Coordinate topLeft =
                          new Coordinate(x, y);

                        if (IsAnimal() ? 
                            ForestFloorController.PlaceAnimalPiece(forestFloor, waterfallPiece, topLeft, true) : 
                            ForestFloorController.PlacePiece(forestFloor, waterfallPiece,
                             topLeft, true)) {
                            // Turn back to the orientation the caller had before returning.
                            PieceController.ResetOrientation(waterfallPiece);
                            if (waterfallPiece.Flipped != initialFlip) {
                                PieceController.Flip(waterfallPiece);
                            }

                            while (waterfallPiece.Orientation != initialOrientation) {
                                PieceController.TurnClockwise(waterfallPiece);
                            }

                            return true;
                        }
                    }
                }

                // Rotate
                PieceController.TurnClockwise(waterfallPiece);
            }

            // Flip
            PieceController.Flip(waterfallPiece);
        }

        PieceController.ResetOrientation(waterfallPiece);
        if (waterfallPiece.Flipped != initialFlip) {
            PieceController.Flip(waterfallPiece);
        }
        while (waterfallPiece.Orientation != initialOrientation) {
            PieceController.TurnClockwise(waterfallPiece);
        }

        return false;
    }

    /// <summary>
    /// Gets the bounds of the tile in world-space
    /// To enable touch interaction in unity UI it is necessary to supply the bounds
    /// used by the virtual cursors, to enable touch interaction
    /// </summary>
    public Vector3[] GetBounds() {
        Vector3[] bounds = new Vector3[4];
        (miniature ? TileIcon : TileImage).rectTransform.GetWorldCorners(bounds);
        return bounds;
    }

    public bool IsPlaceable() {
        return placeable;
    }

    public bool IsPlaced() {
        return placed;
    }

    public void SetPlaced(bool placed = true) {
        this.placed = placed;
    }

    public bool IsMiniature() {
        return miniature;
    }

    /// <summary>
    /// Sets if the tile is miniature and therefore is displayed and rotated in a 
    /// different way
    /// </summary>
    /// <param name="miniature">True if the tile is miniature and false if not</param>
    public void SetMiniature(bool miniature) {
        this.miniature = miniature;
        if (!TileImage || !TileIcon) return;
        TileImage.gameObject.SetActive(!miniature);
        TileIcon.gameObject.SetActive(miniature);

        if (miniature) {
            SetToMiniatureRotation();
        }
    }

    /// <summary>
    /// Returns if this tile is a ghost tile (Is used in the tutorial)
    /// </summary>
    public bool IsGhost() {
        return ghost;
    }

    /// <summary>
    /// Sets this tile to a ghost tile, this tile cannot be interacted by the user
    /// </summary>
    public void SetGhost(bool ghost) {
        this.ghost = ghost;

        SetMiniature(false);
        TileImage.color = Color.white;
        TileImage.material = MaterialHolder.Instance.GetGhost();
    }

    /// <summary>
    /// Sets the miniature tile in the trade view to its correct rotation
    /// </summary>
    public void SetToMiniatureRotation() {
        if (!TileIcon) return;
        // Reverses the icon's own rotation, so the icon keeps its orientation whatever the icon
        // rotation is.
        transform.localRotation = Quaternion.Inverse(TileIcon.transform.localRotation);
    }

    public bool IsAnimal() {
        return TileIndex >= (int)AnimalType.Bird3 && TileIndex <= (int)AnimalType.Badger4;
    }

    public bool IsSquirrel() {
        return TileIndex == (int)AnimalType.Squirrel1;
    }
}
