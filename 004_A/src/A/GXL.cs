/*
 * Routes one edge through a layered routing graph and returns the cross edges of the cheapest
 * route. CXL builds that graph from adapter, firstEdges and the maps set through R and L; unset
 * maps are passed as null. A zero-cost source node is wired to the columns around edge.Q, and a
 * sink node is wired from the columns around edge.P. EAR.U then finds the shortest path between
 * them. JAL turns the crossings into a route, and when the path used the extra start or end
 * column, firstEdges is updated for start or end.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal class GXL
	{
		private OEA adapter;
		private OXL firstEdges;
		private VAR start;
		private VAR end;
		private NXR firstMap;
		private NXR secondMap;
		
		public GXL(OEA R, OXL L, VAR S, VAR U)
		{
			firstMap = null;
			secondMap = null;
			adapter = R;
			firstEdges = L;
			start = S;
			end = U;
		}
		
		public virtual void  R(NXR map)
		{
			firstMap = map;
		}
		
		public virtual void  L(NXR map)
		{
			secondMap = map;
		}
		
		protected internal virtual YXR R(OXR edge, YXR path, YXR extra)
		{
			OXR firstStartEdge = null; OXR firstEndEdge = null;
			ZDL.U(this, 0, "Create Routing graph: ");
			CXL routing = new CXL(adapter, firstEdges);
			routing.R(firstMap);
			routing.L(secondMap);
			routing.R(edge, path);
			zaldaNia.jalsaTro.Algorithms.Graph graph = routing.O();
			int startLayer = routing.R(edge.Q);
			// The sink attaches one layer below edge.P's layer, not at it.
			int endLayer = routing.R(edge.P) - 1;
			VAR sourceNode = graph.KR();
			routing.R(sourceNode, "S" + startLayer);
			VAR sinkNode = graph.KR();
			routing.R(sinkNode, "E" + endLayer);
			NXR originals = graph.RL();
			ZDL.U(this, 0, "Connect start and endnode: ");
			PXR edges = edge.Q.QR();
			for (; edges.Q; edges.P())
			{
				CAL cell = adapter.P(edges.UR);
				DXR column = routing.R(edges.UR);
				// Skips columns that do not span startLayer: a cell at layer 3 with 4 column nodes
				// covers layers 3 to 6, so startLayer 5 passes with offset 2, which keeps
				// UA(offset) inside the column.
				if (routing.S(cell) > startLayer || routing.S(cell) + column.Count <= startLayer)
				{
					continue;
				}
				int offset = startLayer - routing.S(cell);
				OXR startEdge = graph.GR(sourceNode, (VAR) column.UA(offset)); routing.R(startEdge, 0d);
				// originals records which edge of edge.Q each added source edge stands for, so the
				// path's first edge can later be traced back to a real edge.
				originals.D(startEdge, edges.UR);
				if (edge.Q == start && routing.L(column))
				{
					firstStartEdge = startEdge;
					// Only for the start node, a second source edge reaches the same offset in
					// routing.R(column); if several columns qualify, firstStartEdge keeps the last
					// one.
					OXR extraStartEdge = graph.GR(sourceNode, (VAR) routing.R(column).UA(offset)); routing.R(extraStartEdge, 0d);
					originals.D(extraStartEdge, edges.UR);
				}
			}
			edges = edge.P.QR();
			for (; edges.Q; edges.P())
			{
				CAL cell = adapter.P(edges.UR);
				DXR column = routing.R(edges.UR);
				if (routing.S(cell) > endLayer || routing.S(cell) + column.Count <= endLayer)
				{
					continue;
				}
				int offset = endLayer - routing.S(cell);
				OXR endEdge = graph.GR((VAR) column.UA(offset), sinkNode); routing.R(endEdge, 0d);
				originals.D(endEdge, edges.UR);
				if (edge.P == end && routing.L(column))
				{
					firstEndEdge = endEdge;
					OXR extraEndEdge = graph.GR((VAR) routing.R(column).UA(offset), sinkNode); routing.R(extraEndEdge, 0d);
					originals.D(extraEndEdge, edges.UR);
				}
			}
			ZDL.U(this, 0, "Calculate shortest path: ");
			YXR shortest = EAR.U(graph, sourceNode, sinkNode, true, routing.S());
			YXR crossEdges = new YXR();
			PXR pathEdges = shortest.ZA();
			for (; pathEdges.Q; pathEdges.P())
			{
				// Path edges for which routing.L gives null are skipped, so crossEdges holds only
				// the returned crossings, in path order.
				OXR crossEdge = routing.L(pathEdges.UR);
				if (crossEdge == null)
				{
					continue;
				}
				crossEdges.K(crossEdge);
				ZDL.U(this, 0, "Cross Edge: " + crossEdge);
			}
			JAL router = new JAL(adapter);
			// The path's first and last edges are mapped back through originals to edges of edge.Q
			// and edge.P; stepping the cursor with MR and taking adapter.Z gives the edges handed
			// to JAL.
			OXR original = (OXR) originals.O(shortest.QA());
			PXR cursor = edge.Q.QR(original);
			cursor.MR();
			OXR first = adapter.Z(cursor.UR);
			original = (OXR) originals.O(shortest.YA());
			cursor = edge.P.QR(original);
			cursor.MR();
			OXR last = adapter.Z(cursor.UR);
			YXR result = router.R(crossEdges, first, last, edge);
			graph.LL(originals);
			// start's first outgoing edge changes only when the path began on the recorded start
			// edge; a route head that does not leave start is replaced by its adapter.Z
			// counterpart, and the same holds for end's first incoming edge below.
			if (shortest.QA() == firstStartEdge)
			{
				OXR head = result.QA();
				if (head.Q == start)
				{
					firstEdges.L(start, head);
				}
				else
				{
					firstEdges.L(start, adapter.Z(head));
				}
			}
			if (shortest.YA() == firstEndEdge)
			{
				OXR tail = result.YA();
				if (tail.Q == end)
				{
					firstEdges.R(end, tail);
				}
				else
				{
					firstEdges.R(end, adapter.Z(tail));
				}
			}
			adapter.Q();
			adapter.U(adapter.P(firstEdges.L(start)));
			routing.WR();
			// Only the crossings are returned; the JAL route is used here just to update
			// firstEdges.
			return crossEdges;
		}
	}
}
