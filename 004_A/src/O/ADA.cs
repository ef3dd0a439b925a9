/*
 * Computes coordinates for each axis's constraint graph with GV.J, using edge lengths from RW and
 * costs from m. It starts from the coordinates already held by the segments, which an ADx pass
 * computes first unless a(true) was set. Results are written back into the segments and the maps
 * are disposed.
 */
namespace O
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class ADA : AAt
	{
		private bool skipInitialCompaction;
		public void TJ(AAN context, ARF verticalGraph, ARF horizontalGraph)
		{
			Dt.V(this, 3, "Simplex Compaction");
			this.a(verticalGraph);
			this.a(horizontalGraph);
		}
		/// <summary>
		/// Must be set before a(ARF) runs; with true, whatever coordinates the segments already
		/// hold are the starting point.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool skip)
		{
			this.skipInitialCompaction = skip;
		}
		public void a(ARF constraintGraph)
		{
			Graph graph = constraintGraph.c();
			Dc costs = graph.pD();
			Dc minLengths = graph.pD();
			Ds coordinates = graph.pk();
			Ds nodeLists = graph.pk();
			Do nodes = graph.po();
			while (nodes.S)
			{
				nodeLists.u(nodes.C, new Dj());
				nodes.R();
			}
			DF edges = graph.pp();
			while (edges.S)
			{
				minLengths.N(edges.g, (int)constraintGraph.RW(edges.g));
				costs.N(edges.g, constraintGraph.m(edges.g));
				edges.R();
			}
			if (!this.skipInitialCompaction)
			{
				ADx compaction = new ADx();
				compaction.j(constraintGraph);
			}
			Do initial = graph.po();
			while (initial.S)
			{
				coordinates.N(initial.C, constraintGraph.RW(initial.C).k());
				initial.R();
			}
			Do pairNodes = graph.po();
			while (pairNodes.S)
			{
				ag node = pairNodes.C;
				ARl segment = constraintGraph.RW(node);
				ARo pair = constraintGraph.Ry(segment);
				// The edge that node.o returns for pair.O's node gets a fixed cost of 20000, which
				// replaces the cost set from m.
				if (pair != null && pair.e == segment)
				{
					DA pairEdge = node.o(pair.O.f());
					costs.N(pairEdge, 20000);
				}
				pairNodes.R();
			}
			GV.J(graph, coordinates, costs, minLengths);
			Do results = graph.po();
			while (results.S)
			{
				ARl result = constraintGraph.RW(results.C);
				result.c(coordinates.G(results.C));
				results.R();
			}
			graph.Gw(coordinates);
			graph.Gw(nodeLists);
			graph.Gv(costs);
			graph.Gv(minLengths);
		}
	}
}
