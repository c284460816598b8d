/*
 * Adds an IndexOf extension for any sequence: it walks the items in order with the default
 * equality comparer and returns the zero-based position of the first match, or -1 if nothing
 * matches.
 */
using System;
using System.Collections.Generic;

namespace RackLog.Utility.Helpers
{
    public static class GenericHelper
    {
        public static int IndexOf<T>(this IEnumerable<T> source, T value)
        {
            int index = 0;
            var comparer = EqualityComparer<T>.Default;
            foreach (var item in source)
            {
                if (comparer.Equals(item, value)) return index;
                index++;
            }
            return -1;
        }
    }
}
