/*
 * Runs an iterative layout that other threads can pause, stop and time-limit. stateLock guards
 * stopped, stopRequested, active and finished, and pauseLock guards paused. eh(KX) resets the
 * accounting and starts a run, Ok(KX) marks the run active and then finished, and the step hooks
 * eh(), eA() and hd check for stop or pause, time each step for Throttle and forward updates to
 * the adapter. a(KX) returns a TimedRun that drives this same instance in step batches inside
 * given time windows.
 */
using System;
using System.Threading;

namespace S
{
	internal sealed class DeI : DDX
	{
		public DeI() : this(true)
		{

		}

		private bool stopRequested;
		/// <summary>
		/// Target share of time spent working. Throttle calls eC.v(50L) whenever busy:sleep exceeds
		/// workRatio:(1 - workRatio), so 0.9 allows 9 units busy per unit asleep.
		/// </summary>
		private double workRatio = 0.9;
		private long busyTime;
		private long sleepTime;
		private long runStart;
		private bool paused;
		private bool running;
		private readonly object pauseLock;
		private long lastActivity;
		private Dej adapter;
		private bool finished;
		private bool active;
		private bool stopped;
		private readonly object stateLock;
		private bool continuous = true;
		private long timedStart;
		private long timedDuration;
		/// <summary>
		/// skippedSteps counts steps since the last clock read, and stepBatch is how many steps may
		/// pass before the next read.
		/// </summary>
		private int skippedSteps;
		private long lastMeasure;
		private long stepBatch = 1L;

		public DeI(bool j) : base(j)
		{
			pauseLock = new object();
			adapter = new DKj();
			stateLock = new object();
			DeT criteria = new DeT();
			((DDX)this).a((DDP)criteria);
		}

		public override void eh(KX graph)
		{
			lastActivity = eC.L();
			object lockTaken;
			DLI.D<object>(lockTaken = stateLock, 662, '˗');
			try
			{
				// Once stopped, the instance ignores further runs; the check is made under
				// stateLock.
				if (stopped)
				{
					return;
				}
			}
			finally
			{
				Monitor.Exit(lockTaken);
			}
			// Clears any stop request and the busy and sleep totals, so Throttle measures only
			// this run.
			a(false);
			busyTime = 0L;
			sleepTime = 0L;
			BeginRun();
			base.eh(graph);
		}

		public override void Ok(KX graph)
		{
			lastActivity = eC.L();
			object lockTaken;
			DLI.D<object>(lockTaken = stateLock, 717, 'ʌ');
			try
			{
				if (stopped)
				{
					// Even when the run is skipped, finished is set and DPa.L is called on
					// stateLock, so the loop in E() can end.
					active = false;
					finished = true;
					DPa.L<object>(stateLock, 799, 'ͱ');
					return;
				}
				active = true;
				finished = false;
			}
			finally
			{
				Monitor.Exit(lockTaken);
			}
			try
			{
				base.Ok(graph);
			}
			finally
			{
				object innerLock;
				DLI.D<object>(innerLock = stateLock, 255, '¾');
				try
				{
					active = false;
					finished = true;
					DPa.L<object>(stateLock, 387, 'ǭ');
				}
				finally
				{
					yD.H<object>(innerLock, 'δ', 919);
				}
			}
		}

		private void Throttle()
		{
			// For example, busy 900 and sleep 50 with ratio 0.9 compare 90 > 45 and sleep. After
			// 50 more units of sleep it is 90 > 90, which is false.
			if (busyTime * (1d - workRatio) > sleepTime * workRatio)
			{
				long start = eC.L();
				try
				{
					try
					{
						eC.v(50L);
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.P();
					}
				}
				finally
				{
					sleepTime += eC.L() - start;
				}
			}
		}

		/// <summary>
		/// Returns true to end iteration and false to continue. In order: a stop request ends it;
		/// adapter eV() or eG() keeps it going; a spent time slice ends a non-continuous run; unmet
		/// aj().hb criteria continue. Met criteria end a non-continuous run; otherwise the thread
		/// blocks on pauseLock until X() clears paused.
		/// </summary>
		protected override bool eh()
		{
			if (i())
			{
				return true;
			}
			if (adapter.eV())
			{
				return false;
			}
			if (adapter.eG())
			{
				return false;
			}
			if (!e() && IsTimeSliceOver())
			{
				return true;
			}
			if (!aj().hb(t()))
			{
				return false;
			}
			if (!e())
			{
				// A non-continuous run only records paused without blocking, so f() then reports
				// true.
				paused = true;
				return true;
			}
			object lockTaken;
			Monitor.Enter(lockTaken = pauseLock);
			try
			{
				paused = true;
				// Loops because only X() clears paused, and the wait may return while paused is
				// still true.
				while (paused)
				{
					try
					{
						aP.KO.c<object>(pauseLock, 128, 232);
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.P();
					}
				}
			}
			finally
			{
				yD.H<object>(lockTaken, 'ͩ', 842);
			}
			if (i())
			{
				return true;
			}
			// Restarts busy timing so that the blocked period is not counted as work.
			BeginRun();
			return false;
		}

		/// <summary>
		/// Reads the clock only after more than stepBatch steps have been skipped; with stepBatch
		/// 1, that is every second step. A paused instance counts as over.
		/// </summary>
		private bool IsTimeSliceOver()
		{
			if (f())
			{
				return true;
			}
			if (skippedSteps <= stepBatch)
			{
				return false;
			}
			long deadline = timedStart + timedDuration;
			long now = eC.L();
			AdjustStepBatch(now, deadline);
			skippedSteps = 0;
			lastMeasure = now;
			return now >= deadline;
		}

		private void AdjustStepBatch(long now, long deadline)
		{
			if (!f())
			{
				// Estimates the cost of one step from the steps since lastMeasure. For example,
				// 100 over 20 steps gives 5, and with 40 remaining, stepBatch becomes 40/5 + 1 =
				// 9. skippedSteps is at least 2 here because the caller checked it against
				// stepBatch ≥ 1.
				long stepTime = (now - lastMeasure) / skippedSteps;
				long remaining = deadline - now;
				if (stepTime > 0L && remaining > 0L)
				{
					stepBatch = remaining / stepTime + 1L;
				}
			}
		}

		protected override void hd(int iteration)
		{
			base.hd(iteration);
			if (adapter.eV())
			{
				adapter.hN(cdm);
				this.Cq();
			}
			if (adapter.eG())
			{
				adapter.hl(cdm);
			}
		}

		/// <summary>
		/// Releases a thread blocked in eh() by clearing paused and calling DPa.L on pauseLock.
		/// lastActivity is refreshed even when nothing was paused.
		/// </summary>
		public void X()
		{
			object lockTaken;
			DLI.D<object>(lockTaken = pauseLock, 745, 'ʨ');
			try
			{
				if (paused)
				{
					paused = false;
					DPa.L<object>(pauseLock, 117, '\u001B');
				}
			}
			finally
			{
				Monitor.Exit(lockTaken);
			}
			lastActivity = eC.L();
		}

		protected override void eA()
		{
			// In continuous mode each step is timed: the slice is closed, base.eA runs, Throttle
			// may sleep, and a new slice opens. Otherwise only skippedSteps grows, for
			// IsTimeSliceOver.
			if (e())
			{
				EndRun();
				base.eA();
				Throttle();
				BeginRun();
				return;
			}
			skippedSteps++;
		}

		private void EndRun()
		{
			busyTime += eC.L() - runStart;
			running = false;
		}

		private void BeginRun()
		{
			runStart = eC.L();
			running = true;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Dej h()
		{
			return adapter;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(Dej value)
		{
			adapter = value;
		}

		public void a(Den listener)
		{
			adapter.hj(listener);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool n()
		{
			return running;
		}

		/// <summary>
		/// Sets both stopped and stopRequested. If the instance is paused, it also calls X() so
		/// that a thread blocked in eh() wakes and sees the request.
		/// </summary>
		public void D()
		{
			object lockTaken;
			DLI.D<object>(lockTaken = stateLock, 595, 'Ȓ');
			try
			{
				stopped = true;
				stopRequested = true;
			}
			finally
			{
				yD.H<object>(lockTaken, 'Ġ', 259);
			}
			if (f())
			{
				X();
			}
		}

		/// <summary>
		/// Stops the instance, then waits on stateLock until any running Ok has set finished.
		/// Exceptions from the wait are ignored and the loop checks again.
		/// </summary>
		public void E()
		{
			D();
			object lockTaken;
			DLI.D<object>(lockTaken = stateLock, 219, '\u009A');
			try
			{
				while (active && !finished)
				{
					try
					{
						aP.KO.c<object>(stateLock, 302, 326);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				Monitor.Exit(lockTaken);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double m()
		{
			return workRatio;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			workRatio = value;
		}

		internal void a(bool value)
		{
			object lockTaken;
			DLI.D<object>(lockTaken = stateLock, 531, 'ɒ');
			try
			{
				stopRequested = value;
			}
			finally
			{
				Monitor.Exit(lockTaken);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool i()
		{
			bool result;
			object lockTaken;
			DLI.D<object>(lockTaken = stateLock, 177, 'ð');
			try
			{
				result = stopRequested;
			}
			finally
			{
				yD.H<object>(lockTaken, '͜', 895);
			}
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool f()
		{
			bool result;
			object lockTaken;
			DLI.D<object>(lockTaken = pauseLock, 814, 'ͯ');
			try
			{
				result = paused;
			}
			finally
			{
				yD.H<object>(lockTaken, '˾', 733);
			}
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long k()
		{
			return lastActivity;
		}

		/// <summary>
		/// Time since the last eh, Ok or X call, measured with eC.L(). DeT compares this against
		/// its cgs limit.
		/// </summary>
		internal long J()
		{
			return eC.L() - lastActivity;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool e()
		{
			return continuous;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool value)
		{
			continuous = value;
		}

		public DDj a(object element)
		{
			// Returns null before any layout data exists; otherwise the adapter maps the element
			// to its state.
			DDK data = ah();
			if (data == null)
			{
				return null;
			}
			return h().eV(data, element);
		}

		public DR a(eP node)
		{
			// When no layout state exists, falls back to H on node.E cast to KX. Any exception
			// there yields null.
			DDj state = a((object)node);
			if (state != null)
			{
				DDu position = state.h0();
				return new DR(position.ex(), position.ez());
			}
			try
			{
				return ((KX)(object)node.E).H(node);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// H switches the owner to non-continuous mode and calls c(graph). Each CO(duration) opens
		/// a time window and runs steps through DDX.a, carrying the step count across calls. eN
		/// stops the owner and calls hw(graph).
		/// </summary>
		private sealed class TimedRun : DKw.NiN
		{
			private int steps;

			private readonly KX graph;

			private readonly DeI owner;

			public TimedRun(DeI layouter, KX layoutGraph)
			{
				owner = layouter;
				graph = layoutGraph;
			}

			public void H()
			{
				owner.b(false);
				owner.c(graph);
				steps = 0;
			}

			public void CO(long duration)
			{
				owner.timedDuration = duration;
				owner.timedStart = eC.L();
				// lastMeasure starts at the window start, so the first AdjustStepBatch counts only
				// steps from this window.
				owner.lastMeasure = owner.timedStart;
				steps = ((DDX)owner).a(steps);
			}

			public void eN()
			{
				owner.D();
				owner.hw(graph);
			}
		}

		public DKw.NiN a(KX graph)
		{
			// The returned run has already been prepared by H(). Callers then call CO once per
			// time slice and eN at the end.
			DeI.TimedRun run = new DeI.TimedRun(this, graph);
			run.H();
			return run;
		}
	}
}
