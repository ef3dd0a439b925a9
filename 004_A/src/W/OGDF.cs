/*
 * Decides when an iterative layout process should stop, and runs that process in time slices that
 * can be paused, resumed, cancelled and throttled. It also supplies the per-element tasks whose
 * vectors the process combines. KHa judges termination from two improvement ratios, an iteration
 * limit and a time limit, and KHg derives the two ratios from one factor. KHv installs a default
 * KHa when constructed. After each step, KHv's YV() checks the stop flag, the strategy, the time
 * slice and the criterion. It then either returns or waits on waitLock until F clears the waiting
 * flag. The tasks compute attraction along edges, repulsion between nodes, a pull on the third
 * coordinate and a random placement, and each writes into the result object it is handed.
 */
using System;

namespace W
{
	/// <summary> Indicates general criteria for terminating layout algorithms.</summary>
	internal class KHa : Kif
	{
		/// <summary> The minimal average improvement ratio that keeps the algorithm running.</summary>
		protected double minAvgImprovement;
		
		/// <summary> The minimal best improvement ratio that keeps the algorithm running.</summary>
		protected double minBestImprovement;
		
		/// <summary> The maximum number of iterations allowed to be executed. Default: 
		/// <see cref="int.MaxValue" />
		/// </summary>
		protected int iLimit = int.MaxValue;
		
		/// <summary> The maximum number of milliseconds the algorithm is allowed to be executed.
		/// Default: 
		/// <see cref="long.MaxValue" />
		/// </summary>
		protected long msLimit = long.MaxValue;
		
		/// <summary>
		/// With no arguments, the average threshold is 0.05 and the best threshold is 0.03.
		/// </summary>
		public KHa() : this(0.050, 0.030)
		{
		}

		/// <summary> Creates an iteration stopping criterion using the specified minimum factors.</summary>
		/// <param name="minimumAverageImprovement">the minimum average improvement factor
		/// </param>
		/// <param name="minimumBestImprovement">the minimum best improvement factor
		/// </param>
		public KHa(double minimumAverageImprovement, double minimumBestImprovement)
		{
			this.minAvgImprovement = minimumAverageImprovement;
			this.minBestImprovement = minimumBestImprovement;
		}

		/// <summary>
		/// Vb and VE read the fields directly, so overriding these virtual accessors does not
		/// change what the criterion uses.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double e()
		{
			return minAvgImprovement;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void c(double val)
		{
			minAvgImprovement = val;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double b()
		{
			return minBestImprovement;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void d(double val)
		{
			minBestImprovement = val;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int c()
		{
			return iLimit;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(int val)
		{
			// Zero means no limit and is stored as int.MaxValue, which Vb treats as unset;
			// negative values are stored unchanged.
			if (val == 0)
				iLimit = int.MaxValue;
			else
				iLimit = val;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual long d()
		{
			return msLimit;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(long val)
		{
			// Zero means no limit, as in the iteration setter.
			if (val == 0)
				msLimit = long.MaxValue;
			else
				msLimit = val;
		}

		/// <summary> Determines to which degree the optimization process has progressed towards its end.
		/// Value 1.0 indicates that the process is to be terminated.
		/// </summary>
		public virtual double Vb(Kis config)
		{
			// The value 1.0 is returned only when VE reports termination; every other path is
			// capped below 1.0.
			if (VE(config))
				return 1.0;

			// This maps the value that VE compares against minAvgImprovement onto a progress
			// scale. With minAvgImprovement 0.05 the range is 0.95, so dp() = 0.5 gives 1 -
			// 0.45/0.95 ≈ 0.526, dp() = 0.05 gives 1.0, and dp() = 1.0 gives 0.
			double range = 1.0 - minAvgImprovement;
			double qualityProgress = 1.0 - (config.d().dp() - minAvgImprovement) / range;
			double iterationProgress = 0.0;
			// Iteration progress counts only for a positive, finite limit; for example, 30 of 100
			// iterations gives 0.3.
			if (iLimit > 0 && iLimit < int.MaxValue)
				iterationProgress = (double)config.c() / (double)iLimit;

			// Quality progress and iteration progress are combined by Qf.aI.m, and the result is
			// combined again with time progress below.
			double val = Qf.aI.m(qualityProgress, iterationProgress, 'ʦ', 712);
			double timeProgress = 0.0;
			// Elapsed time comes from KHv.JJ, so config.y() must return a KHv or the cast throws.
			if (msLimit > 0 && msLimit < long.MaxValue)
				timeProgress = (double)((KHv)(object)config.y()).JJ() / (double)msLimit;

			val = Qf.aI.m(val, timeProgress, 'έ', 963);
			// The upper bound is 0.9999999 rather than 1.0, so 1.0 keeps meaning that VE has ended
			// the run.
			if (val < 0.0)
				val = 0.0;
			if (val > 1.0)
				val = 0.9999999;
			return val;
		}

		public virtual bool VE(Kis config)
		{
			// When the graph's l value is below 2, the criterion reports termination at once.
			if (((zaldaNia.jalsaTro.Algorithms.Graph) config.d().@do()).l >= 2)
			{
				// The hard limits come first: elapsed time strictly above msLimit, or an iteration
				// count that has reached iLimit.
				if ((((KHv)(object) config.y()).JJ() > msLimit) || (config.c() >= iLimit))
					return true;
				// Both ratios must fall below their minima before the run stops. With 0.05/0.03,
				// dp 0.04 and df 0.02 stop the run, while dp 0.04 and df 0.05 let it continue.
				if (config.d().dp() < minAvgImprovement)
					return config.d().df() < minBestImprovement;
				return false;
			}
			return true;
		}
	}

	/// <summary>An iterative layout stepper that runs within a time budget and that can be
	/// paused, resumed and stopped from another thread.
	/// </summary>
	internal sealed class KHv : KiY
	{
		/// <summary>
		/// Returns true when stopped, when a non-blocking slice has run out, or when a non-blocking
		/// run meets the criterion. In blocking mode a met criterion parks the thread here until F
		/// resumes it.
		/// </summary>
		protected override bool YV()
		{
			if (i())
				return true;
			// While the strategy reports YR or YT, the criterion is not consulted and stepping
			// continues.
			if (strategy.YR() || strategy.YT())
				return false;
			// Time slices only apply in non-blocking mode, which the OVz iteration object sets up.
			if (!e() && IsTimeSliceOver())
				return true;
			if (!aj().VE(t()))
				return false;
			if (!e())
			{
				// Setting waiting makes f() true, so the next IsTimeSliceOver returns true
				// immediately.
				waiting = true;
				return true;
			}
			lock (waitLock)
			{
				waiting = true;
				// The loop guards against wakeups that arrive before F has cleared waiting. An
				// exception from the wait is passed on to AlgorithmAbortedException.J.
				while (waiting)
				{
					try
					{
						Kwr.d(waitLock, 'ʌ', '˒');
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.J();
					}
				}
			}
			// M sets stopped before calling F, so a cancel that arrives while waiting ends the run
			// here instead of resuming it.
			if (i())
				return true;
			StartRunning();
			return false;
		}

		/// <summary>
		/// The timestamp is read only once more than checkInterval iterations have passed since the
		/// last check. Yb counts those iterations in non-blocking mode.
		/// </summary>
		private bool IsTimeSliceOver()
		{
			if (f())
				return true;
			if (iterationsSinceCheck <= checkInterval)
				return false;
			long sliceEnd = sliceStart + sliceDuration;
			long now = sf.F();
			// This must run before the counters are reset, because it uses iterationsSinceCheck
			// and lastCheck.
			AdjustCheckInterval(now, sliceEnd);
			iterationsSinceCheck = 0;
			lastCheck = now;
			return now >= sliceEnd;
		}

		private void AdjustCheckInterval(long now, long sliceEnd)
		{
			if (!f())
			{
				// The next check is spaced to land near the slice end. For example, 10 iterations
				// over 20 units gives 2 per iteration, and 30 units remaining gives checkInterval
				// = 15 + 1 = 16. iterationsSinceCheck exceeds checkInterval, which is at least 1,
				// so the divisor is never zero. A measured cost of 0 leaves the interval
				// unchanged.
				long timePerIteration = (now - lastCheck) / iterationsSinceCheck;
				long remaining = sliceEnd - now;
				if (timePerIteration > 0 && remaining > 0)
					checkInterval = remaining / timePerIteration + 1;
			}
		}

		protected override void Vj(int step)
		{
			// After the base step, the strategy gets a chance to act on bzu whenever it reports YR
			// or YT.
			base.Vj(step);
			if (strategy.YR())
			{
				strategy.VQ(bzu);
				kk();
			}
			if (strategy.YT())
				strategy.Vm(bzu);
		}

		/// <summary>
		/// Resumes a thread parked in YV(). The flag is cleared and signalled under waitLock so
		/// that the waiter's loop sees the change.
		/// </summary>
		public void F()
		{
			lock (waitLock)
			{
				if (waiting)
				{
					waiting = false;
					KMX.OSa.j(waitLock, '\u0095', 247);
				}
			}
			// Resetting startTime makes JJ, and with it the criterion's time limit, count from the
			// resume, so the paused time is excluded.
			startTime = sf.F();
		}

		protected override void Yb()
		{
			// In blocking mode the running clock is stopped around the base work and the throttle,
			// so runningTime excludes the throttle's sleep. In non-blocking mode only the slice
			// counter advances.
			if (e())
			{
				StopRunning();
				base.Yb();
				Throttle();
				StartRunning();
			}
			else
				iterationsSinceCheck++;
		}

		public override void YV(sv g)
		{
			// start time has to be adjusted since only the running phase counts here
			startTime = sf.F();
			// A run cancelled by M before it started returns without stepping.
			lock (stateLock)
			{
				if (cancelled)
					return;
			}
			// This clears any earlier stop and zeroes the load tallies that Throttle compares.
			a(false);
			runningTime = 0;
			sleepTime = 0;
			StartRunning();
			base.YV(g);
		}

		public override void Hf(sv g)
		{
			// start time has to be adjusted since only the running phase counts here
			startTime = sf.F();
			lock (stateLock)
			{
				// The stateLock is signalled even on this early exit, so a caller waiting in Jk
				// wakes and sees finished.
				if (cancelled)
				{
					active = false;
					finished = true;
					KMX.OSa.j(stateLock, '\u0368', 778);
					return;
				}
				active = true;
				finished = false;
			}
			try
			{
				base.Hf(g);
			}
			finally
			{
				// The finally block makes sure finished is set and signalled even if the base call
				// throws, which ends Jk's wait.
				lock (stateLock)
				{
					active = false;
					finished = true;
					KMX.OSa.j(stateLock, '\u034A', 808);
				}
			}
		}

		private void StartRunning()
		{
			runStart = sf.F();
			running = true;
		}
		
		private void StopRunning()
		{
			// Only the span since StartRunning is added, so repeated Stop/Start pairs add up the
			// time spent running.
			runningTime = runningTime + sf.F() - runStart;
			running = false;
		}
		
		private void Throttle()
		{
			// The throttle keeps the running share of runningTime + sleepTime at or below maxLoad.
			// With maxLoad 0.9, running 1000 and sleep 100, 1000 × 0.1 = 100 exceeds 100 × 0.9 =
			// 90, so sf.F(50L) is called and the time it took is added to sleepTime.
			if (runningTime * (1.0 - maxLoad) > (sleepTime * maxLoad))
			{
				long start = sf.F();
				try
				{
					sf.F(50L);
				}
				catch (Exception)
				{
					zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.J();
				}
				finally
				{
					sleepTime = sleepTime + sf.F() - start;
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public KHe h()
		{
			return strategy;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(KHe val)
		{
			strategy = val;
		}
		
		/// <summary>
		/// Forwards directly to the current strategy.
		/// </summary>
		public void a(KHw c)
		{
			strategy.VO(c);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool n()
		{
			return running;
		}
		
		/// <summary>
		/// Sets cancelled, so later YV(sv) and Hf calls return early, and sets stopped, so a
		/// running step loop ends. Calling F releases a parked thread so it can see the stop.
		/// </summary>
		public void M()
		{
			lock (stateLock)
			{
				cancelled = true;
				stopped = true;
			}
			if (f())
				F();
		}

		/// <seealso cref="M()">
		/// </seealso>
		public void Jk()
		{
			// After cancelling, this waits on stateLock while Hf is active and not finished.
			// Exceptions from the wait are ignored and the loop re-checks the flags.
			M();
			lock (stateLock)
			{
				while (active)
				{
					if (!finished)
					{
						try
						{
							Kwr.d(stateLock, 'ċ', 'ŕ');
						}
						catch (Exception)
						{
						}
						continue;
					}
					else
						break;
				}
			}
		}
		
		/// <summary>
		/// maxLoad is a fraction of time: at 1.0 the left side of Throttle's test is 0, so it never
		/// sleeps; at 0 any running time triggers a sleep.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double m()
		{
			return maxLoad;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double val)
		{
			maxLoad = val;
		}
		
		/// <summary>
		/// YV(sv) clears this flag at the start of each run, and M sets it.
		/// </summary>
		internal void a(bool val)
		{
			lock (stateLock)
			{
				stopped = val;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool i()
		{
			// Reads take the same locks as the writers so that flags set on another thread are
			// seen.
			lock (stateLock)
			{
				return stopped;
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool f()
		{
			lock (waitLock)
			{
				return waiting;
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public long k()
		{
			return startTime;
		}
		
		/// <summary>
		/// Elapsed time since the last reset of startTime by F, YV(sv) or Hf, measured in sf.F()
		/// units.
		/// </summary>
		internal long JJ()
		{
			return sf.F() - startTime;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool e()
		{
			return blocking;
		}
		
		/// <summary>
		/// Blocking mode parks the thread when the criterion is met; non-blocking mode returns at
		/// slice ends instead.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool val)
		{
			blocking = val;
		}

		public Kie a(object obj)
		{
			// Returns null when ah() gives no Kic; otherwise the strategy looks the object up, and
			// the default Kee casts it to sH.
			Kic c = ah();
			if(c == null)
				return null;
			return h().YR(c, obj);
		}

		public KeJ.OXR a(sv v)
		{
			// The returned object has already switched the owner to non-blocking mode and called
			// owner.c(graph).
			OVz iteration = new OVz(this, v);
			iteration.F();
			return iteration;
		}

		/// <summary>
		/// Drives the owner one time slice at a time and keeps the step count between slices.
		/// </summary>
		private sealed class OVz : KeJ.OXR
		{
			private readonly sv graph;
			private int iteration;
			private readonly KHv owner;
			
			public OVz(KHv owner, sv graph)
			{
				this.owner = owner;
				this.graph = graph;
			}
			
			public void F()
			{
				// Non-blocking mode is needed so that YV() checks the slice set by iH.
				owner.b(false);
				owner.c(graph);
				iteration = 0;
			}
			
			public void iH(long duration)
			{
				// lastCheck is aligned with the slice start so that the first AdjustCheckInterval
				// measures only this slice. The count returned by KiY.a is stored and passed in
				// again on the next slice.
				owner.sliceDuration = duration;
				owner.sliceStart = sf.F();
				owner.lastCheck = owner.sliceStart;
				iteration = ((KiY)owner).a(iteration);
			}
			
			public void YO()
			{
				// Cancels the owner before handing the graph to VX.
				owner.M();
				owner.VX(graph);
			}
		}
		private bool stopped;
		private long runningTime;
		private long sleepTime;
		private long runStart;
		private bool waiting;
		private bool running;
		private readonly object waitLock; // objects for thread synchronization
		private long startTime;
		private KHe strategy;
		private bool finished;
		private bool active;
		private bool cancelled;
		private readonly object stateLock; // objects for thread synchronization 
		private long sliceStart;
		
		private long sliceDuration;
		private int iterationsSinceCheck;
		private long lastCheck;
		
		/// <summary>
		/// The parameterless constructor passes true to the base constructor.
		/// </summary>
		public KHv() : this(true)
		{
		}
		
		private double maxLoad = 0.9d;
		
		private bool blocking = true;
		private long checkInterval = 1L;
		
		/// <summary>
		/// Creates both locks, a Kee lookup strategy and a default KHa criterion (0.05/0.03), which
		/// is installed through KiY.a(Kif).
		/// </summary>
		public KHv(bool z) : base(z)
		{
			waitLock = new object();
			strategy = new Kee();
			stateLock = new object();
			KHa c = new KHa();
			((KiY)this).a((Kif)c);
		}
	}

	/// <summary>A termination criterion whose minimum improvement factors are derived
	/// from a single quality factor.
	/// </summary>
	/// <seealso cref="KHv" />
	internal sealed class KHg : KHa
	{
		private double factor;

        /// <summary>
        /// Removes the time limit and sets factor 1.0, which gives the lowest thresholds, 0.02 and
        /// 0.02.
        /// </summary>
        public KHg()
        {
            a(long.MaxValue);
            b(1.0d);
        }
		
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return this.factor;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double x)
		{
		    this.factor = x;
		    SetFactor(x);
		}
		
	    /// <summary>
	    /// The factor interpolates downward from the upper bound of each range. x = 0 gives
	    /// averages 0.5 and best 0.2; x = 0.5 gives 0.26 and 0.11; x = 1 gives 0.02 and 0.02. x is
	    /// not clamped, so values outside 0..1 give thresholds outside these ranges.
	    /// </summary>
	    private void SetFactor(double x)
		{
            double minAverage = 0.02;
            double maxAverage = 0.5;
            double averageRange = maxAverage - minAverage;
            c(maxAverage - (averageRange * x));

            double minBest = 0.02;
            double maxBest = 0.2;
            double bestRange = maxBest - minBest;
            d(maxBest - (bestRange * x));
		}
	}

	/// <summary>A task that sums up the results of the sub-tasks provided for an element.</summary>
	internal abstract class KHz : Kir
	{
		public virtual KiH pp(Kie element, Kis config, Kiw result)
		{
            // A null list leaves result unchanged, and so does a list whose h flag is set.
            sl array = YG(element, config);
			if (array != null)
			{
				if (array.h)
					return result;

				for (int i = 0; i < array.W; i++)
				{
					Kir task = (Kir) array.s(i);
					// The single subResult is reset before each sub-task and reused for all of
					// them and across calls. Each sub-task's output is then passed to result.VW.
					subResult.Yl();
					result.VW(task.pp(element, config, subResult));
				}
			}

            return result;
		}
		
		protected abstract sl YG(Kie element, Kis config);

		public KHz()
		{
			this.subResult = new Kio();
		}

		private Kiw subResult;
	}
	
	internal abstract class Kep : KHz
	{
		protected abstract Kg ip(sv graph);

        /// <summary>
        /// Sub-tasks are looked up per node, keyed by element.h8(), in the map that ip returns for
        /// the layout's graph. A missing map or entry falls back to cQ.lt.
        /// </summary>
        protected override sl YG(Kie element, Kis config)
		{
			sv v = config.d().@do();
			Kg h = ip(v);
			if (h == null)
				return cQ.lt;
			sl retVal = (sl)h.D(element.h8());
			if (retVal == null)
				return cQ.lt;
			return retVal;
		}
	}

	/// <summary>A task that pulls an element back towards the plane of the third coordinate.</summary>
	internal class KeK : Kir
	{
		public virtual KiH pp(Kie c, Kis d, Kiw e)
		{
			// Only the third component of e is written: the negated third coordinate times
			// KHT.A(d.h(), power). The other components keep whatever e already held.
			KiH a = c.h0();
            e.e2(-a.e1() * KHT.A(d.h(), power));
            return e;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int b()
		{
			return power;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(int val)
		{
			power = val;
		}
		
		private int power = 1;

		/// <summary>Scales the result of the base task by a weight for elements that request it.</summary>
		public sealed class OXI : KeK
		{
			[System.Runtime.CompilerServices.SpecialName]
			public double a()
			{
				return weight;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(double val)
			{
				weight = val;
			}

			public override KiH pp(Kie c, Kis config, Kiw retVal)
			{
				// The weight scales the whole result, and only for elements whose hw() is true.
				base.pp(c, config, retVal);
				if (c.hw())
					retVal.Vp(weight);
				return retVal;
			}

			private double weight = 1.0d;
		}
	}

	/// <summary>Task to calculate a random placement.</summary>
	internal sealed class Kes : Kir
	{
		public KiH pp(Kie a, Kis b, Kiw c)
		{
			// All three components come from separate b.j().t(-1.0, 1.0) calls.
			c.pG(b.j().t(-1.0d, 1.0d), b.j().t(-1.0d, 1.0d), b.j().t(-1.0d, 1.0d));
			return c;
		}
	}

    /// <summary>Task to calculate the attractive spring force that the edges
    /// of a node exert on it.</summary>
	internal sealed class Kec : Kir
	{
		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return exponent;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int val)
		{
			exponent = val;
		}
		
        public KiH pp(Kie b, Kis c, Kiw e)
		{
			sH v = b.h8();
			KiH position = b.h0();
            // The result is reset first, and each edge's vector is then passed to e.pa.
            e.Yl();
		    sK edges = v.K();
		    while (edges.W)
		    {
                Kz edge = edges.D;
                sH otherNode = edge.g(v);
		        // Self-loops are skipped because their other end is this node.
		        if (!ReferenceEquals(otherNode, v))
		        {
                    KHB layout = c.d();
                    Kie other = layout.bm(otherNode);
                    double length = layout.bD(edge).am();
                    KiH otherPos = other.h0();
                    double x = otherPos.ex() - position.ex();
                    double y = otherPos.ez() - position.ez();
                    double z = otherPos.e1() - position.e1();
                    double dist = KlY.W(x * x + y * y + z * z, 941, 960);

                    // Pairs closer than 0.001 contribute nothing. A zero edge length is replaced
                    // by 0.001 so that the divisions stay finite.
                    if (dist >= 0.001)
                    {
                        if (length == 0.0)
                            length = 0.001;
                        double factor;
                        // With exponent 1 the factor is 1/length; for example, length 2 turns an
                        // offset component of 3 into 1.5. Exponent 2 scales by dist/length², and
                        // other exponents use KHT.A.
                        switch (exponent)
                        {
                            case 1:
                                factor = 1.0 / length;
                                break;

                            case 2:
                                factor = dist / (length * length);
                                break;

                            default:
                                factor = KHT.A(dist / length, exponent) / dist;
                                break;
                        }
                        e.pa(x * factor, y * factor, z * factor);
                    }
                }
                edges.V();
            }
            return e;
		}

		private int exponent = 1;
	}

	/// <summary>Task to calculate the repulsive force that the other nodes exert on a node.</summary>
	internal sealed class Kei : Kir
	{
		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return exponent;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int val)
		{
			exponent = val;
		}
		
        public KiH pp(Kie b, Kis c, Kiw d)
		{
			sH v = b.h8();
			KiH f = b.h0();
			KHB g = c.d();
			double radius = b.ia();
			// Unlike Kec, this does not reset d first, so it adds to whatever the caller passes
			// in.
			sc nodes = g.@do().S();
			while (nodes.W)
			{
				sH otherNode = nodes.I;
				if (!ReferenceEquals(otherNode, v))
				{
					Kie other = g.bm(otherNode);
					// Other nodes whose hx() is true exert no force. The offset points from the
					// other node to this one.
					if (!other.hx())
					{
						KiH otherPos = other.h0();
						double x = f.ex() - otherPos.ex();
						double y = f.ez() - otherPos.ez();
						double z = f.e1() - otherPos.e1();
						double dist = KlY.W(x * x + y * y + z * z, 61, 80);
						// Coincident positions (dist 0) are skipped to avoid dividing by zero.
						if (dist != 0.0)
						{
							double otherRadius = other.ia();
							// The gap is the distance minus both ia() radii, combined with 0.001
							// by Qf.aI.m.
							double gap = Qf.aI.m(dist - (radius + otherRadius), 0.001, 'Ĩ', 326);
							double strength = c.b();
							double factor;
							switch (exponent)
							{
								// With exponent 1, strength 10, gap 2 and dist 5, the factor is
								// 10/(2 × 5) = 1, so each offset component passes through
								// unchanged.
								case 1:
									factor = strength / (gap * dist);
									break;

								case 2:
									factor = strength * strength / (gap * gap * dist);
									break;

								default:
									factor = KHT.A(strength / gap, exponent) / dist;
									break;
							}
							d.pa(x * factor, y * factor, z * factor);
						}
					}
				}
				nodes.V();
			}
			return d;
		}

		private int exponent = 2;
    }

	internal sealed class KeH : Kir
	{
		public KiH pp(Kie a, Kis b, Kiw c)
		{
			// Writes the result of the layout's dj() vector's YX call on the element's position
			// into c.
			KiH d = b.d().dj();
			d.YX(a.h0(), c);
			
			return c;
		}
	}

    /// <summary>Looks up the information of layout elements
    /// using nodes and edges as keys.
    /// </summary>
    internal sealed class Kee : KHY
    {
        public override Kic.OnT YR(Kic config, object o2)
        {
            // The key must be an sH here and a Kz in YT, or the cast throws.
            return config.bO((sH)o2);
        }

        public override Kic.OnM YT(Kic config, object o2)
        {
            return config.bO((Kz)o2);
        }
    }

    internal sealed class Kew : KHX
    {
        private double strength;
        internal static char[] oR;

        internal Kew() : this(100.0d)
        {
        }

        internal Kew(double strength)
        {
            this.strength = strength;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double a()
        {
            return strength;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(double val)
        {
            strength = val;
        }

        public void pQ(Kic.OnT b, Kis c, Kiw d)
        {
            // There are four early exits: h6() is zero, h9() is 1.0, KlY.W of h6() is zero, or the
            // direction h7() reports eu(). In each case b is left untouched.
            if (b.h6() == 0.0)
                return;
            if (b.h9() == 1.0)
                return;
            double amount = KlY.W(b.h6(), 678, 715);
            if (amount == 0.0)
                return;
            KiH direction = b.h7();
            if (direction.eu())
                return;
            // The direction is copied into d and passed through YE. It is then scaled; for
            // example, h9 0.25, amount 0.4 and strength 100 give 0.75 × 0.4 × 100 = 30.
            d.pG(direction.ex(), direction.ez(), direction.e1());
            d.YE();
            d.Vp((1.0 - b.h9()) * amount * strength);
            b.b((KiH)d);
        }
    }

    /// <summary>Computes an adjustment of the improvement of an element from the change
    /// of direction between its successive moves.
    /// </summary>
    internal sealed class KeY : KHM
    {
        #region Members
        internal double factorBendFree;
        internal double factorSmallBend;
        internal double factorSmallAngleBend;
        internal double factorStraight;
        #endregion

        #region Attributes
        private sg state;
        #endregion

        #region Realisierung

        /// <summary>
        /// The constructor's parameter order (bendFree, smallBend, straight, smallAngleBend)
        /// differs from the field order, so the defaults set factorStraight to 0.010 and
        /// factorSmallAngleBend to 0.040.
        /// </summary>
        internal KeY()
            : this(0.009, 0.039, 0.010, 0.040)
        {

        }

        internal KeY(double factorBendFree, double factorSmallBend, double factorStraight, double factorSmallAngleBend)
        {
            state = new cK();

            this.factorStraight = factorStraight;
            this.factorSmallBend = factorSmallBend;
            this.factorBendFree = factorBendFree;

            this.factorSmallAngleBend = factorSmallAngleBend;
        }

        public double Ya(Kie a, Kis config)
        {
            // Elements whose h9() is 1.0 get no adjustment. Otherwise h6() plus the bend term goes
            // through ni.YK.C with 1.0 and is floored at 0.
            if (a.h9() == 1.0)
                return 0.0;

            double force = F(a);
            double currentImprovement = a.h6() + force;
            return System.Math.Max(0, ni.YK.C(currentImprovement, 1.0, 1020, 1003));
        }

        internal double F(Kie a)
        {
            // Records the element's h7() in its per-element history, then picks a factor from the
            // signs of the latest two values. With the defaults, current 0.8 after 0.5 gives 0.039
            // × 0.8 = 0.0312, and current -0.6 after 0.5 gives 0.010 × -0.6 = -0.006.
            OXO dir = P(a);
            dir.a(a.h7());
            double current = dir.e();
            double previous = dir.c();
            // A zero in either value counts as the same sign.
            if (previous * current >= 0)
            {
                if (current > 0)
                {

                    return factorSmallBend * current;
                }
                else
                {
                    return factorSmallAngleBend * current;
                }
            }
            else
            {
                if (current > 0)
                {

                    return factorBendFree * current;
                }
                else
                {

                    return factorStraight * current;
                }
            }
        }

        internal OXO P(Kie a)
        {
            // The history is created on first use and stored in state, so later calls for the same
            // element see its earlier directions.
            OXO dir = (OXO)state.HG((object)a);
            if (dir == null)
            {
                dir = new OXO();
                state.D(a, dir);
            }
            return dir;
        }
        #endregion

        internal sealed class OXO
        {
            #region Attributes
            Kiw edgeBendDir;
            Kiw lEdgeDir;
            double current;
            double previous;
            #endregion

            #region Properties
            [System.Runtime.CompilerServices.SpecialName]
            public KiH b()
            {
                return lEdgeDir;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public KiH d()
            {
                return edgeBendDir;
            }
            #endregion

            #region Methods
            [System.Runtime.CompilerServices.SpecialName]
            public void a(KiH a)
            {
                // Shifts the stored newest direction into lEdgeDir before overwriting it, so J
                // compares the new direction with the one before it.
                lEdgeDir.ey(edgeBendDir.ex());
                lEdgeDir.e0(edgeBendDir.ez());
                lEdgeDir.e2(edgeBendDir.e1());
                edgeBendDir.ey(a.ex());
                edgeBendDir.e0(a.ez());
                edgeBendDir.e2(a.e1());
                J();
            }

            private void J()
            {
                // previous keeps the value from the prior call, and current becomes the dot
                // product of the two directions divided by the product of their Ys values, or 0
                // when either Ys is zero.
                previous = current;
                double lLen = edgeBendDir.Ys();
                double eBlen = lEdgeDir.Ys();
                if ((lLen == 0) || (eBlen == 0))
                {
                    current = 0;
                }
                else
                    current = (edgeBendDir.ex() * lEdgeDir.ex() + edgeBendDir.ez() * lEdgeDir.ez() + edgeBendDir.e1() * lEdgeDir.e1()) / (lLen * eBlen);
            }
            #endregion

            #region Realisierung
            public OXO()
            {
                edgeBendDir = new Kio();
                lEdgeDir = new Kio();
            }

            #region Properties
            [System.Runtime.CompilerServices.SpecialName]
            public double e()
            {
                return current;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double c()
            {
                return previous;
            }

            /// <summary>
            /// Returns previous, the same value as c().
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public double f()
            {
                return previous;
            }
            #endregion
            #endregion
        }
    }

    /// <summary>Initializes the values of the edges that are unset or still at their default.
    /// </summary>
    internal sealed class Kef : KiK
    {
        private KiY stepper;

        internal Kef(KiY stepper)
        {
            this.stepper = stepper;
        }

        public void Xn(Kis a, Kic b)
        {
            // The edge map keyed by KiY.bzn is optional; a null map leaves the stepper's default
            // in force.
            Kg map = b.@do().Hj(KiY.bzn);
            sK edges = b.@do().A();
            while (edges.W)
            {
                Kz edge = edges.D;
                Kic.OnM currPos = (Kic.OnM)(object)b.bD(edge);
                // Only edges whose al() is exactly 0.0 or 50.0 are rewritten. A positive mapped
                // value overrides stepper.q(); for example, a mapped 120 sets 120, and a mapped 0
                // keeps q().
                if (currPos.al() == 0.0 || currPos.al() == 50.0)
                {
                    double value = stepper.q();
                    if (map != null)
                    {
                        int mapped = map.U(edge);
                        if (mapped > 0)
                            value = mapped;
                    }
                    currPos.a(value);
                }
                edges.V();
            }
        }
    }
}
