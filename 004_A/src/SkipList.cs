using System.Text;
using System.Collections.Generic;

/// <summary>
/// A SkipList is a probabilistic datastructure, offering a fast alternative to
/// the TreeMap data structure.
/// </summary>
internal class SkipList {
	private readonly SkipNode head;

	private readonly SkipNode tail;

	private SkipNode topHead;

	private SkipNode topTail;

	private int levelCount;

	private IComparer<object> comparer;

	private int count;

	private RandomSampler random;

	/// <summary>
	/// Creates an empty SkipList structure.
	/// </summary>
	/// <param name="comparer">The comparer to use</param>
	public SkipList(IComparer<object> comparer) {
		// A fixed seed makes the level sequence, and so the list's shape, the same on every run.
		random = new RandomSampler(42L);
		// The bottom head and tail are sentinels with no payload; CompareWith treats a node with
		// no Previous as smaller than any key and a node with no Next as larger.
		head = topHead = new SkipNode();
		tail = topTail = new SkipNode();
		head.Next = tail;
		tail.Previous = head;
		this.comparer = comparer;
		count = 0;
		levelCount = 1;
	}

	/// <summary>
	/// Creates an empty SkipList structure.
	/// </summary>
	public SkipList() : this(zaldaNia.Algorithms.Util.Comparers.CreateComparableComparer()) {
	}

	/// <summary>
	/// Inserts an object at the appropriate location and returns a handle to the
	/// inserted element.
	/// </summary>
	/// <param name="obj">the element to insert into the list.</param>
	/// <returns>a handle to the element in the list.</returns>
	public virtual SkipNode Insert(object obj) {
		// The level is drawn first so that any new top levels exist before the descent starts from
		// topHead.
		int newLevel = RandomLevel();
		SkipNode cursor = topHead;
		// Walk the current top level to the last node whose key is smaller than obj, so equal keys
		// are inserted before existing ones.
		for (; CompareWith(obj, cursor.Next) > 0; cursor = cursor.Next) {
		}

		int currentLevel = levelCount;
		SkipNode above = null;
		SkipNode highestNew = null;
		// Each level added here holds only the new element, so its column starts above the
		// existing levels and is linked downward as the loop goes up.
		while (levelCount < newLevel) {
			SkipNode node = new SkipNode();
			node.Payload = obj;
			SkipNode newHead = new SkipNode();
			SkipNode newTail = new SkipNode();
			newHead.Down = topHead;
			topHead.Up = newHead;
			topHead = newHead;
			newTail.Down = topTail;
			topTail.Up = newTail;
			topTail = newTail;
			newHead.Next = newTail.Previous = node;
			node.Previous = newHead;
			node.Next = newTail;
			if (highestNew != null) {
				node.Down = highestNew;
				highestNew.Up = node;
			}
			else {
				// The lowest of the new top-level nodes is remembered so the column built below
				// can attach its Up link to it.
				above = node;
			}

			highestNew = node;
			levelCount++;
		}

		// Go down without inserting until the level that the new column reaches, keeping the
		// search position on each level.
		while (currentLevel > newLevel) {
			cursor = cursor.Down;
			currentLevel--;
			for (; CompareWith(obj, cursor.Next) > 0; cursor = cursor.Next) {
			}
		}

		SkipNode inserted;
		// Insert at the current level, then drop one level and search again, until the bottom
		// level is done; the last node created is the bottom-level handle.
		while (true) {
			inserted = new SkipNode();
			inserted.Payload = obj;
			inserted.Previous = cursor;
			inserted.Next = cursor.Next;
			cursor.Next.Previous = inserted;
			cursor.Next = inserted;
			if (above != null) {
				inserted.Up = above;
				above.Down = inserted;
			}

			above = inserted;
			cursor = cursor.Down;
			if (cursor == null) {
				break;
			}

			for (; CompareWith(obj, cursor.Next) > 0; cursor = cursor.Next) {
			}
		}

		count++;
		return inserted;
	}

	/// <summary>
	/// Returns 1 to 12, each extra level with a chance of one half, so level k has a chance of
	/// about 2^-k and 12 is the cap.
	/// </summary>
	private int RandomLevel() {
		int level = 1;
		if (random.NextBoolean()) {
			level++;
			if (random.NextBoolean()) {
				level++;
				if (random.NextBoolean()) {
					level++;
					if (random.NextBoolean()) {
						level++;
						if (random.NextBoolean()) {
							level++;
							if (random.NextBoolean()) {
								level++;
								if (random.NextBoolean()) {
									level++;
									if (random.NextBoolean()) {
										level++;
										if (random.NextBoolean()) {
											level++;
											if (random.NextBoolean()) {
												level++;
												if (random.NextBoolean()) {
													level++;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		return level;
	}

	/// <summary>
	/// Removes all elements from the first through the last given element.
	/// </summary>
	public virtual void Exchange(SkipNode first, SkipNode last) {
		// A single element is removed through Remove, which also unlinks its whole column.
		if (first == last) {
			Remove(first);
			return;
		}

		SkipNode left = first.Previous;
		SkipNode right = last.Next;
		// On each level, link the nearest surviving neighbours around the range, then climb on
		// each side to the nearest node that has an Up link. The sentinels always have one below
		// the top level.
		for (int level = 0; level < levelCount; level++) {
			left.Next = right;
			right.Previous = left;
			if (level != levelCount - 1) {
				for (; left.Up == null; left = left.Previous) {
				}

				left = left.Up;
				for (; right.Up == null; right = right.Next) {
				}

				right = right.Up;
			}
		}

		// Levels that held only removed nodes are now empty and are dropped.
		TrimLevels();
		// The count is reduced by the length of the range, counted along the bottom level from
		// first to last.
		while (first != last) {
			first = first.Next;
			count--;
		}

		count--;
	}

	/// <summary>
	/// Adds an element into this skiplist immediately before or immediately
	/// after the specified position.
	/// </summary>
	public virtual SkipNode InsertAfter(SkipNode position, object obj) {
		// A null position means the front of the list; an empty list goes through the ordinary
		// sorted insert.
		if (position == null) {
			return count == 0 ? Insert(obj) : InsertBefore(First(), obj);
		}

		return InsertBetween(obj, position, position.Next);
	}

	/// <summary>
	/// Adds an element into this skiplist immediately before or immediately
	/// after the specified position.
	/// </summary>
	public virtual SkipNode InsertBefore(SkipNode position, object obj) {
		if (position == null) {
			return count == 0 ? Insert(obj) : InsertAfter(Last(), obj);
		}

		return InsertBetween(obj, position.Previous, position);
	}

	/// <summary>
	/// Inserts at a position chosen by the caller, without comparing keys, so the caller must keep
	/// the order if later searches are to work.
	/// </summary>
	private SkipNode InsertBetween(object obj, SkipNode left, SkipNode right) {
		int newLevel = RandomLevel();
		SkipNode below = null;
		// New top levels start empty here; the column climbs into them below.
		while (levelCount < newLevel) {
			SkipNode newHead = new SkipNode();
			SkipNode newTail = new SkipNode();
			newHead.Down = topHead;
			topHead.Up = newHead;
			topHead = newHead;
			newTail.Down = topTail;
			topTail.Up = newTail;
			topTail = newTail;
			newHead.Next = newTail;
			newTail.Previous = newHead;
			levelCount++;
		}

		SkipNode result = null;
		int level = 0;
		while (true) {
			SkipNode node = new SkipNode();
			node.Payload = obj;
			node.Previous = left;
			node.Next = right;
			left.Next = node;
			right.Previous = node;
			if (below != null) {
				node.Down = below;
				below.Up = node;
			}
			else {
				result = node;
			}

			below = node;
			level++;
			if (level >= newLevel) {
				break;
			}

			// On each higher level, the neighbours are the nearest nodes on either side that have
			// an Up link.
			for (; left.Up == null; left = left.Previous) {
			}

			left = left.Up;
			for (; right.Up == null; right = right.Next) {
			}

			right = right.Up;
		}

		count++;
		return result;
	}

	/// <summary>
	/// Gets the number of elements in this SkipList.
	/// </summary>
	public virtual int GetCount() {
		return count;
	}

	/// <summary>
	/// Removes an element from this skiplist.
	/// </summary>
	/// <param name="node">The handle to the element.</param>
	public virtual void Remove(SkipNode node) {
		// Unlinks the node on every level by following Up from the bottom-level handle; its links
		// are cleared so it no longer points into the list.
		while (true) {
			SkipNode previous = node.Previous;
			SkipNode next = node.Next;
			SkipNode up = node.Up;
			node.Next = node.Previous = node.Down = node.Up = null;
			previous.Next = next;
			next.Previous = previous;
			if (up == null) {
				break;
			}

			node = up;
		}

		TrimLevels();
		count--;
	}

	/// <summary>
	/// Drops empty top levels but always keeps the bottom one.
	/// </summary>
	private void TrimLevels() {
		while (levelCount > 1) {
			if (topHead.Next != topTail) {
				break;
			}

			topTail = topTail.Down;
			topHead = topHead.Down;
			topTail.Up = topHead.Up = null;
			levelCount--;
		}
	}

	/// <summary>
	/// Removes all elements of this SkipList.
	/// </summary>
	public virtual void Clear() {
		// Levels above the bottom are let go by clearing the sentinels' Up links.
		count = 0;
		levelCount = 1;
		head.Next = tail;
		tail.Previous = head;
		tail.Up = head.Up = null;
		topTail = tail;
		topHead = head;
	}

	/// <summary>
	/// Returns the handle to the next element in the list or null, if no
	/// further elements exist.
	/// </summary>
	public virtual SkipNode NextNode(SkipNode node) {
		SkipNode next = node.Next;
		// A node whose Next is null is the tail sentinel, so reaching it returns null.
		return next.Next != null ? next : null;
	}

	/// <summary>
	/// Returns the handle to the previous element in the list or null, if no
	/// further elements exist.
	/// </summary>
	public virtual SkipNode PreviousNode(SkipNode node) {
		SkipNode previous = node.Previous;
		return previous.Previous != null ? previous : null;
	}

	/// <summary>
	/// Returns the first element of the list or null, if the list is empty.
	/// </summary>
	public virtual SkipNode First() {
		return NextNode(head);
	}

	/// <summary>
	/// Returns the last element of the list or null, if the list is empty.
	/// </summary>
	public virtual SkipNode Last() {
		return PreviousNode(tail);
	}

	/// <summary>
	/// Returns a cursor, that enumerates all elements of this SkipList.
	/// </summary>
	internal virtual IToggleable CreateIterator() {
		return new SkipListEnumerator(this, head);
	}

	/// <summary>
	/// Returns the handle to the first element with the given key.
	/// Returns <tt>null</tt> if there is no element with the specified key in
	/// this list.
	/// </summary>
	/// <param name="key">the key used for searching.</param>
	/// <returns>the handle to the first element with the given key or 
	/// <code>null</code>, if none could be found.</returns>
	public virtual SkipNode Find(object key) {
		SkipNode node;
		for (node = topHead; CompareWith(key, node.Next) > 0; node = node.Next) {
		}

		while (node.Down != null) {
			for (node = node.Down; CompareWith(key, node.Next) > 0; node = node.Next) {
			}
		}

		// The search stops before the first node not smaller than the key, so an equal key there
		// is the first of any duplicates.
		return CompareWith(key, node.Next) == 0 ? node.Next : null;
	}

	/// <summary>
	/// Returns the node of the last element with a key strictly less
	/// than our search key. </summary>
	/// <returns>returns <tt>null</tt> if there is no element with a
	/// smaller key in this list.</returns>
	public virtual SkipNode FindFloor(object key) {
		SkipNode node;
		for (node = topHead; CompareWith(key, node.Next) > 0; node = node.Next) {
		}

		while (node.Down != null) {
			for (node = node.Down; CompareWith(key, node.Next) > 0; node = node.Next) {
			}
		}

		// The node found is the last one smaller than the key, so a key that is present is not
		// returned. It is null only when that node is the head sentinel.
		return node.Next != null && node.Previous != null ? node : null;
	}

	/// <summary>
	/// Returns the node of the first element with a key strictly greater
	/// than our search key. </summary>
	/// <returns>returns <tt>null</tt> if there is no element with a
	/// greater key in this list.</returns>
	public virtual SkipNode FindCeiling(object key) {
		SkipNode node;
		// Mirrors FindFloor: it starts from the top tail and moves left past nodes larger than the
		// key.
		for (node = topTail; CompareWith(key, node.Previous) < 0; node = node.Previous) {
		}

		while (node.Down != null) {
			for (node = node.Down; CompareWith(key, node.Previous) < 0; node = node.Previous) {
			}
		}

		return node.Next != null && node.Previous != null ? node : null;
	}

	/// <summary>
	/// Sentinels compare without the comparer: a head counts as smaller than every key and a tail
	/// as larger.
	/// </summary>
	private int CompareWith(object key, SkipNode node) {
		if (node.Previous == null) {
			return 1;
		}

		return node.Next == null ? -1 : comparer.Compare(key, node.Payload);
	}

	public override string ToString() {
		StringBuilder builder = new StringBuilder();
		builder.Append("SkipList{ size: ");
		builder.Append(GetCount());
		builder.Append("; ");
		IToggleable iterator = CreateIterator();
		while (iterator.IsEnabled()) {
			object value = iterator.GetValue();
			builder.Append(value).Append(", ");
		}

		builder.Append("}");
		return builder.ToString();
	}

	public class SkipNode {
		internal SkipNode Next;

		internal SkipNode Previous;

		internal SkipNode Up;

		internal SkipNode Down;

		internal object Payload;

		/// <summary>
		/// Returns the successor of this skiplist element or <code>null</code>
		/// if there are no more elements.
		/// </summary>
		/// <returns>The handle to the element or <code>null</code> if there
		/// are no more elements.</returns>
		public virtual SkipNode NextNode() {
			return Next.Next != null ? Next : null;
		}

		/// <summary>
		/// Returns the predecessor of this skiplist element or <code>null</code>
		/// if there are no more elements.
		/// </summary>
		/// <returns>The handle to the element or <code>null</code> if there
		/// are no more elements.</returns>
		public virtual SkipNode PreviousNode() {
			return Previous.Previous != null ? Previous : null;
		}

		/// <summary>
		/// Returns the stored element.
		/// </summary>
		/// <returns>the stored element.</returns>
		public virtual object Value() {
			return Payload;
		}
	}

	/// <summary>
	/// A enumerator that queries a SkipList.
	/// </summary>
	private class SkipListEnumerator : IToggleable {
		private SkipList.SkipNode current;

		private readonly SkipList list;

		/// <summary>
		/// Initializes this with the head of the SkipList and the underlying
		/// SkipList itself.
		/// </summary>
		/// <param name="slist">the underlying skiplist.</param>
		/// <param name="firstNode">the head of the skiplist.</param>
		public SkipListEnumerator(SkipList slist, SkipList.SkipNode firstNode) {
			list = slist;
			current = list.NextNode(firstNode);
		}

		/// <summary>
		/// Specifies, whether there are any further elements to query.
		/// </summary>
		/// <returns><code>true</code> iff one or more elements can be queried.</returns>
		public virtual bool IsEnabled() {
			return current != null;
		}

		/// <summary>
		/// Returns the next element of the underlying SkipList.
		/// Before the first call of this method, the cursor is positioned
		/// before the first element. This method advances the cursor
		/// to the next element, if available.
		/// </summary>
		/// <returns>the next element of the SkipList.</returns>
		public virtual object GetValue() {
			object value = current.Payload;
			current = list.NextNode(current);
			return value;
		}

		/// <summary>
		/// Removes the previously retrieved element
		/// from the underlying SkipList.
		/// Therefore, this method must not be called before <code>GetValue()</code>
		/// was called at least once.
		/// </summary>
		public virtual void Toggle() {
			// The current node is already one past the last returned value, so its predecessor is
			// the value to remove; past the end, that is the last node.
			list.Remove(current == null ? list.Last() : list.PreviousNode(current));
		}
	}
}
