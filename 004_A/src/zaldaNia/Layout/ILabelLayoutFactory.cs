using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Creates label layouts for the nodes and edges of a <see cref="LayoutGraph"/> and adds them
	/// to or removes them from the graph's labels.
	/// </summary>
	public interface ILabelLayoutFactory
	{
		/// <summary>The graph whose labels this factory manages.</summary>
		LayoutGraph Graph { get; }

		/// <summary>Adds the label layout to the labels of the node.</summary>
		void AddLabelLayout(Node node, INodeLabelLayout labelLayout);

		/// <summary>Adds the label layout to the labels of the edge.</summary>
		void AddLabelLayout(Edge edge, IEdgeLabelLayout labelLayout);

		/// <summary>Removes the label layout from the labels of the node.</summary>
		void RemoveLabelLayout(Node node, INodeLabelLayout labelLayout);

		/// <summary>Removes the label layout from the labels of the edge.</summary>
		void RemoveLabelLayout(Edge edge, IEdgeLabelLayout labelLayout);

		/// <summary>Creates a label layout for the node with the given box and a free label model; it is not added.</summary>
		INodeLabelLayout CreateLabelLayout(Node node, YOrientedRectangle orientedBox);

		/// <summary>Creates a label layout for the node with the given box and label model; it is not added.</summary>
		INodeLabelLayout CreateLabelLayout(Node node, YOrientedRectangle orientedBox, INodeLabelLayoutModel model);

		/// <summary>Creates a label layout for the edge with the given box and a free label model; it is not added.</summary>
		IEdgeLabelLayout CreateLabelLayout(Edge edge, YOrientedRectangle orientedBox);

		/// <summary>Creates a label layout for the edge with the given box, label model and preferred placement; it is not added.</summary>
		IEdgeLabelLayout CreateLabelLayout(Edge edge, YOrientedRectangle orientedBox, IEdgeLabelLayoutModel model, PreferredPlacementDescriptor descriptor);
	}
}
