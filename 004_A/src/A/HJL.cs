/*
 * Public contract in which one method returns the same interface type, HJL.
 */
namespace A
{
	public interface HJL
	{
		int K();

		VJL Z(int W);

		VJL P(QML W, int L);

		void O(int W);

		HJL J();
	}
}
