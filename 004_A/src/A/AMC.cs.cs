/*
 * Contract of members taking or returning KSE, several paired with a double argument.
 */
namespace A
{
	public interface AMC
	{
		bool T { get; }
		bool R(KSE S);
		void K(KSE S, double P);
		KSE F();
		KSE V { get; }
		void I(KSE S, double P);
		void Z();
		double Q(KSE S);
		void M();
	}
}
