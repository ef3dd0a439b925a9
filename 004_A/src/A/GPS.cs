using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	///<summary>
	///Splits edges into chains of trivial points and restores the original edge paths from them.
	///</summary>
	class GPS : OPS
	{
		public GPS()
		{
		}

		public virtual void S(FZE graph, IEE indexMap, IEE edgeMap)
		{
			//iterate over given edges
			for (QEE iter = graph.XN.TE; iter != null; iter = iter.R())
			{
				ABE currentE = (ABE) iter.K;
				P(graph, currentE, indexMap, edgeMap);
			}
		}

		///<summary>
		/// Create general trivial points for an edge.
		/// </summary>
		/// <returns> the last created trivial point if new points were created otherwise null
		/// </returns>
		public virtual KSE P(FZE graph, ABE edge, IEE indexMap, IEE edgeMap)
		{
			//trivial points are created along the path between the source and target
			//of the given edge
			KSE sourceP = edge.O;
			KSE targetP = edge.G;

			//the number of trivial points to add
			int numPoints = indexMap.J(targetP) - indexMap.J(sourceP);

			if (numPoints > 1)
			{
				IEE tmpMap = VPE.S((Graph) graph); //tempory helper
				KSE point = null; //trivial
				ABE newE = null; //new trivial edge

				// Each pass adds one point and its incoming edge; the last pass links the final
				// point to the target and removes the original edge.
				for (KSE last = sourceP; true; )
				{
					if (numPoints <= 1)
					{
						newE = graph.ZE(point,targetP);
						// The original end data goes onto the last new edge, and the source end
						// data goes onto the first new edge.
						graph.UN(newE,graph.JN(edge));
						graph.YE(edge);
						return point;
					}
					//create point on trivial edge
					point = graph.IE();
					tmpMap.H(point, VPE.BE);
					// Points are made 1 by 1 at the origin; their real place comes from the later
					// layout.
					graph.TN(point, 1, 1);
					graph.RN(point, RY.L);
					newE = graph.ZE(last, point);// create edge pointing to trivial point
					if (last == sourceP)
					{
						graph.HN(newE, graph.DN(edge));
					}

					//indexing next point
					indexMap.G(point, indexMap.J(last) + 1);
					//map the new point to the edge so it can be removed later
					edgeMap.H(point, edge);

					last = point;
					//for while termination
					numPoints--;
				}
			}
			//or return null if no new points had to be created
			return null;
		}

		///<summary>
		///Restores the edges that were split into trivial points, sets their paths
		///and removes the trivial points.
		///</summary>
		public virtual void L(FZE graph, IEE indexMap, IEE edgeMap)
		{
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				// Only mapped chain points lead back to an original edge; the PS check skips edges
				// already restored from another point of the same chain.
				ABE currentE = (ABE) edgeMap.Q(node);

				//don't touch already handled edges
				if (currentE != null && !graph.PS(currentE))
				{
					//find the first trivial point of the chain
					KSE source = node.IE.O;
					// Walking back along incoming edges while the source is still a chain point
					// finds the first chain edge, whose source is the real start.
					while (edgeMap.Q(source) != null)
					{
						node = source;
						source = node.IE.O;
					}
					graph.OE(currentE);

					ABE pathEdge = node.IE;
					MBE path = new MBE();
					while (true)
					{
						RY start = graph.YN(pathEdge);
						path.M(start);
						path.BS(graph.VN(pathEdge));
						RY end = graph.ON(pathEdge);
						// The end point is added only when it differs from the start, to avoid a
						// repeated point at zero-length edges.
						if (!end.Equals(start))
						{
							path.M(end);
						}
						if (edgeMap.Q(pathEdge.G) == null)
						{
							break;
						}
						pathEdge = pathEdge.G.AE;
					}
					graph.ZN(currentE, path);
				}
				nodes.G();
			}

			// Chain points are removed in a second pass so the first pass can still walk every
			// chain.
			REE trivialNodes = graph.IS();
			while (trivialNodes.O)
			{
				if (edgeMap.Q(trivialNodes.RE) != null)
				{
					graph.QE(trivialNodes.RE);
				}
				trivialNodes.G();
			}
		}
	}
}
