/*
 * A constraint that compares its stored ratio, which is 0.2 unless one is given, with the layout's
 * width-to-height ratio, and adjusts a vector by the resulting factor.
 */
namespace l
{
    internal sealed class Fcp : FYh
    {
        private double ratio;

        internal Fcp(double value)
        {
            ratio = value;
        }

        internal Fcp() : this(0.2)
        {
        }

        public FYW YY(FYJ context, FYY layout, FYt vector)
        {
            FYW z = context.h0();
            double factor = a(layout);
            // A factor that is NaN, is rejected by FAv.u or is below 1e-07 leaves the vector
            // untouched.
            if (double.IsNaN(factor) || FAv.u(factor, 209, 132) || factor < 1e-07) {
                return vector;
            }
            z.Me(layout.d().dj(), vector);
            // The arguments are the changes that multiply the x component by the factor and divide
            // the z component by it. With factor 2, ex 10 and ez 10 they are 10 and -5.
            vector.Yq(vector.ex() * factor - vector.ex(), vector.ez() / factor - vector.ez(), 0.0);
            return vector;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double a()
        {
            return ratio;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(double value)
        {
            ratio = value;
        }

        internal double a(FYY layout)
        {
            double width = layout.d().dg();
            double height = layout.d().dh();
            double z = width / height;
            return Feg.J(ratio / z, '\u0382', 993);
        }
    }
}
