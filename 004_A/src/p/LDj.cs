/*
 * Runs the base network build with a cost map that gives 1 to each edge and 50000 to the reverse
 * of each edge gathered from nodeConfig for the LDU entries reached through cycleConfig.
 */
namespace p
{
	internal sealed class LDj:LDS
	{
		private LDP nodeConfig;
		private LDx cycleConfig;
		
		public void a(LDP d)
		{nodeConfig = d;}
		
		public void a(LDx d)
		{cycleConfig = d;}
		
        public override void cZ()
        {
            nT costs = U.p().gx();

            nL sgx = U.p().gD();
            while (sgx.u)
            {
                LZ xS = sgx.X;
                costs.J(xS, 1);
                sgx.s();
            }
            nL snx = CollectEdges().e();
            while (snx.u)
            {
                LZ xS = snx.X;
                // Runs after the 1s are set, so a reverse edge that was also collected ends at
                // 50000.
                costs.J(U.xh(xS), 50000);
                snx.s();
            }

            base.a((Lc) costs);
            base.cZ();
            // costs is freed only after base.cZ, because G reads it through cdv.
            U.p().RY(costs);
        }

        private nk CollectEdges()
        {
            EdgeCollector collector = new EdgeCollector(this);
            LDM.V(collector, cycleConfig);
            return collector.K;
        }

        private sealed class EdgeCollector:LDv
		{
			private readonly LDj owner;

			public EdgeCollector(LDj d)
			{
				owner = d;
				K = new nk();
			}

			public void qG(LDQ d)
			{
				// Skips entries where ix() or iw() holds; every other LDQ is treated as an LDU,
				// and its node's edges from nodeConfig are added.
				if (d.ix() || d.iw())
				{
					return;
				}
				LDU i4x = (LDU) d;
				nD kC = i4x.a();
				nL ii = owner.nodeConfig.qh(kC).e();
				while (ii.u)
				{
					LZ ii2 = ii.X;
					K.Add(ii2);
                    ii.s();
				}
			}
		}
	}
}
