/*
 * Copies nodes and edges between graphs. If the element belongs to an FZE, the copy is created in
 * the target graph and the source layout values are carried over. If the target is also a VZE, the
 * label items are copied as well. Elements from other graphs go to a shared LEE instance. The
 * nested YDE copier also carries three per-node data providers, keyed by GIC.L, GIC.S and GIC.P,
 * across a copy. D prepares them before copying, H fills in each node as it is copied, and J
 * resolves parent references once every node exists.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class ODE : RBE.BBE
	{
		private static readonly RBE.BBE Fallback = new LEE();

		/// <inheritdoc />
		public virtual KSE V(Graph graph, KSE cluster)
		{
			Graph ownerGraph = cluster.H;
			if (ownerGraph is FZE)
			{
				FZE sourceGraph = (FZE) ownerGraph;
				FQE sourceLayout = sourceGraph.JC(cluster);
				KSE predecessorRep = graph.IE();
				FZE targetGraph = (FZE) graph;
				FQE targetLayout = targetGraph.JC(predecessorRep);
				targetLayout.Z(sourceLayout.F, sourceLayout.V);
				targetLayout.I(sourceLayout.R, sourceLayout.K);
				// Labels are copied after the new node's layout is set, and they are attached to
				// the new node rather than the original.
				W(sourceGraph, cluster, targetGraph, predecessorRep);
				return predecessorRep;
			}
			return Fallback.V(graph, cluster);
		}

		protected virtual void W(FZE sourceGraph, KSE node, FZE targetGraph, KSE copy)
		{
			if (targetGraph is VZE)
			{
				RQE[] sourceItems = sourceGraph.HC(node);
				VZE labelGraph = (VZE) targetGraph;
				RQE[] copies = new RQE[sourceItems.Length];
				for (int i = 0; i < sourceItems.Length; i++)
				{
					RQE item = sourceItems[i];
					// Each copy is a new PJE holding V, F and K from the original, and the array
					// keeps the source order.
					copies[i] = BE(item);
				}
				labelGraph.EP(copy, copies);
			}
		}

		protected virtual RQE BE(RQE original)
		{
			PJE copy = new PJE();
			copy.V = original.V;
			copy.F = original.F;
			copy.K = original.K;
			return copy;
		}

		/// <inheritdoc />
		public virtual ABE I(Graph source, KSE sourceCluster, KSE targetCluster, ABE edge)
		{
			Graph graph = edge.H;
			if (graph is FZE)
			{
				// The copy is created in the graph passed as source, which is the graph that
				// receives it; the edge's own graph supplies the original layout.
				FZE copyGraph = (FZE) source;
				ABE copy = copyGraph.ZE(sourceCluster, targetCluster);
				NQE copyLayout = copyGraph.JC(copy);
				FZE originalGraph = (FZE) graph;
				NQE originalLayout = originalGraph.JC(edge);
				copyLayout.I = originalLayout.I;
				copyLayout.Z = originalLayout.Z;
				// Points are appended in index order, so the copy keeps the original point
				// sequence.
				for (int i = 0; i < originalLayout.T(); i++)
				{
					RY point = originalLayout.R(i);
					copyLayout.F(point.T, point.R);
				}
				W(originalGraph, edge, copyGraph, copy);
				return copy;
			}
			return Fallback.I(source, sourceCluster, targetCluster, edge);
		}

		/// <inheritdoc />
		public virtual Graph Z()
		{
			return new VZE();
		}

		protected virtual void W(FZE sourceGraph, ABE edge, FZE targetGraph, ABE copy)
		{
			if (targetGraph is VZE)
			{
				UQE[] sourceItems = sourceGraph.HC(edge);
				VZE labelGraph = (VZE) targetGraph;
				UQE[] copies = new UQE[sourceItems.Length];
				for (int i = 0; i < sourceItems.Length; i++)
				{
					UQE item = sourceItems[i];
					copies[i] = EE(item);
				}
				labelGraph.EP(copy, copies);
			}
		}

		protected virtual UQE EE(UQE original)
		{
			YQE copy = new YQE();
			// The original's V lands in the copy's Q, not V.
			copy.Q = original.V;
			copy.F = original.F;
			copy.Z = original.Z;
			copy.K = original.K;
			return copy;
		}

		/// <inheritdoc />
		public virtual void Q(Graph sourceGraph, Graph targetGraph)
		{
		}

		/// <inheritdoc />
		public virtual void M(Graph source, Graph target, IVC nodeMap, IVC edgeMap)
		{
		}

		public class YDE : RBE.EBE
		{
			private OBE sourceGroupFlags;
			private OBE sourceNodeIds;
			private OBE sourceParentIds;
			private WBE targetGroupFlags;
			private WBE targetNodeIds;
			private WBE targetParentIds;

			/// <inheritdoc />
			public YDE() : this(new ODE()) { }

			/// <inheritdoc />
			public YDE(RBE.BBE factory) : base(factory) { }

			/// <inheritdoc />
			protected override void D(Graph sourceGraph, Graph targetGraph)
			{
				base.D(sourceGraph, targetGraph);
				sourceGroupFlags = sourceGraph.RE(GIC.L);
				sourceNodeIds = sourceGraph.RE(GIC.S);
				sourceParentIds = sourceGraph.RE(GIC.P);
				// All three source providers must exist; otherwise the target fields stay null and
				// both H and J skip their provider work.
				if (sourceGroupFlags != null && sourceNodeIds != null && sourceParentIds != null)
				{
					targetGroupFlags = (WBE) targetGraph.RE(GIC.L);
					targetNodeIds = (WBE) targetGraph.RE(GIC.S);
					targetParentIds = (WBE) targetGraph.RE(GIC.P);
					if (targetGroupFlags == null)
					{
						// A missing target provider is created with XS and registered under the
						// same key, so later lookups find it.
						targetGraph.LC(GIC.L, targetGroupFlags = targetGraph.XS());
					}
					if (targetNodeIds == null)
					{
						targetGraph.LC(GIC.S, targetNodeIds = targetGraph.XS());
					}
					if (targetParentIds == null)
					{
						targetGraph.LC(GIC.P, targetParentIds = targetGraph.XS());
					}
				}
			}

			/// <inheritdoc />
			protected override void J(Graph sourceGraph, Graph targetGraph, IVC nodeMap, IVC edgeMap)
			{
				base.J(sourceGraph, targetGraph, nodeMap, edgeMap);
				// Set only when D found all three source providers.
				if (targetNodeIds != null)
				{
					VAC idToNode = new VAC();
					REE nodeCursor = sourceGraph.IS();
					while (nodeCursor.O)
					{
						KSE node = nodeCursor.RE;
						idToNode.D(sourceNodeIds.Q(node), node);
						nodeCursor.G();
					}
					REE childCursor = sourceGraph.IS();
					while (childCursor.O)
					{
						KSE child = childCursor.RE;
						KSE childCopy = (KSE) nodeMap.M(child);
						// A source node's parent is found by looking up its stored parent id in
						// the id-to-node map built above.
						KSE parent = (KSE) idToNode.M(sourceParentIds.Q(child));
						KSE parentCopy = (KSE) nodeMap.M(parent);
						// Pairs are skipped when either node was not copied or the parent id
						// matched no source node.
						if (childCopy != null && parentCopy != null)
						{
							targetParentIds.H(childCopy, targetNodeIds.Q(parentCopy));
						}
						childCursor.G();
					}
				}
				// Clearing every field keeps one copy's providers from leaking into the next copy.
				targetParentIds = null;
				targetGroupFlags = targetNodeIds = null;
				sourceParentIds = null;
				sourceGroupFlags = sourceNodeIds = null;
			}

			/// <inheritdoc />
			protected override void H(KSE node, KSE node1)
			{
				base.H(node, node1);
				if (sourceNodeIds != null && targetNodeIds != null)
				{
					object id = sourceNodeIds.Q(node);
					// By default SE returns the copied node itself, so a target id is the copy
					// node; J then writes the parent copy's id through this mapping.
					targetNodeIds.H(node1, SE(id, node1));
					targetGroupFlags.U(node1, sourceGroupFlags.M(node));
				}
			}

			protected virtual object SE(object original, KSE node1)
			{
				return node1;
			}
		}
	}
}
