using System;

namespace A
{
	/// <summary> A thoroughly tested implementation of a priority queue with constant time
	/// minimum function and logarithmic time push and pop, based on a heap.
	/// <p>
	/// This <see cref="WID"/> keeps a list of entries, which can be inspected
	/// to read the key information for the nodes.
	/// </p>
	/// <p>An entry in the PriorityQueue can be removed on demand, if a valid handle
	/// to this entry is known.
	/// </p>  
	/// <p>This class contains the implementation of the priority queue.
	/// </p> 
	/// </summary>
	/// <seealso cref="WID">
	/// </seealso>
	internal class UID
	{
		/// <summary> List of pointers to entries in the queue.</summary>
		private UID.SID[] entries;
		/// <summary> Number of elements in the queue.</summary>
		private int size;
		/// <summary> Size of list of pointers to entries in the queue.</summary>
		private int capacity;
		/// <summary> Used for comparing of the entries of the priority queue.</summary>
		private System.Collections.IComparer comparer;
		
		public UID(int capacity, System.Collections.IComparer comparer)
		{
			// Slot 0 is used as a sentinel for sifting up and slot size+1 as scratch for sifting
			// down, so two slots are added; entries run from 1 to size.
			entries = new UID.SID[capacity + 2];
			size = 0;
			this.capacity = capacity;
			this.comparer = comparer;
			return ;
		}
		
		/// <summary> List of all entries in the priority queue.
		/// </summary>
		/// <returns> the list of entries in this <see cref="UID"/>.
		/// </returns>
		public virtual VK R()
		{
			// list to be returned
			ZHA ret = new ZHA();
			for (int i = 1; i <= size; i++)
			{
				ret.L(entries[i].bvs);
			}
			return ret;
		}
		
		public virtual UID.SID P(System.Object key, System.Object element)
		{
			// Capacity grows by 1024 at a time, and the extra two slots are kept.
			if (size == capacity)
			{
				// --- memory model ---
				capacity += 1024;
				UID.SID[] tmp = new UID.SID[capacity + 2];
				System.Array.Copy(entries, 0, tmp, 0, entries.Length);
				entries = tmp;
			}
			size++;
			UID.SID ret = new UID.SID(key, element, size);
			this.D(size, ret);
			return ret;
		}
		
		public virtual void  V()
		{
			for (int i = entries.Length - 1; i >= 0; i--)
			{
				entries[i] = null;
			}
			size = 0;
		}
		
		internal virtual void  D(int position, UID.SID entry)
		{
			/* --- make sentry --- */
			entries[0] = entry;
			
			int parent = position / 2;
			UID.SID tmp = entries[parent];
			
			while (comparer.Compare(tmp.bvt, entry.bvt) > 0)
			{
				/* move element down */
				entries[position] = tmp;
				tmp.R = position;
				position = parent;
				parent >>= 1;
				tmp = entries[parent];
			}
			
			entries[position] = entry;
			entry.R = position;
		}
		
		internal virtual void  P(int position, UID.SID entry)
		{
			int child = position << 1;
			// Copies the last entry one slot past the end so that reading entries[child + 1] stays
			// within the array.
			entries[size + 1] = entries[size];
			
			UID.SID tmp;
			while (child <= size)
			{
				tmp = entries[child];
				/* pick up element with smallest key value */
				if (child < size && comparer.Compare(entries[child + 1].bvt, tmp.bvt) < 0)
				{
					tmp = entries[++child];
				}
				if (comparer.Compare(entry.bvt, tmp.bvt) > 0)
				{
					entries[position] = tmp;
					tmp.R = position;
					position = child;
					child <<= 1;
				}
				else
					break;
			}
			
			entries[position] = entry;
			entry.R = position;
		}
		
		public virtual void  P(UID.SID entry)
		{
			/* takes the last element of the heap */
			UID.SID tmp = entries[size];
			entries[size] = null;
			size--;
			
			// Removing the last entry needs no repair; otherwise that entry fills the hole and
			// moves up or down depending on its key.
			if (entry != tmp)
			{
				// the last element takes the place of the removed one
				if (comparer.Compare(tmp.bvt, entry.bvt) <= 0)
				{
					// new element not greater than the removed element
					// => heap ascendant
					this.D(entry.R, tmp);
				}
				else
				{
					this.P(entry.R, tmp);
				}
			}
		}
		
		public virtual void  R(UID.SID entry, System.Object key)
		{
			entry.bvt = key;
			this.D(entry.R, entry);
		}
		
		/// <summary>
		/// A smaller key makes the entry move up, any other key makes it move down.
		/// </summary>
		public virtual void  P(UID.SID entry, System.Object key)
		{
			if (comparer.Compare(key, entry.bvt) < 0)
			{
				this.R(entry, key);
			}
			else
			{
				this.D(entry, key);
			}
		}
		
		public virtual void  D(UID.SID entry, System.Object key)
		{
			entry.bvt = key;
			this.P(entry.R, entry);
		}
		
		public virtual UID.SID D()
		{
			// Index 1 is the root; when the queue is empty this is null.
			return entries[1]; // the first entry is the minimum entry
		}
		
		public virtual bool  P()
		{
			return size == 0;
		}
		
		public virtual int Z()
		{
			return size;
		}
		
		/// <summary> A class containing an element and a key with integer values.
		/// </summary>
		public class SID
		{
			internal System.Object bvs;
			internal System.Object bvt;
			internal int R;
			
			internal SID(System.Object key, System.Object element, int position)
			{
				bvt = key;
				bvs = element;
				this.R = position;
			}
			
			public virtual System.Object P()
			{
				return bvs;
			}
			
			public virtual System.Object D()
			{
				return bvt;
			}
		}
	}
}
