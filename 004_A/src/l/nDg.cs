/*
 * Declares a single parameterless void method, iy, and nothing else.
 */
namespace l
{
	internal interface nDg
	{
		void iy();
	}
}
