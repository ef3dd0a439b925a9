/*
 * Drives the base layout loop with stop and pause control, a work-to-sleep throttle and time-boxed
 * sessions. stateLock guards stopping, stopped, running and finished, and Lp loops on it until
 * running is false or finished is set. pauseLock guards paused; in continuous mode the step check
 * CI() loops on it until H() clears the flag. In continuous mode CL times each step and throttles
 * it through R. In the other mode steps are only counted, so that V can test an Lse session's
 * budget, and a met criterion marks the run paused instead of blocking.
 */
using System;
using System.Threading;
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	internal sealed class cTP : cNO
	{
		/// <summary>
		/// stopped ends the step loop; stopping also keeps a new run from starting.
		/// </summary>
		private bool stopped;
		private long workTime;
		private long sleepTime;
		private long workStart;
		private bool paused;
		private bool working;
		private readonly object pauseLock;
		private long startTime;
		private cMl mapping;
		private bool finished;
		private bool running;
		private bool stopping;
		private readonly object stateLock;
		private long budgetStart;
		private long budget;
		private int skippedSteps;
		private long lastCheck;
		public cTP() : this(true)
		{
		}
		private double workRatio = 0.9;
		private bool continuous = true;
		/// <summary>
		/// Number of counted steps between budget checks in V; N retunes it.
		/// </summary>
		private long checkInterval = 1L;
		public cTP(bool value) : base(value)
		{
			pauseLock = new object();
			mapping = new cTl();
			stateLock = new object();
			cTT criterion = new cTT();
			base.a(criterion);
		}
		public override void CI(Ty graph)
		{
			startTime = TP.G();
			object syncRoot = stateLock;
			PP.rD.rN.U<object>(syncRoot, 523, 551);
			try
			{
				if (stopping)
				{
					return;
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			// Clears stopped and the timing totals so the new run starts fresh.
			a(false);
			workTime = 0L;
			sleepTime = 0L;
			LM();
			base.CI(graph);
		}
		public override void vj(Ty graph)
		{
			startTime = TP.G();
			object syncRoot = stateLock;
			PP.rD.rN.U<object>(syncRoot, 557, 513);
			try
			{
				if (stopping)
				{
					// Setting finished here lets Lp's loop end even though base.vj never runs.
					running = false;
					finished = true;
					cTT.M<object>(stateLock, 10, 'z');
					return;
				}
				else
				{
					running = true;
					finished = false;
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			try
			{
				base.vj(graph);
			}
			finally
			{
				// This finally block marks the run over even when base.vj throws.
				object finishRoot = stateLock;
				PP.rD.rN.U<object>(finishRoot, 97, 77);
				try
				{
					running = false;
					finished = true;
					cTT.M<object>(stateLock, 773, '͵');
				}
				finally
				{
					cTT.M<object>(finishRoot, 61, 'R');
				}
			}
		}
		private void R()
		{
			// Example with workRatio 0.9: workTime 1000 and sleepTime 100 give 100 > 90, so a
			// TP.HO(50) pause follows. At sleepTime 112 the test gives 100 <= 100.8, and the
			// method returns at once.
			if (workTime * (1d - workRatio) <= sleepTime * workRatio)
			{
				return;
			}
			long sleepStart = TP.G();
			try
			{
				TP.HO(50L);
			}
			catch (Exception)
			{
				// Any exception from TP.HO leads to AlgorithmAbortedException.bY(); the finally
				// block still adds the elapsed time to sleepTime.
				AlgorithmAbortedException.bY();
			}
			finally
			{
				sleepTime += TP.G() - sleepStart;
			}
		}
		/// <summary>
		/// Returning true ends the loop. A stop is checked first so it wins over everything; CZ or
		/// Cx on the mapping keeps the loop going before any budget or criterion test.
		/// </summary>
		protected override bool CI()
		{
			if (i())
			{
				return true;
			}
			if (mapping.CZ())
			{
				return false;
			}
			if (mapping.Cx())
			{
				return false;
			}
			if (!e())
			{
				if (V())
				{
					return true;
				}
			}
			if (!aj().Wd(t()))
			{
				return false;
			}
			// In non-continuous mode a met criterion only marks the run paused and ends the loop,
			// without blocking.
			if (!e())
			{
				paused = true;
				return true;
			}
			object syncRoot = pauseLock;
			Monitor.Enter(syncRoot);
			try
			{
				paused = true;
				while (paused)
				{
					try
					{
						cVD.LfQ.y<object>(pauseLock, 'ƪ', 'Ƶ');
					}
					catch (Exception)
					{
						AlgorithmAbortedException.bY();
					}
				}
			}
			finally
			{
				cTT.M<object>(syncRoot, 150, 'ù');
			}
			// After resuming, a run that was not stopped restarts the work timer and goes on.
			if (!i())
			{
				LM();
				return false;
			}
			return true;
		}
		private bool V()
		{
			if (f())
			{
				return true;
			}
			// skippedSteps must exceed checkInterval, which is at least 1, so N always divides by
			// 2 or more.
			if (skippedSteps > checkInterval)
			{
				long deadline = budgetStart + budget;
				long now = TP.G();
				N(now, deadline);
				skippedSteps = 0;
				lastCheck = now;
				return now >= deadline;
			}
			return false;
		}
		private void N(long now, long deadline)
		{
			if (f())
			{
				return;
			}
			// Example: 10 steps over 50 time units give 5 per step; with 100 units left,
			// checkInterval becomes 100 / 5 + 1 = 21.
			long stepDuration = (now - lastCheck) / skippedSteps;
			long remaining = deadline - now;
			if (stepDuration > 0L && remaining > 0L)
			{
				checkInterval = remaining / stepDuration + 1L;
			}
		}
		protected override void Ws(int step)
		{
			base.Ws(step);
			if (mapping.CZ())
			{
				mapping.hb(bpl);
				GG();
			}
			if (mapping.Cx())
			{
				mapping.hg(bpl);
			}
		}
		public new void H()
		{
			object syncRoot = pauseLock;
			PP.rD.rN.U<object>(syncRoot, 721, 765);
			try
			{
				if (paused)
				{
					paused = false;
					cTT.M<object>(pauseLock, 442, 'Ǌ');
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			startTime = TP.G();
		}
		protected override void CL()
		{
			// Only continuous mode times steps. It closes the work span, runs the step, throttles,
			// then reopens the span so R's pause does not count as work.
			if (e())
			{
				O();
				base.CL();
				R();
				LM();
			}
			else
			{
				skippedSteps++;
			}
		}
		private void O()
		{
			workTime += TP.G() - workStart;
			working = false;
		}
		private void LM()
		{
			workStart = TP.G();
			working = true;
		}
		public cMl h()
		{
			return mapping;
		}
		public void a(cMl value)
		{
			mapping = value;
		}
		public void a(cMA value)
		{
			mapping.hv(value);
		}
		public bool n()
		{
			return working;
		}
		public void LL()
		{
			object syncRoot = stateLock;
			PP.rD.rN.U<object>(syncRoot, 222, 242);
			try
			{
				stopping = true;
				stopped = true;
			}
			finally
			{
				cTT.M<object>(syncRoot, 481, 'Ǝ');
			}
			// A paused continuous run would otherwise stay in CI()'s loop.
			if (f())
			{
				H();
			}
		}
		public void Lp()
		{
			LL();
			object syncRoot = stateLock;
			PP.rD.rN.U<object>(syncRoot, 157, 177);
			try
			{
				// Exceptions from the wait are ignored; the loop rechecks running and finished.
				while (running && !finished)
				{
					try
					{
						cVD.LfQ.y<object>(stateLock, 'ά', 'γ');
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
		public double m()
		{
			return workRatio;
		}
		public void a(double value)
		{
			workRatio = value;
		}
		internal void a(bool value)
		{
			object syncRoot = stateLock;
			PP.rD.rN.U<object>(syncRoot, 367, 323);
			try
			{
				stopped = value;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
		public bool i()
		{
			bool result;
			object syncRoot = stateLock;
			PP.rD.rN.U<object>(syncRoot, 859, 887);
			try
			{
				result = stopped;
			}
			finally
			{
				cTT.M<object>(syncRoot, 606, 'ȱ');
			}
			return result;
		}
		public bool f()
		{
			bool result;
			object syncRoot = pauseLock;
			PP.rD.rN.U<object>(syncRoot, 774, 810);
			try
			{
				result = paused;
			}
			finally
			{
				cTT.M<object>(syncRoot, 32, 'O');
			}
			return result;
		}
		public long k()
		{
			return startTime;
		}
		internal long Ld()
		{
			return TP.G() - startTime;
		}
		public bool e()
		{
			return continuous;
		}
		public void b(bool value)
		{
			continuous = value;
		}
		public cNl a(object element)
		{
			cNk layout = ah();
			if (layout == null)
			{
				return null;
			}
			return h().CK(layout, element);
		}
		public NE a(Mi node)
		{
			cNl layout = a((object) node);
			if (layout == null)
			{
				// Without a layout record, the graph's own D value is used, and any failure there
				// gives null.
				try
				{
					return ((Ty) node.H).D(node);
				}
				catch (Exception)
				{
					return null;
				}
			}
			else
			{
				cNf position = layout.h0();
				return new NE(position.ex(), position.ez());
			}
		}
		public cPq.LKh a(Ty graph)
		{
			cTP.Lse session = new cTP.Lse(this, graph);
			session.l();
			return session;
		}
		/// <summary>
		/// Time-boxed session. l() switches the owner to non-continuous mode. Each hW call sets a
		/// fresh budget and passes the running step count to the base a(int), which returns the new
		/// count. Av stops the owner and calls Wo.
		/// </summary>
		private sealed class Lse : cPq.LKh
		{
			private readonly Ty graph;
			private int steps;
			public Lse(cTP owner, Ty graph) : base()
			{
				this.owner = owner;
				this.graph = graph;
			}
			private readonly cTP owner;
			public void l()
			{
				owner.b(false);
				owner.c(graph);
				steps = 0;
			}
			public void hW(long duration)
			{
				owner.budget = duration;
				owner.budgetStart = TP.G();
				// lastCheck starts at the budget start, so N's first step duration covers this
				// call.
				owner.lastCheck = owner.budgetStart;
				steps = ((cNO) owner).a(steps);
			}
			public void Av()
			{
				owner.LL();
				owner.Wo(graph);
			}
		}
	}
}
