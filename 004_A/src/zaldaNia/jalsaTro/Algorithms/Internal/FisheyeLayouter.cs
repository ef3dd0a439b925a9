/*
 * Moves node centers away from focus points to magnify a region of a layout, without changing node
 * sizes or edge paths. Distortions queued with the Add methods are run by DoLayout on each node
 * center in the order they were added, so each one works on the output of the one before. The
 * static Apply methods run a single distortion at once. Each distortion maps a distance from its
 * center with a three-part profile: scaled inside the inner radius, a parabola up to the outer
 * radius, and a constant shift beyond it.
 */
using System;

namespace zaldaNia.jalsaTro.Algorithms.Internal
{
	public class FisheyeLayouter : ILayouter
	{
		/// <summary>
		/// Holds IPointDistortion objects in insertion order; DoLayout casts every entry to that
		/// interface.
		/// </summary>
		private IObjectList distortions;

		public FisheyeLayouter()
		{
			distortions = new YList();
		}

		public virtual void AddRadialFisheye(YPoint center, double innerRadius, double outerRadius, double magnification)
		{
			distortions.Add(new RadialDistortion(center, innerRadius, outerRadius, magnification));
		}

		public virtual void AddAxisFisheye(YPoint center, double innerRadius, double outerRadius, double aspectRatio, double magnification)
		{
			distortions.Add(new AxisDistortion(center, innerRadius, outerRadius, aspectRatio, magnification));
		}

		public virtual bool CanLayout(LayoutGraph graph)
		{
			return true;
		}

		public virtual void DoLayout(LayoutGraph graph)
		{
			// One point object is reused for all nodes: it is filled from the node center, passed
			// through the distortions in place, then written back.
			Point2D.DoublePoint point = new Point2D.DoublePoint();
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				point.X = graph.GetCenterX(nc.Node);
				point.Y = graph.GetCenterY(nc.Node);
				for (int i = 0; i < distortions.Count; i++)
				{
					IPointDistortion distortion = (IPointDistortion)distortions.GetAt(i);
					distortion.Apply(point);
				}
				graph.SetCenter(nc.Node, point.X, point.Y);
			}
		}

		public static void ApplyRadialFisheye(LayoutGraph graph, double centerX, double centerY, double innerRadius, double outerRadius, double magnification)
		{
			ApplyDistortion(graph, new RadialDistortion(new YPoint(centerX, centerY), innerRadius, outerRadius, magnification));
		}

		public static void ApplyAxisFisheye(LayoutGraph graph, double centerX, double centerY, double innerRadius, double outerRadius, double aspectRatio, double magnification)
		{
			ApplyDistortion(graph, new AxisDistortion(new YPoint(centerX, centerY), innerRadius, outerRadius, aspectRatio, magnification));
		}

		public static void ApplyDistortion(LayoutGraph graph, IPointDistortion distortion)
		{
			Point2D.DoublePoint point = new Point2D.DoublePoint();
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				point.X = graph.GetCenterX(nc.Node);
				point.Y = graph.GetCenterY(nc.Node);
				distortion.Apply(point);
				graph.SetCenter(nc.Node, point.X, point.Y);
			}
		}

		private sealed class RadialDistortion : IPointDistortion
		{
			private YPoint center;
			private double innerRadius;
			private double outerRadius;
			private double magnification;
			private double curvature;
			private double offset;
			private double aspectRatio;

			public RadialDistortion(YPoint center, double innerRadius, double outerRadius, double magnification)
				: this(center, innerRadius, outerRadius, 1d, magnification)
			{
			}

			public RadialDistortion(YPoint center, double innerRadius, double outerRadius, double aspectRatio, double magnification)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.magnification = magnification;
				this.aspectRatio = aspectRatio;
				// Curvature and offset make the profile continuous, with slope 1, at the outer
				// radius. Example: inner 10, outer 30, magnification 2 gives curvature 1/40 =
				// 0.025 and offset 60 - 0.025*400 = 50, so a point at distance 20 moves to 40 -
				// 100*0.025 = 37.5 and one at 40 moves to 50 + 10 = 60.
				curvature = (magnification - 1d) / (2d * (outerRadius - innerRadius));
				offset = magnification * outerRadius - curvature * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void Apply(Point2D.DoublePoint point)
			{
				double dx = point.X - center.XCoord;
				// Dividing dy by the aspect ratio measures distance on an ellipse stretched along
				// y; the final y assignment multiplies it back.
				double dy = (point.Y - center.YCoord) / aspectRatio;
				double distance = Math.Sqrt(dx * dx + dy * dy);
				// A point at the center has no direction to scale along and stays put; this also
				// keeps the divisions by distance below from dividing by zero.
				if (distance == 0d)
				{
					return;
				}
				double newDistance;
				if (distance < innerRadius)
				{
					newDistance = distance * magnification;
				}
				else if (distance < outerRadius)
				{
					newDistance = distance * magnification - (distance - innerRadius) * (distance - innerRadius) * curvature;
				}
				else
				{
					newDistance = offset + distance - outerRadius;
				}
				// The offset is scaled by newDistance / distance, so the point keeps its direction
				// from the center and only its distance changes.
				point.X = center.XCoord + dx * newDistance / distance;
				point.Y = center.YCoord + aspectRatio * dy * newDistance / distance;
			}
		}

		private sealed class AxisDistortion : IPointDistortion
		{
			private YPoint center;
			private double aspectRatio;
			private double innerRadius;
			private double outerRadius;
			private double magnification;
			private double curvature;
			private double offset;

			public AxisDistortion(YPoint center, double innerRadius, double outerRadius, double aspectRatio, double magnification)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.aspectRatio = aspectRatio;
				this.magnification = magnification;
				curvature = (magnification - 1d) / (2d * (outerRadius - innerRadius));
				offset = magnification * outerRadius - curvature * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void Apply(Point2D.DoublePoint point)
			{
				double dx = point.X - center.XCoord;
				double dy = point.Y - center.YCoord;
				// Here the x and y offsets are mapped independently through the same profile, so a
				// point's new x depends only on its old x; only the sign of each offset is kept.
				double distance = Math.Abs(dx);
				if (dx == 0d && dy == 0d)
				{
					return;
				}
				double newDistance;
				if (distance < innerRadius)
				{
					newDistance = distance * magnification;
				}
				else if (distance < outerRadius)
				{
					newDistance = distance * magnification - (distance - innerRadius) * (distance - innerRadius) * curvature;
				}
				else
				{
					newDistance = offset + distance - outerRadius;
				}
				point.X = center.XCoord + (dx > 0d ? newDistance : -newDistance);
				// The vertical distance is |dy| multiplied by aspectRatio before it goes through
				// the same profile, and the result is divided by it again.
				distance = Math.Abs(dy) * aspectRatio;
				if (distance < innerRadius)
				{
					newDistance = distance * magnification;
				}
				else if (distance < outerRadius)
				{
					newDistance = distance * magnification - (distance - innerRadius) * (distance - innerRadius) * curvature;
				}
				else
				{
					newDistance = offset + distance - outerRadius;
				}
				point.Y = center.YCoord + (dy > 0d ? newDistance : -newDistance) / aspectRatio;
			}
		}

		/// <summary>
		/// Implementations change the given point in place; DoLayout and ApplyDistortion read X and
		/// Y from it after Apply returns.
		/// </summary>
		public interface IPointDistortion
		{
			void Apply(Point2D.DoublePoint point);
		}
	}
}
