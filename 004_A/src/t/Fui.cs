using System;

namespace t
{
	/// <summary>
	/// Maps only keys of type FG; any other key is reported as not accepted.
	/// </summary>
	internal sealed class Fui : lY
	{
		lQ values;


		public Fui()
		{
			values = new lQ() ;
		}


		public override bool yh(Object key)
		{
			return key is FG;
		}


		public override Object t(Object key)
		{
			return values.tZ(key);
		}


		/// <summary>Sets the specified value for the specified key.</summary>
		public void b(FG key, Object value)
		{
			values.J(key, value);
		}
	}
}
