/*
 * Tree walks that call a visitor's DP on every node under a root. g and A keep pending nodes in an
 * LF and call DP on a node before adding its children, so parents come before children; the two
 * differ only in using E or d to insert. U recurses and calls DP after all the children, while B
 * and v start A and U at a tree's gy() root.
 */
namespace i
{
	internal sealed class Lwg
	{
		public static void g(LMj pVisitor, LMQ pRoot)
		{
			LF lPending = new LF();
			lPending.E(pRoot);
			while (!lPending.H)
			{
				LMQ lCurrent = (LMQ)lPending.u();
				pVisitor.DP(lCurrent);
				LY lChildren = lCurrent.it();
				while (lChildren.D)
				{
					lPending.E((LMQ)lChildren.X);
					lChildren.Ph();
				}
			}
		}

		public static void B(LMj pVisitor, LwL pTree)
		{
			A(pVisitor, pTree.gy());
		}

		public static void A(LMj pVisitor, LMQ pRoot)
		{
			LF lPending = new LF();
			lPending.d(pRoot);
			while (!lPending.H)
			{
				LMQ lCurrent = (LMQ)lPending.u();
				pVisitor.DP(lCurrent);
				LY lChildren = lCurrent.it();
				while (lChildren.D)
				{
					lPending.d((LMQ)lChildren.X);
					lChildren.Ph();
				}
			}
		}

		public static void U(LMj pVisitor, LMQ pRoot)
		{
			LY lChildren = pRoot.it();
			while (lChildren.D)
			{
				LMQ lChild = (LMQ)lChildren.X;
				U(pVisitor, lChild);
				lChildren.Ph();
			}
			pVisitor.DP(pRoot);
		}

		public static void v(LMj pVisitor, LwL pTree)
		{
			U(pVisitor, pTree.gy());
		}
	}
}
