/*
 * Shows the shared forest path as a scrolling row of tile containers and animates tiles moving
 * from its front into a player's path. UpdateContent rebuilds the row from game.ForestPath when
 * the shown tiles differ or a reload is forced: the first bigTiles tiles are drawn full size and
 * draggable, the rest as small miniatures. AddTilesToPlayerPath first scrolls the row back to its
 * start, then flies the front tiles one by one into the matching player's path while the next tile
 * grows to full size. Its promise resolves after the last flight. Tiles and containers come from a
 * spawn pool and go back to it, so each reused tile has its state reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using garvoVo;
using garvoVo.Logic.INS.Model;
using garvoVo.BaseLogic.BaseModel;
using Promises;
using UnityEngine.UI;

public class CommonPathManager : zfMonoBehaviourSingleton<CommonPathManager>
{
    public Transform Content;

    public int bigTiles = 1;
    public float bigTileSize = 20f;
    public float smallTileSize = 10f;
    public Vector3 rotation = new Vector3(0, 0, 45);
    public Color bigTileColor = new Color(1, 1, 1, 1);
    public Color smallTileColor = new Color(0, 0, 0, 0.8f);

    /// <summary>
    /// Returns to the pool every direct child of Content that holds a tile. The children are
    /// collected into a list before any is despawned, so the walk over Content finishes before
    /// anything is removed.
    /// </summary>
    public void InitCommonPath()
    {
        List<GameObject> tiles = new List<GameObject>();
        foreach (Transform t in Content)
        {
            if (t.GetComponentInChildren<TileGO>())
            {
                tiles.Add(t.gameObject);
            }
        }
        for (int i = 0; i < tiles.Count; i++)
        {
            TrashMan.despawn(tiles[i]);
        }
    }

    public void UpdateContent(Game game, bool forceReload)
    {
        bool needsReload = false;

        // Forces a reload when the container count differs from the path length, or when any slot
        // shows a different tile index than the path has. For example, path [4, 7] against shown
        // [4, 9] reloads.
        if (game.ForestPath.Count != Content.GetComponentsInChildren<TileContainer>().Length)
        {
            needsReload = true;
        }
        else
        {
            var containers = Content.GetComponentsInChildren<TileContainer>();
            for (int i = 0; i < game.ForestPath.Count; i++)
            {
                if (i >= containers.Length ||
                    game.ForestPath[i] != containers[i].Tile.TileIndex)
                {
                    needsReload = true;
                }
            }
        }

        // When nothing differs and no reload is forced, the shown tiles and their animation state
        // are kept.
        if(!needsReload && !forceReload)
        {
            return;
        }

        // Every container is despawned and the whole row rebuilt, even if only one tile differs.
        List<GameObject> tileContainers = new List<GameObject>();
        foreach (Transform container in Content)
        {
            if (container.GetComponent<TileContainer>())
            {
                tileContainers.Add(container.gameObject);
            }
        }
        for(int i = 0; i < tileContainers.Count; i++)
        {
            TrashMan.despawn(tileContainers[i]);
        }

        
        for (int i = 0; i < game.ForestPath.Count; i++)
        {
            GameObject tile = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>.@_.GetTile(game.ForestPath[i]));
            // A reused tile may have lain on a board; on the path it is not placed, nor turned.
            tile.GetComponent<TileGO>().SetPlaced(false);
            tile.GetComponent<TileGO>().InstantResetOrientation();

            // With the defaults, a tile of size (2, 1) becomes 40 by 20 when big and 20 by 10 when
            // small. Only big tiles are tinted and draggable.
            if(i < bigTiles)
            {
                tile.GetComponent<RectTransform>().sizeDelta = tile.GetComponent<TileGO>().size * bigTileSize;
                tile.transform.GetComponentInChildren<Image>().color = bigTileColor;
                tile.GetComponentInChildren<TileDragHandler>().SetDragable(true);
                tile.GetComponent<TileGO>().SetMiniature(false);
                tile.GetComponent<TileGO>().SetToMiniatureRotation();
            }
            else
            {
                tile.GetComponent<RectTransform>().sizeDelta = tile.GetComponent<TileGO>().size * smallTileSize;
                tile.GetComponentInChildren<TileDragHandler>().SetDragable(false);
                tile.GetComponent<TileGO>().SetMiniature(true);
            }
            
            // Each tile gets its own container and records that container as its own, so a later
            // move can find and shrink the old slot.
            GameObject tileContainer = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>.@_.GetTileContainer());
            tileContainer.GetComponent<TileContainer>().padding = 5f;
            tileContainer.GetComponent<TileContainer>().Add(tile.GetComponent<TileGO>(), false);
            tile.GetComponent<TileGO>().container = tileContainer.transform;
            // Adding after the earlier containers keeps the path order. SetParent keeps the world
            // transform, so the local scale is reset to one afterwards.
            tileContainer.transform.SetParent(Content);
            tileContainer.transform.localScale = Vector3.one;

            tile.GetComponent<TileGO>().UpdateState(game);
        }
    }

    /// <summary>
    /// Searches every tile anywhere under Content, not just the direct children, for this exact
    /// tile.
    /// </summary>
    public bool ContainsTile(TileGO tile)
    {
        foreach (TileGO container in Content.GetComponentsInChildren<TileGO>())
        {
            if (container.Equals(tile))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Moves the first count tiles of the path into the given player's path with staggered
    /// animations and returns a promise that resolves after the last move. Without a game argument,
    /// the current game data is used. With a count of zero, no step is scheduled and the promise is
    /// not resolved.
    /// </summary>
    public Promises.Promise AddTilesToPlayerPath(Guid playerId, int count, Game game = null)
    {
        Deferred def = new Deferred();
        if (game == null)
            game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        ScrollToBeginning().Done(delegate
        {
            MonoBehaviourSingleton<SoundManager>.Instance.Play("BagRefill");
            Go.to(Content.transform.GetChild(0), zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.Punch).scale(0.5f));
            // If a tile remains after the departing ones, the tile at index count becomes the new
            // front. It is sized big but scaled by smallTileSize over bigTileSize (0.5 with the
            // defaults), so at first it looks unchanged. It then tweens to scale one while its
            // container grows to the size that fits it.
            if (Content.GetComponentsInChildren<TileGO>().Length > count)
            {
                TileGO nextTile = Content.GetComponentsInChildren<TileGO>()[count];
                nextTile.GetComponent<RectTransform>().sizeDelta = nextTile.GetComponent<TileGO>().size * bigTileSize;
                Vector2 finalParentSize = nextTile.container.GetComponent<TileContainer>().GetRequiredSize(nextTile);
                Vector2 finalLocalPosition = nextTile.container.GetComponent<TileContainer>().GetOffsetPosition(nextTile);

                nextTile.transform.localScale = new Vector3(smallTileSize / bigTileSize, smallTileSize / bigTileSize, 1f);
                nextTile.transform.GetComponentInChildren<Image>().color = bigTileColor;
                nextTile.SetMiniature(false);
                nextTile.UpdateState(game);
                // The parent layout is rebuilt on every tween step, so the neighboring containers
                // reflow as this one grows.
                Go.to(nextTile.container.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, new GoTweenConfig()
                    .vector2Prop("sizeDelta", finalParentSize)
                    .onUpdate(delegate { LayoutRebuilder.ForceRebuildLayoutImmediate(nextTile.container.transform.parent.gameObject.GetComponent<RectTransform>()); }));
                Go.to(nextTile.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, new GoTweenConfig()
                    .scale(Vector3.one)
                    .localPosition(finalLocalPosition));
            }

            for (int i = 0; i < count; i++)
            {
                int j = i;
                // Moves start a quarter of GUIMovementDuration apart. With count 3 they start at
                // 0, 0.25 and 0.5 durations.
                Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.25f * i, delegate
                {
                    // Each delayed step takes whichever tile is first under Content at that
                    // moment. Earlier steps have already moved their tiles onto the animation
                    // plane, so this is the next tile in the path.
                    TileGO tile = Content.GetComponentInChildren<TileGO>();
                    Transform oldContainer = tile.container;
                    Vector2 oldSize = tile.GetComponent<RectTransform>().sizeDelta;

                    // The target is 20 units per unit of tile size, or 25 when the receiving
                    // player is the one shown in PlayerPath.
                    Vector2 newSize = tile.size * 20;
                    if (playerId == zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerPath.PlayerId)
                    {
                        newSize = tile.size * 25;
                    }
                    var tilePos = tile.transform.position;

                    tile.GetComponent<RectTransform>().sizeDelta = newSize;
                    tile.SetMiniature(false);
                    GameObject newContainer = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>.Instance.GetTileContainer());

                    // The new container joins the first path of the matching player info. If that
                    // info has at least two paths and either one already holds containers, the
                    // container joins the second path instead, and the tile becomes a 7.5-unit
                    // miniature.
                    foreach (PlayerInfo pInfo in zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos)
                    {
                        if (pInfo.PlayerId != Guid.Empty && pInfo.PlayerId == playerId)
                        {
                            if (pInfo.playerPaths.Length >= 2)
                            {
                                if (pInfo.playerPaths[0].Content.GetComponentsInChildren<TileContainer>().Length > 0
                                    || pInfo.playerPaths[1].Content.GetComponentsInChildren<TileContainer>().Length > 0)
                                {
                                    newSize = tile.size * 7.5f;
                                    tile.GetComponent<RectTransform>().sizeDelta = newSize;
                                    tile.SetMiniature(true);
                                    newContainer.transform.SetParent(pInfo.playerPaths[1].Content);
                                    continue;
                                }
                            }
                            newContainer.transform.SetParent(pInfo.playerPaths[0].Content);
                        }
                    }

                    // Padding is 2.5 for miniatures and 10 for full-size tiles.
                    newContainer.GetComponent<TileContainer>().padding = 2.5f;
                    if (!tile.IsMiniature())
                    {
                        newContainer.GetComponent<TileContainer>().padding = 10f;
                    }

                    newContainer.transform.localScale = Vector3.one;
                    // The tile is added here only to measure where it will sit and how large the
                    // container becomes. The container is then collapsed to zero so it can grow
                    // in.
                    newContainer.GetComponent<TileContainer>().Add(tile, false);

                    Vector3 finalLocalPosition = tile.transform.localPosition;
                    Vector3 finalParentSize = newContainer.GetComponent<RectTransform>().sizeDelta;
                    newContainer.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

                    // The tile goes back into its old container without fitting and returns to its
                    // old screen position. Its scale becomes old size over new size so it looks
                    // unchanged, and it is lifted onto the animation plane to fly above both
                    // paths. For example, a 40 by 20 tile heading to 50 by 25 starts at scale 0.8.
                    oldContainer.GetComponent<TileContainer>().AddNoFit(tile);
                    tile.transform.position = tilePos;
                    tile.transform.localScale = new Vector3(oldSize.x / newSize.x, oldSize.y / newSize.y, 1);
                    tile.transform.SetParent(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.AnimationPlane);

                    tile.DragHandler.SetDragable(false);
                    tile.container = newContainer.transform;
                    tile.UpdateState(game);
                    // Over two durations, the new container grows to its measured size and takes
                    // the tile when done, while the old container shrinks to zero and returns to
                    // the pool. Each rebuilds its parent's layout at every step.
                    Go.to(newContainer.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, new GoTweenConfig().vector2Prop("sizeDelta", finalParentSize)
                        .onUpdate(delegate { LayoutRebuilder.ForceRebuildLayoutImmediate(newContainer.transform.parent.gameObject.GetComponent<RectTransform>()); })
                        .onComplete(delegate { newContainer.GetComponent<TileContainer>().Add(tile, false); }));

                    Go.to(oldContainer.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, new GoTweenConfig().vector2Prop("sizeDelta", Vector2.zero)
                        .onUpdate(delegate { LayoutRebuilder.ForceRebuildLayoutImmediate(oldContainer.transform.parent.gameObject.GetComponent<RectTransform>()); })
                        .onComplete(delegate { TrashMan.despawn(oldContainer.gameObject); }));

                    GoTweenConfig tileConfig = new GoTweenConfig();
                    // The tile flies toward the measured local position relative to the new
                    // container and scales back to one over the same two durations.
                    FollowTransformPositionTweenProperty followProperty = new FollowTransformPositionTweenProperty(newContainer.transform, finalLocalPosition, false, false);
                    followProperty.setEaseType(GoEaseType.QuadInOut);
                    tileConfig.addTweenProperty(followProperty);
                    Go.to(tile.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, tileConfig
                        .scale(Vector3.one)
                        .onUpdate(delegate { }));

                    // Only the last step resolves, waiting 2 + 0.25·j durations from its own
                    // start. With count 3 the step begins at 0.5 durations and the promise
                    // resolves 2.5 durations later.
                    if (j == (count - 1))
                    {
                        Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * (2f + (j * 0.25f)), delegate
                        {
                            def.Resolve();
                        });
                    }
                });
            }
        });

        return def.Promise();
    }

    /// <summary>
    /// Refreshes, from the game state, the first tile found in each direct child of Content.
    /// </summary>
    public void UpdateTileStates(Game game)
    {
        foreach (Transform container in Content)
        {
            if (container.GetComponentInChildren<TileGO>())
            {
                container.GetComponentInChildren<TileGO>().UpdateState(game);
            }
        }
    }

    /// <summary>
    /// Resolves at once when the row is already within 0.001 of its start. Otherwise it tweens to
    /// zero over 2·sqrt(position) durations, so a row halfway along takes about 1.41 durations, and
    /// resolves a quarter duration after arriving.
    /// </summary>
    public Promise ScrollToBeginning()
    {
        Deferred def = new Deferred();

        if (GetComponent<ScrollRect>().horizontalNormalizedPosition < 0.001f)
        {
            def.Resolve();
        }
        else
        {
            Go.to(GetComponent<ScrollRect>(), zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f * Mathf.Sqrt(GetComponent<ScrollRect>().horizontalNormalizedPosition), new GoTweenConfig()
                .setEaseType(GoEaseType.QuadInOut)
                .floatProp("horizontalNormalizedPosition", 0f)
                .onComplete(delegate
                {
                    Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.25f, delegate { def.Resolve(); });
                }));
        }
        return def.Promise();
    }

    /// <summary>
    /// Reports each scroll of the row to the tutorial helper.
    /// </summary>
    public void OnValueChanged()
    {
        zfMonoBehaviourSingleton<TutorialHelper>.Instance.EventTriggered(TutorialHelper.EventType.ScrollCommonPath);
    }
}
