/*
 * Drives the controls for the tile being placed: rotate, flip, confirm and return to its
 * container. Each orientation change is applied to the model piece through PieceController and
 * then animated on the TileGO, and when that animation's promise finishes, UpdateCanConfirm
 * re-tests placement at CurrentCoordinate. SetCanConfirm turns the result into confirm-button
 * interactability and blink colour. TileDragHandler sets CurrentTile and CurrentCoordinate while
 * dragging; Confirm then sends the matching place request and despawns the container, while
 * PlaceBack animates the tile home. Enter and Exit slide the right or bottom button panel in and
 * out.
 */
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using Promises;

using System;
using UnityEngine;

using UnityEngine.UI;

public class TileControlManager : zfMonoBehaviourSingleton<TileControlManager>
{
    /// <summary>
    /// Tile currently under control; the orientation methods and SetCanConfirm dereference it, so
    /// they need it set, while UpdateCanConfirm treats null as nothing to control and hides the
    /// panels.
    /// </summary>
    public TileGO CurrentTile;
    /// <summary>
    /// Board cell the tile sits on, written by TileDragHandler while the tile is dragged over the
    /// board.
    /// </summary>
    public Coordinate CurrentCoordinate;
    /// <summary>
    /// Result of the last placement test; Confirm does nothing while it is false.
    /// </summary>
    public bool CanConfirm;

    public Transform RightButtons;
    public Transform BottomButtons;
    /// <summary>
    /// Shown or hidden together by SetOrientationControls; the drag handler hides them for
    /// squirrels.
    /// </summary>
    public Button[] OrientationButtons;
    public Button[] TurnLeftButtons;
    public Button[] TurnRightButtons;
    public Button[] FlipButtons;
    public Button[] ConfirmButtons;

    TileGO tempTile;

    /// <summary>
    /// Its width to height ratio picks which button panel Enter shows.
    /// </summary>
    public RectTransform AspectRatioReference;

    /// <summary>
    /// Squirrels can't be turned, so the call is ignored for them; the model piece turns at once,
    /// but placement is re-tested only after the turn animation resolves.
    /// </summary>
    public void Left()
    {
        if (CurrentTile.IsSquirrel())
        {
            return;
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("TurnLeaves");
        Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        PieceController.TurnCounterClockwise(game.GetAllPieces()[CurrentTile.TileIndex]);
        CurrentTile.TurnCounterClockwise().Done(() => UpdateCanConfirm());
        // Turning counts as activity, restarting the squirrel timer, and is reported to the
        // tutorial.
        zfMonoBehaviourSingleton<VisitorsManager>.Instance.ResetSquirrelTimer();
        zfMonoBehaviourSingleton<TutorialHelper>.Instance.EventTriggered(TutorialHelper.EventType.RotateTile);
    }

    public void Right()
    {
        if (CurrentTile.IsSquirrel())
        {
            return;
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("TurnLeaves");
        Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        PieceController.TurnClockwise(game.GetAllPieces()[CurrentTile.TileIndex]);
        CurrentTile.TurnClockwise().Done(() => UpdateCanConfirm());
        zfMonoBehaviourSingleton<VisitorsManager>.Instance.ResetSquirrelTimer();
        zfMonoBehaviourSingleton<TutorialHelper>.Instance.EventTriggered(TutorialHelper.EventType.RotateTile);
    }

    /// <summary>
    /// Same sequence as Left and Right, with the flip sound and the FlipTile tutorial event.
    /// </summary>
    public void Flip()
    {
        if (CurrentTile.IsSquirrel())
        {
            return;
        }
        MonoBehaviourSingleton<SoundManager>.Instance.Play("FlipLeaves");
        Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        PieceController.Flip(game.GetAllPieces()[CurrentTile.TileIndex]);
        CurrentTile.Flip().Done(() => UpdateCanConfirm());
        zfMonoBehaviourSingleton<VisitorsManager>.Instance.ResetSquirrelTimer();
        zfMonoBehaviourSingleton<TutorialHelper>.Instance.EventTriggered(TutorialHelper.EventType.FlipTile);
    }

    /// <summary>
    /// Tests placement of the current piece at CurrentCoordinate on the forest floor of the first
    /// player awaiting input, using PlaceAnimalPiece for animals and PlacePiece otherwise, both
    /// with true as last argument; the boolean result goes to SetCanConfirm.
    /// </summary>
    public void UpdateCanConfirm()
    {
        if (CurrentTile == null)
        {
            Exit();
            return;
        }

        Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
        if (CurrentTile.IsAnimal())
        {
            SetCanConfirm(ForestFloorController.PlaceAnimalPiece(game.AllForestFloors[game.Players[game.AwaitingInputFromPlayers[0]].BoardId], game.GetAllPieces()[CurrentTile.TileIndex], CurrentCoordinate, true));
        }
        else
        {
            SetCanConfirm(ForestFloorController.PlacePiece(game.AllForestFloors[game.Players[game.AwaitingInputFromPlayers[0]].BoardId], game.GetAllPieces()[CurrentTile.TileIndex], CurrentCoordinate, true));
        }
    }

    /// <summary>
    /// Confirm buttons are usable only when the placement test passed and the tutorial also allows
    /// confirming; a failed test switches the blink to Error so the player sees why.
    /// </summary>
    public void SetCanConfirm(bool canConfirm)
    {
        CanConfirm = canConfirm;
        foreach (var b in ConfirmButtons)
        {
            b.interactable = CanConfirm&& zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsConfirmAllowed();
        }
        CurrentTile.BlinkEffect.SetBlinkMode(CanConfirm ? BlinkEffect.BlinkMode.Normal : BlinkEffect.BlinkMode.Error);
    }

    /// <summary>
    /// Disables dragging and blinking, sends one request to MessageManager chosen by tile kind,
    /// then despawns the container and clears the control state.
    /// </summary>
    public void Confirm()
    {
        if (!CanConfirm)
        {
            return;
        }

        Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        zfMonoBehaviourSingleton<TutorialHelper>.Instance.EventTriggered(TutorialHelper.EventType.Confirm);
        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.AllowDragging(false);
        zfMonoBehaviourSingleton<VisitorsManager>.Instance.ResetSquirrelTimer();
        tempTile = CurrentTile;
        CurrentTile.BlinkEffect.Blink(false);
        CurrentTile.DragHandler.SetDragable(false);
        MonoBehaviourSingleton<SoundManager>.Instance.Play("ClickAccept");

        // Tested before IsAnimal, so this branch wins for the squirrel; the last argument is true
        // when the squirrel's container is not the main squirrel supply spawn container.
        if (CurrentTile.TileIndex == (int)AnimalType.Squirrel1)
        {
            zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlaceSquirrel(game.AwaitingInputFromPlayers[0], CurrentCoordinate, CurrentTile.container != zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SquirrelSupplyManager.MainSupplySpawnContainer.transform);
        }
        else if (CurrentTile.IsAnimal())
        {
            zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlaceAnimal(game.AwaitingInputFromPlayers[0], CurrentTile.TileIndex, CurrentTile.Orientation, CurrentTile.Flipped, CurrentCoordinate);
        }
        else
        {
            // Finds which player's path shelf holds the tile's container, Guid.Empty meaning none;
            // the loop has no break, so with several matches the last one would win.
            Guid fromPlayer = Guid.Empty;
            foreach (var pInfo in zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos)
            {
                foreach (var shelf in pInfo.playerPaths)
                {
                    if (CurrentTile.container.parent == shelf.Content)
                    {
                        fromPlayer = pInfo.PlayerId;
                    }
                }
            }
            // The slot sent is the container's sibling index only for a tile taken from a player,
            // otherwise 0. Example: a container that is the third child of a player's shelf sends
            // 2.
            zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(game.AwaitingInputFromPlayers[0], CurrentTile.TileIndex, fromPlayer == Guid.Empty ? 0 : CurrentTile.container.GetSiblingIndex(), CurrentTile.Orientation, CurrentTile.Flipped, CurrentCoordinate, fromPlayer);
        }

        zfMonoBehaviourSingleton<EndTurnButton>.Instance.SetAnimationActive(true);
        // Containers whose TileContainer has despawnReturnees set are kept; containers with no
        // TileContainer are despawned.
        if (CurrentTile.container.GetComponent<TileContainer>() == null || !CurrentTile.container.GetComponent<TileContainer>().despawnReturnees)
        {
            TrashMan.despawn(CurrentTile.container.gameObject);
        }
        CanConfirm = false;
        CurrentTile = null;
        Exit();
    }

    /// <summary>
    /// Animates the current tile back into its container and returns a promise resolved on arrival,
    /// or at once when there is no current tile; orientation is reset in both view and model first.
    /// </summary>
    public Promise PlaceBack()
    {
        var def = new Deferred();

        var tile = CurrentTile;
        CanConfirm = false;

        if (tile == null)
        {
            def.Resolve();
            return def.Promise();
        }

        zfMonoBehaviourSingleton<EndTurnButton>.Instance.SetAnimationActive(true);
        tile.DragHandler.SetDragable(false);
        tile.ResetOrientation();

        if (tile.GetComponent<TileDragHandler>() != null)
        {
            tile.GetComponent<TileDragHandler>().DragState = DragState.Waiting;
        }

        Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        PieceController.ResetOrientation(game.GetAllPieces()[tile.TileIndex]);

        tile.BlinkEffect.Blink(false);

        // Target size per tile cell: 20 by default, 25 in the local player's path, 22.5 under
        // AnimalsManager content, and a fixed 20 by 20 for the squirrel, later checks overriding
        // earlier ones. Example: size (2,1) in the player path gives (50,25).
        var originalSize = tile.GetComponent<RectTransform>().sizeDelta;
        var scaledSize = tile.size * 20;

        if (tile.container.parent == zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerPath.Content)
        {
            scaledSize = tile.size * 25;
        }
        if (tile.container.parent.parent.parent == zfMonoBehaviourSingleton<AnimalsManager>.Instance.Content)
        {
            scaledSize = tile.size * 22.5f;
        }

        if (tile.TileIndex == (int)AnimalType.Squirrel1)
        {
            scaledSize = new Vector2(20, 20);
        }
        var originalPos = tile.transform.position;

        // The tile is sized and rotated as it will end up and added to the container without
        // animation, to read its local position, rotation and the container's full size; the
        // container is then collapsed to zero so it can grow back.
        tile.GetComponent<RectTransform>().sizeDelta = scaledSize;
        var originalRotation = tile.transform.rotation;
        var originalIconRotation = Quaternion.identity;

        if (tile.TileIcon)
        {
            originalIconRotation = tile.TileIcon.transform.localRotation;
        }
        tile.transform.localRotation = originalIconRotation;

        Transform container = tile.container;
        container.GetComponent<TileContainer>().Add(tile, false);
        Vector3 positionInContainer = tile.transform.localPosition;

        var contentSize = (Vector3)container.GetComponent<RectTransform>().sizeDelta;

        Quaternion correctedContentRotation = Quaternion.Euler(-tile.transform.localRotation.eulerAngles);

        container.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        tile.transform.position = originalPos;
        // Scaling by originalSize over scaledSize at the old position and rotation keeps the tile
        // looking unchanged on the animation plane. Example: 100 wide now and 50 wide target gives
        // x scale 2, tweened to 1.
        tile.transform.localScale = new Vector3(originalSize.x / scaledSize.x, originalSize.y / scaledSize.y, 1);
        tile.transform.SetParent(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.AnimationPlane);
        tile.transform.localRotation = originalRotation;

        // The container grows from zero back to its measured size, rebuilding its parent layout
        // each frame so neighbours shift; at the end the tile is added for real, with the
        // container scale briefly set to one and then restored.
        Go.to(container.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,
               new GoTweenConfig()
                   .vector2Prop("sizeDelta", contentSize)
                   .onUpdate(t1 =>
                   {
                       UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(container.transform.parent.gameObject.GetComponent<RectTransform>());
                   })
                   .onComplete(t2 =>
                   {
                       var sizeBkp = container.localScale;
                       container.localScale = Vector3.one;
                       container.GetComponent<TileContainer>().Add(tile);
                       container.localScale = sizeBkp;
                       tile.UpdateState(game);
                   })
               );

        // Tiles headed to an inactive container, and squirrels, fade their blink image to clear in
        // half the duration; it is set back to white when the move ends.
        if (!container.gameObject.activeInHierarchy || tile.IsSquirrel())
        {
            tile.BlinkEffect.Break();
            Go.to(tile.BlinkEffect.transform.GetComponent<Image>(), zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration / 2, new GoTweenConfig().colorProp("color", Color.clear));
        }

        // The container moves while the layout rebuilds, so the end position is recomputed each
        // frame from its current position plus the measured offset.
        var positionTweenProperty = new PositionTweenProperty(container.transform.position + positionInContainer, false, false);
        positionTweenProperty.setEaseType(GoEaseType.Linear);

        GoTweenConfig goTweenConfig = new GoTweenConfig();
        goTweenConfig.addTweenProperty(positionTweenProperty);

        GoTween goTween = Go.to(tile.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,
                goTweenConfig
                    .scale(Vector3.one)
                    .rotation(correctedContentRotation)
                    .onUpdate(t2 =>
                    {
                        positionTweenProperty.resetWithNewEndValue(container.position + positionInContainer);
                    })
                    .onComplete(t3 =>
                    {
                        tile.BlinkEffect.transform.GetComponent<Image>().color = Color.white;
                        tile.UpdateState(game);
                        // CurrentTile is already cleared below before the tween ends; this clears
                        // it again only if the same tile became current during the flight.
                        if (CurrentTile == tile)
                        {
                            CurrentTile = null;
                            UpdateCanConfirm();
                        }
                        def.Resolve();
                    })
                );

        // Cleared at once, so the following UpdateCanConfirm hides the control panels straight
        // away.
        CurrentTile = null;

        UpdateCanConfirm();

        return def.Promise();
    }

    public void SetOrientationControls(bool show)
    {
        foreach (var b in OrientationButtons)
        {
            b.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Wide screens use the right panel and others the bottom one. Example: 1920 by 1080 gives
    /// about 1.78, so right; 1024 by 768 gives about 1.33, so bottom.
    /// </summary>
    public void Enter()
    {
        if (AspectRatioReference.rect.width / AspectRatioReference.rect.height > 1.5f)
        {
            RightButtons.gameObject.GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        else
        {
            BottomButtons.gameObject.GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
    }

    /// <summary>
    /// Both panels are sent out, since either one may be showing.
    /// </summary>
    public void Exit()
    {
        RightButtons.gameObject.GetComponent<zfUGUITweener>().StartTransition("Exit");
        BottomButtons.gameObject.GetComponent<zfUGUITweener>().StartTransition("Exit");
    }

    /// <summary>
    /// Running transitions are cancelled first, then both panels jump to the Exit state without
    /// animating.
    /// </summary>
    public void ExitInstant()
    {
        RightButtons.gameObject.GetComponent<zfUGUITweener>().CancelTransition();
        BottomButtons.gameObject.GetComponent<zfUGUITweener>().CancelTransition();
        RightButtons.gameObject.GetComponent<zfUGUITweener>().GoToTransition("Exit");
        BottomButtons.gameObject.GetComponent<zfUGUITweener>().GoToTransition("Exit");
    }
}
