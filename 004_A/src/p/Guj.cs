/*
 * Keeps items in a skip list. Each level is a doubly linked list between head and tail sentinels,
 * and the cells of one item stack through x (up) and G (down). Searches run right from topHead
 * while the item is larger, then drop a level. Tower heights come from a generator seeded with 42,
 * and M trims empty top levels after removals. The positional inserts qa and w skip the comparer,
 * so only WN keeps sorted order by itself.
 */
using System;
using System.Collections;
using System.Text;

namespace p
{
	internal sealed class Guj
	{
		/// <summary>
		/// Bottom-level sentinels stay fixed, while topHead and topTail move as levels are added
		/// and trimmed.
		/// </summary>
		private readonly Guj.jva head;

		private readonly Guj.jva tail;

		private Guj.jva topHead;

		private Guj.jva topTail;

		/// <summary>
		/// Number of levels including the bottom one; it never drops below 1.
		/// </summary>
		private int levelCount;

		private IComparer comparer;

		private int count;

		private kP random;

		public Guj(IComparer comparer)
		{
			this.random = new kP(42L);
			this.head = (this.topHead = new Guj.jva());
			this.tail = (this.topTail = new Guj.jva());
			this.head.t = this.tail;
			this.tail.Y = this.head;
			this.comparer = comparer;
			this.count = 0;
			this.levelCount = 1;
		}

		public Guj() : this(GR.F())
		{
		}

		/// <summary>
		/// Sorted insert. If the new height exceeds levelCount, the method adds levels whose only
		/// cell is this item, then descends to that height and inserts one linked cell per level
		/// down to the bottom. Walks stop at the first cell not smaller than the item, so the item
		/// lands before any equal ones. Returns the bottom cell.
		/// </summary>
		public Guj.jva WN(object item)
		{
			int height = this.RandomLevel();
			Guj.jva current = this.topHead;
			while (this.CompareTo(item, current.t) > 0)
			{
				current = current.t;
			}
			// Old level count: the level current stands on, even after new levels are added above
			// it.
			int level = this.levelCount;
			Guj.jva above = null;
			Guj.jva highest = null;
			while (this.levelCount < height)
			{
				Guj.jva node = new Guj.jva();
				node.O = item;
				Guj.jva levelHead = new Guj.jva();
				Guj.jva levelTail = new Guj.jva();
				levelHead.G = this.topHead;
				this.topHead.x = levelHead;
				this.topHead = levelHead;
				levelTail.G = this.topTail;
				this.topTail.x = levelTail;
				this.topTail = levelTail;
				levelHead.t = (levelTail.Y = node);
				node.Y = levelHead;
				node.t = levelTail;
				// above ends as the lowest new cell, which the top inserted cell links up to.
				if (highest == null)
				{
					above = node;
				}
				else
				{
					node.G = highest;
					highest.x = node;
				}
				highest = node;
				this.levelCount++;
			}
			while (level > height)
			{
				current = current.G;
				level--;
				while (this.CompareTo(item, current.t) > 0)
				{
					current = current.t;
				}
			}
			Guj.jva inserted;
			while (true)
			{
				inserted = new Guj.jva();
				inserted.O = item;
				inserted.Y = current;
				inserted.t = current.t;
				current.t.Y = inserted;
				current.t = inserted;
				if (above != null)
				{
					inserted.x = above;
					above.G = inserted;
				}
				above = inserted;
				current = current.G;
				if (current == null)
				{
					break;
				}
				while (this.CompareTo(item, current.t) > 0)
				{
					current = current.t;
				}
			}
			this.count++;
			return inserted;
		}

		/// <summary>
		/// One plus the run of true results from random.B(), capped at 12.
		/// </summary>
		private int RandomLevel()
		{
			int level = 1;
			while (level < 12 && this.random.B())
			{
				level++;
			}
			return level;
		}

		/// <summary>
		/// Removes the bottom-level cells first through last inclusive. On each level it joins the
		/// outer neighbours, climbing through cells or sentinels that have an up link, which also
		/// cuts out taller cells inside the range.
		/// </summary>
		public void qa(Guj.jva first, Guj.jva last)
		{
			if (first == last)
			{
				this.WJ(first);
				return;
			}
			Guj.jva previous = first.Y;
			Guj.jva next = last.t;
			for (int level = 0; level < this.levelCount; level++)
			{
				previous.t = next;
				next.Y = previous;
				if (level != this.levelCount - 1)
				{
					while (previous.x == null)
					{
						previous = previous.Y;
					}
					previous = previous.x;
					while (next.x == null)
					{
						next = next.t;
					}
					next = next.x;
				}
			}
			this.M();
			// Removed cells keep their t links, so walking from first to last counts them: a
			// three-cell range steps twice, then subtracts one more.
			while (first != last)
			{
				first = first.t;
				this.count--;
			}
			this.count--;
		}

		/// <summary>
		/// Inserts right after cell without the comparer; a null cell inserts before the first
		/// item, or uses WN when the list is empty.
		/// </summary>
		public Guj.jva qa(Guj.jva cell, object item)
		{
			if (cell != null)
			{
				return this.InsertBetween(item, cell, cell.t);
			}
			if (this.count == 0)
			{
				return this.WN(item);
			}
			return this.w(this.F(), item);
		}

		/// <summary>
		/// Inserts right before cell; a null cell appends after the last item, or uses WN when the
		/// list is empty.
		/// </summary>
		public Guj.jva w(Guj.jva cell, object item)
		{
			if (cell != null)
			{
				return this.InsertBetween(item, cell.Y, cell);
			}
			if (this.count == 0)
			{
				return this.WN(item);
			}
			return this.qa(this.x(), item);
		}

		/// <summary>
		/// Adds empty levels until the height fits, then links one cell per level from the bottom
		/// up. On each level, previous moves left and next moves right to the nearest cell with an
		/// up link. Returns the bottom cell.
		/// </summary>
		private Guj.jva InsertBetween(object item, Guj.jva previous, Guj.jva next)
		{
			int height = this.RandomLevel();
			Guj.jva below = null;
			while (this.levelCount < height)
			{
				Guj.jva levelHead = new Guj.jva();
				Guj.jva levelTail = new Guj.jva();
				levelHead.G = this.topHead;
				this.topHead.x = levelHead;
				this.topHead = levelHead;
				levelTail.G = this.topTail;
				this.topTail.x = levelTail;
				this.topTail = levelTail;
				levelHead.t = levelTail;
				levelTail.Y = levelHead;
				this.levelCount++;
			}
			Guj.jva bottom = null;
			for (int level = 1; ; level++)
			{
				Guj.jva node = new Guj.jva();
				node.O = item;
				node.Y = previous;
				node.t = next;
				previous.t = node;
				next.Y = node;
				if (below != null)
				{
					node.G = below;
					below.x = node;
				}
				else
				{
					bottom = node;
				}
				below = node;
				if (level >= height)
				{
					break;
				}
				while (previous.x == null)
				{
					previous = previous.Y;
				}
				previous = previous.x;
				while (next.x == null)
				{
					next = next.t;
				}
				next = next.x;
			}
			this.count++;
			return bottom;
		}

		public int Q()
		{
			return this.count;
		}

		/// <summary>
		/// Unlinks cell and every cell stacked above it, clearing their links; a bottom cell
		/// removes the whole item.
		/// </summary>
		public void WJ(Guj.jva cell)
		{
			Guj.jva up;
			do
			{
				Guj.jva previous = cell.Y;
				Guj.jva next = cell.t;
				up = cell.x;
				cell.t = (cell.Y = (cell.x = (cell.G = null)));
				previous.t = next;
				next.Y = previous;
				if (up != null)
				{
					cell = up;
				}
			}
			while (up != null);
			this.M();
			this.count--;
		}

		/// <summary>
		/// Drops top levels whose head links straight to the tail, keeping at least one level.
		/// </summary>
		private void M()
		{
			while (this.levelCount > 1 && this.topHead.t == this.topTail)
			{
				this.topTail = this.topTail.G;
				this.topHead = this.topHead.G;
				this.topTail.x = (this.topHead.x = null);
				this.levelCount--;
			}
		}

		/// <summary>
		/// Relinks the bottom sentinels and detaches every upper level, returning count and
		/// levelCount to 0 and 1.
		/// </summary>
		public void w()
		{
			this.count = 0;
			this.levelCount = 1;
			this.head.t = this.tail;
			this.tail.Y = this.head;
			this.tail.x = (this.head.x = null);
			this.topTail = this.tail;
			this.topHead = this.head;
		}

		/// <summary>
		/// Null when the next cell is the tail sentinel, recognised by its null t.
		/// </summary>
		public Guj.jva WO(Guj.jva cell)
		{
			Guj.jva result;
			if (cell.t.t == null)
			{
				result = null;
			}
			else
			{
				result = cell.t;
			}
			return result;
		}

		public Guj.jva WN(Guj.jva cell)
		{
			Guj.jva result;
			if (cell.Y.Y == null)
			{
				result = null;
			}
			else
			{
				result = cell.Y;
			}
			return result;
		}

		/// <summary>
		/// First and last item cells; both are null on an empty list.
		/// </summary>
		public Guj.jva F()
		{
			return this.WO(this.head);
		}

		public Guj.jva x()
		{
			return this.WN(this.tail);
		}

		public WA B()
		{
			return new Guj.SkipListIterator(this, this.head);
		}

		/// <summary>
		/// Returns the first cell equal to item, or null.
		/// </summary>
		public Guj.jva WO(object item)
		{
			Guj.jva current = this.topHead;
			while (true)
			{
				while (this.CompareTo(item, current.t) > 0)
				{
					current = current.t;
				}
				if (current.G == null)
				{
					break;
				}
				current = current.G;
			}
			if (this.CompareTo(item, current.t) != 0)
			{
				return null;
			}
			return current.t;
		}

		/// <summary>
		/// Last cell whose item is smaller than item, or null when the search stops on the head
		/// sentinel.
		/// </summary>
		public Guj.jva WJ(object item)
		{
			Guj.jva current = this.topHead;
			while (true)
			{
				while (this.CompareTo(item, current.t) > 0)
				{
					current = current.t;
				}
				if (current.G == null)
				{
					break;
				}
				current = current.G;
			}
			if (current.t != null && current.Y != null)
			{
				return current;
			}
			return null;
		}

		/// <summary>
		/// Mirror of WJ(object) walking left from topTail: returns the first cell larger than item,
		/// or null.
		/// </summary>
		public Guj.jva v(object item)
		{
			Guj.jva current = this.topTail;
			while (true)
			{
				while (this.CompareTo(item, current.Y) < 0)
				{
					current = current.Y;
				}
				if (current.G == null)
				{
					break;
				}
				current = current.G;
			}
			if (current.t != null && current.Y != null)
			{
				return current;
			}
			return null;
		}

		/// <summary>
		/// A cell with no Y is a head and yields 1; one with no t is a tail and yields -1, so walks
		/// never pass a tail.
		/// </summary>
		private int CompareTo(object item, Guj.jva cell)
		{
			int result;
			if (cell.Y == null)
			{
				result = 1;
			}
			else
			{
				if (cell.t == null)
				{
					result = -1;
				}
				else
				{
					result = this.comparer.Compare(item, cell.O);
				}
			}
			return result;
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			GQt.l<StringBuilder, string>(stringBuilder, "SkipList{ size: ", 138, 181);
			Gun.J<StringBuilder>(stringBuilder, this.Q(), 62, '\u000C');
			GQt.l<StringBuilder, string>(stringBuilder, "; ", 452, 507);
			WA iterator = this.B();
			while (iterator.d)
			{
				object o = iterator.m();
				GeA.N<StringBuilder, object>(stringBuilder, o, 714, 692).Append(", ");
			}
			stringBuilder.Append("}");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// One cell on one level: t and Y link right and left, x and G up and down, and O holds the
		/// item of its tower.
		/// </summary>
		public sealed class jva
		{
			internal Guj.jva t;

			internal Guj.jva Y;

			internal Guj.jva x;

			internal Guj.jva G;

			internal object O;

			public Guj.jva n()
			{
				Guj.jva result;
				if (this.t.t == null)
				{
					result = null;
				}
				else
				{
					result = this.t;
				}
				return result;
			}

			public Guj.jva h()
			{
				Guj.jva result;
				if (this.Y.Y == null)
				{
					result = null;
				}
				else
				{
					result = this.Y;
				}
				return result;
			}

			public object a()
			{
				return this.O;
			}

			public jva()
			{
			}

			internal static long T(double value, int key, char salt)
			{
				long result = 0L;
				int counter = 0;
				char[] table = QR.qH;
				char[] secondTable = Ay.qS;
				int[] thirdTable = Gub.gF;
				int state = 1;
				while (true)
				{
					switch (state)
					{
					case 1:
						state = ((((salt ^ key) - 68) ^ counter) == 0) ? table[531] - 20387 : 9;
						break;
					case 2:
						state = table[350] - 52248;
						break;
					case 4:
					case 10:
						return result;
					case 5:
						counter++;
						state = (467 < 934 / 2 - 187) ? 1 : thirdTable[101] - 23040;
						break;
					case 7:
					case 9:
						result = 9L;
						state = secondTable[31] - 61892;
						break;
					case 8:
						result = BitConverter.DoubleToInt64Bits(value);
						state = 5;
						break;
					default:
						counter = 0;
						state = 1;
						break;
					}
				}
			}

			internal static bool l<T0, T1>(T1 first, T0 second, short key, char salt) where T0 : class
				where T1 : class
			{
				bool result = false;
				int product = 0;
				int counter = 0;
				char[] table = cR.gX;
				char[] secondTable = Ay.qS;
				int state = table[94] - 35681;
				while (true)
				{
					switch (state)
					{
					case 0:
						state = (product % 2 != 0) ? 1 : 8;
						break;
					case 1:
						state = ((((salt ^ key) - 119) ^ counter) == 0) ? 2 : secondTable[216] - 19567;
						break;
					case 2:
						result = (string)(object)first == (string)(object)second;
						state = table[504] - 12458;
						break;
					case 4:
						state = 11;
						break;
					case 5:
						state = 1;
						break;
					case 6:
					case 9:
						result = false;
						state = 11;
						break;
					case 7:
					case 8:
						return result;
					case 11:
						counter++;
						product = key * key;
						product = key + product;
						state = 0;
						break;
					default:
						counter = 0;
						state = table[94] - 35681;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Walks bottom-level items from first to last; m() returns the current item and steps on.
		/// </summary>
		private sealed class SkipListIterator : WA
		{
			private Guj.jva current;

			private readonly Guj list;

			public SkipListIterator(Guj list, Guj.jva start)
			{
				this.list = list;
				// From the head sentinel, WO gives the first item cell, or null on an empty list.
				this.current = this.list.WO(start);
			}

			public bool HasNext
			{
				get
				{
					return this.current != null;
				}
			}

			public object m()
			{
				object o = this.current.O;
				this.current = this.list.WO(this.current);
				return o;
			}

			public void q()
			{
				// Removes the cell the last m() returned: the one just before current, or the last cell
				// once current is null.
				this.list.WJ(this.current != null ? this.list.WN(this.current) : this.list.x());
			}
		}
	}
}
