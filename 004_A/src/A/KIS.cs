namespace A
{
	/// <summary>
	/// Feature that holds the contents of group nodes together by hull forces.
	/// </summary>
	internal class KIS : XVS
	{

		/// <summary>
		/// Data provider key that selects the group nodes whose contents are held together.
		/// </summary>
		public static readonly object S = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

		public override void K(ZIS layouter)
		{
			// The base call runs first, then the LAS requirement, the extra force and the hull
			// stage are registered.
			base.K(layouter);
			base.S(layouter, typeof(LAS));
			layouter.AK(new VZS());

			AIS hullStage = new AIS(layouter);
			// The hull stage runs as an initial stage. Its cleanup runs as a finishing stage, so
			// the node map and force stage it creates are released after the steps.
			layouter.P(hullStage);
			layouter.I(new HullCleanupStage(hullStage));
		}

		private sealed class HullCleanupStage : YNS
		{
			private readonly AIS hullStage;

			public HullCleanupStage(AIS hullStage)
			{
				this.hullStage = hullStage;
			}

			public void CE(VAS state, JIS organicGraph)
			{
				this.hullStage.S(organicGraph);
			}
		}
	}
}
