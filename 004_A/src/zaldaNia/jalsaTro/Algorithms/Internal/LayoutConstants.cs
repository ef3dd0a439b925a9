/*
 * Groups short and int codes for modes, directions, alignments, on/off flags and levels. The
 * direction codes run North 1, East 2, South 3, West 4, unlike the PortSide enum, where South is 2
 * and East is 3.
 */
namespace zaldaNia.jalsaTro.Algorithms.Internal
{
	internal static class LayoutConstants
	{
		public const short ModeDefault = 0;
		public const short ModeFirst = 1;
		public const short ModeSecond = 2;
		public const short ModeThird = 3;
		public const short ModeFourth = 4;
		public const short DirectionNone = 0;
		public const short DirectionNorth = 1;
		public const short DirectionEast = 2;
		public const short DirectionSouth = 3;
		public const short DirectionWest = 4;
		public const short AlignLeading = 0;
		public const short AlignCenter = 1;
		public const short AlignTrailing = 2;
		public const short FlagOff = 0;
		public const short FlagOn = 1;
		public const int LevelNone = 0;
		public const int LevelLow = 1;
		public const int LevelMedium = 2;
		public const int LevelHigh = 3;
	}
}
