/*
 * Orders Dz items by N of the iH that e() returns from the provider's value for each item's
 * L(m_node). Smaller N sorts first, and equal values compare as 0.
 */
namespace S
{
    internal sealed class DPy:System.Collections.IComparer
	{
		private eP m_node;
		private Db m_provider;

		public DPy(eP pNode, Db pProvider)
		{
			this.m_node = pNode;
			this.m_provider = pProvider;
		}

		public int Compare(object pObj1, object pObj2)
		{
			Dz e_e_pA = (Dz)pObj1;
			Dz e_e_pB = (Dz)pObj2;
			eP e_n_a = e_e_pA.L(m_node);
			eP e_n_b = e_e_pB.L(m_node);
			uC.iF e_gA = (uC.iF)m_provider.u(e_n_a);
			uC.iF e_gB = (uC.iF)m_provider.u(e_n_b);
			double e_o_dA = ((uC.iH)e_gA.e()).N;
			double e_o_dB = ((uC.iH)e_gB.e()).N;

			if (e_o_dA < e_o_dB)
			{
				return - 1;
			}
			if (e_o_dA > e_o_dB)
			{
				return 1;
			}
			return 0;
		}
	}
}
