/*
 * Runs a treasure token's pointer and drag events. A drag only starts once the pointer moves past
 * a trigger distance along an allowed axis. Until then, and for gestures this token does not own,
 * events go to an enclosing ScrollRect. While dragging, the token's parent follows the pointer and
 * a drop target is worked out from the board, bag and counter rects; a nut token also drives a
 * linked tile drag handler. On end drag the target picks the outcome, such as replacing a nut
 * tile, requesting a bag refill, or offering or rejecting a trade, and then the token returns to
 * its counter slot. The static DraggedObject marks which token owns the current gesture, through
 * OnBeginDrag, OnDrag and OnEndDrag.
 */
using System;
using garvoVo.Logic.INS.Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/**
 * Class (invisibly) dragging by a distance, so the GUIDragables come to life while draging.
 */
public class TreasureDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Treasure kind of this token. It indexes ForbiddenOverlays, the counter Tokens and the
    /// player's Treasures counts, and offsets the tutorial drag event.
    /// </summary>
    public TreasureType Type;

    /// <summary>
    /// Screen position at begin drag. OnDrag subtracts it from the current pointer to measure the
    /// trigger distance.
    /// </summary>
    private Vector3 startMousePosition;

    /// <summary>
    /// Moves from Waiting to TriggerDist in OnBeginDrag, then to Dragging once the threshold is
    /// passed; OnEndDrag sets it back to Waiting.
    /// </summary>
    [HideInInspector]
    public DragState DragState;
    /// <summary>
    /// Shared by all tokens: the one that owns the current gesture, or null. Set in OnBeginDrag,
    /// cleared by putTokenBack or when the threshold was never reached.
    /// </summary>
    public static TreasureDragHandler DraggedObject;

    /// <summary>
    /// Axes along which passing the trigger distance starts the drag. With None, OnDrag never
    /// leaves TriggerDist.
    /// </summary>
    public DragTriggerDir DragTriggerDir = DragTriggerDir.None;

    /// <summary>
    /// Drop target found by the last OnDrag event, acted on in OnEndDrag.
    /// </summary>
    private Target target = Target.None;

    /// <summary>
    /// Cleared when dragging starts and set again by putTokenBack. Together with DraggingAllowed it
    /// gates OnBeginDrag.
    /// </summary>
    public bool dragable;
    /// <summary>
    /// Tile handler that follows a nut token once the token enters the board. After each nut drop
    /// it is replaced by a newly spawned supply tile.
    /// </summary>
    public TileDragHandler squirrelDragHandler;

    /// <summary>
    /// True when this drag also marks the feather as forbidden by showing and pulsing its overlay.
    /// </summary>
    private bool disablesFeather;
    private GoTween disablesFeatherTween;

    /// <summary>
    /// Kept so the linked tile handler can be started mid-drag with the original begin event.
    /// </summary>
    private PointerEventData OnBeginDragEventData;

    /// <summary>
    /// Values from Berry on are consecutive, so counter index t maps to Berry + t and target -
    /// Berry maps back. For example, t = 2 gives Mushroom.
    /// </summary>
    public enum Target
    {
        None,
        Board,
        Bag,
        Berry,
        Nut,
        Mushroom,
        Feather
    }

    public static bool DraggingAllowed = false;

    /// <summary>
    /// Local offset of 60 units up. TransformVector scales it by the board transform so the token
    /// sits above the pointer.
    /// </summary>
    private Vector3 touchOffset = new Vector3(0, 60, 0);

    public void OnBeginDrag(PointerEventData eventData)
    {
        // When this token may not drag, the event goes to an enclosing ScrollRect so the list can
        // still scroll.
        if (!dragable || !DraggingAllowed)
        {
            if (gameObject.GetComponentInParent<ScrollRect>())
            {
                gameObject.GetComponentInParent<ScrollRect>().SendMessage("OnBeginDrag", eventData);
            }
            return;
        }
        // Another token that is already past Waiting keeps the gesture.
        if (DraggedObject!=null && DraggedObject.DragState != DragState.Waiting)
            return;
        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.BlockDragDrop)
        {
            return;
        }
        OnBeginDragEventData = eventData;
        var g = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
        startMousePosition = Input.mousePosition;
        // TriggerDist means the gesture is owned but nothing moves yet.
        DragState = DragState.TriggerDist;

        DraggedObject = this;

        if (DragTriggerDir == DragTriggerDir.None)
            return;

        target = Target.None;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Events for a gesture this token does not own go to the scroll rect.
        if (DraggedObject!=this)
        {
            //Foreign stuff, forward touchdevice to scrollrect
            if (gameObject.GetComponentInParent<ScrollRect>())
            {
                gameObject.GetComponentInParent<ScrollRect>().SendMessage("OnDrag", eventData);
            }
            return;
        }

        //Check drag triggers
        if (DragState == DragState.TriggerDist)
        {
            var mp = Input.mousePosition;
            var diff = mp - startMousePosition;
            // The horizontal check comes first. With threshold 20 and diff (25, 30) under Vertical
            // only, the first branch matches but does not start, and the vertical branch is
            // skipped for this event.
            if (Math.Abs(diff.x) >= zfMonoBehaviourSingleton<ParameterHolder>.Instance.DragTriggerDist)
            {
                if (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Horizontal)
                {
                    StartDragging();
                    DragState = DragState.Dragging;
                }
            }
            else if (Math.Abs(diff.y) >= zfMonoBehaviourSingleton<ParameterHolder>.Instance.DragTriggerDist)
            {
                if (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Vertical)
                {
                    StartDragging();
                    DragState = DragState.Dragging;
                }
            }
            // While waiting for the trigger distance, the token itself is not moved.
            return;
        }
        //Perform dragging
        if (DragState == DragState.Dragging)
        {
            var g = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

            Canvas canvas = zfMonoBehaviourSingleton<zfTransitionQueueManager>._.GetComponent<Canvas>();
            Vector3 touchPosition;

            // In ScreenSpaceCamera mode the screen point is projected through the main camera at
            // the canvas plane distance. Otherwise screen pixels serve directly as the position.
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                var p = Input.mousePosition;
                p.z = canvas.planeDistance;
                touchPosition = Camera.main.ScreenToWorldPoint(p);
            }
            else
            {
                touchPosition = Input.mousePosition;
            }

            touchPosition += zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.transform.TransformVector(touchOffset);

            // Recomputed on every event. Later checks overwrite earlier ones, so a counter token
            // hit wins over board or bag.
            target = Target.None;
            var corners = new Vector3[4];
            // Only while the nut is not forbidden: entering the board hides the token image, shows
            // the linked tile and starts its drag once. Leaving the board swaps the images back.
            if (Type == TreasureType.Nut)
            {
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.GetComponent<RectTransform>().GetWorldCorners(corners);
                // Rect from the bottom-left [0] and top-right [2] world corners; only x and y are
                // tested.
                Rect rect = new Rect(corners[0], corners[2] - corners[0]);
                if (rect.Contains(touchPosition))
                {
                    target = Target.Board;

                    if (!zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Nut].activeSelf)
                    {
                        transform.parent.GetComponentInChildren<Image>().enabled = false;
                        
                        if (squirrelDragHandler)
                        {
                            squirrelDragHandler.transform.parent.GetComponentInChildren<Image>().enabled = true;

                            if (squirrelDragHandler.DragState != DragState.Dragging)
                            {
                                // Starts the linked handler in the same order as this token's own
                                // path: begin with the saved event, StartDragging, then Dragging.
                                squirrelDragHandler.OnBeginDrag(OnBeginDragEventData);
                                squirrelDragHandler.StartDragging();
                                squirrelDragHandler.DragState = DragState.Dragging;
                            }
                        }
                    }
                }

                else if (!zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Nut].activeSelf)
                {
                    transform.parent.GetComponentInChildren<Image>().enabled = true;

                    if (squirrelDragHandler)
                    {
                        squirrelDragHandler.transform.parent.GetComponentInChildren<Image>().enabled = false;
                    }
                }
            }
            if (Type == TreasureType.Berry)
            {
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.GetComponent<RectTransform>().GetWorldCorners(corners);
                Rect rect = new Rect(corners[0], corners[2] - corners[0]);
                if (rect.Contains(touchPosition))
                {
                    target = Target.Bag;
                }
            }
            for (int t = 0; t < zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.Tokens.Length; ++t)
            {
                zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.Tokens[t].GetComponent<RectTransform>().GetWorldCorners(corners);
                Rect rect = new Rect(corners[0], corners[2] - corners[0]);
                if (rect.Contains(touchPosition))
                {
                    target = (Target)(t + (int)Target.Berry);
                }
            }



            // Moves the parent container, which holds the visible image, not this object.
            transform.parent.position = touchPosition;
            // Forwarded on each event so the linked tile follows the pointer too.
            if (squirrelDragHandler && !zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Nut].activeSelf)
                squirrelDragHandler.OnDrag(eventData);
        }
    }

    /// <summary>
    /// Called from OnDrag once the trigger distance is passed along an allowed axis.
    /// </summary>
    private void StartDragging ()
    {
        //Can be multitouch-input, so check again if drag is allowed
        if (DraggedObject != this)
            return;

        var g = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        // Tutorial event picked by offsetting DragBerry by the treasure index.
        zfMonoBehaviourSingleton<TutorialHelper>.Instance.EventTriggered(TutorialHelper.EventType.DragBerry + (int)Type);

        // Blocks a new drag of this token until putTokenBack re-enables it.
        DraggedObject.SetDragable(false);
        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.HideFullInfo();
        zfMonoBehaviourSingleton<VisitorsManager>.Instance.ResetSquirrelTimer(false);

        if (Type == TreasureType.Berry && !zfMonoBehaviourSingleton <TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Berry].activeSelf)
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.SetOpen(true);

        // Only Berry and Nut recompute the flag, and only when the feather overlay is still hidden
        // and g.Placed equals 1. Other types keep the previous value.
        if (Type == TreasureType.Berry || Type == TreasureType.Nut)
            disablesFeather = !zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Feather].activeSelf && g.Placed == 1;

        if (disablesFeather)
        {
            zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Feather].SetActive(true);
            // Pulses the overlay between its scale and 1.2 in an endless ping-pong (-1
            // iterations). OnEndDrag destroys the tween and resets the scale.
            disablesFeatherTween = Go.to(zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Feather].transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig()
                .setEaseType(GoEaseType.QuadInOut)
                .setIterations(-1, GoLoopType.PingPong)
                .scale(1.2f));
        }
        // Reparented under DragPlane for the drag; putTokenBack moves it back to its counter slot.
        DraggedObject.transform.parent.SetParent(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.DragPlane);
        DraggedObject.transform.parent.GetComponentInChildren<Image>().enabled = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Ends a gesture this token does not own by forwarding it and resetting its own state.
        if (DraggedObject != this)
        {
            //Foreign stuff, forward touchdevice to scrollrect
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
        
        // The threshold was never reached, so ownership is released without moving anything.
        if (DragState == DragState.TriggerDist)
        {
            DraggedObject = null;
            DragState = DragState.Waiting;
            return;
        }

        // Every later path ends here: the token goes back into its counter slot, centered and
        // hidden, becomes draggable again and releases ownership.
        Action putTokenBack = () =>
        {
		    transform.parent.SetParent(zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.Tokens[(int)Type]);

            transform.parent.localPosition = Vector3.zero;
            transform.parent.GetComponentInChildren<Image>().enabled = false;

            SetDragable(true);
            DraggedObject = null;
            DragState = DragState.Waiting;
        };

        if (DragState == DragState.Waiting)
        {
            putTokenBack();
            return;
        }

        // Closes the bag and stops any feather pulse before handling the target.
        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.SetOpen(false);

        if (disablesFeatherTween != null)
        {
            disablesFeatherTween.destroy();
            disablesFeatherTween = null;
            zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Feather].SetActive(false);
            zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Feather].transform.localScale = Vector3.one;
        }

        //Not over a target. --> spawn new token from nut supply as it has been dragged too early...
        if (target == Target.None)
        {
            // Kills the old tile's tweens on itself, its container and its blink image before
            // despawning it. A fresh tile is then set up in the nut supply container and becomes
            // the linked handler.
            if (Type == TreasureType.Nut)
            {
                squirrelDragHandler.OnEndDrag(eventData);
                var oldTile = squirrelDragHandler.GetComponentInParent<TileGO>();
                Go.killAllTweensWithTarget(oldTile.transform);
                Go.killAllTweensWithTarget(oldTile.container.transform);
                Go.killAllTweensWithTarget(oldTile.BlinkEffect.transform.GetComponent<Image>());
                TrashMan.despawn(oldTile.gameObject);

                var spawnContainer = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SquirrelSupplyManager.NutSupplySpawnContainer.transform;
                var newTile = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>._.GetTile(68), default(Vector3), default(Quaternion));
                newTile.GetComponent<TileGO>().container = spawnContainer;
                newTile.transform.SetParent(spawnContainer);
                newTile.transform.localPosition = Vector3.zero;
                newTile.transform.localScale = Vector3.one;
                newTile.transform.GetComponentInChildren<Image>().enabled = false;
                squirrelDragHandler = newTile.GetComponentInChildren<TileDragHandler>();
                squirrelDragHandler.SetDragable(true);
            }

            putTokenBack();
        }
        else if (target == Target.Board)
        {
            // The linked tile ends its own drag on the board and is not despawned. A new supply
            // tile replaces the link.
            if (!zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Nut].activeSelf)
            {
                squirrelDragHandler.OnEndDrag(eventData);

                var spawnContainer = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SquirrelSupplyManager.NutSupplySpawnContainer.transform;
                var newTile = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>._.GetTile(68), default(Vector3), default(Quaternion));
                newTile.GetComponent<TileGO>().container = spawnContainer;
                newTile.transform.SetParent(spawnContainer);
                newTile.transform.localPosition = Vector3.zero;
                newTile.transform.localScale = Vector3.one;
                newTile.transform.GetComponentInChildren<Image>().enabled = false;
                squirrelDragHandler = newTile.GetComponentInChildren<TileDragHandler>();
                squirrelDragHandler.SetDragable(true);
            }

            putTokenBack();
        }
        else if (target == Target.Bag)
        {
            // When berries are allowed, dragging is switched off and a refill is requested for the
            // first player. If the current tile sits inside the path content, it is placed back
            // first and the request runs in Done.
            if (!zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ForbiddenOverlays[(int)TreasureType.Berry].activeSelf)
            {
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.AllowDragging(false);

                if (zfMonoBehaviourSingleton<TileControlManager>.Instance.CurrentTile != null && zfMonoBehaviourSingleton<TileControlManager>.Instance.CurrentTile.container.IsChildOf(zfMonoBehaviourSingleton<CommonPathManager>.Instance.Content))
                {
                    zfMonoBehaviourSingleton<TileControlManager>.Instance.PlaceBack()
                        .Done(() => zfMonoBehaviourSingleton<MessageManager>.Instance.RequestRefillBag(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].PlayerId));
                }
                else
                {
                    zfMonoBehaviourSingleton<MessageManager>.Instance.RequestRefillBag(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].PlayerId);
                }
            }

            putTokenBack();
        }
        else
        {
            if (Type == TreasureType.Nut)
            {
                squirrelDragHandler.OnEndDrag(eventData);
                var oldTile = squirrelDragHandler.GetComponentInParent<TileGO>();
                Go.killAllTweensWithTarget(oldTile.transform);
                Go.killAllTweensWithTarget(oldTile.container.transform);
                Go.killAllTweensWithTarget(oldTile.BlinkEffect.transform.GetComponent<Image>());
                TrashMan.despawn(oldTile.gameObject);

                var spawnContainer = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SquirrelSupplyManager.NutSupplySpawnContainer.transform;
                var newTile = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>._.GetTile(68), default(Vector3), default(Quaternion));
                newTile.GetComponent<TileGO>().container = spawnContainer;
                newTile.transform.SetParent(spawnContainer);
                newTile.transform.localPosition = Vector3.zero;
                newTile.transform.localScale = Vector3.one;
                newTile.transform.GetComponentInChildren<Image>().enabled = false;
                squirrelDragHandler = newTile.GetComponentInChildren<TileDragHandler>();
                squirrelDragHandler.SetDragable(true);
            }

            var g = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;
            //Try to trade tokens
            if (g.GamePhase == GamePhase.PlayerTurnPhase)
            {
                var counts = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(g).Treasures;
                var r = (TreasureType)(target - Target.Berry);
                // Going to a lower type needs one token. Going higher needs 2^(r - Type), so from
                // index 0 to index 2 needs at least 4. An equal type fails both tests.
                var c = zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureExchangeAllowed(Type, r)
                    && (r < Type && counts[(int) Type] > 0 || r > Type && counts[(int) Type] >= Math.Pow(2, (int) r - (int) Type));
                if (c)
                {
                    zfMonoBehaviourSingleton<TradeBoardManager>.Instance.OfferTrade(Type, r);
                }
                else
                {
                    // A rejected trade shakes the target counter.
                    zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.ShakeTreasures(r);
                }
            }

            putTokenBack();
        }
    }

    public void SetDragable(bool dragable)
    {
        this.dragable = dragable;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Pressing shows this type's bag info and resets the squirrel timer; releasing hides the
        // info again.
        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.ShowFullInfo((int)Type);
        zfMonoBehaviourSingleton<VisitorsManager>.Instance.ResetSquirrelTimer(false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.HideFullInfo();
        zfMonoBehaviourSingleton<VisitorsManager>.Instance.ResetSquirrelTimer(false);
    }
}
