using garvoVo.Logic.INS.Model;

/// <summary>
/// Binds the messages screen's game invitation to this game's model types.
/// </summary>
public class GameInviteNotification : GameInviteNotificationBase<Game, Player, Statistics>
{
}
