using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Describes the positions a node label may take relative to its node, each position given
	/// by a model parameter.
	/// </summary>
	public interface INodeLabelLayoutModel
	{
		/// <summary>The parameter of the position a label takes by default.</summary>
		object DefaultParameter { get; }

		/// <summary>The box of a label of the given size at the position the parameter describes.</summary>
		YOrientedRectangle GetLabelPlacement(YDimension labelSize, INodeLayout nodeLayout, object parameter);

		/// <summary>The candidate positions (<see cref="LabelCandidate"/>s) for the given label.</summary>
		YList GetLabelCandidates(INodeLabelLayout labelLayout, INodeLayout nodeLayout);

		/// <summary>The parameter of the model position that comes closest to the given label box.</summary>
		object CreateModelParameter(YOrientedRectangle labelBounds, INodeLayout nodeLayout);
	}
}
