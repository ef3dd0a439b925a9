/*
 * Holds an index, an optional limit that starts at 10, and a list of edges that grows through
 * a(Lz). B() returns the list size minus 2, so 5 edges give 3 and fewer than 2 edges give a
 * negative number. ToString lists the edges, followed by the index and the limit.
 */
using System;

namespace i
{
	internal sealed class LMr
	{
		private int mIndex;

		private int? mLimit;

		private NY mLastEdges;

		public LMr()
		{
			mLimit = 10;
			mLastEdges = new NY();
		}

		public int? b()
		{
			return mLimit;
		}

		public void a(int? pLimit)
		{
			mLimit = pLimit;
		}

		public int a()
		{
			return mIndex;
		}

		public void a(int pIndex)
		{
			mIndex = pIndex;
		}

		public void a(Lz pDpLastEdge)
		{
			mLastEdges.Add(pDpLastEdge);
		}

		public NL U()
		{
			return mLastEdges.w();
		}

		public int B()
		{
			return mLastEdges.B - 2;
		}

		public override string ToString()
		{
			String lResult = String.Empty;
			NL lIt = U();
			while (lIt.D)
			{
				lResult = cO.YYQ.O<object, object, object>(lResult, lIt.Y, " ", 629, 'Ⱦ');
				lIt.Ph();
			}
			object[] lParts = new object[6];
			lParts[0] = lResult;
			lParts[1] = "=";
			lParts[2] = mIndex;
			lParts[3] = "[";
			lParts[4] = mLimit;
			lParts[5] = "]";
			lResult = LMF.YLb.R(lParts, 'Ͼ', 982);
			return lResult;
		}
	}

}
