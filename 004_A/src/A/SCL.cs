/*
 * Declares an internal contract whose L maps one PNM to another.
 */
namespace A
{
	internal interface SCL
	{
		PNM L(PNM M);
	}
}
