using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Describes the positions an edge label may take relative to its edge, each position given
	/// by a model parameter.
	/// </summary>
	public interface IEdgeLabelLayoutModel
	{
		/// <summary>The parameter of the position a label takes by default.</summary>
		object DefaultParameter { get; }

		/// <summary>The box of a label of the given size at the position the parameter describes.</summary>
		YOrientedRectangle GetLabelPlacement(YDimension labelSize, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout, object parameter);

		/// <summary>The candidate positions (<see cref="LabelCandidate"/>s) for the given label.</summary>
		YList GetLabelCandidates(IEdgeLabelLayout labelLayout, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout);

		/// <summary>The parameter of the model position that comes closest to the given label box.</summary>
		object CreateModelParameter(YOrientedRectangle labelBounds, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout);
	}
}
