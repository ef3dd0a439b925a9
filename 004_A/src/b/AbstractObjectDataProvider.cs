namespace b
{
	/// <summary>Base class for data maps that provides empty implementations of all getters and setters.
	/// </summary>
	public abstract class AbstractObjectDataProvider:Rb
	{
		/// <summary>
		/// Setters discard their value and getters return null, false or 0, so a subclass overrides
		/// only the kinds it stores.
		/// </summary>
		public virtual void  j(object key, System.Object data)
		{
		}
		
		public virtual System.Object j(object key)
		{
			return null;
		}
		
		public virtual void  V(object key, bool value)
		{
		}
		
		public virtual bool V(object key)
		{
			return false;
		}
		
		public virtual void  A(object key, double value)
		{
		}
		
		public virtual double A(object key)
		{
			return 0d;
		}
		
		public virtual void  T(object key, int value)
		{
		}
		
		public virtual int T(object key)
		{
			return 0;
		}
		
		protected AbstractObjectDataProvider()
		{
		}
	}
}
