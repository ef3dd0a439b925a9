/*
 * Declares a single void method, hh, taking a DDX.
 */
namespace S
{
	internal interface DDM
	{
		void hh(DDX p0);
	}
}
