/*
 * Fits the layout inside an ellipse with center (centerX, centerY) and radii (radiusX, radiusY).
 * RJ collects the nodes whose h9 is exactly 1 and passes them to an FF built on the graph: bM runs
 * before W, and h runs afterwards. W rates all four corners of every node's box with o and folds
 * the ratings into one scale with U. If the scale ends below 1, every node moves toward the center
 * by that factor.
 */
namespace E
{
	using System;
	sealed class Ajd : AAj
	{
		private double centerX;
		private double centerY;
		private double radiusX;
		private double radiusY;
		public Ajd(double a, double b, double c, double d)
		{
			this.centerX = a;
			this.centerY = b;
			this.radiusX = c;
			this.radiusY = d;
		}
		public void RJ(AAh context, AAF data)
		{
			hY graph = data.@do();
			FF fixer = new FF(graph);
			YM fixedNodes = new YM();
			Yu nodes = graph.SK();
			while (nodes.r)
			{
				YG node = nodes.y;
				if (data.pY(node).h9() == 1.0)
				{
					fixedNodes.Add(node);
				}
				nodes.v();
			}
			// bM must run before W and h after it, so the two calls bracket the position changes.
			fixer.bM(fixedNodes);
			this.W(context, data);
			fixer.h();
		}
		private void W(AAh context, AAF data)
		{
			// Starts at 1.0, which means no shrinking. The node loop stops as soon as the folded
			// value is 0.
			double scale = 1.0;
			hY graph = data.@do();
			Yu nodes = graph.SK();
			while (nodes.r)
			{
				AAI info = data.pH(nodes.y);
				// Width h5 and height h4 are halved, so the four offsets below reach the box
				// corners around (h1, h2).
				double halfWidth = info.h5() * 0.5;
				double x = info.h1();
				double halfHeight = info.h4() * 0.5;
				double y = info.h2();
				scale = U(scale, o(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, halfWidth, halfHeight), '͆', '̀');
				scale = U(scale, o(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, -halfWidth, halfHeight), 'ũ', 'į');
				scale = U(scale, o(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, halfWidth, -halfHeight), '\u0001', 'G');
				scale = U(scale, o(this.centerX, this.centerY, this.radiusX, this.radiusY, x, y, -halfWidth, -halfHeight), 'ϟ', 'Ι');
				if (scale == 0.0)
				{
					break;
				}
				nodes.v();
			}
			// Example: scale 0.5 with centerX 0 turns x = 100 into 50. Every node is moved,
			// including those whose h9 is 1.
			if (scale < 1.0)
			{
				Yu all = graph.SK();
				while (all.r)
				{
					AAF.SAl info = data.pY(all.y);
					double x = info.h1();
					double y = info.h2();
					double newX = this.centerX + (x - this.centerX) * scale;
					double newY = this.centerY + (y - this.centerY) * scale;
					info.g(newX);
					info.f(newY);
					all.v();
				}
			}
		}
		/// <summary>
		/// Rates one box corner in coordinates where the ellipse becomes the unit circle at the
		/// origin. A corner inside or on that circle gives 1.0. Otherwise a hit point is computed
		/// from the node center and the corner. The result is (centerDistance - offsetDistance) /
		/// centerDistance when the corner's distance to that point is below the center's distance
		/// from the origin, and 0 otherwise, so results stay between 0 and 1.
		/// </summary>
		internal static double o(double cx, double cy, double rx, double ry, double x, double y, double dx, double dy)
		{
			double cornerX = x + dx;
			double cornerY = y + dy;
			// Example: center (0, 0), radii (100, 50) and corner (50, 25) give (0.5, 0.5), a
			// squared distance of 0.5. The corner counts as inside and 1.0 is returned.
			double cornerU = (cornerX - cx) / rx;
			double cornerV = (cornerY - cy) / ry;
			double cornerDistanceSquared = cornerU * cornerU + cornerV * cornerV;
			if (cornerDistanceSquared <= 1.0)
			{
				return 1.0;
			}
			double centerU = (x - cx) / rx;
			double centerV = (y - cy) / ry;
			double centerDistance = Bz.V(centerU * centerU + centerV * centerV, 317, 370);
			double deltaU = cornerU - centerU;
			double deltaV = cornerV - centerV;
			// baseU/baseV work out to centerU/centerV and endU/endV to cornerU/cornerV, so the
			// node center serves as base and the corner as end.
			double baseU = cornerU - deltaU;
			double baseV = cornerV - deltaV;
			double endU = deltaU + baseU;
			double endV = deltaV + baseV;
			double radius = 1.0;
			double baseLengthSquared = baseU * baseU + baseV * baseV;
			double cross = deltaU * endV - endU * deltaV;
			double discriminant = radius * radius * baseLengthSquared - cross * cross;
			// A negative discriminant gives 0 without computing a hit point.
			if (discriminant < 0.0)
			{
				return 0.0;
			}
			double root = Bz.V(discriminant, 441, 502);
			double hitU = (cross * baseV + baseU * root) / baseLengthSquared;
			double hitV = (-cross * baseU + baseV * root) / baseLengthSquared;
			double offsetU = hitU - cornerU;
			double offsetV = -1.0 + radius + hitV - cornerV;
			double offsetDistance = Bz.V(offsetU * offsetU + offsetV * offsetV, 301, 354);
			if (offsetDistance < centerDistance)
			{
				return (centerDistance - offsetDistance) / centerDistance;
			}
			return 0.0;
		}
		internal static double U(double left, double right, char keyA, char keyB)
		{
			double result = 0.0;
			int square = 0;
			int counter = 0;
			byte[] table = QI.HR.YQ;
			byte[] keys = nB.Bk.Yx;
			int state = 2;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 6:
					case 10:
						state = square % 2 != 0 ? 2 : keys[3] / 8;
						break;
					case 1:
						state = 2;
						break;
					case 2:
						state = ((keyA ^ keyB) - 70 ^ counter) == 0 ? table[134] : 4;
						break;
					case 3:
						result = Math.Min(left, right);
						state = 11;
						break;
					case 4:
						result = 1.226336686993246;
						state = 11;
						break;
					case 5:
						counter = 0;
						state = 2;
						break;
					case 7:
						state = 11;
						break;
					case 8:
						return result;
					case 11:
						counter++;
						square = keyB * keyB;
						square = keyB + square;
						state = 10;
						break;
					default:
						state = 5;
						break;
				}
			}
		}
	}
}
