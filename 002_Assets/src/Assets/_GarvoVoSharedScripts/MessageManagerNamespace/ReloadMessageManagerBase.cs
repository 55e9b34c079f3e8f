namespace Assets._GarvoVoSharedScripts.MessageManagerNamespace
{
    /// <summary>
    /// Rebuilds a game on the client by applying its recorded stream messages to Game through the
    /// rules, with nothing displayed.
    /// </summary>
    public abstract class ReloadMessageManagerBase<TGame>
    {
        public TGame Game { get; set; }

        public abstract void HandleMessage(object concreteStreamMessage);
    }
}
