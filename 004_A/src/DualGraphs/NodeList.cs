using System.Collections.Generic;

namespace DualGraphs{
	/// <summary>
	/// A NodeList instance represents a list of <see cref="DualNode"/> instances
	/// called elements of this list. 
	/// </summary>
	public class NodeList : GraphBase, IEnumerable<DualNode>{
		/// <summary>
		/// Creates a new empty node list. 
		/// </summary>
		public NodeList() {}

		/// <summary>
		/// Creates a new node list holding the elements of the given cursor. 
		/// </summary>
		/// <param name="cursor">The cursor whose elements fill this list.</param>
		public NodeList(INodeCursor cursor) : base((GraphStorage)cursor){}

		/// <summary>
		/// Creates a new node list holding the elements of the given cursor, using the given options.
		/// </summary>
		/// <param name="cursor">The cursor whose elements fill this list.</param>
		/// <param name="options">The options for this list.</param>
		public NodeList(INodeCursor cursor, GraphOptions options) : base((GraphStorage)cursor, options) {}

		/// <summary>
		/// Creates a new node list from the given source. 
		/// </summary>
		/// <param name="source">The source of the elements of this list.</param>
		public NodeList(GraphSource source) : base(source) {}


		/// <summary>
		/// Creates a list from the given array of node reference instances. 
		/// </summary>
		/// <param name="nodes">The array of nodes which will be the element of this list.</param>
		public NodeList(DualNode[] nodes){
			// Elements are added in array order. An empty array leaves the list empty, and a null
			// array throws NullReferenceException when Length is read.
			for(int i=0; i < nodes.Length; ++i){
				U(nodes[i]);
			}
		}

		/// <summary>
		/// Creates a list consisting of the given node instance.
		/// </summary>
		/// <param name="node">The node instance, this will node instance will be the element of the create list.</param>
		public NodeList(DualNode node){
			U(node);
		}

		/// <summary>
		/// Creates a list as a copy of the given one. 
		/// </summary>
		/// <param name="list">The given list the new empty list will be a copy of.</param>
		public NodeList(NodeList list) : this(list.CreateCursor()){			
		}

		/// <summary>
		/// Return a cursor for iteration over the elements in this list.
		/// </summary>
		/// <returns>
		/// A cursor restricted to the elements of this list.
		/// </returns>
		public virtual INodeCursor CreateCursor() {
			// The copy constructor calls this virtual method on the source list, so an override
			// here decides what a copy holds. Whatever cursor it returns must also be a
			// GraphStorage, or the constructor's cast throws InvalidCastException.
			return new NodeCursor(this);
		}

		/// <summary>
		/// Return the element at the first position in this list.
		/// </summary>
		/// <returns>The element at the first position in this list.</returns>
		public virtual DualNode FirstNode(){
			return (DualNode)I;
		}

		/// <summary>
		/// Return the element at the last position in this list.
		/// </summary>
		/// <returns>The element at the last position in this list.</returns>
		public virtual DualNode LastNode(){
			return (DualNode)o;
		}

		/// <summary>
		/// Return the root element of this list.
		/// </summary>
		/// <returns>The root element of this list.</returns>
		public virtual DualNode RootNode(){
			return (DualNode)u();
		}

		/// <summary>
		/// Returns the elements of this list as an array.
		/// </summary>
		/// <returns>An array holding the elements of this list.</returns>
		public virtual DualNode[] ToArray(){
			// A typed DualNode[] is handed in so that the result can be cast back to DualNode[];
			// an object[] would fail that cast.
			return (DualNode[])s(new DualNode[i]);
		}

		#region IEnumerable<DualNode> Members
		public IEnumerator<DualNode> GetEnumerator() {
			return new ListEnumerator<DualNode>(n());
		}
		#endregion

		#region Inner type: NodeCursor
		/// <summary>
		/// the actual implementation of the INodeCursor interface
		/// </summary>
		internal sealed class NodeCursor : GraphBase.Cursor, INodeCursor{
		
			/// <summary>
			/// Returns the element at this cursor's position.
			/// </summary>
			/// <returns>The element at this cursor's position.</returns>
			public DualNode Node{
				get {
					return (DualNode) t;
				}
			}

			/// <summary>
			/// Moves this cursor one position forward.
			/// </summary>
			public void Advance(){
				e();
				if(!r){
					Q();
				}
			}

			/// <summary>
			/// Moves this cursor one position back.
			/// </summary>
			public void Retreat(){
				// This has the same shape as Advance, with U and T in place of e and Q, so a
				// change to one should be made to both.
				U();
				if(!r){
					T();
				}
			}

			internal NodeCursor(NodeList nodeList):base(nodeList){
				// The base constructor has already run before this line, so nothing it reaches can
				// see j assigned.
				j = nodeList;
			}

		}
		#endregion
	}
}
