/*
 * Moves node centres through radial lens distortions. An instance keeps an ordered list of DxD
 * transforms. Nw reads each node's d and u into a point, runs it through every transform in the
 * order added, and writes it back with graph.j. The static h overloads and R apply a single
 * transform the same way without the list. DxF rescales a point's distance from the centre, and
 * DxO rescales the x and y offsets separately with the same three-zone profile.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	public class ctU : Fd
	{

		/// <summary>
		/// Ordered list of DxD transforms; each one works on the point the previous transform
		/// produced.
		/// </summary>
		private HQ transforms;

		public ctU()
		{
			this.transforms = new Xc();
		}

		/// <summary>
		/// Adds a circular DxF, whose aspect is 1; calls to j and Y are applied by Nw in the order
		/// they were made.
		/// </summary>
		public virtual void j(cF center, double innerRadius, double outerRadius, double factor)
		{
			this.transforms.Add(new ctU.DxF(center, innerRadius, outerRadius, factor));
		}

		/// <summary>
		/// Adds a DxO; its arguments go to the constructor in the same order.
		/// </summary>
		public virtual void Y(cF center, double innerRadius, double outerRadius, double aspect, double factor)
		{
			this.transforms.Add(new ctU.DxO(center, innerRadius, outerRadius, aspect, factor));
		}

		/// <summary>
		/// Always true, so any Xa is accepted.
		/// </summary>
		public virtual bool NM(Xa graph)
		{
			return true;
		}

		/// <summary>
		/// One point object is reused for every node; its J and A are reset from graph.d and
		/// graph.u before the transforms run.
		/// </summary>
		public virtual void Nw(Xa graph)
		{
			XF.OQ point = new XF.OQ();
			HN nodes = graph.Hg();
			while (nodes.j)
			{
				Hg node = nodes.W;
				point.J = graph.d(node);
				point.A = graph.u(node);
				for (int i = 0; i < this.transforms.j; i++)
				{
					ctU.DxD transform = (ctU.DxD) this.transforms.V(i);
					transform.Eo(point);
				}
				graph.j(node, point.J, point.A);
				nodes.G();
			}
		}

    	/// <summary>
    	/// Applies one DxF to every node at once, without touching an instance list.
    	/// </summary>
    	public static void h(Xa graph, double x, double y, double innerRadius, double outerRadius, double factor)
		{
			R(graph, new ctU.DxF(new cF(x, y), innerRadius, outerRadius, factor));
		}

		/// <summary>
		/// This overload takes aspect before factor and builds a DxO, not a DxF.
		/// </summary>
		public static void h(Xa graph, double x, double y, double innerRadius, double outerRadius, double aspect, double factor)
		{
			R(graph, new ctU.DxO(new cF(x, y), innerRadius, outerRadius, aspect, factor));
		}

		/// <summary>
		/// Same loop as Nw, but with a single given transform.
		/// </summary>
		public static void R(Xa graph, ctU.DxD transform)
		{
			XF.OQ point = new XF.OQ();
			HN nodes = graph.Hg();
			while (nodes.j)
			{
				Hg node = nodes.W;
				point.J = graph.d(node);
				point.A = graph.u(node);
				transform.Eo(point);
				graph.j(node, point.J, point.A);
				nodes.G();
			}
		}
		/// <summary>
		/// Radial lens: distances inside innerRadius are multiplied by factor, distances beyond
		/// outerRadius are shifted by a constant, and a quadratic joins the two so that value and
		/// slope match at both radii. Example with inner 10, outer 30 and factor 2: curvature is
		/// 0.025 and offset is 50, so distances 5, 20 and 40 map to 10, 37.5 and 60.
		/// </summary>
		private sealed class DxF : ctU.DxD
		{
			private cF center;

			private double innerRadius;

			private double outerRadius;

			private double factor;

			private double curvature;

			private double offset;

			private double aspect;

			public DxF(cF center, double innerRadius, double outerRadius, double factor) : this(center, innerRadius, outerRadius, 1.0, factor)
			{
			}

			public DxF(cF center, double innerRadius, double outerRadius, double aspect, double factor)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.factor = factor;
				this.aspect = aspect;
				// Chosen so the middle zone's slope falls from factor at innerRadius to 1 at
				// outerRadius; equal radii make the denominator zero, which yields infinity or NaN
				// in double arithmetic.
				this.curvature = (factor - 1.0) / (2.0 * (outerRadius - innerRadius));
				// Value of the middle zone at outerRadius, so the outer zone continues it without
				// a jump.
				this.offset = factor * outerRadius - this.curvature * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void Eo(XF.OQ point)
			{
				double dx = point.J - this.center.ay;
				// Dividing y by aspect before measuring, and multiplying by aspect afterwards,
				// turns the circular lens into an ellipse along y.
				double dy = (point.A - this.center.az) / this.aspect;
				double distance = Hg.FH.Fs.S(dx * dx + dy * dy, 'f', '\u0019');
				// A point at the centre stays put, which also avoids dividing by a zero distance
				// below.
				if (distance == 0.0)
				{
					return;
				}
				double scaled;
				if (distance < this.innerRadius)
				{
					scaled = distance * this.factor;
				}
				else
				{
					if (distance < this.outerRadius)
					{
						scaled = distance * this.factor - (distance - this.innerRadius) * (distance - this.innerRadius) * this.curvature;
					}
					else
					{
						scaled = this.offset + distance - this.outerRadius;
					}
				}
				// Both offsets are multiplied by scaled over distance, so the direction from the
				// centre is kept and only the distance changes.
				point.J = this.center.ay + dx * scaled / distance;
				point.A = this.center.az + this.aspect * dy * scaled / distance;
			}
		}

		/// <summary>
		/// Applies the three-zone profile to the x and y offsets one at a time, so the lens acts
		/// along each axis rather than along the radius. The sign of each offset sets the direction
		/// of the result.
		/// </summary>
		private sealed class DxO : ctU.DxD
		{
			private cF center;

			private double aspect;

			private double innerRadius;

			private double outerRadius;

			private double factor;

			private double curvature;

			private double offset;

			public DxO(cF center, double innerRadius, double outerRadius, double aspect, double factor)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.aspect = aspect;
				this.factor = factor;
				this.curvature = (factor - 1.0) / (2.0 * (outerRadius - innerRadius));
				this.offset = factor * outerRadius - this.curvature * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void Eo(XF.OQ point)
			{
				double dx = point.J - this.center.ay;
				double dy = point.A - this.center.az;
				double distance = cyO.DAQ.H(dx, 435, 511);
				// Returns early only when both values are zero; a point with a zero x offset but a
				// nonzero y offset still goes through both axis steps.
				if (distance == 0.0 && dy == 0.0)
				{
					return;
				}
				double scaled;
				XF.OQ xTarget;
				double xOrigin;
				double xShift;
				if (distance < this.innerRadius)
				{
					scaled = distance * this.factor;
				}
				else
				{
					if (distance < this.outerRadius)
					{
						scaled = distance * this.factor - (distance - this.innerRadius) * (distance - this.innerRadius) * this.curvature;
					}
					else
					{
						scaled = this.offset + distance - this.outerRadius;
					}
				}
				xTarget = point;
				xOrigin = this.center.ay;
				// A zero dx takes the else branch, so the x result is centre minus scaled.
				if (dx > 0.0)
				{
					xShift = scaled;
				}
				else
				{
					xShift = -scaled;
				}
				xTarget.J = xOrigin + xShift;
				// The y distance is recomputed independently, scaled by aspect, run through the
				// same three-zone profile and divided by aspect again.
				distance = cyO.DAQ.H(dy, 359, 299) * this.aspect;
				if (distance < this.innerRadius)
				{
					scaled = distance * this.factor;
				}
				else
				{
					if (distance < this.outerRadius)
					{
						scaled = distance * this.factor - (distance - this.innerRadius) * (distance - this.innerRadius) * this.curvature;
					}
					else
					{
						scaled = this.offset + distance - this.outerRadius;
					}
				}
				XF.OQ yTarget = point;
				double yOrigin = this.center.az;
				double yShift;
				if (dy > 0.0)
				{
					yShift = scaled;
				}
				else
				{
					yShift = -scaled;
				}
				// Dividing by aspect undoes the multiplication applied to the y distance above.
				yTarget.A = yOrigin + yShift / this.aspect;
			}
		}

		/// <summary>
		/// Contract for a point transform; Nw and R read J and A back from the same point after Eo
		/// returns, so an implementation reports its result by changing that point.
		/// </summary>
		public interface DxD
		{

			void Eo(XF.OQ point);
		}
	}
}
