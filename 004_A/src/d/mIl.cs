/*
 * Registers the grouping feature on an algorithm: an mIT, an mIQ bound to it, and a RestoreStage
 * whose bT calls that mIQ's B.
 */
namespace d
{
	internal sealed class mIl : mRy
	{
		/// <summary>
		/// mIQ.r uses this key to look up the group provider on the graph.
		/// </summary>
		public static readonly object x = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";
		public override void Rk(mmN algorithm)
		{
			base.Rk(algorithm);
			O(algorithm,  typeof(mRU));
			algorithm.w(new mIT());
			mIQ feature = new mIQ(algorithm);
			algorithm.b(feature);
			algorithm.F(new mIl.RestoreStage(feature));
		}
		private sealed class RestoreStage :  mmW
		{
			private readonly  mIQ feature;
			public RestoreStage(mIQ owner)
			{
				feature = owner;
			}
			public void bT(mmB context, mmD layout)
			{
				feature.B(layout);
			}
		}
	}
}
