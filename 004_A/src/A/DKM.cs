/*
 * Sets up a weighted calculator over lengths 0 to 50 with time model P, sets amz's time model to
 * linear, and wraps base calculators in GBM.
 */
namespace A
{
	internal class DKM : RQM
	{
		public DKM()
		{
			this.ana = new AAM(new GBM(new XPM()), AAM.auy, 0, 50);
			this.ana.S(AAM.P);
			this.amz.S(AAM.auy);
		}

		internal override LIM V()
		{
			return new GBM((XPM) base.V());
		}

		protected override void U(DOM graph)
		{
			base.U(graph);
			this.S(graph, typeof(TDM));
		}
	}
}
