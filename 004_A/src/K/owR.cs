/*
 * Installs the fixed-group feature on a layouter. It registers oEA and owh, adds one owQ through
 * b, and adds a wrapper through k whose rA calls x on that same owQ, so its per-run state is
 * released.
 */
namespace K
{
    internal sealed class owR : oEg
    {
        public override void jC(oki layouter)
        {
            base.jC(layouter);
            n(layouter, typeof(oEA));
            layouter.x((Ex) new owh());
            owQ feature = new owQ(layouter);
            layouter.b((okE) feature);
            layouter.k((okE) new aeR(feature));
        }

        private sealed class aeR : okE
        {
            private readonly owQ feature;

            public aeR(owQ feature)
            {
                this.feature = feature;
            }

            public void rA(okw context, okf layoutGraph)
            {
                feature.x(layoutGraph);
            }
        }

        /// <summary>
        /// Key that owQ.k looks up to find the provider.
        /// </summary>
        public static readonly object W = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";
    }
}
