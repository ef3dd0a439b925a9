using System;

namespace zaldaNia.Layout
{
	/// <summary>
	/// A set of directions in which an edge may leave a node through a port. The low four bits
	/// are sides of the node (as in <see cref="PortSide"/>); the high four bits are sides
	/// relative to the main flow of a layout, which the layout maps to node sides by its
	/// orientation.
	/// </summary>
	[Flags]
	public enum PortDirections
	{
		/// <summary>The top side.</summary>
		North = 1,

		/// <summary>The bottom side.</summary>
		South = 2,

		/// <summary>The right side.</summary>
		East = 4,

		/// <summary>The left side.</summary>
		West = 8,

		/// <summary>The side the flow comes from (north for a top-to-bottom layout).</summary>
		AgainstTheFlow = 16,

		/// <summary>The side the flow goes to (south for a top-to-bottom layout).</summary>
		WithTheFlow = 32,

		/// <summary>The left side seen along the flow (east for a top-to-bottom layout).</summary>
		LeftInFlow = 64,

		/// <summary>The right side seen along the flow (west for a top-to-bottom layout).</summary>
		RightInFlow = 128,

		/// <summary>All directions.</summary>
		Any = North | South | East | West | AgainstTheFlow | WithTheFlow | LeftInFlow | RightInFlow,
	}
}
