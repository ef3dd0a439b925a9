namespace zaldaNia.Algorithms
{
	/// <seealso cref="ListEdgeCollection"/>
	/// <summary>
	/// Represents an ordered list of <see cref="Node"/> elements.
	/// </summary>
	public class ListNodeCollection : CollectionBase, System.Collections.Generic.IEnumerable<Node>
	{
		/// <summary>
		/// Initializes a new <see cref="ListNodeCollection"/> instance that is empty.
		/// </summary>
		public ListNodeCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListNodeCollection"/> that contains the nodes accessed by a cursor.
		/// </summary>
		/// <param name="cursor">The cursor that provides the nodes.</param>
		public ListNodeCollection(NodeCursor cursor)
			: base(cursor)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListNodeCollection"/> from the nodes accessed by a cursor
		/// and a data provider.
		/// </summary>
		/// <param name="cursor">The cursor that provides the nodes.</param>
		/// <param name="filter">The data provider that is passed on to the base list.</param>
		public ListNodeCollection(NodeCursor cursor, DataProvider filter)
			: base(cursor, filter)
		{
		}

		/// <summary>
        /// Initializes a new instance of <see cref="ListNodeCollection"/> that contains all nodes of another collection.
		/// </summary>
		/// <param name="collection">Another collection that contains all nodes to copy.</param>
		public ListNodeCollection(ElementCollection collection)
			: base(collection)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListNodeCollection"/> that contains the nodes of an array.
		/// </summary>
		/// <param name="data">The nodes to be copied.</param>
		public ListNodeCollection(Node[] data)
		{
			// Nodes are added in array order; a null array throws before anything is added, and an
			// empty one leaves the list empty.
			for (int i = 0; i < data.Length; i++)
				this.Add(data[i]);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListNodeCollection"/> to contain only a single node.
		/// </summary>
		/// <param name="node">The node to contain in the collection.</param>
		public ListNodeCollection(Node node)
		{
			Add(node);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListNodeCollection"/> that contains all nodes of another list.
		/// </summary>
		/// <param name="list">Another nodes list to copy.</param>
		public ListNodeCollection(ListNodeCollection list) : this(list.GetNodeCursor())
		{
		}

		/// <seealso cref="NodeCursor"/>
		/// <summary>
		/// <see cref="NodeCursor"/> used for traversing the collection.
		/// </summary>
		/// <returns><see cref="NodeCursor"/> to be used for traversing the collection.</returns>
		public virtual NodeCursor GetNodeCursor()
		{
			// Each call creates a fresh cursor, so cursors over one list move independently.
			return new ListNodeCollectionCursor(this);
		}

		/// <summary>
		/// Returns the first node in the collection.
		/// </summary>
		/// <returns>The first node in the collection.</returns>
		public virtual Node FirstNode()
		{
			// The cast assumes every stored element is a Node; a null Head passes through it
			// unchanged.
			return (Node)base.Head;
		}

		/// <summary>
		/// Returns the last node in the collection.
		/// </summary>
		/// <returns>The last node in the collection.</returns>
		public virtual Node LastNode()
		{
			return (Node)base.Tail;
		}

		/// <summary>
		/// Removes the first node from the collection and returns it.
		/// </summary>
		/// <returns>The removed node.</returns>
		public virtual Node PopNode()
		{
			// Removes from the front, the same end FirstNode reads.
			return (Node)Pop();
		}

		/// <summary>
		/// Returns the nodes of the collection as an array.
		/// </summary>
		/// <returns>An array holding the nodes in list order.</returns>
		public virtual Node[] ToNodeArray()
		{
			// The array is sized to Count so it is filled exactly and carries the Node element
			// type.
			return (Node[])ToArray(new Node[Count]);
		}

		/// <summary>
		/// Gets an enumerator for the collection.
		/// </summary>
		public new System.Collections.Generic.IEnumerator<Node> GetEnumerator()
		{
			// The new modifier hides the base enumerator, so foreach over a ListNodeCollection
			// yields typed Node values; code holding the list as CollectionBase still gets the
			// untyped one.
			return new YList.Enumerator<Node>(this.beginIteration());
		}

		/// <summary>
		/// Cursor over a <see cref="ListNodeCollection"/>.
		/// </summary>
		internal sealed class ListNodeCollectionCursor : CollectionBase.ListCursor, NodeCursor
		{
			/// <summary>
			/// The node at the current cursor position.
			/// </summary>
			public Node Node
			{
				get
				{
					return (Node)Current;
				}
			}

			/// <summary>
			/// Moves to the next node, continuing at the first node after the end.
			/// </summary>
			public void CyclicNext()
			{
				Next();
				// Next leaves the cursor invalid after the last node, and only then does it wrap
				// to the first, so a one-node list keeps returning that node.
				if (!Ok)
				{
					ToFirst();
				}
			}

			/// <summary>
			/// Moves to the previous node, continuing at the last node before the start.
			/// </summary>
			public void CyclicPrev()
			{
				Prev();
				// Same rule backwards: stepping before the first node wraps to the last.
				if (!Ok)
				{
					ToLast();
				}
			}

			internal ListNodeCollectionCursor(ListNodeCollection list) : base(list)
			{
				ownerList = list;
			}
		}
	}
}
