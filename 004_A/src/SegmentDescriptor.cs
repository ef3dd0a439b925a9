using System.Collections.Generic;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// The layout descriptor of one segment of a <see cref="SegmentedPathRequest" />: a copy of the
/// edge's descriptor, so the path search may lower its penalties for the segment without touching
/// the descriptor the edge was given.
/// </summary>
internal class SegmentDescriptor : EdgeLayoutDescriptor
{
	internal SegmentDescriptor(EdgeLayoutDescriptor descriptor)
	{
		MinimumFirstSegmentLength = descriptor.MinimumFirstSegmentLength;
		MinimumLastSegmentLength = descriptor.MinimumLastSegmentLength;
		MinimumEdgeToEdgeDistance = descriptor.MinimumEdgeToEdgeDistance;
		MinimumNodeCornerDistance = descriptor.MinimumNodeCornerDistance;
		MonotonicPathRestriction = descriptor.MonotonicPathRestriction;
		DirectGroupContentEdgeRouting = descriptor.DirectGroupContentEdgeRouting;
		if (descriptor.IntermediateRoutingPoints != null)
		{
			IntermediateRoutingPoints = new List<object>(descriptor.IntermediateRoutingPoints);
		}
		PenaltySettings = descriptor.PenaltySettings.CreateCopy();
	}
}
