/*
 * Assigns layers to a graph with groups by layering one group level at a time, then splicing each
 * group's own layers into the layer that holds the group node. AssignLayers may first add
 * temporary edges for edges that cross group borders, then starts AssignLayersRecursively at the
 * root, passed as a null group. Each step redirects the edges of nested descendants onto their
 * child group node, shows only that level's partition, and removes self loops and incremental
 * elements. It then runs the core layerer and undoes those steps in reverse order before recursing
 * into each group node found in the layers. The merger and the two original-endpoint maps are
 * instance state that these calls share and rewrite.
 */
using System;
using System.Collections;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic.Incremental;
namespace zaldaNia.Layout.Hierarchic
{
	internal class GroupedLayerer : ILayerer
	{
		private readonly HierarchicLayoutCore core;

		/// <summary>
		/// Taken from core.Layerer once, at construction.
		/// </summary>
		private readonly ILayerer coreLayerer;

		/// <summary>
		/// Run over the graph in RestoreIncrementalElements, and only when fixed nodes were
		/// collected.
		/// </summary>
		private readonly ILayerer incrementalLayerer;

		/// <summary>
		/// Supplies IncrementalHint objects for nodes and edges; when it is null, no node is fixed
		/// and no edge is hidden for its hint.
		/// </summary>
		private readonly IDataProvider hintProvider;

		/// <summary>
		/// Set to true for each fixed node that is unhidden while its parent group is being
		/// layered.
		/// </summary>
		private readonly INodeMap incrementalNodeMap;

		private readonly bool addInterGroupEdges;

		/// <summary>
		/// Cast to MergingPolicy for the merger, and also switched on as a raw number when leftover
		/// nodes are placed.
		/// </summary>
		private readonly sbyte mergingPolicy;

		/// <summary>
		/// Recreated on each AssignLayers call and shared by every level of the recursion.
		/// </summary>
		private ILayeredComponentsMerger merger;

		/// <summary>
		/// Maps each redirected edge to the target it had before RedirectGroupEdges; each recursive
		/// step replaces this map and originalSources.
		/// </summary>
		private System.Collections.Generic.IDictionary<object, object> originalTargets;

		private System.Collections.Generic.IDictionary<object, object> originalSources;

		internal GroupedLayerer(HierarchicLayoutCore core, ILayerer incrementalLayerer, IDataProvider hintProvider, INodeMap incrementalNodeMap, bool addInterGroupEdges, sbyte mergingPolicy)
		{
			this.core = core;
            coreLayerer = core.Layerer;
			this.incrementalLayerer = incrementalLayerer;
			this.hintProvider = hintProvider;
			this.incrementalNodeMap = incrementalNodeMap;
			this.addInterGroupEdges = addInterGroupEdges;
			this.mergingPolicy = mergingPolicy;
		}

		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			GroupingSupport groupingSupport = new GroupingSupport(graph);
			merger = new DefaultLayeredComponentsMerger((MergingPolicy)this.mergingPolicy);
			// Partitions are keyed by each node's parent as returned by ParentNodeProvider, and
			// each recursive step displays the partition of its group.
			IDataProvider dataProvider = new GroupedLayerer.ParentNodeProvider(groupingSupport);
			GraphPartitionManager graphPartitionManager = new GraphPartitionManager(graph, dataProvider);
			EdgeList edgeList = new EdgeList();
			if (this.addInterGroupEdges)
			{
				// A separate grouping support is used for this scan, and it is disposed in finally
				// even if edge creation throws.
				GroupingSupport groupingSupport2 = new GroupingSupport(graph);
				try
				{
					System.Collections.Generic.IList<object> list = new ObjectArrayList();
					System.Collections.Generic.IList<object> list2 = new ObjectArrayList();
					// The edges are copied into a list first because CreateEdge adds edges to the
					// graph during the walk.
					IEdgeCursor edgeCursor = new EdgeList(graph.GetEdgeCursor()).Edges();
					while (edgeCursor.Ok)
					{
						zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
						if (!groupingSupport2.IsNormalEdge(edge))
						{
							list.Clear();
							list2.Clear();
							Node source = edge.Source;
							Node target = edge.Target;
							// Ancestors of the source, from its direct parent up to but not
							// including the root.
							Node node = groupingSupport2.GetParent(source);
							while (node != groupingSupport2.Root)
							{
								list.Add(node);
								node = groupingSupport2.GetParent(node);
							}
							Node node2 = groupingSupport2.GetParent(target);
							while (node2 != groupingSupport2.Root)
							{
								list2.Add(node2);
								node2 = groupingSupport2.GetParent(node2);
							}
							// Both ancestor lists run from the direct parent upward, so the loop
							// compares them from their top ends; i counts the equal entries there.
							int i = 0;
							while (i < list.Count)
							{
								if (i >= list2.Count)
								{
									break;
								}
								if (list[list.Count - 1 - i] != list2[list2.Count - 1 - i])
								{
									break;
								}
								i++;
							}
							// list[list.Count - i] is the lowest shared ancestor. Example: source
							// ancestors [A, B, G] and target ancestors [C, G] match only on G, so
							// i is 1 and node3 is list[2], which is G. When nothing matches, the
							// root is used.
							Node node3 = (i > 0) ? ((Node)list[list.Count - i]) : groupingSupport2.Root;
							Node first = groupingSupport2.GetRepresentative(source, node3);
							Node second = groupingSupport2.GetRepresentative(target, node3);
							// Kept in edgeList so the edge can be removed once layering is done.
							edgeList.Add(graph.CreateEdge(first, second));
						}
						edgeCursor.Next();
					}
				}
				finally
				{
					groupingSupport2.Dispose();
				}
			}
			this.AssignLayersRecursively(graph, null, layers, groupingSupport, graphPartitionManager, layoutDataProvider);
			IEdgeCursor edgeCursor2 = edgeList.Edges();
			while (edgeCursor2.Ok)
			{
				graph.RemoveEdge(edgeCursor2.Edge);
				edgeCursor2.Next();
			}
			groupingSupport.Dispose();
		}

		private void AssignLayersRecursively(LayoutGraph graph, Node groupNode, ILayers layers, GroupingSupport groupingSupport, GraphPartitionManager partitionManager, ILayoutDataProvider layoutDataProvider)
		{
			// Edges that touch descendants of a child group are attached to the group node itself,
			// so this level is layered with each group standing in for its contents.
			this.RedirectGroupEdges(graph, groupingSupport, groupingSupport.GetChildren(groupNode));
			partitionManager.DisplayPartition(groupNode);
			// Self loops are taken out before the core layerer runs and are put back only after
			// the incremental elements are restored.
			HierarchicSelfLoopRouter selfLoopRouter = this.core.CreateSelfloopSupport(GridSnapper.GetInstance(graph), EdgeLabelPlacer.GetInstance(graph));
			selfLoopRouter.RemoveSelfLoops(graph);
			HierarchicLayoutCore.IncrementalState state = this.HideIncrementalElements(graph);
			this.coreLayerer.AssignLayers(graph, layers, layoutDataProvider);
			// Applied right after the core layerer, before the fixed nodes come back.
			SwimlaneLayerAssigner.ApplyPartitionGridLayers(graph, layers);
			this.RestoreIncrementalElements(graph, layers, layoutDataProvider, state, groupingSupport, groupNode);
			selfLoopRouter.RestoreSelfLoops(graph);
			partitionManager.UnhideAll();
			// This must run before the loop below, because each recursive call rebuilds the
			// originalSources and originalTargets maps.
			this.RestoreGroupEdges(graph);
			int num = 0;
			// Any layer that holds a group node is replaced by the merged layers of its groups;
			// layers.Size() grows inside the loop.
			while (num < layers.Size())
			{
				NodeList nodeList = layers.GetLayer(num).List;
				ILayers mergedLayers = layers.CreateInstance();
				NodeList nodeList2 = new NodeList();
				bool flag = false;
				INodeCursor nodeCursor = nodeList.Nodes();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					if (groupingSupport.IsGroupNode(node))
					{
						ILayers layers2 = layers.CreateInstance();
						this.AssignLayersRecursively(graph, node, layers2, groupingSupport, partitionManager, layoutDataProvider);
						// A group that yields no layers stays in this layer as an ordinary node.
						if (layers2.Size() > 0)
						{
							this.merger.Merge(graph, layoutDataProvider, layers2, mergedLayers);
							flag = true;
						}
						else
						{
							nodeList2.Add(node);
						}
					}
					else
					{
						nodeList2.Add(node);
					}
					nodeCursor.Next();
				}
				if (flag)
				{
					// The ordinary nodes of the old layer go into one merged layer: the first for
					// policy value 18, the last for 34, the middle for 66 (index 1 of 3 or 2 of
					// 4), and index 0 for any other value.
					int num2 = mergedLayers.Size();
					int num3 = 0;
					switch (this.mergingPolicy)
					{
						case 18:
							num3 = 0;
							break;
						case 34:
							num3 = num2 - 1;
							break;
						case 66:
							num3 = num2 / 2;
							break;
					}
					INodeCursor nodeCursor2 = nodeList2.Nodes();
					while (nodeCursor2.Ok)
					{
						Node node = nodeCursor2.Node;
						mergedLayers.GetLayer(num3).Add(node);
						nodeCursor2.Next();
					}
					for (int i = 0; i < num2; i++)
					{
						ILayer layer = mergedLayers.GetLayer(i);
						// Inserting at num + i keeps the merged layers in order and pushes the old
						// layer down by num2.
						ILayer layer2 = layers.Insert(layer.Type, num + i);
						INodeCursor nodeCursor3 = layer.List.Nodes();
						while (nodeCursor3.Ok)
						{
							Node node2 = nodeCursor3.Node;
							layer2.Add(node2);
							nodeCursor3.Next();
						}
					}
					// Example: with num 3 and num2 2, the new layers sit at 3 and 4 and the old
					// one at 5, so Remove(5) drops it and the loop goes on with the next old
					// layer.
					num += num2;
					layers.Remove(num);
				}
				else
				{
					num++;
				}
			}
		}

		/// <summary>
		/// A node is fixed when its hint is Unset or Small and it has no alternative group bounds
		/// entry; each fixed node and each of its edges is hidden. Edges whose hint is anything
		/// other than Minimal are hidden as well.
		/// </summary>
		private HierarchicLayoutCore.IncrementalState HideIncrementalElements(LayoutGraph graph)
		{
			HierarchicLayoutCore.IncrementalState state = new HierarchicLayoutCore.IncrementalState();
			IDataProvider dataProvider = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			if (this.hintProvider != null || dataProvider != null)
			{
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					HierarchicLayoutCore.IncrementalHint x = (this.hintProvider != null) ? ((HierarchicLayoutCore.IncrementalHint)this.hintProvider.Get(node)) : null;
					// Nodes with an alternative group bounds value stay visible, whatever their
					// hint says.
					if (x != null && ((x.Value == (sbyte) ScaleSetting.Unset) || x.Value == (sbyte) ScaleSetting.Small) && (dataProvider == null || dataProvider.Get(node) == null))
					{
						state.FixedNodes.Add(node);
					}
					nodeCursor.Next();
				}
				for (int i = 0; i < state.FixedNodes.Count; i++)
				{
					Node node = (Node)state.FixedNodes[i];
					IEdgeCursor edgeCursor = node.GetEdgeCursor();
					while (edgeCursor.Ok)
					{
						zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
						state.AttachedEdges.Add(edge);
						graph.Hide(edge);
						edgeCursor.Next();
					}
					graph.Hide(node);
				}
			}
			if (this.hintProvider != null)
			{
				IEdgeCursor edgeCursor2 = graph.GetEdgeCursor();
				while (edgeCursor2.Ok)
				{
					zaldaNia.Algorithms.Edge edge2 = edgeCursor2.Edge;
					HierarchicLayoutCore.IncrementalHint edgeHint = (HierarchicLayoutCore.IncrementalHint)this.hintProvider.Get(edge2);
					if (edgeHint != null && edgeHint.Value != (sbyte) ScaleSetting.Minimal)
					{
						state.AttachedEdges.Add(edge2);
						graph.Hide(edge2);
					}
					edgeCursor2.Next();
				}
			}
			return state;
		}

		/// <summary>
		/// Brings back the fixed nodes that are children of groupNode, then any hidden edge whose
		/// two ends are both in the graph again. Edges still missing an end stay in the state lists
		/// for a later level.
		/// </summary>
		private void RestoreIncrementalElements(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, HierarchicLayoutCore.IncrementalState state, GroupingSupport groupingSupport, Node groupNode)
		{
			IToggleable iterator = CollectionExtensions.AsIterator<object>(state.FixedNodes);
			while (iterator.IsEnabled())
			{
				Node node = (Node)iterator.GetValue();
				// Only this group's children are unhidden; fixed nodes in other groups stay
				// hidden.
				if (groupingSupport.GetParent(node) == groupNode)
				{
					graph.Unhide(node);
                    incrementalNodeMap.SetBool(node, true);
				}
			}
			int i = 0;
			while (i < state.AttachedEdges.Count)
			{
				zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)state.AttachedEdges[i];
				if (edge != null && graph.Contains(edge.Source) && graph.Contains(edge.Target))
				{
					graph.Unhide(edge);
					// The entry is taken out of the list, so i is not advanced.
					CollectionExtensions.TakeAt<object>(state.AttachedEdges, i);
				}
				else
				{
					i++;
				}
			}
			// The count covers all fixed nodes, including ones from other groups that are still
			// hidden.
			if (state.FixedNodes.Count > 0)
			{
				this.incrementalLayerer.AssignLayers(graph, layers, layoutDataProvider);
			}
			int j = 0;
			while (j < state.HiddenEdges.Count)
			{
				zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)state.HiddenEdges[j];
				if (graph.Contains(edge.Source) && graph.Contains(edge.Target))
				{
					graph.Unhide(edge);
					CollectionExtensions.TakeAt<object>(state.HiddenEdges, j);
				}
				else
				{
					j++;
				}
			}
		}

		/// <summary>
		/// An edge is moved to the child group node only if it enters a descendant from outside, or
		/// leaves one toward outside; the replaced endpoint is recorded so that it can be restored
		/// later.
		/// </summary>
		private void RedirectGroupEdges(LayoutGraph graph, GroupingSupport groupingSupport, NodeList nodes)
		{
			this.originalTargets = new HashMap();
			this.originalSources = new HashMap();
			INodeCursor nodeCursor = nodes.Nodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				if (groupingSupport.IsGroupNode(node))
				{
					NodeList nodeList = new NodeList();
					this.CollectDescendants(groupingSupport, node, nodeList);
					EdgeList edgeList = new EdgeList();
					EdgeList edgeList2 = new EdgeList();
					INodeCursor nodeCursor2 = nodeList.Nodes();
					while (nodeCursor2.Ok)
					{
						Node node2 = nodeCursor2.Node;
						edgeList2.AddAll(node2.GetInEdgeCursor(null));
						edgeList.AddAll(node2.GetOutEdgeCursor(null));
						nodeCursor2.Next();
					}
					IEdgeCursor edgeCursor = edgeList2.Edges();
					while (edgeCursor.Ok)
					{
						zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
						// Edges that come from the group node itself keep their ends.
						if (edge.Source != node)
						{
                            originalTargets[edge] = edge.Target;
							graph.ChangeEdge(edge, edge.Source, node);
						}
						edgeCursor.Next();
					}
					IEdgeCursor edgeCursor2 = edgeList.Edges();
					while (edgeCursor2.Ok)
					{
						zaldaNia.Algorithms.Edge edge2 = edgeCursor2.Edge;
						// An edge between two descendants already has the group as its target
						// after the first pass, so its source is left unchanged here.
						if (edge2.Target != node)
						{
                            originalSources[edge2] = edge2.Source;
							graph.ChangeEdge(edge2, node, edge2.Target);
						}
						edgeCursor2.Next();
					}
				}
				nodeCursor.Next();
			}
		}

		/// <summary>
		/// Adds every node below groupNode, depth first, with each group node placed before its own
		/// children.
		/// </summary>
		private void CollectDescendants(GroupingSupport groupingSupport, Node groupNode, NodeList result)
		{
			INodeCursor nodeCursor = groupingSupport.GetChildren(groupNode).Nodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				result.Add(node);
				if (groupingSupport.IsGroupNode(node))
				{
					this.CollectDescendants(groupingSupport, node, result);
				}
				nodeCursor.Next();
			}
		}

		private void RestoreGroupEdges(LayoutGraph graph)
		{
			// The edges are copied first because ChangeEdge edits the graph; sources are restored
			// in one pass and targets in a second.
			EdgeList edgeList = new EdgeList(graph.GetEdgeCursor());
			IEdgeCursor edgeCursor = edgeList.Edges();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				// A lookup that gives null marks an edge that was not redirected.
				Node node = (Node)this.originalSources[edge];
				if (node != null)
				{
					graph.ChangeEdge(edge, node, edge.Target);
				}
				edgeCursor.Next();
			}
			IEdgeCursor edgeCursor2 = edgeList.Edges();
			while (edgeCursor2.Ok)
			{
				zaldaNia.Algorithms.Edge edge2 = edgeCursor2.Edge;
				Node node2 = (Node)this.originalTargets[edge2];
				if (node2 != null)
				{
					graph.ChangeEdge(edge2, edge2.Source, node2);
				}
				edgeCursor2.Next();
			}
		}

		/// <summary>
		/// Gives each node its parent in the grouping hierarchy, and null for a null argument.
		/// </summary>
		sealed class ParentNodeProvider : DataProviderAdapter
		{
            private readonly GroupingSupport groupingSupport;
            public ParentNodeProvider(GroupingSupport groupingSupport)
			{
				this.groupingSupport = groupingSupport;
			}
			public override object Get(object dataHolder)
			{
				if (dataHolder == null)
				{
					return null;
				}
				return groupingSupport.GetParent((zaldaNia.Algorithms.Node)dataHolder);
			}
		}
	}
}
