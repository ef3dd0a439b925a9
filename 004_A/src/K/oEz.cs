/*
 * Decides when a layout run stops and reports how far it has come. jN returns true when @do().K is
 * below 2, when fB() exceeds n, or when c() reaches Y; otherwise it is true only when dp() is
 * below p and df() is below h. jG combines heat, iteration and time progress into a value clamped
 * to 0..1.
 */
namespace K
{
    internal class oEz : okn
    {
        public oEz() : this(0.05, 0.03)
        {
        }

        protected double p;

        protected double h;

        /// <summary>
        /// The MaxValue defaults mean no limit. Both a setters map 0 to MaxValue, and jG drops the
        /// iteration or time term at that value.
        /// </summary>
        protected int Y = int.MaxValue;

        protected long n = long.MaxValue;

        public oEz(double heatThreshold, double movementThreshold)
        {
            p = heatThreshold;
            h = movementThreshold;
        }

        public virtual double e()
        {
            return p;
        }

        public virtual void c(double value)
        {
            p = value;
        }

        public virtual double b()
        {
            return h;
        }

        public virtual void d(double value)
        {
            h = value;
        }

        public virtual int c()
        {
            return Y;
        }

        public virtual void a(int value)
        {
            if (value == 0)
            {
                Y = int.MaxValue;
                return;
            }

            Y = value;
        }

        public virtual long d()
        {
            return n;
        }

        public virtual void a(long value)
        {
            if (value == 0)
            {
                n = long.MaxValue;
                return;
            }

            n = value;
        }

        public virtual double jG(okw context)
        {
            if (jN(context))
            {
                return 1;
            }

            double range = 1 - p;
            // Maps dp() from 1 down to p onto 0 up to 1. With p 0.05 and dp() 0.525, this gives 1
            // − 0.475 / 0.95 = 0.5.
            double heatProgress = 1 - (context.d().dp() - p) / range;
            double iterationProgress = 0;
            if (Y > 0 && Y < int.MaxValue)
            {
                iterationProgress = (double) context.c() / Y;
            }

            double progress = YM.M(heatProgress, iterationProgress, '\u031F', 820);
            double timeProgress = 0;
            if (n > 0 && n < long.MaxValue)
            {
                timeProgress = (double) ((owv) (object) context.q()).fB() / n;
            }

            progress = YM.M(progress, timeProgress, '\u023D', 534);
            if (progress < 0)
            {
                progress = 0;
            }

            // Values above 1 become 0.9999999, just below the 1 returned once jN is true.
            if (progress > 1)
            {
                progress = 0.9999999;
            }

            return progress;
        }

        public virtual bool jN(okw context)
        {
            if (context.d().@do().K >= 2)
            {
                if (((owv) (object) context.q()).fB() > n)
                {
                    return true;
                }

                if (context.c() < Y)
                {
                    if (context.d().dp() < p)
                    {
                        return context.d().df() < h;
                    }

                    return false;
                }
            }

            return true;
        }
    }
}
