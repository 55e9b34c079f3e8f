using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.Tools
{
    /// <summary>
    /// Runs the handler registered for an object's type. Cases are tried in the order they were
    /// added; an object no case fits is passed over.
    /// </summary>
    public class TypeSwitch
    {
        readonly List<KeyValuePair<Type, Action<object>>> cases = new List<KeyValuePair<Type, Action<object>>>();

        public TypeSwitch Case<T>(Action<T> action)
        {
            cases.Add(new KeyValuePair<Type, Action<object>>(typeof(T), x => action((T)x)));
            return this;
        }

        public void Switch(object x)
        {
            foreach (var pair in cases)
            {
                if (pair.Key.IsInstanceOfType(x))
                {
                    pair.Value(x);
                    return;
                }
            }
        }
    }
}
