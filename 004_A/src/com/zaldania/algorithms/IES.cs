/*
 * Keeps the list in an object array whose first size slots hold the elements in order, and
 * implements the list operations of YES over that array. Every change to the element count, and
 * every reallocation in Resize, increments the inherited vn counter, so iterators made earlier by
 * YES throw on their next step. Adding first ensures capacity through Grow or P. Insertion and
 * removal in the middle shift the tail of the array in place. Bulk adds copy the array in one
 * block when the source is another IES, and otherwise call M once per element.
 */
using com.zaldania.algorithms;
using System;
using System.Runtime.CompilerServices;

namespace com.zaldania.algorithms
{
	/// <summary>
	/// A ESL implementation with array to 'back' it.
	/// </summary>
	internal class IES : YES, ICloneable
	{
		/// <summary>
		/// Local array in which the elements are stored
		/// </summary>
		[NonSerialized()]
		private object[] elements;
		/// <summary>
		/// Integer used to keep track of the size of the element in the list.
		/// </summary>
		private int size = 0;

		/// <summary>
		/// Constructor for ArrayESList
		/// </summary>
		/// <param name="initialCapacity"> Initial size for local array.</param>
		public IES(int initialCapacity)
		{
			// A capacity of zero is allowed; the first add then grows the array to one slot
			// through Grow.
			if (initialCapacity < 0)
			{
				throw new ArgumentException("Initial size must not be smaller than 0.");
			}
			else
			{
				elements = new object[initialCapacity];
			}
			size = 0;
		}

		/// <summary> Construct list containing all element of provided collection</summary>
		/// <param name="collection">
		/// elements of this will be returned by this list's iterator(s)
		/// </param>
		public IES(DES collection)
			: this(collection.Count + collection.Count / 5)
		{
			// Capacity is already count plus a fifth (12 elements give 14 slots, 3 give 3), so the
			// P call inside D needs no reallocation here.
			D(collection);
		}

		/// <summary> Constructs an empty list.</summary>
		public IES()
			: this(10)
		{
		}

		/// <summary>
		/// The array grows only when every slot is filled, so the item always lands at index size,
		/// which then advances by one.
		/// </summary>
		public override bool M(object item)
		{
			vn++;
			if (size >= elements.Length)
			{
				Grow();
			}
			elements[size++] = item;
			return true;
		}

		public override void M(int index, object item)
		{
			if (index < 0)
			{
				throw new System.IndexOutOfRangeException("Index value out of range: " + index + " (boundary: " + size + ')');
			}
			else if (index > size)
			{
				throw new System.IndexOutOfRangeException("Index value out of range: " + index + " (boundary: " + size + ')');
			}
			vn++;
			// Grows once size + 1 reaches the array length, which leaves the slot at index size
			// free for the shift below.
			if (size + 1 >= elements.Length)
			{
				Grow();
			}
			object[] localTmp = elements;
			int i;
			// Walks from the back so each element is read before it is overwritten; for size 3 and
			// index 1, slot 3 takes slot 2, then slot 2 takes slot 1.
			for (i = size; i > index; i--)
			{
				localTmp[i] = localTmp[i - 1];
			}
			size++;
			localTmp[index] = item;
		}

		/// <summary>
		/// Doubles the size of the local array (+ 1).
		/// </summary>
		private void Grow()
		{
			// Doubling plus one lets an empty array grow: 0 slots become 1, and 10 become 21.
			Resize(elements.Length * 2 + 1);
		}

		public override bool D(DES collection)
		{
			// Another IES is copied in one block after a single vn increment and capacity check;
			// other collections are appended item by item.
			if (collection is IES)
			{
				IES other = (IES)collection;
				if (other.size > 0)
				{
					vn++;
					P(size + other.size);
					System.Array.Copy((System.Array)other.elements, 0, (System.Array)elements, size, other.size);
					size += other.size;
					return true;
				}
				return false;
			}
			else
			{
				// The count is read first so P can reserve room for all items at once; each M call
				// still increments vn by itself.
				int count = collection.Count;
				if (count > 0)
				{
					P(size + count);
					HG iterator = collection.HE();
					while (iterator.I)
					{
						M(iterator.Z());
					}
					return true;
				}
				return false;
			}
		}

		public override bool D(int index, DES collection)
		{
			// Inserting at size is the same as appending, so the append path and its return rule
			// are reused.
			if (index == size)
			{
				return D(collection);
			}
			else
			{
				if (index < 0 || index > size)
				{
					throw new System.IndexOutOfRangeException("Index value out of range: " + index + " (boundary: " + size + ')');
				}
				if (collection is IES)
				{
					IES other = (IES)collection;
					if (other.size > 0)
					{
						vn++;
						P(size + other.size);
						// Inserting the list into itself needs a snapshot from GE taken before the
						// shift overwrites part of the source; [a,b,c] at index 1 becomes
						// [a,b,c,_,b,c] after the shift, then [a,a,b,c,b,c] after the snapshot is
						// copied in.
						if (collection == this)
						{
							object[] copy = GE();
							System.Array.Copy((System.Array)elements, index, (System.Array)elements, index + other.size, size - index);
							System.Array.Copy((System.Array)copy, 0, (System.Array)elements, index, copy.Length);
						}
						else
						{
							System.Array.Copy((System.Array)elements, index, (System.Array)elements, index + other.size, size - index);
							System.Array.Copy((System.Array)other.elements, 0, (System.Array)elements, index, other.size);
						}
						size += other.size;
						return true;
					}
					return false;
				}
				else if (collection.Count > 0)
				{
					// Reserves space once, then inserts at consecutive positions so the items keep
					// the source order.
					this.P(size + collection.Count);
					HG i = collection.HE();
					int offset = 0;
					while (i.I)
					{
						M(index + offset, i.Z());
						offset++;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public override bool G
		{
			get
			{
				return size == 0;
			}
		}

		public override int Count
		{
			get
			{
				return size;
			}
		}

		public override object CS(int index)
		{
			if (index < 0)
			{
				throw new System.IndexOutOfRangeException("Index value out of range: " + index);
			}
			else if (index >= size)
			{
				throw new System.IndexOutOfRangeException("Index value out of range: " + index);
			}

			vn++;
			// Removing the last element needs no shift; its slot is cleared and size drops.
			if (index == size - 1)
			{
				object o;
				o = elements[index];
				elements[index] = null;
				size--;
				return o;
			}

			object[] localTmp = elements;
			object removed = localTmp[index];
			// Size is reduced first so the left shift stops at the last live element, overwriting
			// the removed item.
			size--;

			for (int i = index; i < size; i++)
			{
				localTmp[i] = localTmp[i + 1];
			}
			return removed;
		}

		public override bool Remove(object o)
		{
			int count = size;
			object element;
			for (int i = 0; i < count; i++)
			{
				element = elements[i];
				// Only the first match is removed, through CS; null matches only null, and later
				// duplicates stay.
				if (o == null ? element == null : o.Equals(element))
				{
					CS(i);
					return true;
				}
			}
			return false;
		}
		public override object NS(int index)
		{
			if (index >= size)
			{
				throw new System.IndexOutOfRangeException("Index value out of range: " + index + " (boundary: " + size + ')');
			}
			else if (index < 0)
			{
				throw new System.IndexOutOfRangeException("Index value out of range: " + index + " (boundary: " + size + ')');
			}

			return elements[index];
		}


		/// <summary>
		/// Reuses target when it holds all Count elements, otherwise takes a new array of the
		/// target's element type from MAC.S.
		/// </summary>
		public override System.Array GE(System.Array target)
		{
			System.Array tmp;
			int count = Count;
			if (count <= target.Length)
			{
				tmp = target;
			}
			else
			{
				System.Type arrayType = target.GetType();
				tmp = MAC.S(arrayType.GetElementType(), count);
			}
			System.Array.Copy((System.Array)elements, 0, tmp, 0, count);
			// With 3 elements in a 5-slot target, slot 3 becomes null and slot 4 is left as it
			// was.
			if (tmp.Length > count)
			{
				tmp.SetValue(null, count);
			}
			return tmp;
		}

		public override void Clear()
		{
			// Only live slots are nulled and capacity is kept; an empty list leaves vn unchanged.
			if (size > 0)
			{
				vn++;
				object[] localTmp = elements;
				int localLimit = size;
				for (int i = 0; i < localLimit; i++)
				{
					localTmp[i] = null;
				}
				size = 0;
			}
		}

		public override bool Contains(object o)
		{
			object[] localTmp = elements;
			int localTmpCount = size;
			if (o == null)
			{
				int i;
				object obj;
				for (i = 0; i < localTmpCount; i++)
				{
					obj = localTmp[i];
					if (obj == null)
					{
						return true;
					}
				}
			}
			else
			{
				for (int j = 0; j < localTmpCount; j++)
				{
					object obj = localTmp[j];
					// A reference match is checked before o.Equals.
					if (o == obj || o.Equals(obj))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Replaces in place without touching vn, so open iterators keep working.
		/// </summary>
		public override object SS(int index, object item)
		{
			if (index >= size)
			{
				throw new System.IndexOutOfRangeException("Index value out of range: " + index + " (boundary: " + size + ')');
			}
			else if (index < 0)
			{
				throw new System.IndexOutOfRangeException("Index value out of range: " + index + " (boundary: " + size + ')');
			}

			object o = elements[index];
			elements[index] = item;
			return o;
		}

		public override int IndexOf(object o)
		{
			object[] localTmp = elements;
			int localTmpCount = size;
			object tmpV;
			for (int i = 0; i < localTmpCount; i++)
			{
				tmpV = localTmp[i];
				if (o == null ? tmpV == null : o.Equals(tmpV))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Creates a copy of this list with its own element array.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone copies size and vn, so the counter is reset and the copy gets its
			// own array of exactly size slots; the element references are shared with the
			// original.
			IES copy = (IES)MemberwiseClone();
			copy.vn = 0;
			copy.elements = new object[size];
			System.Array.Copy((System.Array)elements, 0, (System.Array)copy.elements, 0, size);
			return copy;
		}

		/// <summary>
		/// Reallocates to exactly minCapacity when the array is smaller and never shrinks it;
		/// unlike Grow it adds no spare room.
		/// </summary>
		public virtual void P(int minCapacity)
		{
			if (elements.Length < minCapacity)
			{
				Resize(minCapacity);
			}
		}

		//~ Private _________________________________________________________________

		/// <summary>
		/// Reallocate the array to the provided size
		/// </summary>
		/// <param name="capacity">
		/// The size of the newly allocated array.
		/// </param>
		private void Resize(int capacity)
		{
			// Asking for the current length does nothing; a real reallocation increments vn and
			// copies only the first size slots.
			if (capacity != elements.Length)
			{
				vn++;
				object[] o = new object[capacity];
				System.Array.Copy((System.Array)elements, 0, (System.Array)o, 0, size);
				elements = o;
			}
		}
	}
}
