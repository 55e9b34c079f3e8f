/*
 * Signal wrapping one bool Value; the parameterless constructor lets a serializer build it before
 * setting Value.
 */
using System;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>
    /// A signal carrying one flag.
    /// </summary>
    [Serializable]
    public class BoolSignal : garvoVoBaseSignal<BoolSignal>
    {
        public BoolSignal()
        {
        }

        public BoolSignal(bool value)
        {
            Value = value;
        }

        public bool Value { get; set; }
    }
}
