using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/**
 * An abstract base implementation of the <tt>Map</tt> interface to
 * minimize implementation work required of subclasses.
 */
internal abstract class AbstractMap : IEnumerable, IDictionary<object, object>, ICollection<KeyValuePair<object, object>>, IEnumerable<KeyValuePair<object, object>>
{
    /// <summary>
    /// The key and value views are built on first use and then reused; Clone clears both so a copy
    /// never hands out views bound to the source map.
    /// </summary>
    protected AbstractSet KeySetCache;
    protected AbstractCollection ValuesCache;

    /// <summary>
    /// Returns a set view of the mappings contained in this map.  Each element
    /// in this set is a key-value pair.
    /// The key and value views of this map iterate over this set.
    /// </summary>
    /// <returns>a set view of the mappings contained in this map.</returns>
    public abstract IObjectSet GetEntries();

    /// <summary>
    /// Gets the number of key-value mappings in this map.
    /// </summary>
    public virtual int Count
    {
        get
        {
            // Every size query counts the entry set, so a subclass whose entry set is costly to
            // count should override this.
            return GetEntries().Count;
        }
    }

    /// <summary>
    /// Returns <tt>true</tt> if this map contains no key-value mappings.
    /// </summary>
    /// <remarks>
    /// This implementation returns Count == 0.
    /// </remarks>
    /// <returns><tt>true</tt> if this map contains no key-value mappings</returns>
    public virtual bool IsEmpty()
    {
        return Count == 0;
    }

    /// <summary>
    /// Returns <tt>true</tt> if this map contains a mapping for the specified value.
    /// More formally, returns <tt>true</tt> if and only if
    /// this map contains at least one mapping to a value <tt>v</tt> such that
    /// <tt>(value==null ? v==null : value.equals(v))</tt>.  This operation
    /// will probably require time linear in the map size.
    /// </summary>
    /// <remarks>
    /// This implementation iterates over the entries
    /// searching for an entry with the specified value.  If such an entry is
    /// found, <tt>true</tt> is returned.  If the iteration terminates without
    /// finding such an entry, <tt>false</tt> is returned.
    /// </remarks>
    /// <param name="value">value whose presence in this map is to be tested.</param>
    /// <returns></returns>
    public virtual bool ContainsValue(Object value)
    {
        // Linear scan over all entries; values are not indexed, so this costs time proportional to
        // the map size.
        IToggleable it = CollectionExtensions.AsIterator<object>(GetEntries());
        while (it.IsEnabled())
        {
            Object v = ((IKeyValuePair)it.GetValue()).Value();
            // A null argument matches only null values; otherwise the argument's Equals decides,
            // so an asymmetric Equals can give different answers depending on which side holds the
            // value.
            if ((value == null ? v == null : value.Equals(v)))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns <tt>true</tt> if this map contains a mapping for the specified
    /// key.  More formally, returns <tt>true</tt> if and only if
    /// this map contains at a mapping for a key <tt>k</tt> such that
    /// <tt>(key==null ? k==null : key.equals(k))</tt>.  (There can be
    /// at most one such mapping.)
    /// </summary>
    /// <remarks>
    /// This implementation iterates over the entries
    /// searching for an entry with the specified key.  If such an entry is
    /// found, <tt>true</tt> is returned.  If the iteration terminates without
    /// finding such an entry, <tt>false</tt> is returned.
    /// </remarks>
    /// <param name="key">key whose presence in this map is to be tested.</param>
    /// <returns></returns>
    public virtual bool ContainsKey(Object key)
    {
        // Linear scan over all entries; subclasses with a hashed or sorted store should override
        // this for faster lookup.
        IToggleable it = CollectionExtensions.AsIterator<object>(GetEntries());
        while (it.IsEnabled())
        {
            Object k = ((IKeyValuePair)it.GetValue()).Key();
            if ((key == null ? k == null : key.Equals(k)))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the value to which this map maps the specified key.  Returns
    /// <tt>null</tt> if the map contains no mapping for this key.  A return
    /// value of <tt>null</tt> does not <i>necessarily</i> indicate that the
    /// map contains no mapping for the key; it is also possible that the map
    /// explicitly maps the key to <tt>null</tt>.  The <tt>ContainsKey</tt> operation
    /// may be used to distinguish these two cases.
    /// <p/>
    /// This implementation iterates over the entries searching
    /// for an entry with the specified key.  If such an entry is found, the
    /// entry's value is returned.  If the iteration terminates without finding
    /// such an entry, <tt>null</tt> is returned.  Note that this implementation
    /// requires linear time in the map's size.
    /// </summary>
    /// <remarks>Returns <tt>null</tt> if the map contains no mapping for this key.</remarks>
    /// <param name="key">key whose associated value is to be returned.</param>
    /// <returns>the value to which this map maps the key</returns>
    public virtual Object GetValue(Object key)
    {
        // A null result is ambiguous: it is returned both for a missing key and for a key mapped
        // to null, so callers needing the difference must also call ContainsKey.
        IToggleable it = CollectionExtensions.AsIterator<object>(GetEntries());
        while (it.IsEnabled())
        {
            IKeyValuePair entry = (IKeyValuePair)it.GetValue();
            Object k = entry.Key();
            if ((key == null ? k == null : key.Equals(k)))
                return entry.Value();
        }
        return null;
    }

    /// <summary>
    /// Associates the specified value with the specified key in this map
    /// (optional operation).  If the map previously contained a mapping for
    /// this key, the old value is replaced by the specified value.
    /// </summary>
    /// <remarks>This implementation always throws a <see cref="NotSupportedException"/>.
    /// </remarks>
    /// <param name="key">key with which the specified value is to be associated.
    /// Null is allowed only if this Map can contain null key</param>
    /// <param name="value">value to be associated with the specified key</param>
    /// <returns></returns>
    public virtual Object Put(Object key, Object value)
    {
        // Put is the only write path: Add, the indexer setter and PutAll all route here, so a
        // subclass that leaves it alone gets a read-only map whose writes throw
        // NotSupportedException.
        throw new NotSupportedException("Put is not supported by this map.");
    }

    /// <summary>
    /// Removes the mapping for this key from this map if it is present
    /// (optional operation).   More formally, if this map contains a mapping
    /// from key <tt>k</tt> to value <tt>v</tt> such that
    /// <code>(key==null ?  k==null : key.equals(k))</code>, that mapping
    /// is removed.  (The map can contain at most one such mapping.))
    /// <p/>
    /// Returns the value to which the map previously associated the key, or
    /// <tt>null</tt> if the map contained no mapping for this key.  (A
    /// <tt>null</tt> return can also indicate that the map previously
    /// associated <tt>null</tt> with the specified key if the implementation
    /// supports <tt>null</tt> values.)  The map will not contain a mapping for
    /// the specified key once the call returns.
    /// <p/>
    /// This implementation iterates over the entries searching for an
    /// entry with the specified key.  If such an entry is found, its value is
    /// obtained, the entry is removed
    /// from the collection (and the backing map) with the iterator's
    /// remove operation, and the saved value is returned.  If the
    /// iteration terminates without finding such an entry, <tt>null</tt> is
    /// returned.  Note that this implementation requires linear time in the
    /// map size.
    /// </summary>
    /// <param name="key">key whose mapping is to be removed from the map</param>
    /// <returns>the previous value associated with the key, or <tt>null</tt></returns>
    public virtual Object RemoveKey(Object key)
    {
        IToggleable it = CollectionExtensions.AsIterator<object>(GetEntries());
        while (it.IsEnabled())
        {
            IKeyValuePair entry = (IKeyValuePair)it.GetValue();
            Object k = entry.Key();
            // The reference check short-circuits Equals when the caller passes the very key object
            // stored in the map.
            if ((key == null ? k == null : key == k || key.Equals(k)))
            {
                // Removal goes through the entry iterator's Toggle, so the entry set must support
                // removal through its iterator or this call fails.
                it.Toggle();
                // The value is read from the entry after Toggle, so the entry object must keep its
                // value after being removed from the set.
                return entry.Value();
            }
        }
        return null;
    }

    /// <summary>
    /// Copies all of the mappings from the specified map to this map
    /// (optional operation).  These mappings will replace any mappings that
    /// this map had for any of the keys currently in the specified map.
    /// </summary>
    /// <remarks>
    /// This implementation iterates over the specified map's
    /// entries, and calls this map's put operation once
    /// for each entry returned by the iteration.
    /// </remarks>
    /// <param name="t">Mappings to be stored in this map.</param>
    public virtual void PutAll(IDictionary<object, object> t)
    {
        // Each mapping is written through the indexer, which calls Put; with the default Put the
        // first entry throws and nothing is copied.
        IToggleable it = CollectionExtensions.GetEntryIterator<object, object>(t);
        while (it.IsEnabled())
        {
            IKeyValuePair entry = (IKeyValuePair)it.GetValue();
            // Later entries replace earlier ones for equal keys, so the result follows the source
            // map's iteration order.
            this[entry.Key()] = entry.Value();
        }
    }

    /// <summary>
    /// Removes all mappings from this map (optional operation).
    /// </summary> 
    public virtual void Clear()
    {
        // Clearing relies on the entry set supporting Clear; both views' Clear methods also
        // delegate here.
        GetEntries().Clear();
    }


    /// <summary>
    /// Gets a set view of the keys contained in this map.
    /// </summary>
    /// <value>the keys contained in map</value>
    public virtual ICollection<object> Keys
    {
        get
        {
            // The view is created lazily and cached; it holds no copy, so it always reflects the
            // current contents of the map.
            if (KeySetCache == null)
            {

                KeySetCache = new KeySet(this);
            }

            return KeySetCache;
        }
    }

    /// <summary>
    /// Gets a collection view of the values contained in this map.
    /// </summary>
    /// <value>the values contained in map</value>
    public virtual ICollection<object> Values
    {
        get
        {
            // Like the key view, this is created once and cached, and it reads the live entries on
            // every call.
            if (ValuesCache == null)
            {

                ValuesCache = new ValueCollection(this);
            }

            return ValuesCache;
        }
    }

    /// <summary>
    /// Returns true if the passed object is a reference to itself or 
    /// both the obbject are of Map type and the set of entries are equal.
    /// </summary>
    /// <param name="other">object to be compared with this node.</param>
    /// <returns></returns>
    public override bool Equals(Object other)
    {
        if (other == this)
            return true;

        // Any IDictionary<object, object> may compare equal, not only AbstractMap instances, so
        // equality crosses implementations.
        if (!(other is IDictionary<object, object>))
            return false;

        IDictionary<object, object> map = (IDictionary<object, object>)other;
        // The count check lets the loop test only one direction: with equal sizes and unique keys,
        // every key here present there implies the same key sets.
        if (map.Count != Count)
            return false;

        IToggleable it = CollectionExtensions.GetEntryIterator<object, object>(this);
        while (it.IsEnabled())
        {
            IKeyValuePair entry = (IKeyValuePair)it.GetValue();
            Object key = entry.Key();
            // ContainsKey is checked first because a null from the other map's indexer cannot tell
            // a missing key from a null value.
            if (!map.ContainsKey(key))
            {
                return false;
            }
            Object value = entry.Value();
            // Values are compared with this map's value Equals; null matches only null.
            if (value == null ? map[key] != null : !value.Equals(map[key]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the hash code value for the map the object contains.
    /// </summary>
    /// <remarks>This implementation iterates over the entries and sums the hash code of each
    /// entry.</remarks>
    /// <returns></returns>
    public override int GetHashCode()
    {
        // Summing entry hashes makes the result independent of iteration order, so maps equal by
        // Equals get the same hash no matter how their entries are ordered.
        int h = 0;
        IToggleable e = CollectionExtensions.AsIterator<object>(GetEntries());
        while (e.IsEnabled())
        {
            object entry = e.GetValue();
            h += entry.GetHashCode();
        }
        return h;
    }

    public virtual Object Clone()
    {
        // MemberwiseClone is a shallow copy: the clone shares the entry storage of this map unless
        // a subclass overrides Clone to copy it.
        AbstractMap p = (AbstractMap)MemberwiseClone();
        // The cached views point at the source map, so they are reset here and rebuilt on first
        // use against the clone.
        p.KeySetCache = null;
        p.ValuesCache = null;

        return p;
    }

    /// <summary>
    /// Returns a string representaion for this map. The string representation consists of
    /// the type name followed by a list of key-value pairs in the order of the map's entries,
    /// enclosed in brackets ("[]"). Adjacent pairs are separated by the characters
    /// ", " (comma and space). Each key-value pairs is rendered as the key followed by
    /// an equals sign("=") followed by an associated value. A key that is this map itself
    /// is rendered as "(this Map)" alone.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        StringBuilder buf = new StringBuilder(this.GetType() + " [");
        IToggleable it = CollectionExtensions.AsIterator<object>(GetEntries());
        while (it.IsEnabled())
        {
            IKeyValuePair entry = (IKeyValuePair)it.GetValue();
            Object key = entry.Key();
            Object value = entry.Value();
            // A key or value that is this map is printed as a placeholder to stop endless
            // recursion through ToString.
            buf.Append(key == this ? "(this Map)" : LangSupport.ToStringOrNull(entry.Key()) + "=" +
                (value == this ? "(this Map)" : LangSupport.ToStringOrNull(entry.Value())));
            // Asking the iterator after reading the entry means the separator is written only
            // between entries, never after the last.
            if (it.IsEnabled())
                buf.Append(", ");
        }
        buf.Append("]");
        return buf.ToString();
    }

    #region IDictionary Members

    public void Add(object key, object value)
    {
        Put(key, value);
    }

    /// <summary>
    /// Removes the mapping for this key from this map if it is present. 
    /// More formally, if this map contains a mapping from key <tt>k</tt> to 
    /// value <tt>v</tt> such that <code>(key==null ?  k==null : key.equals(k))</code>,
    /// that mapping is removed. (The map can contain at most one such mapping.)
    /// </summary>
    /// <param name="key"></param>
    /// <returns><tt>true</tt> if the number of mappings changed.</returns>
    bool IDictionary<object, object>.Remove(object key)
    {
        // The count before and after decides the result, because RemoveKey returns null both for a
        // missing key and for a key mapped to null.
        int oldSize = this.Count;
        RemoveKey(key);

        return this.Count != oldSize;
    }

    #endregion

    #region System.Collections.IDictionary Members

    public object this[object key]
    {
        get
        {
            return GetValue(key);
        }
        set
        {
            Put(key, value);
        }
    }
    #endregion


    #region IDictionary Members

    public bool TryGetValue(object key, out object value)
    {
        // For a missing key, value is set to null; the map is scanned twice, once here and once in
        // ContainsKey.
        value = GetValue(key);
        return ContainsKey(key);
    }

    #endregion

    #region IDictionary<object,object> Members

    public void Add(KeyValuePair<object, object> item)
    {
        Put(item.Key, item.Value);
    }

    public bool Contains(KeyValuePair<object, object> item)
    {
        // ContainsKey is needed so that a pair with a null value does not match a key that is
        // absent.
        return ContainsKey(item.Key) && object.Equals(GetValue(item.Key), item.Value);
    }

    /// <summary>
    /// No bounds check is made; an array too short for Count entries from arrayIndex throws
    /// IndexOutOfRangeException after writing part of them.
    /// </summary>
    public void CopyTo(KeyValuePair<object, object>[] array, int arrayIndex)
    {
        IEnumerator<KeyValuePair<object, object>> i = GetEnumerator();
        while (i.MoveNext())
        {
            array[arrayIndex++] = i.Current;
        }
    }

    public bool Remove(KeyValuePair<object, object> item)
    {
        if (!Contains(item))
        {
            return false;
        }
        RemoveKey(item.Key);
        return true;
    }

    public bool IsReadOnly
    {
        // Always false even though the default Put throws; writability depends on the subclass.
        get { return false; }
    }

    #endregion

    #region IEnumerable<KeyValuePair<object,object>> Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<KeyValuePair<object, object>> GetEnumerator()
    {
        // The cast requires every subclass's GetEntries to return an AbstractSet; any other
        // IObjectSet throws InvalidCastException on enumeration.
        return new EntryEnumerator((AbstractSet)GetEntries());
    }

    protected AbstractMap()
    {
    }

    private sealed class EntryEnumerator : IEnumerator, IDisposable, IEnumerator<KeyValuePair<object, object>>
    {
        readonly AbstractSet entrySet;
        IToggleable entryIter;
        IKeyValuePair entry;
        bool validCurrent;

        public EntryEnumerator(AbstractSet entrySet)
        {
            this.entrySet = entrySet;
            entryIter = entrySet.GetIterator();
            // validCurrent starts true so the first MoveNext reads from the iterator; it goes
            // false at the end or after Dispose and stays so until Reset.
            validCurrent = true;
        }


        public void Dispose()
        {
            entry = null;
            validCurrent = false;
            entryIter = null;
        }

        public bool MoveNext()
        {
            // Once validCurrent is false, MoveNext keeps returning false without touching the
            // iterator, which Dispose may have nulled.
            if (validCurrent && entryIter.IsEnabled())
            {
                entry = (IKeyValuePair)entryIter.GetValue();
                return true;
            }
            validCurrent = false;
            return false;
        }

        public void Reset()
        {
            entryIter = entrySet.GetIterator();
            validCurrent = true;
        }

        public KeyValuePair<object, object> Current
        {
            get
            {
                // Current throws before the first MoveNext, after the end and after Dispose,
                // because entry is null or validCurrent is false.
                if (!validCurrent || entry == null)
                {
                    throw new InvalidOperationException("Enumerator is in an invalid state.");
                }
                // A new KeyValuePair is built on each read, so later changes to the entry do not
                // show up in a value already returned.
                return new KeyValuePair<object, object>(entry.Key(), entry.Value());
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }
    }

    #endregion

    #region KeySet private class

    /// <summary>
    /// An AbstractSet implementation for the Keys collection
    /// it points to the Abstract Map Object it belongs to.
    /// </summary>
    private class KeySet : AbstractSet
    {
        private readonly AbstractMap _map;
        public override bool Add(Object key)
        {
            // Keys cannot be added without values, so the key view rejects additions.
            throw new NotSupportedException("Add is not supported by this set.");
        }

        public override bool AddAll(ICollection<object> keys)
        {
            throw new NotSupportedException("AddAll is not supported by this set.");
        }

        public override void Clear()
        {
            _map.Clear();
        }

        public override bool Contains(Object item)
        {
            return _map.ContainsKey(item);
        }

        public override bool ContainsAll(ICollection<object> objects)
        {
            IToggleable it = CollectionExtensions.AsIterator<object>(objects);
            while (it.IsEnabled())
            {
                Object element = it.GetValue();
                if (!Contains(element))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool IsEmpty()
        {
            return _map.IsEmpty();
        }

        public override IToggleable GetIterator()
        {
            // Each key iterator wraps a fresh entry iterator, so removing through it removes the
            // whole mapping from the map.
            return new KeyIterator(CollectionExtensions.AsIterator<object>(_map.GetEntries()));
        }

        /// <summary>
        /// Iterator that returns the key of each entry of the underlying
        /// entry iterator.
        /// </summary>
        private sealed class KeyIterator : IteratorWrapper
        {
            public KeyIterator(IToggleable entryIter): base(entryIter)
            {
            }

            public override Object GetValue()
            {
                return ((IKeyValuePair)_base.GetValue()).Key();
            }
        }

        public override bool Remove(Object item)
        {
            IToggleable e = GetIterator();
            while (e.IsEnabled())
            {
                Object key = e.GetValue();
                if (item == null ? key == null : item.Equals(key))
                {
                    e.Toggle();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The iterator form Toggle removes each mapping whose key is not in the given collection.
        /// </summary>
        public override bool RetainAll(ICollection<object> objects)
        {
            IToggleable e = GetIterator();
            while (e.IsEnabled())
            {
                Object key = e.GetValue();
                if (!objects.Contains(key))
                {
                    e.Toggle();
                }
            }
            // Always returns true, whether or not any mapping was removed.
            return true;
        }

        public override int Count
        {
            get
            {
                return _map.Count;
            }
        }

        public override Object[] ToArray()
        {
            // Entries are copied once and then mapped to keys, so key order follows the entry
            // set's order.
            Object[] entries = CollectionExtensions.ToArray<object>(_map.GetEntries());

            Object[] keys = new Object[entries.Length];

            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = ((IKeyValuePair)entries[i]).Key();
            }
            return keys;
        }

        public override Array ToArray(Array arrayIn)
        {
            int size = Count;
            Array arrayOut;

            // A fresh array of the caller's element type is made only when the given one is too
            // small; otherwise the caller's array is filled in place.
            if (size > arrayIn.Length)
            {
                arrayOut = LangSupport.NewArray(arrayIn.GetType().GetElementType(), size);
            }
            else
            {
                arrayOut = arrayIn;
            }

            Object[] entries = CollectionExtensions.ToArray<object>(_map.GetEntries());

            for (int i = 0; i < size; i++)
            {
                arrayOut.SetValue(((IKeyValuePair)entries[i]).Key(), i);
            }

            if (arrayOut.Length > size)
            {
                // When the array is larger than the key count, the slot just past the last key is
                // set to null to mark the end; slots after it are left as they were.
                arrayOut.SetValue(null, size);
            }

            return arrayOut;

        }

        internal KeySet(AbstractMap thsMap)
        {
            _map = thsMap;
        }
    }   //KeySet ends here

    #endregion

    /// <summary>
    /// Abstract IteratorWrapper that is ancestor for the iterators requiring
    /// the entries to be converted to their corresponding
    /// Key or Value objects.
    /// </summary>
    internal abstract class IteratorWrapper : IToggleable
    {
        /// <summary>
        /// Both wrappers delegate IsEnabled and Toggle here, so removal through a key or value
        /// iterator removes the underlying entry.
        /// </summary>
        protected readonly IToggleable _base;

        /// <summary>
        /// The wrapped iterator under the name the tree map's views use.
        /// </summary>
        protected IToggleable iterator { get { return _base; } }

        public abstract Object GetValue();

        /// <summary>
        /// Creates new Object as references to the passed Iterator
        /// </summary>
        /// <param name="iter">Iterator Object</param>
        protected IteratorWrapper(IToggleable iter)
        {
            _base = iter;
        }

        public virtual bool IsEnabled()
        {
            return _base.IsEnabled();
        }

        public virtual void Toggle()
        {
            _base.Toggle();
        }
    }


    #region ValueCollection Private Class

    /// <summary>
    /// Specialized collecion that sits onto a AbstractMap, used for
    /// viewing its values.
    /// </summary>
    private class ValueCollection : AbstractCollection
    {
        #region constructors
        internal ValueCollection(AbstractMap map)
        {
            _map = map;
        }
        private readonly AbstractMap _map;
        #endregion constructors

        #region methods 

        public override bool Add(Object value)
        {
            throw new NotSupportedException("Add is not supported by this set.");
        }

        public override bool AddAll(ICollection<object> values)
        {
            throw new NotSupportedException("AddAll is not supported by this set.");
        }

        public override void Clear()
        {
            _map.Clear();
        }

        public override bool Contains(Object item)
        {
            // Linear in the map size, as it scans every entry.
            return _map.ContainsValue(item);
        }

        public override IToggleable GetIterator()
        {
            return new ValueIterator(CollectionExtensions.AsIterator<object>(_map.GetEntries()));
        }

        /// <summary>
        /// Iterator that returns the value of each entry of the underlying
        /// entry iterator.
        /// </summary>
        private sealed class ValueIterator : IteratorWrapper
        {
            /// <summary>
            /// ValueIterator constructor passes the entry iterator of the map to the
            /// IteratorWrapper
            /// </summary>
            /// <param name="iterBase">Iterator Object</param>
            public ValueIterator(IToggleable iterBase): base(iterBase)
            {
            }

            public override Object GetValue()
            {
                return ((IKeyValuePair)_base.GetValue()).Value();
            }

        }   //ValueIterator ends here

        public override bool Remove(Object value)
        {
            IToggleable e = GetIterator();
            while (e.IsEnabled())
            {
                Object element = e.GetValue();
                // Only the first mapping whose value matches is removed, even if several keys
                // share that value.
                if (value == null ? element == null : value.Equals(element))
                {
                    e.Toggle();
                    return true;
                }
            }
            return false;
        }

        public override bool RemoveAll(ICollection<object> values)
        {
            bool changed = false;
            IToggleable e = GetIterator();
            while (e.IsEnabled())
            {
                Object element = e.GetValue();
                // Every mapping whose value is in the given collection is removed, so one value
                // may remove several mappings.
                if (values.Contains(element))
                {
                    e.Toggle();
                    if (!changed)
                        changed = true;
                }
            }
            return changed;
        }
        
        public override bool RetainAll(ICollection<object> values)
        {
            bool changed = false;
            IToggleable e = GetIterator();
            while (e.IsEnabled())
            {
                Object element = e.GetValue();
                if (!values.Contains(element))
                {
                    e.Toggle();
                    if (!changed)
                        changed = true;
                }
            }
            return changed;
        }
        
        public override int Count
        {
            get 
            {
                return _map.Count;
            }
        }

        #endregion methods
    }   //ValueCollection ends here

    #endregion ValueCollection Private Class


}
