/*
 * Runs an iterative, force-driven placement of graph nodes and the stages around it. Frt drives
 * rounds through its FFw base: it counts steps, checks a deadline, can sleep to hold work near a
 * set share of wall time, and lets other threads pause (waiting), resume (aU) or cancel (ax, aC)
 * it under two locks. FrX and FrJ decide when to stop and report progress from the context's
 * dp()/df() values, the iteration count and elapsed time. Each FFG class writes one force term
 * into a reusable FFV vector, the Frw strategies map items to layout records, and the FFF stages
 * set edge lengths or shrink positions into an ellipse.
 */
using System;
namespace t
{
	/// <summary>
	/// Strategy that resolves items against the graph currently held by G; items from another graph
	/// are first translated with eM or ej into the current graph.
	/// </summary>
	internal sealed class FrP : Frw
	{
		public FrP(FFw b)
		{
			G = b;
		}
		
		/// <summary>
		/// Goes through G.ac() to the current graph; null when G holds no data yet, so every lookup
		/// below returns null instead of throwing.
		/// </summary>
		public eN a()
		{
			FrN data = G.ac();
			if (data == null)
			{
				return null;
			}
			return (eN) data.@do();
		}
		
		
		public rB ff(object obj)
		{
			if (obj == null)
			{
				throw new System.ArgumentNullException("Node must not be null");
			}
			eN graph = this.a();
			if (graph == null)
			{
				return null;
			}
			return graph.eM(obj);
		}
		
		
		public FZ q(object obj)
		{
			if (obj == null)
			{
				throw new System.ArgumentNullException("Edge must not be null");
			}
			eN graph = this.a();
			if (graph == null)
			{
				return null;
			}
			return graph.ej(obj);
		}
		
		
		
		/// <summary>
		/// The object cast picks the ff(object) overload; without it this call would recurse into
		/// itself. Only a counterpart whose b is non-null gets a record, and a
		/// NullReferenceException inside cA yields null.
		/// </summary>
		public FFs ff(rB node)
		{
			rB found = this.ff((object) node);
			if (found != null)
			{
				if (found.b != null)
				{
					FrN data = G.ac();
					try
					{
						return data.cA(found);
					}
					catch (System.NullReferenceException)
					{
						return null;
					}
				}
			}
			return null;
		}
		
		public FrM ff(FZ edge)
		{
			FZ found = this.q(edge);
			if (found != null)
			{
				if (found.K != null)
				{
					FrN data = G.ac();
					try
					{
						return data.cs(found);
					}
					catch (System.NullReferenceException)
					{
						return null;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Edges whose K is already the current graph are used as they are; any other item is
		/// translated through q first.
		/// </summary>
		public override FFl.Gjj AM(FFl layout, object item)
		{
			FZ edge;
			if (!((item is FZ)) || ((FZ)item).K != (object) this.a())
			{
				edge = this.q(item);
			}
			else
			{
				edge = (FZ)item;
			}
			return layout.ch(edge);
		}
		
		/// <summary>
		/// Nodes already owned by the current graph go straight to layout.ch; other items are
		/// translated through ff(object), and a missing counterpart returns null.
		/// </summary>
		public override FFl.Gjp Al(FFl layout, object item)
		{
			rB node;
			if (!((item is rB)) || ((rB)item).b != (object) this.a())
			{
				node = this.ff(item);
			}
			else
			{
				node = (rB)item;
			}
			if (node == null)
			{
				return null;
			}
			return layout.ch(node);
		}
	}
	
	/// <summary>
	/// Stopping rule: o is the bar that dp() must fall below, h the bar for df(), bwj caps
	/// iterations and N caps elapsed time. Each cap's maximum value means no cap.
	/// </summary>
	internal class FrX : FFu
	{
		
		public FrX() : this(0.05, 0.03)
		{
		}
		
		public FrX(double maxpp, double minpp)
		{
			o = maxpp;
			h = minpp;
		}
		protected double o;
		protected double h;
		
		public virtual double e()
		{
			return o;
		}
		
		
		public virtual void c(double value)
		{
			o = value;
		}
		
		
		public virtual double b()
		{
			return h;
		}
		
		
		public virtual void d(double value)
		{
			h = value;
		}
		
		
		public virtual int c()
		{
			return bwj;
		}
		
		
		/// <summary>
		/// Zero means unlimited and is stored as int.MaxValue, which cn and cB treat as no cap; any
		/// other value is stored as given.
		/// </summary>
		public virtual void a(int value)
		{
			if (value == 0)
			{
				bwj = 2147483647;
				return;
			}
			bwj = value;
		}
		
		
		public virtual long d()
		{
			return N;
		}
		
		
		/// <summary>
		/// Same convention as the iteration cap: zero becomes long.MaxValue, meaning no time limit.
		/// </summary>
		public virtual void a(long value)
		{
			if (value == 0L)
			{
				N = 9223372036854775807L;
				return;
			}
			N = value;
		}
		protected int bwj = 2147483647;
		protected long N = 9223372036854775807L;
		
		/// <summary>
		/// Returns exactly 1 once cB says stop; otherwise the value is clamped below 1. Example
		/// with o = 0.05 and dp() = 0.5: span is 0.95 and progress is 1 - 0.45/0.95 ≈ 0.526, which
		/// Vh.b then merges with the iteration and time shares.
		/// </summary>
		public virtual double cn(FFr ctx)
		{
			if (this.cB(ctx))
			{
				return 1d;
			}
			double span = 1d - o;
			double progress = 1d - (ctx.d().dp() - o) / span;
			double iterationShare = 0d;
			// A share stays 0 when its cap is non-positive or unlimited, so it cannot pull the
			// result.
			if (bwj > 0 && bwj < 2147483647)
			{
				iterationShare = (double) ctx.c() / (double) bwj;
			}
			double timeShare = 0d;
			if (N > 0L && N < 9223372036854775807L)
			{
				// Casting xQ() to Frt requires the driving layouter to be an Frt; any other type
				// throws InvalidCastException.
				timeShare = (double)((Frt) ctx.xQ()).aP() / (double) N;
			}
			double result = Vh.b(progress, iterationShare, 910, 1013);
			result = Vh.b(result, timeShare, 201, 178);
			if (result < 0)
			{
				result = 0d;
			}
			else
			{
				if (result > 1)
				{
					result = 0.9999999;
				}
			}
			return result;
		}

		/// <summary>
		/// Checked in order: fewer than two items (I) in the graph means stop, elapsed time past N
		/// means stop, and reaching bwj iterations means stop. Otherwise the run continues while
		/// dp() &gt;= o and stops once df() &lt; h. Example with o = 0.05 and h = 0.03: dp 0.04
		/// with df 0.02 stops, while df 0.04 continues.
		/// </summary>
		public virtual bool cB(FFr ctx)
		{
			if (ctx.d().@do().I >= 2)
			{
				if (((Frt) ctx.xQ()).aP() > N)
				{
					return true;
				}
				if (ctx.c() < bwj)
				{
					if (ctx.d().dp() >= o)
					{
						return false;
					}
					return ctx.d().df() < h;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Layouter with pause, resume and cancel support. waitLock guards waiting; stateLock guards
	/// cancelled, stopped, running and finished, so reads of those go through i() and f().
	/// </summary>
	internal sealed class Frt : FFw
	{
		private Frs strategy;
		private bool running;
		private long startTime;
		private bool working;
		private long workTime;
		private bool waiting;
		private bool finished;
		private bool stopped;
		private readonly object waitLock;
		private readonly object stateLock;
		/// <summary>
		/// roundStart plus roundDuration form the deadline TimeIsUp compares against; lastCheck and
		/// stepCount measure how fast steps run between clock reads.
		/// </summary>
		private long roundStart;
		private long roundDuration;
		private long workStart;
		private long lastCheck;
		private int stepCount;
		private bool cancelled;
		/// <summary>
		/// Target fraction of wall time spent working when Throttle runs; 0.9 allows about one unit
		/// of sleep per nine units of work.
		/// </summary>
		private double workShare = 0.9;
		private bool active = true;
		/// <summary>
		/// Number of steps TimeIsUp lets pass before it reads the clock again; AdjustCheckInterval
		/// resizes it.
		/// </summary>
		private long checkInterval = 1L;
		private long sleepTime;
		
		public Frt() : this(true)
		{
		}
		
		/// <summary>
		/// Installs a default FrX as the termination rule and Fls as the item-mapping strategy.
		/// </summary>
		public Frt(bool createOwnCrossingCost) : base(createOwnCrossingCost)
		{
			waitLock = new object();
			strategy = new Fls();
			stateLock = new object();
			FrX lm = new FrX();
			base.a(lm);
		}
		
		/// <summary>
		/// Does nothing after a cancel; the early return inside try still reaches the finally that
		/// releases stateLock. Otherwise it clears stopped, zeroes the work and sleep totals and
		/// starts the work timer before the base run.
		/// </summary>
		public override void AU(rt g)
		{
			startTime = ru.G();
			object gate = stateLock;
			Pi.b<object>(gate, '\u0089', 144);
			try
			{
				if (cancelled)
				{
					return;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(gate);
			}
			this.a(false);
			workTime = 0L;
			sleepTime = 0L;
			this.StartWorkTimer();
			base.AU(g);
		}
		
		/// <summary>
		/// running and finished are set around base.yA in a finally, so they are updated even if
		/// the base throws; aC loops on these two flags while waiting on stateLock, and FaG.P is
		/// called on that lock after each update.
		/// </summary>
		public override void yA(rt g)
		{
			startTime = ru.G();
			object gate = stateLock;
			Pi.b<object>(gate, '\u032A', 819);
			try
			{
				if (cancelled)
				{
					running = false;
					finished = true;
					FaG.P<object>(stateLock, '\u012A', 295);
					return;
				}
				running = true;
				finished = false;
			}
			finally
			{
				System.Threading.Monitor.Exit(gate);
			}
			try
			{
				base.yA(g);
			}
			finally
			{
				object innerGate = stateLock;
				Pi.b<object>(innerGate, '\u0082', 155);
				try
				{
					running = false;
					finished = true;
					FaG.P<object>(stateLock, '\u03F2', 1023);
				}
				finally
				{
					Fwh.q<object>(innerGate, 300, 296);
				}
			}
		}
		
		/// <summary>
		/// Example with workShare 0.9: workTime 900 and sleepTime 50 give 90 &gt; 45, so it sleeps;
		/// once sleepTime reaches 100 the sides are equal (90 vs 90) and it stops sleeping.
		/// sleepTime is measured with ru.G rather than assumed to be 50.
		/// </summary>
		private void Throttle()
		{
			// Sleeps only when workTime * (1 - workShare) exceeds sleepTime * workShare.
			if ((double) workTime * (1d - workShare) > (double) sleepTime * workShare)
			{
				long n = ru.G();
				try
				{
					try
					{
						ru.vN(50L);
					}
					catch (System.Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.j();
					}
				}
				finally
				{
					sleepTime += ru.G() - n;
				}
			}
		}
		
		/// <summary>
		/// Decides after each step whether the round ends. A stop request wins first, and pending
		/// strategy work (AZ or AK) keeps it going. In inactive mode the deadline can end the
		/// round. Once the stop rule is met, inactive mode just marks waiting and returns, while
		/// active mode blocks until aU clears waiting.
		/// </summary>
		protected override bool An()
		{
			if (this.i())
			{
				return true;
			}
			if (strategy.AZ() || strategy.AK())
			{
				return false;
			}
			if (!this.e() && this.TimeIsUp())
			{
				return true;
			}
			if (!this.aj().cB(this.t()))
			{
				return false;
			}
			if (!this.e())
			{
				waiting = true;
				return true;
			}
			object gate = waitLock;
			System.Threading.Monitor.Enter(gate);
			try
			{
				waiting = true;
				// The loop re-checks waiting after every KP.a call, so this only proceeds once aU
				// has cleared the flag under waitLock.
				while (waiting)
				{
					try
					{
						KP.a<object>(waitLock, '\u03EB', 1010);
					}
					catch (System.Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.j();
					}
				}
			}
			finally
			{
				Fwh.q<object>(gate, 641, 645);
			}
			// ax may have set stopped while this thread was blocked, so that is checked before
			// work resumes.
			if (this.i())
			{
				return true;
			}
			this.StartWorkTimer();
			return false;
		}

		/// <summary>
		/// Reads the clock only after stepCount exceeds checkInterval, to keep clock reads out of
		/// most steps; every check resets the counter and re-plans the interval.
		/// </summary>
		private bool TimeIsUp()
		{
			if (this.f())
			{
				return true;
			}
			if (stepCount <= checkInterval)
			{
				return false;
			}
			long deadline = roundStart + roundDuration;
			long now = ru.G();
			AdjustCheckInterval(now, deadline);
			stepCount = 0;
			lastCheck = now;
			return now >= deadline;
		}
		
		/// <summary>
		/// Guesses how many steps fit before the deadline. Example: 100 steps in 200 ticks gives
		/// stepTime 2, and 50 ticks left gives checkInterval 26. When integer division gives
		/// stepTime 0, the old interval is kept.
		/// </summary>
		private void AdjustCheckInterval(long now, long deadline)
		{
			if (!this.f())
			{
				long stepTime = (now - lastCheck) / stepCount;
				long remaining = deadline - now;
				if (stepTime > 0L && remaining > 0L)
				{
					checkInterval = remaining / stepTime + 1L;
				}
			}
		}

		/// <summary>
		/// After the base step, the strategy gets T through fA (followed by base.aP()) when AZ is
		/// true, and through fs when AK is true.
		/// </summary>
		protected override void cr(int i)
		{
			base.cr(i);
			if (strategy.AZ())
			{
				strategy.fA(T);
				base.aP();
			}
			if (strategy.AK())
			{
				strategy.fs(T);
			}
		}
		
		/// <summary>
		/// Clears waiting and calls FaG.P on waitLock so An's wait loop can exit. Resetting
		/// startTime restarts aP(), so FrX's time cap counts from the resume.
		/// </summary>
		public void aU()
		{
			object gate = waitLock;
			Pi.b<object>(gate, '!', 56);
			try
			{
				if (waiting)
				{
					waiting = false;
					FaG.P<object>(waitLock, '\u0207', 522);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(gate);
			}
			startTime = ru.G();
		}
		
		/// <summary>
		/// In active mode the base AB call and the throttle sleep are kept out of workTime by
		/// stopping the timer around them. In inactive mode each call only feeds the step counter
		/// that TimeIsUp uses.
		/// </summary>
		protected override void AB()
		{
			if (this.e())
			{
				this.StopWorkTimer();
				base.AB();
				this.Throttle();
				this.StartWorkTimer();
				return;
			}
			stepCount++;
		}
		
		private void StopWorkTimer()
		{
			workTime += ru.G() - workStart;
			working = false;
		}
		
		private void StartWorkTimer()
		{
			workStart = ru.G();
			working = true;
		}

		public Frs h()
		{
			return strategy;
		}
		
		
		public void a(Frs value)
		{
			strategy = value;
		}
		
		
		public void a(FrV strat)
		{
			strategy.fP(strat);
		}
		
		
		public bool n()
		{
			return working;
		}
		
		
		/// <summary>
		/// Sets cancelled and stopped together; if a thread is parked in An, aU releases it so that
		/// An sees stopped and returns true.
		/// </summary>
		public void ax()
		{
			object gate = stateLock;
			Pi.b<object>(gate, '\u0169', 368);
			try
			{
				cancelled = true;
				stopped = true;
			}
			finally
			{
				Fwh.q<object>(gate, 240, 244);
			}
			if (this.f())
			{
				this.aU();
			}
		}
		
		/// <summary>
		/// Cancels, then blocks until yA reports finished. If yA never set running, the loop exits
		/// at once. Exceptions from KP.a are ignored and the loop re-checks the flags.
		/// </summary>
		public void aC()
		{
			this.ax();
			object gate = stateLock;
			Pi.b<object>(gate, '\u011F', 262);
			try
			{
				while (running && !finished)
				{
					try
					{
						KP.a<object>(stateLock, '\u0165', 380);
					}
					catch (System.Exception)
					{
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(gate);
			}
		}
		
		
		public double m()
		{
			return workShare;
		}
		
		
		public void a(double value)
		{
			workShare = value;
		}
		
		
		internal void a(bool b)
		{
			object gate = stateLock;
			Pi.b<object>(gate, '\u00BF', 166);
			try
			{
				stopped = b;
			}
			finally
			{
				System.Threading.Monitor.Exit(gate);
			}
		}
		
		
		public bool i()
		{
			bool result;
			object gate = stateLock;
			Pi.b<object>(gate, '7', 46);
			try
			{
				result = stopped;
			}
			finally
			{
				Fwh.q<object>(gate, 373, 369);
			}
			return result;
		}
		
		public bool f()
		{
			bool result;
			object gate = waitLock;
			Pi.b<object>(gate, '\u0017', 14);
			try
			{
				result = waiting;
			}
			finally
			{
				Fwh.q<object>(gate, 888, 892);
			}
			return result;
		}
		
		public long k()
		{
			return startTime;
		}
		
		/// <summary>
		/// Elapsed time since the last reset by AU, yA or aU; FrX reads it through xQ() for its
		/// time cap.
		/// </summary>
		internal long aP()
		{
			return ru.G() - startTime;
		}
		
		
		public bool e()
		{
			return active;
		}
		
		
		public void b(bool value)
		{
			active = value;
		}
		
		
		public FFs a(object d)
		{
			FFl layout = this.ah();
			if (layout == null)
			{
				return null;
			}
			return h().Al(layout, d);
		}
		
		
		/// <summary>
		/// Uses the layout record's ex/ez when one exists. Otherwise it asks the node's owner, cast
		/// to rt, through V; any exception there yields null.
		/// </summary>
		public FY a(rB node)
		{
			FFs nodeState = this.a((object) node);
			if (nodeState != null)
			{
				FFB ds = nodeState.h0();
				return new FY(ds.ex(), ds.ez());
			}
			try
			{
				return ((rt) node.b).V(node);
			}
			catch (System.Exception)
			{
			}
			return null;
		}
		

		/// <summary>
		/// Per-graph handle created by a(rt). Creation puts the owner in inactive mode and calls
		/// c(graph), each fe starts a timed round, and sy cancels and calls cl(graph).
		/// </summary>
		private sealed class Session : FlO.GeF
		{
			private readonly rt graph;
			private readonly Frt owner;
			private int round;
			
			public Session(Frt owner, rt graph)
			{
				this.owner = owner;
				this.graph = graph;
			}
			
			public void b()
			{
				owner.b(false);
				owner.c(graph);
				round = 0;
			}
			

			public void fe(long j)
			{
				// Each round gets a fresh deadline, and resetting lastCheck makes the first
				// step-rate measurement start at the round start. The round counter goes through
				// FFw.a and its return value is kept for the next round.
				owner.roundDuration = j;
				owner.roundStart = ru.G();
				owner.lastCheck = owner.roundStart;
				round = ((FFw) owner).a(round);
			}
			
			public void sy()
			{
				owner.ax();
				owner.cl(graph);
			}
		}
		
		
		public FlO.GeF a(rt extension)
		{
			Frt.Session result = new Frt.Session(this, extension);
			result.b();
			return result;
		}
	}

	/// <summary>
	/// Stopping rule driven by a single quality value; the time cap is set to unlimited and quality
	/// starts at 1.
	/// </summary>
	internal sealed class FrJ : FrX
	{
		
		public FrJ()
		{
			this.a(9223372036854775807L);
			this.b(1d);
		}
		private double quality;
		
		public double a()
		{
			return quality;
		}
		
		
		public void b(double value)
		{
			quality = value;
			this.ApplyQuality(value);
		}

		/// <summary>
		/// Linear map: the dp() bar goes from 0.5 at quality 0 to 0.02 at quality 1, and the df()
		/// bar from 0.2 to 0.02. Example: quality 0.5 gives 0.26 and 0.11. Values are not clamped,
		/// so quality outside 0..1 extrapolates.
		/// </summary>
		private void ApplyQuality(double e)
		{
			double lowMax = 0.02;
			double highMax = 0.5;
			double spanMax = highMax - lowMax;
			double maxValue = highMax - spanMax * e;
			double lowMin = 0.02;
			double highMin = 0.2;
			double spanMin = highMin - lowMin;
			double minValue = highMin - spanMin * e;
			this.c(maxValue);
			this.d(minValue);
		}
	}

	/// <summary>
	/// Adds up a list of sub-forces. The shared buffer is reset with AJ before each part, so every
	/// part writes into clean scratch space before cc adds it to ds2. ds2 itself is not reset, so
	/// the result builds on whatever it already holds.
	/// </summary>
	internal abstract class FrZ : FFG
	{
		private FFV buffer;
		
		protected abstract rK Ar(FFs ds, FFr dsa);
		
		public virtual FFB yy(FFs ds, FFr dsa, FFV ds2)
		{
			rK forces = this.Ar(ds, dsa);
			if (forces != null)
			{
				if (forces.s)
				{
					return ds2;
				}
				for (int index = 0; index < forces.I; index++)
				{
					FFG part = (FFG) forces.r(index);
					this.buffer.AJ();
					ds2.cc(part.yy(ds, dsa, buffer));
				}
			}
			return ds2;
		}
		
		public FrZ()
		{
			buffer = new FFi();
		}
	}

	internal abstract class FlQ : FrZ
	{
		
		protected abstract FJ fM(rt g);
		
		
		/// <summary>
		/// Looks up the node's force list in a per-graph map from fM; a missing map or entry falls
		/// back to lG.kj.
		/// </summary>
		protected override rK Ar(FFs ds, FFr dsa)
		{
			rt g = dsa.d().@do();
			FJ map = this.fM(g);
			if (map == null)
			{
				return lG.kj;
			}
			rK forces = (rK) map.t(ds.h8());
			if (forces == null)
			{
				return lG.kj;
			}
			return forces;
		}
	}

	internal class FlF : FFG
	{
		
		/// <summary>
		/// Writes only the third component: minus the node's e1() times FrC.Y(dsa.h(), exponent).
		/// The other components of ds2 are left untouched.
		/// </summary>
		public virtual FFB yy(FFs ds, FFr dsa, FFV ds2)
		{
			FFB position = ds.h0();
			ds2.e2(-position.e1() * FrC.Y(dsa.h(), exponent));
			return ds2;
		}
		private int exponent = 1;
		
		
		public virtual int b()
		{
			return exponent;
		}
		
		
		public virtual void a(int value)
		{
			exponent = value;
		}
		
		

		public sealed class GFx : FlF
		{
			private double scale = 1d;
			
			public double a()
			{
				return scale;
			}
			
			
			public void a(double value)
			{
				scale = value;
			}
			
			
			/// <summary>
			/// When ds.hw() is true, the whole vector is scaled, not just the third component set
			/// by the base call.
			/// </summary>
			public override FFB yy(FFs ds, FFr dsa, FFV ds2)
			{
				base.yy(ds, dsa, ds2);
				if (ds.hw())
				{
					ds2.ce(scale);
				}
				return ds2;
			}
		}
	}

	internal sealed class Flr : FFG
	{
		
		public FFB yy(FFs ds, FFr dsa, FFV ds2)
		{
			// Jitter term: each component is a separate draw of dsa.j().N(-1d, 1d).
			ds2.yr(dsa.j().N(-1d, 1d), dsa.j().N(-1d, 1d), dsa.j().N(-1d, 1d));
			return ds2;
		}
	}

	internal sealed class FlY : FFG
	{
		private int exponent = 2;
		
		public int a()
		{
			return exponent;
		}
		
		
		public void a(int value)
		{
			exponent = value;
		}
		
		/// <summary>
		/// Pushes the node away from every other node whose state is not hx(), so one call visits
		/// all nodes and a full pass over the graph costs quadratic time.
		/// </summary>
		public FFB yy(FFs ds, FFr dsa, FFV ds2)
		{
			rB node = ds.h8();
			FFB position = ds.h0();
			FrN state = dsa.d();
			double radius = ds.ia();
			rl nodes = state.@do().aL();
			while (nodes.V)
			{
				rB other = nodes.D;
				if (other != node)
				{
					FFs otherState = state.cA(other);
					if (!otherState.hx())
					{
						FFB otherPosition = otherState.h0();
						double dx = position.ex() - otherPosition.ex();
						double dy = position.ez() - otherPosition.ez();
						double dz = position.e1() - otherPosition.e1();
						double distance = Ft.b(dx * dx + dy * dy + dz * dz, 281, 271);
						// Coincident nodes (distance 0) are skipped, which also keeps the
						// divisions below from dividing by zero.
						if (distance != 0d)
						{
							double otherRadius = otherState.ia();
							// gap comes from the surface distance, meaning the center distance
							// minus both ia() radii, combined with 0.001 through Vh.b.
							double gap = Vh.b(distance - (radius + otherRadius), 0.001, 36, 95);
							double strength = dsa.b();
							double factor;
							// Multiplying dx, dy, dz by factor yields a push of length distance *
							// factor. Example with exponent 2, strength 10 and gap 5: the length
							// is 100/25 = 4 whatever the distance.
							switch (exponent)
							{
							case 1:
								factor = strength / (gap * distance);
								break;
							case 2:
								factor = strength * strength / (gap * gap * distance);
								break;
							default:
								factor = FrC.Y(strength / gap, exponent) / distance;
								break;
							}
							ds2.yX(dx * factor, dy * factor, dz * factor);
						}
					}
				}
				nodes.l();
			}
			return ds2;
		}
	}

	internal sealed class FlB : FFG
	{
		
		public FFB yy(FFs ds, FFr dsa, FFV ds2)
		{
			// Combines the context's dj() point with the node's position through AP, writing the
			// result into ds2.
			FFB center = dsa.d().dj();
			center.AP(ds.h0(), ds2);
			return ds2;
		}
	}

	internal sealed class Fls : Frw
	{
		
		/// <summary>
		/// Unlike FrP, no translation is done: items must already be rB or FZ, or the casts throw
		/// InvalidCastException.
		/// </summary>
		public override FFl.Gjp Al(FFl layout, object item)
		{
			return layout.ch((rB) item);
		}
		
		public override FFl.Gjj AM(FFl layout, object item)
		{
			return layout.ch((FZ) item);
		}
	}

	internal sealed class FlV : Frh
	{
		internal FlV() : this(100.0)
		{
		}
		
		internal FlV(double factor)
		{
			strength = factor;
		}
		
		private double strength;
		
		public double a()
		{
			return strength;
		}
		
		
		public void a(double value)
		{
			strength = value;
		}
		
		
		/// <summary>
		/// Returns without touching result when h6() is 0, h9() is 1, num is 0 or the direction
		/// reports eu(). Otherwise the direction is copied, passed through AU, scaled and handed to
		/// nodemask.b. Example: h9 0.25, num 2 and strength 100 give a scale of 150.
		/// </summary>
		public void yU(FFl.Gjp nodemask, FFr ctx, FFV result)
		{
			if (nodemask.h6() == 0)
			{
				return;
			}
			if (nodemask.h9() == 1d)
			{
				return;
			}
			double num = Ft.b(nodemask.h6(), 743, 753);
			if (num == 0)
			{
				return;
			}
			FFB direction = nodemask.h7();
			if (direction.eu())
			{
				return;
			}
			result.yr(direction.ex(), direction.ez(), direction.e1());
			result.AU();
			result.ce((1.0 - nodemask.h9()) * num * strength);
			nodemask.b(result);
		}
	}

	/// <summary>
	/// Keeps a per-node record of consecutive h7() directions and derives an adjustment from
	/// whether the direction keeps or flips its trend. t and w apply while the cosine keeps its
	/// sign, p and v after it flips.
	/// </summary>
	internal sealed class Flw : Fra
	{
		private rJ cache;
		internal double t;
		internal double p;
		internal double w;
		internal double v;
		internal Flw() : this(0.009000000000000001, 0.039, 0.01, 0.04)
		{
		}
		
		internal Flw(double ltlen, double liwlen, double llen, double rrlen)
		{
			cache = new lQ();
			v = llen;
			t = liwlen;
			p = ltlen;
			w = rrlen;
		}
		
		
		/// <summary>
		/// A node with h9() == 1 gets 0. Otherwise h6() plus the adjustment from N is combined with
		/// 1 through MV.g and floored at 0.
		/// </summary>
		public double AX(FFs ds, FFr dsa)
		{
			if (ds.h9() == 1d)
			{
				return 0d;
			}
			double num = this.N(ds);
			double num2 = ds.h6() + num;
			return System.Math.Max(0d, MV.g(num2, 1d, 37, 21));
		}
		
		/// <summary>
		/// Example with the defaults: previous 0.5 and cosine 0.8 keep their sign and give t * 0.8
		/// = 0.0312, while previous 0.5 and cosine -0.6 flip and give v * -0.6 = -0.006. A zero on
		/// either side counts as no flip.
		/// </summary>
		internal double N(FFs ds)
		{
			Flw.GFo record = this.V(ds);
			record.a(ds.h7());
			double cosine = record.e();
			double previous = record.c();
			if (previous * cosine >= 0d)
			{
				if (cosine > 0d)
				{
					return t * cosine;
				}
				return w * cosine;
			}
			if (cosine > 0d)
			{
				return p * cosine;
			}
			return v * cosine;
		}
		
		/// <summary>
		/// Creates and caches a record the first time a given ds is seen, so the direction history
		/// persists across calls for that ds.
		/// </summary>
		internal Flw.GFo V(FFs ds)
		{
			Flw.GFo record;
			if ((record = (Flw.GFo) cache.tZ(ds)) == null)
			{
				record = new Flw.GFo();
				cache.J(ds, record);
			}
			return record;
		}
		

		internal sealed class GFo
		{
			private double current;
			private double previous;
			private FFV direction;
			private FFV lastDirection;
			
			public double f()
			{
				return previous;
			}
			
			public FFB b()
			{
				return lastDirection;
			}
			
			
			public FFB d()
			{
				return direction;
			}
			
			
			/// <summary>
			/// The old direction must be copied into lastDirection before being overwritten;
			/// otherwise both vectors would hold the new value.
			/// </summary>
			public void a(FFB fFB)
			{
				lastDirection.ey(direction.ex());
				lastDirection.e0(direction.ez());
				lastDirection.e2(direction.e1());
				direction.ey(fFB.ex());
				direction.e0(fFB.ez());
				direction.e2(fFB.e1());
				this.UpdateCosine();
			}

			/// <summary>
			/// Dot product over the product of both Ar() values; if either is zero the cosine is
			/// set to 0 rather than dividing by zero. previous takes the prior cosine first.
			/// </summary>
			private void UpdateCosine()
			{
				previous = current;
				double num = direction.Ar();
				double num2 = lastDirection.Ar();
				if (num == 0d)
				{
					current = 0d;
					return;
				}
				if (num2 == 0d)
				{
					current = 0d;
					return;
				}
				current = (direction.ex() * lastDirection.ex() + direction.ez() * lastDirection.ez() + direction.e1() * lastDirection.e1()) / (num * num2);
			}
			
			
			
			public double e()
			{
				return current;
			}
			
			
			public double c()
			{
				return previous;
			}
			

			
			public GFo()
			{
				direction = new FFi();
				lastDirection = new FFi();
			}
        }
    }

    internal sealed class Flu : FFF
    {
        private FFw layouter;

        internal Flu(FFw layouter)
        {
            this.layouter = layouter;
        }

        /// <summary>
        /// Only edges whose al() is 0 or 50 are changed. They get layouter.q(), unless the map
        /// under FFw.bte gives a positive integer for the edge, and other lengths stay as set.
        /// </summary>
        public void Ph(FFr dsa, FFl fn)
        {
            FJ lengths = fn.@do().tM(FFw.bte);
            rF edges = fn.@do().aD();
            while (edges.V)
            {
                FZ edge = edges.J;
                FFl.Gjj edgeState = (FFl.Gjj)fn.cs(edge);
                if (edgeState.al() == 0d || edgeState.al() == 50d)
                {
                    double length = layouter.q();
                    if (lengths != null)
                    {
                        int preferred = lengths.w(edge);
                        if (preferred > 0)
                        {
                            length = preferred;
                        }
                    }
                    edgeState.a(length);
                }
                edges.l();
            }
        }
    }

    internal sealed class Flh : FFF
    {
        private double centerX;
        private double centerY;
        private double radiusX;
        private double radiusY;

        public Flh(double centerX, double centerY, double radiusX, double radiusY)
        {
            this.centerX = centerX;
            this.centerY = centerY;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
        }

        /// <summary>
        /// Nodes whose record has h9() == 1 are collected and handed to lP before scaling;
        /// hider.q() runs after it.
        /// </summary>
        public void Ph(FFr dsa, FFl fn)
        {
            rt g = fn.@do();
            lP hider = new lP(g);
            rr list = new rr();
            rl nodes = g.aL();
            while (nodes.V)
            {
                rB node = nodes.D;
                if (fn.ch(node).h9() == 1d)
                {
                    list.Add(node);
                }
                nodes.l();
            }

            hider.yd(list);
            this.ScaleIntoEllipse(dsa, fn);
            hider.q();
        }

        /// <summary>
        /// The scale combines, through MV.g, the W value of all four corners of every node box, and
        /// the scan breaks early at 0. Below 1, every node center moves toward the ellipse center.
        /// Example: center (0,0) with scale 0.5 moves a node from (200,0) to (100,0).
        /// </summary>
        private void ScaleIntoEllipse(FFr dsa, FFl fn)
        {
            double scale = 1d;
            rt g = fn.@do();
            rl nodes = g.aL();
            while (nodes.V)
            {
                FFs fs = fn.cA(nodes.D);
                double halfWidth = fs.h5() * 0.5;
                double x = fs.h1();
                double halfHeight = fs.h4() * 0.5;
                double y = fs.h2();
                scale = MV.g(scale, Flh.W(centerX, centerY, radiusX, radiusY, x, y, halfWidth, halfHeight), 489, 473);
                scale = MV.g(scale, Flh.W(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, halfHeight), 475, 491);
                scale = MV.g(scale, Flh.W(centerX, centerY, radiusX, radiusY, x, y, halfWidth, -halfHeight), 134, 182);
                scale = MV.g(scale, Flh.W(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, -halfHeight), 117, 69);
                if (scale == 0d)
                {
                    break;
                }
                nodes.l();
            }
            if (scale < 1d)
            {
                rl all = g.aL();
                while (all.V)
                {
                    FFl.Gjp gjp = fn.ch(all.D);
                    double oldX = gjp.h1();
                    double oldY = gjp.h2();
                    double newX = centerX + (oldX - centerX) * scale;
                    double newY = centerY + (oldY - centerY) * scale;
                    gjp.g(newX);
                    gjp.f(newY);
                    all.l();
                }
            }
        }

        /// <summary>
        /// Works in coordinates divided by the radii, where the ellipse is the unit circle, and
        /// returns 1 when the corner already lies inside. baseU/baseV reduce to the node's
        /// normalized position and sumU/sumV to the corner's, so cross is the cross product of the
        /// offset and the corner. A negative discriminant, or a point at least nodeDistance away,
        /// returns 0.
        /// </summary>
        internal static double W(double centerX, double centerY, double radiusX,
            double radiusY, double x, double y, double offsetX, double offsetY)
        {
            double cornerX = x + offsetX;
            double cornerY = y + offsetY;
            double u = (cornerX - centerX) / radiusX;
            double v = (cornerY - centerY) / radiusY;
            double distanceSquared = u * u + v * v;
            if (distanceSquared <= 1d)
            {
                return 1d;
            }
            double nodeU = (x - centerX) / radiusX;
            double nodeV = (y - centerY) / radiusY;
            double nodeDistance = Ft.b(nodeU * nodeU + nodeV * nodeV, 323, 341);
            double du = u - nodeU;
            double dv = v - nodeV;
            double baseU = u - du;
            double baseV = v - dv;
            double sumU = du + baseU;
            double sumV = dv + baseV;
            double radius = 1d;
            double baseSquared = baseU * baseU + baseV * baseV;
            double cross = du * sumV - sumU * dv;
            double discriminant = radius * radius * baseSquared - cross * cross;
            if (discriminant < 0d)
            {
                return 0d;
            }
            double root = Ft.b(discriminant, 518, 528);
            double hitU = (cross * baseV + baseU * root) / baseSquared;
            double hitV = (-cross * baseU + baseV * root) / baseSquared;
            double diffU = hitU - u;
            double diffV = -1d + radius + hitV - v;
            double distance = Ft.b(diffU * diffU + diffV * diffV, 65, 87);
            if (distance < nodeDistance)
            {
                return (nodeDistance - distance) / nodeDistance;
            }
            return 0d;
        }
    }

    internal sealed class Fla : FrB
    {
        public static readonly object J = @"y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

        /// <summary>
        /// A single Fld instance is registered twice: once directly through b, and once inside
        /// AdapterStage through G, whose Ph forwards the layout to Yg.
        /// </summary>
        public override void cK(FFw xv)
        {
            base.cK(xv);
            this.i(xv, typeof(FrG));
            xv.N(new FlK());
            Fld core = new Fld(xv);
            xv.b((FFF) core);
            xv.G(new AdapterStage(core));
        }

		private sealed class AdapterStage : FFF
		{
			private readonly Fld adapter;

			public AdapterStage(Fld adapter)
			{
				this.adapter = adapter;
			}

			public void Ph(FFr ctx, FFl rp)
			{
				adapter.Yg(rp);
			}
		}
	}
}
