/*
 * Lets a tile be dragged from its container onto the board and either left there for confirmation
 * or sent back. A drag moves from Waiting to TriggerDist on begin and to Dragging once the pointer
 * travels far enough along an allowed axis. The static DraggedObject lets only one handler drag at
 * a time, and events a handler does not take are forwarded to the enclosing ScrollRect so lists
 * still scroll. While dragging, the tile snaps to the 9 by 8 board grid and feeds
 * TileControlManager's CurrentTile, CurrentCoordinate and placement test. On release, a drop on
 * the local player's board keeps the tile floating; any other drop calls PlaceBack.
 */
using System;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Axis whose movement may turn a press into a drag; with None a drag never starts.
/// </summary>
public enum DragTriggerDir
{
    Vertical = 0,
    Horizontal = 1,
    Both = 2,
    None = 3
}

public class TileDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Pointer screen position at drag begin, the origin for the trigger distance.
    /// </summary>
    Vector3 startMousePosition;

    [HideInInspector] public DragState DragState;
    /// <summary>
    /// Shared by all handlers: the one handler holding the drag, or null.
    /// </summary>
    public static TileDragHandler DraggedObject;
    /// <summary>
    /// Whether the last dragging update found the pointer over the board; OnEndDrag reads it.
    /// </summary>
    bool onBoard;

    public bool dragable;
    public bool CloneOnDrag;
    public DragTriggerDir DragTriggerDir = DragTriggerDir.None;
    /// <summary>
    /// Global switch, checked together with dragable when a drag begins.
    /// </summary>
    public static bool DraggingAllowed = false;
    /// <summary>
    /// Lift in board space, converted through the board transform each frame so the tile sits above
    /// the finger at any board scale.
    /// </summary>
    Vector3 touchOffset = new Vector3(0, 60, 0);

    /// <summary>
    /// A tile that may not be dragged passes the gesture to its ScrollRect; otherwise it claims
    /// DraggedObject unless another handler is mid-drag or drag and drop is blocked.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!dragable || !DraggingAllowed)
        {
            if (gameObject.GetComponentInParent<ScrollRect>())
            {
                gameObject.GetComponentInParent<ScrollRect>().SendMessage("OnBeginDrag", eventData);
            }
            return;
        }

        if (DraggedObject != null && DraggedObject.DragState != DragState.Waiting)
        {
            return;
        }
        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.BlockDragDrop)
        {
            return;
        }

        startMousePosition = Input.mousePosition;
        DragState = DragState.TriggerDist;
        DraggedObject = this;

        if (DragTriggerDir == DragTriggerDir.None)
        {
            return;
        }

        onBoard = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (DraggedObject != this)
        {
            if (gameObject.GetComponentInParent<ScrollRect>())
            {
                gameObject.GetComponentInParent<ScrollRect>().SendMessage("OnDrag", eventData);
            }
            return;
        }

        // Horizontal distance is checked first, and once it reaches the threshold the vertical
        // test is skipped. Example: threshold 20, movement (25,40) and Vertical gives no drag yet.
        if (DragState == DragState.TriggerDist)
        {
            Vector3 dif = Input.mousePosition - startMousePosition;

            if (Math.Abs(dif.x) >= zfMonoBehaviourSingleton<ParameterHolder>.Instance.DragTriggerDist)
            {
                if (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Horizontal)
                {
                    StartDragging();
                    DragState = DragState.Dragging;
                }
            }
            else if (Math.Abs(dif.y) >= zfMonoBehaviourSingleton<ParameterHolder>.Instance.DragTriggerDist)
            {
                if (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Vertical)
                {
                    StartDragging();
                    DragState = DragState.Dragging;
                }
            }
        }
        else if (DragState == DragState.Dragging)
        {
            Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
            // With a camera-space canvas the pointer is projected to world space at the canvas
            // plane distance; otherwise screen coordinates are used as they are.
            var canvas = zfMonoBehaviourSingleton<zfTransitionQueueManager>.@_.GetComponent<Canvas>();
            Vector3 pos = Input.mousePosition;
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                var vec = Input.mousePosition;
                vec.z = canvas.planeDistance;
                pos = Camera.main.ScreenToWorldPoint(vec);
            }
            

            pos += MainGameScreenManager.Instance.Board.transform.TransformVector(touchOffset);
            Vector3[] worldCorners = new Vector3[4];
            MainGameScreenManager.Instance.Board.GetComponent<RectTransform>().GetWorldCorners(worldCorners);
            // Board rectangle spans its bottom-left to top-right world corners and is split into 9
            // columns and 8 rows.
            Rect layerRect = new Rect(worldCorners[0], worldCorners[2] - worldCorners[0]);
            Vector2 size = new Vector2(layerRect.width / 9, layerRect.height / 8);
            TileControlManager.Instance.CurrentTile = DraggedObject.GetComponentInParent<TileGO>();
            onBoard = layerRect.Contains(pos);
            if (onBoard)
            {
                // Cell indices come from truncating the offset from the bottom-left corner, and
                // the tile's parent is centred in that cell. Example: a board from x 0 to 900 has
                // cells 100 wide, so pointer x 250 gives column 2, centred at 250.
                Coordinate boardCoordinate = new Coordinate((int)((pos.x - layerRect.x) / size.x), (int)((pos.y - layerRect.y) / size.y));
                transform.parent.position = new Vector3(layerRect.x + size.x / 2 + boardCoordinate.X * size.x, layerRect.y + size.y / 2 + boardCoordinate.Y * size.y, 0);

                TileControlManager.Instance.CurrentCoordinate = boardCoordinate;
                TileControlManager.Instance.UpdateCanConfirm();
            }
            else
            {
                // Off the board the tile follows the pointer and confirming is disabled, with the
                // Normal blink rather than Error.
                transform.parent.position = pos;
                GetComponentInParent<TileGO>().BlinkEffect.SetBlinkMode(BlinkEffect.BlinkMode.Normal);
                TileControlManager.Instance.SetCanConfirm(false);
            }
        }
    }

    /// <summary>
    /// Lifts the tile onto the drag plane and sizes it to board cells; only the current
    /// DraggedObject may do this.
    /// </summary>
    public void StartDragging()
    {
        if (DraggedObject != this)
        {
            return;
        }

        var tile = GetComponentInParent<TileGO>();

        // The spawned copy stays in place and keeps cloning, while this tile stops, so the supply
        // still shows a tile; the container's Tile reference moves to the copy.
        if (CloneOnDrag)
        {
            TileGO newTile = TrashMan.spawn(tile.gameObject, tile.transform.position, tile.transform.rotation).GetComponent<TileGO>();
            // A reused copy may be one that flew to a board as another player's squirrel (placed,
            // cloning no more); in the supply it takes this tile's state.
            newTile.CopyState(tile);
            newTile.DragHandler.CloneOnDrag = true;
            newTile.transform.SetParent(tile.transform.parent);
            newTile.transform.SetSiblingIndex(tile.transform.GetSiblingIndex());
            newTile.transform.localScale = Vector3.one;
            newTile.name = tile.name;
            if (tile.container != null && tile.container.GetComponent<TileContainer>().Tile == tile)
            {
                tile.container.GetComponent<TileContainer>().Tile = newTile;
            }
            CloneOnDrag = false;
            transform.localScale = Vector3.one;
        }

        TileControlManager.Instance.SetOrientationControls(!DraggedObject.GetComponentInParent<TileGO>().IsSquirrel());

        Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        // A previously controlled tile is sent back first.
        if (TileControlManager.Instance.CurrentTile != DraggedObject.GetComponentInParent<TileGO>())
        {
            TileControlManager.Instance.PlaceBack();
        }

        TileControlManager.Instance.Enter();

        MonoBehaviourSingleton<SoundManager>.Instance.Play("GrabNewTiles");
        DraggedObject.SetDragable(false);

        MainGameScreenManager.Instance.SetFocusPlayer(MainGameScreenManager.Instance.PlayerInfos[0].PlayerId);
        tile.BlinkEffect.SetBlinkMode(BlinkEffect.BlinkMode.Normal);
        tile.BlinkEffect.Blink(true);

        // For tile index 68 the blink image is shown and its sprite is picked from hashes of the
        // game id and awaiting player id and the piece count on that player's floor.
        if (tile.TileIndex == 68)
        {
            tile.BlinkEffect.transform.GetComponent<Image>().enabled = true;

            tile.transform.GetComponentInChildren<SpriteRandomizer>()
                .SetSprite(game.Id.GetHashCode(), game.AwaitingInputFromPlayers[0].GetHashCode(),
                    game.AllForestFloors[game.Players[game.AwaitingInputFromPlayers[0]].BoardId].PieceTuples.Count);
        }


        // While still inside its container, the container shrinks to zero with its parent layout
        // rebuilt each frame, and the parent turns upright in half the time.
        if (tile.transform.parent == tile.container)
        {
            Transform container = tile.transform.parent;
            Go.to(container.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,
                new GoTweenConfig()
                .vector2Prop("sizeDelta", Vector2.zero)
                .onUpdate(t1 =>
                {
                    UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(container.transform.parent.gameObject.GetComponent<RectTransform>());
                }));
            Go.to(DraggedObject.transform.parent, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration / 2, new GoTweenConfig().rotation(Vector3.zero));
        }

        // Taking a tile from the common path gives that path's first child a punch scale.
        if (tile.container != null && tile.container.IsChildOf(zfMonoBehaviourSingleton<CommonPathManager>.Instance.Content) && tile.transform.parent == tile.container)
        {
            Go.to(zfMonoBehaviourSingleton<CommonPathManager>.Instance.Content.transform.GetChild(0),
                zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,
                new GoTweenConfig().setEaseType(GoEaseType.Punch).scale(0.5f));
        }

        DraggedObject.transform.parent.SetParent(MainGameScreenManager.Instance.DragPlane);
        tile.GetComponent<RectTransform>().pivot = tile.pivot;
        tile.transform.localScale = Vector3.one;
        // Drag size in board cells: TilesContent size divided into 9 by 8, times the tile's size.
        // Example: 900 by 800 content and size (2,1) give 200 by 100.
        Vector2 cellSize = MainGameScreenManager.Instance.Board.TilesContent.GetComponent<RectTransform>().rect.size;
        tile.GetComponent<RectTransform>().sizeDelta = new Vector2(tile.size.x * cellSize.x / 9, tile.size.y * cellSize.y / 8);
    }

    /// <summary>
    /// A press that never passed the trigger distance just frees DraggedObject; a drop on the board
    /// of the local player (PlayerInfos[0]) keeps the tile floating and draggable for adjusting and
    /// confirming; anything else returns it with PlaceBack.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (DraggedObject != this)
        {
            if (gameObject.GetComponentInParent<ScrollRect>())
            {
                gameObject.GetComponentInParent<ScrollRect>().SendMessage("OnEndDrag", eventData);
            }
            DragState = DragState.Waiting;
            return;
        }

        if (DragTriggerDir == DragTriggerDir.None)
        {
			DragState = DragState.Waiting;
            return;
        }

        if (DragState == DragState.TriggerDist)
        {
            DraggedObject = null;
            DragState = DragState.Waiting;
            return;
        }

        Game game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        // Shared cleanup: refreshes the tile state except for squirrels, and frees the drag slot.
        Action resetDragging = () =>
        {
            if (!GetComponentInParent<TileGO>().IsSquirrel())
            {
                GetComponentInParent<TileGO>().UpdateState(game);
            }
            DraggedObject = null;
            DragState = DragState.Waiting;
        };

        TileControlManager.Instance.CurrentTile = DraggedObject.GetComponentInParent<TileGO>();
        // Waiting here means the state was reset during the drag, as PlaceBack does; the tile is
        // simply made draggable again.
        if (DragState == DragState.Waiting)
        {
            DraggedObject.SetDragable(true);
            resetDragging();
        }
        else
        {
            // The board shown must also belong to the local player, not another player.
            if (onBoard && MainGameScreenManager.Instance.Board.PlayerId == MainGameScreenManager.Instance.PlayerInfos[0].PlayerId)
            {
                DraggedObject.SetDragable(true);

                DraggedObject.transform.parent.SetParent(MainGameScreenManager.Instance.FloatingBoardPlane);

                zfMonoBehaviourSingleton<EndTurnButton>.Instance.SetAnimationActive(false);
                zfMonoBehaviourSingleton<TutorialHelper>.Instance.EventTriggered(TutorialHelper.EventType.DropTile);
                resetDragging();
            }
            else
            {
                DraggedObject.SetDragable(false);
                var dr = this;
                // DraggedObject is freed at once so another drag can begin; this handler's state
                // is set to Waiting again and its tile refreshed once the return animation
                // resolves.
                zfMonoBehaviourSingleton<TileControlManager>.Instance.PlaceBack().Done(() =>
                {
                    if (!dr.GetComponentInParent<TileGO>().IsSquirrel())
                    {
                        dr.GetComponentInParent<TileGO>().UpdateState(game);
                    }
                    dr.DragState = DragState.Waiting;
                });

                zfMonoBehaviourSingleton<TileControlManager>.Instance.UpdateCanConfirm();
                if (!GetComponentInParent<TileGO>().IsSquirrel())
                {
                    GetComponentInParent<TileGO>().UpdateState(game);
                }
                DraggedObject = null;
                DragState = DragState.Waiting;
            }

        }
    }

    public void SetDragable(bool dragable)
    {
        this.dragable = dragable;
    }

    /// <summary>
    /// Any press or release counts as activity and restarts the squirrel timer.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        zfMonoBehaviourSingleton<VisitorsManager>.Instance.ResetSquirrelTimer();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        zfMonoBehaviourSingleton<VisitorsManager>.Instance.ResetSquirrelTimer();
    }
}
