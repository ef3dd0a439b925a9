/*
 * Declares one member that takes a ZIS.
 */
namespace A
{
	internal interface WVS
	{
		void K(ZIS S);
	}
}
