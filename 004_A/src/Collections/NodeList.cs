/*
 * Provides a list of Node items built on ListBase, which can be filled from a cursor, a source, an
 * array, a single node or another NodeList. Its getters cast base members back to Node, so every
 * element is expected to be a Node. CreateCursor hands out a NodeCursor tied to this list, and
 * foreach walks the list through a forward enumerator over H().
 */
namespace Collections
{
	#region New class
	
	public class NodeList : ListBase , System.Collections.Generic.IEnumerable<Node>
	{
		#region Constructors
		public NodeList()
		{
		}
		public NodeList(INodeCursor cursor) : base(cursor)
		{
		}
		public NodeList(INodeCursor cursor, CursorMode mode) : base(cursor, mode)
		{
		}
		public NodeList(INodeSource source) : base(source)
		{
		}
		public NodeList(Node[] c)
		{
			// Hands each array element to h in index order; a null array throws on c.Length.
			for (int i = 0; i < c.Length; i++) h(c[i]);
		}
		public NodeList(Node o)
		{
			h(o);
		}
		/// <summary>
		/// Builds from col by chaining to the cursor constructor with a new cursor over col, so a
		/// null col throws before the base constructor runs.
		/// </summary>
		public NodeList(NodeList col) : this(col.CreateCursor())
		{
		}
		#endregion
		#region Methods (simple ones)
		#region New methods
		public virtual INodeCursor CreateCursor()
		{
			return new NodeList.NodeCursor(this);
		}
		public virtual Node First()
		{
			return (Node) J;
		}
		public virtual Node Last()
		{
			return (Node) R;
		}
		public virtual Node Current()
		{
			return (Node)m();
		}
		public virtual Node[] ToArray()
		{
			// Gives X a new Node array of length W and casts the result back to Node[].
			return (Node[]) X(new Node[W]);
		}
		#endregion
		#region IEnumerable<Node> interface implementation
		public System.Collections.Generic.IEnumerator<Node> GetEnumerator()
		{
			return new Enumerators.ForwardEnumerator<Node>(this.H());
		}
		#endregion
		#endregion

		#region Subclasses
		
		internal sealed class NodeCursor : ListBase.CursorBase , INodeCursor
		{
			#region Constructors
			
			internal NodeCursor(NodeList c) : base(c)
			{
				O = c;
			}
			#endregion
			#region Methods
			
			#region Cursor specific members
			public Node Node
			{
				get
				{
					return (Node) l;
				}
			}
			public void MoveNextChecked()
			{
				// Calls k only when this.W is false after V; MovePrevChecked follows the same
				// pattern with i and T.
				V();
				if (!this.W)
				{
					k();
				}
			}
			public void MovePrevChecked()
			{
				i();
				if (!this.W)
				{
					T();
				}
			}
			#endregion
			#endregion

		}
		#endregion Subclasses
	}
	#endregion New class
}
