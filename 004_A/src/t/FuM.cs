/*
 * Keyed store accepting only rB keys in yh; G writes values and t reads them back.
 */
namespace t
{
	using zaldaNia.jalsaTro.Algorithms;
	
	internal sealed class FuM : lY
	{
		private lQ map;
		
		public FuM()
		{
			map = new lQ();
		}

		public override bool yh( object key )
		{
			if ( key is rB )
				return true;
			else 
				return false;
		}

		public override object t( object key )
		{
			return map.tZ( key );
		}

		public void G( rB key, object value )
		{
			map.J( key, value );
		}
	}
}
