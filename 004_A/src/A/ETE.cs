/*
 * Sets where edges meet their nodes in a layered graph. The first S overload records each node's
 * index within its layer, hands each node's BS and XE two EdgeComparer objects built on those
 * indices, then spreads the edge ends evenly. The second overload instead orders each node's edges
 * in a scratch buffer with comparers supplied by the caller. Nodes for which layerInfo.Q is
 * non-null get no end points.
 */
namespace A
{
	/// <summary> Places the edge ends evenly along the top and bottom of each node 
	/// of a layered graph, ordered by the layer positions of the nodes at the other end.</summary>
	public class ETE
	{
		public ETE()
		{
		}

		public static void S(FZE graph, VSE[] layers, OBE layerInfo)
		{

			// Indexed by node U; each entry is the node's 0-based index within its own layer, so
			// the third node of any layer gets 2.
			int[] positions = new int[graph.BS];

			for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
			{

				REE nodes = layers[layerIndex].OS();
				int position = 0;

				while (nodes.O)
				{
					positions[nodes.RE.U] = position;
					nodes.G();
					position++;
				}
			}

			// Both comparers keep a reference to positions, which is already filled at this point;
			// one ranks edges by the position of their O end, the other by their G end.
			System.Collections.IComparer firstEndComparer = new A.ETE.EdgeComparer(positions, true);
			System.Collections.IComparer secondEndComparer = new A.ETE.EdgeComparer(positions, false);
			REE allNodes = graph.IS();

			while (allNodes.O)
			{
				allNodes.RE.BS(secondEndComparer);
				allNodes.RE.XE(firstEndComparer);
				allNodes.G();
			}
			
			ETE.DistributePorts(graph, layerInfo);
		}

		/// <summary>
		/// Each end sits at the centre of an equal slot of the width SN. For example, width 60 and
		/// node.VE of 3 give spacing 20 and ends at XC+10, XC+30 and XC+50, all at y BN+CN; the
		/// DE() edges share the width the same way at y BN. The count tests keep the division away
		/// from zero.
		/// </summary>
		private static void DistributePorts(FZE graph, OBE layerInfo)
		{
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				double width = graph.SN(node);
				double spacing;
				double x;

				if (node.VE > 0 && layerInfo.Q(node) == null)
				{
					spacing = width / node.VE;
					x = graph.XC(node) + spacing / 2.0;
					YBE outEdges = node.JE();
					while (outEdges.O)
					{
						ABE edge = outEdges.PE;
						graph.GN(edge, new RY(x, graph.BN(node) + graph.CN(node)));
						x += spacing;
						outEdges.G();
					}
				}
				if (node.FE > 0 && layerInfo.Q(node) == null)
				{
					spacing = width / node.FE;
					x = graph.XC(node) + spacing / 2.0;
					YBE inEdges = node.DE();
					while (inEdges.O)
					{
						ABE edge = inEdges.PE;
						graph.WN(edge, new RY(x, graph.BN(node)));
						x += spacing;
						inEdges.G();
					}
				}
				nodes.G();
			}
		}

		public static void S(FZE graph, OBE layerInfo, System.Collections.IComparer inEdgeComparer, System.Collections.IComparer outEdgeComparer)
		{

			// Scratch buffer sized graph.SS and refilled from index 0 for every node, so no node's
			// edge count may exceed graph.SS.
			ABE[] edgeBuffer = new ABE[graph.SS];
			REE nodes = graph.IS();

			while (nodes.O)
			{
				KSE node = nodes.RE;
				double width = graph.SN(node);
				double spacing;
				double x;
				int count;
				int index;

				if (node.VE > 0 && layerInfo.Q(node) == null)
				{
					spacing = width / node.VE;
					x = graph.XC(node) + spacing / 2.0;
					count = 0;
					YBE outEdges = node.JE();
					while (outEdges.O)
					{
						edgeBuffer[count] = outEdges.PE;
						outEdges.G();
						count++;
					}
					// Ends are then assigned in the buffer order that TLE.Z leaves, with x
					// stepping rightwards by spacing.
					TLE.Z(edgeBuffer, 0, count, outEdgeComparer);
					for (index = 0; index < count; index++)
					{
						graph.GN(edgeBuffer[index], new RY(x, graph.BN(node) + graph.CN(node)));
						x += spacing;
					}
				}
				if (node.FE > 0 && layerInfo.Q(node) == null)
				{
					spacing = width / node.FE;
					x = graph.XC(node) + spacing / 2.0;
					count = 0;
					YBE inEdges = node.DE();
					while (inEdges.O)
					{
						edgeBuffer[count] = inEdges.PE;
						inEdges.G();
						count++;
					}
					TLE.Z(edgeBuffer, 0, count, inEdgeComparer);
					for (index = 0; index < count; index++)
					{
						graph.WN(edgeBuffer[index], new RY(x, graph.BN(node)));
						x += spacing;
					}
				}

				nodes.G();
			}
		}
		
		internal class EdgeComparer : System.Collections.IComparer
		{
			internal bool useFirstEnd;
			internal int[] positions;
			internal EdgeComparer(int[] positions, bool useFirstEnd)
			{
				this.positions = positions;
				this.useFirstEnd = useFirstEnd;
			}

			public virtual int Compare(object o1, object o2)
			{
				if (this.useFirstEnd)
				{
					int position1 = this.positions[((ABE) o1).O.U];
					int position2 = this.positions[((ABE) o2).O.U];
					return TLE.I(position1, position2);
				}
				int otherPosition1 = this.positions[((ABE) o1).G.U];
				int otherPosition2 = this.positions[((ABE) o2).G.U];
				return TLE.I(otherPosition1, otherPosition2);
			}
		}
	}
}
