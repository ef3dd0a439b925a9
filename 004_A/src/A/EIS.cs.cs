/*
 * Internal contract computing a double from a UIS and a VAS.
 */
namespace A
{

	internal interface EIS
	{
		double D(UIS S, VAS P);
	}
}
