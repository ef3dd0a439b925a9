/*
 * Adjusts forces toward a target width-to-height ratio, which is 0.2 when no ratio is given.
 */
namespace n
{
    internal sealed class FBv : FFh
    {
        private double aspectRatio;

        internal FBv(double ratio)
        {
            aspectRatio = ratio;
        }

        internal FBv() : this(0.2)
        {
        }

        /// <summary>
        /// Returns the force untouched when BI.Md.F or FWR.X flag the factor or it is below 1e-07.
        /// Otherwise position.Qm is called with context.d().dj() and the force, and Bk then sets
        /// the force to x·factor − x and y / factor − y from its own components. Example: x 10, y
        /// 10 and factor 2 give 10 and −5.
        /// </summary>
        public FGz BB(FFG node, FGD context, FFF force)
        {
            FGz position = node.h0();
            double factor = a(context);
            if (BI.Md.F(factor, 'e', 92))
            {
                return force;
            }
            if (FWR.X(factor, 278, 'ń') || factor < 1e-07)
            {
                return force;
            }
            position.Qm(context.d().dj(), force);
            force.Bk(force.ex() * factor - force.ex(), force.ez() / factor - force.ez(), 0.0);
            return force;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double a()
        {
            return aspectRatio;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(double ratio)
        {
            aspectRatio = ratio;
        }

        /// <summary>
        /// The factor is the target ratio divided by the current width-to-height ratio of
        /// context.d(), passed through FGW.dVw.J.
        /// </summary>
        internal double a(FGD context)
        {
            double width = context.d().dg();
            double height = context.d().dh();
            double currentRatio = width / height;
            return FGW.dVw.J(aspectRatio / currentRatio, 736, 'ʍ');
        }
    }
}
