/*
 * Builds a node's drawing with its children joined through a common bus line. H shifts each
 * child's shape against a running contour, moves the node's own shape by half of (contour end +
 * busOffset) minus c.k(d), and draws each child's connection through busY before adding it to the
 * result. pV assigns 0 to every child, and q and Oy both supply a new nee comparer.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Util;
namespace l
{
	public class nUl : nUO
	{
		/// <summary>
		/// Both default to 30. busDistance sets the gap between result and minTop in the second
		/// argument of result.E, and busOffset is the spacing term in each child's shift.
		/// </summary>
		private double busDistance = 30.0;

		private double busOffset = 30.0;

		public virtual double E
		{
			get
			{
				return this.busDistance;
			}
			set
			{
				this.busDistance = value;
			}
		}

		public virtual double w
		{
			get
			{
				return this.busOffset;
			}
			set
			{
				this.busOffset = value;
			}
		}

		public virtual void pV(DH a, pp b)
		{
			Dp dp = a.b;
			while (dp != null)
			{
				DH dH = dp.A;
				b.g(dH, 0);
				dp = dp.Q;
			}
		}

		/// <summary>
		/// Oy calls q, so overriding q changes both.
		/// </summary>
		public virtual IComparer q()
		{
			return new nee();
		}

		public virtual VM.Adg H(DD a, DD b, pn c, DH d, VC e)
		{
			VM.Adg result = (VM.Adg)a.l(d);
			// When d.H is 0, the shape from a is returned unchanged.
			if (d.H == 0)
			{
				return result;
			}
			nM baseline = new nM(0.0);
			nM contour = new nM(0.0);
			double offset = this.busOffset;
			double minTop = double.MaxValue;
			// Each child is first moved in the second coordinate by shape.r(2).C(baseline). It is
			// then moved in the first coordinate by the negative of (the value nUj.N picks from
			// distance and extent, less offset). contour then takes in shape.r(1) and a new
			// segment at shape.h_, so the next child is measured against both.
			for (Dp edge = d.b; edge != null; edge = edge.Q)
			{
				DH child = edge.A;
				c.y(edge, new nH());
				VM.Adg shape = (VM.Adg)b.l(child);
				double shiftDown = shape.r(2).C(baseline);
				shape.E(0.0, shiftDown);
				double distance = contour.C(shape.r(3));
				double extent = shape.h_ - contour.U;
				shape.E(-(nUj.N(distance, extent, 'ģ', 'ņ') - offset), 0.0);
				contour.Q(shape.r(1));
				contour.Q(new nM(double.MinValue, 20.0, shape.h_));
				minTop = nUj.N(minTop, shape.a, 'ȧ', 'ɂ');
			}
			// Example: contour.U = 170 and offset 30 give center 100. With minTop 200, height 40
			// and busDistance 30, result moves by 130 in the second coordinate and busY is 185.
			double right = contour.U;
			double center = (right + offset) * 0.5;
			double nodeCenter = c.k(d);
			double height = result.H;
			result.E(center - nodeCenter, minTop - height - this.busDistance);
			double busY = minTop - this.busDistance * 0.5;
			// Each child shape gets two m/v pairs at busY, one at its own h_ and one at the edge's
			// bc from c.nr. It then gets J with c.nQ(edge) and is added to result through m.
			for (Dp edge = d.b; edge != null; edge = edge.Q)
			{
				DH child = edge.A;
				VM.Adg shape = (VM.Adg)b.l(child);
				shape.m(shape.h_, shape.T, shape.h_, busY);
				shape.v(shape.h_, busY);
				shape.m(shape.h_, shape.T, c.nr(edge).bc, busY);
				shape.v(c.nr(edge).bc, busY);
				shape.J(c.nQ(edge));
				result.m(shape);
			}
			// Extra v points and G are added only when d.w > 0 and e is 1, 2 or 3; w here is the
			// busOffset property.
			if (d.w > 0)
			{
				switch ((sbyte)e)
				{
				case 3:
					result.v(result.h_, result.a - w);
					result.v(result.n, result.T);
					result.G();
					break;
				case 2:
					result.v(result.h_, result.a - w);
					result.v(result.n - w, result.T);
					result.v(result.h_, result.H);
					result.G();
					break;
				case 1:
					result.v(result.h_, result.a - w);
					result.v(result.q, result.T);
					result.G();
					break;
				}
			}
			return result;
		}

		public virtual Ve ng(VM a, pn b, DH c)
		{
			return null;
		}

		public virtual IComparer Oy()
		{
			return q();
		}

		internal static void m<T0, T1>(T0 a, T1 b, int c, int d) where T0 : System.IO.TextWriter
		{
			int counter = 0;
			int seed = 0;
			int sum = 0;
			byte[] z = nni.AYc.Z;
			char[] nj = Dg.nj;
			int[] rn = nCK.rn;
			byte[] rV = neH.AmU.rV;
			int[] rE = nHi.rE;
			int state = 7;
			while (true)
			{
				switch (state)
				{
				case 0:
				case 1:
				case 2:
					if (state == 0)
					{
						a.WriteLine(b);
					}
					if (state != 2)
					{
						counter++;
						seed = 1854;
						sum = seed * seed;
					}
					state = rV[162] - 167;
					break;
				case 3:
					return;
				case 4:
				case 5:
					sum = seed + sum;
					state = (sum % 2 != 0) ? (rE[206] - 42357) : 3;
					break;
				case 6:
					state = ((((c ^ d) - 55) ^ counter) == 0) ? 0 : (nj[61] - 43064);
					break;
				case 8:
				case 9:
					state = rn[69] - 45690;
					break;
				default:
					counter = 0;
					state = z[195] / 9;
					break;
				}
			}
		}
	}
}
