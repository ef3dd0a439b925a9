/*
 * Runs the optional stage q on the graph, then a wrapped Bc whose h and q fields back properties a
 * and u. mT requires a graph, a set u, and acceptance by q when q exists.
 */
namespace T
{
	public class YAA : pY
	{
		private Bc orderer;
		internal static byte[] Jc;

		public YAA() : this(new GN())
		{
		}

		public YAA(pq provider)
		{
			orderer = new Bc();
			u = provider;
		}

		public override bool mT(vt g)
		{
			return g != null && (q == null || q.mT(g)) && u != null;
		}

		public override void mD(vt g)
		{
			pq offsetProvider = q;
			if (offsetProvider != null)
			{
				offsetProvider.mD(g);
			}
			orderer.mD(g);
		}

		public virtual Oc a
		{
			set
			{
				orderer.h = value;
			}
			get
			{
				return orderer.h;
			}
		}

		public virtual pq u
		{
			get
			{
				return orderer.q;
			}

			set
			{
				orderer.q = value;
			}
		}
	}
}
