using System;
using zaldaNia.Algorithms.Geometry;

/// <summary>
/// The border lines of a label box along the x-axis: the upper one gives for each x the smallest
/// y of the box, the lower one the largest. A rotated box gives sloped lines along its sides.
/// </summary>
internal static class BorderLines2
{
	private const double Epsilon = 0.0001;

	/// <summary>
	/// Returns the line of the smallest y of the box over its x-range (the side that faces up).
	/// </summary>
	internal static BorderLine GetLeftBorder(YOrientedRectangle box)
	{
		return GetBorder(box, true);
	}

	/// <summary>
	/// Returns the line of the largest y of the box over its x-range (the side that faces down).
	/// </summary>
	internal static BorderLine GetBottomBorder(YOrientedRectangle box)
	{
		return GetBorder(box, false);
	}

	private static BorderLine GetBorder(YOrientedRectangle box, bool upper)
	{
		YRectangle bounds = box.BoundingBox;
		// an axis-parallel box has a flat side
		if (Math.Abs(box.UpX) < Epsilon || Math.Abs(box.UpY) < Epsilon)
		{
			return new BorderLine(bounds.X, bounds.X + bounds.Width, upper ? bounds.Y : bounds.Y + bounds.Height);
		}
		// otherwise the sides that are not vertical, joined by the smaller or the larger value
		YPoint[] corners = YOrientedRectangle.CalcPoints(box);
		BorderLine line = null;
		for (int i = 0; i < corners.Length; i++)
		{
			YPoint p = corners[i];
			YPoint q = corners[(i + 1) % corners.Length];
			if (Math.Abs(p.X - q.X) < Epsilon)
			{
				continue;
			}
			BorderLine side = p.X < q.X ? new BorderLine(p.X, q.X, p.Y, q.Y) : new BorderLine(q.X, p.X, q.Y, p.Y);
			if (line == null)
			{
				line = side;
			}
			else if (upper)
			{
				line.MergeWithMin(side);
			}
			else
			{
				line.MergeWithMax(side);
			}
		}
		return line ?? new BorderLine(bounds.X, bounds.X + bounds.Width, upper ? bounds.Y : bounds.Y + bounds.Height);
	}
}
