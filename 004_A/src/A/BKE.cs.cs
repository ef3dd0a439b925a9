/*
 * Int-backed enumeration with two members, 0 and 1; 0 is its default.
 */
namespace A
{
	public enum BKE
	{
		S = 0,
		P = 1
	}
}
