/*
 * Base NXR whose setters do nothing and whose getters return null, false or 0, so subclasses such
 * as UnitCosts override only the accessors they use.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public abstract class YAR : NXR
	{

		protected YAR()
		{
		}

		public virtual void D(object R, object L)
		{}

		public virtual object O(object R)
		{
			return null;
		}

		public virtual void Z(object R, bool L)
		{}

		public virtual bool K(object R)
		{
			return false;
		}

		public virtual void Q(object R, double L)
		{}

		public virtual double G(object R)
		{
			return 0;
		}

		public virtual void P(object R, int L)
		{}

		public virtual int F(object R)
		{
			return 0;
		}
	}
}
