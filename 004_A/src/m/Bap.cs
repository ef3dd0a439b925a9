using System;
using zaldaNia.jalsaTro.Algorithms;
using Abe;
namespace M
{
    /// <summary>	
    /// A calculator that multiplies it's results with a certain factor.
    /// </summary>
    internal sealed class Bap : Baj
    {
        
        /// <summary>Holds the value of the model end.</summary>
        private readonly double modelEnd;
        
        /// <summary>Holds the value of the model start.</summary>
        private readonly double modelStart;
        
        protected Baj coreCalculator;
        
        protected WMM model;
        
        protected WMM timeModel;
        private readonly double modelLength;
        private double factor = 1;
        /// <summary>
        /// 	<para>Initializes a new instance of the <see cref="Bap"/> class.</para>
        /// </summary>
        /// <param name="coreCalculator">
        /// The <see cref="Baj" /> calculator this instance decorates.
        /// </param>
        ///
        /// <param name="model">
        /// The <see cref="WMM" /> model that is applied between start and end.
        /// </param>
        ///
        /// <param name="start">
        /// The <see langword="double" /> value holding the start of the area where that model happens.
        /// </param>
        ///
        /// <param name="end">
        /// the <see langword="double" /> value holding the end of the area where that model happens.
        /// </param>
        ///
        public Bap(Baj coreCalculator, WMM model, double start, double end)
        {
            // The constant model is the default time model. It never reports "no effect" and
            // always yields 1, so until a(WMM) replaces it, time neither switches this calculator
            // off nor scales it.
            timeModel = X;
            this.coreCalculator = coreCalculator;
            this.model = model;
            modelStart = start;
            modelEnd = end;
            modelLength = end - start;
            // modelLength is the divisor in a(double), so equal start and end would give infinite
            // or NaN model inputs. A negative length is accepted and runs the model backwards over
            // the range.
            if (modelLength == 0.0)
            {
                throw new System.ArgumentException("Length must not be 0");
            }
        }
        /// <summary>
        /// These are shared, stateless model instances, so one instance can serve any number of
        /// calculators.
        /// </summary>
        public static readonly WMM D = new LinearModel();
        public static readonly WMM B = new LinearNegModel();
        public static readonly WMM X = new ConstantModel();
        public static readonly WMM G = new QuadModel();
        public static readonly WMM bww = new QuadNegModel();
        public static readonly WMM bwx = new CubicModel();
        public static readonly WMM bwy = new CubicNegModel();
        public static readonly WMM O = new SqrtModel();
        public static readonly WMM A = new SqrtNegModel();
        public static readonly WMM I = new LinearHalfModel();
        public static readonly WMM M = new LinearHalfNegModel();
        public static readonly WMM w = new LinearThreeQuartersModel();
        public static readonly WMM y = new LinearThreeQuartersNegModel();
        public static readonly WMM E = new LinearDecreasingHalfModel();

        /// <summary>
        /// This array lists every shared model, with the constant model first.
        /// </summary>
        public static readonly WMM[] x = new WMM[]
        {
            X,
            D,
            B,
            O,
            A,
            G,
            bww,
            bwx,
            bwy,
            I,
            M,
            w,
            y,
            E
        };
        
        /// <summary>
        /// Yields 0 for inputs up to 0 and the input itself above that. There is no upper clamp, so
        /// 1.5 yields 1.5.
        /// </summary>
        private sealed class LinearModel : WMM
        {
            
            public LinearModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return value;
            }
            
            public bool EA(double value)
            {
                return value <= 0;
            }
            
            public String ak()
            {
                return "Linear";
            }
        }
        
        /// <summary>
        /// Yields 1 - value below 1 and 0 from 1 on. Negative inputs go above 1, for example -0.5
        /// yields 1.5.
        /// </summary>
        private sealed class LinearNegModel : WMM
        {
            
            public LinearNegModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return 1 - value;
            }
            
            public bool EA(double value)
            {
                return value >= 1;
            }
            
            public String ak()
            {
                return "Linear Neg";
            }
        }
        
        /// <summary>
        /// Yields 1 for every input and is never inactive.
        /// </summary>
        private sealed class ConstantModel : WMM
        {
            
            public ConstantModel()
            {
            }
            
            public double Ek(double value)
            {
                return 1;
            }
            
            public bool EA(double value)
            {
                return false;
            }

            public String ak()
            {
                return "Constant";
            }
        }
        
        /// <summary>
        /// Non-positive inputs are cut to 0. Otherwise the result is the square, for example 0.5
        /// yields 0.25.
        /// </summary>
        private sealed class QuadModel : WMM
        {
            
            public QuadModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return value * value;
            }
            
            public bool EA(double value)
            {
                return value <= 0;
            }
            
            public String ak()
            {
                return "Quad";
            }
        }
        
        /// <summary>
        /// Yields (1 - value)² below 1, for example 0.25 yields 0.5625, and 0 from 1 on.
        /// </summary>
        private sealed class QuadNegModel : WMM
        {
            
            public QuadNegModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return (1 - value) * (1 - value);
            }
            
            public bool EA(double value)
            {
                return value >= 1;
            }
            
            public String ak()
            {
                return "Quad Neg";
            }
        }
        
        /// <summary>
        /// The cutoff matters here because the cube of a negative input would be negative. With it,
        /// such inputs yield 0, and 0.5 yields 0.125.
        /// </summary>
        private sealed class CubicModel : WMM
        {
            
            public CubicModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return value * value * value;
            }
            
            public bool EA(double value)
            {
                return value <= 0;
            }
            
            public String ak()
            {
                return "Cubic";
            }
        }
        
        /// <summary>
        /// Yields (1 - value)³ below 1, for example 0.5 yields 0.125, and 0 from 1 on.
        /// </summary>
        private sealed class CubicNegModel : WMM
        {
            
            public CubicNegModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return (1 - value) * (1 - value) * (1 - value);
            }
            
            public bool EA(double value)
            {
                return value >= 1;
            }
            
            public String ak()
            {
                return "Cubic Neg";
            }
        }
        
        /// <summary>
        /// The cutoff keeps non-positive inputs away from the helper call and yields 0 for them.
        /// </summary>
        private sealed class SqrtModel : WMM
        {
            
            public SqrtModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return pI.B(value, 'ɫ', 537);
            }
            
            public bool EA(double value)
            {
                return value <= 0;
            }
            
            public String ak()
            {
                return "Sqrt";
            }
        }
        
        /// <summary>
        /// The cutoff keeps 1 - value positive whenever the helper call is reached.
        /// </summary>
        private sealed class SqrtNegModel : WMM
        {
            
            public SqrtNegModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return pI.B(1 - value, 'Ό', 1022);
            }
            
            public bool EA(double value)
            {
                return value >= 1;
            }
            
            public String ak()
            {
                return "Sqrt Neg";
            }
        }
        
        /// <summary>
        /// Yields 0 up to 0.5 and rises from there: 0.75 yields 0.5 and 1 yields 1.
        /// </summary>
        private sealed class LinearHalfModel : WMM
        {
            
            public LinearHalfModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return (2 * value - 1);
            }
            
            public bool EA(double value)
            {
                return value <= 0.5;
            }
            
            public String ak()
            {
                return "Linear 0.5";
            }
        }
        
        /// <summary>
        /// Yields 1 - 2·value below 0.5: 0 yields 1 and 0.25 yields 0.5. The result meets 0 at the
        /// cutoff, so there is no jump.
        /// </summary>
        private sealed class LinearHalfNegModel : WMM
        {
            
            public LinearHalfNegModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return (-2 * value + 1);
            }
            
            public bool EA(double value)
            {
                return value >= 0.5;
            }
            
            public String ak()
            {
                return "Linear 0.5 NEG";
            }
        }
        
        /// <summary>
        /// Yields 0 up to 0.75, then 4·value - 3: 0.875 yields 0.5 and 1 yields 1.
        /// </summary>
        private sealed class LinearThreeQuartersModel : WMM
        {
            
            public LinearThreeQuartersModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return 4 * value - 3;
            }
            
            public bool EA(double value)
            {
                return value <= 0.75;
            }
            
            public String ak()
            {
                return "Linear 0.75";
            }
        }
        
        /// <summary>
        /// Yields 1 - 4·value/3 below 0.75: 0 yields 1 and 0.375 yields 0.5. The result reaches 0
        /// exactly at the cutoff.
        /// </summary>
        private sealed class LinearThreeQuartersNegModel : WMM
        {
            
            public LinearThreeQuartersNegModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return (-4 * value / 3 + 1);
            }
            
            public bool EA(double value)
            {
                return value >= 0.75;
            }
            
            public String ak()
            {
                return "Linear 0.75 NEG";
            }
        }
        
        /// <summary>
        /// Yields 1 - value/2 below 2, for example 1 yields 0.5, and 0 from 2 on. This is the only
        /// model whose range extends past 1.
        /// </summary>
        private sealed class LinearDecreasingHalfModel : WMM
        {
            
            public LinearDecreasingHalfModel()
            {
            }
            
            public double Ek(double value)
            {
                if (EA(value))
                {
                    return 0;
                }
                return (1 - value / 2);
            }
            
            public bool EA(double value)
            {
                return value >= 2;
            }
            
            public String ak()
            {
                return "Linear Dec 0.5";
            }
        }
        
        /// <summary>
        /// Ek gives the weight for an input. EA reports inputs where the model has no effect, and
        /// every model shown returns 0 from Ek for those inputs.
        /// </summary>
        public interface WMM
        {
            
            double Ek(double value);
            
            String ak();

            bool EA(double value);
        }
        
        /// <summary>The model effective for <see langword="this" />.</summary>
        /// <returns>the model</returns>
        public WMM c()
        {
            return timeModel;
        }
        
        /// <summary>Set the model for <see langword="this" />.</summary>
        /// <param name="value">
        /// The model to set.
        /// </param>
        public void a(WMM value)
        {
            timeModel = value;
        }
        
        /// <summary>Calculates the result of the decorated calculator, scaled by the model, the time model and the factor.</summary>
        public Bad MM(Baq nodeData, BaM context, BaI result)
        {
            // This check runs before the decorated calculator, so an inactive time model or a zero
            // factor skips its work and returns result with whatever it already held.
            if (IsInactive(context))
            {
                return result;
            }
            // The cast requires the decorated calculator to hand back a BaI.
            BaI scaled = (BaI)coreCalculator.MM(nodeData, context, result);
            // The distance model and factor set the length first; the time weight then multiplies
            // the already rescaled vector.
            a(scaled);
            ApplyTimeModel(context, scaled);
            return scaled;
        }
        
        /// <summary>Scales all of the components of the vector with the effect of the time model.</summary>
        /// <param name="context">
        /// The context that holds the time
        /// </param>
        /// <param name="vector">
        /// The vector that holds the components
        /// </param>
        private void ApplyTimeModel(BaM context, BaI vector)
        {
            vector.EM(p(context.h()));
        }
        
        /// <summary>Checks if the calculation has no effect.</summary>
        /// <param name="context">
        /// The context to check.
        /// </param>
        /// <returns> <code>true</code>, if the time model yields no effect
        /// or the factor is 0; <code>false</code> otherwise.
        /// </returns>
        private bool IsInactive(BaM context)
        {
            return timeModel.EA(context.h()) || factor == 0;
        }
        
        /// <summary>Scales the vector according to the model and the factor.</summary>
        /// <param name="vector">
        /// The vector to scale
        /// </param>
        internal void a(BaI vector)
        {
            // A zero factor clears the vector instead of dividing through the steps below.
            if (factor == 0)
            {
                vector.oq();
                return;
            }
            double length = vector.oB();
            // A zero vector has no direction to keep and would divide by zero, so it is left as it
            // is.
            if (length == 0)
            {
                return;
            }
            double effect = a(length);
            if (effect == 0)
            {
                vector.oq();
                return;
            }
            // Keeps the direction and sets the length to effect·factor. Example: start 0, end 10,
            // linear model, factor 2 and vector (3,4,0) of length 5 give effect 0.5 and scale 0.2,
            // so the result is (0.6,0.8,0) of length 1.
            double scale = effect * factor / length;
            vector.ey(vector.ex() * scale);
            vector.e0(vector.ez() * scale);
            vector.e2(vector.e1() * scale);
        }
        
        /// <summary>Returns the actual model effect value according to the start and the end of it
        /// where the  <see cref="WMM" /> should happen.</summary>
        /// <param name="value">
        /// The value to evaluate.
        /// </param>
        /// <returns>the effect of the model at the given value</returns>
        internal double a(double value)
        {
            // Maps value onto the model's input range. For example, start 2 and end 6 map 4 to
            // 0.5, 6 to 1 and 8 to 1.5.
            return model.Ek((value - modelStart) / modelLength);
        }

        /// <summary>Returns the effect of the time model at the given value.</summary>
        /// <param name="value">
        /// The value to evaluate.
        /// </param>
        /// <returns>the effect of the timemodel at the given value</returns>
        internal double p(double value)
        {
            return timeModel.Ek(value);
        }
        
        /// <summary>Returns the end of the area where the model happens.</summary>
        /// <returns>value at the end of the model.</returns>
        internal double U()
        {
            return modelEnd;
        }
        
        /// <summary>Returns the model.</summary>
        /// <returns>the model.</returns>
        public WMM f()
        {
            return model;
        }

        /// <summary>Gets the factor.</summary>
        /// <returns>the factor</returns>
        public double e()
        {
            return factor;
        }
        
        /// <summary>
        /// Sets the factor to the new value
        /// </summary>
        /// <param name="value">
        /// The value
        /// </param>
        public void b(double value)
        {
            factor = value;
        }
        
        /// <summary>Returns the start of the  <see cref="WMM" /> function.</summary>
        /// <returns>value al its start.</returns>
        internal double T()
        {
            return modelStart;
        }
        
        /// <summary>Gets the decorated calculator</summary>
        /// <returns>the decorated calculator</returns>
        public Baj d()
        {
            return coreCalculator;
        }
        
        public override System.String ToString()
        {
            object[] parts = new object[9];
            parts[0] = "WeightedCalculator{coreCalculator=";
            parts[1] = coreCalculator;
            parts[2] = ", factor=";
            parts[3] = factor;
            parts[4] = ", model=";
            parts[5] = model;
            parts[6] = ", timeModel=";
            parts[7] = timeModel;
            parts[8] = "}";
            return pI.W(parts, 'ʯ', 733);
        }
    }
}
