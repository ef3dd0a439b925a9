/*
 * Int-backed enumeration where S is 1 and P is 0, so default(EEE) equals P.
 */
namespace A
{
	public enum EEE
	{
		S = 1,P = 0
	}
}
