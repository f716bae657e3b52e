/*
 * Finds the zero-based position of an item in any sequence, or returns -1 when the item is absent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Velteto.TestSetControl.Foundation
{
    
    internal static class CollectionHelper
    {

        public static int IndexOf<T>(this IEnumerable<T> collection, [AllowNull]  T item)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            // Lists use their own IndexOf instead of being enumerated.
            if (collection is IList<T> list)
            {
                return list.IndexOf(item);
            }

            var index = 0;
            foreach (var x in collection)
            {
                // Static object.Equals treats two nulls as equal, so a null item finds the first
                // null element.
                if (Equals(x, item))
                {
                    return index;
                }
                index++;
            }

            return -1;
        }
    }
}
