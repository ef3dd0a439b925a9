/*
 * Keeps nodes inside a rectangle. Calculate shrinks the bounds by Margin on every side. For a node
 * past that inner rectangle it returns a vector pointing back in, sized as the overshoot divided
 * by Margin. In the four corner regions it mirrors the overshoot into one quadrant, and
 * ApplyCornerForce rounds the corner with radius Margin * CornerFactor. As a layout data handler,
 * Apply translates every node so the layout's center matches the rectangle's center.
 */
using System;

namespace zaldaNia.Algorithms.Organic
{
	/// <summary>
	/// Force that pushes nodes back into a rectangle with rounded corners,
	/// and handler that moves the layout to the center of the rectangle.
	/// </summary>
	internal class RectangleForce : IForce, ILayoutDataHandler
	{
		private double width;
		private double height;
		private double x;
		private double y;
		private double centerX;
		private double centerY;
		private double cornerFactor = 0.5;
		private double margin = 50d;

		public RectangleForce()
		{
			centerX = x + width / 2d;
			centerY = y + height / 2d;
		}

		public RectangleForce(double x, double y, double width, double height, double margin)
		{
			// These lines read fields that are still zero; SetBounds below recomputes the center
			// from the arguments.
			centerX = this.x + this.width / 2d;
			centerY = this.y + this.height / 2d;
			SetBounds(x, y, width, height);
			this.margin = margin;
		}

		public virtual void SetBounds(double x, double y, double width, double height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			centerX = this.x + this.width / 2d;
			centerY = this.y + this.height / 2d;
		}

		public virtual double Margin
		{
			get
			{
				return margin;
			}
			set
			{
				margin = value;
			}
		}

		public virtual double CornerFactor
		{
			get
			{
				return cornerFactor;
			}
			set
			{
				cornerFactor = value;
			}
		}

		public virtual double Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
				centerY = y + value / 2d;
			}
		}

		public virtual double Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
				centerX = x + value / 2d;
			}
		}

		public virtual double X
		{
			get
			{
				return x;
			}
			set
			{
				x = value;
				centerX = value + width / 2d;
			}
		}

		public virtual double Y
		{
			get
			{
				return y;
			}
			set
			{
				y = value;
				centerY = value + height / 2d;
			}
		}

		public virtual IVector Calculate(ForceNodeData node, LayoutContext context, IMutableVector result)
		{
			if (width <= 0d || height <= 0d)
			{
				return result;
			}
			IVector position = node.GetPosition();
			// Half extents of the inner rectangle; width 500 with margin 50 gives 200.
			double halfWidth = (width - 2d * margin) / 2d;
			double halfHeight = (height - 2d * margin) / 2d;
			// dx and dy are positive when the node lies at smaller x or y than the center.
			double dx = centerX - position.GetX();
			double dy = centerY - position.GetY();

			// Past the inner rectangle on the larger-x and larger-y sides at once. The other three
			// corners pass mirrored overshoots and flip the matching result components back.
			if (-dx > halfWidth && -dy > halfHeight)
			{
				ApplyCornerForce(position.GetX() - (centerX + halfWidth), position.GetY() - (centerY + halfHeight), result);
				return result;
			}
			if (dx > halfWidth && -dy > halfHeight)
			{
				ApplyCornerForce(-position.GetX() + (centerX - halfWidth), position.GetY() - (centerY + halfHeight), result);
				result.SetX(-result.GetX());
				return result;
			}
			if (dx > halfWidth && dy > halfHeight)
			{
				ApplyCornerForce(-position.GetX() + (centerX - halfWidth), -position.GetY() + (centerY - halfHeight), result);
				result.SetX(-result.GetX());
				result.SetY(-result.GetY());
				return result;
			}
			if (-dx > halfWidth && dy > halfHeight)
			{
				ApplyCornerForce(position.GetX() - (centerX + halfWidth), -position.GetY() + (centerY - halfHeight), result);
				result.SetY(-result.GetY());
				return result;
			}

			// Side regions. Example: with centerX 250 and halfWidth 200, a node at x 20 gives dx
			// 230 and an X force of (230 - 200)/50 = 0.6, and a node at x 480 gives -0.6.
			if (dx > 0d)
			{
				if (dx > halfWidth)
				{
					// Returns at once, so the Y component is not written on this path.
					result.SetX((dx - halfWidth) / margin);
					return result;
				}
				result.SetX(0d);
			}
			else
			{
				if (-dx > halfWidth)
				{
					result.SetX((dx + halfWidth) / margin);
					return result;
				}
				result.SetX(0d);
			}

			if (dy > 0d)
			{
				if (dy > halfHeight)
				{
					result.SetY((dy - halfHeight) / margin);
					return result;
				}
				result.SetY(0d);
			}
			else
			{
				if (-dy > halfHeight)
				{
					result.SetY((dy + halfHeight) / margin);
					return result;
				}
				result.SetY(0d);
			}
			return result;
		}

		private void ApplyCornerForce(double dx, double dy, IMutableVector result)
		{
			double forceX = 0d;
			double forceY = 0d;
			// Corner rounding radius; the defaults give 50 * 0.5 = 25.
			double radius = margin * cornerFactor;
			// An overshoot that is mostly along one axis gets a push along that axis only; inside
			// the radius around the inner corner, both components are proportional to the
			// overshoot.
			if (dx - radius >= dy)
			{
				forceX = -dx / margin;
			}
			else if (dy - radius >= dx)
			{
				forceY = -dy / margin;
			}
			else if (dx < radius && dy < radius && Math.Sqrt(dx * dx + dy * dy) <= radius)
			{
				forceX = -dx / margin;
				forceY = -dy / margin;
			}
			else
			{
				// Reached only when |dx - dy| < radius, so the square root's argument stays
				// positive; 0.7071... is 1/sqrt(2). Example with radius 25, margin 50, dx 40 and
				// dy 30: offset is about 23.98, diagonal about 18.04, scale about 0.0344 and the
				// force about (-0.76, -0.41).
				double offset = Math.Sqrt(radius * radius - (dx - dy) * (dx - dy) / 2d);
				double diagonal = (dx + dy) / 2d - offset * 0.7071067811865476;
				double scale = (diagonal + radius) / (margin * radius);
				forceX = (diagonal - dx) * scale;
				forceY = (diagonal - dy) * scale;
			}
			result.SetX(forceX);
			result.SetY(forceY);
		}

		/// <summary>
		/// Moves all nodes so that the layout is centered in the rectangle.
		/// </summary>
		public virtual void Apply(LayoutContext context, LayoutData data)
		{
			// One shared offset moves all nodes, so their relative positions are kept.
			double dx = centerX - data.GetCenterX();
			double dy = centerY - data.GetCenterY();
			INodeCursor cursor = data.GetGraph().GetNodeCursor();
			while (cursor.Ok)
			{
				LayoutData.NodeInfo info = data.GetNodeInfo(cursor.Node);
				info.SetX(info.GetX() + dx);
				info.SetY(info.GetY() + dy);
				cursor.Next();
			}
		}
	}
}
