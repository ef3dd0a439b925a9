/*
 * Wraps the base algorithm run with stop, abort, suspend and timing handling. Stop state (stopped,
 * aborted, running, finished) is kept under setHandlerLock and the suspended flag under quitLock.
 * Timing uses readings of Wi.w(): watch marks the run start for Vq, and systemTime and suspendTime
 * drive SlowDown in synchronous mode. In non-synchronous mode a DrawingCoupling drives steps
 * through Ia with a per-interval budget that CheckWatch checks, and Rx combines abort, stop
 * criterion flags, that budget and the collector's aW predicate.
 */
namespace m {
	/// <summary>
	/// Extends the plain algorithm by drawing, waiting and timeout functionality.
	/// </summary>
	internal sealed class eTv : eeN {
		bool aborted;
		long systemTime;
		long suspendTime;
		long drawStart;
		bool suspended;
		bool drawing;
		readonly object quitLock;
		long watch;
		eWJ stopCriterion;
		bool finished;
		bool running;
		bool stopped;
		readonly object setHandlerLock;
		long intervalStart;
		long watchTime;
		int sleepWatch;
		long lastCheck;

		public eTv() : this(true) {
		}

		double slowdownFactor = 0.9;
		bool synchronous = true;
		long watchDelay = 1L;

		public eTv(bool initStopCriterion) : base(initStopCriterion) {
			quitLock = new object();
			stopCriterion = new eTJ();
			setHandlerLock = new object();
			// The default eTH collector casts the context's w() back to eTv and reads Vq(), so its
			// timeout counts from the watch value set in RW and gR.
			eTH collector = new eTH();
			base.a(collector);
		}

		public override void RW(TK context) {
			watch = Wi.w();
			object local;
			eLa.S<object>(local = setHandlerLock, 928, 948);
			try {
				if (stopped) {
					return;
				}
			} finally {
				System.Threading.Monitor.Exit(local);
			}
			a(false);
			systemTime = 0;
			suspendTime = 0;
			StartDrawing();
			base.RW(context);
		}

		/// <summary>
		/// Indicates that the current graph has been changed by the algorithm.
		/// Wakes up all threads waiting for changes.
		/// </summary>
		public override void gR(TK context) {
			this.watch = Wi.w();
			object local;
			eLa.S<object>(local = setHandlerLock, 110, 122);
			try {
				// A stopped algorithm marks itself finished and signals setHandlerLock so a caller
				// waiting in Vm can return.
				if (stopped) {
					running = false;
					finished = true;
					eWD.a<object>(setHandlerLock, 739, '\u0297');
					return;
				}
				running = true;
				finished = false;
			} finally {
				System.Threading.Monitor.Exit(local);
			}
			// The finally block sets finished and signals setHandlerLock even if base.gR throws,
			// so Vm is not left waiting on running.
			try {
				base.gR(context);
			} finally {
				object local2;
				eLa.S<object>(local2 = setHandlerLock, 730, 718);
				try {
					running = false;
					finished = true;
					eWD.a<object>(setHandlerLock, 862, '\u032A');
				} finally {
					eex.o<object>(local2, 381, '\u0126');
				}
			}
		}

		void SlowDown() {
			// Sleeps of 50 ms are added while systemTime * (1 - factor) exceeds
			// suspendTime * factor.
			if (systemTime * (1.0 - slowdownFactor) > suspendTime * slowdownFactor) {
				// With slowdownFactor 0.9 and systemTime 1000, a Wi.yb(50L) pause is added while
				// suspendTime stays at or below about 111; each Rc call adds at most one pause.
				long start = Wi.w();
				try {
					try {
						Wi.yb(50L);
					} catch (System.Exception) {
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.U();
					}
				} finally {
					suspendTime += Wi.w() - start;
				}
			}
		}

		protected override bool Rx() {
			if (i()) {
				return true;
			}
			// These flags are acted on in aM after base.aM, which hands bqi to Ih or Id.
			if (stopCriterion.FP()) {
				return false;
			}
			if (stopCriterion.FO()) {
				return false;
			}
			// In non-synchronous mode a suspend request or a spent interval budget returns true
			// before the stop predicate is evaluated.
			if (!e() && CheckWatch()) {
				return true;
			}
			if (!aj().aW(t())) {
				return false;
			}
			if (!e()) {
				suspended = true;
				return true;
			}
			object quitLockLocal;
			System.Threading.Monitor.Enter(quitLockLocal = quitLock);
			try {
				suspended = true;
				// Synchronous mode blocks here until VV clears suspended; a failure during the
				// wait goes to AlgorithmAbortedException.U().
				while (suspended) {
					try {
						pB.YR.R<object>(quitLock, '\u02B2', '\u02FA');
					} catch (System.Exception) {
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.U();
					}
				}
			} finally {
				eex.o<object>(quitLockLocal, 418, '\u01F9');
			}
			// After release, a run that was not aborted restarts draw timing and returns false;
			// one released by Vi returns true.
			if (!i()) {
				StartDrawing();
				return false;
			}
			return true;
		}

		bool CheckWatch() {
			if (SuspendRequested) {
				return true;
			}
			if (sleepWatch <= watchDelay) {
				return false;
			}
			long nextWatchTime = intervalStart + watchTime;
			long now = Wi.w();
			AdjustWatchDelay(now, nextWatchTime);
			sleepWatch = 0;
			lastCheck = now;
			return now >= nextWatchTime;
		}

		void AdjustWatchDelay(long time, long nextWatchTime) {
			if (!SuspendRequested) {
				// watchDelay is never below 1, so sleepWatch is at least 2 here and the divisor is
				// never zero. For example, 20 steps over 40 time units with 100 left gives 2 per
				// step and watchDelay 51.
				long num = (time - lastCheck) / sleepWatch;
				long num2 = nextWatchTime - time;
				if (num > 0L && num2 > 0L) {
					watchDelay = num2 / num + 1L;
				}
			}
		}

		protected override void aM(int timeout) {
			base.aM(timeout);
			if (stopCriterion.FP()) {
				stopCriterion.Ih(bqi);
				Ip();
			}
			if (stopCriterion.FO()) {
				stopCriterion.Id(bqi);
			}
		}

		public void VV() {
			object watchObject;
			eLa.S<object>(watchObject = this.quitLock, 717, 729);
			try {
				// Signals quitLock only when a run is suspended, then restarts watch so Vq counts
				// from the resume.
				if (suspended) {
					suspended = false;
					eWD.a<object>(quitLock, 685, '\u02D9');
				}
			} finally {
				System.Threading.Monitor.Exit(watchObject);
			}
			this.watch = Wi.w();
		}

		protected override void Rc() {
			// In synchronous mode the draw timer is paused around base.Rc and SlowDown, so
			// systemTime counts only time outside Rc; non-synchronous mode only counts steps for
			// CheckWatch.
			if (e()) {
				StopDrawing();
				base.Rc();
				this.SlowDown();
				StartDrawing();
			} else {
				this.sleepWatch += 1;
			}
		}

		void StopDrawing() {
			systemTime += Wi.w() - drawStart;
			drawing = false;
		}

		void StartDrawing() {
			drawStart = Wi.w();
			drawing = true;
		}

		/// <summary>
		/// Gets/sets the stop criterion that can be used to stop the execution of this algorithm.
		/// </summary>
		public eWJ h() {
			return stopCriterion;
		}

		public void a(eWJ stopCriterion) {
			this.stopCriterion = stopCriterion;
		}

		/// <summary>
		/// Adds a listener that will be invoked when this algorithm has finished executing.
		/// </summary>
		public void a(eWi stopListener) {
			stopCriterion.Ig(stopListener);
		}

		/// <summary>
		/// Returns whether a drawing step is in progress.
		/// </summary>
		public bool n() {
			return drawing;
		}

		/// <summary>
		/// Stops the algorithm and releases a suspended run.
		/// </summary>
		public void Vi() {
			object watchObject;
			eLa.S<object>(watchObject = this.setHandlerLock, 56, 44);
			try {
				this.stopped = true;
				this.aborted = true;
			} finally {
				eex.o<object>(watchObject, 271, '\u0154');
			}
			// A run waiting in Rx's suspend loop would never see the stop, so it is released
			// through VV.
			if (this.SuspendRequested) {
				this.VV();
			}
		}

		/// <summary>
		/// Stops the algorithm and waits until a running pass has finished.
		/// </summary>
		public void Vm() {
			Vi();
			object watchObject;
			eLa.S<object>(watchObject = this.setHandlerLock, 515, 535);
			try {
				// Waits on setHandlerLock until gR's finally marks the pass finished; a failed
				// wait just loops again.
				while (this.running) {
					if (this.finished) {
						return;
					}
					try {
						pB.YR.R<object>(this.setHandlerLock, 'o', '\'');
					} catch (System.Exception) {
						continue;
					}
					if (this.finished) {
						return;
					}
				}
			} finally {
				System.Threading.Monitor.Exit(watchObject);
			}
		}

		/// <summary>
		/// Gets/sets the factor of slowing down this algorithm in order to visualize
		/// the execution.
		/// </summary>
		public double m() {
			return slowdownFactor;
		}

		public void a(double speed) {
			slowdownFactor = speed;
		}

		internal void a(bool abort) {
			object threadLock;
			eLa.S<object>(threadLock = this.setHandlerLock, 987, 975);
			try {
				this.aborted = abort;
			} finally {
				System.Threading.Monitor.Exit(threadLock);
			}
		}

		/// <summary>
		/// Returns whether the algorithm has been aborted.
		/// </summary>
		public bool i() {
			bool result;
			object threadLock;
			eLa.S<object>(threadLock = this.setHandlerLock, 937, 957);
			try {
				result = this.aborted;
			} finally {
				eex.o<object>(threadLock, 599, '\u020C');
			}
			return result;
		}

		public bool SuspendRequested {
			get {
				bool isSuspended;
				object threadLock;
				eLa.S<object>(threadLock = this.quitLock, 575, 555);
				try {
					isSuspended = this.suspended;
				} finally {
					eex.o<object>(threadLock, 919, '\u03CC');
				}
				return isSuspended;
			}
		}

		/// <summary>
		/// Gets the time at which the current run was started.
		/// </summary>
		public long WatchStart {
			get {
				return watch;
			}
		}

		/// <summary>
		/// Returns the time that has elapsed since the run was started.
		/// </summary>
		internal long Vq() {
			return Wi.w() - watch;
		}

		public bool e() {
			return this.synchronous;
		}

		public void b(bool synchronous) {
			this.synchronous = synchronous;
		}

		public eeJ a(object node) {
			eeC graph = this.ah();
			if (graph == null) {
				return null;
			}

			return h().Rt(graph, node);
		}

		/// <summary>
		/// Returns the layout position's ex and ez as an ex; without a layout node it asks the
		/// node's graph, and any exception there yields null.
		/// </summary>
		public ex a(WC node) {
			eeJ layoutNode = a((object)node);
			if (layoutNode != null) {
				eea position = layoutNode.h0();
				return new ex(position.ex(), position.ez());
			}
			try {
				return ((TK)(object)node.p).s(node);
			} catch (System.Exception) {
				return null;
			}
		}

		public eDD.RMT a(TK graph) {
			// m switches the algorithm to non-synchronous mode before the coupling is returned, so
			// Rc stops pausing and CheckWatch governs step budgets.
			DrawingCoupling coupling = new DrawingCoupling(this, graph);
			coupling.m();
			return coupling;
		}

		sealed class DrawingCoupling : eDD.RMT {
			readonly TK graph;
			int stepCount;
			readonly eTv algorithm;

			public DrawingCoupling(eTv algorithm, TK graph) {
				this.algorithm = algorithm;
				this.graph = graph;
			}

			public void m() {
				this.algorithm.b(false);
				this.algorithm.c(this.graph);
				this.stepCount = 0;
			}

			public void Ia(long interval) {
				this.algorithm.watchTime = interval;
				this.algorithm.intervalStart = Wi.w();
				this.algorithm.lastCheck = this.algorithm.intervalStart;
				// Each call gives the run a budget of interval from now; the base a(stepCount)
				// returns the count kept for the next call.
				this.stepCount = ((eeN)this.algorithm).a(this.stepCount);
			}

			public void Fd() {
				algorithm.Vi();
				this.algorithm.at(this.graph);
			}
		}
	}
}
