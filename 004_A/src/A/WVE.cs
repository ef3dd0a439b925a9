/*
 * Declares an int method, XVE lookups by int or by an ORE and an int, a void method that takes an
 * int, and T, which returns another WVE.
 */
namespace A
{
	public interface WVE
	{
		int V();
		XVE R(int S);
		XVE K(ORE S, int P);
		void F(int S);
		WVE T();
	}
}
