/*
 * On click, takes the player at playerIndex in the current game's sorted order and opens the small
 * profile with that player's AI, local and own-account flags. It then plays the profile
 * transition.
 */
using garvoVo.Logic.INS.Model;
using UnityEngine;

public class SmallProfileClicked : MonoBehaviour
{
    [SerializeField]
    public int playerIndex;
    public void OnClicked()
    {
        var currentgame = GameHolder.@_.GetCurrentGameData();
        Player player = currentgame.Data.Players[currentgame.Data.PlayerGuidsSorted[playerIndex]];
        SmallProfileManager.@_.Init(currentgame.AiPlayers.Contains(player.Id), currentgame.IsLocal, player.Id, player.Name, player.ImageUrl, player.Id == AccountInformationHolder.@_.Id);
        zfTransitionQueueManager.Instance.Play("EnterSmallProfile");
    }
}
