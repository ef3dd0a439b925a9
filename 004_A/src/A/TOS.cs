/*
 * Runs a compaction pipeline over a KGS. S(IEE) builds a type 0 and a type 1 KOS, runs the
 * optional preCompactor, then compactor, then an OOS post step unless mode is 3, and records each
 * stage's time from a PNS. It then writes an RY per original KSE into the result. segments and
 * compactor must be set before S(IEE) runs.
 */
namespace A
{
    internal class TOS
    {
        public virtual void S(KGS segments)
        {
            this.segments = segments;
        }

        public virtual void S(AOS compactor)
        {
            this.compactor = compactor;
        }

        public virtual void S(MOS preCompactor)
        {
            this.preCompactor = preCompactor;
        }

        public virtual int T()
        {
            return mode;
        }

        public virtual void S(int mode)
        {
            this.mode = mode;
        }

        public virtual bool P()
        {
            return option;
        }

        public virtual void S(bool option)
        {
            this.option = option;
        }

        public virtual void S(IEE result)
        {
            PNS timer = new PNS();
            KOS xConstraints = new KOS(0, segments);
            KOS yConstraints = new KOS(1, segments);
            // KOS construction, including building both constraint sets, counts as setup time.
            setupTime = (int)timer.L();
            timer.V();
            if (preCompactor != null)
            {
                preCompactor.R(segments, xConstraints, yConstraints);
                preCompactionTime = (int)timer.L();
                timer.V();
            }
            compactor.R(segments, xConstraints, yConstraints);
            compactionTime = (int)timer.L();
            timer.V();
            // With the default mode 3, the post step is skipped and postCompactionTime is not
            // updated.
            if (mode != 3)
            {
                OOS postCompactor = new OOS();
                postCompactor.S(mode);
                postCompactor.R(segments, xConstraints, yConstraints);
                postCompactionTime = (int)timer.L();
            }
            for (REE nodes = segments.Q().IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                // x comes from the type 0 constraints and y from the type 1 constraints, each read
                // through the node's WOS.
                int y = yConstraints.S(node).Q();
                int x = xConstraints.S(node).Q();
                result.H(node, new RY((double)x, (double)y));
            }
            // F runs only after the coordinates are read, because it drops each KOS's graph and
            // matrix.
            yConstraints.F();
            xConstraints.F();
        }

        public static void S(KOS constraints, string title)
        {
        }

        public virtual int L()
        {
            return setupTime;
        }

        public virtual int R()
        {
            return preCompactionTime;
        }

        public virtual int K()
        {
            return compactionTime;
        }

        public virtual int S()
        {
            return postCompactionTime;
        }

        public const int bbb = 0;

        public const int bbc = 1;

        public const int bbd = 2;

        public const int bbe = 3;

        private KGS segments;

        private MOS preCompactor;

        private AOS compactor;

        private bool option;

        private int setupTime;

        private int preCompactionTime;

        private int compactionTime;

        private int postCompactionTime;

        /// <summary>
        /// Starts at 3, the value that skips the OOS step. The constants bbb to bbe name the values
        /// 0 to 3.
        /// </summary>
        private int mode = 3;
    }
}
