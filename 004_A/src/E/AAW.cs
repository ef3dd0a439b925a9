/*
 * Rescales the vector produced by a wrapped AAk calculator according to two SmG models. bb first
 * checks the time model and factor, lets coreCalculator fill the vector, sets its magnitude to the
 * distance model's weight times factor, and then multiplies it by the time model's value for
 * context.h(). Each SmG pairs vq, which returns the weight for a normalized input, with vx, which
 * marks the inputs where vq returns 0. start and end fix the normalization (value - start) / (end
 * - start). timeModel is the constant model until a(SmG) replaces it.
 */
using System;
using System.Runtime.CompilerServices;
using YY;

namespace E {

	internal sealed class AAW : AAk {

		public static readonly AAW.SmG E     = new AAW.LinearModel();
		public static readonly AAW.SmG Q     = new AAW.LinearNegModel();
		public static readonly AAW.SmG P     = new AAW.ConstantModel();
		public static readonly AAW.SmG y     = new AAW.QuadModel();
		public static readonly AAW.SmG M     = new AAW.QuadNegModel();
		public static readonly AAW.SmG K     = new AAW.CubicModel();
		public static readonly AAW.SmG W     = new AAW.CubicNegModel();
		public static readonly AAW.SmG A     = new AAW.SqrtModel();
		public static readonly AAW.SmG D     = new AAW.SqrtNegModel();
		public static readonly AAW.SmG R     = new AAW.LinearHalfModel();
		public static readonly AAW.SmG F     = new AAW.LinearHalfNegModel();
		public static readonly AAW.SmG X     = new AAW.LinearThreeQuarterModel();
		public static readonly AAW.SmG N     = new AAW.LinearThreeQuarterNegModel();
		public static readonly AAW.SmG T     = new AAW.LinearDecHalfModel();
		/// <summary>
		/// Fourteen models with the constant model first; the array holds the same instances as the
		/// individual fields.
		/// </summary>
		public static readonly AAW.SmG[] w = new AAW.SmG[]
		{
			AAW.P, AAW.E, AAW.Q, AAW.A, AAW.D, AAW.y, AAW.M, AAW.K, AAW.W, AAW.R, AAW.F, AAW.X, AAW.N, AAW.T
		};



		private sealed class LinearModel : AAW.SmG {
			public LinearModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				// vq is not clamped above: g = 3 yields 3.
				return g;
			}

			public bool vx(double g) {
				return g <= 0.0;
			}

			[SpecialName]
			public string ak() {
				return "Linear";
			}
		}

		private sealed class LinearNegModel : AAW.SmG {
			public LinearNegModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				// Inputs below 0 give weights above 1: g = -1 yields 2.
				return 1.0 - g;
			}

			public bool vx(double g) {
				return g >= 1.0;
			}

			[SpecialName]
			public string ak() {
				return "Linear Neg";
			}
		}

		private sealed class ConstantModel : AAW.SmG {
			public ConstantModel() {
			}

			public double vq(double g) {
				return 1.0;
			}

			public bool vx(double g) {
				return false;
			}

			[SpecialName]
			public string ak() {
				return "Constant";
			}
		}

		private sealed class QuadModel : AAW.SmG {
			public QuadModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				return g * g;
			}

			public bool vx(double g) {
				return g <= 0.0;
			}

			[SpecialName]
			public string ak() {
				return "Quad";
			}
		}

		private sealed class QuadNegModel : AAW.SmG {
			public QuadNegModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				return (1.0 - g) * (1.0 - g);
			}

			public bool vx(double g) {
				return g >= 1.0;
			}

			[SpecialName]
			public string ak() {
				return "Quad Neg";
			}
		}

		private sealed class CubicModel : AAW.SmG {
			public CubicModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				return g * g * g;
			}

			public bool vx(double g) {
				return g <= 0.0;
			}

			[SpecialName]
			public string ak() {
				return "Cubic";
			}
		}

		private sealed class CubicNegModel : AAW.SmG {
			public CubicNegModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				return (1.0 - g) * (1.0 - g) * (1.0 - g);
			}

			public bool vx(double g) {
				return g >= 1.0;
			}

			[SpecialName]
			public string ak() {
				return "Cubic Neg";
			}
		}

		private sealed class SqrtModel : AAW.SmG {
			public SqrtModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				return Bz.V(g, 834, 781);
			}

			public bool vx(double g) {
				return g <= 0.0;
			}

			[SpecialName]
			public string ak() {
				return "Sqrt";
			}
		}

		private sealed class SqrtNegModel : AAW.SmG {
			public SqrtNegModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				return Bz.V(1.0 - g, 847, 768);
			}

			public bool vx(double g) {
				return g >= 1.0;
			}

			[SpecialName]
			public string ak() {
				return "Sqrt Neg";
			}
		}

		private sealed class LinearHalfModel : AAW.SmG {
			public LinearHalfModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				// Zero up to g = 0.5, then rising to 1 at g = 1; g = 0.75 yields 0.5.
				return 2.0 * g - 1.0;
			}

			public bool vx(double g) {
				return g <= 0.5;
			}

			[SpecialName]
			public string ak() {
				return "Linear 0.5";
			}
		}

		private sealed class LinearHalfNegModel : AAW.SmG {
			public LinearHalfNegModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				// Falls from 1 at g = 0 to 0 at g = 0.5; g = 0.25 yields 0.5.
				return -2.0 * g + 1.0;
			}

			public bool vx(double g) {
				return g >= 0.5;
			}

			[SpecialName]
			public string ak() {
				return "Linear 0.5 NEG";
			}
		}

		private sealed class LinearThreeQuarterModel : AAW.SmG {
			public LinearThreeQuarterModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				// g = 0.875 yields 0.5, and g = 1 yields 1.
				return 4.0 * g - 3.0;
			}

			public bool vx(double g) {
				return g <= 0.75;
			}

			[SpecialName]
			public string ak() {
				return "Linear 0.75";
			}
		}

		private sealed class LinearThreeQuarterNegModel : AAW.SmG {
			public LinearThreeQuarterNegModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				// g = 0 yields 1; the formula reaches 0 at g = 0.75, the same point where vx cuts
				// off.
				return -4.0 * g / 3.0 + 1.0;
			}

			public bool vx(double g) {
				return g >= 0.75;
			}

			[SpecialName]
			public string ak() {
				return "Linear 0.75 NEG";
			}
		}

		private sealed class LinearDecHalfModel : AAW.SmG {
			public LinearDecHalfModel() {
			}

			public double vq(double g) {
				if (this.vx(g)) {
					return 0.0;
				}
				// This model stays positive until g = 2, not 1; g = 1 yields 0.5.
				return 1.0 - g / 2.0;
			}

			public bool vx(double g) {
				return g >= 2.0;
			}

			[SpecialName]
			public string ak() {
				return "Linear Dec 0.5";
			}
		}

		public interface SmG {
			double vq(double g);

			[SpecialName]
			string ak();

			bool vx(double g);
		}



		protected AAk coreCalculator;

		protected AAW.SmG model;

		protected AAW.SmG timeModel;

		private readonly double end;

		private readonly double start;

		private readonly double length;

		private double factor = 1.0;


		/// <summary>
		/// length is the divisor in a(double), so equal start and end are rejected; an end below
		/// start is accepted and gives a negative divisor.
		/// </summary>
		public AAW(AAk calculator, AAW.SmG model, double start, double end) {
			this.timeModel = AAW.P;
			this.coreCalculator = calculator;
			this.model = model;
			this.start = start;
			this.end = end;
			this.length = end - start;
			if (this.length == 0.0) {
				throw new ArgumentException("Length must not be 0");
			}
		}
		
		public AAW.SmG c() {
			return this.timeModel;
		}

		public void a(AAW.SmG timeModel) {
			this.timeModel = timeModel;
		}

		/// <summary>
		/// When inactive, the incoming result is returned untouched and coreCalculator is never
		/// called. Otherwise the core's return value is cast to AAM, so the core must return an
		/// AAM; that object, which need not be result, is rescaled and returned.
		/// </summary>
		public AAo bb(AAI item, AAh context, AAM result) {
			if (this.IsInactive(context)) {
				return result;
			}
			AAM weighted = (AAM)this.coreCalculator.bb(item, context, result);
			this.a(weighted);
			this.ApplyTimeWeight(context, weighted);
			return weighted;
		}

		private void ApplyTimeWeight(AAh context, AAM vector) {
			vector.vb(this.j(context.h()));
		}

		/// <summary>
		/// With the default constant time model vx is always false, so only a zero factor makes the
		/// calculator inactive.
		/// </summary>
		private bool IsInactive(AAh context) {
			return this.timeModel.vx(context.h()) || this.factor == 0.0;
		}

		/// <summary>
		/// A zero factor or a zero model weight zeroes the vector. A vector whose ga value is 0 is
		/// left as is, because the scale divides by that value. Otherwise each component is
		/// multiplied by weight * factor / ga; for example, ga 50, weight 0.5 and factor 2 give a
		/// scale of 0.02.
		/// </summary>
		internal void a(AAM vector) {
			if (this.factor == 0.0) {
				vector.gk();
				return;
			}
			double currentLength = vector.ga();
			if (currentLength == 0.0) {
				return;
			}
			double weight = this.a(currentLength);
			if (weight == 0.0) {
				vector.gk();
				return;
			}
			double scale = weight * this.factor / currentLength;
			vector.ey(vector.ex() * scale);
			vector.e0(vector.ez() * scale);
			vector.e2(vector.e1() * scale);
		}

		/// <summary>
		/// Example: start 10, end 110 and value 60 give (60 - 10) / 100 = 0.5, so the linear model
		/// returns 0.5.
		/// </summary>
		internal double a(double value) {
			return this.model.vq((value - this.start) / this.length);
		}

		/// <summary>
		/// The time value goes to the model as it is, without the normalization used in a(double).
		/// </summary>
		internal double j(double time) {
			return this.timeModel.vq(time);
		}

		internal double r() {
			return this.end;
		}
		
		public AAW.SmG f() {
			return this.model;
		}
		
		public double e() {
			return this.factor;
		}

		/// <summary>
		/// A value of 0 turns the calculator off in bb.
		/// </summary>
		public void b(double value) {
			this.factor = value;
		}

		internal double G() {
			return this.start;
		}
		
		public AAk d() {
			return this.coreCalculator;
		}

		public override string ToString() {
			return AnA.g(new object[] {
				"WeightedCalculator{coreCalculator=", 
				this.coreCalculator, ", factor=", 
				this.factor, ", model=", 
				this.model, ", timeModel=", 
				this.timeModel, "}"
			}, 345, 303);
		}
	}
}
