/*
 * Describes a segment by its start and end points, each paired with a double offset.
 */
namespace E
{
	internal interface ISegment
	{
		double StartOffset { get; }
		double EndOffset { get; }
		AAI StartPoint { get; }
		AAI EndPoint { get; }
	}
}
