using System;

namespace zaldaNia.Layout
{
	/// <summary>
	/// The positions a <see cref="DiscreteNodeLabelLayoutModel"/> offers around and inside a node.
	/// The compass positions lie outside the node, the others inside; a mask combines several.
	/// </summary>
	[Flags]
	public enum DiscreteNodeLabelPositions
	{
		/// <summary>Above the node.</summary>
		North = 1,

		/// <summary>Below the node.</summary>
		South = 2,

		/// <summary>Right of the node.</summary>
		East = 4,

		/// <summary>Left of the node.</summary>
		West = 8,

		/// <summary>Above the node's upper left corner.</summary>
		Northwest = 16,

		/// <summary>Above the node's upper right corner.</summary>
		Northeast = 32,

		/// <summary>Below the node's lower left corner.</summary>
		Southwest = 64,

		/// <summary>Below the node's lower right corner.</summary>
		Southeast = 128,

		/// <summary>In the middle of the node.</summary>
		Center = 256,

		/// <summary>Inside, at the middle of the top side.</summary>
		TopCenter = 512,

		/// <summary>Inside, at the middle of the bottom side.</summary>
		BottomCenter = 1024,

		/// <summary>Inside, at the middle of the left side.</summary>
		LeftCenter = 2048,

		/// <summary>Inside, at the middle of the right side.</summary>
		RightCenter = 4096,

		/// <summary>Inside, in the upper left corner.</summary>
		TopLeft = 8192,

		/// <summary>Inside, in the upper right corner.</summary>
		TopRight = 16384,

		/// <summary>Inside, in the lower left corner.</summary>
		BottomLeft = 32768,

		/// <summary>Inside, in the lower right corner.</summary>
		BottomRight = 65536,

		/// <summary>All positions inside the node.</summary>
		InternalMask = Center | TopCenter | BottomCenter | LeftCenter | RightCenter | TopLeft | TopRight | BottomLeft | BottomRight,
	}

	/// <summary>
	/// The positions a <see cref="DiscreteEdgeLabelLayoutModel"/> offers along an edge: near the
	/// source, in the middle or near the target, each on one side of the edge (head or tail) or
	/// on it (center). A mask combines several.
	/// </summary>
	[Flags]
	public enum DiscreteEdgeLabelPositions
	{
		/// <summary>Near the source, on the head side.</summary>
		SourceHead = 1,

		/// <summary>In the middle, on the head side.</summary>
		Head = 2,

		/// <summary>Near the target, on the head side.</summary>
		TargetHead = 4,

		/// <summary>Near the source, on the tail side.</summary>
		SourceTail = 8,

		/// <summary>In the middle, on the tail side.</summary>
		Tail = 16,

		/// <summary>Near the target, on the tail side.</summary>
		TargetTail = 32,

		/// <summary>Near the source, on the edge.</summary>
		SourceCenter = 64,

		/// <summary>In the middle, on the edge.</summary>
		Center = 128,

		/// <summary>Near the target, on the edge.</summary>
		TargetCenter = 256,

		/// <summary>The six positions beside the edge.</summary>
		SixPos = SourceHead | Head | TargetHead | SourceTail | Tail | TargetTail,
	}

	/// <summary>
	/// Where a <see cref="SliderEdgeLabelLayoutModel"/> lets a label slide along its edge.
	/// </summary>
	public enum SliderMode : sbyte
	{
		/// <summary>On the edge.</summary>
		Center = 0,

		/// <summary>Beside the edge, on one side.</summary>
		Side = 1,

		/// <summary>Beside the edge, on either side.</summary>
		Released = 2,
	}
}
