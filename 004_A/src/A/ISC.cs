/*
 * Each method creates a new CNC over the shared AGS and forwards the edge list to it, so no CNC
 * survives between calls; L is S with -1.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class ISC
	{
		private AGS planarInfo;

		public ISC(AGS info)
		{
			planarInfo = info;
		}

		public virtual void P(UBE edges)
		{
			CNC cNC = new CNC(planarInfo);
			cNC.P(edges);
		}

		public virtual int S(UBE edges)
		{
			CNC cNC = new CNC(planarInfo);
			return cNC.S(edges);
		}

		public virtual void S(int value, UBE edges)
		{
			CNC cNC = new CNC(planarInfo);
			cNC.S(value, edges);
		}

		public virtual void L(UBE edges)
		{
			S(-1, edges);
		}
	}
}
