/*
 * Prepares edge weights and per-node edge data, then in h runs bog.h to fill insertion values and
 * turns them into per-edge labels and bob.QR values. Qk creates mNodeEdges, uses either the
 * weights given through a(Ng) or temporary ones it builds and releases, and releases mNodeEdges at
 * its end. Subclasses such as LMP replace the cost provider caa, which by default gives a cost of
 * 1.
 */
using System.Text;

namespace i
{
	internal class LMc : zx
	{
		protected Nw x;
		protected Lh caa;
		protected bool J;
		private Ng mEdgeMirrors;
		private Nw mNodeEdges;
		private Ng mEdgeWeights;
		private Ng mMarkedEdges;

		public LMc()
		{
			caa = new LMc.UnitCostProvider();
		}

		virtual public void a(Ng pEdgeWeights)
		{
			mEdgeWeights = pEdgeWeights;
		}


		/// <summary>
		/// h reads the marked edges without a null check, so they must be set before h reaches any
		/// node for which bob.jO is true.
		/// </summary>
		virtual public void b(Ng pMarkedEdges)
		{
			mMarkedEdges = pMarkedEdges;
		}


		virtual public void a(Lh pInsertionManager)
		{
			caa = pInsertionManager;
		}


		virtual public void a(Nw pDpDecompositionStructProvider)
		{
			x = pDpDecompositionStructProvider;
		}


		virtual public void a(bool pValue)
		{
			J = pValue;
		}


		public override void Qk()
		{
			c(false);

			// mNodeEdges exists only from here until its release at the end of Qk, so h's reads of
			// it must happen inside that window.
			mNodeEdges = S.xd();

			if (mEdgeWeights != null)
			{
				c(mEdgeWeights);
			}
			else
			{
				// Without caller weights, bob.B fills a temporary map starting from the first edge
				// of S.xn(), and the map is released right after c has used it.
				Ng lWeights = S.xk();
				c(lWeights);
				bob.B(lWeights, S.xn().Y, LMx.E);
				S.Kh(lWeights);
			}

			S.KQ(mNodeEdges);
		}


		protected override double h(zaldaNia.jalsaTro.Algorithms.Graph pGraph,
			int pMaxCrossingVerticesPerEdge, Ng pMaxCastAndSpanDownEdgeList,
			NF[] padpTemporalyDummyNodes, BM pRichSubsetType1EdgeMirrorMap,
			BM pRichSubsetType2EdgeMirrorMap, Ng pDPMirrorVertices, Nw pDpNodeMirrors)
		{
			Lc lTimer = new Lc();
			Ng lInsertionValues = pGraph.xk();
			double lInsertionProtocol = -1;
			lInsertionProtocol =
				bog.h(
					pGraph,
					padpTemporalyDummyNodes[0],
					padpTemporalyDummyNodes[1],
					pMaxCastAndSpanDownEdgeList,
					lInsertionValues,
					pMaxCrossingVerticesPerEdge,
					pRichSubsetType1EdgeMirrorMap,
					pRichSubsetType2EdgeMirrorMap,
					bod,
					U);
			lTimer.y();

			NL lEdgeIter = S.xn();
			while (lEdgeIter.D)
			{
				Lz lEdge = lEdgeIter.Y;
				Lz lReverse = bob.jY(lEdgeIter.Y);
				StringBuilder lLabel = new StringBuilder();

				object lFirst = P.N(lEdge);
				object lSecond = D.N(lEdge);
				// A missing P or D entry counts as 0 in the label instead of being looked up.
				int lFirstValue = lFirst == null ? 0 : lInsertionValues.k(lFirst);
				int lSecondValue = lSecond == null ? 0 : lInsertionValues.k(lSecond);
				zx.w(lLabel, lSecondValue, '<');
				zx.w(lLabel, lFirstValue, '>');

				int lEdgeValue = lInsertionValues.k(r.N(lEdge));
				int lReverseValue = lInsertionValues.k(r.N(lReverse));
				zx.w(lLabel, lReverseValue, '>');
				zx.w(lLabel, lEdgeValue, '<');

				lFirst = P.N(lReverse);
				lSecond = D.N(lReverse);
				lFirstValue = lFirst == null ? 0 : lInsertionValues.k(lFirst);
				lSecondValue = lSecond == null ? 0 : lInsertionValues.k(lSecond);
				zx.w(lLabel, lFirstValue, '<');
				zx.w(lLabel, lSecondValue, '>');

				boe += DP.B<StringBuilder>(lLabel, 'ʈ', 'ʍ');
				pDPMirrorVertices.N(lEdge, Sr.i<object>(lLabel, 847, 857));

				// The QR value is H minus boc plus 1, and boc is dropped when the edge's e end is
				// marked. For example, H=5 and boc=2 give 4, or 6 if e is marked.
				int lTotal = lInsertionValues.k(H.N(lEdge));
				int lOffset = 0;
				if (!IsMarkedNode(lEdge.e))
				{
					lOffset = lInsertionValues.k(boc.N(lEdge));
				}
				bob.QR(lEdge, lTotal - lOffset + 1);
				lEdgeIter.Ph();
			}

			NM lNodeIter = S.xm();
			while (lNodeIter.D)
			{
				NF lNode = lNodeIter.O;
				if (bob.jO(lNode))
				{
					NL lOuterIter = lNode.pp();
					while (lOuterIter.D)
					{
						Lz lReversed = bob.jY(lOuterIter.Y);
						// An incoming edge changes anything only if its bob.jY counterpart is in
						// the marked set, has a mirror, and has a positive insertion count.
						if (mMarkedEdges.m(lReversed))
						{
							Lz lNodeEdge = (Lz) mNodeEdges.N(lNode);
							Lz lMirror = (Lz) mEdgeMirrors.N(lReversed);
							if (lMirror != null)
							{
								int lCount = lInsertionValues.k(lMirror);
								if (lCount > 0)
								{
									// The count is added to the node edge's current QR value. The
									// two mirror labels are then merged into the labels of the
									// edge held by the g(lOriginal) iterator after Pe() and of its
									// counterpart, and both old labels are set to empty.
									bob.QR(lNodeEdge, bob.jD(lNodeEdge) + lCount);
									Lz lOriginal = bob.jY(lReversed);
									string lReversedLabel = (string) pDPMirrorVertices.N(lReversed);
									string lOriginalLabel = (string) pDPMirrorVertices.N(lOriginal);
									NL lAdjacent = lNode.g(lOriginal);
									lAdjacent.Pe();
									Lz lLast = lAdjacent.Y;
									Lz lLastReverse = bob.jY(lAdjacent.Y);
									string lLastLabel = (string) pDPMirrorVertices.N(lLast);
									string lLastReverseLabel = (string) pDPMirrorVertices.N(lLastReverse);
									pDPMirrorVertices.N(lLast, jP.h<string, string>(lReversedLabel, lLastLabel, 476, 408));
									pDPMirrorVertices.N(lLastReverse, jP.h<string, string>(lLastReverseLabel, lOriginalLabel, 418, 486));
									pDPMirrorVertices.N(lReversed, string.Empty);
									pDPMirrorVertices.N(lOriginal, string.Empty);
								}
							}
						}
						lOuterIter.Ph();
					}
				}
				lNodeIter.Ph();
			}

			// boe holds one term per visited edge and is halved once both loops are done.
			boe /= 2;
			// All temporary maps used during h are released before the bog.h result is returned.
			S.Kh(H);
			S.Kh(boc);
			S.Kh(r);
			S.Kh(D);
			S.Kh(P);
			S.Kh(mEdgeMirrors);
			pGraph.Kh(lInsertionValues);
			return lInsertionProtocol;
		}


	    private bool IsMarkedNode(NF pNode)
	    {
	        return bob.ju(pNode) || bob.jO(pNode);
	    }

		protected static readonly int? y = 2;

		private sealed class UnitCostProvider : Bk
		{
			public UnitCostProvider()
			{
			}

			public override int k(object pObject)
			{
				return 1;
			}
		}
	}
}
