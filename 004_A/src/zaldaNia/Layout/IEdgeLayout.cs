using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// The layout of an edge: its bends, in world coordinates, and its two end points, relative
	/// to the centers of the source and the target node.
	/// </summary>
	public interface IEdgeLayout
	{
		/// <summary>The number of bends.</summary>
		int PointCount();

		/// <summary>The bend with the given index.</summary>
		YPoint GetPoint(int index);

		/// <summary>Moves the bend with the given index to (x,y).</summary>
		void SetPoint(int index, double x, double y);

		/// <summary>Adds a bend at (x,y) after the last one.</summary>
		void AddPoint(double x, double y);

		/// <summary>Removes all bends.</summary>
		void ClearPoints();

		/// <summary>The source end point, relative to the center of the source node.</summary>
		YPoint SourcePoint { get; set; }

		/// <summary>The target end point, relative to the center of the target node.</summary>
		YPoint TargetPoint { get; set; }
	}
}
