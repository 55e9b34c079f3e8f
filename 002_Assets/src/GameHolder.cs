/*
 * Binds the generic game holder base to this game's Game, Player and Statistics types.
 */
using garvoVo.Logic.INS.Model;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.INS.Controller;
using Newtonsoft.Json;
using garvoVo.BaseLogic.garvoVoMessaging;

public class GameHolder : GameHolderBase<Game, Player, Statistics>
{
    public GameHolder()
    {
    }
}
