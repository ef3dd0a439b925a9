/*
 * Public contract of two methods that share one parameter list: WAL, HJL, IJL and TJL.
 */
namespace A
{
	public interface MLL
	{
		void EL(WAL W, HJL L, IJL M, TJL J);

		void JL(WAL W, HJL L, IJL M, TJL J);
	}
}
