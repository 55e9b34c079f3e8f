/*
 * Static slots for three shared manager interfaces, set and read from anywhere; each stays null
 * until something assigns it.
 */
using Assets._GarvoVoSharedScripts.BaseInterfaces;

namespace Assets._GarvoVoSharedScripts.Helpers
{
    public class BaseManagerHolder
    {
        public static IOnlinePlayManagerBase OnlinePlayManager { get; set; }
        public static IGameHolderBase GameHolder { get; set; }
        public static IIntroManager IntroManager { get; set; }

    }
}
