/*
 * Splits edges that cross group borders into chains of segments, routes them, and merges them back
 * into the original edges. StoreRelativePoints records each split edge's relative end points under
 * a key of split id and node. MarkGroupNodes flags groups that have such an edge leading to a node
 * inside them. CreatePortCandidates then turns the recorded points into fixed port candidates.
 * SplitCrossingEdges wraps the split-id and target-port data providers and reroutes each crossing
 * edge through its enclosing groups. RestoreSplitEdges and RestoreProviders undo both steps and
 * should run in that order, because the wrapper providers read the maps that RestoreProviders
 * clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

/// <summary>
/// Static helpers that collect port-related data for a single edge into an ObjectArrayList.
/// </summary>
internal static class EdgePortHelper
{
    /// <summary>
    /// Returns null when there is no provider or when `ReadOnlyCollections.AsEnumerable` yields
    /// null for the edge's value. Otherwise it returns a new list filled from that sequence.
    /// </summary>
    internal static System.Collections.Generic.ICollection<object> GetEdgeDataCollection(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.IDataProvider provider)
    {
        if (provider != null)
        {
            System.Collections.IEnumerable values = ReadOnlyCollections.AsEnumerable(provider.Get(edge));
            if (values != null)
            {
                // Copying into a new list lets callers add to the result without touching the
                // provider's own value.
                return new ObjectArrayList(values);
            }
        }
        return null;
    }
    /// <summary>
    /// Appends one candidate derived from `portConstraint` and returns the list. The list is
    /// created on demand, so a null `candidates` stays null when the constraint is null and becomes
    /// a one-element list otherwise. Callers must use the returned reference, not the one they
    /// passed in.
    /// </summary>
    internal static System.Collections.Generic.ICollection<object> AddPortCandidate(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Edge edge, zaldaNia.Layout.PortConstraint portConstraint, System.Collections.Generic.ICollection<object> candidates, bool atSource)
    {
        if (portConstraint != null)
        {
            zaldaNia.Layout.PortCandidate candidate = zaldaNia.Layout.PortCandidate.CreateCandidate(portConstraint);
            // A strong constraint is pinned to where the edge currently ends. The candidate keeps
            // the constraint's direction but uses the layout's absolute source or target point as
            // a fixed position with cost 0.0.
            if (portConstraint.Strong)
            {
                zaldaNia.Algorithms.Geometry.YPoint point = atSource ? graph.GetEdgeLayout(edge).SourcePoint : graph.GetEdgeLayout(edge).TargetPoint;
                candidate = zaldaNia.Layout.PortCandidate.CreateCandidate(point.X, point.Y, candidate.Direction, 0.0);
            }
            if (candidates == null)
            {
                // Capacity 1 because this call adds exactly one candidate.
                candidates = new ObjectArrayList(1);
            }
            candidates.Add(candidate);
        }
        return candidates;
    }
}

/// <summary>
/// Keeps the state shared between the split, routing and restore phases. This includes point maps
/// keyed by split id and node, the set of marked groups, and the chains of segments that replaced
/// each split edge. It also keeps the original providers needed to put the graph's data back.
/// </summary>
internal class GroupSplitEdgeRouter
{
    /// <summary>
    /// Maximum distance, in layout units, for a relative port point to count as lying on a node's
    /// side in GetPortDirection.
    /// </summary>
    private const double Tolerance = 0.1;
    private readonly zaldaNia.Layout.LayoutGraph graph;
    /// <summary>
    /// Not readonly: SetGroupingSupport can swap the hierarchy used by later calls.
    /// </summary>
    private zaldaNia.Layout.Grouping.GroupingSupport groupingSupport;
    /// <summary>
    /// Maps a PointKey to the relative source point of an edge that carries that split id at that
    /// node. StoreRelativePoints writes it, and GetSourcePortPoint and GetTargetPortPoint read it.
    /// </summary>
    private zaldaNia.Algorithms.IDataMap sourcePoints;
    /// <summary>
    /// Same as sourcePoints, but for relative target points. When edges share a split id at one
    /// node, the later edge in cursor order overwrites the earlier one.
    /// </summary>
    private zaldaNia.Algorithms.IDataMap targetPoints;
    /// <summary>
    /// Boolean per node, set by MarkGroupNodes. IsGroupNodeMarked reads it, so marking must happen
    /// before CreatePortCandidates.
    /// </summary>
    private zaldaNia.Algorithms.INodeMap markedGroups;
    /// <summary>
    /// Edges chosen by SplitCrossingEdges. RestoreSplitEdges walks them to merge their segments
    /// back.
    /// </summary>
    private zaldaNia.Algorithms.EdgeList splitEdges;
    /// <summary>
    /// For each split edge, the EdgeList of new segments created after it. The original edge itself
    /// is not in this list.
    /// </summary>
    private zaldaNia.Algorithms.IEdgeMap segmentChains;
    /// <summary>
    /// Maps each segment, and the split edge itself, to the split edge. The target-side wrapper
    /// providers use it to tell split pieces from ordinary edges.
    /// </summary>
    private zaldaNia.Algorithms.IEdgeMap originalEdges;
    /// <summary>
    /// Maps each piece of a chain to the chain's last segment. That segment is the only piece that
    /// inherits the original target port data.
    /// </summary>
    private zaldaNia.Algorithms.IEdgeMap lastSegments;
    /// <summary>
    /// Providers found before the split-id keys were wrapped. They may be null, and
    /// RestoreProviders then removes the key.
    /// </summary>
    private zaldaNia.Algorithms.IDataProvider originalSourceSplitIds;
    private zaldaNia.Algorithms.IDataProvider originalTargetSplitIds;
    /// <summary>
    /// Original target port constraint, candidate and group-id providers. Each is wrapped only when
    /// it was present.
    /// </summary>
    private zaldaNia.Algorithms.IDataProvider originalTargetPortConstraints;
    private zaldaNia.Algorithms.IDataProvider originalTargetPortCandidates;
    private zaldaNia.Algorithms.IDataProvider originalTargetGroupIds;
    /// <summary>
    /// True once ReplacePortProviders has run. It tells RestoreProviders whether the three target
    /// port keys need restoring at all.
    /// </summary>
    private bool portProvidersReplaced;
    internal GroupSplitEdgeRouter(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Grouping.GroupingSupport groupingSupport)
    {
        this.graph = graph;
        this.groupingSupport = groupingSupport;
        sourcePoints = zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
        targetPoints = zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
        markedGroups = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
        segmentChains = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        originalEdges = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        lastSegments = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        splitEdges = new zaldaNia.Algorithms.EdgeList();
        portProvidersReplaced = false;
    }

    /// <summary>
    /// Marks a node only if it has children in the hierarchy and HasSplitEdgeIntoGroup finds a
    /// split edge whose far end lies inside it. Every node in the graph gets an explicit true or
    /// false.
    /// </summary>
    internal virtual void MarkGroupNodes()
    {
        zaldaNia.Algorithms.INodeCursor nodes = graph.GetNodeCursor();
        while (nodes.Ok)
        {
            zaldaNia.Algorithms.Node node = nodes.Node;
            markedGroups.SetBool(node, groupingSupport.HasChildren(node) && HasSplitEdgeIntoGroup(node));
            nodes.Next();
        }
    }

    /// <summary>
    /// Checks whether the group has an edge with a split id whose opposite node has a
    /// representative within this group. With both split-id providers present, every edge of the
    /// group is tested against either id. With only one provider, only out-edges (source ids) or
    /// only in-edges (target ids) are tested. The loop keeps going after a match, so the result is
    /// just whether any edge qualified.
    /// </summary>
    private bool HasSplitEdgeIntoGroup(zaldaNia.Algorithms.Node group)
    {
        // Providers are read from the graph that owns the node, which is not necessarily the
        // router's own graph field.
        zaldaNia.Algorithms.Graph owner = group.Graph;
        zaldaNia.Algorithms.IDataProvider sourceSplitIds = owner.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.SourceSplitIdDpKey);
        zaldaNia.Algorithms.IDataProvider targetSplitIds = owner.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.TargetSplitIdDpKey);
        bool found = false;
        if (sourceSplitIds != null && targetSplitIds != null)
        {
            zaldaNia.Algorithms.IEdgeCursor edges = group.GetEdgeCursor();
            while (edges.Ok)
            {
                zaldaNia.Algorithms.Edge edge = edges.Edge;
                if (sourceSplitIds.Get(edge) != null || targetSplitIds.Get(edge) != null)
                {
                    // A non-null representative means the opposite end is the group itself or one
                    // of its descendants. For example, an edge from a child of G to G qualifies.
                    if (groupingSupport.GetRepresentative(edge.Opposite(group), group) != null)
                    {
                        found = true;
                    }
                }
                edges.Next();
            }
        }
        else
        {
            if (sourceSplitIds != null)
            {
                zaldaNia.Algorithms.IEdgeCursor outEdges = group.GetOutEdgeCursor(null);
                while (outEdges.Ok)
                {
                    zaldaNia.Algorithms.Edge outEdge = outEdges.Edge;
                    if (sourceSplitIds.Get(outEdge) != null && groupingSupport.GetRepresentative(outEdge.Target, group) != null)
                    {
                        found = true;
                    }
                    outEdges.Next();
                }
            }
            else if (targetSplitIds != null)
            {
                zaldaNia.Algorithms.IEdgeCursor inEdges = group.GetInEdgeCursor(null);
                while (inEdges.Ok)
                {
                    zaldaNia.Algorithms.Edge inEdge = inEdges.Edge;
                    if (targetSplitIds.Get(inEdge) != null && groupingSupport.GetRepresentative(inEdge.Source, group) != null)
                    {
                        found = true;
                    }
                    inEdges.Next();
                }
            }
        }
        return found;
    }

    /// <summary>
    /// A null node counts as unmarked, and so does any node when MarkGroupNodes has not run, since
    /// the map is then empty.
    /// </summary>
    internal virtual bool IsGroupNodeMarked(zaldaNia.Algorithms.Node node)
    {
        return node != null && markedGroups.GetBool(node);
    }

    /// <summary>
    /// True when the edge has a non-null value under either split-id key of the router's graph.
    /// After SplitCrossingEdges, this includes the ids set on new segments.
    /// </summary>
    internal virtual bool IsSplitEdge(zaldaNia.Algorithms.Edge edge)
    {
        return HasSourceSplitId(edge) || HasTargetSplitId(edge);
    }

    internal virtual bool HasSourceSplitId(zaldaNia.Algorithms.Edge edge)
    {
        zaldaNia.Algorithms.IDataProvider sourceSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.SourceSplitIdDpKey);
        return sourceSplitIds != null && sourceSplitIds.Get(edge) != null;
    }

    internal virtual bool HasTargetSplitId(zaldaNia.Algorithms.Edge edge)
    {
        zaldaNia.Algorithms.IDataProvider targetSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.TargetSplitIdDpKey);
        return targetSplitIds != null && targetSplitIds.Get(edge) != null;
    }

    /// <summary>
    /// Finds the point for an edge leaving `node` with this split id. It first checks where another
    /// edge with the same id ended at this node, then falls back to where one started. This lets
    /// the pieces of one split connection share a single port. A null id yields null.
    /// </summary>
    private zaldaNia.Algorithms.Geometry.YPoint GetSourcePortPoint(object splitId, zaldaNia.Algorithms.Node node)
    {
        if (splitId != null)
        {
            // A fresh PointKey is enough for the lookup because PointKey compares by value.
            zaldaNia.Algorithms.Geometry.YPoint point = (zaldaNia.Algorithms.Geometry.YPoint)targetPoints.Get(new GroupSplitEdgeRouter.PointKey(splitId, node));
            if (point == null)
            {
                return (zaldaNia.Algorithms.Geometry.YPoint)sourcePoints.Get(new GroupSplitEdgeRouter.PointKey(splitId, node));
            }
            return point;
        }
        return null;
    }

    private void SetSourcePoint(object splitId, zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Geometry.YPoint point)
    {
        sourcePoints.Set(new GroupSplitEdgeRouter.PointKey(splitId, node), point);
    }

    /// <summary>
    /// Mirror of GetSourcePortPoint. For an edge ending at `node`, it prefers the point where an
    /// edge with the same id started there, then where one ended.
    /// </summary>
    private zaldaNia.Algorithms.Geometry.YPoint GetTargetPortPoint(object splitId, zaldaNia.Algorithms.Node node)
    {
        if (splitId != null)
        {
            zaldaNia.Algorithms.Geometry.YPoint point = (zaldaNia.Algorithms.Geometry.YPoint)sourcePoints.Get(new GroupSplitEdgeRouter.PointKey(splitId, node));
            if (point == null)
            {
                return (zaldaNia.Algorithms.Geometry.YPoint)targetPoints.Get(new GroupSplitEdgeRouter.PointKey(splitId, node));
            }
            return point;
        }
        return null;
    }

    private void SetTargetPoint(object splitId, zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Geometry.YPoint point)
    {
        targetPoints.Set(new GroupSplitEdgeRouter.PointKey(splitId, node), point);
    }

    /// <summary>
    /// For a marked group, it gives each edge with a stored point a single fixed port candidate.
    /// The candidate is put in the edge's source or target map and appended to `candidates`. The
    /// return value counts edges that got none. An unmarked node returns its full degree, because
    /// none of its edges got a candidate.
    /// </summary>
    internal virtual int CreatePortCandidates(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.YList candidates, zaldaNia.Algorithms.IEdgeMap sourceCandidates, zaldaNia.Algorithms.IEdgeMap targetCandidates)
    {
        zaldaNia.Algorithms.IDataProvider sourceSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.SourceSplitIdDpKey);
        zaldaNia.Algorithms.IDataProvider targetSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.TargetSplitIdDpKey);
        int unmatched = 0;
        if (IsGroupNodeMarked(node))
        {
            zaldaNia.Algorithms.IEdgeCursor edges = node.GetEdgeCursor();
            while (edges.Ok)
            {
                zaldaNia.Algorithms.Edge edge = edges.Edge;
                zaldaNia.Algorithms.Node source = edge.Source;
                zaldaNia.Algorithms.Node target = edge.Target;
                // A self-loop is handled only as a source here. Its target end is only considered
                // when the source provider is missing.
                if (source == node && sourceSplitIds != null)
                {
                    object sourceSplitId = sourceSplitIds.Get(edge);
                    zaldaNia.Algorithms.Geometry.YPoint sourcePoint = GetSourcePortPoint(sourceSplitId, node);
                    if (sourcePoint != null)
                    {
                        // Points are stored relative to the node, so the direction is found by
                        // comparing them to the node's half width and half height.
                        zaldaNia.Layout.PortDirections sourceDirection = GetPortDirection(source, sourcePoint);
                        // Cost 0.0 and a one-element list leave the edge exactly one port choice
                        // at this end.
                        zaldaNia.Layout.PortCandidate sourceCandidate = zaldaNia.Layout.PortCandidate.CreateCandidate(sourcePoint.X, sourcePoint.Y, sourceDirection, 0.0);
                        zaldaNia.Algorithms.YList sourceList = new zaldaNia.Algorithms.YList();
                        sourceList.Add(sourceCandidate);
                        sourceCandidates.Set(edge, sourceList);
                        candidates.Add(sourceCandidate);
                    }
                    else
                    {
                        unmatched++;
                    }
                }
                else if (target == node && targetSplitIds != null)
                {
                    // A null target split id yields a null point, so such an edge is counted as
                    // unmatched.
                    object targetSplitId = targetSplitIds.Get(edge);
                    zaldaNia.Algorithms.Geometry.YPoint targetPoint = GetTargetPortPoint(targetSplitId, node);
                    if (targetPoint != null)
                    {
                        zaldaNia.Layout.PortDirections targetDirection = GetPortDirection(target, targetPoint);
                        zaldaNia.Layout.PortCandidate targetCandidate = zaldaNia.Layout.PortCandidate.CreateCandidate(targetPoint.X, targetPoint.Y, targetDirection, 0.0);
                        zaldaNia.Algorithms.YList targetList = new zaldaNia.Algorithms.YList();
                        targetList.Add(targetCandidate);
                        targetCandidates.Set(edge, targetList);
                        candidates.Add(targetCandidate);
                    }
                    else
                    {
                        unmatched++;
                    }
                }
                else
                {
                    // Reached when an edge has no usable split-id provider for the end that
                    // touches this node.
                    unmatched++;
                }
                edges.Next();
            }
            return unmatched;
        }
        // Unmarked nodes add no candidates, so every incident edge is reported as unmatched.
        return node.Degree;
    }

    /// <summary>
    /// Classifies a point relative to the node center by which side it lies on. For a 40 by 20
    /// node, (5, -10) gives North: |y + 10| = 0 &lt; 0.1, and x is 15 and 25 away from ±20. The
    /// corner (20, -10) fails every test and gives Any. A point not on the border also gives Any.
    /// </summary>
    private zaldaNia.Layout.PortDirections GetPortDirection(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Geometry.YPoint point)
    {
        zaldaNia.Layout.INodeLayout layout = graph.GetNodeLayout(node);
        double halfWidth = layout.Width * 0.5;
        double halfHeight = layout.Height * 0.5;
        double x = point.X;
        double y = point.Y;
        // Each side test excludes the two corner x or y values. A point near a corner therefore
        // gets no single direction.
        if (System.Math.Abs(y + halfHeight) < Tolerance && System.Math.Abs(x - halfWidth) > Tolerance && System.Math.Abs(x + halfWidth) > Tolerance)
        {
            return zaldaNia.Layout.PortDirections.North;
        }
        if (System.Math.Abs(y - halfHeight) < Tolerance && System.Math.Abs(x - halfWidth) > Tolerance && System.Math.Abs(x + halfWidth) > Tolerance)
        {
            return zaldaNia.Layout.PortDirections.South;
        }
        if (System.Math.Abs(x + halfWidth) < Tolerance && System.Math.Abs(y - halfHeight) > Tolerance && System.Math.Abs(y + halfHeight) > Tolerance)
        {
            return zaldaNia.Layout.PortDirections.West;
        }
        if (System.Math.Abs(x - halfWidth) < Tolerance && System.Math.Abs(y - halfHeight) > Tolerance && System.Math.Abs(y + halfHeight) > Tolerance)
        {
            return zaldaNia.Layout.PortDirections.East;
        }
        return zaldaNia.Layout.PortDirections.Any;
    }

    /// <summary>
    /// Records the current relative end points of every edge carrying a split id. The source point
    /// is keyed by its source split id and source node, and the target point by its target id and
    /// target node. The port candidates can only reproduce points recorded here.
    /// </summary>
    internal virtual void StoreRelativePoints()
    {
        zaldaNia.Algorithms.IDataProvider sourceSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.SourceSplitIdDpKey);
        zaldaNia.Algorithms.IDataProvider targetSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.TargetSplitIdDpKey);
        if (sourceSplitIds != null || targetSplitIds != null)
        {
            zaldaNia.Algorithms.IEdgeCursor edges = graph.GetEdgeCursor();
            while (edges.Ok)
            {
                zaldaNia.Algorithms.Edge edge = edges.Edge;
                // Either provider may be missing on its own, so each end is checked separately.
                object sourceSplitId = sourceSplitIds != null ? sourceSplitIds.Get(edge) : null;
                if (sourceSplitId != null)
                {
                    zaldaNia.Algorithms.Node source = edge.Source;
                    SetSourcePoint(sourceSplitId, source, graph.GetSourcePointRel(edge));
                }
                object targetSplitId = targetSplitIds != null ? targetSplitIds.Get(edge) : null;
                if (targetSplitId != null)
                {
                    zaldaNia.Algorithms.Node target = edge.Target;
                    SetTargetPoint(targetSplitId, target, graph.GetTargetPointRel(edge));
                }
                edges.Next();
            }
        }
    }

    /// <summary>
    /// Returns false without touching any provider when neither split-id key is present. Otherwise
    /// it installs the wrapper providers, picks the crossing edges, and splits each one. It returns
    /// true if at least one edge was selected.
    /// </summary>
    internal virtual bool SplitCrossingEdges()
    {
        zaldaNia.Algorithms.IDataProvider initialSourceSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.SourceSplitIdDpKey);
        zaldaNia.Algorithms.IDataProvider initialTargetSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.TargetSplitIdDpKey);
        if (initialSourceSplitIds == null && initialTargetSplitIds == null)
        {
            return false;
        }
        // Port providers must be wrapped before any segment exists. The wrappers then route the
        // original target data to each chain's last segment.
        ReplacePortProviders();
        zaldaNia.Algorithms.IEdgeMap newSourceSplitIds = ReplaceSourceSplitProvider();
        zaldaNia.Algorithms.IEdgeMap newTargetSplitIds = ReplaceTargetSplitProvider();
        // Re-read after replacement. Both keys now hold wrappers and are non-null, so later code
        // can call Get on either one even when only one key existed before.
        zaldaNia.Algorithms.IDataProvider sourceSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.SourceSplitIdDpKey);
        zaldaNia.Algorithms.IDataProvider targetSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.TargetSplitIdDpKey);
        zaldaNia.Algorithms.IEdgeCursor edges = graph.GetEdgeCursor();
        while (edges.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edges.Edge;
            // Crossing edges are collected first, so the graph's edge cursor is not being walked
            // while SplitEdge creates new edges.
            if (CrossesGroupBorder(edge, sourceSplitIds, targetSplitIds))
            {
                splitEdges.Add(edge);
            }
            edges.Next();
        }
        zaldaNia.Algorithms.IEdgeCursor toSplit = splitEdges.Edges();
        while (toSplit.Ok)
        {
            zaldaNia.Algorithms.Edge edge = toSplit.Edge;
            // The target split id is read before SplitEdge runs, because SplitEdge overwrites this
            // edge's target id with the edge itself. The original id is needed for the chain's
            // last segment.
            SplitEdge(edge, newSourceSplitIds, newTargetSplitIds, targetSplitIds.Get(edge));
            toSplit.Next();
        }
        return !splitEdges.IsEmpty();
    }

    /// <summary>
    /// True for an edge with a split id whose ends have different parents, where neither end is the
    /// other's parent. For example, an edge from a child of G1 to a child of G2 qualifies. An edge
    /// from a child of G to G itself does not.
    /// </summary>
    private bool CrossesGroupBorder(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.IDataProvider sourceSplitIds, zaldaNia.Algorithms.IDataProvider targetSplitIds)
    {
        zaldaNia.Algorithms.Node source = edge.Source;
        zaldaNia.Algorithms.Node target = edge.Target;
        zaldaNia.Algorithms.Node sourceParent = groupingSupport.GetParent(source);
        zaldaNia.Algorithms.Node targetParent = groupingSupport.GetParent(target);
        if (sourceSplitIds.Get(edge) != null || targetSplitIds.Get(edge) != null)
        {
            if (sourceParent != targetParent && sourceParent != target)
            {
                return source != targetParent;
            }
        }
        return false;
    }

    /// <summary>
    /// Reroutes the edge through every group between its ends and their nearest common ancestor.
    /// The original edge now ends at the first group. New segments link the groups in order, and a
    /// final segment reaches the real target. If no groups lie between the ends, the edge stays as
    /// it is and no chain is recorded.
    /// </summary>
    private void SplitEdge(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.IEdgeMap newSourceSplitIds, zaldaNia.Algorithms.IEdgeMap newTargetSplitIds, object targetSplitId)
    {
        zaldaNia.Algorithms.Node source = edge.Source;
        zaldaNia.Algorithms.Node target = edge.Target;
        zaldaNia.Algorithms.Node commonAncestor = groupingSupport.GetNearestCommonAncestor(source, target);
        // Captured before ChangeEdge moves the edge's target. The final segment restores this
        // point at the real target.
        zaldaNia.Algorithms.Geometry.YPoint targetPoint = graph.GetTargetPointRel(edge);
        zaldaNia.Algorithms.EdgeList segments = new zaldaNia.Algorithms.EdgeList();
        zaldaNia.Algorithms.YList path = new zaldaNia.Algorithms.YList();
        zaldaNia.Algorithms.YList targetPath = new zaldaNia.Algorithms.YList();
        // Walks from the target's parent up to, but not including, the common ancestor. AddFirst
        // makes targetPath run from the outermost group inward.
        zaldaNia.Algorithms.Node group = groupingSupport.GetParent(target);
        while (group != commonAncestor)
        {
            targetPath.AddFirst(group);
            group = groupingSupport.GetParent(group);
        }
        // The source side runs from the innermost group outward. For s in G1 and t in H1, both
        // under G0, the spliced path is [G1, H1].
        group = groupingSupport.GetParent(source);
        while (group != commonAncestor)
        {
            path.AddLast(group);
            group = groupingSupport.GetParent(group);
        }
        path.Splice(targetPath);
        if (path.Count > 0)
        {
            zaldaNia.Algorithms.Node previous = source;
            zaldaNia.Algorithms.Edge lastSegment;
            zaldaNia.Algorithms.ListCell cell;
            for (cell = path.FirstCell; cell != null; cell = cell.Succ())
            {
                zaldaNia.Algorithms.Node next = (zaldaNia.Algorithms.Node)cell.Info;
                // The first group reuses the original edge, which now runs from the source to that
                // group, so it keeps its source end and source data.
                if (previous != source)
                {
                    zaldaNia.Algorithms.Edge segment = graph.CreateEdge(previous, next);
                    segments.Add(segment);
                    // The original edge object serves as the split id at both ends of every inner
                    // segment. Consecutive pieces then share a PointKey at each group they meet.
                    newSourceSplitIds.Set(segment, edge);
                    newTargetSplitIds.Set(segment, edge);
                }
                else
                {
                    graph.ChangeEdge(edge, source, next);
                    newTargetSplitIds.Set(edge, edge);
                }
                previous = next;
            }
            // Continuing the G1, H1 example, this creates H1 to t, and the segments are [G1 to H1,
            // H1 to t].
            if (previous != target)
            {
                zaldaNia.Algorithms.Edge finalSegment = graph.CreateEdge(previous, target);
                segments.Add(finalSegment);
                newSourceSplitIds.Set(finalSegment, edge);
                // Only the last segment carries the original target id. Its end can then match the
                // point stored for the real target node.
                newTargetSplitIds.Set(finalSegment, targetSplitId);
                graph.SetTargetPointRel(finalSegment, targetPoint);
            }
            else
            {
                // Used when the walk already ended at the target node. The last created segment
                // takes over the original target id and target point.
                zaldaNia.Algorithms.Edge existingLast = segments.LastEdge();
                newTargetSplitIds.Set(existingLast, targetSplitId);
                graph.SetTargetPointRel(existingLast, targetPoint);
            }
            lastSegment = segments.LastEdge();
            zaldaNia.Algorithms.IEdgeCursor segmentCursor = segments.Edges();
            while (segmentCursor.Ok)
            {
                zaldaNia.Algorithms.Edge segment = segmentCursor.Edge;
                originalEdges.Set(segment, edge);
                lastSegments.Set(segment, lastSegment);
                segmentCursor.Next();
            }
            // The split edge maps to itself. Its lastSegment differs from it, so the wrapper
            // providers return no target port data for it.
            originalEdges.Set(edge, edge);
            lastSegments.Set(edge, lastSegment);
            segmentChains.Set(edge, segments);
        }
    }

    /// <summary>
    /// Wraps the source split-id key with a provider that returns ids set in the returned map
    /// first, then falls back to the saved original. The target version below does the same for the
    /// target key.
    /// </summary>
    private zaldaNia.Algorithms.IEdgeMap ReplaceSourceSplitProvider()
    {
        zaldaNia.Algorithms.IEdgeMap splitIds = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        originalSourceSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.SourceSplitIdDpKey);
        graph.AddDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.SourceSplitIdDpKey, new GroupSplitEdgeRouter.SourceSplitProvider(this, splitIds));
        return splitIds;
    }

    private zaldaNia.Algorithms.IEdgeMap ReplaceTargetSplitProvider()
    {
        zaldaNia.Algorithms.IEdgeMap splitIds = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        originalTargetSplitIds = graph.GetDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.TargetSplitIdDpKey);
        graph.AddDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.TargetSplitIdDpKey, new GroupSplitEdgeRouter.TargetSplitProvider(this, splitIds));
        return splitIds;
    }

    /// <summary>
    /// Only target-side keys are wrapped, because the split edge keeps its original source node
    /// while its target moves. Each key is replaced only if a provider was already registered.
    /// </summary>
    private void ReplacePortProviders()
    {
        portProvidersReplaced = true;
        originalTargetPortConstraints = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey);
        if (originalTargetPortConstraints != null)
        {
            graph.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey, new GroupSplitEdgeRouter.TargetPortConstraintProvider(this));
        }
        originalTargetPortCandidates = graph.GetDataProvider(zaldaNia.Layout.PortCandidate.TargetPortCandidateCollectionDpKey);
        if (originalTargetPortCandidates != null)
        {
            graph.AddDataProvider(zaldaNia.Layout.PortCandidate.TargetPortCandidateCollectionDpKey, new GroupSplitEdgeRouter.TargetPortCandidateProvider(this));
        }
        originalTargetGroupIds = graph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey);
        if (originalTargetGroupIds != null)
        {
            graph.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey, new GroupSplitEdgeRouter.TargetGroupIdProvider(this));
        }
    }

    /// <summary>
    /// Merges each chain back into its original edge. The bends of every segment are appended to
    /// the edge's own bends in chain order, and the segments are removed. The edge is then
    /// reconnected to the last segment's target, using that segment's target point. The end points
    /// where pieces met at group borders are not added as bends.
    /// </summary>
    internal virtual void RestoreSplitEdges()
    {
        zaldaNia.Algorithms.IEdgeCursor edges = splitEdges.Edges();
        while (edges.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edges.Edge;
            zaldaNia.Algorithms.EdgeList segments = (zaldaNia.Algorithms.EdgeList)segmentChains.Get(edge);
            zaldaNia.Layout.IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
            zaldaNia.Algorithms.Geometry.YPoint targetPoint = null;
            zaldaNia.Algorithms.Node target = null;
            zaldaNia.Algorithms.IEdgeCursor segmentCursor = segments.Edges();
            while (segmentCursor.Ok)
            {
                zaldaNia.Algorithms.Edge segment = segmentCursor.Edge;
                zaldaNia.Layout.IEdgeLayout segmentLayout = graph.GetEdgeLayout(segment);
                int i;
                for (i = 0; i < segmentLayout.PointCount(); i++)
                {
                    zaldaNia.Algorithms.Geometry.YPoint bend = segmentLayout.GetPoint(i);
                    edgeLayout.AddPoint(bend.X, bend.Y);
                }
                // After the loop, these hold the values of the last segment in the chain.
                targetPoint = segmentLayout.TargetPoint;
                target = segment.Target;
                if (edge != segment)
                {
                    graph.RemoveEdge(segment);
                }
                segmentCursor.Next();
            }
            graph.ChangeEdge(edge, edge.Source, target);
            edgeLayout.TargetPoint = targetPoint;
            edges.Next();
        }
    }

    /// <summary>
    /// Releases every map and puts each split-id key and, if wrapped, each port key back to its
    /// saved provider. A key with no saved provider is removed instead. After this call the maps
    /// are null, so this router instance cannot run the other phases again.
    /// </summary>
    internal virtual void RestoreProviders()
    {
        sourcePoints = null;
        targetPoints = null;
        markedGroups = null;
        splitEdges = null;
        segmentChains = null;
        originalEdges = null;
        lastSegments = null;
        if (originalSourceSplitIds != null)
        {
            graph.AddDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.SourceSplitIdDpKey, originalSourceSplitIds);
        }
        else
        {
            graph.RemoveDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.SourceSplitIdDpKey);
        }
        originalSourceSplitIds = null;
        if (originalTargetSplitIds != null)
        {
            graph.AddDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.TargetSplitIdDpKey, originalTargetSplitIds);
        }
        else
        {
            graph.RemoveDataProvider(zaldaNia.Layout.Grouping.RecursiveGroupLayout.TargetSplitIdDpKey);
        }
        originalTargetSplitIds = null;
        // The port keys are only touched if ReplacePortProviders ran. This leaves them alone when
        // SplitCrossingEdges returned early.
        if (portProvidersReplaced)
        {
            if (originalTargetPortConstraints != null)
            {
                graph.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey, originalTargetPortConstraints);
            }
            else
            {
                graph.RemoveDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey);
            }
            originalTargetPortConstraints = null;
            if (originalTargetPortCandidates != null)
            {
                graph.AddDataProvider(zaldaNia.Layout.PortCandidate.TargetPortCandidateCollectionDpKey, originalTargetPortCandidates);
            }
            else
            {
                graph.RemoveDataProvider(zaldaNia.Layout.PortCandidate.TargetPortCandidateCollectionDpKey);
            }
            originalTargetPortCandidates = null;
            if (originalTargetGroupIds != null)
            {
                graph.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey, originalTargetGroupIds);
            }
            else
            {
                graph.RemoveDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetGroupIdDpKey);
            }
            originalTargetGroupIds = null;
            portProvidersReplaced = false;
        }
    }

    /// <summary>
    /// Later marking, splitting and candidate creation use the new hierarchy. Maps already filled
    /// are kept as they are.
    /// </summary>
    internal virtual void SetGroupingSupport(zaldaNia.Layout.Grouping.GroupingSupport groupingSupport)
    {
        this.groupingSupport = groupingSupport;
    }

    /// <summary>
    /// Split-id provider that serves ids assigned during splitting. For any other object it falls
    /// back to the router's saved original provider.
    /// </summary>
    private sealed class SourceSplitProvider : zaldaNia.Algorithms.Util.DataProviderAdapter
    {
        private readonly zaldaNia.Algorithms.IEdgeMap splitIds;
        private readonly GroupSplitEdgeRouter router;
        public SourceSplitProvider(GroupSplitEdgeRouter router, zaldaNia.Algorithms.IEdgeMap splitIds)
        {
            this.router = router;
            this.splitIds = splitIds;
        }
        public override object Get(object dataHolder)
        {
            // A null value means the splitting phase set no id for this object.
            object value = splitIds.Get(dataHolder);
            if (value == null)
            {
                // The original is read through the router on every call. After RestoreProviders
                // clears it, only the map values are returned.
                if (router.originalSourceSplitIds == null)
                {
                    return null;
                }
                return router.originalSourceSplitIds.Get(dataHolder);
            }
            return value;
        }
    }

    private sealed class TargetSplitProvider : zaldaNia.Algorithms.Util.DataProviderAdapter
    {
        private readonly zaldaNia.Algorithms.IEdgeMap splitIds;
        private readonly GroupSplitEdgeRouter router;
        public TargetSplitProvider(GroupSplitEdgeRouter router, zaldaNia.Algorithms.IEdgeMap splitIds)
        {
            this.router = router;
            this.splitIds = splitIds;
        }
        public override object Get(object dataHolder)
        {
            object value = splitIds.Get(dataHolder);
            if (value == null)
            {
                if (router.originalTargetSplitIds == null)
                {
                    return null;
                }
                return router.originalTargetSplitIds.Get(dataHolder);
            }
            return value;
        }
    }

    /// <summary>
    /// Target port constraint wrapper. Ordinary edges get their own constraint. Within a split
    /// chain only the last segment gets the original edge's constraint, and every other piece,
    /// including the original edge, gets null. Non-edges get null.
    /// </summary>
    private sealed class TargetPortConstraintProvider : zaldaNia.Algorithms.Util.DataProviderAdapter
    {
        private readonly GroupSplitEdgeRouter router;
        public TargetPortConstraintProvider(GroupSplitEdgeRouter router)
        {
            this.router = router;
        }
        public override object Get(object dataHolder)
        {
            if (dataHolder is zaldaNia.Algorithms.Edge)
            {
                zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)dataHolder;
                // A non-null original marks the edge as a piece of a split chain, either the split
                // edge or one of its segments.
                zaldaNia.Algorithms.Edge original = (zaldaNia.Algorithms.Edge)router.originalEdges.Get(edge);
                zaldaNia.Algorithms.Edge last = (zaldaNia.Algorithms.Edge)router.lastSegments.Get(edge);
                if (original != null)
                {
                    if (edge == last)
                    {
                        return router.originalTargetPortConstraints.Get(original);
                    }
                }
                else
                {
                    return router.originalTargetPortConstraints.Get(edge);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Same routing as TargetPortConstraintProvider, applied to the target port candidate
    /// collections.
    /// </summary>
    private sealed class TargetPortCandidateProvider : zaldaNia.Algorithms.Util.DataProviderAdapter
    {
        private readonly GroupSplitEdgeRouter router;
        public TargetPortCandidateProvider(GroupSplitEdgeRouter router)
        {
            this.router = router;
        }
        public override object Get(object dataHolder)
        {
            if (dataHolder is zaldaNia.Algorithms.Edge)
            {
                zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)dataHolder;
                zaldaNia.Algorithms.Edge original = (zaldaNia.Algorithms.Edge)router.originalEdges.Get(edge);
                zaldaNia.Algorithms.Edge last = (zaldaNia.Algorithms.Edge)router.lastSegments.Get(edge);
                if (original != null)
                {
                    if (edge == last)
                    {
                        return router.originalTargetPortCandidates.Get(original);
                    }
                }
                else
                {
                    return router.originalTargetPortCandidates.Get(edge);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Same routing as TargetPortConstraintProvider, applied to target group ids.
    /// </summary>
    private sealed class TargetGroupIdProvider : zaldaNia.Algorithms.Util.DataProviderAdapter
    {
        private readonly GroupSplitEdgeRouter router;
        public TargetGroupIdProvider(GroupSplitEdgeRouter router)
        {
            this.router = router;
        }
        public override object Get(object dataHolder)
        {
            if (dataHolder is zaldaNia.Algorithms.Edge)
            {
                zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)dataHolder;
                zaldaNia.Algorithms.Edge original = (zaldaNia.Algorithms.Edge)router.originalEdges.Get(edge);
                zaldaNia.Algorithms.Edge last = (zaldaNia.Algorithms.Edge)router.lastSegments.Get(edge);
                if (original != null)
                {
                    if (edge == last)
                    {
                        return router.originalTargetGroupIds.Get(original);
                    }
                }
                else
                {
                    return router.originalTargetGroupIds.Get(edge);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Value key pairing a split id with a node, used by the point maps. Both parts must be
    /// non-null, because Equals and GetHashCode call them directly.
    /// </summary>
    private class PointKey
    {
        private readonly object splitId;
        private readonly zaldaNia.Algorithms.Node node;
        internal PointKey(object splitId, zaldaNia.Algorithms.Node node)
        {
            this.splitId = splitId;
            this.node = node;
        }
        public override bool Equals(object other)
        {
            if (this == other)
            {
                return true;
            }
            // Requires the exact same runtime type, so a subclass instance is never equal to a
            // PointKey.
            if (other != null && !(GetType() != other.GetType()))
            {
                GroupSplitEdgeRouter.PointKey key = (GroupSplitEdgeRouter.PointKey)other;
                return splitId.Equals(key.splitId) && node.Equals(key.node);
            }
            return false;
        }

        public override int GetHashCode()
        {
            int hash = splitId.GetHashCode();
            // Combines the two hashes. For example, a split id hash of 2 and a node hash of 5 give
            // 31 * 2 + 5 = 67. Overflow wraps, since C# integer arithmetic is unchecked by
            // default.
            hash = 31 * hash + node.GetHashCode();
            return hash;
        }
    }
}
