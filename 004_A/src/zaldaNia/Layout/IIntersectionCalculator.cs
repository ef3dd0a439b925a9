using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Computes where an edge meets the outline of its end node, for nodes whose shape is not
	/// their bounding box (<see cref="IntersectionCalculatorKeys"/>, <see cref="PortCalculator"/>).
	/// </summary>
	public interface IIntersectionCalculator
	{
		/// <summary>
		/// The point where a ray meets the node's outline, relative to the node's center; <c>null</c>
		/// if it does not meet it.
		/// </summary>
		/// <param name="nodeLayout">The layout of the node.</param>
		/// <param name="offsetX">The x coordinate of a point on the ray, relative to the node's center.</param>
		/// <param name="offsetY">The y coordinate of a point on the ray, relative to the node's center.</param>
		/// <param name="dx">The x component of the ray's direction, of length 1 together with <paramref name="dy"/>.</param>
		/// <param name="dy">The y component of the ray's direction.</param>
		YPoint CalculateIntersectionPoint(INodeLayout nodeLayout, double offsetX, double offsetY, double dx, double dy);
	}
}
