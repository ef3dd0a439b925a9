/*
 * Abstract base that holds a replaceable item list and two settable references, returns the list
 * only through pT.I, and leaves UR to subclasses.
 */
namespace @l
{
	internal abstract class nDB : nDX
	{
		protected DX bzh;
		protected nDV l;
		protected nDy m;

		public nDB()
		{
			bzh = new DB();
		}

		public abstract void UR(nne context);

		[System.Runtime.CompilerServices.SpecialName]
		public virtual DX e()
		{
			return pT.I(bzh);
		}

		public virtual void UK(DX items)
		{
			// Clearing first means UK replaces the earlier contents rather than adding to them.
			bzh.Clear();
			bzh.f(items);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual nDV c()
		{
			return this.l;
		}

		public virtual void Uj(nDV value)
		{
			this.l = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual nDy d()
		{
			return m;
		}

		public virtual void Uz(nDy value)
		{
			m = value;
		}

		public virtual void iB()
		{
		}
	}
}
