using System;

namespace zaldaNia.Layout
{
	/// <summary>
	/// The layout orientations that are mirrored when a layout is turned into its orientation
	/// (<see cref="OrientationLayout.MirrorMode"/>): one bit per <see cref="LayoutOrientation"/>.
	/// </summary>
	[Flags]
	public enum MirrorModes
	{
		/// <summary>No orientation is mirrored.</summary>
		None = 0,

		/// <summary>Mirror the top-to-bottom orientation.</summary>
		TopToBottom = 1,

		/// <summary>Mirror the right-to-left orientation.</summary>
		RightToLeft = 2,

		/// <summary>Mirror the bottom-to-top orientation.</summary>
		BottomToTop = 4,

		/// <summary>Mirror the left-to-right orientation.</summary>
		LeftToRight = 8,
	}
}
