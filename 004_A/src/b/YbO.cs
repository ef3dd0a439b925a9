/*
 * Keeps a binary min-heap of Fxl entries in a 1-based array. Each entry stores its integer
 * priority in U, its payload in Q and its current slot in T, so it can later be removed or
 * re-prioritised without a search. Rx(priority, data) appends an entry and sifts it up with Ry.
 * H(item) fills the freed slot with the last entry and moves that entry up or down. r, Ry and Rx
 * taking an entry and a priority change a priority in place, and every move writes the new slot
 * back into T, which all later calls rely on.
 */
using System;

namespace b
{
	internal sealed class YbO
	{
		internal sealed class Fxl
		{
			internal int U;
			internal object Q;
			internal int T;
			internal Fxl(int priority, object data, int index)
			{
				this.U = priority;
				this.Q = data;
				this.T = index;
			}
		}
		/// <summary>
		/// Slot 0 is a sentinel for sift-up and slot size+1 is scratch for sift-down, so the array
		/// is always capacity+2 long and live entries sit in slots 1..size.
		/// </summary>
		private YbO.Fxl[] heap;
		private int size;
		private int capacity;
		public YbO(int initialCapacity)
		{
			this.heap = new YbO.Fxl[initialCapacity + 2];
			this.size = 0;
			this.capacity = initialCapacity;
		}
		public YbO.Fxl Rx(int priority, object data)
		{
			// Growth is linear by 1024. With initialCapacity 10 the array starts at 12 slots, and
			// the 11th insert raises capacity to 1034 and the array to 1036.
			if (this.size == this.capacity)
			{
				this.capacity += 1024;
				YbO.Fxl[] array = new YbO.Fxl[this.capacity + 2];
				global::Mp.D<System.Array, System.Array>(this.heap, 0, array, 0, this.heap.Length, 272, 'Ĺ');
				this.heap = array;
			}
			this.size++;
			YbO.Fxl item = new YbO.Fxl(priority, data, this.size);
			this.Ry(this.size, item);
			return item;
		}
		public void Q()
		{
			for (int i = 1; i <= this.size; i++)
			{
				this.heap[i] = null;
			}
			this.size = 0;
		}
		public void Ry(int index, YbO.Fxl item)
		{
			// Putting the item in slot 0 ends the loop at the root without a bounds check, because
			// once parentIndex reaches 0 the test compares the item with itself, which is false.
			// Example: inserting 3 under a root of 5 moves 5 to slot 2 and puts 3 in slot 1.
			this.heap[0] = item;
			int parentIndex = index / 2;
			YbO.Fxl parent = this.heap[parentIndex];
			while (parent.U > item.U)
			{
				this.heap[index] = parent;
				parent.T = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = this.heap[parentIndex];
			}
			this.heap[index] = item;
			item.T = index;
			this.heap[0] = null;
		}
		public void Rx(int index, YbO.Fxl item)
		{
			int childIndex = index << 1;
			this.heap[this.size + 1] = this.heap[this.size];
			while (childIndex <= this.size)
			{
				YbO.Fxl child = this.heap[childIndex];
				if (childIndex < this.size && this.heap[childIndex + 1].U < child.U)
				{
					childIndex++;
					child = this.heap[childIndex];
				}
				// Ties stop the descent, so an entry never moves below an equal child.
				if (item.U <= child.U)
				{
					break;
				}
				this.heap[index] = child;
				child.T = index;
				index = childIndex;
				childIndex <<= 1;
			}
			this.heap[index] = item;
			item.T = index;
			this.heap[this.size + 1] = null;
		}
		public void H(YbO.Fxl item)
		{
			YbO.Fxl last = this.heap[this.size];
			this.heap[this.size] = null;
			this.size--;
			// If the removed entry was the last one, dropping the tail is enough. Otherwise the
			// last entry takes the removed entry's slot and moves up when its priority is not
			// larger, and down when it is.
			if (item != last)
			{
				if (last.U <= item.U)
				{
					this.Ry(item.T, last);
				}
				else
				{
					this.Rx(item.T, last);
				}
			}
		}
		public void r(YbO.Fxl item, int priority)
		{
			item.U = priority;
			this.Ry(item.T, item);
		}
		public void Ry(YbO.Fxl item, int priority)
		{
			item.U = priority;
			this.Rx(item.T, item);
		}
		/// <summary>
		/// Chooses the direction: a smaller priority can only need sift-up, while an equal or
		/// larger one goes to sift-down.
		/// </summary>
		public void Rx(YbO.Fxl item, int priority)
		{
			if (priority < item.U)
			{
				this.r(item, priority);
				return;
			}
			this.Ry(item, priority);
		}
		public YbO.Fxl p()
		{
			return this.heap[1];
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return this.size == 0;
		}
		public int A()
		{
			return this.size;
		}
		/// <summary>
		/// Checks that no entry in slots 2..size has a smaller priority than its parent at i/2,
		/// reporting and returning false on the first violation.
		/// </summary>
		public bool H()
		{
			for (int i = 2; i <= this.size; i++)
			{
				if (this.heap[i].U < this.heap[i / 2].U)
				{
					global::Rf.l(global::jO.G<object, object>("check failed at ", i, 'ƀ', 385));
					global::Rf.l(global::EY.t(new object[]
					{
						"child = ",
						this.heap[i].U,
						" parent = ",
						this.heap[i / 2].U
					}, 763, 708));
					return false;
				}
			}
			return true;
		}
	}
}
