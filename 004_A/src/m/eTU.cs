/*
 * Adds fixed-group handling to a layout: after the base setup it registers eTG through w and an
 * eTq through b. It also adds a cleanup stage through rq that passes the same eTq's Y the layout
 * data.
 */
namespace m {
    using System;

    internal sealed class eTU : eWa {
        public static readonly Object S = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

        public eTU() {
        }

        public override void an(eeN layout) {
            base.an(layout);
            this.H(layout, typeof(eTL));
            layout.w(new eTG());
            eTq t = new eTq(layout);
            layout.b(t);
            layout.rq(new CleanupStage(t));
        }

        private sealed class CleanupStage : eeB {
            private readonly eTq feature;

            public CleanupStage(eTq feature) {
                this.feature = feature;
            }

            public void dg(eeR context, eeC data) {
                this.feature.Y(data);
            }
        }
    }
}
