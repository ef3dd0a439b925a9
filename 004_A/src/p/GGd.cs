/*
 * Runs the compaction phase for a GfR representation. Nodes are split by GfO, then a Gft compactor
 * is set up on the split representation with a compactor chosen by l and with the current
 * strategy. Coordinates are carried back to the original graph through splitter.qT. Timings and
 * counts from the splitter and the compactor are written into the Gfy given to af, so ad and af
 * must be called before iJ. The strategy defaults to GkG, which alone receives the split
 * information.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace p
{
	internal class GGd : GGV
	{
		protected GfR bvs;
		protected WO bvt;
		private GGX strategy;
		private short splitMode;
		protected short l;
		private bool splitOption;
		private Gfy statistics;
		private bool labelOption;
		protected int o = 3;
		protected int bvv = 50;
		public static readonly object T = "y.layout.orthogonal.kandinsky.KanCompactor.BORDER_DPKEY";
		
		public virtual void ad(GfR value)
		{
			this.bvt = (WO) value.p();
			this.bvs = value;
		}

		public virtual bool a() => labelOption;

		public virtual void a(bool value) => labelOption = value;

		public virtual void ae(int value)
		{
			this.bvv = value;
		}

		public virtual void af(Gfy value)
		{
			this.statistics = value;
		}

		public virtual short d() => splitMode;

		public virtual void a(short value) => splitMode = value;

		public virtual void b(short value) => l = value;

		public virtual int b() => o;

		public virtual void a(int value) => o = value;

		public virtual void b(bool value) => splitOption = value;

		public virtual void a(GGX value) => strategy = value;

		public GGd()
		{
		    strategy = new GkG();
		}

		public virtual void iJ()
		{
			Wd.O(this, 1, "------->>> Entering Compaction Phase");
			var timer = new GM();
			Wd.O(this, 2, "-----> Introduce dummy nodes for labels");
			Wd.O(this, 2, "-----> Split nodes");
			var splitter = new GfO(this.bvs, this.splitMode, bvv);
			// This is a static call on GfO, so the option is set on the type rather than on this
			// splitter.
			GfO.a(splitOption);
			splitter.b(a());
			splitter.s();
			this.statistics.C = (int) timer.c();
			timer.B();
			Wd.O(this, 2, "-----> Do compaction");
			var compactor = new Gft();
			compactor.a(c());
			compactor.a((GfR) splitter.g());
			var nodeMap = splitter.g().p().Uk();
			var splitInfo = splitter.h();
			// Strategies of other GGX types, set through a(GGX), get no split info.
			if (strategy is GkG)
			{
			    ((GkG) strategy).a(splitInfo);
			}
			compactor.a(strategy);
			compactor.a(this.o);
			compactor.a(nodeMap);
			statistics.S = (int) timer.c();
			timer.B();
			// qT writes the positions back to bvt, the original graph; the node map is released
			// only after that.
			splitter.qT(nodeMap, this.bvt);
			splitter.g().p().Uj(nodeMap);
			this.statistics.X = (int) timer.c();
			this.statistics.aJ = splitter.l();
			this.statistics.aG = splitter.m();
			this.statistics.aa = splitter.k();
			this.statistics.w = compactor.c();
			this.statistics.Y = compactor.e();
			this.statistics.T = compactor.f();
			this.statistics.E = compactor.a();
			Wd.O(this, 3, yu.R<object, object>("-> Total running time of compaction Phase: ", timer, '\u03AA', 922));
			Wd.O(this, 1, "<<<------- Leaving Compaction Phase");
		}

		/// <summary>
		/// Maps l values 0, 1 and 2 to Gku, GkW and GkQ. Any other value is logged through Wd.B and
		/// yields null, which iJ then passes to compactor.a.
		/// </summary>
		protected virtual GfZ c()
		{
			switch (l)
			{
			case 1:
			    return new GkW();
			case 0:
			    return new Gku();
			default:
			    break;
			case 2:
			    return new GkQ();
			}
			Wd.B("Unknown Compactor !");
			return null;
		}
	}
}
