namespace Assets._GarvoVoLibs.Net.SignalRHubs
{
    /// <summary>A game's server hub, whatever its game types.</summary>
    public interface IGameHubBase
    {
    }
}
