namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// A cursor over a sequence of <see cref="LineSegment"/>s, e.g. the segments of a <see cref="YPointPath"/>.
	/// </summary>
	public interface ILineSegmentCursor : ICursor
	{
		/// <summary>The segment the cursor stands on; the same as <see cref="ICursor.Current"/>.</summary>
		LineSegment LineSegment { get; }
	}
}
