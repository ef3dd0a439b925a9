/*
 * Builds collection operations only on the iterator from HE and on Count, so a subclass supplies
 * those two and overrides M to allow adding, since M here always throws NotSupportedException.
 * Lookups walk the iterator, fetching each element with Z and comparing with Equals, with null
 * matching only null. Removals call the iterator's Q after fetching the element with Z. The nested
 * ZES and QES adapt the same iterator to the non-generic and generic enumerator interfaces.
 */
using com.zaldania.algorithms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace com.zaldania.algorithms
{
	/// <summary>
	/// Skeleton implementation of bag that delegates most operations to its iterator.
	/// </summary>
	internal abstract class MES : DES
	{
		/// <summary>
		/// Implement this method to return iterator
		/// </summary>
		public abstract HG HE();

		/// <summary>
		/// Implement this method to return size
		/// </summary>
		public abstract int Count
		{
			get;
		}

		public virtual bool M(object item)
		{
			throw new NotSupportedException("Method not supported by this collection");
		}

		public virtual bool D(DES collection)
		{
			// Becomes true as soon as one element is taken from the source, whatever M returned;
			// an empty source gives false.
			bool changed = false;
			HG iterator = collection.HE();
			while (iterator.I)
			{
				M(iterator.Z());
				changed = true;
			}
			return changed;
		}

		public virtual void Clear()
		{
			// Each element is fetched with Z before Q removes it, so the loop calls both in that
			// order.
			HG iterator = HE();
			while (iterator.I)
			{
				iterator.Z();
				iterator.Q();
			}
		}

		public virtual bool Contains(object o)
		{
			HG iterator = HE();
			if (o == null)
			{
				while (iterator.I)
				{
					if (iterator.Z() == null)
					{
						return true;
					}
				}
			}
			else
			{
				while (iterator.I)
				{
					object element = iterator.Z();
					if (o.Equals(element))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tests wether this Bag contains the complete Bag
		/// </summary>
		/// <param name="collection"> Bag to be checked for containment in this Bag.</param>
		public virtual bool YE(DES collection)
		{
			// An empty argument gives true; the loop stops at the first element Contains does not
			// find.
			HG iterator = collection.HE();
			while (iterator.I)
			{
				if (!Contains(iterator.Z()))
				{
					return false;
				}
			}
			return true;
		}

		public virtual bool G
		{
			get
			{
				return Count == 0;
			}
		}

		/// <summary>
		/// Removes only the first match, through the iterator so the subclass's own removal logic
		/// applies.
		/// </summary>
		public virtual bool Remove(object o)
		{
			HG iterator = HE();
			if (o == null)
			{
				while (iterator.I)
				{
					if (iterator.Z() == null)
					{
						iterator.Q();
						return true;
					}
				}
			}
			else
			{
				while (iterator.I)
				{
					object element = iterator.Z();
					if (o.Equals(element))
					{
						iterator.Q();
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// ZE removes every element the argument contains, while QE below keeps exactly those; both
		/// return true if anything was removed.
		/// </summary>
		public virtual bool ZE(DES collection)
		{
			bool changed = false;
			HG iterator = HE();
			while (iterator.I)
			{
				object element = iterator.Z();
				if (collection.Contains(element))
				{
					iterator.Q();
					changed = true;
				}
			}
			return changed;
		}

		public virtual bool QE(DES collection)
		{
			bool changed = false;
			HG iterator = HE();
			while (iterator.I)
			{
				object element = iterator.Z();
				if (!collection.Contains(element))
				{
					iterator.Q();
					changed = true;
				}
			}
			return changed;
		}

		public virtual object[] GE()
		{
			object[] result = new object[Count];
			CopyTo(result, 0);
			return result;
		}

		public virtual System.Array GE(System.Array target)
		{
			System.Array result;
			// Same sizing rule as in IES: target is reused if it has room, otherwise MAC.S
			// supplies a new array of its element type.
			if (Count <= target.Length)
			{
				result = target;
			}
			else
			{
				System.Type arrayType = target.GetType();
				result = MAC.S(arrayType.GetElementType(), Count);
			}
			int position = 0;
			HG iterator = HE();
			while (iterator.I)
			{
				result.SetValue(iterator.Z(), position++);
			}
			// Null is written only in the slot right after the last element; later slots are left
			// as they were.
			if (position < result.Length)
			{
				result.SetValue(null, position);
			}
			return result;
		}

		public override string ToString()
		{
			// Output looks like "TypeName [ a, b ]"; an element that is this collection is printed
			// as "(this Collection)" so formatting does not recurse into itself.
			StringBuilder builder = new StringBuilder(GetType() + " [ ");
			HG iterator = HE();
			while (iterator.I)
			{
				object element = iterator.Z();
				builder.Append((element == (object)this) ? "(this Collection)" : MAC.T(element));
				if (iterator.I)
				{
					builder.Append(", ");
				}
			}
			builder.Append(" ]");
			return builder.ToString();
		}

		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			return new ZES(HE());
		}

		/// <summary>
		/// Copy the element in the specified array from the given position.
		/// </summary>
		/// <param name="source"> source</param>
		/// <param name="destination"> destination</param>
		/// <param name="index"> from index</param>
		internal static void S(DES source, System.Array destination, int index)
		{
			// Writes at consecutive positions from index; SetValue throws if the array runs out of
			// room.
			HG iterator = source.HE();
			while (iterator.I)
			{
				destination.SetValue(iterator.Z(), index++);
			}
		}
		public virtual void CopyTo(System.Array array, int index)
		{
			HG iterator = HE();
			while (iterator.I)
			{
				array.SetValue(iterator.Z(), index++);
			}
		}

		public virtual bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The generic enumerator wraps a fresh iterator from HE, typed as object.
		/// </summary>
		System.Collections.Generic.IEnumerator<object> System.Collections.Generic.IEnumerable<object>.GetEnumerator()
		{
			return new QES<object>(HE());
		}
		void System.Collections.Generic.ICollection<object>.Add(object item)
		{
			// The bool from M is dropped since ICollection<object>.Add returns void.
			M(item);
		}
		void System.Collections.Generic.ICollection<object>.CopyTo(object[] arr, int start)
		{
			MES.S(this, arr, start);
		}
		/// <summary>
		/// Returns the collection itself; IsSynchronized is false and no locking is done here.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this;
			}
		}
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Adapts an iterator to the enumerator interface.
		/// </summary>
		internal class ZES : System.Collections.IEnumerator
		{
			private readonly HG iter;
			/// <summary>
			/// current holds the last fetched element, and itersOnElement says whether Current may
			/// return it.
			/// </summary>
			private bool itersOnElement = false;
			private object current = null;

			public ZES(HG iterator)
			{
				iter = iterator;
			}
			/// <summary>
			/// Current is valid only after a MoveNext that returned true; before the first call and
			/// after the end it throws InvalidOperationException.
			/// </summary>
			public bool MoveNext()
			{
				if (iter.I)
				{
					current = iter.Z();
					itersOnElement = true;
					return true;
				}
				itersOnElement = false;
				return false;
			}
			/// <summary>
			/// A new enumerator from GetEnumerator is needed to iterate again.
			/// </summary>
			public void Reset()
			{
				throw new NotSupportedException();
			}
			public object Current
			{
				get
				{
					if (itersOnElement)
					{
						return current;
					}
					throw new InvalidOperationException();
				}
			}
		}
		internal class QES<T0> : System.Collections.Generic.IEnumerator<T0>
		{
			private readonly HG iter;
			private bool itersOnElement = false;
			private object current = null;

			public QES(HG iterator)
			{
				iter = iterator;
			}
			public bool MoveNext()
			{
				if (iter.I)
				{
					current = iter.Z();
					itersOnElement = true;
					return true;
				}
				itersOnElement = false;
				return false;
			}
			public void Reset()
			{
				throw new NotSupportedException();
			}
			T0 IEnumerator<T0>.Current
			{
				get
				{
					if (itersOnElement)
					{
						// A non-null element that is not a T0 makes this cast throw
						// InvalidCastException.
						return (T0)current;
					}
					throw new InvalidOperationException();
				}
			}
			public object Current
			{
				get
				{
					if (itersOnElement)
					{
						return current;
					}
					throw new InvalidOperationException();
				}
			}

			/// <summary>
			/// There is nothing to release.
			/// </summary>
			public void Dispose()
			{
			}
		}
	}
}
