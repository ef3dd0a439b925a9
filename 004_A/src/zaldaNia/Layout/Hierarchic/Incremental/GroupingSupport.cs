/*
 * Keeps a tree of group entries (groupTree) beside a layered graph and gives a layering pipeline
 * its group operations: hiding and showing group nodes, moving a group's members apart from
 * overlapping outsiders, replacing edge ends at group nodes with per-layer border nodes, sizing
 * group bounds from those border nodes, and finally reconnecting edges to the group nodes with
 * their paths clipped to the bounds. Many methods return at once, or return null or false, when
 * IsActive is false. Shared state includes the cached layer spans, the recorded endpoint changes
 * (replayed by RestoreEdgeEndpoints), the hidden edges, and the original-endpoint maps. The
 * constructor swaps the graph's object under GIC.L and Cleanup restores it, so the two calls must
 * be paired.
 */
using System;
using System.Collections;
using System.Text;
using A;

namespace zaldaNia.Layout.Hierarchic.Incremental
{
	public partial class GroupingSupport
	{
		/// <summary>
		/// Tolerance used twice: IsDiagonal treats a segment as diagonal when its x and y
		/// differences differ by less than this, and GetBoundaryPoint passes it to TY.SC.
		/// </summary>
		private const double Epsilon = 0.001;

		/// <summary>
		/// Filled by HideInnerEdges, which takes these edges out of the layout graph;
		/// AttachEdgesToBorderNodes puts each one back and reattaches it to a border node.
		/// </summary>
		internal readonly UBE hiddenEdges;
		internal FZE graph;
		internal GVE itemData;
		internal OBE nodeLayers;
		/// <summary>
		/// Used only while grouping is inactive: HideGroupNodes creates it and ShowGroupNodes calls
		/// LTE on it, so in that state ShowGroupNodes needs an earlier HideGroupNodes call.
		/// </summary>
		internal WIC defaultHider;
		/// <summary>
		/// The object graph.RE(GIC.L) returned at construction time; Cleanup puts it back under the
		/// same key when it was non-null.
		/// </summary>
		internal OBE originalGroupNodeProvider;
		/// <summary>
		/// Filled by AttachEdgesToBorderNodes, which clears it first, and replayed in insertion
		/// order by RestoreEdgeEndpoints.
		/// </summary>
		private MBE endpointChanges;
		/// <summary>
		/// Non-null only between an active HideGroupNodes and the next ShowGroupNodes;
		/// ShowGroupNodes sets it back to null, so a second show does nothing.
		/// </summary>
		private KDC groupNodeHider;
		private ZRS groupTree;
		private double groupDistance;
		/// <summary>
		/// Written by ReassignBorderEdges with the node an edge ended at before it was moved to a
		/// border node; RestoreOriginalEndpoints reads both maps.
		/// </summary>
		private readonly XBE originalSources;
		private readonly XBE originalTargets;
		/// <summary>
		/// Filled lazily by ComputeLayerSpan with a two-slot KIE array per group; once a group has
		/// an entry it is returned without being recomputed. It is also passed to groupTree during
		/// order updates.
		/// </summary>
		private readonly IVC layerSpans;
		/// <summary>
		/// UpdateNodeOrder(MBE[], int[], bool) draws node values from this when usePositions is
		/// false.
		/// </summary>
		private KIC random;
		/// <summary>
		/// Optional; handed to groupTree when layer orders are updated and null until
		/// SetOrderProvider is called.
		/// </summary>
		internal OBE orderProvider;

		internal GroupingSupport(FZE graph, GVE itemData, OBE nodeLayers)
		{
			hiddenEdges = new UBE();
			endpointChanges = new MBE();
			random = new KIC(0L);
			this.graph = graph;
			this.itemData = itemData;
			this.nodeLayers = nodeLayers;
			groupTree = new ZRS(this, graph, itemData);
			layerSpans = new VAC();
			originalSources = TJC.R();
			originalTargets = TJC.R();
			// The replacement below, which answers through IsGroupNode, is installed only when the
			// graph already had an object under GIC.L; otherwise the key is left as it is and
			// Cleanup has nothing to put back.
			originalGroupNodeProvider = graph.RE(GIC.L);
			if (originalGroupNodeProvider != null)
			{
				OBE provider = new GroupNodeProvider(this);
				graph.LC(GIC.L, provider);
			}
		}

		/// <summary>
		/// GetFirstLayer, GetLastLayer and SeparateGroups depend on this; without nodeLayers no
		/// layer spans are computed.
		/// </summary>
		internal virtual bool HasNodeLayers()
		{
			return !(nodeLayers == null);
		}

		public virtual void HideGroupNodes()
		{
			// In the active case only entries whose agu and agu.H are both non-null are handed to
			// the new KDC hider; in the inactive case a WIC is applied to the whole graph instead.
			if (IsActive)
			{
				groupNodeHider = new KDC(graph);
				for (int i = 0; i < groupTree.aha.get_Count(); i++)
				{
					IRS entry = (IRS)groupTree.aha.NS(i);
					if (entry.agu == null || entry.agu.H == null)
					{
						continue;
					}
					groupNodeHider.J(entry.agu);
				}
			}
			else
			{
				defaultHider = new WIC();
				defaultHider.EF(graph);
			}
		}

		public virtual void ShowGroupNodes()
		{
			// Each branch undoes what the matching branch of HideGroupNodes set up; the inactive
			// branch uses defaultHider and so needs HideGroupNodes to have run.
			if (IsActive)
			{
				if (groupNodeHider != null)
				{
					groupNodeHider.Q();
					groupNodeHider = null;
				}
			}
			else
			{
				defaultHider.LTE(graph);
			}
		}

		internal virtual void UpdateGroupLayers(WVE layers)
		{
			// Same as the two-argument overload with no marks.
			UpdateGroupLayers(layers, null);
		}

		internal virtual void UpdateGroupLayers(WVE layers, IEE marks)
		{
			if (!IsActive)
			{
				return;
			}
			groupTree.S(layers, marks);
		}

		internal virtual void UpdateGroupData(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			groupTree.S(itemData);
		}

		internal virtual void UpdateGroupStructure(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			groupTree.S(layers, itemData, groupTree);
		}

		internal virtual void UpdateBorderNodes(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			groupTree.P(layers, itemData);
		}

		/// <summary>
		/// Builds each group's box from its border nodes: a D node adds its point at XC, a J node
		/// adds XC shifted by SN, and each uses BN as the second coordinate. On the entry's RE
		/// layer a D node also adds a point PE before BN, and on its KE layer a point LE after it;
		/// PE and LE are set by UpdateGroupBorders. Layers of type ORE.L and ORE.T are skipped.
		/// </summary>
		internal virtual void CalculateGroupBounds(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			for (int i = 0; i < layers.V(); i++)
			{
				XVE layer = layers.R(i);
				if (layer.M == ORE.L || layer.M == ORE.T)
				{
					continue;
				}
				for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					HVE data = itemData.T(node);
					if (data.SE != GRE.D && data.SE != GRE.J)
					{
						continue;
					}
					double x = graph.XC(node);
					if (data.SE == GRE.J)
					{
						x += graph.SN(node);
					}
					IRS entry = GetGroupEntry(data.O);
					// The first border node of a group creates NE as a zero-size box at its point;
					// later nodes are folded in through U.
					if (entry.NE != null)
					{
						entry.NE.U(x, graph.BN(node));
					}
					else
					{
						entry.NE = new JY.DY(x, graph.BN(node), 0d, 0d);
					}
					// With the values UpdateGroupBorders stores, BN minus PE equals the stored
					// coordinate minus distance: for BN 100, distance 10 and coordinate 90, PE is
					// 20 and the point lands at 80.
					if (data.SE == GRE.D && entry.RE == layer)
					{
						entry.NE.U(x, graph.BN(node) - entry.PE);
					}
					if (data.SE == GRE.D && entry.KE == layer)
					{
						entry.NE.U(x, graph.BN(node) + entry.LE);
					}
				}
			}
			// Copies each non-root entry's NE onto its group node with TN and RN; every non-root
			// entry needs a non-null NE here, which requires at least one of its border nodes in a
			// layer processed above.
			HG entries = groupTree.aha.HE();
			while (entries.I)
			{
				IRS entry = (IRS)entries.Z();
				if (entry == groupTree)
				{
					continue;
				}
				graph.TN(entry.agu, entry.NE.W, entry.NE.BE);
				graph.RN(entry.agu, entry.NE.O, entry.NE.G);
			}
		}

		/// <summary>
		/// Needs both grouping and node layers. Every leaf is mapped to its topmost enclosing node
		/// by TopLevelCollector, so the same top-level group can arrive many times and the visited
		/// set keeps each from being processed twice.
		/// </summary>
		internal virtual void SeparateGroups(WVE layers)
		{
			if (!IsActive || !HasNodeLayers())
			{
				return;
			}
			DBE topLevelNodes = new VSE();
			VisitDescendants((IRS)groupTree, new TopLevelCollector(this, topLevelNodes));
			QVC visited = new IAC();
			HG iterator = topLevelNodes.HE();
			while (iterator.I)
			{
				KSE node = (KSE)iterator.Z();
				if (visited.Contains(node))
				{
					continue;
				}
				visited.M(node);
				if (IsGroupNode(node))
				{
					SeparateGroup(node, layers);
				}
			}
			// Indexes are walked from the top down, so if layers.F(index) removes the layer, the
			// indexes still to be checked are not shifted.
			int index = layers.V();
			while (index-- > 0)
			{
				XVE layer = layers.R(index);
				if (layer.Q.G)
				{
					layers.F(index);
				}
			}
		}

		/// <summary>
		/// Splits a group's layers from nodes of other groups that overlap its layer span, then
		/// recurses into child groups. The group span comes from GetFirstLayer and GetLastLayer (RE
		/// values), while the layers scanned run from entry.agw.Z to entry.F.Z; members holds the
		/// group's own descendants per scanned layer. The recursion into children runs whether or
		/// not anything was moved.
		/// </summary>
		private void SeparateGroup(KSE group, WVE layers)
		{
			IRS entry = GetGroupEntry(group);
			if (entry == null)
			{
				return;
			}
			KSE parent = GetParent(group);
			KIE layer = GetFirstLayer(group);
			int firstLayer = layer != null ? layer.RE : 0;
			layer = GetLastLayer(group);
			int lastLayer = layer != null ? layer.RE : 0;
			int lastIndex = entry.F.Z;
			int firstIndex = entry.agw.Z;
			// One list per scanned index: for agw.Z 3 and F.Z 6 there are four lists, and a member
			// found at index 5 goes into members[2].
			MBE[] members = new MBE[lastIndex - firstIndex + 1];
			// These grow to cover the union of the index ranges of all outsider groups; if none is
			// found they stay at MaxValue and MinValue and count below becomes 0.
			int minIndex = int.MaxValue;
			int maxIndex = int.MinValue;
			DBE outsiders = new VSE();
			QVC outsiderSet = new IAC();
			DBE outsiderGroups = new VSE();
			QVC outsiderGroupSet = new IAC();
			for (int i = firstIndex; i < lastIndex + 1; i++)
			{
				members[i - firstIndex] = new MBE();
				XVE currentLayer = layers.R(i);
				REE cells = currentLayer.Q.OS();
				while (cells.O)
				{
					KSE node = cells.RE;
					layer = itemData.T(node).V;
					if (IsDescendant(node, group))
					{
						members[i - firstIndex].M((object)node);
					}
					else if (layer != null)
					{
						int nodeLayer = layer.RE;
						bool overlaps = false;
						// An outsider overlaps when its layer lies strictly inside the group's
						// span. Example: span 2..5 and a node on layer 3 overlaps directly.
						if (firstLayer < nodeLayer && lastLayer > nodeLayer)
						{
							overlaps = true;
						}
						else if (firstLayer != lastLayer)
						{
							KSE candidateParent = GetParent(node);
							if (candidateParent != null)
							{
								if (firstLayer == nodeLayer)
								{
									KIE parentLast = GetLastLayer(candidateParent);
									overlaps |= parentLast != null && parentLast.RE > firstLayer;
								}
								if (lastLayer == nodeLayer)
								{
									KIE parentFirst = GetFirstLayer(candidateParent);
									overlaps |= parentFirst != null && parentFirst.RE < lastLayer;
								}
							}
						}
						// outsiderSet makes each node count once; its enclosing group is recorded
						// once too unless it is the group's own parent.
						if (overlaps && !outsiderSet.Contains(node))
						{
							outsiders.M((object)node);
							outsiderSet.M(node);
							KSE outerGroup = GetParent(node);
							if (outerGroup != null && outerGroup != parent && !outsiderGroupSet.Contains(outerGroup))
							{
								outsiderGroups.M((object)outerGroup);
								outsiderGroupSet.M(outerGroup);
								IRS outerEntry = GetGroupEntry(outerGroup);
								if (outerEntry != null)
								{
									if (minIndex > outerEntry.agw.Z)
									{
										minIndex = outerEntry.agw.Z;
									}
									if (maxIndex < outerEntry.F.Z)
									{
										maxIndex = outerEntry.F.Z;
									}
								}
							}
						}
					}
					cells.G();
				}
			}
			if (!outsiders.G)
			{
				bool hasAbove = false;
				bool hasBelow = false;
				int maxAbove = int.MinValue;
				int minBelow = int.MaxValue;
				QVC memberSet = new IAC();
				// memberSet collects every member so HasFewerPredecessors can count only edges
				// into the group.
				for (int i = 0; i < members.Length; i++)
				{
					memberSet.D(members[i]);
				}
				HG iterator = outsiders.HE();
				while (iterator.I)
				{
					KSE node = (KSE)iterator.Z();
					KSE nodeParent = GetParent(node);
					// Outsiders with a parent other than the group's parent are skipped here;
					// their groups are moved as whole blocks through outsiderGroups below.
					if (nodeParent != null && nodeParent != parent)
					{
						continue;
					}
					int nodeLayer = itemData.T(node).M;
					// Ties count as above. maxAbove keeps the highest layer value M among
					// outsiders placed above and minBelow the lowest among those placed below.
					if (HasFewerPredecessors(memberSet, node))
					{
						hasAbove = true;
						if (maxAbove < nodeLayer)
						{
							maxAbove = nodeLayer;
						}
					}
					else
					{
						hasBelow = true;
						if (minBelow > nodeLayer)
						{
							minBelow = nodeLayer;
						}
					}
				}
				// Example: outsider groups spanning indexes 4..6 and 5..9 give minIndex 4,
				// maxIndex 9 and count 6, with slot i holding nodes from index 4 + i.
				int count = minIndex > maxIndex ? 0 : maxIndex - minIndex + 1;
				MBE[] innerAbove = new MBE[count];
				MBE[] innerBelow = new MBE[count];
				for (int i = 0; i < count; i++)
				{
					innerAbove[i] = new MBE();
					innerBelow[i] = new MBE();
				}
				HG groupIterator = outsiderGroups.HE();
				while (groupIterator.I)
				{
					KSE outerGroup = (KSE)groupIterator.Z();
					// Only the outermost outsider groups are moved; MoveDescendants already walks
					// into nested groups, so handling a nested one too would try to move its
					// leaves a second time.
					if (HasAncestorIn(outerGroup, outsiderGroupSet))
					{
						continue;
					}
					if (!HasFewerOuterPredecessors(GetDescendants(outerGroup), firstIndex, lastIndex))
					{
						MoveDescendants(outerGroup, layers, innerBelow, minIndex);
					}
					else
					{
						MoveDescendants(outerGroup, layers, innerAbove, minIndex);
					}
				}
				int position;
				// With outsiders on both sides the group goes to the midpoint of maxAbove and
				// minBelow, rounded up: 3 and 6 give 9, so position 5; 3 and 5 give 8, so position
				// 4.
				if (hasAbove && hasBelow)
				{
					int sum = maxAbove + minBelow;
					if (sum % 2 == 0)
					{
						position = sum / 2;
					}
					else
					{
						position = sum / 2 + 1;
					}
				}
				else if (hasAbove)
				{
					position = maxAbove + 1;
				}
				else if (hasBelow)
				{
					position = minBelow;
				}
				else
				{
					position = firstIndex;
				}
				int insertIndex;
				if (hasAbove || hasBelow)
				{
					// Members are first taken out of their old layers, then each non-empty member
					// list gets a layer from layers.K(ORE.S, ...) at position, position + 1 and so
					// on; empty lists are skipped, so gaps close up.
					for (int i = 0; i < members.Length; i++)
					{
						if (members[i].G)
						{
							continue;
						}
						XVE source = layers.R(firstIndex + i);
						JU cursor = members[i].JE();
						while (cursor.O)
						{
							source.F((KSE)cursor.SE);
							cursor.G();
						}
					}
					insertIndex = 0;
					for (int i = 0; i < members.Length; i++)
					{
						if (members[i].G)
						{
							continue;
						}
						XVE target = layers.K(ORE.S, position + insertIndex);
						JU cursor = members[i].JE();
						while (cursor.O)
						{
							target.I((KSE)cursor.SE);
							cursor.G();
						}
						insertIndex++;
					}
					// insertIndex now points just past the last layer given to members, for
					// example 5 + 3 = 8 after three non-empty member lists.
					insertIndex += position;
				}
				else
				{
					// Without a side decision the members stay where they are, and the moved outer
					// groups' below part is placed right after the group's last scanned index.
					insertIndex = lastIndex + 1;
				}
				// The below block is placed before the above block; if layers.K inserts at the
				// given index, placing the above block first would move the group's layers and
				// leave insertIndex pointing at the wrong layer.
				for (int i = 0; i < count; i++)
				{
					XVE target = layers.K(ORE.S, insertIndex + i);
					JU cursor = innerBelow[i].JE();
					while (cursor.O)
					{
						target.I((KSE)cursor.SE);
						cursor.G();
					}
				}
				for (int i = 0; i < count; i++)
				{
					XVE target = layers.K(ORE.S, position + i);
					JU cursor = innerAbove[i].JE();
					while (cursor.O)
					{
						target.I((KSE)cursor.SE);
						cursor.G();
					}
				}
				// Group layer ranges are recomputed because nodes changed layers; the recursion
				// below reads them through GetGroupEntry.
				UpdateGroupLayers(layers);
			}
			REE children = GetChildren(group).OS();
			while (children.O)
			{
				if (IsGroupNode(children.RE))
				{
					SeparateGroup(children.RE, layers);
				}
				children.G();
			}
		}

		/// <summary>
		/// Counts in-edges from nodes in the set on the same or an earlier layer value M, and
		/// out-edges to set nodes on the same or a later one. Returns true when predecessors do not
		/// exceed successors, so a node with 1 predecessor and 1 successor counts as above.
		/// </summary>
		private bool HasFewerPredecessors(QVC nodes, KSE node)
		{
			int predecessors = 0;
			int successors = 0;
			int layer = itemData.T(node).M;
			YBE inEdges = node.DE();
			while (inEdges.O)
			{
				KSE source = inEdges.PE.O;
				if (nodes.Contains(source) && itemData.T(source).M <= layer)
				{
					predecessors++;
				}
				inEdges.G();
			}
			YBE outEdges = node.JE();
			while (outEdges.O)
			{
				KSE target = outEdges.PE.G;
				if (nodes.Contains(target) && itemData.T(target).M >= layer)
				{
					successors++;
				}
				outEdges.G();
			}
			return predecessors <= successors;
		}

		/// <summary>
		/// Same vote for a whole block of nodes: only edges leaving the block count, with sources
		/// from firstIndex up to the node's layer and targets from the node's layer up to
		/// lastIndex. Ties return true, which SeparateGroup treats as above.
		/// </summary>
		private bool HasFewerOuterPredecessors(VSE nodes, int firstIndex, int lastIndex)
		{
			int predecessors = 0;
			int successors = 0;
			QVC nodeSet = new IAC((DES)nodes);
			REE cells = nodes.OS();
			while (cells.O)
			{
				int layer = itemData.T(cells.RE).M;
				YBE inEdges = cells.RE.DE();
				while (inEdges.O)
				{
					KSE source = inEdges.PE.O;
					if (!nodeSet.Contains(source))
					{
						int sourceLayer = itemData.T(source).M;
						if (sourceLayer >= firstIndex && sourceLayer <= layer)
						{
							predecessors++;
						}
					}
					inEdges.G();
				}
				YBE outEdges = cells.RE.JE();
				while (outEdges.O)
				{
					KSE target = outEdges.PE.G;
					if (!nodeSet.Contains(target))
					{
						int targetLayer = itemData.T(target).M;
						if (targetLayer <= lastIndex && targetLayer >= layer)
						{
							successors++;
						}
					}
					outEdges.G();
				}
				cells.G();
			}
			return predecessors <= successors;
		}

		/// <summary>
		/// Moves every leaf under the group, through any depth of nested groups, out of its current
		/// layer into targets[layer - offset]; every leaf's layer value must therefore lie in
		/// offset .. offset + targets.Length - 1, or the array index is out of range.
		/// </summary>
		private void MoveDescendants(KSE group, WVE layers, MBE[] targets, int offset)
		{
			REE children = GetChildren(group).OS();
			while (children.O)
			{
				KSE child = children.RE;
				if (!IsGroupNode(child))
				{
					int layer = itemData.T(child).M;
					layers.R(layer).F(child);
					targets[layer - offset].M((object)child);
				}
				else
				{
					MoveDescendants(child, layers, targets, offset);
				}
				children.G();
			}
		}

		/// <summary>
		/// The node itself is not tested, only its parent chain up to a null parent.
		/// </summary>
		private bool HasAncestorIn(KSE node, QVC nodes)
		{
			KSE ancestor = GetParent(node);
			while (ancestor != null)
			{
				if (nodes.Contains(ancestor))
				{
					return true;
				}
				ancestor = GetParent(ancestor);
			}
			return false;
		}

		/// <summary>
		/// Null without node layers; with them, the slot can still be null when no child of the
		/// group has a layer.
		/// </summary>
		internal virtual KIE GetFirstLayer(KSE node)
		{
			if (HasNodeLayers())
			{
				ComputeLayerSpan(node);
				return ((KIE[])layerSpans.M(node))[0];
			}
			return null;
		}

		internal virtual KIE GetLastLayer(KSE node)
		{
			if (HasNodeLayers())
			{
				ComputeLayerSpan(node);
				return ((KIE[])layerSpans.M(node))[1];
			}
			return null;
		}

		/// <summary>
		/// Takes the smallest and largest RE over all children, recursing into child groups first.
		/// A leaf's layer comes from its item data V or, failing that, from nodeLayers when that
		/// value is a KIE. Example: children on layers 4 and 7 plus a child group spanning 2..5
		/// give span 2..7. The result is cached even when both slots are null.
		/// </summary>
		private void ComputeLayerSpan(KSE group)
		{
			if (layerSpans.Q(group))
			{
				return;
			}
			KIE[] span = new KIE[2];
			REE children = GetChildren(group).OS();
			while (children.O)
			{
				if (IsGroupNode(children.RE))
				{
					ComputeLayerSpan(children.RE);
					KIE[] childSpan = (KIE[])layerSpans.M(children.RE);
					if (childSpan[0] != null && (span[0] == null || span[0].RE > childSpan[0].RE))
					{
						span[0] = childSpan[0];
					}
					if (childSpan[1] != null && (span[1] == null || span[1].RE < childSpan[1].RE))
					{
						span[1] = childSpan[1];
					}
				}
				else
				{
					HVE data = itemData.T(children.RE);
					KIE layer = data.V;
					if (layer == null)
					{
						object value = nodeLayers.Q(children.RE);
						if (value is KIE)
						{
							layer = (KIE)value;
						}
					}
					if (layer != null)
					{
						if (span[0] == null || span[0].RE > layer.RE)
						{
							span[0] = layer;
						}
						if (span[1] == null || span[1].RE < layer.RE)
						{
							span[1] = layer;
						}
					}
				}
				children.G();
			}
			layerSpans.D(group, span);
		}

		internal virtual void UpdateNodeOrder(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			// Indexed by node.U, so every U must be below graph.XE; each entry holds the node's
			// index within its layer as a float.
			float[] positions = new float[graph.XE];
			// Group orders are reset on every layer before the root's range is checked, so the
			// reset happens even when the method returns early below.
			ResetGroupOrder(0, layers.V());
			if (groupTree.agw == null || groupTree.F == null)
			{
				return;
			}
			int first = groupTree.agw.Z;
			int last = groupTree.F.Z;
			// Only layers inside the root entry's index range are ordered; the three groupTree
			// calls per layer use the fresh positions, the order provider and layerSpans.
			for (int i = first; i <= last; i++)
			{
				MBE layer = layers.R(i).Q;
				int position = 0;
				for (QEE cell = layer.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					positions[node.U] = position;
					position++;
				}
				groupTree.S(i, positions, GetOrderProvider(), itemData, true);
				groupTree.S(i, true, layerSpans);
				((IRS)groupTree).S(i, layer.LE);
			}
			// RefreshGroups must follow the per-layer calls so every entry sees the finished
			// order.
			RefreshGroups();
		}

		internal virtual void SetOrderProvider(OBE provider)
		{
			orderProvider = provider;
		}

		internal virtual OBE GetOrderProvider()
		{
			return orderProvider;
		}

		internal virtual void PrepareLayer(int index)
		{
			if (!IsActive)
			{
				return;
			}
			groupTree.P(index);
		}

		/// <summary>
		/// positions is both input and output: when usePositions is set its values seed the
		/// ordering, and StorePositions then overwrites them with each node's new index in its
		/// layer. It must be at least graph.XE long; otherwise random values from the random field
		/// are used.
		/// </summary>
		internal virtual void UpdateNodeOrder(MBE[] layers, int[] positions, bool usePositions)
		{
			if (!IsActive)
			{
				return;
			}
			OBE provider = GetOrderProvider();
			float[] values = new float[graph.XE];
			if (usePositions)
			{
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = positions[i];
				}
			}
			else
			{
				for (int i = 0; i < values.Length; i++)
				{
					values[i] = random.R();
				}
			}
			ResetGroupOrder(0, layers.Length);
			int first = groupTree.agw.Z;
			int last = groupTree.F.Z;
			for (int i = first; i <= last; i++)
			{
				MBE layer = layers[i];
				groupTree.S(i, values, provider, itemData, true);
				groupTree.S(i, true, layerSpans);
				((IRS)groupTree).S(i, layer.LE);
				StorePositions(layer, positions);
			}
			RefreshGroups();
		}

		/// <summary>
		/// Sets U to -1 on every entry whose whole index range lies inside the bounds; for bounds
		/// 0..5 an entry spanning 2..4 is reset and one spanning 2..7 is not. Entries without a
		/// range are left alone.
		/// </summary>
		internal virtual void ResetGroupOrder(int firstLayer, int lastLayer)
		{
			if (!IsActive)
			{
				return;
			}
			IES entries = groupTree.aha;
			for (int i = entries.get_Count() - 1; i >= 0; i--)
			{
				IRS entry = (IRS)entries.NS(i);
				if (entry.agw == null || entry.F == null)
				{
					continue;
				}
				if (entry.agw.Z < firstLayer || entry.F.Z > lastLayer)
				{
					continue;
				}
				entry.U = -1;
			}
		}

		/// <summary>
		/// Writes each node's index in layer order into positions[node.U]; nodes missing from the
		/// layer keep their old value.
		/// </summary>
		private void StorePositions(MBE layer, int[] positions)
		{
			if (!IsActive)
			{
				return;
			}
			int position = 0;
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				KSE node = (KSE)cell.K;
				positions[node.U] = position;
				position++;
			}
		}

		/// <summary>
		/// Single-layer form of UpdateNodeOrder; flag is passed to both groupTree calls and
		/// positions receives the new order.
		/// </summary>
		internal virtual void UpdateLayerOrder(MBE layer, int index, float[] values, int[] positions, bool flag)
		{
			if (!IsActive)
			{
				return;
			}
			OBE provider = GetOrderProvider();
			groupTree.S(index, values, provider, itemData, flag);
			groupTree.S(index, flag, layerSpans);
			((IRS)groupTree).S(index, layer.LE);
			StorePositions(layer, positions);
		}

		internal virtual void ResetGroupTree()
		{
			if (!IsActive)
			{
				return;
			}
			groupTree.L();
		}

		/// <summary>
		/// groupTree becomes null, so IsActive and every method using it fail afterwards; this has
		/// to be the last call on the object.
		/// </summary>
		internal virtual void Cleanup()
		{
			groupTree = null;
			if (originalGroupNodeProvider != null)
			{
				graph.LC(GIC.L, originalGroupNodeProvider);
			}
		}

		/// <summary>
		/// Removes every edge touching a D or J node; the loops repeat while node.FE or node.VE is
		/// above zero, each round passing node.IE or node.AE to graph.ME.
		/// </summary>
		internal virtual void RemoveBorderNodeEdges()
		{
			if (!IsActive)
			{
				return;
			}
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				HVE data = itemData.T(node);
				if (data.SE == GRE.D || data.SE == GRE.J)
				{
					while (node.FE > 0)
					{
						graph.ME(node.IE);
					}
					while (node.VE > 0)
					{
						graph.ME(node.AE);
					}
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Walks layers in index order and keeps, per data.Q key, the last D node and the last J
		/// node seen. Each later node with the same key gets factory.PS(previous, node) unless
		/// previous.OE(node) already finds a link, so D nodes of one key on layers 1, 2 and 4 are
		/// chained 1 to 2 and 2 to 4.
		/// </summary>
		internal virtual void ConnectBorderNodes(WVE layers, YVE factory)
		{
			if (!IsActive)
			{
				return;
			}
			VAC beginNodes = new VAC();
			VAC endNodes = new VAC();
			for (int i = 0; i < layers.V(); i++)
			{
				XVE layer = layers.R(i);
				VSE nodes = layer.Q;
				for (QEE cell = nodes.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					HVE data = itemData.T(node);
					if (data.SE == GRE.D)
					{
						object key = data.Q;
						KSE previous = (KSE)beginNodes.M(key);
						if (previous != null && previous.OE(node) == null)
						{
							factory.PS(previous, node);
						}
						beginNodes.D(key, node);
					}
					if (data.SE == GRE.J)
					{
						object key = data.Q;
						KSE previous = (KSE)endNodes.M(key);
						if (previous != null && previous.OE(node) == null)
						{
							factory.PS(previous, node);
						}
						endNodes.D(key, node);
					}
				}
			}
		}

		internal virtual void RebuildGroupOrder(WVE layers, YVE factory)
		{
			if (!IsActive)
			{
				return;
			}
			RefreshGroups();
			groupTree.S(layers, factory);
		}

		/// <summary>
		/// No IsActive check, so calling this after Cleanup fails on the null groupTree. The root
		/// is refreshed first, then every entry in aha.
		/// </summary>
		internal virtual void RefreshGroups()
		{
			groupTree.T();
			HG entries = groupTree.aha.HE();
			while (entries.I)
			{
				IRS entry = (IRS)entries.Z();
				entry.T();
			}
		}

		/// <summary>
		/// Border nodes are first taken out of every layer list and each layer is updated with the
		/// pruned list, then groupTree is updated with itemData, and only after that are the nodes
		/// removed from the graph.
		/// </summary>
		internal virtual void RemoveBorderNodes(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			for (int i = 0; i < layers.V(); i++)
			{
				XVE layer = layers.R(i);
				VSE nodes = layer.Q;
				for (QEE cell = nodes.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					GRE type = itemData.T(node).SE;
					if (type == GRE.D || type == GRE.J)
					{
						nodes.ME(cell);
					}
				}
				layer.D(nodes);
			}
			groupTree.P(itemData);
			REE allNodes = graph.IS();
			while (allNodes.O)
			{
				KSE node = allNodes.RE;
				GRE type = itemData.T(node).SE;
				if (type == GRE.D || type == GRE.J)
				{
					graph.QE(node);
				}
				allNodes.G();
			}
		}

		internal virtual void PrintNodes(VSE nodes)
		{
			REE cells = nodes.OS();
			while (cells.O)
			{
				Console.Out.Write(GetNodeName(cells.RE) + ' ');
				cells.G();
			}
			Console.Out.WriteLine();
		}

		/// <summary>
		/// Falls back to node.ToString() when no name is stored; a null node gives "&lt;null&gt;".
		/// </summary>
		internal virtual string GetNodeName(KSE node)
		{
			OBE names = graph.RE(GIC.S);
			if (node == null)
			{
				return "<null>";
			}
			if (names.Q(node) == null)
			{
				return node.ToString();
			}
			return names.Q(node).ToString();
		}

		internal virtual string Describe(WVE layers, string title)
		{
			// ShowGroupNodes runs first and HideGroupNodes last, so the caller is expected to have
			// group nodes hidden when calling this and gets them hidden again.
			ShowGroupNodes();
			StringBuilder builder = new StringBuilder();
			builder.Append(title + "\n");
			for (int i = 0; i < layers.V(); i++)
			{
				builder.Append(Describe(layers.R(i)));
				builder.Append('\n');
			}
			HideGroupNodes();
			return builder.ToString();
		}

		internal virtual string Describe(MBE[] layers, string title)
		{
			ShowGroupNodes();
			StringBuilder builder = new StringBuilder();
			builder.Append(title + "\n");
			for (int i = 0; i < layers.Length; i++)
			{
				builder.Append(Describe(layers[i]));
				builder.Append('\n');
			}
			HideGroupNodes();
			return builder.ToString();
		}

		internal virtual string Describe(MBE layer)
		{
			StringBuilder builder = new StringBuilder();
			JU cursor = layer.JE();
			while (cursor.O)
			{
				KSE node = (KSE)cursor.SE;
				HVE data = itemData.T(node);
				builder.Append(Describe(node, data) + "  ");
				cursor.G();
			}
			return builder.ToString();
		}

		internal virtual string Describe(XVE layer)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("TYPE=" + (sbyte)layer.M + ": ");
			REE cells = layer.Q.OS();
			while (cells.O)
			{
				KSE node = cells.RE;
				HVE data = itemData.T(node);
				builder.Append(Describe(node, data) + "  ");
				cells.G();
			}
			return builder.ToString();
		}

		/// <summary>
		/// Returns an empty string when the graph has no object under GIC.S. Normal nodes (SE 0)
		/// print their name and their group's name; D and J nodes print BEGIN or END with the name
		/// of their DVE.PFE Q value; any other type keeps the "?(...)" form.
		/// </summary>
		internal virtual string Describe(KSE node, HVE data)
		{
			OBE names = graph.RE(GIC.S);
			if (names == null)
			{
				return string.Empty;
			}
			string text = "?(" + node.ToString() + ")";
			IRS entry = groupTree.S((object)node);
			object groupName = "?";
			if (entry != null && entry.agu != null)
			{
				groupName = names.Q(entry.agu);
			}
			text = text + "[" + groupName + "]";
			if (data.SE == 0)
			{
				text = "N(" + names.Q(node) + ")[" + groupName + "]";
			}
			else if (data.SE == GRE.D)
			{
				DVE.PFE borderData = (DVE.PFE)data;
				text = "BEGIN(" + names.Q(borderData.get_Q()) + ")";
			}
			else if (data.SE == GRE.J)
			{
				DVE.PFE borderData = (DVE.PFE)data;
				text = "END(" + names.Q(borderData.get_Q()) + ")";
			}
			return text;
		}

		internal virtual string GetNodeId(KSE node)
		{
			OBE names = graph.RE(GIC.S);
			return string.Empty + names.Q(node);
		}

		/// <summary>
		/// Null when inactive; when no object is stored under GIC.T, or MAC.S returns null, all
		/// four insets are zero.
		/// </summary>
		internal virtual MY GetGroupInsets(KSE group)
		{
			if (!IsActive)
			{
				return null;
			}
			MY insets = null;
			OBE provider = graph.RE(GIC.T);
			if (provider != null)
			{
				insets = MAC.S(provider.Q(group));
			}
			if (insets == null)
			{
				insets = new MY(0d, 0d, 0d, 0d);
			}
			return insets;
		}

		internal virtual void PlaceGroupLayer(KKS positions, XVE layer, bool first, double distance)
		{
			if (!IsActive)
			{
				return;
			}
			groupTree.S(positions, layer, first, distance);
		}

		/// <summary>
		/// Only D nodes whose group entry is known to positions are used. On the first pass over
		/// the entry's RE layer, PE becomes BN + distance - coordinate, so BN - PE in
		/// CalculateGroupBounds equals coordinate - distance. On the later pass over its KE layer,
		/// LE becomes coordinate + distance - BN, so BN + LE equals coordinate + distance.
		/// </summary>
		internal virtual void UpdateGroupBorders(KKS positions, XVE layer, bool first, double distance)
		{
			if (!IsActive)
			{
				return;
			}
			QU targets = positions.Z();
			for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
			{
				KSE node = (KSE)cell.K;
				HVE data = itemData.T(node);
				if (data.SE != GRE.D)
				{
					continue;
				}
				IRS entry = GetGroupEntry(data.O);
				if (!positions.K((object)entry))
				{
					continue;
				}
				double coordinate = positions.R((object)entry);
				MY insets = GetGroupInsets(entry.agu);
				CJE labelInsets = CJE.Z(graph, entry.agu);
				if (first && entry.RE == layer)
				{
					entry.PE = graph.BN(node) + distance - coordinate;
					entry.AE = coordinate;
					if (targets != null)
					{
						KKS.RKS range = positions.F((object)entry);
						targets.F(range.K, range.F, coordinate + insets.S);
					}
				}
				else if (!first && entry.KE == layer)
				{
					entry.IE = coordinate + distance;
					entry.LE = coordinate + distance - graph.BN(node);
					if (targets != null)
					{
						KKS.RKS range = positions.F((object)entry);
						targets.F(range.K, range.F, coordinate + labelInsets.R);
					}
				}
			}
		}

		public virtual double GroupDistance
		{
			get
			{
				return groupDistance;
			}
			set
			{
				groupDistance = value;
			}
		}

		internal virtual void PrepareGroupLayers(WVE layers)
		{
			if (IsActive)
			{
				groupTree.T(layers, itemData);
			}
		}

		internal virtual void ApplyGroupLayers(WVE layers)
		{
			if (IsActive)
			{
				groupTree.S(layers, itemData);
			}
		}

		/// <summary>
		/// After the two updates a border node stays marked only if its layer value M lies outside
		/// its group's index range agw.Z .. F.Z; for a group on 3..6, a border node at 7 stays
		/// marked and one at 5 is cleared.
		/// </summary>
		internal virtual void MarkBorderNodes(WVE layers, IEE marks)
		{
			if (!IsActive)
			{
				return;
			}
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				HVE data = itemData.T(node);
				if (data.SE == GRE.D || data.SE == GRE.J)
				{
					marks.U(node, true);
				}
				nodes.G();
			}
			UpdateGroupLayers(layers, marks);
			UpdateGroupStructure(layers);
			REE allNodes = graph.IS();
			while (allNodes.O)
			{
				KSE node = allNodes.RE;
				HVE data = itemData.T(node);
				if (data.SE == GRE.D || data.SE == GRE.J)
				{
					IRS entry = GetGroupEntry(data.O);
					if (entry.agw != null && entry.F != null && entry.agw.Z <= data.M && entry.F.Z >= data.M)
					{
						marks.U(node, false);
					}
				}
				allNodes.G();
			}
		}

		public virtual void UpdateLayering(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			groupTree.S(layers);
		}

		/// <summary>
		/// Each node of type F or V gets its group cleared and is reattached to the root entry,
		/// then layers and structure are recomputed, in that order, from the flattened tree.
		/// </summary>
		public virtual void ResetGroupAssignments(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				HVE data = itemData.T(node);
				if (data.SE == GRE.F || data.SE == GRE.V)
				{
					DVE.OKE groupData = (DVE.OKE)data;
					groupData.L(null);
					groupTree.S(node, (IRS)groupTree);
				}
				nodes.G();
			}
			UpdateGroupLayers(layers);
			UpdateGroupStructure(layers);
		}

		/// <summary>
		/// A node is a group node exactly when groupTree.agz has an entry for it; always false when
		/// inactive.
		/// </summary>
		public virtual bool IsGroupNode(KSE node)
		{
			if (!IsActive)
			{
				return false;
			}
			return !(groupTree.agz.Q(node) == null);
		}

		/// <summary>
		/// Gives every edge end at a group node its own border node created with factory.LS on a
		/// chosen layer of the group. Ends whose edge data carries a U or W value share one border
		/// node per group and value through GroupEdgeKey. Group nodes are shown during the pass and
		/// hidden again before the spacing step.
		/// </summary>
		internal virtual void RedirectGroupEdges(WVE layers, YVE factory)
		{
			if (!IsActive)
			{
				return;
			}
			ShowGroupNodes();
			VAC replacements = new VAC();
			VSE borderNodes = new VSE();
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				UVE edgeData = itemData.L(edge);
				KSE source = edge.O;
				KSE target = edge.G;
				if (IsGroupNode(source))
				{
					KSE newSource = null;
					object sourceKey = null;
					if (edgeData.U != null)
					{
						sourceKey = new GroupEdgeKey(this, source, edgeData.U);
						newSource = (KSE)replacements.M(sourceKey);
					}
					if (newSource == null)
					{
						KSE group = source;
						KSE opposite = target;
						IRS groupEntry = GetGroupEntry(group);
						XVE firstLayer = groupEntry.agw;
						XVE lastLayer = groupEntry.F;
						HVE oppositeData = itemData.T(opposite);
						if (oppositeData == null)
						{
							throw new InvalidOperationException("nodeData == null for node " + opposite);
						}
						// A constraint that has W set is ignored; a used one is handed to
						// factory.MS for the source side before the layer is chosen.
						RHE constraint = edgeData.J != null && !edgeData.J.W ? edgeData.J : null;
						if (constraint != null)
						{
							factory.MS(edge, true, RHE.PE(constraint.J));
						}
						XVE layer;
						// Layer choice order: constraint H gives the first layer and U the last;
						// then nesting, self-loop and index-range tests against an opposite group;
						// then tests against the opposite node's layer.
						if (constraint != null && constraint.H)
						{
							layer = firstLayer;
						}
						else if (constraint != null && constraint.U)
						{
							layer = lastLayer;
						}
						else if (IsGroupNode(opposite))
						{
							IRS oppositeEntry = GetGroupEntry(opposite);
							// Either group nested in the other sends the source end to the group's
							// last layer and, without a constraint, marks the source side with
							// value 2.
							if (IsDescendant(opposite, group) || IsDescendant(group, oppositeEntry.agu))
							{
								layer = lastLayer;
								if (constraint == null)
								{
									factory.MS(edge, true, RHE.PE((DME)2));
								}
							}
							else if (group == oppositeEntry.agu)
							{
								RHE oppositeConstraint = edgeData.O != null && !edgeData.O.W ? edgeData.O : null;
								// For an edge from a group to itself the source end is on the
								// first layer unless both ends have constraints, the target one
								// with U set and the source one with O or G.
								if (constraint != null && oppositeConstraint != null && oppositeConstraint.U && (constraint.O || constraint.G))
								{
									layer = lastLayer;
								}
								else
								{
									layer = firstLayer;
								}
								if (constraint == null)
								{
									factory.MS(edge, true, RHE.PE((DME)2));
								}
							}
							else if (firstLayer.Z > oppositeEntry.F.Z)
							{
								layer = firstLayer;
							}
							else if (lastLayer.Z < oppositeEntry.agw.Z)
							{
								layer = lastLayer;
							}
							else
							{
								// Overlapping ranges meet in the middle: a group on 2..6 and an
								// opposite group on 4..9 give low 4, high 6 and layer 5.
								int low = Math.Max(firstLayer.Z, oppositeEntry.agw.Z);
								int high = Math.Min(lastLayer.Z, oppositeEntry.F.Z);
								if (high < low)
								{
									throw new InvalidOperationException("huh?");
								}
								layer = layers.R((low + high) / 2);
							}
						}
						else if (firstLayer.Z > oppositeData.M)
						{
							layer = firstLayer;
						}
						else if (lastLayer.Z < oppositeData.M)
						{
							layer = lastLayer;
						}
						else if (constraint != null || !IsDescendant(opposite, group))
						{
							layer = layers.R(oppositeData.M);
						}
						else
						{
							// An unconstrained edge to a descendant leaves from the last layer,
							// marks the source side with 2 and, when the target side has no usable
							// constraint, the target side with 1.
							layer = lastLayer;
							factory.MS(edge, true, RHE.PE((DME)2));
							RHE oppositeConstraint = edgeData.O != null && !edgeData.O.W ? edgeData.O : null;
							if (oppositeConstraint == null)
							{
								factory.MS(edge, false, RHE.PE((DME)1));
							}
						}
						newSource = factory.LS(group, groupEntry, layer, edge);
						if (sourceKey != null)
						{
							replacements.D(sourceKey, newSource);
						}
						borderNodes.M((object)newSource);
						groupTree.S((object)newSource, groupEntry);
					}
					// The edge keeps its original source point: it is read before the edge moves,
					// the new border node is placed there with LN, and the edge's own source point
					// is then set to RY.L.
					RY point = graph.YN(edge);
					graph.HE(edge, newSource, edge.G);
					graph.LN(newSource, point);
					graph.HN(edge, RY.L);
				}
				// For an edge between two groups this branch runs after the source branch has
				// moved the edge, but opposite is still the original source group because source
				// was read before.
				if (IsGroupNode(target))
				{
					KSE newTarget = null;
					object targetKey = null;
					if (edgeData.W != null)
					{
						targetKey = new GroupEdgeKey(this, target, edgeData.W);
						newTarget = (KSE)replacements.M(targetKey);
					}
					if (newTarget == null)
					{
						KSE group = target;
						KSE opposite = source;
						IRS groupEntry = GetGroupEntry(group);
						XVE firstLayer = groupEntry.agw;
						XVE lastLayer = groupEntry.F;
						HVE oppositeData = itemData.T(opposite);
						if (oppositeData == null)
						{
							throw new InvalidOperationException("nodeData == null for node " + opposite);
						}
						RHE constraint = edgeData.O != null && !edgeData.O.W ? edgeData.O : null;
						if (constraint != null)
						{
							factory.MS(edge, false, RHE.PE(constraint.J));
						}
						XVE layer;
						if (constraint != null && constraint.H)
						{
							layer = firstLayer;
						}
						else if (constraint != null && constraint.U)
						{
							layer = lastLayer;
						}
						else if (IsGroupNode(opposite))
						{
							IRS oppositeEntry = GetGroupEntry(opposite);
							if (IsDescendant(opposite, group) || IsDescendant(group, oppositeEntry.agu))
							{
								// Mirror of the source case: nested groups put the target end on
								// the first layer and, without a constraint, mark the target side
								// with 1.
								layer = firstLayer;
								if (constraint == null)
								{
									factory.MS(edge, false, RHE.PE((DME)1));
								}
							}
							else if (group == oppositeEntry.agu)
							{
								RHE oppositeConstraint = edgeData.J != null && !edgeData.J.W ? edgeData.J : null;
								if (oppositeConstraint != null && constraint != null && oppositeConstraint.U && (constraint.O || constraint.G))
								{
									layer = lastLayer;
								}
								else
								{
									layer = firstLayer;
								}
								if (constraint == null)
								{
									factory.MS(edge, false, RHE.PE((DME)1));
								}
							}
							else if (firstLayer.Z > oppositeEntry.F.Z)
							{
								layer = firstLayer;
							}
							else if (lastLayer.Z < oppositeEntry.agw.Z)
							{
								layer = lastLayer;
							}
							else
							{
								int low = Math.Max(firstLayer.Z, oppositeEntry.agw.Z);
								int high = Math.Min(lastLayer.Z, oppositeEntry.F.Z);
								if (high < low)
								{
									throw new InvalidOperationException("huh?");
								}
								layer = layers.R((low + high) / 2);
							}
						}
						else if (firstLayer.Z > oppositeData.M)
						{
							layer = firstLayer;
						}
						else if (lastLayer.Z < oppositeData.M)
						{
							layer = lastLayer;
						}
						else if (constraint != null || !IsDescendant(opposite, group))
						{
							layer = layers.R(oppositeData.M);
						}
						else
						{
							layer = firstLayer;
							RHE oppositeConstraint = edgeData.J != null && !edgeData.J.W ? edgeData.J : null;
							if (oppositeConstraint == null)
							{
								factory.MS(edge, true, RHE.PE((DME)2));
							}
							factory.MS(edge, false, RHE.PE((DME)1));
						}
						newTarget = factory.LS(group, groupEntry, layer, edge);
						if (targetKey != null)
						{
							replacements.D(targetKey, newTarget);
						}
						borderNodes.M((object)newTarget);
						groupTree.S((object)newTarget, groupEntry);
					}
					RY point = graph.ON(edge);
					graph.HE(edge, edge.O, newTarget);
					graph.LN(newTarget, point);
					graph.UN(edge, RY.L);
				}
				edges.G();
			}
			HideGroupNodes();
			// Without a spacing object the new border nodes keep their current distances;
			// otherwise both distances of each one are set to half of spacing.S.
			LY spacing = GetSpacing();
			if (spacing == null)
			{
				return;
			}
			double halfWidth = spacing.S * 0.5;
			IEE beginDistances = (IEE)graph.RE(ZLS.S);
			IEE endDistances = (IEE)graph.RE(ZLS.P);
			REE cells = borderNodes.OS();
			while (cells.O)
			{
				KSE node = cells.RE;
				beginDistances.O(node, halfWidth);
				endDistances.O(node, halfWidth);
				cells.G();
			}
		}

		/// <summary>
		/// Null when the graph has no object under DVE.Z; otherwise that object's value for the
		/// graph, cast to LY.
		/// </summary>
		private LY GetSpacing()
		{
			OBE provider = graph.RE(DVE.Z);
			if (provider == null)
			{
				return null;
			}
			return (LY)provider.Q(graph);
		}

		private bool IsConstrainedToBegin(KSE node, ABE edge, GVE data)
		{
			return HasConstraint(node, edge, data, (sbyte)8);
		}

		private bool IsConstrainedToEnd(KSE node, ABE edge, GVE data)
		{
			return HasConstraint(node, edge, data, (sbyte)4);
		}

		/// <summary>
		/// Reads the source-side constraint J when node is the edge's source, otherwise the
		/// target-side O, and compares its J value with type; for a self-loop the source side is
		/// used.
		/// </summary>
		private bool HasConstraint(KSE node, ABE edge, GVE data, sbyte type)
		{
			bool isSource = node == edge.O;
			UVE edgeData = data.L(edge);
			RHE constraint = isSource ? edgeData.J : edgeData.O;
			if (constraint == null)
			{
				return false;
			}
			return (sbyte)constraint.J == type;
		}

		/// <summary>
		/// Uses the layer's W element when it is a D node; otherwise scans for a D node of this
		/// group.
		/// </summary>
		private KSE GetBeginNode(KSE group, MBE layer, GVE data)
		{
			KSE first = (KSE)layer.W;
			if (data.T(first).SE == GRE.D)
			{
				return first;
			}
			return FindBorderNode(group, layer, data, GRE.D);
		}

		/// <summary>
		/// Uses the layer's CE element when it is a J node; otherwise scans for a J node of this
		/// group.
		/// </summary>
		private KSE GetEndNode(KSE group, MBE layer, GVE data)
		{
			KSE last = (KSE)layer.CE;
			if (data.T(last).SE == GRE.J)
			{
				return last;
			}
			return FindBorderNode(group, layer, data, GRE.J);
		}

		/// <summary>
		/// Non-node cells are skipped because group layers can also hold entries. Returns the first
		/// node of the requested type whose item data O is this group, or null when none matches.
		/// </summary>
		private KSE FindBorderNode(KSE group, MBE layer, GVE data, GRE type)
		{
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				if (!(cell.K is KSE))
				{
					continue;
				}
				KSE node = (KSE)cell.K;
				HVE nodeData = data.T(node);
				if (nodeData.O != group)
				{
					continue;
				}
				if (nodeData.SE == type)
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// Replays the changes in recording order without clearing them. A hidden edge made into a
		/// loop on one border node has two changes: the first Undo sees the border node at the
		/// source end and restores the source, and the second then finds it only at the target end
		/// and restores the target.
		/// </summary>
		internal virtual void RestoreEdgeEndpoints()
		{
			if (!IsActive)
			{
				return;
			}
			JU changes = endpointChanges.JE();
			while (changes.O)
			{
				EndpointChange change = (EndpointChange)changes.SE;
				change.Undo();
				changes.G();
			}
		}

		/// <summary>
		/// Hides edges whose two ends are U nodes with the same O value and share one constraint
		/// object, not W-checked, that has O or G set; such edges are removed from the layout graph
		/// and kept in hiddenEdges.
		/// </summary>
		internal virtual void HideInnerEdges(FZE layoutGraph, GVE data)
		{
			hiddenEdges.Clear();
			YBE edges = layoutGraph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				UVE edgeData = data.L(edge);
				HVE sourceData = data.T(edge.O);
				HVE targetData = data.T(edge.G);
				RHE constraint = edgeData.J;
				if (sourceData.SE == GRE.U && targetData.SE == sourceData.SE && sourceData.O == targetData.O
					&& constraint != null && constraint == edgeData.O && (constraint.O || constraint.G))
				{
					hiddenEdges.M((object)edge);
					layoutGraph.YE(edge);
				}
				edges.G();
			}
		}

		/// <summary>
		/// Space a rerouted edge needs: half the spacing width, plus style D (5 without a style),
		/// plus the larger of the widest label R.HE and the longer of style Z and Q (15 without a
		/// style). Without a style, labels or spacing this is 0 + 5 + 15 = 20.
		/// </summary>
		private double GetEdgeDistance(ABE edge)
		{
			JRE style = itemData.L(edge).Z;
			double minLength = style != null ? Math.Max(style.Z, style.Q) : 15d;
			double labelSize = 0d;
			UQE[] labels = graph.MC(edge);
			if (labels != null)
			{
				for (int i = 0; i < labels.Length; i++)
				{
					labelSize = Math.Max(labelSize, labels[i].R.HE);
				}
			}
			double distance = style != null ? style.D : 5d;
			LY spacing = GetSpacing();
			double halfWidth = spacing != null ? spacing.S * 0.5 : 0d;
			return halfWidth + distance + Math.Max(labelSize, minLength);
		}

		/// <summary>
		/// Takes style Z when node is the source and EE is false or the target and EE is true,
		/// otherwise style Q; without a style the length is 0, giving half the spacing width plus
		/// 5.
		/// </summary>
		private double GetEdgeDistance(ABE edge, KSE node)
		{
			double length = 0d;
			JRE style = itemData.L(edge).Z;
			if (style != null)
			{
				bool flag = itemData.L(edge).EE;
				if (edge.O == node && !flag)
				{
					length = style.Z;
				}
				else if (edge.G == node && flag)
				{
					length = style.Z;
				}
				else
				{
					length = style.Q;
				}
			}
			double distance = style != null ? style.D : 5d;
			LY spacing = GetSpacing();
			double halfWidth = spacing != null ? spacing.S * 0.5 : 0d;
			return halfWidth + distance + length;
		}

		/// <summary>
		/// First pass: each hidden edge is put back, turned into a loop on the border node of its
		/// source's group layer, routed by edgeRouter, and its ends are removed when they have no
		/// remaining connections. Second pass: edges of U nodes constrained to begin or end, both
		/// in the node's edge list and in its G list, are moved to the matching border node. Border
		/// node distances only ever grow, through Math.Max.
		/// </summary>
		internal virtual void AttachEdgesToBorderNodes(WVE layers, LFS edgeRouter)
		{
			if (!IsActive)
			{
				return;
			}
			endpointChanges.Clear();
			IEE beginDistances = (IEE)graph.RE(ZLS.S);
			IEE endDistances = (IEE)graph.RE(ZLS.P);
			YBE hidden = hiddenEdges.DS();
			while (hidden.O)
			{
				ABE edge = hidden.PE;
				graph.OE(edge);
				KSE source = edge.O;
				HVE sourceData = itemData.T(source);
				KSE target = edge.G;
				HVE targetData = itemData.T(target);
				bool toBegin = IsConstrainedToBegin(source, edge, itemData);
				KSE group = sourceData.Q;
				IRS groupEntry = GetGroupEntry(group);
				MBE groupLayer = groupEntry.S(sourceData.M);
				// With a begin constraint the D node of that group layer is used, otherwise the J
				// node.
				KSE borderNode = toBegin ? GetBeginNode(group, groupLayer, itemData) : GetEndNode(group, groupLayer, itemData);
				endpointChanges.M((object)new EndpointChange(this, edge, source, borderNode));
				endpointChanges.M((object)new EndpointChange(this, edge, target, borderNode));
				graph.HE(edge, borderNode, borderNode);
				XVE sourceLayer = layers.R(sourceData.M);
				// The end node is dropped from the graph, its layer and its group layer only when
				// source.KE and sourceData.W() are both zero.
				if (source.KE == 0 && sourceData.W() == 0)
				{
					graph.YE(source);
					sourceLayer.Q.Remove(source);
					IRS sourceEntry = GetGroupEntry(sourceData.O);
					GRS sourceGroupLayer = sourceEntry.S(sourceData.M);
					sourceGroupLayer.Remove(source);
				}
				sourceLayer.D(sourceLayer.Q);
				XVE targetLayer = layers.R(targetData.M);
				if (target.KE == 0 && targetData.W() == 0)
				{
					graph.YE(target);
					targetLayer.Q.Remove(target);
					IRS targetEntry = GetGroupEntry(targetData.O);
					GRS targetGroupLayer = targetEntry.S(targetData.M);
					targetGroupLayer.Remove(target);
				}
				targetLayer.D(targetLayer.Q);
				if (toBegin)
				{
					double current = beginDistances.D(borderNode);
					beginDistances.O(borderNode, Math.Max(current, GetEdgeDistance(edge)));
				}
				else
				{
					double current = endDistances.D(borderNode);
					endDistances.O(borderNode, Math.Max(current, GetEdgeDistance(edge)));
				}
				edgeRouter.P(graph, edge);
				hidden.G();
			}
			for (int i = 0; i < layers.V(); i++)
			{
				XVE layer = layers.R(i);
				bool changed = false;
				for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					HVE data = itemData.T(node);
					if (data.SE != GRE.U)
					{
						continue;
					}
					DVE.OKE nodeData = (DVE.OKE)data;
					// Iterates over a copy of the node's edges because graph.HE reconnects edges
					// while the loop runs.
					YBE nodeEdges = new UBE(node.ME()).DS();
					while (nodeEdges.O)
					{
						ABE edge = nodeEdges.PE;
						bool toBegin = IsConstrainedToBegin(node, edge, itemData);
						bool toEnd = IsConstrainedToEnd(node, edge, itemData);
						if (toBegin || toEnd)
						{
							KSE group = nodeData.Q;
							IRS groupEntry = GetGroupEntry(group);
							MBE groupLayer = groupEntry.S(nodeData.M);
							KSE borderNode = toBegin ? GetBeginNode(group, groupLayer, itemData) : GetEndNode(group, groupLayer, itemData);
							endpointChanges.M((object)new EndpointChange(this, edge, node, borderNode));
							if (edge.O != node)
							{
								graph.HE(edge, edge.O, borderNode);
							}
							else
							{
								graph.HE(edge, borderNode, edge.G);
							}
							if (toBegin)
							{
								double current = beginDistances.D(borderNode);
								beginDistances.O(borderNode, Math.Max(current, GetEdgeDistance(edge, node)));
							}
							else
							{
								double current = endDistances.D(borderNode);
								endDistances.O(borderNode, Math.Max(current, GetEdgeDistance(edge, node)));
							}
							if (node.KE == 0 && data.W() == 0)
							{
								graph.YE(node);
								layer.Q.ME(cell);
								changed = true;
								IRS ownerEntry = GetGroupEntry(nodeData.O);
								GRS ownerLayer = ownerEntry.S(nodeData.M);
								ownerLayer.Remove(node);
							}
						}
						nodeEdges.G();
					}
					// Edges kept in the node's G list are also handed over in item data: the
					// border node's data takes the edge through K and the cell is removed from the
					// node's list through R.
					for (QEE edgeCell = data.G; edgeCell != null; edgeCell = edgeCell.T())
					{
						ABE edge = (ABE)edgeCell.K;
						bool toBegin = IsConstrainedToBegin(node, edge, itemData);
						bool toEnd = IsConstrainedToEnd(node, edge, itemData);
						if (toBegin || toEnd)
						{
							KSE group = nodeData.Q;
							IRS groupEntry = GetGroupEntry(group);
							MBE groupLayer = groupEntry.S(nodeData.M);
							KSE borderNode = toBegin ? GetBeginNode(group, groupLayer, itemData) : GetEndNode(group, groupLayer, itemData);
							DVE.OKE borderData = (DVE.OKE)itemData.T(borderNode);
							borderData.K(edge);
							nodeData.R(edgeCell);
							endpointChanges.M((object)new EndpointChange(this, edge, node, borderNode));
							if (edge.O != node)
							{
								graph.HE(edge, edge.O, borderNode);
							}
							else
							{
								graph.HE(edge, borderNode, edge.G);
							}
							if (toBegin)
							{
								double current = beginDistances.D(borderNode);
								beginDistances.O(borderNode, Math.Max(current, GetEdgeDistance(edge, node)));
							}
							else
							{
								double current = endDistances.D(borderNode);
								endDistances.O(borderNode, Math.Max(current, GetEdgeDistance(edge, node)));
							}
							if (node.KE == 0 && data.W() == 0)
							{
								graph.YE(node);
								layer.Q.ME(cell);
								changed = true;
								IRS ownerEntry = GetGroupEntry(nodeData.O);
								GRS ownerLayer = ownerEntry.S(nodeData.M);
								ownerLayer.Remove(node);
							}
						}
					}
				}
				// Layers are updated with D only when a node was removed from them.
				if (changed)
				{
					layer.D(layer.Q);
				}
			}
		}

		/// <summary>
		/// Each recorded original source or target is added back to the graph if it is missing,
		/// placed at the current end node's WC location, and reconnected, while the edge's own end
		/// point is kept through YN and GN or ON and WN.
		/// </summary>
		internal virtual void RestoreOriginalEndpoints(FZE layoutGraph)
		{
			if (!IsActive)
			{
				return;
			}
			YBE edges = layoutGraph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				KSE source = (KSE)originalSources.Q(edge);
				if (source != null)
				{
					if (!layoutGraph.PS(source))
					{
						layoutGraph.OE(source);
					}
					RY point = layoutGraph.YN(edge);
					layoutGraph.LN(source, layoutGraph.WC(edge.O));
					layoutGraph.HE(edge, source, edge.G);
					layoutGraph.GN(edge, point);
				}
				KSE target = (KSE)originalTargets.Q(edge);
				if (target != null)
				{
					if (!layoutGraph.PS(target))
					{
						layoutGraph.OE(target);
					}
					RY point = layoutGraph.ON(edge);
					layoutGraph.LN(target, layoutGraph.WC(edge.G));
					layoutGraph.HE(edge, edge.O, target);
					layoutGraph.WN(edge, point);
				}
				edges.G();
			}
		}

		internal virtual void ReassignBorderEdges(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			for (int i = 0; i < layers.V(); i++)
			{
				XVE layer = layers.R(i);
				MBE groupLayer = null;
				bool changed = false;
				for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					HVE data = itemData.T(node);
					if (data.SE != GRE.U)
					{
						continue;
					}
					QEE edgeCell = data.G;
					if (edgeCell == null)
					{
						continue;
					}
					DVE.BFE nodeData = (DVE.BFE)data;
					IRS groupEntry = GetGroupEntry(nodeData.get_O());
					ABE edge = (ABE)edgeCell.K;
					UVE edgeData = itemData.L(edge);
					RHE constraint = edge.O == node ? edgeData.J : edgeData.O;
					DVE.OKE oppositeData = (DVE.OKE)itemData.T(edge.W(node));
					if (oppositeData.O == groupEntry.agu)
					{
						continue;
					}
					if (oppositeData.SE == GRE.I || oppositeData.SE == GRE.Z)
					{
						continue;
					}
					if (constraint != null && (constraint.H || constraint.U))
					{
						continue;
					}
					if (edgeData.BE != URE.R)
					{
						if (groupEntry.agw.Z == nodeData.get_M() && edgeData.SE)
						{
							continue;
						}
						if (groupEntry.F.Z == nodeData.get_M() && !edgeData.SE)
						{
							continue;
						}
					}
					groupLayer = groupEntry.S(nodeData.get_M());
					KSE beginNode = (KSE)groupLayer.W;
					KSE endNode = (KSE)groupLayer.CE;
					DVE.OKE beginData = (DVE.OKE)itemData.T(beginNode);
					DVE.OKE endData = (DVE.OKE)itemData.T(endNode);
					for (; edgeCell != null; edgeCell = edgeCell.T())
					{
						edge = (ABE)edgeCell.K;
						KSE opposite = edge.W(node);
						DVE.OKE otherData = (DVE.OKE)itemData.T(opposite);
						KSE borderNode;
						DVE.OKE borderData;
						// Side choice by J values: with begin J 0 and end J 10, an opposite at -1
						// goes to begin and one at 12 to end; one at 6 goes to begin when the
						// node's J is 4 (4 <= 6) and to end when it is 8.
						if (otherData.J < beginData.J)
						{
							borderNode = beginNode;
							borderData = beginData;
						}
						else if (otherData.J > endData.J)
						{
							borderNode = endNode;
							borderData = endData;
						}
						else if (nodeData.get_J() <= otherData.J)
						{
							borderNode = beginNode;
							borderData = beginData;
						}
						else
						{
							borderNode = endNode;
							borderData = endData;
						}
						borderData.K(edge);
						nodeData.R(edgeCell);
						if (edge.O != node)
						{
							graph.HE(edge, edge.O, borderNode);
							originalTargets.H(edge, node);
						}
						else
						{
							graph.HE(edge, borderNode, edge.G);
							originalSources.H(edge, node);
						}
					}
					// The node is removed from the graph, its layer and its group layer when
					// node.KE and nodeData.W() are both zero.
					if (node.KE == 0 && nodeData.W() == 0)
					{
						graph.YE(node);
						layer.Q.ME(cell);
						groupLayer.Remove(node);
						changed = true;
					}
				}
				// The sweep below covers only groupLayer, the group layer last set while scanning
				// this layer, and drops node cells whose H is null.
				if (changed)
				{
					layer.D(layer.Q);
					for (QEE cell = groupLayer.LE; cell != null; cell = cell.T())
					{
						if (!(cell.K is KSE))
						{
							continue;
						}
						KSE node = (KSE)cell.K;
						if (node.H == null)
						{
							groupLayer.ME(cell);
						}
					}
				}
			}
			// groupTree orders are recomputed and written back to every layer after the moves.
			ApplyGroupOrder(layers);
		}

		internal virtual void ApplyGroupOrder(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			groupTree.L(layers, itemData);
			for (int i = 0; i < layers.V(); i++)
			{
				MBE nodes = layers.R(i).Q;
				((IRS)groupTree).S(i, nodes.LE);
				layers.R(i).D(nodes);
			}
		}

		/// <summary>
		/// U nodes hand every incoming and outgoing edge back to their group node and are removed
		/// from the graph; D and J nodes hand over their edges except those of type URE.F and stay
		/// in the graph. Each path is clipped against the group's NE box at the end that now
		/// touches the group node.
		/// </summary>
		internal virtual void RestoreGroupEdges()
		{
			if (!IsActive)
			{
				return;
			}
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				HVE data = itemData.T(node);
				if (data.SE == GRE.U)
				{
					// Copies of the edge lists are iterated because graph.HE changes the node's
					// edges during the loop.
					YBE inEdges = new UBE(node.DE()).DS();
					while (inEdges.O)
					{
						ABE edge = inEdges.PE;
						itemData.L(edge);
						IRS groupEntry = GetGroupEntry(data.O);
						KSE group = groupEntry.agu;
						JY bounds = groupEntry.NE;
						MBE path = graph.IN(edge);
						ClipPath(path, false, true, new AY(bounds.O, bounds.G, bounds.W, bounds.BE));
						graph.HE(edge, edge.O, group);
						graph.ZN(edge, path);
						inEdges.G();
					}
					YBE outEdges = new UBE(node.JE()).DS();
					while (outEdges.O)
					{
						ABE edge = outEdges.PE;
						itemData.L(edge);
						IRS groupEntry = GetGroupEntry(data.O);
						KSE group = groupEntry.agu;
						MBE path = graph.IN(edge);
						JY bounds = groupEntry.NE;
						graph.HE(edge, group, edge.G);
						ClipPath(path, true, false, new AY(bounds.O, bounds.G, bounds.W, bounds.BE));
						graph.ZN(edge, path);
						outEdges.G();
					}
					graph.QE(node);
				}
				else if (data.SE == GRE.D || data.SE == GRE.J)
				{
					YBE edges = new UBE(node.ME()).DS();
					while (edges.O)
					{
						ABE edge = edges.PE;
						KSE opposite = edge.W(node);
						itemData.T(opposite);
						UVE edgeData = itemData.L(edge);
						if (edgeData.BE != URE.F)
						{
							IRS groupEntry = GetGroupEntry(data.O);
							KSE group = groupEntry.agu;
							if (edge.G == node)
							{
								MBE path = graph.IN(edge);
								JY bounds = groupEntry.NE;
								ClipPath(path, false, true, new AY(bounds.O, bounds.G, bounds.W, bounds.BE));
								graph.HE(edge, edge.O, group);
								graph.ZN(edge, path);
							}
							else if (edge.O == node)
							{
								MBE path = graph.IN(edge);
								JY bounds = groupEntry.NE;
								graph.HE(edge, group, edge.G);
								ClipPath(path, true, false, new AY(bounds.O, bounds.G, bounds.W, bounds.BE));
								graph.ZN(edge, path);
							}
						}
						edges.G();
					}
				}
				nodes.G();
			}
		}

		/// <summary>
		/// After the per-layer groupTree update, each border node's height becomes the larger of
		/// its edge count times spacing.P and its current CN, keeping SN as width; edges with BE
		/// value 6 are not counted. Example: 3 counted edges, spacing.P 10 and CN 20 give 30.
		/// Without spacing only the first step runs.
		/// </summary>
		internal virtual void UpdateBorderNodeSizes(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			for (int i = 0; i < layers.V(); i++)
			{
				((IRS)groupTree).S(layers.R(i), graph);
			}
			LY spacing = GetSpacing();
			if (spacing == null)
			{
				return;
			}
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				GRE type = itemData.T(node).SE;
				if (type == GRE.D || type == GRE.J)
				{
					int count = 0;
					YBE edges = node.ME();
					while (edges.O)
					{
						ABE edge = edges.PE;
						if ((sbyte)itemData.L(edge).BE != 6)
						{
							count++;
						}
						edges.G();
					}
					double height = Math.Max(count * spacing.P, graph.CN(node));
					graph.TN(node, new LY(graph.SN(node), height));
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Every node advances the counter, but only DVE.OKE data receives it through P, so stored
		/// values are indexes among all nodes of the layer.
		/// </summary>
		internal virtual void AssignBorderNodePositions(WVE layers)
		{
			if (!IsActive)
			{
				return;
			}
			for (int i = 0; i < layers.V(); i++)
			{
				XVE layer = layers.R(i);
				int position = 0;
				for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					HVE data = itemData.T(node);
					if (data is DVE.OKE)
					{
						((DVE.OKE)data).P(position);
					}
					position++;
				}
			}
		}

		/// <summary>
		/// Paths with fewer than two points are left as they are. At each requested end, points
		/// accepted by bounds.TE are removed until one is rejected; the last removed and the first
		/// rejected points give a boundary point, which is added at that end. If no point was
		/// removed, or none was rejected, nothing is added. A result shorter than two points is
		/// replaced by the copy made before clipping.
		/// </summary>
		internal virtual void ClipPath(MBE path, bool atStart, bool atEnd, AY bounds)
		{
			if (path.Count < 2)
			{
				return;
			}
			MBE original = new MBE(path.JE());
			if (atStart)
			{
				RY inside = null;
				RY outside = null;
				while (!path.G)
				{
					if (!bounds.TE((RY)path.W))
					{
						outside = (RY)path.W;
						break;
					}
					inside = (RY)path.BE();
				}
				if (inside != null)
				{
					RY point = GetBoundaryPoint(inside, outside, bounds);
					if (point != null)
					{
						path.V(point);
					}
				}
			}
			if (atEnd)
			{
				RY inside = null;
				RY outside = null;
				while (!path.G)
				{
					if (!bounds.TE((RY)path.CE))
					{
						outside = (RY)path.CE;
						break;
					}
					inside = (RY)path.NE();
				}
				if (inside != null)
				{
					RY point = GetBoundaryPoint(inside, outside, bounds);
					if (point != null)
					{
						path.I(point);
					}
				}
			}
			if (path.Count < 2)
			{
				path.Clear();
				path.BS(original);
			}
		}

		/// <summary>
		/// True when the two coordinate differences are equal within Epsilon: (0,0) and (5,5.0005)
		/// count as diagonal, (0,0) and (5,6) do not.
		/// </summary>
		private static bool IsDiagonal(RY first, RY second)
		{
			double dx = Math.Abs(first.S - second.S);
			double dy = Math.Abs(first.P - second.P);
			return Math.Abs(dx - dy) < Epsilon;
		}

		/// <summary>
		/// Null if either point is null. Diagonal segments use TY.SC on the bounds and the segment;
		/// other segments start from the inside point and move each coordinate the outside point
		/// exceeds onto the matching edge. Example: bounds KS 0, width HE 100, FS 0, height UE 50
		/// and an outside point at (120, 20) give x = 100 with y taken from the inside point.
		/// </summary>
		private RY GetBoundaryPoint(RY inside, RY outside, AY bounds)
		{
			if (inside == null || outside == null)
			{
				return null;
			}
			if (IsDiagonal(inside, outside))
			{
				return TY.SC(new TY(bounds), new CY(inside, outside), Epsilon);
			}
			double x = inside.T;
			double y = inside.R;
			if (outside.S < bounds.KS)
			{
				x = bounds.KS;
			}
			else if (outside.S > bounds.KS + bounds.HE)
			{
				x = bounds.KS + bounds.HE;
			}
			if (outside.P < bounds.FS)
			{
				y = bounds.FS;
			}
			else if (outside.P > bounds.FS + bounds.UE)
			{
				y = bounds.FS + bounds.UE;
			}
			return new RY(x, y);
		}

		/// <summary>
		/// Only layers of type ORE.P are used. Nodes of type P or R are assigned to whichever entry
		/// is current when they are reached; D and J nodes change the current entry through stack,
		/// which starts with the root. Border nodes are refreshed and numbered only if at least one
		/// such layer exists.
		/// </summary>
		public virtual void AssignLayerGroups(WVE layers, YVE factory)
		{
			if (!IsActive)
			{
				return;
			}
			bool found = false;
			for (int i = 0; i < layers.V(); i++)
			{
				XVE layer = layers.R(i);
				if (layer.M != ORE.P)
				{
					continue;
				}
				found = true;
				IRS current = groupTree;
				MBE stack = new MBE();
				stack.M((object)current);
				for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					DVE.OKE data = (DVE.OKE)itemData.T(node);
					if (data.SE == GRE.P || data.SE == GRE.R)
					{
						data.L(current.agu);
						current.P((object)node);
						groupTree.S(current.agu, data);
					}
					else if (data.SE == GRE.D)
					{
						current = GetGroupEntry(data.O);
						stack.EE(current);
					}
					else if (data.SE == GRE.J)
					{
						stack.BE();
						current = (IRS)stack.SE();
					}
				}
			}
			if (found)
			{
				UpdateBorderNodes(layers);
				AssignBorderNodePositions(layers);
			}
		}

		internal virtual bool IsBorderNode(KSE node)
		{
			GRE type = itemData.T(node).SE;
			return type == GRE.D || type == GRE.J;
		}

		internal virtual void ResetGroupEdgeData()
		{
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (IsGroupNode(edge.O))
				{
					UVE data = itemData.L(edge);
					if (data is DVE.XFE)
					{
						DVE.XFE portData = (DVE.XFE)data;
						portData.I(true, null);
						portData.P(null);
					}
					else if (data is DVE.WFE)
					{
						DVE.WFE simpleData = (DVE.WFE)data;
						simpleData.I(true, null);
					}
				}
				if (IsGroupNode(edge.G))
				{
					UVE current = itemData.L(edge);
					if (current is DVE.XFE)
					{
						DVE.XFE portData = (DVE.XFE)current;
						portData.I(false, null);
						portData.S(null);
					}
					else if (current is DVE.WFE)
					{
						DVE.WFE simpleData = (DVE.WFE)current;
						simpleData.I(false, null);
					}
				}
				edges.G();
			}
		}

		/// <summary>
		/// When active and the measured IE distance is below minimum, positions is shifted by the
		/// gap and the gap is added to total: minimum 20 and distance 12 add 8. Otherwise total is
		/// returned unchanged.
		/// </summary>
		internal virtual double EnsureMinimumDistance(KKS positions, double minimum, double total)
		{
			if (IsActive)
			{
				QU first = positions.Z().R(false, false);
				QU second = positions.J().R(false, false);
				double distance = first.IE(second);
				if (distance < minimum)
				{
					double delta = minimum - distance;
					positions.R(delta);
					total += delta;
				}
			}
			return total;
		}

		/// <summary>
		/// Writes each entry's index in aha into its SE field so mins and maxs can be indexed by
		/// entry, then for each layer computes position ranges and adds the shift returned by
		/// ShiftPositions to penalties[layer]. positions is shifted in place.
		/// </summary>
		internal virtual void AddGroupPenalties(MBE[] layers, int[] positions, int[] penalties)
		{
			int[] minPositions = new int[groupTree.aha.get_Count()];
			int[] maxPositions = new int[groupTree.aha.get_Count()];
			IComparer comparer = new PositionComparer(positions, minPositions, maxPositions);
			for (int i = 0; i < groupTree.aha.get_Count(); i++)
			{
				IRS entry = (IRS)groupTree.aha.NS(i);
				entry.SE = i;
			}
			for (int layer = 0; layer < layers.Length; layer++)
			{
				IRS root = groupTree;
				ComputePositionRange(root, positions, layer, minPositions, maxPositions);
				penalties[layer] += ShiftPositions(root, layer, positions, minPositions, maxPositions, comparer, 0);
			}
		}

		/// <summary>
		/// Walks the entry's items in comparer order and shifts every placed node by the running
		/// offset. A child entry spanning more than one position adds 1 when the item before it
		/// touches its first position and 1 when the item after it reaches into its range; nested
		/// entries carry the offset on. The final offset is returned.
		/// </summary>
		private int ShiftPositions(IRS entry, int layer, int[] positions, int[] mins, int[] maxs, IComparer comparer, int offset)
		{
			GRS layerNodes = entry.S(layer);
			IES sorted = new IES((DES)layerNodes);
			TLE.Z((DBE)sorted, comparer);
			for (int i = 0; i < sorted.get_Count(); i++)
			{
				object item = sorted.NS(i);
				if (item is IRS)
				{
					IRS child = (IRS)item;
					bool spansRange = !(mins[child.SE] == maxs[child.SE]);
					if (spansRange && i > 0)
					{
						object previous = sorted.NS(i - 1);
						if (previous is KSE)
						{
							// The previous node was already shifted by offset, so subtracting
							// offset gives back its unshifted position for the comparison with the
							// child's minimum.
							int previousPosition = positions[((KSE)previous).U] - offset;
							if (previousPosition == -1)
							{
								offset++;
							}
							else if (previousPosition == mins[child.SE])
							{
								offset++;
							}
						}
						else if (maxs[((IRS)previous).SE] == mins[child.SE])
						{
							offset++;
						}
					}
					offset = ShiftPositions(child, layer, positions, mins, maxs, comparer, offset);
					if (spansRange && i < sorted.get_Count() - 1)
					{
						object next = sorted.NS(i + 1);
						if (next is KSE)
						{
							if (positions[((KSE)next).U] <= maxs[child.SE])
							{
								offset++;
							}
						}
						else if (mins[((IRS)next).SE] <= maxs[child.SE])
						{
							offset++;
						}
					}
				}
				else
				{
					KSE node = (KSE)item;
					int position = positions[node.U];
					if (position >= 0)
					{
						position += offset;
						positions[node.U] = position;
					}
				}
			}
			return offset;
		}

		/// <summary>
		/// Starts at MaxValue and -1 so an entry with no placed node keeps those values; nodes with
		/// negative positions are ignored, and child results below zero are not merged.
		/// </summary>
		private void ComputePositionRange(IRS entry, int[] positions, int layer, int[] mins, int[] maxs)
		{
			mins[entry.SE] = int.MaxValue;
			maxs[entry.SE] = -1;
			MBE layerNodes = entry.S(layer);
			for (QEE cell = layerNodes.LE; cell != null; cell = cell.T())
			{
				if (cell.K is IRS)
				{
					IRS child = (IRS)cell.K;
					ComputePositionRange(child, positions, layer, mins, maxs);
					int min = mins[child.SE];
					if (min >= 0)
					{
						mins[entry.SE] = Math.Min(mins[entry.SE], min);
					}
					int max = maxs[child.SE];
					if (max >= 0)
					{
						maxs[entry.SE] = Math.Max(maxs[entry.SE], max);
					}
				}
				else
				{
					KSE node = (KSE)cell.K;
					int position = positions[node.U];
					if (position >= 0)
					{
						mins[entry.SE] = Math.Min(mins[entry.SE], position);
						maxs[entry.SE] = Math.Max(maxs[entry.SE], position);
					}
				}
			}
		}

		/// <summary>
		/// Null when inactive or when agz has no entry for the node.
		/// </summary>
		internal virtual IRS GetGroupEntry(KSE node)
		{
			if (!IsActive)
			{
				return null;
			}
			IRS entry = (IRS)groupTree.agz.Q(node);
			return entry;
		}

		/// <summary>
		/// Reads groupTree, so it throws once Cleanup has cleared it.
		/// </summary>
		public virtual bool IsActive
		{
			get
			{
				return groupTree.S();
			}
		}

		public virtual void VisitDescendants(KSE group, IVisitor visitor)
		{
			if (!IsActive)
			{
				return;
			}
			IRS entry = GetGroupEntry(group);
			VisitDescendants(entry, visitor);
		}

		/// <summary>
		/// Only non-entry children reach the visitor, each with the enclosing entry's agu as
		/// parent; nested entries are walked instead, so group nodes themselves are never visited.
		/// </summary>
		private void VisitDescendants(IRS entry, IVisitor visitor)
		{
			if (!IsActive)
			{
				return;
			}
			HG children = entry.R().HE();
			while (children.I)
			{
				object child = children.Z();
				if (child is KSE)
				{
					visitor.Visit((KSE)child, entry.agu);
				}
				else if (child is IRS)
				{
					VisitDescendants((IRS)child, visitor);
				}
			}
		}

		/// <summary>
		/// Holds all leaves below the group at any depth but no nested group nodes.
		/// </summary>
		public virtual VSE GetDescendants(KSE group)
		{
			if (!IsActive)
			{
				return null;
			}
			VSE descendants = new VSE();
			VisitDescendants(GetGroupEntry(group), new NodeCollector(descendants));
			return descendants;
		}

		/// <summary>
		/// Direct children only: nested groups appear as their agu node rather than being expanded.
		/// </summary>
		public virtual VSE GetChildren(KSE group)
		{
			if (!IsActive)
			{
				return null;
			}
			IRS entry = GetGroupEntry(group);
			VSE children = new VSE();
			HG iterator = entry.R().HE();
			while (iterator.I)
			{
				object child = iterator.Z();
				if (child is KSE)
				{
					children.M(child);
				}
				else
				{
					IRS childEntry = (IRS)child;
					children.M((object)childEntry.agu);
				}
			}
			return children;
		}

		public virtual KSE GetParent(KSE node)
		{
			if (!IsActive)
			{
				return null;
			}
			// Returns the agu of the entry groupTree.S gives for the node; TopLevelCollector stops
			// when this is null.
			return groupTree.S((object)node).agu;
		}

		/// <summary>
		/// Walks the parent chain until it meets ancestor or runs out; a node is not its own
		/// descendant, and with a null ancestor any node counts.
		/// </summary>
		public virtual bool IsDescendant(KSE node, KSE ancestor)
		{
			KSE current = GetParent(node);
			while (ancestor != current && current != null)
			{
				current = GetParent(current);
			}
			return current == ancestor;
		}

		/// <summary>
		/// A null group counts every edge as inner; otherwise both ends must lie below the group.
		/// </summary>
		internal virtual bool IsInnerEdge(KSE group, ABE edge)
		{
			if (group == null)
			{
				return true;
			}
			KSE source = edge.O;
			KSE target = edge.G;
			if (!IsDescendant(source, group))
			{
				return false;
			}
			return IsDescendant(target, group);
		}

		/// <summary>
		/// Installed under GIC.L by the constructor, so code reading that key gets this class's
		/// group-node test.
		/// </summary>
		private sealed class GroupNodeProvider : PO
		{
			private readonly GroupingSupport owner;

			public GroupNodeProvider(GroupingSupport owner)
			{
				this.owner = owner;
			}

			public override bool M(object node)
			{
				return owner.IsGroupNode((KSE)node);
			}
		}

		/// <summary>
		/// Adds, for each visited leaf, the topmost node of its parent chain: a leaf under groups A
		/// inside B, with B at top level, adds B. A leaf without a parent adds itself.
		/// </summary>
		private sealed class TopLevelCollector : IVisitor
		{
			private readonly DBE result;
			private readonly GroupingSupport owner;

			public TopLevelCollector(GroupingSupport owner, DBE result)
			{
				this.owner = owner;
				this.result = result;
			}

			public void Visit(KSE node, KSE parent)
			{
				if (parent == null)
				{
					result.M((object)node);
					return;
				}
				Visit(parent, owner.GetParent(parent));
			}
		}

		/// <summary>
		/// Orders single positions by value and ranges by where they lie. A node at 4 and a range
		/// 5..8 give -1; a range 2..6 and a node at 4 give 0; ranges 2..4 and 4..7 give -1 because
		/// the first ends where the second starts.
		/// </summary>
		private sealed class PositionComparer : LKE
		{
			private readonly int[] positions;
			private readonly int[] mins;
			private readonly int[] maxs;

			public PositionComparer(int[] positions, int[] mins, int[] maxs)
			{
				this.positions = positions;
				this.mins = mins;
				this.maxs = maxs;
			}

			public int Compare(object first, object second)
			{
				int firstMin;
				int firstMax;
				bool firstSpans;
				if (first is KSE)
				{
					firstMin = firstMax = positions[((KSE)first).U];
					firstSpans = false;
				}
				else
				{
					IRS entry = (IRS)first;
					firstMin = mins[entry.SE];
					firstMax = maxs[entry.SE];
					firstSpans = firstMin != firstMax;
				}
				int secondMin;
				int secondMax;
				bool secondSpans;
				if (second is KSE)
				{
					secondMin = secondMax = positions[((KSE)second).U];
					secondSpans = false;
				}
				else
				{
					IRS entry = (IRS)second;
					secondMin = mins[entry.SE];
					secondMax = maxs[entry.SE];
					secondSpans = secondMin != secondMax;
				}
				if (!firstSpans && !secondSpans)
				{
					return TLE.I(firstMax, secondMax);
				}
				if (firstMax < secondMin)
				{
					return -1;
				}
				if (secondMax < firstMin)
				{
					return 1;
				}
				if (firstSpans && secondSpans)
				{
					if (firstMax > secondMin)
					{
						return secondMax > firstMin ? 0 : 1;
					}
					return -1;
				}
				if (firstSpans)
				{
					if (secondMin < firstMax)
					{
						return secondMax > firstMin ? 0 : 1;
					}
					return -1;
				}
				if (firstMin < secondMax)
				{
					return firstMax > secondMin ? 0 : -1;
				}
				return 1;
			}
		}

		private sealed class NodeCollector : IVisitor
		{
			private readonly VSE result;

			public NodeCollector(VSE result)
			{
				this.result = result;
			}

			public void Visit(KSE node, KSE parent)
			{
				result.M((object)node);
			}
		}

		/// <summary>
		/// Equality and hash use only first and second; owner takes no part, so keys from the same
		/// group and the same U or W value find the same border node.
		/// </summary>
		internal class GroupEdgeKey
		{
			internal readonly object first;
			internal readonly object second;
			private readonly GroupingSupport owner;

			internal GroupEdgeKey(GroupingSupport owner, object first, object second)
			{
				this.owner = owner;
				this.first = first;
				this.second = second;
			}

			public override bool Equals(object obj)
			{
				if ((object)this == obj)
				{
					return true;
				}
				if (obj == null || GetType() != obj.GetType())
				{
					return false;
				}
				GroupEdgeKey other = (GroupEdgeKey)obj;
				if (first != null ? !first.Equals(other.first) : other.first != null)
				{
					return false;
				}
				return second != null ? second.Equals(other.second) : other.second == null;
			}

			public override int GetHashCode()
			{
				int hash = first != null ? first.GetHashCode() : 0;
				// Combines the two hashes as 31 * first + second, with 0 for a null member.
				hash = 31 * hash + (second != null ? second.GetHashCode() : 0);
				return hash;
			}
		}

		internal class EndpointChange
		{
			internal readonly ABE edge;
			internal readonly KSE originalNode;
			internal readonly KSE replacement;
			private readonly GroupingSupport owner;

			internal EndpointChange(GroupingSupport owner, ABE edge, KSE originalNode, KSE replacement)
			{
				this.owner = owner;
				this.edge = edge;
				this.originalNode = originalNode;
				this.replacement = replacement;
			}

			/// <summary>
			/// Throws when the edge no longer ends at the replacement. Otherwise the original node
			/// is added back if missing, takes the replacement's NN and WC values through TN and
			/// LN, and is reconnected at the source end when the replacement is the source, or else
			/// at the target end.
			/// </summary>
			internal void Undo()
			{
				if (edge.O != replacement && edge.G != replacement)
				{
					throw new Exception("Edge should contain endpoint " + replacement);
				}
				if (!owner.graph.PS(originalNode))
				{
					owner.graph.OE(originalNode);
				}
				owner.graph.TN(originalNode, owner.graph.NN(replacement));
				owner.graph.LN(originalNode, owner.graph.WC(replacement));
				bool atSource = edge.O == replacement;
				if (atSource)
				{
					owner.graph.HE(edge, originalNode, edge.G);
					return;
				}
				owner.graph.HE(edge, edge.O, originalNode);
			}
		}

		/// <summary>
		/// Called once per leaf with the group node of the entry that holds it directly.
		/// </summary>
		public interface IVisitor
		{
			void Visit(KSE node, KSE parent);
		}
	}
}
