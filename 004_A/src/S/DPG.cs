/*
 * Stores values against DH keys in m_map: Ou accepts only DH objects, u reads through Ox, and Q
 * writes through N.
 */
namespace S
{
	using eR.b.H.C;

    internal sealed class DPG:KO
	{
		private Ks m_map;
		public DPG()
		{
			m_map = new Ks();
		}

		public override bool Ou(object ws)
		{
			return ws is DH;
		}

		public override object u(object ws)
		{
			return m_map.Ox(ws);
		}

		public void Q(DH pRouteResult, object pValue)
		{
			this.m_map.N(pRouteResult, pValue);
		}
	}

}
