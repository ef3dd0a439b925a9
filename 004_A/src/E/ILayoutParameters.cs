/*
 * Exposes read-only layout inputs: a location per YG key, a segment per Az item, a count, eight
 * numbered double values, an option, a mode and hY settings.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface ILayoutParameters
	{
		AAI GetLocation(YG key);
		ISegment GetSegment(Az item);
		int GetCount();
		double FirstValue { get; }
		double SecondValue { get; }
		double ThirdValue { get; }
		double FourthValue { get; }
		double FifthValue { get; }
		double SixthValue { get; }
		double SeventhValue { get; }
		double EighthValue { get; }
		AAo Option { get; }
		int Mode { get; }
		hY Settings { get; }
	}
}
