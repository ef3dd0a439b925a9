/*
 * F takes an OFC and a DBC and returns nothing.
 */
namespace A
{
	public interface HEC
	{
		void F(OFC G, DBC M);
	}
}
