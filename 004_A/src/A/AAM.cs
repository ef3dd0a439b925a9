/*
 * Scales the force vector that a wrapped core calculator produces, in two stages. First, the
 * vector's length is normalized against a min/max range and mapped by a distance model to a new
 * length, which is then multiplied by a global factor. Second, the vector is multiplied by a time
 * model evaluated at the context's J() value. The nested models are stateless maps from a value to
 * a weight, shared as static instances and listed in D. Each model's M predicate marks the inputs
 * where its S returns 0. For the time model, M also makes IG skip the core calculator entirely.
 */
namespace A
{
	using System;

	internal class AAM : LIM
	{
		/// <summary>
		/// Starts with the constant time model, so by default the time stage multiplies by 1 and
		/// never skips. Only a zero range is rejected. A maxValue below minValue gives a negative
		/// range, which flips the normalized scale.
		/// </summary>
		public AAM(LIM core, AAM.TAM model, double minValue, double maxValue)
		{
			this.SG = AAM.ava;
			this.R = core;
			this.L = model;
			this.minValue = minValue;
			this.maxValue = maxValue;
			this.range = maxValue - minValue;
			if (this.range == 0)
			{
				throw new System.ArgumentException("Length must not be 0");
			}
		}

		private readonly double maxValue;
		private readonly double minValue;
		protected LIM R;
		/// <summary>
		/// Distance model that maps the normalized vector length to a weight, which becomes the new
		/// length before factor is applied.
		/// </summary>
		protected AAM.TAM L;

		public static readonly AAM.TAM auy = new LinearModel();
		public static readonly AAM.TAM auz = new LinearNegModel();
		/// <summary>
		/// Time model evaluated at context.J(); its M result decides whether IG skips the core
		/// calculator.
		/// </summary>
		protected AAM.TAM SG;
		public static readonly AAM.TAM ava = new ConstantModel();
		public static readonly AAM.TAM avb = new QuadModel();
		public static readonly AAM.TAM avc = new QuadNegModel();
		public static readonly AAM.TAM avd = new CubicModel();
		public static readonly AAM.TAM U = new CubicNegModel();
		public static readonly AAM.TAM H = new SqrtModel();
		public static readonly AAM.TAM F = new SqrtNegModel();
		public static readonly AAM.TAM V = new LinearHalfModel();
		public static readonly AAM.TAM J = new LinearHalfNegModel();
		public static readonly AAM.TAM Q = new LinearThreeQuarterModel();
		public static readonly AAM.TAM O = new LinearThreeQuarterNegModel();
		public static readonly AAM.TAM P = new LinearDecHalfModel();
		/// <summary>
		/// All fourteen model instances in a fixed order, starting with the constant model;
		/// reordering changes what any index into D refers to.
		/// </summary>
		public static readonly AAM.TAM[] D = new AAM.TAM[]{ava, auy, auz, H, F, avb, avc, avd, U, V, J, Q, O, P};
		/// <summary>
		/// Cached maxValue - minValue, used as the divisor in S(double); the constructor guarantees
		/// it is non-zero.
		/// </summary>
		private readonly double range;
		/// <summary>
		/// Global multiplier applied after the distance model; 0 both zeroes vectors in S(LBM) and
		/// makes IG skip the core calculator.
		/// </summary>
		private double factor = 1;

		/// <summary>
		/// Returns the time model; S(TAM) replaces it, and IsSkipped reads it on every IG call.
		/// </summary>
		public virtual AAM.TAM M()
		{
			return this.SG;
		}

		public virtual void S(AAM.TAM model)
		{
			this.SG = model;
		}
		/// <summary>
		/// When skipped, the caller's result is returned as passed in, without calling the core.
		/// Otherwise the core writes its force, the vector is resized by the distance model and
		/// factor, then multiplied by the time weight. The cast assumes the core returns an LBM.
		/// </summary>
		public virtual RBM IG(NOM node, OQM context, LBM result)
		{
			if (this.IsSkipped(context))
			{
				return result;
			}
			LBM force = (LBM) this.R.IG(node, context, result);
			this.S(force);
			// Time scaling comes after the length mapping, so the time weight scales the already
			// weighted length rather than feeding into the distance model.
			this.ApplyTimeModel(context, force);
			return force;
		}
		private void ApplyTimeModel(OQM context, LBM force)
		{
			force.IG(this.M(context.J()));
		}

		private bool IsSkipped(OQM context)
		{
			// With the Linear time model, a J() value of 0 or below skips; with the constant
			// model, only a factor of 0 does.
			return this.SG.M(context.J()) || this.factor == 0;
		}
		/// <summary>
		/// Keeps the vector's direction and sets its length to weight times factor. Example: range
		/// 0 to 50, linear model, factor 1, vector (30, 40, 0) of length 50: normalized 1, weight
		/// 1, scale 1/50, result (0.6, 0.8, 0).
		/// </summary>
		internal virtual void S(LBM vector)
		{
			if (this.factor == 0)
			{
				vector.P();
				return ;
			}
			double length = vector.W();
			// A zero vector has no direction to keep and is left as is; this also avoids dividing
			// by zero below.
			if (length == 0)
			{
				return ;
			}
			double weight = this.S(length);
			// Models return exactly 0 wherever their M predicate holds, so this catches every
			// cut-off region and clears the vector.
			if (weight == 0)
			{
				vector.P();
				return ;
			}
			double scale = weight * this.factor / length;
			vector.SG(vector.V() * scale);
			vector.GG(vector.J() * scale);
			vector.MG(vector.Q() * scale);
		}

		/// <summary>
		/// Normalizes to (value - minValue) / range without clamping, so values outside the range
		/// reach the model as below 0 or above 1. Example: range 10 to 60 and value 35 give 0.5.
		/// </summary>
		internal virtual double S(double value)
		{
			return this.L.S((value - this.minValue) / this.range);
		}

		/// <summary>
		/// Weight of the time model at the given time; IG passes context.J().
		/// </summary>
		internal virtual double M(double time)
		{
			return this.SG.S(time);
		}

		internal virtual double G()
		{
			return this.maxValue;
		}

		public virtual AAM.TAM W()
		{
			return this.L;
		}

		public virtual double I()
		{
			return this.factor;
		}

		public virtual void G(double value)
		{
			this.factor = value;
		}

		internal virtual double S()
		{
			return this.minValue;
		}

		public virtual LIM T()
		{
			return this.R;
		}

		public override string ToString()
		{
			return "WeightedCalculator{coreCalculator=" + this.R + ", factor=" + this.factor + ", model=" + this.L + ", timeModel=" + this.SG + "}";
		}

		/// <summary>
		/// Weight equals the normalized value above 0 and is 0 at or below 0; values above 1 pass
		/// through unclamped, so 1.5 gives 1.5.
		/// </summary>
		private sealed class LinearModel : AAM.TAM
		{
			public LinearModel()
			{
			}

			public double S(double value)
			{
				if (this.M(value))
				{
					return 0;
				}
				return value;
			}

			public bool M(double value)
			{
				return value <= 0;
			}

			public string G()
			{
				return "Linear";
			}
        }

        /// <summary>
        /// Falls from 1 at 0 to 0 at 1 and stays 0 from 1 on; negative input gives weights above 1,
        /// so -0.5 gives 1.5.
        /// </summary>
        private sealed class LinearNegModel : AAM.TAM
        {
            public LinearNegModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return 1 - value;
            }

            public bool M(double value)
            {
                return value >= 1;
            }

            public string G()
            {
                return "Linear Neg";
            }
        }

        /// <summary>
        /// Always 1 and never reports a cut-off, so as a time model it neither scales nor skips.
        /// </summary>
        private sealed class ConstantModel : AAM.TAM
        {
            public ConstantModel()
            {
            }

            public double S(double value)
            {
                return 1;
            }

            public bool M(double value)
            {
                return false;
            }

            public string G()
            {
                return "Constant";
            }
        }

        /// <summary>
        /// Squares positive values, so 0.5 gives 0.25; 0 at or below 0.
        /// </summary>
        private sealed class QuadModel : AAM.TAM
        {
            public QuadModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return value * value;
            }

            public bool M(double value)
            {
                return value <= 0;
            }

            public string G()
            {
                return "Quad";
            }
        }

        /// <summary>
        /// (1 - v) squared below 1, so 0.5 gives 0.25; 0 from 1 on.
        /// </summary>
        private sealed class QuadNegModel : AAM.TAM
        {
            public QuadNegModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return (1 - value) * (1 - value);
            }

            public bool M(double value)
            {
                return value >= 1;
            }

            public string G()
            {
                return "Quad Neg";
            }
        }

        /// <summary>
        /// Cubes positive values, so 0.5 gives 0.125; 0 at or below 0.
        /// </summary>
        private sealed class CubicModel : AAM.TAM
        {
            public CubicModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return value * value * value;
            }

            public bool M(double value)
            {
                return value <= 0;
            }

            public string G()
            {
                return "Cubic";
            }
        }

        /// <summary>
        /// (1 - v) cubed below 1, so 0.5 gives 0.125; 0 from 1 on.
        /// </summary>
        private sealed class CubicNegModel : AAM.TAM
        {
            public CubicNegModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return (1 - value) * (1 - value) * (1 - value);
            }

            public bool M(double value)
            {
                return value >= 1;
            }

            public string G()
            {
                return "Cubic Neg";
            }
        }

        /// <summary>
        /// Square root of positive values, rising fastest near 0: 0.25 gives 0.5. The cut-off check
        /// also keeps negative values away from Math.Sqrt, which would return NaN.
        /// </summary>
        private sealed class SqrtModel : AAM.TAM
        {
            public SqrtModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return System.Math.Sqrt(value);
            }

            public bool M(double value)
            {
                return value <= 0;
            }

            public string G()
            {
                return "Sqrt";
            }
        }

        /// <summary>
        /// sqrt(1 - v) below 1, so 0.75 gives 0.5. The check at 1 keeps 1 - v from going negative.
        /// </summary>
        private sealed class SqrtNegModel : AAM.TAM
        {
            public SqrtNegModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return System.Math.Sqrt(1 - value);
            }

            public bool M(double value)
            {
                return value >= 1;
            }

            public string G()
            {
                return "Sqrt Neg";
            }
        }

        /// <summary>
        /// 0 up to 0.5, then rising as 2v - 1 to reach 1 at 1; 0.75 gives 0.5. The line starts at 0
        /// at the cut-off, so there is no jump.
        /// </summary>
        private sealed class LinearHalfModel : AAM.TAM
        {
            public LinearHalfModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return 2 * value - 1;
            }

            public bool M(double value)
            {
                return value <= 0.5;
            }

            public string G()
            {
                return "Linear 0.5";
            }
        }

        /// <summary>
        /// 1 - 2v below 0.5 and 0 from there on; 0.25 gives 0.5.
        /// </summary>
        private sealed class LinearHalfNegModel : AAM.TAM
        {
            public LinearHalfNegModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return - 2 * value + 1;
            }

            public bool M(double value)
            {
                return value >= 0.5;
            }

            public string G()
            {
                return "Linear 0.5 NEG";
            }
        }

        /// <summary>
        /// 0 up to 0.75, then 4v - 3, reaching 1 at 1; 0.875 gives 0.5.
        /// </summary>
        private sealed class LinearThreeQuarterModel : AAM.TAM
        {
            public LinearThreeQuarterModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return 4 * value - 3;
            }

            public bool M(double value)
            {
                return value <= 0.75;
            }

            public string G()
            {
                return "Linear 0.75";
            }
        }

        /// <summary>
        /// 1 - 4v/3 below 0.75, which reaches exactly 0 at the cut-off; 0.375 gives 0.5.
        /// </summary>
        private sealed class LinearThreeQuarterNegModel : AAM.TAM
        {
            public LinearThreeQuarterNegModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return - 4 * value / 3 + 1;
            }

            public bool M(double value)
            {
                return value >= 0.75;
            }

            public string G()
            {
                return "Linear 0.75 NEG";
            }
        }

        /// <summary>
        /// 1 - v/2, reaching 0 only at 2, so it keeps weight past the end of the normalized range;
        /// 1 gives 0.5.
        /// </summary>
        private sealed class LinearDecHalfModel : AAM.TAM
        {
            public LinearDecHalfModel()
            {
            }

            public double S(double value)
            {
                if (this.M(value))
                {
                    return 0;
                }
                return 1 - value / 2;
            }

            public bool M(double value)
            {
                return value >= 2;
            }

            public string G()
            {
                return "Linear Dec 0.5";
            }
        }

        /// <summary>
        /// S maps a value to a weight, G gives a display name, and M marks the inputs where S
        /// returns 0. AAM also uses M on the time model to skip the whole calculation.
        /// </summary>
        public interface TAM
        {
            double S(double value);

            string G();

            bool M(double value);
        }
    }
}
