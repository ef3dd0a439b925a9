/*
 * Adds marks to a layered graph: edge marks are a boolean stored in each edge's data object, which
 * the createEdgeData override supplies, while node marks reuse the node type slot.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace zaldaNia.OGDF.Algorithms
{
	/// Layered graph that can mark edges and nodes.
	internal sealed class MarkingLayeredGraph : LayeredGraph
	{
		/// <summary>
		/// Marking a node overwrites its previous type, and any node whose type already equals this
		/// value reads as marked.
		/// </summary>
		private const int MARKED_TYPE = 3;

		public MarkingLayeredGraph(Graph graph) : base(graph)
		{
		}

		public bool isMarked(Edge e)
		{
			// The cast relies on the edge data being a MarkedData object from createEdgeData
			// below.
			return ((MarkedData) getEdgeData(e)).Marked;
		}

		public void mark(Edge e)
		{
			((MarkedData) getEdgeData(e)).Marked = true;
		}

		protected override LayeredGraph.EdgeData createEdgeData()
		{
			return new MarkedData(this);
		}

		public bool isMarked(Node v)
		{
			return getNodeType(v) == MARKED_TYPE;
		}

		public void mark(Node v)
		{
			setNodeType(v, MARKED_TYPE);
		}

		public sealed class MarkedData : LayeredGraph.EdgeData
		{
			private bool _marked;
			private readonly MarkingLayeredGraph _owner;

			public bool Marked
			{
				get { return _marked; }
				set { _marked = value; }
			}

			internal MarkedData(MarkingLayeredGraph owner) : base(owner)
			{
				_owner = owner;
			}
		}
	}
}
