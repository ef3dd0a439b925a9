using System;

namespace zaldaNia.Layout
{
	/// <summary>
	/// The main direction of the edges of a drawing (<see cref="LayoutGraphUtilities.DetermineEdgeFlowDirection"/>);
	/// the values match those of <see cref="LayoutOrientation"/>.
	/// </summary>
	public enum EdgeFlow : sbyte
	{
		/// <summary>No direction dominates.</summary>
		None = -1,

		/// <summary>The edges run downwards.</summary>
		TopToBottom = 0,

		/// <summary>The edges run to the right.</summary>
		LeftToRight = 1,

		/// <summary>The edges run upwards.</summary>
		BottomToTop = 2,

		/// <summary>The edges run to the left.</summary>
		RightToLeft = 3,
	}

	/// <summary>
	/// Which extent is fixed when rectangles are arranged in several rows
	/// (<see cref="LayoutGraphUtilities.ArrangeRectangleMultiRows"/>).
	/// </summary>
	public enum MultiRowConstraint : sbyte
	{
		/// <summary>Neither; the preferred width and height are weighed against each other.</summary>
		None = 0,

		/// <summary>The preferred width is a limit.</summary>
		Width = 1,

		/// <summary>The preferred height is a limit.</summary>
		Height = 2,
	}

	/// <summary>
	/// How rectangles are aligned within their row; the values match those of
	/// <see cref="Tree.FillStyle"/>.
	/// </summary>
	public enum RowAlignment : sbyte
	{
		/// <summary>At the start of the row.</summary>
		Leading = 1,

		/// <summary>At the end of the row.</summary>
		Trailing = 2,

		/// <summary>Spread over the whole row.</summary>
		Justified = 3,

		/// <summary>In the middle of the row.</summary>
		CenteredInRows = 4,
	}

	/// <summary>
	/// How node layouts are aligned to each other (<see cref="LayoutGraphUtilities.AlignNodeLayouts"/>).
	/// </summary>
	public enum NodeAlignment : sbyte
	{
		/// <summary>At their left (or top) sides.</summary>
		Leading = 0,

		/// <summary>At their centers.</summary>
		Center = 1,

		/// <summary>At their right (or bottom) sides.</summary>
		Trailing = 2,

		/// <summary>With equal gaps between them.</summary>
		Distributed = 3,
	}

	/// <summary>
	/// How a <see cref="ComponentLayout"/> arranges the components. The low five bits hold the
	/// arrangement, the bits above modify it.
	/// </summary>
	[Flags]
	public enum ComponentArrangementStyles : sbyte
	{
		/// <summary>The components stay where the core layout put them.</summary>
		None = 0,

		/// <summary>In rows, with the preferred aspect ratio.</summary>
		Rows = 1,

		/// <summary>In one row.</summary>
		SingleRow = 2,

		/// <summary>In one column.</summary>
		SingleColumn = 3,

		/// <summary>Packed into a rectangle.</summary>
		PackedRectangle = 4,

		/// <summary>Packed into a rectangle, more compactly.</summary>
		PackedCompactRectangle = 5,

		/// <summary>Packed into a circle.</summary>
		PackedCircle = 6,

		/// <summary>Packed into a circle, more compactly.</summary>
		PackedCompactCircle = 7,

		/// <summary>In several rows.</summary>
		MultiRows = 8,

		/// <summary>In several rows, compacted.</summary>
		MultiRowsCompact = 9,

		/// <summary>In several rows within the preferred height.</summary>
		MultiRowsHeightConstrained = 10,

		/// <summary>In several rows within the preferred height, compacted.</summary>
		MultiRowsHeightConstrainedCompact = 11,

		/// <summary>In several rows within the preferred width.</summary>
		MultiRowsWidthConstrained = 12,

		/// <summary>In several rows within the preferred width, compacted.</summary>
		MultiRowsWidthConstrainedCompact = 13,

		/// <summary>Keep the components' order or positions from before the layout.</summary>
		ModifierAsIs = 32,

		/// <summary>Remove overlaps between the components.</summary>
		ModifierNoOverlap = 64,
	}

	/// <summary>
	/// Which point of a node a <see cref="FixNodeLayoutStage"/> keeps in place.
	/// </summary>
	public enum FixPointPolicy : sbyte
	{
		/// <summary>The center.</summary>
		Center = 0,

		/// <summary>The upper left corner.</summary>
		UpperLeft = 1,

		/// <summary>The upper right corner.</summary>
		UpperRight = 2,

		/// <summary>The lower right corner.</summary>
		LowerRight = 3,

		/// <summary>The lower left corner.</summary>
		LowerLeft = 4,
	}

	/// <summary>
	/// How a <see cref="SelfLoopRouter"/> routes self-loops.
	/// </summary>
	public enum SelfLoopStyle : sbyte
	{
		/// <summary>With orthogonal segments.</summary>
		Orthogonal = 0,

		/// <summary>With rounded corners.</summary>
		Rounded = 1,
	}

	/// <summary>
	/// What <see cref="Swimlanes.ArrangeSwimlanes"/> weighs when it orders the swimlanes.
	/// </summary>
	public enum SwimlanesMode
	{
		/// <summary>The edges between the lanes, in all directions.</summary>
		AllEdgeDirections = 0,

		/// <summary>The lanes' shared ancestor group nodes, i.e. how the lanes are used together.</summary>
		MeasureLaneUsage = 1,

		/// <summary>Both of the above.</summary>
		Mixed = 2,
	}
}
