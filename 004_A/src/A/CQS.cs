/*
 * Runs a ZIS layout that can be paused, cancelled and throttled against a compute-to-sleep ratio.
 * PF brackets the base run with running and finished flags under stateLock, so F can cancel
 * through Q and then wait until the run ends. AP returns true on a stop request or an expired
 * budget, and with computing on it blocks on pauseLock until U releases it. ZP brackets each
 * computing step with EndComputing, Throttle and BeginComputing. When SteppedRun switches
 * computing off through P(false), ZP only counts idle steps and CheckTimeLimit checks them against
 * timeBudget.
 */
using zaldaNia.jalsaTro.Algorithms;
using System;
using System.Threading;


namespace A
{
	
	internal class CQS : ZIS
	{
		private const double DefaultComputeRatio = 0.9;

		private const int SleepInterval = 50;

		private bool stopRequested;

		private long computeTime;

		private long sleepTime;

		private long computeStart;

		private bool waiting;

		private bool computing;

		private readonly object pauseLock;

		private long lastActivity;

		private BAS controller;

		private bool finished;

		private bool running;

		private bool cancelled;

		private readonly object stateLock;

		private long startTime;

		private long timeBudget;

		private int idleSteps;

		private long lastCheckTime;





		public CQS() : this(true)
		{
		}

		private double computeRatio = 0.9;

		private bool computeEnabled = true;

		/// <summary>
		/// Number of idle steps CheckTimeLimit lets pass between real checks; UpdateCheckInterval
		/// only sets it to 1 or more, so idleSteps is at least 2 whenever it is divided by.
		/// </summary>
		private long checkInterval = 1L;

		public CQS(bool flag) : base(flag)
		{
			this.pauseLock = new object();
			this.controller = new GAS();
			this.stateLock = new object();
			// The ZIS cast selects the base overload of S that takes a DAS, not this class's
			// S(BAS) or S(KQS).
			JAS jAS = new JAS();
			((ZIS)this).S((DAS)jAS);
		}

		public override void TK(FZE graph)
		{
			this.lastActivity = MAC.T();
			lock (this.stateLock)
			{
				// A cancellation through Q before the run makes TK skip everything, including
				// base.TK.
				if (this.cancelled)
				{
					return;
				}
			}
			// Clears a stop request left by an earlier run and zeroes both totals, so Throttle
			// measures this run alone; cancelled is not cleared.
			this.S(false);
			this.computeTime = 0L;
			this.sleepTime = 0L;
			this.BeginComputing();
			base.TK(graph);
		}

		public override void PF(FZE graph)
		{
			this.lastActivity = MAC.T();
			lock (this.stateLock)
			{
				// A cancelled run still sets finished and pulses, so a thread blocked in F is
				// released.
				if (this.cancelled)
				{
					this.running = false;
					this.finished = true;
					Monitor.PulseAll(this.stateLock);
					return;
				}
				this.running = true;
				this.finished = false;
			}
			try
			{
				base.PF(graph);
			}
			finally
			{
				// Runs even if base.PF throws, so F waiters are always woken.
				lock (this.stateLock)
				{
					this.running = false;
					this.finished = true;
					Monitor.PulseAll(this.stateLock);
				}
			}
		}

		private void Throttle()
		{
			// Sleeps for 50 units when compute time exceeds computeRatio of compute plus sleep time.
			if ((double)this.computeTime * (1.0 - this.computeRatio) > (double)this.sleepTime * this.computeRatio)
			{
				// Example: with computeRatio 0.9, computeTime 1000 and sleepTime 100 the test is
				// 100 > 90, so it sleeps; once sleepTime reaches 112 the test fails.
				long sleepStart = MAC.T();
				try
				{
					try
					{
						MAC.S(50L);
					}
					catch (Exception)
					{
						QX.O((Graph)this.NE().KE());
					}
				}
				finally
				{
					// Added in finally so the time is counted even when MAC.S throws.
					this.sleepTime += MAC.T() - sleepStart;
				}
			}
		}

		protected override bool AP()
		{
			if (this.Z())
			{
				return true;
			}
			if (this.controller.O())
			{
				return false;
			}
			if (this.controller.H())
			{
				return false;
			}
			// With computing off the budget check comes first.
			if (!this.R() && this.CheckTimeLimit())
			{
				return true;
			}
			if (!this.ZS().K(this.EE()))
			{
				return false;
			}
			// With computing off this marks waiting and returns true instead of blocking; K() then
			// reports the pause.
			if (!this.R())
			{
				this.waiting = true;
				return true;
			}
			lock (this.pauseLock)
			{
				this.waiting = true;
				// The loop re-tests waiting, so a wake-up that U did not cause leaves the thread
				// blocked.
				while (this.waiting)
				{
					try
					{
						Monitor.Wait(this.pauseLock);
					}
					catch (Exception)
					{
						QX.O((Graph)this.NE().KE());
					}
				}
			}
			// If Q set stopRequested during the wait this returns true; otherwise the compute
			// timer restarts so blocked time is not counted.
			if (!this.Z())
			{
				this.BeginComputing();
				return false;
			}
			return true;
		}

		private bool CheckTimeLimit()
		{
			// A pending pause counts as the limit being reached.
			if (this.K())
			{
				return true;
			}
			if (this.idleSteps <= this.checkInterval)
			{
				return false;
			}
			long deadline = this.startTime + this.timeBudget;
			long now = MAC.T();
			this.UpdateCheckInterval(now, deadline);
			this.idleSteps = 0;
			this.lastCheckTime = now;
			return now >= deadline;
		}

		private void UpdateCheckInterval(long now, long deadline)
		{
			if (!this.K())
			{
				// Example: 20 idle steps over 100 units give stepDuration 5; with 900 left,
				// checkInterval becomes 181. A stepDuration of 0 from integer division leaves the
				// interval unchanged.
				long stepDuration = (now - this.lastCheckTime) / (long)this.idleSteps;
				long remaining = deadline - now;
				if (stepDuration > 0L && remaining > 0L)
				{
					this.checkInterval = remaining / stepDuration + 1L;
				}
			}
		}

		protected override void IP(int step)
		{
			base.IP(step);
			if (this.controller.O())
			{
				this.controller.J(this.aol);
				this.BE();
			}
			if (this.controller.H())
			{
				this.controller.U(this.aol);
			}
		}

		public virtual void U()
		{
			object obj = this.pauseLock;
			lock (obj)
			{
				if (this.waiting)
				{
					this.waiting = false;
					Monitor.PulseAll(this.pauseLock);
				}
			}
			this.lastActivity = MAC.T();
		}

		protected override void ZP()
		{
			// Time inside base.ZP and Throttle falls outside both totals; computeTime only covers
			// the stretch between one ZP call and the next.
			if (this.R())
			{
				this.EndComputing();
				base.ZP();
				this.Throttle();
				this.BeginComputing();
			}
			else
			{
				this.idleSteps++;
			}
		}

		private void EndComputing()
		{
			this.computeTime += MAC.T() - this.computeStart;
			this.computing = false;
		}

		private void BeginComputing()
		{
			this.computeStart = MAC.T();
			this.computing = true;
		}

		public virtual BAS I()
		{
			return this.controller;
		}

		public virtual void S(BAS value)
		{
			this.controller = value;
		}

		public virtual void S(KQS value)
		{
			this.controller.D(value);
		}

		public virtual bool H()
		{
			return this.computing;
		}

		public virtual void Q()
		{
			lock (this.stateLock)
			{
				this.cancelled = true;
				this.stopRequested = true;
			}
			// Only a waiting run needs U; otherwise AP sees stopRequested at its next call.
			if (this.K())
			{
				this.U();
			}
		}

		public virtual void F()
		{
			this.Q();
			lock (this.stateLock)
			{
				// Returns at once if no PF run is active; an exception during the wait just
				// repeats it.
				while (this.running && !this.finished)
				{
					try
					{
						Monitor.Wait(this.stateLock);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public virtual double J()
		{
			return this.computeRatio;
		}

		public virtual void S(double value)
		{
			this.computeRatio = value;
		}

		internal virtual void S(bool value)
		{
			lock (this.stateLock)
			{
				this.stopRequested = value;
			}
		}

		public virtual bool Z()
		{
			bool result;
			object o;
			Monitor.Enter(o = this.stateLock);
			try
			{
				result = this.stopRequested;
			}
			finally
			{
				Monitor.Exit(o);
			}
			return result;
		}

		public virtual bool K()
		{
			bool result;
			object o;
			Monitor.Enter(o = this.pauseLock);
			try
			{
				result = this.waiting;
			}
			finally
			{
				Monitor.Exit(o);
			}
			return result;
		}

		public virtual long M()
		{
			return this.lastActivity;
		}

		internal virtual long D()
		{
			return MAC.T() - this.lastActivity;
		}

		public virtual bool R()
		{
			return this.computeEnabled;
		}

		public virtual void P(bool value)
		{
			this.computeEnabled = value;
		}

		public virtual UIS S(object item)
		{
			JIS jIS = this.IE();
			if (jIS == null)
			{
				return null;
			}
			return this.I().KE(jIS, item);
		}

		public virtual RY S(KSE node)
		{
			UIS uIS = this.S((object)node);
			// Prefers the position held in layout data; otherwise asks node.H's graph through WC,
			// and any exception there yields null.
			if (uIS != null)
			{
				OZS oZS = uIS.PE();
				return new RY(oZS.Z(), oZS.Q());
			}
			try
			{
				return ((FZE)node.H).WC(node);
			}
			catch (Exception)
			{
			}
			return null;
		}

		public virtual RQS.NQS S(FZE graph)
		{
			CQS.SteppedRun run = new CQS.SteppedRun(this, graph);
			run.S();
			return run;
		}

		private class SteppedRun : RQS.NQS
		{
			private readonly FZE graph;

			private int iteration;

			private readonly CQS owner;

			public SteppedRun(CQS owner, FZE graph)
			{
				this.owner = owner;
				this.graph = graph;
			}

			public virtual void S()
			{
				this.owner.P(false);
				this.owner.T(false);
				this.owner.T(this.graph);
				this.iteration = 0;
			}

			public virtual void T(long budget)
			{
				// startTime and lastCheckTime share one reading so the first interval estimate
				// starts from this slice; the iteration from base S is kept for the next call.
				this.owner.timeBudget = budget;
				this.owner.startTime = MAC.T();
				this.owner.lastCheckTime = this.owner.startTime;
				this.iteration = ((ZIS)this.owner).S(this.iteration);
			}

			public virtual void R()
			{
				// Cancels first, so a waiting run is released before P gets the graph.
				this.owner.Q();
				this.owner.P(this.graph);
			}
		}
	}
}
