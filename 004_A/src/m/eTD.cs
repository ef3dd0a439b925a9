/*
 * Models a rectangular boundary that pushes points back toward its inside. gg reads a point from
 * the source and, when the point lies in the band of width margin along the edges, writes a force
 * into result that grows from 0 at the band's inner edge to 1 at the rectangle's edge. The four
 * corners get a rounded force from ApplyCornerForce, sized by cornerFactor. Every setter of x, y,
 * width or height refreshes the cached center. Both gg and dg read that center, and dg moves all
 * nodes of a layout by one common offset.
 */
using System;
using System.Reflection;

namespace m
{
	
	internal sealed class eTD : eWL, eeB
	{
		private double width;

		private double height;

		private double x;

		private double y;

		/// <summary>
		/// Cached centers derived from position and size. Each setter recomputes the matching
		/// center, so gg and dg never need to derive it themselves.
		/// </summary>
		private double centerX;

		private double centerY;

		/// <summary>
		/// Sets the whole frame in one call and derives both centers; margin and cornerFactor keep
		/// their values. For example, w(0, 0, 500, 500) gives a center of (250, 250).
		/// </summary>
		public void w(double left, double top, double newWidth, double newHeight)
		{
			x = left;
			y = top;
			width = newWidth;
			height = newHeight;
			centerX = x + width / 2.0;
			centerY = y + height / 2.0;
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
			// The top edge stays fixed and the height grows downward, so the center moves by half
			// of the change.
			height = value;
			centerY = y + value / 2.0;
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
			centerX = x + value / 2.0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return x;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			// Moving the left edge keeps the width, so the center shifts by the same amount as the
			// edge.
			x = value;
			centerX = value + width / 2.0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double e()
		{
			return y;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(double value)
		{
			y = value;
			centerY = value + height / 2.0;
		}

		/// <summary>
		/// Share of margin used as the corner rounding radius in ApplyCornerForce; with the
		/// defaults 0.5 and 50 the radius is 25.
		/// </summary>
		private double cornerFactor = 0.5;

		/// <summary>
		/// Width of the force band inside each edge, and the divisor that turns a depth into a
		/// force.
		/// </summary>
		private double margin = 50.0;

		public eTD()
		{
			// All fields are still zero here, so both centers start at 0.
			centerX = x + width / 2.0;
			centerY = y + height / 2.0;
		}

		public eTD(double left, double top, double rectangleWidth, double rectangleHeight, double rectangleMargin)
		{
			// Centers computed here from zero fields are replaced by the call to w on the next
			// line.
			centerX = x + width / 2.0;
			centerY = y + height / 2.0;
			w(left, top, rectangleWidth, rectangleHeight);
			margin = rectangleMargin;
		}

		public eea gg(eeJ source, eeR context, eei result)
		{
			// A frame with no area yields no force, and result is returned exactly as passed.
			if (width <= 0.0 || height <= 0.0)
			{
				return result;
			}
			eea position = source.h0();
			// Half extents of the inner box, the area left after removing one margin from each
			// side; width 500 with margin 50 gives 200.
			double halfInnerWidth = (width - 2.0 * margin) / 2.0;
			double halfInnerHeight = (height - 2.0 * margin) / 2.0;
			// A positive dx means the point lies at a smaller coordinate than the center, a
			// negative dx at a larger one; dy works the same way on the second axis.
			double dx = centerX - position.ex();
			double dy = centerY - position.ez();
			// The four corner cases fire only when the point is beyond the inner box on both axes.
			// Offsets are measured from the nearest inner corner as positive numbers, so
			// ApplyCornerForce can treat every corner alike. Its negative forces point toward
			// smaller coordinates, and the negations that follow flip each axis that must point
			// the other way.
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
			// Outside the corners the point is past the inner box on at most one axis. With center
			// 250, half inner width 200 and margin 50, a point at 20 gives dx 230 and a force of
			// (230 - 200) / 50 = 0.6. After a nonzero first-axis force the method returns at once,
			// so the second component is not written in that case.
			if (dx > 0.0)
			{
				if (dx > halfInnerWidth)
				{
					result.ey((dx - halfInnerWidth) / margin);
					return result;
				}
				result.ey(0.0);
			}
			else
			{
				if (-dx > halfInnerWidth)
				{
					// Here dx is negative, so dx + halfInnerWidth is negative too and the force
					// points toward smaller coordinates.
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
					return result;
				}
				result.e0(0.0);
			}
			else
			{
				if (-dy > halfInnerHeight)
				{
					result.e0((dy + halfInnerHeight) / margin);
					return result;
				}
				result.e0(0.0);
			}
			return result;
		}

		private void ApplyCornerForce(double offsetX, double offsetY, eei result)
		{
			double forceX = 0.0;
			double forceY = 0.0;
			// Rounding radius of the corner; with the defaults it is 50 × 0.5 = 25.
			double radius = margin * cornerFactor;
			// When one offset exceeds the other by at least the radius, the point counts as beside
			// the corner and is pushed on that axis alone. For example, offsets 40 and 10 with
			// radius 25 give 40 - 25 = 15 ≥ 10, so forceX = -40 / 50 = -0.8 and forceY stays 0.
			if (offsetX - radius >= offsetY)
			{
				forceX = -offsetX / margin;
			}
			else if (offsetY - radius >= offsetX)
			{
				forceY = -offsetY / margin;
			}
			else if (offsetX < radius && offsetY < radius && vU.x(offsetX * offsetX + offsetY * offsetY, 'ɑ', 590) <= radius)
			{
				forceX = -offsetX / margin;
				forceY = -offsetY / margin;
			}
			else
			{
				// Remaining points get a blended force. Both components are measured from one
				// common value, diagonal, which comes from the offsets' mean and the vU.x result,
				// and are scaled by (diagonal + radius) / (margin × radius).
				double distance = vU.x(radius * radius - (offsetX - offsetY) * (offsetX - offsetY) / 2.0, 'ǭ', 498);
				double diagonal = (offsetX + offsetY) / 2.0 - distance * 0.7071067811865476;
				double scale = (diagonal + radius) / (margin * radius);
				forceX = (diagonal - offsetX) * scale;
				forceY = (diagonal - offsetY) * scale;
			}
			// Both components are written on every path, including the zero ones.
			result.ey(forceX);
			result.e0(forceY);
		}

		public void dg(eeR context, eeC layout)
		{
			// Offset from the point given by layout.dk() and layout.dl() to this frame's center.
			// Adding it to every node moves that point onto the center and keeps the nodes'
			// relative positions.
			double shiftX = centerX - layout.dk();
			double shiftY = centerY - layout.dl();
			WB cursor = layout.@do().VD();
			while (cursor.Q)
			{
				eeC.RFp nodeLayout = layout.aO(cursor.f);
				nodeLayout.g(nodeLayout.h1() + shiftX);
				nodeLayout.f(nodeLayout.h2() + shiftY);
				cursor.L();
			}
		}

		/// <summary>
		/// Returns either the element type of type or typeof(DH), chosen by a check on key, salt
		/// and counter; the state steps come from entries of shared tables.
		/// </summary>
		internal static Type T<T0>(T0 type, char key, short salt) where T0 : Type
		{
			MemberInfo result = null;
			int counter = 0;
			char[] fallbackTable = yJ.Rdp.yy;
			char[] startTable = JG.yO;
			int[] resolvedTable = Bv.V;
			byte[] stepTable = WC.Nj.I;
			int state = startTable[175] - 10675;
			while (true)
			{
				switch (state)
				{
					case 0:
						state = ((((key ^ salt) - 86) ^ counter) == 0) ? 10 : 11;
						break;
					case 1:
					case 2:
						state = 0;
						break;
					case 3:
					case 9:
						counter++;
						state = ((key * key + key) % 2 == 0) ? 4 : stepTable[351] - 21;
						break;
					case 4:
					case 5:
					case 6:
						return (Type)result;
					case 7:
						counter = 0;
						state = startTable[175] - 10675;
						break;
					case 10:
						result = type.GetElementType();
						state = 3;
						break;
					case 11:
						result = typeof(DH);
						state = resolvedTable[410] - 37193;
						break;
					default:
						state = fallbackTable[43] - 38290;
						break;
				}
			}
		}
	}
}
