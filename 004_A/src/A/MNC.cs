/*
 * Adds the intermediate points between two points, treated as radius aj and angle ak, to a path,
 * spaced by K(). Each point's radius and angle offsets blend a linear ramp with a quarter sine or
 * cosine curve. The blend weight comes from the geometry when automaticBlend is set, and otherwise
 * from blendFactor. When both sides match, half of the points come from each end toward the
 * middle; when they differ, all of the points come from one end.
 */
namespace A
{
	using System;
	internal class MNC : LNC
	{
		private const double CurvatureFactor = 0.125;
		private bool automaticBlend = true;
		private double blendFactor = 0.5;
		internal MNC()
		{
		}
		/// <summary>
		/// Giving a blend turns off automatic blending, so the given factor is used as it stands.
		/// </summary>
		internal MNC(double blend)
		{
			this.automaticBlend = false;
			this.blendFactor = blend;
		}
		internal virtual bool S()
		{
			return this.automaticBlend;
		}
		internal virtual void S(bool value)
		{
			this.automaticBlend = value;
		}
		internal virtual double P()
		{
			return this.blendFactor;
		}
		internal virtual void S(double value)
		{
			this.blendFactor = value;
		}
		protected override void F(MBE path, SO.BO start, SO.BO end, bool startSide, bool endSide)
		{
			bool direction = start.S(end);
			double radiusDelta = end.aj - start.aj;
			double angleDelta = SO.BO.S(start.ak, end.ak, direction);
			// Angles that are nearly equal produce no intermediate points.
			if (Math.Abs(angleDelta) < 0.0001)
			{
				return;
			}
			double length = Math.Abs(radiusDelta) + (start.aj + radiusDelta / 2.0) * Math.Abs(angleDelta);
			// Approximate length divided by the spacing, with at least one point. For example,
			// radius 10, no radius change and angle change 0.5 give length 5, so a spacing of 1
			// gives about 5 points.
			int pointCount = Math.Max(1, MAC.S(Math.Floor(length / this.K())));
			double t = 0.0;
			double step;
			int firstCount;
			int secondCount;
			double blend;
			if (startSide == endSide)
			{
				step = 2.0 / ((double)pointCount + 1.0);
				firstCount = pointCount / 2;
				secondCount = pointCount - firstCount;
				// The changes are halved because each group of points covers half the change,
				// counted from its own end.
				radiusDelta /= 2.0;
				angleDelta /= 2.0;
				if (this.automaticBlend)
				{
					if (radiusDelta == 0.0)
					{
						blend = 1.0 - Math.Min(1.5 * Math.Abs(angleDelta) / 3.1415926535897931, 1.0);
					}
					else
					{
						if (angleDelta == 0.0)
						{
							blend = 1.0;
						}
						else
						{
							double arc = (start.aj + radiusDelta / 2.0) * angleDelta;
							blend = Math.Min(1.0, Math.Abs(radiusDelta / arc * 0.125 * 3.1415926535897931 / angleDelta));
						}
					}
				}
				else
				{
					blend = 1.0 - this.blendFactor;
				}
			}
			else
			{
				step = 1.0 / ((double)pointCount + 1.0);
				firstCount = startSide ? 0 : pointCount;
				secondCount = startSide ? pointCount : 0;
				t = startSide ? 1.0 : 0.0;
				if (this.automaticBlend)
				{
					blend = 0.5 - Math.Min(2.0 * Math.Abs(angleDelta) / 3.1415926535897931, 0.5);
				}
				else
				{
					blend = 1.0 - this.blendFactor;
				}
			}
			for (int i = 0; i < firstCount; i++)
			{
				t += step;
				RY offset = this.Interpolate(t, startSide, blend);
				double radius = start.aj + offset.T * radiusDelta;
				double angle = start.ak + offset.R * angleDelta;
				path.M(SO.BO.P(radius, angle));
			}
			// Reflects t about 1 so that the second loop steps back down from the far end.
			t = 2.0 - t;
			for (int i = 0; i < secondCount; i++)
			{
				t -= step;
				RY offset = this.Interpolate(t, endSide, blend);
				double radius = end.aj - offset.T * radiusDelta;
				double angle = end.ak - offset.R * angleDelta;
				path.M(SO.BO.P(radius, angle));
			}
		}
		private RY Interpolate(double t, bool swap, double blend)
		{
			double angle = t * 3.1415926535897931 / 2.0;
			if (swap)
			{
				double first = 1.0 - (blend * (1.0 - t) + (1.0 - blend) * Math.Cos(angle));
				double second = blend * t + (1.0 - blend) * Math.Sin(angle);
				return new RY(first, second);
			}
			double first2 = blend * t + (1.0 - blend) * Math.Sin(angle);
			double second2 = 1.0 - (blend * (1.0 - t) + (1.0 - blend) * Math.Cos(angle));
			return new RY(first2, second2);
		}
	}
}
