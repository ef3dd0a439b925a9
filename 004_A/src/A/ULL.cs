/*
 * Public contract with one method that takes a WAL, an IJL and two HJL values.
 */
namespace A
{
	public interface ULL
	{
		void L(WAL W, IJL L, HJL M, HJL J);
	}
}
