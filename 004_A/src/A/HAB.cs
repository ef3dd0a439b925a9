/*
 * Runs a layout step by step, with stop, pause and termination control shared between threads.
 * stateLock guards the stopped, terminated and running flags so that L() can wait for YL to end,
 * and pauseLock guards paused so that SI can block until Z() resumes. In interactive mode FI holds
 * work time under maximumLoad of the elapsed time through Throttle. In non-interactive mode,
 * driven by LayoutRun, FI only counts iterations, and SI returns true once the deadline set by
 * LayoutRun.P has passed.
 */
using System;

namespace A
{
	internal class HAB : JDB
	{
		private const double DefaultMaximumLoad = 0.9;
		private const int SleepMillis = 50;
		private bool stopped;
		private long workTime;
		private long sleepTime;
		private long workStart;
		private bool paused;
		private bool working;
		private readonly object pauseLock;
		private long lastActivity;
		private USB controller;
		private bool layoutFinished;
		private bool layoutRunning;
		private bool terminated;
		private readonly object stateLock;
		private long startTime;
		private long maximumDuration;
		private int iterationCount;
		private long lastCheckTime;
		private double maximumLoad = 0.9;
		private bool interactive = true;
		private long checkInterval = 1L;
		public HAB() : this(true)
		{
		}
		public HAB(bool G) : base(G)
		{
			this.pauseLock = new object();
			this.controller = new IDB();
			this.stateLock = new object();
			GDB gDB = new GDB();
			((JDB)this).G((VSB)gDB);
		}
		/// <summary>
		/// Does nothing once F() has terminated the instance; otherwise it clears stopped and
		/// zeroes the throttle totals, so each run starts its load accounting from zero.
		/// </summary>
		public override void ER(OFC graph)
		{
			this.lastActivity = VSM.P();
			lock (this.stateLock)
			{
				if (this.terminated)
				{
					return;
				}
			}
			this.G(false);
			this.workTime = 0L;
			this.sleepTime = 0L;
			this.StartTiming();
			base.ER(graph);
		}
		/// <summary>
		/// The finally block sets layoutFinished and pulses waiters even if base.YL throws, so L()
		/// never waits on a run that has ended; a terminated instance marks itself finished without
		/// running.
		/// </summary>
		public override void YL(OFC graph)
		{
			this.lastActivity = VSM.P();
			lock (this.stateLock)
			{
				if (this.terminated)
				{
					this.layoutRunning = false;
					this.layoutFinished = true;
					System.Threading.Monitor.PulseAll(this.stateLock);
					return;
				}
				this.layoutRunning = true;
				this.layoutFinished = false;
			}
			try
			{
				base.YL(graph);
			}
			finally
			{
				lock (this.stateLock)
				{
					this.layoutRunning = false;
					this.layoutFinished = true;
					System.Threading.Monitor.PulseAll(this.stateLock);
				}
			}
		}
		private void Throttle()
		{
			// Sleeps 50 ms when the work time exceeds the allowed share; the test compares
			// workTime against maximumLoad times the total of work and sleep time.
			if (this.workTime > this.maximumLoad * (this.sleepTime + this.workTime))
			{
				// Example: with maximumLoad 0.9, 950 of work and 0 of sleep exceeds 855, so a
				// sleep follows; sleepTime is updated in finally, so it is counted even if the
				// sleep fails.
				long sleepStart = VSM.P();
				try
				{
					try
					{
						VSM.G(50L);
					}
					catch (System.Exception)
					{
						WV.J((zaldaNia.jalsaTro.Algorithms.Graph)this.PC().HC());
					}
				}
				finally
				{
					this.sleepTime += VSM.P() - sleepStart;
				}
			}
		}
		/// <summary>
		/// The checks run in order. A stop request returns true, and controller J() or T() returns
		/// false. A non-interactive run past its deadline returns true. When KB().R(MC()) holds, a
		/// non-interactive run marks itself paused and returns true, while an interactive one
		/// blocks until Z() or F() clears paused.
		/// </summary>
		protected override bool SI()
		{
			if (this.D())
			{
				return true;
			}
			if (this.controller.J())
			{
				return false;
			}
			if (this.controller.T())
			{
				return false;
			}
			if (!this.U() && this.IsTimeUp())
			{
				return true;
			}
			if (!this.KB().R(this.MC()))
			{
				return false;
			}
			if (!this.U())
			{
				this.paused = true;
				return true;
			}
			lock (this.pauseLock)
			{
				this.paused = true;
				while (this.paused)
				{
					try
					{
						System.Threading.Monitor.Wait(this.pauseLock);
					}
					catch (System.Exception)
					{
						WV.J((zaldaNia.jalsaTro.Algorithms.Graph)this.PC().HC());
					}
				}
			}
			// After waking, a stop set by F() wins; otherwise timing restarts, so the time spent
			// paused is not counted as work.
			if (this.D())
			{
				return true;
			}
			this.StartTiming();
			return false;
		}
		private bool IsTimeUp()
		{
			// A paused instance always counts as out of time. The clock is read only after
			// iterationCount passes checkInterval, and the counter then restarts from zero.
			if (this.R())
			{
				return true;
			}
			if (this.iterationCount <= this.checkInterval)
			{
				return false;
			}
			long deadline = this.startTime + this.maximumDuration;
			long now = VSM.P();
			this.UpdateCheckInterval(now, deadline);
			this.iterationCount = 0;
			this.lastCheckTime = now;
			return now >= deadline;
		}
		private void UpdateCheckInterval(long now, long deadline)
		{
			if (!this.R())
			{
				// iterationCount is at least 2 here because checkInterval never falls below 1, so
				// the division is safe. Example: 100 iterations in 200 units with 500 remaining
				// give 2 per iteration, and the next check comes after 251 iterations; an estimate
				// that rounds to 0 keeps the old interval.
				long timePerIteration = (now - this.lastCheckTime) / (long)this.iterationCount;
				long remaining = deadline - now;
				if (timePerIteration > 0L)
				{
					if (remaining > 0L)
					{
						this.checkInterval = remaining / timePerIteration + 1L;
					}
				}
			}
		}
		protected override void DI(int step)
		{
			base.DI(step);
			if (this.controller.J())
			{
				this.controller.W(this.aol);
				this.BC();
			}
			if (this.controller.T())
			{
				this.controller.Z(this.aol);
			}
		}
		public virtual void Z()
		{
			lock (this.pauseLock)
			{
				if (this.paused)
				{
					this.paused = false;
					System.Threading.Monitor.PulseAll(this.pauseLock);
				}
			}
			this.lastActivity = VSM.P();
		}
		protected override void FI()
		{
			// Interactive runs keep base.FI and the throttle sleep out of workTime;
			// non-interactive runs skip base.FI and only count iterations for IsTimeUp.
			if (this.U())
			{
				this.StopTiming();
				base.FI();
				this.Throttle();
				this.StartTiming();
				return;
			}
			this.iterationCount++;
		}
		private void StopTiming()
		{
			this.workTime += VSM.P() - this.workStart;
			this.working = false;
		}
		private void StartTiming()
		{
			this.workStart = VSM.P();
			this.working = true;
		}
		public virtual USB S()
		{
			return this.controller;
		}
		public virtual void G(USB value)
		{
			this.controller = value;
		}
		public virtual void G(OAB listener)
		{
			this.controller.O(listener);
		}
		public virtual bool T()
		{
			return this.working;
		}
		public virtual void F()
		{
			// Sets both terminated and stopped, then wakes a paused SI so that it sees the stop.
			lock (this.stateLock)
			{
				this.terminated = true;
				this.stopped = true;
			}
			if (this.R())
			{
				this.Z();
			}
		}
		public virtual void L()
		{
			// Returns at once when no YL is in progress; otherwise it waits on stateLock until the
			// finally block in YL pulses it.
			this.F();
			lock (this.stateLock)
			{
				while (this.layoutRunning && !this.layoutFinished)
				{
					try
					{
						System.Threading.Monitor.Wait(this.stateLock);
					}
					catch (System.Exception)
					{
					}
				}
			}
		}
		public virtual double W()
		{
			return this.maximumLoad;
		}
		public virtual void G(double value)
		{
			this.maximumLoad = value;
		}
		internal virtual void G(bool value)
		{
			lock (this.stateLock)
			{
				this.stopped = value;
			}
		}
		public virtual bool D()
		{
			bool result;
			lock (this.stateLock)
			{
				result = this.stopped;
			}
			return result;
		}
		public virtual bool R()
		{
			bool result;
			lock (this.pauseLock)
			{
				result = this.paused;
			}
			return result;
		}
		public virtual long K()
		{
			return this.lastActivity;
		}
		internal virtual long O()
		{
			return VSM.P() - this.lastActivity;
		}
		public virtual bool U()
		{
			return this.interactive;
		}
		public virtual void M(bool value)
		{
			this.interactive = value;
		}
		public virtual BFB G(object item)
		{
			GFB layoutData = this.AC();
			if (layoutData == null)
			{
				return null;
			}
			return this.S().HC(layoutData, item);
		}
		public virtual SZ G(DBC node)
		{
			// Falls back to the graph's own XM(node) when the layout has no info for the node, and
			// returns null if that throws; a node with info yields only its x and y.
			BFB nodeInfo = this.G((object)node);
			if (nodeInfo == null)
			{
				try
				{
					return ((OFC)node.T).XM(node);
				}
				catch (System.Exception)
				{
					return null;
				}
			}
			YAB position = nodeInfo.EC();
			return new SZ(position.D(), position.F());
		}
		public virtual KAB.SAB G(OFC graph)
		{
			HAB.LayoutRun run = new HAB.LayoutRun(this, graph);
			run.G();
			return run;
		}
		/// <summary>
		/// Drives a non-interactive run. HAB.G(OFC) calls G() to switch off interactive mode and
		/// set up the graph, each P(duration) sets a fresh deadline and advances through JDB.G from
		/// the saved step, and U() terminates the owner and passes the graph to M.
		/// </summary>
		private class LayoutRun : KAB.SAB
		{
			private readonly OFC graph;
			private int step;
			private readonly HAB owner;
			public LayoutRun(HAB owner, OFC graph)
			{
				this.owner = owner;
				this.graph = graph;
			}
			public virtual void G()
			{
				this.owner.M(false);
				this.owner.P(false);
				this.owner.P(this.graph);
				this.step = 0;
			}
			public virtual void P(long duration)
			{
				this.owner.maximumDuration = duration;
				this.owner.startTime = VSM.P();
				// lastCheckTime is reset together with startTime, so the first estimate in
				// UpdateCheckInterval covers only this slice.
				this.owner.lastCheckTime = this.owner.startTime;
				this.step = ((JDB)this.owner).G(this.step);
			}
			public virtual void U()
			{
				this.owner.F();
				this.owner.M(this.graph);
			}
		}
	}
}
