using System;
using System.Collections;

/// <summary>
/// Makes <see cref="IObjectEnumerator"/>s from .NET enumerables and collections.
/// </summary>
internal static class EnumeratorFactory
{
    /// <summary>
    /// Returns an iterator over the elements of the enumerable, in its order.
    /// </summary>
    public static IObjectEnumerator FromEnumerable(IEnumerable enumerable)
    {
        return new Adapter(enumerable.GetEnumerator());
    }

    /// <summary>
    /// Returns an iterator over the elements of the collection, in its order.
    /// </summary>
    public static IObjectEnumerator FromCollection<T>(System.Collections.Generic.ICollection<T> collection)
    {
        return new Adapter(collection.GetEnumerator());
    }

    /// <summary>
    /// Looks one element ahead, so HasNext may be called any number of times.
    /// </summary>
    private sealed class Adapter : IObjectEnumerator
    {
        private readonly IEnumerator enumerator;
        private bool advanced;
        private bool hasNext;

        internal Adapter(IEnumerator enumerator)
        {
            this.enumerator = enumerator;
        }

        public bool HasNext()
        {
            if (!advanced)
            {
                hasNext = enumerator.MoveNext();
                advanced = true;
            }
            return hasNext;
        }

        public object Next()
        {
            if (!HasNext())
            {
                throw new InvalidOperationException("No more elements.");
            }
            advanced = false;
            return enumerator.Current;
        }
    }
}
