/*
 * Runs a force-directed layout either in one blocking run or in time-budgeted steps, and lets
 * other threads pause, resume and stop it. Two monitors split the shared state: fStateLock guards
 * the stop, cancel, running and finished flags, and fSyncLock guards the smoothing flag. ve(graph)
 * checks for a stop and resets the timers before the base run. The base layouter then calls vT to
 * decide whether to end and ve() after each step, while StepRunner drives the same loop with a
 * duration per call.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using Monitor=System.Threading.Monitor;

namespace B 
{
	/// <summary>
	/// A layouter that runs its core layout stepwise and controls the time spent,
	/// the smoothing phase, pausing and stopping.
	/// </summary>
	internal sealed class DDC:DML 
	{
		private bool fCancelRequested;
		private long fDurationSoFar;
		/// <summary>
		/// Total time spent in Throttle, weighed against fDurationSoFar to decide whether to wait
		/// again.
		/// </summary>
		private long fWaitedDuration;
		private long fLastMoveStepStarted;
		/// <summary>
		/// True while vT is in the smoothing phase; in blocking mode vT waits on fSyncLock until
		/// U() clears it.
		/// </summary>
		private bool fInSmoothing;
		private bool fTimePaused;
		private readonly object fSyncLock;
		private long fStartTime;
		private DDV fMultistageLayouter;
		private bool fFinished;
		private bool fRunning;
		private bool fStop;
		private readonly object fStateLock;
		private long fStepStart;
		private long fStepDuration;
		/// <summary>
		/// Counts ve() calls made while e() is false; TimeoutOccured reads the clock only once this
		/// exceeds fInvocationsPerCheck.
		/// </summary>
		private int fInvocationsSinceLastMoveStep;
		private long fLastFullMove;

		/// <summary>
		/// Creates a new instance using default values.
		/// </summary>
		public DDC():this(true)
		{
		}

		private double myFadingDegree=0.9;

		private bool fRunWithGlobalConsistencyCheck=true;

		/// <summary>
		/// Recomputed by CheckRuntimeStepsFor from the measured cost per invocation.
		/// </summary>
		private long fInvocationsPerCheck=1;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="pHupStructures">Passed on to the base layouter.</param>
		public DDC(bool pHupStructures):base(pHupStructures)
		{
			fSyncLock=new Object();
			fMultistageLayouter=new DwV();
			fStateLock=new Object();

			DDt ddt=new DDt();
			((DML)this).a((DMj)ddt);
		}

		/// <summary>
		/// Starts the layout unless a stop has been requested.
		/// </summary>
		/// <param name="graph">the graph to layout.</param>
		override public void ve(wa graph)
		{
			fStartTime=wF.h();
			Object syncLock;
			tF.H<object>(syncLock=fStateLock,'˥',655);
			try
			{
				if(fStop)
				{
					return;
				}
			}
			finally
			{
				Monitor.Exit(syncLock);
			}

			// Clears any earlier cancel request, so the i() checks in vT see only requests made
			// during this run.
			a(false);

			this.fDurationSoFar=0;
			fWaitedDuration=0;
			// Stamps fLastMoveStepStarted so that the first UpdateDuration measures from here.
			PauseTimer();
			base.ve(graph);
		}

		/// <summary>
		/// Performs the actual invoke and records whether a run is in progress.
		/// </summary>
		/// <param name="pGraph">the graph to layout.</param>
		override public void JC(wa pGraph)
		{
			fStartTime=wF.h();
			Object syncLock;
			tF.H<object>(syncLock=fStateLock,'˦',652);
			try
			{
				if(fStop)
				{
					fRunning=false;
					fFinished=true;
					DjM.n<object>(fStateLock,106,95);
					return;
				}
				// qo waits on these two flags, so they must change under fStateLock.
				fRunning=true;
				fFinished=false;
			}
			finally
			{
				Monitor.Exit(syncLock);
			}

			try
			{
				// The finally block marks the run finished even if base.JC throws, so a waiting qo
				// can leave its loop.
				base.JC(pGraph);
			}
			finally
			{
				Object syncLock0;
				tF.H<object>(syncLock0=fStateLock,'Ŧ',268);
				try
				{
					fRunning=false;
					fFinished=true;
					DjM.n<object>(fStateLock,359,338);
				}
				finally
				{
					DjM.n<object>(syncLock0,493,473);
				}
			}
		}

		private void Throttle()
		{
			// With fading degree 0.9 this reads 0.1·D > 0.9·W: it sleeps while the run takes more
			// than 90% of the time.
			if(fDurationSoFar*(1-myFadingDegree) > fWaitedDuration*myFadingDegree)
			{
				long vSleepStart=wF.h();
				try
				{
					try
					{
						wF.LA(50L);
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.d();
					}
				}
				finally
				{
					fWaitedDuration+=wF.h()-vSleepStart;
				}
			}
		}

		/// <summary>
		/// The checks run in this order: cancel ends the run; pending multistage work continues it;
		/// in stepwise mode a timeout ends it; an unmet aj() criterion continues it. Once the
		/// criterion is met, stepwise mode enters smoothing and returns at once, and blocking mode
		/// waits here.
		/// </summary>
		override protected bool vT()
		{
			if(i())
			{
				return true;
			}
			if(fMultistageLayouter.sG()||fMultistageLayouter.vz())
			{
				return false;
			}
			if(!e()&&TimeoutOccured())
			{
				return true;
			}
			if(!aj().ID(t()))
			{
				return false;
			}
			if(!e())
			{
				fInSmoothing=true;
				return true;
			}

			Object syncLock;
			Monitor.Enter(syncLock=fSyncLock);
			try
			{
				fInSmoothing=true;
				// The loop re-tests the flag, so only U() clearing fInSmoothing ends the wait.
				while(fInSmoothing)
				{
					try
					{
						St.v<object>(fSyncLock,696,655);
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.d();
					}
				}
			}
			finally
			{
				DjM.n<object>(syncLock,49,5);
			}

			if(i())
			{
				return true;
			}
			PauseTimer();
			return false;
		}

		private bool TimeoutOccured()
		{
			if(f())
			{
				return true;
			}
			// With the initial value 1, the clock is first read on the second counted invocation.
			if(fInvocationsSinceLastMoveStep <= fInvocationsPerCheck)
			{
				return false;
			}
			long maxDurationNow=fStepStart+fStepDuration;
			long now=wF.h();
			CheckRuntimeStepsFor(now,maxDurationNow);
			// Resetting the counter and fLastFullMove starts the next per-invocation measurement
			// from this check.
			fInvocationsSinceLastMoveStep=0;
			fLastFullMove=now;
			return now>=maxDurationNow;
		}

		private void CheckRuntimeStepsFor(long now,long maxDurationNow)
		{
			if(!f())
			{
				// The divisor is at least 2 here, because TimeoutOccured only calls this once the
				// count exceeds fInvocationsPerCheck, which is never below 1. Example: 40 units
				// over 4 invocations gives 10 per invocation; with 95 units left, the next check
				// comes after 95/10+1 = 10 invocations.
				long timePerInvocation=(now-fLastFullMove)/fInvocationsSinceLastMoveStep;
				long remaining=maxDurationNow-now;
				if(timePerInvocation > 0&&remaining > 0)
				{
					fInvocationsPerCheck=remaining/timePerInvocation+1;
				}
			}
		}

		override protected void IF(int result)
		{
			base.IF(result);
			// After each base result, any work the multistage layouter reports through sG or vz is
			// handed bst.
			if(fMultistageLayouter.sG())
			{
				fMultistageLayouter.uy(bst);
				rO();
			}
			if(fMultistageLayouter.vz())
			{
				fMultistageLayouter.uW(bst);
			}
		}

		/// <summary>
		/// Ends the smoothing phase so that a waiting layout run continues.
		/// </summary>
		public void U()
		{
			Object syncLock;
			tF.H<object>(syncLock=fSyncLock,'ì',134);
			try
			{
				if(fInSmoothing)
				{
					fInSmoothing=false;
					DjM.n<object>(fSyncLock,153,172);
				}
			}
			finally
			{
				Monitor.Exit(syncLock);
			}

			// Restarts fStartTime, so qs() measures from the end of smoothing.
			fStartTime=wF.h();
		}

		protected override void ve()
		{
			// Only blocking mode measures and throttles each step; stepwise mode just counts
			// invocations for TimeoutOccured.
			if(e())
			{
				UpdateDuration();
				base.ve();
				Throttle();
				PauseTimer();
				return;
			}
			fInvocationsSinceLastMoveStep++;
		}

		private void UpdateDuration()
		{
			// Adds the time since the last PauseTimer to fDurationSoFar.
			fDurationSoFar+=wF.h()-fLastMoveStepStarted;
			fTimePaused=false;
		}

		private void PauseTimer()
		{
			fLastMoveStepStarted=wF.h();
			fTimePaused=true;
		}

		public DDV h()
		{
			return fMultistageLayouter;
		}

		public void a(DDV pLayouter)
		{
			fMultistageLayouter=pLayouter;
		}

		public void a(DDG pListener)
		{
			fMultistageLayouter.uJ(pListener);
		}

		public bool n()
		{
			return fTimePaused;
		}

		/// <summary>
		/// Requests the layout to stop.
		/// </summary>
		public void qX()
		{
			Object syncLock;
			tF.H<object>(syncLock=fStateLock,'ʓ',761);
			try
			{
				fStop=true;
				fCancelRequested=true;
			}
			finally
			{
				DjM.n<object>(syncLock,975,1019);
			}

			// If a run is waiting in smoothing, U() wakes it; vT then sees the cancel flag and
			// ends the run.
			if(f())
			{
				U();
			}
		}

		/// <summary>
		/// Requests the layout to stop and waits until a running layout has finished.
		/// </summary>
		public void qo()
		{
			qX();
			Object syncLock;
			tF.H<object>(syncLock=fStateLock,'V',60);
			try
			{
				// Waits until JC's finally block sets fFinished. Exceptions from the wait are
				// ignored and the loop tests again.
				while(fRunning&&!fFinished)
				{
					try
					{
						St.v<object>(fStateLock,255,200);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				Monitor.Exit(syncLock);
			}
		}

		public double m()
		{
			return myFadingDegree;
		}

		public void a(double pFadingDegree)
		{
			myFadingDegree=pFadingDegree;
		}

		internal void a(bool pCancelRequested)
		{
			Object syncLock;
			tF.H<object>(syncLock=fStateLock,'.',68);
			try
			{
				fCancelRequested=pCancelRequested;
			}
			finally
			{
				Monitor.Exit(syncLock);
			}
		}

		public bool i()
		{
			bool result;
			Object syncLock;
			tF.H<object>(syncLock=fStateLock,'ŋ',289);
			try
			{
				result=fCancelRequested;
			}
			finally
			{
				DjM.n<object>(syncLock,43,31);
			}
			return result;
		}

		public bool f()
		{
			bool result;
			Object syncLock;
			tF.H<object>(syncLock=fSyncLock,'ĩ',323);
			try
			{
				result=fInSmoothing;
			}
			finally
			{
				DjM.n<object>(syncLock,990,1002);
			}
			return result;
		}

		public long k()
		{
			return fStartTime;
		}

		internal long qs()
		{
			// Elapsed time since fStartTime; DDt.ID and DDt.Io compare it with their maximum
			// duration.
			return wF.h()-fStartTime;
		}

		public bool e()
		{
			return fRunWithGlobalConsistencyCheck;
		}

		public void b(bool value)
		{
			fRunWithGlobalConsistencyCheck=value;
		}

		public DMV a(object pItem)
		{
			// Returns null while ah() has no layout data.
			DMD vResult=ah();
			if(vResult == null)
			{
				return null;
			}
			return h().vF(vResult,pItem);
		}

		public DV a(wG pNode)
		{
			DMV vNode=a((object) pNode);
			if(vNode != null)
			{
				DMU vPosition=vNode.h0();
				return new DV(vPosition.ex(),vPosition.ez());
			}
			// If there is no layout data, the position is asked of the node's graph; any exception
			// gives null.
			try
			{
				return ((wa)(object) pNode.x).d(pNode);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public DwP.VRR a(wa pGraph)
		{
			DDC.StepRunner vRunner=new DDC.StepRunner(this,pGraph);
			vRunner.P();
			return vRunner;
		}

		private sealed class StepRunner:DwP.VRR 
		{
			private readonly wa fGraph;
			private int fState;
			private readonly DDC fOwner;

			public StepRunner(DDC pOwner,wa pGraph)
			{
				fOwner=pOwner;
				fGraph=pGraph;
			}

			public void P()
			{
				// Switching e() off selects stepwise behaviour: vT uses the timeout and does not
				// wait in smoothing.
				fOwner.b(false);
				fOwner.c(fGraph);
				fState=0;
			}

			public void ux(long pDuration)
			{
				// Each call gets a fresh budget starting now. fState carries the base layouter's
				// progress from one call to the next.
				fOwner.fStepDuration=pDuration;
				fOwner.fStepStart=wF.h();
				fOwner.fLastFullMove=fOwner.fStepStart;
				fState=((DML) fOwner).a(fState);
			}

			public void sy()
			{
				// Requests a stop first, so a run waiting in smoothing is released before Ia is
				// called on the graph.
				fOwner.qX();
				fOwner.Ia(fGraph);
			}
		}
	}
}
