/*
 * Drives an iterative layout run on top of Yfk and decides after each step whether to stop, pause
 * or go on. In timed mode (the default), each step's cost is added to activeTime and Throttle
 * calls fR.V(50L) to keep sleepTime near the share set by sleepRatio, while a pause blocks the
 * loop on pauseLock until P releases it. In untimed mode, which the LayoutSession from a(vt) sets,
 * steps only count skippedSteps, and IsPhaseOver ends a phase once phaseDuration has passed since
 * Nm. stateLock guards the stop flags and lets JY wait until mD finishes.
 */
using System;
using System.Runtime.CompilerServices;
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class YvE : Yfk
	{
		private bool stopped;

		private long activeTime;

		private long sleepTime;

		private long activeStart;

		private bool paused;

		private bool active;

		private readonly object pauseLock;

		private long startTime;

		private Yfl handler;

		private bool finished;

		private bool running;

		/// <summary>
		/// Set only by Jt; once it is set, JU(vt) returns before any reset and mD returns at once
		/// with the run marked finished.
		/// </summary>
		private bool stopRequested;

		private readonly object stateLock;

		private long phaseStart;

		private long phaseDuration;

		private int skippedSteps;

		private long lastCheck;

		private double sleepRatio = 0.9;

		private bool timed = true;

		/// <summary>
		/// Skipped steps allowed before IsPhaseOver reads fR.k() again; it stays at least 1, so
		/// skippedSteps is at least 2 when AdjustCheckInterval divides by it.
		/// </summary>
		private long checkInterval = 1L;

		public YvE()
			: this(g: true)
		{
		}

		public YvE(bool g)
			: base(g)
		{
			pauseLock = new object();
			handler = new Yvl();
			stateLock = new object();
			YvB settings = new YvB();
			base.a(settings);
		}

		public override void JU(vt g)
		{
			startTime = fR.k();
			lock (stateLock)
			{
				if (stopRequested)
				{
					return;
				}
			}
			a(false);
			activeTime = 0L;
			sleepTime = 0L;
			StartActiveClock();
			base.JU(g);
		}

		public override void mD(vt g)
		{
			startTime = fR.k();
			lock (stateLock)
			{
				if (stopRequested)
				{
					running = false;
					finished = true;
					xO.k<object>(stateLock, 'Χ', 'Ϯ');
					return;
				}
				running = true;
				finished = false;
			}
			try
			{
				base.mD(g);
			}
			finally
			{
				lock (stateLock)
				{
					running = false;
					finished = true;
					xO.k<object>(stateLock, 'Ƈ', 'ǎ');
				}
			}
		}

		private void Throttle()
		{
			// Worked: with sleepRatio 0.9 this sleeps while sleepTime < activeTime / 9, e.g.
			// activeTime 900 and sleepTime 90 give 90 > 81, so one more slice runs.
			if (activeTime * (1.0 - sleepRatio) > sleepTime * sleepRatio)
			{
				long sleepStart = fR.k();
				try
				{
					try
					{
						fR.V(50L);
					}
					catch (Exception)
					{
						AlgorithmAbortedException.t();
					}
				}
				finally
				{
					sleepTime += fR.k() - sleepStart;
				}
			}
		}

		protected override bool JU()
		{
			if (i())
			{
				return true;
			}
			if (handler.JI())
			{
				return false;
			}
			if (handler.Jy())
			{
				return false;
			}
			// Untimed mode ends the step loop when the phase time is up or a pause is set.
			if (!e() && IsPhaseOver())
			{
				return true;
			}
			if (!aj().UW(t()))
			{
				return false;
			}
			if (!e())
			{
				paused = true;
				return true;
			}
			lock (pauseLock)
			{
				paused = true;
				while (paused)
				{
					try
					{
						GR.M<object>(pauseLock, 'Ţ', 280);
					}
					catch (Exception)
					{
						AlgorithmAbortedException.t();
					}
				}
			}
			// Jt may have released the pause, so stopped is checked again and a stop wins over
			// resuming.
			if (i())
			{
				return true;
			}
			StartActiveClock();
			return false;
		}

		private bool IsPhaseOver()
		{
			if (f())
			{
				return true;
			}
			if (skippedSteps <= checkInterval)
			{
				return false;
			}
			long phaseEnd = phaseStart + phaseDuration;
			long now = fR.k();
			AdjustCheckInterval(now, phaseEnd);
			skippedSteps = 0;
			lastCheck = now;
			return now >= phaseEnd;
		}

		private void AdjustCheckInterval(long g, long l)
		{
			if (!f())
			{
				// Worked: 10 steps over 100 units give 10 per step, and with 500 left
				// checkInterval becomes 51; a per-step cost of 0 keeps the old interval.
				long timePerStep = (g - lastCheck) / skippedSteps;
				long remaining = l - g;
				if (timePerStep > 0 && remaining > 0)
				{
					checkInterval = remaining / timePerStep + 1;
				}
			}
		}

		protected override void Ug(int g)
		{
			base.Ug(g);
			if (handler.JI())
			{
				handler.Uo(caw);
				this.Nf();
			}
			if (handler.Jy())
			{
				handler.UR(caw);
			}
		}

		public void P()
		{
			lock (pauseLock)
			{
				if (paused)
				{
					paused = false;
					xO.k<object>(pauseLock, '\u0014', ']');
				}
			}
			startTime = fR.k();
		}

		protected override void Jv()
		{
			if (e())
			{
				// Only the base step counts as active time; the clock stops before Throttle so
				// sleeping is not added to activeTime.
				StopActiveClock();
				base.Jv();
				Throttle();
				StartActiveClock();
			}
			else
			{
				// Untimed mode does not run base.Jv; it only counts the step for IsPhaseOver.
				skippedSteps++;
			}
		}

		private void StopActiveClock()
		{
			activeTime += fR.k() - activeStart;
			active = false;
		}

		private void StartActiveClock()
		{
			activeStart = fR.k();
			active = true;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Yfl h()
		{
			return handler;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(Yfl g)
		{
			handler = g;
		}

		public void a(YfZ g)
		{
			handler.Uf(g);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool n()
		{
			return active;
		}

		public void Jt()
		{
			lock (stateLock)
			{
				stopRequested = true;
				stopped = true;
			}
			// Releases a paused JU() so it sees the stop flag and returns.
			if (f())
			{
				P();
			}
		}

		public void JY()
		{
			Jt();
			lock (stateLock)
			{
				while (running && !finished)
				{
					try
					{
						// Exceptions are swallowed and the wait repeats until the finally block in
						// mD clears running.
						GR.M<object>(stateLock, '˦', 668);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double m()
		{
			return sleepRatio;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double g)
		{
			sleepRatio = g;
		}

		internal void a(bool g)
		{
			lock (stateLock)
			{
				stopped = g;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool i()
		{
			bool result;
			lock (stateLock)
			{
				result = stopped;
			}
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool f()
		{
			bool result;
			lock (pauseLock)
			{
				result = paused;
			}
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long k()
		{
			return startTime;
		}

		internal long JF()
		{
			return fR.k() - startTime;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool e()
		{
			return timed;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool g)
		{
			timed = g;
		}

		public YYl a(object g)
		{
			YYJ layoutGraph = ah();
			if (layoutGraph == null)
			{
				return null;
			}
			return h().JI(layoutGraph, g);
		}

		public Yp a(fU g)
		{
			YYl layoutNode = a((object)g);
			if (layoutNode != null)
			{
				YYw position = layoutNode.h0();
				return new Yp(position.ex(), position.ez());
			}
			try
			{
				return ((vt)g.X).O(g);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public YpA.boD a(vt g)
		{
			LayoutSession session = new LayoutSession(this, g);
			session.r();
			return session;
		}

		private sealed class LayoutSession : YpA.boD
		{
			private readonly vt graph;

			private int step;

			private readonly YvE owner;

			public LayoutSession(YvE owner, vt graph)
			{
				this.owner = owner;
				this.graph = graph;
			}

			public void r()
			{
				// Puts the owner into untimed mode, so steps take the skippedSteps and phase-time
				// path.
				owner.b(false);
				owner.c(graph);
				step = 0;
			}

			public void Nm(long g)
			{
				// Sets the phase window before stepping; lastCheck equals phaseStart so the first
				// per-step estimate covers only this phase.
				owner.phaseDuration = g;
				owner.phaseStart = fR.k();
				owner.lastCheck = owner.phaseStart;
				step = ((Yfk)owner).a(step);
			}

			public void Jf()
			{
				owner.Jt();
				owner.UL(graph);
			}
		}
	}
}
