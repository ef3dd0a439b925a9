using zaldaNia.jalsaTro.Algorithms;

namespace k
{
    /// <summary> Registers the helpers that handle fixed group nodes. </summary>
    internal sealed class FixedGroupingFeature : cMf
    {
        public override void WI(cNO layout)
        {
            // The base registration runs first. After it, the calculator, the helper and a cleanup
            // handler are added.
            base.WI(layout);
            w(layout, typeof(cMi));
            layout.D(new AlwaysApplicableCalculator());
            FixedGroupingHelper helper = new FixedGroupingHelper(layout);
            layout.b(helper);
            // The cleanup handler shares this helper instance, so it removes exactly what this
            // helper registered.
            layout.R(new FixedGroupingFeature.CleanupHandler(helper));
        }

        /// <summary> Key of the data provider that marks fixed group nodes. </summary>
        public static readonly object FixedGroupNodeDpKey = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

        private sealed class CleanupHandler : cNV
        {
            private readonly FixedGroupingHelper helper;

            public CleanupHandler(FixedGroupingHelper helper)
            {
                this.helper = helper;
            }

            // removes what the helper has registered
            public void gn(cND context, cNk model)
            {
                helper.Cleanup(model);
            }
        }
    }
}
