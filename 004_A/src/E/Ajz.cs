namespace E
{
	using System;
	
	/// <summary> Data provider and acceptor whose getters return default values
	/// 	and whose setters ignore the given values.
	/// </summary>
	public abstract class Ajz:Yv
	{
		/// <seealso cref="DataProvider.set(Object,Object)">
		/// </seealso>
		public virtual void v(object a, object b)
		{
		}

		/// <seealso cref="DataProvider.get(Object)">
		/// </seealso>
		public virtual object E(object a)
		{
			// Getters return null, false or 0 for every key, so subclasses only override the
			// accessors they need.
			return null;
		}

		/// <seealso cref="DataAcceptor.setBool(Object,boolean)">
		/// </seealso>
		public virtual void q(object a, bool b)
		{
		}

		/// <seealso cref="DataProvider.getBool(Object)">
		/// </seealso>
		public virtual bool Z(object a)
		{
			return false;
		}

		/// <seealso cref="DataAcceptor.setDouble(Object,double)">
		/// </seealso>
		public virtual void x(object a, double b)
		{
		}

		/// <seealso cref="DataProvider.getDouble(Object)">
		/// </seealso>
		public virtual double L(object a)
		{
			return 0;
		}

		/// <seealso cref="DataAcceptor.setInt(Object,int)">
		/// </seealso>
		public virtual void O(object a, int b)
		{
		}

		/// <seealso cref="DataProvider.getInt(Object)">
		/// </seealso>
		public virtual int C(object a)
		{
			return 0;
		}
    }
}
