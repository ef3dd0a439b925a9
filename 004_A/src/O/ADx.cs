/*
 * Raises each node's coordinate to at least the coordinate of any predecessor plus the edge
 * length, starting from 0. Nodes are visited in the order Qt.H fills, and each coordinate is
 * written into the node's segment. TJ does the vertical graph first, then the horizontal one; ADA
 * calls j to get starting coordinates.
 */
namespace O
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class ADx : AAt
	{
		public void TJ(AAN context, ARF verticalGraph, ARF horizontalGraph)
		{
			Dt.V(this, 3, "SSP Compaction");
			Dt.V(this, 3, "Vertical: ");
			this.j(verticalGraph);
			Dt.V(this, 3, "Horizontal: ");
			this.j(horizontalGraph);
		}
		public void j(ARF constraintGraph)
		{
			Graph graph = constraintGraph.c();
			Ds coordinates = graph.pk();
			int[] order = new int[graph.u];
			Qt.H(graph, order);
			ag[] sorted = new ag[graph.H];
			Do nodes = graph.po();
			while (nodes.S)
			{
				ag node = nodes.C;
				coordinates.S(node, 0d);
				// order maps node.U to a position, so sorted lists the nodes by that position.
				sorted[order[node.U]] = node;
				nodes.R();
			}
			int index = 0;
			while (index < sorted.Length)
			{
				ag current = sorted[index];
				double position = coordinates.K(current);
				constraintGraph.RW(current).c((int)position);
				// A coordinate above 100000 ends the walk with an exception; this bounds the jumps
				// back for pairs below, each of which raises a coordinate.
				if (position > 100000d)
				{
					throw new System.Exception("Compaction did not terminate ...");
				}
				ARl segment = constraintGraph.RW(current);
				ARo pair = constraintGraph.Ry(segment);
				// For the segment that is pair.c(), the partner may not be lower than position -
				// pair.a(). For example, position 30, pair.a() 10 and a partner at 15 move the
				// partner to 20, and the walk goes on from the partner's index.
				if (pair != null && pair.c() == segment)
				{
					ag partner = pair.b().f();
					if (coordinates.K(partner) < position - pair.a())
					{
						coordinates.S(partner, position - pair.a());
						index = order[partner.U];
						continue;
					}
				}
				DF outEdges = current.Db();
				while (outEdges.S)
				{
					DA edge = outEdges.g;
					double length = constraintGraph.RW(edge);
					// Targets only move up: position 10 and length 5 raise a target at 12 to 15
					// but leave one at 18.
					if (position + length > coordinates.K(edge.d))
					{
						coordinates.S(edge.d, position + length);
					}
					outEdges.R();
				}
				index++;
			}
			graph.Gw(coordinates);
		}
		/// <summary>
		/// Performs the same store and the same limit check as j, for one node.
		/// </summary>
		public void U(ARF constraintGraph, Ds coordinates, ag node, double value)
		{
			coordinates.S(node, value);
			if (value > 100000.0)
			{
				throw new System.Exception("Compaction did not terminate ...");
			}
		}
		internal static void Q<T0, T1>(T0 array, T1 value, int index, short first, short second)
		{
			int counter = 0;
			int total = 0;
			int offset = 0;
			byte[] primary = AAQ.up;
			byte[] secondary = kG.mj;
			int[] table = Es.uD;
			int state = 7;
			for ( ; ; )
			{
				switch (state)
				{
					case 0:
						state = (((second ^ first) - 40) ^ counter) == 0 ? primary[0] : 5;
						continue;
					case 1:
						((System.Array)(object)array).SetValue(value, index);
						counter++;
						total = 2943;
						offset = 214;
						break;
					case 8:
						counter++;
						total = 2943;
						offset = 214;
						break;
					case 4:
						offset = 214;
						break;
					case 3:
						break;
					case 5:
					case 6:
						state = secondary[75];
						continue;
					case 2:
						return;
					default:
						counter = 0;
						state = 0;
						continue;
				}
				int limit = 981;
				int bound = total / 3 - offset;
				AFM.S[363] = (char)(AFM.S[363] & first & 39);
				if (limit < bound)
				{
					state = primary[150];
				}
				else
				{
					state = table[184] - 38956;
				}
			}
		}
	}
}
