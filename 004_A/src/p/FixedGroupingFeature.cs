/*
 * Wires fixed-group handling into a layout when VV runs. After base.VV and x, it adds a
 * FixedGroupBoundsStage through Xh.G and a FixedGroupForceStage through layout.b. It then adds,
 * through layout.o, a CleanupStage holding that same force stage, so its Cleanup undoes what ia
 * registered.
 */
namespace p {
    sealed class FixedGroupingFeature : GcV {
        public override void VV(GQu layout) {
            base.VV(layout);
            x(layout, typeof(Gcl));
            ((Xh) layout).G((uy) new FixedGroupBoundsStage());
            FixedGroupForceStage forceStage = new FixedGroupForceStage(layout);
            layout.b((Guy) forceStage);
            layout.o(new FixedGroupingFeature.CleanupStage(forceStage));
        }

        public FixedGroupingFeature() {
        }

        /// <summary>
        /// Both the bounds stage and the force stage look up fixed-group data under this key.
        /// </summary>
        public static readonly object FixedGroupNodeDpKey = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

        sealed class CleanupStage : Guy {
            readonly FixedGroupForceStage forceStage;

            public CleanupStage(FixedGroupForceStage forceStage) {
                this.forceStage = forceStage;
            }

            public void ia(GuO context, Gut graphInfo) {
                this.forceStage.Cleanup(graphInfo);
            }
        }
    }
}
