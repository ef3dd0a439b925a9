/*
 * Keeps nodes inside a rectangle. The inner area is the box shrunk by margin on every side, and a
 * node outside it is pulled back in proportion to how far it went. ApplyCornerForce gives the
 * corners their own profile. The setters and r keep centerX and centerY in step with the box, so
 * change the box only through them. MP shifts a whole layout so that the point at layout.dk()/dl()
 * lands on the box center.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace i {
	internal sealed class LBk : LNU, LLz {
		private double boxWidth = 0.0;
		private double boxHeight = 0.0;
		private double boxX = 0.0;
		private double boxY = 0.0;
		private double centerX;
		private double centerY;
		private double cornerFactor = 0.5;
		private double margin = 50.0;
		public LBk() {
			centerX = boxX + boxWidth / 2.0;
			centerY = boxY + boxHeight / 2.0;
		}
		public LBk(double x, double y, double width, double height, double distance) {
			centerX = boxX + boxWidth / 2.0;
			centerY = boxY + boxHeight / 2.0;
			r(x, y, width, height);
			margin = distance;
		}
		public void r(double x, double y, double width, double height) {
			boxX = x;
			boxY = y;
			boxWidth = width;
			boxHeight = height;
			centerX = boxX + boxWidth / 2.0;
			centerY = boxY + boxHeight / 2.0;
		}
		public double f()  {
			return margin;
		}
		public void e(double value)  {
			margin = value;
		}
		public double d()  {
			return cornerFactor;
		}
		public void d(double value)  {
			cornerFactor = value;
		}
		public double b()  {
			return boxHeight;
		}
		public void b(double value)  {
			boxHeight = value;
			centerY = boxY + value / 2.0;
		}
		public double c()  {
			return boxWidth;
		}
		public void f(double value)  {
			boxWidth = value;
			centerX = boxX + value / 2.0;
		}
		public double a()  {
			return boxX;
		}
		public void a(double value)  {
			boxX = value;
			centerX = value + boxWidth / 2.0;
		}
		public double e()  {
			return boxY;
		}
		public void c(double value)  {
			boxY = value;
			centerY = value + boxHeight / 2.0;
		}
		public LNB kk(LNO node, LNg context, LNM force) {
			// A box with zero or negative width or height adds no force and leaves force as
			// passed.
			if (boxWidth <= 0.0 || boxHeight <= 0.0) {
				return force;
			}
			LNB position = node.h0();
			// A 400 by 300 box at (0, 0) with margin 50 gives center (200, 150), halfWidth 150 and
			// halfHeight 100.
			double halfWidth = (boxWidth - 2.0 * margin) / 2.0;
			double halfHeight = (boxHeight - 2.0 * margin) / 2.0;
			double dx = centerX - position.ex();
			double dy = centerY - position.ez();
			// Each corner case mirrors its offsets so both are positive past the corner. That lets
			// ApplyCornerForce handle one quadrant only, and components on a mirrored axis are
			// negated afterwards.
			if (-dx > halfWidth && -dy > halfHeight) {
				ApplyCornerForce(position.ex() - (centerX + halfWidth), position.ez() - (centerY + halfHeight), force);
				return force;
			}
			if (dx > halfWidth && -dy > halfHeight) {
				ApplyCornerForce(-position.ex() + (centerX - halfWidth), position.ez() - (centerY + halfHeight), force);
				force.ey(-force.ex());
				return force;
			}
			if (dx > halfWidth && dy > halfHeight) {
				ApplyCornerForce(-position.ex() + (centerX - halfWidth), -position.ez() + (centerY - halfHeight), force);
				force.ey(-force.ex());
				force.e0(-force.ez());
				return force;
			}
			if (-dx > halfWidth && dy > halfHeight) {
				ApplyCornerForce(position.ex() - (centerX + halfWidth), -position.ez() + (centerY - halfHeight), force);
				force.e0(-force.ez());
				return force;
			}
			// Side regions pull on one axis only. A node at x = 380 in the box above has dx =
			// -180, so the x force is (-180 + 150) / 50 = -0.6, toward the center.
			if (dx > 0.0) {
				if (dx > halfWidth) {
					force.ey((dx - halfWidth) / margin);
					return force;
				}
			} else if (-dx > halfWidth) {
				force.ey((dx + halfWidth) / margin);
				return force;
			}
			force.ey(0.0);
			if (dy > 0.0) {
				if (dy > halfHeight) {
					force.e0((dy - halfHeight) / margin);
					return force;
				}
				force.e0(0.0);
				return force;
			}
			if (-dy > halfHeight) {
				force.e0((dy + halfHeight) / margin);
				return force;
			}
			force.e0(0.0);
			return force;
		}
		/// <summary>
		/// Both offsets are positive distances past the inner corner, and radius = margin *
		/// cornerFactor, which is 25 by default. When one offset exceeds the other by at least
		/// radius, only that axis pulls: (40, 10) gives forceX = -0.8 and forceY = 0.
		/// </summary>
		private void ApplyCornerForce(double offsetX, double offsetY, LNM force) {
			double forceX = 0.0;
			double forceY = 0.0;
			double radius = margin * cornerFactor;
			if (offsetX - radius >= offsetY) {
				forceX = -offsetX / margin;
			} else if (offsetY - radius >= offsetX) {
				forceY = -offsetY / margin;
			} else if (offsetX < radius && offsetY < radius && eT.i(offsetX * offsetX + offsetY * offsetY, '̭', 880) <= radius) {
				forceX = -offsetX / margin;
				forceY = -offsetY / margin;
			} else {
				// In the remaining band, each axis pulls toward a shared diagonal value built from
				// the offsets' mean and their difference, scaled by factor.
				double chord = eT.i(radius * radius - (offsetX - offsetY) * (offsetX - offsetY) / 2.0, '\n', 87);
				double diagonal = (offsetX + offsetY) / 2.0 - chord * 0.7071067811865476;
				double factor = (diagonal + radius) / (margin * radius);
				forceX = (diagonal - offsetX) * factor;
				forceY = (diagonal - offsetY) * factor;
			}
			force.ey(forceX);
			force.e0(forceY);
		}
		public void MP(LNg context, LNL layout) {
			// Every node moves by the same offset, so relative positions are kept.
			double offsetX = centerX - layout.dk();
			double offsetY = centerY - layout.dl();
			NM nodes = layout.@do().xm();
			while (nodes.D) {
				LNL.Ykr nodeLayout = layout.YF(nodes.O);
				nodeLayout.g(nodeLayout.h1() + offsetX);
				nodeLayout.f(nodeLayout.h2() + offsetY);
				nodes.Ph();
			}
		}
		internal static bool y<T0, T1>(T1 text, T0 prefix, short token, char tokenMask) where T0 : class where T1 : class {
			bool result = false;
			int attempt = 0;
			char[] first = Iw.pQ.Nb;
			char[] second = jT.YHt.NO;
			byte[] third = LwP.jD;
			int state = 0;
			while (true) {
				switch (state) {
					case 0:
					case 10:
						state = ((((token ^ tokenMask) - 68) ^ attempt) == 0) ? 2 : 1;
						break;
					case 1:
						result = false;
						state = second[227] - 33101;
						break;
					case 2:
						result = ((string)(object)text).StartsWith((string)(object)prefix);
						state = 7;
						break;
					case 3:
						attempt = 0;
						state = 0;
						break;
					case 4:
						state = 0;
						break;
					case 5:
						return result;
					case 7:
					case 8:
						attempt++;
						state = third[81] - 104;
						break;
					case 9:
						state = second[227] - 33101;
						break;
					default:
						state = first[49] - 36223;
						break;
				}
			}
		}
	}
}
