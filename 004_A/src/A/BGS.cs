/*
 * Runs a compaction pass on the vertical graph and then on the horizontal graph, after logging
 * "Simplex Compaction". For each graph it fills temporary edge maps with minimum lengths and
 * integer weights and lets EGS compute starting node coordinates unless that step is skipped. It
 * then copies those coordinates into a node map, raises the minimum length on certain constraint
 * edges, and passes the maps to OSE.S. The solved coordinates are written back into each node's
 * data, and the temporary maps are released.
 */
namespace A
{
	internal class BGS : AOS
	{
		private bool skipInitialCompaction;
		
		public BGS()
		{
		}
		
		public virtual void R(KGS representation, KOS vertical, KOS horizontal)
		{
			HDC.T(this, 3, "Simplex Compaction");
			this.S(vertical);
			this.S(horizontal);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(bool skip)
		{
			skipInitialCompaction = skip;
		}
		
		public virtual void S(KOS compactionGraph)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = compactionGraph.L();
			
			XBE minLengths = graph.BC();
			XBE weights = graph.BC();
			IEE coordinates = graph.XS();
			IEE nodeData = graph.XS();
			
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				nodeData.H(nodeCursor.RE, new UBE());
				nodeCursor.G();
			}
			
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				weights.G(edgeCursor.PE, MAC.S(compactionGraph.P(edgeCursor.PE)));
				minLengths.G(edgeCursor.PE, compactionGraph.L(edgeCursor.PE));
				edgeCursor.G();
			}
			
			// With skipInitialCompaction set, the starting coordinates are whatever each node's
			// data already holds.
			if (!skipInitialCompaction)
			{
				EGS initialCompaction = new EGS();
				initialCompaction.S(compactionGraph);
			}
			
			nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				coordinates.G(nodeCursor.RE, compactionGraph.P(nodeCursor.RE).Q());
				nodeCursor.G();
			}
			
			nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				WOS data = compactionGraph.P(node);
				VOS constraint = compactionGraph.S(data);
				// Only the node on the bby side of its constraint acts: it sets 20000 on the edge
				// that OE returns for the bbz side's node.
				if (constraint != null && constraint.bby == data)
				{
					ABE edge = node.OE(constraint.bbz.K());
					minLengths.G(edge, 20000);
				}
				nodeCursor.G();
			}
			
			OSE.S(graph, coordinates, minLengths, weights);
			
			nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				WOS data = compactionGraph.P(nodeCursor.RE);
				data.L(coordinates.J(nodeCursor.RE));
				nodeCursor.G();
			}
			
			graph.EC(coordinates);
			graph.EC(nodeData);
			graph.SC(minLengths);
			graph.SC(weights);
		}
	}
}
