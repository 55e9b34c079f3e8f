using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.Profile;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// The accounts a search found.
    /// </summary>
    [Serializable]
    public class UsersSignal : garvoVoBaseSignal<UsersSignal>
    {
        public List<garvoVoAccountInfo> Users { get; set; }
    }
}
