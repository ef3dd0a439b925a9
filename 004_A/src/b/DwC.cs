/*
 * Abstract base over wV whose keyed setters for object, bool, double and int values discard their
 * input and whose getters return null, false, 0.0 or 0, so a subclass overrides only the kinds it
 * stores.
 */
namespace B
{
	public abstract class DwC : wV
	{
		public virtual void m(object key, object value)
		{
		}

		public virtual object m(object key)
		{
			return null;
		}

		public virtual void p(object key, bool value)
		{
		}

		public virtual bool p(object key)
		{
			return false;
		}

		public virtual void N(object key, double value)
		{
		}

		public virtual double N(object key)
		{
			return 0.0;
		}

		public virtual void q(object key, int value)
		{
		}

		public virtual int q(object key)
		{
			return 0;
		}

		protected DwC()
		{
		}
	}
}
