/*
 * Forwards graph events to the grid. Events of the default type or type F call V with the node's
 * bounds, and type L calls I.
 */
namespace A
{
	internal class RZS : VEE
	{
		private NZS matrix = null;

		public RZS(NZS matrix)
		{
			this.matrix = matrix;
		}

		public virtual void L(TEE graphEvent)
		{
			if (graphEvent.T == default(SEE) || graphEvent.T == SEE.F)
			{
				KSE a = (KSE) graphEvent.R;
				FZE b = (FZE) a.H;
				this.matrix.V(a, b.JC(a));
			}
			if (graphEvent.T == SEE.L)
			{
				KSE c = (KSE) graphEvent.R;
				FZE o = (FZE) c.H;
				this.matrix.I(c, o.JC(c));
			}
		}
	}
}
