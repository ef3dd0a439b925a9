/*
 * Runs the optional core layouter L from the base stage, then an inner UO stage whose layouter and
 * g value are exposed through M and m.
 */
namespace p
{
    public class Ljr : gB
    {
        private UO innerStage;

        public Ljr() : this((yr)new kS())
        {
        }

        /// <summary>
        /// innerStage must exist before M is assigned, because M writes into it.
        /// </summary>
        public Ljr(yr layouter)
        {
            innerStage = new UO();
            M = layouter;
        }

        /// <summary>
        /// Accepts a graph only if it is non-null, L is absent or accepts it, and M is set.
        /// </summary>
        public override bool rG(aq graph)
        {
            if (graph == null)
            {
                return false;
            }

            if (L != null && !L.rG(graph))
            {
                return false;
            }

            return !(M == null);
        }

        public override void rm(aq graph)
        {
            yr coreLayouter = L;
            if (coreLayouter != null)
            {
                coreLayouter.rm(graph);
            }

            innerStage.rm(graph);
        }

        public virtual xO m
        {
            get
            {
                return innerStage.g;
            }

            set
            {
                innerStage.g = value;
            }
        }

        public virtual yr M
        {
            get
            {
                return innerStage.L;
            }

            set
            {
                innerStage.L = value;
            }
        }
    }
}
