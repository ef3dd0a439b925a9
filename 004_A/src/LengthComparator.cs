/*
 * Orders the segments of a channel for sorting. AssignSegmentValues must run on the channel first:
 * it stores a bend value of 0, 1 or 2 for each segment in a shared map, based on the directions of
 * the neighbouring segments on the same edge. Compare then combines that value with the segment
 * location range and the lengths of the segment extensions, in an order set by the reversed flag
 * and one of three location modes.
 */
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Layout.Router.Polyline;
using Direction = zaldaNia.Layout.Direction;

internal class LengthComparator : IComparer<object>
{
	private readonly PathSearchResult pathSearchResult;

	/// <summary>
	/// Holds the bend value for each segment; AssignSegmentValues writes it, and Compare and
	/// CompareExtensions read it.
	/// </summary>
	private readonly zaldaNia.Algorithms.IDataMap directions;

	/// <summary>
	/// When true, Compare checks bend value and extensions before location; when false, location
	/// comes first.
	/// </summary>
	private bool reversed;

	private int mode;

	private const int MODE_CENTER_SIZE = 0;

	private const int MODE_MIN_MAX = 1;

	private const int MODE_MAX_MIN = 2;

	internal const int NoSide = 0;

	internal const int FirstSide = 1;

	internal const int SecondSide = 2;

	internal LengthComparator(PathSearchResult pathSearchResult)
	{
		this.pathSearchResult = pathSearchResult;
		directions = zaldaNia.Algorithms.Util.Maps.CreateHashedDataMap();
		// The default location order is minimum, then maximum.
		mode = 1;
	}

	internal virtual bool GetReversed()
	{
		return reversed;
	}

	internal virtual void SetReversed(bool reversed)
	{
		this.reversed = reversed;
	}

	internal virtual int GetComparisonMode()
	{
		return mode;
	}

	internal virtual void SetComparisonMode(int mode)
	{
		this.mode = mode;
	}

	/// <summary>
	/// A segment gets 0 if it has no edge, has no neighbours, or has neighbours that are not
	/// opposite.
	/// </summary>
	internal virtual void AssignSegmentValues(Channel channel)
	{
		IEnumerator enumerator = channel.GetSegments().GetEnumerator();
		while (enumerator.MoveNext())
		{
			SegmentInfo segmentInfo = (SegmentInfo)enumerator.Current;
			int edgeBend = 0;
			if (segmentInfo.Edge == null)
			{
				directions.SetInt(segmentInfo, edgeBend);
				continue;
			}
			EdgeInfo edgeInfo = pathSearchResult.GetEdgeInfo(segmentInfo.Edge);
			var previousSegment = edgeInfo.GetPreviousSegment(segmentInfo);
			var nextSegment = edgeInfo.GetNextSegment(segmentInfo);
			// With both neighbours, only a reversal counts: Up then Down or Left then Right gives
			// 2, and Down then Up or Right then Left gives 1.
			if (previousSegment != null && nextSegment != null)
			{
				if (previousSegment.Direction == Direction.Up && nextSegment.Direction == Direction.Down || previousSegment.Direction == Direction.Left && nextSegment.Direction == Direction.Right)
				{
					edgeBend = 2;
				}
				else if (previousSegment.Direction == Direction.Down && nextSegment.Direction == Direction.Up || previousSegment.Direction == Direction.Right && nextSegment.Direction == Direction.Left)
				{
					edgeBend = 1;
				}
			}
			else if (previousSegment != null)
			{
				// With only a previous segment, Up or Left gives 2 and any other direction gives
				// 1.
				if (previousSegment.Direction == Direction.Up || previousSegment.Direction == Direction.Left)
				{
					edgeBend = 2;
				}
				else
				{
					edgeBend = 1;
				}
			}
			else if (nextSegment != null)
			{
				// With only a next segment the mapping is mirrored: Up or Left gives 1 and any
				// other direction gives 2.
				if (nextSegment.Direction == Direction.Up || nextSegment.Direction == Direction.Left)
				{
					edgeBend = 1;
				}
				else
				{
					edgeBend = 2;
				}
			}
			directions.SetInt(segmentInfo, edgeBend);
		}
	}

	public virtual int Compare(object edge1, object edge2)
	{
		var s1 = (SegmentInfo)edge1;
		var s2 = (SegmentInfo)edge2;
		int direction1 = directions.GetInt(s1);
		int direction2 = directions.GetInt(s2);
		// In reversed order, unequal bend values decide by value alone; equal ones fall to
		// extension lengths, then to location.
		if (GetReversed())
		{
			if (direction1 == direction2)
			{
				int dircmp = CompareExtensions(s1, s2);
				if (dircmp == 0)
				{
					return CompareLocation(s1, s2);
				}
				else
				{
					return dircmp;
				}
			}
			else
			{
				return zaldaNia.Algorithms.Util.Comparers.CompareInts(direction1, direction2);
			}
		}
		else
		{
			// In normal order, location decides; on a tie, unequal bend values decide, otherwise
			// extension lengths.
			int locationComparison = CompareLocation(s1, s2);
			if (locationComparison == 0)
			{
				if (direction1 == direction2)
				{
					return CompareExtensions(s1, s2);
				}
				else
				{
					return zaldaNia.Algorithms.Util.Comparers.CompareInts(direction1, direction2);
				}
			}
			else
			{
				return locationComparison;
			}
		}
	}

	/// <summary>
	/// Compares the locations of the given segments using mode
	/// </summary>
	/// <param name="segmentInfo1">SegmentInfo</param>
	/// <param name="segmentInfo2">SegmentInfo</param>
	/// <returns>The negative integer, zero or positive integer depending on mode</returns>
	private int CompareLocation(SegmentInfo segmentInfo1, SegmentInfo segmentInfo2)
	{
		zaldaNia.Layout.Router.Polyline.Interval range1 = segmentInfo1.LocationRange;
		zaldaNia.Layout.Router.Polyline.Interval range2 = segmentInfo2.LocationRange;
		// Each mode compares one end or measure of the ranges and breaks ties with the other; for
		// example, in min-max mode [2,6] and [2,4] tie on Min, so 6 against 4 decides.
		if (GetComparisonMode() == MODE_CENTER_SIZE)
		{
			var locationcmp = zaldaNia.Algorithms.Util.Comparers.Compare(range1.Center, range2.Center);
			if (locationcmp == 0)
			{
				return zaldaNia.Algorithms.Util.Comparers.Compare(range1.Size, range2.Size);
			}
			else
			{
				return locationcmp;
			}
		}
		else if (GetComparisonMode() == MODE_MIN_MAX)
		{
			var locationcmp = zaldaNia.Algorithms.Util.Comparers.Compare(range1.Min, range2.Min);
			if (locationcmp == 0)
			{
				return zaldaNia.Algorithms.Util.Comparers.Compare(range1.Max, range2.Max);
			}
			else
			{
				return locationcmp;
			}
		}
		else if (GetComparisonMode() == MODE_MAX_MIN)
		{
			var locationcmp = zaldaNia.Algorithms.Util.Comparers.Compare(range1.Max, range2.Max);
			if (locationcmp == 0)
			{
				return zaldaNia.Algorithms.Util.Comparers.Compare(range1.Min, range2.Min);
			}
			else
			{
				return locationcmp;
			}
		}
		// An unknown mode treats every pair as equal by location.
		return 0;
	}
	private static double GetContinuationLength(zaldaNia.Layout.Router.Polyline.Interval interval)
	{
		if (interval == null)
		{
			return 0.0;
		}
		else
		{
			return interval.Max - interval.Min;
		}
	}

	private int CompareExtensions(SegmentInfo segmentInfo1, SegmentInfo segmentInfo2)
	{
		// Only the first segment's value is read; both callers reach this method only when the two
		// values are equal.
		int direction = directions.GetInt(segmentInfo1);
		if (direction != 1 && direction != 2)
		{
			return 0;
		}
		// If both MinExtension values are null, the MaxExtension lengths are compared; otherwise
		// the MinExtension lengths are, and a null one counts as zero.
		bool nested = segmentInfo1.MinExtension == null && segmentInfo2.MinExtension == null;
		double range1;
		double range2;
		if (nested)
		{
			range1 = GetContinuationLength(segmentInfo1.MaxExtension);
			range2 = GetContinuationLength(segmentInfo2.MaxExtension);
		}
		else
		{
			range1 = GetContinuationLength(segmentInfo1.MinExtension);
			range2 = GetContinuationLength(segmentInfo2.MinExtension);
		}
		// Bend 1 keeps the length order and bend 2 negates it, so with bend 2, lengths 3 and 5
		// give the negation of comparing 3 with 5.
		if (direction == 1)
		{
			return zaldaNia.Algorithms.Util.Comparers.Compare(range1, range2);
		}
		else
		{
			return -zaldaNia.Algorithms.Util.Comparers.Compare(range1, range2);
		}
	}
}
