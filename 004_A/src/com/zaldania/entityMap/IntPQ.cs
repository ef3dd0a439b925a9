using System;

namespace com.zaldania.entityMap 
{
	/// <summary>
	/// IntPQ implements a priority que that takes items as integers
	/// and returns items ordered from lowest to highest priority number.
	/// It does not check for duplicate entries to the que.</summary>
	/// 
	public class IntPQ
	{
		// instance variables
		private MinHeap heap; // heap with the lowest element at its root
		private IObjVal objVal; // object for which the value is captured
		private IntSetter iset; // object for setting the values of the integers

		// constructors
 
		/// <summary>
		/// Constructs a new IntPQ with a maximum number or integers to be
		/// held within the que.</summary>
		/// <remarks>
		/// The number of irems held in the que cannot exceed max.</remarks>
		/// <param name="max"> the maximum number of items of the que</param>
		/// <param name="ov"> object for which to capture the value</param>
		/// <param name="ivs"> object for setting the values of the integers </param>
 	
		public IntPQ( int max, IObjVal ov, IntSetter ivs) 
		{
			objVal= ov;
			iset = ivs;
			heap = new MinHeap(max);
		}

		// methods

		/// <summary>
		/// Inserts x into the que, using its priority.
		/// </summary>

		public virtual void insert ( Object x, int value)
		{
			MinHeap.Entry e = heap.enter (value, x);
			// The heap entry is stored against x, and every later lookup of x through objVal reads
			// this same entry back.
			iset.setValue (x, e);
		}
		
		/// <summary>
		/// Changes the priority of x to newPri, moving it to the place
		/// in the que that preserves the ordering by priorities.
		/// </summary>
		public virtual void changePriority ( Object x, int newPri)
		{
			// Every call that looks up x casts the stored value to MinHeap.Entry, so iset and
			// objVal must store and read the same slot.
			MinHeap.Entry rEntry = (MinHeap.Entry)objVal.getValue(x);
			heap.changeKey (rEntry, newPri);
		}

		/// <summary>
		/// Raises the priority number of x to newPri, moving it to the place
		/// in the que that preserves the ordering by priorities.
		/// </summary>
		public virtual void increasePriority ( Object x, int newPri)
		{
			MinHeap.Entry rEntry = (MinHeap.Entry)objVal.getValue(x);
			heap.increaseKey (rEntry, newPri);
		}

		/// <summary>
		/// Changes the priority of x that means that it must change
		/// its place in the que to preserve the ordering by priorities.
		/// </summary>
		
		public virtual void decreasePriority (Object x, int newPri)
		{
			MinHeap.Entry rEntry = (MinHeap.Entry)objVal.getValue(x);
			heap.decreaseKey (rEntry, newPri);
		}

		/// <summary>
		/// Returns and removes the first element in the que.
		/// </summary>
		
		public virtual  Object deque ()
		{
			// Removing the minimum before clearing its lookup entry means a heap with no elements
			// fails here, so callers check Empty first.
			MinHeap.Entry min = heap.@min ();
			heap.delete (min);
			Object v = min.Value;
			// The lookup entry is cleared after removal so that contains returns false for a
			// dequeued object and later priority calls do not reach a heap entry that has been
			// deleted.
			iset.setValue (v, null);
			return v;
		}

		/// <summary>
		/// Returns but does not remove the first element in the que.
		/// </summary>
		
		public virtual  Object First
		{
			get 
			{
				return heap.@min().Value;
			}
		}

		/// <summmary>
		/// Returns the priority of the first element in the que.
		/// </summary>
		
		public virtual  int FirstPriority
		{
			get 
			{
				return heap.@min().key;
			}
		}
		
		/// <summmary>
		/// Returns true if x is already in the que.
		/// </summary>
		
		public virtual  bool contains ( Object x)
		{
			// Membership depends only on a non-null lookup entry, so an object added again without
			// removal overwrites its earlier entry.
			MinHeap.Entry r = (MinHeap.Entry)objVal.getValue(x);
			return r != null;
		}

		/// <summmary>
		/// Returns true if the que is empty
		/// </summary>
		
		public virtual  bool Empty
		{
			get 
			{
				return heap.Empty;
			}			
		}
		
		/// <summary>
		/// Returns the current size of the que.
		/// </summary>
		
		public virtual  int size ()
		{
			return heap.size ();
		}

		/// <summary>
		/// Returns the priority of the object x.
		/// </summary>
		
		public virtual  int priority ( Object x)
		{
			MinHeap.Entry r = (MinHeap.Entry)objVal.getValue(x);
			// An object that is not queued has a null entry, and reading its key then throws.
			return r.key;
		}

		/// <summary>
		/// Deletes x from the queue.
		/// </summary>
		public virtual  void delete ( Object x)
		{
			MinHeap.Entry r = (MinHeap.Entry)objVal.getValue(x);
			heap.delete (r);
			iset.setValue(x, null);
		}
		
		/// <summary>
		/// Removes all of the items from the que.
		/// </summary>
		
		public virtual  void makeEmpty ()
		{
			// Dequeuing one at a time clears each object's lookup entry through iset, which
			// heap.clear alone would not do.
			while (!Empty) 
			{ /* empty it gradually for call back */
				deque();
			}
			heap.clear (); 
		}
		
		/// <summary>
		/// IntPQ is no longer intended to be used and any dynamic memory
		/// usage is released.
		/// </summary>
		
		public virtual void finalize()
		{
			// Dropping these references leaves every later call on this instance without a heap or
			// a lookup.
			objVal = null;
			iset = null;
			heap = null;
		}
	}
}
