/*
 * Generates bend points that curve an edge between two polar coordinates and appends them to a
 * bend list as Cartesian points. The point count comes from an estimated path length divided by
 * the inherited bend spacing. Each point blends linear interpolation with sine/cosine easing, and
 * the blend weight comes from the radius and angle change (auto spacing) or from a fixed spacing
 * value.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Partial;
using zaldaNia.Layout.Radial;

class ArcSpacingLayout: BendPlacerBase {
	private bool autoSpacing = true;
	private double curveFactor = 0.125;
	private double fixedSpacing = 0.5;

	internal virtual bool GetAutoSpacing() {
		return this.autoSpacing;
	}
	internal virtual void SetAutoSpacing(bool value) {
		this.autoSpacing = value;
	}
	internal virtual double GetFixedSpacing() {
		return this.fixedSpacing;
	}
	internal virtual void SetFixedSpacing(double value) {
		this.fixedSpacing = value;
	}

	internal ArcSpacingLayout() {}

	/// <summary>
	/// Giving a spacing turns auto spacing off, so the linear weight becomes 1 minus this value.
	/// </summary>
	internal ArcSpacingLayout(double fixedSpacing) {
		this.autoSpacing = false;
		this.fixedSpacing = fixedSpacing;
	}

	protected override void AddIntermediatePoints(YList bendList, RadialLayout.PolarCoordinate start, RadialLayout.PolarCoordinate end, bool startRadial, bool endRadial) {
		var angleBefore = start.IsAngleBefore(end);
		var deltaRadius = end.Radius - start.Radius;
		var deltaAngle = RadialLayout.PolarCoordinate.NormalizeAngleDelta(start.Angle, end.Angle, angleBefore);
		if (Math.Abs(deltaAngle) < 0.0001) {
			return;
		}
		// Length is the radial change plus the mean radius times the angle; e.g. radius 100 to 100
		// over π/2 is about 157, and a bend spacing of 50 gives floor(3.14) = 3 points, never
		// fewer than 1.
		var arcLength = Math.Abs(deltaRadius) + (start.Radius + deltaRadius / 2.0) * Math.Abs(deltaAngle);
		var pointCount = Math.Max(1, LangSupport.TruncateToInt(Math.Floor(arcLength / this.BendSpacing)));
		var progress = 0.0;
		double step;
		int startPointCount;
		int endPointCount;
		double linearWeight;
		// With only one radial end, every point is measured from one end across the whole delta,
		// since the other loop runs zero times; the auto weight falls from 0.5 to 0 as the angle
		// nears π/4.
		if (startRadial != endRadial) {
			step = 1.0 / (pointCount + 1);
			startPointCount = startRadial ? 0 : pointCount;
			endPointCount = startRadial ? pointCount : 0;
			progress = startRadial ? 1 : 0;
			if (this.autoSpacing) {
				linearWeight = 0.5 - Math.Min(2.0 * Math.Abs(deltaAngle) / Math.PI, 0.5);
			} else {
				linearWeight = 1.0 - this.fixedSpacing;
			}
		} else {
			// With both ends alike, each end covers half the deltas; e.g. 3 points give step 0.5,
			// one from the start and two from the end, the last exactly at the midpoint.
			step = 2.0 / (pointCount + 1);
			startPointCount = pointCount / 2;
			endPointCount = pointCount - startPointCount;
			deltaRadius /= 2.0;
			deltaAngle /= 2.0;
			if (this.autoSpacing) {
				if (deltaRadius == 0.0) {
					linearWeight = 1.0 - Math.Min(1.5 * Math.Abs(deltaAngle) / Math.PI, 1.0);
				} else if (deltaAngle == 0.0) {
					linearWeight = 1.0;
				} else {
					var scaledArc = (start.Radius + deltaRadius / 2.0) * deltaAngle;
					linearWeight = Math.Min(1.0, Math.Abs(deltaRadius / scaledArc * this.curveFactor * Math.PI / deltaAngle));
				}
			} else {
				linearWeight = 1.0 - this.fixedSpacing;
			}
		}
		for (var i = 0; i < startPointCount; i++) {
			progress += step;
			var phase = progress * Math.PI / 2.0;
			// A weight of 1 makes both factors equal progress; lower weights mix in 1 − cos, which
			// starts flat, and sin, which starts steep, so near a radial end the radius barely
			// changes while the angle moves at once.
			var curved = 1.0 - (linearWeight * (1.0 - progress) + (1.0 - linearWeight) * Math.Cos(phase));
			var straight = linearWeight * progress + (1.0 - linearWeight) * Math.Sin(phase);
			double radiusFactor;
			double angleFactor;
			if (startRadial) {
				radiusFactor = curved;
				angleFactor = straight;
			} else {
				radiusFactor = straight;
				angleFactor = curved;
			}
			var radius = start.Radius + radiusFactor * deltaRadius;
			var angle = start.Angle + angleFactor * deltaAngle;
			bendList.Add(RadialLayout.PolarCoordinate.ToCartesian(radius, angle));
		}
		progress = 2.0 - progress;
		for (var j = 0; j < endPointCount; j++) {
			progress -= step;
			var phase = progress * Math.PI / 2.0;
			var curved = 1.0 - (linearWeight * (1.0 - progress) + (1.0 - linearWeight) * Math.Cos(phase));
			var straight = linearWeight * progress + (1.0 - linearWeight) * Math.Sin(phase);
			double radiusFactor;
			double angleFactor;
			if (endRadial) {
				radiusFactor = curved;
				angleFactor = straight;
			} else {
				radiusFactor = straight;
				angleFactor = curved;
			}
			var radius = end.Radius - radiusFactor * deltaRadius;
			var angle = end.Angle - angleFactor * deltaAngle;
			bendList.Add(RadialLayout.PolarCoordinate.ToCartesian(radius, angle));
		}
	}
}
