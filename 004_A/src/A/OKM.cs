using System;

namespace A
{
	/// <summary>
	/// Layout stage that splits long edges into chains of pseudo nodes, runs the core layouter
	/// and afterwards restores the original edges, using the pseudo node positions as bends.
	/// </summary>
	public class OKM : UFC
	{
		/// <summary>
		/// Both keys start as the defaults from WOC and can never be set back to null, because the
		/// setters throw.
		/// </summary>
		internal object cha;
		internal object M;
		internal double I = 0d;
		internal VMC P = null;
		internal double U = 100.0d;
		
		public OKM()
		{
			cha = WOC.I;
			M = WOC.P;
		}
		
		public virtual object YRC
		{
			get
			{
				return M;
			}
			
			set
			{
				if (value == null)
				{
					throw new System.ArgumentException("null");
				}
				M = value;
			}
		}
		
		public virtual object IRC
		{
			get
			{
				return cha;
			}
			
			set
			{
				if (value == null)
				{
					throw new System.ArgumentException("null");
				}
				cha = value;
			}
		}
		
		/// <summary> The desired length of the segments between two pseudo nodes.
		///  </summary>
		public virtual double PRC
		{
			get
			{
				return U;
			}
			
			set
			{
				U = value;
			}
		}
		
		/// <summary> The size of the inserted pseudo nodes.
		///  </summary>
		public virtual double ERC
		{
			get
			{
				return I;
			}
			
			set
			{
				I = value;
			}
		}
		
		/// <summary> Always returns true (i.e. no preconditions).
		/// </summary>
		public virtual bool PL(OFC graph)
		{
			return true;
		}
		
		/// <summary> Inserts the pseudo nodes, runs the core layouter and restores the original edges.
		/// Does nothing if no core layouter is set.
		/// </summary>
		public virtual void YL(OFC graph)
		{
			// Without a core layouter the graph is left untouched: no pseudo nodes are inserted
			// and no providers are replaced.
			if (P != null)
			{
				OCC pseudoNodeEdges = graph.CM();
				MCC originalEdges = graph.BM();
				InsertPseudoNodes(graph, pseudoNodeEdges, originalEdges, this.PRC);
				object nodeKey = this.IRC;
				GCC edgeProvider = graph.LC(this.YRC);
				GCC nodeProvider = graph.LC(nodeKey);
				// For the duration of the core layout, pseudo nodes must answer the node key with
				// the edge value of the edge they were split from. So the node provider is
				// replaced by a wrapper that delegates to both providers.
				GCC wrapper = new PseudoNodeProvider(pseudoNodeEdges, edgeProvider, nodeProvider);
				graph.EM(nodeKey, wrapper);
				
				P.YL(graph);
				
				// The wrapper is removed first. The earlier provider is put back only if one was
				// registered, so the graph ends with the same registrations it started with.
				graph.UM(nodeKey);
				if (nodeProvider != null)
				{
					graph.EM(nodeKey, nodeProvider);
				}
				// Pseudo node positions are read here, so this must run before the pseudo node map
				// is disposed.
				RemovePseudoNodes(graph, pseudoNodeEdges);
				graph.MM(pseudoNodeEdges);
				graph.YM(originalEdges);
			}
		}
		
		private void InsertPseudoNodes(OFC graph, OCC pseudoNodeEdges, MCC originalEdges, double segmentLength)
		{
			KGC[] edgeArray = graph.FB();
			for (int i = 0; i < edgeArray.Length; i++)
			{
				SplitEdge(graph, edgeArray[i], pseudoNodeEdges, originalEdges, segmentLength);
			}
		}
		
		/// <summary> Replaces the given edge by a chain of edges and pseudo nodes placed along its path,
		/// if the edge is longer than the segment length.
		/// </summary>
		private void SplitEdge(OFC graph, KGC edge, OCC pseudoNodeEdges, MCC originalEdges, double segmentLength)
		{
			double length = UNC.T(graph, edge);
			// The edge is split only into two or more parts. The segment length is then evened out
			// so all parts are equal. For example, a length of 350 split into 4 parts gives
			// segments of 87.5.
			int numEdgeParts = VSM.G(length / segmentLength);
			if (numEdgeParts <= 1)
				return ;
			segmentLength = length / numEdgeParts;
			TGC points = graph.DY(edge);
			SZ p = (SZ) points.BC();
			SZ previous;
			DBC fromNode = edge.J;
			KGC originalEdge;
			// A piece created by an earlier split maps to its root edge, so every chain links back
			// to the edge the caller started with.
			if (originalEdges.F(edge) != null)
			{
				originalEdge = (KGC) originalEdges.F(edge);
			}
			else
			{
				originalEdge = edge;
			}
			double travelled = 0d;
			while (!points.Q)
			{
				previous = p;
				p = (SZ) points.BC();
				double dist = SZ.L(previous, p);
				double deltax = (p.G - previous.G) / dist;
				double deltay = (p.M - previous.M) / dist;
				// travelled is the distance covered since the last pseudo node, carried across
				// path points. A node is due once the gap is less than the current segment's
				// length.
				double position = segmentLength - travelled;
				if (position < dist)
				{
					while (position < dist)
					{
						double newx = previous.G + position * deltax;
						double newy = previous.M + position * deltay;
						DBC newNode = graph.AC();
						graph.EY(newNode, this.I, this.I);
						graph.PY(newNode, newx, newy);
						pseudoNodeEdges.T(newNode, originalEdge);
						KGC newEdge = graph.KC(fromNode, newNode);
						originalEdges.T(newEdge, originalEdge);
						fromNode = newNode;
						position += segmentLength;
					}
					// The leftover after the last node placed on this segment counts towards the
					// next node.
					travelled = dist - (position - segmentLength);
				}
				else
				{
					travelled += dist;
				}
			}
			// The last part always reaches the real target, and the split edge is removed from the
			// graph afterwards.
			KGC lastEdge = graph.KC(fromNode, edge.Q);
			originalEdges.T(lastEdge, originalEdge);
			graph.QC(edge);
		}
		
		private void SmoothBends(OFC graph, int rounds)
		{
			VGC edgeVisitor = graph.KB();
			while (edgeVisitor.J)
			{
				KGC edge = edgeVisitor.EC;
				for (int i = 0; i < rounds; i++)
				{
					SmoothBends(graph, edge);
				}
				edgeVisitor.Q();
			}
		}
		
		/// <summary> Replaces the points of the edge path by the midpoints of its segments.
		/// </summary>
		private void SmoothBends(OFC graph, KGC edge)
		{
			if (graph.WM(edge).P() != 0)
			{
				TGC points = graph.DY(edge);
				SZ previous = (SZ) points.BC();
				TGC midpoints = new TGC();
				while (!points.Q)
				{
					SZ current = (SZ) points.BC();
					SZ midpoint = SZ.D(previous, current);
					midpoints.K(midpoint);
					previous = current;
				}
				graph.AY(edge, midpoints);
			}
		}
		
		/// <summary> Reinserts the original edges with bends at the pseudo node positions
		/// and removes all pseudo nodes.
		/// </summary>
		private void RemovePseudoNodes(OFC graph, OCC pseudoNodeEdges)
		{
			SCC nodeVisitor = graph.AB();
			while (nodeVisitor.J)
			{
				DBC node = nodeVisitor.LC;
				KGC originalEdge = (KGC) pseudoNodeEdges.F(node);
				// A chain is rebuilt only once: after the original edge is reinserted, its other
				// pseudo nodes fail the check.
				if (originalEdge != null && !graph.EB(originalEdge))
				{
					DBC first = node;
					DBC predecessor = first.WC().EC.J;
					// Walk back along in-edges to the first pseudo node of the chain, because
					// iteration may meet the chain anywhere.
					while (pseudoNodeEdges.F(predecessor) != null)
					{
						first = predecessor;
						predecessor = first.WC().EC.J;
					}
					graph.XC(originalEdge);
					KGC edge = first.AC;
					TGC points = new TGC();
					SZ lastPoint = null;
					while (true)
					{
						SZ sourcePoint = graph.ZY(edge);
						// A point equal to the previous part's end point is skipped, so shared
						// pseudo node positions do not appear twice.
						if (!sourcePoint.Equals(lastPoint))
						{
							points.K(sourcePoint);
						}
						points.BB(graph.HY(edge));
						lastPoint = graph.JY(edge);
						if (!lastPoint.Equals(sourcePoint))
						{
							points.K(lastPoint);
						}
						if (pseudoNodeEdges.F(edge.Q) == null)
						{
							break;
						}
						edge = edge.Q.FC;
					}
					graph.FY(originalEdge, points);
				}
				nodeVisitor.Q();
			}
			// Pseudo nodes are removed only in a second pass, because the first pass still walks
			// the chains through them.
			SCC remaining = graph.AB();
			while (remaining.J)
			{
				if (pseudoNodeEdges.F(remaining.LC) != null)
				{
					graph.OC(remaining.LC);
				}
				remaining.Q();
			}
		}
		
		/// <summary> Computes the average length of all edges in the graph.
		/// </summary>
		internal virtual double URC(OFC graph)
		{
			double optimalEdgelength = 0;
			VGC edgeVisitor = graph.KB();
			while (edgeVisitor.J)
			{
				optimalEdgelength += RRC(graph, edgeVisitor.EC);
				edgeVisitor.Q();
			}
			return optimalEdgelength / graph.MB;
		}
		
		/// <summary> Computes the length of an edge as the distance of its source and target node.
		/// </summary>
		internal virtual double RRC(OFC graph, KGC edge)
		{
			return UNC.W(graph, edge.J, edge.Q);
		}
		
		/// <summary> The core layouter that is run on the graph with pseudo nodes.
		/// </summary>
		public virtual VMC LH
		{
			get
			{
				return P;
			}
			
			set
			{
				P = value;
			}
		}
		
		private sealed class PseudoNodeProvider : RJ
		{
			private readonly OCC pseudoNodeEdges;
			private readonly GCC edgeProvider;
			private readonly GCC nodeProvider;
			
			public PseudoNodeProvider(OCC pseudoNodeEdges, GCC edgeProvider, GCC nodeProvider)
			{
				this.pseudoNodeEdges = pseudoNodeEdges;
				this.edgeProvider = edgeProvider;
				this.nodeProvider = nodeProvider;
			}
			
			/// <summary>
			/// Pseudo nodes yield the edge provider's value for their original edge. Other nodes
			/// use the node provider. A missing provider yields false.
			/// </summary>
			public override bool K(object dataHolder)
			{
				object originalEdge = pseudoNodeEdges.F(dataHolder);
				if (originalEdge != null)
				{
					if (edgeProvider == null)
						return false;
					return edgeProvider.K(originalEdge);
				}
				return nodeProvider != null && nodeProvider.K(dataHolder);
			}
		}
	}
}
