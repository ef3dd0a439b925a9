	namespace A
	{
		/// <summary>
		/// Adapter base class that implements all data access methods with empty
		/// default behavior. Inheritors override only the methods they need.
		/// </summary>
		public abstract class IJT:OXX
		{
			/// <summary>
			/// Creates a new instance.
			/// </summary>
			protected IJT()
			{
			}
			public virtual void M(object key, object value)
			{
			}
			public virtual object J(object key)
			{
				return null;
			}
			public virtual void U(object key, bool value)
			{
			}
			public virtual bool O(object key)
			{
				return false;
			}
			public virtual void L(object key, double value)
			{
			}
			public virtual double G(object key)
			{
				return 0d;
			}
			public virtual void K(object key, int value)
			{
			}
			public virtual int S(object key)
			{
				return 0;
			}
		}
	}
