namespace A
{
    /// <summary>
    /// Penalizes points that lie in registered boxes, weighted by the factor of each box.
    /// </summary>
    internal class GTC : RO
    {
        private double labelCrossingCost;
        private bool active;

        public GTC()
        {
        }

        protected internal override void NE(IW context)
        {
            base.NE(context);
            labelCrossingCost = EE.EE.U.WE;
            active = labelCrossingCost > 0;
        }

        internal override void RE(KO path, PW target, CW[] steps, SG[] segments, double[] penalties, double[] weights)
        {
            // Computed even when inactive; ComputeCosts then returns zero, which is still logged.
            double costs = ComputeCosts(target);
            JE("punish node label crossing", costs, false);
            if (costs > 0)
                JVC.P(penalties, costs);
        }

        /// <summary>
        /// Computes the costs for a given point.
        /// </summary>
        private double ComputeCosts(PW point)
        {
            if (!active)
                return 0;
            // Factors stored under EW.T by the edge-box helper; a point outside every box has none
            // and costs nothing.
            var factors = (DBE)point.I(EW.T);
            if (factors == null || factors.Count == 0)
                return 0;
            double costs = 0;
            for (var it = factors.HE(); it.I;)
            {
                var factor = (double?)it.Z();
                // Each box adds its factor times the cost; factors 1 and 0.5 with cost 2 give 3.
                costs += MAC.V(factor)*labelCrossingCost;
            }
            return costs;
        }
    }
}
