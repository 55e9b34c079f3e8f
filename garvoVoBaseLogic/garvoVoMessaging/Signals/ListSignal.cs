using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// A signal carrying a list of values.
    /// </summary>
    [Serializable]
    public class ListSignal<T> : garvoVoBaseSignal<ListSignal<T>>
    {
        public List<T> Values { get; set; }
    }
}
