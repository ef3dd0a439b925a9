/*
 * Runs a compaction phase over a graph. M splits nodes with a WWS built from the stored graph,
 * split mode and V, then hands a TOS the split graph, a compactor chosen by K, the strategy, F and
 * the split graph's box map. It then maps the boxes back onto awd and the split graph and copies
 * timings and counts into the PGS statistics. D must be called before M so awc and awd are set,
 * and H must supply the statistics object that M writes into.
 */
namespace A
{
	internal class EHS:BHS
	{
		public static readonly object awb = "y.layout.orthogonal.kandinsky.KanCompactor.BORDER_DPKEY";

		protected KGS awc;

		protected FZE awd;

		private MOS strategy;

		private short splitMode;

		protected short K;

		private bool splitOption;

		private PGS statistics;

		private bool splitterFlag;

		protected int F;
		protected int V;

        public EHS() : base()
		{
			// The defaults are F = 3 and V = 50, and the strategy starts as a QWS. M therefore
			// passes the splitter's segments to it unless S(MOS) replaces it.
			F = 3;
			V = 50;
			strategy = new QWS();
		}

		public virtual void D(KGS graph)
		{
			// awd is the FZE from the same graph's Q(); M later passes it to splitter.S to map the
			// boxes back.
			awd = (FZE) graph.Q();
			awc = graph;
		}

		public virtual bool S()
		{
			return splitterFlag;
		}

		public virtual void S(bool value)
		{
			splitterFlag = value;
		}

		public virtual void J(int value)
		{
			V = value;
		}

		public virtual void H(PGS value)
		{
			statistics = value;
		}

		public virtual short T()
		{
			return splitMode;
		}

		public virtual void S(short value)
		{
			splitMode = value;
		}

		public virtual void P(short value)
		{
			K = value;
		}

		public virtual int P()
		{
			return F;
		}

		public virtual void S(int value)
		{
			F = value;
		}

		public virtual void P(bool value)
		{
			splitOption = value;
		}

		public virtual void S(MOS value)
		{
			strategy = value;
		}

		public virtual void M()
		{
			HDC.T(this, 1, "------->>> Entering Compaction Phase");
			PNS timer = new PNS();
			HDC.T(this, 2, "-----> Introduce dummy nodes for labels");
			HDC.T(this, 2, "-----> Split nodes");
			WWS splitter = new WWS(awc, splitMode, V);
			WWS.S(splitOption);
			splitter.P(S());
			splitter.Z();
			statistics.V = (int) timer.L();
			timer.V();
			HDC.T(this, 2, "-----> Do compaction");
			TOS compaction = new TOS();
			compaction.S(L());
			compaction.S((KGS) splitter.F());
			IEE boxes = splitter.F().Q().XS();
			MBE segments = splitter.V();
			// Only a QWS receives the splitter's segments; any other MOS goes to the compactor
			// unchanged.
			if (strategy is QWS)
			{
				((QWS) strategy).S(segments);
			}
			compaction.S(strategy);
			compaction.S(F);
			compaction.S(boxes);
			statistics.I = (int) timer.L();
			timer.V();
			// The compacted boxes are applied to awd first and then written into the split graph
			// through EC.
			splitter.S(boxes, awd);
			splitter.F().Q().EC(boxes);
			statistics.J = (int) timer.L();
			statistics.O = splitter.M();
			statistics.W = splitter.D();
			statistics.G = splitter.Q();
			statistics.Z = compaction.L();
			statistics.Q = compaction.R();
			statistics.M = compaction.K();
			statistics.D = compaction.S();
			HDC.T(this, 3, "-> Total running time of compaction Phase: " + timer);
			HDC.T(this, 1, "<<<------- Leaving Compaction Phase");
		}

		protected virtual AOS L()
		{
			// K = 0 gives EGS, 1 gives QOS and 2 gives BGS. Any other value is logged and M hands
			// null to compaction.S.
			switch (K)
			{
				case 0:
					return new EGS();

				case 1:
					return new QOS();

				case 2:
					return new BGS();
			}
			HDC.T("Unknown Compactor !");
			return null;
		}
	}
}
