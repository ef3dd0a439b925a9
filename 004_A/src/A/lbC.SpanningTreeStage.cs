/*
 * Runs the core layout T with only the tree edges from Nl.lam visible, then passes the other edges
 * to a router. Edges flagged under dvf and all non-tree edges are hidden while T runs and shown
 * again afterwards. The non-tree and flagged edges are set to true in a map from Yl. Xi hands that
 * map to the optional NonTreeEdgeRouter, and llD then receives it.
 */
namespace A
{
	public class lbC : lK
	{
		/// <summary>
		/// Key of an edge data provider; any edge for which qf returns true is hidden before the
		/// tree is built.
		/// </summary>
		public static readonly object dvf = "TreeReductionStage#NON_TREE_EDGES_DPKEY";

		private lj nonTreeEdgeRouter;

		private object nonTreeEdgeSelectionKey;

		public override bool lSP(lm graph)
		{
			return true;
		}

		/// <summary>
		/// Order matters: marked edges are hidden before the tree is computed so they can never
		/// become tree edges, and the edges added to connect the graph are removed before the core
		/// layout runs.
		/// </summary>
		public override void lSw(lm graph)
		{
			lS nonTreeEdgeMarks = graph.lSC(dvf);
			lN hiddenEdges = new lN();
			if (nonTreeEdgeMarks != null)
			{
				for (lb edges = graph.mY(); ((r)edges).y; edges.jC())
				{
					if (nonTreeEdgeMarks.qf(edges.y))
					{
						graph.lSa(edges.y);
						hiddenEdges.Add(edges.y);
					}
				}
			}

			// Nl.lam is called after the flagged edges are hidden. nonTreeEdges is every edge mY
			// still yields, minus the tree edges that ZN removes.
			lN reversedEdges = qa.laC(graph);
			lN treeEdges = Nl.lam(graph);
			lN nonTreeEdges = new lN(graph.mY());
			nonTreeEdges.ZN(treeEdges);
			for (lb reversed = reversedEdges.mD(); ((r)reversed).y; reversed.jC())
			{
				graph.lSw(reversed.y);
			}

			for (lb toHide = nonTreeEdges.mD(); ((r)toHide).y; toHide.jC())
			{
				graph.lSa(toHide.y);
			}

			// T sees only the tree edges. The loops below show the non-tree edges and then the
			// flagged ones, the reverse of the order in which they were hidden.
			this.T.lSw(graph);

			for (lb toShow = nonTreeEdges.mD(); ((r)toShow).y; toShow.jC())
			{
				graph.lSb(toShow.y);
			}

			for (lb marked = hiddenEdges.mD(); ((r)marked).y; marked.jC())
			{
				graph.lSb(marked.y);
			}

			nonTreeEdges.lST(hiddenEdges);
			la nonTreeEdgeMap = graph.Yl();
			for (lb nonTree = nonTreeEdges.mD(); ((r)nonTree).y; nonTree.jC())
			{
				nonTreeEdgeMap.TC(nonTree.y, true);
			}

			this.Xi(graph, nonTreeEdgeMap);
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).llD(nonTreeEdgeMap);
		}

		/// <summary>
		/// Does nothing while NonTreeEdgeRouter is null; Zl builds a default router but never
		/// assigns it. Any provider already under the selection key is saved and put back after
		/// llN.
		/// </summary>
		protected virtual void Xi(lm graph, la nonTreeEdgeMap)
		{
			if (nonTreeEdgeRouter == null)
			{
				return;
			}

			lS previousSelection = null;
			if (this.nonTreeEdgeSelectionKey != null)
			{
				previousSelection = graph.lSC(this.nonTreeEdgeSelectionKey);
				graph.TX(this.nonTreeEdgeSelectionKey, nonTreeEdgeMap);
			}

			// The default router gets the map directly, so it still sees the selection when no key
			// is set.
			DefaultNonTreeEdgeRouter defaultRouter = nonTreeEdgeRouter as DefaultNonTreeEdgeRouter;
			if (defaultRouter != null)
			{
				defaultRouter.SelectedEdges = nonTreeEdgeMap;
			}

			nonTreeEdgeRouter.lSw(graph);
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).llN(this.nonTreeEdgeSelectionKey);
			if (previousSelection != null)
			{
				graph.TX(this.nonTreeEdgeSelectionKey, previousSelection);
			}
		}

		public virtual lj NonTreeEdgeRouter
		{
			get
			{
				return nonTreeEdgeRouter;
			}
			set
			{
				nonTreeEdgeRouter = value;
			}
		}

		public virtual object NonTreeEdgeSelectionKey
		{
			get
			{
				return this.nonTreeEdgeSelectionKey;
			}
			set
			{
				this.nonTreeEdgeSelectionKey = value;
			}
		}

		public virtual lj Zl()
		{
			return new DefaultNonTreeEdgeRouter(this);
		}

		internal sealed class DefaultNonTreeEdgeRouter : lj
		{
			internal lS SelectedEdges;
			private readonly lbC owner;

			public bool lSP(lm graph)
			{
				return true;
			}

			public void lSw(lm graph)
			{
				if (this.SelectedEdges != null)
				{
					for (lb edges = graph.mY(); ((r)edges).y; edges.jC())
					{
						if (this.SelectedEdges.qf(edges.y))
						{
							TY.hw(graph, edges.y);
						}
					}
				}
			}

			internal DefaultNonTreeEdgeRouter(lbC owner)
			{
				this.owner = owner;
			}
		}
	}
} // namespace A
