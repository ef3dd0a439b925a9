using System;
using System.Collections;
using System.Text;

namespace y.algo
{
	/// <summary>
	/// An implementation of an interval tree based on a binary tree
	/// </summary>
	/// <seealso cref="IntervalTree"/>
	internal class SortedList2 : IntervalTree.Implementation
	{
		/// <summary>
		/// Root of tree
		/// </summary>
		private Node root;

		/// <summary>
		/// Number of nodes created while building the tree
		/// </summary>
		private int nodeCount;

		/// <summary>
		/// Ids for the GML dump; -1 keeps NextId from advancing, so every child then gets id -1.
		/// </summary>
		private int idCounter;

		/// <summary>
		/// Largest list size seen at any node, including the sentinel added on first insert.
		/// </summary>
		private int maxLoad;

		/// <summary>
		/// Reused by every FindOverlaps call; the loop only ends once the stack is empty, so it
		/// never holds nodes between calls.
		/// </summary>
		private NodeStack stack;

		/// <summary>
		/// Create empty tree with no data.
		/// </summary>
		public SortedList2() : base()
		{
			root = null;
			stack = null;
			nodeCount = 0;
			idCounter = -1;
			maxLoad = 0;
		}

		/// <summary>
		/// Create tree from the low and high keys of all intervals
		/// held by the given list.
		/// </summary>
		/// <param name="intervals">list of interval holders</param>
		public SortedList2(YList intervals) : base()
		{
			ObjectList values = new ObjectList();
			YCursor cursor = intervals.Cursor();
			while (cursor.Ok)
			{
				IntervalTree.Interval interval = ((IntervalTree.IntervalHolder) cursor.Current).GetInterval();
				values.Add(interval.Low);
				values.Add(interval.High);
				cursor.Next();
			}
			double[] data = new double[values.Count];
			ObjectIterator iterator = values.GetIterator();
			for (int index = 0; index < data.Length; index++)
			{
				// Each element was added as a boxed double, so the cast back through double?
				// cannot fail.
				data[index] = JavaCompat.ToDouble((IConvertible) (double?) iterator.Next());
			}
			Array.Sort(data);
			values = null;
			JavaCompat.Gc();
			nodeCount = 0;
			idCounter = 0;
			maxLoad = 0;
			stack = new NodeStack();
			// With no intervals the root stays null, and AddInterval or FindOverlaps would then
			// fail on it.
			if (data.Length != 0)
			{
				root = new Node();
				Build(data, 0, data.Length, root);
			}
			else
			{
				root = null;
			}
			data = null;
			JavaCompat.Gc();
		}

		/// <summary>
		/// Create tree and fill it up with data sorted ascending
		/// of type double.
		/// </summary>
		/// <param name="data">The sorted data</param>
		public SortedList2(double[] data) : base()
		{
			nodeCount = 0;
			idCounter = 0;
			maxLoad = 0;
			stack = new NodeStack();
			if (data.Length == 0)
			{
				root = null;
				return;
			}
			root = new Node();
			Build(data, 0, data.Length, root);
		}

		private static readonly IntervalTree.Interval MAX_SENTINEL = new IntervalTree.Interval(double.PositiveInfinity, double.PositiveInfinity, null, -1);

		private static readonly IntervalTree.Interval MIN_SENTINEL = new IntervalTree.Interval(double.NegativeInfinity, double.NegativeInfinity, null, -1);

		private static readonly IntervalComparator LOW_COMPARATOR = new IntervalComparator(IntervalComparator.LOW);

		private static readonly IntervalComparator HIGH_COMPARATOR = new IntervalComparator(IntervalComparator.HIGH);

		/// <summary>
		/// Fill tree with sorted data (optimized tree)
		/// </summary>
		/// <param name="data">sorted list of doubles</param>
		/// <param name="start">position of array to start</param>
		/// <param name="count">number of entries of array to treat with</param>
		/// <param name="node">node to fill recursively</param>
		/// <seealso cref="SortedList2.Node" />
		private void Build(double[] data, int start, int count, Node node)
		{
			// Counts leaves as well as inner nodes, so n keys give 2n-1 nodes.
			nodeCount++;
			// A leaf keeps its key as split but gets no lists; a null lowList is how the query
			// loop tells leaves apart.
			if (count == 1)
			{
				node.split = data[start];
				return;
			}
			// Split lies halfway between the two middle keys, e.g. keys 1,2,3,4 give middle index
			// 1 and split 2.5, so left gets 1,2 and right gets 3,4.
			int middle = start + (count - 1) / 2;
			double split = (data[middle] + data[middle + 1]) * 0.5;
			node.split = split;
			node.lowList = new NavigableSet(LOW_COMPARATOR);
			node.highList = new NavigableSet(HIGH_COMPARATOR);
			node.left = new Node();
			node.right = new Node();
			// The left half takes the extra key when count is odd: for 5 keys, left gets 3 and
			// right gets 2.
			Build(data, start, (count + 1) / 2, node.left);
			Build(data, middle + 1, count / 2, node.right);
		}

		private int NextId()
		{
			if (idCounter != -1)
			{
				idCounter++;
			}
			return idCounter;
		}

		public virtual int MaxLoad
		{
			get
			{
				// Takes off the sentinel counted in maxLoad.
				return maxLoad - 1;
			}
		}

		/// <summary>
		/// Inserts a new entry into the node whose split value lies within the interval.
		/// </summary>
		/// <param name="interval">Interval to add</param>
		public virtual void AddInterval(IntervalTree.Interval interval)
		{
			// The descent stops at the first node whose split lies within [Low, High]. Every
			// interval built from the tree's own keys stops before reaching a leaf.
			Node node = root;
			while (true)
			{
				double split = node.split;
				if (interval.High < split)
				{
					node = node.left;
				}
				else if (interval.Low > split)
				{
					node = node.right;
				}
				else
				{
					break;
				}
			}
			node.Add(interval);
			// After the first real entry, each list ends with an infinite sentinel. The overlap
			// scans rely on it to stop without a bounds check.
			if (node.lowList.Count == 1)
			{
				node.lowList.AddSorted(MAX_SENTINEL);
				node.highList.AddSorted(MIN_SENTINEL);
			}
			if (node.lowList.Count > maxLoad)
			{
				maxLoad = node.lowList.Count;
			}
		}

		/// <summary>
		/// Remove entry from list at an issued node.
		/// </summary>
		/// <param name="interval">interval to remove</param>
		public virtual void RemoveInterval(IntervalTree.Interval interval)
		{
			Node node = root;
			while (true)
			{
				double split = node.split;
				if (interval.High < split)
				{
					node = node.left;
				}
				else if (interval.Low > split)
				{
					node = node.right;
				}
				else
				{
					break;
				}
			}
			node.Remove(interval);
			// A count of 1 means only the sentinel is left, so it is removed too and the node
			// becomes empty again.
			if (node.lowList.Count != 1)
			{
				return;
			}
			int index = node.lowList.IndexOf(MAX_SENTINEL);
			if (index >= 0)
			{
				node.lowList.RemoveElementAt(index);
			}
			index = node.highList.IndexOf(MIN_SENTINEL);
			if (index >= 0)
			{
				node.highList.RemoveElementAt(index);
			}
		}

		/// <summary>
		/// Get all intervals of this tree overlapping the given interval and report
		/// each of them together with the data of the given interval.
		/// </summary>
		/// <param name="interval">interval to look up</param>
		/// <param name="result">receives the overlapping pairs</param>
		public virtual void FindOverlaps(IntervalTree.Interval interval, IntervalTree.OverlapCollector result)
		{
			double low = interval.Low;
			double high = interval.High;
			object data = interval.Data;
			Node node = root;
			// Iterative walk: the right subtree of a node that contains the query is pushed and
			// visited after the left path.
			while (node != null || !stack.IsEmpty())
			{
				if (node == null)
				{
					node = stack.Pop();
				}
				double split = node.split;
				if (high < split)
				{
					NavigableSet list = node.lowList;
					if (list.Count > 0)
					{
						int index = 0;
						IntervalTree.Interval stored = (IntervalTree.Interval) list.GetElement(index);
						// lowList is ascending by Low, so the scan can stop at the first interval
						// starting after high. The MAX_SENTINEL at +infinity always ends the scan.
						while (high >= stored.Low)
						{
							result.Report(data, stored.Data);
							stored = (IntervalTree.Interval) list.GetElement(++index);
						}
					}
					// A child whose lowList is null is a leaf. Leaves never hold intervals, so
					// they are skipped.
					node = node.left.lowList == null ? null : node.left;
				}
				else if (low > split)
				{
					NavigableSet list = node.highList;
					if (list.Count > 0)
					{
						int index = 0;
						IntervalTree.Interval stored = (IntervalTree.Interval) list.GetElement(index);
						// highList is descending by High, so every stored interval up to the first
						// one ending before low overlaps. MIN_SENTINEL ends the scan.
						while (low <= stored.High)
						{
							result.Report(data, stored.Data);
							stored = (IntervalTree.Interval) list.GetElement(++index);
						}
					}
					node = node.right.lowList == null ? null : node.right;
				}
				else
				{
					NavigableSet list = node.lowList;
					// The split lies inside the query, so every interval here overlaps it. Count -
					// 1 leaves out the trailing sentinel, and an empty list gives -1, so nothing
					// is reported.
					for (int index = 0; index < list.Count - 1; index++)
					{
						IntervalTree.Interval stored = (IntervalTree.Interval) list.GetElement(index);
						result.Report(data, stored.Data);
					}
					if (node.right.lowList != null)
					{
						stack.Push(node.right);
					}
					node = node.left.lowList == null ? null : node.left;
				}
			}
		}

		private void WriteGml(Node node, int id, int parentId, StringBuilder nodes, StringBuilder edges)
		{
			nodes.Append("\tnode\n\t[\n\t\tid\t" + id + "\n\t\tlabel\t\"" + node.ToString() + "\"\n\t]\n");
			// A parentId of 0 marks the root, which gets no incoming edge.
			if (parentId != 0)
			{
				edges.Append("\tedge\n\t[\n\t\tsource\t" + parentId + "\n\t\ttarget\t" + id + "\n\t\tlabel\t\"\"\n\t]\n");
			}
			int current = id;
			Node child;
			if ((child = node.left) != null)
			{
				WriteGml(child, NextId(), current, nodes, edges);
			}
			if ((child = node.right) != null)
			{
				WriteGml(child, NextId(), current, nodes, edges);
			}
		}

		/// <summary>
		/// Node class for tree data structure
		/// </summary>
		internal class Node
		{
			protected internal double split;

			/// <summary>
			/// Intervals stored at this node, sorted by low key ascending
			/// </summary>
			/// <seealso cref="SortedList2.LOW_COMPARATOR" />
			protected internal NavigableSet lowList;

			/// <summary>
			/// Intervals stored at this node, sorted by high key descending
			/// </summary>
			/// <seealso cref="SortedList2.HIGH_COMPARATOR" />
			protected internal NavigableSet highList;

			protected internal Node left;

			protected internal Node right;

			/// <summary>
			/// Create node with null
			/// </summary>
			public Node()
			{
				split = 0;
				lowList = null;
				highList = null;
				left = null;
				right = null;
			}

			/// <summary>
			/// Create an instance of <c>Node</c> with a specified split value.
			/// In the case of a leaf the lists will be null.
			/// </summary>
			/// <param name="d">split value</param>
			/// <param name="leaf">create either tree node or leaf</param>
			public Node(double d, bool leaf) : this()
			{
				split = d;
				if (!leaf)
				{
					lowList = new NavigableSet(SortedList2.LOW_COMPARATOR);
					highList = new NavigableSet(SortedList2.HIGH_COMPARATOR);
				}
			}

			public virtual double Split
			{
				get
				{
					return split;
				}
				set
				{
					split = value;
				}
			}

			public virtual Node Left
			{
				get
				{
					return left;
				}
				set
				{
					left = value;
				}
			}

			public virtual Node Right
			{
				get
				{
					return right;
				}
				set
				{
					right = value;
				}
			}

			public virtual NavigableSet LowList
			{
				get
				{
					return lowList;
				}
				set
				{
					lowList = value;
				}
			}

			public virtual NavigableSet HighList
			{
				get
				{
					return highList;
				}
				set
				{
					highList = value;
				}
			}

			/// <summary>
			/// Add a new entry to node (sorted by node defined criterion)
			/// </summary>
			/// <param name="r">entry to add</param>
			/// <seealso cref="SortedList2.LOW_COMPARATOR" />
			/// <seealso cref="SortedList2.HIGH_COMPARATOR" />
			public virtual bool Add(IntervalTree.Interval r)
			{
				bool b = true;
				// Both lists must always hold the same entries; Remove takes an entry out of each.
				bool b2 = lowList.AddSorted(r);
				bool b3 = highList.AddSorted(r);
				if (!b2 || !b3)
				{
					b = false;
				}
				return b;
			}

			/// <summary>
			/// Remove entry from node
			/// </summary>
			/// <param name="r">entry to remove</param>
			public virtual bool Remove(IntervalTree.Interval r)
			{
				bool result = true;
				int num = lowList.IndexOf(r);
				bool flag = num >= 0;
				if (flag)
				{
					lowList.RemoveElementAt(num);
				}
				num = highList.IndexOf(r);
				bool flag2 = num >= 0;
				if (flag2)
				{
					highList.RemoveElementAt(num);
				}
				if (!flag || !flag2)
				{
					result = false;
				}
				return result;
			}

			public override string ToString()
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("SV:  ").Append(Split).Append("\n");
				stringBuilder.Append("IL:  ");
				NavigableSet navigableSet = LowList;
				if (navigableSet != null)
				{
					for (int i = 0; i < navigableSet.Count; i++)
					{
						IntervalTree.Interval r = (IntervalTree.Interval) navigableSet.GetElement(i);
						stringBuilder.Append("[").Append(r.Low).Append(",").Append(r.High).Append("], ");
					}
					// Drops the trailing ", ". A list holding zero entries would instead cut two
					// characters from the prefix.
					stringBuilder.Length = stringBuilder.Length - 2;
					stringBuilder.Append("\n");
				}
				else
				{
					stringBuilder.Append("empty\n");
				}
				stringBuilder.Append("IR:  ");
				navigableSet = HighList;
				if (navigableSet != null)
				{
					for (int i = 0; i < navigableSet.Count; i++)
					{
						IntervalTree.Interval interval = (IntervalTree.Interval) navigableSet.GetElement(i);
						stringBuilder.Append("[").Append(interval.Low).Append(",").Append(interval.High).Append("], ");
					}
					stringBuilder.Length = stringBuilder.Length - 2;
				}
				else
				{
					stringBuilder.Append("empty");
				}
				return stringBuilder.ToString();
			}
		}

		/// <summary>
		/// Comparator for tree entries: ascending by low key or descending by high key,
		/// ties broken by the interval id.
		/// </summary>
		internal class IntervalComparator : IComparer
		{
			public const bool LOW = true;

			public const bool HIGH = false;

			private bool low;

			public IntervalComparator(bool low)
			{
				this.low = low;
			}

			public virtual int Compare(object o1, object o2)
			{
				// Ties on the key are broken by Id, so distinct intervals with equal bounds can
				// both be stored. The sentinels share Id -1 and differ only by their infinite key.
				double d = ((IntervalTree.Interval) o1).High;
				double d2 = ((IntervalTree.Interval) o2).High;
				double d3 = ((IntervalTree.Interval) o1).Low;
				double d4 = ((IntervalTree.Interval) o2).Low;
				int num = ((IntervalTree.Interval) o1).Id;
				int num2 = ((IntervalTree.Interval) o2).Id;
				if (low)
				{
					if (d3 < d4)
					{
						return -1;
					}
					if (d3 > d4)
					{
						return 1;
					}
					if (num < num2)
					{
						return -1;
					}
					if (num > num2)
					{
						return 1;
					}
					return 0;
				}
				if (d > d2)
				{
					return -1;
				}
				if (d < d2)
				{
					return 1;
				}
				// This order is reversed with respect to low mode, so in high mode equal highs
				// sort by descending Id.
				if (num < num2)
				{
					return 1;
				}
				if (num > num2)
				{
					return -1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Create a specific stack (linked list) for tree nodes
		/// </summary>
		internal class NodeStack
		{
			private int count;

			private Element head;

			/// <summary>
			/// Create an empty nodestack
			/// </summary>
			public NodeStack()
			{
				count = 0;
				head = null;
			}

			/// <summary>
			/// Add node to stack
			/// </summary>
			/// <param name="node">node to push</param>
			public virtual void Push(Node node)
			{
				Element element = head;
				head = new Element(node);
				head.next = element;
				count++;
			}

			/// <summary>
			/// Remove stack head (last inserted, LIFO)
			/// </summary>
			/// <returns>the removed node</returns>
			public virtual Node Pop()
			{
				Element element = head;
				head = element.next;
				count--;
				return element.node;
			}

			public virtual bool IsEmpty()
			{
				return count <= 0;
			}
		}

		/// <summary>
		/// Basic type of a stack element (linked list) with custom type <c>Node</c>.
		/// </summary>
		/// <seealso cref="SortedList2.Node" />
		internal class Element
		{
			protected internal Element next;

			protected internal Node node;

			public Element()
			{
				next = null;
				node = null;
			}

			public Element(Node node)
			{
				this.next = null;
				this.node = node;
			}
		}

		/// <summary>
		/// List that keeps its elements sorted and free of duplicates.
		/// </summary>
		internal class NavigableSet : ObjectVector
		{
			private const int InitialCapacity = 1;

			private IComparer comparer;

			public NavigableSet() : base(InitialCapacity)
			{
				comparer = null;
			}

			public NavigableSet(IComparer comparer) : base(InitialCapacity)
			{
				this.comparer = comparer;
			}

			public virtual bool AddSorted(object element)
			{
				int index = Search(element);
				if (index < 0)
				{
					// Turns the encoded -(insertion point + 1) back into the insertion point; a
					// return of false means an equal element is already present.
					index = -(index + 1);
					InsertElementAt(index, element);
					return true;
				}
				return false;
			}

			public override bool Remove(object o)
			{
				int index = Search(o);
				if (index > -1)
				{
					RemoveElementAt(index);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Binary search for the element.
			/// </summary>
			/// <returns>the index of the element or -(insertion point + 1)</returns>
			public virtual int Search(object element)
			{
				int low = 0;
				int high = Count - 1;
				while (low <= high)
				{
					// (low + high) cannot overflow here, since both indices are bounded by Count.
					int middle = (low + high) / 2;
					object current = GetElement(middle);
					int result;
					if (comparer == null)
					{
						result = ((IComparable) current).CompareTo(element);
					}
					else
					{
						result = comparer.Compare(current, element);
					}
					if (result < 0)
					{
						low = middle + 1;
					}
					else if (result > 0)
					{
						high = middle - 1;
					}
					else
					{
						return middle;
					}
				}
				// The -(low + 1) encoding is negative even for insertion point 0, so it never
				// collides with a found index.
				return -(low + 1);
			}
		}
	}
}
