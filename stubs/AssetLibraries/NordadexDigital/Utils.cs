// Stand-in for the NordadexDigital common plugin's utilities: a pair whose second item can be changed, and the extensions the client calls.
using System;
using System.Collections.Generic;

namespace NordadexDigital.Common.Plugin.Utils
{
    /// <summary>
    /// A pair held by reference, so a change to Item2 is seen by every holder.
    /// </summary>
    public class Tuple<T1, T2>
    {
        public Tuple(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; private set; }

        public T2 Item2 { get; set; }
    }
}

namespace NordadexDigital.Common.Plugin.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The first element; throws when there is none.
        /// </summary>
        public static T First<T>(this IEnumerable<T> source)
        {
            foreach (T item in source)
            {
                return item;
            }
            throw new InvalidOperationException("The sequence is empty.");
        }
    }
}
