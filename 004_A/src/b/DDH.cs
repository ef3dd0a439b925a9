/*
 * Abstract base that keeps a wK collection plus a DDx and a DDF behind virtual accessors. um
 * refills that same collection in place, sJ is an empty hook, and subclasses must supply uC.
 */
namespace B
{
	internal abstract class DDH : DDj
	{
		protected wR q;
		protected DDx bvf;
		protected DDF h;
		[System.Runtime.CompilerServices.SpecialName]
		public virtual wR e()
		{
			return UF.d(q);
		}
		public virtual void um(wR items)
		{
			q.Clear();
			q.G(items);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DDx c()
		{
			return bvf;
		}
		public virtual void uL(DDx value)
		{
			bvf = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DDF d()
		{
			return h;
		}
		public virtual void uH(DDF value)
		{
			h = value;
		}
		public DDH()
		{
			q = new wK();
		}
		public virtual void sJ()
		{
		}
		public abstract void uC(DMM p0);
	}
}
