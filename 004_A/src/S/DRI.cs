/*
 * Declares one void method, Cm, taking a DRb.
 */
namespace S
{
	internal interface DRI
	{
		void Cm(DRb p0);
	}
}
