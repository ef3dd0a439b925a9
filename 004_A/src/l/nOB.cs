/*
 * Extends ng with one void method that takes an array of Dp.
 */
namespace l
{
	internal interface nOB : ng
	{
		void Tz(Dp[] p0);
	}
}
