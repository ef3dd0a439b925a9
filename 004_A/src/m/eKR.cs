/*
 * Runs one planarization pass over a graph through an eKL built from the graph and its layering,
 * and collects two edge lists that callers read back through c() and e(). U clears both lists and
 * seeds orderedNodes from graph.VA(). It then runs the planarizer steps A, Y, the layer walk and m
 * in that order. During the layer walk, each layer that iw() doesn't skip appends its TN.A edges
 * to dummies.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	internal sealed class eKR
	{
		public eKR(Graph graph, exB layering)
		{
			this.graph = graph;
			this.layering = layering;
			this.planarizer = new eKL(this.graph, this.layering);
			this.dummies = new Ws();
			this.orderedNodes = new Ws();
		}

		public void  o()
		{
			planarizer.G();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Ws c()
		{
			return orderedNodes;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Ws e()
		{
			return dummies;
		}

		// Runs planarization
		public void  U()
		{
			dummies.Clear();
			orderedNodes.Clear();
			orderedNodes.g((eU)graph.VA());
			planarizer.A();
			planarizer.Y();
			doPlanarize();
			// replace every removed edge that has a substitute, walking backwards
			Wm it = dummies.m();
			it.x();
			while (it.Q)
			{
				Wv edge;
				edge = it.M;
				Wv dummyEdge = planarizer.eS(edge);
				if (dummyEdge != null)
				{
					dummies.Y(dummyEdge);
					dummies.Remove(edge);
				}
				it.K();
			}
			orderedNodes.h((WG)dummies);
			planarizer.m();
		}

		private void  doPlanarize()
		{
			planarizer.r();
			exR.Y(new eKR.LayerVisitor(this), planarizer);
			planarizer.p();
		}

		private sealed class LayerVisitor : exv
		{
			internal exz layer;
			internal Ws edges;
			private readonly eKR enclosing_instance;

			public void  eF(exO layerO)
			{
				layer = (exz)(object) layerO;
				if (layer.iw())
				{
					return ;
				}
				// TN.A reads the graph between layer.ex and layer.a, so keep the three calls in
				// this order.
				layer.ex(enclosing_instance.graph);
				edges = TN.A(enclosing_instance.graph);
				enclosing_instance.dummies.g((eU)edges.m());
				layer.a(enclosing_instance.graph);
			}
			internal LayerVisitor(eKR enclosing_instance)
			{
				this.enclosing_instance = enclosing_instance;
			}
		}

		private Graph graph;
		private exB layering;
		private eKL planarizer;
		private Ws dummies;
		private Ws orderedNodes;
	}
}
