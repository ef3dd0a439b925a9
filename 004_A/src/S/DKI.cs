/*
 * Abstract base whose keyed setters for object, bool, double and int values discard their input,
 * while the matching getters return null, false, 0.0 or 0.
 */
namespace S
{
	public abstract class DKI : eX
	{
		public virtual void h(object key, object value)
		{
		}
		public virtual object u(object key)
		{
			return null;
		}
		public virtual void C(object key, bool value)
		{
		}
		public virtual bool q(object key)
		{
			return false;
		}
		public virtual void y(object key, double value)
		{
		}
		public virtual double k(object key)
		{
			return 0.0D;
		}
		public virtual void G(object key, int value)
		{
		}
		public virtual int m(object key)
		{
			return 0;
		}
	}

}
