using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Util;

/// <summary>
/// An array-backed min-heap that starts at index 1, so the children of slot k are 2k and 2k+1.
/// </summary>
internal class KeyedBinaryHeap
{
	public class HeapNode
	{
		internal object key;
		internal object value;
		internal int Index;

		internal HeapNode(object pri, object val, int index)
		{
			key = pri;
			value = val;
			this.Index = index;
		}

		public virtual object Value
		{
			get
			{
				return this.value;
			}
		}

		public virtual object Key
		{
			get
			{
				return key;
			}
		}
	}

	private HeapNode[] heapArray;
	private int size;
	private int maxsize;
	private IComparer<object> comparer;

	public KeyedBinaryHeap(int num, IComparer<object> comparer)
	{
		// There are two extra slots: slot 0 is the sentinel for SiftUp and slot size+1 is a copy
		// used by SiftDown.
		heapArray = new HeapNode[num + 2];
		size = 0;
		maxsize = num;
		this.comparer = comparer;
	}

	public virtual IList<object> Items
	{
		get
		{
			var list = new List<object>();
			for (int i = 1; i <= size; i++)
			{
				list.Add(heapArray[i].value);
			}
			return list;
		}
	}

	/// <summary>
	/// Inserts a priority and the corresponding object into the heap.</summary>
	/// <returns>
	/// The heap entry corresponding to the insertion
	/// </returns>
	public virtual HeapNode Add(object obj1, object obj2)
	{
		HeapNode newEntry;

		// When the heap is full the array grows by 1024 entries and every slot is copied.
		if (size == maxsize)
		{
			maxsize += 1024;
			var heaparray = new HeapNode[maxsize + 2];
			Array.Copy(heapArray, 0, heaparray, 0, heapArray.Length);
			heapArray = heaparray;
		}
		size++;
		newEntry = new HeapNode(obj1, obj2, size);
		SiftUp(size, newEntry);
		return newEntry;
	}

	/// <summary>
	/// Removes all elements from the heap.</summary>
	public virtual void Clear()
	{
		for (int i = heapArray.Length - 1; i >= 0; i--)
		{
			heapArray[i] = null;
		}
		size = 0;
	}

	/// <summary>
	/// Pushes an element up to its corresponding position.</summary>
	/// <param name="pos">the position of the element</param>
	/// <param name="entry">the entry of the element</param>
	internal virtual void SiftUp(int pos, HeapNode entry)
	{
		// Placing the entry at slot 0 stops the loop at the root, because comparing an entry with
		// itself is never greater than zero.
		heapArray[0] = entry;
		int k = pos / 2;
		HeapNode entry2 = heapArray[k];
		while (comparer.Compare(entry2.key, entry.key) > 0)
		{
			heapArray[pos] = entry2;
			entry2.Index = pos;
			pos = k;
			k = k >> 1;
			entry2 = heapArray[k];
		}
		heapArray[pos] = entry;
		entry.Index = pos;
	}

	/// <summary>
	/// Pushes an element down to its corresponding position.</summary>
	/// <param name="pos">the position of the element</param>
	/// <param name="entry">the entry of the element</param>
	internal virtual void SiftDown(int pos, HeapNode entry)
	{
		int k = pos << 1;
		// The last entry is duplicated past the end so that the k+1 child read stays inside the
		// array.
		heapArray[size + 1] = heapArray[size];
		while (k <= size)
		{
			HeapNode entry2 = heapArray[k];
			if (k < size && comparer.Compare(heapArray[k + 1].key, entry2.key) < 0)
			{
				entry2 = heapArray[++k];
			}
			if (comparer.Compare(entry.key, entry2.key) <= 0)
			{
				break;
			}
			heapArray[pos] = entry2;
			entry2.Index = pos;
			pos = k;
			k = k << 1;
		}
		heapArray[pos] = entry;
		entry.Index = pos;
	}

	/// <summary>
	/// Removes the given entry from the heap.</summary>
	/// <param name="entry">the entry of the element to be deleted</param>
	public virtual void Remove(HeapNode entry)
	{
		// Fills the hole with the last entry, then sifts it down or up depending on how its key
		// compares with the removed key. Removing an entry that is not in the heap corrupts it.
		HeapNode lastEntry = heapArray[size];

		heapArray[size] = null;
		size--;
		if (entry != lastEntry)
		{
			if (comparer.Compare(lastEntry.key, entry.key) > 0)
			{
				SiftDown(entry.Index, lastEntry);
			}
			else
			{
				SiftUp(entry.Index, lastEntry);
			}
		}
	}

	/// <summary>
	/// Changes the priority of an element in the heap.</summary>
	/// <param name="entry">the element to be changed</param>
	/// <param name="obj1">the new key whose priority is to be associated</param>
	public virtual void DecreaseKey(HeapNode entry, object obj1)
	{
		// Only valid when the new key is not larger than the old one, since it only sifts up.
		entry.key = obj1;
		SiftUp(entry.Index, entry);
	}

	public virtual void Update(HeapNode entry, object obj)
	{
		if (comparer.Compare(obj, entry.key) < 0)
		{
			DecreaseKey(entry, obj);
		}
		else
		{
			IncreaseKey(entry, obj);
		}
	}

	public virtual void IncreaseKey(HeapNode entry, object obj)
	{
		entry.key = obj;
		SiftDown(entry.Index, entry);
	}

	/// <summary>
	/// Returns the entry which has lowest associated priority.</summary>
	public virtual HeapNode GetMin()
	{
		// Returns null when the heap is empty.
		return heapArray[1];
	}

	public virtual bool IsEmpty
	{
		get
		{
			return size == 0;
		}
	}

	public virtual int GetCount()
	{
		return size;
	}
}
