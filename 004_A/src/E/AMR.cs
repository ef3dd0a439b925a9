/*
 * Sorts Az items by the X of the nL.VS that nodeData.E returns for each item's y(node) result.
 */
using System.Collections;
using zaldaNia.Algorithms;

namespace E
{
	internal sealed class AMR : IComparer
	{
		private YG node;

		private Ax nodeData;

		public AMR(YG node, Ax nodeData)
		{
			this.node = node;
			this.nodeData = nodeData;
		}

		public int Compare(object obj, object obj2)
		{
			Az az = (Az)obj;
			Az az2 = (Az)obj2;
			YG yg = az.y(this.node);
			YG yg2 = az2.y(this.node);
			// Both casts must hold for every compared item, or Compare throws
			// InvalidCastException.
			nL.VR vr = (nL.VR)this.nodeData.E(yg);
			nL.VR vr2 = (nL.VR)this.nodeData.E(yg2);
			double coordinate = ((nL.VS)vr.e()).X;
			double coordinate2 = ((nL.VS)vr2.e()).X;
			if (coordinate < coordinate2)
			{
				return -1;
			}
			if (coordinate > coordinate2)
			{
				return 1;
			}
			return 0;
		}
	}
}
