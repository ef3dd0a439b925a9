/*
 * A PO over a VAC map: W accepts only JKC holders, Q hands any holder to map.M, and R hands
 * JKC-keyed values to map.D.
 */
using System;
namespace A
{
	internal class WKC : PO
	{
		private VAC map;
		
		public WKC()
		{
			map = new VAC();
		}
		
		public override bool W(System.Object dataHolder)
		{
			if (dataHolder is JKC)
				return true;
			return false;
		}
		
		public override System.Object Q(System.Object dataHolder)
		{
			return map.M(dataHolder);
		}
		
		public virtual void R(JKC key, System.Object value)
		{
			map.D(key, value);
		}
	}
}
