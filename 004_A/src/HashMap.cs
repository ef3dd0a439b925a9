/*
 * Implements a separately chained hash table from object keys to object values, with at most one
 * null key. Keys go through SpreadHash, and IndexFor masks them into a power-of-two bucket array.
 * Put pushes new entries onto a bucket chain and calls Resize to double the array once size passes
 * threshold. Lookups, removals and PutAll recompute or reuse the same stored Hash, so an entry's
 * bucket is Hash masked by the current length. Insertions, removals and non-empty clears bump
 * ModCount, which the entry-set iterator checks so it fails fast when the map changes under it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal class HashMap : AbstractMap, ICloneable
{
	public override int Count
	{
		get
		{
			return this.size;
		}
	}

	public HashMap()
	{
		this.loadFactor = 0.75f;
		this.table = new HashMap.Entry[16];
		// The default table has 16 buckets with threshold 16 × 0.75 = 12, so the 13th new key
		// doubles the table.
		this.threshold = LangSupport.TruncateToInt(12f);
	}

	public HashMap(int initialCapacity) : this(initialCapacity, 0.75f)
	{
	}

	public HashMap(int initialCapacity, float loadFactor)
	{
		if (initialCapacity < 0)
		{
			throw new ArgumentException("Initial capacity must be >= 0");
		}
		if (loadFactor <= 0f)
		{
			throw new ArgumentException("loadFactor must be greater than 0");
		}
		// RoundUpToPowerOfTwo(0) would return 0, which leaves no bucket for IndexFor to select, so
		// zero is raised to one bucket.
		if (initialCapacity == 0)
		{
			initialCapacity = 1;
		}
		this.loadFactor = loadFactor;
		int capacity = HashMap.RoundUpToPowerOfTwo(initialCapacity);
		this.table = new HashMap.Entry[capacity];
		// The threshold comes from the requested capacity, not the rounded table length:
		// initialCapacity 10 with load factor 0.75 gives a 16-bucket table but a threshold of 7.
		this.threshold = LangSupport.TruncateToInt((float)initialCapacity * loadFactor);
	}

	public HashMap(IDictionary<object, object> map)
	{
		this.loadFactor = 0.75f;
		int count = map.Count;
		// Sizes the table so that count entries fit under the threshold. Count 12 gives 12 / 0.75
		// = 16, plus 1 is 17, rounded up to 32 buckets with threshold 24. An empty map gives one
		// bucket with threshold 0.
		int capacity = HashMap.RoundUpToPowerOfTwo(LangSupport.TruncateToInt(count / this.loadFactor) + 1);
		this.table = new HashMap.Entry[capacity];
		this.threshold = LangSupport.TruncateToInt(this.loadFactor * (float)capacity);
		this.PutAll(map);
	}

	/// <summary>
	/// Returns the smallest power of two not below value, for inputs 1 through 2^30. Decrementing
	/// first keeps exact powers unchanged, the shifts copy the highest set bit into every lower
	/// bit, and the increment carries into the next power. For 10: 9 is 1001, smeared to 1111 = 15,
	/// plus 1 gives 16, while 16 stays 16.
	/// </summary>
	private static int RoundUpToPowerOfTwo(int value)
	{
		value--;
		value = (value >> 1 | value);
		value = (value >> 2 | value);
		value = (value >> 4 | value);
		value = (value >> 8 | value);
		value = (value >> 16 | value);
		value++;
		return value;
	}

	/// <summary>
	/// Masking with length − 1 equals hash modulo length only because the table length is a power
	/// of two, and it gives a non-negative index even for negative hashes: hash 37 with 16 buckets
	/// lands in bucket 5.
	/// </summary>
	private int IndexFor(int hash)
	{
		return hash & (this.table.Length - 1);
	}

	/// <summary>
	/// Folds higher bits of the hash code into the low bits, using unsigned shifts so no sign bits
	/// are copied in. This makes IndexFor, which keeps only the low bits, depend on the whole hash
	/// code. Every path that stores or compares Hash must use this same function.
	/// </summary>
	private static int SpreadHash(int hash)
	{
		hash = (hash ^ (int)((uint)hash >> 24) ^ (int)((uint)hash >> 16) ^ (int)((uint)hash >> 8));
		return hash ^ (int)((uint)hash >> 4);
	}

	public override bool IsEmpty()
	{
		return this.size == 0;
	}

	public override bool ContainsKey(object key)
	{
		int hash;
		// A null key is never hashed: it has Hash 0 and lives in bucket 0. A non-null key whose
		// spread hash is 0 can sit there too, so the key itself is compared as well.
		if (key == null)
		{
			hash = 0;
			for (HashMap.Entry entry = this.table[0]; entry != null; entry = entry.Next)
			{
				if (entry.Hash == 0 && entry.EntryKey == key)
				{
					return true;
				}
			}
		}
		else
		{
			hash = HashMap.SpreadHash(key.GetHashCode());
			int index = this.IndexFor(hash);
			for (HashMap.Entry entry = this.table[index]; entry != null; entry = entry.Next)
			{
				// Checking the stored Hash first skips Equals for most colliding entries, and
				// reference equality is tried before Equals.
				if (entry.Hash == hash && (entry.EntryKey == key || key.Equals(entry.EntryKey)))
				{
					return true;
				}
			}
		}
		return false;
	}

	public override bool ContainsValue(object value)
	{
		// Values are not indexed, so this walks every bucket and chain. A null value matches only
		// entries that hold null.
		HashMap.Entry[] entries = this.table;
		for (int i = entries.Length - 1; i >= 0; i--)
		{
			for (HashMap.Entry entry = entries[i]; entry != null; entry = entry.Next)
			{
				if ((value == null) ? (entry.EntryValue == null) : 
					(entry.EntryValue == value || value.Equals(entry.EntryValue)))
				{
					return true;
				}
			}
		}
		return false;
	}

	public override object GetValue(object key)
	{
		// Returns null both for a missing key and for a key mapped to null; ContainsKey tells the
		// two apart.
		HashMap.Entry entry = this.GetEntry(key);
		if (entry != null)
		{
			return entry.EntryValue;
		}
		return null;
	}

	private HashMap.Entry GetEntry(object key)
	{
		// An empty map returns at once without hashing the key.
		if (this.size == 0)
		{
			return null;
		}
		HashMap.Entry[] entries = this.table;
		// Null keys are only ever stored in bucket 0, so only that chain is searched.
		if (key == null)
		{
			HashMap.Entry entry;
			for (entry = entries[0]; entry != null; entry = entry.Next)
			{
				if (entry.EntryKey == null)
				{
					return entry;
				}
			}
		}
		else
		{
			int hash = HashMap.SpreadHash(key.GetHashCode());
			HashMap.Entry entry;
			for (entry = entries[hash & entries.Length - 1]; entry != null; entry = entry.Next)
			{
				if (entry.Hash == hash && (entry.EntryKey == key || key.Equals(entry.EntryKey)))
				{
					return entry;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the previous value when the key exists, otherwise null, so a null result cannot tell
	/// a new key from one mapped to null.
	/// </summary>
	public override object Put(object key, object value)
	{
		int hash;
		int index;
		HashMap.Entry first;
		if (key == null)
		{
			hash = 0;
			index = 0;
			first = this.table[0];
		}
		else
		{
			hash = HashMap.SpreadHash(key.GetHashCode());
			index = hash & this.table.Length - 1;
			first = this.table[index];
		}
		// Replacing a value in place is not a structural change, so this path leaves size and
		// ModCount untouched and live iterators keep working.
		for (HashMap.Entry entry = first; entry != null; entry = entry.Next)
		{
			if (entry.Hash == hash && (entry.EntryKey == key || (key != null && key.Equals(entry.EntryKey))))
			{
				object oldValue = entry.EntryValue;
				entry.EntryValue = value;
				return oldValue;
			}
		}
		// The new entry becomes the head of its chain. The size check runs after inserting, so
		// with threshold 12 the 13th key triggers the doubling; index was computed for the old
		// table and is not used afterwards.
		this.table[index] = new HashMap.Entry(this, hash, key, value, first);
		this.size++;
		if (this.size > this.threshold)
		{
			this.Resize();
		}
		this.ModCount++;
		return null;
	}

	/// <summary>
	/// Doubles the table and relinks each existing entry, rather than copying it, into bucket Hash
	/// &amp; (new length − 1), so no hash codes are recomputed. An entry from bucket 5 of 16 goes
	/// to bucket 5 or 21 of 32, decided by one more bit of Hash. Entries are pushed at bucket
	/// heads, so a chain's order can reverse.
	/// </summary>
	private void Resize()
	{
		HashMap.Entry[] oldTable = this.table;
		HashMap.Entry[] newTable = new HashMap.Entry[oldTable.Length * 2];
		this.threshold = LangSupport.TruncateToInt((float)newTable.Length * this.loadFactor);
		int mask = newTable.Length - 1;
		for (int i = 0; i < oldTable.Length; i++)
		{
			HashMap.Entry entry = oldTable[i];
			while (entry != null)
			{
				int index = entry.Hash & mask;
				HashMap.Entry next = entry.Next;
				entry.Next = newTable[index];
				newTable[index] = entry;
				entry = next;
			}
		}
		this.table = newTable;
	}

	/// <summary>
	/// Returns the removed value, or null when the key is absent; a key mapped to null also returns
	/// null.
	/// </summary>
	public override object RemoveKey(object key)
	{
		int hash;
		int index;
		if (key == null)
		{
			hash = 0;
			index = 0;
		}
		else
		{
			hash = HashMap.SpreadHash(key.GetHashCode());
			index = this.IndexFor(hash);
		}
		// previous trails entry so the match can be unlinked. When the match is the bucket head,
		// previous stays null and the bucket slot itself is repointed.
		HashMap.Entry previous = null;
		HashMap.Entry entry;
		for (entry = this.table[index]; entry != null; entry = entry.Next)
		{
			if (entry.Hash == hash && ((key == null) ? (entry.EntryKey == null) : 
				(key == entry.EntryKey || key.Equals(entry.EntryKey))))
			{
				break;
			}
			previous = entry;
		}
		if (entry == null)
		{
			return null;
		}
		if (previous != null)
		{
			previous.Next = entry.Next;
		}
		else
		{
			this.table[index] = entry.Next;
		}
		this.size--;
		this.ModCount++;
		return entry.EntryValue;
	}

	public override void PutAll(IDictionary<object,  object> map)
	{
		if (map.Count <= 0)
		{
			return;
		}

		// Another HashMap is copied bucket by bucket, reusing each source entry's stored Hash
		// because both maps use the same SpreadHash. The map itself is excluded here and takes the
		// generic path below.
		if (map is HashMap && (map as HashMap) != this)
		{
			HashMap other = map as HashMap;
			for (int i = 0; i < other.table.Length; i++)
			{
				HashMap.Entry source;
				for (source = other.table[i]; source != null; source = source.Next)
				{
					object key = source.EntryKey;
					object value = source.EntryValue;
					int hash = source.Hash;
					int index;
					if (key == null)
					{
						index = 0;
					}
					else
					{
						index = this.IndexFor(hash);
					}
					HashMap.Entry target;
					for (target = this.table[index]; target != null; target = target.Next)
					{
						if (target.Hash == hash && (target.EntryKey == key || (key != null && key.Equals(target.EntryKey))))
						{
							target.EntryValue = value;
							break;
						}
					}
					// target is null only when the inner loop ran off the end of the chain without
					// a match. The key is then new and is inserted and counted as Put does; a
					// match was already updated in place above.
					if (target == null)
					{
						this.table[index] = new HashMap.Entry(this, hash, key, value, this.table[index]);
						this.size++;
						if (this.size > this.threshold)
						{
							this.Resize();
						}
						this.ModCount++;
					}
				}
			}
			return;
		}
		// Any other dictionary is walked through its entry iterator, and each pair is stored
		// through the indexer.
		IToggleable iterator = CollectionExtensions.GetEntryIterator<object, object>(map);
		while (iterator.IsEnabled())
		{
			IKeyValuePair pair = (IKeyValuePair)iterator.GetValue();
			this[pair.Key()] = pair.Value();
		}
	}

	/// <summary>
	/// Empties every bucket but keeps the current capacity and threshold; clearing an empty map
	/// does not bump ModCount.
	/// </summary>
	public override void Clear()
	{
		if (this.size > 0)
		{
			for (int i = 0; i < this.table.Length; i++)
			{
				this.table[i] = null;
			}
			this.size = 0;
			this.ModCount++;
		}
	}

	public override IObjectSet GetEntries()
	{
		return new HashMap.EntrySetView(this);
	}

	/// <summary>
	/// Gives the clone its own bucket array and fresh entry objects in the same chain order, so
	/// structural changes to either map leave the other alone. Keys and values are the same object
	/// references in both. ModCount is reset because no iterator exists on the clone yet.
	/// </summary>
	public override object Clone()
	{
		HashMap.Entry[] entries = this.table;
		HashMap clone = (HashMap)base.Clone();
		clone.ModCount = 0;
		if (entries != null)
		{
			clone.table = new HashMap.Entry[entries.Length];
			for (int i = 0; i < entries.Length; i++)
			{
				HashMap.Entry previous = null;
				HashMap.Entry entry;
				for (entry = entries[i]; entry != null; entry = entry.Next)
				{
					HashMap.Entry copy = new HashMap.Entry(this, entry.Hash, entry.EntryKey, entry.EntryValue, null);
					if (previous == null)
					{
						clone.table[i] = copy;
					}
					else
					{
						previous.Next = copy;
					}
					previous = copy;
				}
			}
		}
		return clone;
	}

	/// <summary>
	/// Counts structural changes (insertions, removals and non-empty clears); EntryIterator
	/// compares it against its snapshot.
	/// </summary>
	internal int ModCount;
	private const int DefaultCapacity = 16;
	/// <summary>
	/// Bucket array whose length stays a power of two, as IndexFor requires.
	/// </summary>
	private HashMap.Entry[] table;
	private int size;
	/// <summary>
	/// Size above which Put and PutAll call Resize; it is recomputed from the new length after each
	/// doubling.
	/// </summary>
	private int threshold;
	private readonly float loadFactor;
	private const float DefaultLoadFactor = 0.75f;

	/// <summary>
	/// One node of a bucket chain. Hash and key are fixed at creation so an entry never needs
	/// rehashing; only the value and the Next link change.
	/// </summary>
	private class Entry : IKeyValuePair
	{
		internal readonly int Hash;

		internal readonly object EntryKey;

		internal object EntryValue;

		internal HashMap.Entry Next;
		private readonly HashMap map;

		internal Entry(HashMap map, 
			int hash, object key, 
			object value, HashMap.Entry next)
		{
			this.map = map;
			this.Hash = hash;
			this.EntryKey = key;
			this.EntryValue = value;
			this.Next = next;
		}

		public virtual object Key()
		{
			return this.EntryKey;
		}

		public virtual object Value()
		{
			return this.EntryValue;
		}

		/// <summary>
		/// Equal to any IKeyValuePair with an equal key and an equal value, with nulls matching
		/// nulls. GetHashCode XORs the key and value hash codes so two equal entries hash alike.
		/// </summary>
		public override bool Equals(object other)
		{
			if (other == this)
			{
				return true;
			}
			if (other is IKeyValuePair)
			{
				IKeyValuePair pair = (IKeyValuePair)other;
				object key = pair.Key();
				return (key == this.EntryKey || (key != null && key.Equals(this.EntryKey))) && (pair.Value() == this.EntryValue || (this.EntryValue != null && this.EntryValue.Equals(pair.Value())));
			}
			return false;
		}
		public override int GetHashCode()
		{
			return ((this.EntryKey == null) ? 0 : this.EntryKey.GetHashCode()) ^ ((this.EntryValue == null) ? 0 : this.EntryValue.GetHashCode());
		}
	}

	/// <summary>
	/// Live set view over the map's entries. It holds no data of its own, so Count, Clear and
	/// removals act directly on the map.
	/// </summary>
	private class EntrySetView : AbstractSet
	{
		public override void Clear()
		{
			this.map.Clear();
		}
		public override bool Contains(object item)
		{
			// An item counts as contained only if its key maps to an entry whose current value
			// also equals the pair's value.
			if (item is IKeyValuePair)
			{
				IKeyValuePair pair = (IKeyValuePair)item;
				object key = pair.Key();
				HashMap.Entry entry = this.map.GetEntry(key);
				if (entry != null)
				{
					object value = pair.Value();
					object current = entry.EntryValue;
					return current == value || (current != null && current.Equals(value));
				}
			}
			return false;
		}
		/// <summary>
		/// The entry is removed only when both its key and its value match the pair.
		/// </summary>
		public override bool Remove(object item)
		{
			if (this.Contains(item))
			{
				// Contains has already confirmed that key and value match, so removing by key
				// removes exactly that entry.
				this.map.RemoveKey(((IKeyValuePair)item).Key());
				return true;
			}
			return false;
		}

		public override int Count
		{
			get
			{
				return this.map.size;
			}
		}

		public override IToggleable GetIterator()
		{
			return new HashMap.EntrySetView.EntryIterator(this);
		}
		internal EntrySetView(HashMap map)
		{
			this.map = map;
		}

		private readonly HashMap map;

		/// <summary>
		/// Walks the table bucket by bucket and each chain from head to tail, keeping nextEntry one
		/// step ahead of the entry last returned. Each call first compares the map's ModCount to
		/// its snapshot and throws CustomException if the map changed structurally other than
		/// through this iterator's own Toggle.
		/// </summary>
		private class EntryIterator : IToggleable
		{
			public virtual bool IsEnabled()
			{
				if (this.expectedModCount != this.set.map.ModCount)
				{
					throw new CustomException();
				}
				return this.nextEntry != null;
			}

			public virtual object GetValue()
			{
				if (this.expectedModCount != this.set.map.ModCount)
				{
					throw new CustomException();
				}
				HashMap.Entry result;
				if (this.nextEntry != null)
				{
					result = this.nextEntry;
					this.currentEntry = result;
					// At the end of a chain, AdvanceIndex moves to the next non-empty bucket. An
					// index of −1 means the last non-empty bucket is finished, so nextEntry
					// becomes null.
					if (this.nextEntry.Next == null)
					{
						this.AdvanceIndex();
						this.nextEntry = ((this.index < 0) ? null : this.set.map.table[this.index]);
					}
					else
					{
						this.nextEntry = this.nextEntry.Next;
					}
				}
				else
				{
					throw new System.InvalidOperationException("No more elements in the entry set");
				}
				// Returning an entry allows Toggle to remove it.
				this.removed = false;
				return result;
			}
			/// <summary>
			/// lastIndex, found at construction, marks the final non-empty bucket, so reaching it
			/// ends the walk without scanning trailing empty buckets.
			/// </summary>
			private void AdvanceIndex()
			{
				if (this.index == this.lastIndex)
				{
					this.index = -1;
					return;
				}
				int i = this.index + 1;
				while (i < this.set.map.table.Length)
				{
					if (this.set.map.table[i] != null)
					{
						this.index = i;
						return;
					}
					i++;
				}
			}
			public virtual void Toggle()
			{
				if (this.expectedModCount != this.set.map.ModCount)
				{
					throw new CustomException();
				}
				// removed blocks a second Toggle until GetValue returns another entry.
				if (this.removed)
				{
					throw new System.InvalidOperationException("Iterator not moved yet or current item already removed");
				}
				// nextEntry already points past currentEntry, so unlinking currentEntry leaves the
				// walk intact.
				this.set.Remove(this.currentEntry);
				// The removal bumped ModCount, so the snapshot is refreshed to keep this
				// iterator's own change from tripping the next check.
				this.expectedModCount = this.set.map.ModCount;
				this.removed = true;
			}
			/// <summary>
			/// Finds the first and last non-empty buckets. On an empty map neither loop assigns, so
			/// both stay 0, bucket 0 is null, and IsEnabled returns false at once.
			/// </summary>
			public EntryIterator(HashMap.EntrySetView set)
			{
				this.set = set;
				int i = 0;
				while (i < this.set.map.table.Length)
				{
					if (this.set.map.table[i] != null)
					{
						this.firstIndex = i;
						break;
					}
					i++;
				}
				for (i = this.set.map.table.Length - 1; i >= 0; i--)
				{
					if (this.set.map.table[i] != null)
					{
						this.lastIndex = i;
						break;
					}
				}
				this.expectedModCount = this.set.map.ModCount;
				this.index = this.firstIndex;
				this.nextEntry = this.set.map.table[this.firstIndex];
				this.currentEntry = this.set.map.table[this.firstIndex];
			}


			private int expectedModCount;
			private int firstIndex;
			private int lastIndex;
			private int index;
			private HashMap.Entry nextEntry;
			private HashMap.Entry currentEntry;
			private bool removed;

			private readonly HashMap.EntrySetView set;
		}
	}
}
