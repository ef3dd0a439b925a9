/*
 * Two constraint forces. AspectRatioForce rescales one node's offset from the graph center,
 * horizontally by a factor and vertically by its inverse, with the factor chosen so the graph's
 * width-to-height ratio moves toward a target. ShapeConstraintForce holds one reusable
 * aspect-ratio, rectangle, ellipse and circle force. Each setter reconfigures one of them, wraps
 * it in a new BoundedForce and makes that the single constraint Calculate delegates to.
 */
using System;

namespace zaldaNia.Algorithms.Organic
{
	/// <summary>
	/// Force that stretches the layout towards a given aspect ratio.
	/// </summary>
	internal class AspectRatioForce : IForce
	{
		private double aspectRatio;

		internal AspectRatioForce(double aspectRatio)
		{
			this.aspectRatio = aspectRatio;
		}

		/// <summary>
		/// Without an argument the target ratio is 0.2.
		/// </summary>
		internal AspectRatioForce() : this(0.2)
		{
		}

		public virtual IVector Calculate(ForceNodeData node, LayoutContext context, IMutableVector result)
		{
			IVector position = node.GetPosition();
			double factor = GetScaleFactor(context);
			// Degenerate sizes stop here and leave result untouched: height 0 gives factor 0,
			// width 0 gives infinity, and both 0 give NaN.
			if (double.IsNaN(factor) || double.IsInfinity(factor) || factor < 1e-07)
			{
				return result;
			}
			position.DifferenceTo(context.GetGraphData().GetCenter(), result);
			// Each component becomes the change that turns the offset into its scaled form: x by
			// (factor - 1) and y by (1/factor - 1). With factor 0.5, x gets -0.5 times the offset
			// and y gets +1 times it.
			result.Set(result.GetX() * factor - result.GetX(), result.GetY() / factor - result.GetY(), 0d);
			return result;
		}

		public virtual double AspectRatio
		{
			get
			{
				return aspectRatio;
			}
			set
			{
				aspectRatio = value;
			}
		}

		internal virtual double GetScaleFactor(LayoutContext context)
		{
			double width = context.GetGraphData().GetWidth();
			double height = context.GetGraphData().GetHeight();
			// Example: target 1, width 200 and height 50 give ratio 4 and factor sqrt(0.25) = 0.5,
			// so Calculate narrows x and stretches y.
			double currentRatio = width / height;
			return Math.Sqrt(aspectRatio / currentRatio);
		}
	}

	/// <summary>
	/// Force that keeps the layout inside a shape or at an aspect ratio.
	/// Only the shape set last is active.
	/// </summary>
	internal class ShapeConstraintForce : IForce
	{
		/// <summary>
		/// The only force Calculate uses; it is null after construction and after Clear, and then
		/// result is returned unchanged.
		/// </summary>
		private IForce constraint;
		private AspectRatioForce aspectRatioForce;
		private RectangleForce rectangleForce;
		private EllipseForce ellipseForce;
		private CircleForce circleForce;

		public ShapeConstraintForce()
		{
			// These instances are reused: the setters reconfigure them in place, and only the
			// BoundedForce wrapper is new on each call.
			aspectRatioForce = new AspectRatioForce(1d);
			rectangleForce = new RectangleForce(0d, 0d, 500d, 500d, 50d);
			ellipseForce = new EllipseForce();
			circleForce = new CircleForce();
		}

		public virtual double AspectRatio
		{
			set
			{
				aspectRatioForce.AspectRatio = value;
				BoundedForce bounded = new BoundedForce(aspectRatioForce, BoundedForce.ModeGradual, 0d, 1000d);
				bounded.SetFactor(0.1);
				constraint = bounded;
			}
		}

		public virtual void SetRectangle(double x, double y, double width, double height)
		{
			if (width <= 0d || height <= 0d)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			// The margin is a third of the shorter side clamped to 10..50, and the bounds grow by
			// it on every side. Example: 90 by 300 gives margin 30 and bounds of 150 by 360.
			// RectangleForce subtracts the margin again, so its push starts at the edge of the
			// requested rectangle.
			double margin = Math.Max(10d, Math.Min(50d, Math.Min(width, height) / 3d));
			rectangleForce.SetBounds(x - margin, y - margin, width + 2d * margin, height + 2d * margin);
			rectangleForce.Margin = margin;
			BoundedForce bounded = new BoundedForce(rectangleForce, BoundedForce.ModeImmediate, 0d, 1d);
			bounded.SetFactor(1d);
			constraint = bounded;
		}

		public virtual void SetCircle(double x, double y, double radius)
		{
			if (radius <= 0d)
			{
				throw new ArgumentException("Radius must be > 0");
			}
			double margin = Math.Max(10d, Math.Min(50d, radius / 3d));
			circleForce.SetCenter(new Vector3D(x, y, 0d));
			// The radius grows by the margin: radius 60 gives margin 20 and a force radius of 80.
			circleForce.SetRadius(radius + margin);
			circleForce.SetMargin(margin);
			BoundedForce bounded = new BoundedForce(circleForce, BoundedForce.ModeImmediate, 0d, 1d);
			bounded.SetFactor(1d);
			constraint = bounded;
		}

		public virtual void Clear()
		{
			constraint = null;
		}

		public virtual IVector Calculate(ForceNodeData node, LayoutContext context, IMutableVector result)
		{
			if (constraint != null)
			{
				return constraint.Calculate(node, context, result);
			}
			return result;
		}

		public virtual void SetEllipse(double x, double y, double width, double height)
		{
			if (width <= 0d || height <= 0d)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			// As for the rectangle and circle, the ellipse radii grow by the margin. A width of
			// 60 gives margin 20 and an x radius of 50.
			double margin = Math.Max(10d, Math.Min(50d, Math.Min(width / 3d, height / 3d)));
			ellipseForce.SetMargin(margin);
			ellipseForce.SetCenter(new Vector3D(x + width * 0.5, y + height * 0.5, 0d));
			ellipseForce.SetRadiusX(width * 0.5 + margin);
			ellipseForce.SetRadiusY(height * 0.5 + margin);
			BoundedForce bounded = new BoundedForce(ellipseForce, BoundedForce.ModeImmediate, 0d, 1d);
			bounded.SetFactor(1d);
			constraint = bounded;
		}
	}
}
