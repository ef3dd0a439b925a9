/*
 * Keeps values in a skip list ordered by an IComparer, as one linked list per level. Each OaC
 * links to its neighbours through U (next) and S (previous), and to its copies above and below
 * through C and Y. Every level starts and ends with sentinel nodes: head and tail are the bottom
 * pair, and topHead and topTail are the highest pair. Ag(object) inserts in sorted order, Is and t
 * insert at a given spot, and the AN and Is overloads remove towers or runs, after which levels
 * holding only sentinels are dropped. OaQ walks the bottom level, and static state-machine helpers
 * are kept alongside.
 */
namespace K
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Text;

	internal sealed class Ngs
	{
		/// <summary>
		/// Bottom-level sentinels that never change, while topHead and topTail move as levels come
		/// and go.
		/// </summary>
		private readonly OaC head;
		private readonly OaC tail;
		private OaC topHead;
		private OaC topTail;
		/// <summary>
		/// At least 1 and at most 12, since levels only grow up to a RandomLevel result.
		/// </summary>
		private int levels;
		private IComparer comparer;
		private int size;
		private IU random;
		public Ngs(IComparer comparer)
		{
			this.random = new IU(42L);
			this.head = (this.topHead = new OaC());
			this.tail = (this.topTail = new OaC());
			this.head.U = this.tail;
			this.tail.S = this.head;
			this.comparer = comparer;
			this.size = 0;
			this.levels = 1;
		}
		/// <summary>
		/// With no comparer given, the one from NJ.U() is used.
		/// </summary>
		public Ngs() : this(NJ.U())
		{
		}
		public OaC Ag(object value)
		{
			// The search stops at the last top-level node whose value is smaller; equal values are
			// not passed, so a new value goes before existing equal ones.
			int level = this.RandomLevel();
			OaC current = topHead;
			while (Compare(value, current.U) > 0)
			{
				current = current.U;
			}
			int currentLevel = this.levels;
			OaC above = null;
			OaC newest = null;
			// Each level above the old top is built holding only this value between fresh
			// sentinels. above ends up as the lowest of these nodes. For example, level 3 on a
			// one-level list builds levels 2 and 3 here, and the loop below then inserts only at
			// the bottom.
			while (this.levels < level)
			{
				OaC node = new OaC();
				node.A = value;
				OaC newHead = new OaC();
				OaC newTail = new OaC();
				newHead.Y = topHead;
				topHead.C = newHead;
				topHead = newHead;
				newTail.Y = topTail;
				topTail.C = newTail;
				topTail = newTail;
				newHead.U = newTail.S = node;
				node.S = newHead;
				node.U = newTail;
				if (newest == null)
				{
					above = node;
				}
				else
				{
					node.Y = newest;
					newest.C = node;
				}
				newest = node;
				this.levels++;
			}
			// Drop from the old top down to the level the new tower starts at, moving right on
			// each level.
			while (currentLevel > level)
			{
				current = current.Y;
				currentLevel--;
				while (Compare(value, current.U) > 0)
				{
					current = current.U;
				}
			}
			// Insert on each level from there downward, linking each node under the one above it.
			// Reaching the bottom, where Y is null, returns the bottom node.
			for (;;)
			{
				OaC node = new OaC();
				node.A = value;
				node.S = current;
				node.U = current.U;
				current.U.S = node;
				current.U = node;
				if (above != null)
				{
					node.C = above;
					above.Y = node;
				}
				above = node;
				current = current.Y;
				if (current == null)
				{
					size++;
					return node;
				}
				while (Compare(value, current.U) > 0)
				{
					current = current.U;
				}
			}
		}
		/// <summary>
		/// Starts at 1 and adds one for each consecutive true from random.h(), capped at 12.
		/// </summary>
		private int RandomLevel()
		{
			int level = 1;
			while (level < 12 && random.h())
			{
				level++;
			}
			return level;
		}
		/// <summary>
		/// Removes the run of bottom-level nodes from first to last, with last reachable from
		/// first. On each level, the nearest surviving neighbours on both sides are joined. Each
		/// side then steps outward until it finds a node with an upper copy, which gives its
		/// neighbour one level up.
		/// </summary>
		public void Is(OaC first, OaC last)
		{
			if (first == last)
			{
				this.AN(first);
				return;
			}

			OaC left = first.S;
			OaC right = last.U;
			int level = 0;
			while (level < levels)
			{
				left.U = right;
				right.S = left;
				if (level != this.levels - 1)
				{
					while (left.C == null)
						left = left.S;
					left = left.C;
					while (right.C == null)
						right = right.U;
					right = right.C;
				}
				level++;
			}

			RemoveEmptyLevels();
			// Removed nodes keep their own U links, so the run can still be walked to count how
			// many leave size.
			while (first != last)
			{
				first = first.U;
				size--;
			}

			size--;
		}
		/// <summary>
		/// Inserts value right after node and returns the bottom node without consulting the
		/// comparer. A null node means the front of the list, or a sorted insert when the list is
		/// empty.
		/// </summary>
		public OaC Is(OaC node, object value)
		{
			if (node == null)
			{
				return size != 0 ? t(G(), value) : Ag(value);
			}

			return InsertBetween(value, node, node.U);
		}
		/// <summary>
		/// Mirror of Is: inserts right before node, and a null node means after the last element.
		/// </summary>
		public OaC t(OaC node, object value)
		{
			if (node == null)
			{
				return size != 0 ? Is(w(), value) : Ag(value);
			}

			return InsertBetween(value, node.S, node);
		}
		/// <summary>
		/// Missing levels are added empty first, so the climb always finds a sentinel on each new
		/// level. On each level, before moves left and after moves right to the nearest node with
		/// an upper copy, giving the neighbours one level up.
		/// </summary>
		private OaC InsertBetween(object value, OaC before, OaC after)
		{
			int level = RandomLevel();
			OaC below = null;
			while (levels < level)
			{
				OaC newHead = new OaC();
				OaC newTail = new OaC();
				newHead.Y = topHead;
				topHead.C = newHead;
				topHead = newHead;
				newTail.Y = topTail;
				topTail.C = newTail;
				topTail = newTail;
				newHead.U = newTail;
				newTail.S = newHead;
				this.levels++;
			}
			OaC first = null;
			int count = 0;
			for (;;)
			{
				OaC node = new OaC();
				node.A = value;
				node.S = before;
				node.U = after;
				before.U = node;
				after.S = node;
				if (below != null)
				{
					node.Y = below;
					below.C = node;
				}
				else
				{
					first = node;
				}
				below = node;
				count++;
				if (count >= level)
				{
					size++;
					return first;
				}
				while (before.C == null)
					before = before.S;
				before = before.C;
				while (after.C == null)
					after = after.U;
				after = after.C;
			}
		}
		public int U()
		{
			return size;
		}
		/// <summary>
		/// Removes node and every copy above it by following C, so a bottom node removes its whole
		/// tower; the removed links are cleared.
		/// </summary>
		public void AN(OaC node)
		{
			for (;;)
			{
				OaC previous = node.S;
				OaC next = node.U;
				OaC up = node.C;
				node.C = null;
				node.S = node.U = node.Y = null;

				previous.U = next;
				next.S = previous;

				if (up == null)
					break;
				else
					node = up;
			}

			RemoveEmptyLevels();
			size--;
		}
		/// <summary>
		/// Drops top levels whose head points straight at tail, but never the bottom level.
		/// </summary>
		private void RemoveEmptyLevels()
		{
			while (levels > 1)
			{
				if (topHead.U != topTail)
					break;

				topTail = topTail.Y;
				topHead = topHead.Y;
				topTail.C = topHead.C = null;
				levels--;
			}
		}
		/// <summary>
		/// Empties the list by detaching the bottom sentinels from upper levels and joining head to
		/// tail.
		/// </summary>
		public void r()
		{
			size = 0;
			levels = 1;
			head.U = tail;
			tail.S = head;
			tail.C = head.C = null;
			topTail = tail;
			topHead = head;
		}
		/// <summary>
		/// Returns the next node, or null when the next one is the tail sentinel.
		/// </summary>
		public OaC As(OaC node)
		{
			OaC next = node.U;
			if (next.U == null)
				return null;

			return next;
		}
		public OaC Ag(OaC node)
		{
			OaC previous = node.S;
			if (previous.S == null)
				return null;

			return previous;
		}
		public OaC G()
		{
			return As(head);
		}
		public OaC w()
		{
			return Ag(tail);
		}
		public AP Z()
		{
			return new OaQ(this, head);
		}
		/// <summary>
		/// Descends from the top, moving right while key is greater, so current ends as the last
		/// bottom node below key. The following node is returned only if it compares equal; the
		/// tail gives -1 and so null.
		/// </summary>
		public OaC As(object key)
		{
			OaC current = topHead;
			for (;;)
			{
				while (Compare(key, current.U) > 0)
				{
					current = current.U;
				}
				if (current.Y == null)
				{
					break;
				}
				current = current.Y;
			}
			if (Compare(key, current.U) != 0)
			{
				return null;
			}
			return current.U;
		}
		/// <summary>
		/// Same descent, but returns that last node below key itself, or null when it is the head
		/// sentinel and no smaller value exists.
		/// </summary>
		public OaC AN(object key)
		{
			OaC current = topHead;
			for (;;)
			{
				while (Compare(key, current.U) > 0)
				{
					current = current.U;
				}
				if (current.Y == null)
				{
					break;
				}
				current = current.Y;
			}
			if (current.U == null || current.S == null)
			{
				return null;
			}
			return current;
		}
		/// <summary>
		/// Mirror search from topTail, moving left while key is smaller, ending at the first bottom
		/// node greater than key; the tail gives null.
		/// </summary>
		public OaC M(object key)
		{
			OaC current = topTail;
			for (;;)
			{
				while (Compare(key, current.S) < 0)
				{
					current = current.S;
				}
				if (current.Y == null)
				{
					break;
				}
				current = current.Y;
			}
			if (current.U == null || current.S == null)
			{
				return null;
			}
			return current;
		}
		/// <summary>
		/// Sentinels skip the comparer: a head (S null) ranks below every value and a tail (U null)
		/// above, so rightward walks stop before the tail.
		/// </summary>
		private int Compare(object value, OaC node)
		{
			if (node.S == null)
			{
				return 1;
			}
			if (node.U == null)
			{
				return -1;
			}
			return this.comparer.Compare(value, node.A);
		}
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("SkipList{ ");
			builder.Append("size: ");
			builder.Append(this.U());
			builder.Append("; ");
			AP iterator = Z();
			while (iterator.HasNext)
			{
				object item = iterator.x();
				builder.Append(item).Append(", ");
			}
			builder.Append("}");
			return builder.ToString();
		}

		/// <summary>
		/// The next state partly comes from table and chars entries, so those entries decide which
		/// states run, including the WriteLine in states 4 and 5.
		/// </summary>
		internal static void I<T0, T1>(T0 writer, T1 text, int key, short check) where T0 : TextWriter where T1 : class
		{
			int counter = 0;
			byte[] table = NNH.Lg;
			char[] chars = zt.Oav.R;
			int state = 0;
			for (;;)
			{
				switch (state)
				{
				case 1:
					state = 2;
					break;
				case 2:
					counter++;
					state = table[561] - 118;
					break;
				case 3:
					if (((check ^ key) - 66 ^ counter) == 0)
						state = chars[516] - 30804;
					else
						state = table[380] - table[84];
					break;
				case 4:
				case 5:
					writer.WriteLine((string)(object)text);
					counter++;
					state = table[561] - 118;
					break;
				case 6:
					return;
				case 8:
					state = table[561] - 118;
					break;
				default:
					counter = 0;
					state = 3;
					break;
				}
			}
		}

		/// <summary>
		/// When (check ^ key) - 19 is zero, the states run 10, 5, 3, 7 and the current AppDomain is
		/// returned; otherwise the next state is read from table.
		/// </summary>
		internal static AppDomain H(short key, char check)
		{
			System.Security.IEvidenceFactory domain = null;
			int counter = 0;
			int[] table = oA.LL;
			int state = 10;
			for (;;)
			{
				switch (state)
				{
				case 1:
					state = 10;
					break;
				case 2:
					domain = null;
					state = 3;
					break;
				case 3:
				case 6:
					counter++;
					state = 7;
					break;
				case 4:
					state = 7;
					break;
				case 5:
					domain = AppDomain.CurrentDomain;
					state = 3;
					break;
				case 7:
				case 8:
					return domain as AppDomain;
				case 9:
					counter = 0;
					state = 10;
					break;
				case 10:
					if (((check ^ key) - 19 ^ counter) == 0)
						state = 5;
					else
						state = table[220] - 6241;
					break;
				default:
					state = 9;
					break;
				}
			}
		}

		public sealed class OaC
		{
			internal OaC U;
			internal OaC S;
			internal OaC C;
			internal OaC Y;
			internal object A;
			/// <summary>
			/// Returns the next node, or null when the next is the level's tail sentinel.
			/// </summary>
			public OaC P()
			{
				if (U.U == null)
					return null;
				return U;
			}
			public OaC w()
			{
				if (S.S == null)
					return null;
				return S;
			}

			[SpecialName]
			public object a()
			{
				return A;
			}

			public OaC()
			{
			}

			/// <summary>
			/// From state 8, a nonzero (key ^ length) - 110 leads to state 5, which sets result to
			/// length before reading the next state from bytes; state 11 sets it to the string's
			/// length instead.
			/// </summary>
			internal static int T<T0>(T0 text, int length, int key)
			{
				int result = 0;
				int counter = 0;
				int[] codes = NxI.jZ;
				byte[] bytes = NAA.OnY.B;
				char[] chars = xH.Ij.jW;
				int[] table = oA.LL;
				int state = 8;
				for (;;)
				{
					switch (state)
					{
					case 1:
						counter++;
						state = 2;
						break;
					case 2:
					case 7:
						return result;
					case 3:
						state = 8;
						break;
					case 4:
					case 9:
						counter = 0;
						state = 8;
						break;
					case 5:
						result = length;
						state = bytes[433];
						break;
					case 6:
					case 8:
						if (((key ^ length) - 110 ^ counter) == 0)
							state = codes[399] - 38572;
						else
							state = 5;
						break;
					case 10:
						state = table[173] - 16693;
						break;
					case 11:
						result = ((string)(object)text).Length;
						state = chars[236] - 31280;
						break;
					default:
						state = 9;
						break;
					}
				}
			}
		}
		/// <summary>
		/// Walks the bottom level front to back; current is the node whose value x() returns next,
		/// and null means done.
		/// </summary>
		private sealed class OaQ : AP
		{
			private OaC current;
			private readonly Ngs list;

			public OaQ(Ngs list, OaC start)
			{
				this.list = list;
				this.current = list.As(start);
			}

			public bool HasNext
			{
				get
				{
					return current != null;
				}
			}
			public bool X
			{
				get
				{
					return HasNext;
				}
			}
			public object x()
			{
				object value = current.A;
				current = list.As(current);
				return value;
			}
			public void y()
			{
				// Removes the one x() last returned: the item before current, or the last item once current is null.
				list.AN(current != null ? list.Ag(current) : list.w());
			}
		}
	}
}
