/*
 * Builds an edge cost map for the base LMc run. Every edge of bob.p() starts at cost 1. For each
 * edge that the provider lists for a visited tree node, the edge returned by bob.jY gets cost
 * 50000. The map becomes LMc's cost provider, base.Qk runs, and the map is then released. Both
 * a(LMh) and a(LMz) must be called before Qk, because edge collection reads both.
 */
namespace i
{
    internal sealed class LMP : LMc
	{
		private LMh mProvider;

		private LMz mCycles;

		public void a(LMh pProvider)
		{
			mProvider = pProvider;
		}

		public void a(LMz pCycles)
		{
			mCycles = pCycles;
		}


		public override void Qk()
		{
			Ng lEdgeCosts = bob.p().xk();
			NL lIter2 = bob.p().xn();
			while(lIter2.D)
			{
				Lz lEdge = lIter2.Y;
				lEdgeCosts.k(lEdge, 1);
				lIter2.Ph();
			}

			NL edgeIt = GetProcessedEdges().w();
			while(edgeIt.D)
			{
				Lz lEdge = edgeIt.Y;
				lEdgeCosts.k(bob.jY(lEdge), 50000);
				edgeIt.Ph();
			}

			((LMc) this).a((Lh) lEdgeCosts);

			base.Qk();
			bob.p().Kh(lEdgeCosts);
		}


		/// <summary>
		/// Returns all edges that must be processed.
		/// </summary>
		/// <returns>The list of edges that must be processed.</returns>
		private NY GetProcessedEdges()
		{
			LMP.EdgeCollector lCollector = new LMP.EdgeCollector(this);
			Lwg.B(lCollector, mCycles);
			return lCollector.Edges;
		}


		private sealed class EdgeCollector : LMj
		{
			internal NY Edges;

			public void DP(LMQ f)
			{
				// Tree nodes for which ix() or iw() is true contribute no edges; every other node
				// is cast to LMS.
				if(f.ix())
				{
					return;
				}
				
				if(f.iw())
				{
					return;
				}
			
				LMS lChild = (LMS) f;

				NL lIter = mOuter.mProvider.DY(lChild.a()).w();
				while(lIter.D)
				{
					Lz lEdge = lIter.Y;
					Edges.Add(lEdge);
					lIter.Ph();
				}
			}

			public EdgeCollector(LMP outer)
			{
				mOuter = outer;
				Edges = new NY();
			}

			private readonly LMP mOuter;
		}
	}

}
