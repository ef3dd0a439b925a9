/*
 * Runs the core layout in H on a reduced edge set, then routes the removed edges. Edges marked
 * true by the cwj provider, and every edge outside Kv.L's result, are passed to z before the core
 * layout and to Op after it. All of them are then flagged true in an edge map, which L hands to
 * the router held in K.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace S
{
	public class DMe : Kz
	{
		private Rq router;
		private object markerKey;
		public static readonly object cwj = "TreeReductionStage#NON_TREE_EDGES_DPKEY";
		public override bool Om(KX graph)
		{
			return true;
		}

		public override void Ok(KX graph)
		{
			Db @base = graph.Od(cwj);
			eM hiddenEdges = new eM();
			if (@base != null)
			{
				// hide all marked non-tree edges
				eD it = graph.pj();
				while (it.L)
				{
					if (@base.q(it.h))
					{
						graph.z(it.h);
						hiddenEdges.Add(it.h);
					}
					((Df)it).h();
				}
			}
			eM markedEdges = su.o(graph);
			eM keptEdges = Kv.L(graph);
			eM otherEdges = new eM(graph.pj());
			otherEdges.O((KL)keptEdges);
			eD tit = markedEdges.c();
			while (tit.L)
			{
				graph.H(tit.h);
				((Df)tit).h();
			}
			eD hit = otherEdges.c();
			while (hit.L)
			{
				graph.z(hit.h);
				((Df)hit).h();
			}
			// The core layout runs after both z passes and before any Op pass.
			this.H.Ok(graph);
			eD uit = otherEdges.c();
			while (uit.L)
			{
				graph.Op(uit.h);
				((Df)uit).h();
			}
			eD nit = hiddenEdges.c();
			while (nit.L)
			{
				graph.Op(nit.h);
				((Df)nit).h();
			}
			otherEdges.v(hiddenEdges);
			eL it4 = graph.pb();
			eD mit = otherEdges.c();
			while (mit.L)
			{
				it4.C(mit.h, true);
				((Df)mit).h();
			}
			L(graph, it4);
			graph.DQ(it4);
		}

		/// <summary>
		/// Does nothing without a router. With markerKey set, the map is registered under that key
		/// for the router's run, and any earlier provider under the key is restored afterwards. A
		/// NON router also receives the map directly.
		/// </summary>
		protected virtual void L(KX graph, eL l)
		{
			if (router == null)
			{
				return;
			}
			Db oldcontext = null;
			if (markerKey != null)
			{
				oldcontext = graph.Od(markerKey);
				((Graph)graph).B(markerKey, (Db)l);
			}
			if (router is NON)
			{
				((NON)router).edgeMarks = l;
			}
			router.Ok(graph);
			graph.DH(markerKey);
			if (oldcontext != null)
			{
				((Graph)graph).B(markerKey, oldcontext);
			}
		}

		public virtual Rq K
		{
			get
			{
				return router;
			}
			set
			{
				this.router = value;
			}
		}

		public virtual object q
		{
			get
			{
				return this.markerKey;
			}
			set
			{
				this.markerKey = value;
			}
		}

		/// <summary>
		/// The returned NON is not stored; it takes effect only once it is assigned through K.
		/// </summary>
		public virtual Rq r()
		{
			return new NON();
		}

		internal sealed class NON : Rq
		{
			internal Db edgeMarks;

			public bool Om(KX graph)
			{
				return true;
			}

			/// <summary>
			/// Passes each edge marked true to RG.L; without edgeMarks, nothing happens.
			/// </summary>
			public void Ok(KX graph)
			{
				if (edgeMarks != null)
				{
					eD it = graph.pj();
					while (it.L)
					{
						if (edgeMarks.q(it.h))
						{
							RG.L(graph, it.h);
						}
						((Df)it).h();
					}
				}
			}
		}
	}
}
