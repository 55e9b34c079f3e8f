/*
 * Wraps one string in a signal; the parameterless constructor leaves String null, the other sets
 * it to the given value.
 */
using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// A signal carrying one text.
    /// </summary>
    [Serializable]
    public class StringSignal : garvoVoBaseSignal<StringSignal>
    {
        public StringSignal()
        {
        }

        public StringSignal(string value)
        {
            String = value;
        }

        public string String { get; set; }
    }
}
