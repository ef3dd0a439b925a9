/*
 * Computes, for each node, a spacing value for the gap to its right-hand neighbour in the same
 * layer. D allocates one double per graph.XE, fills the values through the private S, and H drops
 * them again. J reads the value of its first node, so D must run before J and H after it. Each
 * edge is first traced through chains of GRE.P nodes to the edges at the non-P nodes at its ends.
 * Neighbours whose traced edges share an end node then get the gap between the two edges'
 * coordinates at that node.
 */
namespace A
{
	internal class HKS : XTE
	{
		internal double ait;
		private IEE distances;
		public HKS()
		{
		}

		public virtual void S(double value)
		{
			ait = value;
		}

		public virtual void D(FZE graph, WVE layers, GVE mapper)
		{
			// A fresh array is made for each run, so values from an earlier graph are never read.
			distances = TJC.S(new double[graph.XE]);
			S(graph, layers, mapper, distances);
		}

		public virtual void H(FZE graph, WVE layers, GVE mapper)
		{
			distances = null;
		}

		/// <summary>
		/// Computes the distances between adjacent nodes of a layer whose edges
		/// share their source or target node.
		/// </summary>
		private void S(FZE graph, WVE layers, GVE mapper, IEE nodeDistances)
		{
			// Both arrays are indexed by the edge's U and start with each edge mapped to itself.
			// Chain edges are then redirected to the edge at the chain's far non-P end.
			ABE[] sourceEdges = new ABE[graph.ES];
			ABE[] targetEdges = new ABE[graph.ES];
			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				sourceEdges[edges.PE.U] = edges.PE;
				targetEdges[edges.PE.U] = edges.PE;
			}
			// map each edge of a chain of dummy nodes to the edges at its real end nodes
			for (int i = 0; i < layers.V(); i++)
			{
				for (QEE cell = layers.R(i).Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE) cell.K;
					// A value of -1 marks a node that got no distance from the second pass.
					nodeDistances.O(node, -1.0);
					if (mapper.T(node).SE == GRE.P)
					{
						continue;
					}
					for (ABE inEdge = node.IE; inEdge != null; inEdge = inEdge.CE)
					{
						ABE edge = inEdge;
						KSE source = edge.O;
						// The walk moves against the direction of each edge, through the IE of
						// each GRE.P node. Each edge on the way is mapped to inEdge, the edge that
						// enters the non-P node.
						while (mapper.T(source).SE == GRE.P)
						{
							edge = source.IE;
							targetEdges[edge.U] = inEdge;
							source = edge.O;
						}
					}
					for (ABE outEdge = node.AE; outEdge != null; outEdge = outEdge.SE)
					{
						ABE edge = outEdge;
						KSE target = edge.G;
						while (mapper.T(target).SE == GRE.P)
						{
							edge = target.AE;
							sourceEdges[edge.U] = outEdge;
							target = edge.G;
						}
					}
				}
			}
			for (int i = 0; i < layers.V(); i++)
			{
				QEE cell = layers.R(i).Q.LE;
				if (cell == null)
				{
					continue;
				}
				KSE previous = (KSE) cell.K;
				HVE previousData = mapper.T(previous);
				for (cell = cell.T(); cell != null; cell = cell.T())
				{
					KSE current = (KSE) cell.K;
					HVE currentData = mapper.T(current);
					// Only the pair of nodes that sit next to each other is compared, and the
					// result is stored on the left node, previous.
					if (AreCompatible(currentData, previousData))
					{
						bool sharedSource = false;
						if (current.FE == 1 && previous.FE == 1)
						{
							ABE previousEdge = sourceEdges[previous.IE.U];
							ABE currentEdge = sourceEdges[current.IE.U];
							// Both traced edges leave the same node, so the gap is the difference
							// of the S values that graph.DN gives for them.
							if (previousEdge.O == currentEdge.O)
							{
								double distance = System.Math.Abs(graph.DN(previousEdge).S - graph.DN(currentEdge).S);
								nodeDistances.O(previous, distance);
								sharedSource = true;
							}
						}
						if (current.VE == 1 && previous.VE == 1)
						{
							ABE previousEdge = targetEdges[previous.AE.U];
							ABE currentEdge = targetEdges[current.AE.U];
							if (previousEdge.G == currentEdge.G)
							{
								double distance = System.Math.Abs(graph.JN(previousEdge).S - graph.JN(currentEdge).S);
								// When the source side and the target side both match, the larger
								// gap wins. For example, a source gap of 4 and a target gap of 6
								// store 6.
								if (sharedSource)
								{
									double existing = nodeDistances.D(previous);
									distance = System.Math.Max(distance, existing);
									if (distance > existing)
									{
										nodeDistances.O(previous, distance);
									}
								}
								else
								{
									nodeDistances.O(previous, distance);
								}
							}
						}
					}
					// The pair moves on whether or not it matched, so each node is compared only
					// with its direct neighbour.
					previous = current;
					previousData = currentData;
				}
			}
		}

		/// <summary>
		/// Returns whether both nodes are of a type whose distance may be adjusted.
		/// </summary>
		private bool AreCompatible(HVE first, HVE second)
		{
			switch (first.SE)
			{
				case GRE.P:
				case GRE.L:
				case GRE.T:
				case GRE.I:
				case GRE.Z:
					switch (second.SE)
					{
						case GRE.P:
						case GRE.L:
						case GRE.T:
						case GRE.I:
						case GRE.Z:
							return true;
						
						default:
							return false;
					}
				default:
					return false;
			}
		}

		public virtual double J(FZE graph, XVE layer, GVE mapper, KSE first, KSE second)
		{
			// A null on either side gives 0. Otherwise the value comes from the first node alone:
			// the gap to its right neighbour, or -1.
			if (first != null && second != null)
			{
				return distances.D(first);
			}
			return 0.0;
		}
	}
}
