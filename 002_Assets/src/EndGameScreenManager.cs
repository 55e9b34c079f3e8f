/*
 * Singleton that stores end-of-game ELO results on the current game and then refreshes the
 * scoreboard's ELO display.
 */
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using System.Collections.Generic;

public class EndGameScreenManager : zfMonoBehaviourSingleton<EndGameScreenManager>
{
    #region Public Methods

    public EndGameScreenManager()
    {
    }

    public void UpdateRanking(List<ELOMatchResult> eloRanks)
    {
        // update elo ratings
        Game cData = GameHolder.Instance.GetCurrentGameData().Data;
        // The list is stored by reference and replaces any earlier results; the scoreboard refresh
        // follows.
        cData.NetworkGameInfos.EloMatchResults = eloRanks;
        MainGameScreenManager.Instance.Scoreboard.UpdateELO();
    }

    #endregion
}
