/*
 * Scores label candidates with a weighted profit that GetProfit divides by the sum of the weights
 * in use. The constructor gives every candidate of every provider a dense index, records its
 * provider and the largest candidate area, and precomputes an edge-distance score and a
 * preferred-placement score for each index. The Add and Penalize methods then accumulate overlap
 * amounts into per-index arrays that GetProfit reads, so they must run before the profits they
 * should affect are requested. When a chained model is set, its profit is blended in by
 * ModelStrength.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Labeling;

internal class CandidateProfitModel : IProfitModel
{
	/// <summary>
	/// Share of the chained model in the blended profit; 0.1 means the chained model contributes a
	/// tenth and this model nine tenths.
	/// </summary>
	private double modelStrength = 0.1;

	/// <summary>
	/// Same value as the local nearThreshold in GetAlongEdgeScore, where a candidate this close to
	/// a node halo scores 1 outright.
	/// </summary>
	internal const double NearHaloThreshold = 10.0;

	/// <summary>
	/// Same value as the deviation limit and divisor in GetEdgeDistanceScore.
	/// </summary>
	internal const double MaxDistanceDeviation = 100.0;

	internal const double DefaultLimit = 50.0;

	/// <summary>
	/// Same value as the port distance at or below which GetAlongEdgeScore returns 1.
	/// </summary>
	internal const double PortProximityThreshold = 5.0;

	/// <summary>
	/// Upper bound on the result of GetPlacementDistance, so the along-edge ratios never use a
	/// reference distance above 800.
	/// </summary>
	private const double MaxPlacementDistance = 800.0;

	/// <summary>
	/// Default weights; GetProfit multiplies each with its factor and also adds it to the
	/// normalizing total.
	/// </summary>
	private double nodeOverlapWeight = 3.0;

	private double nodeOverlapChangeWeight = 3.0;

	private double edgeOverlapWeight = 1.5;

	private double labelOverlapWeight = 1.0;

	private double labelSizeWeight = 1.0;

	private double candidateCountWeight = 2.0;

	private double preferredPlacementWeight = 1.0;

	private double edgeDistanceWeight = 1.0;

	private double customProfitWeight = 1.0;

	/// <summary>
	/// Edge map whose value per edge is a double array that GetPlacementDistance reads at index 0
	/// for the source port, 1 for the source, 2 for the target port and 3 for the target.
	/// </summary>
	private readonly IEdgeMap placementDistances;

	/// <summary>
	/// Slack for near-vertical or near-horizontal segments, for the parallel angle test and for the
	/// up/down test of a segment.
	/// </summary>
	private const double Tolerance = 0.51;

	/// <summary>
	/// Same value as the distance limit GetSideOfEdgeScore uses when the descriptor's
	/// DistanceToEdge is negative.
	/// </summary>
	private const int DefaultEdgeDistanceLimit = 40;

	/// <summary>
	/// Maps each candidate to its slot in the per-candidate arrays; slots run from 0 to the
	/// candidate count minus one.
	/// </summary>
	private IDictionary<object, object> candidateIndices;

	/// <summary>
	/// Maps each candidate to the provider whose list held it; GetProfit uses that list's size for
	/// the candidate-count term.
	/// </summary>
	private IDictionary<object, object> candidateProviders;

	private double[] nodeOverlaps;

	/// <summary>
	/// Sum of new-minus-old overlaps from AddNodeOverlapChange; unlike the other sums it can drop
	/// below zero.
	/// </summary>
	private double[] nodeOverlapChanges;

	private double[] edgeOverlaps;

	private double[] labelOverlaps;

	/// <summary>
	/// Largest width times height over all candidates, the divisor that turns a candidate's area
	/// into a size factor of at most 1.
	/// </summary>
	private double maxCandidateArea;

	/// <summary>
	/// Only CalculateScores writes this and the preferred-placement array, once during
	/// construction.
	/// </summary>
	private double[] edgeDistanceScores;

	private double[] preferredPlacementScores;

	/// <summary>
	/// Stays null until SetChainedProfitModel is called; until then GetProfit uses only its own
	/// terms.
	/// </summary>
	private IProfitModel chainedProfitModel;

	private const double DistanceNormalization = 100.0;

	public virtual double ModelStrength
	{
		get
		{
			return modelStrength;
		}
		// Clamps into [0, 1]: 1.5 is stored as 1.0 and -0.2 as 0.0, so the blend in GetProfit
		// never gets a negative share.
		set
		{
			if (value < 0.0)
			{
				modelStrength = 0.0;
			}
			else if (value > 1.0)
			{
				modelStrength = 1.0;
			}
			else
			{
				modelStrength = value;
			}
		}
	}

	public virtual double NodeOverlapWeight
	{
		get
		{
			return nodeOverlapWeight;
		}
		set
		{
			nodeOverlapWeight = value;
		}
	}

	public virtual double EdgeDistanceWeight
	{
		get
		{
			return edgeDistanceWeight;
		}
		set
		{
			edgeDistanceWeight = value;
		}
	}

	public virtual double EdgeOverlapWeight
	{
		get
		{
			return edgeOverlapWeight;
		}
		set
		{
			edgeOverlapWeight = value;
		}
	}

	public virtual double LabelSizeWeight
	{
		get
		{
			return labelSizeWeight;
		}
		set
		{
			labelSizeWeight = value;
		}
	}

	public virtual double CandidateCountWeight
	{
		get
		{
			return candidateCountWeight;
		}
		set
		{
			candidateCountWeight = value;
		}
	}

	public virtual double PreferredPlacementWeight
	{
		get
		{
			return preferredPlacementWeight;
		}
		set
		{
			preferredPlacementWeight = value;
		}
	}

	public virtual double CustomProfitWeight
	{
		get
		{
			return customProfitWeight;
		}
		set
		{
			customProfitWeight = value;
		}
	}

	public virtual double NodeOverlapChangeWeight
	{
		get
		{
			return nodeOverlapChangeWeight;
		}
		set
		{
			nodeOverlapChangeWeight = value;
		}
	}

	public virtual double LabelOverlapWeight
	{
		get
		{
			return labelOverlapWeight;
		}
		set
		{
			labelOverlapWeight = value;
		}
	}

	/// <summary>
	/// Order matters: indexing must come before the arrays are sized from its count and before
	/// CalculateScores looks up slots. The overlap arrays start at zero.
	/// </summary>
	public CandidateProfitModel(CandidateProviderBase[] providers, LayoutGraph graph, IEdgeMap distances)
	{
		placementDistances = distances;
		candidateIndices = new HashMap();
		candidateProviders = new HashMap();
		maxCandidateArea = GetMaxCandidateArea(providers);
		int count = IndexCandidates(providers);
		nodeOverlaps = new double[count];
		nodeOverlapChanges = new double[count];
		edgeOverlaps = new double[count];
		labelOverlaps = new double[count];
		edgeDistanceScores = new double[count];
		preferredPlacementScores = new double[count];
		CalculateScores(providers, graph);
	}

	/// <summary>
	/// Each criterion adds its weight times a factor; overlap sums become 1 minus the sum, or 0
	/// above 1. With default weights, both penalties 1, precomputed scores 1, no overlaps,
	/// CustomProfit 1, four candidates in its provider and the largest area, the sum is
	/// 1+1+1+1.5+3+3+1+0.5+1 = 13 over a total of 14.5, about 0.897.
	/// </summary>
	public virtual double GetProfit(LabelCandidate candidate)
	{
		// The total is what the numerator reaches when every factor equals 1, with the node and
		// edge weights scaled by the candidate's penalties exactly as below.
		double totalWeight = nodeOverlapWeight * candidate.NodeOverlapPenalty + edgeOverlapWeight * candidate.EdgeOverlapPenalty + preferredPlacementWeight + candidateCountWeight + labelSizeWeight + edgeDistanceWeight + customProfitWeight + nodeOverlapChangeWeight + labelOverlapWeight;
		// Zero weights would divide by zero below, so the profit is 0 then.
		if (totalWeight == 0.0)
		{
			return 0.0;
		}
		double customProfit = candidate.CustomProfit * customProfitWeight;
		// The candidate must be listed by one of the providers given to the constructor, since
		// only those candidates have a slot.
		int index = LangSupport.ConvertToInt32((IConvertible)candidateIndices[candidate]);
		double withPlacement = customProfit + preferredPlacementScores[index] * preferredPlacementWeight + edgeDistanceScores[index] * edgeDistanceWeight;
		double factor = 0.0;
		// An accumulated 0.3 gives a factor of 0.7; any sum above 1 gives 0, so heavy overlap
		// removes the whole term but never makes it negative.
		factor = ((!(edgeOverlaps[index] > 1.0)) ? (1.0 - edgeOverlaps[index]) : 0.0);
		double withEdgeOverlap = withPlacement + factor * edgeOverlapWeight * candidate.EdgeOverlapPenalty;
		factor = ((!(nodeOverlaps[index] > 1.0)) ? (1.0 - nodeOverlaps[index]) : 0.0);
		double withNodeOverlap = withEdgeOverlap + factor * nodeOverlapWeight * candidate.NodeOverlapPenalty;
		factor = ((!(nodeOverlapChanges[index] > 1.0)) ? (1.0 - nodeOverlapChanges[index]) : 0.0);
		double withNodeOverlapChange = withNodeOverlap + factor * nodeOverlapChangeWeight;
		factor = ((!(labelOverlaps[index] > 1.0)) ? (1.0 - labelOverlaps[index]) : 0.0);
		double withLabelOverlap = withNodeOverlapChange + factor * labelOverlapWeight;
		CandidateProviderBase provider = (CandidateProviderBase)candidateProviders[candidate];
		// A provider with four candidates gives 0.25; the fewer alternatives a label has, the
		// larger this term.
		factor = 1.0 / (double)provider.GetCandidateList().Count;
		double withCandidateCount = withLabelOverlap + factor * candidateCountWeight;
		// The largest candidate gets 1 here; one with half that area gets 0.5.
		factor = candidate.Box.Height * candidate.Box.Width / maxCandidateArea;
		double profit = (withCandidateCount + factor * labelSizeWeight) / totalWeight;
		// With the default strength 0.1, a chained profit of 0.5 and an own profit of 0.9 blend to
		// 0.05 + 0.81 = 0.86.
		if (chainedProfitModel != null && modelStrength > 0.0)
		{
			profit = chainedProfitModel.GetProfit(candidate) * modelStrength + profit * (1.0 - modelStrength);
		}
		return profit;
	}

	/// <summary>
	/// For edge labels, finds the smallest distance from the box's points to any segment of the
	/// owning edge's path and compares it with the preferred distance to the edge. Node labels
	/// score 0.
	/// </summary>
	private double GetEdgeDistanceScore(LayoutGraph graph, LabelCandidate candidate)
	{
		ILabelLayout owner = candidate.Owner;
		if (owner is IEdgeLabelLayout)
		{
			// Only these points are measured, not the box's sides.
			YPoint[] corners = YOrientedRectangle.CalcPoints(candidate.Box);
			double minDistance = double.MaxValue;
			Edge edge = GetEdge(owner, graph);
			// Pairs each path point with the one before it, so a path of n points yields n - 1
			// segments.
			IPointCursor pointCursor = graph.GetPath(edge).Points();
			YPoint firstEndPoint = pointCursor.Point;
			pointCursor.Next();
			while (pointCursor.Ok)
			{
				LineSegment lineSegment = new LineSegment(firstEndPoint, pointCursor.Point);
				for (int i = 0; i < corners.Length; i++)
				{
					double distance = OrientedRectangleDistances.LineSegmentPointDistance(lineSegment, corners[i]);
					if (distance < minDistance)
					{
						minDistance = distance;
					}
				}
				firstEndPoint = pointCursor.Point;
				pointCursor.Next();
			}
			// A negative preferred distance counts as 0.
			double preferredDistance = Math.Max(0.0, ((IEdgeLabelLayout)owner).PreferredPlacementDescriptor.DistanceToEdge);
			// Example: a nearest distance of 30 and a preferred distance of 10 give a deviation of
			// 20 and a score of 0.8; a deviation above 100 scores 0.
			double deviation = Math.Abs(minDistance - preferredDistance);
			if (deviation > 100.0)
			{
				return 0.0;
			}
			return 1.0 - deviation / 100.0;
		}
		return 0.0;
	}

	/// <summary>
	/// Casts without checking, so callers pass only edge labels.
	/// </summary>
	private static Edge GetEdge(ILabelLayout label, LayoutGraph graph)
	{
		return graph.GetOwner((IEdgeLabelLayout)label);
	}

	/// <summary>
	/// Picks the reference distance for the along-edge ratios. A port preference without the
	/// matching end preference uses the port entries; otherwise an end preference uses the node
	/// entries, taking the larger when both ends are preferred. A center preference adds 30 percent
	/// of the path length, at least 100. Example: center only on a 500-long path gives max(150,
	/// 100) = 150; on a 3000-long path, 900 is capped at 800.
	/// </summary>
	internal static double GetPlacementDistance(LayoutGraph graph, Edge edge, PreferredPlacementDescriptor descriptor, IEdgeMap distances)
	{
		double[] edgeDistances = (double[])distances.Get(edge);
		// An edge without an entry in the map is an error, not a zero distance.
		if (edgeDistances == null)
		{
			throw new InvalidOperationException("No distances found!");
		}
		double endDistance = 0.0;
		if (descriptor.IsAtSourcePort && !descriptor.IsAtSource || descriptor.IsAtTargetPort && !descriptor.IsAtTarget)
		{
			endDistance = ((!(descriptor.IsAtSourcePort && descriptor.IsAtTargetPort)) ? (descriptor.IsAtSourcePort ? edgeDistances[0] : edgeDistances[2]) : Math.Max(edgeDistances[0], edgeDistances[2]));
		}
		else if (descriptor.IsAtSource || descriptor.IsAtTarget)
		{
			endDistance = ((!(descriptor.IsAtSource && descriptor.IsAtTarget)) ? (descriptor.IsAtSource ? edgeDistances[1] : edgeDistances[3]) : Math.Max(edgeDistances[1], edgeDistances[3]));
		}
		double centerDistance = 0.0;
		if (descriptor.IsAtCenter)
		{
			centerDistance = Math.Max(LabelingBase.GetEdgePathLength(graph, edge) * 0.3, 100.0);
		}
		return Math.Min(Math.Max(endDistance, centerDistance), MaxPlacementDistance);
	}

	/// <summary>
	/// Returns 1 when the descriptor narrows neither the position along the edge nor the side, and
	/// 0 for node labels.
	/// </summary>
	private double GetPreferredPlacementScore(LayoutGraph graph, LabelCandidate candidate)
	{
		ILabelLayout owner = candidate.Owner;
		if (owner is IEdgeLabelLayout)
		{
			PreferredPlacementDescriptor preferredPlacementDescriptor = ((IEdgeLabelLayout)owner).PreferredPlacementDescriptor;
			Edge edge = GetEdge(owner, graph);
			// Source, center and target chosen together count as no preference along the edge;
			// otherwise any one of them or of the two ports does.
			bool hasAlongEdgePreference = !preferredPlacementDescriptor.IsAtSource || !preferredPlacementDescriptor.IsAtCenter || !preferredPlacementDescriptor.IsAtTarget ? (preferredPlacementDescriptor.IsAtSource || preferredPlacementDescriptor.IsAtCenter || preferredPlacementDescriptor.IsAtTarget || preferredPlacementDescriptor.IsAtSourcePort || preferredPlacementDescriptor.IsAtTargetPort) : false;
			// Likewise, left, right and on-edge together mean no side preference.
			bool hasSidePreference = !preferredPlacementDescriptor.IsLeftOfEdge || !preferredPlacementDescriptor.IsRightOfEdge || !preferredPlacementDescriptor.IsOnEdge ? (preferredPlacementDescriptor.IsLeftOfEdge || preferredPlacementDescriptor.IsRightOfEdge || preferredPlacementDescriptor.IsOnEdge) : false;
			if (hasAlongEdgePreference && hasSidePreference)
			{
				double alongEdgeScore = GetAlongEdgeScore(graph, edge, candidate, preferredPlacementDescriptor);
				double sideScore = GetSideOfEdgeScore(graph, edge, candidate, preferredPlacementDescriptor);
				// The side counts twice: an along-edge score of 0.4 and a side score of 1.0 give
				// (0.4 + 2.0) / 3 = 0.8.
				return (alongEdgeScore + 2.0 * sideScore) / 3.0;
			}
			if (hasAlongEdgePreference)
			{
				return GetAlongEdgeScore(graph, edge, candidate, preferredPlacementDescriptor);
			}
			if (hasSidePreference)
			{
				return GetSideOfEdgeScore(graph, edge, candidate, preferredPlacementDescriptor);
			}
			return 1.0;
		}
		return 0.0;
	}

	/// <summary>
	/// Starts from 1 and multiplies in distance over maxDistance for each preferred anchor closer
	/// than maxDistance, then returns 1 minus the product, so nearer anchors raise the score.
	/// Example: maxDistance 200 and a source halo 50 away give 1 - 0.25 = 0.75. An anchor at or
	/// beyond maxDistance leaves the product unchanged. A port within 5 or a halo within 10 returns
	/// 1 at once.
	/// </summary>
	private double GetAlongEdgeScore(LayoutGraph graph, Edge edge, LabelCandidate candidate, PreferredPlacementDescriptor descriptor)
	{
		double score = 1.0;
		double nearThreshold = 10.0;
		double maxDistance = GetPlacementDistance(graph, edge, descriptor, placementDistances);
		YOrientedRectangle box = candidate.Box;
		if (descriptor.IsAtSourcePort)
		{
			// The port is the first point of the path clipped on the node bounds, or the source
			// point when clipping leaves no points.
			YPointPath sourcePath = LayoutGraphUtilities.ClipEdgePathOnBounds(graph.GetEdgeLayout(edge), graph.GetNodeLayout(edge.Source), graph.GetNodeLayout(edge.Target), 0.0);
			YPoint sourcePort = ((sourcePath.Length() > 0) ? sourcePath.First : graph.GetSourcePointAbs(edge));
			double sourcePortDistance = OrientedRectangleDistances.OrientedRectanglePointDistance(box, sourcePort);
			if (Math.Abs(sourcePortDistance) <= 5.0)
			{
				return 1.0;
			}
			if (sourcePortDistance < maxDistance)
			{
				score *= sourcePortDistance / maxDistance;
			}
		}
		if (descriptor.IsAtTargetPort)
		{
			YPointPath targetPath = LayoutGraphUtilities.ClipEdgePathOnBounds(graph.GetEdgeLayout(edge), graph.GetNodeLayout(edge.Source), graph.GetNodeLayout(edge.Target), 0.0);
			YPoint targetPort = ((targetPath.Length() > 0) ? targetPath.Last : graph.GetTargetPointAbs(edge));
			double targetPortDistance = OrientedRectangleDistances.OrientedRectanglePointDistance(box, targetPort);
			if (Math.Abs(targetPortDistance) <= 5.0)
			{
				return 1.0;
			}
			if (targetPortDistance < maxDistance)
			{
				score *= targetPortDistance / maxDistance;
			}
		}
		if (descriptor.IsAtSource)
		{
			double sourceDistance = OrientedRectangleDistances.OrientedRectangleDistance(NodeHalo.GetHaloBox(graph, edge.Source), box);
			if (sourceDistance <= nearThreshold)
			{
				return 1.0;
			}
			if (sourceDistance < maxDistance)
			{
				score *= sourceDistance / maxDistance;
			}
		}
		if (descriptor.IsAtTarget)
		{
			double targetDistance = OrientedRectangleDistances.OrientedRectangleDistance(NodeHalo.GetHaloBox(graph, edge.Target), box);
			if (targetDistance <= nearThreshold)
			{
				return 1.0;
			}
			if (targetDistance < maxDistance)
			{
				score *= targetDistance / maxDistance;
			}
		}
		if (descriptor.IsAtCenter)
		{
			YPointPath path = graph.GetPath(edge);
			// Picks the segment at index floor((Length() - 1) / 2); for a Length of 2 that is
			// segment 0, whose midpoint is the middle of a straight edge.
			int index = LangSupport.TruncateToInt(Math.Floor((path.Length() - 1) * 0.5));
			LineSegment lineSegment = path.GetLineSegment(index);
			YPoint midPoint = YPoint.MidPoint(lineSegment.FirstEndPoint, lineSegment.SecondEndPoint);
			double centerDistance = OrientedRectangleDistances.OrientedRectanglePointDistance(box, midPoint);
			if (centerDistance < maxDistance)
			{
				score *= centerDistance / maxDistance;
			}
		}
		return 1.0 - score;
	}

	/// <summary>
	/// For paths with several segments, the best segment wins. A segment that is near the box,
	/// shares its range and lies on the preferred side scores 1 when parallel to the box and 0.5
	/// otherwise; the result is 0 when no segment qualifies. A single-segment path scores 1 or 0 by
	/// side alone, without the distance or range test.
	/// </summary>
	private double GetSideOfEdgeScore(LayoutGraph graph, Edge edge, LabelCandidate candidate, PreferredPlacementDescriptor descriptor)
	{
		YPointPath path = graph.GetPath(edge);
		if (path.LineSegmentCount > 1)
		{
			double score = 0.0;
			int segmentIndex = 0;
			// A DistanceToEdge of 10 gives a limit of 11.02; a negative one falls back to 40.
			double distanceLimit = descriptor.DistanceToEdge < 0.0 ? 40.0 : descriptor.DistanceToEdge + 1.02;
			ILineSegmentCursor lineSegmentCursor = path.LineSegments();
			while (lineSegmentCursor.Ok)
			{
				LineSegment lineSegment = lineSegmentCursor.LineSegment;
				if (OrientedRectangleDistances.OrientedRectangleSegmentDistance(candidate.Box, lineSegment) < distanceLimit && OverlapsRange(candidate.BoundingBox, lineSegment) && IsOnPreferredSide(candidate, lineSegment))
				{
					if (IsParallel(lineSegment, candidate))
					{
						score = Math.Max(score, 1.0);
					}
					else
					{
						score = Math.Max(score, 0.5);
					}
				}
				lineSegmentCursor.Next();
				segmentIndex++;
			}
			return score;
		}
		if (!IsOnPreferredSide(candidate, path.GetLineSegment(0)))
		{
			return 0.0;
		}
		return 1.0;
	}

	/// <summary>
	/// Checks whether the rectangle and the segment's bounding box share a y range or an x range. A
	/// near-vertical segment counts only the y range and a near-horizontal one only the x range.
	/// Example: a vertical segment at x 100 from y 0 to 50 matches a rectangle spanning y 40 to 60,
	/// wherever that rectangle lies in x.
	/// </summary>
	private static bool OverlapsRange(YRectangle rectangle, LineSegment segment)
	{
		YRectangle boundingBox = segment.BoundingBox;
		// Touching counts when the rectangle starts before the segment's box, but not when it
		// starts after it.
		bool overlapsVertically = ((!(rectangle.Y < boundingBox.Y)) ? (boundingBox.Y + boundingBox.Height > rectangle.Y) : (rectangle.Y + rectangle.Height >= boundingBox.Y));
		bool overlapsHorizontally = ((!(rectangle.X < boundingBox.X)) ? (boundingBox.X + boundingBox.Width > rectangle.X) : (rectangle.X + rectangle.Width >= boundingBox.X));
		if (boundingBox.Width < Tolerance)
		{
			return overlapsVertically;
		}
		if (boundingBox.Height < Tolerance)
		{
			return overlapsHorizontally;
		}
		return overlapsVertically || overlapsHorizontally;
	}

	/// <summary>
	/// Compares the segment with the box's reading direction, which is the up vector turned by 90
	/// degrees. An angle within 0.51 degrees of 0, 180 or 360 counts as parallel. A box whose up
	/// vector is (0, -1) counts as parallel to every segment.
	/// </summary>
	private static bool IsParallel(LineSegment segment, LabelCandidate candidate)
	{
		YOrientedRectangle box = candidate.Box;
		if (box.UpX == 0.0 && box.UpY == -1.0)
		{
			return true;
		}
		double angle = Geom.ToDegrees(YVector.Angle(segment.ToYVector(), new YVector(0.0 - box.UpY, box.UpX)));
		if (!(angle < Tolerance) && !(Math.Abs(angle - 180.0) < Tolerance))
		{
			return Math.Abs(angle - 360.0) < Tolerance;
		}
		return true;
	}

	/// <summary>
	/// Labels not owned by an edge always pass. A box that intersects the segment passes only for
	/// an on-edge preference; otherwise the side is found from the box center.
	/// </summary>
	private static bool IsOnPreferredSide(LabelCandidate candidate, LineSegment segment)
	{
		if (!(candidate.Owner is IEdgeLabelLayout))
		{
			return true;
		}
		PreferredPlacementDescriptor preferredPlacementDescriptor = ((IEdgeLabelLayout)candidate.Owner).PreferredPlacementDescriptor;
		YOrientedRectangle box = candidate.Box;
		YPoint center = box.Center;
		bool pointsLeft = segment.DeltaX < 0.0;
		bool pointsRight = segment.DeltaX > 0.0;
		// A segment whose y change stays within 0.51 either way counts as horizontal and takes the
		// first branch below.
		bool pointsUp = segment.DeltaY < -0.51;
		bool pointsDown = segment.DeltaY > Tolerance;
		bool isHorizontal = !pointsUp && !pointsDown;
		bool isSideRelativeToEdgeFlow = preferredPlacementDescriptor.IsSideRelativeToEdgeFlow;
		bool isSideAbsoluteWithLeftInNorth = preferredPlacementDescriptor.IsSideAbsoluteWithLeftInNorth;
		bool isSideAbsoluteWithRightInNorth = preferredPlacementDescriptor.IsSideAbsoluteWithRightInNorth;
		bool isLeftOfEdge = preferredPlacementDescriptor.IsLeftOfEdge;
		bool isRightOfEdge = preferredPlacementDescriptor.IsRightOfEdge;
		bool isOnEdge = preferredPlacementDescriptor.IsOnEdge;
		if (YOrientedRectangle.Intersects(box, segment, -1.02))
		{
			return isOnEdge;
		}
		// Smaller y is the north side. With the left side absolute in the north, a left preference
		// wants the center above the segment's y. With edge-flow sides, left means above when the
		// segment runs toward larger x and below when it runs toward smaller x. Right mirrors
		// these rules. A horizontal segment with no x change satisfies no edge-flow rule.
		if (isHorizontal)
		{
			double y = segment.FirstEndPoint.Y;
			double y2 = center.Y;
			if ((isLeftOfEdge && isSideAbsoluteWithLeftInNorth && y2 < y) || (isLeftOfEdge && isSideAbsoluteWithRightInNorth && y2 > y) || (isLeftOfEdge && isSideRelativeToEdgeFlow && pointsRight && y2 < y) || (isLeftOfEdge && isSideRelativeToEdgeFlow && pointsLeft && y2 > y) || (isRightOfEdge && isSideAbsoluteWithLeftInNorth && y2 > y) || (isRightOfEdge && isSideAbsoluteWithRightInNorth && y2 < y) || (isRightOfEdge && isSideRelativeToEdgeFlow && pointsRight && !(y2 <= y)) || (isRightOfEdge && isSideRelativeToEdgeFlow && pointsLeft && y2 < y))
			{
				return true;
			}
			return false;
		}
		YPoint upperPoint = (pointsUp ? segment.FirstEndPoint : segment.SecondEndPoint);
		YPoint lowerPoint = (pointsUp ? segment.SecondEndPoint : segment.FirstEndPoint);
		// The direction passed always runs toward smaller y: the segment itself when it points up,
		// reversed when it points down. For a vertical segment a positive sign means the center
		// has the smaller x, e.g. start (0,0), end (0,-10), center (-5,0).
		int orientation = OrientationSign(upperPoint.X, upperPoint.Y, lowerPoint.X, lowerPoint.Y, center.X, center.Y);
		// The positive side accepts left with either absolute mode, left with edge flow on an
		// upward segment, or right with edge flow on a downward one. The other branch, which also
		// takes a sign of 0, mirrors this with left and right swapped.
		if (orientation > 0)
		{
			if ((!isSideAbsoluteWithLeftInNorth || !isLeftOfEdge) && (!isSideAbsoluteWithRightInNorth || !isLeftOfEdge) && (!isSideRelativeToEdgeFlow || !pointsUp || !isLeftOfEdge) && (!isSideRelativeToEdgeFlow || !pointsDown || !isRightOfEdge))
			{
				return false;
			}
		}
		else if ((!isSideAbsoluteWithLeftInNorth || !isRightOfEdge) && (!isSideAbsoluteWithRightInNorth || !isRightOfEdge) && (!isSideRelativeToEdgeFlow || !pointsUp || !isRightOfEdge) && (!isSideRelativeToEdgeFlow || !pointsDown || !isLeftOfEdge))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the sign of pointX·endY − pointY·endX after shifting the start to the origin; with
	/// start (0,0) and end (10,0), the point (0,-5) gives 1 and (0,5) gives -1. Collinear points
	/// are ordered along the line instead: behind the start gives -1, from the start to the end 0,
	/// beyond the end 1, as for (-5,0), (5,0) and (15,0).
	/// </summary>
	internal static int OrientationSign(double startX, double startY, double endX, double endY, double pointX, double pointY)
	{
		endX -= startX;
		endY -= startY;
		pointX -= startX;
		pointY -= startY;
		double value = pointX * endY - pointY * endX;
		if (value == 0.0)
		{
			value = pointX * endX + pointY * endY;
			if (value > 0.0)
			{
				pointX -= endX;
				pointY -= endY;
				value = pointX * endX + pointY * endY;
				if (value < 0.0)
				{
					value = 0.0;
				}
			}
		}
		if (value < 0.0)
		{
			return -1;
		}
		if (!(value > 0.0))
		{
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Runs once from the constructor after indexing and stores both precomputed scores at each
	/// candidate's slot.
	/// </summary>
	private void CalculateScores(CandidateProviderBase[] providers, LayoutGraph graph)
	{
		for (int i = 0; i < providers.Length; i++)
		{
			ICursor cursor = providers[i].GetCandidateList().Cursor();
			while (cursor.Ok)
			{
				LabelCandidate labelCandidate = (LabelCandidate)cursor.Current;
				int index = LangSupport.ConvertToInt32((IConvertible)candidateIndices[labelCandidate]);
				edgeDistanceScores[index] = GetEdgeDistanceScore(graph, labelCandidate);
				preferredPlacementScores[index] = GetPreferredPlacementScore(graph, labelCandidate);
				cursor.Next();
			}
		}
	}

	/// <summary>
	/// Numbers candidates 0, 1, 2, … across providers in array order, then in list order, and
	/// returns the total. If one candidate object is listed twice, the later index and provider
	/// replace the earlier ones in both maps.
	/// </summary>
	private int IndexCandidates(CandidateProviderBase[] providers)
	{
		int count = 0;
		for (int i = 0; i < providers.Length; i++)
		{
			CandidateProviderBase provider = providers[i];
			ICursor cursor = provider.GetCandidateList().Cursor();
			while (cursor.Ok)
			{
				LabelCandidate labelCandidate = (LabelCandidate)cursor.Current;
				candidateIndices[labelCandidate] = count++;
				candidateProviders[labelCandidate] = provider;
				cursor.Next();
			}
		}
		return count;
	}

	/// <summary>
	/// Adds the overlap of the candidate's box with the given bounds to its node sum; GetProfit
	/// drops the node term once that sum exceeds 1.
	/// </summary>
	internal virtual void AddNodeOverlap(LabelCandidate candidate, Node node, YRectangle bounds)
	{
		int index = LangSupport.ConvertToInt32((IConvertible)candidateIndices[candidate]);
		double overlap = OverlapCalculator.ComputeOverlapWithRectangle(candidate.Box, bounds);
		nodeOverlaps[index] += overlap;
	}

	/// <summary>
	/// Measures the given box rather than the candidate's own box, and adds the result to the label
	/// sum.
	/// </summary>
	internal virtual void AddOrientedOverlap(LabelCandidate candidate, YOrientedRectangle box, YRectangle bounds)
	{
		int index = LangSupport.ConvertToInt32((IConvertible)candidateIndices[candidate]);
		double overlap = OverlapCalculator.ComputeOverlapWithRectangle(box, bounds);
		labelOverlaps[index] += overlap;
	}

	/// <summary>
	/// Adds how much the candidate's overlap grows when the node's bounds change from old to new; a
	/// shrinking overlap subtracts, and a negative sum makes the factor in GetProfit exceed 1.
	/// </summary>
	internal virtual void AddNodeOverlapChange(LabelCandidate candidate, Node node, YRectangle oldBounds, YRectangle newBounds)
	{
		int index = LangSupport.ConvertToInt32((IConvertible)candidateIndices[candidate]);
		YOrientedRectangle box = candidate.Box;
		double oldOverlap = OverlapCalculator.ComputeOverlapWithRectangle(box, oldBounds);
		double newOverlap = OverlapCalculator.ComputeOverlapWithRectangle(box, newBounds);
		nodeOverlapChanges[index] += newOverlap - oldOverlap;
	}

	/// <summary>
	/// Overlap with a segment of the label's own edge counts half: 0.4 adds 0.2, while 0.4 on any
	/// other edge adds 0.4.
	/// </summary>
	internal virtual void AddEdgeDistance(LabelCandidate candidate, Edge edge, LineSegment segment)
	{
		int index = LangSupport.ConvertToInt32((IConvertible)candidateIndices[candidate]);
		double overlap = OverlapCalculator.ComputeSegmentOverlap(candidate.Box, segment);
		if (candidate.Owner != null && candidate.Owner is IEdgeLabelLayout)
		{
			IEdgeLabelLayout edgeLabelLayout = (IEdgeLabelLayout)candidate.Owner;
			if (edge.Graph != null && edge.Graph is LayoutGraph)
			{
				Edge owner = ((LayoutGraph)edge.Graph).GetOwner(edgeLabelLayout);
				if (edge.Equals(owner))
				{
					overlap /= 2.0;
				}
			}
		}
		edgeOverlaps[index] += overlap;
	}

	/// <summary>
	/// Edge labels take the full segment overlap and node labels about a third (0.6 adds 0.198);
	/// labels with other owner types add nothing.
	/// </summary>
	internal virtual void AddLabelSegmentOverlap(LabelCandidate candidate, YOrientedRectangle box, LineSegment segment)
	{
		double overlap = OverlapCalculator.ComputeSegmentOverlap(box, segment);
		int index = LangSupport.ConvertToInt32((IConvertible)candidateIndices[candidate]);
		if (candidate.Owner is IEdgeLabelLayout)
		{
			labelOverlaps[index] += overlap;
		}
		else if (candidate.Owner is INodeLabelLayout)
		{
			labelOverlaps[index] += overlap * 0.33;
		}
	}

	/// <summary>
	/// Only pairs with an overlap above 0.5 are penalized, each label by 0.1; about ten such
	/// penalties alone take that label's overlap factor to 0.
	/// </summary>
	internal virtual void PenalizeLabelPair(LabelCandidate first, LabelCandidate second, double overlap)
	{
		if (overlap > 0.5)
		{
			labelOverlaps[LangSupport.ConvertToInt32((IConvertible)candidateIndices[first])] += 0.1;
			labelOverlaps[LangSupport.ConvertToInt32((IConvertible)candidateIndices[second])] += 0.1;
		}
	}

	/// <summary>
	/// Returns 0 when no provider lists any candidate.
	/// </summary>
	private double GetMaxCandidateArea(CandidateProviderBase[] providers)
	{
		double maxArea = 0.0;
		for (int i = 0; i < providers.Length; i++)
		{
			YList candidates = providers[i].GetCandidateList();
			if (!candidates.IsEmpty())
			{
				IToggleable iterator = candidates.GetForwardIterator();
				while (iterator.IsEnabled())
				{
					LabelCandidate labelCandidate = (LabelCandidate)iterator.GetValue();
					double area = labelCandidate.Box.Height * labelCandidate.Box.Width;
					if (area > maxArea)
					{
						maxArea = area;
					}
				}
			}
		}
		return maxArea;
	}

	// The weight setters MISLabelingBase calls with a row of its strategy weights; each sets the
	// weight of this model that the row's column stands for (the column a strategy raises is the
	// one its name in OptimizationStrategy says: NodeOverlap raises placement, LabelOverlap the
	// penalty, EdgeOverlap the quality and PreferredPlacement the solidity column).
	public virtual void SetPlacementWeight(double weight) { NodeOverlapWeight = weight; }

	public virtual void SetQualityWeight(double weight) { EdgeOverlapWeight = weight; }

	public virtual void SetPenaltyWeight(double weight) { LabelOverlapWeight = weight; }

	public virtual void SetDistanceWeight(double weight) { EdgeDistanceWeight = weight; }

	public virtual void SetSolidityWeight(double weight) { PreferredPlacementWeight = weight; }

	/// <summary>
	/// The candidate-count term is one over the size of the provider's list, times this weight.
	/// </summary>
	public virtual void SetAmbiguityWeight(double weight) { CandidateCountWeight = weight; }

	public virtual void SetOverlapWeight(double weight) { NodeOverlapChangeWeight = weight; }

	/// <summary>
	/// The label-size term is the candidate's area over maxCandidateArea, times this weight.
	/// </summary>
	public virtual void SetProximityWeight(double weight) { LabelSizeWeight = weight; }

	public virtual void SetBalanceWeight(double weight) { CustomProfitWeight = weight; }

	/// <summary>
	/// The share of the chained profit model's profit in the result (<see cref="ModelStrength"/>,
	/// kept between 0 and 1).
	/// </summary>
	public virtual void SetCustomProfitRatio(double ratio) { ModelStrength = ratio; }

	/// <summary>
	/// Passing null turns the blend off again; otherwise GetProfit calls this model for each
	/// candidate while ModelStrength is above 0.
	/// </summary>
	public virtual void SetChainedProfitModel(IProfitModel profitModel)
	{
		chainedProfitModel = profitModel;
	}
}
