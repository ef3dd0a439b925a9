/*
 * Stores values against DPv keys in m_map: Ou accepts only DPv objects, u reads through Ox, and c
 * writes through N.
 */
namespace S
{

	using Hashtable = System.Collections.Hashtable;

    internal sealed class DPT:KO
	{
		private Ks m_map;
		public DPT()
		{
			m_map = new Ks();
		}

		public override bool Ou(object pObj)
		{
			return pObj is DPv;
		}

		public override object u(object pObj)
		{
			return m_map.Ox(pObj);
		}

		public void c(DPv pKey, object pValue)
		{
			this.m_map.N(pKey, pValue);
		}
	}
}
