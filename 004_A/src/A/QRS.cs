/*
 * Declares one member that maps a KSE to a WVE.
 */
namespace A
{
	internal interface QRS
	{
		WVE S(KSE S);
	}
}
