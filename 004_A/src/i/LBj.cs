/*
 * Runs a layout with pause, stop and CPU-throttling control on top of LNw. In the default
 * throttled mode, QZ times each step, and Throttle adds NP.Fh(50) pauses to keep the step time
 * near cpuShare. When the stop criterion (an LBP by default) reports done, Ih holds the run thread
 * on pauseLock until cu resumes it. In budget mode, which YSS switches on, steps are counted and
 * the clock is read only every checkInterval steps. There, a finished criterion marks the run
 * paused and ends it. stateLock covers stopRequested, terminated, and the layoutActive/layoutDone
 * pair that cK waits on.
 */
using System;
using System.Collections;
using System.Xml;
using zaldaNia.jalsaTro.Algorithms;
namespace i
{
	internal sealed class LBj : LNw
	{
		/// <summary>
		/// Step handle returned by a(BI). r switches the owner to budget mode and resets the
		/// iteration count. Each jI runs under the given budget starting from the stored iteration.
		/// Ix terminates the owner and passes graph to uS.
		/// </summary>
		private sealed class YSS : LOk.YQH
		{
			private readonly BI graph;
			private int iteration = 0;
			private readonly LBj owner;
			public YSS(LBj owner, BI graph)
			{
				this.owner = owner;
				this.graph = graph;
			}
			public void r()
			{
				owner.b(false);
				owner.c(graph);
				iteration = 0;
			}
			public void jI(long budget)
			{
				owner.timeBudget = budget;
				owner.budgetStart = NP.r();
				owner.lastCheckTime = owner.budgetStart;
				// The returned count is stored, so the next jI continues where this one stopped;
				// only r sets it back to 0.
				iteration = ((LNw)owner).a(iteration);
			}
			public void Ix()
			{
				owner.cw();
				owner.uS(graph);
			}
		}
		/// <summary>
		/// Share of measured time that Throttle lets steps run; the rest is left for NP.Fh pauses.
		/// </summary>
		private double cpuShare = 0.9;
		private bool stopRequested = false;
		private bool throttling = true;
		private long runTime = 0L;
		/// <summary>
		/// Number of steps between clock reads in budget mode. It is recomputed from the measured
		/// time per step and never drops below 1.
		/// </summary>
		private long checkInterval = 1L;
		private long sleepTime = 0L;
		private long lastCheckTime;
		private long startTime;
		private long runStart;
		private bool paused = false;
		private bool timing = false;
		private readonly object pauseLock;
		private LBO controller;
		private bool layoutDone = false;
		private bool layoutActive = false;
		private bool terminated = false;
		private readonly object stateLock;
		private long budgetStart;
		private long timeBudget;
		private int stepCount;
		public LBj() : this(true)
		{
		}
		public LBj(bool value) : base(value)
		{
			pauseLock = new object();
			controller = new LOO();
			stateLock = new object();
			// Default stop criterion, with w = 0.05 and s = 0.03.
			LBP criterion = new LBP();
			((LNw)this).a((LND)criterion);
		}
		public override void Qe(BI graph)
		{
			// startTime is the base for cI, the elapsed time that LBP checks against its limit.
			startTime = NP.r();
			object lockObject;
			jP.YHg.h<object>(lockObject = stateLock, 71, '$');
			try
			{
				// terminated is never cleared in this class, so after cw every later Qe returns
				// here without running.
				if (terminated)
				{
					return;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			// Clears a stop left from an earlier run and resets run and sleep accounting, so
			// Throttle starts from zero.
			a(false);
			runTime = 0L;
			sleepTime = 0L;
			StartTiming();
			base.Qe(graph);
		}
		public override void kn(BI graph)
		{
			startTime = NP.r();
			object lockObject;
			jP.YHg.h<object>(lockObject = stateLock, 749, 'ʎ');
			try
			{
				// cK waits on the layoutActive/layoutDone pair. Even a terminated call marks
				// itself done, so a waiting cK can end.
				if (terminated)
				{
					layoutActive = false;
					layoutDone = true;
					cO.YYj.m<object>(stateLock, 'ý', 133);
					return;
				}
				layoutActive = true;
				layoutDone = false;
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			try
			{
				base.kn(graph);
			}
			finally
			{
				// This block runs even when base.kn throws, so layoutDone is set after every
				// layout run.
				object finishLock;
				jP.YHg.h<object>(finishLock = stateLock, 116, '\u0017');
				try
				{
					layoutActive = false;
					layoutDone = true;
					cO.YYj.m<object>(stateLock, 'ʹ', 705);
				}
				finally
				{
					NF.aL.C<object>(finishLock, 575, 578);
				}
			}
		}
		private void Throttle()
		{
			// Holds pauses near (1 - cpuShare) of the total time. With cpuShare 0.9 and runTime
			// 1000, sleepTime 50 gives 100 > 45, so NP.Fh runs. sleepTime 120 gives 100 > 108,
			// which is false, so it does not.
			if (runTime * (1.0 - cpuShare) > sleepTime * cpuShare)
			{
				long sleepStart = NP.r();
				try
				{
					try
					{
						NP.Fh(50L);
					}
					catch (Exception)
					{
						AlgorithmAbortedException.m();
					}
				}
				finally
				{
					sleepTime += NP.r() - sleepStart;
				}
			}
		}
		/// <summary>
		/// Returns true to end the step loop. A stop request ends it. Controller activity (IM or
		/// IV) keeps it going. Budget mode ends it when the budget is used up. A criterion that is
		/// not yet done lets it continue.
		/// </summary>
		protected override bool Ih()
		{
			if (this.i())
			{
				return true;
			}
			if (controller.IM())
			{
				return false;
			}
			if (controller.IV())
			{
				return false;
			}
			if (!e() && CheckTimeBudget())
			{
				return true;
			}
			if (!aj().uD(t()))
			{
				return false;
			}
			// In budget mode a finished run only marks itself paused. After that, CheckTimeBudget
			// returns true on every call until cu runs.
			if (!e())
			{
				paused = true;
				return true;
			}
			object lockObject;
			// In throttled mode the run thread stays here until cu clears paused. An exception
			// during the wait is turned into AlgorithmAbortedException.m().
			System.Threading.Monitor.Enter(lockObject = pauseLock);
			try
			{
				paused = true;
				while (paused)
				{
					try
					{
						DU.f<object>(pauseLock, 548, 'ɧ');
					}
					catch (Exception)
					{
						AlgorithmAbortedException.m();
					}
				}
			}
			finally
			{
				NF.aL.C<object>(lockObject, 242, 143);
			}
			if (this.i())
			{
				return true;
			}
			// After a resume, step timing restarts so the paused time is not added to runTime.
			StartTiming();
			return false;
		}
		private bool CheckTimeBudget()
		{
			if (f())
			{
				return true;
			}
			// The clock is read only once stepCount passes checkInterval, so the budget can be
			// overrun by up to one interval of steps.
			if (stepCount <= checkInterval)
			{
				return false;
			}
			long deadline = budgetStart + timeBudget;
			long now = NP.r();
			UpdateCheckInterval(now, deadline);
			stepCount = 0;
			lastCheckTime = now;
			return now >= deadline;
		}
		private void UpdateCheckInterval(long now, long deadline)
		{
			if (!f())
			{
				// Example: 200 time units over 10 steps is 20 per step; with 1000 left, the next
				// check comes after 51 steps. stepCount is at least 2 here. Integer division can
				// make timePerStep 0, which keeps the old interval.
				long timePerStep = (now - lastCheckTime) / stepCount;
				long remaining = deadline - now;
				if (timePerStep > 0L && remaining > 0L)
				{
					checkInterval = remaining / timePerStep + 1L;
				}
			}
		}
		protected override void uY(int step)
		{
			base.uY(step);
			if (controller.IM())
			{
				controller.ue(btp);
				this.Mv();
			}
			if (controller.IV())
			{
				controller.uZ(btp);
			}
		}
		public void cu()
		{
			object lockObject;
			jP.YHg.h<object>(lockObject = pauseLock, 423, 'Ǆ');
			try
			{
				if (paused)
				{
					paused = false;
					cO.YYj.m<object>(pauseLock, '̦', 862);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			// Resetting startTime restarts cI, so LBP's time limit counts from the resume.
			startTime = NP.r();
		}
		protected override void QZ()
		{
			// Throttled mode times each base step and may pause after it; budget mode only counts
			// steps for CheckTimeBudget.
			if (e())
			{
				StopTiming();
				base.QZ();
				Throttle();
				StartTiming();
				return;
			}
			stepCount++;
		}
		private void StopTiming()
		{
			runTime += NP.r() - runStart;
			timing = false;
		}
		private void StartTiming()
		{
			runStart = NP.r();
			timing = true;
		}
		public LBO h()
		{
			return controller;
		}
		public void a(LBO value)
		{
			controller = value;
		}
		public void a(LBM listener)
		{
			controller.uT(listener);
		}
		public bool n()
		{
			return timing;
		}
		public void cw()
		{
			object lockObject;
			jP.YHg.h<object>(lockObject = stateLock, 440, 'Ǜ');
			try
			{
				// Sets both flags. If the run is paused in Ih, cu wakes it so it sees the stop.
				terminated = true;
				stopRequested = true;
			}
			finally
			{
				NF.aL.C<object>(lockObject, 275, 366);
			}
			if (f())
			{
				cu();
			}
		}
		public void cK()
		{
			cw();
			object lockObject;
			jP.YHg.h<object>(lockObject = stateLock, 210, '±');
			try
			{
				// Waits only while a kn call is in progress. Exceptions during the wait are
				// ignored and the loop checks again.
				while (layoutActive && !layoutDone)
				{
					try
					{
						DU.f<object>(stateLock, 594, 'ȑ');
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
		public double m()
		{
			return cpuShare;
		}
		public void a(double value)
		{
			cpuShare = value;
		}
		internal void a(bool value)
		{
			object lockObject;
			jP.YHg.h<object>(lockObject = stateLock, 735, 'ʼ');
			try
			{
				stopRequested = value;
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
		public bool i()
		{
			bool result;
			object lockObject;
			jP.YHg.h<object>(lockObject = stateLock, 960, 'Σ');
			try
			{
				result = stopRequested;
			}
			finally
			{
				NF.aL.C<object>(lockObject, 293, 344);
			}
			return result;
		}
		public bool f()
		{
			bool result;
			object lockObject;
			jP.YHg.h<object>(lockObject = pauseLock, 346, 'Ĺ');
			try
			{
				result = paused;
			}
			finally
			{
				NF.aL.C<object>(lockObject, 909, 1008);
			}
			return result;
		}
		public long k()
		{
			return startTime;
		}
		internal long cI()
		{
			return NP.r() - startTime;
		}
		public bool e()
		{
			return throttling;
		}
		public void b(bool value)
		{
			throttling = value;
		}
		/// <summary>
		/// Returns null while there is no layout; otherwise the controller maps node to its layout
		/// entry.
		/// </summary>
		public LNO a(object node)
		{
			LNL layout = ah();
			if (layout == null)
			{
				return null;
			}
			return h().Qj(layout, node);
		}
		public LO a(NF node)
		{
			LNO nodeLayout = a((object)node);
			if (nodeLayout != null)
			{
				LNB position = nodeLayout.h0();
				return new LO(position.ex(), position.ez());
			}
			// Without a layout entry, falls back to the position from the node's own graph, or
			// null if that throws.
			try
			{
				return ((BI)(object)node.y).w(node);
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// Calling r on the new handler switches this runner into budget mode before the handle is
		/// returned.
		/// </summary>
		public LOk.YQH a(BI graph)
		{
			LBj.YSS handler = new LBj.YSS(this, graph);
			handler.r();
			return handler;
		}
		internal static XmlNodeList H<T0, T1>(T0 node, T1 xpath, char check, int mask) where T0 : XmlNode where T1 : class
		{
			IEnumerable nodes = null;
			int attempt = 0;
			int[] first = aF.G;
			int[] second = TQ.mZ.jh;
			byte[] third = eT.nt.Ne;
			int state = first[145] - 8725;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 8:
						attempt++;
						state = third[157] - 227;
						break;
					case 1:
						{
							int key = ((check ^ mask) - 68) ^ attempt;
							NF.aX.T[117] = (char)((NF.aX.T[117] ^ mask) & 37);
							state = key == 0 ? 9 : 5;
							break;
						}
					case 2:
						return nodes as XmlNodeList;
					case 3:
						attempt = 0;
						state = first[145] - 8725;
						break;
					case 5:
						nodes = null;
						state = 0;
						break;
					case 7:
						state = third[157] - 227;
						break;
					case 9:
						nodes = node.SelectNodes((string)(object)xpath);
						state = second[409] - 24252;
						break;
					case 4:
					case 6:
					case 11:
						state = 1;
						break;
					default:
						state = 3;
						break;
				}
			}
		}
	}
}
