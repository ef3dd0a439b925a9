/*
 * Keeps a binary min-heap of entries ordered by integer priority in array slots 1..size, with the
 * parent of slot i at i/2. Each entry stores its own slot in I, and every move rewrites it, so a
 * caller holding an entry can remove it or change its priority without searching.
 */
namespace t
{
	internal sealed class FQJ
	{
		internal sealed class Gjc
		{
			internal int H;
			internal object G;
			internal int I;

			internal Gjc(int priority, object data, int index)
			{
				H = priority;
				G = data;
				I = index;
			}
		}

		private FQJ.Gjc[] items;
		private int size;
		private int capacity;

		public FQJ(int initialCapacity)
		{
			// The array has two spare slots: slot 0 serves as a sentinel during sift-up, and slot
			// size+1 is written during sift-down.
			items = new FQJ.Gjc[initialCapacity + 2];
			size = 0;
			capacity = initialCapacity;
		}

		public FQJ.Gjc At(int priority, object data)
		{
			FQJ.Gjc[] grown;
			if (size == capacity)
			{
				capacity += 1024;
				grown = new FQJ.Gjc[capacity + 2];
				System.Array.Copy(items, 0, grown, 0, items.Length);
				items = grown;
			}
			size++;
			FQJ.Gjc entry = new FQJ.Gjc(priority, data, size);
			Ay(size, entry);
			return entry;
		}

		public void q()
		{
			int i = 1;
			while (true)
			{
				if (i > size)
				{
					break;
				}
				items[i] = null;
				i++;
			}
			size = 0;
		}

		public void Ay(int index, FQJ.Gjc entry)
		{
			// Placing the entry in slot 0 ends the climb at the root with no bounds check, because
			// at index 1 the parent is the entry itself and H <= H holds. For example, take heap
			// 4,6 and insert 2 at slot 3: 4 moves down to slot 3, the sentinel then stops the
			// loop, and 2 lands in slot 1.
			items[0] = entry;
			int parentIndex = index / 2;
			FQJ.Gjc parent = items[parentIndex];
			while (true)
			{
				if (parent.H <= entry.H)
				{
					break;
				}
				items[index] = parent;
				parent.I = index;
				index = parentIndex;
				parentIndex >>= 1;
				parent = items[parentIndex];
			}
			items[index] = entry;
			entry.I = index;
			items[0] = null;
		}

		public void At(int index, FQJ.Gjc entry)
		{
			int childIndex = index << 1;
			items[size + 1] = items[size];
			while (childIndex <= size)
			{
				FQJ.Gjc child = items[childIndex];
				if (childIndex < size)
				{
					if (items[childIndex + 1].H < child.H)
					{
						childIndex++;
						child = items[childIndex];
					}
				}
				if (entry.H <= child.H)
				{
					break;
				}
				items[index] = child;
				child.I = index;
				index = childIndex;
				childIndex <<= 1;
			}
			items[index] = entry;
			entry.I = index;
			items[size + 1] = null;
		}

		public void G(FQJ.Gjc entry)
		{
			FQJ.Gjc last = items[size];
			items[size] = null;
			size--;

			// Removing the last entry needs no reordering. Otherwise the last entry fills the hole
			// and goes up if its priority is not above the removed one's, and down if it is.
			if (entry.Equals(last))
				return;
			
			if (last.H <= entry.H)
			{
				Ay(entry.I, last);
			}
			else
			{
				At(entry.I, last);
			}
		}

		public void R(FQJ.Gjc entry, int priority)
		{
			entry.H = priority;
			Ay(entry.I, entry);
		}

		public void Ay(FQJ.Gjc entry, int priority)
		{
			entry.H = priority;
			At(entry.I, entry);
		}

		/// <summary>
		/// The old priority picks the direction: a lower new priority climbs, and an equal or
		/// higher one sinks.
		/// </summary>
		public void At(FQJ.Gjc entry, int priority)
		{
			if (priority < entry.H)
			{
				R(entry, priority);
			}
			else
			{
				Ay(entry, priority);
			}
		}

		public FQJ.Gjc W()
		{
			return items[1];
		}

		public bool a()
		{
			return size == 0;
		}


		public int N()
		{
			return size;
		}


		/// <summary>
		/// This debug check confirms that no child's priority is below its parent's. It reports the
		/// first failing slot through rw.b and returns false.
		/// </summary>
		public bool Ui()
		{
			for (int i = 2; i <= size; ++i)
			{
				if (items[i].H < items[i / 2].H)
				{
					rw.b("check failed at " + i);
					rw.b("child = " + items[i].H +
						" parent = " + items[i / 2].H);
					return false;
				}
			}
			return true;
		}

	}
}
