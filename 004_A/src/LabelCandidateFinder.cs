/*
 * Picks the label candidate whose box centre lies closest to a given point, preferring candidates
 * whose box actually contains that point. It also builds a box with the same size as a given box,
 * placed at the same centre.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class LabelCandidateFinder
{
	/// <summary>
	/// Strict comparisons keep the first candidate on ties. The containment test uses zero
	/// tolerance. An empty list returns null.
	/// </summary>
	public static LabelCandidate FindNearestCandidate(YList candidates, YPoint point)
	{
		LabelCandidate nearest = null;
		LabelCandidate nearestContaining = null;
		double minDistance = double.MaxValue;
		double minContainingDistance = double.MaxValue;
		ICursor cursor = candidates.Cursor();
		while (cursor.Ok)
		{
			LabelCandidate labelCandidate = (LabelCandidate)cursor.Current;
			double distance = YPoint.Distance(point, labelCandidate.Box.Center);
			if (distance < minDistance)
			{
				minDistance = distance;
				nearest = labelCandidate;
			}
			if (distance < minContainingDistance && YOrientedRectangle.Contains(labelCandidate.Box, point, 0.0))
			{
				minContainingDistance = distance;
				nearestContaining = labelCandidate;
			}
			cursor.Next();
		}
		if (nearestContaining != null)
		{
			return nearestContaining;
		}
		return nearest;
	}

	/// <summary>
	/// Only width, height and centre are carried over; the source box's up vector is not passed to
	/// the new box.
	/// </summary>
	public static YOrientedRectangle CreateCenteredBox(YOrientedRectangle box)
	{
		YPoint center = box.Center;
		YOrientedRectangle yOrientedRectangle = new YOrientedRectangle(0.0, 0.0, box.Width, box.Height);
		yOrientedRectangle.SetCenter(center.X, center.Y);
		return yOrientedRectangle;
	}
}
