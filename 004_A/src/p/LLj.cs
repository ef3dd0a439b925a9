using System;
using System.Collections;

namespace p
{
	
	/// <summary> Implementation of a KeyedPriorityQueue.
	/// <P>
	/// Springer Lecture Notes in Computer Science, R. Tamassia and I. Tollis (Eds.): Graph Drawing (GD '94), 
	/// DIMACS International Workshop, 
	/// New York, NY, USA, October 1994, 
	/// Proceedings, Vol. 894, ISBN 3-540-58950-3, pp. 373-383, 1995.
	/// </P></summary>
	
	internal sealed class LLj
	{
		
		private const int initialSizeIncrement = 1024;
		
		private TFU[] items;		// array containing the priority queue
		private int count;	// number of elements in the priority queue
		private int capacity;	// max number of elements we can hold without expanding
		private System.Collections.IComparer comparer; // the comparer to be used
		
		
		/// <summary> Construct a new KeyedPriorityQueue with a fixed initial maximum size.
		/// 
		/// </summary>
		/// <param name="initialSize">the initial size
		/// </param>
		
		public LLj(int initialSize, System.Collections.IComparer comparer)
		{
			// Two extra slots: index 0 and count+1.
			items = new TFU[initialSize + 2];
			count = 0;
			capacity = initialSize;
			this.comparer = comparer;
		}
		
		
		public TFU cu(object thePriority, object theObject)
		{
			
			// if we are out of space, expand the array
			if (count == capacity)
			{
                // Grows by a fixed 1024 rather than doubling, so each growth copies the whole
                // array again.
                capacity += initialSizeIncrement;
				
				TFU[] newArray = new TFU[capacity + 2];
				rD.a<System.Array, System.Array>(items, 0, newArray, 0, items.Length, 738, 745);
				items = newArray;
			}
			
			count++;
			TFU item = new TFU(thePriority, theObject, count);
			ca(count, item);
			return item;
		}
		
		
		public void  T()
		{
			for (int i = items.Length - 1; i >= 0; i--)
				items[i] = null;
			count = 0;
		}
		
		
		// method to perform a trickle-up to speed access to a specified item
		
		internal void  ca(int cidx, TFU item)
		{
			// start by putting the item into the array at the end of the array
			items[0] = item;
			// walk the item up the tree until its heap order is correct
			int pidx = cidx / 2;
			TFU parent = items[pidx];
			// The walk ends at the root because items[0] holds the item itself and a compare of it
			// with itself returns 0.
			while (comparer.Compare(parent.D, item.D) > 0)
			{
				// we still have the greater value of the two above,
				// swap them and check again
				items[cidx] = parent;
				// Each entry stores its own array index so callers can remove or reprioritize it
				// without searching.
				parent.K = cidx;
				
				cidx = pidx;
				pidx >>= 1; // instead of dividing by 2
				parent = items[pidx];
			}
			
			items[cidx] = item;
			item.K = cidx;
		}
		
		
		
		
		// method to perform a trickle-down; i.e.,  when an item is
		// removed, the item from the end of the tree is moved to the
		// root and then walked down until the position stack is
		// satisfied
		
		
		internal void  cu(int cidx, TFU item)
		{
			// start at the root and walk the item down the list until its
			// heap order is correct
			
			int pidx = cidx << 1; // instead of multiplying by 2
			
			// put the item at the end of the array
			items[count + 1] = items[count];
			for (; pidx <= count; pidx <<= 1)
			{
				// instead of multiplying by 2
				// get the child that has the highest priority
				TFU child = items[pidx];
				if (pidx < count)
				{
					if (comparer.Compare(items[pidx + 1].D, child.D) < 0)
						child = items[++pidx];
				}
				
				// if the child has a lower priority than item,
				// then walk it up
				if (comparer.Compare(item.D, child.D) > 0)
				{
					items[cidx] = child;
					child.K = cidx;
					cidx = pidx;
				}
				else
					// we found a place for the item, store it in the array
					break;
			}
			
			// store the item in the array and save its position
			items[cidx] = item;
			item.K = cidx;
		}
		
		
		public void  p(TFU theObject)
		{
			
			// pull the last element off the array
			TFU lastItem = items[count];
			items[count] = null;
            count--;
			
			// if we are removing the the last element do nothing, else fix up the tree
			if (theObject != lastItem)
			{
				// if the object to be removed has a lower priority than the last
				// item, trickle lastItem down from object's position, otherwise
				// trickle lastItem up from object's position.
				if (comparer.Compare(lastItem.D, theObject.D) <= 0)
					ca(theObject.K, lastItem);
				else
					cu(theObject.K, lastItem);
			}
		}
		
		public void  R(TFU item, object newObject)
		{
			item.D = newObject;
            ca(item.K, item);
        }
		
		public void  cu(TFU item, object newObject)
		{
			// Smaller new keys sift up; equal or larger keys sift down.
			if (comparer.Compare(newObject, item.D) < 0)
			{
				R(item, newObject);
			}
			else
			{
				ca(item, newObject);
			}
        }
		
		public void  ca(TFU item, object newObject)
		{
			item.D = newObject;
			cu(item.K, item);
        }
		
		public TFU i()
		{
			// Returns the minimum, or null when empty, since emptied slots are set to null.
			return items[1];
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return count == 0;
		}
		
		public int U()
		{
			return count;
		}
		
		
		internal sealed class TFU
		{
			
			
			internal object P;
			internal object D;
			internal int K;
			
			
			internal TFU(object theKey, object theObject, int position)
			{
				D = theKey;
				P = theObject;
				K = position;
			}
		}
	}
}
