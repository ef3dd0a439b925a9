/*
 * Internal contract of four void methods pairing a WIQ with WIQ or VDM arrays.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal interface KCD
	{
		void IQ(WIQ I, WIQ[] Q);

		void QQ(WIQ[] I, WIQ Q);

		void DQ(WIQ I, VDM[] Q, VDM[] D);

		void MQ(WIQ I, VDM[] Q, VDM[] D);
	}
}
