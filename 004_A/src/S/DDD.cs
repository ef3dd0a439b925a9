/*
 * Declares one method, wR, taking a DDe and a DDK.
 */
namespace S
{
	internal interface DDD
	{
		void wR(DDe p0, DDK p1);
	}
}
