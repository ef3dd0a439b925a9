/*
 * Extends Av with a read-only property that exposes a single Ahs element.
 */
namespace E
{
	internal interface IElementHolder : Av
	{
		Ahs Element { get; }
	}
}
