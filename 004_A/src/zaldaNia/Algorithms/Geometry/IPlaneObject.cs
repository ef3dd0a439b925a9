namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// An object that occupies a bounded part of the plane, such as a rectangle, a line segment or
	/// a label candidate.
	/// </summary>
	public interface IPlaneObject
	{
		/// <summary>The smallest axis-parallel rectangle that contains the object.</summary>
		YRectangle BoundingBox { get; }
	}
}
