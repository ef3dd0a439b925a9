/*
 * Internal contract of five void methods taking a WED, NPD, HIQ, KPD, or nothing.
 */
namespace A
{
	internal interface XED
	{
		void S(WED I);

		void K(NPD I);

		void G(HIQ I);

		void P(KPD I);

		void O();
	}
}
