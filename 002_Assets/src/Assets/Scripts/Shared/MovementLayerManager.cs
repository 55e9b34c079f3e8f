namespace Assets.Scripts.Shared
{
    /// <summary>
    /// The layer above the menu in which a moving card is carried while it animates.
    /// </summary>
    public class MovementLayerManager : zfMonoBehaviourSingleton<MovementLayerManager>
    {
    }
}
