/*
 * Adds a per-node push. wN copies the record's h7() direction into result, calls bC, scales it
 * through jQ by (1 − h9()) × strength × factor, and hands result to the record's b. For example,
 * h9 0.25, strength 2 and factor 100 give 150.
 */
namespace K
{
    internal sealed class owM : oEl
    {
        private double factor;

        internal owM() : this(100)
        {
        }

        internal owM(double factor)
        {
            this.factor = factor;
        }

        public double a()
        {
            return factor;
        }

        public void a(double value)
        {
            factor = value;
        }

        public void wN(okf.alp nodeLayout, okw context, okM result)
        {
            // Nothing is written for a zero h6(), an h9() equal to 1, a zero strength, or when
            // direction.eu() is true.
            if (nodeLayout.h6() == 0)
            {
                return;
            }

            if (nodeLayout.h9() == 1)
            {
                return;
            }

            double strength = YM.a(nodeLayout.h6(), '\u03AD', 902);
            if (strength == 0)
            {
                return;
            }

            okg direction = nodeLayout.h7();
            if (direction.eu())
            {
                return;
            }

            result.wI(direction.ex(), direction.ez(), direction.e1());
            result.bC();
            result.jQ((1 - nodeLayout.h9()) * strength * factor);
            nodeLayout.b((okg) result);
        }
    }
}
