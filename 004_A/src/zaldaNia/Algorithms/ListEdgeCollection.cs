namespace zaldaNia.Algorithms
{
	/// <seealso cref="ListNodeCollection"/>
	/// <summary>
	/// Represents an ordered list of <see cref="Edge"/> elements.
	/// </summary>
	public class ListEdgeCollection : CollectionBase, System.Collections.Generic.IEnumerable<Edge>
	{
		/// <summary>
		/// Initializes a new <see cref="ListEdgeCollection"/> instance that is empty.
		/// </summary>
		public ListEdgeCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListEdgeCollection"/> that contains the edges of an array.
		/// </summary>
		/// <param name="data">The edges to be copied.</param>
		public ListEdgeCollection(Edge[] data)
		{
			// Edges keep their array order; a null array throws at Length before anything is
			// added, and an empty array gives an empty list.
			for (int i = 0; i < data.Length; i++)
				this.Add(data[i]);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListEdgeCollection"/> that contains the edges accessed by a cursor.
		/// </summary>
		/// <param name="cursor">The cursor that provides the edges.</param>
		public ListEdgeCollection(EdgeCursor cursor) : base(cursor)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListEdgeCollection"/> from the edges accessed by a cursor
		/// and a data provider.
		/// </summary>
		/// <param name="cursor">The cursor that provides the edges.</param>
		/// <param name="filter">The data provider that is passed on to the base list.</param>
		public ListEdgeCollection(EdgeCursor cursor, DataProvider filter) : base(cursor, filter)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListEdgeCollection"/> that contains all edges of another collection.
		/// </summary>
		/// <param name="collection">The edge collection to copy its elements.</param>
		public ListEdgeCollection(ElementCollection collection) : base(collection)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListEdgeCollection"/> to contain only a single edge.
		/// </summary>
		/// <param name="edge">The edge to contain in the collection.</param>
		public ListEdgeCollection(Edge edge)
		{
			Add(edge);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ListEdgeCollection"/> that contains all edges of another list.
		/// </summary>
		/// <param name="list">Edge list to copy elements of.</param>
		public ListEdgeCollection(ListEdgeCollection list) : this(list.GetEdgeCursor())
		{
		}

		/// <seealso cref="ListEdgeCollection.GetEdgeCursor()"/>
		/// <summary>
		/// Edge Cursor used for traversing the collection.
		/// </summary>
		/// <returns>Edge Cursor to be used for traversing the collection.</returns>
		public virtual EdgeCursor GetEdgeCursor()
		{
			// A new cursor per call keeps the positions of separate traversals apart.
			return new ListEdgeCollectionCursor(this);
		}

		/// <summary>
		/// Returns the first Edge in the collection.
		/// </summary>
		/// <returns>The first Edge in the collection.</returns>
		public virtual Edge FirstEdge()
		{
			// Every element is assumed to be an Edge; a null Head comes through the cast as null.
			return (Edge)base.Head;
		}

		/// <summary>
		/// Returns the last Edge in the collection.
		/// </summary>
		/// <returns>The last Edge in the collection.</returns>
		public virtual Edge LastEdge()
		{
			return (Edge)base.Tail;
		}

		/// <summary>
		/// Removes the first Edge from the collection and returns it.
		/// </summary>
		/// <returns>The removed Edge.</returns>
		public virtual Edge PopEdge()
		{
			// Takes from the front, the same end FirstEdge reads.
			return (Edge)Pop();
		}

		/// <summary>
		/// Returns the edges of the collection as an array.
		/// </summary>
		/// <returns>An array holding the edges in list order.</returns>
		public virtual Edge[] ToEdgeArray()
		{
			// Passing an Edge array of exactly Count slots gives a result typed as Edge[] with no
			// spare entries.
			return (Edge[])ToArray(new Edge[Count]);
		}

		/// <seealso cref="ListEdgeCollection.GetEnumerator()"/>
		/// <summary>
		/// Gets an enumerator for the collection.
		/// </summary>
		public new System.Collections.Generic.IEnumerator<Edge> GetEnumerator()
		{
			// Hiding the base enumerator with new makes foreach over a ListEdgeCollection yield
			// Edge values; a reference typed as CollectionBase still reaches the untyped
			// enumerator.
			return new YList.Enumerator<Edge>(this.beginIteration());
		}

		/// <summary>
		/// Cursor over a <see cref="ListEdgeCollection"/>.
		/// </summary>
		internal sealed class ListEdgeCollectionCursor : CollectionBase.ListCursor, EdgeCursor
		{
			/// <summary>
			/// The edge at the current cursor position.
			/// </summary>
			public Edge Edge
			{
				get
				{
					return (Edge)Current;
				}
			}

			/// <summary>
			/// Moves to the next edge, continuing at the first edge after the end.
			/// </summary>
			public void CyclicNext()
			{
				Next();
				// Only when Next runs past the last edge does the cursor jump to the first one, so
				// repeated calls cycle through the list without end.
				if (!Ok)
				{
					ToFirst();
				}
			}

			/// <summary>
			/// Moves to the previous edge, continuing at the last edge before the start.
			/// </summary>
			public void CyclicPrev()
			{
				Prev();
				// Stepping back before the first edge wraps to the last edge.
				if (!Ok)
				{
					ToLast();
				}
			}

			internal ListEdgeCollectionCursor(ListEdgeCollection list) : base(list)
			{
				ownerEdgeList = list;
			}
		}
	}
}
