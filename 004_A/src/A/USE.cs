namespace A
{
	/// <summary> Base class for maps whose accessors store nothing and return default values.
	/// </summary>
	public abstract class USE : XBE
	{
		protected USE()
		{
		}
		
		public virtual void H(object key, object value)
		{
		}
		
		public virtual object Q(object key)
		{
			return null;
		}
		
		public virtual void U(object key, bool value)
		{
		}
		
		public virtual bool M(object key)
		{
			return false;
		}
		
		public virtual void O(object key, double value)
		{
		}
		
		public virtual double D(object key)
		{
			return 0d;
		}
		
		public virtual void G(object key, int value)
		{
		}
		
		public virtual int J(object key)
		{
			return 0;
		}
	}
}
