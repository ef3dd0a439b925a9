/*
 * Distorts node positions with fisheye magnification around chosen centers. An instance keeps an
 * ordered list of transforms added through aS (radial) and K (per axis). lSw reads each node's
 * coordinates into one reused point, applies every transform in insertion order so each sees the
 * previous result, and writes the point back with lC. The static b, a and Xi apply a single
 * transform to every node.
 */
namespace A
{
	public class lbX : lj
	{
		private sealed class FisheyeTransform : aCT
		{
			private q center;
			private double innerRadius;
			private double outerRadius;
			private double magnification;
			private double curvature;
			private double outerOffset;
			private double verticalScale;

			/// <summary>
			/// Passes a verticalScale of 1, so the magnified region is a circle.
			/// </summary>
			public FisheyeTransform(q center, double innerRadius, double outerRadius, double magnification) : this(center, innerRadius, outerRadius, 1d, magnification)
			{
			}

			public FisheyeTransform(q center, double innerRadius, double outerRadius, double verticalScale, double magnification)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.magnification = magnification;
				this.verticalScale = verticalScale;
				// Inside innerRadius a distance d becomes d*magnification. Between the radii a
				// quadratic term bends it down, and beyond outerRadius it grows with slope 1 from
				// outerOffset, so the pieces meet with matching slope. Example: radii 10 and 30
				// with magnification 3 give curvature 0.05 and outerOffset 70, so d = 5, 20, 30,
				// 40 map to 15, 55, 70, 80.
				this.curvature = (magnification - 1d) / (2d * (outerRadius - innerRadius));
				this.outerOffset = magnification * outerRadius - this.curvature * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void lwP(TD.lPN point)
			{
				double dx = point.S - this.center.bk;
				// Dividing dy by verticalScale, and multiplying it back below, stretches the
				// region along y. With verticalScale 2, a node 20 above the center counts as 10
				// away.
				double dy = (point.afv - this.center.bn) / this.verticalScale;
				double distance = laX.j(dx * dx + dy * dy, 193, 210);
				// A node on the center stays put, which also avoids dividing by zero below.
				if (distance == 0d)
				{
					return;
				}

				double scaled;
				if (distance < innerRadius)
				{
					scaled = distance * this.magnification;
				}
				else if (distance < this.outerRadius)
				{
					scaled = distance * this.magnification - (distance - innerRadius) * (distance - innerRadius) * this.curvature;
				}
				else
				{
					scaled = this.outerOffset + distance - this.outerRadius;
				}

				// The node moves along its ray from the center, measured in the stretched space,
				// so that its distance becomes scaled.
				point.S = this.center.bk + dx * scaled / distance;
				point.afv = this.center.bn + this.verticalScale * dy * scaled / distance;
			}
		}

		private sealed class OrthogonalFisheyeTransform : aCT
		{
			private q center;
			private double verticalScale;
			private double innerRadius;
			private double outerRadius;
			private double magnification;
			private double curvature;
			private double outerOffset;

			public OrthogonalFisheyeTransform(q center, double innerRadius, double outerRadius, double verticalScale, double magnification)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.verticalScale = verticalScale;
				this.magnification = magnification;
				this.curvature = (magnification - 1d) / (2d * (outerRadius - innerRadius));
				this.outerOffset = magnification * outerRadius - this.curvature * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void lwP(TD.lPN point)
			{
				double dx = point.S - this.center.bk;
				double dy = point.afv - this.center.bn;
				// Each axis goes through the same piecewise curve on its own, so nodes sharing an
				// x keep sharing it. The sign of dx or dy puts the node back on its side of the
				// center.
				double distance = lD.lDX.lDC.Q(dx, 193, 197);
				if (distance == 0d && dy == 0d)
				{
					return;
				}

				double scaled = Scale(distance);
				point.S = this.center.bk + (dx > 0d ? scaled : -scaled);

				// The y distance is multiplied by verticalScale and the result is divided back, so
				// along y the radii shrink by that factor. With verticalScale 2 and innerRadius
				// 10, a y distance of 5 already reaches the inner radius.
				distance = lD.lDX.lDC.Q(dy, 194, 198) * verticalScale;
				scaled = Scale(distance) / verticalScale;
				point.afv = this.center.bn + (dy > 0d ? scaled : -scaled);
			}

			private double Scale(double distance)
			{
				if (distance < this.innerRadius)
				{
					return distance * this.magnification;
				}
				if (distance < this.outerRadius)
				{
					return distance * this.magnification - (distance - this.innerRadius) * (distance - this.innerRadius) * this.curvature;
				}
				return this.outerOffset + distance - this.outerRadius;
			}
		}

		public interface aCT
		{
			void lwP(TD.lPN point);
		}

		private lP transforms;

		public lbX()
		{
			this.transforms = new lw();
		}

		public virtual void aS(q center, double innerRadius, double outerRadius, double magnification)
		{
			this.transforms.Add(new FisheyeTransform(center, innerRadius, outerRadius, magnification));
		}

		public virtual void K(q center, double innerRadius, double outerRadius, double verticalScale, double magnification)
		{
			this.transforms.Add(new OrthogonalFisheyeTransform(center, innerRadius, outerRadius, verticalScale, magnification));
		}

		public virtual bool lSP(lm graph)
		{
			return true;
		}

		public virtual void lSw(lm graph)
		{
			TD.lPN point = new TD.lPN();
			for (lh nodes = graph.mm(); ((r)nodes).y; nodes.jC())
			{
				point.S = graph.lSZ(nodes.y);
				point.afv = graph.llS(nodes.y);
				for (int i = 0; i < this.transforms.C; i++)
				{
					aCT transform = (aCT) this.transforms.Zw(i);
					transform.lwP(point);
				}
				graph.lC(nodes.y, point.S, point.afv);
			}
		}

		public static void b(lm graph, double centerX, double centerY, double innerRadius, double outerRadius, double magnification)
		{
			Xi(graph, new FisheyeTransform(new q(centerX, centerY), innerRadius, outerRadius, magnification));
		}

		public static void a(lm graph, double centerX, double centerY, double innerRadius, double outerRadius, double verticalScale, double magnification)
		{
			Xi(graph, new OrthogonalFisheyeTransform(new q(centerX, centerY), innerRadius, outerRadius, verticalScale, magnification));
		}

		public static void Xi(lm graph, aCT transform)
		{
			TD.lPN point = new TD.lPN();
			lh nodes = graph.mm();
			while (true)
			{
				if (!((r)nodes).y)
				{
					break;
				}
				point.S = graph.lSZ(nodes.y);
				point.afv = graph.llS(nodes.y);
				transform.lwP(point);
				graph.lC(nodes.y, point.S, point.afv);
				nodes.jC();
			}
		}
	}
} // namespace A
