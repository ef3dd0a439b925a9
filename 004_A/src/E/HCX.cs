/*
 * Default comparer that HCd installs for sorting child edges.
 */
using System.Collections;

namespace E
{
	public partial class HCX : IComparer, HM.GX
	{
		public HCX()
		{
		}
	}
}
