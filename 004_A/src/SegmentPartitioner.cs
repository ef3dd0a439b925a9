/*
 * Greedily splits edges whose segments at one index run in parallel into groups that can share a
 * common location interval, and links each chosen group to a SegmentGroup. Partition first builds
 * candidate groups from the segments' location ranges: equal ranges, ranges covered by others, and
 * pairwise intersections, first within each direction and then across both directions. It scores
 * each candidate with UpdateCost and then repeatedly takes the cheapest remaining one.
 * ProcessGroup assigns that candidate's edges to a new SegmentGroup and strips those edges from
 * every other candidate holding them. Edges with further segments go to a new partitioner for the
 * next index, and Partition returns these.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

class SegmentPartitioner {
  internal readonly IList<object> edges;
  internal readonly int segmentIndex;
  /// <summary>
  /// Holds the interval of every candidate group built so far, so MergeDirectionGroups does not
  /// create an intersection group twice.
  /// </summary>
  internal readonly HashSet seenIntervals = new HashSet();
  internal readonly bool isVertical;
  /// <summary>
  /// May be null, in which case no group gets a grid penalty.
  /// </summary>
  internal readonly zaldaNia.Layout.Router.Polyline.Grid routingGrid;

  /// <summary>
  /// The list must be non-empty, because the orientation is read from the first edge's segment at
  /// this level and used for every group's grid check.
  /// </summary>
  internal SegmentPartitioner(IList<object> ilist, int level, zaldaNia.Layout.Router.Polyline.Grid grid) {
    edges = ilist;
    segmentIndex = level;
    routingGrid = grid;
    isVertical = ((zaldaNia.Layout.Router.Polyline.EdgeInfo) ilist[0]).GetSegmentInfo(level).Vertical;
  }

  internal virtual zaldaNia.Algorithms.YList Partition() {
	  zaldaNia.Algorithms.YList yList = new zaldaNia.Algorithms.YList();
	  zaldaNia.Algorithms.YList nodes = CreateGroups();
	  // Maps each EdgeInfo to every candidate cell containing it, so removing a chosen group's
	  // edges only touches cells that share an edge with it.
	  HashMap edgeToCells = new HashMap();
	  for (zaldaNia.Algorithms.ListCell cellX = nodes.FirstCell; cellX != null; cellX = cellX.Succ()) {
		  SegmentPartitioner.EdgeGroup group = (SegmentPartitioner.EdgeGroup) cellX.Info;
		  group.UpdateCost();
		  IToggleable edgeIterator = group.edges.GetForwardIterator();
		  while (edgeIterator.IsEnabled()) {
			  zaldaNia.Layout.Router.Polyline.EdgeInfo edgeInfo = (zaldaNia.Layout.Router.Polyline.EdgeInfo) edgeIterator.GetValue();
			  System.Collections.Generic.IList<object> cells;
			  if (edgeToCells.ContainsKey(edgeInfo)) {
				  cells = (System.Collections.Generic.IList<object>) edgeToCells[edgeInfo];
			  } else {
				  cells = new zaldaNia.Algorithms.YList();
				  edgeToCells[edgeInfo] = cells;
			  }
			  cells.Add(cellX);
		  }
	  }
	  // Each pass removes the cheapest cell, and ProcessGroup also drops cells emptied by edge
	  // removal, so the loop ends; shrunken groups have their costs recomputed before the next
	  // pick.
	  while (nodes.Count > 0) {
		  zaldaNia.Algorithms.ListCell cheapestCell = FindCheapestGroup(nodes);
		  SegmentPartitioner.EdgeGroup group = (SegmentPartitioner.EdgeGroup) cheapestCell.Info;
		  nodes.RemoveCell(cheapestCell);
		  SegmentPartitioner nextLevel = ProcessGroup(group, nodes, edgeToCells);
		  if (nextLevel != null) {
			  yList.Add(nextLevel);
		  }
	  }
	  return yList;
  }

  /// <summary>
  /// Reports whether two edges of the group join the same two nodes in either direction, since
  /// NodePairKey ignores source and target order.
  /// </summary>
  private static bool HasDuplicateNodePairs(SegmentPartitioner.EdgeGroup group) {
	  HashSet nodePairs = new HashSet();
	  IToggleable edgeIterator = group.edges.GetForwardIterator();
	  while (edgeIterator.IsEnabled()) {
		  zaldaNia.Layout.Router.Polyline.EdgeInfo edgeInfo = (zaldaNia.Layout.Router.Polyline.EdgeInfo) edgeIterator.GetValue();
		  if (nodePairs.TryAdd(new SegmentPartitioner.NodePairKey(edgeInfo.Edge))) {
			  continue;
		  }
		  return true;
	  }
	  return false;
  }

  private SegmentPartitioner ProcessGroup(SegmentPartitioner.EdgeGroup group, zaldaNia.Algorithms.YList remainingGroups, HashMap edgeToCells) {
	  HashSet visitedCells = new HashSet();
	  ObjectArrayList affectedCells = new ObjectArrayList();
	  ObjectArrayList nextLevelEdges = new ObjectArrayList();
	  System.Collections.Generic.IList<object> segmentInfos = new ObjectArrayList(5);
	  zaldaNia.Layout.Router.Polyline.SegmentGroup segmentGroup = new zaldaNia.Layout.Router.Polyline.SegmentGroup(group.interval, segmentInfos);
	  bool distinctNodePairs = !SegmentPartitioner.HasDuplicateNodePairs(group);
	  IToggleable edgeIterator = group.edges.GetForwardIterator();
	  while (edgeIterator.IsEnabled()) {
		  zaldaNia.Layout.Router.Polyline.EdgeInfo edgeInfo = (zaldaNia.Layout.Router.Polyline.EdgeInfo) edgeIterator.GetValue();
		  zaldaNia.Layout.Router.Polyline.SegmentInfo segmentInfo = edgeInfo.GetSegmentInfo(this.segmentIndex);
		  // A single-edge group gets no SegmentGroup and sends nothing to the next level, but its
		  // edge is still removed from the other candidates below.
		  if (group.edges.Count > 1) {
			  segmentInfos.Add(segmentInfo);
			  segmentInfo.SegmentGroup = segmentGroup;
			  IToggleable cellInfoIterator = CollectionExtensions.AsIterator<object>(edgeInfo.EdgeCellInfos);
			  while (cellInfoIterator.IsEnabled()) {
				  zaldaNia.Layout.Router.Polyline.EdgeCellInfo edgeCellInfo = (zaldaNia.Layout.Router.Polyline.EdgeCellInfo) cellInfoIterator.GetValue();
				  // Only cell entries whose enter or exit interval belongs to this segment index
				  // are bound to the new group.
				  if (edgeCellInfo.EnterInterval != null && edgeCellInfo.EnterSegmentIndex == this.segmentIndex)
					  edgeCellInfo.EnterSegmentGroup = segmentGroup;
				  if (edgeCellInfo.ExitInterval != null && edgeCellInfo.ExitSegmentIndex == this.segmentIndex)
					  edgeCellInfo.ExitSegmentGroup = segmentGroup;
			  }
			  // Example at index 1: an edge with 3 segments continues (2 > 1) when the group's
			  // node pairs are distinct, but not when some pair repeats (2 > 2 fails); an edge
			  // with 4 segments continues in both cases.
			  if (edgeInfo.SegmentCount() - 1 > (distinctNodePairs ? this.segmentIndex : this.segmentIndex + 1))
				  nextLevelEdges.Add(edgeInfo);
		  }
		  IToggleable cellIterator = CollectionExtensions.AsIterator<object>((System.Collections.Generic.IList<object>) edgeToCells[edgeInfo]);
		  while (cellIterator.IsEnabled()) {
			  zaldaNia.Algorithms.ListCell cell = (zaldaNia.Algorithms.ListCell) cellIterator.GetValue();
			  // visitedCells lists each other candidate only once, even when it shares several
			  // edges with this group.
			  if (cell.Info != group && visitedCells.TryAdd(cell))
				  affectedCells.Add(cell);
		  }
	  }
	  // Common segment data is initialised only when a segment was attached, that is when the
	  // group had two or more edges.
	  if (segmentGroup.SegmentInfos.Count > 0)
		  segmentGroup.InitializeCommonSegmentInfo();
	  // Other candidates lose the chosen edges; one left with no edges leaves the remaining list,
	  // and for the rest RemoveEdges recomputes the cost.
	  for (int index = 0; index < affectedCells.Count; ++index) {
		  zaldaNia.Algorithms.ListCell cell = (zaldaNia.Algorithms.ListCell) affectedCells[index];
		  if (((SegmentPartitioner.EdgeGroup) cell.Info).RemoveEdges(group.edges))
			  remainingGroups.RemoveCell(cell);
	  }
	  // A next level needs at least two continuing edges, since a single edge has nothing to be
	  // grouped with.
	  if (nextLevelEdges.Count <= 1)
		  return null;
	  else
		  return new SegmentPartitioner(nextLevelEdges, this.segmentIndex + 1, this.routingGrid);
  }

  private zaldaNia.Algorithms.YList CreateGroups() {
	  object firstDirection = null;
	  ObjectArrayList sameDirectionEdges = new ObjectArrayList(this.edges.Count);
	  ObjectArrayList otherDirectionEdges = new ObjectArrayList(this.edges.Count);
	  IToggleable edgeIterator = CollectionExtensions.AsIterator<object>(this.edges);
	  while (edgeIterator.IsEnabled()) {
		  zaldaNia.Layout.Router.Polyline.EdgeInfo edgeInfo = (zaldaNia.Layout.Router.Polyline.EdgeInfo) edgeIterator.GetValue();
		  object direction = edgeInfo.GetSegmentInfo(this.segmentIndex).Direction;
		  // Edges are split by whether their direction at this index is the first edge's
		  // direction, compared with == on object, which is reference equality.
		  if (firstDirection == null)
			  firstDirection = direction;
		  if (firstDirection == direction)
			  sameDirectionEdges.Add(edgeInfo);
		  else
			  otherDirectionEdges.Add(edgeInfo);
	  }
	  // Sorting by Min ascending and then Max descending places equal ranges next to each other
	  // and puts a wider range before narrower ranges that start at the same point.
	  IComparer<object> comparer = new SegmentPartitioner.IntervalComparer(this);
	  ListUtilities.SortWithComparer(sameDirectionEdges, comparer);
	  ListUtilities.SortWithComparer(otherDirectionEdges, comparer);
	  zaldaNia.Algorithms.YList sameDirectionGroups = this.CreateDirectionGroups(sameDirectionEdges);
	  zaldaNia.Algorithms.YList otherDirectionGroups = this.CreateDirectionGroups(otherDirectionEdges);
	  return this.MergeDirectionGroups(sameDirectionGroups, otherDirectionGroups);
  }

  private zaldaNia.Algorithms.YList CreateDirectionGroups(ObjectArrayList sortedEdges) {
	  zaldaNia.Algorithms.YList groups = new zaldaNia.Algorithms.YList();
	  SegmentPartitioner.EdgeGroup currentGroup = null;
	  for (int index = 0; index < sortedEdges.Count; ++index) {
		  zaldaNia.Layout.Router.Polyline.EdgeInfo edgeInfo = (zaldaNia.Layout.Router.Polyline.EdgeInfo) sortedEdges[index];
		  // Because the input is sorted, edges whose ranges match within 1E-06 are consecutive and
		  // collapse into one group.
		  if (currentGroup != null && currentGroup.interval.HasSameRange(edgeInfo.GetSegmentInfo(this.segmentIndex).LocationRange, 1E-06))
			  currentGroup.AddEdge(edgeInfo);
		  else {
			  currentGroup = new SegmentPartitioner.EdgeGroup(this, edgeInfo);
			  groups.Add(currentGroup);
		  }
	  }
	  // In the second pass, each group also takes in the edges of earlier groups whose interval
	  // covers it, and the overlap of two partly intersecting groups becomes a new candidate.
	  for (zaldaNia.Algorithms.ListCell cell = groups.FirstCell; cell != null; cell = cell.Succ()) {
		  SegmentPartitioner.EdgeGroup group = (SegmentPartitioner.EdgeGroup) cell.Info;
		  zaldaNia.Layout.Router.Polyline.Interval interval = group.interval;
		  for (zaldaNia.Algorithms.ListCell previousCell = groups.FirstCell; previousCell != cell; previousCell = previousCell.Succ()) {
			  SegmentPartitioner.EdgeGroup previousGroup = (SegmentPartitioner.EdgeGroup) previousCell.Info;
			  zaldaNia.Layout.Router.Polyline.Interval previousInterval = previousGroup.interval;
			  if (interval.CoveredBy(previousInterval, 1E-06))
				  group.AddEdges(previousGroup.edges);
			  else if (interval.Intersects(previousInterval, 1E-06)) {
				  zaldaNia.Layout.Router.Polyline.Interval intersection = zaldaNia.Layout.Router.Polyline.Interval.CalculateIntersection(interval, previousInterval);
				  bool flag = false;
				  zaldaNia.Algorithms.ListCell nextCell;
				  // Scans ahead for a group whose range is exactly the intersection, stopping once
				  // a later interval starts after the intersection or ends before it; the new
				  // group is inserted at that stop point, so the outer loop still visits it.
				  for (nextCell = cell.Succ(); nextCell != null; nextCell = nextCell.Succ()) {
					  zaldaNia.Layout.Router.Polyline.Interval nextInterval = ((SegmentPartitioner.EdgeGroup) nextCell.Info).interval;
					  if (nextInterval.Min > intersection.Min + 1E-06 || nextInterval.Max < intersection.Max - 1E-06)
						  break;
					  if (nextInterval.HasSameRange(intersection, 1E-06)) {
						  flag = true;
						  break;
					  }
				  }
				  if (!flag) {
					  // Example: [0,10] and [5,15] yield a group [5,10] holding both groups'
					  // edges, appended after [5,15]; when the outer loop reaches it, both earlier
					  // intervals cover it.
					  SegmentPartitioner.EdgeGroup intersectionGroup = new SegmentPartitioner.EdgeGroup(this, group, previousGroup, intersection);
					  if (nextCell == null)
						  groups.AddLast(intersectionGroup);
					  else
						  groups.InsertBefore(intersectionGroup, nextCell);
				  }
			  }
		  }
	  }
	  return groups;
  }

  private zaldaNia.Algorithms.YList MergeDirectionGroups(zaldaNia.Algorithms.YList sameDirectionGroups, zaldaNia.Algorithms.YList otherDirectionGroups) {
	  zaldaNia.Algorithms.YList result = new zaldaNia.Algorithms.YList();
	  // Walks both lists from the end. An opposite-direction group with an equal range merges into
	  // the same-direction group and is not listed on its own. One covered by a same-direction
	  // group gains that group's edges and is listed. A same-direction group it covers gains its
	  // edges, and the scan continues.
	  for (zaldaNia.Algorithms.ListCell cellX = otherDirectionGroups.LastCell; cellX != null; cellX = cellX.Pred()) {
		  SegmentPartitioner.EdgeGroup otherGroup = (SegmentPartitioner.EdgeGroup) cellX.Info;
		  zaldaNia.Layout.Router.Polyline.Interval otherInterval = otherGroup.interval;
		  for (zaldaNia.Algorithms.ListCell cellX2 = sameDirectionGroups.LastCell; cellX2 != null; cellX2 = cellX2.Pred()) {
			  SegmentPartitioner.EdgeGroup sameGroup = (SegmentPartitioner.EdgeGroup) cellX2.Info;
			  zaldaNia.Layout.Router.Polyline.Interval sameInterval = sameGroup.interval;
			  if (sameInterval.HasSameRange(otherInterval, 1E-06)) {
				  sameGroup.Merge(otherGroup);
				  break;
			  } else if (otherInterval.CoveredBy(sameInterval, 1E-06)) {
				  otherGroup.AddEdges(sameGroup.edges);
				  result.Add(otherGroup);
				  break;
			  } else if (sameInterval.CoveredBy(otherInterval, 1E-06)) {
				  sameGroup.AddEdges(otherGroup.edges);
			  } else if (sameInterval.Intersects(otherInterval, 1E-06)) {
				  zaldaNia.Layout.Router.Polyline.Interval intersection = zaldaNia.Layout.Router.Polyline.Interval.CalculateIntersection(sameInterval, otherInterval);
				  // An overlap becomes a new group only if no group with that interval has been
				  // built yet.
				  if (!this.seenIntervals.Contains(intersection))
					  result.Add(new SegmentPartitioner.EdgeGroup(this, sameGroup, otherGroup, intersection));
			  }
			  // Reaching the first same-direction group without a break lists the
			  // opposite-direction group; the same-direction list is never empty here, because the
			  // first edge's direction defines it.
			  if (cellX2.Pred() == null)
				  result.Add(otherGroup);
		  }
	  }
	  // Same-direction groups are appended after all opposite-direction and intersection groups.
	  result.Splice(sameDirectionGroups);
	  return result;
  }

  /// <summary>
  /// The strict comparison keeps the earliest of equally cheap groups, and an empty list yields
  /// null.
  /// </summary>
  private zaldaNia.Algorithms.ListCell FindCheapestGroup(zaldaNia.Algorithms.YList groups) {
	  double minCost = double.MaxValue;
	  zaldaNia.Algorithms.ListCell cheapestCell = null;
	  for (zaldaNia.Algorithms.ListCell cellX = groups.FirstCell; cellX != null; cellX = cellX.Succ()) {
		  double cost = ((SegmentPartitioner.EdgeGroup) cellX.Info).Cost();
		  if (cost < minCost) {
			  minCost = cost;
			  cheapestCell = cellX;
		  }
	  }
	  return cheapestCell;
  }

  /// <summary>
  /// Forms an unordered key from the two end nodes' indices, so edges A to B and B to A give equal
  /// keys, with hash 31 * min + max.
  /// </summary>
  private class NodePairKey {
    private int minIndex;
    private int maxIndex;

    internal NodePairKey(zaldaNia.Algorithms.Edge edge)
      : this(edge.Source, edge.Target) {
    }

    internal NodePairKey(zaldaNia.Algorithms.Node first, zaldaNia.Algorithms.Node second) {
      this.minIndex = Math.Min(first.Index, second.Index);
      this.maxIndex = Math.Max(first.Index, second.Index);
    }

    public override bool Equals(object other) {
      if (this == other)
        return true;
      if (other != null && this.GetType() == other.GetType()) {
        SegmentPartitioner.NodePairKey key = (SegmentPartitioner.NodePairKey) other;
        if (this.minIndex != key.minIndex)
          return false;
        if (this.maxIndex != key.maxIndex)
          return false;
        return true;
      }
      return false;
    }

    public override int GetHashCode() {
      int num = this.minIndex;
      return 31 * num + this.maxIndex;
    }
  }

  private sealed class IntervalComparer : IComparer<object> {
	  private readonly SegmentPartitioner partitioner;

    public IntervalComparer(SegmentPartitioner partitioner) {
      this.partitioner = partitioner;
    }

    /// <summary>
    /// Compares bounds exactly, without the 1E-06 tolerance used when grouping.
    /// </summary>
    public int Compare(object edge1, object edge2) {
		zaldaNia.Layout.Router.Polyline.Interval firstRange = ((zaldaNia.Layout.Router.Polyline.EdgeInfo) edge1).GetSegmentInfo(this.partitioner.segmentIndex).LocationRange;
		double num1 = firstRange.Min;
		zaldaNia.Layout.Router.Polyline.Interval secondRange = ((zaldaNia.Layout.Router.Polyline.EdgeInfo) edge2).GetSegmentInfo(this.partitioner.segmentIndex).LocationRange;
		double num2 = secondRange.Min;
		if (num1 < num2)
			return -1;
		if (num1 > num2)
			return 1;

		double num3 = firstRange.Max;
		double num4 = secondRange.Max;
		if (num3 > num4)
			return -1;
		if (num3 < num4)
			return 1;

		return 0;
    }
  }

  /// <summary>
  /// In a candidate group, edges keeps insertion order for iteration while edgeSet rejects
  /// duplicates; interval is the location range the members would share.
  /// </summary>
  internal class EdgeGroup {
    private const double GridPenalty = 1.0;
    private const double SizePenaltyFactor = 5.0;
    internal YList edges;
    internal IObjectSet edgeSet;
    internal zaldaNia.Layout.Router.Polyline.Interval interval;
    internal double cost;
    private readonly SegmentPartitioner partitioner;

    internal EdgeGroup(SegmentPartitioner partitioner, zaldaNia.Layout.Router.Polyline.EdgeInfo edgeInfo) {
      this.partitioner = partitioner;
      this.edges = new YList();
      this.edgeSet = new HashSet();
      this.edges.Add(edgeInfo);
      this.edgeSet.TryAdd(edgeInfo);
      this.interval = edgeInfo.GetSegmentInfo(partitioner.segmentIndex).LocationRange;
      partitioner.seenIntervals.TryAdd(this.interval);
    }

    /// <summary>
    /// A group for an overlap starts with the first group's edges, adds the second group's edges
    /// without duplicates, and takes the given intersection as its interval.
    /// </summary>
    internal EdgeGroup(SegmentPartitioner partitioner, SegmentPartitioner.EdgeGroup first, SegmentPartitioner.EdgeGroup second, zaldaNia.Layout.Router.Polyline.Interval interval) {
      this.partitioner = partitioner;
      this.edges = new YList(first.edges);
      this.edgeSet = new HashSet(first.edgeSet);
      this.AddEdges(second.edges);
      this.interval = interval;
      partitioner.seenIntervals.TryAdd(this.interval);
    }

    public virtual void AddEdge(zaldaNia.Layout.Router.Polyline.EdgeInfo edgeInfo) {
      if (!CollectionExtensions.TryAdd<object>(this.edgeSet, edgeInfo))
        return;
      this.edges.Add(edgeInfo);
    }

    public virtual void AddEdges(YList otherEdges) {
		IToggleable yListEnumerator = otherEdges.GetForwardIterator();
		while (yListEnumerator.IsEnabled()) {
			zaldaNia.Layout.Router.Polyline.EdgeInfo edgeInfo = (zaldaNia.Layout.Router.Polyline.EdgeInfo) yListEnumerator.GetValue();
			this.AddEdge(edgeInfo);
		}
    }

    public virtual void Merge(SegmentPartitioner.EdgeGroup other) {
      this.AddEdges(other.edges);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double Cost() {
      return this.cost;
    }

    /// <summary>
    /// Cost is a size penalty plus a grid penalty plus the mean alignment penalty. Example: with 6
    /// edges at this level, a group of 2 gets (6 / 2 - 1) * 5 = 10 while a group of all 6 gets 0,
    /// so larger groups are strongly preferred.
    /// </summary>
    internal void UpdateCost() {
		double groupSize = (double) this.edges.Count;
		double sizePenalty = ((double) this.partitioner.edges.Count / groupSize - 1.0) * 5.0;
		// The penalty of 1 applies only when a grid exists and reports that the interval cannot
		// fit the spacing.
		double gridPenalty = this.partitioner.routingGrid == null || this.partitioner.routingGrid.CanFitSpacing(this.interval, this.partitioner.isVertical) ? 0.0 : 1.0;
		double alignmentPenalty = 0.0;
		IToggleable edgeIterator = this.edges.GetForwardIterator();
		while (edgeIterator.IsEnabled()) {
			zaldaNia.Layout.Router.Polyline.SegmentInfo segmentInfo = ((zaldaNia.Layout.Router.Polyline.EdgeInfo) edgeIterator.GetValue()).GetSegmentInfo(this.partitioner.segmentIndex);
			zaldaNia.Layout.Router.Polyline.Interval range = segmentInfo.LocationRange;
			// Zero-size ranges are skipped, which avoids division by zero; otherwise the distance
			// from the group interval to the segment's preferred end is divided by that segment's
			// range size.
			if ((double) range.Size != 0.0) {
				sbyte alignment = (sbyte) segmentInfo.PreferredAlignment;
				if (alignment == (sbyte) zaldaNia.Layout.Router.Polyline.Alignment.Min)
					alignmentPenalty += this.interval.DistanceTo(range.Min) / range.Size;
				else if (alignment == (sbyte) zaldaNia.Layout.Router.Polyline.Alignment.Max)
					alignmentPenalty += this.interval.DistanceTo(range.Max) / range.Size;
			}
		}
		double averageAlignmentPenalty = alignmentPenalty / (double) this.edges.Count;
		this.cost = sizePenalty + gridPenalty + averageAlignmentPenalty;
    }

    /// <summary>
    /// Returns true when the group becomes empty; in that case edgeSet and cost are left unchanged,
    /// because the caller drops the group.
    /// </summary>
    public virtual bool RemoveEdges(YList removedEdges) {
      this.edges.RemoveAll(removedEdges);
      if (this.edges.Count == 0)
        return true;
      CollectionExtensions.RemoveRange<object>(this.edgeSet, removedEdges);
      this.UpdateCost();
      return false;
    }
  }
}
