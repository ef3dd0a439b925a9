namespace E
{
	using System;
	using System.Runtime.CompilerServices;
	sealed class AYz : AAu
	{
		/// <summary>
		/// Set by Q and a(bool) and read by i(), always under stateLock.
		/// </summary>
		private bool stopRequested;
		private long computeTime;
		private long sleepTime;
		private long stepStartTime;
		private bool paused;
		private bool inStep;
		private readonly object pauseLock;
		private long startTime;
		private AYI stateHandler;
		private bool finished;
		private bool running;
		private bool terminated;
		private readonly object stateLock;
		private long budgetStart;
		private long budget;
		private int stepCount;
		private long lastCheckTime;
		public AYz() : this(true)
		{
		}
		/// <summary>
		/// Target fraction of wall time spent computing; Throttle weighs it against computeTime and
		/// sleepTime.
		/// </summary>
		private double cpuShare = 0.90000000000000002D;
		private bool timingEnabled = true;
		/// <summary>
		/// Number of counted steps between clock reads when timing is off. UpdateCheckInterval
		/// re-estimates it after each read.
		/// </summary>
		private long checkInterval = 1L;
		public AYz(bool value) : base(value)
		{
			pauseLock = new object();
			stateHandler = new AjI();
			stateLock = new object();
			// The default AYx progress object is installed through the base a(AAE), so vp-based
			// termination works without further setup.
			AYx heat = new AYx();
			((AAu)this).a((AAE)heat);
		}
		/// <summary>
		/// A terminated instance returns before running anything. Otherwise the stop flag is
		/// cleared and the compute and sleep totals restart from zero before the first step is
		/// timed.
		/// </summary>
		public override void gv(hY graph)
		{
			startTime = jA.A();
			object lockObject;
			Ajs.N<object>(lockObject = stateLock, 849, '̺');
			try
			{
				if (terminated)
				{
					return;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			a(false);
			computeTime = 0L;
			sleepTime = 0L;
			BeginStep();
			base.gv(graph);
		}
		/// <summary>
		/// running and finished are set under stateLock before base.ML and reset in a finally. I()
		/// waits while running &amp;&amp; !finished, so it is released even if base.ML throws or
		/// the run was already terminated.
		/// </summary>
		public override void ML(hY graph)
		{
			startTime = jA.A();
			object lockObject;
			Ajs.N<object>(lockObject = stateLock, 607, 'ȴ');
			try
			{
				if (terminated)
				{
					running = false;
					finished = true;
					AAF.SAl.M<object>(stateLock, 710, 659);
					return;
				}
				running = true;
				finished = false;
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			try
			{
				base.ML(graph);
			}
			finally
			{
				object innerLock;
				Ajs.N<object>(innerLock = stateLock, 270, 'ť');
				try
				{
					running = false;
					finished = true;
					AAF.SAl.M<object>(stateLock, 872, 829);
				}
				finally
				{
					Aju.SBV.W<object>(innerLock, 'Ϡ', 979);
				}
			}
		}
		private void Throttle()
		{
			// A sleep happens only when computeTime * (1 - cpuShare) exceeds sleepTime *
			// cpuShare.
			if (computeTime * (1D - cpuShare) > sleepTime * cpuShare)
			{
				// Example with cpuShare 0.9: computeTime 1000 and sleepTime 100 give 100 > 90, so
				// one jA.A(50L) call is made. Its measured duration, not the nominal 50, is added
				// to sleepTime.
				long sleepStart = jA.A();
				try
				{
					try
					{
						jA.A(50L);
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.c();
					}
				}
				finally
				{
					sleepTime += jA.A() - sleepStart;
				}
			}
		}
		/// <summary>
		/// Returns true to end the run, and the order of checks matters. A stop request wins first.
		/// The handler states gT and gi keep the run going. A spent budget ends the run when timing
		/// is off, and an unmet vk keeps it going. When vk is met with timing off, the run ends
		/// marked paused. With timing on, the thread waits on pauseLock until A() clears paused,
		/// then checks again for a stop and restarts step timing.
		/// </summary>
		protected override bool gq()
		{
			if (i())
			{
				return true;
			}
			if (stateHandler.gT())
			{
				return false;
			}
			if (stateHandler.gi())
			{
				return false;
			}
			if (!e() && IsTimeUp())
			{
				return true;
			}
			if (!aj().vk(t()))
			{
				return false;
			}
			if (!e())
			{
				paused = true;
				return true;
			}
			object lockObject;
			System.Threading.Monitor.Enter(lockObject = pauseLock);
			try
			{
				paused = true;
				while (paused)
				{
					try
					{
						QL.a<object>(pauseLock, 'ͽ', 819);
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.c();
					}
				}
			}
			finally
			{
				Aju.SBV.W<object>(lockObject, 'Υ', 918);
			}
			if (i())
			{
				return true;
			}
			BeginStep();
			return false;
		}
		/// <summary>
		/// A paused instance counts as out of time. The clock is read only after stepCount exceeds
		/// checkInterval, and then the counter restarts. For example, with checkInterval 20, steps
		/// 1 to 20 return false without reading the clock.
		/// </summary>
		private bool IsTimeUp()
		{
			if (f())
			{
				return true;
			}
			if (stepCount <= checkInterval)
			{
				return false;
			}
			long deadline = budgetStart + budget;
			long now = jA.A();
			UpdateCheckInterval(now, deadline);
			stepCount = 0;
			lastCheckTime = now;
			return now >= deadline;
		}
		/// <summary>
		/// stepCount is at least 2 here, because IsTimeUp calls this only when stepCount exceeds
		/// checkInterval, which never drops below 1. Example: 10 steps over 50 time units give 5
		/// per step; with 100 remaining, the next interval is 100 / 5 + 1 = 21. Integer division
		/// can make timePerStep 0, and then the old interval is kept.
		/// </summary>
		private void UpdateCheckInterval(long now, long deadline)
		{
			if (!f())
			{
				long timePerStep = (now - lastCheckTime) / stepCount;
				long remaining = deadline - now;
				if (timePerStep > 0L && remaining > 0L)
				{
					checkInterval = remaining / timePerStep + 1L;
				}
			}
		}
		protected override void vf(int value)
		{
			base.vf(value);
			if (stateHandler.gT())
			{
				// Only the gT state leads to ii(), after byd is passed to the handler.
				stateHandler.vu(byd);
				ii();
			}
			if (stateHandler.gi())
			{
				stateHandler.vH(byd);
			}
		}
		/// <summary>
		/// Clears paused under pauseLock, which ends the waiting loop in gq. It also restarts
		/// startTime, so V() and the AYx time limit count from the resume.
		/// </summary>
		public void A()
		{
			object lockObject;
			Ajs.N<object>(lockObject = pauseLock, 690, '˙');
			try
			{
				if (paused)
				{
					paused = false;
					AAF.SAl.M<object>(pauseLock, 413, 456);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			startTime = jA.A();
		}
		protected override void gv()
		{
			// With timing off, steps are only counted for IsTimeUp and the base step hook is not
			// called.
			if (!e())
			{
				stepCount++;
				return;
			}
			// Step order: close the timed step, run the base hook, possibly wait in Throttle, then
			// open the next step. This way waiting time is never counted as compute time.
			EndStep();
			base.gv();
			Throttle();
			BeginStep();
		}
		private void EndStep()
		{
			computeTime += jA.A() - stepStartTime;
			inStep = false;
		}
		private void BeginStep()
		{
			stepStartTime = jA.A();
			inStep = true;
		}
		[SpecialName]
		public AYI h()
		{
			return stateHandler;
		}
		[SpecialName]
		public void a(AYI handler)
		{
			stateHandler = handler;
		}
		public void a(AYM listener)
		{
			stateHandler.vY(listener);
		}
		[SpecialName]
		public bool n()
		{
			return inStep;
		}
		/// <summary>
		/// terminated makes later gv and ML calls exit at once. If the run is paused, A() releases
		/// it so it can see the stop.
		/// </summary>
		public void Q()
		{
			object lockObject;
			Ajs.N<object>(lockObject = stateLock, 539, 'ɰ');
			try
			{
				terminated = true;
				stopRequested = true;
			}
			finally
			{
				Aju.SBV.W<object>(lockObject, 'π', 1011);
			}
			if (f())
			{
				A();
			}
		}
		/// <summary>
		/// Blocks until the finally block in ML has marked the run finished. Exceptions from the
		/// wait are swallowed and the loop checks again.
		/// </summary>
		public void I()
		{
			Q();
			object lockObject;
			Ajs.N<object>(lockObject = stateLock, 546, 'ɉ');
			try
			{
				while (running && !finished)
				{
					try
					{
						QL.a<object>(stateLock, 'ʈ', 710);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
		[SpecialName]
		public double m()
		{
			return cpuShare;
		}
		[SpecialName]
		public void a(double value)
		{
			cpuShare = value;
		}
		internal void a(bool value)
		{
			object lockObject;
			Ajs.N<object>(lockObject = stateLock, 721, 'ʺ');
			try
			{
				stopRequested = value;
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
		[SpecialName]
		public bool i()
		{
			bool result;
			object lockObject;
			Ajs.N<object>(lockObject = stateLock, 40, 'C');
			try
			{
				result = stopRequested;
			}
			finally
			{
				Aju.SBV.W<object>(lockObject, 'Ʒ', 388);
			}
			return result;
		}
		[SpecialName]
		public bool f()
		{
			bool result;
			object lockObject;
			Ajs.N<object>(lockObject = pauseLock, 951, 'Ϝ');
			try
			{
				result = paused;
			}
			finally
			{
				Aju.SBV.W<object>(lockObject, 'γ', 896);
			}
			return result;
		}
		[SpecialName]
		public long k()
		{
			return startTime;
		}
		/// <summary>
		/// Elapsed time since the last start or resume; AYx.vp divides it by its time limit.
		/// </summary>
		internal long V()
		{
			return jA.A() - startTime;
		}
		[SpecialName]
		public bool e()
		{
			return timingEnabled;
		}
		[SpecialName]
		public void b(bool value)
		{
			timingEnabled = value;
		}
		public AAI a(object item)
		{
			AAF data = ah();
			if (data == null)
			{
				return null;
			}
			return h().gi(data, item);
		}
		/// <summary>
		/// Starts an incremental session. SBm.A turns timing off and calls c(graph) before the
		/// session is returned.
		/// </summary>
		public AjB.SBz a(hY graph)
		{
			AYz.SBm session = new AYz.SBm(this, graph);
			session.A();
			return session;
		}
		private sealed class SBm : AjB.SBz
		{
			private readonly hY graph;
			private int count;
			private readonly AYz owner;
			public SBm(AYz owner, hY graph)
			{
				this.owner = owner;
				this.graph = graph;
			}
			public void A()
			{
				owner.b(false);
				owner.c(graph);
				count = 0;
			}
			public void qM(long value)
			{
				// Each call sets a new budget starting now and sets lastCheckTime to the same
				// instant, so the first per-step estimate is measured from the budget start. count
				// goes to the base a(int), and its return value is kept for the next call.
				owner.budget = value;
				owner.budgetStart = jA.A();
				owner.lastCheckTime = owner.budgetStart;
				count = ((AAu)owner).a(count);
			}
			public void gu()
			{
				// Ends the session by terminating the owner, then calling vR on the graph.
				owner.Q();
				owner.vR(graph);
			}
		}
	}
}
