using System;

namespace Assets._GarvoVoLibs.TestHelpers
{
    /// <summary>
    /// The id of the game last asked for, for a test to look up.
    /// </summary>
    public static class CurrentTestHolder
    {
        public static Guid RequestedGameId;
    }
}
