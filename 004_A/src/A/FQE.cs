/*
 * Declares four read-only double properties and two void methods that each take a pair of doubles.
 */
namespace A
{
	public interface FQE
	{
		double R
		{
			get;
		}
		double K
		{
			get;
		}
		double F
		{
			get;
		}
		double V
		{
			get;
		}
		void I(double S, double P);
		void Z(double S, double P);
	}
}
