/*
 * Holds a list M, a bDM provider X and a bDf i behind virtual accessors; e returns Wq.l(M), and
 * subclasses supply hW.
 */
namespace q
{
	
	abstract class bDx : bDN
	{
		public virtual PJ e()
		{
			return Wq.l(this.M);
		}
		public virtual void  hy(PJ listView)
		{
			// M is cleared before U is called, so if listView is not a bW the cast throws
			// InvalidCastException and leaves M already empty.
			this.M.Clear();
			this.M.U((bW) listView);
		}
		public virtual bDM c()
		{
			return this.X;
		}
		public virtual void  hj(bDM provider)
		{
			this.X = provider;
		}
		public virtual bDf d()
		{
			return this.i;
		}
		public virtual void  hm(bDf context)
		{
			this.i = context;
		}
		public virtual void  fZ()
		{
		}
		public bDx()
		{
			this.M = new PG();
		}
		protected PJ M;
		protected bDM X;
		protected bDf i;
		public abstract void  hW(xi p0);
	}
}
