/*
 * Compares two edges by the P value obtained, through the provider's entry, for the W(node) end of
 * each edge relative to the node fixed at construction; smaller values sort first.
 */
using System.Collections;
using System.Collections.Generic;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class LFC : IComparer
	{
		private KSE node;
		private OBE provider;
		public LFC(KSE node, OBE provider)
		{
			this.node = node;
			this.provider = provider;
		}
		public virtual int Compare(object o1, object o2)
		{
			ABE firstEdge = (ABE)o1;
			ABE secondEdge = (ABE)o2;
			KSE firstOpposite = firstEdge.W(node);
			KSE secondOpposite = secondEdge.W(node);
			MPC.APC firstEntry = (MPC.APC)provider.Q(firstOpposite);
			MPC.APC secondEntry = (MPC.APC)provider.Q(secondOpposite);
			double firstValue = ((MPC.IPC)firstEntry.R()).P;
			double secondValue = ((MPC.IPC)secondEntry.R()).P;
			// Equal values, or a NaN on either side, fall through both tests and return 0.
			if (firstValue > secondValue)
			{
				{
					return 1;
				}
			}
			else
			{
				if (firstValue < secondValue)
				{
					{
						return -1;
					}
				}
			}
			return 0;
		}
	}
}
