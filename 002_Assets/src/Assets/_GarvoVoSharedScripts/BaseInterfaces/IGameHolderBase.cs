namespace Assets._GarvoVoSharedScripts.BaseInterfaces
{
    /// <summary>The game holder, whatever its game types.</summary>
    public interface IGameHolderBase
    {
    }
}
