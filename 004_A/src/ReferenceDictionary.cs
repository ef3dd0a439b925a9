using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// A map that compares keys by reference instead of by Equals, so two distinct keys that are
/// equal by value are still two mappings.
/// </summary>
/// <remarks>
/// Like every <see cref="AbstractMap"/>, its indexer returns <c>null</c> for a key it does not
/// hold. Entries are iterated in the order their keys were first put. A null key is allowed.
/// </remarks>
internal class ReferenceDictionary : AbstractMap, ICloneable
{
    /// <summary>
    /// Stands for the null key in the index, which cannot hold null itself.
    /// </summary>
    private static readonly object NullKey = new object();

    private Dictionary<object, Entry> index;
    private Entry head;
    private Entry tail;
    private int modCount;
    private EntrySet entrySet;

    public ReferenceDictionary()
    {
        index = new Dictionary<object, Entry>(IdentityComparer.Instance);
    }

    private static object Mask(object key)
    {
        return key ?? NullKey;
    }

    public override int Count
    {
        get { return index.Count; }
    }

    public override bool IsEmpty()
    {
        return index.Count == 0;
    }

    public override bool ContainsKey(object key)
    {
        return index.ContainsKey(Mask(key));
    }

    public override object GetValue(object key)
    {
        Entry entry;
        return index.TryGetValue(Mask(key), out entry) ? entry.value : null;
    }

    /// <summary>
    /// Maps the key to the value, replacing the value of a mapping for the very same key.
    /// </summary>
    /// <returns>the previous value for the key, or <c>null</c></returns>
    public override object Put(object key, object value)
    {
        Entry entry;
        if (index.TryGetValue(Mask(key), out entry))
        {
            // Replacing a value is no structural change, so running iterators go on.
            object old = entry.value;
            entry.value = value;
            return old;
        }
        entry = new Entry(key, value);
        index.Add(Mask(key), entry);
        entry.prev = tail;
        if (tail == null)
        {
            head = entry;
        }
        else
        {
            tail.next = entry;
        }
        tail = entry;
        modCount++;
        return null;
    }

    /// <returns>the value the key was mapped to, or <c>null</c></returns>
    public override object RemoveKey(object key)
    {
        Entry entry;
        if (!index.TryGetValue(Mask(key), out entry))
        {
            return null;
        }
        RemoveEntry(entry);
        return entry.value;
    }

    private void RemoveEntry(Entry entry)
    {
        index.Remove(Mask(entry.key));
        // The removed entry keeps its own next link, so an iterator that stands on it can go on.
        if (entry.prev == null)
        {
            head = entry.next;
        }
        else
        {
            entry.prev.next = entry.next;
        }
        if (entry.next == null)
        {
            tail = entry.prev;
        }
        else
        {
            entry.next.prev = entry.prev;
        }
        modCount++;
    }

    public override void Clear()
    {
        if (index.Count > 0)
        {
            index.Clear();
            head = null;
            tail = null;
            modCount++;
        }
    }

    public override IObjectSet GetEntries()
    {
        if (entrySet == null)
        {
            entrySet = new EntrySet(this);
        }
        return entrySet;
    }

    /// <summary>
    /// Returns a new map with the same mappings, which changes independently of this one.
    /// </summary>
    public override object Clone()
    {
        ReferenceDictionary clone = (ReferenceDictionary)base.Clone();
        clone.index = new Dictionary<object, Entry>(IdentityComparer.Instance);
        clone.head = null;
        clone.tail = null;
        clone.modCount = 0;
        clone.entrySet = null;
        for (Entry entry = head; entry != null; entry = entry.next)
        {
            clone.Put(entry.key, entry.value);
        }
        return clone;
    }

    /// <summary>
    /// Compares by reference and hashes by identity.
    /// </summary>
    private sealed class IdentityComparer : IEqualityComparer<object>
    {
        internal static readonly IdentityComparer Instance = new IdentityComparer();

        public new bool Equals(object x, object y)
        {
            return x == y;
        }

        public int GetHashCode(object obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }

    private sealed class Entry : IKeyValuePair
    {
        internal readonly object key;
        internal object value;
        internal Entry prev;
        internal Entry next;

        internal Entry(object key, object value)
        {
            this.key = key;
            this.value = value;
        }

        public object Key()
        {
            return key;
        }

        public object Value()
        {
            return value;
        }

        /// <summary>
        /// Two entries are equal when they hold the same key object and the same value object.
        /// </summary>
        public override bool Equals(object other)
        {
            IKeyValuePair pair = other as IKeyValuePair;
            return pair != null && pair.Key() == key && pair.Value() == value;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(key) ^ RuntimeHelpers.GetHashCode(value);
        }

        public override string ToString()
        {
            return LangSupport.ToStringOrNull(key) + "=" + LangSupport.ToStringOrNull(value);
        }
    }

    /// <summary>
    /// The live set of the map's entries.
    /// </summary>
    private sealed class EntrySet : AbstractSet
    {
        private readonly ReferenceDictionary map;

        internal EntrySet(ReferenceDictionary map)
        {
            this.map = map;
        }

        public override int Count
        {
            get { return map.Count; }
        }

        public override IToggleable GetIterator()
        {
            return new EntryIterator(map);
        }

        public override bool Contains(object item)
        {
            IKeyValuePair pair = item as IKeyValuePair;
            if (pair == null)
            {
                return false;
            }
            Entry entry;
            return map.index.TryGetValue(Mask(pair.Key()), out entry) && entry.value == pair.Value();
        }

        public override bool Remove(object item)
        {
            if (!Contains(item))
            {
                return false;
            }
            map.RemoveKey(((IKeyValuePair)item).Key());
            return true;
        }

        public override void Clear()
        {
            map.Clear();
        }
    }

    /// <summary>
    /// Walks the entries in insertion order. A structural change of the map other than through
    /// this iterator's Toggle makes its next call throw.
    /// </summary>
    private sealed class EntryIterator : IToggleable
    {
        private readonly ReferenceDictionary map;
        private Entry nextEntry;
        private Entry lastReturned;
        private int expectedModCount;

        internal EntryIterator(ReferenceDictionary map)
        {
            this.map = map;
            nextEntry = map.head;
            expectedModCount = map.modCount;
        }

        public bool IsEnabled()
        {
            if (expectedModCount != map.modCount)
            {
                throw new CustomException();
            }
            return nextEntry != null;
        }

        public object GetValue()
        {
            if (expectedModCount != map.modCount)
            {
                throw new CustomException();
            }
            if (nextEntry == null)
            {
                throw new InvalidOperationException("No more elements in the entry set");
            }
            lastReturned = nextEntry;
            nextEntry = nextEntry.next;
            return lastReturned;
        }

        public void Toggle()
        {
            if (expectedModCount != map.modCount)
            {
                throw new CustomException();
            }
            if (lastReturned == null)
            {
                throw new InvalidOperationException("Iterator not moved yet or current item already removed");
            }
            map.RemoveEntry(lastReturned);
            lastReturned = null;
            expectedModCount = map.modCount;
        }
    }
}
