using System;
namespace W
{
	/// <summary> 
	/// Base class for maps whose setters throw a NotSupportedException.
	/// </summary>
	/// <seealso cref="cH" />
	public abstract class Klv:cH
	{
		/// <summary> 
		/// Not supported.
		/// </summary>
		/// <exception cref="System.NotSupportedException">always.</exception>
		public virtual void  V(System.Object key, System.Object value)
		{
			throw new System.NotSupportedException();
		}
		
		/// <summary> 
		/// Not supported.
		/// </summary>
		/// <exception cref="System.NotSupportedException">always.</exception>
		public virtual void  T(System.Object key, int value)
		{
			throw new System.NotSupportedException();
		}
		
		/// <summary> 
		/// Not supported.
		/// </summary>
		/// <exception cref="System.NotSupportedException">always.</exception>
		public virtual void  k(System.Object key, double value)
		{
			throw new System.NotSupportedException();
		}
		
		/// <summary> 
		/// Not supported.
		/// </summary>
		/// <exception cref="System.NotSupportedException">always.</exception>
		public virtual void  i(System.Object key, bool value)
		{
			throw new System.NotSupportedException();
		}
		
		/// <summary>
		/// Read-only maps report false for every key.
		/// </summary>
		public virtual bool A(System.Object a)
		{
			
			return false;
		}
	}
}
