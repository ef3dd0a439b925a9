/*
 * Manages port groups for a hierarchic layout. It lets plain group ids stand in for port group ids
 * on the layout graph, and picks a representative (master) edge for each port group at each normal
 * node. Later it turns each group into one shared port constraint. MarkMasterEdges fills the
 * per-node lists in portGroupsByNode and publishes master-edge maps under two keys;
 * ApplyPortGroupConstraints reads those lists, constrains the members and then removes the maps.
 * AssignPortGroupConstraints groups the edges of group nodes by port group and also marks edges
 * routed directly to a group's content. InstallPortGroupIdProviders and
 * RestorePortGroupIdProviders bracket these steps, swapping the graph's port group id providers
 * and putting back the ones captured at construction.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class PortGroupHelper
{
	private readonly LayoutGraph layoutGraph;

	/// <summary>
	/// Source port group id provider found on the graph at construction, or null if none was
	/// registered; the wrapper providers consult it first and RestorePortGroupIdProviders puts it
	/// back.
	/// </summary>
	private readonly IDataProvider originalSourcePortGroupIds;

	private readonly IDataProvider originalTargetPortGroupIds;

	/// <summary>
	/// Maps each normal node to its list of PortGroupEdges; MarkMasterEdges fills it and
	/// ApplyPortGroupConstraints reads it, and nodes without an entry yield null.
	/// </summary>
	private readonly INodeMap portGroupsByNode;

	/// <summary>
	/// Key under which MarkMasterEdges registers a map from each non-master edge to its group's
	/// master edge, for groups formed at the edge's source; ApplyPortGroupConstraints removes it
	/// again.
	/// </summary>
	internal static readonly object SourcePortGroupMasterEdgeKey = "PortGroupHelper.SOURCE_PORT_GROUP_MASTER_EDGE_DPKEY";

	internal static readonly object TargetPortGroupMasterEdgeKey = "PortGroupHelper.TARGET_PORT_GROUP_MASTER_EDGE_DPKEY";

	/// <summary>
	/// Port group id provider that prefers the original source port group id of an edge and uses
	/// the plain source group id only where the original yields null.
	/// </summary>
	private sealed class SourcePortGroupProvider : DataProviderAdapter
	{
		private readonly IDataProvider fallback;

		private readonly PortGroupHelper helper;

		public SourcePortGroupProvider(PortGroupHelper helper, IDataProvider fallback)
		{
			this.helper = helper;
			this.fallback = fallback;
		}

		/// <summary>
		/// Example: if the original gives null for an edge and the fallback gives "A", the result
		/// is "A"; if the original gives "P", the result is "P" whatever the fallback holds.
		/// </summary>
		public override object Get(object dataHolder)
		{
			object obj = helper.originalSourcePortGroupIds.Get(dataHolder);
			if (obj != null)
			{
				return obj;
			}
			return fallback.Get(dataHolder);
		}
	}

	/// <summary>
	/// Target-end counterpart of SourcePortGroupProvider, preferring the original target port group
	/// id over the plain target group id.
	/// </summary>
	private sealed class TargetPortGroupProvider : DataProviderAdapter
	{
		private readonly IDataProvider fallback;

		private readonly PortGroupHelper helper;

		public TargetPortGroupProvider(PortGroupHelper helper, IDataProvider fallback)
		{
			this.helper = helper;
			this.fallback = fallback;
		}

		public override object Get(object dataHolder)
		{
			object obj = helper.originalTargetPortGroupIds.Get(dataHolder);
			if (obj != null)
			{
				return obj;
			}
			return fallback.Get(dataHolder);
		}
	}

	/// <summary>
	/// Collects the edges of one port group at one node and keeps a representative edge, chosen by
	/// where the other ends lie relative to the node's layer.
	/// </summary>
	internal class PortGroupEdges
	{
		private readonly Node node;

		/// <summary>
		/// Layer of the node captured at construction; the layer differences in AddEdge are
		/// measured from it.
		/// </summary>
		private readonly int layer;

		private readonly EdgeList edges;

		private readonly ILayoutDataProvider layoutDataProvider;

		/// <summary>
		/// Stays null until an edge has a fixed side or its direction's count becomes a strict
		/// majority.
		/// </summary>
		private Edge representative;

		private bool hasFixedSideEdge;

		/// <summary>
		/// Edges whose opposite node has a greater layer index than this node.
		/// </summary>
		private int lowerCount;

		/// <summary>
		/// Edges whose opposite node has a smaller layer index than this node.
		/// </summary>
		private int upperCount;

		private int sameLayerCount;

		public PortGroupEdges(Node node, ILayoutDataProvider layoutDataProvider)
		{
			this.node = node;
			layer = layoutDataProvider.GetNodeData(node).Layer;
			this.layoutDataProvider = layoutDataProvider;
			edges = new EdgeList();
		}

		/// <summary>
		/// Every edge is appended, but the representative changes only while no fixed-side edge has
		/// been seen; the first fixed-side edge wins for good. Otherwise an edge becomes
		/// representative when its direction's count becomes strictly greater than both others.
		/// Example, edges going down, up, down: the first makes lower 1 and wins, the second makes
		/// upper 1, which does not beat lower 1, and the third makes lower 2 and wins. Ties keep
		/// the earlier representative.
		/// </summary>
		public virtual void AddEdge(Edge edge)
		{
			if (!hasFixedSideEdge)
			{
				if (HasFixedSide(edge))
				{
					representative = edge;
					hasFixedSideEdge = true;
				}
				else
				{
					Node opposite = edge.Opposite(node);
					int layerDifference = layoutDataProvider.GetNodeData(opposite).Layer - layer;
					// Zero means the opposite node is in the same layer; positive means it is in a
					// later layer.
					if (layerDifference == 0)
					{
						sameLayerCount++;
						if (sameLayerCount > lowerCount && sameLayerCount > upperCount)
						{
							representative = edge;
						}
					}
					else if (layerDifference > 0)
					{
						lowerCount++;
						if (lowerCount > sameLayerCount && lowerCount > upperCount)
						{
							representative = edge;
						}
					}
					else
					{
						upperCount++;
						if (upperCount > sameLayerCount && upperCount > lowerCount)
						{
							representative = edge;
						}
					}
				}
			}
			edges.Add(edge);
		}

		/// <summary>
		/// True when the edge's port constraint at this node's end exists and names a particular
		/// side; a null constraint or one at any side counts as free.
		/// </summary>
		private bool HasFixedSide(Edge edge)
		{
			bool atSource = edge.Source == node;
			IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
			PortConstraint portConstraint = atSource ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint;
			if (portConstraint != null)
			{
				return !portConstraint.AtAnySide;
			}
			return false;
		}

		public virtual IEdgeCursor GetEdges()
		{
			return edges.Edges();
		}

		public virtual int GetEdgeCount()
		{
			return edges.Count;
		}

		public virtual Edge GetRepresentativeEdge()
		{
			return representative;
		}
	}

	/// <summary>
	/// Hash key pairing a node with a port group id, so the same id at two different nodes still
	/// forms two separate groups.
	/// </summary>
	internal class PortGroupKey
	{
		internal readonly object Node;

		internal readonly object PortGroup;

		internal PortGroupKey(object node, object portGroup)
		{
			Node = node;
			PortGroup = portGroup;
		}

		/// <summary>
		/// Equal when the runtime types match and both fields are equal by Equals; neither field
		/// may be null, because Equals and GetHashCode are called on them directly.
		/// </summary>
		public override bool Equals(object other)
		{
			if (this == other)
			{
				return true;
			}
			if (other != null && GetType() == other.GetType())
			{
				PortGroupKey otherKey = (PortGroupKey)other;
				if (Node.Equals(otherKey.Node))
				{
					return PortGroup.Equals(otherKey.PortGroup);
				}
				return false;
			}
			return false;
		}

		public override int GetHashCode()
		{
			int hash = Node.GetHashCode();
			hash = 31 * hash + PortGroup.GetHashCode();
			return hash;
		}
	}

	/// <summary>
	/// Captures the port group id providers present now, before InstallPortGroupIdProviders can
	/// replace them, so they can be restored later.
	/// </summary>
	public PortGroupHelper(LayoutGraph layoutGraph)
	{
		this.layoutGraph = layoutGraph;
		originalSourcePortGroupIds = layoutGraph.GetDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey);
		originalTargetPortGroupIds = layoutGraph.GetDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey);
		portGroupsByNode = Maps.CreateHashedNodeMap();
	}

	/// <summary>
	/// Where a different provider is now registered under a key, the key is removed if nothing was
	/// there at construction, or bound back to the original provider. A key that is empty now is
	/// left alone.
	/// </summary>
	public virtual void RestorePortGroupIdProviders()
	{
		IDataProvider sourceProvider = layoutGraph.GetDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey);
		if (sourceProvider != null && sourceProvider != originalSourcePortGroupIds)
		{
			if (originalSourcePortGroupIds == null)
			{
				layoutGraph.RemoveDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey);
			}
			else
			{
				layoutGraph.AddDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey, originalSourcePortGroupIds);
			}
		}
		IDataProvider targetProvider = layoutGraph.GetDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey);
		if (targetProvider != null && targetProvider != originalTargetPortGroupIds)
		{
			if (originalTargetPortGroupIds == null)
			{
				layoutGraph.RemoveDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey);
			}
			else
			{
				layoutGraph.AddDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey, originalTargetPortGroupIds);
			}
		}
	}

	/// <summary>
	/// Where the graph has plain source or target group ids, they are registered as port group ids.
	/// If original port group ids existed, the two are wrapped so that an explicit port group id
	/// takes precedence per edge. Without a group id provider, that key keeps its current value.
	/// </summary>
	public virtual void InstallPortGroupIdProviders()
	{
		IDataProvider sourceGroupIds = layoutGraph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
		if (sourceGroupIds != null)
		{
			IDataProvider value = ((originalSourcePortGroupIds == null) ? sourceGroupIds : new SourcePortGroupProvider(this, sourceGroupIds));
			layoutGraph.AddDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey, value);
		}
		IDataProvider targetGroupIds = layoutGraph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
		if (targetGroupIds != null)
		{
			IDataProvider value2 = ((originalTargetPortGroupIds == null) ? targetGroupIds : new TargetPortGroupProvider(this, targetGroupIds));
			layoutGraph.AddDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey, value2);
		}
	}

	/// <summary>
	/// Reads the per-node lists built by MarkMasterEdges, so that method must run first on the same
	/// helper. Returns at once if neither port group id provider is present.
	/// </summary>
	public virtual void ApplyPortGroupConstraints(ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
	{
		IDataProvider sourcePortGroupIds = layoutGraph.GetDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey);
		IDataProvider targetPortGroupIds = layoutGraph.GetDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey);
		if (sourcePortGroupIds == null && targetPortGroupIds == null)
		{
			return;
		}
		INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			IList<object> list = (IList<object>)portGroupsByNode.Get(node);
			if (list != null)
			{
				IToggleable iterator = CollectionExtensions.AsIterator(list);
				while (iterator.IsEnabled())
				{
					PortGroupEdges groupEdges = (PortGroupEdges)iterator.GetValue();
					// A group with a single edge gets no shared constraint.
					if (groupEdges.GetEdgeCount() > 1)
					{
						Edge representative = groupEdges.GetRepresentativeEdge();
						// The constraint is derived from the representative alone, so every member
						// shares the representative's side.
						PortConstraint portConstraint = GetGroupConstraint(representative, node, layoutDataProvider, layoutGraph);
						IEdgeCursor edgeCursor = groupEdges.GetEdges();
						while (edgeCursor.Ok)
						{
							Edge edge = edgeCursor.Edge;
							bool atSource = edge.Source == node;
							// With a strong constraint, each other member's port at this node is
							// moved to the representative's relative port point, so the whole
							// group meets the node at one point.
							if (edge != representative && portConstraint.Strong)
							{
								YPoint value = ((representative.Source == node) ? layoutGraph.GetSourcePointRel(representative) : layoutGraph.GetTargetPointRel(representative));
								if (atSource)
								{
									layoutGraph.SetSourcePointRel(edge, value);
								}
								else
								{
									layoutGraph.SetTargetPointRel(edge, value);
								}
							}
							// Every member, the representative included, gets the same temporary
							// constraint at this node's end.
							itemFactory.SetTemporaryPortConstraint(edge, atSource, portConstraint);
							edgeCursor.Next();
						}
					}
				}
			}
			nodeCursor.Next();
		}
		// The master-edge maps are no longer needed once the constraints are set.
		layoutGraph.RemoveDataProvider(SourcePortGroupMasterEdgeKey);
		layoutGraph.RemoveDataProvider(TargetPortGroupMasterEdgeKey);
	}

	/// <summary>
	/// Keeps a constraint that is already bound to a side. Otherwise the side comes from the
	/// opposite node: a later layer gives South, an earlier one North, and the same layer gives
	/// East or West by center x. The result is strong only when the edge had a strong any-side
	/// constraint. Example: opposite node in layer 5 and node in layer 3 give a difference of 2, so
	/// South.
	/// </summary>
	private static PortConstraint GetGroupConstraint(Edge edge, Node node, ILayoutDataProvider layoutDataProvider, LayoutGraph graph)
	{
		IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
		PortConstraint portConstraint = ((edge.Source == node) ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint);
		if (portConstraint != null && !portConstraint.AtAnySide)
		{
			return portConstraint;
		}
		bool forceCompliance = portConstraint != null && portConstraint.AtAnySide && portConstraint.Strong;
		INodeData nodeData = layoutDataProvider.GetNodeData(node);
		Node opposite = edge.Opposite(node);
		int layerDifference = layoutDataProvider.GetNodeData(opposite).Layer - nodeData.Layer;
		if (layerDifference > 0)
		{
			return PortConstraint.Create(PortSide.South, forceCompliance);
		}
		if (layerDifference < 0)
		{
			return PortConstraint.Create(PortSide.North, forceCompliance);
		}
		// Equal center x values fall through to West.
		if (graph.GetCenterX(node) < graph.GetCenterX(opposite))
		{
			return PortConstraint.Create(PortSide.East, forceCompliance);
		}
		return PortConstraint.Create(PortSide.West, forceCompliance);
	}

	/// <summary>
	/// Returns null for self-loops and for edges with no port group at this node's end, so callers
	/// skip them.
	/// </summary>
	internal static PortGroupKey CreatePortGroupKey(Node node, Edge edge, ILayoutDataProvider layoutDataProvider)
	{
		if (edge.SelfLoop)
		{
			return null;
		}
		object portGroup = ((edge.Source == node) ? layoutDataProvider.GetEdgeData(edge).SourcePortGroup : layoutDataProvider.GetEdgeData(edge).TargetPortGroup);
		if (portGroup != null)
		{
			return new PortGroupKey(node, portGroup);
		}
		return null;
	}

	/// <summary>
	/// Works only when grouping is enabled; group nodes are unhidden for the pass and hidden again
	/// before each later return. A first pass marks direct content edges. A second pass groups each
	/// group node's edges by PortGroupKey and gives every group of two or more edges one constraint
	/// from GetGroupNodeConstraint.
	/// </summary>
	public virtual void AssignPortGroupConstraints(ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory, GroupHierarchy groupHierarchy, sbyte layoutOrientation, int mirrorMask, IEdgeMap sourceDirectContentEdges, IEdgeMap targetDirectContentEdges)
	{
		if (!groupHierarchy.IsGroupingEnabled())
		{
			return;
		}
		groupHierarchy.UnhideGroupNodes();
		RecursiveEdgeStage recursiveEdgeStage = RecursiveEdgeStage.GetRecursiveEdgeStage(layoutGraph);
		IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			bool directGroupContentEdgeRouting = layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor.DirectGroupContentEdgeRouting;
			bool isRecursiveDummy = recursiveEdgeStage != null && recursiveEdgeStage.IsRecursiveDummyEdge(edge);
			Node target = edge.Target;
			Node source = edge.Source;
			if (directGroupContentEdgeRouting && !isRecursiveDummy)
			{
				// If the source is a group containing the target, only the source map is marked;
				// otherwise the reverse nesting marks the target map.
				if (groupHierarchy.IsGroupNode(source) && groupHierarchy.IsDescendantOf(target, source))
				{
					sourceDirectContentEdges.SetBool(edge, value: true);
				}
				else if (groupHierarchy.IsGroupNode(target) && groupHierarchy.IsDescendantOf(source, target))
				{
					targetDirectContentEdges.SetBool(edge, value: true);
				}
			}
			edgeCursor.Next();
		}
		IDataProvider sourcePortGroupIds = layoutGraph.GetDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey);
		IDataProvider targetPortGroupIds = layoutGraph.GetDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey);
		// The direct content marks from the first pass stay even when no port group ids exist.
		if (sourcePortGroupIds == null && targetPortGroupIds == null)
		{
			groupHierarchy.HideGroupNodes();
			return;
		}
		IDataProvider portCandidateSets = layoutGraph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
		PortConstraintProvider constraintProvider = new PortConstraintProvider(layoutOrientation, mirrorMask, layoutDataProvider, portCandidateSets);
		// Shared across all group nodes; keys include the node, so groups at different nodes never
		// merge.
		HashMap edgeListsByKey = new HashMap();
		IDataProvider edgeDirectedness = layoutGraph.GetDataProvider(HierarchicLayout.EdgeDirectednessDpKey);
		INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (groupHierarchy.IsGroupNode(node))
			{
				// Keeps the groups in the order their first edge appears among the node's edges.
				ObjectArrayList edgeLists = new ObjectArrayList();
				for (IEdgeCursor nodeEdgeCursor = node.GetEdgeCursor(); nodeEdgeCursor.Ok; nodeEdgeCursor.Next())
				{
					Edge groupEdge = nodeEdgeCursor.Edge;
					PortGroupKey key = CreatePortGroupKey(node, groupEdge, layoutDataProvider);
					if (key == null)
					{
						continue;
					}
					EdgeList edgeList = (EdgeList)edgeListsByKey[key];
					if (edgeList == null)
					{
						edgeList = new EdgeList();
						edgeListsByKey[key] = edgeList;
						edgeLists.Add(edgeList);
					}
					edgeList.Add(groupEdge);
				}
				GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(node);
				IToggleable iterator = edgeLists.GetIterator();
				while (iterator.IsEnabled())
				{
					EdgeList groupEdges = (EdgeList)iterator.GetValue();
					if (groupEdges.Count <= 1)
					{
						continue;
					}
					PortSide preferredSide = GetPreferredSide(groupEdges, node, layoutDataProvider, groupHierarchy, edgeDirectedness);
					int averageLayer = GetAverageLayer(node, groupEdges, layoutDataProvider, groupHierarchy);
					Edge firstEdge = groupEdges.FirstEdge();
					// The constraint is derived from the group's first edge, together with the
					// side and average layer computed over the whole group.
					PortConstraint portConstraint = GetGroupNodeConstraint(groupInfo, firstEdge, layoutDataProvider, constraintProvider, averageLayer, preferredSide);
					HashSet indirectGroups = new HashSet();
					EdgeList directEdges = new EdgeList();
					IEdgeCursor groupEdgeCursor = groupEdges.Edges();
					while (groupEdgeCursor.Ok)
					{
						Edge groupEdge = groupEdgeCursor.Edge;
						bool atSource = groupEdge.Source == node;
						itemFactory.SetTemporaryPortConstraint(groupEdge, atSource, portConstraint);
						IEdgeData edgeData = layoutDataProvider.GetEdgeData(groupEdge);
						object group = (atSource ? edgeData.SourceGroup : edgeData.TargetGroup);
						// Members with a group id at this end are split: direct content edges are
						// collected, and the others add their group id to indirectGroups.
						bool isDirect = (atSource ? sourceDirectContentEdges.GetBool(groupEdge) : targetDirectContentEdges.GetBool(groupEdge));
						if (group != null)
						{
							if (isDirect)
							{
								directEdges.Add(groupEdge);
							}
							else
							{
								indirectGroups.TryAdd(group);
							}
						}
						groupEdgeCursor.Next();
					}
					if (indirectGroups.IsFixedSize())
					{
						continue;
					}
					// A direct content edge whose group id is shared with an indirect member loses
					// its direct mark at this end, so it is routed like the rest of its group.
					IEdgeCursor directEdgeCursor = directEdges.Edges();
					while (directEdgeCursor.Ok)
					{
						Edge directEdge = directEdgeCursor.Edge;
						bool atSource;
						object group = ((atSource = directEdge.Source == node) ? layoutDataProvider.GetEdgeData(directEdge).SourceGroup : layoutDataProvider.GetEdgeData(directEdge).TargetGroup);
						if (indirectGroups.Contains(group))
						{
							if (atSource)
							{
								sourceDirectContentEdges.SetBool(directEdge, value: false);
							}
							else
							{
								targetDirectContentEdges.SetBool(directEdge, value: false);
							}
						}
						directEdgeCursor.Next();
					}
				}
			}
			nodeCursor.Next();
		}
		groupHierarchy.HideGroupNodes();
	}

	/// <summary>
	/// Returns the side of the first edge whose own constraint at the group node is North or South.
	/// Otherwise directed edges vote: opposite ends wholly above the group's top layer vote North,
	/// ends wholly below its bottom layer vote South, and overlapping ends vote by direction. More
	/// North votes give North, more South votes give South, and a tie, including no votes, gives
	/// Any.
	/// </summary>
	private static PortSide GetPreferredSide(EdgeList edges, Node groupNode, ILayoutDataProvider layoutDataProvider, GroupHierarchy groupHierarchy, IDataProvider edgeDirectedness)
	{
		GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(groupNode);
		int topIndex = groupInfo.TopLayer.Index;
		int bottomIndex = groupInfo.BottomLayer.Index;
		int northCount = 0;
		int southCount = 0;
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
			bool atSource = edge.Source == groupNode;
			PortConstraint portConstraint = (atSource ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint);
			if (portConstraint != null && (portConstraint.AtNorth || portConstraint.AtSouth))
			{
				return portConstraint.Side;
			}
			// An edge counts as directed when there is no directedness provider or its value is
			// nonzero.
			if (edgeDirectedness == null || edgeDirectedness.GetDouble(edge) != 0.0)
			{
				bool reversed = edgeData.Reversed;
				int[] span = GetLayerSpan(atSource ? edge.Target : edge.Source, layoutDataProvider, groupHierarchy);
				if (span[1] < topIndex)
				{
					northCount++;
				}
				else if (span[0] > bottomIndex)
				{
					southCount++;
				}
				else if (edgeData.EdgeLayoutDescriptor.DirectGroupContentEdgeRouting)
				{
					// For an overlapping end, an edge leaving the group node along the layout
					// direction (at source and not reversed, or at target and reversed) votes
					// North under direct content routing, and South otherwise.
					if (atSource == !reversed)
					{
						northCount++;
					}
					else
					{
						southCount++;
					}
				}
				else if (atSource == !reversed)
				{
					southCount++;
				}
				else
				{
					northCount++;
				}
			}
			edgeCursor.Next();
		}
		if (northCount > southCount)
		{
			return PortSide.North;
		}
		if (northCount < southCount)
		{
			return PortSide.South;
		}
		return PortSide.Any;
	}

	/// <summary>
	/// Starts from the edge's constraint at the group node and asks the constraint provider for a
	/// default when none is set and one is needed. A side-bound constraint is returned as is.
	/// Otherwise the preferred side wins; failing that, the average layer picks North above the
	/// group's top layer, South below its bottom layer, or else the nearer boundary, with ties
	/// going South. Example: top 2 and bottom 6 with average 4 gives distances 2 and 2, so South;
	/// average 3 gives 1 against 3, so North.
	/// </summary>
	private PortConstraint GetGroupNodeConstraint(GroupNodeInfo groupInfo, Edge edge, ILayoutDataProvider layoutDataProvider, PortConstraintProvider constraintProvider, int averageLayer, PortSide preferredSide)
	{
		IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
		bool atSource = edge.Source == groupInfo.GroupNode;
		PortConstraint portConstraint = (atSource ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint);
		if (portConstraint == null && constraintProvider.NeedsPortConstraint(edge, atSource))
		{
			portConstraint = constraintProvider.AssignPortConstraintDefault(edge, layoutGraph, atSource);
		}
		if (portConstraint != null && !portConstraint.AtAnySide)
		{
			return portConstraint;
		}
		// The new side-bound constraint is strong only when the edge had a strong any-side
		// constraint.
		bool forceCompliance = portConstraint != null && portConstraint.AtAnySide && portConstraint.Strong;
		if (preferredSide != PortSide.Any)
		{
			return PortConstraint.Create(preferredSide, forceCompliance);
		}
		int topIndex = groupInfo.TopLayer.Index;
		int bottomIndex = groupInfo.BottomLayer.Index;
		if (averageLayer < topIndex)
		{
			return PortConstraint.Create(PortSide.North, forceCompliance);
		}
		if (averageLayer > bottomIndex)
		{
			return PortConstraint.Create(PortSide.South, forceCompliance);
		}
		int distanceToTop = Math.Abs(topIndex - averageLayer);
		int distanceToBottom = Math.Abs(bottomIndex - averageLayer);
		return PortConstraint.Create((distanceToTop < distanceToBottom) ? PortSide.North : PortSide.South, forceCompliance);
	}

	/// <summary>
	/// Averages one layer value per edge's opposite end and floors the result; an empty list gives
	/// 0. A plain node adds its layer. A group adds its top if that is at or below this group's
	/// bottom, its bottom if that is at or above this group's top, and otherwise the midpoint of
	/// the overlap. Example: group 2..6 with ends at layer 1 and a group 4..9 gives 1 and 5, so the
	/// average is 3.
	/// </summary>
	private static int GetAverageLayer(Node groupNode, EdgeList edges, ILayoutDataProvider layoutDataProvider, GroupHierarchy groupHierarchy)
	{
		if (edges.IsEmpty())
		{
			return 0;
		}
		GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(groupNode);
		int topIndex = groupInfo.TopLayer.Index;
		int bottomIndex = groupInfo.BottomLayer.Index;
		double sum = 0.0;
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok)
		{
			int[] span = GetLayerSpan(edgeCursor.Edge.Opposite(groupNode), layoutDataProvider, groupHierarchy);
			if (span[0] == span[1])
			{
				sum += (double)span[0];
			}
			else if (span[0] >= bottomIndex)
			{
				sum += (double)span[0];
			}
			else if (span[1] <= topIndex)
			{
				sum += (double)span[1];
			}
			else
			{
				int overlapStart = Math.Max(topIndex, span[0]);
				int overlapEnd = Math.Min(bottomIndex, span[1]);
				sum += (double)(overlapEnd + overlapStart) * 0.5;
			}
			edgeCursor.Next();
		}
		return LangSupport.TruncateToInt(Math.Floor(sum / (double)edges.Count));
	}

	/// <summary>
	/// Returns {top, bottom} layer indices: a group node's layer range, or a plain node's layer
	/// twice.
	/// </summary>
	private static int[] GetLayerSpan(Node node, ILayoutDataProvider layoutDataProvider, GroupHierarchy groupHierarchy)
	{
		if (groupHierarchy.IsGroupNode(node))
		{
			GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(node);
			return new int[2]
			{
				groupInfo.TopLayer.Index,
				groupInfo.BottomLayer.Index
			};
		}
		int layer = layoutDataProvider.GetNodeData(node).Layer;
		return new int[2] { layer, layer };
	}

	/// <summary>
	/// Runs only when some port group id provider is on the graph. For each normal node it groups
	/// the node's edges by PortGroupKey and stores the node's list for ApplyPortGroupConstraints.
	/// In every group of two or more edges, each non-master member is mapped to the representative,
	/// in the source map when the node is its source and otherwise in the target map.
	/// </summary>
	public virtual void MarkMasterEdges(ILayoutDataProvider layoutDataProvider)
	{
		IDataProvider sourcePortGroupIds = layoutGraph.GetDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey);
		IDataProvider targetPortGroupIds = layoutGraph.GetDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey);
		if (sourcePortGroupIds == null && targetPortGroupIds == null)
		{
			return;
		}
		IEdgeMap sourceMasterEdges = Maps.CreateHashedEdgeMap();
		// Both maps are registered before they are filled and stay on the graph until
		// ApplyPortGroupConstraints removes them.
		layoutGraph.AddDataProvider(SourcePortGroupMasterEdgeKey, sourceMasterEdges);
		IEdgeMap targetMasterEdges = Maps.CreateHashedEdgeMap();
		layoutGraph.AddDataProvider(TargetPortGroupMasterEdgeKey, targetMasterEdges);
		HashMap groupsByKey = new HashMap();
		INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			// Only normal nodes are grouped; other nodes get no list and are skipped later.
			if (layoutDataProvider.GetNodeData(node).Type == NodeDataType.Normal)
			{
				ObjectArrayList groups = new ObjectArrayList();
				portGroupsByNode.Set(node, groups);
				for (IEdgeCursor edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
				{
					Edge edge = edgeCursor.Edge;
					PortGroupKey key = CreatePortGroupKey(node, edge, layoutDataProvider);
					if (key == null)
					{
						continue;
					}
					PortGroupEdges groupEdges = (PortGroupEdges)groupsByKey[key];
					if (groupEdges == null)
					{
						groupEdges = new PortGroupEdges(node, layoutDataProvider);
						groupsByKey[key] = groupEdges;
						groups.Add(groupEdges);
					}
					groupEdges.AddEdge(edge);
				}
				IToggleable iterator = groups.GetIterator();
				while (iterator.IsEnabled())
				{
					PortGroupEdges groupEdges = (PortGroupEdges)iterator.GetValue();
					if (groupEdges.GetEdgeCount() <= 1)
					{
						continue;
					}
					// Masters get no entry of their own, so an edge without an entry is either a
					// master or not in a group of two or more edges.
					Edge masterEdge = groupEdges.GetRepresentativeEdge();
					IEdgeCursor groupEdgeCursor = groupEdges.GetEdges();
					while (groupEdgeCursor.Ok)
					{
						Edge edge = groupEdgeCursor.Edge;
						if (edge != masterEdge)
						{
							if (edge.Source == node)
							{
								sourceMasterEdges.Set(edge, masterEdge);
							}
							else
							{
								targetMasterEdges.Set(edge, masterEdge);
							}
						}
						groupEdgeCursor.Next();
					}
				}
			}
			nodeCursor.Next();
		}
	}
}
