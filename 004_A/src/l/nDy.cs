/*
 * Declares one method returning a double from an nna and an nne.
 */
namespace l
{
	internal interface nDy
	{
		double iw(nna p0, nne p1);
	}
}
