/*
 * Tree node in an LwB tree that carries one graph node, set at construction or through a(NF);
 * ToString reports that node together with the inherited cai value, labelled as the depth.
 */
using System;

namespace i
{
	/// <summary> Tree node that holds a graph node.
	/// </summary>	
    internal sealed class LMS : LwB
	{
		private NF mNode;

		public LMS() : this((LMS) null, (LF) null, (NF) null)
		{}

		public LMS(LMS pParent, LF pList, NF pNode) : base(pParent, pList)
		{
			mNode = pNode;
		}
		
		public NF a()
		{
			return mNode;
		}

		public void a(NF pNode)
		{
			mNode = pNode;
		}

		public override String ToString()

		{
			Object[] local = new Object[4];
			local[0] = "\n\nNode: ";
			local[1] = mNode;
			local[2] = "\nDepth: ";
			local[3] = cai;
			return LMF.YLb.R(local, '\u009B', 179);
		}
	}

}
