using System;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Measures distances between label boxes and other shapes.
	/// </summary>
	internal static class LabelDistanceCalculator
	{
		/// <summary>
		/// The distance between the rectangle and the oriented label box: 0 if they touch or
		/// overlap, else the length of the shortest line between their outlines.
		/// </summary>
		internal static double DistanceToOrientedRectangle(YRectangle rectangle, YOrientedRectangle box)
		{
			if (YOrientedRectangle.Intersects(box, rectangle, 0d))
			{
				return 0d;
			}
			YPoint[] first = new YPoint[]
			{
				new YPoint(rectangle.X, rectangle.Y),
				new YPoint(rectangle.X + rectangle.Width, rectangle.Y),
				new YPoint(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height),
				new YPoint(rectangle.X, rectangle.Y + rectangle.Height)
			};
			YPoint[] second = YOrientedRectangle.CalcPoints(box);
			// Two disjoint convex polygons are nearest at a corner of one of them.
			double distance = double.MaxValue;
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					YPoint a = second[j];
					YPoint b = second[(j + 1) % 4];
					distance = Math.Min(distance, Geom.DistanceToLineSegment(first[i].X, first[i].Y, a.X, a.Y, b.X, b.Y));
					YPoint c = first[j];
					YPoint d = first[(j + 1) % 4];
					distance = Math.Min(distance, Geom.DistanceToLineSegment(second[i].X, second[i].Y, c.X, c.Y, d.X, d.Y));
				}
			}
			return distance;
		}
	}
}
