/*
 * Gives keyed get and set pairs for objects, booleans, doubles and ints empty bodies: setters drop
 * the value and getters return null, false, 0.0 or 0, so subclasses override only what they keep.
 */
namespace O
{
	public abstract class AAE:Ds
    {
		public virtual void u(object key, object value) {}
    
		public virtual object p(object key)
		{
			return null;
		}
    
		public virtual void C(object key, bool value) {}
    
		public virtual bool z(object key)
		{
			return false;
		}
    
		public virtual void S(object key, double value) {}

		public virtual double K(object key)
		{
			return 0.0;
		}

		public virtual void N(object key, int value) {}
    
		public virtual int G(object key)
		{
			return 0;
		}
    
		protected AAE() {}
	}
}
