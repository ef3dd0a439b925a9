/*
 * Collapses chains of nodes and later puts them back. l replaces each chain head's layout with a
 * fresh descriptor that keeps the old size, saves it in the map from u.OK(), runs grouping per
 * transaction, and registers the other chain members with cfx. E must come after l. It moves and
 * rotates each chain's members to follow its head, restores the heads through ww, and sets cfx to
 * null, so calling E again without l throws at cfx.s().
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{

	internal sealed partial class FWg
	{
		internal uM u;
		internal uc f;
		internal Yh cfx;

		internal FWg(uM aGraph)
		{
			u = aGraph;
		}

		internal void l()
		{
			f = u.OK();
			cfx = new Yh(u);
			p = Or.J(u);
			N = Or.f(u, p);

			Mn lGrouping = new Mn();
			lGrouping.K = 360;

			cfx.m();
			int i;
			for (i = 0; i < N.Length; ++i)
			{
				uW lTransaction = N[i];
				v(lTransaction.Q());
				lGrouping.MS(u);

				uA lNode = p[i].f();
				Fq lOldSize = u.g(lNode);
				uq lNLD = u.xT();
				u.Q(lNode, lNLD.fo, lNLD.fn);
				lNLD.i(ui.wf(lOldSize.l), ui.wf(lOldSize.D));
				f.S(lNode, lNLD);
				while (!((Graph) u).p)
				{
					u.Z(u.x);
				}
			}
			cfx.s();

			for (i = 0; i < p.Length; ++i)
			{
				uY lIter = p[i].v();
				if (!lIter.l)
				{
					continue;
				}
				// The head was already handled above, so only the members after it reach cfx.Yx.
				lIter.D();
				while (lIter.l)
				{
					cfx.Yx(lIter.t);
					lIter.D();
				}
			}
		}

		internal void E()
		{
			cfx.s();
			int[] lLastIndex = new int[((Graph) u).v];
			int i;
			for (i = 0; i < p.Length; ++i)
			{
				uu lChainConnection = p[i];
				uY lIter = lChainConnection.v();
				while (lIter.l)
				{
					uA lBendNode = lIter.t;
					// The value is stored as i + 1 so that 0 marks a node in no chain. A node in
					// chains 0 and 2 ends with 3.
					lLastIndex[lBendNode.X] = i + 1;
					lIter.D();
				}
			}

			for (i = 0; i < p.Length; ++i)
			{
				uu lChain = p[i];
				uA lFirst = lChain.f();
				Fc lCenter = u.t(lFirst);
				uq lOldLayout = (uq) f.U(lFirst);
				Fq lSize = u.g(lFirst);
				double lLeft = lCenter.a_ - lSize.l / 2;
				double lTop = lCenter.Q - lSize.D / 2;
				double lShiftX = lLeft - lOldLayout.D;
				double lShiftY = lTop - lOldLayout.fm;
				u.Q(lFirst, lOldLayout.fo, lOldLayout.fn);
				u.W(lFirst, 0, 0);
				int lChainIndex = lLastIndex[lFirst.X];

				double lNextX = 0;
				double lNextY = 0;
				uF lEdges = lFirst.g();
				while (lEdges.l)
				{
					uA lOpposite = lEdges.W.Q(lFirst);
					// Only neighbors outside the head's chain count. Each one adds the unit vector
					// pointing from it to the head's center.
					if (lLastIndex[lOpposite.X] != lChainIndex)
					{
						double lDiffX = lCenter.a_ - u.J(lOpposite);
						double lDiffY = lCenter.Q - u.E(lOpposite);
						double lNormDist = Feg.J(lDiffX * lDiffX + lDiffY * lDiffY, '\u032B', 840);
						lDiffX /= lNormDist;
						lDiffY /= lNormDist;
						lNextX += lDiffX;
						lNextY += lDiffY;
					}
					lEdges.D();
				}

				// Rotation is skipped when both components are zero.
				if (lNextX != 0 || lNextY != 0)
				{
					double lNorm = Feg.J(lNextX * lNextX + lNextY * lNextY, '\t', 106);
					lNextX /= lNorm;
					lNextY /= lNorm;
					d(lChain.v(), lNextX, lNextY);
				}

				uY lMembers = lChain.v();
				while (lMembers.l)
				{
					u.t(lMembers.t, lShiftX, lShiftY);
					lMembers.D();
				}
			}

			u.ww(f);
			N = null;
			p = null;
			cfx = null;
		}

		/// <summary>Rotates all positions.</summary>
		internal void d(uY aListNodeTraverser, double cx, double cy)
		{
			aListNodeTraverser.o();
			while (aListNodeTraverser.l)
			{
				uA lNode = aListNodeTraverser.t;
				double lNewX = u.J(lNode);
				double lNewY = u.E(lNode);
				// For a unit (cx, cy) this is a rotation: with (0, 1), the point (2, 0) becomes
				// (0, 2), a quarter turn.
				u.W(aListNodeTraverser.t, lNewX * cx - cy * lNewY, lNewX * cy + cx * lNewY);
				aListNodeTraverser.D();
			}
		}
	}
}
