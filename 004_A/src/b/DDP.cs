/*
 * Keeps items inside a rectangle: JJ pushes an item back toward the center once it passes an inner
 * rectangle shrunk by margin on every side. The four corners get rounded handling in
 * ApplyCornerForce. Setting any bound recomputes the cached center, which both JJ and WW read. WW
 * shifts every node by the gap between that center and data.dk()/dl().
 */
namespace B
{
	internal sealed class DDP : DMR, zz
	{
		/// <summary>
		/// Corner rounding radius as a fraction of margin: 0.5 with margin 50 gives 25.
		/// </summary>
		private double cornerFactor = 0.5;
		private double width;
		private double height;
		private double left;
		private double top;
		private double margin = 50.0;
		private double centerX;
		private double centerY;
		public void M(double left, double top, double width, double height)
		{
			this.left = left;
			this.top = top;
			this.width = width;
			this.height = height;
			centerX = this.left + this.width / 2.0;
			centerY = this.top + this.height / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			return margin;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void e(double value)
		{
			margin = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return cornerFactor;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void d(double value)
		{
			cornerFactor = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return height;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double value)
		{
			height = value;
			centerY = top + value / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return width;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void f(double value)
		{
			width = value;
			centerX = left + value / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return left;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			left = value;
			centerX = value + width / 2.0;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double e()
		{
			return top;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(double value)
		{
			top = value;
			centerY = value + height / 2.0;
		}
		public DDP()
		{
			centerX = left + width / 2.0;
			centerY = top + height / 2.0;
		}
		public DDP(double left, double top, double width, double height, double margin)
		{
			centerX = this.left + this.width / 2.0;
			centerY = this.top + this.height / 2.0;
			M(left, top, width, height);
			this.margin = margin;
		}
		public DMU JJ(DMV item, DMM context, DMG result)
		{
			// A rectangle without positive size, as from the default constructor, applies no
			// force.
			if (width <= 0.0)
			{
				return result;
			}
			if (height <= 0.0)
			{
				return result;
			}
			DMU position = item.h0();
			// Width 500 and margin 50 give halfInnerWidth 200.
			double halfInnerWidth = (width - 2.0 * margin) / 2.0;
			double halfInnerHeight = (height - 2.0 * margin) / 2.0;
			double dx = centerX - position.ex();
			double dy = centerY - position.ez();
			// Each corner test mirrors the overshoot past its inner corner into positive offsets.
			// The negations that follow flip the returned force back toward that corner's side.
			if (-dx > halfInnerWidth && -dy > halfInnerHeight)
			{
				ApplyCornerForce(position.ex() - (centerX + halfInnerWidth), position.ez() - (centerY + halfInnerHeight), result);
				return result;
			}
			if (dx > halfInnerWidth && -dy > halfInnerHeight)
			{
				ApplyCornerForce(-position.ex() + (centerX - halfInnerWidth), position.ez() - (centerY + halfInnerHeight), result);
				result.ey(-result.ex());
				return result;
			}
			if (dx > halfInnerWidth && dy > halfInnerHeight)
			{
				ApplyCornerForce(-position.ex() + (centerX - halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), result);
				result.ey(-result.ex());
				result.e0(-result.ez());
				return result;
			}
			if (-dx > halfInnerWidth && dy > halfInnerHeight)
			{
				ApplyCornerForce(position.ex() - (centerX + halfInnerWidth), -position.ez() + (centerY - halfInnerHeight), result);
				result.e0(-result.ez());
				return result;
			}
			if (dx > 0.0)
			{
				if (dx > halfInnerWidth)
				{
					// Returns right after setting x, so the y part of result keeps whatever it
					// held on entry.
					result.ey((dx - halfInnerWidth) / margin);
					return result;
				}
				result.ey(0.0);
			}
			else
			{
				// With centerX 250 and halfInnerWidth 200, x=480 gives dx -230 and a force of
				// (-230+200)/50 = -0.6, back toward the center.
				if (-dx > halfInnerWidth)
				{
					result.ey((dx + halfInnerWidth) / margin);
					return result;
				}
				result.ey(0.0);
			}
			if (dy > 0.0)
			{
				if (dy > halfInnerHeight)
				{
					result.e0((dy - halfInnerHeight) / margin);
				}
				else
				{
					result.e0(0.0);
				}
			}
			else if (-dy > halfInnerHeight)
			{
				result.e0((dy + halfInnerHeight) / margin);
			}
			else
			{
				result.e0(0.0);
			}
			return result;
		}
		private void ApplyCornerForce(double offsetX, double offsetY, DMG result)
		{
			double forceX = 0.0;
			double forceY = 0.0;
			// Both offsets are distances past the inner corner and are positive on entry.
			double cornerRadius = margin * cornerFactor;
			// When one offset exceeds the other by at least cornerRadius, only that axis is
			// pushed: cornerRadius 25, offsetX 40 and offsetY 10 give forceX -0.8 and no y force.
			if (offsetX - cornerRadius >= offsetY)
			{
				forceX = -offsetX / margin;
			}
			else if (offsetY - cornerRadius >= offsetX)
			{
				forceY = -offsetY / margin;
			}
			else if (offsetX < cornerRadius && offsetY < cornerRadius && jK.L(offsetX * offsetX + offsetY * offsetY, 642, 'ʐ') <= cornerRadius)
			{
				// Near the diagonal, with both offsets below cornerRadius and jK.L of their
				// squared sum at most cornerRadius, each axis is pushed back by its offset over
				// margin.
				forceX = -offsetX / margin;
				forceY = -offsetY / margin;
			}
			else
			{
				double root = jK.L(cornerRadius * cornerRadius - (offsetX - offsetY) * (offsetX - offsetY) / 2.0, 318, 'Ĭ');
				double projection = (offsetX + offsetY) / 2.0 - root * 0.7071067811865476;
				double scale = (projection + cornerRadius) / (margin * cornerRadius);
				forceX = (projection - offsetX) * scale;
				forceY = (projection - offsetY) * scale;
			}
			result.ey(forceX);
			result.e0(forceY);
		}
		public void WW(DMM context, DMD data)
		{
			// Offset that moves the data's dk()/dl() onto the rectangle center; every node is
			// shifted by the same amount.
			double offsetX = centerX - data.dk();
			double offsetY = centerY - data.dl();
			wU nodes = data.@do().OT();
			while (nodes.C)
			{
				DMD.VGG nodeData = data.IJ(nodes.f);
				nodeData.g(nodeData.h1() + offsetX);
				nodeData.f(nodeData.h2() + offsetY);
				nodes.T();
			}
		}
	}
}
