/*
 * Declares one member that returns an OZS from UIS, VAS and GZS arguments; GZS extends OZS.
 */
namespace A
{
	internal interface GNS
	{
		OZS NE(UIS S, VAS P, GZS L);
	}
}
