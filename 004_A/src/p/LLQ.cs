using System;

namespace p
{
	
	internal sealed class LLQ
	{
		
		private const int initialSizeIncrement = 1024;
		
		private TKp[] items;		// array containing the priority queue
		private int count;	// number of elements in the priority queue
		private int capacity;	// max number of elements we can hold without expanding
		
		/// <summary> Construct a new KeyedPriorityQueue with a fixed initial maximum size.
		/// 
		/// </summary>
		/// <param name="initialSize">the initial size
		/// </param>
		
		public LLQ(int initialSize)
		{
			items = new TKp[initialSize + 2];
			count = 0;
			capacity = initialSize;
		}
		
		
		public TKp Gn(int thePriority, object theObject)
		{
			
			// if we are out of space, expand the array
			if (count == capacity)
			{
				capacity += initialSizeIncrement;
				
				TKp[] newArray = new TKp[capacity + 2];
				rD.a<System.Array, System.Array>(items, 0, newArray, 0, items.Length, 418, 425);
				items = newArray;
			}
			
			count++;
			TKp item = new TKp(thePriority, theObject, count);
			Gr(count, item);
			return item;
		}
		
		public void p()
		{
			for (int i = 1; i <= count; i++)
				items[i] = null;
			count = 0;
        }
		
		
		// method to perform a trickle-up to speed access to a specified item
		
		public void  Gr(int cidx, TKp item)
		{
			// start by putting the item into the array at the end of the array
			items[0] = item;
			// walk the item up the tree until its heap order is correct
			int pidx = cidx / 2;
			TKp parent = items[pidx];
			while (parent.V > item.V)
			{
				// we still have the greater value of the two above,
				// swap them and check again
				items[cidx] = parent;
				parent.p = cidx;
				
				cidx = pidx;
				pidx >>= 1; // instead of dividing by 2
				parent = items[pidx];
			}
			
			items[cidx] = item;
			item.p = cidx;
            // Clearing the sentinel drops the reference so a removed item is not kept alive.
            items[0] = null;
        }
		
		
		
		// method to perform a trickle-down; i.e.,  when an item is
		// removed, the item from the end of the tree is moved to the
		// root and then walked down until the position stack is
		// satisfied
		
		
		public void  Gn(int cidx, TKp item)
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
				TKp child = items[pidx];
				if (pidx < count)
				{
					if (items[pidx + 1].V < child.V)
						child = items[++pidx];
				}
				
				// if the child has a lower priority than item,
				// then walk it up
				if (item.V > child.V)
				{
					items[cidx] = child;
					child.p = cidx;
					cidx = pidx;
				}
				else
					// we found a place for the item, store it in the array
					break;
			}
			
			// store the item in the array and save its position
			items[cidx] = item;
			item.p = cidx;
            // Removes the temporary copy made before the loop once the item is placed.
            items[count + 1] = null;
        }
		
		public void  i(TKp theObject)
		{
			
			// pull the last element off the array
			TKp lastItem = items[count];
			items[count] = null;
            count--;
			
			// if we are removing the the last element do nothing, else fix up the tree
			if (theObject != lastItem)
			{
				// if the object to be removed has a lower priority than the last
				// item, trickle lastItem down from object's position, otherwise
				// trickle lastItem up from object's position.
				if (lastItem.V <= theObject.V)
					Gr(theObject.p, lastItem);
				else
					Gn(theObject.p, lastItem);
			}
		}
		
		public void  F(TKp item, int newPriority)
		{
			item.V = newPriority;
			Gr(item.p, item);
        }
		
		public void  Gr(TKp item, int newPriority)
		{
			item.V = newPriority;
			Gn(item.p, item);
        }
		
		public void  Gn(TKp item, int newPriority)
		{
			// Lower values mean higher priority, so a decrease moves the entry toward the root.
			if (newPriority < item.V)
			{
				F(item, newPriority);
			}
			else
			{
				Gr(item, newPriority);
			}
        }

        public TKp l()
		{
			return items[1];
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return count == 0;
		}
		
		public int o()
		{
			return count;
		}
		
		public bool N()
		{
			for (int i = 2; i <= count; i++)
			{
				if (items[i].V < items[i / 2].V)
				{
					Console.WriteLine("check failed at " + i);
					object[] args = new object[]{"child = ", 
							items[i].V, " parent = ", 
							items[i / 2].V};
					Console.WriteLine(LDM.P(args, 'ͺ', 866));
					return false;
				}
			}
			return true;
		}

        internal sealed class TKp
		{
			
			
			internal int V;
			internal object K;
			internal int p;
			
			
			internal TKp(int thePriority, object theObject, int position)
			{
				V = thePriority;
				K = theObject;
				this.p = position;
			}
		}
	}
}
