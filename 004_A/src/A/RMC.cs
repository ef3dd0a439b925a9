/*
 * Splits each edge whose path is long enough into a chain of dummy nodes and part edges, runs the
 * core layouter, then rebuilds each original edge with a path through the dummies' final positions
 * and deletes the dummies. Two maps carry the state: dummyToEdge links each dummy to its original
 * edge, and edgeToOriginal links each part edge to that original. While the core layouter runs,
 * the node provider under PKE is swapped for one that answers for dummies from the edge provider
 * under NKE.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using Math = System.Math;


namespace A
{
	/// <summary> Layout stage that splits long edges into chains of dummy nodes spaced about
	/// <see cref="LKE"/> apart, runs the core layouter on the result and afterwards
	/// restores the original edges with the computed paths.</summary>
	public class RMC : EZE
	{
	
		//	key under which the core layouter looks up the node data provider
		internal object nodeDpKey;
	
		//	key of the edge data provider whose values are passed on to the dummy nodes
		internal object edgeDpKey;
	
		//	width and height of the inserted dummy nodes
		internal double dummyNodeSize;
	
		//	layouter run on the subdivided graph
		internal YCE coreLayouter;
	
		//	preferred distance between consecutive dummy nodes
		internal double segmentLength = 100.0;

#region implementation
		public RMC()
		{
			nodeDpKey = ADE.L;
			edgeDpKey = ADE.T;
		}

		public virtual object NKE
		{
			get
			{
				return edgeDpKey;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentException("null");
				}
				edgeDpKey = value;
			}
		}

		
		public virtual object PKE
		{
			get
			{
				return nodeDpKey;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentException("null");
				}
				nodeDpKey = value;
			}
		}

		
		public virtual double LKE
		{
			get
			{
				return segmentLength;
			}
			set
			{
				segmentLength = value;
			}
		}

		
		public virtual double TKE
		{
			get
			{
				return dummyNodeSize;
			}
			set
			{
				dummyNodeSize = value;
			}
		}


		public virtual bool RF(FZE graph)
		{
			return true;
		}


		/// <summary>
		/// Does nothing when no core layouter is set. The original node provider is put back before
		/// RestoreEdges runs, and both maps are disposed only after the dummies are gone.
		/// </summary>
		public virtual void PF(FZE graph)
		{
			if (coreLayouter != null)
			{
				IEE dummyToEdge = graph.XS();
				XBE edgeToOriginal = graph.BC();
				SubdivideEdges(graph, dummyToEdge, edgeToOriginal, LKE);
				object nodeKey = PKE;
				OBE edgeProvider = graph.RE(NKE);
				OBE originalProvider = graph.RE(nodeKey);
				OBE combined = new DummyAwareProvider(dummyToEdge, edgeProvider, originalProvider);
				graph.LC(nodeKey, combined);
				coreLayouter.PF(graph);
				// Removes the temporary provider; a key that had no provider before is left
				// without one.
				graph.TC(nodeKey);
				if (originalProvider != null)
				{
					graph.LC(nodeKey, originalProvider);
				}
				RestoreEdges(graph, dummyToEdge);
				graph.EC(dummyToEdge);
				graph.SC(edgeToOriginal);
			}
		}
	


		private void SubdivideEdges(FZE graph, IEE dummyToEdge, XBE edgeToOriginal, double length)
		{
			ABE[] edges = graph.AS();
			int i = 0;
			while (true)
			{
				if (i >= edges.Length)
				{
					break;
				}
				SubdivideEdge(graph, edges[i], dummyToEdge, edgeToOriginal, length);
				i++;
			}
		}
	


		private void SubdivideEdge(FZE graph, ABE edge, IEE dummyToEdge, XBE edgeToOriginal, double length)
		{
			double pathLength = EJE.H(graph, edge);
			// count comes from how many segment lengths fit into the path; at 1 or less the edge
			// is left unchanged.
			int count = MAC.S(pathLength / length);
			if (count <= 1)
			{
				return;
			}
			// The spacing is evened out so that the dummies split the path into count equal
			// pieces; for example, a path of 300 with segment length 100 gives count 3 and dummies
			// at 100 and 200.
			length = pathLength / count;
			MBE points = graph.IN(edge);
			RY current = (RY) points.BE();
			RY previous = null;
			KSE lastNode = edge.O;
			ABE original;
			// A part edge left by an earlier subdivision keeps pointing to the first original
			// edge.
			if (edgeToOriginal.Q(edge) == null)
			{
				original = edge;
			}
			else
			{
				original = (ABE) edgeToOriginal.Q(edge);
			}
			// carried is the path length walked since the last dummy, or since the source, and is
			// carried across bends.
			double carried = 0.0;
			while (!points.G)
			{
				previous = current;
				current = (RY) points.BE();
				double distance = RY.F(previous, current);
				double dirX = (current.S - previous.S) / distance;
				double dirY = (current.P - previous.P) / distance;
				// offset is the distance from previous along this segment to the next dummy. For
				// example, one straight segment of 300 with spacing 100 puts dummies at 100 and
				// 200, stops when offset reaches 300, and leaves carried at 100.
				double offset = length - carried;
				if (!(offset < distance))
				{
					carried += distance;
				}
				else
				{
					while (offset < distance)
					{
						double x = previous.S + offset * dirX;
						double y = previous.P + offset * dirY;
						KSE dummy = graph.IE();
						graph.TN(dummy, this.dummyNodeSize, this.dummyNodeSize);
						graph.LN(dummy, x, y);
						dummyToEdge.H(dummy, original);
						ABE part = graph.ZE(lastNode, dummy);
						edgeToOriginal.H(part, original);
						lastNode = dummy;
						offset += length;
					}
					// The remainder of this segment beyond the last dummy placed.
					carried = distance - (offset - length);
				}
			}
			// The final part joins the last dummy to the edge's target before the edge itself is
			// removed with YE.
			ABE lastPart = graph.ZE(lastNode, edge.G);
			edgeToOriginal.H(lastPart, original);
			graph.YE(edge);
		}
	


		private void RestoreEdges(FZE graph, IEE dummyToEdge)
		{
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				ABE original = (ABE) dummyToEdge.Q(node);
				if (original != null && !graph.PS(original))
				{
					// Walks back through dummy predecessors to reach the first dummy of the chain.
					KSE predecessor = node.DE().PE.O;
					while (dummyToEdge.Q(predecessor) != null)
					{
						node = predecessor;
						predecessor = node.DE().PE.O;
					}
					graph.OE(original);
					ABE edge = node.IE;
					MBE points = new MBE();
					RY lastPoint = null;
					while (true)
					{
						// The part whose target is not a dummy ends the chain.
						bool isLast = dummyToEdge.Q(edge.G) == null;
						RY source = graph.YN(edge);
						// A point shared by consecutive parts is added only once.
						if (!source.Equals((object) lastPoint))
						{
							points.M((object) source);
						}
						points.BS(graph.VN(edge));
						lastPoint = graph.ON(edge);
						if (!lastPoint.Equals((object) source))
						{
							points.M((object) lastPoint);
						}
						if (isLast)
						{
							break;
						}
						edge = edge.G.AE;
					}
					graph.ZN(original, points);
				}
				nodes.G();
			}
			// Dummies are deleted in a second pass, so chains stay intact while later originals
			// are still being traced.
			REE remaining = graph.IS();
			while (remaining.O)
			{
				if (dummyToEdge.Q(remaining.RE) != null)
				{
					graph.QE(remaining.RE);
				}
				remaining.G();
			}
		}


		internal virtual double AverageEdgeLength(FZE graph)
		{
			double sum = 0.0;
			YBE edges = graph.ZS();
			while (true)
			{
				if (!edges.O)
				{
					break;
				}
				sum += EdgeLength(graph, edges.PE);
				edges.G();
			}
			// With no edges this is 0.0 / 0, which yields NaN.
			return sum / graph.ES;
		}
	

		internal virtual double EdgeLength(FZE graph, ABE edge)
		{
			return EJE.J(graph, edge.O, edge.G);
		}
	
	
		/// <summary> The layouter that is run on the graph with subdivided edges.</summary>
		public virtual YCE AV
		{
#region implementation
			get
			{
				return coreLayouter;
			}
#endregion implementation
			set
			{
				coreLayouter = value;
			}
#endregion implementation
		}

		private sealed class DummyAwareProvider : PO
		{
			private readonly IEE dummyToEdge;
			private readonly OBE edgeProvider;
			private readonly OBE originalProvider;

			public DummyAwareProvider(IEE dummyMap, OBE edgeValues, OBE originalValues)
			{
				dummyToEdge = dummyMap;
				edgeProvider = edgeValues;
				originalProvider = originalValues;
			}

			public override bool M(object item)
			{
				object edge = dummyToEdge.Q(item);
				if (edge != null)
				{
					if (edgeProvider == null)
					{
						return false;
					}
					return edgeProvider.M(edge);
				}
				return originalProvider != null && originalProvider.M(item);
			}
		}
	}
}
