namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// A cursor over a sequence of <see cref="YPoint"/>s, e.g. the points of a <see cref="YPointPath"/>.
	/// </summary>
	public interface IPointCursor : ICursor
	{
		/// <summary>The point the cursor stands on; the same as <see cref="ICursor.Current"/>.</summary>
		YPoint Point { get; }
	}
}
