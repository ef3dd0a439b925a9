/*
 * Binary min-heap of YCi entries ordered by the int h, stored from slot 1 with parent i / 2, each
 * entry recording its current slot in I. MZ(priority, data) inserts and returns the entry, and
 * w(entry) removes any entry. A and Qh(entry, priority) lower or raise a priority, and MZ(entry,
 * priority) chooses between them; s peeks and J checks the order. Unlike LLj, the sifts null the
 * slot 0 and count + 1 helper slots when done.
 */
using System;
using System.Runtime.CompilerServices;

namespace i
{
	internal sealed class LLQ
	{
		internal sealed class YCi
		{
			internal int h;

			internal object e;

			internal int I;

			internal YCi(int priority, object data, int index)
			{
				this.h = priority;
				this.e = data;
				this.I = index;
			}
		}

		private LLQ.YCi[] items;

		private int count;

		private int capacity;

		public LLQ(int initialCapacity)
		{
			this.items = new LLQ.YCi[initialCapacity + 2];
			this.count = 0;
			this.capacity = initialCapacity;
		}

		public LLQ.YCi MZ(int priority, object data)
		{
			if (this.count == this.capacity)
			{
				this.capacity += 1024;
				LLQ.YCi[] grown = new LLQ.YCi[this.capacity + 2];
				FN.Fw.X<Array, Array>(this.items, 0, grown, 0, this.items.Length, 201, '\u00AF');
				this.items = grown;
			}
			this.count++;
			LLQ.YCi entry = new LLQ.YCi(priority, data, this.count);
			this.Qh(this.count, entry);
			return entry;
		}

		public void w()
		{
			int index = 1;
			while (index <= this.count)
			{
				this.items[index] = null;
				index++;
			}
			this.count = 0;
		}

		public void Qh(int position, LLQ.YCi entry)
		{
			// Slot 0 holds entry only during the climb, so reaching the root stops it (entry.h >
			// entry.h is false); it is nulled again below.
			this.items[0] = entry;
			for (int parent = position / 2; this.items[parent].h > entry.h; parent >>= 1)
			{
				this.items[position] = this.items[parent];
				this.items[position].I = position;
				position = parent;
			}
			this.items[position] = entry;
			entry.I = position;
			this.items[0] = null;
		}

		public void MZ(int position, LLQ.YCi entry)
		{
			int child = position << 1;
			this.items[this.count + 1] = this.items[this.count];
			while (child <= this.count)
			{
				LLQ.YCi smaller = this.items[child];
				if (child < this.count && this.items[child + 1].h < smaller.h)
				{
					smaller = this.items[++child];
				}
				if (entry.h <= smaller.h)
				{
					break;
				}
				this.items[position] = smaller;
				smaller.I = position;
				position = child;
				child <<= 1;
			}
			this.items[position] = entry;
			entry.I = position;
			// Nulling the helper slot leaves nothing referenced beyond count after a sift-down.
			this.items[this.count + 1] = null;
		}

		public void w(LLQ.YCi entry)
		{
			LLQ.YCi last = this.items[this.count];
			this.items[this.count] = null;
			this.count--;
			if ((object)entry == (object)last)
			{
				return;
			}
			// Removing an entry with h 4 whose slot is refilled by a last h of 2 sifts up; a last
			// h of 7 sifts down.
			if (last.h <= entry.h)
			{
				this.Qh(entry.I, last);
				return;
			}
			this.MZ(entry.I, last);
		}

		public void A(LLQ.YCi entry, int priority)
		{
			entry.h = priority;
			this.Qh(entry.I, entry);
		}

		public void Qh(LLQ.YCi entry, int priority)
		{
			entry.h = priority;
			this.MZ(entry.I, entry);
		}

		public void MZ(LLQ.YCi entry, int priority)
		{
			// An unchanged priority takes the sift-down path, which stops at once because ties do
			// not move.
			if (priority < entry.h)
			{
				this.A(entry, priority);
				return;
			}
			this.Qh(entry, priority);
		}

		public LLQ.YCi s()
		{
			return this.items[1];
		}

		[SpecialName]
		public bool a()
		{
			return this.count == 0;
		}

		public int C()
		{
			return this.count;
		}

		public bool J()
		{
			// Returns false at the first child whose h is below its parent's, after passing both
			// values to Nr.E.
			for (int index = 2; index <= this.count; index++)
			{
				if (this.items[index].h < this.items[index / 2].h)
				{
					Nr.E(Leh.Q<object, object>("check failed at ", index, 11, '\u001D'));
					object[] array = new object[4];
					array[0] = "child = ";
					array[1] = this.items[index].h;
					array[2] = " parent = ";
					array[3] = this.items[index / 2].h;
					Nr.E(LMF.YLb.R(array, 'π', 1000));
					return false;
				}
			}
			return true;
		}
	}
}
