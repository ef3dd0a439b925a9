/*
 * Public contract with a single method that accepts an NBL.
 */
namespace A
{
	public interface GBL
	{
		void W(NBL W);
	}
}
