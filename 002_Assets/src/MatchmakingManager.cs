/*
 * Binds the shared matchmaking base to this game's model types, and invitations here do nothing.
 */
using garvoVo.BaseLogic;
using garvoVo.Logic.INS.Model;

public class MatchmakingManager : MatchMakingManagerBase<Game, Player, Statistics>
{
    public override void InvitePlayerForGame(string playerid)
    {

    }
}
