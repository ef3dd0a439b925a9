/*
 * Condenses an original graph into a graph of group nodes. Each group node stands for a set of
 * original nodes (subNodeMap, with groupNodeMap as the reverse lookup), and each group edge stands
 * for the original edges running between two groups (subEdgeMap). S(sbyte) drives the build: it
 * forms the groups in one of three modes, then computes connector nodes (Q), helper edges (O), the
 * edges inside each group (W) and the root (Z), in that order. In modes 0 and 2 the groups also
 * feed T, which splits the group edges into tree and non-tree edges. G removes the helper edges
 * from the original graph and hands two of its node maps back.
 */
using System;
using System.Collections;

namespace A
{
	internal class SPS:VZE
	{
		/// <summary>
		/// Mode 0: group ids come from FEE.P, which fills a temporary node map.
		/// </summary>
		internal const System.SByte aap = 0; 
		/// <summary>
		/// Mode 2: group ids come from the data provider that the original graph holds under key
		/// aas.
		/// </summary>
		internal const System.SByte aar = 2; 
		/// <summary>
		/// Mode 1: the cut nodes and edge components found by PEE form the groups. Only this mode
		/// makes helper edges in O.
		/// </summary>
		internal const System.SByte aaq = 1; 
		/// <summary>
		/// Group node to the VSE of original nodes it stands for.
		/// </summary>
		private IEE subNodeMap; 
		/// <summary>
		/// Group node to the original edges between its own subnodes, filled by W.
		/// </summary>
		private IEE edgeListMap; 
		/// <summary>
		/// Original node to its group node, created on the original graph in S(sbyte).
		/// </summary>
		private IEE groupNodeMap; 
		/// <summary>
		/// Group node to those of its subnodes that are ends of some sub-edge, filled by Q.
		/// </summary>
		private IEE connectorMap; 
		/// <summary>
		/// Marks original nodes already added to connectorMap, so each one is listed only once.
		/// </summary>
		private IEE connectorMarks; 
		/// <summary>
		/// Group edge to the original edges it bundles.
		/// </summary>
		private XBE subEdgeMap; 
		private zaldaNia.jalsaTro.Algorithms.Graph graph; 
		/// <summary>
		/// Order value per edge, assigned only in CalculateChildOrder and read by
		/// EdgeOrderComparer.
		/// </summary>
		private XBE edgeOrder; 
		/// <summary>
		/// Keys are the edges O inserted into the original graph; L removes exactly these.
		/// </summary>
		private IVC helperEdges; 
		/// <summary>
		/// Current grouping mode, one of aap, aaq or aar.
		/// </summary>
		internal System.SByte abc = aap; 
		internal System.SByte abd = 0; 
		/// <summary>
		/// Group node with the most subnodes, chosen by R.
		/// </summary>
		private KSE root; 
		/// <summary>
		/// Set only by T, so it stays null in mode aaq.
		/// </summary>
		private KDC treeHelper; 
		private VDC partitionManager; 
		/// <summary>
		/// Group edges left out of the tree picked in T; also set only there.
		/// </summary>
		private UBE nonTreeEdges; 

		/// <summary>
		/// Only the two maps needed while groups are built are made here; the other maps are
		/// created in S(sbyte) and the methods it calls.
		/// </summary>
		public SPS(zaldaNia.jalsaTro.Algorithms.Graph originalGraph) : base()
		{
			graph = originalGraph;
			subNodeMap = XS();
			subEdgeMap = BC();
		}

		/// <summary>
		/// Key under which mode aar reads group ids from the original graph.
		/// </summary>
		internal static readonly System.Object aas = "y.layout.circular.CircularLayouter.CIRCULAR_CUSTOM_GROUPS_DPKEY";

		internal virtual VSE K(KSE node)
		{
			VSE subNodes = (VSE) subNodeMap.Q(node);
			return subNodes;
		}
		
		internal virtual void S(KSE node,VSE subNodes)
		{
			subNodeMap.H(node,subNodes);
		}
		
		/// <summary>
		/// Valid only after Q has run; before that connectorMap is null.
		/// </summary>
		internal virtual VSE L(KSE node)
		{
			return (VSE) connectorMap.Q(node);
		}

		/// <summary>
		/// Collects, for each group node, the original out-edges whose two ends lie in that group.
		/// groupIndex numbers groups from 1 in node order, so 0 means a node's group has not been
		/// reached yet. A target in a later group therefore still reads 0 while the source reads
		/// its own group's number, and only edges inside the current group match. An existing
		/// edgeListMap is reused, and its entries are overwritten.
		/// </summary>
		public virtual void W()
		{
			if (edgeListMap != null)
			{
				// do nothing
			}
			else
			{
				edgeListMap = XS();
			}
			int[] groupIndex = new int[graph.BS + 1];
			int index = 1;
			REE nodes = IS();
			while (nodes.O)
			{
				VSE subNodes = K(nodes.RE);
				REE marker = subNodes.OS();
				while (marker.O)
				{
					KSE subNode = marker.RE;
					groupIndex[subNode.U] = index;
					marker.G();
				}
				
				UBE innerEdges = new UBE();
				REE sources = subNodes.OS();
				while (sources.O)
				{
					KSE source = sources.RE;
					int sourceIndex = groupIndex[source.U];
					YBE outEdges = source.JE();
					while (outEdges.O)
					{
						ABE edge = outEdges.PE;
						KSE target = edge.G;
						int targetIndex = groupIndex[target.U];
						// Example: with groups {a,b} then {c}, the edge a→c is seen while c still
						// has index 0, so it is not counted for the first group.
						if (targetIndex == sourceIndex)
						{
							innerEdges.EE(edge);
						}
						
						outEdges.G();
					}
					
					sources.G();
				}
				
				edgeListMap.H(nodes.RE, innerEdges);
				nodes.G();
				index++;
			}
		}

		/// <summary>
		/// Starts every group with an empty connector set. It then walks the sub-edges of each
		/// group edge and adds each end to its own group's set the first time that end is met.
		/// Needs groupNodeMap and subEdgeMap filled, so it runs after the grouping step.
		/// </summary>
		internal virtual void Q()
		{
			connectorMap = XS();
			connectorMarks = graph.XS();
			REE nodes = IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				connectorMap.H(node, new VSE());
				nodes.G();
			}
			
			YBE edges = ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				UBE subEdges = S(edge);
				YBE subEdgeCursor = subEdges.DS();
				while (subEdgeCursor.O)
				{
					ABE subEdge = subEdgeCursor.PE;
					KSE source = subEdge.O;
					KSE target = subEdge.G;
					if (!connectorMarks.M(source))
					{
						KSE sourceGroup = (KSE) groupNodeMap.Q(source);
						L(sourceGroup).M(source);
						connectorMarks.U(source, true);
					}
					
					if (!connectorMarks.M(target))
					{
						KSE targetGroup = (KSE) groupNodeMap.Q(target);
						L(targetGroup).M(target);
						connectorMarks.U(target, true);
					}
					
					subEdgeCursor.G();
				}
				
				edges.G();
			}
		}

		internal virtual UBE R(KSE node)
		{
			return (UBE) edgeListMap.Q(node);
		}
		
		internal virtual UBE S(ABE edge)
		{
			return (UBE) subEdgeMap.Q(edge);
		}
		
		internal virtual void S(ABE edge,UBE subEdges)
		{
			subEdgeMap.H(edge,subEdges);
		}

		/// <summary>
		/// groupNodeMap must exist before the grouping step. partitionManager is built from it
		/// before O, which calls partitionManager.V. A mode other than the three constants builds
		/// no groups but still runs the later steps.
		/// </summary>
		public virtual void S(System.SByte mode)
		{
			abc = mode;
			groupNodeMap = graph.XS();
			{
				System.SByte value = mode;
                if (value == aap)
                {
                    IEE groupIds = graph.XS();
                    FEE.P(graph, groupIds);
                    this.P((OBE) groupIds);
                    // The temporary id map is handed back to graph.EC once the groups are built.
                    graph.EC(groupIds);
                }
                else if (value == aar)
                {
                    P(graph.RE(aas));
                }
                else if (value == aaq)
                {
                    U();
                }
            }
			partitionManager = new VDC(graph, groupNodeMap);
			Q();
			O();
			W();
			Z();
		}

		/// <summary>
		/// Builds groups from ids, then the tree split in T. Modes aap and aar take this path; aaq
		/// does not.
		/// </summary>
		protected virtual void P(OBE groupIds)
		{
			this.S(groupIds);
			T();
		}

		/// <summary>
		/// Puts every original node into a group node. A null id gives the node a group of its own,
		/// and equal non-null ids share one group, looked up through groupNodes. Each original edge
		/// between two different groups is then added to the group edge found by source.WE(target),
		/// which is made on first use. Edges inside one group get no group edge here; W collects
		/// them.
		/// </summary>
		internal virtual void S(OBE groupIds)
		{
			VAC groupNodes = new VAC();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				System.Object groupId = groupIds.Q(node);
				if (groupId == null)
				{
					KSE groupNode = IE();
					VSE subNodes = new VSE();
					subNodeMap.H(groupNode, subNodes);
					subNodes.M(node);
					groupNodeMap.H(node, groupNode);
				}
				else if (groupNodes.Q(groupId))
				{
					System.Object groupNode = groupNodes.M(groupId);
					VSE subNodes = (VSE) subNodeMap.Q(groupNode);
					subNodes.M(node);
					groupNodeMap.H(node, groupNode);
				}
				else
				{
					KSE groupNode = IE();
					groupNodes.D(groupId, groupNode);
					VSE subNodes = new VSE();
					subNodeMap.H(groupNode, subNodes);
					subNodes.M(node);
					groupNodeMap.H(node, groupNode);
				}
				
				nodes.G();
			}
			
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				KSE source = (KSE) groupNodeMap.Q(edge.O);
				KSE target = (KSE) groupNodeMap.Q(edge.G);
				if (source != target)
				{
					ABE groupEdge = source.WE(target);
					if (groupEdge != null)
					{
						this.S(groupEdge).M(edge);
					}
					else
					{
						groupEdge = ZE(source, target);
						UBE subEdges = new UBE();
						subEdges.M(edge);
						this.S(groupEdge, subEdges);
					}
				}
				
				edges.G();
			}
		}

		/// <summary>
		/// Weights each group edge by 1/(n*n) for n sub-edges: bundling 2 original edges gives
		/// 0.25, bundling 4 gives 0.0625. n is never 0, since every group edge is made with one
		/// sub-edge, and 1.0 makes the division a double one. BCE.S picks treeEdges from these
		/// weights, and every other group edge goes to nonTreeEdges for a new KDC.
		/// </summary>
		protected virtual void T()
		{
			XBE weights = BC();
			YBE edges = ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				int count = S(edge).Count;
				weights.O(edge, 1.0 / (count * count));
				edges.G();
			}
			
			UBE treeEdges = BCE.S(this, weights);
			// Indexed by edge.U.
			bool[] inTree = new bool[ES];
			nonTreeEdges = new UBE();
			YBE treeCursor = treeEdges.DS();
			while (treeCursor.O)
			{
				inTree[treeCursor.PE.U] = true;
				treeCursor.G();
			}
			
			YBE allEdges = ZS();
			while (allEdges.O)
			{
				ABE edge = allEdges.PE;
				if (!inTree[edge.U])
				{
					nonTreeEdges.M(edge);
				}
				
				allEdges.G();
			}
			
			treeHelper = new KDC(this);
			treeHelper.J(nonTreeEdges);
			SC(weights);
		}

		/// <summary>
		/// Every cut node marked by PEE.K gets a group of its own. Each edge component from PEE.F
		/// gets one group holding its non-cut ends. A component that is a single edge between two
		/// cut nodes gets no group; that edge becomes the only sub-edge of a direct edge between
		/// the two cut groups. A node that is neither a cut node nor an end of any component edge
		/// is put into no group.
		/// </summary>
		internal virtual void U()
		{
			IEE cutNodes = graph.XS();
			XBE componentOf = TJC.P(new int[graph.ES]);
			int componentCount = PEE.K(graph, componentOf, cutNodes);
			UBE[] components = PEE.F(graph, componentOf, componentCount);
			VAC groupNodes = new VAC();
			bool[] assigned = new bool[graph.BS];
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (cutNodes.M(node))
				{
					KSE groupNode = IE();
					VSE subNodes = new VSE();
					subNodes.M(node);
					subNodeMap.H(groupNode, subNodes);
					groupNodes.D(node, groupNode);
					groupNodeMap.H(node, groupNode);
				}
				
				nodes.G();
			}
			
			for (int i = 0; i < components.Length; ++i)
			{
				UBE component = components[i];
				if (component.Count == 1)
				{
					ABE singleEdge = component.JS();
					if (cutNodes.M(singleEdge.O) && cutNodes.M(singleEdge.G))
					{
						ABE bridgeEdge = ZE((KSE) groupNodes.M(singleEdge.O), (KSE) groupNodes.M(singleEdge.G));
						UBE subEdges = new UBE();
						subEdges.M(singleEdge);
						S(bridgeEdge, subEdges);
						continue;
					}
				}
				
				KSE componentNode = IE();
				VSE members = new VSE();
				YBE edges = component.DS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					KSE end = edge.O;
					// assigned keeps a non-cut node in the first component that reaches it.
					if (!assigned[end.U] && !cutNodes.M(end))
					{
						members.M(end);
						assigned[end.U] = true;
						groupNodeMap.H(end, componentNode);
					}
					
					end = edge.G;
					if (!assigned[end.U] && !cutNodes.M(end))
					{
						members.M(end);
						assigned[end.U] = true;
						groupNodeMap.H(end, componentNode);
					}
					
					edges.G();
				}
				
				subNodeMap.H(componentNode, members);
				// Keyed by the component list itself, so the second pass finds the node again.
				// Components skipped above are never keyed and read back null.
				groupNodes.D(component, componentNode);
			}
			
			// Second pass: links each component node to the group of every cut node on it.
			// componentOfEdge records the component of each edge seen so far, indexed by edge.U.
			UBE[] componentOfEdge = new UBE[graph.SS];
			KSE[] ends = new KSE[2];
			for (int i = 0; i < components.Length; ++i)
			{
				UBE component = components[i];
				KSE componentNode = (KSE) groupNodes.M(component);
				if (componentNode == null)
				{
					continue;
				}
				
				YBE edges = component.DS();
				while (edges.O)
				{
					componentOfEdge[edges.PE.U] = component;
					edges.G();
				}
				
				YBE cursor = component.DS();
				while (cursor.O)
				{
					ends[0] = cursor.PE.O;
					ends[1] = cursor.PE.G;
					for (int j = 0; j < 2; ++j)
					{
						KSE end = ends[j];
						KSE cutGroup = (KSE) groupNodes.M(end);
						if (!cutNodes.M(end))
						{
							continue;
						}
						
						// When cutGroup.WE(componentNode) finds an edge, this pair has been linked
						// already, so its sub-edges are not collected twice.
						if (cutGroup.WE(componentNode) != null)
						{
							continue;
						}
						
						UBE connecting = new UBE();
						YBE adjacent = end.ME();
						while (adjacent.O)
						{
							ABE adjacentEdge = adjacent.PE;
							KSE opposite = adjacentEdge.W(end);
							// Only this component's edges from the cut node to a non-cut node
							// become sub-edges; an edge of the component between two cut nodes is
							// left out.
							if (!cutNodes.M(opposite) && componentOfEdge[adjacentEdge.U] == component)
							{
								connecting.M(adjacentEdge);
							}
							
							adjacent.G();
						}
						
						ABE groupEdge = ZE(componentNode, cutGroup);
						S(groupEdge, connecting);
					}
					
					cursor.G();
				}
			}
			
			graph.EC(cutNodes);
		}

		/// <summary>
		/// In mode aaq, the target of each group edge with two or more sub-edges is a cut group
		/// whose only subnode is the cut node. Walking the sub-edges in order, it joins the far
		/// ends of consecutive sub-edges with a new original edge whenever previous.WE(current)
		/// finds none. Example: sub-edges to x, y and z add x–y and y–z if these are missing.
		/// partitionManager.V runs in every mode.
		/// </summary>
		internal virtual void O()
		{
			helperEdges = new VAC();
			if (abc == aaq)
			{
				YBE edges = ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					UBE subEdges = S(edge);
					if (subEdges.Count <= 1)
					{
						// The cursor must be advanced before continue, or the loop would revisit
						// this edge forever.
						edges.G();
						continue;
					}
					
					YBE subEdgeCursor = subEdges.DS();
					KSE cutNode = K(edge.G).GS();
					KSE previous = subEdgeCursor.PE.W(cutNode);
					subEdgeCursor.G();
					while (subEdgeCursor.O)
					{
						KSE current = subEdgeCursor.PE.W(cutNode);
						if (previous.WE(current) == null)
						{
							ABE helperEdge = graph.ZE(previous, current);
							helperEdges.D(helperEdge, (System.Object) true);
						}
						
						previous = current;
						subEdgeCursor.G();
					}
					
					edges.G();
				}
			}
			partitionManager.V(groupNodeMap);
		}

		internal virtual void V()
		{
			HDC.T("   Nodes " + new VSE(graph.IS()));
			HDC.T("   Edges " + new UBE(graph.ZS()));
		}

		/// <summary>
		/// Removes from the original graph every edge recorded by O.
		/// </summary>
		internal virtual void L()
		{
			YBE edges = graph.ZS();
			while (edges.O)
			{
				if (helperEdges.Q(edges.PE))
				{
					graph.ME(edges.PE);
				}
				
				edges.G();
			}
		}

		/// <summary>
		/// Returns the candidate with the most elements. On ties it keeps the first one, and an
		/// empty array gives null.
		/// </summary>
		internal virtual UBE S(IEE map,UBE[] candidates)
		{
			UBE largest = null;
			int largestCount = - 1;
			int i = 0;
			while (i < candidates.Length)
			{
				UBE candidate = candidates[i];
				if (candidate.Count > largestCount)
				{
					largest = candidate;
					largestCount = candidate.Count;
				}
				
				i++;
			}
			
			return largest;
		}

		/// <summary>
		/// Writes each group node with its subnodes and each group edge with its sub-edges through
		/// HDC.
		/// </summary>
		internal virtual void F()
		{
			REE nodes = IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				HDC.R("node " + node + ", subnodes-> [");
				VSE subNodes = K(node);
				REE subNodeCursor = subNodes.OS();
				while (subNodeCursor.O)
				{
					HDC.R(" " + subNodeCursor.RE);
					subNodeCursor.G();
				}
				
				HDC.T("]");
				nodes.G();
			}
			
			YBE edges = ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				HDC.R("edge " + edge + ", subedges-> [");
				UBE subEdges = S(edge);
				YBE subEdgeCursor = subEdges.DS();
				while (subEdgeCursor.O)
				{
					HDC.R(" " + subEdgeCursor.PE);
					subEdgeCursor.G();
				}
				
				HDC.T("]");
				edges.G();
			}
		}

		/// <summary>
		/// Removes the helper edges, then hands groupNodeMap and connectorMarks, both made by
		/// graph.XS, to graph.EC.
		/// </summary>
		internal virtual void G()
		{
			L();
			graph.EC(groupNodeMap);
			graph.EC(connectorMarks);
		}

		/// <summary>
		/// Ties keep the first node in node order; a graph with no nodes leaves root null.
		/// </summary>
		protected virtual void R()
		{
			int maxCount = - 1;
			KSE largest = null;
			REE nodes = IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				int count = K(node).Count;
				if (count > maxCount)
				{
					largest = node;
					maxCount = count;
				}
				
				nodes.G();
			}
			
			root = largest;
		}

		public virtual KSE K()
		{
			return root;
		}

		/// <summary>
		/// root must be chosen before it is passed to PCE.M.
		/// </summary>
		internal virtual void Z()
		{
			R();
			PCE.M((zaldaNia.jalsaTro.Algorithms.Graph) this, root);
		}

		/// <summary>
		/// EdgeOrderComparer reads edgeOrder, which is assigned only in CalculateChildOrder, so
		/// that method must have run first.
		/// </summary>
		internal virtual void I()
		{
			DS(null, new EdgeOrderComparer(this));
		}

		/// <summary>
		/// Throws unless PCE.K accepts this graph, and uses treeHelper and nonTreeEdges, which only
		/// T sets. It visits nodes level by level from root through MX.S. At each node it calls
		/// partition.Q(node) over parentMap, and ReorderChildren writes order values into
		/// childOrder. After partition.G and treeHelper.J, each out-edge takes the childOrder value
		/// of its target.
		/// </summary>
		private  void CalculateChildOrder()
		{
			if (!PCE.K(this))
			{
				throw new System.ArgumentException("Graph must be rooted tree!");
			}
			
			IEE parentMap = XS();
			REE nodes = IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (!(node == root))
				{
					// For a non-root node this records the first node that UE() yields.
					parentMap.H(node, node.UE().RE);
				}
				
				nodes.G();
			}
			
			IEE levelMap = XS();
			VSE roots = new VSE();
			roots.M(root);
			VSE[] levels = MX.S(this, roots, levelMap);
			HDC.T("Now calculating child order:");
			treeHelper.Q();
			VDC partition = new VDC(this, parentMap);
			edgeOrder = BC();
			IEE childOrder = XS();
			int level = 0;
			while (level < levels.Length)
			{
				VSE levelNodes = levels[level];
				REE levelCursor = levelNodes.OS();
				while (levelCursor.O)
				{
					KSE node = levelCursor.RE;
					partition.Q(node);
					HDC.T("   Visiting node " + node);
					HDC.T("   Current partition ");
					F();
					HDC.T("-----------------------------------");
					ReorderChildren(childOrder);
					levelCursor.G();
				}
				
				level++;
			}
			
			partition.G();
			treeHelper.J(nonTreeEdges);
			REE allNodes = IS();
			while (allNodes.O)
			{
				KSE node = allNodes.RE;
				ABE outEdge = node.AE;
				while (outEdge != null)
				{
					edgeOrder.G(outEdge, childOrder.J(outEdge.G));
					outEdge = outEdge.SE;
				}
				
				allNodes.G();
			}
			
			EC(childOrder);
		}

		/// <summary>
		/// Splits the current graph with PEE.S and orders each component in turn under
		/// partition.Q(component). offset grows by XE after each component and is added to every
		/// value ReorderComponent writes for the next one.
		/// </summary>
		private  void ReorderChildren(IEE childOrder)
		{
			IEE componentMap = XS();
			int componentCount = PEE.S(this, componentMap);
			HDC.T("    - Reordering children");
			VDC partition = new VDC(this, componentMap);
			int offset = 0;
			int component = 0;
			while (component < componentCount)
			{
				partition.Q(component);
				HDC.T("    - Current Component " + component);
				F();
				HDC.T("---------------------------");
				ReorderComponent(childOrder, offset);
				offset += XE;
				component++;
			}
			
			partition.G();
			F();
			EC(componentMap);
		}

		/// <summary>
		/// Places the nodes of HSE.R(HSE.P(this)) at positions 0..k-1. Each remaining node, in node
		/// order, then takes the free front or back slot, whichever gives the smaller sum of
		/// distances to its already placed neighbours. Ties, including nodes with no placed
		/// neighbour, go to the back.
		/// </summary>
		private  void ReorderComponent(IEE childOrder,int offset)
		{
			VSE path = HSE.R(HSE.P(this));
			HDC.T(3, "      - Found path " + path);
			bool[] placed = new bool[XE];
			int[] position = new int[XE];
			int next = 0;
			REE pathCursor = path.OS();
			while (pathCursor.O)
			{
				KSE pathNode = pathCursor.RE;
				placed[pathNode.U] = true;
				position[pathNode.U] = next;
				pathCursor.G();
				next++;
			}
			
			int back = path.Count;
			int front = - 1;
			REE nodes = IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				int frontWeight = 0;
				int backWeight = 0;
				if (!placed[node.U])
				{
					HDC.T(4, "      - Augmenting node " + node);
					REE neighbors = node.HE();
					while (neighbors.O)
					{
						KSE neighbor = neighbors.RE;
						if (placed[neighbor.U])
						{
							// Example: path A,B,C at 0,1,2, with front -1 and back 3. X next to A
							// weighs 1 at the front and 3 at the back, so it takes -1. Y next to C
							// then weighs 4 at the front and 1 at the back, so it takes 3.
							frontWeight += position[neighbor.U] - front;
							backWeight += back - position[neighbor.U];
						}
						
						neighbors.G();
					}
					
					HDC.T("       + Weight for front is " + frontWeight);
					HDC.T("       + Weight for back is " + backWeight);
					if (frontWeight < backWeight)
					{
						position[node.U] = front;
						front--;
					}
					else
					{
						position[node.U] = back;
						back++;
					}
					
					HDC.T("       + Set to position " + position[node.U]);
					placed[node.U] = true;
					HDC.T("       + Free positions at " + front + " and " + back);
				}
				
				nodes.G();
			}
			
			REE orderCursor = IS();
			while (orderCursor.O)
			{
				KSE node = orderCursor.RE;
				// Shifts positions so the front-most node gets offset. In the example front ends
				// at -2, so X, A, B, C and Y get offset+0 through offset+4.
				childOrder.G(node, position[node.U] - front - 1 + offset);
				HDC.T("      - Current order for " + node + " is " + childOrder.J(node));
				orderCursor.G();
			}
		}

		/// <summary>
		/// These four forward to partitionManager, which exists only after S(sbyte) has run.
		/// </summary>
		public virtual void P()
		{
			partitionManager.D();
		}
		
		public virtual void BE()
		{
			partitionManager.G();
		}
		
		public virtual void S(KSE node)
		{
			partitionManager.Z(node);
		}
		
		public virtual void P(KSE node)
		{
			partitionManager.I(node);
		}
		
		/// <summary>
		/// Valid once S(sbyte) has built groupNodeMap.
		/// </summary>
		public virtual KSE T(KSE node)
		{
			return (KSE) groupNodeMap.Q(node);
		}

		/// <summary>
		/// A comparer that orders edges by the order value stored for each edge.
		/// </summary>
		private sealed class EdgeOrderComparer : System.Collections.IComparer
		{
			private readonly SPS owner;

			public EdgeOrderComparer(SPS owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Ascending by edgeOrder value; equal values give 0.
			/// </summary>
			public int Compare(System.Object o1, System.Object o2)
			{
				ABE first = (ABE) o1;
				ABE second = (ABE) o2;
				int firstOrder = owner.edgeOrder.J(first);
				int secondOrder = owner.edgeOrder.J(second);
				if (firstOrder <= secondOrder)
				{
					if (firstOrder < secondOrder)
					{
						return - 1;
					}
					
					return 0;
				}
				
				return 1;
			}
		}
	}
}
