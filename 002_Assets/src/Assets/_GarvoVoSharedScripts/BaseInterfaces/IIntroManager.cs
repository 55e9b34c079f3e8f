namespace Assets._GarvoVoSharedScripts.BaseInterfaces
{
    /// <summary>The intro screen, whatever its game types.</summary>
    public interface IIntroManager
    {
    }
}
