/*
 * Declares void members that take KSE, ABE or MBE inputs, read-only MBE, VSE, ORE and int
 * properties, and a settable ACE property V; F has overloads with and without a KSE.
 */
namespace A
{
	public interface XVE
	{
		void I(KSE S);
		void H(ABE S);
		MBE J
		{
			get;
		}
		void F(KSE S);
		void F();
		VSE Q
		{
			get;
		}
		void D(MBE S);
		ORE M
		{
			get;
		}
		int Z
		{
			get;
		}
		ACE V
		{
			get;
			set;
		}
	}
}
