/*
 * Feature setup: vv runs the base setup, calls U with AYk, and registers an AjG, an Ajv handler
 * and an SBn wrapper on the layouter.
 */
namespace E
{
	sealed class AjQ : AYo
	{
		public override void vv(AAu layouter)
		{
			base.vv(layouter);
			U(layouter, typeof(AYk));
			layouter.A((Fv)new AjG());
			Ajv handler = new Ajv(layouter);
			layouter.b((AAj)handler);
			layouter.j(new AjQ.SBn(handler));
		}
		public AjQ()
		{
		}
		/// <summary>
		/// Key object for the fixed group node data provider.
		/// </summary>
		public static readonly object E = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";
		private sealed class SBn : AAj
		{
			private readonly Ajv handler;
			public SBn(Ajv handler)
			{
				this.handler = handler;
			}
			public void RJ(AAh context, AAF data)
			{
				// Passes every RJ call on to the shared Ajv handler's P with the data.
				this.handler.P(data);
			}
		}
	}
}
