/*
 * Sets up fixed-group handling on a layouter. After base.dS and t with YEM, it passes a new YNj to
 * layouter.q and a YNh to layouter.b. It then passes to layouter.m a qVM that calls r on that same
 * YNh instance.
 */
using zaldaNia.jalsaTro.Layout.Organic;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout;

namespace r {
    sealed class YNq : YEC {
        /// <summary>
        /// This is the key under which YNh and YNj look up the fixed-group provider.
        /// </summary>
        public static readonly object v = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

        public override void dS(YtG layouter) {
            base.dS(layouter);
            this.t(layouter, typeof(YEM));
            layouter.q(new YNj());
            YNh cNh2 = new YNh(layouter);
            layouter.b(cNh2);
            layouter.m(new qVM(cNh2));
        }

        #region Nested class: qVM
        private sealed class qVM : Yts {
            private readonly YNh handler;

            public qVM(YNh handler) {
                this.handler = handler;
            }

            public void OP(YtR context, YtP model) {
                handler.r(model);
            }
        }
        #endregion
    }
}
