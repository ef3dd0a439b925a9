/*
 * Routes one edge as a chain of consecutive segment requests, while still acting as a single
 * PathRequest for the whole edge. It starts with one segment spanning source to target, and
 * SplitRequest cuts a segment at an obstacle into two. Its own source, target and their port
 * candidates follow the first and last segments. Setting candidates on it also sets them on the
 * matching end segment.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout.Router.Polyline;

internal class SegmentedPathRequest : PathRequest {
	private Edge edge;

	private ObjectArrayList segmentRequests;

	private HashSet segmentSet;

	private IList<object> intermediatePoints;

	public SegmentedPathRequest(Edge edge, Obstacle source, Obstacle target, EdgeLayoutDescriptor descriptor, PortAssignment portAssignment)
		: base(source, target, edge.Source, edge.Target, descriptor, portAssignment.GetCandidates(true), portAssignment.GetCandidates(false)) {
		// Mirrors segmentRequests so ContainsSegment can test membership without scanning the
		// list.
		segmentSet = new HashSet();
		this.edge = edge;
		intermediatePoints = descriptor.IntermediateRoutingPoints;
		segmentRequests = new ObjectArrayList(1);
		InsertSegment(0, new PathRequest(source, target, edge.Source, edge.Target, new SegmentDescriptor(descriptor), portAssignment.GetCandidates(true), portAssignment.GetCandidates(false)));
	}

	internal override void SetSourcePortCandidates(ICollection<object> candidates) {
		base.SetSourcePortCandidates(candidates);
		(segmentRequests[0] as PathRequest).SetSourcePortCandidates(candidates);
	}

	internal override void SetTargetPortCandidates(ICollection<object> candidates) {
		base.SetTargetPortCandidates(candidates);
		(segmentRequests[segmentRequests.Count - 1] as PathRequest).SetTargetPortCandidates(candidates);
	}

	/// <summary>
	/// Clearing the path clears it on every segment, while a non-null path is stored only on this
	/// request.
	/// </summary>
	internal override void SetFoundPath(Path foundPath) {
		base.SetFoundPath(foundPath);
		if (foundPath == null) {
			for (int i = 0; i < segmentRequests.Count; i++) {
				(segmentRequests[i] as PathRequest).SetFoundPath(null);
			}
		}
	}

	internal virtual Edge GetEdge() {
		return edge;
	}

	internal virtual IList<object> GetSegmentRequests() {
		return segmentRequests;
	}

	internal virtual IList<object> GetIntermediatePoints() {
		return intermediatePoints;
	}

	/// <summary>
	/// Returns null for a request that is not one of the segments. Otherwise the new segment runs
	/// from the split obstacle to the old target and takes over the target candidates, while the
	/// old segment now ends at the split obstacle with no target candidates.
	/// </summary>
	internal virtual PathRequest SplitRequest(PathRequest request, Obstacle splitObstacle) {
		int index = segmentRequests.IndexOf(request);
		if (index < 0) {
			return null;
		}
		PathRequest nextRequest = new PathRequest(splitObstacle, request.Target, GetEdgeSource(), GetEdgeTarget(), request.Descriptor.CreateCopy(), ListUtilities.EmptyList, request.TargetPortCandidates);
		request.SetTarget(splitObstacle);
		request.SetTargetPortCandidates(ListUtilities.EmptyList);
		InsertSegment(index + 1, nextRequest);
		return nextRequest;
	}

	/// <summary>
	/// Inserting at the front or back updates this request's source or target and its candidates,
	/// which the overrides also pass on to the end segment.
	/// </summary>
	internal virtual void InsertSegment(int index, PathRequest segment) {
		segmentRequests.EnsureCapacity(segmentRequests.Count + 1);
		segmentRequests.Insert(index, segment);
		segmentSet.TryAdd(segment);
		if (index == 0 && Source != segment.Source) {
			SetSource(segment.Source);
			SetSourcePortCandidates(segment.SourcePortCandidates);
		}
		if (index == segmentRequests.Count - 1 && Target != segment.Target) {
			SetTarget(segment.Target);
			SetTargetPortCandidates(segment.TargetPortCandidates);
		}
	}

	internal virtual bool ContainsSegment(PathRequest segment) {
		return segmentSet.Contains(segment);
	}
}
