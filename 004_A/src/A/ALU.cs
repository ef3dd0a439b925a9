/*
 * Builds a clustered graph over an original graph. Original nodes are grouped into cluster nodes
 * in one of three ways: by a computed partition, by custom group ids read from the graph, or by
 * biconnected components with articulation points kept as single-node clusters. T(sbyte) runs the
 * whole pipeline. It fills nodeCluster and clusterNodes and creates one cluster edge per linked
 * cluster pair, holding its original subedges. It then finds connector nodes, inserts helper edges
 * in mode 1, gathers inner edges and picks the largest cluster as root. Edges inserted into the
 * original graph are tracked in addedEdges, so L() can take them out again along with the node
 * maps.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class ALU:XCU
	{
		/// <summary>
		/// Key under which mode 2 reads each node's custom group id from the graph.
		/// </summary>
		internal static readonly object aas="y.layout.circular.CircularLayouter.CIRCULAR_CUSTOM_GROUPS_DPKEY";
		
		/// <summary>
		/// The values of aap, aaq and aar match cases 0, 1 and 2 of the switch in T(sbyte).
		/// </summary>
		internal const sbyte aap=0;
		
		internal const sbyte aaq=1;
		
		internal const sbyte aar=2;
		
		// for each cluster node, the original nodes it holds
		private BB clusterNodes;
		
		// for each cluster node, the original edges inside that cluster
		private BB innerEdges;
		
		// for each original node, the cluster node it belongs to
		private BB nodeCluster;
		
		// for each cluster node, its original nodes that have edges to other clusters
		private BB connectorNodes;
		
		/// <summary>
		/// Marks original nodes already appended to a connector list, so each node is appended
		/// once.
		/// </summary>
		private BB isConnector;
		
		// for each cluster edge, the original edges it stands for
		private DB edgeSubedges;
		
		private Graph graph;
		
		/// <summary>
		/// For each cluster edge, the order value of its target node. The private T() fills it and
		/// EdgeOrderComparer reads it.
		/// </summary>
		private DB edgeOrder;
		
		// original edges that were inserted and have to be removed again
		private PQO addedEdges;
		
		private FP root;
		
		private FKO orderer;
		
		/// <summary>
		/// Clustering mode last passed to T(sbyte); M() compares it with aaq.
		/// </summary>
		internal sbyte abc;
		
		internal sbyte abd;
		
		private XKO partitionManager;
		
		// cluster edges that are not part of the spanning tree
		private UB nonTreeEdges;
		
		/// <summary>
		/// Only clusterNodes and edgeSubedges exist after construction; the other maps are created
		/// by T(sbyte) and the steps it calls.
		/// </summary>
		public ALU(Graph graph)
		{
			this.graph = graph;
			clusterNodes = ZE();
			edgeSubedges = TO();
		}
		
		internal virtual XP D(FP node)
		{
			XP nodes = (XP) clusterNodes.R(node);
			return nodes;
		}
		
		internal virtual void T(FP node, XP nodes)
		{
			clusterNodes.P(node, nodes);
		}
		
		internal virtual XP O(FP node)
		{
			return (XP) connectorNodes.R(node);
		}
		
		/// <summary>
		/// Each cluster gets a fresh mark number starting at 1, so the zero of unvisited nodes and
		/// marks left from earlier clusters never match. For example, with clusters {a,b} then {c},
		/// edge a-b is kept for the first cluster (both ends marked 1) and b-c for neither. This
		/// runs after M(), so edges that M() inserted inside a cluster are included.
		/// </summary>
		public virtual void Z()
		{
			if (innerEdges == null)
				innerEdges = ZE();
			int[] clusterMark = new int[graph.TE + 1];
			int mark = 1;
			GB clusters = VE();
			while (clusters.M)
			{
				XP nodes = D(clusters.JU);
				GB nodeCursor = nodes.IE();
				while (nodeCursor.M)
				{
					FP node = nodeCursor.JU;
					clusterMark[node.I] = mark;
					nodeCursor.L();
				}
				UB edges = new UB();
				GB sourceCursor = nodes.IE();
				while (sourceCursor.M)
				{
					FP source = sourceCursor.JU;
					int sourceMark = clusterMark[source.I];
					EB edgeCursor = source.XU();
					while (edgeCursor.M)
					{
						HH edge = edgeCursor.WU;
						FP target = edge.L;
						if (clusterMark[target.I] == sourceMark)
						{
							edges.UU(edge);
						}
						edgeCursor.L();
					}
					sourceCursor.L();
				}
				innerEdges.P(clusters.JU, edges);
				clusters.L();
				mark++;
			}
		}
		
		/// <summary>
		/// Starts every cluster with an empty connector list, then appends each end of every
		/// subedge of every cluster edge to the list of its cluster, once per node. nodeCluster and
		/// all subedge lists must be filled first.
		/// </summary>
		internal virtual void R()
		{
			connectorNodes = ZE();
			isConnector = graph.ZE();
			GB clusters = VE();
			while (clusters.M)
			{
				FP cluster = clusters.JU;
				connectorNodes.P(cluster, new XP());
				clusters.L();
			}
			
			EB clusterEdges = RE();
			while (clusterEdges.M)
			{
				HH clusterEdge = clusterEdges.WU;
				UB subedges = T(clusterEdge);
				EB subedgeCursor = subedges.NE();
				while (subedgeCursor.M)
				{
					HH subedge = subedgeCursor.WU;
					FP source = subedge.M;
					FP target = subedge.L;
					if (!isConnector.G(source))
					{
						FP cluster = (FP) nodeCluster.R(source);
						O(cluster).G(source);
						isConnector.I(source, true);
					}
					if (!isConnector.G(target))
					{
						FP cluster = (FP) nodeCluster.R(target);
						O(cluster).G(target);
						isConnector.I(target, true);
					}
					subedgeCursor.L();
				}
				clusterEdges.L();
			}
		}
		
		internal virtual UB W(FP node)
		{
			return (UB) innerEdges.R(node);
		}
		
		internal virtual UB T(HH edge)
		{
			return (UB) edgeSubedges.R(edge);
		}
		
		internal virtual void T(HH edge, UB subedges)
		{
			edgeSubedges.P(edge, subedges);
		}
		
		/// <summary>
		/// nodeCluster must exist before the clustering step fills it, and partitionManager is
		/// built only once the map is complete. R, M, Z and V then run in that order: M may insert
		/// edges that Z must see, and V needs the finished cluster graph.
		/// </summary>
		public virtual void T(sbyte mode)
		{
			abc = mode;
			nodeCluster = graph.ZE();
			switch (mode)
			{
				
				case 0: 
					// Mode 0: a temporary node map is filled by NB.U, used as the group ids, and
					// then passed to graph.UO.
					BB a = graph.ZE();
					NB.U(graph, a);
					U((OB) a);
					graph.UO(a);
					break;
				
				case 2: 
					// use the custom groups given by the graph
					U((OB) graph.JU(ALU.aas));
					break;
				
				case 1: 
					// one cluster per biconnected component
					I();
					break;
				}
			partitionManager = new XKO(graph, nodeCluster);
			R();
			M();
			Z();
			V();
		}
		
		protected virtual void U(OB groups)
		{
			this.T(groups);
			Q();
		}
		
		/// <summary>
		/// Nodes with the same non-null group id share one cluster, found through clusterOfGroup; a
		/// null id gives a single-node cluster. For example, a and b in group g plus c without a
		/// group give clusters {a,b} and {c}. Each original edge whose ends lie in different
		/// clusters joins the subedges of the cluster edge that LU finds from the source cluster,
		/// or starts a new cluster edge. Edges inside one cluster are skipped here and collected
		/// later by Z.
		/// </summary>
		internal virtual void T(OB groups)
		{
			HWO clusterOfGroup = new HWO();
			XP members;
			GB nodes = graph.VE();
			while (nodes.M)
			{
				FP node = nodes.JU;
				object groupId = groups.R(node);
				if (groupId == null)
				{
					// node without group gets a cluster of its own
					FP cluster = VU();
					members = new XP();
					clusterNodes.P(cluster, members);
					members.G(node);
					nodeCluster.P(node, cluster);
				}
				else if (clusterOfGroup.R(groupId))
				{
					object cluster = clusterOfGroup.G(groupId);
					members = (XP) clusterNodes.R(cluster);
					members.G(node);
					nodeCluster.P(node, cluster);
				}
				else
				{
					FP cluster = VU();
					clusterOfGroup.F(groupId, cluster);
					members = new XP();
					clusterNodes.P(cluster, members);
					members.G(node);
					nodeCluster.P(node, cluster);
				}
				nodes.L();
			}
			
			EB edges = graph.RE();
			while (edges.M)
			{
				HH edge = edges.WU;
				FP sourceCluster = (FP) nodeCluster.R(edge.M);
				FP targetCluster = (FP) nodeCluster.R(edge.L);
				if (sourceCluster != targetCluster)
				{
					HH clusterEdge = sourceCluster.LU(targetCluster);
					if (clusterEdge != null)
					{
						this.T(clusterEdge).G(edge);
					}
					else
					{
						clusterEdge = RU(sourceCluster, targetCluster);
						UB subedges = new UB();
						subedges.G(edge);
						this.T(clusterEdge, subedges);
					}
				}
				edges.L();
			}
		}
		
		/// <summary>
		/// A cluster edge costs 1 over the square of its subedge count: standing for 2 original
		/// edges it costs 0.25, for 3 about 0.111. Edges returned by CI.T for these costs are
		/// marked in inTree. Every other cluster edge goes to nonTreeEdges, which are handed to the
		/// new orderer.
		/// </summary>
		protected virtual void Q()
		{
			DB costs = TO();
			EB edges = RE();
			while (edges.M)
			{
				HH edge = edges.WU;
				int count = T(edge).Count;
				costs.M(edge, 1.0 / (count * count));
				edges.L();
			}
			
			UB treeEdges = CI.T(this, costs);
			bool[] inTree = new bool[UE];
			nonTreeEdges = new UB();
			EB treeCursor = treeEdges.NE();
			while (treeCursor.M)
			{
				inTree[treeCursor.WU.I] = true;
				treeCursor.L();
			}
			
			EB allEdges = RE();
			while (allEdges.M)
			{
				HH edge = allEdges.WU;
				if (!inTree[edge.I])
					nonTreeEdges.G(edge);
				allEdges.L();
			}
			
			orderer = new FKO(this);
			orderer.H(nonTreeEdges);
			EO(costs);
		}
		
		/// <summary>
		/// Mode 1 clustering. Every articulation point gets its own cluster. Each component then
		/// gets one cluster holding its non-articulation nodes. The exception is a component made
		/// of a single edge between two articulation points: it becomes only a direct cluster edge
		/// and gets no entry in clusterOf.
		/// </summary>
		internal virtual void I()
		{
			BB isArticulation = graph.ZE();
			DB componentIndex = YSO.U(new int[graph.UE]);
			int componentCount = YB.D(graph, componentIndex, isArticulation);
			UB[] components = YB.J(graph, componentIndex, componentCount);
			
			HWO clusterOf = new HWO();
			bool[] assigned = new bool[graph.TE];
			GB nodes = graph.VE();
			while (nodes.M)
			{
				FP node = nodes.JU;
				if (isArticulation.G(node))
				{
					// every articulation point forms a cluster of its own
					FP cluster = VU();
					XP members = new XP();
					members.G(node);
					clusterNodes.P(cluster, members);
					clusterOf.F(node, cluster);
					nodeCluster.P(node, cluster);
				}
				nodes.L();
			}
			
			for (int i = 0; i < components.Length; i++)
			{
				UB component = components[i];
				if (component.Count == 1)
				{
					HH edge = component.XE();
					if (isArticulation.G(edge.M) && isArticulation.G(edge.L))
					{
						// a bridge between two articulation points links their clusters directly
						HH clusterEdge = RU((FP) clusterOf.G(edge.M), (FP) clusterOf.G(edge.L));
						UB subedges = new UB();
						subedges.G(edge);
						T(clusterEdge, subedges);
						continue;
					}
				}
				
				FP componentCluster = VU();
				XP componentNodes = new XP();
				EB edges = component.NE();
				while (edges.M)
				{
					HH edge = edges.WU;
					FP source = edge.M;
					// assigned keeps a node in the first component cluster that claimed it.
					if (!assigned[source.I] && !isArticulation.G(source))
					{
						componentNodes.G(source);
						assigned[source.I] = true;
						nodeCluster.P(source, componentCluster);
					}
					FP target = edge.L;
					if (!assigned[target.I] && !isArticulation.G(target))
					{
						componentNodes.G(target);
						assigned[target.I] = true;
						nodeCluster.P(target, componentCluster);
					}
					edges.L();
				}
				clusterNodes.P(componentCluster, componentNodes);
				clusterOf.F(component, componentCluster);
			}
			
			// connect each component cluster with the clusters of its articulation points
			UB[] edgeComponent = new UB[graph.EE];
			FP[] ends = new FP[2];
			for (int i = 0; i < components.Length; i++)
			{
				UB component = components[i];
				FP componentCluster = (FP) clusterOf.G(component);
				// Components skipped here are the single-edge ones between two articulation points
				// handled above.
				if (componentCluster == null)
					continue;
				EB edges = component.NE();
				while (edges.M)
				{
					edgeComponent[edges.WU.I] = component;
					edges.L();
				}
				edges = component.NE();
				while (edges.M)
				{
					ends[0] = edges.WU.M;
					ends[1] = edges.WU.L;
					for (int j = 0; j < 2; j++)
					{
						FP end = ends[j];
						FP endCluster = (FP) clusterOf.G(end);
						// The LU check stops a second cluster edge from being made for the same
						// articulation point when many edges of the component touch it. It tests
						// only the direction from the component cluster.
						if (isArticulation.G(end) && componentCluster.LU(endCluster) == null)
						{
							UB subedges = new UB();
							EB adjacent = end.FU();
							while (adjacent.M)
							{
								HH edge = adjacent.WU;
								FP opposite = edge.Z(end);
								// Subedges are the edges at the articulation point that lie in
								// this component and lead to a non-articulation node. For
								// component edges x-a, x-b and a-b with articulation point x, the
								// cluster edge from {a,b} to {x} gets x-a and x-b.
								if (!isArticulation.G(opposite) && edgeComponent[edge.I] == component)
								{
									subedges.G(edge);
								}
								adjacent.L();
							}
							HH clusterEdge = RU(componentCluster, endCluster);
							T(clusterEdge, subedges);
						}
					}
					edges.L();
				}
			}
			
			graph.UO(isArticulation);
		}
		
		/// <summary>
		/// Only in mode aaq, for each cluster edge with more than one subedge, it chains the far
		/// ends of consecutive subedges as seen from the node of clusterEdge.L's cluster. For
		/// subedges x-a, x-b, x-c this inserts a-b and b-c wherever LU finds no edge between them.
		/// Each inserted edge goes into addedEdges so O() can remove it.
		/// </summary>
		internal virtual void M()
		{
			addedEdges = new HWO();
			if (abc == ALU.aaq)
			{
				EB clusterEdges = RE();
				while (clusterEdges.M)
				{
					HH clusterEdge = clusterEdges.WU;
					UB subedges = T(clusterEdge);
					if (subedges.Count > 1)
					{
						EB subedgeCursor = subedges.NE();
						FP articulation = D(clusterEdge.L).ME();
						FP previous = subedgeCursor.WU.Z(articulation);
						subedgeCursor.L();
						while (subedgeCursor.M)
						{
							FP next = subedgeCursor.WU.Z(articulation);
							if (previous.LU(next) == null)
							{
								HH added = graph.RU(previous, next);
								addedEdges.F(added, true);
							}
							previous = next;
							subedgeCursor.L();
						}
					}
					clusterEdges.L();
				}
			}
			// The partition manager receives nodeCluster in every mode, after any edges have been
			// inserted.
			partitionManager.K(nodeCluster);
		}
		
		internal virtual void K()
		{
			ZKO.Q("   Nodes " + new XP(graph.VE()));
			ZKO.Q("   Edges " + new UB(graph.RE()));
		}
		
		/// <summary>
		/// Removes the edges that were inserted into the original graph.
		/// </summary>
		internal virtual void O()
		{
			EB edges = graph.RE();
			while (edges.M)
			{
				if (addedEdges.R(edges.WU))
				{
					graph.FU(edges.WU);
				}
				edges.L();
			}
		}
		
		/// <summary>
		/// Returns the collection with maximum element count.
		/// </summary>
		internal virtual UB T(BB map, UB[] collections)
		{
			UB largest = null;
			int maxCount = - 1;
			int i = 0;
			while (i < collections.Length)
			{
				UB collection = collections[i];
				// Only a strictly greater count replaces the current pick, so ties keep the
				// earliest collection; an empty array gives null.
				if (collection.Count > maxCount)
				{
					largest = collection;
					maxCount = collection.Count;
				}
				i++;
			}
			return largest;
		}
		
		internal virtual void J()
		{
			GB clusters = VE();
			while (clusters.M)
			{
				FP cluster = clusters.JU;
				ZKO.W("node " + cluster + ", subnodes-> [");
				XP nodes = D(cluster);
				GB nodeCursor = nodes.IE();
				while (nodeCursor.M)
				{
					ZKO.W(" " + nodeCursor.JU);
					nodeCursor.L();
				}
				ZKO.Q("]");
				clusters.L();
			}
			EB clusterEdges = RE();
			while (clusterEdges.M)
			{
				HH clusterEdge = clusterEdges.WU;
				ZKO.W("edge " + clusterEdge + ", subedges-> [");
				UB subedges = T(clusterEdge);
				EB subedgeCursor = subedges.NE();
				while (subedgeCursor.M)
				{
					ZKO.W(" " + subedgeCursor.WU);
					subedgeCursor.L();
				}
				ZKO.Q("]");
				clusterEdges.L();
			}
		}
		
		/// <summary>
		/// Needs a prior T(sbyte), since it uses addedEdges, nodeCluster and isConnector made
		/// there. Inserted edges are removed before the maps are passed to graph.UO.
		/// </summary>
		internal virtual void L()
		{
			O();
			graph.UO(nodeCluster);
			graph.UO(isConnector);
		}
		
		/// <summary>
		/// A cluster replaces the current pick only with strictly more nodes, so the first of
		/// equal-size clusters becomes root.
		/// </summary>
		protected virtual void W()
		{
			int maxCount = - 1;
			FP largest = null;
			GB clusters = VE();
			while (clusters.M)
			{
				XP nodes = D(clusters.JU);
				if (nodes.Count > maxCount)
				{
					largest = clusters.JU;
					maxCount = nodes.Count;
				}
				clusters.L();
			}
			
			root = largest;
		}
		
		public virtual FP D()
		{
			return root;
		}
		
		/// <summary>
		/// The root must be chosen before YI.G receives it.
		/// </summary>
		internal virtual void V()
		{
			W();
			YI.G(this, root);
		}
		
		/// <summary>
		/// EdgeOrderComparer reads edgeOrder, so the private T() must have filled it before this
		/// sort.
		/// </summary>
		internal virtual void S()
		{
			NE(null, new ALU.EdgeOrderComparer(this));
		}
		
		/// <summary>
		/// Each non-root node's parent is taken as node.BU().JU. MX.T splits the nodes into layers
		/// from root, and each node is visited layer by layer, with children.R before T(order)
		/// orders it. Finally each edge gets the order value of its target node.
		/// </summary>
		private void  T()
		{
			if (!YI.D(this))
				throw new System.ArgumentException("Graph must be rooted tree!");
			BB parent = ZE();
			GB nodes = VE();
			while (nodes.M)
			{
				FP node = nodes.JU;
				if (node != root)
					parent.P(node, node.BU().JU);
				nodes.L();
			}
			
			BB layerIndex = ZE();
			XP start = new XP();
			start.G(root);
			XP[] layers = MX.T(this, start, layerIndex);
			ZKO.Q("Now calculating child order:");
			orderer.R();
			XKO children = new XKO(this, parent);
			edgeOrder = TO();
			BB order = ZE();
			int h = 0;
			while (h < layers.Length)
			{
				XP layer = layers[h];
				GB layerCursor = layer.IE();
				while (layerCursor.M)
				{
					FP node = layerCursor.JU;
					children.R(node);
					ZKO.Q("   Visiting node " + node);
					ZKO.Q("   Current partition ");
					J();
					ZKO.Q("-----------------------------------");
					T(order);
					layerCursor.L();
				}
				h++;
			}
			children.L();
			// nonTreeEdges are handed to the orderer again once the layer pass ends.
			orderer.H(nonTreeEdges);
			
			nodes = VE();
			while (nodes.M)
			{
				for (HH edge = nodes.JU.YU; edge != null; edge = edge.EU)
				{
					edgeOrder.L(edge, order.H(edge.L));
				}
				nodes.L();
			}
			UO(order);
		}
		
		/// <summary>
		/// Each component found by YB.T is ordered in turn. offset grows by ZU after each one, so
		/// later components get values above earlier ones.
		/// </summary>
		private void  T(BB order)
		{
			BB component = ZE();
			int componentCount = YB.T(this, component);
			ZKO.Q("    - Reordering children");
			XKO components = new XKO(this, component);
			int offset = 0;
			for (int e = 0; e < componentCount; e++)
			{
				components.R(e);
				ZKO.Q("    - Current Component " + e);
				J();
				ZKO.Q("---------------------------");
				this.T(order, offset);
				offset += ZU;
			}
			components.L();
			J();
			UO(component);
		}
		
		/// <summary>
		/// Nodes on the path from TI get positions 0 to path.Count-1. Every other node takes the
		/// free slot before or after the path. frontWeight sums the distances from the front slot
		/// to its placed neighbours, backWeight those from the back slot, and the smaller side
		/// wins, with ties going to the back. With a 3-node path, front is -1 and back is 3. A node
		/// next to position 0 gets weights 1 and 3, so it takes -1 and front becomes -2.
		/// </summary>
		private void  T(BB order, int offset)
		{
			XP path = TI.W(TI.U(this));
			ZKO.Q(3, "      - Found path " + path);
			bool[] placed = new bool[ZU];
			int[] position = new int[ZU];
			int e = 0;
			
			GB pathCursor = path.IE();
			while (pathCursor.M)
			{
				FP node = pathCursor.JU;
				placed[node.I] = true;
				position[node.I] = e;
				pathCursor.L();
				e++;
			}
			
			int back = path.Count;
			int front = - 1;
			GB nodes = VE();
			while (nodes.M)
			{
				FP node = nodes.JU;
				int frontWeight = 0, backWeight = 0;
				if (!placed[node.I])
				{
					ZKO.Q(4, "      - Augmenting node " + node);
					GB neighbors = node.HU();
					while (neighbors.M)
					{
						FP neighbor = neighbors.JU;
						if (placed[neighbor.I])
						{
							frontWeight += position[neighbor.I] - front;
							backWeight += back - position[neighbor.I];
						}
						neighbors.L();
					}
					
					ZKO.Q("       + Weight for front is " + frontWeight);
					ZKO.Q("       + Weight for back is " + backWeight);
					if (frontWeight < backWeight)
					{
						position[node.I] = front;
						front--;
					}
					else
					{
						position[node.I] = back;
						back++;
					}
					ZKO.Q("       + Set to position " + position[node.I]);
					placed[node.I] = true;
					ZKO.Q("       + Free positions at " + front + " and " + back);
				}
				nodes.L();
			}
			
			GB p = VE();
			while (p.M)
			{
				FP node = p.JU;
				// Shifts positions so the lowest lands on offset. With front at -2, position -1
				// maps to offset and path position 0 to offset+1.
				order.L(node, position[node.I] - front - 1 + offset);
				ZKO.Q("      - Current order for " + node + " is " + order.H(node));
				p.L();
			}
		}
		
		/// <summary>
		/// This method and the next three pass straight through to partitionManager.
		/// </summary>
		public virtual void U()
		{
			partitionManager.F();
		}
		
		public virtual void TU()
		{
			partitionManager.L();
		}
		
		public virtual void T(FP node)
		{
			partitionManager.V(node);
		}
		
		public virtual void U(FP node)
		{
			partitionManager.S(node);
		}
		
		/// <summary>
		/// Cluster of an original node, as recorded during clustering.
		/// </summary>
		public virtual FP Q(FP node)
		{
			return (FP) nodeCluster.R(node);
		}
		
		/// <summary>
		/// Sorts cluster edges by ascending edgeOrder value; equal values compare as 0.
		/// </summary>
		private sealed class EdgeOrderComparer : IComparer
		{
			private readonly ALU owner;
			
			public EdgeOrderComparer(ALU owner)
			{
				this.owner = owner;
			}
			
			public int Compare(object o1, object o2)
			{
				HH first = (HH) o1;
				HH second = (HH) o2;
				int firstOrder = owner.edgeOrder.H(first);
				int secondOrder = owner.edgeOrder.H(second);
				if (firstOrder > secondOrder)
					return 1;
				if (firstOrder < secondOrder)
					return - 1;
				return 0;
			}
		}
	}
}
