/*
 * Combines several force sources for one node: a subclass supplies them through RO, and bb runs
 * each one into a shared scratch object and hands every result to force.fP.
 */
namespace b
{
	abstract internal class YUC : Ybz
	{
		private Ybs scratch;
		protected abstract RG RO(Ybd node, YbG context);
		public virtual Ybt bb(Ybd node, YbG context, Ybs force)
		{
			RG sources = this.RO(node, context);
			if (sources != null && !sources.l)
			{
				for (int index = 0; index < sources.C; index++)
				{
					Ybz source = (Ybz)sources.f(index);
					this.scratch.Rh();
					force.fP(source.bb(node, context, this.scratch));
				}
			}
			return force;
		}
		public YUC() : base()
		{
			this.scratch = new YLR();
		}
	}
}
