/*
 * Defines five sbyte values J, A, P, e and b, numbered zero to four; cWz.u returns this type.
 */
namespace k
{
	public enum cWp : sbyte
	{
		J = 0,
		A = 1,
		P = 2,
		e = 3,
		b = 4
	}
}
