/*
 * Places edge labels that prefer a spot at a source or target port right next to the node border
 * in a hierarchic layout, and fixes the ports of the edges that carry them. CollectPortLabels
 * gathers such labels into two edge maps, one per edge end. PrepareSameLayerEdges,
 * MergePortGroupEdges and SelfLoopData then move map entries onto the edges that really touch the
 * node. For each normal node with such labels, PlaceNodeEdges sorts its edges, splits self-loops
 * into two dummy edges, lets EdgeSideDistributor put flexible edges on the top, bottom, left or
 * right side, and writes port points, side constraints and label boxes; labels that do not fit are
 * marked for fallback placement. Label collection, InitializeDistributor and PrepareSameLayerEdges
 * have to run before PlaceNodeEdges, and FinishLayout comes last and drops the maps.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Holds the state of one layout run: the two label maps, the self-loop map of the current node,
/// the blocked edges and the side distributor. The label maps live from ApplyLayout until
/// FinishLayout sets them to null.
/// </summary>
internal class SelfLoopPlacer
{
/// <summary>
/// Layout orientation, cast to LayoutOrientation in CanPlaceOnSide so port candidate directions can
/// be compared with the side directions used here.
/// </summary>
private sbyte orientation;

internal virtual sbyte GetOrientation()
{
return this.orientation;
}


internal virtual void SetOrientation(sbyte value)
{
this.orientation = value;
}


/// <summary>
/// Lower bound for the gap between a node border and a port label box; GetHaloDistance applies the
/// same value 1.
/// </summary>
private const double MinHaloDistance = 1;

/// <summary>
/// Spacing between two neighbouring ports on one side; every width and height sum and every
/// placement loop below adds 3 between edges.
/// </summary>
private const double EdgeSpacing = 3;

/// <summary>
/// Share of a gap put between the border corner and the outermost port when a node has no
/// NodeLayoutDescriptor; 0.5 gives half a gap at each end.
/// </summary>
private double defaultPortBorderGapRatio = 0.5;


internal virtual double GetDefaultPortBorderGapRatio()
{
return this.defaultPortBorderGapRatio;
}


internal virtual void SetDefaultPortBorderGapRatio(double value)
{
this.defaultPortBorderGapRatio = value;
}

/// <summary>
/// Created by InitializeDistributor; PlaceNodeEdges uses it without a null check, so
/// InitializeDistributor has to run first.
/// </summary>
private SelfLoopPlacer.EdgeSideDistributor edgeSideDistributor;

/// <summary>
/// Maps an edge to the EdgeLabelPlacement of its labels at the port where the edge leaves the
/// owning node; entries are set to null when their labels move to another edge.
/// </summary>
private IEdgeMap sourceLabelMap;

/// <summary>
/// Counterpart of sourceLabelMap for labels at the port where the edge enters the owning node.
/// </summary>
private IEdgeMap targetLabelMap;

/// <summary>
/// Fetched from the graph in ApplyLayout; placements register with it once their labels have a
/// position.
/// </summary>
private EdgeLabelPlacer labelPlacer;

/// <summary>
/// Maps both dummy edges of each split self-loop of the current node to its SelfLoopData; rebuilt
/// for every labelled node in PlaceNodeEdges and read by GetSelfLoopDirection and GetSelfLoopSide.
/// </summary>
private IEdgeMap selfLoopDataMap;

/// <summary>
/// Edges that CanPlaceOnSide refuses to move to a west or east side; created in
/// PrepareSameLayerEdges, which therefore has to run before PlaceNodeEdges.
/// </summary>
private HashSet blockedEdges;


/// <summary>
/// Collects port labels with the self-loops temporarily put back, so their labels are found as
/// well, and removes the loops again afterwards. Returns true when at least one label was taken
/// into a label map; those maps are what all later steps read.
/// </summary>
internal virtual bool ApplyLayout(zaldaNia.Layout.LayoutGraph graph, ILayoutDataProvider layoutData, IItemFactory itemFactory)
{
labelPlacer = EdgeLabelPlacer.GetInstance(graph);
HierarchicSelfLoopRouter loopRouter = null;
if (itemFactory is HierarchicItemFactory)
{
loopRouter = ((HierarchicItemFactory) itemFactory).GetLoopEdgeHandler();
// Self-loops are only put back when the factory is a HierarchicItemFactory; otherwise collection
// sees the graph as it stands.
loopRouter.RestoreSelfLoops(graph);
}
bool result = this.CollectPortLabels(graph, layoutData);
if (loopRouter != null)
{
// Undo the restore from above before returning, leaving the loops out of the graph again.
loopRouter.RemoveSelfLoops(graph, false);
}
return result;
}

/// <summary>
/// Static check that needs no collected state: true as soon as one edge has a label that prefers
/// its source or target port. Returns false when the graph has no EdgeLabelPlacer.
/// </summary>
internal static bool HasPortLabels(zaldaNia.Layout.LayoutGraph graph, ILayoutDataProvider layoutData)
{
EdgeLabelPlacer placer = EdgeLabelPlacer.GetInstance(graph);
if (placer == null)
{
return false;
}
IEdgeCursor edgeCursor = graph.GetEdgeCursor();
while (edgeCursor.Ok)
{
// The labels are read from the original edge behind each edge, so split or dummy edges report the
// labels of the edge they stand for.
zaldaNia.Algorithms.Edge originalEdge = HierarchicLayout.GetOriginalEdge(edgeCursor.Edge, layoutData);
zaldaNia.Layout.LabelLayoutData[] labels = placer.GetEdgeLabelsFiltered(graph, originalEdge, true);
if (labels != null)
{
for (int i = 0; i < labels.Length; i++)
{
PreferredPlacementDescriptor descriptor = labels[i].PreferredPlacementDescriptor;
if (descriptor.IsAtTargetPort || descriptor.IsAtSourcePort)
{
return true;
}
}
}
edgeCursor.Next();
}
return false;
}

/// <summary>
/// True if any edge at the node still has a pending placement in the map for its end at this node.
/// A self-loop has both ends here, so after the source map it is also checked against the target
/// map.
/// </summary>
private bool HasPortLabelData(zaldaNia.Algorithms.Node node, ILayoutDataProvider layoutData)
{
IEdgeCursor edgeCursor = node.GetEdgeCursor();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
bool isSource = edge.Source == node;
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, layoutData, isSource ? this.sourceLabelMap : this.targetLabelMap);
if (placement != null)
{
return true;
}
if (edge.SelfLoop)
{
EdgeLabelPlacement targetPlacement = SelfLoopPlacer.FindEdgeLabelData(edge, layoutData, this.targetLabelMap);
if (targetPlacement != null)
{
return true;
}
}
edgeCursor.Next();
}
return false;
}

/// <summary>
/// Builds fresh source and target label maps. For each normal node it walks out-edges and in-edges,
/// keeps the labels that prefer the port at this node and groups them into one EdgeLabelPlacement
/// per edge end. Labels of port-grouped edges and bus source labels are not collected but only
/// marked for fallback placement. For group proxy nodes, port labels at the proxy end are only
/// marked for fallback. Returns true if any label went into a map.
/// </summary>
private bool CollectPortLabels(zaldaNia.Layout.LayoutGraph graph, ILayoutDataProvider layoutData)
{
EdgeLabelOrientationSupport orientationSupport = EdgeLabelPlacer.GetOrientationSupport(graph);
BusStructureSupport busSupport = BusStructureSupport.GetInstance(graph);
bool result = false;
this.sourceLabelMap = Maps.CreateHashedEdgeMap();
this.targetLabelMap = Maps.CreateHashedEdgeMap();
INodeCursor nodeCursor = graph.GetNodeCursor();
while (nodeCursor.Ok)
{
zaldaNia.Algorithms.Node node = nodeCursor.Node;
// Only normal nodes get port placement; group proxies are handled in the branch below and all
// other node types are skipped.
sbyte nodeType = (sbyte) layoutData.GetNodeData(node).Type;
if (nodeType == (sbyte) NodeDataType.Normal)
{
IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
while (outEdgeCursor.Ok)
{
zaldaNia.Algorithms.Edge outEdge = outEdgeCursor.Edge;
IEdgeData edgeData = layoutData.GetEdgeData(outEdge);
// An edge counts as port-grouped only when it has a source port group and no source edge group;
// its labels go to fallback placement instead of into the map.
bool inPortGroup = edgeData.SourcePortGroup != null && edgeData.SourceGroup == null;
zaldaNia.Layout.LabelLayoutData[] labels = this.labelPlacer.GetEdgeLabelsFiltered(graph, outEdge, true);
if (labels != null)
{
for (int i = 0; i < labels.Length; i++)
{
zaldaNia.Layout.LabelLayoutData label = labels[i];
PreferredPlacementDescriptor descriptor = label.PreferredPlacementDescriptor;
// On a reversed edge a label at the target port lies at this node's out-edge end, so the two tests
// swap. Example: reversed and IsAtTargetPort makes it a source-end label here.
bool reversed = BusStructureSupport.IsEdgeReversedForLabel(layoutData, busSupport, outEdge, label);
if ((descriptor.IsAtSourcePort && !reversed) || (descriptor.IsAtTargetPort && reversed))
{
if (inPortGroup || (busSupport != null && busSupport.IsSourceLabel(label)))
{
if (orientationSupport != null)
{
orientationSupport.MarkPortLabelForFallbackPlacement(label);
}
}
else
{
result = true;
// One placement per edge end: the first label creates it, later labels of the same edge are added
// to it.
EdgeLabelPlacement placement = (EdgeLabelPlacement) this.sourceLabelMap.Get(outEdge);
if (placement == null)
{
this.sourceLabelMap.Set(outEdge, new EdgeLabelPlacement(label, node, outEdge, graph, layoutData, true));
}
else
{
placement.AddLabel(label);
}
}
}
}
}
outEdgeCursor.Next();
}
IEdgeCursor inEdgeCursor = node.GetInEdgeCursor(null);
while (inEdgeCursor.Ok)
{
zaldaNia.Algorithms.Edge inEdge = inEdgeCursor.Edge;
IEdgeData edgeData = layoutData.GetEdgeData(inEdge);
// Mirror of the out-edge loop for the target end, using the target port group and the swapped
// reversed test.
bool inPortGroup = edgeData.TargetPortGroup != null && edgeData.TargetGroup == null;
zaldaNia.Layout.LabelLayoutData[] labels = this.labelPlacer.GetEdgeLabelsFiltered(graph, inEdge, true);
if (labels != null)
{
for (int j = 0; j < labels.Length; j++)
{
zaldaNia.Layout.LabelLayoutData label = labels[j];
PreferredPlacementDescriptor descriptor = label.PreferredPlacementDescriptor;
bool reversed = BusStructureSupport.IsEdgeReversedForLabel(layoutData, busSupport, inEdge, label);
if ((descriptor.IsAtTargetPort && !reversed) || (descriptor.IsAtSourcePort && reversed))
{
if (inPortGroup || (busSupport != null && busSupport.IsSourceLabel(label)))
{
if (orientationSupport != null)
{
orientationSupport.MarkPortLabelForFallbackPlacement(label);
}
}
else
{
result = true;
EdgeLabelPlacement placement = (EdgeLabelPlacement) this.targetLabelMap.Get(inEdge);
if (placement == null)
{
this.targetLabelMap.Set(inEdge, new EdgeLabelPlacement(label, node, inEdge, graph, layoutData, false));
}
else
{
placement.AddLabel(label);
}
}
}
}
}
inEdgeCursor.Next();
}
}
else if (nodeType == (sbyte) NodeDataType.ProxyForEdgeAtGroup || nodeType == (sbyte) NodeDataType.ProxyForContentEdgeAtGroup)
{
// Group proxy nodes never get port placement; their port labels only get the fallback mark, and
// nothing happens when there is no orientation support.
if (orientationSupport != null)
{
IEdgeCursor edgeCursor = node.GetEdgeCursor();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
// Here the reversed flag comes from the edge data and not from bus structure support.
bool reversed = layoutData.GetEdgeData(edge).Reversed;
zaldaNia.Layout.LabelLayoutData[] labels = this.labelPlacer.GetEdgeLabelsFiltered(graph, edge, true);
if (labels != null)
{
for (int k = 0; k < labels.Length; k++)
{
zaldaNia.Layout.LabelLayoutData label = labels[k];
PreferredPlacementDescriptor descriptor = label.PreferredPlacementDescriptor;
// At the proxy the label end is the source end for out-edges and the target end otherwise, swapped
// on reversed edges.
if (edge.Source == node)
{
if ((descriptor.IsAtSourcePort && !reversed) || (descriptor.IsAtTargetPort && reversed))
{
orientationSupport.MarkPortLabelForFallbackPlacement(label);
}
}
else if ((descriptor.IsAtTargetPort && !reversed) || (descriptor.IsAtSourcePort && reversed))
{
orientationSupport.MarkPortLabelForFallbackPlacement(label);
}
}
}
edgeCursor.Next();
}
}
}
nodeCursor.Next();
}
return result;
}

/// <summary>
/// Puts self-loops back into the graph and creates a new EdgeSideDistributor bound to this graph
/// and layout data. FinishLayout removes the loops again, and in between CreateSelfLoopData finds
/// them on each node.
/// </summary>
internal virtual void InitializeDistributor(zaldaNia.Layout.LayoutGraph graph, ILayoutDataProvider layoutData, IItemFactory itemFactory)
{
if (itemFactory is HierarchicItemFactory)
{
HierarchicSelfLoopRouter loopRouter = ((HierarchicItemFactory) itemFactory).GetLoopEdgeHandler();
if (loopRouter != null)
{
loopRouter.RestoreSelfLoops(graph);
}
}
this.edgeSideDistributor = new SelfLoopPlacer.EdgeSideDistributor(this, graph, layoutData, itemFactory);
}

/// <summary>
/// Removes the self-loops restored by InitializeDistributor and drops both label maps;
/// FindEdgeLabelData returns null for a null map.
/// </summary>
internal virtual void FinishLayout(zaldaNia.Layout.LayoutGraph graph, IItemFactory itemFactory)
{
if (itemFactory is HierarchicItemFactory)
{
HierarchicSelfLoopRouter loopRouter = ((HierarchicItemFactory) itemFactory).GetLoopEdgeHandler();
if (loopRouter != null)
{
loopRouter.RemoveSelfLoops(graph, false);
}
}
this.sourceLabelMap = null;
this.targetLabelMap = null;
}

/// <summary>
/// Turns each split self-loop back into its original edge; it runs after all ports of the node are
/// set, because Restore copies the dummy port points and constraints onto the loop.
/// </summary>
private void RestoreSelfLoopData(zaldaNia.Layout.LayoutGraph graph, ILayoutDataProvider layoutData, IItemFactory itemFactory, ObjectArrayList selfLoops)
{
IToggleable iterator = selfLoops.AsObjectCollection();
while (iterator.IsEnabled())
{
((SelfLoopPlacer.SelfLoopData) iterator.GetValue()).Restore(graph, itemFactory, layoutData);
}
}

/// <summary>
/// Splits every outgoing self-loop of a normal node into two dummy edges and records both dummies
/// in dataMap; a node of any other type gets an empty list. The loops are collected first and split
/// afterwards, which keeps the out-edge walk apart from the edges that CreateDummyEdges adds and
/// hides.
/// </summary>
private ObjectArrayList CreateSelfLoopData(zaldaNia.Algorithms.Node node, zaldaNia.Layout.LayoutGraph graph, ILayoutDataProvider layoutData, IItemFactory itemFactory, IEdgeMap dataMap)
{
ObjectArrayList selfLoops = new ObjectArrayList();
if (layoutData.GetNodeData(node).Type != NodeDataType.Normal)
{
return selfLoops;
}
IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
while (outEdgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = outEdgeCursor.Edge;
if (edge.SelfLoop)
{
SelfLoopPlacer.SelfLoopData value = new SelfLoopPlacer.SelfLoopData(edge);
selfLoops.Add(value);
}
outEdgeCursor.Next();
}
IToggleable iterator = selfLoops.AsObjectCollection();
while (iterator.IsEnabled())
{
SelfLoopPlacer.SelfLoopData data = (SelfLoopPlacer.SelfLoopData) iterator.GetValue();
// The label maps are handed over so the loop's placements move to the dummy edges.
data.CreateDummyEdges(graph, itemFactory, layoutData, this.sourceLabelMap, this.targetLabelMap);
dataMap.Set(data.GetFirstDummyEdge(), data);
dataMap.Set(data.GetSecondDummyEdge(), data);
}
return selfLoops;
}

/// <summary>
/// Inserts the two dummy edges of each self-loop into the node's already sorted in- and out-edge
/// lists. DistributeEdges offers edges from the front of the center list to the west side and from
/// the back to the east side, so choosing AddFirst or AddLast steers the loop ends towards one
/// side.
/// </summary>
private void AssignSelfLoopSides(ILayoutDataProvider layoutData, HierarchicSelfLoopRouter loopRouter, ObjectArrayList selfLoops, EdgeList inEdges, EdgeList outEdges)
{
IToggleable iterator = selfLoops.AsObjectCollection();
while (iterator.IsEnabled())
{
SelfLoopPlacer.SelfLoopData data = (SelfLoopPlacer.SelfLoopData) iterator.GetValue();
zaldaNia.Algorithms.Edge secondDummy = data.GetSecondDummyEdge();
zaldaNia.Algorithms.Edge firstDummy = data.GetFirstDummyEdge();
zaldaNia.Algorithms.Edge originalEdge = data.GetOriginalEdge();
int loopType = loopRouter.GetLoopType(originalEdge);
// Non-incremental loops of type 4 or -4 follow the source port side; the sign of the type only
// swaps which dummy goes to the front.
if (!loopRouter.IsIncremental(originalEdge) && (loopType == 4 || loopType == -4))
{
sbyte side = (sbyte) loopRouter.GetSourcePortConstraint(originalEdge).Side;
if (side == (sbyte) PortSide.North)
{
if (loopType == -4)
{
inEdges.AddFirst(secondDummy);
inEdges.AddLast(firstDummy);
}
else
{
inEdges.AddLast(secondDummy);
inEdges.AddFirst(firstDummy);
}
}
else if (side == (sbyte) PortSide.South)
{
// On the south side both dummies go to the out-edge list; for north, west and east they go to the
// in-edge list.
if (loopType == -4)
{
outEdges.AddLast(secondDummy);
outEdges.AddFirst(firstDummy);
}
else
{
outEdges.AddFirst(secondDummy);
outEdges.AddLast(firstDummy);
}
}
else if (side == (sbyte) PortSide.West || side == (sbyte) PortSide.East)
{
if (loopType == -4)
{
inEdges.AddFirst(secondDummy);
inEdges.AddLast(firstDummy);
}
else
{
inEdges.AddLast(secondDummy);
inEdges.AddFirst(firstDummy);
}
}
// Other port sides add neither dummy; in every case the general rule below is skipped for this
// loop.
continue;
}
// Without an east constraint at either end both dummies go to the front, otherwise to the back. A
// north-routed second dummy enters the node and joins the in-edges; a south-routed first dummy
// leaves it and joins the out-edges.
if (SelfLoopPlacer.HasNoEastConstraint(data, layoutData))
{
if (data.isNorthRouted)
{
inEdges.AddFirst(secondDummy);
}
else
{
outEdges.AddFirst(secondDummy);
}
if (data.isSouthRouted)
{
outEdges.AddFirst(firstDummy);
}
else
{
inEdges.AddFirst(firstDummy);
}
}
else
{
if (data.isNorthRouted)
{
inEdges.AddLast(secondDummy);
}
else
{
outEdges.AddLast(secondDummy);
}
if (data.isSouthRouted)
{
outEdges.AddLast(firstDummy);
}
else
{
inEdges.AddLast(firstDummy);
}
}
}
}

/// <summary>
/// Lets the first edge met for each port group key stand for the whole group. Every later edge of
/// that group is recorded in sourceRepresentatives or targetRepresentatives, by its own end at the
/// node, and returned in the result list. Its pending labels move onto the representative's
/// placement, which is created without a label when missing, and its own map entry is cleared, so
/// only the representative takes part in side distribution.
/// </summary>
private EdgeList MergePortGroupEdges(zaldaNia.Layout.LayoutGraph graph, ILayoutDataProvider layoutData, zaldaNia.Algorithms.Node node, IEdgeMap sourceRepresentatives, IEdgeMap targetRepresentatives)
{
IDataMap groupRepresentatives = Maps.CreateHashedDataMap();
EdgeList groupedEdges = new EdgeList();
IEdgeCursor edgeCursor = node.GetEdgeCursor();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
bool isSource = edge.Source == node;
PortGroupHelper.PortGroupKey key = PortGroupHelper.CreatePortGroupKey(node, edge, layoutData);
if (key != null)
{
zaldaNia.Algorithms.Edge representative = (zaldaNia.Algorithms.Edge) groupRepresentatives.Get(key);
if (representative != null)
{
if (isSource)
{
sourceRepresentatives.Set(edge, representative);
}
else
{
targetRepresentatives.Set(edge, representative);
}
groupedEdges.Add(edge);
// A blocked group member blocks its representative too, because the representative's side and port
// are later copied to every member.
if (this.blockedEdges.Contains(edge))
{
this.blockedEdges.TryAdd(representative);
}
bool representativeIsSource = representative.Source == node;
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, layoutData, isSource ? this.sourceLabelMap : this.targetLabelMap);
if (placement != null)
{
EdgeLabelPlacement representativePlacement = SelfLoopPlacer.FindEdgeLabelData(representative, layoutData, representativeIsSource ? this.sourceLabelMap : this.targetLabelMap);
if (representativePlacement == null)
{
representativePlacement = new EdgeLabelPlacement(null, node, representative, graph, layoutData, representativeIsSource);
if (representativeIsSource)
{
this.sourceLabelMap.Set(representative, representativePlacement);
}
else
{
this.targetLabelMap.Set(representative, representativePlacement);
}
}
if (isSource)
{
this.sourceLabelMap.Set(edge, null);
}
else
{
this.targetLabelMap.Set(edge, null);
}
// flip is true when the member's labels face the other way on the representative: with equal
// IsUpward values when the two edges use different ends, with unequal values when they use the
// same end. Example: member at its source, representative at its target, both upward gives flip
// true.
bool flip;
if (representativePlacement.IsUpward() == placement.IsUpward())
{
flip = (isSource != representativeIsSource);
}
else
{
flip = (isSource == representativeIsSource);
}
IToggleable labelIterator = placement.LabelCursor();
while (labelIterator.IsEnabled())
{
zaldaNia.Layout.LabelLayoutData label = (zaldaNia.Layout.LabelLayoutData) labelIterator.GetValue();
representativePlacement.AddLabel(label, flip);
}
}
}
else
{
// The first edge with this key becomes the representative and its labels stay where they are.
groupRepresentatives.Set(key, edge);
}
}
edgeCursor.Next();
}
return groupedEdges;
}

/// <summary>
/// Hides the outgoing self-loops of the node through the given hider.
/// </summary>
internal virtual void HideNodeSelfLoops(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Util.LayoutGraphHider hider)
{
this.HideSelfLoops(hider, node);
}

/// <summary>
/// True unless the original edge has an east-side constraint at its source or at its target; a null
/// constraint counts as not east.
/// </summary>
private static bool HasNoEastConstraint(SelfLoopPlacer.SelfLoopData data, ILayoutDataProvider layoutData)
{
IEdgeData edgeData = layoutData.GetEdgeData(data.GetOriginalEdge());
PortConstraint sourcePortConstraint = edgeData.SourcePortConstraint;
PortConstraint targetPortConstraint = edgeData.TargetPortConstraint;
bool sourceAtEast = sourcePortConstraint != null && sourcePortConstraint.AtEast;
bool targetAtEast = targetPortConstraint != null && targetPortConstraint.AtEast;
return !sourceAtEast && !targetAtEast;
}

/// <summary>
/// Main per-node step. It takes the node's out- and in-edges, unhides everything in the hider and
/// merges port groups; then, only for a normal node with pending port labels, it sorts the lists,
/// splits self-loops, distributes and places edges per side, sends unplaced labels to fallback,
/// turns the side lists into port constraints and restores self-loops and group members. For other
/// nodes port group merging has still changed the label maps.
/// </summary>
internal virtual void PlaceNodeEdges(zaldaNia.Algorithms.Node node, IComparer<object> inEdgeComparer, IComparer<object> outEdgeComparer, zaldaNia.Layout.LayoutGraph graph, ILayoutDataProvider layoutData, IItemFactory itemFactory, zaldaNia.Algorithms.Util.LayoutGraphHider hider)
{
EdgeList outEdges = new EdgeList(node.GetOutEdgeCursor(null));
EdgeList inEdges = new EdgeList(node.GetInEdgeCursor(null));
// The edge lists are built before UnhideAll, so edges hidden at that moment are not part of them.
hider.UnhideAll();
IEdgeMap sourceRepresentatives = Maps.CreateHashedEdgeMap();
IEdgeMap targetRepresentatives = Maps.CreateHashedEdgeMap();
// Merging runs for every node, before the label check, so its map changes already affect what
// HasPortLabelData sees.
EdgeList groupedEdges = this.MergePortGroupEdges(graph, layoutData, node, sourceRepresentatives, targetRepresentatives);
if (layoutData.GetNodeData(node).Type == NodeDataType.Normal && this.HasPortLabelData(node, layoutData))
{
// Sorting first fixes the order that AssignSelfLoopSides inserts into and that the side
// distribution reads from the front and back.
outEdges.Sort(outEdgeComparer);
inEdges.Sort(inEdgeComparer);
ObjectArrayList selfLoops = null;
this.selfLoopDataMap = Maps.CreateHashedEdgeMap();
if (itemFactory is HierarchicItemFactory)
{
selfLoops = this.CreateSelfLoopData(node, graph, layoutData, itemFactory, this.selfLoopDataMap);
HierarchicSelfLoopRouter loopRouter = ((HierarchicItemFactory) itemFactory).GetLoopEdgeHandler();
this.AssignSelfLoopSides(layoutData, loopRouter, selfLoops, inEdges, outEdges);
}
// The side lists are shared by all nodes, so they are cleared and the halo recomputed before each
// node.
this.edgeSideDistributor.ClearEdgeLists();
this.edgeSideDistributor.UpdateNodeHalo(graph, node);
// Out-edges are distributed with source labels and end up south or on a side, in-edges with target
// labels and end up north or on a side; the west and east lists then hold both and are placed
// together.
this.edgeSideDistributor.DistributeEdges(outEdges, node, this.sourceLabelMap, sourceRepresentatives, true);
this.edgeSideDistributor.DistributeEdges(inEdges, node, this.targetLabelMap, targetRepresentatives, false);
this.edgeSideDistributor.PlaceWestEdges(node, this.sourceLabelMap, this.targetLabelMap);
this.edgeSideDistributor.PlaceEastEdges(node, this.sourceLabelMap, this.targetLabelMap);
// Any placement still pending but not placed, such as one on an edge with a strong constraint that
// the distributor leaves out, goes to the fallback label placement.
IEdgeCursor outEdgeCursor = outEdges.Edges();
while (outEdgeCursor.Ok)
{
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(outEdgeCursor.Edge, layoutData, this.sourceLabelMap);
if (placement != null && !placement.IsPlaced())
{
placement.MarkPortLabelsForFallback();
placement.PostProcessLabels();
}
outEdgeCursor.Next();
}
IEdgeCursor inEdgeCursor = inEdges.Edges();
while (inEdgeCursor.Ok)
{
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(inEdgeCursor.Edge, layoutData, this.targetLabelMap);
if (placement != null && !placement.IsPlaced())
{
placement.MarkPortLabelsForFallback();
placement.PostProcessLabels();
}
inEdgeCursor.Next();
}
// The side values 1, 2, 8 and 4 go with the top, bottom, left and right lists; CanPlaceOnSide is
// called with the same 8 for west and 4 for east.
this.AssignSidePortConstraints(node, this.edgeSideDistributor.topEdges, 1, layoutData, itemFactory);
this.AssignSidePortConstraints(node, this.edgeSideDistributor.bottomEdges, 2, layoutData, itemFactory);
this.AssignSidePortConstraints(node, this.edgeSideDistributor.leftEdges, 8, layoutData, itemFactory);
this.AssignSidePortConstraints(node, this.edgeSideDistributor.rightEdges, 4, layoutData, itemFactory);
// Self-loops are restored only after all port points are set, since Restore copies the dummy ports
// onto the loop.
if (selfLoops != null)
{
this.RestoreSelfLoopData(graph, layoutData, itemFactory, selfLoops);
}
// Group members get their representative's port last, once the representative's port has been
// placed.
this.ApplyPortGroupPorts(node, graph, layoutData, itemFactory, sourceRepresentatives, targetRepresentatives, groupedEdges);
}
}

/// <summary>
/// Copies to each grouped edge the relative port point and port constraint of its representative at
/// this node. The source map is checked first, so an edge found there is treated as grouped at its
/// source end. The representative's port is read at the end where it touches the node, which may
/// differ from the member's end.
/// </summary>
private void ApplyPortGroupPorts(zaldaNia.Algorithms.Node node, zaldaNia.Layout.LayoutGraph graph, ILayoutDataProvider layoutData, IItemFactory itemFactory, IEdgeMap sourceRepresentatives, IEdgeMap targetRepresentatives, EdgeList groupedEdges)
{
IEdgeCursor edgeCursor = groupedEdges.Edges();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
zaldaNia.Algorithms.Edge representative;
bool atSource;
if (sourceRepresentatives.Get(edge) != null)
{
representative = (zaldaNia.Algorithms.Edge) sourceRepresentatives.Get(edge);
atSource = true;
}
else
{
representative = (zaldaNia.Algorithms.Edge) targetRepresentatives.Get(edge);
atSource = false;
}
zaldaNia.Algorithms.Geometry.YPoint portPoint;
PortConstraint portConstraint;
if (representative.Source == node)
{
portPoint = graph.GetSourcePointRel(representative);
portConstraint = layoutData.GetEdgeData(representative).SourcePortConstraint;
}
else
{
portPoint = graph.GetTargetPointRel(representative);
portConstraint = layoutData.GetEdgeData(representative).TargetPortConstraint;
}
if (atSource)
{
graph.SetSourcePointRel(edge, portPoint);
}
else
{
graph.SetTargetPointRel(edge, portPoint);
}
itemFactory.SetTemporaryPortConstraint(edge, atSource, portConstraint);
edgeCursor.Next();
}
}

/// <summary>
/// Pins every edge in a side list to that side with a temporary constraint: an edge without a
/// constraint at this node gets a weak one, an any-side constraint keeps its strength, and a
/// constraint already bound to a side is left alone. An empty list does nothing.
/// </summary>
private void AssignSidePortConstraints(zaldaNia.Algorithms.Node node, EdgeList edges, sbyte side, ILayoutDataProvider layoutData, IItemFactory itemFactory)
{
if (edges.IsEmpty())
{
return;
}
PortConstraint weakConstraint = PortConstraint.Create((PortSide) side, false);
PortConstraint strongConstraint = PortConstraint.Create((PortSide) side, true);
for (IEdgeCursor edgeCursor = edges.Edges(); edgeCursor.Ok; edgeCursor.Next())
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
IEdgeData edgeData = layoutData.GetEdgeData(edge);
if (edge.Source == node)
{
PortConstraint sourcePortConstraint = edgeData.SourcePortConstraint;
if (sourcePortConstraint == null)
{
itemFactory.SetTemporaryPortConstraint(edge, true, weakConstraint);
}
else if (sourcePortConstraint.AtAnySide)
{
itemFactory.SetTemporaryPortConstraint(edge, true, sourcePortConstraint.Strong ? strongConstraint : weakConstraint);
}
}
else
{
PortConstraint targetPortConstraint = edgeData.TargetPortConstraint;
if (targetPortConstraint == null)
{
itemFactory.SetTemporaryPortConstraint(edge, false, weakConstraint);
}
else if (targetPortConstraint.AtAnySide)
{
itemFactory.SetTemporaryPortConstraint(edge, false, targetPortConstraint.Strong ? strongConstraint : weakConstraint);
}
}
}
}

/// <summary>
/// Only out-edges are checked; a self-loop is an out-edge of its node, so each loop is hidden once.
/// </summary>
private void HideSelfLoops(zaldaNia.Algorithms.Util.LayoutGraphHider hider, zaldaNia.Algorithms.Node node)
{
IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
while (outEdgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = outEdgeCursor.Edge;
if (edge.SelfLoop)
{
hider.Hide(edge);
}
outEdgeCursor.Next();
}
}

/// <summary>
/// For each dummy node of a split same-layer edge, moves the original edge's pending placements
/// onto the half that reaches the placement's owner node and clears the original's entries. For an
/// upper same-layer edge the dummy has two out-edges into the end nodes, so the placement is keyed
/// in targetLabelMap; otherwise it has two in-edges from them and the placement goes to
/// sourceLabelMap. It also creates blockedEdges and fills it.
/// </summary>
internal virtual void PrepareSameLayerEdges(ILayoutDataProvider layoutData, PortConstraintOptimizerBase.SameLayerData sameLayerData)
{
NodeList dummyNodes = sameLayerData.DummyNodes;
this.blockedEdges = new HashSet();
for (INodeCursor nodeCursor = dummyNodes.Nodes(); nodeCursor.Ok; nodeCursor.Next())
{
zaldaNia.Algorithms.Node node = nodeCursor.Node;
zaldaNia.Algorithms.Edge originalEdge = sameLayerData.GetOriginalEdge(node);
if (layoutData.GetEdgeData(originalEdge).UpperSameLayerEdge)
{
// The first two out-edges of the dummy are taken as the two halves of the same-layer edge.
zaldaNia.Algorithms.Edge firstOutEdge = node.FirstOutEdge;
zaldaNia.Algorithms.Edge nextOutEdge = firstOutEdge.NextOutEdge;
EdgeLabelPlacement sourcePlacement = SelfLoopPlacer.FindEdgeLabelData(originalEdge, layoutData, this.sourceLabelMap);
if (sourcePlacement != null)
{
zaldaNia.Algorithms.Node ownerNode = sourcePlacement.OwnerNode();
if (ownerNode == firstOutEdge.Target)
{
this.targetLabelMap.Set(firstOutEdge, sourcePlacement);
// RequestFlip gets true for a source placement and false for a target placement here; the in-edge
// branch below uses the opposite values.
sourcePlacement.RequestFlip(true);
}
else if (ownerNode == nextOutEdge.Target)
{
this.targetLabelMap.Set(nextOutEdge, sourcePlacement);
sourcePlacement.RequestFlip(true);
}
this.sourceLabelMap.Set(originalEdge, null);
}
EdgeLabelPlacement targetPlacement = SelfLoopPlacer.FindEdgeLabelData(originalEdge, layoutData, this.targetLabelMap);
if (targetPlacement != null)
{
zaldaNia.Algorithms.Node ownerNode = targetPlacement.OwnerNode();
if (ownerNode == firstOutEdge.Target)
{
this.targetLabelMap.Set(firstOutEdge, targetPlacement);
targetPlacement.RequestFlip(false);
}
else if (ownerNode == nextOutEdge.Target)
{
this.targetLabelMap.Set(nextOutEdge, targetPlacement);
targetPlacement.RequestFlip(false);
}
this.targetLabelMap.Set(originalEdge, null);
}
// When one half ends at a back-loop proxy, the other half is blocked, so CanPlaceOnSide will not
// move it to a side.
if (this.IsSpecialNodeType(layoutData, firstOutEdge.Target))
{
this.blockedEdges.TryAdd(nextOutEdge);
}
else if (this.IsSpecialNodeType(layoutData, nextOutEdge.Target))
{
this.blockedEdges.TryAdd(firstOutEdge);
}
}
else
{
// Here the dummy's two in-edges come from the end nodes, so the halves' labels are keyed in
// sourceLabelMap and the flip values are swapped.
zaldaNia.Algorithms.Edge firstInEdge = node.FirstInEdge;
zaldaNia.Algorithms.Edge nextInEdge = firstInEdge.NextInEdge;
EdgeLabelPlacement sourcePlacement = SelfLoopPlacer.FindEdgeLabelData(originalEdge, layoutData, this.sourceLabelMap);
if (sourcePlacement != null)
{
zaldaNia.Algorithms.Node ownerNode = sourcePlacement.OwnerNode();
if (ownerNode == firstInEdge.Source)
{
this.sourceLabelMap.Set(firstInEdge, sourcePlacement);
sourcePlacement.RequestFlip(false);
}
else if (ownerNode == nextInEdge.Source)
{
this.sourceLabelMap.Set(nextInEdge, sourcePlacement);
sourcePlacement.RequestFlip(false);
}
this.sourceLabelMap.Set(originalEdge, null);
}
EdgeLabelPlacement targetPlacement = SelfLoopPlacer.FindEdgeLabelData(originalEdge, layoutData, this.targetLabelMap);
if (targetPlacement != null)
{
zaldaNia.Algorithms.Node ownerNode = targetPlacement.OwnerNode();
if (ownerNode == firstInEdge.Source)
{
this.sourceLabelMap.Set(firstInEdge, targetPlacement);
targetPlacement.RequestFlip(true);
}
else if (ownerNode == nextInEdge.Source)
{
this.sourceLabelMap.Set(nextInEdge, targetPlacement);
targetPlacement.RequestFlip(true);
}
this.targetLabelMap.Set(originalEdge, null);
}
if (this.IsSpecialNodeType(layoutData, firstInEdge.Source))
{
this.blockedEdges.TryAdd(nextInEdge);
}
else if (this.IsSpecialNodeType(layoutData, nextInEdge.Source))
{
this.blockedEdges.TryAdd(firstInEdge);
}
}
}
}

/// <summary>
/// True for source and target back-loop proxy nodes.
/// </summary>
private bool IsSpecialNodeType(ILayoutDataProvider layoutData, zaldaNia.Algorithms.Node node)
{
sbyte nodeType = (sbyte) layoutData.GetNodeData(node).Type;
return nodeType == (sbyte) NodeDataType.SourceBackLoopProxy || nodeType == (sbyte) NodeDataType.TargetBackLoopProxy;
}

/// <summary>
/// Looks up the placement for an edge end. When the edge has none and both its nodes have layout
/// data, it follows the chain of associated edges until one has a placement, the chain ends or an
/// edge names itself. A placement that is no longer pending is reported as null, and a null map
/// also gives null.
/// </summary>
internal static EdgeLabelPlacement FindEdgeLabelData(zaldaNia.Algorithms.Edge edge, ILayoutDataProvider layoutData, IDataProvider labelData)
{
if (labelData != null)
{
EdgeLabelPlacement placement = (EdgeLabelPlacement) labelData.Get(edge);
// Edges whose end nodes lack node data are only looked up directly, without the associated-edge
// chain.
if (placement == null && !SelfLoopPlacer.HasMissingNodeData(edge, layoutData))
{
zaldaNia.Algorithms.Edge current = edge;
zaldaNia.Algorithms.Edge associatedEdge = layoutData.GetEdgeData(current).AssociatedEdge;
while (associatedEdge != null)
{
// An edge associated with itself would repeat forever, so the walk stops there.
if (current == associatedEdge)
{
break;
}
placement = (EdgeLabelPlacement) labelData.Get(associatedEdge);
if (placement != null)
{
break;
}
current = associatedEdge;
associatedEdge = layoutData.GetEdgeData(current).AssociatedEdge;
}
}
if (placement != null && placement.IsPlacementPending())
{
return placement;
}
}
return null;
}

private static bool HasMissingNodeData(zaldaNia.Algorithms.Edge edge, ILayoutDataProvider layoutData)
{
return layoutData.GetNodeData(edge.Source) == null || layoutData.GetNodeData(edge.Target) == null;
}

/// <summary>
/// Gives the vertical direction used for labels on the top or bottom border. Self-loop dummies go
/// by their routing: the second dummy is Up when north-routed and the first dummy Up when
/// south-routed, otherwise Down. Any other edge is Down unless reversed. Throws when
/// selfLoopDataMap holds data for an edge that is neither dummy.
/// </summary>
internal zaldaNia.Layout.Direction GetSelfLoopDirection(zaldaNia.Algorithms.Edge edge, ILayoutDataProvider layoutData)
{
IEdgeData edgeData = layoutData.GetEdgeData(edge);
SelfLoopPlacer.SelfLoopData data = (SelfLoopPlacer.SelfLoopData) this.selfLoopDataMap.Get(edge);
if (data != null)
{
if (data.secondDummyEdge == edge)
{
if (!data.isNorthRouted)
{
return zaldaNia.Layout.Direction.Down;
}
return zaldaNia.Layout.Direction.Up;
}
if (data.firstDummyEdge == edge)
{
if (!data.isSouthRouted)
{
return zaldaNia.Layout.Direction.Down;
}
return zaldaNia.Layout.Direction.Up;
}
throw new InvalidOperationException("SelfloopData found but edge is neither source nor target edge");
}
if (!edgeData.Reversed)
{
return zaldaNia.Layout.Direction.Down;
}
return zaldaNia.Layout.Direction.Up;
}

/// <summary>
/// Gives the horizontal direction used for labels on the west or east border. The second dummy
/// points Left on the west and Right on the east, the first dummy the other way. For other edges
/// the result is Right on the west when atSource equals reversed, else Left, and mirrored on the
/// east. Example: a non-reversed edge at its source on the west gives Left.
/// </summary>
internal zaldaNia.Layout.Direction GetSelfLoopSide(zaldaNia.Algorithms.Edge edge, ILayoutDataProvider layoutData, bool atSource, bool atWest)
{
SelfLoopPlacer.SelfLoopData data = (SelfLoopPlacer.SelfLoopData) this.selfLoopDataMap.Get(edge);
if (data != null)
{
if (data.secondDummyEdge == edge)
{
if (atWest)
{
return zaldaNia.Layout.Direction.Left;
}
return zaldaNia.Layout.Direction.Right;
}
if (data.firstDummyEdge == edge)
{
if (atWest)
{
return zaldaNia.Layout.Direction.Right;
}
return zaldaNia.Layout.Direction.Left;
}
throw new InvalidOperationException("SelfloopData found but edge is neither source nor target edge");
}
bool reversed = layoutData.GetEdgeData(edge).Reversed;
if (atWest)
{
if (!(atSource ^ reversed))
{
return zaldaNia.Layout.Direction.Right;
}
return zaldaNia.Layout.Direction.Left;
}
if (!(atSource ^ reversed))
{
return zaldaNia.Layout.Direction.Left;
}
return zaldaNia.Layout.Direction.Right;
}

/// <summary>
/// Width a list needs along the top or bottom border: each edge counts its thickness, or its label
/// box width when it has a pending placement, plus 3 between neighbours. The first edge's box loses
/// BoxExtentStart and, in lists of two or more, the last one's box loses BoxExtentEnd, since the
/// placement loops let those parts reach past the outer ports. Example: thickness 2, then a box of
/// width 20 with end extent 12 gives 2 + 20 - 12 + 3 = 13.
/// </summary>
internal double ComputeEdgeListWidth(EdgeList edges, IDataProvider labelData, ILayoutDataProvider layoutData)
{
double width = 0;
IEdgeCursor edgeCursor = edges.Edges();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, layoutData, labelData);
width += this.GetEdgeWidth(edge, placement, layoutData);
if (placement != null && edge == edges.FirstEdge())
{
width -= placement.BoxExtentStart();
}
if (placement != null && edges.Count > 1 && edge == edges.LastEdge())
{
width -= placement.BoxExtentEnd();
}
edgeCursor.Next();
}
return width + (double) (edges.Count - 1) * 3;
}

/// <summary>
/// Sum of edge thicknesses without any spacing; used to work out the room left for label boxes.
/// </summary>
internal static double SumEdgeThickness(EdgeList edges, ILayoutDataProvider layoutData)
{
double thickness = 0;
IEdgeCursor edgeCursor = edges.Edges();
while (edgeCursor.Ok)
{
thickness += SelfLoopPlacer.GetEdgeThickness(edgeCursor.Edge, layoutData);
edgeCursor.Next();
}
return thickness;
}

internal static double GetEdgeThickness(zaldaNia.Algorithms.Edge edge, ILayoutDataProvider layoutData)
{
return layoutData.GetEdgeData(edge).Thickness;
}

/// <summary>
/// An edge without a pending placement takes only its thickness.
/// </summary>
private double GetEdgeWidth(zaldaNia.Algorithms.Edge edge, EdgeLabelPlacement placement, ILayoutDataProvider layoutData)
{
if (placement == null)
{
return SelfLoopPlacer.GetEdgeThickness(edge, layoutData);
}
return this.GetLabelWidth(edge, placement, layoutData);
}

/// <summary>
/// Switches the placement to mode 0 and the edge's vertical direction before reading its box width;
/// the placement keeps that mode and direction afterwards, so width queries change its state.
/// </summary>
private double GetLabelWidth(zaldaNia.Algorithms.Edge edge, EdgeLabelPlacement placement, ILayoutDataProvider layoutData)
{
placement.ChangeDirection(this.GetSelfLoopDirection(edge, layoutData));
placement.PlacementMode(0);
return placement.BoxWidth();
}

/// <summary>
/// Height a list needs along the west or east border: thickness or label box height per edge plus 3
/// between neighbours, with no extents removed. All edges use the same map and atSource flag. An
/// empty list yields -3, because the spacing term is (0 - 1) * 3.
/// </summary>
internal double ComputeEdgeListHeight(EdgeList edges, IDataProvider labelData, ILayoutDataProvider layoutData, bool atSource, bool atWest)
{
double height = 0;
IEdgeCursor edgeCursor = edges.Edges();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, layoutData, labelData);
height += this.GetEdgeHeight(edge, placement, layoutData, atSource, atWest);
edgeCursor.Next();
}
return height + (double) (edges.Count - 1) * 3;
}

/// <summary>
/// Variant of ComputeEdgeListHeight for side lists that mix the node's in- and out-edges: each edge
/// takes the source or target map and the atSource flag from the end that touches the node.
/// </summary>
internal double ComputeNodeEdgeListHeight(zaldaNia.Algorithms.Node node, EdgeList edges, IDataProvider sourceLabelData, IDataProvider targetLabelData, ILayoutDataProvider layoutData, bool atWest)
{
double height = 0;
IEdgeCursor edgeCursor = edges.Edges();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
bool isSource = edge.Source == node;
IDataProvider labelData = isSource ? sourceLabelData : targetLabelData;
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, layoutData, labelData);
height += this.GetEdgeHeight(edge, placement, layoutData, isSource, atWest);
edgeCursor.Next();
}
return height + (double) (edges.Count - 1) * 3;
}

private double GetEdgeHeight(zaldaNia.Algorithms.Edge edge, EdgeLabelPlacement placement, ILayoutDataProvider layoutData, bool atSource, bool atWest)
{
if (placement == null)
{
return SelfLoopPlacer.GetEdgeThickness(edge, layoutData);
}
return this.GetLabelHeight(edge, placement, layoutData, atSource, atWest);
}

/// <summary>
/// Height of a single edge on the west or east border without spacing; DistributeEdges adds the 3
/// itself when the side already holds an edge.
/// </summary>
internal double ComputeEdgeHeight(zaldaNia.Algorithms.Edge edge, IDataProvider labelData, ILayoutDataProvider layoutData, bool atSource, bool atWest)
{
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, layoutData, labelData);
if (placement == null)
{
return SelfLoopPlacer.GetEdgeThickness(edge, layoutData);
}
return this.GetLabelHeight(edge, placement, layoutData, atSource, atWest);
}

/// <summary>
/// Sets side mode 3 for west or 1 for east and the horizontal direction before reading the box
/// height; the placement keeps that state.
/// </summary>
private double GetLabelHeight(zaldaNia.Algorithms.Edge edge, EdgeLabelPlacement placement, ILayoutDataProvider layoutData, bool atSource, bool atWest)
{
placement.ChangeDirection(this.GetSelfLoopSide(edge, layoutData, atSource, atWest));
placement.PlacementMode(atWest ? (sbyte)3 : (sbyte)1);
return placement.BoxHeight();
}

/// <summary>
/// True when this end may still be moved: no constraint, or a weak one that is any-side or on the
/// side used for that end here, south at the source and north at the target. A strong constraint or
/// another side gives false.
/// </summary>
internal static bool HasOnlyFlexiblePort(IEdgeData edgeData, bool atSource)
{
if (atSource)
{
PortConstraint sourcePortConstraint = edgeData.SourcePortConstraint;
if (sourcePortConstraint != null)
{
if (!sourcePortConstraint.AtAnySide && !sourcePortConstraint.AtSouth)
{
return false;
}
return !sourcePortConstraint.Strong;
}
}
else
{
PortConstraint targetPortConstraint = edgeData.TargetPortConstraint;
if (targetPortConstraint != null)
{
if (!targetPortConstraint.AtAnySide && !targetPortConstraint.AtNorth)
{
return false;
}
return !targetPortConstraint.Strong;
}
}
return true;
}

/// <summary>
/// Share of a gap left before the first and after the last port on one side; the side values passed
/// in this file are 0 for north, 1 for east, 2 for south and 3 for west. Uses
/// defaultPortBorderGapRatio when the node has no NodeLayoutDescriptor.
/// </summary>
internal double GetPortBorderGap(ILayoutDataProvider layoutData, zaldaNia.Algorithms.Node node, int side)
{
NodeLayoutDescriptor nodeLayoutDescriptor = layoutData.GetNodeData(node).NodeLayoutDescriptor;
if (nodeLayoutDescriptor == null)
{
return this.defaultPortBorderGapRatio;
}
return nodeLayoutDescriptor.GetPortBorderGapRatio(side);
}

/// <summary>
/// Data that represents a selfloop
/// </summary>
private class SelfLoopData
{

/// <summary>
/// Dummy edge standing for the loop's target end: from a dummy node to the loop node, or from the
/// loop node to the dummy when the loop is south-routed.
/// </summary>
internal zaldaNia.Algorithms.Edge firstDummyEdge;

/// <summary>
/// Dummy edge standing for the loop's source end: from the loop node to a dummy node, or from the
/// dummy to the loop node when the loop is north-routed.
/// </summary>
internal zaldaNia.Algorithms.Edge secondDummyEdge;

private readonly zaldaNia.Algorithms.Edge originalEdge;

/// <summary>
/// Set in CreateDummyEdges: north-routed when the source constraint is north, or both ends are
/// west, or both are east; south-routed when the target constraint is south.
/// </summary>
internal bool isNorthRouted;
internal bool isSouthRouted;

internal SelfLoopData(zaldaNia.Algorithms.Edge edge)
{
this.originalEdge = edge;
}

/// <summary>
/// Weak default constraints for a dummy whose original end has none: west for the source-end dummy
/// and north for the target-end dummy. Restore also falls back to WestConstraint when only one end
/// has a constraint.
/// </summary>
private static readonly zaldaNia.Layout.PortConstraint WestConstraint = zaldaNia.Layout.PortConstraint.Create(PortSide.West, false);

private static readonly zaldaNia.Layout.PortConstraint NorthConstraint = zaldaNia.Layout.PortConstraint.Create(PortSide.North, false);


/// <summary>
/// Replaces the loop by two dummy edges between the loop node and two new nodes, hides the original
/// edge, moves its label placements to the dummies and gives the dummies port constraints. The
/// routing flags, set first, decide which way each dummy points.
/// </summary>
internal virtual void CreateDummyEdges(zaldaNia.Layout.LayoutGraph graph, IItemFactory itemFactory, ILayoutDataProvider layoutData, IEdgeMap sourceLabelMap, IEdgeMap targetLabelMap)
{
IEdgeData edgeData = layoutData.GetEdgeData(this.originalEdge);
PortConstraint sourcePortConstraint = edgeData.SourcePortConstraint;
PortConstraint targetPortConstraint = edgeData.TargetPortConstraint;
if (sourcePortConstraint != null && sourcePortConstraint.AtNorth || (sourcePortConstraint != null && sourcePortConstraint.AtWest && targetPortConstraint != null && targetPortConstraint.AtWest) || (sourcePortConstraint != null && sourcePortConstraint.AtEast && targetPortConstraint != null && targetPortConstraint.AtEast))
{
isNorthRouted = true;
}
if (targetPortConstraint != null && targetPortConstraint.AtSouth)
{
isSouthRouted = true;
}
zaldaNia.Algorithms.Node loopNode = this.originalEdge.Source;
zaldaNia.Algorithms.Node firstDummyNode = graph.CreateNode();
if (isSouthRouted)
{
this.firstDummyEdge = itemFactory.CreateDummyEdge(loopNode, firstDummyNode, this.originalEdge, true, false);
}
else
{
this.firstDummyEdge = itemFactory.CreateDummyEdge(firstDummyNode, loopNode, this.originalEdge, false, true);
}
zaldaNia.Algorithms.Node secondDummyNode = graph.CreateNode();
if (isNorthRouted)
{
this.secondDummyEdge = itemFactory.CreateDummyEdge(secondDummyNode, loopNode, this.originalEdge, false, true);
}
else
{
this.secondDummyEdge = itemFactory.CreateDummyEdge(loopNode, secondDummyNode, this.originalEdge, true, false);
}
// The original edge stays hidden while the dummies exist; Restore unhides it.
graph.Hide(this.originalEdge);
this.TransferLabelData(sourceLabelMap, targetLabelMap);
this.AssignDummyPortConstraints(itemFactory, layoutData);
}

/// <summary>
/// The source-end placement goes to the second dummy and the target-end placement to the first,
/// each keyed in the map for the dummy's end at the loop node: the target map when the dummy enters
/// the node, the source map when it leaves it.
/// </summary>
private void TransferLabelData(IEdgeMap sourceLabelMap, IEdgeMap targetLabelMap)
{
EdgeLabelPlacement targetPlacement = (EdgeLabelPlacement) targetLabelMap.Get(this.originalEdge);
EdgeLabelPlacement sourcePlacement = (EdgeLabelPlacement) sourceLabelMap.Get(this.originalEdge);
if (isNorthRouted)
{
targetLabelMap.Set(this.secondDummyEdge, sourcePlacement);
}
else
{
sourceLabelMap.Set(this.secondDummyEdge, sourcePlacement);
}
if (isSouthRouted)
{
sourceLabelMap.Set(this.firstDummyEdge, targetPlacement);
}
else
{
targetLabelMap.Set(this.firstDummyEdge, targetPlacement);
}
}

/// <summary>
/// Each dummy takes the original constraint of the end it stands for, or the weak default; the flag
/// passed is whether the dummy's source is the loop node, which picks the dummy end at the loop
/// node.
/// </summary>
private void AssignDummyPortConstraints(IItemFactory itemFactory, ILayoutDataProvider layoutData)
{
IEdgeData edgeData = layoutData.GetEdgeData(this.originalEdge);
zaldaNia.Algorithms.Node loopNode = this.originalEdge.Source;
PortConstraint sourceConstraint = (edgeData.SourcePortConstraint != null) ? edgeData.SourcePortConstraint : SelfLoopPlacer.SelfLoopData.WestConstraint;
itemFactory.SetTemporaryPortConstraint(this.secondDummyEdge, this.secondDummyEdge.Source == loopNode, sourceConstraint);
PortConstraint targetConstraint = (edgeData.TargetPortConstraint != null) ? edgeData.TargetPortConstraint : SelfLoopPlacer.SelfLoopData.NorthConstraint;
itemFactory.SetTemporaryPortConstraint(this.firstDummyEdge, this.firstDummyEdge.Source == loopNode, targetConstraint);
}

internal virtual zaldaNia.Algorithms.Edge GetOriginalEdge()
{
return this.originalEdge;
}

internal virtual zaldaNia.Algorithms.Edge GetFirstDummyEdge()
{
return this.firstDummyEdge;
}

internal virtual zaldaNia.Algorithms.Edge GetSecondDummyEdge()
{
return this.secondDummyEdge;
}

/// <summary>
/// Unhides the loop, copies back the port points and constraints the dummies have at the loop node,
/// and removes both dummy nodes. Both constraints are read before any node is removed. When only
/// one end has a constraint the other gets WestConstraint; when neither does, no temporary
/// constraint is set on the loop.
/// </summary>
internal virtual void Restore(zaldaNia.Layout.LayoutGraph graph, IItemFactory itemFactory, ILayoutDataProvider layoutData)
{
graph.Unhide(this.originalEdge);
zaldaNia.Algorithms.Node loopNode = this.originalEdge.Source;
PortConstraint sourcePortConstraint = (this.isNorthRouted ? layoutData.GetEdgeData(this.secondDummyEdge).TargetPortConstraint : layoutData.GetEdgeData(this.secondDummyEdge).SourcePortConstraint);
PortConstraint targetPortConstraint = (this.isSouthRouted ? layoutData.GetEdgeData(this.firstDummyEdge).SourcePortConstraint : layoutData.GetEdgeData(this.firstDummyEdge).TargetPortConstraint);
zaldaNia.Algorithms.Geometry.YPoint targetPoint = this.isSouthRouted ? graph.GetSourcePointRel(this.firstDummyEdge) : graph.GetTargetPointRel(this.firstDummyEdge);
graph.SetTargetPointRel(this.originalEdge, targetPoint);
if (targetPortConstraint != null)
{
itemFactory.SetTemporaryPortConstraint(this.originalEdge, false, targetPortConstraint);
}
else if (sourcePortConstraint != null)
{
itemFactory.SetTemporaryPortConstraint(this.originalEdge, false, SelfLoopPlacer.SelfLoopData.WestConstraint);
}
// The dummy node is found through the dummy edge, before the node is removed.
graph.RemoveNode(this.firstDummyEdge.Opposite(loopNode));
zaldaNia.Algorithms.Geometry.YPoint sourcePoint = this.isNorthRouted ? graph.GetTargetPointRel(this.secondDummyEdge) : graph.GetSourcePointRel(this.secondDummyEdge);
graph.SetSourcePointRel(this.originalEdge, sourcePoint);
if (sourcePortConstraint != null)
{
itemFactory.SetTemporaryPortConstraint(this.originalEdge, true, sourcePortConstraint);
}
else if (targetPortConstraint != null)
{
itemFactory.SetTemporaryPortConstraint(this.originalEdge, true, SelfLoopPlacer.SelfLoopData.WestConstraint);
}
graph.RemoveNode(this.secondDummyEdge.Opposite(loopNode));
}
}

/// <summary>
/// Sorts one node's flexible edges into top, bottom, left and right lists and sets their port
/// points and label boxes; the lists are reused from node to node and read by
/// AssignSidePortConstraints.
/// </summary>
private class EdgeSideDistributor
{

/// <summary>
/// Side lists in the order ports are laid out: top to bottom for left and right, left to right for
/// top and bottom.
/// </summary>
internal readonly EdgeList leftEdges;

internal readonly EdgeList rightEdges;

internal readonly EdgeList topEdges;

internal readonly EdgeList bottomEdges;

/// <summary>
/// Halo of the current node, widened by its node labels in UpdateNodeHalo; GetHaloDistance reads
/// it.
/// </summary>
private NodeHalo nodeHalo;

private readonly IDataProvider haloProvider;

private readonly IDataProvider nodeLabelProvider;

private readonly zaldaNia.Layout.LayoutGraph graph;

private readonly ILayoutDataProvider layoutData;

private readonly IItemFactory itemFactory;

private readonly SelfLoopPlacer placer;

internal EdgeSideDistributor(SelfLoopPlacer placer, zaldaNia.Layout.LayoutGraph graph, ILayoutDataProvider layoutData, IItemFactory itemFactory)
{
this.placer = placer;
this.leftEdges = new EdgeList();
this.rightEdges = new EdgeList();
this.topEdges = new EdgeList();
this.bottomEdges = new EdgeList();
this.nodeHalo = NodeHalo.ZeroHalo;
this.graph = graph;
this.layoutData = layoutData;
this.itemFactory = itemFactory;
// Either provider may be null; UpdateNodeHalo checks both before use.
this.haloProvider = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
this.nodeLabelProvider = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
}


internal virtual void ClearEdgeLists()
{
this.leftEdges.Clear();
this.rightEdges.Clear();
this.topEdges.Clear();
this.bottomEdges.Clear();
}


/// <summary>
/// Starts from the node's registered halo, or a zero halo, and widens each side so it also covers
/// node labels that stick out of the node. Label coordinates are read as relative to the node
/// center and shifted by half the node size. Example: node width 40, label X -30 and width 10 give
/// a box from -10 to 0, so the left side grows to at least 10.
/// </summary>
internal virtual void UpdateNodeHalo(zaldaNia.Layout.LayoutGraph layoutGraph, zaldaNia.Algorithms.Node node)
{
if (this.haloProvider != null && this.haloProvider.Get(node) != null)
{
this.nodeHalo = (NodeHalo) this.haloProvider.Get(node);
}
else
{
this.nodeHalo = NodeHalo.ZeroHalo;
}
if (this.nodeLabelProvider != null)
{
zaldaNia.Layout.LabelLayoutData[] labels = (zaldaNia.Layout.LabelLayoutData[]) this.nodeLabelProvider.Get(node);
if (labels != null)
{
double bottom = 0;
double top = 0;
double left = 0;
double right = 0;
INodeLayout nodeLayout = layoutGraph.GetNodeLayout(node);
for (int i = 0; i < labels.Length; i++)
{
zaldaNia.Layout.LabelLayoutData label = labels[i];
YRectangle labelBox = new YRectangle(label.X + nodeLayout.Width * 0.5, label.Y + nodeLayout.Height * 0.5, label.Width, label.Height);
double bottomOverlap = System.Math.Max(0, labelBox.Y + labelBox.Height - nodeLayout.Height);
bottom = System.Math.Max(bottom, bottomOverlap);
double topOverlap = labelBox.Y < 0 ? System.Math.Abs(labelBox.Y) : 0;
top = System.Math.Max(top, topOverlap);
double rightOverlap = System.Math.Max(0, labelBox.X + labelBox.Width - nodeLayout.Width);
right = System.Math.Max(right, rightOverlap);
double leftOverlap = labelBox.X < 0 ? System.Math.Abs(labelBox.X) : 0;
left = System.Math.Max(left, leftOverlap);
}
this.nodeHalo = NodeHalo.Create(System.Math.Max(this.nodeHalo.Top, top), System.Math.Max(this.nodeHalo.left, left), System.Math.Max(this.nodeHalo.bottom, bottom), System.Math.Max(this.nodeHalo.right, right));
}
}
}


/// <summary>
/// Assigns the node's edges at one end to sides. Edges that follow a group representative and edges
/// with a strong constraint are left out. Unconstrained edges go west or east when they lead to a
/// same-layer node on that side, weakly constrained ones by their side, and the rest to the center
/// list, which becomes the bottom side for out-edges and the top side for in-edges. Returns false
/// only when the center edges still do not fit after dropping labels; they are then not placed.
/// </summary>
internal virtual bool DistributeEdges(EdgeList edges, zaldaNia.Algorithms.Node node, IDataProvider labelData, IEdgeMap representatives, bool atSource)
{
if (edges.IsEmpty())
{
return true;
}
EdgeList centerEdges = new EdgeList();
EdgeList westEdges = new EdgeList();
EdgeList eastEdges = new EdgeList();
IEdgeCursor edgeCursor = edges.Edges();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
if (representatives.Get(edge) == null)
{
IEdgeData edgeData = this.layoutData.GetEdgeData(edge);
PortConstraint portConstraint = atSource ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint;
// Without a constraint the side follows a same-layer neighbour; otherwise the edge stays in the
// center.
if (portConstraint == null)
{
if (this.IsSameLayerTowards(edge, this.layoutData, node, true))
{
westEdges.Add(edge);
}
else if (this.IsSameLayerTowards(edge, this.layoutData, node, false))
{
// AddFirst puts east edges into eastEdges in reverse input order.
eastEdges.AddFirst(edge);
}
else
{
centerEdges.Add(edge);
}
}
else if (!portConstraint.Strong)
{
// A weak constraint decides the side directly; any other side than west or east keeps the edge in
// the center.
if (portConstraint.AtWest)
{
westEdges.Add(edge);
}
else if (portConstraint.AtEast)
{
eastEdges.AddFirst(edge);
}
else
{
centerEdges.Add(edge);
}
}
}
edgeCursor.Next();
}
// At the source the west edges are appended in order; at the target they are prepended one by one,
// so they end up above the existing entries in reverse order.
if (!westEdges.IsEmpty())
{
if (atSource)
{
this.leftEdges.Splice(westEdges);
}
else
{
IEdgeCursor westCursor = westEdges.Edges();
while (westCursor.Ok)
{
this.leftEdges.AddFirst(westCursor.Edge);
westCursor.Next();
}
}
}
if (!eastEdges.IsEmpty())
{
if (atSource)
{
this.rightEdges.Splice(eastEdges);
}
else
{
IEdgeCursor eastCursor = eastEdges.Edges();
while (eastCursor.Ok)
{
this.rightEdges.AddFirst(eastCursor.Edge);
eastCursor.Next();
}
}
}
if (!centerEdges.IsEmpty())
{
double width = this.graph.GetWidth(node);
// A single center edge is always put on its border, even when wider than the node.
if (centerEdges.Count == 1 || width >= this.placer.ComputeEdgeListWidth(centerEdges, labelData, this.layoutData))
{
if (atSource)
{
this.bottomEdges.Splice(centerEdges);
this.PlaceSouthEdges(node, labelData);
}
else
{
this.topEdges.Splice(centerEdges);
this.PlaceNorthEdges(node, labelData);
}
}
else
{
// edgeArray keeps the original order while centerEdges shrinks at both ends; firstIndex and
// lastIndex mark the range still in the center.
zaldaNia.Algorithms.Edge[] edgeArray = centerEdges.ToEdgeArray();
double height = this.graph.GetHeight(node);
// The space budget is the node height minus what the existing side edges already need. It shrinks
// by each moved edge's height, plus 3 when the side already holds an edge.
double westSpace = height - this.placer.ComputeEdgeListHeight(this.leftEdges, labelData, this.layoutData, atSource, true);
int firstIndex = 0;
while (!(westSpace <= 0) && firstIndex < edgeArray.Length)
{
zaldaNia.Algorithms.Edge westCandidate = edgeArray[firstIndex];
double westHeight = this.placer.ComputeEdgeHeight(westCandidate, labelData, this.layoutData, atSource, true);
if (!this.leftEdges.IsEmpty())
{
westHeight += 3;
}
// The first pass moves leading edges west only while they lead to a same-layer node on that side
// and some space stays left; the first edge that fails ends the pass.
if (!(westSpace - westHeight > 0) || !this.IsSameLayerTowards(westCandidate, this.layoutData, node, true))
{
break;
}
westSpace -= westHeight;
this.leftEdges.AddFirst(westCandidate);
centerEdges.Pop();
firstIndex++;
}
double eastSpace = height - this.placer.ComputeEdgeListHeight(this.rightEdges, labelData, this.layoutData, atSource, false);
int lastIndex = edgeArray.Length - 1;
while (!(eastSpace <= 0) && lastIndex >= firstIndex)
{
zaldaNia.Algorithms.Edge eastCandidate = edgeArray[lastIndex];
double eastHeight = this.placer.ComputeEdgeHeight(eastCandidate, labelData, this.layoutData, atSource, false);
if (!this.rightEdges.IsEmpty())
{
eastHeight += 3;
}
// Same rule from the end of the list towards the east side, never passing firstIndex.
if (!(eastSpace - eastHeight > 0) || !this.IsSameLayerTowards(eastCandidate, this.layoutData, node, false))
{
break;
}
eastSpace -= eastHeight;
this.rightEdges.AddFirst(eastCandidate);
centerEdges.PopLast();
lastIndex--;
}
// Second pass: while the center is still too wide, alternate west and east, taking the next edge
// from the matching end if it fits and a free port candidate allows that side. A side closes at
// its first failure; the loop stops when both are closed, the center fits or holds one edge, or
// the indices cross.
double centerWidth = this.placer.ComputeEdgeListWidth(centerEdges, labelData, this.layoutData);
bool westOpen = westSpace > 0;
bool eastOpen = eastSpace > 0;
bool tryWest = westOpen;
while (!(centerWidth <= width) && centerEdges.Count > 1 && (westOpen || eastOpen) && firstIndex <= lastIndex)
{
zaldaNia.Algorithms.Edge candidate = edgeArray[tryWest ? firstIndex : lastIndex];
double candidateHeight = this.placer.ComputeEdgeHeight(candidate, labelData, this.layoutData, atSource, tryWest);
if (tryWest)
{
if (!this.leftEdges.IsEmpty())
{
candidateHeight += 3;
}
westSpace -= candidateHeight;
if (westSpace >= 0 && this.CanPlaceOnSide(candidate, this.layoutData, atSource, 8))
{
this.leftEdges.AddFirst(candidate);
centerEdges.Pop();
centerWidth = this.placer.ComputeEdgeListWidth(centerEdges, labelData, this.layoutData);
firstIndex++;
}
else
{
westOpen = false;
}
}
else
{
if (!this.rightEdges.IsEmpty())
{
candidateHeight += 3;
}
eastSpace -= candidateHeight;
if (eastSpace >= 0 && this.CanPlaceOnSide(candidate, this.layoutData, atSource, 4))
{
this.rightEdges.AddFirst(candidate);
centerEdges.PopLast();
centerWidth = this.placer.ComputeEdgeListWidth(centerEdges, labelData, this.layoutData);
lastIndex--;
}
else
{
eastOpen = false;
}
}
// Next side: the open one when the other is closed, otherwise alternate.
if (!westOpen)
{
tryWest = false;
} else if (!eastOpen)
{
tryWest = true;
}
else
{
tryWest = !tryWest;
}
}
// If the center is still too wide, keep only the labels chosen by SelectLabelsToKeep, send the
// others to fallback and check the width once more.
if (centerEdges.Count != 1 && !(centerWidth <= width))
{
YList placements = new YList();
IDataMap ratioMap = Maps.CreateHashedDataMap();
IDataMap extraWidthMap = Maps.CreateHashedDataMap();
IEdgeCursor centerCursor = centerEdges.Edges();
while (centerCursor.Ok)
{
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(centerCursor.Edge, this.layoutData, labelData);
if (placement != null)
{
placements.Add(placement);
// Ratio is label count per box width, so boxes that carry many labels in little width are kept
// first.
ratioMap.SetDouble(placement, placement.LabelCount() / placement.BoxWidth());
double labelWidth = placement.BoxWidth();
// The outer extent of the first or last center edge is not charged, matching ComputeEdgeListWidth.
if (placement.OwnerEdge() == centerEdges.FirstEdge())
{
labelWidth -= placement.BoxExtentStart();
}
else if (placement.OwnerEdge() == centerEdges.LastEdge())
{
labelWidth -= placement.BoxExtentEnd();
}
// extraWidth is what the labels add beyond the edge's own thickness.
double extraWidth = labelWidth - SelfLoopPlacer.GetEdgeThickness(placement.OwnerEdge(), this.layoutData);
extraWidthMap.SetDouble(placement, extraWidth);
}
centerCursor.Next();
}
// Room for labels is node width minus spacing and all thicknesses. Example: width 50 and four
// edges of thickness 2 give 50 - 9 - 8 = 33.
double availableWidth = width - (double) (centerEdges.Count - 1) * 3 - SelfLoopPlacer.SumEdgeThickness(centerEdges, this.layoutData);
HashSet keptPlacements = this.SelectLabelsToKeep(placements, ratioMap, extraWidthMap, availableWidth);
ICursor cursor = placements.Cursor();
while (cursor.Ok)
{
EdgeLabelPlacement placement = (EdgeLabelPlacement) cursor.Current;
// Placements not kept are marked for fallback and post-processed right away.
if (!keptPlacements.Contains(placement))
{
placement.MarkPortLabelsForFallback();
placement.PostProcessLabels();
}
cursor.Next();
}
// When the recomputed width still exceeds the node, the center edges are left unplaced and false
// is returned.
if (this.placer.ComputeEdgeListWidth(centerEdges, labelData, this.layoutData) > width)
{
return false;
}
}
if (atSource)
{
this.bottomEdges.Splice(centerEdges);
this.PlaceSouthEdges(node, labelData);
}
else
{
this.topEdges.Splice(centerEdges);
this.PlaceNorthEdges(node, labelData);
}
}
}
return true;
}

/// <summary>
/// True if the edge is not blocked and some non-fixed port candidate at this end has a direction,
/// mapped through the layout orientation, whose bits overlap the requested direction (8 for west, 4
/// for east as called here). An edge without candidates is never moved to a side this way.
/// </summary>
internal virtual bool CanPlaceOnSide(zaldaNia.Algorithms.Edge edge, ILayoutDataProvider layoutDataProvider, bool atSource, int direction)
{
if (this.placer.blockedEdges.Contains(edge))
{
return false;
}
IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
ICollection<object> candidates = atSource ? edgeData.SourcePortCandidates : edgeData.TargetPortCandidates;
if (candidates == null)
{
return false;
}
IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates);
while (iterator.IsEnabled())
{
PortCandidate portCandidate = (PortCandidate) iterator.GetValue();
int candidateDirection = (int) portCandidate.GetDirectionForLayoutOrientation((LayoutOrientation) this.placer.orientation);
if (!portCandidate.Fixed && (candidateDirection & direction) != 0)
{
return true;
}
}
return false;
}

/// <summary>
/// Places a lone top or bottom edge, but only when it has pending labels and a flexible port. The
/// port goes to the middle of the bottom border for a source end or the top border for a target
/// end, with a strong side constraint, and the label box is placed so the port lies BoxExtentStart
/// from its left edge. Otherwise the edge is left as it is.
/// </summary>
internal virtual void PlaceSingleEdge(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Edge edge, IDataProvider labelData, bool atSource)
{
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, this.layoutData, labelData);
if (placement != null && SelfLoopPlacer.HasOnlyFlexiblePort(this.layoutData.GetEdgeData(edge), atSource))
{
INodeLayout nodeLayout = this.graph.GetNodeLayout(node);
double centerX = nodeLayout.X + nodeLayout.Width * 0.5;
placement.ChangeDirection(this.placer.GetSelfLoopDirection(edge, this.layoutData));
if (atSource)
{
placement.PlacementMode(2);
zaldaNia.Algorithms.Geometry.YPoint bottomPort = new zaldaNia.Algorithms.Geometry.YPoint(centerX, nodeLayout.Y + nodeLayout.Height);
this.graph.SetSourcePointAbs(edge, bottomPort);
// The strong south constraint keeps the port where it has just been set.
this.itemFactory.SetTemporaryPortConstraint(edge, true, zaldaNia.Layout.PortConstraint.Create(PortSide.South, true));
placement.PlaceLabels(centerX - placement.BoxExtentStart(), bottomPort.Y + this.GetHaloDistance(placement));
placement.LabelOffset(bottomPort);
}
else
{
placement.PlacementMode(0);
zaldaNia.Algorithms.Geometry.YPoint topPort = new zaldaNia.Algorithms.Geometry.YPoint(centerX, nodeLayout.Y);
this.graph.SetTargetPointAbs(edge, topPort);
this.itemFactory.SetTemporaryPortConstraint(edge, false, zaldaNia.Layout.PortConstraint.Create(PortSide.North, true));
// Above the node the box is raised by its own height, so its lower edge sits the halo distance
// above the border.
placement.PlaceLabels(centerX - placement.BoxExtentStart(), topPort.Y - placement.BoxHeight() - this.GetHaloDistance(placement));
placement.LabelOffset(topPort);
}
placement.RegisterWith(this.placer.labelPlacer);
}
}

/// <summary>
/// Places one edge at the vertical middle of the west or east border with a strong side constraint.
/// Its label box, if any, sits outside the border at the halo distance, shifted up so the port lies
/// BoxExtentStart below the box top.
/// </summary>
private void PlaceSideEdge(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Edge edge, IDataProvider labelData, bool atSource, bool atWest)
{
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, this.layoutData, labelData);
INodeLayout nodeLayout = this.graph.GetNodeLayout(node);
if (placement != null)
{
placement.ChangeDirection(this.placer.GetSelfLoopSide(edge, this.layoutData, atSource, atWest));
placement.PlacementMode(atWest ? (sbyte)3 : (sbyte)1);
}
zaldaNia.Algorithms.Geometry.YPoint portPoint;
PortConstraint portConstraint;
if (atWest)
{
portPoint = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X, nodeLayout.Y + nodeLayout.Height * 0.5);
portConstraint = PortConstraint.Create(PortSide.West, true);
}
else
{
portPoint = new zaldaNia.Algorithms.Geometry.YPoint(nodeLayout.X + nodeLayout.Width, nodeLayout.Y + nodeLayout.Height * 0.5);
portConstraint = PortConstraint.Create(PortSide.East, true);
}
if (atSource)
{
this.graph.SetSourcePointAbs(edge, portPoint);
}
else
{
this.graph.SetTargetPointAbs(edge, portPoint);
}
this.itemFactory.SetTemporaryPortConstraint(edge, atSource, portConstraint);
if (placement != null)
{
double labelX = atWest ? portPoint.X - placement.BoxWidth() - this.GetHaloDistance(placement) : portPoint.X + this.GetHaloDistance(placement);
placement.PlaceLabels(labelX, portPoint.Y - placement.BoxExtentStart());
placement.LabelOffset(portPoint);
placement.RegisterWith(this.placer.labelPlacer);
}
}

/// <summary>
/// Picks the halo side from the placement mode, 0 top, 1 right, 2 bottom, 3 left, and never returns
/// less than 1. Example: mode 3 with a left halo of 0 gives 1.
/// </summary>
private double GetHaloDistance(EdgeLabelPlacement placement)
{
double distance = 0;
switch (placement.PlacementMode())
{
case 0:
distance += this.nodeHalo.Top;
break;
case 1:
distance += this.nodeHalo.right;
break;
case 2:
distance += this.nodeHalo.bottom;
break;
case 3:
distance += this.nodeHalo.left;
break;
}
return System.Math.Max(distance, 1);
}

/// <summary>
/// Greedy choice: sorts by ratio, largest first, and keeps each placement whose extra size still
/// fits into what is left, skipping those that do not. Example: space 20 and extras 15, 10, 4 in
/// ratio order keep the first and third and leave 1. The given list is reordered by the sort.
/// </summary>
private HashSet SelectLabelsToKeep(YList placements, IDataMap ratioMap, IDataMap extraSizeMap, double availableSpace)
{
placements.Sort(new SelfLoopPlacer.EdgeSideDistributor.DescendingValueComparer(ratioMap));
HashSet keptPlacements = new HashSet();
double remaining = availableSpace;
ICursor cursor = placements.Cursor();
while (cursor.Ok)
{
object placement = cursor.Current;
double extraSize = extraSizeMap.GetDouble(placement);
if (extraSize <= remaining)
{
remaining -= extraSize;
keptPlacements.TryAdd(placement);
}
cursor.Next();
}
return keptPlacements;
}

/// <summary>
/// Lays out the left list from top to bottom. A single edge whose label box reaches at most half
/// the node height on each side of the port is centred by PlaceSideEdge, and a single edge that
/// does not fit is left unplaced. A longer list that is too tall drops labels as DistributeEdges
/// does and places nothing if it is still too tall. Otherwise the free height is split into gaps.
/// </summary>
internal void PlaceWestEdges(zaldaNia.Algorithms.Node node, IEdgeMap sourceLabelMap, IEdgeMap targetLabelMap)
{
if (this.leftEdges.IsEmpty())
{
return;
}
double height = this.graph.GetHeight(node);
double requiredHeight = this.placer.ComputeNodeEdgeListHeight(node, this.leftEdges, sourceLabelMap, targetLabelMap, this.layoutData, true);
if (this.leftEdges.Count == 1)
{
zaldaNia.Algorithms.Edge singleEdge = this.leftEdges.FirstEdge();
bool singleIsSource = singleEdge.Source == node;
EdgeLabelPlacement singlePlacement = SelfLoopPlacer.FindEdgeLabelData(singleEdge, this.layoutData, singleIsSource ? sourceLabelMap : targetLabelMap);
double halfHeight = height * 0.5;
if (singlePlacement == null || (singlePlacement.BoxExtentEnd() <= halfHeight && singlePlacement.BoxExtentStart() <= halfHeight))
{
this.PlaceSideEdge(node, singleEdge, singleIsSource ? sourceLabelMap : targetLabelMap, singleIsSource, true);
return;
}
if (requiredHeight > height)
{
return;
}
}
if (requiredHeight > height)
{
YList placements = new YList();
IDataMap ratioMap = Maps.CreateHashedDataMap();
IDataMap extraHeightMap = Maps.CreateHashedDataMap();
IEdgeCursor edgeCursor = this.leftEdges.Edges();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
bool isSource = edge.Source == node;
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, this.layoutData, isSource ? sourceLabelMap : targetLabelMap);
if (placement != null)
{
placements.Add(placement);
ratioMap.SetDouble(placement, placement.LabelCount() / placement.BoxWidth());
// Extra size here is box height over edge thickness, while the ranking ratio still uses box width.
double extraHeight = placement.BoxHeight() - SelfLoopPlacer.GetEdgeThickness(placement.OwnerEdge(), this.layoutData);
extraHeightMap.SetDouble(placement, extraHeight);
}
edgeCursor.Next();
}
double availableHeight = height - (double) (this.leftEdges.Count - 1) * 3 - SelfLoopPlacer.SumEdgeThickness(this.leftEdges, this.layoutData);
HashSet keptPlacements = this.SelectLabelsToKeep(placements, ratioMap, extraHeightMap, availableHeight);
ICursor cursor = placements.Cursor();
while (cursor.Ok)
{
EdgeLabelPlacement placement = (EdgeLabelPlacement) cursor.Current;
if (!keptPlacements.Contains(placement))
{
placement.MarkPortLabelsForFallback();
placement.PostProcessLabels();
}
cursor.Next();
}
requiredHeight = this.placer.ComputeNodeEdgeListHeight(node, this.leftEdges, sourceLabelMap, targetLabelMap, this.layoutData, true);
if (requiredHeight > height)
{
return;
}
}
double gapRatio = this.placer.GetPortBorderGap(this.layoutData, node, 3);
// Free height is split into count - 1 gaps between ports plus gapRatio of a gap at each end.
// Example: height 60, required 12, three edges and ratio 0.5 give gap 48 / 3 = 16, and the first
// slot starts 8 below the top.
double gap = (height - requiredHeight) / (double) (this.leftEdges.Count - 1 + 2 * gapRatio);
double x = this.graph.GetX(node);
double y = this.graph.GetY(node) + gap * gapRatio;
IEdgeCursor portCursor = this.leftEdges.Edges();
while (portCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = portCursor.Edge;
bool isSource = edge.Source == node;
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, this.layoutData, isSource ? sourceLabelMap : targetLabelMap);
bool hasLabels = placement != null;
double portY = y;
if (hasLabels)
{
placement.ChangeDirection(this.placer.GetSelfLoopSide(edge, this.layoutData, isSource, true));
placement.PlacementMode(3);
// The label box lies left of the border beyond the halo with its top at the current y; the port
// sits BoxExtentStart below that top.
placement.PlaceLabels(x - placement.BoxWidth() - this.GetHaloDistance(placement), y);
y += placement.BoxHeight();
portY += placement.BoxExtentStart();
placement.RegisterWith(this.placer.labelPlacer);
}
double halfThickness = SelfLoopPlacer.GetEdgeThickness(edge, this.layoutData) * 0.5;
if (!hasLabels)
{
portY += halfThickness;
}
zaldaNia.Algorithms.Geometry.YPoint portPoint = new zaldaNia.Algorithms.Geometry.YPoint(x, portY);
if (isSource)
{
this.graph.SetSourcePointAbs(edge, portPoint);
}
else
{
this.graph.SetTargetPointAbs(edge, portPoint);
}
// A labelled edge has already moved y by its box height; an unlabelled one moves on by half its
// thickness, and both add the spacing 3 and the gap.
y += 3;
if (!hasLabels)
{
y += halfThickness;
}
this.itemFactory.SetTemporaryPortConstraint(edge, isSource, PortConstraint.Create(PortSide.West, true));
if (placement != null)
{
placement.LabelOffset(portPoint);
}
y += gap;
portCursor.Next();
}
}

/// <summary>
/// Mirror of PlaceWestEdges for the right list: ports on the right border, label boxes to the right
/// of it beyond the halo, east constraints and the east gap ratio.
/// </summary>
internal void PlaceEastEdges(zaldaNia.Algorithms.Node node, IEdgeMap sourceLabelMap, IEdgeMap targetLabelMap)
{
if (this.rightEdges.IsEmpty())
{
return;
}
double height = this.graph.GetHeight(node);
double requiredHeight = this.placer.ComputeNodeEdgeListHeight(node, this.rightEdges, sourceLabelMap, targetLabelMap, this.layoutData, false);
if (this.rightEdges.Count == 1)
{
zaldaNia.Algorithms.Edge singleEdge = this.rightEdges.FirstEdge();
bool singleIsSource = singleEdge.Source == node;
EdgeLabelPlacement singlePlacement = SelfLoopPlacer.FindEdgeLabelData(singleEdge, this.layoutData, singleIsSource ? sourceLabelMap : targetLabelMap);
double halfHeight = height * 0.5;
if (singlePlacement == null || (singlePlacement.BoxExtentEnd() <= halfHeight && singlePlacement.BoxExtentStart() <= halfHeight))
{
this.PlaceSideEdge(node, singleEdge, singleIsSource ? sourceLabelMap : targetLabelMap, singleIsSource, false);
return;
}
if (requiredHeight > height)
{
return;
}
}
if (requiredHeight > height)
{
YList placements = new YList();
IDataMap ratioMap = Maps.CreateHashedDataMap();
IDataMap extraHeightMap = Maps.CreateHashedDataMap();
IEdgeCursor edgeCursor = this.rightEdges.Edges();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
bool isSource = edge.Source == node;
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, this.layoutData, isSource ? sourceLabelMap : targetLabelMap);
if (placement != null)
{
placements.Add(placement);
ratioMap.SetDouble(placement, placement.LabelCount() / placement.BoxWidth());
double extraHeight = placement.BoxHeight() - SelfLoopPlacer.GetEdgeThickness(placement.OwnerEdge(), this.layoutData);
extraHeightMap.SetDouble(placement, extraHeight);
}
edgeCursor.Next();
}
double availableHeight = height - (double) (this.rightEdges.Count - 1) * 3 - SelfLoopPlacer.SumEdgeThickness(this.rightEdges, this.layoutData);
HashSet keptPlacements = this.SelectLabelsToKeep(placements, ratioMap, extraHeightMap, availableHeight);
ICursor cursor = placements.Cursor();
while (cursor.Ok)
{
EdgeLabelPlacement placement = (EdgeLabelPlacement) cursor.Current;
if (!keptPlacements.Contains(placement))
{
placement.MarkPortLabelsForFallback();
placement.PostProcessLabels();
}
cursor.Next();
}
requiredHeight = this.placer.ComputeNodeEdgeListHeight(node, this.rightEdges, sourceLabelMap, targetLabelMap, this.layoutData, false);
if (requiredHeight > height)
{
return;
}
}
double gapRatio = this.placer.GetPortBorderGap(this.layoutData, node, 1);
double gap = (height - requiredHeight) / (double) (this.rightEdges.Count - 1 + 2 * gapRatio);
double x = this.graph.GetX(node) + this.graph.GetWidth(node);
double y = this.graph.GetY(node) + gap * gapRatio;
IEdgeCursor portCursor = this.rightEdges.Edges();
while (portCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = portCursor.Edge;
bool isSource = edge.Source == node;
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, this.layoutData, isSource ? sourceLabelMap : targetLabelMap);
bool hasLabels = placement != null;
double portY = y;
if (hasLabels)
{
placement.ChangeDirection(this.placer.GetSelfLoopSide(edge, this.layoutData, isSource, false));
placement.PlacementMode(1);
placement.PlaceLabels(x + this.GetHaloDistance(placement), y);
y += placement.BoxHeight();
portY += placement.BoxExtentStart();
placement.RegisterWith(this.placer.labelPlacer);
}
double halfThickness = SelfLoopPlacer.GetEdgeThickness(edge, this.layoutData) * 0.5;
if (!hasLabels)
{
portY += halfThickness;
}
zaldaNia.Algorithms.Geometry.YPoint portPoint = new zaldaNia.Algorithms.Geometry.YPoint(x, portY);
if (isSource)
{
this.graph.SetSourcePointAbs(edge, portPoint);
}
else
{
this.graph.SetTargetPointAbs(edge, portPoint);
}
y += 3;
if (!hasLabels)
{
y += halfThickness;
}
this.itemFactory.SetTemporaryPortConstraint(edge, isSource, PortConstraint.Create(PortSide.East, true));
if (placement != null)
{
placement.LabelOffset(portPoint);
}
y += gap;
portCursor.Next();
}
}

/// <summary>
/// Lays out the top list from left to right; a single edge goes to PlaceSingleEdge instead. Only
/// target ends with a flexible port are placed, and the others neither move nor advance x. The
/// first labelled edge has its port at x with its box reaching BoxExtentStart to the left, later
/// ones start the box at x, matching the extents that ComputeEdgeListWidth leaves out.
/// </summary>
private void PlaceNorthEdges(zaldaNia.Algorithms.Node node, IDataProvider labelData)
{
if (this.topEdges.IsEmpty())
{
return;
}
if (this.topEdges.Count == 1)
{
this.PlaceSingleEdge(node, this.topEdges.FirstEdge(), labelData, false);
return;
}
double requiredWidth = this.placer.ComputeEdgeListWidth(this.topEdges, labelData, this.layoutData);
double width = this.graph.GetWidth(node);
double gapRatio = this.placer.GetPortBorderGap(this.layoutData, node, 0);
// Example: width 100, required 40, three edges and ratio 0.5 give gap 60 / 3 = 20, so the first
// edge starts 10 from the left corner.
double gap = (width - requiredWidth) / (double) (this.topEdges.Count - 1 + 2 * gapRatio);
double y = this.graph.GetY(node);
double x = this.graph.GetX(node) + gap * gapRatio;
IEdgeCursor edgeCursor = this.topEdges.Edges();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
if (SelfLoopPlacer.HasOnlyFlexiblePort(this.layoutData.GetEdgeData(edge), false))
{
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, this.layoutData, labelData);
double portX;
double extentEnd;
if (placement != null)
{
placement.ChangeDirection(this.placer.GetSelfLoopDirection(edge, this.layoutData));
placement.PlacementMode(0);
placement.RegisterWith(this.placer.labelPlacer);
if (edge == this.topEdges.FirstEdge())
{
placement.PlaceLabels(x - placement.BoxExtentStart(), y - placement.BoxHeight() - this.GetHaloDistance(placement));
portX = x;
}
else
{
placement.PlaceLabels(x, y - placement.BoxHeight() - this.GetHaloDistance(placement));
portX = x + placement.BoxExtentStart();
}
extentEnd = placement.BoxExtentEnd();
}
else
{
double halfThickness = SelfLoopPlacer.GetEdgeThickness(edge, this.layoutData) * 0.5;
portX = x + halfThickness;
extentEnd = halfThickness;
}
zaldaNia.Algorithms.Geometry.YPoint portPoint = new zaldaNia.Algorithms.Geometry.YPoint(portX, y);
this.graph.SetTargetPointAbs(edge, portPoint);
this.itemFactory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, true));
// The next edge starts after this edge's end extent, the gap and the spacing 3; for an unlabelled
// edge that is its full thickness past the old x.
x = portX + extentEnd + gap + 3;
if (placement != null)
{
placement.LabelOffset(portPoint);
}
}
edgeCursor.Next();
}
}

/// <summary>
/// Mirror of PlaceNorthEdges along the bottom border for source ends, with label boxes below the
/// node beyond the halo and south constraints.
/// </summary>
private void PlaceSouthEdges(zaldaNia.Algorithms.Node node, IDataProvider labelData)
{
if (this.bottomEdges.IsEmpty())
{
return;
}
if (this.bottomEdges.Count == 1)
{
this.PlaceSingleEdge(node, this.bottomEdges.FirstEdge(), labelData, true);
return;
}
double requiredWidth = this.placer.ComputeEdgeListWidth(this.bottomEdges, labelData, this.layoutData);
double width = this.graph.GetWidth(node);
double gapRatio = this.placer.GetPortBorderGap(this.layoutData, node, 2);
double gap = (width - requiredWidth) / (double) (this.bottomEdges.Count - 1 + 2 * gapRatio);
double y = this.graph.GetY(node) + this.graph.GetHeight(node);
double x = this.graph.GetX(node) + gap * gapRatio;
IEdgeCursor edgeCursor = this.bottomEdges.Edges();
while (edgeCursor.Ok)
{
zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
if (SelfLoopPlacer.HasOnlyFlexiblePort(this.layoutData.GetEdgeData(edge), true))
{
EdgeLabelPlacement placement = SelfLoopPlacer.FindEdgeLabelData(edge, this.layoutData, labelData);
double extentEnd;
double portX;
if (placement != null)
{
placement.ChangeDirection(this.placer.GetSelfLoopDirection(edge, this.layoutData));
placement.PlacementMode(2);
placement.RegisterWith(this.placer.labelPlacer);
if (edge == this.bottomEdges.FirstEdge())
{
placement.PlaceLabels(x - placement.BoxExtentStart(), y + this.GetHaloDistance(placement));
portX = x;
}
else
{
placement.PlaceLabels(x, y + this.GetHaloDistance(placement));
portX = x + placement.BoxExtentStart();
}
extentEnd = placement.BoxExtentEnd();
}
else
{
double halfThickness = SelfLoopPlacer.GetEdgeThickness(edge, this.layoutData) * 0.5;
portX = x + halfThickness;
extentEnd = halfThickness;
}
zaldaNia.Algorithms.Geometry.YPoint portPoint = new zaldaNia.Algorithms.Geometry.YPoint(portX, y);
this.graph.SetSourcePointAbs(edge, portPoint);
this.itemFactory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, true));
x = portX + extentEnd + gap + 3;
if (placement != null)
{
placement.LabelOffset(portPoint);
}
}
edgeCursor.Next();
}
}

/// <summary>
/// True if the edge's original edge joins two nodes of the same layer, the other end lies on the
/// requested side of this node, and the constraint at this end is absent, any-side or on that side.
/// Example: node at position 5, other end at 2, no constraint: towards west is true.
/// </summary>
private bool IsSameLayerTowards(zaldaNia.Algorithms.Edge edge, ILayoutDataProvider layoutDataProvider, zaldaNia.Algorithms.Node node, bool towardsWest)
{
zaldaNia.Algorithms.Edge originalEdge = HierarchicLayout.GetOriginalEdge(edge, layoutDataProvider);
INodeData sourceData = layoutDataProvider.GetNodeData(originalEdge.Source);
INodeData targetData = layoutDataProvider.GetNodeData(originalEdge.Target);
if (sourceData.Layer == targetData.Layer)
{
bool isSource = originalEdge.Source == node;
IEdgeData edgeData = layoutDataProvider.GetEdgeData(originalEdge);
if (isSource)
{
PortConstraint sourcePortConstraint = edgeData.SourcePortConstraint;
if (towardsWest)
{
return sourceData.Position > targetData.Position && (sourcePortConstraint == null || sourcePortConstraint.AtAnySide || sourcePortConstraint.AtWest);
}
return sourceData.Position < targetData.Position && (sourcePortConstraint == null || sourcePortConstraint.AtAnySide || sourcePortConstraint.AtEast);
}
else
{
PortConstraint targetPortConstraint = edgeData.TargetPortConstraint;
if (towardsWest)
{
return targetData.Position > sourceData.Position && (targetPortConstraint == null || targetPortConstraint.AtAnySide || targetPortConstraint.AtWest);
}
return targetData.Position < sourceData.Position && (targetPortConstraint == null || targetPortConstraint.AtAnySide || targetPortConstraint.AtEast);
}
}
return false;
}

/// <summary>
/// Orders objects by their double value in the map, largest first, by comparing the second value
/// against the first.
/// </summary>
private sealed class DescendingValueComparer : IComparer<object>
{

private readonly IDataMap values;
public DescendingValueComparer(IDataMap values)
{
this.values = values;
}

public int Compare(object edge1, object edge2)
{
double value1 = this.values.GetDouble(edge1);
return Comparers.Compare(this.values.GetDouble(edge2), value1);
}
}
}
}
