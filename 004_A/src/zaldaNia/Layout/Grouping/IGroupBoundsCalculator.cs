using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Grouping
{
	/// <summary>
	/// Computes the bounds of a group node from the layout of its children.
	/// </summary>
	public interface IGroupBoundsCalculator
	{
		/// <summary>The bounds the group node should get so that it encloses its children.</summary>
		/// <param name="graph">The graph that holds the group node.</param>
		/// <param name="groupNode">The group node.</param>
		/// <param name="children">The children of the group node.</param>
		Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children);
	}
}
