/*
 * Drives a layout in one of two modes: continuous, where the loop throttles itself to a CPU share
 * and blocks when the stop criterion is met until Resume or Stop; or sliced, where a Session gives
 * each Run call a time budget and the loop returns when it runs out. Run state (stopped,
 * cancelled, running, finished) is guarded by stateLock, and the paused flag by pauseLock. Stop
 * raises the flags and wakes a paused loop, and StopAndWait then blocks until Run's finally block
 * signals completion. Queued updates go through the data accessor and are applied between
 * iterations.
 */
using System;
using System.Threading;

namespace ForceDirected
{
  internal sealed class InteractiveLayoutEngine : LayoutEngineBase
  {
    private bool stopped;
    private long activeTime;
    private long sleptTime;
    private long calculationStart;
    private bool paused;
    private bool calculating;
    private readonly object pauseLock;
    private long startTime;
    private LayoutDataAccessor dataAccessor;
    private bool finished;
    private bool running;
    private bool cancelled;
    private readonly object stateLock;
    private long sliceStart;
    private long sliceDuration;
    private int stepsSinceCheck;
    private long lastCheckTime;
    /// <summary>
    /// Target fraction of wall time spent calculating in continuous mode; the rest is spent
    /// sleeping in Throttle.
    /// </summary>
    private double cpuShare = 0.9;
    private bool continuous = true;
    /// <summary>
    /// Number of sliced-mode steps between clock reads; it starts at 1 and is adapted by
    /// UpdateCheckInterval.
    /// </summary>
    private long checkInterval = 1L;

    public InteractiveLayoutEngine() : this(true)
    {
    }

    public InteractiveLayoutEngine(bool flag) : base(flag)
    {
      pauseLock = new object();
      dataAccessor = new DefaultLayoutDataAccessor();
      stateLock = new object();
      StopCriterion criterion = new StopCriterion();
      StopCriterion = criterion;
    }

    public override void Initialize(LayoutGraph graph)
    {
      startTime = SystemTime.Now();
      // Once Stop has set cancelled, Initialize returns before clearing stopped and before base
      // initialization.
      lock (stateLock)
      {
        if (cancelled)
        {
          return;
        }
      }
      SetStopped(false);
      activeTime = 0L;
      sleptTime = 0L;
      base.Initialize(graph);
    }

    public override void Run(LayoutGraph graph)
    {
      startTime = SystemTime.Now();
      // A cancelled engine marks itself finished and wakes StopAndWait waiters without doing any
      // layout work.
      lock (stateLock)
      {
        if (cancelled)
        {
          running = false;
          finished = true;
          Monitor.PulseAll(stateLock);
          return;
        }
        running = true;
        finished = false;
      }
      BeginCalculation();
      try
      {
        base.Run(graph);
      }
      finally
      {
        // Runs even if base.Run throws, so StopAndWait callers are always released.
        lock (stateLock)
        {
          running = false;
          finished = true;
          Monitor.PulseAll(stateLock);
        }
      }
    }

    private void Throttle()
    {
      // Sleeps when active/(active+slept) exceeds cpuShare. Example: share 0.9, active 1000, slept
      // 100 gives 1000×0.1 = 100 > 100×0.9 = 90, so the loop sleeps 50 ms.
      if (activeTime * (1d - cpuShare) > sleptTime * cpuShare)
      {
        long sleepStart = SystemTime.Now();
        try
        {
          try
          {
            SystemTime.Sleep(50L);
          }
          catch (Exception)
          {
            zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.Check();
          }
        }
        finally
        {
          // Measured in finally so that an interrupted sleep still counts toward sleptTime.
          sleptTime += SystemTime.Now() - sleepStart;
        }
      }
    }

    /// <summary>
    /// Checks are ordered: Stop wins first, then queued changes keep the loop alive so OnIteration
    /// can apply them, then the slice budget, then the stop criterion, which either ends a sliced
    /// run or blocks a continuous one.
    /// </summary>
    protected override bool CheckTermination()
    {
      if (IsStopped)
      {
        return true;
      }
      if (dataAccessor.HasStructuralChanges())
      {
        return false;
      }
      if (dataAccessor.HasPendingChanges())
      {
        return false;
      }
      if (!Continuous && IsTimeSliceExhausted())
      {
        return true;
      }
      if (!StopCriterion.ShouldStop(Context))
      {
        return false;
      }
      if (!Continuous)
      {
        // In sliced mode, paused makes IsTimeSliceExhausted report true at once until Resume is
        // called.
        paused = true;
        return true;
      }
      // Blocks the layout thread until Resume, which Stop also calls, clears paused and pulses
      // pauseLock.
      lock (pauseLock)
      {
        paused = true;
        while (paused)
        {
          try
          {
            Monitor.Wait(pauseLock);
          }
          catch (Exception)
          {
            zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.Check();
          }
        }
      }
      if (IsStopped)
      {
        return true;
      }
      // Restarting calculationStart keeps the time spent paused out of activeTime.
      BeginCalculation();
      return false;
    }

    private bool IsTimeSliceExhausted()
    {
      if (IsPaused)
      {
        return true;
      }
      // Reads the clock only once more than checkInterval steps have passed. With the initial
      // interval of 1, the first read happens after the second step.
      if (stepsSinceCheck <= checkInterval)
      {
        return false;
      }
      long deadline = sliceStart + sliceDuration;
      long now = SystemTime.Now();
      UpdateCheckInterval(now, deadline);
      stepsSinceCheck = 0;
      lastCheckTime = now;
      return now >= deadline;
    }

    private void UpdateCheckInterval(long now, long deadline)
    {
      if (!IsPaused)
      {
        // stepsSinceCheck is at least checkInterval+1 ≥ 2 here, so the division is safe. Example:
        // 10 steps in 20 ms gives 2 ms per step; with 30 ms left the interval becomes 16. Integer
        // division yields 0 for steps under 1 ms, which leaves the interval unchanged.
        long timePerStep = (now - lastCheckTime) / stepsSinceCheck;
        long remaining = deadline - now;
        if (timePerStep > 0L && remaining > 0L)
        {
          checkInterval = remaining / timePerStep + 1L;
        }
      }
    }

    protected override void OnIteration(int iteration)
    {
      base.OnIteration(iteration);
      // Structural changes are applied and followed by Reinitialize before the remaining queued
      // changes are applied.
      if (dataAccessor.HasStructuralChanges())
      {
        dataAccessor.ApplyStructuralChanges(layoutData);
        Reinitialize();
      }
      if (dataAccessor.HasPendingChanges())
      {
        dataAccessor.ApplyPendingChanges(layoutData);
      }
    }

    public void Resume()
    {
      lock (pauseLock)
      {
        if (paused)
        {
          paused = false;
          Monitor.PulseAll(pauseLock);
        }
      }
      // Resetting startTime makes elapsed time, which StopCriterion compares with MaxTime, count
      // from the resume.
      startTime = SystemTime.Now();
    }

    protected override void OnStepCompleted()
    {
      // Continuous mode closes the active-time measurement, may sleep, then starts a new one;
      // sliced mode only counts steps for IsTimeSliceExhausted.
      if (Continuous)
      {
        EndCalculation();
        base.OnStepCompleted();
        Throttle();
        BeginCalculation();
        return;
      }
      stepsSinceCheck++;
    }

    private void EndCalculation()
    {
      activeTime += SystemTime.Now() - calculationStart;
      calculating = false;
    }

    private void BeginCalculation()
    {
      calculationStart = SystemTime.Now();
      calculating = true;
    }

    public LayoutDataAccessor DataAccessor
    {
      get { return dataAccessor; }
      set { dataAccessor = value; }
    }

    public void Enqueue(ILayoutUpdate update)
    {
      dataAccessor.Enqueue(update);
    }

    public bool IsCalculating
    {
      get { return calculating; }
    }

    public void Stop()
    {
      lock (stateLock)
      {
        cancelled = true;
        stopped = true;
      }
      // Wakes a loop blocked in CheckTermination so that it sees IsStopped and returns.
      if (IsPaused)
      {
        Resume();
      }
    }

    public void StopAndWait()
    {
      Stop();
      lock (stateLock)
      {
        // Returns at once if Run is not running; otherwise waits for Run's finally block to set
        // finished. Exceptions from Wait are swallowed and the loop waits again.
        while (running && !finished)
        {
          try
          {
            Monitor.Wait(stateLock);
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// The share of the time the engine may spend calculating.
    /// </summary>
    public double CpuShare
    {
      get { return cpuShare; }
      set { cpuShare = value; }
    }

    internal void SetStopped(bool value)
    {
      lock (stateLock)
      {
        stopped = value;
      }
    }

    public bool IsStopped
    {
      get
      {
        bool result;
        lock (stateLock)
        {
          result = stopped;
        }
        return result;
      }
    }

    public bool IsPaused
    {
      get
      {
        bool result;
        lock (pauseLock)
        {
          result = paused;
        }
        return result;
      }
    }

    public long StartTime
    {
      get { return startTime; }
    }

    internal long GetElapsedTime()
    {
      return SystemTime.Now() - startTime;
    }

    public bool Continuous
    {
      get { return continuous; }
      set { continuous = value; }
    }

    public INodeInfo GetNodeInfo(object node)
    {
      LayoutData data = Data;
      if (data == null)
      {
        return null;
      }
      return DataAccessor.GetNodeData(data, node);
    }

    public Point2D GetPosition(GraphNode node)
    {
      INodeInfo info = GetNodeInfo((object)node);
      if (info != null)
      {
        IVector3 position = info.Position;
        return new Point2D(position.X, position.Y);
      }
      // Without layout data, falls back to the graph's own center for the node; null is returned
      // if that lookup throws, for example when the node's graph is not a LayoutGraph.
      try
      {
        return ((LayoutGraph)node.Graph).GetCenter(node);
      }
      catch (Exception)
      {
        return null;
      }
    }

    public InteractiveLayout.ISession StartSession(LayoutGraph graph)
    {
      Session session = new Session(this, graph);
      session.Start();
      return session;
    }

    /// <summary>
    /// Sliced-mode driver: Start switches the engine to non-continuous and prepares the graph, each
    /// Run sets a fresh deadline and resumes from the last iteration count, and Stop ends and
    /// finishes the layout.
    /// </summary>
    private sealed class Session : InteractiveLayout.ISession
    {
      private readonly LayoutGraph graph;
      private int iteration;
      private readonly InteractiveLayoutEngine engine;

      public Session(InteractiveLayoutEngine engine, LayoutGraph graph)
      {
        this.engine = engine;
        this.graph = graph;
      }

      public void Start()
      {
        engine.Continuous = false;
        engine.Prepare(graph);
        iteration = 0;
      }

      public void Run(long duration)
      {
        engine.sliceDuration = duration;
        engine.sliceStart = SystemTime.Now();
        // Resetting lastCheckTime makes the first time-per-step estimate cover only this slice.
        engine.lastCheckTime = engine.sliceStart;
        iteration = engine.RunIterations(iteration);
      }

      public void Stop()
      {
        engine.Stop();
        engine.Finish(graph);
      }
    }
  }
}
