using System;
using UnityEngine.UI;

namespace Assets._GarvoVoSharedScripts.UI.MenuScreen
{
    /// <summary>
    /// A game's badge on a profile: the image lit when the player has games with that prefix.
    /// </summary>
    [Serializable]
    public class BadgeTuple
    {
        public Image Image;
        public string Prefix;
    }
}
