/*
 * Internal contract with one method that turns a WG into another WG.
 */
namespace A
{
	internal interface VHM
	{
		WG L(WG W);
	}
}
