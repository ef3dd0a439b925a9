/*
 * Stores a set of objects as the keys of a private HashMap, each mapped to the shared sentinel
 * Present, and delegates every operation to that map.
 */
using System;
using System.Collections.Generic;

internal class HashSet : AbstractSet, ICloneable
{
	public override int Count
	{
		get
		{
			return this.map.Count;
		}
	}

	public HashSet()
	{
		this.map = new HashMap();
	}

	public HashSet(ICollection<object> collection)
	{
		this.map = new HashMap();
		this.AddAll(collection);
	}

	public HashSet(int initialCapacity)
	{
		this.map = new HashMap(initialCapacity);
	}

	public HashSet(int initialCapacity, float loadFactor)
	{
		this.map = new HashMap(initialCapacity, loadFactor);
	}
	public override bool Add(object item)
	{
		// Put returns Present when the key was already there and null for a new key, so the
		// comparison is true only for new items.
		return this.map.Put(item, HashSet.Present) != HashSet.Present;
	}
	public override void Clear()
	{
		this.map.Clear();
	}
	public override bool Contains(object item)
	{
		return this.map.ContainsKey(item);
	}
	public override bool IsEmpty()
	{
		return this.map.IsEmpty();
	}
	public override IToggleable GetIterator()
	{
		return CollectionExtensions.AsIterator<object>(this.map.Keys);
	}
	public override bool Remove(object item)
	{
		// Every stored value is Present and never null, so a non-null result means the item was
		// present and has been removed.
		return this.map.RemoveKey(item) != null;
	}

	public virtual object Clone()
	{
		// MemberwiseClone alone would leave both sets sharing one map, so the clone's map is
		// replaced by a clone of this map.
		HashSet clone = (HashSet)base.MemberwiseClone();
		clone.map = (HashMap)this.map.Clone();
		return clone;
	}

	private HashMap map;

	private static readonly object Present = new object();
}
