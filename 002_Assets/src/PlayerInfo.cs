/*
 * Drives one player's panel: avatar, board, minimap, bag paths, turn butterfly, start marker and
 * treasure counters. InitPlayerInfo empties the panel and sets PlayerId to Guid.Empty. UpdateInfo
 * then binds the panel to a player of the given Game. It refreshes each sub-view only when that
 * view still shows someone else, so repeated calls for the same player skip rebuilding boards and
 * paths.
 */
using System;
using System.Linq;
using garvoVo.Logic.INS.Model;
using Promises;
using UnityEngine;
using UnityEngine.UI;
public class PlayerInfo : MonoBehaviour { 
    
    [SerializeField] RawImage profileImage;

    [SerializeField] public BoardGO Board;
    [SerializeField] BoardGO minimap;
    
    [SerializeField] public PlayerPathGO[] playerPaths;
    
    [SerializeField] public GameObject startPlayer;

    [SerializeField] public ButterflyGO Butterfly;

    [SerializeField] public GameObject[] treasureCounters;

    [SerializeField] public Text[] treasureCountersExtras;

    [SerializeField] public Image MinimapGlow;

    [SerializeField] public GameObject AIThinking;

    [SerializeField] public SmallProfileClicked avatarLink;

    public Guid PlayerId;
    
    /// <summary>
    /// Mirrors whether the butterfly is shown, so UpdateButterfly plays an animation only when the
    /// awaited state changes.
    /// </summary>
    private bool butterflyPresent;
    
    public void InitPlayerInfo() {
        PlayerId = Guid.Empty;
        Butterfly.SetColor(0);
        butterflyPresent = false;
        Butterfly.GetComponent<Animator>().Play("Butterfly_Animation_Disabled");
        profileImage.gameObject.SetActive(false);
        Board.InitBoard();
        minimap.InitBoard();
        MinimapGlow.color = new Color(1,1,1,0);
        foreach (var path in playerPaths) {
            path.InitPlayerPath();
        }
        profileImage.texture = null;

        startPlayer.SetActive(false);

        foreach (var treasureCountersExtra in treasureCountersExtras) {
            treasureCountersExtra.text = "0";
        }

        AIThinking.SetActive(false);

        avatarLink.playerIndex = 0;
    }



    public void UpdateInfo(Guid playerId, bool iscurrent, garvoVo.Logic.INS.Model.Game game) {

        // Compared before PlayerId is overwritten; it gates the butterfly colour and the profile
        // picture reload.
        bool PlayerChange = playerId != PlayerId;

        PlayerId = playerId;

        Player player = GetPlayer(game);

        if (PlayerChange) {
            // The colour index is the player's position in PlayerGuidsSorted; for example, the
            // third player gets 2.
            Butterfly.SetColor(game.PlayerGuidsSorted.IndexOf(PlayerId));
        }

        if (Board.PlayerId != playerId) {
            Board.UpdateContent(playerId, game);
        }
        
        if (minimap.PlayerId != playerId) {
            minimap.UpdateContent(PlayerId, game);
        }

        foreach (var path in playerPaths) {
            if (path.PlayerId != playerId) {
                path.UpdateContent(PlayerId, game);
            }
        }
        
        // Only the first player in sorted order shows the start marker.
        startPlayer.SetActive(game.PlayerGuidsSorted[0] == PlayerId);

        UpdateButterfly(game);

        // Counter i shows Treasures[i], so the player's treasure array must be at least as long as
        // treasureCountersExtras.
        for (int i = 0; i < treasureCountersExtras.Length; i++) {
            treasureCountersExtras[i].text = player.Treasures[i] + "";
        }


        if (PlayerChange) {
            // The picture loads asynchronously; the image stays hidden until the promise resolves
            // with the texture in Item2.
            zfMonoBehaviourSingleton<ProfilePicsRepo>.Instance.GetProfilePic(player.ImageUrl).Done(tuple => {
                profileImage.texture = tuple.Item2;
                profileImage.gameObject.SetActive(true);
            });
        }

        avatarLink.playerIndex = game.PlayerGuidsSorted.IndexOf(PlayerId);
    }

    public void UpdateButterfly(garvoVo.Logic.INS.Model.Game game){
        if (game.AwaitingInputFromPlayers.Contains(PlayerId) != butterflyPresent) {
            if(butterflyPresent){
                butterflyPresent = false;
                Butterfly.GetComponent<Animator>().Play("Butterfly_Animation_Out");
            }
            else{
                butterflyPresent = true;
                // The flag flips at once while the in-animation waits one second, so calls within
                // that second do not schedule it again.
                Run.After(1f,()=>{Butterfly.GetComponent<Animator>().Play("Butterfly_Animation_In");});
            }
        }
    }

    public void UpdateTileStates(garvoVo.Logic.INS.Model.Game game) {
        foreach (var path in playerPaths) {
            path.UpdateTileStates(game);
        }
    }
    
    public void UpdateMinimap(garvoVo.Logic.INS.Model.Game game) {
        // Unlike UpdateInfo, this rebuilds the minimap even for the same player, but only when the
        // panel is bound.
        if (GetPlayer(game) != null) {
            minimap.UpdateContent(PlayerId, game);
        }
    }
    
    public Player GetPlayer(garvoVo.Logic.INS.Model.Game game) {
        return (PlayerId == Guid.Empty)? null : game.Players[PlayerId];
    }

    public TileGO GetTileInPlayerPath(int index) {
        // Indexes both paths as one sequence. With 3 tiles in the first path, index 1 gives its
        // second tile and index 4 gives the second tile of the second path.
        if (index < playerPaths[0].transform.GetComponentsInChildren<TileGO>().Length) {
            return playerPaths[0].GetComponentsInChildren<TileGO>()[index];
        } else {
            return playerPaths[1].GetComponentsInChildren<TileGO>()[index - playerPaths[0].transform.GetComponentsInChildren<TileGO>().Length];
        }
    }
}
