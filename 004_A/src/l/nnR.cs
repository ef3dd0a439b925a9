using System;
namespace l {
	/// <summary>
	/// Force calculator that weights the force of a sub-calculator by an interpolation
	/// model over a step range and by a time model.
	/// </summary>
	internal sealed class nnR : nnj {
		private readonly double end;

		private readonly double start;

		protected nnj bxn;

		protected nnR.AYX bxo;

		// the time model that decides whether the sub-calculator is executed
		protected nnR.AYX K;

		// length of the interpolation range
		private readonly double length;

		// the factor by which our calculated force will be multiplied
		private double factor = 1d;

		/// <summary>
		/// Creates a calculator whose time model is the constant model.
		/// </summary>
		/// <param name="force2">sub-force to blend into the shape defined by <c>frommodel</c></param>
		/// <param name="frommodel">the shape</param>
		/// <param name="startOfTurn">the start of the interpolation range</param>
		/// <param name="endOfTurn">the end of the interpolation range</param>
		public nnR(nnj force2, nnR.AYX frommodel, double startOfTurn, double endOfTurn) {
			K = nnR.I;
			bxn = force2;
			bxo = frommodel;
			start = startOfTurn;
			end = endOfTurn;
			// The sign is kept, so an end before the start reverses the direction of the curve.
			length = endOfTurn - startOfTurn;
			// Zero length would divide by zero in a(double).
			if (length == 0d) {
				throw new System.ArgumentException("Length must not be 0");
			}
		}

		/// <summary>
		/// Get the current time model.
		/// </summary>
		/// <returns>the current model the calculator uses to decide if the
		/// sub calculator is executed or not.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public nnR.AYX c() {
			return K;
		}

		/// <summary>
		/// Set the time model the calculator uses to decide if the
		/// sub calculator is executed or not.
		/// </summary>
		/// <param name="timeModel">the time model to use</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(nnR.AYX timeModel) {
			K = timeModel;
		}

		/// <summary>
		/// Calculates the weighted force of the sub calculator.
		/// </summary>
		/// <remarks>If the time model marks the current time as inactive or the factor
		/// is 0, the passed force is returned unchanged. Otherwise the force of the sub
		/// calculator is scaled by the interpolation model, the factor and the time model.
		/// </remarks>
		public nnT DD(nna from, nne context, nng force) {
			if (IsInactive(context)) {
				return force;
			}
			// The sub-calculator may return the passed vector itself; the result is scaled in
			// place and then by the time model.
			nng forceOne = (nng)(object)bxn.DD(from, context, force);
			a(forceOne);
			ApplyTimeFactor(context, forceOne);
			return forceOne;
		}

		private void ApplyTimeFactor(nne std, nng result) {
			result.Up(F(std.h()));
		}

		private bool IsInactive(nne std) {
			// Both checks use the time value from the context; a factor of 0 skips the
			// sub-calculator entirely.
			return K.UT(std.h()) || factor == 0d;
		}

		internal void a(nng force) {
			if (factor == 0d) {
				force.iH();
				return;
			}
			// The magnitude of the force is the input to the interpolation model, so the vector is
			// rescaled to the model value times the factor.
			double currStep = force.iC();
			// A zero force has no direction to rescale, and the early return also avoids dividing
			// by zero.
			if (currStep == 0d) {
				return;
			}
			double value = a(currStep);
			if (value == 0d) {
				force.iH();
				return;
			}
			// Example: magnitude 4, model value 2 and factor 1 give a scale of 0.5, so the new
			// length is 2.
			double scale = value * factor / currStep;
			force.ey(force.ex() * scale);
			force.e0(force.ez() * scale);
			force.e2(force.e1() * scale);
		}

		internal double a(double crit) {
			// Maps the range onto 0..1: start 10 and end 20 turn 15 into 0.5.
			return bxo.UQ((crit - start) / length);
		}

		internal double F(double time) {
			return K.UQ(time);
		}

		internal double E() {
			return end;
		}

		/// <summary>
		/// Get the used interpolation model.
		/// </summary>
		/// <returns>the used interpolation model.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public nnR.AYX f() {
			return bxo;
		}

		/// <summary>
		/// Gets the force factor.
		/// </summary>
		/// <returns>the current force factor.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double e() {
			return factor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(double d) {
			factor = d;
		}

		/// <summary>
		/// Gets the start of the interpolation range.
		/// </summary>
		/// <returns>the start of the interpolation range</returns>
		internal double k() {
			return start;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public nnj d() {
			return bxn;
		}

		public override string ToString() {
			object[] arguments = new object[9];
			arguments[0] = "WeightedCalculator{coreCalculator=";
			arguments[1] = bxn;
			arguments[2] = ", factor=";
			arguments[3] = factor;
			arguments[4] = ", model=";
			arguments[5] = bxo;
			arguments[6] = ", timeModel=";
			arguments[7] = K;
			arguments[8] = "}";
			return nfM.b(arguments, 'ͤ', 850);
		}

		/// <summary>
		/// Shared stateless instances; the same objects can be used by any number of calculators.
		/// </summary>
		public static readonly nnR.AYX D = new nnR.LinearModel();

		public static readonly nnR.AYX w = new nnR.NegatedLinearModel();

		public static readonly nnR.AYX I = new nnR.ConstantModel();

		public static readonly nnR.AYX S = new nnR.QuadraticModel();

		public static readonly nnR.AYX y = new nnR.NegatedQuadraticModel();

		public static readonly nnR.AYX bxj = new nnR.CubicModel();

		public static readonly nnR.AYX Q = new nnR.NegatedCubicModel();

		public static readonly nnR.AYX R = new nnR.SqrtModel();

		public static readonly nnR.AYX X = new nnR.NegatedSqrtModel();

		public static readonly nnR.AYX A = new nnR.HalfLinearModel();

		public static readonly nnR.AYX B = new nnR.NegatedHalfLinearModel();

		public static readonly nnR.AYX H = new nnR.ThreeQuarterLinearModel();

		public static readonly nnR.AYX V = new nnR.NegatedThreeQuarterLinearModel();

		public static readonly nnR.AYX bxk = new nnR.DecreasingHalfLinearModel();

		/// <summary>
		/// Lookup table of all models, with the constant model first.
		/// </summary>
		public static readonly nnR.AYX[] bxl = new nnR.AYX[] {I, D, w, R, X, S, y, bxj, Q, A, B, H, V, bxk};

		private sealed class LinearModel : nnR.AYX {
			public LinearModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				return value;
			}

			public bool UT(double value) {
				return value <= 0d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Linear";
			}
		}

		private sealed class NegatedLinearModel : nnR.AYX {
			public NegatedLinearModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				return 1d - value;
			}

			public bool UT(double value) {
				return value >= 1d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Linear Neg";
			}
		}

		private sealed class ConstantModel : nnR.AYX {
			public ConstantModel() : base() {
			}

			public double UQ(double value) {
				return 1d;
			}

			public bool UT(double value) {
				return false;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Constant";
			}
		}

		private sealed class QuadraticModel : nnR.AYX {
			public QuadraticModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				return value * value;
			}

			public bool UT(double value) {
				return value <= 0d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Quad";
			}
		}

		private sealed class NegatedQuadraticModel : nnR.AYX {
			public NegatedQuadraticModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				return (1d - value) * (1d - value);
			}

			public bool UT(double value) {
				return value >= 1d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Quad Neg";
			}
		}

		private sealed class CubicModel : nnR.AYX {
			public CubicModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				return value * value * value;
			}

			public bool UT(double value) {
				return value <= 0d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Cubic";
			}
		}

		private sealed class NegatedCubicModel : nnR.AYX {
			public NegatedCubicModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				return (1d - value) * (1d - value) * (1d - value);
			}

			public bool UT(double value) {
				return value >= 1d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Cubic Neg";
			}
		}

		private sealed class SqrtModel : nnR.AYX {
			public SqrtModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				return DH.NT.I(value, 949, 'Α');
			}

			public bool UT(double value) {
				return value <= 0d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Sqrt";
			}
		}

		private sealed class NegatedSqrtModel : nnR.AYX {
			public NegatedSqrtModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				return DH.NT.I(1d - value, 324, 'Š');
			}

			public bool UT(double value) {
				return value >= 1d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Sqrt Neg";
			}
		}

		private sealed class HalfLinearModel : nnR.AYX {
			public HalfLinearModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				// Zero up to 0.5, then rises linearly to 1 at value 1.
				return 2d * value - 1d;
			}

			public bool UT(double value) {
				return value <= 0.5;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Linear 0.5";
			}
		}

		private sealed class NegatedHalfLinearModel : nnR.AYX {
			public NegatedHalfLinearModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				// Falls linearly from 1 at value 0 to 0 at value 0.5.
				return -2d * value + 1d;
			}

			public bool UT(double value) {
				return value >= 0.5;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Linear 0.5 NEG";
			}
		}

		private sealed class ThreeQuarterLinearModel : nnR.AYX {
			public ThreeQuarterLinearModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				// Zero up to 0.75, then rises linearly to 1 at value 1.
				return 4d * value - 3d;
			}

			public bool UT(double value) {
				return value <= 0.75;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Linear 0.75";
			}
		}

		private sealed class NegatedThreeQuarterLinearModel : nnR.AYX {
			public NegatedThreeQuarterLinearModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				// Falls from 1 at value 0 to 0 at value 0.75.
				return -4d * value / 3d + 1d;
			}

			public bool UT(double value) {
				return value >= 0.75;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Linear 0.75 NEG";
			}
		}

		private sealed class DecreasingHalfLinearModel : nnR.AYX {
			public DecreasingHalfLinearModel() : base() {
			}

			public double UQ(double value) {
				if (this.UT(value)) {
					return 0d;
				}
				// Falls over twice the range: 1 at value 0, 0.5 at value 1, and 0 from value 2 on.
				return 1d - value / 2d;
			}

			public bool UT(double value) {
				return value >= 2d;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public string ak() {
				return "Linear Dec 0.5";
			}
		}

		/// <summary>
		/// Interpolation curve: UQ maps a position to a weight, and UT tells where that weight is
		/// zero.
		/// </summary>
		public interface AYX {
			double UQ(double p0);
			[System.Runtime.CompilerServices.SpecialName]
			string ak();
			bool UT(double p0);
		}
	}
}
