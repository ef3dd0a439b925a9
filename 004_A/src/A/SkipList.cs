namespace A
{
    using StringBuilder = System.Text.StringBuilder;

	// A sorted list implemented as a skip list.  No values, duplicates allowed.
	// Uses doubly-linked entries and random heights from coin flips.
	// Find, insert, and remove occupy Theta(log n) expected time. 

	internal class SkipList
	{
		/// <summary>
		/// A skip list of values only. The base level holds every element; higher levels hold the
		/// same values linked by up and down. Head sentinels have no previous link and tail
		/// sentinels have no next link.
		/// </summary>
		private const bool DebugEnabled = false;
		// base level sentinels
		private readonly SkipNode head;
		private readonly SkipNode tail;
		// sentinels of the highest level
		private SkipNode topHead;
		private SkipNode topTail;
		private int levels;
		private System.Collections.IComparer comparer;
		private int size;
		private JJC random;


		public SkipList(System.Collections.IComparer comparer)
		{
			// A fixed seed makes the sequence of node heights the same in every run.
			random = new JJC(42L);
			head = topHead = new SkipNode();
			tail = topTail = new SkipNode();
			head.next = tail;
			tail.previous = head;
			this.comparer = comparer;
			size = 0;
			levels = 1;
		}



		public SkipList() : this(TLE.F())
		{
		}

		// insert a value by searching its place from the top
        public virtual SkipNode Insert(object value)
		{
			// The height is from 1 to 12. New levels above the current top are created for this
			// value alone.
			int height = RandomHeight();

			SkipNode node = topHead;
			// Searching stops before the first value that is not smaller, so a new value goes in
			// front of existing equal values.
			while (Compare(value, node.next) > 0)
				node = node.next;

			int level = levels;
			SkipNode above = null;
			SkipNode previousNew = null;
			// add levels that only hold the new value
			while (levels < height)
			{
				SkipNode newNode = new SkipNode();
				newNode.value = value;
				SkipNode newHead = new SkipNode();
				SkipNode newTail = new SkipNode();
				newHead.down = topHead;
				topHead.up = newHead;
				topHead = newHead;
				newTail.down = topTail;
				topTail.up = newTail;
				topTail = newTail;
				newHead.next = newTail.previous = newNode;
				newNode.previous = newHead;
				newNode.next = newTail;

				// The lowest new level is kept in above, so the nodes inserted below can link up
				// to it.
				if (previousNew == null)
					above = newNode;
				else
				{
					newNode.down = previousNew;
					previousNew.up = newNode;
				}

				previousNew = newNode;
				levels++;
			}

			// move down to the highest level of the new node
			while (level > height)
			{
				node = node.down;
				level--;
				while (Compare(value, node.next) > 0)
					node = node.next;
			}

			while (true)
			{
				// Insertion goes top-down. Each level's node links up to the one just inserted
				// above it.
				SkipNode inserted = new SkipNode();
				inserted.value = value;
				inserted.previous = node;
				inserted.next = node.next;
				node.next.previous = inserted;
				node.next = inserted;
				if (above != null)
				{
					inserted.up = above;
					above.down = inserted;
				}

				above = inserted;
				node = node.down;
				// The base level has been reached. Only the base node is returned, and callers use
				// it for Remove and navigation.
				if (node == null)
				{
					size++;
					return inserted;
				}

				while (Compare(value, node.next) > 0)
					node = node.next;
			}
		}


		// Choose a random # of levels to create nodes in [based on coin flips]
		private int RandomHeight()
		{
			int height = 1;
			// Each extra level takes a coin flip, with at most 12 levels. At a 1/2 chance per
			// flip, about half the nodes are taken to level 2 and a quarter to level 3.
			while (height < 12 && random.K())
				height++;
			return height;
		}


		// remove all nodes from first to last inclusive
		public virtual void RemoveRange(SkipNode first, SkipNode last)
		{
			// first must not come after last in the list, and both must be base nodes.
			if (first == last)
			{
				Remove(first);
				return ;
			}
			SkipNode before = first.previous;
			SkipNode after = last.next;
			// At each level, the nearest tower to the left and to the right of the range are
			// joined. Upper nodes inside the range are cut out along with it.
			for (int level = 0; level < levels; level++)
			{
				before.next = after;
				after.previous = before;
				if (level < levels - 1)
				{
					// climb to the next level
					while (before.up == null)
						before = before.previous;
					before = before.up;
					while (after.up == null)
						after = after.next;
					after = after.up;
				}
			}
			RemoveEmptyLevels();
			// The removed nodes still link to each other at the base level, so walking from first
			// to last counts how many were removed.
			while (first != last)
			{
				first = first.next;
				size--;
			}
			size--;
		}


		// insert value after the given node, or at the front if node is null
		public virtual SkipNode InsertAfter(SkipNode node, object value)
		{
			// InsertAfter, InsertBefore and InsertBetween do not compare values. The caller must
			// choose a position that keeps the list sorted.
			if (node == null)
			{
				if (size == 0)
					return Insert(value);
                return InsertBefore(First(), value);
			}
            return InsertBetween(value, node, node.next);
		}


		// insert value before the given node, or at the end if node is null
		public virtual SkipNode InsertBefore(SkipNode node, object value)
		{
			if (node == null)
			{
				if (size == 0)
					return Insert(value);
                return InsertAfter(Last(), value);
			}
            return InsertBetween(value, node.previous, node);
		}


		// returns the new base node inserted between previous and next
		private SkipNode InsertBetween(object value, SkipNode previous, SkipNode next)
		{
			int height = RandomHeight();
			SkipNode below = null;
			// Empty levels are added first, so the climbing loop below always finds sentinels to
			// stop at.
			while (levels < height)
			{
				SkipNode newHead = new SkipNode();
				SkipNode newTail = new SkipNode();
				newHead.down = topHead;
				topHead.up = newHead;
				topHead = newHead;
				newTail.down = topTail;
				topTail.up = newTail;
				topTail = newTail;
				newHead.next = newTail;
				newTail.previous = newHead;
				levels++;
			}

			SkipNode bottom = null;
			for (int level = 0; level < height; level++)
			{
				if (level > 0)
				{
					// climb to the next level
					while (previous.up == null)
						previous = previous.previous;
					previous = previous.up;
					while (next.up == null)
						next = next.next;
					next = next.up;
				}

				SkipNode node = new SkipNode();
				node.value = value;
				node.previous = previous;
				node.next = next;
				previous.next = node;
				next.previous = node;

				// link levels together
				if (below != null)
				{
					node.down = below;
					below.up = node;
				}
				else
					bottom = node;

				below = node;
			}

			size++;
			return bottom;
		}


		// return number of real nodes
		public virtual int Size()
		{
			return(size);
		}


		// remove a node from the skip list.  It is assumed the node is in the list.
		public virtual void Remove(SkipNode node)
		{
			// The node must be a base node. Removal follows up links only, so a node from a higher
			// level would leave its lower nodes in place.
			while (true)
			{
				SkipNode previous = node.previous;
				SkipNode next = node.next;
				SkipNode up = node.up;

				node.up = null;
				node.previous = node.next = node.down = null;
				previous.next = next;
				next.previous = previous;

				if (up == null)
					break;
				node = up;
			}

			RemoveEmptyLevels();
			size--;
		}


		// remove empty auxiliary levels
		private void RemoveEmptyLevels()
		{
			// Empty top levels are dropped, but the base level always stays.
			while (levels > 1)
			{
				if (topHead.next == topTail)
				{
					topTail = topTail.down;
					topHead = topHead.down;
					topTail.up = topHead.up = null;
					levels--;
				}
				else break;
			}
		}


		public virtual void Clear()
		{
			size = 0;
			levels = 1;

			// Only the base sentinels are relinked. The upper levels are detached and all nodes
			// are left to the garbage collector.
			head.next = tail;
			tail.previous = head;

			tail.up = head.up = null;
			topTail = tail;
			topHead = head;
		}


		public virtual SkipNode Next(SkipNode node)
		{
			SkipNode next = node.next;
			// Returns null instead of a tail sentinel, and Previous returns null instead of a head
			// sentinel.
			if (next.next == null)
				return null;
			return next;
		}


		public virtual SkipNode Previous(SkipNode node)
		{
			SkipNode previous = node.previous;
			if (previous.previous == null)
				return null;
			return previous;
		}


		public virtual SkipNode First()
		{
			return Next(head);
		}


		public virtual SkipNode Last()
		{
			return Previous(tail);
		}


		public virtual HG Cursor()
		{
			return new SkipListCursor(this, head);
		}


		// find a node holding an equal value
		public virtual SkipNode Find(object value)
		{
			// The search descends level by level and stops at the first base node equal to the
			// value. If the value is missing, it returns null.
			for (SkipNode node = topHead; ; )
			{
				while (Compare(value, node.next) > 0)
					node = node.next;
				if (node.down == null)
				{
					if (Compare(value, node.next) == 0)
						return(node.next);
					return(null);
				}
				node = node.down;
			}
		}


		// find the last node whose value is smaller
		public virtual SkipNode FindLower(object value)
		{
			for (SkipNode node = topHead; ; )
			{
				while (Compare(value, node.next) > 0)
					node = node.next;
				if (node.down == null)
				{
					// reached the base level
					if (node.next == null)
						return(null);
					if (node.previous != null)
						return(node);
					return(null);
				}
				node = node.down;
			}
		}


		// find the first node whose value is greater
		public virtual SkipNode FindHigher(object value)
		{
			// The search moves down from the top tail toward smaller values. It returns the first
			// node greater than the value, or null if there is none.
			for (SkipNode node = topTail; ; )
			{
				while (Compare(value, node.previous) < 0)
					node = node.previous;
				if (node.down == null)
				{
					// reached the base level
					if (node.next == null)
						return(null);
					if (node.previous != null)
						return(node);
					return(null);
				}
				node = node.down;
			}
		}


		// head sentinels are below and tail sentinels above every value
		private int Compare(object value, SkipNode node)
		{
			// A head sentinel always compares below the value and a tail sentinel always above, so
			// no search walks past the ends.
			if (node.previous == null)
				return(1);
			if (node.next == null)
				return(-1);
			return(comparer.Compare(value, node.value));
		}

		public override string ToString()
		{
            var text = new StringBuilder();
			text.Append("SkipList{ size: ");
			text.Append(Size());
			text.Append("; ");
			HG cursor = Cursor();
			while (cursor.I)
			{
				object value = cursor.Z();
				text.Append(value).Append(", ");
			}
			text.Append("}");
			return text.ToString();
		}


		public class SkipNode
		{
			// successor 
			internal SkipNode next;
			// predecessor 
			internal SkipNode previous;
			// higher level 
			internal SkipNode up;
			// lower level 
			internal SkipNode down;
			// stored element 
			internal object value;

			public SkipNode()
			{
			}

		    public virtual SkipNode NextNode()
		    {
		        return next.next == null ? null : next;
		    }


		    public virtual SkipNode PreviousNode()
		    {
		        return previous.previous == null ? null : previous;
		    }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual object GetValue()
            {
                return value;
            }
		}

        private class SkipListCursor : HG
        {
            private SkipList.SkipNode current;
            private readonly SkipList list;

            public SkipListCursor(SkipList list, SkipList.SkipNode start)
            {
                this.list = list;
                this.current = this.list.Next(start);
            }

            public virtual bool I
            {
                get { return !(current == null); }
            }

            public virtual object Z()
            {
                object value = current.value;
                current = list.Next(current);
                return value;
            }

            public virtual void Q()
            {
                // This removes the value most recently returned by Z, meaning the node before the
                // current one. Calling it before any Z, or twice in a row, removes something else
                // or fails.
                list.Remove(current == null ? list.Last() : list.Previous(current));
            }
		}
	}
}
