using System;
namespace A
{
	
	/// <summary> Yet another implementation of a priority queue.
	/// </summary>
	internal class MWL
	{
		
		private WWL[] heap;
		private int size;
		private int capacity;
		private System.Collections.IComparer comparer;
		
		public MWL(int capacity, System.Collections.IComparer comparer)
		{
			heap = new WWL[capacity + 2];
			size = 0;
			this.capacity = capacity;
			this.comparer = comparer;
		}
		
		/// <summary> Returns all objects currently stored in this queue.
		/// The objects returned are <b>NOT</b> sorted.
		/// </summary>
		#if !SILVERLIGHT
		[System.Runtime.CompilerServices.SpecialName]
		#endif
		public virtual DXR S()
		{
			KRA objects = new KRA();
			for (int i = 1; i <= size; i++)
			{
				objects.K(heap[i].bvs);
			}
			return objects;
		}
		
		/// <summary> Inserts an object with specific key. The corresponding element is returned in the WWL-record.
		/// The inserted object always gets moved to an valid queue position.
		/// </summary>
		public virtual WWL R(System.Object key, System.Object value)
		{
			if (size == capacity)
			{
				capacity += 1024;
				WWL[] grown = new WWL[capacity + 2];
				System.Array.Copy(heap, 0, grown, 0, heap.Length);
				heap = grown;
			}
			
			size++;
			WWL element = new WWL(key, value, size);
			this.L(size, element);
			return element;
		}
		
		/// <summary> Clears the whole queue, such that it is empty after this call.</summary>
		public virtual void  W()
		{
			for (int i = heap.Length - 1; i >= 0; --i)
			{
				heap[i] = null;
			}
			size = 0;
		}
		
		/// <summary> Moves the given element up the tree beginning from position pos.</summary>
		internal virtual void  L(int position, WWL element)
		{
			// the element itself serves as sentinel at index 0
			heap[0] = element;
			
			// shift up the ancestor path if necessary to take the new value
			int parent = position / 2;
			WWL current = heap[parent];
			while (comparer.Compare(current.bvt, element.bvt) > 0)
			{
				heap[position] = current;
				current.S = position;
				position = parent;
				parent >>= 1;
				current = heap[parent];
			}
			
			// now store the value at the right position
			heap[position] = element;
			element.S = position;
		}
		
		/// <summary> Moves the given element down the tree from position pos.</summary>
		internal virtual void  R(int position, WWL element)
		{
			int child = position << 1;
			heap[size + 1] = heap[size]; // guard the end
			
			// shift up the minimum child path if necessary to take the new value
			WWL current;
			for (; child <= size; position = child, child <<= 1)
			{
				current = heap[child];
				if (child < size && comparer.Compare(heap[child + 1].bvt, current.bvt) < 0)
				{
					current = heap[++child];
				}
				if (comparer.Compare(element.bvt, current.bvt) <= 0)
				{
					break;
				}
				heap[position] = current;
				current.S = position;
			}
			
			// now store the value at the right position
			heap[position] = element;
			element.S = position;
		}
		
		/// <summary> Removes an element from the queue. The internal position field of this
		/// element will not be changed.
		/// </summary>
		public virtual void  R(WWL element)
		{
			WWL last = heap[size];
			heap[size] = null;
			size--;
			if (element != last)
			{
				if (comparer.Compare(last.bvt, element.bvt) <= 0)
				{
					L(element.S, last);
				}
				else
				{
					this.R(element.S, last);
				}
			}
		}
		
		/// <summary> Update the value of an element.</summary>
		public virtual void  S(WWL element, System.Object key)
		{
			element.bvt = key;
			
			L(element.S, element);
		}
		
		/// <summary> Update the value of an element with a smaller value that the previously associated
		/// one or a value that has does not compare to the previous value. If the new value is
		/// larger the behavior of the method is undefined.
		/// </summary>
		public virtual void  R(WWL element, System.Object key)
		{
			if (comparer.Compare(key, element.bvt) < 0)
			{
				S(element, key);
			}
			else
			{
				this.L(element, key);
			}
		}
		
		/// <summary> Update the value of an element with a larger value that the previously associated
		/// one. If the new value is smaller the behavior of the method is undefined.
		/// </summary>
		public virtual void  L(WWL element, System.Object key)
		{
			element.bvt = key;
			
			this.R(element.S, element);
		}
		
		/// <summary> Returns the minimal element of the heap.</summary>
		public virtual WWL L()
		{
			return heap[1]; // heap[0] is reserved as sentinel
		}
		
		/// <summary> Returns true if the queue is empty.</summary>
		#if !SILVERLIGHT
		[System.Runtime.CompilerServices.SpecialName]
		#endif
		public virtual bool R()
		{
			return size == 0;
		}

		/// <summary> Returns the current number of elements in the queue.</summary>
		public virtual int U()
		{
			return size;
		}
		
		/// <summary> A wrapper class for objects stored in a MWL queue together with
		/// their key, so that they can be stored in the queue and subsequently
		/// be accessed and manipulated.
		/// </summary>
		public class WWL
		{
			#if !SILVERLIGHT
			[System.Runtime.CompilerServices.SpecialName]
			#endif
			public virtual System.Object R()
			{
				return bvs;
			}

			#if !SILVERLIGHT
			[System.Runtime.CompilerServices.SpecialName]
			#endif
			public virtual System.Object L()
			{
				return bvt;
			}
			internal System.Object bvs;
			internal System.Object bvt;
			internal int S;

			internal WWL(System.Object key, System.Object value, int position)
			{
				bvt = key;
				bvs = value;
				this.S = position;
			}
		}
	}
}
