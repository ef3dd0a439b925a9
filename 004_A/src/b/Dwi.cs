/*
 * Holds VRd, an immutable record built from a data object, a cell and six doubles, all fixed at
 * construction.
 */
namespace B
{
    internal static class Dwi
    {
        internal sealed class VRd
        {
            private readonly DDE data;
            private readonly DMV cell;
            private readonly double firstValue;
            private readonly double secondValue;
            private readonly double thirdValue;
            private readonly double fourthValue;
            private readonly double fifthValue;
            private readonly double sixthValue;

            /// <summary>
            /// The DMD argument is kept in a DDE field and handed back by e(); a() returns the
            /// cell.
            /// </summary>
            public VRd(DMD data, DMV cell, double firstValue, double secondValue, double thirdValue, double fourthValue, double fifthValue, double sixthValue)
            {
                this.data = data;
                this.cell = cell;
                this.firstValue = firstValue;
                this.secondValue = secondValue;
                this.thirdValue = thirdValue;
                this.fourthValue = fourthValue;
                this.fifthValue = fifthValue;
                this.sixthValue = sixthValue;
            }

            public DDE e()
            {
                return data;
            }

            public DMV a()
            {
                return cell;
            }

            /// <summary>
            /// The accessor letters do not follow argument order: h, c and b return the first three
            /// values, and g, f and d return the fourth, fifth and sixth.
            /// </summary>
            public double g()
            {
                return fourthValue;
            }

            public double f()
            {
                return fifthValue;
            }

            public double d()
            {
                return sixthValue;
            }

            public double h()
            {
                return firstValue;
            }

            public double c()
            {
                return secondValue;
            }

            public double b()
            {
                return thirdValue;
            }
        }
    }
}
