/// <summary>
/// Extends the organic layouter so that a layout can be throttled, paused, time-budgeted and
/// stopped from another thread. In timed mode, OnIterationEnd measures active time and sleeps when
/// work takes more than the time-slice ratio. In that mode, IsConverged also blocks on signalLock
/// once the stop criterion holds, while the interaction handler is non-empty and not built, until
/// SignalWaiters wakes it. In single-thread mode, set up by SingleThreadContext, timing is off and
/// IsConverged instead ends iteration when a millisecond budget runs out. RequestStop and
/// StopAndWait share stateLock with ApplyLayout, which flags running and finished and pulses
/// waiters on exit.
/// </summary>
internal class ThrottledOrganicLayout : OrganicLayouter {
    public ThrottledOrganicLayout() : this(true) {
    }
    public ThrottledOrganicLayout(bool enabled) : base(enabled) {
        signalLock = new object();
        interactionHandler = new GraphElementAdapter();
        stateLock = new object();
        ConvergenceCriteria criteria = new ConvergenceCriteria();
        StopCriterion = criteria;
    }
    public override void ApplyLayoutCore(zaldaNia.Layout.LayoutGraph graph) {
        lastTimestamp = LangSupport.GetFixedTimeMillis();
        // Once a stop has been requested, later runs return at once without touching the timing
        // state.
        lock (stateLock) {
            if (stopRequested) {
                return;
            }
        }
        // Clears the suspension left by a previous stop and resets the active and slept totals, so
        // the throttle ratio starts fresh for this run.
        SetSuspended(false);
        activeTime = 0L;
        sleptTime = 0L;
        StartTiming();
        base.ApplyLayoutCore(graph);
    }
    public override void ApplyLayout(zaldaNia.Layout.LayoutGraph layoutGraph) {
        lastTimestamp = LangSupport.GetFixedTimeMillis();
        lock (stateLock) {
            // Even when skipping, finished is set and waiters are pulsed, so StopAndWait does not
            // block.
            if (stopRequested) {
                running = false;
                finished = true;
                System.Threading.Monitor.PulseAll(stateLock);
                return;
            }
            running = true;
            finished = false;
        }
        try {
            base.ApplyLayout(layoutGraph);
        } finally {
            lock (stateLock) {
                running = false;
                finished = true;
                System.Threading.Monitor.PulseAll(stateLock);
            }
        }
    }
    private void ThrottleIfNeeded() {
        // Sleeps SleepMillis when active time exceeds timeSliceRatio times active plus slept time.
        if (activeTime * (1d - timeSliceRatio) > sleptTime * timeSliceRatio) {
            long start = LangSupport.GetFixedTimeMillis();
            try {
                LangSupport.Sleep(SleepMillis);
            } catch (System.Exception) {
                // An interrupted sleep is handed to AbortHandler.Check for the layout graph; the
                // finally block still records however long was actually slept.
                zaldaNia.Algorithms.AbortHandler.Check(LayoutDataView.GetLayoutGraph());
            } finally {
                sleptTime += LangSupport.GetFixedTimeMillis() - start;
            }
        }
    }
    protected override bool IsConverged() {
        // Suspension, which RequestStop sets, ends iteration at once.
        if (IsSuspended) {
            return true;
        }
        if (!interactionHandler.IsEmpty() && !interactionHandler.IsBuilt()) {
            // The time budget can end iteration only in single-thread mode.
            if (!TimingEnabled && IsTimeBudgetExhausted()) {
                return true;
            }
            if (StopCriterion.IsLayerValid(LayoutContext)) {
                // In timed mode the thread waits until SignalWaiters clears awaitingSignal. It
                // then stops if it was suspended meanwhile, or restarts the timer so the time
                // spent blocked is not added to activeTime.
                if (TimingEnabled) {
                    lock (signalLock) {
                        awaitingSignal = true;
                        while (awaitingSignal) {
                            try {
                                System.Threading.Monitor.Wait(signalLock);
                            } catch (System.Exception) {
                                zaldaNia.Algorithms.AbortHandler.Check(LayoutDataView.GetLayoutGraph());
                            }
                        }
                    }
                    if (IsSuspended) {
                        return true;
                    }
                    StartTiming();
                } else {
                    // In single-thread mode the flag is only set. This makes IsTimeBudgetExhausted
                    // report true on later calls until SignalWaiters clears it.
                    awaitingSignal = true;
                    return true;
                }
            }
            return false;
        }
        return false;
    }
    private bool IsTimeBudgetExhausted() {
        if (IsAwaitingSignal) {
            return true;
        }
        // The clock is read only after iterationsPerCheck iterations have passed since the last
        // check.
        if (iterationsSinceCheck >= iterationsPerCheck) {
            long deadline = budgetStart + budgetDuration;
            long now = LangSupport.GetFixedTimeMillis();
            // The budget is updated before the counters reset, because it uses the iterations and
            // time since the previous check.
            UpdateIterationBudget(now, deadline);
            iterationsSinceCheck = 0;
            lastCheckTime = now;
            return now >= deadline;
        }
        return false;
    }
    private void UpdateIterationBudget(long now, long deadline) {
        if (!IsAwaitingSignal) {
            // Example: 10 iterations in 20 ms give 2 ms each; with 100 ms left, the next check
            // comes after 50 iterations.
            double millisPerIteration = (double)(now - lastCheckTime) / iterationsSinceCheck;
            long remaining = deadline - now;
            if (millisPerIteration > 0d) {
                if (remaining > 0L) {
                    iterationsPerCheck = LangSupport.TruncateToInt(remaining / millisPerIteration);
                    return;
                }
                // Once the deadline has passed, an interval of zero makes the next call read the
                // clock immediately.
                iterationsPerCheck = 0L;
                return;
            }
            // No measurable time passed since the last check, so the interval is doubled instead.
            iterationsPerCheck *= 2L;
        }
    }
    protected override void ApplyIteration(int iteration) {
        base.ApplyIteration(iteration);
        if (interactionHandler.IsEmpty()) {
            interactionHandler.SetLayer(layoutContext);
            RunPreStages();
        }
        if (interactionHandler.IsBuilt()) {
            interactionHandler.RemoveLayer(layoutContext);
        }
    }
    public virtual void SignalWaiters() {
        lock (signalLock) {
            // Pulses only when the flag is set; the timestamp is refreshed either way.
            if (awaitingSignal) {
                awaitingSignal = false;
                System.Threading.Monitor.PulseAll(signalLock);
            }
        }
        lastTimestamp = LangSupport.GetFixedTimeMillis();
    }
    protected override void OnIterationEnd() {
        // Timing stops before the base end-of-iteration work and the throttle sleep, so neither
        // counts as active time.
        if (TimingEnabled) {
            StopTiming();
            base.OnIterationEnd();
            ThrottleIfNeeded();
            StartTiming();
            return;
        }
        // In single-thread mode only the counter for the budget check advances, and
        // base.OnIterationEnd is not called.
        iterationsSinceCheck++;
    }
    private void StopTiming() {
        activeTime += LangSupport.GetFixedTimeMillis() - timingStart;
        active = false;
    }
    private void StartTiming() {
        timingStart = LangSupport.GetFixedTimeMillis();
        active = true;
    }
    public virtual IGraphBuilder InteractionHandler {
        get {
            return interactionHandler;
        }
        set {
            interactionHandler = value;
        }
    }
    public virtual void AddInteractionListener(IExecutable command) {
        interactionHandler.SetCommand(command);
    }
    public virtual bool IsActive {
        get {
            return active;
        }
    }
    public virtual void RequestStop() {
        lock (stateLock) {
            // Setting suspended as well makes IsConverged return true on its next call.
            stopRequested = true;
            suspended = true;
        }
        // Wakes a thread blocked in IsConverged so that it sees the suspension.
        if (IsAwaitingSignal) {
            SignalWaiters();
        }
    }
    public virtual void StopAndWait() {
        RequestStop();
        lock (stateLock) {
            // Returns at once if no layout is running; an exception from Wait is ignored and the
            // loop waits again.
            while (running) {
                if (finished) {
                    break;
                }
                try {
                    System.Threading.Monitor.Wait(stateLock);
                } catch (System.Exception) {
                }
            }
        }
    }
    public virtual double TimeSliceRatio {
        get {
            return timeSliceRatio;
        }
        set {
            timeSliceRatio = value;
        }
    }
    internal virtual void SetSuspended(bool value) {
        lock (stateLock) {
            suspended = value;
        }
    }
    public virtual bool IsSuspended {
        get {
            lock (stateLock) {
                return suspended;
            }
        }
    }
    public virtual bool IsAwaitingSignal {
        get {
            lock (signalLock) {
                return awaitingSignal;
            }
        }
    }
    public virtual long LastTimestamp {
        get {
            return lastTimestamp;
        }
    }
    internal virtual long ElapsedSinceLastTimestamp() {
        return LangSupport.GetFixedTimeMillis() - lastTimestamp;
    }
    public virtual bool TimingEnabled {
        get {
            return timingEnabled;
        }
        set {
            timingEnabled = value;
        }
    }
    public virtual INodeView FindNodeData(object item) {
        OrganicLayoutState state = LayoutData;
        if (state == null) {
            return null;
        }
        return InteractionHandler.CreateLayerEdge(state, item);
    }
    public virtual zaldaNia.Algorithms.Geometry.YPoint GetNodeCenter(zaldaNia.Algorithms.Node node) {
        INodeView view = FindNodeData(node);
        ISegmentMetrics position;
        if (view == null) {
            zaldaNia.Algorithms.Geometry.YPoint center;
            try {
                // Without a view, falls back to the graph's own centre for the node; any failure,
                // including a graph that is not a LayoutGraph, gives null.
                center = ((zaldaNia.Layout.LayoutGraph)node.Graph).GetCenter(node);
            } catch (System.Exception) {
                center = null;
            }
            return center;
        }
        position = view.GetTarget();
        // Only X and Y are returned; Z is dropped.
        return new zaldaNia.Algorithms.Geometry.YPoint(position.X(), position.Y());
    }
    public virtual zaldaNia.Layout.Organic.InteractiveOrganicLayout.ISingleThreadContext CreateSingleThreadContext(zaldaNia.Layout.LayoutGraph graph) {
        ThrottledOrganicLayout.SingleThreadContext context = new ThrottledOrganicLayout.SingleThreadContext(this, graph);
        context.Initialize();
        return context;
    }
    private const double DefaultTimeSliceRatio = 0.9;
    private const int SleepMillis = 50;
    private bool suspended;
    private long activeTime;
    private long sleptTime;
    private long timingStart;
    private bool awaitingSignal;
    private bool active;
    private readonly object signalLock;
    private long lastTimestamp;
    private IGraphBuilder interactionHandler;
    private bool finished;
    private bool running;
    private bool stopRequested;
    private readonly object stateLock;
    private long budgetStart;
    private long budgetDuration;
    private int iterationsSinceCheck;
    private long lastCheckTime;
    private double timeSliceRatio = DefaultTimeSliceRatio;
    private bool timingEnabled = true;
    /// <summary>
    /// Starts at 1, so the first budget check comes after the first iteration.
    /// </summary>
    private long iterationsPerCheck = 1L;
    private class SingleThreadContext : zaldaNia.Layout.Organic.InteractiveOrganicLayout.ISingleThreadContext {
        public SingleThreadContext(ThrottledOrganicLayout layout, zaldaNia.Layout.LayoutGraph graph) {
            this.layout = layout;
            this.graph = graph;
        }
        public virtual void Initialize() {
            // Turning timing off switches IsConverged to the budget path and makes OnIterationEnd
            // count iterations.
            layout.TimingEnabled = false;
            layout.UseGroupBounds = false;
            layout.PrepareLayout(graph);
            iteration = 0;
        }
        /// <summary>
        /// Each call sets the budget to duration from now. RunIterations resumes from the stored
        /// iteration count, and the count it returns is kept for the next call.
        /// </summary>
        public virtual void StartLayout(long duration) {
            layout.budgetDuration = duration;
            layout.budgetStart = LangSupport.GetFixedTimeMillis();
            layout.lastCheckTime = layout.budgetStart;
            layout.iterationsPerCheck = 1L;
            layout.iterationsSinceCheck = 0;
            iteration = layout.RunIterations(iteration);
        }
        public virtual void StopLayout() {
            // RequestStop comes first, so an iteration still checking IsConverged sees the
            // suspension.
            layout.RequestStop();
            layout.FinishLayout(graph);
        }
        private readonly zaldaNia.Layout.LayoutGraph graph;
        private int iteration;
        private readonly ThrottledOrganicLayout layout;
    }
}
