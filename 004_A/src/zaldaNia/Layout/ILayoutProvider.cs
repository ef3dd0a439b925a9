using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Gives the layouts of the nodes, edges and labels of a graph, keyed by the graph's own node
	/// and edge objects. A <see cref="LayoutGraph"/> is one; an adapter of another graph model is
	/// another, and a <see cref="CopiedLayoutGraph"/> can be made from one.
	/// </summary>
	public interface ILayoutProvider
	{
		/// <summary>The layout of the given node object.</summary>
		INodeLayout GetNodeLayout(object node);

		/// <summary>The layout of the given edge object.</summary>
		IEdgeLayout GetEdgeLayout(object edge);

		/// <summary>The layouts of the labels of the given node object.</summary>
		INodeLabelLayout[] GetNodeLabelLayout(object node);

		/// <summary>The layouts of the labels of the given edge object.</summary>
		IEdgeLabelLayout[] GetEdgeLabelLayout(object edge);

		/// <summary>The bounds of the whole layout: nodes and edges.</summary>
		Rectangle2D GetBounds();
	}
}
