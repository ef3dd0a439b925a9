using System.Collections.Generic;

namespace DualGraphs{
	/// <summary>
	/// A EdgeList instance represents a list of edge instances
	/// called elements of this list. 
	/// </summary>
	public class EdgeList : GraphBase, IEnumerable<Edge>{

		/// <summary>
		/// Creates a new empty edge list. 
		/// </summary>
		public EdgeList() {}

		/// <summary>
		/// Creates a list from the given edges. 
		/// </summary>
		/// <param name="edges">edge instances which will be the elements of the created list.</param>
		public EdgeList(Edge[] edges){
			// Elements are added in array order. An empty array leaves the list empty, and a null
			// array throws NullReferenceException when Length is read.
			for(int i=0; i < edges.Length; ++i){
				U(edges[i]);
			}
		}

		/// <summary>
		/// Creates a new edge list holding the elements of the given cursor. 
		/// </summary>
		/// <param name="cursor">The cursor whose elements fill this list.</param>
		public EdgeList(global::DualGraphs.EdgeCursor cursor) : base((GraphStorage)cursor){}

		/// <summary>
		/// Creates a new edge list holding the elements of the given cursor, using the given options. 
		/// </summary>
		/// <param name="cursor">The cursor whose elements fill this list.</param>
		/// <param name="options">The options for this list.</param>
		public EdgeList(global::DualGraphs.EdgeCursor cursor, GraphOptions options) : base((GraphStorage)cursor, options){}

		/// <summary>
		/// Creates a new edge list from the given source. 
		/// </summary>
		/// <param name="source">The source of the elements of this list.</param>
		public EdgeList(GraphSource source) : base(source) {}

		/// <summary>
		/// Creates a list consisting of the given edge. 
		/// </summary>
		/// <param name="edge">edge to be adapted to a list </param>
		public EdgeList(Edge edge){
			U(edge);
		}

		/// <summary>
		/// Creates a new list as a copy of the given one. 
		/// </summary>
		/// <param name="list">given edge list from which to create a copy </param>
		public EdgeList(EdgeList list) : this(list.NewCursor()){
		}

		/// <summary>
		/// Return a cursor for iteration over the elements in this list.
		/// </summary>
		/// <returns>A edge cursor restricted to the elements of this list.</returns>
		public virtual global::DualGraphs.EdgeCursor NewCursor() {
			// Inside EdgeList, the bare name EdgeCursor means this nested class, which is why the
			// interface with the same name is written with global:: throughout. The copy
			// constructor calls this virtual method, and the returned cursor must also be a
			// GraphStorage for that constructor's cast to succeed.
			return new EdgeCursor(this);
		}

		/// <summary>
		/// Return the element at the first position in this list.
		/// </summary>
		/// <returns>The element at the first position in this list.</returns>
		public virtual Edge FirstEdge(){
			return (Edge) I;
		}

		/// <summary>
		/// Return the element at the last position in this list.
		/// </summary>
		/// <returns>The element at the last position in this list.</returns> 
		public virtual Edge LastEdge(){
			return (Edge) o;
		}

		/// <summary>
		/// Return the root element of this list.
		/// </summary>
		/// <returns>The root element of this list.</returns>
		public virtual Edge RootEdge(){
			return (Edge) u();
		}

		/// <summary>
		/// Returns the elements of this list as an array.
		/// </summary>
		/// <returns>An array holding the elements of this list.</returns>
		public virtual Edge[] ToArray(){
			// A typed Edge[] is handed in so that the result can be cast back to Edge[]; an
			// object[] would fail that cast.
			return (Edge[]) s(new Edge[i]);
		}

		#region IEnumerable<Edge> Members
		public IEnumerator<Edge> GetEnumerator() {
			return new ListEnumerator<Edge>(n());
		}
		#endregion

		#region Inner type: EdgeCursor

		/// <summary>
		/// The actual implementation of the edge cursor interface
		/// </summary>
		internal sealed class EdgeCursor : GraphBase.Cursor, global::DualGraphs.EdgeCursor{

			/// <summary>
			/// Returns the element at this cursor's position.
			/// </summary>
			/// <returns>The element at this cursor's position.</returns>
			public Edge Edge {
				get {
					return (Edge) t;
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

			/// <summary>
			/// Creates a new EdgeCursor instance on the given list.
			/// </summary>
			/// <param name="list">The given edge list to create a EdgeCursor instance on</param>
			internal EdgeCursor(EdgeList list):base(list){
				// The base constructor has already run before this line, so nothing it reaches can
				// see w assigned.
				w = list;
			}
		}

		#endregion
	}
}
