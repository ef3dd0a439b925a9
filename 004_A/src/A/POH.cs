/*
 * Inserts an edge into a planar embedding by routing it through faces along the cheapest chain of
 * crossings, and keeps per-edge directions and per-node first edges consistent while doing so. ABC
 * stores a direction value per edge and the first incoming and first outgoing edge per node, and
 * hands itself to the router. Its BE, EE and SE keep an edge and its twin at opposite directions
 * when an edge is replaced by parts, parts by one edge, or an edge is re-set. QBC drives one
 * insertion: it builds a ZBC, which layers the nodes by direction-1 edges and lays a node chain
 * per face with weighted crossing edges, then runs a shortest path, passes the crossed edges to
 * FSC, updates ABC's first edges and frees ZBC's maps with LE. MBC reads ABC's first edges to pick
 * a start edge per node and builds that node's angle list.
 */
using System;
using System.Text;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace A
{
	/// <summary>
	/// Stores edge directions and, for every node, its first incoming and
	/// first outgoing edge.
	/// </summary>
	internal class ABC : EUS
	{
		/// <summary>
		/// Named values 0, 1 and 2 for the direction map; the methods below compare against the
		/// literals, with 1 counted as forward when layering and 2 stored as a node's first
		/// incoming edge.
		/// </summary>
		public const int bky = 0;
		public const int bkz = 1;
		public const int bla = 2;
		/// <summary>
		/// Node map holding one VBC per node, created on first access through L(node).
		/// </summary>
		protected IEE blb;
		/// <summary>
		/// Edge map of direction values; an edge and its twin from K.U are kept at opposite values,
		/// 1 against 2 and 0 against 0.
		/// </summary>
		protected XBE blc;
		/// <summary>
		/// Set by S(AGS); BE, EE, SE, S(source, target) and T read it, so the Graph-only
		/// constructor needs S(AGS) before those are called.
		/// </summary>
		protected AGS K;
		/// <summary>
		/// Graph the two maps were created on; S() frees them on this same graph.
		/// </summary>
		protected Graph F;

		public ABC(Graph graph)
		{
			F = graph;
			blb = graph.XS();
			blc = graph.BC();
		}

		/// <summary>
		/// The maps are created on the router's graph before S(router) hands this object to the
		/// router.
		/// </summary>
		public ABC(AGS router): this(router.Q())
		{
			S(router);
		}

		public virtual void S(AGS router)
		{
			K = router;
			router.P((EUS)this);
		}

		/// <summary>Releases the maps that were created on the graph.</summary>
		public virtual void S()
		{
			F.EC(blb);
			F.SC(blc);
		}

		public virtual void S(KSE node, ABE edge)
		{
			L(node).S(edge);
		}

		public virtual void P(KSE node, ABE edge)
		{
			L(node).P(edge);
		}

		public virtual ABE S(KSE node)
		{
			return L(node).S();
		}

		public virtual ABE P(KSE node)
		{
			return L(node).P();
		}

		public virtual int S(ABE edge)
		{
			return blc.J(edge);
		}

		public virtual void S(ABE edge, int direction)
		{
			blc.G(edge, direction);
		}

		/// <summary>
		/// Replaces one edge by a chain of parts: each part gets the edge's direction and each
		/// part's twin the opposite. Example: a direction-1 edge split in three gives three parts
		/// of 1 and three twins of 2.
		/// </summary>
		public virtual void BE(ABE edge, ABE[] parts)
		{
			KSE source = edge.O;
			KSE target = edge.G;
			int direction = blc.J(edge);
			int opposite = invertToLeft(direction);
			for (int i = 0; i < parts.Length; i++)
			{
				blc.G(parts[i], direction);
				blc.G(K.U(parts[i]), opposite);
			}
			ABE reversed = K.U(edge);
			ABE firstPart = parts[0];
			// The twin of the last part starts at the target, so it takes the place of the edge's
			// twin in the target's entries.
			ABE lastReversed = K.U(parts[parts.Length - 1]);
			// Both checks run, so an edge that is first incoming and first outgoing of the source
			// is replaced in both entries.
			if (edge == S(source))
				S(source, firstPart);
			if (edge == P(source))
				P(source, firstPart);
			// An edge without a twin leaves the target's entries unchanged.
			if (reversed != null)
			{
				if (reversed == S(target))
					S(target, lastReversed);
				if (reversed == P(target))
					P(target, lastReversed);
			}
		}

		/// <summary>
		/// Expects at least two parts: parts[0] starts at one end node and the twin of the last
		/// part starts at the other.
		/// </summary>
		public virtual void EE(ABE[] parts, ABE merged)
		{
			ABE reversedMerged = K.U(merged);
			ABE first = parts[0];
			ABE lastReversed = K.U(parts[parts.Length - 1]);
			// An entry at the first end node that pointed at parts[0] now points at merged; at the
			// other end node, the twin of the last part is replaced by merged's twin.
			if (P(first.O) == first)
				P(first.O, merged);
			if (S(first.O) == first)
				S(first.O, merged);
			if (P(lastReversed.O) == lastReversed)
				P(lastReversed.O, reversedMerged);
			if (S(lastReversed.O) == lastReversed)
				S(lastReversed.O, reversedMerged);
			blc.G(merged, blc.J(first));
			// Reads the value written on the line above, so these two lines cannot be swapped.
			blc.G(reversedMerged, invertToLeft(blc.J(merged)));
		}

		public virtual void SE(ABE edge, ZSC[] oldFaces, ZSC[] newFaces)
		{
			// The twin is reset to the opposite of the edge's current direction; neither face
			// array is read, and CE ignores all its arguments.
			int direction = blc.J(edge);
			blc.G(K.U(edge), invertToLeft(direction));
		}

		public virtual void CE(ABE edge, ZSC[] oldFaces, ZSC[] newFaces)
		{
		}

		public virtual OBE R()
		{
			// The provider calls back into S(ABE), so readers see the current values, not a
			// snapshot.
			return new DirectionProvider(this);
		}

		/// <summary>
		/// Returns whether exactly one node has only edges of direction 2 and
		/// exactly one node has only edges of direction 1.
		/// </summary>
		public virtual bool P()
		{
			int onlySecond = 0;
			int onlyFirst = 0;
			REE nc = F.IS();
			while (nc.O)
			{
				int firstCount = 0;
				int secondCount = 0;
				KSE node = nc.RE;
				YBE ec = node.JE();
				while (ec.O)
				{
					// Direction-0 edges count toward neither total. Example: a node with edges 2,
					// 2, 0 counts as only-second; one with 1 and 2 counts as neither.
					int direction = S(ec.PE);
					if (direction == 1)
						firstCount++;
					else if (direction == 2)
						secondCount++;
					ec.G();
				}
				if (firstCount == 0 && secondCount > 0)
					onlySecond++;
				else if (firstCount > 0 && secondCount == 0)
					onlyFirst++;
				nc.G();
			}
			// Nodes with no edge of direction 1 or 2 are counted in neither total, so they do not
			// change the result.
			return onlySecond == 1 && onlyFirst == 1;
		}

		/// <summary>
		/// Recomputes both first edges for every node except the two given ones. It walks the
		/// node's edges with LE, skipping direction-0 edges to find the first value, then moves to
		/// the next edge of the other value and finally to the next edge of the first value. Any
		/// direction-2 edge becomes first incoming, any other first outgoing. Example: edges 2, 1,
		/// 2 give first outgoing = the 1 and first incoming = the last 2.
		/// </summary>
		public virtual void S(KSE source, KSE target)
		{
			Graph graph = K.Q();
			REE nc = graph.IS();
			while (nc.O)
			{
				KSE node = nc.RE;
				if (!source.Equals(node) && !target.Equals(node))
				{
					YBE ec = node.JE();
					while (ec.O && blc.J(ec.PE) == 0)
						ec.LE();
					int first = blc.J(ec.PE);
					int other = (first == 2) ? 1 : 2;
					while (ec.O && blc.J(ec.PE) != other)
						ec.LE();
					if (blc.J(ec.PE) == 2)
						S(node, ec.PE);
					else
						P(node, ec.PE);
					while (ec.O && blc.J(ec.PE) != first)
						ec.LE();
					if (blc.J(ec.PE) == 2)
						S(node, ec.PE);
					else
						P(node, ec.PE);
				}
				nc.G();
			}
		}

		public virtual string T()
		{
			// Debug text with one line per node of the router's graph; null entries print as empty
			// text under string concatenation.
			StringBuilder text = new StringBuilder("\n");
			REE nc = K.Q().IS();
			while (nc.O)
			{
				KSE node = nc.RE;
				text.Append("Node: " + node + " First Incoming: " + S(node) + " First Outgoing: " + P(node) + "\n");
				nc.G();
			}
			return text.ToString();
		}

		/// <summary>
		/// Returns the opposite direction: 1 and 2 are swapped, 0 stays 0 and
		/// any other value yields -1.
		/// </summary>
		static private int invertToLeft(int value)
		{
			switch (value)
			{
				
				case 1:  return 2;
				
				case 2:  return 1;
				
				case 0:  return 0;
				
				default: return - 1;
				
			}
		}

		protected virtual VBC L(KSE node)
		{
			// A node seen for the first time gets a fresh VBC, so S(node) and P(node) return null
			// rather than failing on untouched nodes.
			VBC lists = (VBC)blb.Q(node);
			if (lists == null)
			{
				lists = L();
				blb.H(node, lists);
			}
			return lists;
		}

		/// <summary>
		/// Factory used by L(node); a subclass can override it to store a derived VBC.
		/// </summary>
		protected virtual VBC L()
		{
			return new VBC();
		}

		private sealed class DirectionProvider : PO
		{
			private readonly ABC owner;

			public DirectionProvider(ABC owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// The argument must be an ABE or the cast throws.
			/// </summary>
			public override int J(object edge)
			{
				return owner.S((ABE)edge);
			}
		}

		/// <summary>
		/// Holder for one node's entries: S sets and reads the first incoming edge, P the first
		/// outgoing one; both are null until set.
		/// </summary>
		public class VBC
		{
			private ABE firstIncoming;
			private ABE firstOutgoing;

			public VBC()
			{
			}

			internal virtual void S(ABE edge)
			{
				firstIncoming = edge;
			}

			internal virtual void P(ABE edge)
			{
				firstOutgoing = edge;
			}

			internal virtual ABE S()
			{
				return firstIncoming;
			}

			internal virtual ABE P()
			{
				return firstOutgoing;
			}
		}
	}

	/// <summary>
	/// The layered routing graph through the faces of an embedding.
	/// </summary>
	internal class ZBC : AGS
	{
		/// <summary>
		/// Same value as the cost written for crossings of penalized edges.
		/// </summary>
		public const double blf = 100d;
		/// <summary>
		/// Layer per original node, filled by S(IEE) on the original graph.
		/// </summary>
		private IEE nodeLayers;
		private AGS router;
		private Graph originalGraph;
		private XBE edgeCosts;
		/// <summary>
		/// Per inner face, the chain of routing nodes with one node per layer; the outer face has
		/// no entry and uses the left and right outer chains instead.
		/// </summary>
		private YSC faceNodeLists;
		/// <summary>
		/// Per face, the lowest layer among the source ends of its boundary edges; chain index i
		/// stands for that layer plus i.
		/// </summary>
		private YSC faceLayers;
		private YSC faceNodeMap;
		/// <summary>
		/// Maps each crossing edge of the routing graph to the original edge it crosses; chain
		/// edges have no entry.
		/// </summary>
		private XBE originalEdges;
		private DBE leftOuterNodes;
		private DBE rightOuterNodes;
		private readonly IEE nodeLabels;
		private ABC directions;
		private XBE penalizedEdges;
		private XBE preferredEdges;
		/// <summary>
		/// Highest layer from the latest layering run.
		/// </summary>
		protected int U;

		public ZBC(AGS router, ABC directions): base(new Graph())
		{
			this.router = router;
			originalGraph = this.router.Q();
			this.directions = directions;
			nodeLayers = originalGraph.XS();
			leftOuterNodes = new IES();
			rightOuterNodes = new IES();
			// Labels, costs and crossing originals live on the new routing graph, while node
			// layers live on the original graph.
			nodeLabels = base.Q().XS();
			edgeCosts = base.Q().BC();
			faceNodeLists = this.router.G();
			faceNodeMap = this.router.G();
			originalEdges = base.Q().BC();
		}

		public virtual void S(XBE edges)
		{
			penalizedEdges = edges;
		}

		public virtual void P(XBE edges)
		{
			preferredEdges = edges;
		}

		/// <summary>
		/// Builds the routing graph for one edge. The edge and hiddenEdges are hidden while
		/// layering so they do not shape the layers, then restored. Each face then gets node chains
		/// over its layer span, linked by cost-0 edges. Every original edge gets one crossing per
		/// layer it spans, between the chains of the faces on its two sides.
		/// </summary>
		public virtual void S(ABE edge, UBE hiddenEdges)
		{
			Graph routingGraph = base.Q();
			// Added here and removed at the end, so the caller's list is unchanged on a normal
			// return.
			hiddenEdges.M(edge);
			YBE hideCursor = hiddenEdges.DS();
			while (hideCursor.O)
			{
				originalGraph.OE(hideCursor.PE);
				hideCursor.G();
			}
			U = S(nodeLayers);
			YBE restoreCursor = hiddenEdges.DS();
			while (restoreCursor.O)
			{
				originalGraph.YE(restoreCursor.PE);
				restoreCursor.G();
			}

			faceLayers = router.G();
			QSC fc = router.J();
			while (fc.O)
			{
				ZSC face = fc.FE();
				// Minimum taken over source ends, maximum over target ends. Example: a face whose
				// edges run from layers 2 and 3 up to 5 spans layers 2 to 4 and gets three chain
				// nodes.
				int minLayer = int.MaxValue;
				int maxLayer = 0;
				YBE fec = face.S();
				while (fec.O)
				{
					ABE faceEdge = fec.PE;
					KSE source = faceEdge.O;
					KSE target = faceEdge.G;
					minLayer = Math.Min(minLayer, S(source));
					maxLayer = Math.Max(maxLayer, S(target));
					fec.G();
				}
				faceLayers.NE(face, minLayer);
				if (face == router.W())
				{
					// The outer face gets a left and a right chain labeled "LO" or "RO" plus the
					// layer; inner-face chain nodes are labeled with the integer layer.
					for (int i = 0; i < maxLayer - minLayer; i++)
					{
						KSE left = routingGraph.IE();
						leftOuterNodes.M(left);
						nodeLabels.H(left, "LO" + (minLayer + i));
						KSE right = routingGraph.IE();
						rightOuterNodes.M(right);
						nodeLabels.H(right, "RO" + (minLayer + i));
					}
				}
				else
				{
					IES faceNodes = new IES(maxLayer - minLayer);
					for (int i = 0; i < maxLayer - minLayer; i++)
					{
						KSE node = routingGraph.IE();
						nodeLabels.G(node, minLayer + i);
						faceNodes.M(node);
					}
					SetFaceNodes(face, faceNodes);
				}
				fc.G();
			}

			QSC innerFaces = router.J();
			while (innerFaces.O)
			{
				ZSC face = innerFaces.FE();
				// The outer face has no chain of its own; its two chains are linked separately
				// below.
				if (!face.Equals(router.W()))
				{
					DBE faceNodes = GetFaceNodes(face);
					for (int i = 1; i < faceNodes.Count; i++)
					{
						ABE chainEdge = routingGraph.ZE((KSE)faceNodes.NS(i - 1), (KSE)faceNodes.NS(i));
						S(chainEdge, 0d);
					}
				}
				innerFaces.G();
			}
			for (int i = 1; i < leftOuterNodes.Count; i++)
			{
				ABE chainEdge = routingGraph.ZE((KSE)leftOuterNodes.NS(i - 1), (KSE)leftOuterNodes.NS(i));
				S(chainEdge, 0d);
			}
			for (int i = 1; i < rightOuterNodes.Count; i++)
			{
				ABE chainEdge = routingGraph.ZE((KSE)rightOuterNodes.NS(i - 1), (KSE)rightOuterNodes.NS(i));
				S(chainEdge, 0d);
			}

			YBE oec = originalGraph.ZS();
			while (oec.O)
			{
				ABE original = oec.PE;
				ABE reversed = router.U(oec.PE);
				ZSC face = router.G(original);
				ZSC reversedFace = router.G(reversed);
				DBE nodes = S(original);
				DBE reversedNodes = S(reversed);
				if (nodes == null)
					nodes = leftOuterNodes;
				if (reversedNodes == null)
					reversedNodes = rightOuterNodes;
				int faceLayer = faceLayers.J(face);
				int reversedFaceLayer = faceLayers.J(reversedFace);
				int minLayer = Math.Min(nodeLayers.J(original.O), nodeLayers.J(original.G));
				int maxLayer = Math.Max(nodeLayers.J(original.O), nodeLayers.J(original.G));
				// Example: an edge between layers 3 and 5, in a face whose layer is 2, gets
				// crossings at layers 3 and 4 from chain indices 1 and 2.
				for (int layer = minLayer; layer < maxLayer; layer++)
				{
					ABE crossing = routingGraph.ZE((KSE)nodes.NS(layer - faceLayer), (KSE)reversedNodes.NS(layer - reversedFaceLayer));
					// Preferred edges cost 1, penalized ones in either orientation 100, all others
					// 10; preferred wins when an edge is in both maps.
					if (preferredEdges != null && preferredEdges.M(original))
						S(crossing, 1d);
					else if (penalizedEdges == null)
						S(crossing, 10d);
					else if (penalizedEdges.M(original) || penalizedEdges.M(reversed))
						S(crossing, 100d);
					else
						S(crossing, 10d);
					// Recording the original lets QBC turn a shortest path back into the edges it
					// crosses.
					S(crossing, original);
				}
				oec.G();
			}
			router.O();
			hiddenEdges.Remove(edge);
		}

		protected virtual void S(ZSC face, KSE node)
		{
			faceNodeMap.EE(face, node);
		}

		protected virtual KSE P(ZSC face)
		{
			return (KSE)faceNodeMap.Q(face);
		}

		protected internal virtual ABE P(ABE edge)
		{
			return (ABE)originalEdges.Q(edge);
		}

		protected virtual void S(ABE edge, ABE original)
		{
			originalEdges.H(edge, original);
		}

		public virtual void S(double cost)
		{
			YBE ec = Q().ZS();
			while (ec.O)
			{
				edgeCosts.O(ec.PE, cost);
				ec.G();
			}
		}

		protected internal virtual XBE L()
		{
			return edgeCosts;
		}

		protected virtual double L(ABE edge)
		{
			return edgeCosts.D(edge);
		}

		protected internal virtual void S(ABE edge, double cost)
		{
			edgeCosts.O(edge, cost);
		}

		protected internal virtual void S(KSE node, object label)
		{
			nodeLabels.H(node, label);
		}

		protected virtual object P(KSE node)
		{
			return nodeLabels.Q(node);
		}

		protected internal virtual int L(ZSC face)
		{
			return faceLayers.J(face);
		}

		protected internal virtual int S(KSE node)
		{
			return nodeLayers.J(node);
		}

		private DBE GetFaceNodes(ZSC face)
		{
			return (DBE)faceNodeLists.Q(face);
		}

		private void SetFaceNodes(ZSC face, DBE nodes)
		{
			faceNodeLists.EE(face, nodes);
		}

		protected internal virtual DBE S(ABE edge)
		{
			// The outer face has no chain in faceNodeLists, so direction 1 picks the left outer
			// chain and any other value the right.
			ZSC face = router.G(edge);
			DBE nodes = GetFaceNodes(face);
			if (nodes == null)
			{
				if (directions.S(edge) == 1)
					nodes = leftOuterNodes;
				else
					nodes = rightOuterNodes;
			}
			return nodes;
		}

		protected virtual DBE P()
		{
			return leftOuterNodes;
		}

		protected virtual DBE S()
		{
			return rightOuterNodes;
		}

		protected internal virtual bool P(DBE nodes)
		{
			return nodes.Equals(leftOuterNodes) || nodes.Equals(rightOuterNodes);
		}

		protected internal virtual DBE S(DBE nodes)
		{
			// Maps one outer chain to the other and throws for any other list, so callers check
			// P(DBE) first.
			if (nodes.Equals(leftOuterNodes))
				return rightOuterNodes;
			if (nodes.Equals(rightOuterNodes))
				return leftOuterNodes;
			throw new Exception("given vector equals neither the left nor the right outer face vector!");
		}

		internal virtual int S(IEE layers)
		{
			XBE forward = new ForwardEdgeFilter(this);
			// Longest-path layering over direction-1 edges: nodes are visited in the order from
			// KBC.S, and each gets one more than the highest layer among its forward predecessors,
			// or 0 with none. Example: with a→b, b→c and a→c, a gets 0, b 1 and c 2, and 2 is
			// returned.
			VSE order = KBC.S(originalGraph, forward);
			int maxLayer = 0;
			REE nc = order.OS();
			while (nc.O)
			{
				// Clears values from any earlier run; a predecessor still at -1 adds nothing,
				// since a node with none gets 0.
				layers.G(nc.RE, -1);
				nc.G();
			}
			REE oc = order.OS();
			while (oc.O)
			{
				KSE node = oc.RE;
				int layer = -1;
				// Walks the node's incoming list through CE; only edges the filter accepts raise
				// the layer.
				for (ABE inEdge = node.IE; inEdge != null; inEdge = inEdge.CE)
				{
					if (forward.M(inEdge))
					{
						layer = Math.Max(layer, layers.J(inEdge.O));
					}
				}
				layers.G(node, layer + 1);
				maxLayer = Math.Max(maxLayer, layer + 1);
				oc.G();
			}
			return maxLayer;
		}

		public override void LE()
		{
			// Frees every map this object created on either graph or through the router, then lets
			// the base finish; nothing here should be read afterwards.
			Graph routingGraph = base.Q();
			originalGraph.EC(nodeLayers);
			routingGraph.SC(edgeCosts);
			((EYS)router).S(faceNodeLists);
			((EYS)router).S(faceLayers);
			((EYS)router).S(faceNodeMap);
			routingGraph.SC(originalEdges);
			routingGraph.EC(nodeLabels);
			base.LE();
		}

		private sealed class ForwardEdgeFilter : USE
		{
			private readonly ZBC owner;

			public ForwardEdgeFilter(ZBC owner)
			{
				this.owner = owner;
			}

			public override bool M(object edge)
			{
				return owner.directions.S((ABE)edge) == 1;
			}
		}
	}

	/// <summary>
	/// Finds the cheapest path for inserting an edge and inserts it.
	/// </summary>
	internal class QBC
	{
		private AGS router;
		private ABC directions;
		private KSE sourceNode;
		private KSE targetNode;
		private XBE penalizedEdges;
		private XBE preferredEdges;

		public QBC(AGS router, ABC directions, KSE sourceNode, KSE targetNode)
		{
			this.router = router;
			this.directions = directions;
			this.sourceNode = sourceNode;
			this.targetNode = targetNode;
		}

		public virtual void S(XBE edges)
		{
			penalizedEdges = edges;
		}

		public virtual void P(XBE edges)
		{
			preferredEdges = edges;
		}

		protected internal virtual UBE S(ABE edge, UBE hiddenEdges, UBE otherEdges)
		{
			ABE firstStartEdge = null;
			ABE lastEndEdge = null;
			HDC.T(this, 0, "Create Routing graph: ");
			ZBC routing = new ZBC(router, directions);
			routing.S(penalizedEdges);
			routing.P(preferredEdges);
			routing.S(edge, hiddenEdges);
			Graph routingGraph = routing.Q();
			int startLayer = routing.S(edge.O);
			// A chain covering layers a to b has nodes for a through b−1, so the target attaches
			// one layer lower. Example: a target on layer 5 attaches at layer 4.
			int endLayer = routing.S(edge.G) - 1;
			KSE start = routingGraph.IE();
			routing.S(start, "S" + startLayer);
			KSE end = routingGraph.IE();
			routing.S(end, "E" + endLayer);
			// Local map from each connector to the original edge at the source or target it leaves
			// from; freed after insertion.
			XBE originalEdges = routingGraph.BC();

			HDC.T(this, 0, "Connect start and endnode: ");
			YBE sc = edge.O.JE();
			while (sc.O)
			{
				ZSC face = router.G(sc.PE);
				DBE faceNodes = routing.S(sc.PE);
				// Only faces whose chain covers the layer get a connector. Example: a face at
				// layer 2 with 4 nodes covers layers 2 to 5, so start layer 4 uses index 2.
				if (routing.L(face) <= startLayer && routing.L(face) + faceNodes.Count > startLayer)
				{
					int index = startLayer - routing.L(face);
					ABE connector = routingGraph.ZE(start, (KSE)faceNodes.NS(index));
					routing.S(connector, 0d);
					originalEdges.H(connector, sc.PE);
					// At the given source on an outer face, the start also joins the opposite
					// outer chain at the same index; the first connector is remembered for the
					// direction update below.
					if (edge.O == sourceNode && routing.P(faceNodes))
					{
						firstStartEdge = connector;
						ABE other = routingGraph.ZE(start, (KSE)routing.S(faceNodes).NS(index));
						routing.S(other, 0d);
						originalEdges.H(other, sc.PE);
					}
				}
				sc.G();
			}
			YBE ec = edge.G.JE();
			while (ec.O)
			{
				ZSC face = router.G(ec.PE);
				DBE faceNodes = routing.S(ec.PE);
				if (routing.L(face) <= endLayer && routing.L(face) + faceNodes.Count > endLayer)
				{
					int index = endLayer - routing.L(face);
					ABE connector = routingGraph.ZE((KSE)faceNodes.NS(index), end);
					routing.S(connector, 0d);
					originalEdges.H(connector, ec.PE);
					if (edge.G == targetNode && routing.P(faceNodes))
					{
						lastEndEdge = connector;
						ABE other = routingGraph.ZE((KSE)routing.S(faceNodes).NS(index), end);
						routing.S(other, 0d);
						originalEdges.H(other, ec.PE);
					}
				}
				ec.G();
			}

			HDC.T(this, 0, "Calculate shortest path: ");
			// The routing cost map serves as edge weights.
			UBE path = GSE.T(routingGraph, start, end, true, (OBE)routing.L());
			UBE crossedEdges = new UBE();
			YBE pc = path.DS();
			while (pc.O)
			{
				// Connectors and chain edges have no original in routing, so only crossed edges
				// are collected, in path order.
				ABE crossed = routing.P(pc.PE);
				if (crossed != null)
				{
					crossedEdges.M(crossed);
					HDC.T(this, 0, "Cross Edge: " + crossed);
				}
				pc.G();
			}

			FSC inserter = new FSC(router);
			// The original edge behind the path's first connector fixes the side at the source: a
			// cursor on edge.O starts there, TE steps once, and the twin of that edge is passed
			// on; the end side is found the same way.
			ABE mapped = (ABE)originalEdges.Q(path.JS());
			YBE cursor = edge.O.JE(mapped);
			cursor.TE();
			ABE startSide = router.U(cursor.PE);
			mapped = (ABE)originalEdges.Q(path.HS());
			cursor = edge.G.JE(mapped);
			cursor.TE();
			ABE endSide = router.U(cursor.PE);
			UBE inserted = inserter.S(crossedEdges, startSide, endSide, edge);
			routingGraph.SC(originalEdges);
			// Only a path that left through the remembered outer connector resets the source's
			// first outgoing: the first inserted edge, or its twin when it does not start at the
			// source.
			if (path.JS() == firstStartEdge)
			{
				ABE first = inserted.JS();
				if (first.O != sourceNode)
					directions.P(sourceNode, router.U(first));
				else
					directions.P(sourceNode, first);
			}
			if (path.HS() == lastEndEdge)
			{
				ABE last = inserted.HS();
				if (last.O != targetNode)
					directions.S(targetNode, router.U(last));
				else
					directions.S(targetNode, last);
			}
			router.O();
			router.T(router.G(directions.P(sourceNode)));
			// Frees the routing maps; the routing graph must not be used afterwards.
			routing.LE();
			return crossedEdges;
		}
	}

	/// <summary>
	/// Computes the angle data around every node.
	/// </summary>
	internal class MBC
	{
		protected const int blk = -1;
		protected const int P = 0;
		protected const int L = 1;
		protected const int T = 2;
		protected const int R = 3;
		protected Graph K;
		protected KGS F;
		protected ABC V;

		public MBC()
		{
		}

		public virtual void S(KGS embedding)
		{
			F = embedding;
			K = embedding.Q();
		}

		public virtual void S(ABC directions)
		{
			V = directions;
		}

		/// <summary>
		/// Requires S(KGS) and S(ABC) first. Stores for each node an MBE of XGS entries, one per
		/// stretch between consecutive boundary edges; nodes without a start edge get an empty
		/// list.
		/// </summary>
		public virtual void S(IEE nodeAngles)
		{
			ABE[] edges = K.AS();
			for (int i = 0; i < edges.Length; i++)
			{
				ABE edge = edges[i];
				// Edges with a non-null label from F.L for which F.Q is false get F.EE applied
				// before any node is processed.
				if (!F.Q(edge) && F.L(edge) != null)
					F.EE(edge);
			}
			REE nc = K.IS();
			while (nc.O)
			{
				KSE node = nc.RE;
				ABE firstOutgoing = V.P(node);
				ABE firstIncoming = V.S(node);
				ABE startEdge = null;
				// Start edge order: first outgoing, then first incoming, then the first labeled
				// edge, the last only when F.F(node) holds.
				if (firstOutgoing != null)
					startEdge = firstOutgoing;
				else if (firstIncoming != null)
					startEdge = firstIncoming;
				else if (F.F(node))
				{
					YBE ec = node.JE();
					while (ec.O)
					{
						if (F.L(ec.PE) != null && startEdge == null)
							startEdge = ec.PE;
						ec.G();
					}
				}
				MBE angles = new MBE();
				if (startEdge != null)
				{
					YBE cursor = node.JE();
					MoveTo(cursor, startEdge);
					UBE boundaries = CollectBoundaries(cursor);
					YBE bc = boundaries.DS();
					// The list begins and ends with startEdge, so pairing each boundary with the
					// one before it yields one entry fewer than the list length, the last closing
					// the circle.
					ABE current = bc.PE;
					bc.G();
					MoveTo(cursor, startEdge);
					while (bc.O)
					{
						ABE previous = current;
						current = bc.PE;
						XGS angle = new XGS();
						angle.S(cursor.PE);
						// Each entry holds both bounding edges and all between; when previous
						// equals current, the walk goes once around the node.
						do
						{
							cursor.LE();
							angle.S(cursor.PE);
						}
						while (cursor.PE != current);
						int distance = GetDistance(previous, current, startEdge);
						angle.S(distance);
						// 5000 when F.F(node) is false; otherwise 0 for a nonzero distance and 500
						// for zero.
						if (!F.F(node))
							angle.S(new int?(5000));
						else if (distance != 0)
							angle.S(new int?(0));
						else
							angle.S(new int?(500));
						angles.M(angle);
						bc.G();
					}
				}
				nodeAngles.H(node, angles);
				nc.G();
			}
		}

		/// <summary>
		/// Collects the edges around the cursor's node where the label changes,
		/// starting and ending with the current edge.
		/// </summary>
		private UBE CollectBoundaries(YBE cursor)
		{
			UBE result = new UBE();
			ABE start = cursor.PE;
			result.M(start);
			cursor.LE();
			ABE last = start;
			ABE groupStart = start;
			// Example: labels start A, e1 A, e2 B, e3 B give start, e1, e2, e3, start. Each label
			// change adds the old group's last edge and the new group's first; unlabeled edges are
			// skipped.
			while (cursor.PE != start)
			{
				ABE edge = cursor.PE;
				string label = F.L(edge);
				if (label != null)
				{
					if (!F.L(groupStart).Equals(label))
					{
						if (last != groupStart)
							result.M(last);
						result.M(edge);
						groupStart = edge;
					}
					last = edge;
				}
				cursor.LE();
			}
			if (last != groupStart)
				result.M(last);
			result.M(start);
			return result;
		}

		private void MoveTo(YBE cursor, ABE edge)
		{
			ABE first = cursor.PE;
			// Throws once LE returns to the first edge without finding the target edge.
			while (cursor.PE != edge)
			{
				cursor.LE();
				if (cursor.PE == first)
					throw new ArgumentException("edge is not in EdgeCursor");
			}
		}

		private int GetDistance(ABE from, ABE to, ABE start)
		{
			SGS target = F.SE(from);
			SGS current = F.SE(to);
			int distance = -1;
			// Counts V() steps from to's SGS until from's, minus one: reaching it after 2 steps
			// gives 1.
			while (target != current)
			{
				current = current.V();
				distance++;
			}
			// Equal SGS values give -1; when to is the start edge, which appears only as the
			// closing boundary, this becomes 3.
			if (distance == -1 && to == start)
				distance = 3;
			return distance;
		}
	}
}
