/*
 * Adds fixed-group handling to a layout. DKO is added via v, and a single DKM instance is added
 * both as a stage via b and, wrapped in CleanupStage, via M, so the cleanup reaches the state that
 * run left behind.
 */
namespace S {
    internal sealed class DKs : Deu {
        public override void hh(DDX layout) {
            base.hh(layout);
            W(layout, typeof(DeH));
            layout.v(new DKO());
            DKM stage = new DKM(layout);
            layout.b((DDD)stage);
            layout.M(new CleanupStage(stage));
        }
        /// <summary>
        /// Key of the fixed-group marker provider that DKM and DKO read from the graph.
        /// </summary>
        static public readonly object N = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";
        private sealed class CleanupStage : DDD {
            private readonly DKM stage;
            public CleanupStage(DKM stage) {
                this.stage = stage;
            }
            public void wR(DDe context, DDK layoutData) {
                stage.Q(layoutData);
            }
        }
    }
}
