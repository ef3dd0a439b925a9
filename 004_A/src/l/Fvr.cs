/*
 * Orders Fz edges at a reference uA node by a value of each edge's other end. dataProvider.U
 * yields a Wg.bW for that node, whose e() is cast to Wg.bS, and the O values are compared with the
 * smaller first.
 */
using System.Collections;

namespace l
{
	
	internal sealed class Fvr : IComparer
	{
		
		private uA reference;
		
		private Fs dataProvider;
		
		public Fvr(uA node, Fs provider)
		{
			reference = node;
			dataProvider = provider;
		}
		
		public int Compare(object first, object second)
		{
			Fz firstEdge = (Fz) first;
			Fz secondEdge = (Fz) second;
			
			uA firstOpposite = firstEdge.Q(reference);
			uA secondOpposite = secondEdge.Q(reference);
			Wg.bW firstData = (Wg.bW) dataProvider.U(firstOpposite);
			Wg.bW secondData = (Wg.bW) dataProvider.U(secondOpposite);
			double firstValue = ((Wg.bS) firstData.e()).O;
			double secondValue = ((Wg.bS) secondData.e()).O;
			
			
			if (firstValue < secondValue)
			{
				return -1;
			}
			if (firstValue > secondValue)
			{
				return 1;
			}
			
			return 0;
		}
	}
}
