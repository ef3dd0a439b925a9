/*
 * Runs compaction in steps that share one horizontal and one vertical nOK. The steps are an
 * optional pre-compactor, the required compactor, and an nOz post-compactor when mode is not 3.
 * graph and compactor must be set before a(DC).
 */
namespace l {
	internal sealed class nsU {
		private nsC graph;
		private zp preCompactor;
		private nsQ compactor;
		private bool flag;
		private int initTime, preTime, compactionTime, postTime;
		private int mode = 3;
		public void a(nsC value) {
			graph = value;
		}
		public void a(nsQ value) {
			compactor = value;
		}
		public void a(zp value) {
			preCompactor = value;
		}
		public int d() {
			return mode;
		}
		public void a(int value) {
			mode = value;
		}
		public bool b() {
			return flag;
		}
		public void a(bool value) {
			flag = value;
		}
		/// <summary>
		/// Each step's time is read with timer.c() and the timer is then reset with F(). A skipped
		/// step leaves its field at its earlier value, which is 0 at first.
		/// </summary>
		public void a(DC positions) {
			nl timer = new nl();
			nOK horizontal = new nOK(0, graph), vertical = new nOK(1, graph);
			initTime = (int) timer.c();
			timer.F();
			if (preCompactor != null) {
				preCompactor.DC(graph, horizontal, vertical);
				preTime = (int) timer.c();
				timer.F();
			}
			compactor.DB(graph, horizontal, vertical);
			compactionTime = (int) timer.c();
			timer.F();
			if (mode != 3) {
				nOz postCompactor = new nOz();
				postCompactor.a(mode);
				postCompactor.DB(graph, horizontal, vertical);
				postTime = (int) timer.c();
			}
			DM nodes = graph.p().Eu();
			while (nodes.r) {
				DH node = nodes.c;
				int yValue = vertical.aD(node).k(), xValue = horizontal.aD(node).k();
				positions.U(node, new ni(xValue, yValue));
				nodes.e();
			}
			vertical.m();
			horizontal.m();
		}
		public int c() {
			return initTime;
		}
		public int e() {
			return preTime;
		}
		public int f() {
			return compactionTime;
		}
		public int a() {
			return postTime;
		}
	}
}
