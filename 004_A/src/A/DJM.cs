/*
 * Internal contract of five void methods; only the last takes no argument.
 */
namespace A
{
	internal interface DJM
	{
		void O(MZM W);

		void K(VZM W);

		void T(JG W);

		void Q(SZM W);

		void I();
	}
}
