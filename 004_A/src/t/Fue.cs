/*
 * Orders FZ objects ascending by the m weight of the BN.Fs inside the BN.FG that map returns for
 * each object's q(key).
 */
using System;

namespace t
{
	internal sealed class Fue : System.Collections.IComparer
	{
		rB key;
		FJ map;


		public Fue( rB key , FJ map )
		{
			this.key = key ;
			this.map = map ;
		}


		public int Compare( Object x , Object y )
		{
			FZ first = ( FZ ) x ;
			FZ second = ( FZ ) y ;
			rB firstKey = first.q( key );
			rB secondKey = second.q( key );
			BN.FG firstValue = ( BN.FG )map.t(firstKey);
			BN.FG secondValue = ( BN.FG )map.t(secondKey);
			double firstWeight = ( ( BN.Fs ) firstValue.e() ).m;
			double secondWeight = ( ( BN.Fs ) secondValue.e() ).m;
			// Equal weights return 0, so ties keep whatever order the sort gives them.
			if ( firstWeight < secondWeight )
			{
				return -1 ;
			}
			if ( firstWeight > secondWeight )
			{
				return 1 ;
			}
			return 0 ;
		}
	}
}
