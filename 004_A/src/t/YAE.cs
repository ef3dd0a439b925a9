/*
 * Rejects every set call with NotSupportedException and answers false from G, so a subclass
 * overrides only the value kinds it supports.
 */
namespace T
{
	public abstract class YAE : vB
	{
		public virtual void U(object obj, object v)
		{
			throw new System.NotSupportedException();
		}

		public virtual void I(object obj, int v)
		{
			throw new System.NotSupportedException();
		}

		public virtual void y(object obj, double v)
		{
			throw new System.NotSupportedException();
		}

		public virtual void N(object obj, bool v)
		{
			throw new System.NotSupportedException();
		}

		public virtual bool G(object obj)
		{
			return false;
		}

		protected YAE()
		{
		}
	}
}
