/*
 * Binary min-heap of YNw entries keyed by queuePos, stored from slot 1 so that the parent of slot
 * p is p/2. Each entry's position field tracks its slot, which lets u remove an entry and
 * ge(YNw,int) re-key one in place. Slot 0 and the slot after the last entry serve as scratch
 * space, hence the array of size+2.
 */
namespace T
{
	internal sealed class YNm
	{
		private YNw[] queue;

		private int queueSize;

		public YNm(int size)
		{
			queue = new YNw[size + 2];
			queueSize = 0;
		}

		public void n(int key, YNw obj)
		{
			queueSize++;
			obj.queuePos = key;
			obj.position = queueSize;
			Q(queueSize, obj);
		}

		public void k()
		{
			for (int i = 1; i <= queueSize; ++i)
			{
				queue[i] = null;
			}
			queueSize = 0;
		}

		/// <summary>
		/// Putting v in queue[0] stops the loop at the root, because v's key is never below itself.
		/// For example, key 2 at slot 5 moves past a parent at slot 2 with key 5.
		/// </summary>
		public void Q(int pos, YNw v)
		{
			queue[0] = v;
			int half = pos / 2;
			YNw v2 = queue[half];
			while (true)
			{
				if (v2.queuePos <= v.queuePos)
				{
					break;
				}
				queue[pos] = v2;
				v2.position = pos;
				pos = half;
				half >>= 1;
				v2 = queue[half];
			}
			queue[pos] = v;
			v.position = pos;
		}

		/// <summary>
		/// Moves v down, choosing the child with the smaller key at each level; equal keys leave v
		/// in place.
		/// </summary>
		public void ge(int pos, YNw v)
		{
			int half = pos << 1;
			queue[queueSize + 1] = queue[queueSize];
			while (half <= queueSize)
			{
				YNw v2 = queue[half];
				if (half < queueSize && queue[half + 1].queuePos < v2.queuePos)
				{
					half++;
					v2 = queue[half];
				}
				if (v.queuePos <= v2.queuePos)
				{
					break;
				}
				queue[pos] = v2;
				v2.position = pos;
				pos = half;
				half <<= 1;
			}
			queue[pos] = v;
			v.position = pos;
		}

		/// <summary>
		/// Fills v's slot with the last entry and moves that entry up or down as its key requires;
		/// removing the last entry itself just drops it.
		/// </summary>
		public void u(YNw v)
		{
			YNw v2 = queue[queueSize];
			queue[queueSize] = null;
			queueSize--;
			if (v != v2)
			{
				if (v2.queuePos <= v.queuePos)
				{
					Q(v.position, v2);
				}
				else
				{
					ge(v.position, v2);
				}
			}
		}

		/// <summary>
		/// Only moves v toward the root, so it serves key decreases.
		/// </summary>
		public void ge(YNw v, int newKey)
		{
			v.queuePos = newKey;
			Q(v.position, v);
		}

		public YNw r()
		{
			return queue[1];
		}

		public bool a()
		{
			return queueSize == 0;
		}

		public int j()
		{
			return queueSize;
		}
	}
}
