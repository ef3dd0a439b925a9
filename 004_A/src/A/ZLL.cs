/*
 * Public contract with one method that takes a WAL, an HJL, an IJL and a TJL.
 */
namespace A
{
	public interface ZLL
	{
		void BM(WAL W, HJL L, IJL M, TJL J);
	}
}
