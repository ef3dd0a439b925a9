using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Algorithms;


namespace zaldaNia.Layout
{
    /// <summary>
    /// A collection containing <see cref="IEdge"/>s or <see cref="INode"/>s.
    /// </summary>
    /// <typeparam name="TItem">The type of items.</typeparam>
    /// <remarks>The items may be specified by directly providng a data provider or one of the 
    /// <see cref="Items"/>, <see cref="Source"/>, <see cref="Mapper"/>, <see cref="Delegate"/>, or
    /// <see cref="Item"/> properties.</remarks>
    public class ItemCollection<TItem> where TItem : class
    {
        /// <summary>
        /// Empties all values of this collection.
        /// </summary>
        private void ClearFields()
        {
            // Every setter calls this first, so at most one way of giving the items is set at a
            // time and the last one assigned wins.
            mapper = null;
            del = null;
            source = null;
            items = null;
            item = null;
        }

        private ICollection<TItem> items;
        private IEnumerable<TItem> source;
        [CanBeNull]
        private IMapper<TItem, bool> mapper;
        [CanBeNull]
        private Predicate<TItem> del;
        [CanBeNull]
        private TItem item;

        /// <summary>
        /// Gets/sets the member set as the data provider.
        /// </summary>
        [CanBeNull]
        public IMapper<TItem, bool> Mapper
        {
            get
            {
                return this.mapper;
            }
            set
            {
                this.ClearFields();
                this.mapper = value;
            }
        }

        /// <summary>
        /// Gets/sets the member set as the data provider.
        /// </summary>
        [CanBeNull]
        public Predicate<TItem> Delegate
        {
            get
            {
                return this.del;
            }
            set
            {
                this.ClearFields();
                this.del = value;
            }
        }

        /// <summary>
        /// Gets/sets the items with this collection.
        /// </summary>
        [NotNull]
        public ICollection<TItem> Items
        {
            get
            {
                // Reading Items lazily creates an empty list, which makes HasItems true and makes
                // the collection mark nothing instead of providing no data at all.
                if (items == null)
                {
                    items = new List<TItem>();
                }
                return items;
            }
            set
            {
                this.ClearFields();
                this.items = value;
            }
        }

        /// <summary>
        /// Gets/sets the items with this collection.
        /// </summary>
        [CanBeNull]
        public IEnumerable<TItem> Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.ClearFields();
                this.source = value;
            }
        }

        /// <summary>
        /// Gets/sets the member belonging to this collection.
        /// </summary>
        [CanBeNull]
        public TItem Item
        {
            get
            {
                return item;
            }
            set
            {
                this.ClearFields();
                this.item = value;
            }
        }

        /// <summary>
        /// Provides a mapper that marks the items in this collection.
        /// </summary>
        /// <returns>the mapper, or <c>null</c> if no items were specified.</returns>
        [CanBeNull]
        public virtual IMapper<TItem, bool> ProvideMapper([NotNull] LayoutGraphAdapter adapter, [NotNull] ILayoutAlgorithm layout)
        {
            // The precedence here is Item, Mapper, Delegate, then the list or enumerable;
            // AsEnumeration, FirstOrDefault and CountImpl keep the same order so they agree on
            // which setting is in use.
            if (this.Item != null)
            {
                // Items are compared by reference, so only that exact instance is marked.
                return Mappers.FromDelegate(delegate(TItem i) { return i == this.Item; });
            }

            if (this.Mapper != null)
            {
                return Mapper;
            }
            if (this.Delegate != null)
            {
                return Mappers.FromDelegate(new MapperDelegate<TItem, bool>(this.Delegate));
            }

            // With nothing set, null is returned rather than an empty mapper, so callers can tell
            // "not configured" apart from "no items".
            if (this.items == null && this.source == null)
            {
                return null;
            }
            DictionaryMapper<TItem, bool> result = new DictionaryMapper<TItem, bool>();
            // The enumerable is walked once here and copied into a dictionary, so later changes to
            // it do not affect the mapper. Duplicate items simply set the same key again.
            IEnumerable<TItem> sources = this.items ?? this.source;
            foreach (TItem tItem in sources)
            {
                result[tItem] = true;
            }
            return result;
        }

        /// <summary>
        /// Returns the resulting collection as an enumeration of items.
        /// </summary>
        [CanBeNull]
        internal IEnumerable<TItem> AsEnumeration([NotNull] IEnumerable<TItem> allItems)
        {
            if (this.Item != null)
            {
                return new[] { this.Item };
            }
            else if (this.Mapper != null)
            {
                // The predicate is applied lazily; it runs each time the result is enumerated, not
                // when this method returns.
                return allItems.Where(n => Mapper[n]);
            }
            else if (this.Delegate != null)
            {
                return allItems.Where(n => this.Delegate(n));
            }
            else if (this.items != null)
            {
                return this.items;
            }
            else if (this.source != null)
            {
                return this.source;
            }
            return null;
        }

        /// <summary>
        /// Returns a singular item represented by this collection.
        /// </summary>
        [CanBeNull]
        internal TItem FirstOrDefault([NotNull] IEnumerable<TItem> allItems)
        {
            if (this.Item != null)
            {
                return this.Item;
            }
            else if (this.Mapper != null) 
            {
                return allItems.FirstOrDefault(n => Mapper[n]);
            }
            else if (this.Delegate != null)
            {
                return allItems.FirstOrDefault(n => this.Delegate(n));
            }
            else if (this.items != null)
            {
                // Unlike the Mapper and Delegate branches, the list and enumerable branches ignore
                // allItems, so they may return an item that is not in the graph.
                return this.items.FirstOrDefault();
            }
            else if (this.source != null)
            {                
                return this.source.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Determines the number of items contained in this collection.
        /// </summary>
        internal int CountImpl([NotNull] IEnumerable<TItem> allItems)
        {
            if (this.Item != null)
            {
                return 1;
            }
            else if (this.Mapper != null)
            {
                return allItems.Count(n => Mapper[n]);
            }
            else if (this.Delegate != null)
            {
                return allItems.Count(n => this.Delegate(n));
            }
            else if (this.items != null)
            {
                return this.items.Count;
            }
            else if (this.source != null)
            {
                // This enumerates the whole source; a lazily produced sequence is evaluated again
                // on every call.
                return this.source.Count();
            }
            return 0;
        }


        /// <summary>
        /// Whether at least one item is set.
        /// </summary>
        internal bool HasItems()
        {
            // Reads the fields directly, except through the properties, so it never triggers the
            // lazy list creation in Items.
            return this.Item != null || this.Mapper != null || this.Delegate != null || this.items != null || this.source != null;
        }
    }


    /// <summary>
    /// An item collection allowing data provider access
    /// </summary>
    public class DpKeyItemCollection<T> : ItemCollection<T> where T : class
    {
        /// <summary>
        /// Unlike the base setters, setting this key does not clear the other ways of giving the
        /// items.
        /// </summary>
        private DpKeyBase<bool> dpKeyBase;
        /// <summary>
        /// Gets/sets the data provider key underlying this collection.
        /// </summary>        
        [CanBeNull]
        public DpKeyBase<bool> DpKey {
            get
            {
                return dpKeyBase;
            }
            set
            {
                dpKeyBase = value;
            }
        }
    }
}
