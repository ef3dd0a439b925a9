/*
 * Extends IVisitorHost with write-only Configuration and Source inputs, a readable Yo result and
 * two readable YG maps.
 */
namespace E
{
	internal interface IConfigurableHandler : IVisitorHost
	{
		Yo Result { get; }
		Aop Configuration { set; }
		Yj Source { set; }
		YG PrimaryMap { get; }
		YG SecondaryMap { get; }
	}
}
