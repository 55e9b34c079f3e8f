// Stand-in for the parts of the Google Play Games plugin that GooglePlayGames/BasicApi in the client builds on.
namespace GooglePlayGames
{
    /// <summary>
    /// A player's profile: name, id and picture address (nothing in the client reads them back).
    /// </summary>
    public class PlayGamesUserProfile
    {
        protected PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Outcome of a call to the games service: above zero is success.
    /// </summary>
    public enum ResponseStatus
    {
        Error = -1,
        Success = 1
    }
}
