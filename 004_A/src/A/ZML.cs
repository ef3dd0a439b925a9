/*
 * Has the same four-argument shape as ZLL (WAL, HJL, IJL, TJL) under a different interface.
 */
namespace A
{
	public interface ZML
	{
		void J(WAL W, HJL L, IJL M, TJL J);
	}
}
