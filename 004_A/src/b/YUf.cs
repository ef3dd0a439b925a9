/*
 * Runs a YbV algorithm with pausing, cancelling and CPU throttling. Ra times the work between its
 * calls and sleeps when needed. Rn returns true on cancel or an elapsed interval and false to
 * continue, and it can block until Y is called. stateLock guards stopped, running, finished and
 * cancelRequested, and waitLock guards waiting. ep stops a run, and eF also blocks until bL has
 * finished. ProgressHandle turns pausing off and bounds each TD call by a time window.
 */
using System;
using System.Threading;
namespace b
{
	sealed internal class YUf : YbV
	{
		private bool cancelRequested;
		private long stepTime;
		private long sleepTime;
		private long stepStartTime;
		private bool waiting;
		private bool stepActive;
		private readonly object waitLock;
		private long startTime;
		private YLd handler;
		private bool finished;
		private bool running;
		private bool stopped;
		private readonly object stateLock;
		private long intervalStart;
		private long interval;
		private int stepCount;
		private long lastCheckTime;
		public YUf() : this(true)
		{
		}
		private double loadFactor = 0.9;
		private bool pauseEnabled = true;
		private long checkInterval = 1L;
		public YUf(bool flag) : base(flag)
		{
			this.waitLock = new object();
			this.handler = new YUd();
			this.stateLock = new object();
			YUi criterion = new YUi();
			base.a(criterion);
		}
		public override void RG(RW graph)
		{
			this.startTime = global::b.RO.H();
			object lockObject;
			YCR.y<object>(lockObject = this.stateLock, 138, '´');
			try
			{
				if (this.stopped)
				{
					return;
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			// Clears cancelRequested and zeroes the step and sleep totals that Throttle compares.
			this.a(false);
			this.stepTime = 0L;
			this.sleepTime = 0L;
			this.BeginStep();
			base.RG(graph);
		}
		public override void bL(RW graph)
		{
			this.startTime = global::b.RO.H();
			object lockObject;
			YCR.y<object>(lockObject = this.stateLock, 546, 'Ȝ');
			try
			{
				// finished is set to true even when the run is refused, so the wait condition in
				// eF no longer holds.
				if (this.stopped)
				{
					this.running = false;
					this.finished = true;
					On.u<object>(this.stateLock, 1018, 943);
					return;
				}
				this.running = true;
				this.finished = false;
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			try
			{
				base.bL(graph);
			}
			finally
			{
				// Runs even if base.bL throws, so running and finished always end as false and
				// true.
				object finalLock;
				YCR.y<object>(finalLock = this.stateLock, 992, 'Ϟ');
				try
				{
					this.running = false;
					this.finished = true;
					On.u<object>(this.stateLock, 979, 902);
				}
				finally
				{
					YGR.U<object>(finalLock, 184, 212);
				}
			}
		}
		private void Throttle()
		{
			// The condition is true while the step time exceeds the share loadFactor allows. It
			// sleeps in 50 ms slices and adds the time actually slept.
			if (this.stepTime * (1.0 - this.loadFactor) > this.sleepTime * this.loadFactor)
			{
				// With loadFactor 0.9 and a stepTime of 1000, it sleeps while sleepTime is below
				// about 111, which keeps sleep near a tenth of the total; each call adds at most
				// one slice.
				long sleepStart = global::b.RO.H();
				try
				{
					try
					{
						global::b.RO.HL(50L);
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.t();
					}
				}
				finally
				{
					// Added in finally so the time is counted even when the sleep is cut short.
					this.sleepTime += global::b.RO.H() - sleepStart;
				}
			}
		}
		protected override bool Rn()
		{
			// Order matters: a cancel wins over everything, the handler's RZ or RI state returns
			// false, and the criterion aj().fE is consulted only after those checks.
			if (this.i())
			{
				return true;
			}
			if (this.handler.RZ())
			{
				return false;
			}
			if (this.handler.RI())
			{
				return false;
			}
			if (!this.e() && this.IntervalElapsed())
			{
				return true;
			}
			if (!this.aj().fE(this.t()))
			{
				return false;
			}
			// With pausing off, a satisfied criterion only marks waiting and returns true. With
			// pausing on, the thread loops below until Y clears waiting.
			if (!this.e())
			{
				this.waiting = true;
				return true;
			}
			object lockObject;
			Monitor.Enter(lockObject = this.waitLock);
			try
			{
				this.waiting = true;
				while (this.waiting)
				{
					try
					{
						YLt.h<object>(this.waitLock, 'Ð', 169);
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.t();
					}
				}
			}
			finally
			{
				YGR.U<object>(lockObject, 765, 657);
			}
			// A cancel made while waiting (ep calls Y) makes this return true. Otherwise timing
			// restarts, so the wait is not counted as step time.
			if (this.i())
			{
				return true;
			}
			this.BeginStep();
			return false;
		}
		private bool IntervalElapsed()
		{
			if (this.f())
			{
				return true;
			}
			// The clock is read only every checkInterval steps; stepCount is then at least 2,
			// since checkInterval is never below 1.
			if (this.stepCount <= this.checkInterval)
			{
				return false;
			}
			long deadline = this.intervalStart + this.interval;
			long now = global::b.RO.H();
			this.UpdateCheckInterval(now, deadline);
			this.stepCount = 0;
			this.lastCheckTime = now;
			return now >= deadline;
		}
		private void UpdateCheckInterval(long now, long deadline)
		{
			if (!this.f())
			{
				// Spaces the next check so it lands near the deadline: 20 steps over 100 time
				// units give 5 per step, and 300 remaining gives a checkInterval of 61.
				long timePerStep = (now - this.lastCheckTime) / this.stepCount;
				long remaining = deadline - now;
				if (timePerStep > 0L && remaining > 0L)
				{
					this.checkInterval = remaining / timePerStep + 1L;
				}
			}
		}
		protected override void fT(int value)
		{
			base.fT(value);
			// A handler in the RZ state ends the run through ep after fZ.
			if (this.handler.RZ())
			{
				this.handler.fZ(this.brz);
				this.ep();
			}
			if (this.handler.RI())
			{
				this.handler.Tx(this.brz);
			}
		}
		public void Y()
		{
			object lockObject;
			YCR.y<object>(lockObject = this.waitLock, 24, '&');
			try
			{
				if (this.waiting)
				{
					this.waiting = false;
					On.u<object>(this.waitLock, 363, 318);
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			// Resetting startTime restarts the elapsed time eB that YUi compares with its limit r.
			this.startTime = global::b.RO.H();
		}
		protected override void Ra()
		{
			// With pausing on, stepTime covers only the work between Ra calls; base.Ra and the
			// throttle sleep fall between EndStep and BeginStep. With pausing off, only stepCount
			// advances, for IntervalElapsed.
			if (this.e())
			{
				this.EndStep();
				base.Ra();
				this.Throttle();
				this.BeginStep();
				return;
			}
			this.stepCount++;
		}
		private void EndStep()
		{
			this.stepTime += global::b.RO.H() - this.stepStartTime;
			this.stepActive = false;
		}
		private void BeginStep()
		{
			this.stepStartTime = global::b.RO.H();
			this.stepActive = true;
		}
		public YLd h()
		{
			return this.handler;
		}
		public void a(YLd value)
		{
			this.handler = value;
		}
		public void a(YLs listener)
		{
			this.handler.fI(listener);
		}
		public bool n()
		{
			return this.stepActive;
		}
		public void ep()
		{
			object lockObject;
			YCR.y<object>(lockObject = this.stateLock, 323, 'Ž');
			try
			{
				this.stopped = true;
				this.cancelRequested = true;
			}
			finally
			{
				YGR.U<object>(lockObject, 812, 832);
			}
			// Calls Y when a thread is waiting in Rn, so its loop ends and i() makes it return
			// true.
			if (this.f())
			{
				this.Y();
			}
		}
		public void eF()
		{
			this.ep();
			object lockObject;
			YCR.y<object>(lockObject = this.stateLock, 299, 'ĕ');
			try
			{
				// Blocks until bL marks the run finished; exceptions from the wait are swallowed,
				// and the loop continues.
				while (this.running && !this.finished)
				{
					try
					{
						YLt.h<object>(this.stateLock, 'ˌ', 693);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public double m()
		{
			return this.loadFactor;
		}
		public void a(double value)
		{
			this.loadFactor = value;
		}
		internal void a(bool value)
		{
			object lockObject;
			YCR.y<object>(lockObject = this.stateLock, 877, '\u0353');
			try
			{
				this.cancelRequested = value;
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public bool i()
		{
			bool result;
			object lockObject;
			YCR.y<object>(lockObject = this.stateLock, 204, 'ò');
			try
			{
				result = this.cancelRequested;
			}
			finally
			{
				YGR.U<object>(lockObject, 100, 8);
			}
			return result;
		}
		public bool f()
		{
			bool result;
			object lockObject;
			YCR.y<object>(lockObject = this.waitLock, 987, 'ϥ');
			try
			{
				result = this.waiting;
			}
			finally
			{
				YGR.U<object>(lockObject, 605, 561);
			}
			return result;
		}
		public long k()
		{
			return this.startTime;
		}
		internal long eB()
		{
			return global::b.RO.H() - this.startTime;
		}
		public bool e()
		{
			return this.pauseEnabled;
		}
		public void b(bool value)
		{
			this.pauseEnabled = value;
		}
		public Ybd a(object item)
		{
			Ybk layout = this.ah();
			if (layout == null)
			{
				return null;
			}
			return this.h().Rj(layout, item);
		}
		public Yb a(RL node)
		{
			Ybd nodeLayout = this.a((object)node);
			// Prefers the layout position. Otherwise it asks the node's own graph, cast to RW, and
			// returns null if that throws.
			if (nodeLayout != null)
			{
				Ybt position = nodeLayout.h0();
				return new Yb(position.ex(), position.ez());
			}
			try
			{
				return ((RW)node.w).Y(node);
			}
			catch (Exception)
			{
				return null;
			}
		}
		public Yib.FYJ a(RW graph)
		{
			ProgressHandle progressHandle = new ProgressHandle(this, graph);
			progressHandle.H();
			return progressHandle;
		}
		private sealed class ProgressHandle : Yib.FYJ
		{
			private readonly RW graph;
			private int progress;
			private readonly YUf owner;
			public ProgressHandle(YUf owner, RW graph)
			{
				this.owner = owner;
				this.graph = graph;
			}
			public void H()
			{
				// Pausing is switched off, so Rn never reaches its blocking wait and
				// IntervalElapsed applies.
				this.owner.b(false);
				this.owner.c(this.graph);
				this.progress = 0;
			}
			public void TD(long value)
			{
				// Each TD call opens a new window of value time units starting now, then advances
				// the owner through YbV.a; progress carries over between calls.
				this.owner.interval = value;
				this.owner.intervalStart = global::b.RO.H();
				this.owner.lastCheckTime = this.owner.intervalStart;
				this.progress = ((YbV)this.owner).a(this.progress);
			}
			public void Pb()
			{
				this.owner.ep();
				this.owner.fk(this.graph);
			}
		}
	}
}
