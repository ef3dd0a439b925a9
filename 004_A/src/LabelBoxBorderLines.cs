using zaldaNia.Algorithms.Geometry;

/// <summary>
/// The border lines of a label box along the x-axis, under the names SeriesParallelEdgeLabelPlacer calls:
/// the upper one gives for each x the smallest y of the box, the lower one the largest. A rotated
/// box gives sloped lines along its sides (<see cref="BorderLines"/>).
/// </summary>
internal static class LabelBoxBorderLines
{
	/// <summary>
	/// Returns the line of the smallest y of the box over its x-range (the side that faces up).
	/// </summary>
	internal static BorderLine GetLeftBorder(YOrientedRectangle box)
	{
		return BorderLines.CreateTopBorder(box);
	}

	/// <summary>
	/// Returns the line of the largest y of the box over its x-range (the side that faces down).
	/// </summary>
	internal static BorderLine GetBottomBorder(YOrientedRectangle box)
	{
		return BorderLines.CreateBottomBorder(box);
	}
}
