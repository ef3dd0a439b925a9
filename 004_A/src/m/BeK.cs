/*
 * Wraps a layout shape that is built from an original shape and a modification matrix, and exposes
 * the shape's coordinates, sides and moves through small virtual methods. The constructor gets the
 * working shape from the original's h with the matrix's G(), and d() later passes the original and
 * the matrix to the working shape's f. Directional moves work in three steps. A BeF.Wcs value
 * picks a side, Jv measures from that side to a target, and G(double, double) shifts the shape by
 * the resulting vector. The alignment helpers use the sign of the direction's R() to decide which
 * object receives O or h.
 */
using BeF = zaldaNia.jalsaTro.Algorithms.__;
using Ue = zaldaNia.jalsaTro.Algorithms.jalsaTro.layout.Labeling.LabelLayouts._;
using BK = zaldaNia.jalsaTro.Algorithms.Cm;
using Bd = zaldaNia.jalsaTro.Algorithms.Gl;
using zaldaNia.jalsaTro.Algorithms;
namespace M
{
	using System;
    public class BeK
    {
		internal virtual void x(double a, double b, double c, double d)
		{
			shape.G(a, b, c, d);
		}

		internal virtual BK tc(int a)
		{
			return shape.Q(a);
		}

		internal virtual Bd S()
		{
			return shape.I;
		}

		internal virtual double V()
		{
			return shape.C;
		}

		internal virtual double j()
		{
			return shape.l;
		}

		internal virtual double p()
		{
			return shape.M;
		}

		internal virtual double K()
		{
			// Midpoint of e_ and d, the values R() and f() return; e() does the same for M and j.
			return (shape.e_+shape.d)*0.5;
		}

		internal virtual double e()
		{
			return (shape.M+shape.j)*0.5;
		}

		internal virtual double R()
		{
			return shape.e_;
		}

		internal virtual double f()
		{
			return shape.d;
		}

		internal virtual double m()
		{
			return shape.j;
		}

		internal virtual double G()
		{
			return shape.o;
		}

		internal virtual double C()
		{
			return shape.u;
		}

		internal virtual void Y()
		{
			shape.N();
		}

		internal virtual double V(double a)
		{
			// These offsets add to R() and p() and subtract from f() and m(): with R() = 10, V(3)
			// gives 13, and with f() = 10, x(3) gives 7.
			return R()+a;
		}

		internal virtual double W(double a)
		{
			return p()+a;
		}

		internal virtual double x(double a)
		{
			return f()-a;
		}

		internal virtual double m(double a)
		{
			return m()-a;
		}

		/// <summary>
		/// After shape.R runs with the other model's working shape, both models call d(), which
		/// hands each original shape and matrix to its working shape's f.
		/// </summary>
		internal virtual void tr(BeK model)
		{
			shape.R(model.shape);
			d();
			model.d();
		}

		internal virtual void G(double a)
		{
			kW(a);
		}

		/// <summary>
		/// T and kV negate their argument before delegating, so they move against Y and kW along
		/// the second and first coordinate.
		/// </summary>
		internal virtual void T(double a)
		{
			Y(-a);
		}

		internal virtual void Y(double a)
		{
			G(0.0, a);
		}

		internal virtual void R(double a)
		{
			Y(a);
		}

		internal virtual void kV(double a)
		{
			kW(-a);
		}

		internal virtual void kW(double a)
		{
			G(a, 0.0);
		}

		internal virtual void G(double a, double b)
		{
			shape.V(a, b);
		}

		internal virtual Ue.ox N()
		{
			return originalShape;
		}

		internal virtual void d()
		{
			shape.f(originalShape, modificationMatrix);
		}

		/// <summary>
		/// C, d and K move toward the sides chosen by Y, Q and l, and p moves toward j through h;
		/// each keeps a gap of b. The kx, km, kh and kb forms use a gap of 0, and only h exposes
		/// the flag that refuses negative moves.
		/// </summary>
		internal virtual BeF.Wcs C(BK a, double b)
		{
			return Move(BeF.Wcs.Y, a, b, false);
		}

		internal virtual BeF.Wcs d(BK a, double b)
		{
			return Move(BeF.Wcs.Q, a, b, false);
		}

		internal virtual BeF.Wcs K(BK a, double b)
		{
			return Move(BeF.Wcs.l, a, b, false);
		}

		internal virtual BeF.Wcs p(BK a, double b)
		{
			return h(a, b, false);
		}

		internal virtual BeF.Wcs kx(BK a)
		{
			return Move(BeF.Wcs.Y, a, 0.0, false);
		}

		internal virtual BeF.Wcs km(BK a)
		{
			return Move(BeF.Wcs.Q, a, 0.0, false);
		}

		internal virtual BeF.Wcs kh(BK a)
		{
			return Move(BeF.Wcs.l, a, 0.0, false);
		}

		internal virtual BeF.Wcs kb(BK a)
		{
			return h(a, 0.0, false);
		}

		internal virtual BeF.Wcs h(BK a, double b, bool c)
		{
			return Move(BeF.Wcs.j, a, b, c);
		}

		private BeF.Wcs Move(BeF.Wcs a, BK b, double c, bool d)
		{
			// The vector from GetOffset is always passed to G as a translation and then returned,
			// including the BeF.Wcs.I result.
			var wcs = GetOffset(a, b, c, d);
			G(wcs.O(0), wcs.O(1));
			return wcs;
		}

		private BeF.Wcs GetOffset(BeF.Wcs a, BK b, double c, bool d)
		{
		    // Subtracting c leaves that much space: with Jv = 12 and c = 2 the shape moves 10
		    // along a. With d set, a negative value returns BeF.Wcs.I instead of a.tI of that
		    // value.
		    var v = Jv(a, b)-c;
			if (d)
			{
			    if (v < 0)
			    {
			        return BeF.Wcs.I;
			    }
			}

		    return a.tI(v);
		}

		internal virtual double Jv(BeF.Wcs a, BK b)
		{
			double c;
			// The sign of a.R() sets the operand order of E: for a negative direction the target
			// measures against this side, otherwise this side measures against the target.
			if (a.R() < 0)
			{
				c = b.E(tc(a));
			}
			else
			{
				c = tc(a).E(b);
			}

			return c;
		}

		internal virtual double Jv(int a, BK b)
		{
			return Jv(BeF.Wcs.G(a), b);
		}

		internal virtual BK tc(BeF.Wcs a)
		{
		    // j, Q and Y map to indices 0, 1 and 2 of the working shape; every other value, l
		    // included, maps to 3.
		    if (BeF.Wcs.j.Equals(a))
		    {
			    return tc(0);
			}

		    if (BeF.Wcs.Q.Equals(a))
		    {
			    return tc(1);
			}

		    if (BeF.Wcs.Y.Equals(a))
		    {
			    return tc(2);
			}

		    return tc(3);
		}

		internal virtual BK kG(BK a)
		{
			return ApplySide(BeF.Wcs.Q, a);
		}

		internal virtual BK kT(BK a)
		{
			return ApplySide(BeF.Wcs.Y, a);
		}

		internal virtual BK kY(BK a)
		{
			return ApplySide(BeF.Wcs.l, a);
		}

		internal virtual BK kR(BK a)
		{
			return ApplySide(BeF.Wcs.j, a);
		}

		private BK ApplySide(BeF.Wcs a, BK b)
		{
		    // Changes and returns the argument b, with this shape's side k as the operand;
		    // ApplyToSide does the reverse and changes k itself.
		    var k = tc(a);
			if (a.R() < 0)
			{
			    b.O(k);
			}
			else
			{
				b.h(k);
			}
			return b;
		}

		internal virtual void PV(BK a)
		{
			ApplyToSide(BeF.Wcs.Q, a);
		}

		internal virtual void PW(BK a)
		{
			ApplyToSide(BeF.Wcs.Y, a);
		}

		internal virtual void Px(BK a)
		{
			ApplyToSide(BeF.Wcs.l, a);
		}

		internal virtual void Pm(BK a)
		{
			ApplyToSide(BeF.Wcs.j, a);
		}

		private void ApplyToSide(BeF.Wcs a, BK b)
		{
		    var k = tc(a);
			if (a.R() < 0)
			{
				k.O(b);
			}
			else
			{
				k.h(b);
			}
		}

		internal virtual void tr(rI a)
		{
		    for (var b = ((rW)a).g(); b.R;)
			{
				var model = (BeK)b.o();
				this.tr(model);
			}
		}

		internal virtual Bd Z()
		{
			return shape.a;
		}

		internal virtual void S(double a, double b)
		{
			// Shifts by the difference to the target, so that G() and C() end equal to a and b:
			// with G() = 3 and a = 10 the first shift is 7.
			G(a-G(), b-C());
		}

		internal virtual void Ph(BK a)
		{
			// Ph applies a to the Q and l sides, and Pb applies it to the Y and j sides.
			PV(a);
			Px(a);
		}

		internal virtual void Pb(BK a)
		{
			PW(a);
			Pm(a);
		}

		internal virtual double tS()
		{
			// Difference of M and j; tV gives the difference of e_ and d.
			return p()-m();
		}

		internal virtual BeF.WcM tt()
		{
			return modificationMatrix;
		}

		internal virtual double tV()
		{
			return R()-f();
		}

		protected BeK()
		{
		}

		internal BeK(BeF.WcM a, Ue.ox b)
		{
			// The working shape comes from b.h(a.G()), while b itself is stored as originalShape
			// for N() and for the rebuild in d().
			if (b == null)
			{
				throw new ArgumentNullException("originalShape was null");
			}
			if (a == null)
			{
				throw new ArgumentNullException("modificationMatrix was null");
			}
			originalShape = b;

		    modificationMatrix = a;
			shape = b.h(a.G());
		}

		internal virtual void N(double a, double b)
		{
			shape.W(a, b);
		}
		internal virtual void U(double x, double y, double w, double h)
		{
			shape.h(x, y, w, h);
		}
		private Ue.ox shape;
		private BeF.WcM modificationMatrix;
		private Ue.ox originalShape;
	}
}
