/*
 * Named constants for layout options: traversal and sort order, transform kinds, port sides,
 * grouping, element categories and direction sets. Only AxisFlags and DirectionFlags carry the
 * Flags attribute, and SideMask gives each side its own bit.
 */
namespace zaldaNia.jalsaTro.Algorithms.Internal
{
	public enum TraversalOrder
	{
		Forward = 0,
		Backward = 1,
	}

	public enum TransformOperation
	{
		MirrorXAxis = 0,
		MirrorYAxis = 1,
		Rotate = 2,
		Scale = 3,
		Translate = 4,
	}

	public enum PortSpacing : sbyte
	{
		None = 0,
		Half = 2,
		Full = 4,
	}

	public enum SortOrder : sbyte
	{
		Ascending = 0,
		Descending = 1,
	}

	public enum PortSide : sbyte
	{
		Any = 0,
		North = 1,
		South = 2,
		East = 3,
		West = 4,
	}

	public enum SideMask : sbyte
	{
		None = 0,
		North = 1,
		East = 2,
		South = 4,
		West = 8,
	}

	public enum GroupingMode : sbyte
	{
		None = 0,
		Inner = 2,
		Outer = 1,
		Both = 3,
		Mixed = 5,
		Undefined = -1,
	}

	public enum ElementCategory : sbyte
	{
		Node = 0,
		Edge = 1,
		NodeLabel = 2,
		EdgeLabel = 3,
		Port = 4,
		Group = 5,
		Bend = 6,
		Other = 7,
	}

	public enum LayoutDirection : sbyte
	{
		Horizontal = 0,
		Vertical = 1,
		Both = 2,
	}

	[System.Flags]
	public enum AxisFlags : sbyte
	{
		Horizontal = 1,
		Vertical = 2,
	}

	internal enum MarkState : short
	{
		Clear = 0,
		Set = 1,
	}

	/// <summary>
	/// The bit order differs from SideMask: here West is 2 and East is 4, and All (255) is the
	/// union of all eight single-bit values.
	/// </summary>
	[System.Flags]
	public enum DirectionFlags
	{
		North = 1,
		East = 4,
		South = 8,
		West = 2,
		NorthEast = 16,
		SouthEast = 32,
		SouthWest = 64,
		NorthWest = 128,
		All = 255,
	}
}
