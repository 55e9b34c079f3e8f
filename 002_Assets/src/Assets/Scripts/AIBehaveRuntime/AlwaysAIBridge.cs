namespace Assets.Scripts.AIBehaveRuntime
{
    /// <summary>
    /// Set when the AI plays every seat, the seats of this device too.
    /// </summary>
    public static class AlwaysAIBridge
    {
        public static bool AlwaysAI;
    }
}
