/*
 * Extends JU with one member that takes an ABE array.
 */
namespace A
{
	internal interface VSC : JU
	{
		void KE(ABE[] S);
	}
}
