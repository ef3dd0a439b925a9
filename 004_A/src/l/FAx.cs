using l;

namespace l
{
	/// <summary>
	/// Enables the handling of fixed group nodes by registering the related data provider and processing steps.
	/// </summary>
	/// <seealso cref="T:l.FAO" />
	internal sealed class FAx : FcW
	{
		/// <summary>
		/// Key of the data provider that marks the fixed group nodes.
		/// </summary>
		public static readonly object d = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

		public override void SS(FYi layouter)
		{
			base.SS(layouter);
			// Registers the fixed group data provider key together with Fch so the layouter
			// recognises it.
			this.l(layouter, typeof(Fch));
			// FAp arranges the children of fixed groups before the force steps use the graph.
			layouter.t(new FAp());
			FAO aid = new FAO(layouter);
			layouter.b(aid);
			// The cleanup step releases what FAO registered; it holds the same FAO instance so J
			// sees its fields.
			layouter.J(new CleanupStep(aid));
		}

		private sealed class CleanupStep : FYu
		{
			private readonly FAO aid;

			public CleanupStep(FAO aid)
			{
				this.aid = aid;
			}

			public void eA(FYY context, FYc layout)
			{
				aid.J(layout);
			}
		}
	}
}
