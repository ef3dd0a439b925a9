using System;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Where an edge label should preferably be placed (<see cref="PreferredPlacementDescriptor"/>).
	/// The low five bits name places along the edge, the high three bits sides of the edge; a
	/// value may combine both. No bit at all means no preference.
	/// </summary>
	[Flags]
	public enum LabelPlacements : sbyte
	{
		/// <summary>No preference: anywhere along and beside the edge.</summary>
		Anywhere = 0,

		/// <summary>Near the source node.</summary>
		AtSource = 1,

		/// <summary>Near the target node.</summary>
		AtTarget = 2,

		/// <summary>At the middle of the edge.</summary>
		AtCenter = 4,

		/// <summary>Near the source port.</summary>
		AtSourcePort = 8,

		/// <summary>Near the target port.</summary>
		AtTargetPort = 16,

		/// <summary>On the edge.</summary>
		OnEdge = 32,

		/// <summary>Left of the edge.</summary>
		LeftOfEdge = 64,

		/// <summary>Right of the edge.</summary>
		RightOfEdge = -128,
	}

	/// <summary>
	/// What the preferred side of an edge label refers to (<see cref="PreferredPlacementDescriptor.SideReference"/>).
	/// </summary>
	[Flags]
	public enum LabelSideReferences : sbyte
	{
		/// <summary>Left and right as seen along the edge from source to target.</summary>
		RelativeToEdgeFlow = 1,

		/// <summary>Absolute sides; on a horizontal segment, left is above (north of) the edge.</summary>
		AbsoluteWithLeftInNorth = 2,

		/// <summary>Absolute sides; on a horizontal segment, right is above (north of) the edge.</summary>
		AbsoluteWithRightInNorth = 4,
	}

	/// <summary>
	/// What the preferred angle of an edge label refers to (<see cref="PreferredPlacementDescriptor.AngleReference"/>).
	/// </summary>
	[Flags]
	public enum LabelAngleReferences : sbyte
	{
		/// <summary>The angle is absolute.</summary>
		Absolute = 1,

		/// <summary>The angle is relative to the direction of the edge segment.</summary>
		RelativeToEdgeFlow = 2,
	}

	/// <summary>
	/// How the angle of an edge label turns when the label lies right of the edge
	/// (<see cref="PreferredPlacementDescriptor.AngleRotationOnRightSide"/>).
	/// </summary>
	[Flags]
	public enum LabelAngleOnRightSideRotations : sbyte
	{
		/// <summary>The angle turns the same way as on the left side.</summary>
		Clockwise = 1,

		/// <summary>The angle turns the opposite way.</summary>
		CounterClockwise = 2,
	}

	/// <summary>
	/// The offset added to the angle of an edge label that lies right of the edge
	/// (<see cref="PreferredPlacementDescriptor.AngleOffsetOnRightSide"/>).
	/// </summary>
	[Flags]
	public enum LabelAngleOnRightSideOffsets : sbyte
	{
		/// <summary>No offset.</summary>
		None = 1,

		/// <summary>An offset of half a turn (180 degrees).</summary>
		Semi = 2,
	}
}
