/*
 * Declares KSE-keyed writes, a KSE-keyed bool test and object lookup, and KSE, bool and int
 * results.
 */
namespace A
{
	public interface QMC
	{
		void T(KSE S, object P);
		void R(KSE S, object P);
		KSE K();
		KSE F
		{
			get;
		}
		void V();
		bool I(KSE S);
		object Z(KSE S);
		bool Q
		{
			get;
		}
		int M();
	}
}
