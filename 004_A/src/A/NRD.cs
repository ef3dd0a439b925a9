/*
 * Internal contract with one method mapping a WIQ to a WIQ.
 */
namespace A
{
	internal interface NRD
	{
		WIQ Q(WIQ I);
	}
}
