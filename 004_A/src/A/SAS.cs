/*
 * Declares four void members, each taking one argument, plus a parameterless void Q.
 */
namespace A
{
	internal interface SAS
	{
		void F(VAS S);
		void V(WAS S);
		void I(DBE S);
		void Z(EIS S);
		void Q();
	}
}
