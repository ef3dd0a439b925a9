/*
 * Internal contract with one method combining a DOD, WED and BLD into a TLD.
 */
namespace A
{
	internal interface BBD
	{
		TLD TQ(DOD I, WED Q, BLD D);
	}
}
