/*
 * Wraps a core HHW calculator and reshapes the vector it returns with two response curves. HH
 * first asks the time curve whether the time read from HBX.h() is cut off, and checks whether
 * factor is 0; in either case it returns the passed vector j without calling the core. Otherwise
 * the core's result gets a new length: the model curve, evaluated on its old length mapped onto
 * start..end, times factor. It is then scaled by the time curve at that time. The curves keep no
 * state, so one shared instance serves every calculator.
 */
using System;
namespace E
{
	internal sealed class HHN : HHW
	{
		public static readonly HHN.pFm F = new HHN.LinearModel();
		public static readonly HHN.pFm w = new HHN.LinearNegModel();
		public static readonly HHN.pFm J = new HHN.ConstantModel();
		public static readonly HHN.pFm L = new HHN.QuadModel();
		public static readonly HHN.pFm X = new HHN.QuadNegModel();
		public static readonly HHN.pFm S = new HHN.CubicModel();
		public static readonly HHN.pFm T = new HHN.CubicNegModel();
		public static readonly HHN.pFm y = new HHN.SqrtModel();
		public static readonly HHN.pFm K = new HHN.SqrtNegModel();
		public static readonly HHN.pFm A = new HHN.LinearHalfModel();
		public static readonly HHN.pFm bsf = new HHN.LinearHalfNegModel();
		public static readonly HHN.pFm U = new HHN.LinearThreeQuartersModel();
		public static readonly HHN.pFm P = new HHN.LinearThreeQuartersNegModel();
		public static readonly HHN.pFm C = new HHN.LinearDecHalfModel();
		/// <summary>
		/// Lists each predefined curve once, with the constant curve first.
		/// </summary>
		public static readonly HHN.pFm[] O = new HHN.pFm[] { J, F, w, y, K, L, X, S, T, A, bsf, U, P, C };
		private readonly double end;
		private readonly double start;
		protected HHW coreCalculator;
		protected HHN.pFm model;
		/// <summary>
		/// Defaults to the constant curve, whose vb is always false and whose vc is always 1.
		/// Unless it is replaced, time neither skips the core nor changes the result.
		/// </summary>
		protected HHN.pFm timeModel;
		private readonly double length;
		private double factor = 1.0;
		public HHN(HHW g, HHN.pFm h, double j, double k)
		{
			this.timeModel = HHN.J;
			this.coreCalculator = g;
			this.model = h;
			this.start = j;
			this.end = k;
			this.length = k - j;
			if (this.length == 0.0)
			{
				throw new System.ArgumentException("Length must not be 0");
			}
		}
		public HHN.pFm c()
		{
			return this.timeModel;
		}
		public void a(HHN.pFm g)
		{
			this.timeModel = g;
		}
		public HBT HH(HBk g, HBX h, HBF j)
		{
			if (this.Q(h))
			{
				return j;
			}
			// The core's result is cast to HBF and is then reshaped in place, length first and
			// time second.
			HBF result = (HBF)this.coreCalculator.HH(g, h, j);
			this.a(result);
			this.Y(h, result);
			return result;
		}
		private void Y(HBX g, HBF h)
		{
			h.vv(this.i(g.h()));
		}
		private bool Q(HBX g)
		{
			return this.timeModel.vb(g.h()) || this.factor == 0.0;
		}
		/// <summary>
		/// Sets the vector's length to model(normalized length) × factor and keeps its direction.
		/// Example: start 10, end 20, Linear model, factor 1 and vector (9,12,0) of length 15. The
		/// normalized length is 0.5, the curve gives 0.5, the scale is 0.5/15, and the result is
		/// (0.3,0.4,0) of length 0.5. A zero factor, a zero length or a zero curve value clears the
		/// vector, which also avoids dividing by zero.
		/// </summary>
		internal void a(HBF g)
		{
			if (this.factor == 0.0)
			{
				g.Fk();
				return;
			}
			double currentLength = g.FR();
			if (currentLength == 0.0)
			{
				g.Fk();
				return;
			}
			double weighted = this.a(currentLength);
			if (weighted == 0.0)
			{
				g.Fk();
				return;
			}
			double scale = weighted * this.factor / currentLength;
			g.ey(g.ex() * scale);
			g.e0(g.ez() * scale);
			g.e2(g.e1() * scale);
		}
		/// <summary>
		/// Maps g to (g − start)/length, so start maps to 0 and end to 1; values outside the span
		/// go beyond that range without clamping.
		/// </summary>
		internal double a(double g)
		{
			return this.model.vc((g - this.start) / this.length);
		}
		internal double i(double g)
		{
			return this.timeModel.vc(g);
		}
		internal double G()
		{
			return this.end;
		}
		public HHN.pFm f()
		{
			return this.model;
		}
		public double e()
		{
			return this.factor;
		}
		public void b(double g)
		{
			this.factor = g;
		}
		internal double Q()
		{
			return this.start;
		}
		public HHW d()
		{
			return this.coreCalculator;
		}
		public override string ToString()
		{
			return Iv.i(new object[] { "WeightedCalculator{coreCalculator=", this.coreCalculator, ", factor=", this.factor, ", model=", this.model, ", timeModel=", this.timeModel, "}" }, 190, 146);
		}
		/// <summary>
		/// A response curve: vc evaluates it, vb reports the inputs where it is cut off (vc returns
		/// 0 there), and ak gives a display name.
		/// </summary>
		public interface pFm
		{
			double vc(double p0);
			string ak();
			bool vb(double p0);
		}
		private sealed class LinearModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return g;
			}
			public bool vb(double g)
			{
				return g <= 0.0;
			}
			public string ak()
			{
				return "Linear";
			}
		}
		/// <summary>
		/// Zero up to 0.5, then rises as 2g − 1, e.g. 0.75 → 0.5 and 1 → 1.
		/// </summary>
		private sealed class LinearHalfModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return g * 2.0 - 1.0;
			}
			public bool vb(double g)
			{
				return g <= 0.5;
			}
			public string ak()
			{
				return "Linear 0.5";
			}
		}
		/// <summary>
		/// Falls from 1 at g = 0 to 0 at g = 1 and exceeds 1 below 0, e.g. −3 → 2. Cutting off at 1
		/// keeps the square root's argument positive.
		/// </summary>
		private sealed class SqrtNegModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return Math.Sqrt(1.0 - g);
			}
			public bool vb(double g)
			{
				return g >= 1.0;
			}
			public string ak()
			{
				return "Sqrt Neg";
			}
		}
		private sealed class LinearHalfNegModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return g * -2.0 + 1.0;
			}
			public bool vb(double g)
			{
				return g >= 0.5;
			}
			public string ak()
			{
				return "Linear 0.5 NEG";
			}
		}
		private sealed class QuadNegModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return (1.0 - g) * (1.0 - g);
			}
			public bool vb(double g)
			{
				return g >= 1.0;
			}
			public string ak()
			{
				return "Quad Neg";
			}
		}
		private sealed class LinearThreeQuartersModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return 4.0 * g - 3.0;
			}
			public bool vb(double g)
			{
				return g <= 0.75;
			}
			public string ak()
			{
				return "Linear 0.75";
			}
		}
		private sealed class CubicModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return g * g * g;
			}
			public bool vb(double g)
			{
				return g <= 0.0;
			}
			public string ak()
			{
				return "Cubic";
			}
		}
		private sealed class LinearNegModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return 1.0 - g;
			}
			public bool vb(double g)
			{
				return g >= 1.0;
			}
			public string ak()
			{
				return "Linear Neg";
			}
		}
		/// <summary>
		/// Falls from 1 at g = 0 as 1 − 4g/3 and is cut off at 0.75, where the line reaches 0; e.g.
		/// 0.375 → 0.5.
		/// </summary>
		private sealed class LinearThreeQuartersNegModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return g * -4.0 / 3.0 + 1.0;
			}
			public bool vb(double g)
			{
				return g >= 0.75;
			}
			public string ak()
			{
				return "Linear 0.75 NEG";
			}
		}
		/// <summary>
		/// Falls from 1 at g = 0 to 0 at g = 2, half as steep as LinearNeg; e.g. 1 → 0.5.
		/// </summary>
		private sealed class LinearDecHalfModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return 1.0 - g / 2.0;
			}
			public bool vb(double g)
			{
				return g >= 2.0;
			}
			public string ak()
			{
				return "Linear Dec 0.5";
			}
		}
		private sealed class ConstantModel : HHN.pFm
		{
			public double vc(double g)
			{
				return 1.0;
			}
			public bool vb(double g)
			{
				return false;
			}
			public string ak()
			{
				return "Constant";
			}
		}
		private sealed class QuadModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return g * g;
			}
			public bool vb(double g)
			{
				return g <= 0.0;
			}
			public string ak()
			{
				return "Quad";
			}
		}
		private sealed class CubicNegModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return (1.0 - g) * (1.0 - g) * (1.0 - g);
			}
			public bool vb(double g)
			{
				return g >= 1.0;
			}
			public string ak()
			{
				return "Cubic Neg";
			}
		}
		private sealed class SqrtModel : HHN.pFm
		{
			public double vc(double g)
			{
				if (this.vb(g))
				{
					return 0.0;
				}
				return Math.Sqrt(g);
			}
			public bool vb(double g)
			{
				return g <= 0.0;
			}
			public string ak()
			{
				return "Sqrt";
			}
		}
	}
}
