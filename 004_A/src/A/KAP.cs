/*
 * Computes, for each node in a layered graph, a distance to its right-hand neighbour in the same
 * layer, and returns it when asked for the spacing between two nodes. J fills the map and M drops
 * it, so T must be called between those two calls. Chains of RAI.I nodes are followed through so
 * that each edge can be traced back to the edge at its non-RAI.I end.
 */
using System;

namespace A
{
	internal class KAP : PYI
	{
		internal double spacing;

		/// <summary>
		/// Keyed by node; holds -1 unless a distance was found, and stays null outside the J to M
		/// span.
		/// </summary>
		private JII distances;

		public KAP()
		{
		}

		public virtual void R(double value)
		{
			spacing = value;
		}

		public virtual void J(HZI graph, IEI layers, REI provider)
		{
			distances = YTV.R(new double[graph.GI]);
			R(graph, layers, provider, distances);
		}

		public virtual void M(HZI graph, IEI layers, REI provider)
		{
			distances = null;
		}

		private void R(HZI graph, IEI layers, REI provider, JII distanceMap)
		{
			// Both arrays are indexed by the edge's F value and start out mapping each edge to
			// itself.
			WRI[] sourceEdges = new WRI[graph.IP];
			WRI[] targetEdges = new WRI[graph.IP];
			for (CRI edges = graph.ZP(); edges.U; edges.K())
			{
				sourceEdges[edges.SI.F] = edges.SI;
				targetEdges[edges.SI.F] = edges.SI;
			}
			for (int index = 0; index < layers.O(); index++)
			{
				for (TII cell = layers.Q(index).Z.DI; cell != null; cell = cell.V())
				{
					EPI node = (EPI)cell.S;
					distanceMap.U(node, -1.0);
					UXI data = provider.V(node);
					// RAI.I nodes are skipped here; the walks from their non-RAI.I ends map the
					// chain edges instead.
					if (data.PI == RAI.I)
					{
						continue;
					}
					for (WRI inEdge = node.HI; inEdge != null; inEdge = inEdge.VI)
					{
						WRI edge = inEdge;
						EPI source = edge.U;
						// Each edge in a chain ending at this node is mapped in targetEdges to the
						// node's own in-edge, so any point of the chain leads to the final edge.
						while (provider.V(source).PI == RAI.I)
						{
							edge = source.HI;
							targetEdges[edge.F] = inEdge;
							source = edge.U;
						}
					}
					for (WRI outEdge = node.EI; outEdge != null; outEdge = outEdge.PI)
					{
						WRI edge = outEdge;
						EPI target = edge.K;
						while (provider.V(target).PI == RAI.I)
						{
							edge = target.EI;
							sourceEdges[edge.F] = outEdge;
							target = edge.K;
						}
					}
				}
			}
			for (int index = 0; index < layers.O(); index++)
			{
				TII cell = layers.Q(index).Z.DI;
				if (cell == null)
				{
					continue;
				}
				EPI previous = (EPI)cell.S;
				UXI previousData = provider.V(previous);
				for (cell = cell.V(); cell != null; cell = cell.V())
				{
					EPI current = (EPI)cell.S;
					UXI currentData = provider.V(current);
					// Only neighbours whose PI values are both among 1, 2, 3, 8 and 9 get a
					// distance; others keep -1.
					if (R(currentData, previousData))
					{
						bool distanceSet = false;
						if (current.LI == 1 && previous.LI == 1)
						{
							WRI previousOrigin = sourceEdges[previous.HI.F];
							WRI currentOrigin = sourceEdges[current.HI.F];
							// If both nodes trace back to the same source and the WQ(...).R values
							// are 5 and 15, the previous node gets 10.
							if (previousOrigin.U == currentOrigin.U)
							{
								double distance = Math.Abs(graph.WQ(previousOrigin).R - graph.WQ(currentOrigin).R);
								distanceMap.U(previous, distance);
								distanceSet = true;
							}
						}
						if (current.XI == 1 && previous.XI == 1)
						{
							WRI previousTarget = targetEdges[previous.EI.F];
							WRI currentTarget = targetEdges[current.EI.F];
							if (previousTarget.K == currentTarget.K)
							{
								double distance = Math.Abs(graph.JQ(previousTarget).R - graph.JQ(currentTarget).R);
								// When both the source-side and target-side tests match, the
								// larger of the two distances is kept.
								if (!distanceSet)
								{
									distanceMap.U(previous, distance);
								}
								else
								{
									double existing = distanceMap.J(previous);
									if (existing < distance)
									{
										distanceMap.U(previous, distance);
									}
								}
							}
						}
					}
					previous = current;
					previousData = currentData;
				}
			}
		}

		private bool R(UXI first, UXI second)
		{
			switch ((sbyte)first.PI)
			{
			case 1:
			case 2:
			case 3:
			case 8:
			case 9:
				switch ((sbyte)second.PI)
				{
				case 1:
				case 2:
				case 3:
				case 8:
				case 9:
					return true;
				}
				return false;
			default:
				return false;
			}
		}

		/// <summary>
		/// Returns 0 if either side is missing; otherwise the value is looked up by the left node
		/// alone, and right is used only for that null check.
		/// </summary>
		public virtual double T(HZI graph, PEI layer, REI provider, EPI left, EPI right)
		{
			if (left == null || right == null)
			{
				return 0.0;
			}
			return distances.J(left);
		}
	}
}
