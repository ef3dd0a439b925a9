/*
 * Builds layer constraints for nested groups of nodes, for edges, for partition rows and for
 * stored mementos. The entry method chooses between two ways of bounding each group, using the
 * recursive check on the starting node. One way adds a fresh top and bottom node for every group.
 * The other picks real children as a group's top and bottom and chains children that share a
 * layer. Both fill the shared maps topNodes, bottomNodes and layerIndices bottom-up, so a child
 * group's entries exist before its parent reads them; later passes read those entries to put
 * groups in place of single nodes.
 */
using System;
using System.Collections;

namespace A
{
	public partial class DVE : NO
	{
		private partial class ZVE
		{
			protected virtual void S(FZE graph, WNE.YNE constraints, GVE layoutData, KSE node, IEE topNodes, IEE bottomNodes, VSE createdNodes, IEE layerIndices)
			{
				// A single groups object is built here and passed to whichever branch runs, and W
				// is called on it once that branch returns.
				OIC oic = new OIC(graph);
				// The recursive check is true only when hy is set and hy.M holds for this node or
				// one of its ancestors reached through groups.I. The first branch creates no
				// nodes; the second adds a top and bottom node per group.
				if (this.S(node, (zaldaNia.jalsaTro.Algorithms.Graph) graph, oic))
				{
					this.S(graph, constraints, oic, layoutData, node, topNodes, bottomNodes, createdNodes, layerIndices);
				}
				else
				{
					this.S(oic, node, graph, constraints, layoutData, topNodes, bottomNodes, createdNodes, layerIndices);
				}
				oic.W();
			}

			private void S(OIC groups, KSE group, FZE graph, WNE.YNE constraints, GVE layoutData, IEE topNodes, IEE bottomNodes, VSE createdNodes, IEE layerIndices)
			{
				// Child groups are handled before this group so that their top and bottom nodes
				// and layer bounds are already stored when the loop below reads them.
				REE children = groups.Q(group).OS();
				while (children.O)
				{
					KSE child = children.RE;
					if (groups.D(child))
					{
						this.S(graph, constraints, layoutData, child, topNodes, bottomNodes, createdNodes, layerIndices);
					}
					children.G();
				}

				// A null group is the root call: once its child groups have been handled there is
				// no group of its own to bound.
				if (group == null)
				{
					return;
				}

				// Both new nodes go into createdNodes, so the caller can find every node this
				// recursion added to the graph.
				KSE top = graph.IE();
				graph.TN(top, 0d, 0d);
				KSE bottom = graph.IE();
				graph.TN(bottom, 0d, 0d);
				topNodes.H(group, top);
				bottomNodes.H(group, bottom);
				createdNodes.M((object) top);
				createdNodes.M((object) bottom);

				// minLayer starts at int.MaxValue so the first child always lowers it. A group
				// with no children keeps int.MaxValue and 0 as the layers stored for its top and
				// bottom.
				int minLayer = int.MaxValue;
				int maxLayer = 0;
				REE cursor = groups.Q(group).OS();
				while (cursor.O)
				{
					KSE child = cursor.RE;
					if (groups.D(child))
					{
						KSE childTop = (KSE) topNodes.Q(child);
						// A nested group is tied through its own top and bottom nodes, and its
						// span is read from layerIndices, which the recursion set for it just
						// before.
						constraints.R(this.P.Q(top), this.P.Q(childTop), 0);
						KSE childBottom = (KSE) bottomNodes.Q(child);
						constraints.K(this.P.Q(bottom), this.P.Q(childBottom), 0);
						minLayer = Math.Min(minLayer, layerIndices.J(childTop));
						maxLayer = Math.Max(maxLayer, layerIndices.J(childBottom));
					}
					else
					{
						// A plain child is tied to both the top and the bottom node and adds its
						// assigned layer to the span, e.g. children on layers 3 and 5 give
						// minLayer 3 and maxLayer 5.
						constraints.R(this.P.Q(top), this.P.Q(child), 0);
						constraints.K(this.P.Q(bottom), this.P.Q(child), 0);
						minLayer = Math.Min(minLayer, layoutData.T(child).M);
						maxLayer = Math.Max(maxLayer, layoutData.T(child).M);
					}
					cursor.G();
				}

				// The last argument grows with graph.ES, e.g. ES of 5 gives 5000.
				constraints.R(this.P.Q(top), this.P.Q(bottom), 0, graph.ES * 1000);
				layerIndices.G(top, minLayer);
				layerIndices.G(bottom, maxLayer);
			}
			
            private void S(FZE graph, WNE.YNE constraints, OIC groups, GVE layoutData, KSE group, IEE topNodes, IEE bottomNodes, VSE createdNodes, IEE layerIndices)
			{
				// The top and bottom representatives for this group and every nested group are
				// computed first, with no new nodes.
				this.S(graph, group, groups, layoutData, topNodes, bottomNodes, layerIndices);
				VSE children = groups.M(group);
				// nodesByLayer keeps the first plain child met on each layer, and every later
				// plain child on that layer is passed to F with it. E.g. a on layer 2, b on layer
				// 2 and c on layer 4 give {2:a, 4:c} and F(a, b).
				VAC nodesByLayer = new VAC();
				REE cursor = children.OS();
				while (cursor.O)
				{
					KSE child = cursor.RE;

					if (!groups.D(child))
					{
						object layer = layoutData.T(child).M;
						KSE first = (KSE) nodesByLayer.M(layer);
						if (first == null)
						{
							nodesByLayer.D(layer, child);
						}
						else
						{
							constraints.F(this.P.Q(first), this.P.Q(child));
						}
					}
					
					cursor.G();
				}

				if (nodesByLayer.V() > 0)
				{
					DES values = nodesByLayer.G();
					// The kept nodes, one per layer, are sorted by layer with IVE; each
					// neighbouring pair then gets R with 1 and a weight capped at int.MaxValue -
					// 1. E.g. layers 4 and 2 sort to 2, 4, giving one R call.
					KSE[] nodes = (KSE[]) values.GE(new KSE[values.Count]);
					TLE.Z(nodes, new ZVE.IVE(layoutData));
					for (int i = 1; i < nodes.Length; i++)
					{
						constraints.R(this.P.Q(nodes[i - 1]), this.P.Q(nodes[i]), 1, Math.Min(1000 * graph.ES, int.MaxValue - 1));
					}
				}
			}

			/// <summary>
			/// For each child, a plain node stands for itself, and a group is first resolved
			/// recursively and then stands for its stored top and bottom. Because both tests are
			/// strict, the earliest child wins ties. E.g. x on 3, y on 1, z on 3 give top y (1) and
			/// bottom x (3).
			/// </summary>
			private void S(FZE graph, KSE group, OIC groups, GVE layoutData, IEE topNodes, IEE bottomNodes, IEE layerIndices)
			{
				KSE topNode = null;
				KSE bottomNode = null;
				int minLayer = int.MaxValue;
				int maxLayer = -1;
				REE cursor = groups.Q(group).OS();
				while (cursor.O)
				{
					KSE child = cursor.RE;
					KSE childTop;
					KSE childBottom;
					int childMin;
					int childMax;

					if (!groups.D(child))
					{
						childTop = childBottom = child;
						childMin = childMax = layoutData.T(child).M;
					}
					else
					{
						this.S(graph, child, groups, layoutData, topNodes, bottomNodes, layerIndices);
						childTop = (KSE) topNodes.Q(child);
						childBottom = (KSE) bottomNodes.Q(child);
						childMin = layerIndices.J(childTop);
						childMax = layerIndices.J(childBottom);
					}

					if (childMax > maxLayer)
					{
						bottomNode = childBottom;
						maxLayer = childMax;
					}
					if (childMin < minLayer)
					{
						topNode = childTop;
						minLayer = childMin;
					}
					cursor.G();
				}

				// The root call stores nothing; a group with no children would store null for both
				// ends.
				if (group != null)
				{
					topNodes.H(group, topNode);
					bottomNodes.H(group, bottomNode);
					layerIndices.G(topNode, minLayer);
					layerIndices.G(bottomNode, maxLayer);
				}
			}

			/// <summary>
			/// A group takes the layer of its first direct child that is not itself a group, and
			/// falls back to the group itself when it has no such child. -1 means layoutData holds
			/// no entry.
			/// </summary>
			private int S(KSE node, OIC groups, GVE layoutData)
			{
				KSE representative = node;
				if (groups != null && groups.D(node))
				{
					REE cursor = groups.M(node).OS();
					while (cursor.O)
					{
						KSE child = cursor.RE;
						if (!groups.D(child))
						{
							representative = child;
							break;
						}
						cursor.G();
					}
				}

				HVE data = layoutData.T(representative);
				if (data == null)
				{
					return -1;
				}
				return data.M;
			}
			
            private KSE[] S(FZE graph, IEE topNodes, IEE bottomNodes, WNE.YNE constraints)
			{
				// With no partition the method returns null and adds nothing.
				VCE partition = VCE.CE(graph);
				if (partition == null) return null;

				OIC groups = new OIC(graph);
				KSE[] nodes = graph.VS();

				int rowCount = partition.U.Count;
				// One separator node sits between each pair of neighbouring rows, and each
				// separator is chained to the one before it. E.g. 3 rows give 2 separators.
				KSE[] separators = new KSE[rowCount - 1];
				for (int i = 0; i < separators.Length; i++)
				{
					separators[i] = graph.IE();
					if (i > 0)
					{
						constraints.R(separators[i - 1], separators[i]);
					}
				}

				OBE cells = graph.RE(VCE.P);
				for (int i = 0; i < nodes.Length; i++)
				{
					KSE node = nodes[i];
					RCE cell = (RCE) cells.Q(node);
					if (cell == null)
					{
						continue;
					}

					// A node spanning rows S() to P() is tied to the separator above its first row
					// through K and to the separator below its last row through R. For a group,
					// its top or bottom node is used. E.g. with 3 rows, rows 1 to 1 use
					// separators[0] and separators[1].
					XRS range = XRS.S(node, graph);
					if (range.S() > 0)
					{
						object upper = groups.D(node) ? topNodes.Q(node) : node;
						constraints.K(upper, separators[range.S() - 1], 1);
					}

					if (range.P() < rowCount - 1)
					{
						object lower = groups.D(node) ? bottomNodes.Q(node) : node;
						constraints.R(lower, separators[range.P()], 1);
					}
				}

				groups.W();
				return separators;
			}

			private void S(FZE graph, IEE topNodes, IEE bottomNodes, WNE.YNE constraints, GVE layoutData, int layerCount)
			{
				// Nothing happens unless the graph has a memento provider under CAE.S and that
				// provider returns a map for the graph.
				OBE mementoProvider = graph.RE(CAE.S);
				if (mementoProvider == null)
				{
					return;
				}

				OBE mementos = (OBE) mementoProvider.Q(graph);
				if (mementos == null)
				{
					return;
				}

				// Ids map back to nodes. A node with no id, or every node when there is no id
				// provider, is keyed by itself, the same fallback used for the memento lookup
				// below.
				OBE idProvider = graph.RE(ADE.S);
				VAC nodesById = new VAC();
				if (idProvider == null)
				{
					REE cursor = graph.IS();
					while (cursor.O)
					{
						KSE node = cursor.RE;
						nodesById.D(node, node);
						cursor.G();
					}
				}
				else
				{
					REE cursor = graph.IS();
					while (cursor.O)
					{
						KSE node = cursor.RE;
						object id;
						if (idProvider.Q(node) != null)
						{
							id = idProvider.Q(node);
						}
						else
						{
							id = node;
						}
						nodesById.D(id, node);
						cursor.G();
					}
				}

				OIC groups = new OIC(graph);
				REE nodes = graph.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					object nodeId;
					if (idProvider != null && idProvider.Q(node) != null)
					{
						nodeId = idProvider.Q(node);
					}
					else
					{
						nodeId = node;
					}

					MBE nodeMementos = (MBE) mementos.Q(nodeId);
					if (nodeMementos != null)
					{
						// The node's layer is computed once and reused for every memento item of
						// this node.
						int layer = this.S(node, groups, layoutData);
						JU items = nodeMementos.JE();
						while (items.O)
						{
							object item = items.SE;
							if (item is UKS)
							{
								UKS constraint = (UKS) item;
								KSE reference = (KSE) nodesById.M(constraint.S());
								sbyte type = constraint.T();

								// Type 0 applies only when both nodes resolve to the same layer. A
								// group end is replaced by its top node, and the call is skipped
								// when that top node is missing.
								if (type == 0)
								{
									if (layer == this.S(reference, groups, layoutData))
									{
										if (groups.D(node) && groups.D(reference))
										{
											KSE nodeTop = (KSE) topNodes.Q(node);
											KSE referenceTop = (KSE) topNodes.Q(reference);
											if (nodeTop != null && referenceTop != null)
											{
												constraints.F(referenceTop, nodeTop);
											}
										}
										else if (groups.D(node))
										{
											KSE nodeTop = (KSE) topNodes.Q(node);
											if (nodeTop != null)
											{
												constraints.F(reference, nodeTop);
											}
										}
										else if (groups.D(reference))
										{
											KSE referenceTop = (KSE) topNodes.Q(reference);
											if (referenceTop != null)
											{
												constraints.F(referenceTop, node);
											}
										}
										else
										{
											constraints.F(reference, node);
										}
									}
								}
								else if (type == -1)
								{
									int referenceLayer = this.S(reference, groups, layoutData);
									if (referenceLayer >= layer)
									{
										// The distance is capped at the real gap, e.g. P() of 3
										// with the reference on layer 5 and the node on layer 4
										// gives 1. A group node uses its bottom node and a group
										// reference uses its top node.
										int distance = Math.Min(constraint.P(), referenceLayer - layer);
										if (groups.D(node) && groups.D(reference))
										{
											KSE nodeBottom = (KSE) bottomNodes.Q(node);
											KSE referenceTop = (KSE) topNodes.Q(reference);
											if (nodeBottom != null && referenceTop != null)
											{
												constraints.K(referenceTop, nodeBottom, distance, constraint.L());
											}
										}
										else if (groups.D(node))
										{
											KSE nodeBottom = (KSE) bottomNodes.Q(node);
											if (nodeBottom != null)
											{
												constraints.K(reference, nodeBottom, distance, constraint.L());
											}
										}
										else if (groups.D(reference))
										{
											KSE referenceTop = (KSE) topNodes.Q(reference);
											if (referenceTop != null)
											{
												constraints.K(referenceTop, node, distance, constraint.L());
											}
										}
										else
										{
											constraints.K(reference, node, distance, constraint.L());
										}
									}
								}
								else if (type == 1)
								{
									int referenceLayer = this.S(reference, groups, layoutData);
									if (referenceLayer <= layer)
									{
										// This mirrors the case above with the roles swapped: a
										// group node uses its top node and a group reference uses
										// its bottom node, and the distance is capped at layer
										// minus referenceLayer.
										int distance = Math.Min(constraint.P(), layer - referenceLayer);
										if (groups.D(node) && groups.D(reference))
										{
											KSE nodeTop = (KSE) topNodes.Q(node);
											KSE referenceBottom = (KSE) bottomNodes.Q(reference);
											if (nodeTop != null && referenceBottom != null)
											{
												constraints.R(referenceBottom, nodeTop, distance, constraint.L());
											}
										}
										else if (groups.D(node))
										{
											KSE nodeTop = (KSE) topNodes.Q(node);
											if (nodeTop != null)
											{
												constraints.R(reference, nodeTop, distance, constraint.L());
											}
										}
										else if (groups.D(reference))
										{
											KSE referenceBottom = (KSE) bottomNodes.Q(reference);
											if (referenceBottom != null)
											{
												constraints.R(referenceBottom, node, distance, constraint.L());
											}
										}
										else
										{
											constraints.R(reference, node, distance, constraint.L());
										}
									}
								}
								else if (type == 2)
								{
									// This is only applied to nodes already on layer 0 for which
									// groups.I returns null; a group uses its top node.
									if (layer == 0 && groups.I(node) == null)
									{
										if (groups.D(node))
										{
											KSE nodeTop = (KSE) topNodes.Q(node);
											constraints.V(nodeTop);
										}
										else
										{
											constraints.V(node);
										}
									}
								}
								else if (type == -2)
								{
									// This mirrors the case above for the last layer, layerCount -
									// 1, and a group here also uses its top node.
									if (layer == layerCount - 1 && groups.I(node) == null)
									{
										if (groups.D(node))
										{
											KSE nodeTop = (KSE) topNodes.Q(node);
											constraints.I(nodeTop);
										}
										else
										{
											constraints.I(node);
										}
									}
								}
							}
							items.G();
						}
					}
					nodes.G();
				}
				groups.W();
			}
			
			protected virtual void S(FZE graph, WNE.YNE constraints, GVE layoutData)
			{
				OIC groups = new OIC(graph);
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					KSE source = edge.O;
					KSE target = edge.G;
					HVE sourceData = layoutData.T(source);
					HVE targetData = layoutData.T(target);
					// Only edges whose two ends both have layout data and are not groups are
					// considered.
					if (sourceData != null && targetData != null && !groups.D(source) && !groups.D(target))
					{
						int sourceLayer = sourceData.M;
						int targetLayer = targetData.M;
						
						KSE sourceParent = groups.I(source);
						KSE targetParent = groups.I(target);
						object sourceKey = this.P.Q(source);
						object targetKey = this.P.Q(target);
						// When both ends share a parent that the recursive check does not flag, a
						// downward edge gets R with 1 and weight 100 * ES, an upward edge gets R
						// reversed with no weight, and a same-layer edge gets F.
						if (sourceParent == targetParent && !this.S(sourceParent, (zaldaNia.jalsaTro.Algorithms.Graph) graph, groups))
						{
							if (sourceLayer < targetLayer)
							{
								constraints.R(sourceKey, targetKey, 1, 100 * graph.ES);
							}
							else if (targetLayer < sourceLayer)
							{
								constraints.R(targetKey, sourceKey, 1);
							}
							else
							{
								constraints.F(sourceKey, targetKey);
							}
						}
						else if (sourceParent != targetParent
							&& !(this.S(sourceParent, (zaldaNia.jalsaTro.Algorithms.Graph) graph, groups)
								&& this.S(targetParent, (zaldaNia.jalsaTro.Algorithms.Graph) graph, groups)))
						{
							// When the parents differ, the same three cases apply without the
							// weight, unless both parents are flagged, in which case nothing is
							// added.
							if (sourceLayer < targetLayer)
							{
								constraints.R(sourceKey, targetKey, 1);
							}
							else if (targetLayer < sourceLayer)
							{
								constraints.R(targetKey, sourceKey, 1);
							}
							else
							{
								constraints.F(sourceKey, targetKey);
							}
						}
					}
					edges.G();
				}
				groups.W();
			}

			/// <summary>
			/// The check walks up through groups.I until hy.M holds or the walk reaches null, then
			/// it tests the graph. It is always false when hy is null.
			/// </summary>
			private bool S(KSE node, zaldaNia.jalsaTro.Algorithms.Graph graph, OIC groups)
			{
				if (hy != null)
				{
					if (node != null)
					{
						if (hy.M(node))
						{
							return true;
						}
						return this.S(groups.I(node), graph, groups);
					}
					return hy.M(graph);
				}
				return false;
			}

            private sealed class RVE : PO
            {
                /// <summary>
                /// Returns the argument when it is a KSE, otherwise null.
                /// </summary>
                public override object Q(object value)
                {
                    if (value is KSE)
                    {
                        KSE node = (KSE) value;
                        return node;
                    }
                    return null;
                }
            }
            
			private sealed class KVE : PO
			{
                private readonly OBE map;
                public KVE(OBE map)
				{
					this.map = map;
				}
				/// <summary>
				/// Returns the mapped value when there is a map and the value found is not null;
				/// otherwise the key itself comes back unchanged.
				/// </summary>
				public override object Q(object value)
				{
					if (this.map != null)
					{
						if (this.map.Q(value) != null)
						{
							return this.map.Q(value);
						}
					}
					return value;
				}
			}
			
			private sealed class FVE : IComparer
			{
                private readonly IEE map;
                public FVE(IEE map)
				{
					this.map = map;
				}
				public int Compare(object o1, object o2)
				{
                    // Orders two objects by the integers map.J gives for them, compared through
                    // TLE.I; VVE and AVE do the same over an XBE map.
                    return TLE.I(map.J(o1), map.J(o2));
				}
			}

            private sealed class VVE : IComparer
			{
                private readonly XBE map;
                public VVE(XBE map)
				{
					this.map = map;
				}
				public int Compare(object o1, object o2)
				{
                    return TLE.I(map.J(o1), map.J(o2));
				}
			}

            private sealed class AVE : IComparer
			{
                private readonly XBE map;
                public AVE(XBE map)
				{
					this.map = map;
				}
				public int Compare(object o1, object o2)
				{
                    return TLE.I(map.J(o1), map.J(o2));
				}
			}

            private sealed class IVE : IComparer
			{
                private readonly GVE layoutData;
                public IVE(GVE layoutData)
				{
					this.layoutData = layoutData;
				}

				/// <summary>
				/// Compares the layers of the nodes <code>o1</code> and <code>o2</code>.
				/// </summary>
				public int Compare(object o1, object o2)
				{
                    // Both arguments are cast to KSE, so passing any other type throws
                    // InvalidCastException.
                    return TLE.I(layoutData.T((KSE) o1).M, layoutData.T((KSE) o2).M);
				}
			}
		}

        /// <summary>
        /// Holds, for each node, its child list and a second map ia of descriptors. The S(graph,
        /// idMap, parentIdMap) overload must fill the child lists before L or the descriptor walk
        /// can use them.
        /// </summary>
        private sealed class QVE
        {
            private readonly OBE descriptors;
            internal readonly IEE ia;
            private readonly OBE marks;
            private readonly VSE nodes;
            private readonly IEE children;
            internal QVE(FZE graph, OBE descriptors, OBE marks)
            {
                this.descriptors = descriptors;
                this.ia = TJC.L();
                this.marks = marks;
                this.nodes = new VSE();
                this.children = graph.XS();
            }

            // Simple Delegation
            internal KIE S(KSE node)
            {
                return (KIE) this.descriptors.Q(node);
            }
	    
            // Simple Delegation
            internal void P(KSE node, KIE descriptor)
            {
                this.ia.H(node, descriptor);
            }
		 
            // Simple Delegation
            internal REE S()
            {
                return this.nodes.OS();
            }
            
			internal REE L(KSE node) {
                return ((VSE)this.children.Q(node)).OS();
            }
            
			// Simple Delegation
			internal bool P(KSE node) {
                return this.marks.M(node);
            }

            internal void S(FZE graph, OBE idMap, OBE parentIdMap)
            {
				// The first pass maps each id to its node, so the second pass can turn parent ids
				// into parent nodes.
				IVC nodesById = new VAC();
				REE cursor = graph.IS();
				while(cursor.O)
				{
					nodesById.D(idMap.Q(cursor.RE), cursor.RE);
					cursor.G();
				}

				cursor = graph.IS();
				while(cursor.O)
				{
					// A child list is created the first time a parent is met. Nodes without a
					// parent are listed as roots only when marks.M holds for them. Every marked
					// node gets a list, possibly empty, and every unmarked node copies its
					// descriptor into ia.
					object parentId = parentIdMap.Q(cursor.RE);
					KSE parent = (KSE) nodesById.M(parentId);
					if (parent != null)
					{
						VSE list = (VSE) this.children.Q(parent);
						if (list == null)
						{
							list = new VSE();
							this.children.H(parent, list);
						}
						list.M((object) cursor.RE);
					}
					else if (this.P(cursor.RE))
					{
						this.nodes.M((object) cursor.RE);
					}

					if (this.P(cursor.RE))
					{
						if (this.children.Q(cursor.RE) == null)
						{
							this.children.H(cursor.RE, new VSE());
						}
					}
					else
					{
						this.ia.H(cursor.RE, this.descriptors.Q(cursor.RE));
					}
					
					cursor.G();
				}
			}

			internal void S(FZE graph)
			{
				// The child map came from graph.XS in the constructor and is handed back here
				// through graph.EC.
				graph.EC(this.children);
			}
			
			/// <summary>
			/// A node with no children stores the descriptor for itself. Otherwise each child uses
			/// its own descriptor, or inherits the given one, and the walk recurses into marked
			/// children.
			/// </summary>
			internal void S(KSE node, KIE descriptor)
			{
                REE cursor = this.L(node);
                if (cursor.CE == 0)
                {
                    this.P(node, descriptor);
                    return;
                }
                while (cursor.O)
                {
                    KSE child = cursor.RE;
                    KIE childDescriptor = this.S(child);
                    if (childDescriptor == null)
                    {
                        childDescriptor = descriptor;
                    }
                    if (this.P(child))
                    {
                        this.S(child, childDescriptor);
                    }
                    else
                    {
                        this.P(child, childDescriptor);
                    }
                    cursor.G();
                }
            }
		}
		 
        internal sealed class MVE : PO
		{
		    private OBE baseMap;
			private WBE overrides;
		    internal MVE(OBE baseMap)
			{
				this.baseMap = baseMap;
				this.overrides = TJC.F();
			}
			
			public void R(object key, object value)
			{
				overrides.H(key, value);
			}

			/// <summary>
			/// Overrides set through R win over baseMap, but a null override falls through to
			/// baseMap. Any value that is not a UKE comes back as null.
			/// </summary>
			public override object Q(object key)
			{
				object value;
				if (this.overrides.Q(key) != null)
				{
					value = this.overrides.Q(key);
				}
				else
				{
					value = this.baseMap.Q(key);
				}
				if (value is UKE)
				{
					return value;
				}
				return null;
			}
		}
		
        internal interface GKE : UVE
		{
			void V(bool S);
			UVE I(bool S, RHE P);
		}

	    internal interface OKE : HVE
        {
			void S(XVE S);
			void P(int S);
			void L(KSE S);
			void T(KIE S);
			QEE K(ABE S);
			void R(QEE S);
        }

	}
}
