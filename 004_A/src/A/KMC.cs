/*
 * Declares KSE-keyed queries and updates, a KSE property, a bool property and two parameterless
 * void methods.
 */
namespace A
{
	public interface KMC
	{
		bool I
		{
			get;
		}
		bool Z(KSE S);
		void Q(KSE S, int P);
		KSE M
		{
			get;
		}
		KSE D();
		void J(KSE S, int P);
		void H();
		int U(KSE S);
		void O();
	}
}
