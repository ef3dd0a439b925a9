using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Every method except O takes the library's Graph type from the jalsaTro Algorithms namespace as
	/// its first argument.
	/// </summary>
	internal interface SRS
	{
		bool Q(Graph S, KSE P, KSE L);
		void M(Graph S, int[] P, int[] L);
		IComparer D(Graph S, MBE[] P, int[] L);
		void J(Graph S, GVE P, bool L);
		void H(Graph S, GVE P, bool L);
		void U(Graph S, WVE P, GVE L);
		void O();
	}
}
