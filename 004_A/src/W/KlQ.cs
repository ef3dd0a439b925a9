using System;

namespace W
{
	/// <summary> 
	/// Subdivides long edges with dummy nodes before delegating to a core layout algorithm.
	/// </summary>
	public partial class KlQ:Hp
	{
		internal object coh = eM.h;
		public virtual System.Object P
		{
			set
			{
				if (value == null)
				{
					throw new System.ArgumentException("null");
				}
				coh = value;
			}
			
			get
			{
				return this.coh;
			}
			
		}
		internal double k = 100.0;
		/// <summary>
		/// The maximum length of the segments an edge is split into.
		/// </summary>
		public virtual double n
		{
			get
			{
				return k;
			}
			
			set
			{
				k = value;
			}
			
		}
		/// <summary>the width and height of the inserted dummy nodes</summary>
		public virtual double G
		{
			get
			{
				return this.F;
			}
			
			set
			{
				this.F = value;
			}
			
		}
		
		internal System.Object W = eM.D;
		public virtual System.Object w
		{
			get
			{
				return this.W;
			}
			
			set
			{
				if (value == null)
				{
					throw new System.ArgumentException("null");
				}
				this.W = value;
			}
			
		}
		internal double F = 0;
		internal Hc coi = null;
		/// <summary> 
		/// Determines whether this algorithm can be applied to the specified graph.
		/// </summary>
		/// <returns> always true.</returns>
		public virtual bool HU(sv graph)
		{
			return true;
		}
		
		
		/// <summary> 
		/// Performs the routing.
		/// </summary>
		/// <param name="graph">the graph.</param>
		public virtual void Hf(sv graph)
		{
			
			if (coi != null)
			{
				si nodeCoordinates = graph.Jh();
				sp outline = graph.Jq();
				
				// Splitting must happen before the core layout runs, because it works on the
				// inserted nodes.
				I(graph, nodeCoordinates, outline, n);
				
				System.Object pEXCLUSIVITY_TAG = P;
				Kg gNodeCoords = graph.Hj(w);
				Kg gEdgeCoords = graph.Hj(pEXCLUSIVITY_TAG);
				
				// While the core layout runs, inserted nodes are answered through the original
				// edge they replace. Other keys go to the previous provider.
				Kg condition = new MappedProvider(nodeCoordinates, gNodeCoords, gEdgeCoords);
				graph.S(pEXCLUSIVITY_TAG, condition);
				
				coi.Hf(graph);
				
				// The temporary provider is removed before the previous one is put back.
				graph.Op(pEXCLUSIVITY_TAG);
				if (gEdgeCoords != null)
				{
					// restore the original provider
					graph.S(pEXCLUSIVITY_TAG, gEdgeCoords);
				}
				// The maps are disposed only after r has used nodeCoordinates.
				r(graph, nodeCoordinates);
				graph.OJ(nodeCoordinates);
				graph.Of(outline);
			}
		}
		
		/// <summary>
		/// splits all edges of the graph that are longer than the given length
		/// </summary>
		/// <param name="graph">the graph.</param>
		/// <param name="nodeCoordinates">maps the inserted nodes to their original edge</param>
		/// <param name="outline">maps the inserted edges to their original edge</param>
		/// <param name="maxBendLength">the maximum segment length.</param>
		private void  I(sv graph, si nodeCoordinates, sp outline, double maxBendLength)
		{
			
			Kz[] bundles = graph.g();
			
			for (int i = 0; i < bundles.Length; i++)
			{
				q(graph, bundles[i], nodeCoordinates, outline, maxBendLength);
			}
		}
		
		/// <summary> replaces the given edge by a chain of segments of equal length</summary>
		/// <param name="graph">the graph.</param>
		/// <param name="edgeClass">the edge</param>
		/// <param name="nodeCoordinates">maps the inserted nodes to their original edge</param>
		/// <param name="outline">maps the inserted edges to their original edge</param>
		/// <param name="maxBendLength">the maximum segment length.</param>
		private void  q(sv graph, Kz edgeClass, si nodeCoordinates, sp outline, double maxBendLength)
		{
			double bundleLength = HM.y(graph, edgeClass);
			
			// The segment count is rounded up, then the length is spread evenly. For example, 250
			// with a maximum of 100 gives 3 segments of about 83.3.
			int numberOfSegments = sf.Ce(bundleLength / maxBendLength);
			
			if (numberOfSegments <= 1)
			{
				return ; // no edge broken because segment length is within good range
			}
			maxBendLength = bundleLength / numberOfSegments;
			
			KY cursor = graph.tV(edgeClass);
			Ki endPoint = (Ki) cursor.m();
			Ki startPoint = null;
			
			sH prevBendNode = edgeClass.F;
			
			System.Object tag = outline.D(edgeClass);
			// An edge created by an earlier split maps back to its original edge, so new pieces
			// refer to that original.
			Kz e = tag == null?edgeClass:(Kz) tag;
			
			// distance from the last inserted node to the end of the current segment
			double initialLength = 0;
			
			while (!cursor.h)
			{
				startPoint = endPoint;
				endPoint = (Ki) cursor.m();
				
				double segmentLength = Ki.f(startPoint, endPoint);
				
				double deltaX = (endPoint.L - startPoint.L) / segmentLength;
				double deltaY = (endPoint.t - startPoint.t) / segmentLength;
				
				// The leftover from earlier polyline parts is carried over, so spacing stays even
				// across bends.
				double newBendLength = maxBendLength - initialLength;
				if (newBendLength < segmentLength)
				{
					while (newBendLength < segmentLength)
					{
						// create new bend node
						double xCoordinate = startPoint.L + (newBendLength * deltaX);
						double yCoordinate = startPoint.t + (newBendLength * deltaY);
						
						sH newBendNode = graph.q();
						graph.A(newBendNode, F, F);
						graph.l(newBendNode, xCoordinate, yCoordinate);
						
						nodeCoordinates.V(newBendNode, e);
						
						Kz newEdge = graph.c(prevBendNode, newBendNode);
						
						outline.V(newEdge, e);
						
						// new edge starts where the last one ended
						prevBendNode = newBendNode;
						newBendLength += maxBendLength;
					}
					// The distance already walked past the last inserted node on this part carries
					// into the next.
					initialLength = segmentLength - (newBendLength - maxBendLength);
				}
				else
				{
					initialLength += segmentLength;
				}
			}
			
			// The final piece joins the last inserted node to the original target before the old
			// edge is removed.
			Kz pseudoEdge = graph.c(prevBendNode, edgeClass.j);
			outline.V(pseudoEdge, e);
			
			// delete old edge
			graph.Z(edgeClass);
		}
		
		internal virtual double I(sv graph, Kz edge)
		{
			return HM.t(graph, edge.F, edge.j);
		}
		public virtual Hc M
		{
			get
			{
				return coi;
			}
			set
			{
				coi = value;
			}
		}
		private sealed class MappedProvider:cY
		{
			private readonly si mapping;
			private readonly Kg mappedProvider;
			private readonly Kg fallbackProvider;
			public MappedProvider(si mapping, Kg mappedProvider, Kg fallbackProvider)
			{
				this.mapping = mapping;
				this.mappedProvider = mappedProvider;
				this.fallbackProvider = fallbackProvider;
			}
			public override bool C(System.Object key)
			{
				System.Object original = mapping.D(key);
				if (original != null)
				{
					return mappedProvider != null && mappedProvider.C(original);
				}
				return fallbackProvider != null && fallbackProvider.C(key);
			}
		}
	}
}
