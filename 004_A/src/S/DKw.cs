/*
 * Wraps one DeI layout with setup and teardown around each run. Prepare detaches any listener from
 * the previous graph and drops the cached stepper and evaluator. It then picks a Dev or DKj object
 * depending on whether the graph is a wC, can attach a DKv listener, and lets the restriction
 * configure the layout and add its stages. Cleanup removes those stages and the listener. Ok wraps
 * a synchronous run in both, J runs Ok on a new thread, and W prepares without cleaning up so that
 * K and L(double, double) can use currentGraph.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout;
using zaldaNia.jalsaTro.Layout.Organic;
using zaldaNia.jalsaTro.Lang;
using zaldaNia.jalsaTro.Util;
namespace S
{
	public partial class DKw : Rq
	{
		private readonly DeI layout;
		private Deb settings;
		private bool graphListening;
		private DKy restriction;
		private KX currentGraph;
		private DKv graphListener;
		/// <summary>
		/// Built lazily for currentGraph and reset by every Prepare, so each new graph gets a new
		/// one.
		/// </summary>
		private DKT.NiO stepper;
		private DKT.Niu evaluator;

		public DKw() {
			restriction = DKy.b;

			layout = new DeI(false);
			settings = new Deb();
			((DDX)layout).a((DDP)settings);
			((DDX)layout).a((DDM)new DDs());

			L();
		}

		public virtual void L() {
			layout.jV();
		}

		public virtual bool GraphListening {
			get {
				return graphListening;
			}
			set {
				graphListening = value;
			}
		}

		public virtual bool Om(KX b) {
			return layout.Om(b);
		}

		/// <summary>
		/// Because Cleanup sits in finally, the restriction stages and the listener are removed
		/// even when layout.Ok throws.
		/// </summary>
		public virtual void Ok(KX b) {
			Prepare(b);
			try {
				layout.Ok(b);
			} finally {
				Cleanup(b);
			}
		}

		private void Prepare(KX graph) {
			// The cast holds because a listener is created only when the graph is a wC.
			if (graphListener != null) {
				((zaldaNia.jalsaTro.Algorithms.Graph)((wC)currentGraph).E).Z((Me)graphListener);
			}
			currentGraph = graph;
			graphListener = null;
			stepper = null;
			evaluator = null;
			if (graph is wC) {
				wC wrapper = (wC)graph;
				Rz source = wrapper.E;
				if (graphListening && source is zaldaNia.jalsaTro.Algorithms.Graph) {
					graphListener = new DKv(layout, wrapper);
					((zaldaNia.jalsaTro.Algorithms.Graph)source).g((Me)graphListener);
				}
				layout.a((Dej)new Dev(layout));
			} else {
				layout.a((Dej)new DKj());
			}
			// CR sets the limits on the DeG before ej adds this graph's stages.
			restriction.CR(layout);
			restriction.ej(layout, graph);
		}

		private void Cleanup(KX graph) {
			restriction.eN(layout, graph);
			if (graphListener != null) {
				((zaldaNia.jalsaTro.Algorithms.Graph)((wC)graph).E).Z((Me)graphListener);
				graphListener = null;
			}
			currentGraph = null;
		}

		/// <summary>
		/// layout.b(true) is called before Start; the thread then runs the whole Ok sequence on b.
		/// </summary>
		public virtual System.Threading.Thread J(KX b) {
			System.Threading.Thread thread;
			LayoutRunner runner = new LayoutRunner();
			runner.Target = b;
			runner.Owner = this;
			layout.b(true);
			thread = new System.Threading.Thread(new System.Threading.ThreadStart(runner.Run));

			Xq.G<System.Threading.Thread>(thread, true, 286, 317);

			thread.Start();
			return thread;
		}

		/// <summary>
		/// b is left as currentGraph, with its listener and stages in place, for K and L(double,
		/// double).
		/// </summary>
		public virtual NiN W(KX b) {
			Cleanup(currentGraph);
			Prepare(b);
			return layout.a(b);
		}

		/// <summary>
		/// Acts only when layout.r(), the value Threaded reports, is true and a graph is current.
		/// </summary>
		public virtual void K() {
			if (!layout.r()) {
				return;
			}

			if (currentGraph != null) {
				if (stepper == null) {
					stepper = new DKT.NiO(layout, currentGraph);
				}

				stepper.E();
			}
		}

		/// <summary>
		/// Returns 0 in the same cases in which K does nothing.
		/// </summary>
		public virtual double L(double b, double c) {
			if (!layout.r()) {
				return 0.0d;
			}

			if (currentGraph != null) {
				if (evaluator == null) {
					evaluator = new DKT.Niu(layout, currentGraph);
				}

				return evaluator.E(b, c);
			}

			return 0.0d;
		}

		public virtual void n() {
			layout.X();
		}

		public virtual long A {
			get {
				return layout.k();
			}
		}

		public virtual void D(System.EventHandler b, System.EventArgs c) {
			layout.h().hj(new CompletionNotifier(b, c));
		}

		public virtual void P() {
			layout.D();
		}

		public virtual bool N {
			get {
				return layout.i();
			}
		}

		public virtual bool q {
			get {
				return layout.f();
			}
		}

		public virtual bool Threaded {
			get {
				return layout.r();
			}
		}

		public virtual double QualityTimeRatio {
			get {
				return layout.m();
			}

			set {
				layout.a(value);
			}
		}

		public virtual double IterationFactor {
			set {
				layout.c(value);
			}
		}

		public virtual double MinimumNodeDistance {
			set {
				((DDX)layout).b(value);
			}
		}

		public virtual void K(Dz b, double c) {
			layout.h().ew(b, c);
		}

		public virtual void n(eP b, double c) {
			layout.h().ei(b, c);
		}

		public virtual void E(eP b, double c, double d) {
			layout.h().Sj(b, c, d);
		}

		public virtual void X(eP b, double c) {
			layout.h().eC(b, c);
		}

		public virtual void P(eP b, double c) {
			layout.h().ef(b, c);
		}

		/// <summary>
		/// Returns 0 when the layout has no DDj for the node.
		/// </summary>
		public virtual double Y(eP b) {
			DDj info = layout.a((object)b);

			if (info == null) {
				return 0.0d;
			}

			return info.h6();
		}

		public virtual void s(eP b, double c) {
			layout.h().eb(b, c);
		}

		public virtual void M(eP b, double c) {
			layout.h().eA(b, c);
		}

		public virtual DR U(eP b) {
			return layout.a(b);
		}

		public virtual double E(eP b) {
			return layout.a(b).a_;
		}

		public virtual double Qa(eP b) {
			return layout.a(b).b_;
		}

		public virtual long H {
			get {
				return this.settings.d();
			}
			set {
				this.settings.a(value);
			}
		}

		public virtual double BalanceFactor {
			get {
				return this.settings.a();
			}
			set {
				this.settings.b(value);
			}
		}

		public virtual void DD() {
			this.Qr(false);
		}

		public virtual DKy a {
			get {
				return this.restriction;
			}

			set {
				this.restriction = value;
			}
		}

		public virtual void DK() {
			this.layout.E();
		}

		private sealed class CompletionNotifier : Den
		{
			private readonly System.EventHandler handler;
			private readonly System.EventArgs args;

			public CompletionNotifier(System.EventHandler handler, System.EventArgs args) {
				this.handler = handler;
				this.args = args;
			}

			public void eT() {
				eP.qc.A<System.EventHandler, object, System.EventArgs>(handler, null, args, 426, 469);
			}
		}

		private sealed class GraphUpdater : Den
		{
			internal volatile bool N;

			private readonly DKw owner;

			public GraphUpdater(DKw owner) {
				this.owner = owner;
			}

			/// <summary>
			/// N is set and PulseAll runs inside finally under the object's lock, so a thread
			/// waiting on this object wakes even if I() throws.
			/// </summary>
			public void eT() {
				try {
					((wC)owner.currentGraph).I();
				} finally {
					lock (this) {
						N = true;
						System.Threading.Monitor.PulseAll(this);
					}
				}
			}

		}

		private sealed class LayoutRunner
		{
			public DKw Owner;
			public KX Target;

			public void Run() {
				Owner.Ok(Target);
			}
		}

		public interface NiN
		{
			void CO(long value);
			void eN();
		}
	}
}
