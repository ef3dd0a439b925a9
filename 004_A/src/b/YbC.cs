/*
 * Keeps objects in a skip list ordered by an IComparer. Each item is a tower of Node objects
 * joined by Up and Down links, and each level is a doubly linked chain between a head sentinel and
 * a tail sentinel. Insert places a value by comparison, while InsertBefore and InsertAfter place
 * it by position without calling the comparer. Searches start at the top head, move right and then
 * down. Removals unlink whole towers and then drop top levels left empty. Size counts bottom-level
 * items, and Cursor walks the bottom chain from the first item.
 */
using System.Collections;
using System.Text;
using System.Xml;

namespace b
{
	internal sealed class YbC
	{
		/// <summary>
		/// Caps tower height: RandomLevel returns 1 to 12, so the list never grows past 12 levels.
		/// </summary>
		private const int MaxLevel = 12;

		/// <summary>
		/// Starts with one level whose sentinels point at each other; topHead and topTail begin as
		/// the bottom sentinels and move as levels are added or dropped.
		/// </summary>
		public YbC(IComparer comparer)
		{
			this.random = new fU(42L);
			this.head = (this.topHead = new YbC.Node());
			this.tail = (this.topTail = new YbC.Node());
			this.head.Next = this.tail;
			this.tail.Previous = this.head;
			this.comparer = comparer;
			this.size = 0;
			this.levels = 1;
		}

		public YbC() : this(YM.l())
		{
		}

		/// <summary>
		/// Finds on each level the last node whose value is smaller than value and links a new node
		/// after it. The tower is level nodes tall, and the bottom node is returned. The scan
		/// passes only strictly smaller values, so a duplicate goes before existing equal items:
		/// inserting 5 into 3, 5, 7 puts it between 3 and the old 5.
		/// </summary>
		public YbC.Node Insert(object value)
		{
			int level = this.RandomLevel();
			YbC.Node current = this.topHead;
			while (this.Compare(value, current.Next) > 0)
			{
				current = current.Next;
			}
			// current stays on the old top level while new levels are added above it, so
			// currentLevel records which level it is on.
			int currentLevel = this.levels;
			YbC.Node above = null;
			YbC.Node previousNew = null;
			// Each new level holds only this value between fresh sentinels, and the levels are
			// built upward. above keeps the lowest of these nodes so the part of the tower below
			// can be joined to it.
			while (this.levels < level)
			{
				YbC.Node node = new YbC.Node();
				node.Value = value;
				YbC.Node newHead = new YbC.Node();
				YbC.Node newTail = new YbC.Node();
				newHead.Down = this.topHead;
				this.topHead.Up = newHead;
				this.topHead = newHead;
				newTail.Down = this.topTail;
				this.topTail.Up = newTail;
				this.topTail = newTail;
				newHead.Next = newTail.Previous = node;
				node.Previous = newHead;
				node.Next = newTail;
				if (previousNew == null)
				{
					above = node;
				}
				else
				{
					node.Down = previousNew;
					previousNew.Up = node;
				}
				previousNew = node;
				this.levels++;
			}
			// When the tower is shorter than the list, current first steps down to the tower's top
			// level, scanning right on each level it passes.
			while (currentLevel > level)
			{
				current = current.Down;
				currentLevel--;
				while (this.Compare(value, current.Next) > 0)
				{
					current = current.Next;
				}
			}
			// Links a node after current on each level from the tower top down, joining it to the
			// node above. Reaching a null Down ends the tower: the item is counted and the bottom
			// node is returned.
			while (true)
			{
				YbC.Node node = new YbC.Node();
				node.Value = value;
				node.Previous = current;
				node.Next = current.Next;
				current.Next.Previous = node;
				current.Next = node;
				if (above != null)
				{
					node.Up = above;
					above.Down = node;
				}
				above = node;
				current = current.Down;
				if (current == null)
				{
					this.size++;
					return node;
				}
				while (this.Compare(value, current.Next) > 0)
				{
					current = current.Next;
				}
			}
		}

		/// <summary>
		/// Starts at 1 and adds a level for each consecutive true from random.l(), stopping at
		/// MaxLevel.
		/// </summary>
		private int RandomLevel()
		{
			int level = 1;
			while (level < MaxLevel && this.random.l())
			{
				level++;
			}
			return level;
		}

		/// <summary>
		/// Unlinks the bottom nodes from first through last. first must equal last or come before
		/// it on the bottom level, because the count at the end follows Next from first until it
		/// meets last.
		/// </summary>
		public void RemoveRange(YbC.Node first, YbC.Node last)
		{
			if (first == last)
			{
				this.Remove(first);
				return;
			}
			YbC.Node before = first.Previous;
			YbC.Node after = last.Next;
			// On each level, joins the nearest nodes outside the range, which drops every tower
			// node inside it. To climb, each side walks outward until it finds a node with an Up
			// link; sentinels below the top always have one.
			for (int i = 0; i < this.levels; i++)
			{
				before.Next = after;
				after.Previous = before;
				if (i < this.levels - 1)
				{
					while (before.Up == null)
					{
						before = before.Previous;
					}
					before = before.Up;
					while (after.Up == null)
					{
						after = after.Next;
					}
					after = after.Up;
				}
			}
			this.RemoveEmptyLevels();
			// The removed nodes keep their own Next links, so this walk counts them: a range of
			// three nodes runs the loop twice, and then size drops once more.
			while (first != last)
			{
				first = first.Next;
				this.size--;
			}
			this.size--;
		}

		/// <summary>
		/// A null node means the front: before the current first item, or by comparison when the
		/// list is empty.
		/// </summary>
		public YbC.Node InsertAfter(YbC.Node node, object value)
		{
			if (node != null)
			{
				return this.InsertBetween(value, node, node.Next);
			}
			if (this.size != 0)
			{
				return this.InsertBefore(this.First(), value);
			}
			return this.Insert(value);
		}

		/// <summary>
		/// A null node means the end: after the current last item, or by comparison when the list
		/// is empty.
		/// </summary>
		public YbC.Node InsertBefore(YbC.Node node, object value)
		{
			if (node != null)
			{
				return this.InsertBetween(value, node.Previous, node);
			}
			if (this.size != 0)
			{
				return this.InsertAfter(this.Last(), value);
			}
			return this.Insert(value);
		}

		/// <summary>
		/// Places value between two adjacent bottom-level nodes. Missing levels are added empty
		/// first, so every sentinel below the top has an Up link and each climb ends.
		/// </summary>
		private YbC.Node InsertBetween(object value, YbC.Node before, YbC.Node after)
		{
			int level = this.RandomLevel();
			while (this.levels < level)
			{
				YbC.Node newHead = new YbC.Node();
				YbC.Node newTail = new YbC.Node();
				newHead.Down = this.topHead;
				this.topHead.Up = newHead;
				this.topHead = newHead;
				newTail.Down = this.topTail;
				this.topTail.Up = newTail;
				this.topTail = newTail;
				newHead.Next = newTail;
				newTail.Previous = newHead;
				this.levels++;
			}
			YbC.Node below = null;
			YbC.Node bottom = null;
			int count = 0;
			// Builds the tower from the bottom up. After each link, before and after move outward
			// to the nearest nodes with Up links and step up, which leaves them adjacent on the
			// next level. The bottom node is returned once count reaches level.
			while (true)
			{
				YbC.Node node = new YbC.Node();
				node.Value = value;
				node.Previous = before;
				node.Next = after;
				before.Next = node;
				after.Previous = node;
				if (below == null)
				{
					bottom = node;
				}
				else
				{
					node.Down = below;
					below.Up = node;
				}
				below = node;
				count++;
				if (count >= level)
				{
					this.size++;
					return bottom;
				}
				while (before.Up == null)
				{
					before = before.Previous;
				}
				before = before.Up;
				while (after.Up == null)
				{
					after = after.Next;
				}
				after = after.Up;
			}
		}

		public int Size()
		{
			return this.size;
		}

		/// <summary>
		/// Expects a bottom node. It unlinks that node and each node above it, clearing their
		/// links, then drops levels left empty. A higher node would leave the lower part of its
		/// tower linked.
		/// </summary>
		public void Remove(YbC.Node node)
		{
			while (true)
			{
				YbC.Node previous = node.Previous;
				YbC.Node next = node.Next;
				YbC.Node up = node.Up;
				node.Up = null;
				node.Previous = (node.Next = (node.Down = null));
				previous.Next = next;
				next.Previous = previous;
				if (up == null)
				{
					break;
				}
				node = up;
			}
			this.RemoveEmptyLevels();
			this.size--;
		}

		/// <summary>
		/// Drops top levels whose head links straight to the tail but keeps at least one level. The
		/// new top sentinels lose their Up links, so later searches start on a level that has
		/// items.
		/// </summary>
		private void RemoveEmptyLevels()
		{
			while (this.levels > 1 && this.topHead.Next == this.topTail)
			{
				this.topTail = this.topTail.Down;
				this.topHead = this.topHead.Down;
				this.topTail.Up = (this.topHead.Up = null);
				this.levels--;
			}
		}

		/// <summary>
		/// Returns to the starting state of one empty level by relinking the bottom sentinels.
		/// </summary>
		public void Clear()
		{
			this.size = 0;
			this.levels = 1;
			this.head.Next = this.tail;
			this.tail.Previous = this.head;
			this.tail.Up = (this.head.Up = null);
			this.topTail = this.tail;
			this.topHead = this.head;
		}

		/// <summary>
		/// The tail sentinel is recognised by its null Next and is reported as null, so callers see
		/// the end of the list as null.
		/// </summary>
		public YbC.Node GetNext(YbC.Node node)
		{
			YbC.Node next = node.Next;
			if (next.Next == null)
			{
				return null;
			}
			return next;
		}

		public YbC.Node GetPrevious(YbC.Node node)
		{
			YbC.Node previous = node.Previous;
			if (previous.Previous == null)
			{
				return null;
			}
			return previous;
		}

		public YbC.Node First()
		{
			return this.GetNext(this.head);
		}

		public YbC.Node Last()
		{
			return this.GetPrevious(this.tail);
		}

		/// <summary>
		/// The cursor starts at the first item, or at null when the list is empty.
		/// </summary>
		public Rk GetCursor()
		{
			return new YbC.Cursor(this, this.head);
		}

		/// <summary>
		/// After the descent, current is the last bottom node smaller than value, so its Next is
		/// the first node not smaller. That node is returned only if it compares equal: for 2, 4,
		/// 4, 6 and value 4, the first 4 is returned.
		/// </summary>
		public YbC.Node Find(object value)
		{
			YbC.Node current = this.topHead;
			while (true)
			{
				while (this.Compare(value, current.Next) > 0)
				{
					current = current.Next;
				}
				if (current.Down == null)
				{
					break;
				}
				current = current.Down;
			}
			if (this.Compare(value, current.Next) != 0)
			{
				return null;
			}
			return current.Next;
		}

		/// <summary>
		/// Returns the last item strictly smaller than value, or null when the scan stops on the
		/// head sentinel: for 2, 4, 4, 6 and value 4, it returns 2.
		/// </summary>
		public YbC.Node FindPredecessor(object value)
		{
			YbC.Node current = this.topHead;
			while (true)
			{
				while (this.Compare(value, current.Next) > 0)
				{
					current = current.Next;
				}
				if (current.Down == null)
				{
					break;
				}
				current = current.Down;
			}
			if (current.Next == null || current.Previous == null)
			{
				return null;
			}
			return current;
		}

		/// <summary>
		/// Mirrors FindPredecessor from the top tail, moving left while value is smaller than the
		/// previous node. It stops on the first item strictly greater than value, so 2, 4, 4, 6 and
		/// value 4 give 6. It returns null when that node is the tail sentinel.
		/// </summary>
		public YbC.Node FindSuccessor(object value)
		{
			YbC.Node current = this.topTail;
			while (true)
			{
				while (this.Compare(value, current.Previous) < 0)
				{
					current = current.Previous;
				}
				if (current.Down == null)
				{
					break;
				}
				current = current.Down;
			}
			if (current.Next == null || current.Previous == null)
			{
				return null;
			}
			return current;
		}

		/// <summary>
		/// Ranks the head sentinel (null Previous) below every value and the tail sentinel (null
		/// Next) above every value. Scans therefore stop at the ends, and the comparer never sees a
		/// sentinel's Value.
		/// </summary>
		private int Compare(object value, YbC.Node node)
		{
			if (node.Previous == null)
			{
				return 1;
			}
			if (node.Next == null)
			{
				return -1;
			}
			return this.comparer.Compare(value, node.Value);
		}

		/// <summary>
		/// Each item is followed by ", ", the last item included.
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("SkipList{ size: ");
			stringBuilder.Append(this.Size());
			stringBuilder.Append("; ");
			Rk rk = this.GetCursor();
			while (rk.HasNext)
			{
				object obj = rk.M();
				stringBuilder.Append(obj).Append(", ");
			}
			stringBuilder.Append("}");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Bottom-level sentinels, which never change; topHead and topTail name the sentinels of
		/// the current top level.
		/// </summary>
		private readonly YbC.Node head;
		private readonly YbC.Node tail;
		private YbC.Node topHead;
		private YbC.Node topTail;
		private int levels;
		private IComparer comparer;
		/// <summary>
		/// Counts items on the bottom level, not the nodes in all towers.
		/// </summary>
		private int size;
		private fU random;

		/// <summary>
		/// Next and Previous link nodes on one level; Up and Down link the nodes of one tower.
		/// Heads have a null Previous and tails a null Next.
		/// </summary>
		public sealed class Node
		{
			public YbC.Node GetNext()
			{
				if (this.Next.Next == null)
				{
					return null;
				}
				return this.Next;
			}

			public YbC.Node GetPrevious()
			{
				if (this.Previous.Previous == null)
				{
					return null;
				}
				return this.Previous;
			}

			public object GetValue()
			{
				return this.Value;
			}

			internal static XmlNodeType GetNodeType<T>(T node, int first, int second) where T : XmlNode
			{
				XmlNodeType result = XmlNodeType.None;
				int value = 0;
				int square = 0;
				int counter = 0;
				char[] table1 = RL.pF;
				int[] table2 = Yn.pX;
				int[] table3 = YRp.FSP.pq;
				char[] table4 = Mq.Y;
				byte[] table5 = Ma.pY;
				byte[] table6 = YOL.F;
				int state = 7;
				while (true)
				{
					switch (state)
					{
					case 0:
						state = table3[6] - 19645;
						break;
					case 1:
					case 2:
					case 9:
						counter++;
						value = 476;
						square = value * value;
						state = table4[163] - 33862;
						break;
					case 3:
						square = value + square;
						state = (square % 2 != 0) ? table6[7] : table5[429] - 137;
						break;
					case 4:
						result = node.NodeType;
						state = table3[408] - 17988;
						break;
					case 5:
						return result;
					case 7:
						counter = 0;
						state = 10;
						break;
					case 8:
					case 11:
						result = XmlNodeType.None;
						state = table2[3] - 27459;
						break;
					case 10:
						state = (((first ^ second) - 52 ^ counter) == 0) ? 4 : table1[75] - 15780;
						break;
					default:
						state = 7;
						break;
					}
				}
			}

			internal YbC.Node Next;
			internal YbC.Node Previous;
			internal YbC.Node Up;
			internal YbC.Node Down;
			internal object Value;
		}

		/// <summary>
		/// Walks the bottom level; current is the node whose value M returns next, and it is null
		/// once the cursor is past the end.
		/// </summary>
		private sealed class Cursor : Rk
		{
			public Cursor(YbC list, YbC.Node start)
			{
				this.list = list;
				this.current = this.list.GetNext(start);
			}

			public bool HasNext
			{
				get
				{
					return this.current != null;
				}
			}

			/// <summary>
			/// Call only while HasNext is true; the cursor then moves to the following item.
			/// </summary>
			public object M()
			{
				object value = this.current.Value;
				this.current = this.list.GetNext(this.current);
				return value;
			}

			public void R()
			{
				// Removes the item last returned by M: the one just before the cursor, or the last
				// item once the cursor is past the end.
				this.list.Remove(this.current != null ? this.list.GetPrevious(this.current) : this.list.Last());
			}

			private YbC.Node current;
			private readonly YbC list;
		}
	}
}
