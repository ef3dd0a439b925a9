using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Layout
{
    /// <summary>
    /// A collection of nodes that associates a value with every <see cref="ItemCollection{TItem}"/>.
    /// </summary>
    /// <remarks>
    /// This collection will be mapped onto the underlying graph using a <see cref="LayoutGraphAdapter"/>.
    /// The data created in this way will then be available under the provided <code>dpKey</code>.
    /// </remarks>
    public class ItemCollectionMapping<TItem, TValue> where TItem : class where TValue : class
    {
        private readonly List<ValueItemCollection> collections = new List<ValueItemCollection>();

        /// <summary>
        /// Adds a new node collection.
        /// </summary>
        /// <param name="collectionValue">the identifying value for this collection</param>
        /// <returns>the newly created node collection.</returns>
        [NotNull]
        public ItemCollection<TItem> Add([CanBeNull] TValue collectionValue)
        {
            ValueItemCollection collection = new ValueItemCollection(collectionValue);
            this.collections.Add(collection);
            return collection;
        }

        /// <summary>
        /// Clears this collection.
        /// </summary>
        public void Clear()
        {
            this.collections.Clear();
        }

        internal void Apply([NotNull] LayoutGraphAdapter adapter, [NotNull] ILayoutAlgorithm layout, [CanBeNull] DpKeyBase<object> indexDpKey, [NotNull] DpKeyBase<TValue> valueDpKey)
        {
            // If no collection was added, no data provider is registered at all, not even under
            // valueDpKey.
            if (this.collections.Count > 0)
            {
                int index = 0;
                List<KeyValuePair<object, IMapper<TItem, bool>>> indexList = new List<KeyValuePair<object, IMapper<TItem, bool>>>();
                List<KeyValuePair<TValue, IMapper<TItem, bool>>> valueList = new List<KeyValuePair<TValue, IMapper<TItem, bool>>>();
                if (indexDpKey != null)
                {
                    // The providers are registered before the lists are filled; they hold the same
                    // list objects, so they see the entries added by the loop below.
                    adapter.AddDataProvider(indexDpKey, new ValueMapper<object>(indexList));
                }
                adapter.AddDataProvider(valueDpKey, new ValueMapper<TValue>(valueList));
                foreach (ValueItemCollection current in this.collections)
                {
                    // Indices follow the order in which the collections were added: the first Add
                    // gets 0, the next 1, and so on.
                    int currentIndex = index++;
                    // This can be null for a collection with nothing set; ValueMapper skips such
                    // an entry.
                    IMapper<TItem, bool> mapper = current.ProvideMapper(adapter, layout);
                    indexList.Add(new KeyValuePair<object, IMapper<TItem, bool>>(currentIndex, mapper));
                    valueList.Add(new KeyValuePair<TValue, IMapper<TItem, bool>>(current.Value, mapper));
                }
            }
        }

        private sealed class ValueItemCollection : ItemCollection<TItem>
        {
            internal readonly TValue Value;
            public ValueItemCollection(TValue value)
            {
                this.Value = value;
            }
        }

        private sealed class ValueMapper<V> : IMapper<TItem, V> where V : class
        {
            private readonly List<KeyValuePair<V, IMapper<TItem, bool>>> entries;
            public ValueMapper(List<KeyValuePair<V, IMapper<TItem, bool>>> entries)
            {
                this.entries = entries;
            }
            public V this[TItem item]
            {
                get
                {
                    // Entries are checked in order, so an item in several collections gets the
                    // value of the earliest one added. An item in none gets null.
                    foreach (KeyValuePair<V, IMapper<TItem, bool>> current in this.entries)
                    {
                        if (current.Value != null && current.Value[item])
                        {
                            return current.Key;
                        }
                    }
                    return default(V);
                }
                // Writes are ignored; the values come only from the collections.
                set
                {
                }
            }
        }
    }
}
