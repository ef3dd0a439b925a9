/*
 * Binary min-heap of YCg entries ordered by the double H, kept in items from slot 1 so slot i has
 * parent i / 2 and children 2i and 2i + 1. Every sift writes each moved entry's new slot into its
 * l. A caller holding the entry MT returns can therefore later remove it with r, or reprioritize
 * it with f, Me or MT, without a search. s peeks at the smallest entry and l() verifies the order.
 */
using System;
using System.Runtime.CompilerServices;

namespace i
{
	internal sealed class LLj
	{
		internal sealed class YCg
		{
			internal double H;

			internal object B;

			internal int l;

			internal YCg(double priority, object data, int index)
			{
				this.H = priority;
				this.B = data;
				this.l = index;
			}
		}

		private LLj.YCg[] items;

		private int count;

		private int capacity;

		public LLj(int initialCapacity)
		{
			// Two spare slots: 0 is the sift-up sentinel and count + 1 is written during
			// sift-down, so capacity entries fit in slots 1 to capacity.
			this.items = new LLj.YCg[initialCapacity + 2];
			this.count = 0;
			this.capacity = initialCapacity;
		}

		public LLj.YCg MT(double priority, object data)
		{
			if (this.count == this.capacity)
			{
				// Grows by a fixed 1024 rather than doubling: capacity 16 becomes 1040 with an
				// array of 1042.
				this.capacity += 1024;
				LLj.YCg[] grown = new LLj.YCg[this.capacity + 2];
				FN.Fw.X<Array, Array>(this.items, 0, grown, 0, this.items.Length, 658, '\u02F4');
				this.items = grown;
			}
			this.count++;
			LLj.YCg entry = new LLj.YCg(priority, data, this.count);
			this.Me(this.count, entry);
			return entry;
		}

		public void X()
		{
			int index = 1;
			while (index <= this.count)
			{
				this.items[index] = null;
				index++;
			}
			this.count = 0;
		}

		public void Me(int position, LLj.YCg entry)
		{
			// The sentinel ends the climb at the root without a bounds check: when parent reaches
			// 0 the test is entry.H < entry.H, which is false.
			this.items[0] = entry;
			for (int parent = position / 2; entry.H < this.items[parent].H; parent >>= 1)
			{
				this.items[position] = this.items[parent];
				this.items[position].l = position;
				position = parent;
			}
			this.items[position] = entry;
			entry.l = position;
		}

		public void MT(int position, LLj.YCg entry)
		{
			int child = position << 1;
			this.items[this.count + 1] = this.items[this.count];
			while (child <= this.count)
			{
				LLj.YCg smaller = this.items[child];
				if (child < this.count && this.items[child + 1].H < smaller.H)
				{
					smaller = this.items[++child];
				}
				if (entry.H <= smaller.H)
				{
					break;
				}
				this.items[position] = smaller;
				smaller.l = position;
				position = child;
				child <<= 1;
			}
			this.items[position] = entry;
			entry.l = position;
		}

		public void r(LLj.YCg entry)
		{
			LLj.YCg last = this.items[this.count];
			this.items[this.count] = null;
			this.count--;
			if ((object)entry == (object)last)
			{
				return;
			}
			// The last entry refills the vacated slot, rising if its H is not above the removed
			// one's and sinking otherwise; removing H 5 with last H 9 sinks the 9.
			if (!(last.H > entry.H))
			{
				this.Me(entry.l, last);
				return;
			}
			this.MT(entry.l, last);
		}

		public void f(LLj.YCg entry, double priority)
		{
			entry.H = priority;
			this.Me(entry.l, entry);
		}

		public void Me(LLj.YCg entry, double priority)
		{
			entry.H = priority;
			this.MT(entry.l, entry);
		}

		public void MT(LLj.YCg entry, double priority)
		{
			if (priority < entry.H)
			{
				this.f(entry, priority);
				return;
			}
			this.Me(entry, priority);
		}

		public LLj.YCg s()
		{
			return this.items[1];
		}

		[SpecialName]
		public bool a()
		{
			return this.count == 0;
		}

		public int J()
		{
			return this.count;
		}

		public bool l()
		{
			for (int index = 2; index <= this.count; index++)
			{
				if (this.items[index].H < this.items[index / 2].H)
				{
					Nr.E(Leh.Q<object, object>("check failed at ", index, 462, '\u01D8'));
					object[] array = new object[4];
					array[0] = "child = ";
					array[1] = this.items[index].H;
					array[2] = " parent = ";
					array[3] = this.items[index / 2].H;
					Nr.E(LMF.YLb.R(array, 'ń', 364));
					return false;
				}
			}
			return true;
		}
	}
}
