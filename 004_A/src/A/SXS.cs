/*
 * Solves the same routing task through MEE.S. Each group's capacity goes on its first edge, and
 * the group's other edges go to finder.J before the solve; finder.Q runs after it. Supplies come
 * from Supply.
 */
namespace A
{
	
	internal class SXS : DGS
	{
		
		virtual public int CE(zaldaNia.jalsaTro.Algorithms.Graph S, KSE P, KSE L, XBE T, XBE R, int K, IES F, IES V, XBE I, XBE Z)
		{
			KDC finder = new KDC(S);
			
			XBE assignedPorts = TJC.R();
			for (int i = 0; i < F.get_Count(); i++)
			{
				LWS f = (LWS) F.NS(i);
				ABE[] ab = f.S();
				
				assignedPorts.G(ab[0], f.P());
				for (int p = 1; p < ab.Length; p++)
				{
					finder.J(ab[p]);
				}
			}
			
			IEE result = TJC.L();
			OBE r = new Supply(P, K, L);
			int mod = MEE.S(S, (OBE) assignedPorts, (OBE) T, r, R, result);
			
			finder.Q();
			
			return mod;
		}
		
		/// <summary>
		/// Yields +amount at the source, -amount at the target and 0 for any other node, so the
		/// supplies sum to zero.
		/// </summary>
		private sealed class Supply : PO
		{
			private readonly KSE source;
			private readonly int amount;
			private readonly KSE target;
			
			public Supply(KSE source, int amount, KSE target)
			{
				this.source = source;
				this.amount = amount;
				this.target = target;
			}
			
			public override int J(object S)
			{
				if (source.Equals(S))
				{
					return amount;
				}
				if (target.Equals(S))
				{
					return -amount;
				}
				return 0;
			}
		}
	}
}
