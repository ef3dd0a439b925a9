/*
 * Force calculator that wraps another one and rescales its result twice. Weight replaces the force
 * length by a model curve of that length, normalized between start and end and multiplied by
 * factor. ApplyTimeFactor then multiplies the force by a second curve of the layout progress. When
 * the time curve is zero at the current progress or factor is 0, the core calculator is not
 * called. The nested models are stateless shared instances that map a normalized value to a
 * weight, each with an IsZero test for the range where it yields 0.
 */
using System;
using zaldaNia.Geometry;

namespace zaldaNia.Layout.SmartOrganic
{
	/// <summary>
	/// Weights the force of a core calculator by its length and by the progress of the layout.
	/// </summary>
	internal class WeightedForceCalculator : ISoForceCalculator
	{
		private readonly double end;
		private readonly double start;
		protected ISoForceCalculator coreCalculator;
		protected IModel model;
		protected IModel timeModel;
		private readonly double length;
		private double factor = 1d;

		public WeightedForceCalculator(ISoForceCalculator coreCalculator, IModel model, double start, double end)
		{
			// The time model is Constant by default, so unless TimeModel is set, progress never
			// disables or scales the force.
			timeModel = Constant;
			this.coreCalculator = coreCalculator;
			this.model = model;
			this.start = start;
			this.end = end;
			length = end - start;
			// A zero length is rejected because it is the divisor in GetWeight.
			if (length == 0d)
			{
				throw new ArgumentException("Length must not be 0");
			}
		}

		public static readonly IModel Linear = new LinearModel();
		public static readonly IModel LinearNeg = new LinearNegModel();
		public static readonly IModel Constant = new ConstantModel();
		public static readonly IModel Quad = new QuadModel();
		public static readonly IModel QuadNeg = new QuadNegModel();
		public static readonly IModel Cubic = new CubicModel();
		public static readonly IModel CubicNeg = new CubicNegModel();
		public static readonly IModel Sqrt = new SqrtModel();
		public static readonly IModel SqrtNeg = new SqrtNegModel();
		public static readonly IModel LinearHalf = new LinearHalfModel();
		public static readonly IModel LinearHalfNeg = new LinearHalfNegModel();
		public static readonly IModel LinearThreeQuarters = new LinearThreeQuartersModel();
		public static readonly IModel LinearThreeQuartersNeg = new LinearThreeQuartersNegModel();
		public static readonly IModel LinearDecreasingHalf = new LinearDecreasingHalfModel();
		/// <summary>
		/// Static fields initialize in textual order, so this array must stay below the fourteen
		/// fields it lists, or it would hold nulls.
		/// </summary>
		public static readonly IModel[] AllModels = new IModel[]
		{
			Constant, Linear, LinearNeg, Sqrt, SqrtNeg, Quad, QuadNeg, Cubic, CubicNeg,
			LinearHalf, LinearHalfNeg, LinearThreeQuarters, LinearThreeQuartersNeg, LinearDecreasingHalf
		};

		public virtual IModel TimeModel
		{
			get { return timeModel; }
			set { timeModel = value; }
		}

		public virtual IPointD Calculate(ISoNodeInfo node, SoRunContext context, IMutablePointD result)
		{
			// When inactive, result is returned exactly as it was passed in.
			if (IsInactive(context))
			{
				return result;
			}
			// The core result is cast to IMutablePointD, so a core calculator that returns any
			// other IPointD throws InvalidCastException here.
			IMutablePointD force = (IMutablePointD)coreCalculator.Calculate(node, context, result);
			Weight(force);
			ApplyTimeFactor(context, force);
			return force;
		}

		private void ApplyTimeFactor(SoRunContext context, IMutablePointD force)
		{
			force.Multiply(GetTimeFactor(context.Progress));
		}

		private bool IsInactive(SoRunContext context)
		{
			return timeModel.IsZero(context.Progress) || factor == 0d;
		}

		internal virtual void Weight(IMutablePointD force)
		{
			if (factor == 0d)
			{
				force.Reset();
				return;
			}
			double forceLength = force.Length();
			if (forceLength == 0d)
			{
				return;
			}
			double weight = GetWeight(forceLength);
			if (weight == 0d)
			{
				force.Reset();
				return;
			}
			// Keeps the direction and sets the length to weight * factor. Example with start 0,
			// end 50, Linear and factor 1: a force of length 25 gives (25 - 0) / 50 = 0.5, a scale
			// of 0.5 / 25 = 0.02 and a new length of 0.5. A length of 60 gives 1.2, because no
			// model caps values above 1.
			double scale = weight * factor / forceLength;
			force.X = force.X * scale;
			force.Y = force.Y * scale;
			force.Z = force.Z * scale;
		}

		internal virtual double GetWeight(double value)
		{
			// Maps start to 0 and end to 1; lengths outside that span come out below 0 or above 1.
			return model.Calculate((value - start) / length);
		}

		internal virtual double GetTimeFactor(double progress)
		{
			return timeModel.Calculate(progress);
		}

		internal virtual double GetEnd()
		{
			return end;
		}

		public virtual IModel Model
		{
			get { return model; }
		}

		public virtual double Factor
		{
			get { return factor; }
			set { factor = value; }
		}

		internal virtual double GetStart()
		{
			return start;
		}

		public virtual ISoForceCalculator CoreCalculator
		{
			get { return coreCalculator; }
		}

		public override string ToString()
		{
			return "WeightedCalculator{coreCalculator=" + coreCalculator + ", factor=" + factor + ", model=" + model +
				", timeModel=" + timeModel + "}";
		}

		private sealed class LinearModel : IModel
		{
			public LinearModel()
			{
			}

			/// <summary>
			/// Identity above 0 and 0 otherwise. Like the other models, it does not clamp values
			/// above 1.
			/// </summary>
			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				return value;
			}

			public bool IsZero(double value)
			{
				return value <= 0d;
			}

			public string Name
			{
				get { return "Linear"; }
			}
		}

		private sealed class LinearNegModel : IModel
		{
			public LinearNegModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				// Falls from 1 at 0 to 0 at 1. Values below 0 give more than 1; for example, -0.5
				// gives 1.5.
				return 1d - value;
			}

			public bool IsZero(double value)
			{
				return value >= 1d;
			}

			public string Name
			{
				get { return "Linear Neg"; }
			}
		}

		private sealed class ConstantModel : IModel
		{
			public ConstantModel()
			{
			}

			public double Calculate(double value)
			{
				// Always 1, and IsZero is always false, so this model never disables a calculator.
				return 1d;
			}

			public bool IsZero(double value)
			{
				return false;
			}

			public string Name
			{
				get { return "Constant"; }
			}
		}

		private sealed class QuadModel : IModel
		{
			public QuadModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				return value * value;
			}

			public bool IsZero(double value)
			{
				return value <= 0d;
			}

			public string Name
			{
				get { return "Quad"; }
			}
		}

		private sealed class QuadNegModel : IModel
		{
			public QuadNegModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				return (1d - value) * (1d - value);
			}

			public bool IsZero(double value)
			{
				return value >= 1d;
			}

			public string Name
			{
				get { return "Quad Neg"; }
			}
		}

		private sealed class CubicModel : IModel
		{
			public CubicModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				return value * value * value;
			}

			public bool IsZero(double value)
			{
				return value <= 0d;
			}

			public string Name
			{
				get { return "Cubic"; }
			}
		}

		private sealed class CubicNegModel : IModel
		{
			public CubicNegModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				return (1d - value) * (1d - value) * (1d - value);
			}

			public bool IsZero(double value)
			{
				return value >= 1d;
			}

			public string Name
			{
				get { return "Cubic Neg"; }
			}
		}

		private sealed class SqrtModel : IModel
		{
			public SqrtModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				return Math.Sqrt(value);
			}

			public bool IsZero(double value)
			{
				return value <= 0d;
			}

			public string Name
			{
				get { return "Sqrt"; }
			}
		}

		private sealed class SqrtNegModel : IModel
		{
			public SqrtNegModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				return Math.Sqrt(1d - value);
			}

			public bool IsZero(double value)
			{
				return value >= 1d;
			}

			public string Name
			{
				get { return "Sqrt Neg"; }
			}
		}

		private sealed class LinearHalfModel : IModel
		{
			public LinearHalfModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				// Zero up to 0.5, then rises linearly to 1 at value 1; 0.75 gives 0.5.
				return 2d * value - 1d;
			}

			public bool IsZero(double value)
			{
				return value <= 0.5;
			}

			public string Name
			{
				get { return "Linear 0.5"; }
			}
		}

		private sealed class LinearHalfNegModel : IModel
		{
			public LinearHalfNegModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				// Falls from 1 at 0 to 0 at 0.5; 0.25 gives 0.5.
				return -2d * value + 1d;
			}

			public bool IsZero(double value)
			{
				return value >= 0.5;
			}

			public string Name
			{
				get { return "Linear 0.5 NEG"; }
			}
		}

		private sealed class LinearThreeQuartersModel : IModel
		{
			public LinearThreeQuartersModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				// Zero up to 0.75, then rises to 1 at value 1; 0.875 gives 0.5.
				return 4d * value - 3d;
			}

			public bool IsZero(double value)
			{
				return value <= 0.75;
			}

			public string Name
			{
				get { return "Linear 0.75"; }
			}
		}

		private sealed class LinearThreeQuartersNegModel : IModel
		{
			public LinearThreeQuartersNegModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				// Falls from 1 at 0 to 0 at 0.75; 0.375 gives 0.5.
				return -4d * value / 3d + 1d;
			}

			public bool IsZero(double value)
			{
				return value >= 0.75;
			}

			public string Name
			{
				get { return "Linear 0.75 NEG"; }
			}
		}

		private sealed class LinearDecreasingHalfModel : IModel
		{
			public LinearDecreasingHalfModel()
			{
			}

			public double Calculate(double value)
			{
				if (IsZero(value))
				{
					return 0d;
				}
				// Falls from 1 at 0 to 0.5 at 1 and reaches 0 only at 2; progress 0.4 gives 0.8.
				return 1d - value / 2d;
			}

			public bool IsZero(double value)
			{
				return value >= 2d;
			}

			public string Name
			{
				get { return "Linear Dec 0.5"; }
			}
		}

		public interface IModel
		{
			double Calculate(double value);

			string Name { get; }

			/// <summary>
			/// Each model's Calculate returns 0 whenever its IsZero is true. This lets IsInactive
			/// skip the core calculator based on the time model alone, while Weight checks the
			/// computed weight itself.
			/// </summary>
			bool IsZero(double value);
		}
	}
}
