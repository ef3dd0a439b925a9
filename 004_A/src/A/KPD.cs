/*
 * Internal contract with one method returning a double from a DOD and a WED.
 */
namespace A
{
	internal interface KPD
	{
		double Z(DOD I, WED Q);
	}
}
