/*
 * Sorted map whose put silently skips null values; Add still throws on a duplicate key. Keys are
 * ordered by the default object comparer.
 */
using System;
using System.Collections.Generic;

namespace DazzleUI2.Demo.tencent.model
{
    class TMap<TKey, TValue> : SortedDictionary<Object, Object>
    {
        public void put(Object key, Object value)
        {
            // Boxed ints and longs are never null, so in practice only null strings are dropped.
            if (value != null)
            {
                Add(key, value);
            }
        }
    }
}
