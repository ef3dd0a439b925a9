/*
 * Base for an object that holds an item collection plus eWy and eWU references, with IF left
 * abstract and Fh as an empty hook.
 */
namespace m
{
	internal abstract class eWq : eWf
	{
		protected WU bsy;

		protected eWy bsz;

		protected eWU bta;

		public eWq()
		{
			bsy = new Wz();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual WU e()
		{
			return Ti.p(bsy);
		}

		public virtual void Iy(WU items)
		{
			// The same bsy instance is kept: it is cleared and then handed the new items through
			// g, so the passed collection itself is not stored.
			bsy.Clear();
			bsy.g((WG)items);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual eWy c()
		{
			return bsz;
		}

		public virtual void IB(eWy value)
		{
			bsz = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual eWU d()
		{
			return bta;
		}

		public virtual void IJ(eWU value)
		{
			bta = value;
		}

		public abstract void IF(eeR context);

		public virtual void Fh()
		{
		}
	}
}
