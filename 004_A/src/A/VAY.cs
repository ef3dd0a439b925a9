#region Using directives

using System;

#endregion


namespace A{
	/// <summary>
	/// Computes for neighbouring nodes of a layer the distance between the end points of their edges
	/// that lead to a common node.
	/// </summary>
	internal class VAY : WGX
	{
		internal double gap;

		public VAY() : base()
		{
		}

		/// <summary>
		/// property accessor 'gap'
		/// </summary>
		public virtual void R(double value)
		{
			gap = value;
		}
    
		/// <summary>
		/// computes the distances for all nodes
		/// </summary>
		/// <param name="graph"></param>
		/// <param name="labelProvider"></param>
		/// <param name="sides"></param>
		public virtual void Q(TTX graph, YFX labelProvider, XFX sides)
		{
			
			// One slot per node is allocated, so the node count must not change between Q and K.
			posLookup = GZW.R(new double[graph.JX]);

			R(graph, labelProvider, sides, posLookup);
		}

		/// <summary>
		/// releases the computed distances
		/// </summary>
		/// <param name="graph"></param>
		/// <param name="labelProvider"></param>
		/// <param name="sides"></param>
		public virtual void Z(TTX graph, YFX labelProvider, XFX sides)
		{
			posLookup = null;
		}

		private void R(TTX graph, YFX layers, XFX sides, QXX posDescriptors)
		{
			IRX[] lastEdges = new IRX[graph.XY];
			IRX[] firstEdges = new IRX[graph.XY];

			CRX sCur = graph.TY();
			while(sCur.D)
			{
				// Each edge first maps to itself; edges inside dummy chains are then redirected to
				// the chain's end edges.
				lastEdges[sCur.SX.M] = sCur.SX;
				firstEdges[sCur.SX.M] = sCur.SX;
				sCur.V();
			}

			// map the edges of each chain of dummy nodes to the edges at the chain's ends
			for(int i = 0; i < layers.L(); i++)
			{
				for(ZXX cell = layers.H(i).T.HX; cell != null; cell = cell.S())
				{
					FYX node = (FYX)cell.O;
					posDescriptors.D(node, -1d);
					// Chains are walked only from nodes of other kinds, so each chain is resolved
					// from its real end nodes.
					if(sides.S(node).YX == XAX.W)
						continue;

					for(IRX outEdge = node.PX; outEdge != null; outEdge = outEdge.WX)
					{
						IRX chainEdge = outEdge;
						FYX target = chainEdge.D;
						// This assumes each W-kind node has exactly one out edge and one in edge;
						// a chain that ends nowhere would not stop.
						while(sides.S(target).YX == XAX.W)
						{
							chainEdge = target.PX;
							firstEdges[chainEdge.M] = outEdge;
							target = chainEdge.D;
						}
					}

					for(IRX inEdge = node.FX; inEdge != null; inEdge = inEdge.YX)
					{
						IRX chainEdge = inEdge;
						FYX source = chainEdge.V;
						while(sides.S(source).YX == XAX.W)
						{
							chainEdge = source.FX;
							lastEdges[chainEdge.M] = inEdge;
							source = chainEdge.V;
						}
					}
				}
			}

			// compute the distances between neighbouring nodes
			for(int i = 0; i < layers.L(); i++)
			{
				ZXX cell = layers.H(i).T.HX;
				if(cell == null)
					continue;

				FYX node = (FYX)cell.O;
				VNX data = sides.S(node);
				for(cell = cell.S(); cell != null; cell = cell.S())
				{
					FYX next = (FYX)cell.O;
					VNX nextData = sides.S(next);
					if(R(nextData, data))
					{
						bool hasDistance = false;
						// A distance is only defined when both neighbours have a single out edge
						// (or a single in edge) and their chains reach the same node.
						if(next.LX == 1 && node.LX == 1)
						{
							IRX edge = lastEdges[node.PX.M];
							IRX nextEdge = lastEdges[next.PX.M];
							if(edge.D == nextEdge.D)
							{
								double distance = System.Math.Abs(graph.IU(edge).R - graph.IU(nextEdge).R);
								posDescriptors.D(node, distance);
								hasDistance = true;
							}
						}
						if(next.NX == 1 && node.NX == 1)
						{
							IRX edge = firstEdges[node.FX.M];
							IRX nextEdge = firstEdges[next.FX.M];
							if(edge.V == nextEdge.V)
							{
								double distance = System.Math.Abs(graph.QU(edge).R - graph.QU(nextEdge).R);
								if(!hasDistance)
								{
									posDescriptors.D(node, distance);
								}
								else
								{
									double previousDistance = posDescriptors.Q(node);
									// When both directions apply, the larger distance is kept.
									distance = System.Math.Max(distance, previousDistance);
									if(distance > previousDistance)
										posDescriptors.D(node, distance);
								}
							}
						}
					}
					node = next;
					data = nextData;
				}
			}
		}

		private bool R(VNX first, VNX second)
		{
			// Only nodes whose kinds both lie in the set 1, 2, 3, 8, 9 are compared.
			switch((sbyte)first.YX)
			{
				case 1:
				case 2:
				case 3:
				case 8:
				case 9:
					switch((sbyte)second.YX)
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

		public virtual double K(TTX graph, WFX labelBox, XFX sides, FYX n0, FYX n1)
		{
			if(n0 == null)
				return 0;
			if(n1 == null)
				return 0;

			// The result is the distance stored for n0 and does not depend on n1; it is -1 when
			// none was found, and Q must have been called first.
			return posLookup.Q(n0);
		}

		// the computed distance of each node
		private QXX posLookup;
	}
}
