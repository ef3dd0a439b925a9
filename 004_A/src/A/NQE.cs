/*
 * Declares RY access by int index beside an int result, two settable RY properties and updates
 * that take doubles.
 */
namespace A
{
	public interface NQE
	{
		int T();
		RY R(int S);
		void K(int S, double P, double L);
		void F(double S, double P);
		void V();
		RY I
		{
			get;
			set;
		}
		RY Z
		{
			get;
			set;
		}
	}
}
