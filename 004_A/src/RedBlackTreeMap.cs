using System;
using System.Collections.Generic;

#pragma warning disable 1591

/// <summary>
/// A map whose entries are kept sorted by key in a red-black tree.
/// </summary>
internal class RedBlackTreeMap : AbstractMap, ICloneable
{

	#region member variables

	/// <summary>
	/// Pointer to the root of the tree 
	/// </summary>
	internal RedBlackNode root;

	private IComparer<object> _comparator;

	/// <summary>
	/// Number of nodes in the tree 
	/// </summary>
	internal int count;

	#endregion


	#region constructors

	/// <summary>
	/// Constructs a new, empty map, sorted according to the key's natural order. All keys inserted into
	/// the map must implement the IComparable interface. 
	/// </summary>
	public RedBlackTreeMap()
	{
		count = 0;
		_comparator = null;
	}

	/// <summary>
	/// Constructs a new, empty map, sorted according to the given comparer.
	/// </summary>
	/// <param name="c">the comparer to determine the ordering of this map; null for natural order 
	/// </param>
	public RedBlackTreeMap(IComparer<object> c)
	{
		_comparator = c;
		count = 0;
	}

	/// <summary>
	/// Constructs a new map with the same mappings as the given map, sorted according to the
	/// key's natural order.
	/// </summary>
	public RedBlackTreeMap(IDictionary<object, object> map)
	{
		count = 0;
		_comparator = null;
		PutAll(map);
	}

	/// <summary>
	/// Constructs a new map with the same mappings and sort order as the given map.
	/// </summary>
	public RedBlackTreeMap(RedBlackTreeMap map)
		: this(map.GetComparer())
	{
		PutAll(map);
	}
	#endregion

	#region rotations

	public virtual void RotateLeft(RedBlackNode node)
	{
		if (node == null)
		{
			return;
		}
		// The left child is lifted into node's place and node becomes its right child. Nothing
		// happens when node or its left child is null.
		RedBlackNode aux = LeftOf(node);
		if (aux == null)
		{
			return;
		}
		// The left child's right subtree moves over to become node's left subtree, which keeps the
		// in-order sequence unchanged.
		node.SetLeft(RightOf(aux));
		if (RightOf(aux) != null)
		{
			RightOf(aux).SetParent(node);
		}
		// The lifted child takes node's parent link. Where node had no parent, the lifted child
		// becomes the new root.
		aux.SetParent(parentOf(node));
		if (parentOf(node) == null)
		{
			root = aux;
		}
		else if (node == RightOf(parentOf(node)))
		{
			parentOf(node).SetRight(aux);
		}
		else
		{
			parentOf(node).SetLeft(aux);
		}
		aux.SetRight(node);
		node.SetParent(aux);
	}

	public virtual void RotateRight(RedBlackNode node)
	{
		if (node == null)
		{
			return;
		}
		// The right child is lifted into node's place and node becomes its left child. Nothing
		// happens when node or its right child is null.
		RedBlackNode aux = RightOf(node);
		if (aux == null)
		{
			return;
		}
		// The right child's left subtree moves over to become node's right subtree, which keeps
		// the in-order sequence unchanged.
		node.SetRight(LeftOf(aux));
		if (LeftOf(aux) != null)
		{
			LeftOf(aux).SetParent(node);
		}
		aux.SetParent(parentOf(node));
		if (parentOf(node) == null)
		{
			root = aux;
		}
		else if (node == LeftOf(parentOf(node)))
		{
			parentOf(node).SetLeft(aux);
		}
		else
		{
			parentOf(node).SetRight(aux);
		}
		aux.SetLeft(node);
		node.SetParent(aux);
	}
	#endregion

	/// <summary>
	/// Insert the supplied node into the Tree. The node is placed, then the 
	/// red-black properties of the tree are restored.
	/// </summary>
	private void addNodeDirectly(RedBlackNode node)
	{
		// A first node is made root without the insertion fix-up, so it keeps the color it was
		// created with.
		if (root == null)
		{
			root = node;
		}
		else
		{
			addNode(node);
			fixAfterInsertion(node);
		}
	}

	/// <summary>
	/// Inserts a non-root node into the tree.
	/// </summary>
	private void addNode(RedBlackNode node)
	{
		RedBlackNode previous = null;
		RedBlackNode temp = root;
		// Keys that compare equal go to the right, so sort order among equal keys follows
		// insertion order. Put looks the key up first, so the map never reaches this with a
		// duplicate key.
		while (temp != null)
		{
			previous = temp;
			// compare nodes now, not keys
			if (Compare(node, temp) < 0)
			{
				temp = LeftOf(temp);
			}
			else
			{
				temp = RightOf(temp);
			}
		}
		// the previous was the parent
		node.SetParent(previous);

		if (previous == null)
		{
			root = node;
			return;
		}

		// check in which subtree to place node: left or right
		if (Compare(node, previous) < 0)
		{
			previous.SetLeft(node);
		}
		else
		{
			previous.SetRight(node);
		}
	}

	/// <summary>
	/// Removes the given node and rebalances the tree. Returns the node that was
	/// actually unlinked from the tree.
	/// </summary>
	private RedBlackNode removeNodeDirectly(RedBlackNode node)
	{
		if ((LeftOf(node) != null) && (RightOf(node) != null))
		{
			// A node with two children is not unlinked itself. Its in-order successor's key and
			// value are copied into it and the successor is unlinked instead. Any outside
			// reference to the original node therefore sees the successor's entry afterwards.
			RedBlackNode next = findNextNode(node);
			node.SetKey(next.Key());
			node.SetValue(next.Value());
			node = next;
		}

		// After the swap, node has at most one child, which is spliced into node's place.
		RedBlackNode node2 = (LeftOf(node) != null ? LeftOf(node) : RightOf(node));
		if (node2 != null)
		{
			node2.SetParent(parentOf(node));

			if (parentOf(node) == null)
			{
				root = node2;
			}
			else if (node == LeftOf(parentOf(node)))
			{
				parentOf(node).SetLeft(node2);
			}
			else
			{
				parentOf(node).SetRight(node2);
			}

			// Only removing a black node changes black heights, so only then does the spliced
			// child need the fix-up.
			if (isBlack(node))
			{
				fixAfterDeletion(node2);
			}
		}
		else if (node.IsRoot())
		{
			root = null;
		}
		else
		{
			// A childless node stays linked during the fix-up so that it can act as the
			// doubly-black position. It is detached only after the tree has been rebalanced.
			if (isBlack(node))
			{
				fixAfterDeletion(node);
			}
			if (parentOf(node) != null)
			{
				if (LeftOf(parentOf(node)) == node)
				{
					parentOf(node).SetLeft(null);
				}
				else if (RightOf(parentOf(node)) == node)
				{
					parentOf(node).SetRight(null);
				}
				node.SetParent(null);
			}
		}
		// The returned node is the one physically unlinked. After a two-child removal it holds the
		// successor's original links, not the removed key.
		return node;
	}

	private void fixAfterDeletion(RedBlackNode node)
	{
		// The loop ends when the extra black reaches the root. A branch that sets node to root
		// finishes the pass.
		while ((node != root) && isBlack(node))
		{
			if (node == LeftOf(parentOf(node)))
			{
				RedBlackNode sibling = RightOf(parentOf(node));
				if (isRed(sibling))
				{
					setBlack(sibling);
					setRed(parentOf(node));
					RotateRight(parentOf(node));
					sibling = RightOf(parentOf(node));
				}

				if (isBlack(LeftOf(sibling)) && isBlack(RightOf(sibling)))
				{
					setRed(sibling);
					node = parentOf(node);
				}
				else
				{
					if (isBlack(RightOf(sibling)))
					{
						setBlack(LeftOf(sibling));
						setRed(sibling);
						RotateLeft(sibling);
						sibling = RightOf(parentOf(node));
					}
					SetColor(sibling, isRed(parentOf(node)));
					setBlack(parentOf(node));
					setBlack(RightOf(sibling));
					RotateRight(parentOf(node));
					node = root;
				}
			}
			else
			{
				RedBlackNode sibling = LeftOf(parentOf(node));

				if (isRed(sibling))
				{
					setBlack(sibling);
					setRed(parentOf(node));
					RotateLeft(parentOf(node));
					sibling = LeftOf(parentOf(node));
				}

				if (isBlack(LeftOf(sibling)) && isBlack(RightOf(sibling)))
				{
					setRed(sibling);
					node = parentOf(node);
				}
				else
				{
					if (isBlack(LeftOf(sibling)))
					{
						setBlack(RightOf(sibling));
						setRed(sibling);
						RotateRight(sibling);
						sibling = LeftOf(parentOf(node));
					}
					SetColor(sibling, isRed(parentOf(node)));
					setBlack(parentOf(node));
					setBlack(LeftOf(sibling));
					RotateLeft(parentOf(node));
					node = root;
				}
			}
		}

		// Blackening the final node absorbs the extra black, whether it stopped at a red node or
		// at the root.
		setBlack(node);
	}

	#region color helper functions

	internal static RedBlackNode LeftOf(RedBlackNode node)
	{
		return (node == null) ? null : node.GetLeft();
	}

	internal static RedBlackNode RightOf(RedBlackNode node)
	{
		return (node == null) ? null : node.GetRight();
	}

	private static RedBlackNode parentOf(RedBlackNode node)
	{
		return (node == null) ? null : node.GetParent();
	}

	private static bool isRed(RedBlackNode node)
	{
		return node != null && node.IsRed();
	}

	/// <summary>
	/// A null link counts as black, as the fix-ups need.
	/// </summary>
	private static bool isBlack(RedBlackNode node)
	{
		return node == null || node.IsBlack();
	}

	public virtual void SetColor(RedBlackNode node, bool red)
	{
		if (red)
		{
			setRed(node);
			return;
		}
		setBlack(node);
	}

	private static void setBlack(RedBlackNode node)
	{
		if (node != null)
		{
			node.MakeBlack();
		}
	}

	private static void setRed(RedBlackNode node)
	{
		if (node != null)
		{
			node.MakeRed();
		}
	}
	#endregion

	/// <summary>
	/// Returns the node that follows the given node in sort order, or null if there is none.
	/// </summary>
	private static RedBlackNode findNextNode(RedBlackNode node)
	{
		RedBlackNode right = node.GetRight();
		if (right != null)
		{
			return getFirstNode(right);
		}
		RedBlackNode parent = node.GetParent();
		// Climbs while coming up from a right child. The first ancestor reached from a left child
		// is the successor, and null means node was the last.
		while (parent != null && node == parent.GetRight())
		{
			node = parent;
			parent = parent.GetParent();
		}
		return parent;
	}

	/// <summary>
	/// Returns the last sorted node in the subtree of the given node.
	/// </summary>
	private static RedBlackNode getLastNode(RedBlackNode node)
	{
		// traverse tree until we have all the way to the right
		while (RightOf(node) != null)
			node = RightOf(node);

		return node;
	}

	/// <summary>
	/// Returns the first sorted node in the subtree of the given node.
	/// </summary>
	private static RedBlackNode getFirstNode(RedBlackNode node)
	{
		// traverse tree until we have all the way to the left
		while (LeftOf(node) != null)
			node = LeftOf(node);

		return node;
	}

	#region member functions

	/// <summary>
	/// Compares two nodes by their keys.
	/// </summary>
	private int Compare(RedBlackNode nodeOne, RedBlackNode nodeTwo)
	{
		return Compare(nodeOne.Key(), nodeTwo.Key());
	}

	/// <summary>
	/// Compares two keys with the comparer, or by their natural order if there is no comparer.
	/// </summary>
	private int Compare(object keyOne, object keyTwo)
	{
		// Node arguments are compared by their keys, so nodes and plain keys can share the same
		// ordering logic.
		if (keyOne is RedBlackNode && keyTwo is RedBlackNode)
		{
			RedBlackNode nodeOne = (RedBlackNode)keyOne;
			RedBlackNode nodeTwo = (RedBlackNode)keyTwo;
			return Compare(nodeOne, nodeTwo);
		}
		if (_comparator != null)
		{
			return _comparator.Compare(keyOne, keyTwo);
		}
		// With no comparer, a key that is not IComparable throws InvalidCastException. ContainsKey
		// turns that into false; other callers see the exception.
		return ((IComparable)keyOne).CompareTo(keyTwo);
	}
	#endregion

	private void fixAfterInsertion(RedBlackNode node)
	{
		// A new node starts red, so black heights stay unchanged and only a red-red violation with
		// its parent can arise.
		setRed(node);

		while ((node != null) && (node != root) && isRed(parentOf(node)))
		{
			if (parentOf(node) == LeftOf(parentOf(parentOf(node))))
			{
				RedBlackNode aux = RightOf(parentOf(parentOf(node)));
				if (isRed(aux))
				{
					setBlack(parentOf(node));
					setBlack(aux);
					setRed(parentOf(parentOf(node)));
					// When the uncle is red, recoloring pushes the violation two levels up and the
					// loop continues from the grandparent.
					node = parentOf(parentOf(node));
				}
				else
				{
					if (node == RightOf(parentOf(node)))
					{
						node = parentOf(node);
						RotateRight(node);
					}
					setBlack(parentOf(node));
					setRed(parentOf(parentOf(node)));
					RotateLeft(parentOf(parentOf(node)));
				}
			}
			else
			{
				RedBlackNode aux = LeftOf(parentOf(parentOf(node)));
				if (isRed(aux))
				{
					setBlack(parentOf(node));
					setBlack(aux);
					setRed(parentOf(parentOf(node)));
					node = parentOf(parentOf(node));
				}
				else
				{
					if (node == LeftOf(parentOf(node)))
					{
						node = parentOf(node);
						RotateLeft(node);
					}
					setBlack(parentOf(node));
					setRed(parentOf(parentOf(node)));
					RotateRight(parentOf(parentOf(node)));
				}
			}
		}
		// The root is always made black, which also ends any red-red violation that has been
		// pushed up to the root.
		setBlack(root);
	}

	#region map implementation

	/// <summary>
	/// Returns the number of key-value mappings in this map.
	/// </summary>
	public override int Count
	{
		get { return count; }
	}

	/// <summary>
	/// Returns true if the map contains a mapping for the given key.
	/// </summary>
	public override bool ContainsKey(object key)
	{
		try {
			return FindNode(key) != null;
		}
		catch (InvalidCastException ) {
			return false;
		}
		catch (ArgumentException ) {
			return false;
		}
	}

	/// <summary>
	/// Return true if the map contains a mapping for the given value.
	/// </summary>
	public override bool ContainsValue(object value)
	{
		RedBlackNode node = root;
		if (node == null)
		{
			return false;
		}
		// Explicit stack for a depth-first scan. Visiting order does not matter here, since the
		// whole tree is searched and no call depth grows with tree height.
		ObjectArrayList workList = new ObjectArrayList(16);
		workList.Add(node);
		while (!workList.IsEmpty())
		{
			RedBlackNode actualNode = (RedBlackNode)workList.RemoveAt(workList.Count - 1);
			// The reference check comes first so a null value matches a null stored value without
			// calling Equals on null.
			if (actualNode.Value() == value || (value != null && value.Equals(actualNode.Value())))
			{
				return true;
			}
			RedBlackNode workNode = actualNode.GetLeft();
			if (workNode != null)
			{
				workList.Add(workNode);
			}

			workNode = actualNode.GetRight();
			if (workNode != null)
			{
				workList.Add(workNode);
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the value associated with the supplied key, or <code>null</code> if
	/// the key maps to nothing.
	/// </summary>
	public override object GetValue(object key)
	{
		RedBlackNode node = FindNode(key);
		if (node == null)
		{
			return null;
		}

		return node.Value();
	}

	internal RedBlackNode FindNode(object key)
	{
		RedBlackNode p = root;
		while (p != null)
		{
			int cmp = Compare(key, p.Key());

			if (cmp < 0)
			{
				p = LeftOf(p);
			}
			else if (cmp == 0)
			{
				return p;
			}
			else
			{
				p = RightOf(p);
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the comparer used to sort this map, or null if it is using natural ordering.
	/// </summary>
	public virtual IComparer<object> GetComparer()
	{
		return _comparator;
	}

	/// <summary>
	/// Returns the first (lowest) key in the map, or null if the map is empty.
	/// </summary>
	public virtual object FirstKey()
	{
		RedBlackNode node = getFirstNode(root);
		if (node != null)
		{
			return node.Key();
		}
		return null;
	}

	/// <summary>
	/// Returns the last (highest) key in the map, or null if the map is empty.
	/// </summary>
	public virtual object LastKey()
	{
		RedBlackNode node = root;
		node = getLastNode(node);
		if (node != null)
		{
			return node.Key();
		}
		return null;
	}

	/// <summary>
	/// Associates the given key to the given value. If the key already exists, then the old
	/// value is replaced and returned. Otherwise, null is returned.
	/// </summary>
	public override object Put(object key, object value)
	{
		// Looking the key up first means an existing key only has its value replaced. The tree
		// shape and count stay as they are.
		RedBlackNode node = FindNode(key);

		if (node != null)
		{
			object returnValue = node.Value();
			node.SetValue(value);
			return returnValue;
		}
		// The new node is red with no links. Its parent is set during placement.
		addNodeDirectly(new RedBlackNode(key, value, null, null, null, true));
		count++;
		return null;
	}

	/// <summary>
	/// Removes from the tree and returns the value which is mapped by the supplied key. If
	/// the key maps to nothing, then null is returned.
	/// </summary>
	public override object RemoveKey(object key)
	{
		RedBlackNode node = FindNode(key);
		if (node != null)
		{
			object v = node.Value();
			RemoveNode(node);
			return v;
		}
		return null;
	}

	/// <summary>
	/// Removes the supplied node from the tree and returns the node that was unlinked.
	/// </summary>
	internal object RemoveNode(RedBlackNode node)
	{
		RedBlackNode oldNode = removeNodeDirectly(node);
		// The count always drops by exactly one, because callers pass a node that is in the tree.
		count--;
		return oldNode;
	}

	public override void Clear()
	{
		root = null;
		count = 0;
	}

	/// <summary>
	/// Returns a shallow copy of this map. The elements are NOT cloned.
	/// </summary>
	public override object Clone()
	{
		// The clone would otherwise share the node graph with this map. Resetting root and count
		// and then re-inserting gives it its own nodes, while keys and values themselves are still
		// shared.
		RedBlackTreeMap clone = (RedBlackTreeMap)base.Clone();

		clone._comparator = _comparator;

		clone.root = null;
		clone.count = 0;
		clone.PutAll(this);

		return clone;
	}

	/// <summary>
	/// Returns a collection view of this map's keys.
	/// </summary>
	public override ICollection<object> Keys {
		get {
			// The key and value views are created once and reused. They read the live tree, so
			// they stay current.
			if (KeySetCache == null) {
				KeySetCache = new KeysCollection(this);
			}
			return KeySetCache;
		}
	}

	/// <summary>
	/// Returns a collection view of this map's values.
	/// </summary>
	public override ICollection<object> Values {
		get {
			if (ValuesCache == null) {
				ValuesCache = new ValuesCollection(this);
			}
			return ValuesCache;
		}
	}

	public override IObjectSet GetEntries()
	{
		return new EntryCollection(this);
	}
	#endregion

	/// <summary>
	/// A view of the values in the tree. As the tree changes, so will the collection.
	/// </summary>
	private class ValuesCollection : AbstractCollection {
		private readonly RedBlackTreeMap tree_;

		public override bool Contains(object item) {
			return tree_.ContainsValue(item);
		}

		public override IToggleable GetIterator() {
			return new ValuesEnumerator(new NodeIterator(tree_, tree_.root));
		}

		/// <summary>
		///	Get the number of elements in the collection.
		///	</summary>
		public override int Count {
			get { return tree_.count; }
		}

		internal ValuesCollection(RedBlackTreeMap tree) {
			tree_ = tree;
		}

		private sealed class ValuesEnumerator : AbstractMap.IteratorWrapper {
			public ValuesEnumerator(NodeIterator it) : base(it) {
			}

			public override object GetValue() {
				return ((IKeyValuePair)iterator.GetValue()).Value();
			}
		}
	}

	/// <summary>
	/// A node of the tree, holding a key, a value, its color and its links.
	/// </summary>
	public class RedBlackNode : IKeyValuePair
	{
		private object key;
		private object value;
		private RedBlackNode parent;
		private RedBlackNode left;
		private RedBlackNode right;
		private bool red;

		/// <summary>
		/// Creates a node with the given key, value, parent, left child, right
		/// child and color.
		/// </summary>
		public RedBlackNode(object key, object value, RedBlackNode parent, RedBlackNode left, RedBlackNode right, bool red)
		{
			this.key = key;
			this.value = value;
			this.parent = parent;
			this.left = left;
			this.right = right;
			// Connect children to this node.
			if (left != null)
				left.parent = this;
			if (right != null)
				right.parent = this;
			this.red = red;
		}

		public virtual RedBlackNode GetParent()
		{
			return parent;
		}

		public virtual void SetParent(RedBlackNode parent)
		{
			this.parent = parent;
		}

		public virtual RedBlackNode GetLeft()
		{
			return left;
		}

		public virtual void SetLeft(RedBlackNode left)
		{
			this.left = left;
			if (left != null)
				left.SetParent(this);
		}

		public virtual RedBlackNode GetRight()
		{
			return right;
		}

		public virtual void SetRight(RedBlackNode right)
		{
			this.right = right;
			if (right != null)
			{
				right.SetParent(this);
			}
		}

		public virtual object Key()
		{
			return key;
		}

		public virtual void SetKey(object key)
		{
			this.key = key;
		}

		public virtual object Value()
		{
			return value;
		}

		public virtual void SetValue(object value)
		{
			this.value = value;
		}

		public virtual bool IsRed()
		{
			return red;
		}

		public virtual bool IsBlack()
		{
			return !red;
		}

		public virtual void MakeRed()
		{
			red = true;
		}

		public virtual void MakeBlack()
		{
			red = false;
		}

		public virtual bool IsRoot()
		{
			return parent == null;
		}

		public virtual bool IsLeaf()
		{
			return left == null && right == null;
		}

		public override string ToString()
		{
			return "[ " + key?.ToString() + " -> " + value?.ToString() + " ]";
		}

		public override bool Equals(object other)
		{
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// A view of the entries in the tree.
	/// </summary>
	private class EntryCollection : AbstractSet {
		private readonly RedBlackTreeMap tree_;

		public override IToggleable GetIterator() {
			return new NodeIterator(tree_, tree_.root);
		}

		public override int Count {
			get { return tree_.count; }
		}

		public override bool Contains(object item) {
			if (item is IKeyValuePair) {
				IKeyValuePair entry = (IKeyValuePair)item;
				IKeyValuePair found = tree_.FindNode(entry.Key());
				if (found != null) {
					object value = entry.Value();
					object foundValue = found.Value();
					if (value != null) {
						return value.Equals(foundValue);
					}
					return foundValue == null;
				}
			}
			return false;
		}

		internal EntryCollection(RedBlackTreeMap tree) {
			tree_ = tree;
		}
	}

	/// <summary>
	/// A view of the keys in the tree. As the tree changes, so will the collection.
	/// </summary>
	private class KeysCollection : AbstractSet {
		private readonly RedBlackTreeMap tree_;

		public override IToggleable GetIterator() {
			return new KeysEnumerator(new NodeIterator(tree_, tree_.root));
		}

		/// <summary>
		///	Get the number of elements in the set.
		///</summary>
		public override int Count {
			get { return tree_.count; }
		}

		public override bool Contains(object item) {
			return tree_.ContainsKey(item);
		}

		internal KeysCollection(RedBlackTreeMap tree) {
			tree_ = tree;
		}

		private sealed class KeysEnumerator : AbstractMap.IteratorWrapper {
			public KeysEnumerator(NodeIterator it) : base(it) {
			}

			public override object GetValue() {
				return ((IKeyValuePair)iterator.GetValue()).Key();
			}
		}
	}

	/// <summary>
	/// Iterates over the nodes of the tree in ascending key order.
	/// </summary>
	private class NodeIterator : IToggleable
	{
		private bool removed;
		private RedBlackNode current;
		private IList<object> pending;
		private readonly RedBlackTreeMap map;

		internal NodeIterator(RedBlackTreeMap map, RedBlackNode first)
		{
			this.map = map;
			pending = new ObjectArrayList();
			collect(first);
		}

		/// <summary>
		/// An iterative in-order walk. Each visited node is inserted at the front of pending, so
		/// the smallest key ends up last. For example, keys 1, 2 and 3 give pending [3, 2, 1].
		/// </summary>
		private void collect(RedBlackNode first)
		{
			IList<object> stack = new ObjectArrayList();
			RedBlackNode node = first;
			while (!CollectionExtensions.IsEmptyCollection<object>(stack) || node != null)
			{
				if (node != null)
				{
					stack.Add(node);
					node = LeftOf(node);
				}
				else
				{
					node = (RedBlackNode)CollectionExtensions.TakeAt<object>(stack, stack.Count - 1);
					// The list is a snapshot taken when the iterator is built. Later changes to
					// the tree are not reflected in it.
					pending.Insert(0, node);
					node = RightOf(node);
				}
			}
		}

		public virtual bool IsEnabled()
		{
			return !CollectionExtensions.IsEmptyCollection<object>(pending);
		}

		public virtual object GetValue()
		{
			// Advancing clears the removed flag, so Toggle may remove each returned node once.
			if (removed)
			{
				removed = false;
			}
			if (!IsEnabled())
			{
				throw new InvalidOperationException();
			}
			// Taking from the end of pending yields nodes in ascending key order.
			current = (RedBlackNode)CollectionExtensions.TakeAt<object>(pending, pending.Count - 1);
			return current;
		}

		public virtual void Toggle()
		{
			if (removed)
			{
				throw new InvalidOperationException("Iterator not moved yet or current item already removed");
			}
			// Removes the last node returned by GetValue. After a two-child removal the successor's
			// entry moved into another node, so the live node for the key is removed.
			RedBlackNode node = map.FindNode(current.Key());
			map.RemoveNode(node != null ? node : current);
			removed = true;
		}
	}
}

/// <summary>
/// A set whose elements are kept sorted in a red-black tree.
/// </summary>
internal class SortedObjectSet : AbstractSet, System.Collections.IEnumerable, ICollection<object>, IEnumerable<object>, ICloneable, IObjectSet, IBulkRemovableSet, IOrderedObjectSet
{
	private RedBlackTreeMap map;

	public SortedObjectSet()
	{
		map = new RedBlackTreeMap();
	}

	public SortedObjectSet(ICollection<object> items)
		: this()
	{
		AddAll(items);
	}

	public SortedObjectSet(IComparer<object> comparer)
	{
		map = new RedBlackTreeMap(comparer);
	}

	public SortedObjectSet(IOrderedObjectSet items)
		: this(items.Comparer())
	{
		AddAll(items);
	}

	public override bool Add(object item)
	{
		// Put returns the previous value. Getting the shared Present marker back means the item
		// was already in the set, so false is returned.
		return !(map.Put(item, Present) == Present);
	}

	public override void Clear()
	{
		map.Clear();
	}

	public virtual object Clone()
	{
		SortedObjectSet clone = (SortedObjectSet)MemberwiseClone();
		clone.map = (RedBlackTreeMap)map.Clone();
		return clone;
	}

	public override bool Contains(object item)
	{
		return map.ContainsKey(item);
	}

	public virtual IComparer<object> Comparer()
	{
		return map.GetComparer();
	}

	public virtual object First()
	{
		return map.FirstKey();
	}

	public virtual object Last()
	{
		return map.LastKey();
	}

	public override bool IsEmpty()
	{
		return map.IsEmpty();
	}

	public override IToggleable GetIterator()
	{
		return CollectionExtensions.AsIterator<object>(map.Keys);
	}

	public override bool Remove(object item)
	{
		// RemoveKey returns the stored value, which is always Present for a member, and null
		// otherwise.
		return map.RemoveKey(item) == Present;
	}

	public override int Count
	{
		get { return map.Count; }
	}

	/// <summary>
	/// A single shared marker stored as every value. It is compared by reference only.
	/// </summary>
	private static readonly object Present = new object();
}
