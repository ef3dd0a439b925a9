/*
 * Gives each node of one compaction graph a coordinate by visiting nodes in the order ISE.S
 * produces and pushing every successor to at least the current coordinate plus the edge length. A
 * constraint partner that lags behind its node is pulled forward, and the scan jumps back to that
 * partner's position, so earlier nodes can be visited again. Each visit writes the rounded
 * coordinate into the node's data. A coordinate above 100000 aborts the run with an exception.
 */
namespace A
{
	using System;
	
	internal class EGS : AOS
	{
		public EGS()
		{
		}
		
		public virtual void R(KGS representation, KOS vertical, KOS horizontal)
		{
			HDC.T(this, 3, "SSP Compaction");
			HDC.T(this, 3, "Vertical: ");
			this.S(vertical);
			HDC.T(this, 3, "Horizontal: ");
			this.S(horizontal);
		}
		
		public virtual void S(KOS compactionGraph)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = compactionGraph.L();
			
			// x coordinates
			IEE coordinates = graph.XS();
			
			// node index -> position in order
			int[] positions = new int[graph.XE];
			ISE.S(graph, positions);
			// position -> node
			KSE[] order = new KSE[graph.BS];
			
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				coordinates.O(node, 0d);
				// This assumes positions holds each value from 0 to BS-1 exactly once; a gap would
				// leave a null in order.
				order[positions[node.U]] = node;
				nodeCursor.G();
			}
			
			int position = 0;
			while (position < order.Length)
			{
				KSE current = order[position];
				double coordinate = coordinates.D(current);
				compactionGraph.P(current).L(MAC.S(coordinate));
				if (coordinate > 100000d)
				{
					throw new System.Exception("Compaction did not terminate ...");
				}
				
				WOS currentData = compactionGraph.P(current);
				VOS constraint = compactionGraph.S(currentData);
				if (constraint != null && constraint.L() == currentData)
				{
					KSE partner = constraint.P().K();
					// Example: a coordinate of 50, a constraint.S() of 10 and a partner at 30 move
					// the partner to 40, and the scan restarts from the partner's position.
					if (coordinates.D(partner) < coordinate - constraint.S())
					{
						coordinates.O(partner, coordinate - constraint.S());
						position = positions[partner.U];
						continue;
					}
				}
				
				YBE outEdges = current.JE();
				while (outEdges.O)
				{
					ABE outEdge = outEdges.PE;
					double length = compactionGraph.P(outEdge);
					if (coordinate + length > coordinates.D(outEdge.G))
					{
						coordinates.O(outEdge.G, coordinate + length);
					}
					outEdges.G();
				}
				position++;
			}
			
			graph.EC(coordinates);
		}
		
		public virtual void S(KOS compactionGraph, IEE coordinates, KSE node, double coordinate)
		{
			coordinates.O(node, coordinate);
			if (coordinate > 100000d)
			{
				throw new System.Exception("Compaction did not terminate ...");
			}
		}
	}
}
