/*
 * Connectivity routines on a graph. Connected components come from an explicit-stack flood fill,
 * strongly connected components from an iterative two-stack search, and biconnected blocks with
 * articulation points from a nested subclass of UX. There are also layered neighborhoods and
 * reachability marking. Index results go into node-keyed IEE or edge-keyed XBE maps, and L or F
 * then turn a map plus a count into arrays of VSE node lists or UBE edge lists. P and V add edges
 * to the graph itself: P links consecutive connected components, and V links one chosen node from
 * each qualifying block.
 */
namespace A {
	public class PEE {
		public PEE() {
		}
		
		/// <summary>
		/// Calculates the connected components of the graph.
		/// Each returned list contains the nodes of one component.
		/// </summary>
		public static VSE[] S(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			// Sized by graph.XE; S fills it with indices and L then groups the nodes by those
			// indices.
			IEE componentMap = TJC.S(new int[graph.XE]);
			int count = PEE.S(graph, componentMap);
			VSE[] components = L(graph, componentMap, count);
			return components;
		}
		
		/// <summary>
		/// Calculates the connected components of the graph, ignoring edge directions.
		/// The component index of each node is stored in the provided mapper.
		/// The return value is the number of components.
		/// </summary>
		public static int S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE componentMap) {
			REE nodes = graph.IS();
			while (nodes.O) {
				// Mark each node as not yet assigned.
				componentMap.G(nodes.RE, -1);
				nodes.G();
			}
			int count = 0;
			// One stack, sized by graph.XE, is shared by every MarkComponent call in this search.
			HCS stack = new HCS(graph.XE);
			REE cursor = graph.IS();
			while (cursor.O) {
				KSE node = cursor.RE;
				// Only nodes still at -1 start a new component, so each index from 0 to count-1 is
				// used once. For edges a–b plus an isolated node c, a and b get 0, c gets 1, and
				// the result is 2.
				if (componentMap.J(node) == -1) {
					MarkComponent(node, stack, componentMap, count++);
				}
				cursor.G();
			}
			return count;
		}
		
		/// <summary>
		/// Joins component i's GS() node to component i+1's WS() node with a new edge. k components
		/// yield k-1 edges, and zero or one component yield none.
		/// </summary>
		public static UBE P(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			UBE addedEdges = new UBE();
			VSE[] components = PEE.S(graph);
			for (int i = 0; i < components.Length - 1; i++) {
				ABE edge = graph.ZE(components[i].GS(), components[i + 1].WS());
				addedEdges.M(edge);
			}
			return addedEdges;
		}
		
		/// <summary>
		/// Every value in componentMap must lie in 0..componentCount-1, since it indexes the array
		/// directly. Nodes are appended in graph.IS() order.
		/// </summary>
		public static VSE[] L(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE componentMap, int componentCount) {
			VSE[] components = new VSE[componentCount];
			int i = 0;
			while (i < componentCount) {
				components[i] = new VSE();
				i++;
			}
			REE cursor = graph.IS();
			while (cursor.O) {
				components[componentMap.J(cursor.RE)].I(cursor.RE);
				cursor.G();
			}
			return components;
		}
		
		/// <summary>
		/// Answers cheaply when it can: CS returns true, and ES below XE-1 (ES 2 with XE 4, say)
		/// returns false with no search. Otherwise the component count must be at most 1.
		/// </summary>
		public static bool T(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			if (graph.CS) {
				return true;
			}
			if (graph.ES < graph.XE - 1) {
				return false;
			}
			return PEE.S(graph, TJC.S(new int[graph.XE])) <= 1;
		}
		
		/// <summary>
		/// Assigns the given component index to all unassigned nodes that can be
		/// reached from the start node, following edges in both directions.
		/// </summary>
		private static void MarkComponent(KSE start, HCS stack, IEE componentMap, int componentIndex) {
			stack.S(start);
			componentMap.G(start, componentIndex);
			while (!stack.P()) {
				KSE node = (KSE)stack.L();
				ABE outEdge = node.AE;
				while (outEdge != null) {
					KSE target = outEdge.G;
					if (componentMap.J(target) == -1) {
						componentMap.G(target, componentIndex);
						stack.S(target);
					}
					outEdge = outEdge.SE;
				}
				ABE inEdge = node.IE;
				while (inEdge != null) {
					KSE source = inEdge.O;
					if (componentMap.J(source) == -1) {
						componentMap.G(source, componentIndex);
						stack.S(source);
					}
					inEdge = inEdge.CE;
				}
			}
		}
		
		public static UBE[] K(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			// Edge-keyed map sized by graph.ES, filled by K and split into lists by F.
			XBE edgeComponentMap = TJC.P(new int[graph.ES]);
			int count = K(graph, edgeComponentMap);
			UBE[] components = F(graph, edgeComponentMap, count);
			return components;
		}
		
		public static int K(zaldaNia.jalsaTro.Algorithms.Graph graph, XBE edgeComponentMap) {
			// Supplies a fresh articulation map whose contents are discarded.
			return K(graph, edgeComponentMap, TJC.S(new bool[graph.XE]));
		}
		
		public static int K(zaldaNia.jalsaTro.Algorithms.Graph graph, XBE edgeComponentMap, IEE articulationPointMap) {
			PEE.BiconnectedComponentVisitor visitor = new PEE.BiconnectedComponentVisitor(edgeComponentMap, articulationPointMap);
			visitor.NE(graph);
			// The count is read back from the visitor after NE has run over the graph.
			return visitor.componentCount;
		}
		
		public static UBE[] F(zaldaNia.jalsaTro.Algorithms.Graph graph, XBE edgeComponentMap, int componentCount) {
			UBE[] components = new UBE[componentCount];
			int i = 0;
			while (i < componentCount) {
				components[i] = new UBE();
				i++;
			}
			YBE cursor = graph.ZS();
			while (cursor.O) {
				int index = edgeComponentMap.J(cursor.PE);
				// Edges mapped to -1 are left out of every list. The visitor writes -1 for
				// non-tree edges that have BE set.
				if (index > -1) {
					components[index].M(cursor.PE);
				}
				cursor.G();
			}
			return components;
		}
		
		/// <summary>
		/// Connects the leaf blocks of the graph by new edges.
		/// For each biconnected component that is attached to the rest of the graph
		/// by a single node, a representative node is chosen; the representatives
		/// are then linked one after another. Returns the created edges.
		/// </summary>
		public static UBE V(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			UBE result = new UBE();
			IEE articulationPoints = TJC.S(new bool[graph.XE]);
			XBE edgeComponents = TJC.P(new int[graph.ES]);
			int count = K(graph, edgeComponents, articulationPoints);
			UBE[] components = F(graph, edgeComponents, count);
			// Nothing is added unless there are at least two blocks.
			if (components.Length > 1) {
				VSE leaves = new VSE();
				int i = 0;
				while (i < components.Length) {
					UBE component = components[i];
					KSE leafNode = null;
					// For a one-edge block, the source is tried first with IsLeaf(…, true), then
					// the target with IsLeaf(…, false).
					if (component.Count == 1) {
						ABE edge = (ABE)component.JS();
						if (IsLeaf(edge.O, true)) {
							leafNode = edge.O;
						} else if (IsLeaf(edge.G, false)) {
							leafNode = edge.G;
						}
					} else {
						// Looks for exactly one articulation point touched by the block. A second,
						// different one clears leafNode and stops the scan, so that block
						// contributes nothing. A block touching none also contributes nothing.
						YBE edges = component.DS();
						while (edges.O) {
							ABE edge = edges.PE;
							if (articulationPoints.M(edge.O)) {
								if (leafNode == null) {
									leafNode = edge.O;
								} else if (leafNode != edge.O) {
									leafNode = null;
									break;
								}
							}
							if (articulationPoints.M(edge.G)) {
								if (leafNode == null) {
									leafNode = edge.G;
								} else if (leafNode != edge.G) {
									leafNode = null;
									break;
								}
							}
							edges.G();
						}
						// The chosen node is whichever endpoint of component.JS() is not the
						// articulation point. For a first edge (x, a) with x as the articulation
						// point, a is chosen.
						if (leafNode != null) {
							ABE first = (ABE)component.JS();
							if (first.O == leafNode) {
								leafNode = first.G;
							} else {
								leafNode = first.O;
							}
						}
					}
					if (leafNode != null) {
						leaves.M(leafNode);
					}
					i++;
				}
				// Nodes are taken one by one with XS, and each new edge joins the previously taken
				// node to the next. Three leaves l1, l2, l3 give edges l1–l2 and l2–l3.
				if (!leaves.G) {
					KSE previous = leaves.XS();
					while (!leaves.G) {
						KSE next = leaves.XS();
						result.EE(graph.ZE(previous, next));
						previous = next;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// KE == 1 accepts at once. Otherwise, with checkIncoming set, VE - FE must be 1 and every
		/// in-edge must have BE. Without it, FE - VE must be 1 and every out-edge must have BE.
		/// </summary>
		private static bool IsLeaf(KSE node, bool checkIncoming) {
			if (node.KE == 1) {
				return true;
			}
			if (!checkIncoming) {
				if (node.FE - node.VE == 1) {
					ABE edge = node.AE;
					while (edge != null) {
						if (!edge.BE) {
							return false;
						}
						edge = edge.SE;
					}
				} else {
					return false;
				}
			} else if (node.VE - node.FE == 1) {
				ABE edge = node.IE;
				while (edge != null) {
					if (!edge.BE) {
						return false;
					}
					edge = edge.CE;
				}
			} else {
				return false;
			}
			return true;
		}
		
		public static bool I(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			XBE edgeComponentMap = TJC.P(new int[graph.ES]);
			return K(graph, edgeComponentMap) <= 1;
		}
		
		/// <summary>
		/// reached is indexed by node.U and cleared in full first, so it must cover every node
		/// index.
		/// </summary>
		public static void Z(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE start, bool directed, bool[] reached) {
			for (int i = 0; i < reached.Length; i++) {
				reached[i] = false;
			}
			Reach(start, directed, reached, null);
		}
		
		/// <summary>
		/// forbiddenEdges is indexed by edge.U; an edge set there is never crossed.
		/// </summary>
		public static void Z(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE start, bool directed, bool[] forbiddenEdges, bool[] reached) {
			for (int i = 0; i < reached.Length; i++) {
				reached[i] = false;
			}
			Reach(start, directed, reached, forbiddenEdges);
		}
		
		public static VSE Q(zaldaNia.jalsaTro.Algorithms.Graph graph, VSE startNodes, int maxDistance) {
			// direction 1 follows out-edges only, -1 in-edges only, and 0 both ways.
			return Neighborhood(graph, startNodes, maxDistance, 1);
		}
		
		public static VSE M(zaldaNia.jalsaTro.Algorithms.Graph graph, VSE startNodes, int maxDistance) {
			return Neighborhood(graph, startNodes, maxDistance, - 1);
		}
		
		public static VSE D(zaldaNia.jalsaTro.Algorithms.Graph graph, VSE startNodes, int maxDistance) {
			return Neighborhood(graph, startNodes, maxDistance, 0);
		}
		
		/// <summary>
		/// An empty graph or empty start list gives an empty result. Start nodes are marked visited
		/// and never returned.
		/// </summary>
		private static VSE Neighborhood(zaldaNia.jalsaTro.Algorithms.Graph graph, VSE startNodes, int maxDistance, int direction) {
			VSE result = new VSE();
			IEE visited = TJC.S(new bool[graph.XE]);
			if (!graph.CS && !startNodes.G) {
				VSE layer = new VSE();
				REE starts = startNodes.OS();
				while (starts.O) {
					KSE start = starts.RE;
					visited.U(start, true);
					layer.I(start);
					starts.G();
				}
				bool startLayer = true;
				// Runs maxDistance+1 rounds, and each round's input layer is added to the result
				// except for the first. With maxDistance 1, round one finds distance-1 nodes and
				// round two adds them, so the result holds distances 1 to maxDistance and is empty
				// for 0.
				while (!layer.G && maxDistance-- >= 0) {
					VSE current = layer;
					layer = new VSE();
					REE cursor = current.OS();
					while (cursor.O) {
						KSE node = cursor.RE;
						if (direction >= 0) {
							ABE outEdge = node.AE;
							while (outEdge != null) {
								KSE target = outEdge.G;
								if (!visited.M(target)) {
									visited.U(target, true);
									layer.I(target);
								}
								outEdge = outEdge.SE;
							}
						}
						if (direction <= 0) {
							ABE inEdge = node.IE;
							while (inEdge != null) {
								KSE source = inEdge.O;
								if (!visited.M(source)) {
									visited.U(source, true);
									layer.I(source);
								}
								inEdge = inEdge.CE;
							}
						}
						cursor.G();
					}
					if (startLayer) {
						startLayer = false;
					} else {
						result.BS(current);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// A node is marked when queued, so it enters pending once. node.JE() or node.ME() is
		/// chosen by directed, and edge.W(node) gives the far endpoint.
		/// </summary>
		private static void Reach(KSE start, bool directed, bool[] reached, bool[] forbiddenEdges) {
			VSE pending = new VSE();
			pending.EE(start);
			reached[start.U] = true;
			while (!pending.G) {
				KSE node = pending.XS();
				YBE edges = directed ? node.JE() : node.ME();
				while (edges.O) {
					ABE edge = edges.PE;
					KSE other = edge.W(node);
					int index = other.U;
					if (reached[index]) {
						edges.G();
						continue;
					}
					if (forbiddenEdges != null && forbiddenEdges[edge.U]) {
						edges.G();
						continue;
					}
					reached[index] = true;
					pending.EE(other);
					edges.G();
				}
			}
		}
		
		/// <summary>
		/// Provides a partitioning of nodes such that any two nodes are in the same
		/// list if they are in the same strongly connected component of the given graph.
		/// </summary>
		public static VSE[] J(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			IEE componentMap = TJC.S(new int[graph.XE]);
			int count = J(graph, componentMap);
			VSE[] components = L(graph, componentMap, count);
			return components;
		}
		
		/// <summary>
		/// Calculates the strongly connected components of the given graph.
		/// The return value indicates the number of components. The mapping
		/// of nodes to components is stored within the given mapper.
		/// </summary>
		public static int J(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE componentMap) {
			REE nodes = graph.IS();
			while (nodes.O) {
				componentMap.G(nodes.RE, -1);
				nodes.G();
			}
			return StronglyConnectedComponents(graph, componentMap);
		}
		
		public static bool H(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			return J(graph, TJC.S(new int[graph.XE])) <= 1;
		}
		
		/// <summary>
		/// Finds the strongly connected components of the graph
		/// and returns the number of components used. The
		/// assignments are stored within the provided mapper.
		/// </summary>
		private static int StronglyConnectedComponents(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE componentMap) {
			// preorder 0 means unvisited, and numbering starts at 1. currentEdge keeps each node's
			// resume point, so the search needs no recursion. rootStack holds candidate component
			// roots, and componentStack holds visited nodes that have no index yet.
			bool[] onDfsStack = new bool[graph.XE];
			bool[] onComponentStack = new bool[graph.XE];
			int[] preorder = new int[graph.XE];
			ABE[] currentEdge = new ABE[graph.XE];
			HCS dfsStack = new HCS(graph.XE);
			HCS rootStack = new HCS(graph.XE);
			HCS componentStack = new HCS(graph.XE);
			int nextNumber = 1;
			int componentCount = 0;
			REE nodes = graph.IS();
			while (nodes.O) {
				KSE start = nodes.RE;
				int startIndex = start.U;
				if (preorder[startIndex] == 0) {
					preorder[startIndex] = nextNumber;
					nextNumber++;
					dfsStack.S(start);
					onDfsStack[startIndex] = true;
					rootStack.S(start);
					componentStack.S(start);
					onComponentStack[startIndex] = true;
					while (!dfsStack.P()) {
						KSE node = (KSE)dfsStack.S();
						int nodeIndex = node.U;
						ABE edge;
						// After the first visit, the search resumes from the successor (SE) of the
						// stored edge.
						if (currentEdge[nodeIndex] != null) {
							edge = currentEdge[nodeIndex].SE;
							currentEdge[nodeIndex] = edge;
						} else {
							edge = currentEdge[nodeIndex] = node.AE;
						}
						// Once a node has no out-edges left it is finished. If it is the top root,
						// every node stacked above it, with preorder ≥ its own, forms one
						// component.
						if (edge == null) {
							KSE finished = (KSE)dfsStack.L();
							int finishedIndex = finished.U;
							onDfsStack[finishedIndex] = false;
							if ((object)finished == rootStack.S()) {
								rootStack.L();
								while (!componentStack.P() && preorder[finishedIndex] <= preorder[((KSE)componentStack.S()).U]) {
									KSE member = (KSE)componentStack.L();
									onComponentStack[member.U] = false;
									componentMap.G(member, componentCount);
								}
								componentCount++;
							}
						} else {
							KSE target = edge.G;
							int targetIndex = target.U;
							if (preorder[targetIndex] == 0) {
								preorder[targetIndex] = nextNumber;
								nextNumber++;
								dfsStack.S(target);
								onDfsStack[targetIndex] = true;
								componentStack.S(target);
								onComponentStack[targetIndex] = true;
								rootStack.S(target);
							} else {
								// Merges when the target is still on the search path at or above
								// this node, or has finished but has no index yet. For
								// a(1)→b(2)→c(3)→a, roots c and b are popped; when a finishes, a,
								// b and c share one index.
								bool collapse;
								if (onDfsStack[targetIndex]) {
									collapse = preorder[targetIndex] <= preorder[nodeIndex];
								} else {
									collapse = preorder[targetIndex] < preorder[nodeIndex] && onComponentStack[targetIndex];
								}
								if (collapse) {
									while (preorder[targetIndex] < preorder[((KSE)rootStack.S()).U]) {
										rootStack.L();
									}
								}
							}
						}
					}
				}
				nodes.G();
			}
			return componentCount;
		}
		/// <summary>
		/// Computes blocks through overrides. BE stores each node's number as its dfsNumber and
		/// initial lowNumber, and EE stacks every edge it receives. LE pops a block when a node's
		/// low value does not fall below its parent's number, and marks articulation points.
		/// </summary>
		internal class BiconnectedComponentVisitor
			: UX {
			internal int[] lowNumber;
			internal int[] dfsNumber;
			internal HCS edgeStack;
			internal XBE edgeComponentMap;
			internal IEE articulationPointMap;
			/// <summary>
			/// Cleared in TE. The first block popped with an empty edge stack only sets it; a
			/// second such block marks parent as an articulation point.
			/// </summary>
			internal bool rootChildSeen;
			internal int componentCount;
			
			internal BiconnectedComponentVisitor(XBE edgeComponentMap, IEE articulationPointMap) {
				this.articulationPointMap = articulationPointMap;
				this.edgeComponentMap = edgeComponentMap;
				rootChildSeen = false;
			}
			
			public override void NE(zaldaNia.jalsaTro.Algorithms.Graph graph) {
				// These arrays are sized by graph.BS and indexed by node.U; the edge stack is
				// sized by graph.ES.
				lowNumber = new int[graph.BS];
				dfsNumber = new int[graph.BS];
				edgeStack = new HCS(graph.ES);
				base.NE(graph);
			}
			
			protected override void BE(KSE node, int number) {
				dfsNumber[node.U] = lowNumber[node.U] = number;
			}
			
			
			protected override void EE(ABE edge, KSE node, bool treeEdge) {
				edgeStack.S(edge);
				// A non-tree edge without BE lowers the other endpoint's lowNumber to this node's
				// dfsNumber. One with BE is mapped to -1 and popped at once, so F skips it.
				if (!treeEdge) {
					if (!edge.BE) {
						KSE other = edge.W(node);
						lowNumber[other.U] = System.Math.Min(lowNumber[other.U], dfsNumber[node.U]);
					} else {
						edgeComponentMap.G(edge, - 1);
						edgeStack.L();
					}
				}
			}
			
			protected override void TE(KSE node) {
				rootChildSeen = false;
			}
			
			
			protected override void LE(ABE edge, KSE node) {
				KSE parent = edge.W(node);
				// Pops edges down to and including edge, and all of them get the current index. If
				// older edges remain stacked, parent is marked right away.
				if (lowNumber[node.U] >= dfsNumber[parent.U]) {
					while (edgeStack.S() != (object)edge) {
						edgeComponentMap.G(edgeStack.L(), componentCount);
					}
					edgeComponentMap.G(edgeStack.L(), componentCount);
					componentCount++;
					if (!edgeStack.P()) {
						articulationPointMap.U(parent, true);
					} else if (!rootChildSeen) {
						rootChildSeen = true;
					} else {
						articulationPointMap.U(parent, true);
					}
				}
				// Passes the child's low value up, whether or not a block was cut off.
				lowNumber[parent.U] = System.Math.Min(lowNumber[parent.U], lowNumber[node.U]);
			}
		}
	}
}
