/*
 * Fills a segment between two polar points with evenly spaced points, about one per BendSpacing of
 * approximate path length.
 */
using System;
using zaldaNia.Algorithms;
using PolarCoordinate = zaldaNia.Layout.Radial.RadialLayout.PolarCoordinate;

internal class UniformBendPlacer : BendPlacerBase
{
	protected override void AddIntermediatePoints(YList points, PolarCoordinate from, PolarCoordinate to, bool turnsHere, bool turnsNext)
	{
		bool angleBefore = from.IsAngleBefore(to);
		double radiusDelta = to.Radius - from.Radius;
		double angleDelta = PolarCoordinate.NormalizeAngleDelta(from.Angle, to.Angle, angleBefore);
		// Segments with no angular change get no intermediate points.
		if (Math.Abs(angleDelta) < 0.0001)
		{
			return;
		}
		// Approximate length is the radial change plus the arc at the mean radius; e.g. radius 100
		// to 200 over 0.5 rad: 100 + 150 * 0.5 = 175, so with spacing 25 the count is 7.
		double pathLength = Math.Abs(radiusDelta) + (from.Radius + radiusDelta / 2.0) * Math.Abs(angleDelta);
		int count = Math.Max(1, LangSupport.TruncateToInt(Math.Floor(pathLength / this.BendSpacing)));
		// Dividing by count + 1 spreads the points strictly between the endpoints; with count 7
		// the steps are one eighth of each delta.
		double radiusStep = radiusDelta / (double)(count + 1);
		double angleStep = angleDelta / (double)(count + 1);
		double radius = from.Radius;
		double angle = from.Angle;
		for (int i = 0; i < count; i++)
		{
			radius += radiusStep;
			angle += angleStep;
			points.Add(PolarCoordinate.ToCartesian(radius, angle));
		}
	}
}
