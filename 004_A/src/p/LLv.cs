using System;

namespace p
{
	
	/// <summary> Implementation of a KeyedPriorityQueue, tailored especially for our
	/// Dijkstra implementations.
	/// 
	/// Every queue entry has a double as priority field.
	/// This queue also directly returns double primitives as
	/// priorities, hopefully saving some time in getting
	/// Double-instances.
	/// 
	/// <P>
	/// Springer Lecture Notes in Computer Science, R. Tamassia and I. Tollis (Eds.): Graph Drawing (GD '94),
	/// DIMACS International Workshop,
	/// New York, NY, USA, October 1994,
	/// Proceedings, Vol. 894, ISBN 3-540-58950-3, pp. 373-383, 1995.
	/// </P></summary>
	
	internal sealed class LLv
	{
		
		private const int initialSizeIncrement = 1024;
		
		private TFZ[] items;		// array containing the priority queue
		private int count;	// number of elements in the priority queue
		private int capacity;	// max number of elements we can hold without expanding
		
		/// <summary> Construct a new KeyedPriorityQueue with a fixed initial maximum size.
		/// 
		/// </summary>
		/// <param name="initialSize">the initial size
		/// </param>
		
		public LLv(int initialSize)
		{
			items = new TFZ[initialSize + 2];
			count = 0;
			capacity = initialSize;
		}
		
		
		public TFZ cZ(double thePriority, object theObject)
		{
			
			// if we are out of space, expand the array
			if (count == capacity)
			{
				capacity += initialSizeIncrement;
				
				TFZ[] newArray = new TFZ[capacity + 2];
				rD.a<System.Array, System.Array>(items, 0, newArray, 0, items.Length, 790, 797);
				items = newArray;
			}
			
			count++;
			TFZ item = new TFZ(thePriority, theObject, count);
			GK(count, item);
			return item;
		}
		
		
		
		/// <summary>
		/// Clears only the used slots, so the sentinel at 0 and the slot at count+1 can keep
		/// references.
		/// </summary>
		public void  U()
		{
			for (int i = 1; i <= count; i++)
				items[i] = null;
			count = 0;
		}
		
		
		// method to perform a trickle-up to speed access to a specified item
		
		public void  GK(int cidx, TFZ item)
		{
			// start by putting the item into the array at the end of the array
			items[0] = item;
			// walk the item up the tree until its heap order is correct
			int pidx = cidx / 2;
			TFZ parent = items[pidx];
			// items[0] holds the item itself, so the loop stops at the root; a NaN priority never
			// compares greater and stays where it is.
			while (parent.u > item.u)
			{
				// we still have the greater value of the two above,
				// swap them and check again
				items[cidx] = parent;
				parent.P = cidx;
				
				cidx = pidx;
				pidx >>= 1; // instead of dividing by 2
                parent = items[pidx];
			}
			
			items[cidx] = item;
			item.P = cidx;
		}
		
		
		
		
		// method to perform a trickle-down; i.e.,  when an item is
		// removed, the item from the end of the tree is moved to the
		// root and then walked down until the position stack is
		// satisfied
		
		
		public void  cZ(int cidx, TFZ item)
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
				TFZ child = items[pidx];
				if (pidx < count)
				{
					if (items[pidx + 1].u < child.u)
						child = items[++pidx];
				}
				
				// if the child has a lower priority than item,
				// then walk it up
				if (item.u > child.u)
				{
					items[cidx] = child;
					child.P = cidx;
					cidx = pidx;
				}
				else
					// we found a place for the item, store it in the array
					break;
			}
			
			// store the item in the array and save its position
			items[cidx] = item;
			item.P = cidx;
		}
		
		
		public void  V(TFZ theObject)
		{
			
			// pull the last element off the array
			TFZ lastItem = items[count];
			items[count] = null;
            count--;
			
            // if we are removing the the last element do nothing, else fix up the tree
			if (theObject != lastItem)
			{
				// if the object to be removed has a lower priority than the last
				// item, trickle lastItem down from object's position, otherwise
				// trickle lastItem up from object's position.
				if (lastItem.u <= theObject.u)
					GK(theObject.P, lastItem);
				else
					cZ(theObject.P, lastItem);
			}
		}
		
		public void  U(TFZ item, double newPriority)
		{
			item.u = newPriority;
			GK(item.P, item);
        }
		
		public void  GK(TFZ item, double newPriority)
		{
			item.u = newPriority;
			cZ(item.P, item);
        }
		
		/// <summary>
		/// Direction follows the new priority relative to the old one: smaller goes up, equal or
		/// larger goes down.
		/// </summary>
		public void  cZ(TFZ item, double newPriority)
		{
			if (newPriority < item.u)
			{
				U(item, newPriority);
			}
			else
			{
				GK(item, newPriority);
			}
        }
		
		public TFZ J()
		{
			return items[1];
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return count == 0;
		}
		
		public int Y()
		{
			return count;
		}
		
		/// <summary>
		/// Diagnostic heap check: each child must not be below its parent; reports the first
		/// violation found and returns false.
		/// </summary>
		public bool V()
		{
			for (int i = 2; i <= count; i++)
			{
				if (items[i].u < items[i / 2].u)
				{
					Console.WriteLine("check failed at " + i);
                    object[] args = new object[]{"child = ", 
							items[i].u, " parent = ", 
							items[i / 2].u};
					Console.WriteLine(LDM.P(args, 'Ǘ', 463));
					return false;
				}
			}
			return true;
		}
		
		
		
		internal sealed class TFZ
		{
			
			
			internal double u;
			internal object K;
			internal int P;
			
			
			internal TFZ(double theKey, object theObject, int position)
			{
				u = theKey;
				K = theObject;
				P = position;
			}
		}
	}
}
