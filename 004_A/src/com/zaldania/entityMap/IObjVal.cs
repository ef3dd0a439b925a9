using System;

namespace com.zaldania.entityMap 
{
	/// <summary>
	/// IObjVal defines the values for objects; they may be used for many objects.</summary>
	
	public interface IObjVal
	{
		/// <summary>
		/// Returns the value stored for x, x can be null in which case null should
		/// be returned. </summary>
		
		Object getValue ( Object x);
	}
}
