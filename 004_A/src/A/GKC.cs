/*
 * A PO over a VAC map: W accepts only CY holders, Q hands any holder to map.M, and R hands
 * CY-keyed values to map.D.
 */
using System;
namespace A
{
	internal class GKC : PO
	{
		private VAC map;
		
		public GKC()
		{
			map = new VAC();
		}
		
		public override bool W(System.Object dataHolder)
		{
			if (dataHolder is CY)
				return true;
			return false;
		}
		
		public override System.Object Q(System.Object dataHolder)
		{
			return map.M(dataHolder);
		}
		
		public virtual void R(CY key, System.Object value)
		{
			map.D(key, value);
		}
	}
}
