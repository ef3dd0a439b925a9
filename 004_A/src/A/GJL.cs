/*
 * Public contract of two methods; the second adds a VLL to the shared WAL, IJL and HJL arguments.
 */
namespace A
{
	public interface GJL
	{
		void ZL(WAL W, IJL L, HJL M);

		void PL(WAL W, IJL L, HJL M, VLL J);
	}
}
