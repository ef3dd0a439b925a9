/*
 * Declares an internal contract of two double methods and two methods that return LIL.
 */
namespace A
{
	internal interface MIL
	{
		double J();

		double Z();

		LIL Q();

		LIL F();
	}
}
