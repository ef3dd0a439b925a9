/*
 * Runs the compaction phase on planarInfo in timed steps. A Kws splitter built from planarInfo,
 * splitMode and splitParameter runs first. A Kwc compactor is then configured on the splitter's
 * output together with the compaction helper and a node map. The splitter's v carries that node
 * map back to graph, and timings and counts from both the splitter and the compactor are stored in
 * statistics. ad must be called before XT, and statistics has no default, so af must be called
 * before XT as well.
 */
namespace W{
	/// <summary>
	/// Compaction phase of the orthogonal layout.
	/// </summary>
	//============================================================
	internal class KKl:KKH {
		protected Kwp planarInfo;
		protected sv graph;
		/// <summary>
		/// Defaults to a Kwe, which XT additionally feeds the splitter's h() result.
		/// </summary>
		KKd compactionHelper;
		short splitMode;
		protected short compactorType;
		bool splitOption;
		KwK statistics;
		bool splitFlag;
		protected int compactionParameter = 3;
		protected int splitParameter = 50;

		public static readonly object O = "y.layout.orthogonal.kandinsky.KanCompactor.BORDER_DPKEY";

		public KKl() {
			compactionHelper = new Kwe();
		}
		//------------------------------------------------------------
		public virtual void ad(Kwp value) {
			graph = (sv)(object) value.p();
			planarInfo = value;
		}
		//-------------------------------------------------------------
		public virtual bool a() {
			return splitFlag;
		}
		//-------------------------------------------------------------
		public virtual void a(bool value) {
			splitFlag = value;
		}
		//-------------------------------------------------------------
		public virtual void ae(int value) {
			splitParameter = value;
		}
		//-------------------------------------------------------------
		public virtual void af(KwK value) {
			statistics = value;
		}
		//-------------------------------------------------------------
		public virtual short d() {
			return splitMode;
		}
		//-------------------------------------------------------------
		public virtual void a(short value) {
			splitMode = value;
		}
		//-------------------------------------------------------------
		public virtual void b(short value) {
			compactorType = value;
		}
		//--------------------------------------------------------------
		public virtual int b() {
			return compactionParameter;
		}
		//-------------------------------------------------------------
		public virtual void a(int value) {
			compactionParameter = value;
		}
		//-------------------------------------------------------------
		public virtual void b(bool value) {
			splitOption = value;
		}
		//-------------------------------------------------------------
		public virtual void a(KKd value) {
			compactionHelper = value;
		}
		//--------------------------------------------------------------
		public virtual void XT() {
			sY.I(this, 1, "------->>> Entering Compaction Phase");
			Ko timer = new Ko();
			sY.I(this, 2, "-----> Introduce dummy nodes for labels");
			sY.I(this, 2, "-----> Split nodes");
			Kws splitter = new Kws(planarInfo, splitMode, splitParameter);
			// Kws.a is called on the type rather than on splitter, so splitOption is applied
			// through a static member.
			Kws.a(splitOption);
			splitter.b(a());
			splitter.B();
			statistics.W = (int) timer.c();
			timer.u();
			sY.I(this, 2, "-----> Do compaction");
			Kwc compactor = new Kwc();
			compactor.a(c());
			// The compactor works on the planar representation returned by splitter.g(), not on
			// planarInfo directly.
			compactor.a((Kwp) splitter.g());
			// nodeData is created on splitter.g().p(), which is why it is released there after v
			// has used it.
			si nodeData = splitter.g().p().Jh();
			KY info = splitter.h();
			// Only a Kwe helper receives the splitter's h() info. Any other KKd helper is passed
			// on unchanged.
			if (compactionHelper is Kwe) {
				((Kwe) compactionHelper).a(info);
			}
			compactor.a(compactionHelper);
			compactor.a(compactionParameter);
			compactor.a(nodeData);
			statistics.G = (int) timer.c();
			timer.u();
			splitter.v(nodeData, graph);
			splitter.g().p().OJ(nodeData);
			// W, G and ay hold the times of the split, the compactor set-up and the transfer back
			// to graph. Each is measured since the previous timer reset.
			statistics.ay = (int) timer.c();
			statistics.aJ = splitter.l();
			statistics.ar = splitter.m();
			statistics.aN = splitter.k();
			statistics.Q = compactor.c();
			statistics.X = compactor.e();
			statistics.F = compactor.f();
			statistics.z = compactor.a();
			sY.I(this, 3, KlJ.r<object, object>("-> Total running time of compaction Phase: ", timer, 298, 'ŷ'));
			sY.I(this, 1, "<<<------- Leaving Compaction Phase");
		}
		//----------------------------------------------------------
		protected virtual Kwi c() {
			// compactorType defaults to 0, which selects KwY. An unknown value is logged and
			// yields null.
			switch (compactorType) {
			case 1:
				return new Kww();
			case 0:
				return new KwY();
			case 2:
				return new Kwf();
			default:
				break;
			}
			sY.y("Unknown Compactor !");
			return (null);
		}
	}
}
