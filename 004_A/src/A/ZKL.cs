/*
 * Declares an internal contract whose D returns a double for an LIL and a VYL.
 */
namespace A
{
	internal interface ZKL
	{
		double D(LIL M, VYL L);
	}
}
