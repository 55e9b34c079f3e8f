/*
 * Fills Content with one pooled TileContainer per bag piece in the inclusive range
 * startIndex..endIndex of a player's PiecesInBag. The first bigTiles pieces of that range are
 * drawn large, coloured and draggable; the rest are small, fixed miniatures. Every rebuild first
 * returns the old containers to the TrashMan pool. InitPlayerPath does only that step, after
 * clearing PlayerId.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using garvoVo.Logic.INS.Model;

public class PlayerPathGO : MonoBehaviour {
    public Transform Content;
    public int startIndex, endIndex, bigTiles;
    public Guid PlayerId;
    
    public float bigTileSize = 25;
    public float smallTileSize = 15;
    public Vector3 rotation = new Vector3(0, 0, 45);

    public Color bigTileColor = new Color(1, 1, 1, 1);
    public Color smallTileColor = new Color(0, 0, 0, 0.8f);

    public void InitPlayerPath() {
        PlayerId = Guid.Empty;
        List<GameObject> tileContainerList = new List<GameObject>();
        // Only children carrying a TileContainer are removed; any other child of Content stays.
        foreach(Transform transform in Content){
            if(transform.GetComponent<TileContainer>())
                tileContainerList.Add(transform.gameObject);
        }
        // Despawning happens after the walk over Content's children has finished, so that list is
        // not altered while it is being enumerated.
        for(int i = 0; i < tileContainerList.Count; i++)
            TrashMan.despawn(tileContainerList[i]);
    }
    
    public void UpdateContent(Guid playerId, garvoVo.Logic.INS.Model.Game game) {
        PlayerId = playerId;
        Player player = GetPlayer(game);
        
        List<GameObject> tileContainerList = new List<GameObject>();

        foreach (Transform transform in Content) {
            if (transform.GetComponent<TileContainer>())
                tileContainerList.Add(transform.gameObject);
        }

        for (int i = 0; i < tileContainerList.Count; i++)
            TrashMan.despawn(tileContainerList[i]);

        // The loop stops at endIndex or at the end of the bag, whichever comes first. For example,
        // startIndex 2, endIndex 6 and a 5-piece bag give pieces 2, 3 and 4.
        for (int pieceIndex = startIndex; pieceIndex <= endIndex && pieceIndex < player.PiecesInBag.Count; pieceIndex++) {
            var tile = TrashMan.spawn(Prefabholder._.GetTile(player.PiecesInBag[pieceIndex]), new Vector3(), new Quaternion());
            // A reused tile may have lain on a board; in the bag it is not placed, nor turned.
            tile.GetComponent<TileGO>().SetPlaced(false);
            tile.GetComponent<TileGO>().InstantResetOrientation();
            // The piece's position within this row decides its size: with startIndex 2 and
            // bigTiles 2, pieces 2 and 3 are big.
            if (pieceIndex - startIndex < bigTiles) {
                // The tile's size is multiplied by bigTileSize, so a size of (2,1) becomes (50,25)
                // with the default of 25.
                tile.GetComponent<RectTransform>().sizeDelta = tile.GetComponent<TileGO>().size * bigTileSize;
                tile.transform.GetComponentInChildren<Image>().color = this.bigTileColor;
                tile.GetComponentInChildren<TileDragHandler>().SetDragable(true);
                tile.GetComponent<TileGO>().SetMiniature(false);
                tile.GetComponent<TileGO>().SetToMiniatureRotation();
            } else {
                tile.GetComponent<RectTransform>().sizeDelta = tile.GetComponent<TileGO>().size * smallTileSize;
                tile.GetComponentInChildren<TileDragHandler>().SetDragable(false);
                tile.GetComponent<TileGO>().SetMiniature(true);
            }
            var container = TrashMan.spawn(Prefabholder._.GetTileContainer(), new Vector3(), new Quaternion());
            if (pieceIndex - startIndex < bigTiles)
                container.GetComponent<TileContainer>().padding = 10;
            else
                container.GetComponent<TileContainer>().padding = 2.5f;
            container.GetComponent<TileContainer>().Add(tile.GetComponent<TileGO>(), false);
            tile.GetComponent<TileGO>().container = container.transform;
            container.transform.SetParent(this.Content);
            // SetParent keeps world scale by default, so the local scale is reset to one after
            // reparenting.
            container.transform.localScale = Vector3.one;
            // State is refreshed last, once the tile sits in its container under Content.
            tile.GetComponent<TileGO>().UpdateState(game);
        }
    }
    
    public void UpdateTileStates(garvoVo.Logic.INS.Model.Game game){
        // Every child with a TileGO anywhere beneath it is refreshed, not only tile containers.
        foreach(Transform transform in Content){
            if(transform.GetComponentInChildren<TileGO>())
                transform.GetComponentInChildren<TileGO>().UpdateState(game);
        }
    }
    
    public Player GetPlayer(garvoVo.Logic.INS.Model.Game game) {
        return (PlayerId == Guid.Empty)? null : game.Players[PlayerId];
    }
}
