/*
 * Lays out family trees made of individual nodes and family nodes, which the FamilyTypeDpKey
 * provider tells apart, on top of a vertical layering layout. ApplyLayoutCore hides existing group
 * nodes and inter-group edges. ConfigureLayoutData and AssignFamilyGroups then split the graph
 * into rows of partners and their family nodes, create one temporary group node per row, and
 * register grouping, port-constraint and multiplexer maps on the graph. The stage chain
 * FamilyGroupAlignmentStage → RecursiveGroupLayout → LayoutMultiplexer → HiddenNodesRestoreStage →
 * TargetPointRecordingStage → TopLayout lays out each row with FamilyPlacementAlgorithm and the
 * whole graph with the top layout. The instance fields are per-run state shared by these nested
 * classes, so the stages only work inside ApplyLayoutCore. At the end DisposeDataProviders clears
 * the maps, hidden elements come back, temporary nodes are removed and the inter-group edges are
 * routed orthogonally.
 */
using System;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;
using zaldaNia.Layout.Router;
using static zaldaNia.Algorithms.Util.Maps;

// Specialized layout for family trees containing siblings and multi-parent or zero-parent
// families.
namespace zaldaNia.Layout.Genealogy
{
	/// <summary>
	/// Layouter that arranges nodes in family trees.
	/// </summary>
	/// <remarks>
	/// Input graphs are assumed to be trees where
	/// family nodes are not connected directly to each other and parent
	/// nodes only have outgoing edges.
	/// Family nodes are defined by the node data provided via
	/// <see cref="F:zaldaNia.Layout.Genealogy.FamilyTreeLayout.FamilyTypeDpKey">FamilyTypeDpKey</see>.
	/// The layout style can be configured via a range of parameters.
	/// <p>
	/// Clients that override methods of this class
	/// should know about
	/// <see cref="M:zaldaNia.Layout.MultiStageLayout.ApplyLayoutCore(zaldaNia.Layout.LayoutGraph)" />
	/// and other general concepts of
	/// <see cref="T:zaldaNia.Layout.MultiStageLayout" />
	/// .
	/// </p>
	/// </remarks>
	public class FamilyTreeLayout : MultiStageLayout
	{
		/// <summary>
		/// Edge map registered under SourceGroupIdDpKey. ConfigureLayoutData gives every out-edge
		/// of a family node the id "CG" plus the family's index, so the edges leaving one family
		/// share a source port. The map is created per run and disposed by DisposeDataProviders.
		/// </summary>
		private IEdgeMap sourceGroupIdMap;
		/// <summary>
		/// Edge map registered under TargetGroupIdDpKey. It holds the same "CG" id, but only on the
		/// first edge from a family into each distinct row, and on edges to children that have no
		/// row id.
		/// </summary>
		private IEdgeMap targetGroupIdMap;
		/// <summary>
		/// Source port constraints for the core layout. Family out-edges get a strong South side,
		/// and edges into loose families found by SplitNodeList get a strong Any side.
		/// </summary>
		private IEdgeMap sourcePortConstraintMap;
		/// <summary>
		/// Target port constraints for the core layout. Family out-edges get a strong North side.
		/// FamilyGroupAlignmentStage clears these constraints for two-parent rows before its first
		/// pass and sets them again before its second pass.
		/// </summary>
		private IEdgeMap targetPortConstraintMap;
		/// <summary>
		/// Maps each row member to the FamilyPlacementAlgorithm instance and is registered under
		/// LayoutMultiplexer.LayoutDpKey. Nodes without an entry use the multiplexer's core layout.
		/// </summary>
		private INodeMap layoutMap;
		/// <summary>
		/// Node ids for the grouping keys: "n" plus the index for every node, and the "GN…" row id
		/// for each created row group node.
		/// </summary>
		private INodeMap nodeIdMap;
		/// <summary>
		/// Maps each row member to the id of its row group. ConfigureLayoutData also reads it to
		/// hand out target group ids once per row.
		/// </summary>
		private INodeMap parentIdMap;
		/// <summary>
		/// Group flags registered under GroupDpKey. Only the row group nodes created in
		/// AssignFamilyGroups are set to true.
		/// </summary>
		private INodeMap groupMap;
		/// <summary>
		/// Insets per row, registered under GroupNodeInsetsDpKey. Each row starts with one zero
		/// Insets instance for all members and the group node. FamilyPlacementAlgorithm replaces
		/// the entry of a row's first individual to reserve room for family nodes placed below.
		/// </summary>
		private INodeMap insetsMap;
		/// <summary>
		/// Out-degree of each family node, taken on the full graph before any edge is hidden. It is
		/// the secondary sort key for families in ArrangeSuccessors.
		/// </summary>
		private INodeMap familyOutDegrees;
		/// <summary>
		/// In-degree, that is the parent count, of each family node, taken before any hiding. The
		/// two-node shortcut in FamilyPlacementAlgorithm reads it.
		/// </summary>
		private INodeMap familyInDegrees;
		/// <summary>
		/// Layout that stacks the generations vertically. It is wrapped by
		/// TargetPointRecordingStage and unwrapped again for from-sketch checks.
		/// </summary>
		private ILayoutAlgorithm topLayout;
		/// <summary>
		/// When true, FamilyPlacementAlgorithm never places a family inline between its parents and
		/// always puts it below the row.
		/// </summary>
		private bool familyNodesAlwaysBelow;
		/// <summary>
		/// VerticalNodeAlignment stored as an int. It sets the core layer alignment and the
		/// vertical positions inside a row.
		/// </summary>
		private int alignment;
		/// <summary>
		/// FamilyMembersSortingPolicy stored as an int, from 0 to 4. Zero allows from-sketch mode
		/// and skips sequence constraints. Policies 2 and 4 place all families at one end of the
		/// row. Policies 3 and 4 flip the side chosen by the Male test.
		/// </summary>
		private int sortingPolicy;
		/// <summary>
		/// Sequence constraints for children of one family. The factory is created only when the
		/// top layout is a HierarchicLayout and the sorting policy is not 0, and it is disposed
		/// after each run.
		/// </summary>
		private ISequenceConstraintFactory sequenceConstraintFactory;

		/// <summary>
		/// Gates from-sketch processing together with sorting policy 0; see ShouldUseFromSketch.
		/// </summary>
		private bool fromSketchAllowed = true;

		private double spacingBetweenFamilyMembers = 30.0;
		private double offsetForFamilyNodes = 10.0;
		private bool partnerlessBelow = true;
		/// <summary>
		/// Marks nodes, by Node.Index, that AssignFamilyGroups has already collected, so each node
		/// ends up in at most one row list.
		/// </summary>
		private bool[] visited;
		/// <summary>
		/// Key for the node data that marks family nodes and the sex of individuals.
		/// ApplyLayoutCore throws if no provider is registered under it.
		/// </summary>
		public static readonly NodeDpKey<FamilyType> FamilyTypeDpKey = new NodeDpKey<FamilyType>(typeof(FamilyTreeLayout), nameof(FamilyTypeDpKey));

		/// <summary>
		/// Row lists from AssignFamilyGroups, each a NodeList with more than one node. Index k
		/// matches groupNodes[k] and the k-th row id.
		/// </summary>
		private ObjectArrayList familyGroups;

		/// <summary>
		/// Temporary row group nodes created for familyGroups, in the same order. ApplyLayoutCore
		/// removes them after the layout.
		/// </summary>
		private NodeList groupNodes;

		/// <summary>
		/// Layout stage that records the absolute target points of all edges after its core layout ran.
		/// </summary>
		internal class TargetPointRecordingStage : LayoutStageBase
		{
			/// <summary>
			/// Absolute target point of each edge, recorded after the core layout. It is filled
			/// only when from-sketch mode applies.
			/// </summary>
			private IEdgeMap targetPoints;
			private readonly FamilyTreeLayout layout;

			/// Creates a new instance of the layout stage and sets the given layout.
			public TargetPointRecordingStage(FamilyTreeLayout layout, ILayoutAlgorithm coreLayout)
				: base(coreLayout)
			{
				this.layout = layout;
				targetPoints = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			}

			public virtual YPoint GetRecordedTargetPoint(Edge edge)
			{
				return (YPoint)targetPoints.Get(edge);
			}

			/// <summary>
			/// Runs the core layout and then visits each edge once, through the in-edges of its
			/// target, to store its absolute target point. MirrorCrossedGroups reads these points
			/// to compare the order of two parents' incoming edges with the order of the parents. A
			/// second pass overwrites them.
			/// </summary>
			public override void ApplyLayout(LayoutGraph graph)
			{
				CoreLayout.ApplyLayout(graph);
				if (layout.ShouldUseFromSketch())
				{
					INodeCursor iNodeCursor = graph.GetNodeCursor();
					while (iNodeCursor.Ok)
					{
						IEdgeCursor iEdgeCursor = iNodeCursor.Node.GetInEdgeCursor(null);
						while (iEdgeCursor.Ok)
						{
							Edge edge = iEdgeCursor.Edge;
							targetPoints.Set(edge, graph.GetTargetPointAbs(edge));
							iEdgeCursor.Next();
						}
						iNodeCursor.Next();
					}
				}
			}
		}

		/// <summary>
		/// Layout stage that mirrors family groups with two parents whose order does not match
		/// the order of their incoming edges and then runs the layout again incrementally.
		/// </summary>
		internal class FamilyGroupAlignmentStage : LayoutStageBase
		{
			private FamilyPlacementAlgorithm placement;

			private TargetPointRecordingStage recordingStage;
			private readonly FamilyTreeLayout layout;

			/// Creates a new instance of the layout stage and sets the given layout.
			internal FamilyGroupAlignmentStage(FamilyTreeLayout layout, ILayoutAlgorithm coreLayout, FamilyPlacementAlgorithm placement, TargetPointRecordingStage recordingStage)
				: base(coreLayout)
			{
				this.layout = layout;
				this.placement = placement;
				this.recordingStage = recordingStage;
			}

			/// <summary>
			/// Counts the in-edges of all non-family members and the family members that have
			/// children. A row qualifies when exactly two edges enter its individuals and at most
			/// one of its families has children. For example, partners A and B each descended from
			/// one family, with one family of their own, give 2 and 1, so the row qualifies.
			/// </summary>
			private bool IsTwoParentGroup(NodeList nodes, IDataProvider familyTypes)
			{
				int parentEdgeCount = 0;
				int familiesWithChildren = 0;
				INodeCursor iNodeCursor = nodes.Nodes();
				while (iNodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node node = iNodeCursor.Node;
					if (FamilyType.Family.Equals(familyTypes.Get(node)))
					{
						if (node.OutDegree > 0)
						{
							familiesWithChildren++;
						}
					}
					else
					{
						parentEdgeCount += node.InDegree;
					}
					iNodeCursor.Next();
				}
				return familiesWithChildren <= 1 && parentEdgeCount == 2;
			}

			/// <summary>
			/// Marks qualifying rows and removes the target port constraints on edges into their
			/// individuals. The first pass can then attach those edges without a fixed port, and
			/// the recorded target points show where they arrive.
			/// </summary>
			private void MarkTwoParentGroups(GroupingSupport groupingSupport, LayoutGraph graph, INodeMap marked)
			{
				IDataProvider dataProvider = graph.GetDataProvider(FamilyTreeLayout.FamilyTypeDpKey);
				INodeCursor iNodeCursor = layout.groupNodes.Nodes();
				while (iNodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node groupNode = iNodeCursor.Node;
					NodeList children = groupingSupport.GetChildren(groupNode);
					if (IsTwoParentGroup(children, dataProvider))
					{
						marked.SetBool(groupNode, true);
						INodeCursor childCursor = children.Nodes();
						while (childCursor.Ok)
						{
							zaldaNia.Algorithms.Node child = childCursor.Node;
							if (!FamilyType.Family.Equals(dataProvider.Get(child)))
							{
								IEdgeCursor iEdgeCursor = child.GetInEdgeCursor(null);
								while (iEdgeCursor.Ok)
								{
									layout.targetPortConstraintMap.Set(iEdgeCursor.Edge, null);
									iEdgeCursor.Next();
								}
							}
							childCursor.Next();
						}
					}
					iNodeCursor.Next();
				}
			}

			/// <summary>
			/// In each marked row, takes the first two individuals that have in-edges and compares
			/// their center order with the x order of their recorded incoming target points. If the
			/// orders disagree, every row member is mirrored inside the group's bounding box. For
			/// example, with box X 100 and width 200, a center at 120 moves to 100 + 200 − 20 =
			/// 280.
			/// </summary>
			private void MirrorCrossedGroups(LayoutGraph graph, GroupingSupport groupingSupport, IDataProvider marked, TargetPointRecordingStage stage)
			{
				IDataProvider dataProvider = graph.GetDataProvider(FamilyTreeLayout.FamilyTypeDpKey);
				INodeCursor iNodeCursor = layout.groupNodes.Nodes();
				while (iNodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node groupNode = iNodeCursor.Node;
					if (marked.GetBool(groupNode))
					{
						NodeList children = groupingSupport.GetChildren(groupNode);
						zaldaNia.Algorithms.Node firstParent = null;
						zaldaNia.Algorithms.Node secondParent = null;
						INodeCursor childCursor = children.Nodes();
						while (childCursor.Ok)
						{
							zaldaNia.Algorithms.Node child = childCursor.Node;
							if (!FamilyType.Family.Equals(dataProvider.Get(child)) && child.InDegree > 0)
							{
								if (firstParent == null)
								{
									firstParent = child;
								}
								else
								{
									secondParent = child;
								}
							}
							childCursor.Next();
						}
						if (firstParent != null && secondParent != null)
						{
							double centerX = graph.GetCenterX(firstParent);
							double centerX2 = graph.GetCenterX(secondParent);
							YPoint pt = stage.GetRecordedTargetPoint(firstParent.FirstInEdge);
							double targetX = pt.X;
							YPoint pt2 = stage.GetRecordedTargetPoint(secondParent.FirstInEdge);
							double targetX2 = pt2.X;
							if (centerX > centerX2 && targetX < targetX2 || centerX < centerX2 && targetX > targetX2)
							{
								YRectangle boundingBox = graph.GetBoundingBox(groupNode);
								INodeCursor mirrorCursor = children.Nodes();
								while (mirrorCursor.Ok)
								{
									zaldaNia.Algorithms.Node node = mirrorCursor.Node;
									double x = boundingBox.X + boundingBox.Width - (graph.GetCenterX(node) - boundingBox.X);
									graph.SetCenter(node, x, graph.GetCenterY(node));
									mirrorCursor.Next();
								}
							}
						}
					}
					iNodeCursor.Next();
				}
			}

			/// <summary>
			/// Restores what MarkTwoParentGroups removed for marked rows: a target point at the top
			/// center of each individual and a strong North constraint. For example, a child of
			/// height 40 gets the relative point (0, −20).
			/// </summary>
			private void FixTargetPorts(LayoutGraph graph, GroupingSupport groupingSupport, IDataProvider marked)
			{
				IDataProvider dataProvider = graph.GetDataProvider(FamilyTreeLayout.FamilyTypeDpKey);
				INodeCursor iNodeCursor = layout.groupNodes.Nodes();
				while (iNodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node groupNode = iNodeCursor.Node;
					if (marked.GetBool(groupNode))
					{
						INodeCursor childCursor = groupingSupport.GetChildren(groupNode).Nodes();
						while (childCursor.Ok)
						{
							zaldaNia.Algorithms.Node child = childCursor.Node;
							if (!FamilyType.Family.Equals(dataProvider.Get(child)))
							{
								IEdgeCursor iEdgeCursor = child.GetInEdgeCursor(null);
								while (iEdgeCursor.Ok)
								{
									Edge edge = iEdgeCursor.Edge;
									graph.SetTargetPointRel(edge, new YPoint(0.0, 0.0 - graph.GetNodeLayout(child).Height / 2.0));
									layout.targetPortConstraintMap.Set(edge, PortConstraint.Create(PortSide.North, true));
									iEdgeCursor.Next();
								}
							}
							childCursor.Next();
						}
					}
					iNodeCursor.Next();
				}
			}

			/// <summary>
			/// Without from-sketch mode this is a plain single pass. Otherwise it marks rows, runs
			/// the chain once, mirrors crossed rows, fixes ports, and runs the chain again
			/// incrementally so the corrected positions become the sketch.
			/// </summary>
			public override void ApplyLayout(LayoutGraph graph)
			{
				if (!layout.ShouldUseFromSketch())
				{
					CoreLayout.ApplyLayout(graph);
					return;
				}
				GroupingSupport groupingSupport = new GroupingSupport(graph);
				INodeMap marked = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
				MarkTwoParentGroups(groupingSupport, graph, marked);
				CoreLayout.ApplyLayout(graph);
				MirrorCrossedGroups(graph, groupingSupport, marked, recordingStage);
				FixTargetPorts(graph, groupingSupport, marked);
				// HiddenNodesRestoreStage removes everything under the four grouping keys after
				// each run, so the row insets must be registered again before the second pass.
				graph.AddDataProvider(GroupingKeys.GroupNodeInsetsDpKey, layout.insetsMap);
				// recordingStage.CoreLayout is TopLayout, and ShouldUseFromSketch has already
				// confirmed that it is a HierarchicLayout after at most one stage is unwrapped, so
				// the cast holds.
				ILayoutAlgorithm layoutCore = recordingStage.CoreLayout;
				if (layoutCore is ILayoutStage)
				{
					layoutCore = ((ILayoutStage)layoutCore).CoreLayout;
				}
				HierarchicLayout hierarchicLayout = (HierarchicLayout)layoutCore;
				// Both the hierarchic layout and the row placement switch to incremental for the
				// second pass, which keeps the current x order, and are switched back afterwards.
				hierarchicLayout.LayoutMode = LayoutMode.Incremental;
				placement.SetIncremental(true);
				CoreLayout.ApplyLayout(graph);
				hierarchicLayout.LayoutMode = LayoutMode.FromScratch;
				placement.SetIncremental(false);
				graph.RemoveDataProvider(HierarchicLayout.IncrementalHintsDpKey);
				groupingSupport.Dispose();
			}
		}

		/// <summary>
		/// Layout stage that temporarily restores the hidden nodes and the original grouping data
		/// while its core layout runs.
		/// </summary>
		private sealed class HiddenNodesRestoreStage : LayoutStageBase
		{
			private readonly LayoutGraphHider hider;

			private readonly IDataProvider groupProvider;

			private readonly INodeMap groupFlags;

			private readonly INodeMap parentIds;

			private readonly INodeMap nodeIds;

			private readonly INodeMap groupInsets;

			/// Creates a new instance of the layout stage and sets the given coreLayout.
			public HiddenNodesRestoreStage(LayoutGraphHider hider, IDataProvider groupProvider, INodeMap groupFlags, INodeMap parentIds, INodeMap nodeIds, INodeMap groupInsets, TargetPointRecordingStage coreLayout)
				: base(coreLayout)
			{
				this.hider = hider;
				this.groupProvider = groupProvider;
				this.groupFlags = groupFlags;
				this.parentIds = parentIds;
				this.nodeIds = nodeIds;
				this.groupInsets = groupInsets;
			}

			/// <summary>
			/// Original group nodes and added common group nodes stay hidden except while the core
			/// layout runs. The stage collects the hidden set, unhides it, registers the original
			/// grouping data when the input had grouping, runs the core layout, and then hides
			/// exactly the same nodes again. It removes the four grouping keys in every case.
			/// </summary>
			public override void ApplyLayout(LayoutGraph graph)
			{
				NodeList hiddenNodes = new NodeList(hider.GetHiddenNodeCursor());
				hider.UnhideAll();
				if (groupProvider != null)
				{
					graph.AddDataProvider(GroupingKeys.GroupDpKey, groupFlags);
					graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, parentIds);
					graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIds);
					graph.AddDataProvider(GroupingKeys.GroupNodeInsetsDpKey, groupInsets);
				}
				ApplyLayoutCore(graph);
				hider.Hide(hiddenNodes);
				graph.RemoveDataProvider(GroupingKeys.GroupDpKey);
				graph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
				graph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
				graph.RemoveDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
			}
		}

		/// <summary>
		/// Key for the visited set of IsOnlyConnectedDownward. Two keys are equal only when both
		/// nodes are the same in the same order. The hash is 31 × hash(first) + hash(second).
		/// </summary>
		private sealed class NodePairKey
		{
			private readonly zaldaNia.Algorithms.Node first;

			private readonly zaldaNia.Algorithms.Node second;

			internal NodePairKey(zaldaNia.Algorithms.Node first, zaldaNia.Algorithms.Node second)
			{
				this.first = first;
				this.second = second;
			}

			public override bool Equals(object other)
			{
				if (this == other)
				{
					return true;
				}
				if (other != null && !(GetType() != other.GetType()))
				{
					NodePairKey key = (NodePairKey)other;
					if (second != key.second)
					{
						return false;
					}
					if (first != key.first)
					{
						return false;
					}
					return true;
				}
				return false;
			}

			public override int GetHashCode()
			{
				int hash = first.GetHashCode();
				return 31 * hash + second.GetHashCode();
			}
		}

		/// <summary>
		/// Arranges the members of a family group in a row, with the family nodes placed between
		/// or below the individuals they connect.
		/// </summary>
		internal class FamilyPlacementAlgorithm : ILayoutAlgorithm
		{
			/// <summary>
			/// Comparator for successor nodes.
			/// </summary>
			internal class IntKeyComparer : IComparer<object>
			{
				/// <summary>
				/// The first data provider compared; ties go to the second one.
				/// </summary>
				private IDataProvider primaryKeys;

				private IDataProvider secondaryKeys;

				private readonly FamilyPlacementAlgorithm owner;

				/// Creates a new comparator instance that sorts based on the two given data maps.
				internal IntKeyComparer(FamilyPlacementAlgorithm owner, IDataProvider primaryKeys, IDataProvider secondaryKeys)
				{
					this.owner = owner;
					this.primaryKeys = primaryKeys;
					this.secondaryKeys = secondaryKeys;
				}

				/// Sorts nodes by the values of the two given data maps.
				public virtual int Compare(object edge1, object edge2)
				{
					// Sorts ascending by the primary int and then by the secondary int. For
					// example, branch sizes 3 and 3 with out-degrees 1 and 2 put the first node
					// first. The parameters are nodes despite their names.
					int result = Comparers.CompareInts(primaryKeys.GetInt(edge1), primaryKeys.GetInt(edge2));
					if (result != 0)
					{
						return result;
					}
					return Comparers.CompareInts(secondaryKeys.GetInt(edge1), secondaryKeys.GetInt(edge2));
				}
			}

			/// <summary>
			/// Comparator that orders nodes by their horizontal center.
			/// </summary>
			internal class CenterXComparer : IComparer<object>
			{
				private LayoutGraph graph;

				private readonly FamilyPlacementAlgorithm owner;

				/// Creates a new comparator instance that sorts based on the given graph.
				internal CenterXComparer(FamilyPlacementAlgorithm owner, LayoutGraph graph)
				{
					this.owner = owner;
					this.graph = graph;
				}

				/// Sorts nodes depending on their horizontal positions.
				public virtual int Compare(object edge1, object edge2)
				{
					// Used in incremental mode so that a row keeps the left-to-right order from
					// the previous pass.
					return Comparers.Compare(graph.GetCenterX((zaldaNia.Algorithms.Node)edge1), graph.GetCenterX((zaldaNia.Algorithms.Node)edge2));
				}
			}

			/// <summary>
			/// When true, ApplyLayout takes the row order from the current x positions and skips
			/// ArrangeSuccessors.
			/// </summary>
			private bool incremental;

			private IntKeyComparer successorComparer;

			/// <summary>
			/// Branch size per family, filled by ArrangeSuccessors and used as the primary sort key
			/// for successors.
			/// </summary>
			private INodeMap branchSizes;
			private readonly FamilyTreeLayout layout;

			/// <summary>
			/// Must be created after CalculateFamilyOutDegrees, because the comparer captures the
			/// familyOutDegrees map at construction.
			/// </summary>
			internal FamilyPlacementAlgorithm(FamilyTreeLayout layout)
			{
				this.layout = layout;
				incremental = false;
				branchSizes = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
				successorComparer = new IntKeyComparer(this, branchSizes, layout.familyOutDegrees);
			}

			public virtual bool IsIncremental()
			{
				return incremental;
			}

			public virtual void SetIncremental(bool incremental)
			{
				this.incremental = incremental;
			}

			/// <summary>
			/// Lays out the subgraph of one row in coordinates around y = 0. It fixes the row
			/// order, places nodes left to right, decides for each family whether it sits inline
			/// between its parents or below the row, stacks the families below, routes edges to
			/// them, and stores the space used below in the first individual's insets.
			/// </summary>
			public virtual void ApplyLayout(LayoutGraph graph)
			{
				if (graph.NodeCount == 1)
				{
					return;
				}
				// A row with one individual and one family that has fewer than two parents is
				// stacked vertically. For example, an individual 60×40, a family 10×10 and offset
				// 10 put the individual at (−30, 0) and the family at (−5, 50), with edge ports at
				// both centers.
				if (graph.NodeCount == 2 && layout.partnerlessBelow && layout.familyInDegrees.GetInt(graph.FirstNode) < 2 && layout.familyInDegrees.GetInt(graph.LastNode) < 2)
				{
					zaldaNia.Algorithms.Node individual = null;
					zaldaNia.Algorithms.Node family = null;
					INodeCursor nodeCursor = graph.GetNodeCursor();
					while (nodeCursor.Ok)
					{
						zaldaNia.Algorithms.Node node = nodeCursor.Node;
						if (!FamilyType.Family.Equals(graph.GetDataProvider(FamilyTreeLayout.FamilyTypeDpKey).Get(node)))
						{
							individual = node;
						}
						else
						{
							family = node;
						}
						nodeCursor.Next();
					}
					if (individual != null && family != null)
					{
						INodeLayout individualLayout = graph.GetNodeLayout(individual);
						INodeLayout familyLayout = graph.GetNodeLayout(family);
						individualLayout.SetLocation(0.0 - individualLayout.Width / 2.0, 0.0);
						familyLayout.SetLocation(0.0 - familyLayout.Width / 2.0, individualLayout.Height + layout.offsetForFamilyNodes);
						IEdgeCursor inEdgeCursor = family.GetInEdgeCursor(null);
						while (inEdgeCursor.Ok)
						{
							Edge edge = inEdgeCursor.Edge;
							IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
							edgeLayout.ClearPoints();
							edgeLayout.SourcePoint = new YPoint(0.0, 0.0);
							edgeLayout.TargetPoint = new YPoint(0.0, 0.0);
							inEdgeCursor.Next();
						}
						Insets individualInsets = (Insets)layout.insetsMap.Get(individual);
						// Sets the individual's bottom inset to −(offset + family height), which
						// is −20 in the example above.
						Insets newInsets = new Insets(individualInsets.Top, individualInsets.left, -layout.offsetForFamilyNodes - graph.GetNodeLayout(family).Height, individualInsets.right);
						layout.insetsMap.Set(individual, newInsets);
						return;
					}
				}
				NodeList row = new NodeList();
				if (incremental)
				{
					// The incremental order follows the existing center x of the nodes.
					row.AddAll(graph.GetNodeCursor());
					row.Sort(new CenterXComparer(this, graph));
				}
				else
				{
					NodeList remainingIndividuals = new NodeList();
					NodeList remainingFamilies = new NodeList();
					INodeCursor nodeCursor2 = graph.GetNodeCursor();
					while (nodeCursor2.Ok)
					{
						zaldaNia.Algorithms.Node node = nodeCursor2.Node;
						if (!FamilyType.Family.Equals(graph.GetDataProvider(FamilyTreeLayout.FamilyTypeDpKey).Get(node)))
						{
							remainingIndividuals.Add(node);
						}
						else
						{
							remainingFamilies.Add(node);
						}
						nodeCursor2.Next();
					}
					// Starts from the first individual with the most successors. The comparison is
					// strict, so earlier individuals win ties.
					zaldaNia.Algorithms.Node root = null;
					int maxSuccessors = 0;
					for (int i = 0; i < remainingIndividuals.Count; i++)
					{
						zaldaNia.Algorithms.Node candidate = (zaldaNia.Algorithms.Node)remainingIndividuals[i];
						if (candidate.GetSuccessorCursor().Size > maxSuccessors)
						{
							maxSuccessors = candidate.GetSuccessorCursor().Size;
							root = candidate;
						}
					}
					remainingIndividuals.Remove(root);
					row.Add(root);
					ArrangeSuccessors(remainingIndividuals, remainingFamilies, row, root);
				}
				NodeList rowFamilies = new NodeList();
				NodeList rowIndividuals = new NodeList();
				ObjectArrayList familyIndices = new ObjectArrayList();
				// x is an int, so each advance drops fractions. An individual 60.5 wide advances x
				// by 60.
				int x = 0;
				double maxHeight = 0.0;
				double minHeight = double.MaxValue;
				for (int index = 0; index < row.Count; index++)
				{
					zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node)row[index];
					INodeLayout nodeLayout = graph.GetNodeLayout(node);
					if (FamilyType.Family.Equals(graph.GetDataProvider(FamilyTreeLayout.FamilyTypeDpKey).Get(node)))
					{
						rowFamilies.Add(node);
						familyIndices.Add(index);
						// A family gets a slot of max(1.5 × width, spacing) and is offset by
						// max((spacing − width) / 2, width / 4). With spacing 30 and width 10 the
						// offset is 10 and the slot 30, which centers the family in the slot.
						nodeLayout.SetLocation(x + Math.Max((layout.spacingBetweenFamilyMembers - nodeLayout.Width) / 2.0, nodeLayout.Width / 4.0), (0.0 - nodeLayout.Height) / 2.0);
						x = (int)(x + Math.Max(nodeLayout.Width * 1.5, layout.spacingBetweenFamilyMembers));
					}
					else
					{
						rowIndividuals.Add(node);
						minHeight = Math.Min(nodeLayout.Height, minHeight);
						maxHeight = Math.Max(nodeLayout.Height, maxHeight);
						nodeLayout.SetLocation(x, (0.0 - nodeLayout.Height) / 2.0);
						x = (int)(x + nodeLayout.Width);
					}
				}
				// Individuals start vertically centered on y = 0. For Bottom, all bottoms move to
				// minHeight / 2. For Top, all tops move to −minHeight / 2; with minHeight 30 the
				// tops sit at −15.
				if (layout.alignment != (int) VerticalNodeAlignment.Center)
				{
					for (int i = 0; i < rowIndividuals.Count; i++)
					{
						INodeLayout nodeLayout = graph.GetNodeLayout(rowIndividuals[i]);
						if (layout.alignment == (int) VerticalNodeAlignment.Bottom)
						{
							nodeLayout.SetLocation(nodeLayout.X, 0.0 - (nodeLayout.Height - minHeight / 2.0));
						}
						else
						{
							nodeLayout.SetLocation(nodeLayout.X, (0.0 - minHeight) / 2.0);
						}
					}
				}
				// belowRow[i] is 1 where the family at row position i is placed below the row.
				// lastIndex starts at −2, so the first family is never treated as adjacent to a
				// previous one.
				int[] belowRow = new int[row.Count];
				int lastIndex = -2;
				for (int i = 0; i < rowFamilies.Count; i++)
				{
					zaldaNia.Algorithms.Node family = (zaldaNia.Algorithms.Node)rowFamilies[i];
					bool placeBelow = false;
					int index = (int)familyIndices[i];
					// A family goes below when forced, when the family just before it is directly
					// adjacent and inline, or when any parent is more than two positions away.
					// Parents at positions 2 and 4 keep a family at 3 inline, but a parent at 0
					// does not.
					if (!layout.familyNodesAlwaysBelow && (lastIndex != index - 1 || belowRow[lastIndex] != 0))
					{
						INodeCursor predecessorCursor = family.GetPredecessorCursor();
						while (predecessorCursor.Ok)
						{
							zaldaNia.Algorithms.Node parent = predecessorCursor.Node;
							if (Math.Abs(row.IndexOf(parent) - index) > 2)
							{
								placeBelow = true;
								break;
							}
							predecessorCursor.Next();
						}
					}
					else
					{
						placeBelow = true;
					}
					if (placeBelow)
					{
						belowRow[index] = 1;
					}
					else
					{
						// An inline family takes its parents' edges straight into its center.
						// Without Center alignment, each source point is set absolutely at the
						// parent's center x on the row's middle line y = 0.
						YPoint point = new YPoint(0.0, 0.0);
						IEdgeCursor inEdgeCursor = family.GetInEdgeCursor(null);
						while (inEdgeCursor.Ok)
						{
							Edge edge = inEdgeCursor.Edge;
							IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
							edgeLayout.ClearPoints();
							if (layout.alignment == (int) VerticalNodeAlignment.Center)
							{
								edgeLayout.SourcePoint = point;
							}
							else
							{
								INodeLayout sourceLayout = graph.GetNodeLayout(edge.Source);
								graph.SetSourcePointAbs(edge, new YPoint(sourceLayout.X + sourceLayout.Width / 2.0, 0.0));
							}
							edgeLayout.TargetPoint = point;
							inEdgeCursor.Next();
						}
						// Inline families leave the list, so only below families are moved down
						// next. The i-- step keeps the loop on the element that follows.
						rowFamilies.RemoveCellAt(i);
						familyIndices.RemoveAt(i);
						i--;
					}
					lastIndex = index;
				}
				// rowBottom is the lowest bottom among the individuals: maxHeight / 2 for Center,
				// minHeight / 2 for Bottom, and maxHeight − minHeight / 2 for Top.
				double rowBottom = maxHeight / 2.0;
				if (layout.alignment == (int) VerticalNodeAlignment.Bottom)
				{
					rowBottom = minHeight / 2.0;
				}
				else if (layout.alignment == (int) VerticalNodeAlignment.Top)
				{
					rowBottom = maxHeight - minHeight / 2.0;
				}
				double lowest = rowBottom;
				for (int i = 0; i < rowFamilies.Count; i++)
				{
					zaldaNia.Algorithms.Node family = (zaldaNia.Algorithms.Node)rowFamilies[i];
					int index = (int)familyIndices[i];
					// The level is the largest number of below slots between the family and any of
					// its parents, counting both ends, so it is at least 1. A deeper level moves
					// the family down one step of family height plus offset.
					int level = 0;
					INodeCursor predecessorCursor = family.GetPredecessorCursor();
					while (predecessorCursor.Ok)
					{
						int parentIndex = row.IndexOf(predecessorCursor.Node);
						int from = Math.Min(index, parentIndex);
						int to = Math.Max(index, parentIndex);
						int sum = 0;
						for (int k = from; k <= to; k++)
						{
							sum += belowRow[k];
						}
						level = Math.Max(sum, level);
						predecessorCursor.Next();
					}
					INodeLayout familyLayout = graph.GetNodeLayout(family);
					// With rowBottom 20, offset 10 and family height 10, level 1 gives y 30 and
					// level 2 gives y 50.
					double y = rowBottom + layout.offsetForFamilyNodes + (familyLayout.Height + layout.offsetForFamilyNodes) * (double)(level - 1);
					familyLayout.SetLocation(familyLayout.X, y);
					lowest = Math.Max(lowest, y + familyLayout.Height);
				}
				for (int i = 0; i < rowIndividuals.Count; i++)
				{
					zaldaNia.Algorithms.Node individual = (zaldaNia.Algorithms.Node)rowIndividuals[i];
					int individualIndex = row.IndexOf(individual);
					int count = 0;
					EdgeList edgesBelow = new EdgeList();
					IEdgeCursor outEdgeCursor = individual.GetOutEdgeCursor(null);
					while (outEdgeCursor.Ok)
					{
						Edge edge = outEdgeCursor.Edge;
						int targetIndex = row.IndexOf(edge.Target);
						if (belowRow[targetIndex] > 0)
						{
							edgesBelow.Add(edge);
							count++;
						}
						outEdgeCursor.Next();
					}
					// Edges to below families leave the individual's bottom side at offsets spaced
					// width / (count + 1) apart. Each edge bends at the target's vertical center
					// and ends at the target's center.
					if (count > 0)
					{
						double step = graph.GetNodeLayout(individual).Width / (double)(count + 1);
						int[] distances = new int[edgesBelow.Count];
						double[] offsets = new double[edgesBelow.Count];
						for (int j = 0; j < edgesBelow.Count; j++)
						{
							// A target to the right gets 2 × row length subtracted, so it ranks
							// below every target to the left. In the pairwise loop a smaller
							// distance gets a larger offset.
							distances[j] = row.IndexOf(((Edge)edgesBelow[j]).Target) - individualIndex;
							if (distances[j] > 0)
							{
								distances[j] -= row.Count * 2;
							}
							// Example: individual at index 2, width 60, targets at 1 and 4, row
							// length 6. The step is 20 and the distances are −1 and 2 − 12 = −10,
							// so the offsets are 20 and 40.
							offsets[j] = step;
							for (int l = 0; l < j; l++)
							{
								if (distances[j] > distances[l])
								{
									offsets[l] += step;
								}
								else
								{
									offsets[j] += step;
								}
							}
						}
						for (int j = 0; j < edgesBelow.Count; j++)
						{
							Edge edge = (Edge)edgesBelow[j];
							IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
							edgeLayout.ClearPoints();
							edgeLayout.TargetPoint = new YPoint(0.0, 0.0);
							double offset = offsets[j];
							INodeLayout targetLayout = graph.GetNodeLayout(edge.Target);
							double bendY = targetLayout.Y + targetLayout.Height / 2.0;
							INodeLayout individualLayout = graph.GetNodeLayout(individual);
							edgeLayout.SourcePoint = new YPoint(offset - individualLayout.Width / 2.0, 0.0);
							edgeLayout.AddPoint(individualLayout.X + offset, bendY);
						}
					}
				}
				// The space that families take below the row, lowest − rowBottom, is written into
				// the first individual's insets: as the top inset for Center, or as bottom =
				// rowBottom − lowest for Bottom.
				Insets rowInsets = (Insets)layout.insetsMap.Get(rowIndividuals[0]);
				double top = rowInsets.Top;
				double bottom = rowInsets.bottom;
				if (rowInsets != null && layout.alignment == (int) VerticalNodeAlignment.Center)
				{
					top = lowest - rowBottom;
				}
				else if (rowInsets != null && layout.alignment == (int) VerticalNodeAlignment.Bottom)
				{
					bottom = rowBottom - lowest;
				}
				layout.insetsMap.Set(rowIndividuals[0], new Insets(top, rowInsets.left, bottom, rowInsets.right));
			}

			/// <summary>
			/// Builds the row order recursively from one placed individual. The individual's
			/// unplaced families are sorted by branch size and out-degree and inserted next to it
			/// according to the sorting policy. Each family's other parent then goes on the far
			/// side of the family, and the method recurses on those partners.
			/// </summary>
			private void ArrangeSuccessors(NodeList individuals, NodeList families, NodeList row, zaldaNia.Algorithms.Node individual)
			{
				NodeList successors = new NodeList();
				INodeCursor successorCursor = individual.GetSuccessorCursor();
				while (successorCursor.Ok)
				{
					zaldaNia.Algorithms.Node successor = successorCursor.Node;
					// Remove succeeds only for families not placed yet, so each family is inserted
					// once.
					if (families.Remove(successor))
					{
						int size = CountBranchSize(successor, individual, new NodeList(individual));
						branchSizes.SetInt(successor, size);
						successors.Add(successor);
					}
					successorCursor.Next();
				}
				successors.Sort(successorComparer);
				IDataProvider dataProvider = individual.Graph.GetDataProvider(FamilyTreeLayout.FamilyTypeDpKey);
				bool atEnd = false;
				// The single family of the individual at the right end is placed to its right.
				if (successors.Count == 1 && row.IndexOf(individual) == row.Count - 1)
				{
					atEnd = true;
				}
				// Under policies 2 and 4, a family is appended when (policy is 4) equals
				// (individual is Male) and prepended otherwise. For example, policy 4 with a male
				// individual appends, and policy 2 with a male individual prepends.
				if (layout.sortingPolicy != 2 && layout.sortingPolicy != 4)
				{
					// Policies 1 and 3 apply the same side rule, with policy 3 as the test, but
					// only when the very first individual has exactly one family.
					if (layout.sortingPolicy != 0 && row.Count == 1 && successors.Count == 1)
					{
						if (layout.sortingPolicy == 3 == FamilyType.Male.Equals(dataProvider.Get(individual)))
						{
							row.Add(successors[0]);
						}
						else
						{
							row.Insert(0, successors[0]);
						}
					}
					else
					{
						// Families alternate: even indices go to the left, odd ones to the right.
						// after grows each time because a left insert shifts the individual. For A
						// with f0, f1, f2 the result is f2, f0, A, f1.
						int before = row.IndexOf(individual);
						int after = row.IndexOf(individual) + 1;
						for (int i = 0; i < successors.Count; i++)
						{
							if (i % 2 == 0 && !atEnd)
							{
								row.Insert(before, successors[i]);
							}
							else
							{
								row.Insert(after, successors[i]);
							}
							after++;
						}
					}
				}
				else
				{
					for (int i = 0; i < successors.Count; i++)
					{
						if (layout.sortingPolicy == 4 == FamilyType.Male.Equals(dataProvider.Get(individual)))
						{
							row.Add(successors[i]);
						}
						else
						{
							row.Insert(0, successors[i]);
						}
					}
				}
				NodeList partners = new NodeList();
				for (int j = 0; j < successors.Count; j++)
				{
					bool hasOtherParent = false;
					zaldaNia.Algorithms.Node family = (zaldaNia.Algorithms.Node)successors[j];
					zaldaNia.Algorithms.Node partner = null;
					INodeCursor predecessorCursor = family.GetPredecessorCursor();
					while (predecessorCursor.Ok)
					{
						// If the family has no other parent, partner ends as the individual
						// itself, which is no longer in individuals, so neither branch below
						// applies.
						partner = predecessorCursor.Node;
						if (partner != individual)
						{
							hasOtherParent = true;
							break;
						}
						predecessorCursor.Next();
					}
					// A partner not placed yet goes on the side of the family away from the
					// individual.
					if (individuals.Remove(partner))
					{
						partners.Add(partner);
						int familyIndex = row.IndexOf(family);
						if (row.IndexOf(individual) > familyIndex)
						{
							row.Insert(row.IndexOf(family), partner);
						}
						else
						{
							row.Insert(row.IndexOf(family) + 1, partner);
						}
					}
					else if (hasOtherParent)
					{
						// When the other parent is already placed, the family is moved just left
						// of the rightmost of its parents' positions after its own removal.
						int position = 0;
						row.Remove(family);
						INodeCursor parentCursor = family.GetPredecessorCursor();
						while (parentCursor.Ok)
						{
							position = Math.Max(row.IndexOf(parentCursor.Node), position);
							parentCursor.Next();
						}
						row.Insert(position, family);
					}
				}
				// Partners are handled only after all of this individual's families are placed, so
				// their families are inserted around a fixed row.
				for (int k = 0; k < partners.Count; k++)
				{
					ArrangeSuccessors(individuals, families, row, (zaldaNia.Algorithms.Node)partners[k]);
				}
			}

			/// <summary>
			/// Counts the family plus every family reachable through its other parents, without
			/// passing the given parent. For example, f with parents A and B, where B also has g
			/// with C, and C has h, gives 1 + (1 + 1) = 3. visitedParents stops loops through
			/// shared parents.
			/// </summary>
			private int CountBranchSize(zaldaNia.Algorithms.Node family, zaldaNia.Algorithms.Node parent, NodeList visitedParents)
			{
				int count = 1;
				INodeCursor predecessorCursor = family.GetPredecessorCursor();
				while (predecessorCursor.Ok)
				{
					zaldaNia.Algorithms.Node otherParent = predecessorCursor.Node;
					if (otherParent != parent && visitedParents.IndexOf(otherParent) == -1)
					{
						visitedParents.Add(otherParent);
						INodeCursor successorCursor = otherParent.GetSuccessorCursor();
						while (successorCursor.Ok)
						{
							zaldaNia.Algorithms.Node otherFamily = successorCursor.Node;
							if (otherFamily != family)
							{
								count += CountBranchSize(otherFamily, otherParent, visitedParents);
							}
							successorCursor.Next();
						}
					}
					predecessorCursor.Next();
				}
				return count;
			}
		}

		/// <summary>
		/// Creates a new instance with a default top layout.
		/// </summary>
		public FamilyTreeLayout()
		{
			// The layout manages grouping itself, so the hide-groups stage is switched off.
			sequenceConstraintFactory = null;
			HideGroupsStageEnabled = false;
			((zaldaNia.Layout.OrientationLayout)OrientationLayout).MirrorMode = MirrorModes.BottomToTop | MirrorModes.LeftToRight;
			// The default top layout uses the current alignment; a later set of Alignment updates
			// its layer alignment.
			topLayout = CreateDefaultTopLayout();
		}

		/// <summary>
		/// Gets or sets the core layout algorithm.
		/// </summary>
		/// <value><see cref="T:zaldaNia.Layout.Hierarchic.HierarchicLayout"/> by default.</value>
		/// <remarks>
		/// Note that
		/// <see cref="P:zaldaNia.Layout.Genealogy.FamilyTreeLayout.TopLayout">TopLayout</see>
		/// must be a layout algorithm that lays
		/// out the graph vertically, e.g. a layering algorithm that defines a node layering in y-coordinates such
		/// an instance of
		/// <see cref="T:zaldaNia.Layout.Hierarchic.HierarchicLayout">HierarchicLayout</see>
		/// .
		/// Setting <c>null</c> restores the default.
		/// </remarks>
		public virtual ILayoutAlgorithm TopLayout
		{
			get
			{
				return topLayout;
			}
			set
			{
				// A null value makes a new default layout based on the current alignment.
				if (value == null)
				{
					topLayout = CreateDefaultTopLayout();
				}
				else
				{
					topLayout = value;
				}
			}
		}

		/// <summary>
		/// Creates a default top layout.
		/// </summary>
		private ILayoutAlgorithm CreateDefaultTopLayout()
		{
			HierarchicLayout hierarchicLayout = new HierarchicLayout();
			EdgeLayoutDescriptor edgeLayoutDescriptor = hierarchicLayout.EdgeLayoutDescriptor;
			// Orthogonal routing with a first segment of at least 60 and a last segment of at
			// least 20. The layer alignment is 0, 0.5 or 1 for Top, Center and Bottom; any other
			// value leaves the descriptor unchanged.
			edgeLayoutDescriptor.RoutingStyle = new RoutingStyle(EdgeRoutingStyle.Orthogonal);
			edgeLayoutDescriptor.MinimumFirstSegmentLength = 60.0;
			edgeLayoutDescriptor.MinimumLastSegmentLength = 20.0;
			NodeLayoutDescriptor nodeLayoutDescriptor = hierarchicLayout.NodeLayoutDescriptor;
			switch (alignment)
			{
			case (int) VerticalNodeAlignment.Top:
				nodeLayoutDescriptor.LayerAlignment = 0.0;
				break;
			case (int) VerticalNodeAlignment.Center:
				nodeLayoutDescriptor.LayerAlignment = 0.5;
				break;
			case (int) VerticalNodeAlignment.Bottom:
				nodeLayoutDescriptor.LayerAlignment = 1.0;
				break;
			}
			return hierarchicLayout;
		}

		/// <summary>
		/// Specifies the horizontal space reserved for a family node between two family members.
		/// </summary>
		/// <exception cref="T:System.ArgumentException"><paramref name="value"/> is less than zero.</exception>
		/// <value>The horizontal distance between two family members. </value>
		public virtual double SpacingBetweenFamilyMembers
		{
			get
			{
				return spacingBetweenFamilyMembers;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException();
				}
				spacingBetweenFamilyMembers = value;
			}
		}

		/// <summary>
		/// Specifies the distance between a family member and the
		/// row below.
		/// </summary>
		/// <exception cref="T:System.ArgumentException"><paramref name="value"/> is less than zero.</exception>
		/// <value>The offset for family nodes.</value>
		public virtual double OffsetForFamilyNodes
		{
			get
			{
				return offsetForFamilyNodes;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException();
				}
				offsetForFamilyNodes = value;
			}
		}

		/// <summary>
		/// Specifies whether partnerless nodes should be placed
		/// directly below their partner.
		/// </summary>
		/// <value>Determines whether partnerless nodes are placed below their partner.</value>
		public virtual bool PartnerlessBelow
		{
			get
			{
				return partnerlessBelow;
			}
			set
			{
				partnerlessBelow = value;
			}
		}

		/// <summary>
		/// Gets or sets whether family nodes always appear below their successors.
		/// </summary>
		/// <value>Determines whether family nodes always appear below their successors.</value>
		public virtual bool FamilyNodesAlwaysBelow
		{
			get
			{
				return familyNodesAlwaysBelow;
			}
			set
			{
				familyNodesAlwaysBelow = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of alignment in each generation.
		/// </summary>
		/// <exception cref="T:System.ArgumentException"><paramref name="value"/> is not a valid member of the <see cref="T:zaldaNia.Layout.Genealogy.VerticalNodeAlignment"/> enumeration.</exception>
		/// <value>The new value for generation alignment.</value>
		public virtual VerticalNodeAlignment Alignment
		{
			get
			{
				return (VerticalNodeAlignment)alignment;
			}
			set
			{
				// An unknown value throws before any state changes.
				double layerAlignment = 0.0;
				switch (value)
				{
				default:
					throw new ArgumentException("Unknown alignment.");
				case VerticalNodeAlignment.Top:
					layerAlignment = 0.0;
					break;
				case VerticalNodeAlignment.Center:
					layerAlignment = 0.5;
					break;
				case VerticalNodeAlignment.Bottom:
					layerAlignment = 1.0;
					break;
				}
				// The layer alignment is pushed only into a top layout that is itself a
				// HierarchicLayout, not into one wrapped by a stage.
				if (topLayout != null && topLayout is HierarchicLayout)
				{
					((HierarchicLayout)topLayout).NodeLayoutDescriptor.LayerAlignment = layerAlignment;
				}
				alignment = (int)value;
			}
		}

		/// <summary>
		/// True only when from-sketch is allowed, the sorting policy is 0, and the top layout is a
		/// HierarchicLayout, either directly or behind one stage. FamilyGroupAlignmentStage relies
		/// on this for its cast.
		/// </summary>
		internal bool ShouldUseFromSketch()
		{
			if (fromSketchAllowed && sortingPolicy == 0)
			{
				ILayoutAlgorithm iLayoutAlgorithm = TopLayout;
				if (iLayoutAlgorithm is ILayoutStage)
				{
					iLayoutAlgorithm = ((ILayoutStage)iLayoutAlgorithm).CoreLayout;
				}
				return iLayoutAlgorithm is HierarchicLayout;
			}
			return false;
		}

		/// <summary>Gets or sets whether parallel edges are to be rerouted.</summary>
		/// <value>Determines whether parallel edges are rerouted.</value>
		public override bool ParallelEdgeRouterEnabled
		{
			set
			{
				base.ParallelEdgeRouterEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets whether self-loops are to be rerouted.
		/// </summary>
		/// <value>Determines whether self-loops are rerouted.</value>
		public override bool SelfLoopRouterEnabled
		{
			set
			{
				base.SelfLoopRouterEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets the order of family members.
		/// </summary>
		/// <exception cref="T:System.ArgumentException"><paramref name="value"/> is not a valid member of the <see cref="T:zaldaNia.Layout.Genealogy.FamilyMembersSortingPolicy"/> enumeration.</exception>
		/// <value>The new sorting order for family members </value>
		public virtual FamilyMembersSortingPolicy FamilyMembersSortingPolicy
		{
			get
			{
				return (FamilyMembersSortingPolicy)sortingPolicy;
			}
			set
			{
				int policy = (int)value;
				// Accepts the five policies 0 to 4.
				if (policy < 0 || policy > 4)
				{
					throw new ArgumentException();
				}
				sortingPolicy = policy;
			}
		}

		/// <summary>
		/// ApplyLayoutCore calls this before it hides any edge, so the degrees count all of a
		/// family's children.
		/// </summary>
		private void CalculateFamilyOutDegrees(LayoutGraph graph)
		{
			familyOutDegrees = CreateHashedNodeMap();
			IDataProvider dataProvider = graph.GetDataProvider(FamilyTypeDpKey);
			if (dataProvider != null)
			{
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node node = nodeCursor.Node;
					if (FamilyType.Family.Equals(dataProvider.Get(node)))
					{
						familyOutDegrees.SetInt(node, node.OutDegree);
					}
					nodeCursor.Next();
				}
			}
		}

		/// <summary>
		/// Like CalculateFamilyOutDegrees, this counts parents on the unhidden graph.
		/// </summary>
		private void CalculateFamilyInDegrees(LayoutGraph graph)
		{
			familyInDegrees = CreateHashedNodeMap();
			IDataProvider dataProvider = graph.GetDataProvider(FamilyTypeDpKey);
			if (dataProvider != null)
			{
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node node = nodeCursor.Node;
					if (FamilyType.Family.Equals(dataProvider.Get(node)))
					{
						familyInDegrees.SetInt(node, node.InDegree);
					}
					nodeCursor.Next();
				}
			}
		}

		/// <summary>
		/// Lays out the specified graph as configured.
		/// </summary>
		/// <remarks>
		/// Input graphs are assumed to be trees where family nodes are not connected
		/// directly to each other and parent nodes only have outgoing edges.
		/// </remarks>
		/// <exception cref="T:System.InvalidOperationException">
		/// the graph has no data provider registered under
		/// <see cref="F:zaldaNia.Layout.Genealogy.FamilyTreeLayout.FamilyTypeDpKey" />
		/// .
		/// </exception>
		/// <exception cref="T:zaldaNia.Algorithms.InvalidGraphStructureException">The graph does not have the structure of a family tree.</exception>
		public override void ApplyLayoutCore(LayoutGraph graph)
		{
			if (graph.GetDataProvider(FamilyTypeDpKey) == null)
			{
				throw new InvalidOperationException("DataProvider " + FamilyTypeDpKey?.ToString() + " is not registered to the graph.");
			}
			// groupHider holds the original group nodes and the added common groups. edgeHider
			// holds the edges that cross group boundaries.
			LayoutGraphHider groupHider = new LayoutGraphHider(graph);
			IDataProvider groupProvider = graph.GetDataProvider(GroupingKeys.GroupDpKey);
			IDataProvider parentIdProvider = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
			IDataProvider nodeIdProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
			IDataProvider insetsProvider = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
			LayoutGraphHider edgeHider = new LayoutGraphHider(graph);
			IEdgeMap interGroupEdges = null;
			INodeMap groupFlags = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			INodeMap parentIds = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			INodeMap nodeIds = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			INodeMap groupInsets = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			IDataMap groupsById = zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
			NodeList tempGroupNodes = null;
			CalculateFamilyOutDegrees(graph);
			CalculateFamilyInDegrees(graph);
			// An edge whose ends differ in the group flag is hidden for the whole run, marked, and
			// routed again at the end. The map is dropped when no such edge exists.
			if (groupProvider != null)
			{
				interGroupEdges = graph.CreateEdgeMap();
				bool hasInterGroupEdges = false;
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (groupProvider.GetBool(edge.Source) != groupProvider.GetBool(edge.Target))
					{
						interGroupEdges.SetBool(edge, true);
						edgeHider.Hide(edge);
						hasInterGroupEdges = true;
					}
					else
					{
						interGroupEdges.SetBool(edge, false);
					}
					edgeCursor.Next();
				}
				if (!hasInterGroupEdges)
				{
					graph.DisposeEdgeMap(interGroupEdges);
					interGroupEdges = null;
				}
				// Each original group node is indexed by its id, hidden, and its grouping data
				// copied into the local maps that HiddenNodesRestoreStage installs later.
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					zaldaNia.Algorithms.Node node = nodeCursor.Node;
					if (groupProvider.GetBool(node))
					{
						groupsById.Set(nodeIdProvider.Get(node), node);
						groupHider.Hide(node);
						groupFlags.SetBool(node, true);
						parentIds.Set(node, parentIdProvider.Get(node));
						nodeIds.Set(node, nodeIdProvider.Get(node));
						groupInsets.Set(node, insetsProvider != null ? insetsProvider.Get(node) : null);
					}
					nodeCursor.Next();
				}
				// The original grouping providers are removed so that AssignFamilyGroups can
				// register its own under the same keys. The finally block restores them.
				if (groupProvider != null)
				{
					graph.RemoveDataProvider(GroupingKeys.GroupDpKey);
				}
				if (parentIdProvider != null)
				{
					graph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
				}
				if (nodeIdProvider != null)
				{
					graph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
				}
				if (insetsProvider != null)
				{
					graph.RemoveDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
				}
			}
			// The placement must exist after the degree maps are computed and before
			// ConfigureLayoutData, which maps the row members to it.
			FamilyPlacementAlgorithm placement = new FamilyPlacementAlgorithm(this);
			ConfigureLayoutData(graph, placement);
			// GroupingSupport now sees the row groups from AssignFamilyGroups. Each row group is
			// given a parent in the original hierarchy, so that at the top level the row stays
			// inside its members' original group.
			if (groupProvider != null)
			{
				GroupingSupport groupingSupport = new GroupingSupport(graph);
				INodeCursor groupCursor = graph.GetNodeCursor();
				while (groupCursor.Ok)
				{
					zaldaNia.Algorithms.Node groupNode = groupCursor.Node;
					if (groupingSupport.IsGroupNode(groupNode))
					{
						ObjectArrayList members = new ObjectArrayList();
						// In the original-grouping maps a row group is a plain node.
						groupFlags.SetBool(groupNode, false);
						IToggleable children = groupingSupport.GetChildren(groupNode).GetForwardIterator();
						while (children.IsEnabled())
						{
							zaldaNia.Algorithms.Node child = (zaldaNia.Algorithms.Node)children.GetValue();
							// Collects one member for each distinct original parent id among the
							// row's children.
							object parentId = parentIdProvider.Get(child);
							if (parentId != null)
							{
								for (int i = 0; i < members.Count; i++)
								{
									if (parentId == parentIdProvider.Get(members[i]))
									{
										parentId = null;
										break;
									}
								}
								if (parentId != null)
								{
									members.Add(child);
								}
							}
						}
						// With no parented member, the row group copies the ids of its first
						// child.
						if (members.Count == 0)
						{
							zaldaNia.Algorithms.Node firstChild = groupingSupport.GetChildren(groupNode).FirstNode();
							parentIds.Set(groupNode, parentIdProvider.Get(firstChild));
							nodeIds.Set(groupNode, nodeIdProvider.Get(firstChild));
						}
						else
						{
							parentIds.Set(groupNode, parentIdProvider.Get(members[0]));
							nodeIds.Set(groupNode, nodeIdProvider.Get(members[0]));
							if (members.Count > 1)
							{
								for (int j = 0; j < members.Count; j++)
								{
									zaldaNia.Algorithms.Node parentGroup = (zaldaNia.Algorithms.Node)groupsById.Get(parentIdProvider.Get(members[j]));
									for (int k = 0; k < members.Count; k++)
									{
										zaldaNia.Algorithms.Node otherGroup = (zaldaNia.Algorithms.Node)groupsById.Get(parentIdProvider.Get(members[k]));
										// Removes members whose group is the parent of another
										// member's group, leaving only the deepest groups.
										if (nodeIdProvider.Get(otherGroup).Equals(parentIdProvider.Get(parentGroup)))
										{
											members.RemoveAt(k);
											k--;
										}
									}
								}
								parentIds.Set(groupNode, parentIdProvider.Get(members[0]));
								nodeIds.Set(groupNode, nodeIdProvider.Get(members[0]));
								// Members still in different groups need a shared parent. Each
								// member's ancestor chain is walked until it meets the first
								// member's chain. The members are replaced by the ancestors just
								// below that meeting point and put under a new hidden common
								// group, whose parent is the meeting ancestor.
								if (members.Count != 1)
								{
									if (tempGroupNodes == null)
									{
										tempGroupNodes = new NodeList();
									}
									zaldaNia.Algorithms.Node commonGroup = graph.CreateNode();
									tempGroupNodes.Add(commonGroup);
									groupFlags.SetBool(commonGroup, true);
									nodeIds.Set(commonGroup, commonGroup);
									for (int l = 1; l < members.Count; l++)
									{
										zaldaNia.Algorithms.Node current = (zaldaNia.Algorithms.Node)members[0];
										bool found = false;
										while (current != null)
										{
											zaldaNia.Algorithms.Node currentParent = (zaldaNia.Algorithms.Node)groupsById.Get(parentIdProvider.Get(current));
											zaldaNia.Algorithms.Node other = (zaldaNia.Algorithms.Node)members[l];
											bool sameParent = false;
											while (other != null)
											{
												zaldaNia.Algorithms.Node otherParent = (zaldaNia.Algorithms.Node)groupsById.Get(parentIdProvider.Get(other));
												if (otherParent == currentParent)
												{
													sameParent = true;
													break;
												}
												other = otherParent;
											}
											if (sameParent)
											{
												if (members[0] != (object)current)
												{
													for (int m = 0; m < l; m++)
													{
														members[m] = current;
													}
												}
												members[l] = other;
												found = true;
											}
											if (found)
											{
												break;
											}
											for (int m = 0; m < l; m++)
											{
												members[m] = current;
											}
											current = currentParent;
										}
									}
									for (int n = 0; n < members.Count; n++)
									{
										parentIds.Set(members[n], commonGroup);
									}
									parentIds.Set(commonGroup, parentIdProvider.Get(members[0]));
									groupHider.Hide(commonGroup);
								}
							}
						}
					}
					else
					{
						groupFlags.SetBool(groupNode, false);
						parentIds.Set(groupNode, parentIdProvider.Get(groupNode));
						nodeIds.Set(groupNode, nodeIdProvider.Get(groupNode));
					}
					groupCursor.Next();
				}
				groupingSupport.Dispose();
			}
			// The stage chain runs from the outside in: alignment stage, recursive group layout,
			// multiplexer, restore stage, recording stage, then the top layout.
			TargetPointRecordingStage recordingStage = new TargetPointRecordingStage(this, TopLayout);
			HiddenNodesRestoreStage coreLayout = new HiddenNodesRestoreStage(groupHider, groupProvider, groupFlags, parentIds, nodeIds, groupInsets, recordingStage);
			RecursiveGroupLayout recursiveGroupLayout = new RecursiveGroupLayout(new LayoutMultiplexer
			{
				CoreLayout = coreLayout
			});
			recursiveGroupLayout.FromSketchMode = ShouldUseFromSketch();
			try
			{
				FamilyGroupAlignmentStage secondStageLayout = new FamilyGroupAlignmentStage(this, recursiveGroupLayout, placement, recordingStage);
				secondStageLayout.ApplyLayout(graph);
			}
			finally
			{
				// This runs even when the layout throws: it disposes this run's maps and then puts
				// back the caller's grouping providers.
				DisposeDataProviders(graph);
				if (groupProvider != null)
				{
					graph.AddDataProvider(GroupingKeys.GroupDpKey, groupProvider);
				}
				if (parentIdProvider != null)
				{
					graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, parentIdProvider);
				}
				if (nodeIdProvider != null)
				{
					graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIdProvider);
				}
				if (insetsProvider != null)
				{
					graph.AddDataProvider(GroupingKeys.GroupNodeInsetsDpKey, insetsProvider);
				}
			}
			// Common groups must be unhidden before they can be removed.
			groupHider.UnhideAll();
			if (tempGroupNodes != null)
			{
				for (int i = 0; i < tempGroupNodes.Count; i++)
				{
					graph.RemoveNode((zaldaNia.Algorithms.Node)tempGroupNodes[i]);
				}
			}
			edgeHider.UnhideAll();
			// groupNodes has one entry per familyGroups list, so the indices match.
			if (familyGroups != null)
			{
				for (int i = 0; i < familyGroups.Count; i++)
				{
					graph.RemoveNode((zaldaNia.Algorithms.Node)groupNodes[i]);
				}
			}
			if (interGroupEdges != null)
			{
				// Only the edges marked in interGroupEdges are given to the orthogonal router. The
				// provider and the map are released afterwards even if routing fails.
				graph.AddDataProvider(ChannelEdgeRouter.AffectedEdgesDpKey, interGroupEdges);
				OrthogonalPatternEdgeRouter orthogonalPatternEdgeRouter = new OrthogonalPatternEdgeRouter();
				orthogonalPatternEdgeRouter.AffectedEdgesDpKey = ChannelEdgeRouter.AffectedEdgesDpKey;
				try
				{
					orthogonalPatternEdgeRouter.ApplyLayout(graph);
				}
				finally
				{
					graph.RemoveDataProvider(ChannelEdgeRouter.AffectedEdgesDpKey);
					graph.DisposeEdgeMap(interGroupEdges);
				}
			}
		}

		/// <summary>
		/// Defines edge and node layout data.
		/// </summary>
		/// <remarks>
		/// This method assigns new node and edge layout values to the given graph.
		/// The new node data defines the family nodes and the children-parents rows.
		/// Edge data assignment adjusts the edges that connect siblings to their parents.
		/// </remarks>
		private void ConfigureLayoutData(LayoutGraph graph, ILayoutAlgorithm groupLayout)
		{
			IDataProvider dataProvider = graph.GetDataProvider(FamilyTypeDpKey);
			sourceGroupIdMap = graph.CreateEdgeMap();
			targetGroupIdMap = graph.CreateEdgeMap();
			sourcePortConstraintMap = graph.CreateEdgeMap();
			targetPortConstraintMap = graph.CreateEdgeMap();
			// Sequence constraints are used only with a plain HierarchicLayout and a nonzero
			// policy.
			if (topLayout is HierarchicLayout && sortingPolicy != 0)
			{
				sequenceConstraintFactory = ((HierarchicLayout)topLayout).CreateSequenceConstraintFactory(graph);
			}
			// AssignFamilyGroups must run first, because the loop below reads parentIdMap.
			AssignFamilyGroups(graph, groupLayout);
			IDataProvider nodeIdProvider = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				zaldaNia.Algorithms.Node family = nodeCursor.Node;
				if (FamilyType.Family.Equals(graph.GetDataProvider(FamilyTypeDpKey).Get(family)))
				{
					zaldaNia.Algorithms.Node firstChild = null;
					IEdgeCursor outEdgeCursor = family.GetOutEdgeCursor(null);
					while (outEdgeCursor.Ok)
					{
						zaldaNia.Algorithms.Node target = outEdgeCursor.Edge.Target;
						if (firstChild == null)
						{
							firstChild = target;
						}
						// Each child edge leaves the family's bottom center and enters the child's
						// top center, with strong South and North constraints.
						graph.SetSourcePointRel(outEdgeCursor.Edge, new YPoint(0.0, graph.GetNodeLayout(outEdgeCursor.Edge.Source).Height / 2.0));
						graph.SetTargetPointRel(outEdgeCursor.Edge, new YPoint(0.0, 0.0 - graph.GetNodeLayout(outEdgeCursor.Edge.Target).Height / 2.0));
						sourcePortConstraintMap.Set(outEdgeCursor.Edge, PortConstraint.Create(PortSide.South, true));
						targetPortConstraintMap.Set(outEdgeCursor.Edge, PortConstraint.Create(PortSide.North, true));
						// Each child after the first is constrained against the first child.
						// AddPlaceAfterConstraint is used when (policy 3 or 4) differs from the
						// child being Male, and AddPlaceBeforeConstraint otherwise. Without a
						// LayoutKeys node id provider the nodes themselves serve as ids.
						if (sequenceConstraintFactory != null && firstChild != target)
						{
							object firstId = ((nodeIdProvider == null) ? firstChild : nodeIdProvider.Get(firstChild));
							object targetId = ((nodeIdProvider == null) ? target : nodeIdProvider.Get(target));
							if ((sortingPolicy == 4 || sortingPolicy == 3) != FamilyType.Male.Equals(dataProvider.Get(target)))
							{
								sequenceConstraintFactory.AddPlaceAfterConstraint(firstId, targetId);
							}
							else
							{
								sequenceConstraintFactory.AddPlaceBeforeConstraint(firstId, targetId);
							}
						}
						outEdgeCursor.Next();
					}
					ObjectArrayList usedParentIds = new ObjectArrayList();
					// All out-edges of this family share one source group id. A target group id is
					// given only to the first edge into each row, so edges to different rows keep
					// separate target ports.
					string text = "CG" + family.Index;
					IEdgeCursor edgeCursor = family.GetOutEdgeCursor(null);
					while (edgeCursor.Ok)
					{
						Edge edge = edgeCursor.Edge;
						sourceGroupIdMap.Set(edge, text);
						object value = parentIdMap.Get(edge.Target);
						if (value == null || usedParentIds.IndexOf(value) == -1)
						{
							targetGroupIdMap.Set(edge, text);
							if (value != null)
							{
								usedParentIds.Add(value);
							}
						}
						edgeCursor.Next();
					}
				}
				nodeCursor.Next();
			}
			graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, sourceGroupIdMap);
			graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, targetGroupIdMap);
			graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraintMap);
			graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraintMap);
		}

		/// <summary>
		/// Determines and assigns family and grouping information to the nodes of <see cref="T:zaldaNia.Layout.LayoutGraph">the graph</see>.
		/// </summary>
		/// <remarks>
		/// <p>
		/// This method is central in the process of determining the node data for
		/// the underlying core layout algorithm.
		/// </p>
		/// <p>
		/// Input graphs are assumed to be trees. It determines rows containing
		/// the members of a 'genealogy', which are grouped so that they
		/// appear together in the same row.
		/// </p>
		/// </remarks>
		/// <exception cref="T:zaldaNia.Algorithms.InvalidGraphStructureException">
		/// a family node has more than two parents,
		/// there are connections between two individuals
		/// or there are connections between two family
		/// nodes.
		/// </exception>
		private void AssignFamilyGroups(LayoutGraph graph, ILayoutAlgorithm groupLayout)
		{
			// Per-run state that the later stages and DisposeDataProviders rely on is created
			// here.
			visited = new bool[graph.NodeCount];
			familyGroups = new ObjectArrayList();
			ObjectArrayList groupIds = new ObjectArrayList();
			groupNodes = new NodeList();
			nodeIdMap = graph.CreateNodeMap();
			parentIdMap = graph.CreateNodeMap();
			groupMap = graph.CreateNodeMap();
			layoutMap = graph.CreateNodeMap();
			insetsMap = graph.CreateNodeMap();
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				NodeList nodeList = new NodeList();
				zaldaNia.Algorithms.Node node = nodeCursor.Node;
				// Every node gets an id, even one that ends up in no row.
				nodeIdMap.Set(node, "n" + node.Index);
				// For an unvisited node the walk collects individuals and the families they
				// parent, together with those families' other parents, but never a family's
				// children. Already visited nodes give an empty list.
				if (FamilyType.Family.Equals(graph.GetDataProvider(FamilyTypeDpKey).Get(node)))
				{
					CollectFromFamily(node, nodeList);
				}
				else
				{
					CollectFromIndividual(node, nodeList);
				}
				ObjectArrayList lists = new ObjectArrayList();
				lists.Add(nodeList);
				// The list is added before it is split. SplitNodeList removes nodes from it in
				// place and appends the parts it splits off.
				SplitNodeList(nodeList, lists);
				for (int i = 0; i < lists.Count; i++)
				{
					nodeList = (NodeList)lists[i];
					if (nodeList.Count > 1)
					{
						// Only lists with more than one node become rows. The id joins the member
						// indices, so nodes 3, 5 and 7 give "GN3/5/7/".
						StringBuilder stringBuilder = new StringBuilder("GN");
						for (int j = 0; j < nodeList.Count; j++)
						{
							stringBuilder.Append(Convert.ToString(((zaldaNia.Algorithms.Node)nodeList[j]).Index));
							stringBuilder.Append('/');
						}
						groupIds.Add(stringBuilder.ToString());
						familyGroups.Add(nodeList);
					}
				}
				nodeCursor.Next();
			}
			for (int k = 0; k < familyGroups.Count; k++)
			{
				// One zero Insets instance is shared by all members of a row and its group node.
				Insets insets = new Insets(0.0, 0.0, 0.0, 0.0);
				zaldaNia.Algorithms.Node groupNode = graph.CreateNode();
				NodeList members = (NodeList)familyGroups[k];
				groupNodes.Add(groupNode);
				for (int l = 0; l < members.Count; l++)
				{
					zaldaNia.Algorithms.Node member = (zaldaNia.Algorithms.Node)members[l];
					parentIdMap.Set(member, groupIds[k]);
					layoutMap.Set(member, groupLayout);
					insetsMap.Set(member, insets);
				}
				insetsMap.Set(groupNode, insets);
				groupMap.SetBool(groupNode, true);
				nodeIdMap.Set(groupNode, groupIds[k]);
			}
			graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIdMap);
			graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, parentIdMap);
			graph.AddDataProvider(GroupingKeys.GroupDpKey, groupMap);
			graph.AddDataProvider(GroupingKeys.GroupNodeInsetsDpKey, insetsMap);
			graph.AddDataProvider(LayoutMultiplexer.LayoutDpKey, layoutMap);
		}

		/// <summary>
		/// Auxiliary recursive method that collects the given family node, its parents
		/// and everything reachable from them.
		/// </summary>
		/// <exception cref="T:zaldaNia.Algorithms.InvalidGraphStructureException">Direct link between two individuals or a family node with more than two parents.</exception>
		private void CollectFromFamily(zaldaNia.Algorithms.Node family, NodeList nodes)
		{
			// Reaching a non-family here means an individual is a direct successor of another
			// individual, so the method throws. A family collects each of its parents; the third
			// parent is added before the exception.
			if (FamilyType.Family.Equals(family.Graph.GetDataProvider(FamilyTypeDpKey).Get(family)))
			{
				if (!visited[family.Index])
				{
					nodes.Add(family);
					visited[family.Index] = true;
					int parentCount = 0;
					INodeCursor predecessorCursor = family.GetPredecessorCursor();
					while (predecessorCursor.Ok)
					{
						CollectFromIndividual(predecessorCursor.Node, nodes);
						if (++parentCount > 2)
						{
							throw new InvalidGraphStructureException("Family node has more than two parent nodes");
						}
						predecessorCursor.Next();
					}
					return;
				}
				return;
			}
			throw new InvalidGraphStructureException("Direct link between two individuals");
		}

		/// <summary>
		/// Auxiliary recursive method that collects the given individual and the families
		/// reachable from it.
		/// </summary>
		/// <exception cref="T:zaldaNia.Algorithms.InvalidGraphStructureException">Direct link between two family nodes.</exception>
		private void CollectFromIndividual(zaldaNia.Algorithms.Node individual, NodeList nodes)
		{
			// Reaching a family here means one family feeds another, so the method throws.
			if (!FamilyType.Family.Equals(individual.Graph.GetDataProvider(FamilyTypeDpKey).Get(individual)))
			{
				if (!visited[individual.Index])
				{
					nodes.Add(individual);
					visited[individual.Index] = true;
					INodeCursor successorCursor = individual.GetSuccessorCursor();
					while (successorCursor.Ok)
					{
						CollectFromFamily(successorCursor.Node, nodes);
						successorCursor.Next();
					}
					return;
				}
				return;
			}
			throw new InvalidGraphStructureException("Direct link between two family nodes");
		}

		/// <summary>
		/// Splits a node list into lists of nodes that belong together.
		/// </summary>
		private void SplitNodeList(NodeList nodes, ObjectArrayList result)
		{
			// Looks for the first family in the list that has one of its own children in the same
			// list. A child cannot share a row with its parents' family, so that child is split
			// off.
			int successorIndex = -1;
			int familyIndex = 0;
			for (; familyIndex < nodes.Count; familyIndex++)
			{
				zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node)nodes[familyIndex];
				if (FamilyType.Family.Equals(node.Graph.GetDataProvider(FamilyTypeDpKey).Get(node)))
				{
					INodeCursor successorCursor = node.GetSuccessorCursor();
					while (successorCursor.Ok)
					{
						successorIndex = nodes.IndexOf(successorCursor.Node);
						if (successorIndex > -1)
						{
							break;
						}
						successorCursor.Next();
					}
					if (successorIndex > -1)
					{
						break;
					}
				}
			}
			// Nothing to split, so the list stays as it is.
			if (successorIndex == -1)
			{
				return;
			}
			NodeList split = new NodeList();
			zaldaNia.Algorithms.Node family = (zaldaNia.Algorithms.Node)nodes[familyIndex];
			zaldaNia.Algorithms.Node individual = (zaldaNia.Algorithms.Node)nodes[successorIndex];
			NodeList looseFamilies = new NodeList();
			// The child and all its families move to the split list. For each other parent of
			// those families, the method checks whether that side leads only downward. If it does,
			// the reachable nodes move with the child. If not, the family is loose.
			nodes.Remove(individual);
			split.Add(individual);
			INodeCursor successorCursor2 = individual.GetSuccessorCursor();
			while (successorCursor2.Ok)
			{
				zaldaNia.Algorithms.Node childFamily = successorCursor2.Node;
				nodes.Remove(childFamily);
				split.Add(childFamily);
				INodeCursor predecessorCursor = childFamily.GetPredecessorCursor();
				while (predecessorCursor.Ok)
				{
					zaldaNia.Algorithms.Node otherParent = predecessorCursor.Node;
					if (otherParent != individual)
					{
						if (IsOnlyConnectedDownward(childFamily, otherParent, family, individual))
						{
							CollectReachableNodes(childFamily, nodes, split);
						}
						else
						{
							looseFamilies.Add(childFamily);
						}
					}
					predecessorCursor.Next();
				}
				successorCursor2.Next();
			}
			// Edges into a loose family from parents other than the child get center ports with a
			// strong Any side, because that family ends up in a different row from those parents.
			INodeCursor iNodeCursor = looseFamilies.Nodes();
			while (iNodeCursor.Ok)
			{
				IEdgeCursor inEdgeCursor = iNodeCursor.Node.GetInEdgeCursor(null);
				while (inEdgeCursor.Ok)
				{
					if (inEdgeCursor.Edge.Source != individual)
					{
						LayoutGraph layoutGraph = (LayoutGraph)individual.Graph;
						layoutGraph.SetSourcePointRel(inEdgeCursor.Edge, new YPoint(0.0, 0.0));
						layoutGraph.SetTargetPointRel(inEdgeCursor.Edge, new YPoint(0.0, 0.0));
						sourcePortConstraintMap.Set(inEdgeCursor.Edge, PortConstraint.Create(PortSide.Any, true));
						targetPortConstraintMap.Set(inEdgeCursor.Edge, PortConstraint.Create(PortSide.Any, true));
					}
					inEdgeCursor.Next();
				}
				iNodeCursor.Next();
			}
			// Both parts are split again in case more parent-child pairs remain. The split part is
			// added after its own sub-splits.
			SplitNodeList(nodes, result);
			SplitNodeList(split, result);
			result.Add(split);
		}

		/// <summary>
		/// Determines if an edge would only connect to downward edges when branching down from the edge.
		/// </summary>
		/// <remarks>
		/// General case where a node is removed without considering its own
		/// downward edges.
		/// </remarks>
		private bool IsOnlyConnectedDownward(zaldaNia.Algorithms.Node family, zaldaNia.Algorithms.Node parent, zaldaNia.Algorithms.Node stopFamily, zaldaNia.Algorithms.Node stopParent)
		{
			return IsOnlyConnectedDownward(family, parent, stopFamily, stopParent, new HashSet());
		}

		/// <summary>
		/// Determines if an edge would only connect to downward edges when
		/// branching down from the edge.
		/// </summary>
		private bool IsOnlyConnectedDownward(zaldaNia.Algorithms.Node family, zaldaNia.Algorithms.Node parent, zaldaNia.Algorithms.Node stopFamily, zaldaNia.Algorithms.Node stopParent, IObjectSet visitedPairs)
		{
			// A (family, parent) pair seen before counts as true, which ends cycles.
			if (!CollectionExtensions.TryAdd<object>(visitedPairs, new NodePairKey(family, parent)))
			{
				return true;
			}
			// Explores the parent's other families and their other parents. The result is false as
			// soon as stopFamily is reached, and true as soon as stopParent appears as another
			// parent. Otherwise the result combines the recursive answers.
			INodeCursor successorCursor = parent.GetSuccessorCursor();
			while (successorCursor.Ok)
			{
				zaldaNia.Algorithms.Node sibling = successorCursor.Node;
				if (sibling != family)
				{
					if (sibling == stopFamily)
					{
						return false;
					}
					INodeCursor predecessorCursor = sibling.GetPredecessorCursor();
					while (predecessorCursor.Ok)
					{
						zaldaNia.Algorithms.Node otherParent = predecessorCursor.Node;
						if (otherParent != parent)
						{
							if (otherParent == stopParent)
							{
								return true;
							}
							if (!IsOnlyConnectedDownward(sibling, otherParent, stopFamily, stopParent, visitedPairs))
							{
								return false;
							}
						}
						predecessorCursor.Next();
					}
				}
				successorCursor.Next();
			}
			return true;
		}

		/// <summary>
		/// Auxiliary recursive method which adds all reachable nodes to a new node list.
		/// </summary>
		private void CollectReachableNodes(zaldaNia.Algorithms.Node family, NodeList source, NodeList target)
		{
			// Moves the family's parents that are still in source, and their families still in
			// source, recursively into target.
			INodeCursor predecessorCursor = family.GetPredecessorCursor();
			while (predecessorCursor.Ok)
			{
				zaldaNia.Algorithms.Node parent = predecessorCursor.Node;
				if (source.IndexOf(parent) >= 0)
				{
					source.Remove(parent);
					target.Add(parent);
					INodeCursor successorCursor = parent.GetSuccessorCursor();
					while (successorCursor.Ok)
					{
						zaldaNia.Algorithms.Node child = successorCursor.Node;
						if (source.IndexOf(child) > -1)
						{
							source.Remove(child);
							target.Add(child);
							CollectReachableNodes(child, source, target);
						}
						successorCursor.Next();
					}
				}
				predecessorCursor.Next();
			}
		}

		/// <summary>
		/// Removes formerly registered data providers.
		/// </summary>
		private void DisposeDataProviders(LayoutGraph graph)
		{
			// Each provider is removed before its map is disposed, and the fields are set to null
			// so that a second call does nothing. A new sequence factory is created on the next
			// run when needed.
			if (sourceGroupIdMap != null)
			{
				graph.RemoveDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
				graph.DisposeEdgeMap(sourceGroupIdMap);
				sourceGroupIdMap = null;
			}
			if (targetGroupIdMap != null)
			{
				graph.RemoveDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
				graph.DisposeEdgeMap(targetGroupIdMap);
				targetGroupIdMap = null;
			}
			if (sourcePortConstraintMap != null)
			{
				graph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
				graph.DisposeEdgeMap(sourcePortConstraintMap);
				sourcePortConstraintMap = null;
			}
			if (targetPortConstraintMap != null)
			{
				graph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
				graph.DisposeEdgeMap(targetPortConstraintMap);
				targetPortConstraintMap = null;
			}
			if (insetsMap != null)
			{
				graph.RemoveDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
				graph.DisposeNodeMap(insetsMap);
				insetsMap = null;
			}
			if (layoutMap != null)
			{
				graph.RemoveDataProvider(LayoutMultiplexer.LayoutDpKey);
				graph.DisposeNodeMap(layoutMap);
				layoutMap = null;
			}
			if (nodeIdMap != null)
			{
				graph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
				graph.DisposeNodeMap(nodeIdMap);
				nodeIdMap = null;
			}
			if (parentIdMap != null)
			{
				graph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
				graph.DisposeNodeMap(parentIdMap);
				parentIdMap = null;
			}
			if (groupMap != null)
			{
				graph.RemoveDataProvider(GroupingKeys.GroupDpKey);
				graph.DisposeNodeMap(groupMap);
				groupMap = null;
			}
			if (sequenceConstraintFactory != null)
			{
				sequenceConstraintFactory.Dispose();
				sequenceConstraintFactory = null;
			}
		}
	}
}
