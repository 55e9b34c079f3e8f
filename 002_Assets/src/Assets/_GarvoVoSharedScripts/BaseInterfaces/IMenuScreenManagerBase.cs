namespace Assets._GarvoVoSharedScripts.BaseInterfaces
{
    /// <summary>The main menu, whatever its game types.</summary>
    public interface IMenuScreenManagerBase
    {
    }
}
