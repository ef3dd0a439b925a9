/*
 * Declares one method that returns a Dp for a given Dp argument.
 */
namespace l
{
	internal interface nOw
	{
		Dp es(Dp p0);
	}
}
