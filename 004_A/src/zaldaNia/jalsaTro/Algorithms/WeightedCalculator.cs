using System;
using p;

namespace zaldaNia.jalsaTro.Algorithms {
	/// <summary>
	/// Wraps another calculator and scales its result by a factor, by a
	/// model that depends on the result's length and by a model that
	/// depends on the time.
	/// </summary>
	internal sealed class WeightedCalculator : Lny {
		/// <summary>
		/// Linear increasing model.
		/// </summary>
		public static readonly IWeightModel Linear = new LinearModel();
		/// <summary>
		/// Linear decreasing model.
		/// </summary>
		public static readonly IWeightModel LinearNeg = new LinearNegModel();
		/// <summary>
		/// The constant model - value is always 1.
		/// </summary>
		public static readonly IWeightModel Constant = new ConstantModel();
		/// <summary>
		/// Quadratic increasing model.
		/// </summary>
		public static readonly IWeightModel Quad = new QuadModel();
		/// <summary>
		/// Quadratic decreasing model.
		/// </summary>
		public static readonly IWeightModel QuadNeg = new QuadNegModel();
		/// <summary>
		/// Cubic increasing model.
		/// </summary>
		public static readonly IWeightModel Cubic = new CubicModel();
		/// <summary>
		/// Cubic decreasing model.
		/// </summary>
		public static readonly IWeightModel CubicNeg = new CubicNegModel();
		/// <summary>
		/// Square root increasing model.
		/// </summary>
		public static readonly IWeightModel Sqrt = new SqrtModel();
		/// <summary>
		/// Square root decreasing model.
		/// </summary>
		public static readonly IWeightModel SqrtNeg = new SqrtNegModel();
		/// <summary>
		/// Linear model that starts increasing at 0.5.
		/// </summary>
		public static readonly IWeightModel Linear05 = new Linear05Model();
		/// <summary>
		/// Linear model that decreases to 0 at 0.5.
		/// </summary>
		public static readonly IWeightModel Linear05Neg = new Linear05NegModel();
		/// <summary>
		/// Linear model that starts increasing at 0.75.
		/// </summary>
		public static readonly IWeightModel Linear075 = new Linear075Model();
		/// <summary>
		/// Linear model that decreases to 0 at 0.75.
		/// </summary>
		public static readonly IWeightModel Linear075Neg = new Linear075NegModel();
		/// <summary>
		/// Linear model that decreases to 0 at 2.
		/// </summary>
		public static readonly IWeightModel LinearDec05 = new LinearDec05Model();
		/// <summary>
		/// All builtin models.
		/// </summary>
		public static readonly IWeightModel[] All = new IWeightModel[]{ Constant, Linear, LinearNeg, Sqrt, SqrtNeg, Quad, QuadNeg, Cubic, CubicNeg, Linear05, Linear05Neg, Linear075, Linear075Neg, LinearDec05 };

		/// <summary>
		/// Upper bound of the range the model is applied to.
		/// </summary>
		private readonly double max;
		/// <summary>
		/// Lower bound of the range the model is applied to.
		/// </summary>
		private readonly double min;
		/// <summary>
		/// The wrapped calculator.
		/// </summary>
		protected Lny coreCalculator;
		/// <summary>
		/// Model applied to the length of the wrapped calculator's result.
		/// </summary>
		protected IWeightModel model;
		/// <summary>
		/// Model applied to the time.
		/// </summary>
		protected IWeightModel timeModel;
		/// <summary>
		/// Width of the [min, max] range; the constructor rejects 0 because GetModelWeight divides
		/// by it.
		/// </summary>
		private readonly double range;
		/// <summary>
		/// Starts at 1 so the wrapped result is unscaled until Factor is set; a factor of 0 makes
		/// every result zero.
		/// </summary>
		private double factor = 1;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="coreCalculator">the wrapped calculator</param>
		/// <param name="model">the model applied to the result's length</param>
		/// <param name="min">lower bound of the range</param>
		/// <param name="max">upper bound of the range</param>
		public WeightedCalculator(Lny coreCalculator, IWeightModel model, double min, double max) {
			// The constant time model weighs every time by 1, so only the length model has an
			// effect until TimeModel is set.
			this.timeModel = Constant;
			this.coreCalculator = coreCalculator;
			this.model = model;
			this.min = min;
			this.max = max;
			range = max - min;
			// Only an exactly empty range is rejected; max below min is allowed and yields a
			// negative range that reverses the model's direction.
			if (range == 0) {
				throw new ArgumentException("Length must not be 0");
			}
		}

		/// <summary>
		/// Gets or sets the model that defines how the result is weighted over time.
		/// </summary>
		public IWeightModel TimeModel {
			get {
				return timeModel;
			}
			set {
				timeModel = value;
			}
		}

		public LLW rr(LLB path, LLM time_interval, LLE result) {
			// When the time model is zero for this time, or the factor is 0, the given result is
			// returned untouched and the wrapped calculator is never called.
			return IsZero(time_interval) ? result : Calculate(path, time_interval, result);
		}

		private LLW Calculate(LLB path, LLM time_interval, LLE result) {
			// The wrapped calculator's result is cast to LLE, so it must return a mutable vector
			// or this cast throws.
			LLE distances = (LLE)coreCalculator.rr(path, time_interval, result);
			// Length weighting comes first and time weighting second; both are multiplications, so
			// the order only matters for the zero short-cuts inside Normalize.
			Normalize(distances);
			ApplyTimeWeight(time_interval, distances);
			return distances;
		}

		private void ApplyTimeWeight(LLM timeInterval, LLE distances) {
			distances.jj(GetTimeWeight(timeInterval.h()));
		}

		private bool IsZero(LLM time_interval) {
			return timeModel.IsZero(time_interval.h()) || factor == 0;
		}

		internal void Normalize(LLE distances) {
			// Factor is read again here because Normalize is internal and can be called without
			// the check in rr.
			if (factor == 0) {
				distances.Gv();
				return;
			}
			double total = distances.Gt();
			// A zero vector has no direction to keep, and returning early avoids dividing by a
			// total of 0.
			if (total == 0) {
				return;
			}
			double weight = GetModelWeight(total);
			if (weight == 0) {
				distances.Gv();
				return;
			}
			// Rescales the vector so that its new length is weight * factor while its direction
			// stays the same. Example: length 10, weight 0.5, factor 2 gives scale 0.1 and a new
			// length of 1.
			double scale = weight * factor / total;
			distances.ey(distances.ex() * scale);
			distances.e0(distances.ez() * scale);
			distances.e2(distances.e1() * scale);
		}

		/// <summary>
		/// calculate the weight of a value with the model
		/// </summary>
		internal double GetModelWeight(double value) {
			// Maps the value into the model's input range, where min gives 0 and max gives 1.
			// Example: min 0, max 200 and value 50 give an input of 0.25. Values outside the range
			// are passed through unclamped.
			return model.Evaluate((value - min) / range);
		}

		/// <summary>
		/// calculate the weight of a time with the time model
		/// </summary>
		internal double GetTimeWeight(double time) {
			return timeModel.Evaluate(time);
		}

		internal double GetMax() {
			return max;
		}

		/// <summary>
		/// Gets the model applied to the length of the wrapped calculator's result.
		/// </summary>
		public IWeightModel Model {
			get {
				return model;
			}
		}
		/// <summary>
		/// factor to be multiplied with the results of the wrapped
		/// calculator.
		/// </summary>
		public double Factor {
			get {
				return factor;
			}
			set {
				this.factor = value;
			}
		}
		internal double GetMin() {
			return min;
		}
		/// <summary>
		/// Get the wrapped calculator.
		/// </summary>
		public Lny CoreCalculator {
			get {
				return coreCalculator;
			}
		}
		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns> A string representation of this object.
		/// </returns>
		public override string ToString() {
			return "WeightedCalculator" + "{coreCalculator=" + coreCalculator + ", factor=" + factor + ", model=" + model + ", timeModel=" + timeModel + "}";
		}


		/// <summary>
		/// A function that maps a value to a weight.
		/// </summary>
		public interface IWeightModel {
			/// <summary>
			/// Returns the weight for an input that is usually normalized to [0, 1]. The models
			/// return 0 wherever IsZero is true.
			/// </summary>
			double Evaluate(double p0);
			string Name { get; }
			/// <summary>
			/// True where Evaluate returns 0, so callers can skip work without evaluating the
			/// model.
			/// </summary>
			bool IsZero(double p0);
		}

		private sealed class LinearModel : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				return time;
			}
			public bool IsZero(double time) {
				// Inputs at or below 0 give 0. Inputs above 1 are not clamped, so the weight keeps
				// growing past 1.
				return time <= 0;
			}
			public string Name {
				get {
					return "Linear";
				}
			}
		}

		private sealed class LinearNegModel : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				return 1 - time;
			}
			public bool IsZero(double time) {
				// The weight is 1 at 0 and drops to 0 at 1. Inputs below 0 give weights above 1.
				return time >= 1;
			}
			public string Name {
				get {
					return "Linear Neg";
				}
			}
		}

		private sealed class ConstantModel : IWeightModel {
			public double Evaluate(double time) {
				return 1;
			}
			public bool IsZero(double time) {
				return false;
			}
			public string Name {
				get {
					return "Constant";
				}
			}
		}

		private sealed class QuadModel : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				return time * time;
			}
			public bool IsZero(double time) {
				return time <= 0;
			}
			public string Name {
				get {
					return "Quad";
				}
			}
		}

		private sealed class QuadNegModel : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				return (1 - time) * (1 - time);
			}
			public bool IsZero(double time) {
				return time >= 1;
			}
			public string Name {
				get {
					return "Quad Neg";
				}
			}
		}

		private sealed class CubicModel : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				return time * time * time;
			}
			public bool IsZero(double time) {
				return time <= 0;
			}
			public string Name {
				get {
					return "Cubic";
				}
			}
		}

		private sealed class CubicNegModel : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				return (1 - time) * (1 - time) * (1 - time);
			}
			public bool IsZero(double time) {
				return time >= 1;
			}
			public string Name {
				get {
					return "Cubic Neg";
				}
			}
		}

		private sealed class SqrtModel : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				return Math.Sqrt(time);
			}
			public bool IsZero(double time) {
				return time <= 0;
			}
			public string Name {
				get {
					return "Sqrt";
				}
			}
		}

		private sealed class SqrtNegModel : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				return Math.Sqrt(1 - time);
			}
			public bool IsZero(double time) {
				return time >= 1;
			}
			public string Name {
				get {
					return "Sqrt Neg";
				}
			}
		}

		private sealed class Linear05Model : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				// Rises from 0 at an input of 0.5 to 1 at an input of 1.
				return 2 * time - 1;
			}
			public bool IsZero(double time) {
				// The threshold is a float literal, but 0.5 is exact, so the comparison is the
				// same as with a double.
				return time <= 0.5f;
			}
			public string Name {
				get {
					return "Linear 0.5";
				}
			}
		}

		private sealed class Linear05NegModel : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				// Falls from 1 at an input of 0 to 0 at an input of 0.5.
				return -2 * time + 1;
			}
			public bool IsZero(double time) {
				return time >= 0.5f;
			}
			public string Name {
				get {
					return "Linear 0.5 NEG";
				}
			}
		}

		private sealed class Linear075Model : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				// Rises from 0 at an input of 0.75 to 1 at an input of 1.
				return 4 * time - 3;
			}
			public bool IsZero(double time) {
				return time <= 0.75f;
			}
			public string Name {
				get {
					return "Linear 0.75";
				}
			}
		}

		private sealed class Linear075NegModel : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				// Falls from 1 at an input of 0 to 0 at an input of 0.75. Example: an input of
				// 0.375 gives 0.5.
				return -4 * time / 3 + 1;
			}
			public bool IsZero(double time) {
				return time >= 0.75f;
			}
			public string Name {
				get {
					return "Linear 0.75 NEG";
				}
			}
		}

		private sealed class LinearDec05Model : IWeightModel {
			public double Evaluate(double time) {
				if (IsZero(time)) {
					return 0;
				}
				// Takes half as steep a slope as LinearNeg, so the weight is 0.5 at an input of 1
				// and reaches 0 only at 2.
				return 1 - time / 2;
			}
			public bool IsZero(double time) {
				return time >= 2;
			}
			public string Name {
				get {
					return "Linear Dec 0.5";
				}
			}
		}

	}
}
