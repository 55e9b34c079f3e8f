namespace Assets._GarvoVoSharedScripts.BaseInterfaces
{
    /// <summary>The list of running online games, whatever its game types.</summary>
    public interface IOnlinePlayManagerBase
    {
        /// <summary>Shows how many online games wait for the player.</summary>
        void SetOpenOnlineGames(long number);
    }
}
