using System;
using System.Threading;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using Node = zaldaNia.Algorithms.Node;
using Edge = zaldaNia.Algorithms.Edge;

namespace zaldaNia.Layout.Organic {
  /// <summary>
  /// The interactive organic layout style computes a graph layout by modeling node
  /// positions with forces between edges and nodes.<p />
  ///
  /// It can be used for traditional layouting by invoking
  /// {@link #ApplyLayout(LayoutGraph) ApplyLayout} on it, optionally limited by a
  /// {@link #MaximumDuration maximum duration}.<p/>
  ///
  /// <b>Interactive API</b><p />
  ///
  /// {@link #StartLayout(LayoutGraph) StartLayout} starts a new background thread
  /// that runs the layout until it is stopped using {@link #Stop Stop}.
  /// {@link #WakeUp WakeUp} signals a waiting layout thread. <p/>
  ///
  /// If the layout operates on a {@link zaldaNia.Layout.CopiedLayoutGraph copy of the original graph},
  /// {@link #SyncStructure} may be used to incorporate recent topology and graph
  /// layout changes.<p />
  ///
  /// {@link #AddStructureUpdate AddStructureUpdate} can be used to insert actions
  /// that are run by the layout thread.<p />
  ///
  /// Use {@link #CommitPositions() CommitPositions} and
  /// {@link #CommitPositionsSmoothly(double, double) CommitPositionsSmoothly} to transfer
  /// the laid out node positions to the original nodes.<p/>
  ///
  /// Please remember to always {@link #Stop Stop} or {@link #StopAndWait StopAndWait}
  /// the layout before disposing the original LayoutGraph instance.
  /// </summary>
  /// <seealso cref="zaldaNia.Layout.Organic.OutputRestriction"/>
  public class InteractiveOrganicLayout : ILayoutAlgorithm {
    /// <summary>
    /// One layouter is shared by every run, threaded or blocking, so its settings and stop
    /// criterion carry over from one run to the next.
    /// </summary>
    private readonly ThrottledOrganicLayout layouter;
    private ScaledConvergenceCriteria criteria;
    private double compactnessFactor;
    private LayoutSettings settings;
    private OutputRestriction outputRestriction;
    private LayoutGraph currentGraph;
    private PositionCommitterBase.PositionCommitter positionCommitter;
    private PositionCommitterBase.SmoothPositionCommitter smoothPositionCommitter;

    ///<summary>
    /// Constructs an InteractiveOrganicLayout instance.
    ///</summary>
    public InteractiveOrganicLayout() {
      outputRestriction = OutputRestriction.None;
      layouter = new ThrottledOrganicLayout(false);
      criteria = new ScaledConvergenceCriteria();
      layouter.StopCriterion = criteria;
      // The settings stage must exist before CompactnessFactor is assigned, because that setter
      // calls settings.ApplyQuality.
      settings = new LayoutSettings();
      // The setter also adjusts the iteration budget and spacing steps, so the stage is added
      // afterwards, already configured.
      CompactnessFactor = 0.4;
      layouter.AddStage(settings);
      DisableAllStages();
    }

    /// <summary>
    /// Disables all stages of the layouter.
    /// </summary>
    public virtual void DisableAllStages() {
      layouter.DisableAllStages();
    }

    /// <summary>
    /// Controls the "compactness" of the resulting layout by changing the default values of
    /// several parameters (not stages).
    /// </summary>
    /// <value>A value y, <tt> 0 &lt;= y &lt;= 1.0</tt>. The default is 0.4.</value>
    public virtual double CompactnessFactor {
      get {
        return compactnessFactor;
      }
      set {
        // Written as !(value <= 1.0) so that NaN is rejected along with values above 1.
        if (value < 0.0 || !(value <= 1.0)) {
          throw new ArgumentException("Compactness must lie within [0,1]");
        }
        compactnessFactor = value;
        settings.ApplyQuality(value);
        // Below 0.4 only ApplyQuality decides. In [0.4, 0.5) the budget is forced to 0.05 with 1
        // node and 2 edge spacing steps. From 0.5 up, the budget is set to 0.05 only if
        // ApplyQuality left it at 0.
        if (value >= 0.4) {
          if (value < 0.5) {
            settings.IterationBudget = 0.05;
            settings.NodeSpacingSteps = 1;
            settings.EdgeSpacingSteps = 2;
          }
          else if (settings.IterationBudget == 0.0) {
            settings.IterationBudget = 0.05;
          }
        }
      }
    }

    /// <summary>
    /// Applies the layout to the given <see cref="zaldaNia.Layout.LayoutGraph"/>.
    /// </summary>
    ///<remarks>Running this method blocks until the layouting has finished.</remarks>
    /// <param name="graph">The graph to be layouted. Also called the original graph.</param>
    public virtual void ApplyLayout(LayoutGraph graph) {
      // BeginLayout must run first, because it sets currentGraph and the interaction handler that
      // commits and structure updates rely on while the layouter runs.
      BeginLayout(graph);
      layouter.ApplyLayout(graph);
      // EndLayout clears currentGraph, so later commits and syncs do nothing until the next run.
      EndLayout(graph);
    }

    private void BeginLayout(LayoutGraph graph) {
      currentGraph = graph;
      positionCommitter = null;
      smoothPositionCommitter = null;
      // A copied graph needs a mapper between copy and original; any other graph is handled
      // directly.
      if (graph is CopiedLayoutGraph) {
        layouter.InteractionHandler = new CopiedGraphMapper(layouter);
      }
      else {
        layouter.InteractionHandler = new GraphElementAdapter();
      }
      // The restriction configures the layouter before it preprocesses the graph, so preprocessing
      // sees the configured state.
      outputRestriction.Configure(layouter);
      outputRestriction.PreProcess(layouter, graph);
    }

    private void EndLayout(LayoutGraph graph) {
      outputRestriction.PostProcess(layouter, graph);
      currentGraph = null;
    }

    /// <summary>
    /// Starts a new background thread that runs {@link #ApplyLayout(LayoutGraph) ApplyLayout}
    /// on the given graph.<p/>
    /// Please remember to always {@link #Stop Stop} or
    /// {@link #StopAndWait StopAndWait} the layout before disposing
    /// the original LayoutGraph instance.
    /// </summary>
    /// <param name="graph">The graph to be laid out.</param>
    /// <returns>A thread executing the layout algorithm.</returns>
    public virtual Thread StartLayout(LayoutGraph graph) {
      // Timing is switched on only for the threaded run, which is the one that works in time
      // slices.
      layouter.TimingEnabled = true;
      Thread thread = new Thread(new ThreadStart(Run));
      // A background thread does not keep the process alive, so callers must still stop the layout
      // before disposing the graph.
      thread.IsBackground = true;
      thread.Start();
      return thread;
      void Run() {
          ApplyLayout(graph);
      }
    }

    public interface ISingleThreadContext {
      void StartLayout(long duration);

      void StopLayout();
    }

    /// <summary>
    /// Similar to {@link #StartLayout(LayoutGraph) StartLayout} but does not start up a
    /// new thread, instead returns a {@link zaldaNia.Layout.Organic.InteractiveOrganicLayout.ISingleThreadContext context}
    /// that can be started from within a user thread.
    /// </summary>
    /// <param name="graph">The graph to be laid out.</param>
    /// <returns>A context that can be started within any thread.</returns>
    public virtual ISingleThreadContext StartLayoutSingleThreaded(LayoutGraph graph) {
      // Post-processing for the previously bound graph runs before the new graph is bound.
      EndLayout(currentGraph);
      BeginLayout(graph);
      return layouter.CreateSingleThreadContext(graph);
    }

    /// <summary>
    /// Transfers the laid out node coordinates back to the original nodes.
    /// </summary>
    /// <remarks>The transfer is only performed while the layout algorithm is running.</remarks>
    public virtual void CommitPositions() {
      // This does nothing unless the layouter is running and a graph is bound.
      if (layouter.IsRunning && currentGraph != null) {
        // The committer is created once per run and then reused.
        if (positionCommitter == null) {
          positionCommitter = new PositionCommitterBase.PositionCommitter(layouter, currentGraph);
        }
        positionCommitter.Commit();
      }
    }

    /// <summary>
    /// Moves the original nodes a step towards their laid out positions and
    /// returns the maximal distance moved.
    /// </summary>
    /// <param name="maxMovement">The maximal distance a node is moved in one step.</param>
    /// <param name="factor">The fraction of the remaining distance a node is moved in one step.</param>
    /// <returns>The maximal length moved.</returns>
    /// <seealso cref="zaldaNia.Layout.Organic.InteractiveOrganicLayout.CommitPositions"/>
    public virtual double CommitPositionsSmoothly(double maxMovement, double factor){
      // Same guard as CommitPositions. When it fails, 0 is returned, as if nothing moved.
      if (layouter.IsRunning && currentGraph != null) {
        if (smoothPositionCommitter == null) {
          smoothPositionCommitter = new PositionCommitterBase.SmoothPositionCommitter(layouter, currentGraph);
        }
        return smoothPositionCommitter.CommitSmoothly(maxMovement, factor);
      }
      return 0.0;
    }

    /// <summary>
    /// Wakes the layouter from sleeping mode up.
    /// </summary>
    public virtual void WakeUp() {
      layouter.SignalWaiters();
    }

    /// <summary>
    /// The time the layout algorithm has been last waked up.
    /// </summary>
    public virtual long LastWakeupTime {
      get {
        return layouter.LastTimestamp;
      }
    }

    /// <summary>
    /// Adds an update to the layout that is invoked by the layout thread.
    /// The handler is called with a <code>null</code> sender and the given event args.
    /// </summary>
    /// <param name="handler">An event handler.</param>
    /// <param name="args">Event args.</param>
    public virtual void AddStructureUpdate(EventHandler handler, EventArgs args) {
      // The action is queued and executed later on the layout thread, not on the caller's thread.
      // The handler receives a null sender.
      layouter.InteractionHandler.SetCommand(new EventHandlerAction(handler, args));
    }

    private sealed class EventHandlerAction : IExecutable {
      private readonly EventHandler handler;
      private readonly EventArgs args;

      public EventHandlerAction(EventHandler handler, EventArgs args) {
        this.handler = handler;
        this.args = args;
      }

      public void Execute() {
        handler(null, args);
      }
    }

    /// <summary>
    /// Stop the algorithm.
    /// </summary>
    public virtual void Stop() {
      layouter.RequestStop();
    }

    /// <summary>
    /// Indicates whether stop was called or not.
    /// </summary>
    public virtual bool Stopped {
      get {
        return layouter.IsSuspended;
      }
    }

    /// <summary>
    /// Checks whether the layouter's thread is currently sleeping or not.
    /// </summary>
    /// <returns>whether the Layouter's thread is sleeping or not.</returns>
    public virtual bool Sleeping {
      get {
        return layouter.IsAwaitingSignal;
      }
    }

    /// <summary>
    /// Checks whether the layouter is currently running or not. 
    /// The layouter may be running even when sleeping.
    /// </summary>
    /// <returns>whether the Layouter is running or not.</returns>
    public virtual bool Running {
      get {
        return layouter.IsRunning;
      }
    }

    /// <summary>
    /// Determines the working ratio of the layout thread.
    /// </summary>
    /// <value>(0,1].</value>
    public virtual double WorkingRatio {
      get {
        return layouter.TimeSliceRatio;
      }
      set {
        // The accepted range is (0, 1]. Zero is rejected as well as values above 1.
        if (value <= 0.0 || value > 1.0) {
          throw new ArgumentException("Working ratio may not be greater than 1.");
        }
        layouter.TimeSliceRatio = value;
      }
    }

    /// <summary>
    /// Determines the preferred length for an edge.
    /// </summary>
    /// <value>A parameter defining the length of an edge.</value>
    public virtual double PreferredEdgeLength {
      get {
        return layouter.NodeDistance;
      }
      set {
        if (value < 0.0) {
          throw new ArgumentException("Negative preferred edge length: " + value);
        }
        layouter.NodeDistance = value;
      }
    }

    /// <summary>
    /// Determines the preferred distance between two nodes.
    /// </summary>
    /// <value>A parameter defining the distance between two nodes.</value>
    public virtual double PreferredNodeDistance {
      get { return layouter.GroupDistance; }
      set {
        if (value < 0.0) {
          throw new ArgumentException("Negative preferred node distance: " + value);
        }
        layouter.GroupDistance = value;
      }
    }

    /// <summary>
    /// Sets the preferred length for an edge.
    /// </summary>
    /// <param name="edge">An edge.</param>
    /// <param name="newEdgeLength">The preferred length of an edge.</param>
    public virtual void SetPreferredEdgeLength(Edge edge, double newEdgeLength) {
      layouter.InteractionHandler.SetEdgeWeight(edge, newEdgeLength);
    }

    /// <summary>
    /// Sets the inertia value for a node. Use this, if you wish to 
    /// distiguish between the movement behaviour of nodes.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="inertia">The inertia value of this node, within [0,1].</param>
    public virtual void SetInertia(Node node, double inertia) {
      if (inertia < 0.0 || inertia > 1.0) {
        throw new ArgumentException("Inertia must lie within the interval [0,1].");
      }
      layouter.InteractionHandler.SetNodeHeight(node, inertia);
    }

    /// <summary>
    /// Sets the center of a node.
    /// </summary>
    /// <param name="node">The node whose center should be set.</param>
    /// <param name="x">Abscissa of node's center.</param>
    /// <param name="y">Ordinate of node's center.</param>
    public virtual void SetCenter(Node node, double x, double y) {
      layouter.InteractionHandler.SetNodeBounds(node, x, y);
    }

    /// <summary>
    /// Sets the radius of a node.
    /// </summary>
    /// <param name="node">The node whose radius should be set.</param>
    /// <param name="radius">Radius of the specified node.</param>
    public virtual void SetRadius(Node node, double radius) {
      layouter.InteractionHandler.SetNodeDepth(node, radius);
    }

    /// <summary>
    /// Sets the stress parameter of a node that must lie within [0.0,1.0].
    /// </summary>
    /// <param name="node">The node whose stress should be set.</param>
    /// <param name="stress">The stress.</param>
    /// <seealso cref="zaldaNia.Layout.Organic.InteractiveOrganicLayout.GetStress"/>
    public virtual void SetStress(Node node, double stress) {
      if (stress < 0.0 || stress > 1.0) {
        throw new ArgumentException("Stress value must lie within the interval [0,1].");
      }
      layouter.InteractionHandler.SetNodeWidth(node, stress);
    }

    /// <summary>
    /// Gets the stress parameter of the node provided.
    /// </summary>
    /// <seealso cref="InteractiveOrganicLayout.SetStress"/>
    public virtual double GetStress(Node node) {
      INodeView nodeView = layouter.FindNodeData(node);
      if (nodeView == null) {
        return 0.0;
      }
      return nodeView.GetWeight();
    }

    /// <summary>
    /// Sets the x-component of center for a node.
    /// </summary>
    /// <param name="node">The node whose x position should be set.</param>
    /// <param name="value">The x-coordinate of node's center.</param>
    public virtual void SetCenterX(Node node, double value) {
      layouter.InteractionHandler.SetNodeX(node, value);
    }

    /// <summary>
    /// Sets the y-component of center for a node.
    /// </summary>
    /// <param name="node">The node whose y position should be set.</param>
    /// <param name="value">The y-coordinate of node's center.</param>
    public virtual void SetCenterY(Node node, double value) {
      layouter.InteractionHandler.SetNodeY(node, value);
    }

    /// <summary>
    /// Returns the center of the node.
    /// </summary>
    /// <param name="node">The node who's center is queried.</param>
    public virtual YPoint GetCenter(Node node) {
      return layouter.GetNodeCenter(node);
    }

    /// <summary>
    /// Returns the x-coordinate of the center of a node.
    /// </summary>
    /// <param name="node">The node whose center is queried.</param>
    public virtual double GetCenterX(Node node) {
      return layouter.GetNodeCenter(node).X;
    }

    /// <summary>
    /// Returns the y-coordinate of the center of a node.
    /// </summary>
    /// <param name="node">The node whose center is queried.</param>
    public virtual double GetCenterY(Node node) {
      return layouter.GetNodeCenter(node).Y;
    }

    /// <summary>
    /// The maximal amount of time that the layouter may spent to compute its result.
    /// </summary>
    /// <value>A non-negative duration.</value>
    public virtual long MaximumDuration {
      get {
        return criteria.GetMaxTicks();
      }
      set {
        // Zero is accepted. Only negative durations are rejected.
        if (value < 0L) {
          throw new ArgumentException("Maximum duration may not be negative.");
        }
        criteria.SetMaxTicks(value);
      }
    }

    /// <summary>
    /// The ratio between the quality of the layout and the runtime of the algorithm.
    /// </summary>
    /// <value>[0,1].</value>
    public virtual double QualityTimeRatio {
      get {
        return criteria.GetScale();
      }
      set {
        if (value < 0.0 || value > 1.0) {
          throw new ArgumentException("Ratio must lie within [0,1]");
        }
        criteria.SetScale(value);
      }
    }

    /// <summary>
    /// Synchronizes this layout algorithm with the current state of the graph
    /// being layouted.<p />
    /// This call is nonblocking and just adds an update action to the update-queue 
    /// of the algorithm thread.
    /// </summary>
    public virtual void SyncStructure() {
      SyncStructure(block: false);
    }

    private sealed class SyncStructureAction : IExecutable {
      internal volatile bool structureSynced;
      private readonly InteractiveOrganicLayout layout;

      public SyncStructureAction(InteractiveOrganicLayout layout) {
        this.layout = layout;
      }

      /// <summary>
      /// The cast fails for graphs that are not CopiedLayoutGraph. SyncStructure(bool) checks for
      /// this before it queues the action.
      /// </summary>
      public void Execute() {
        try {
          ((CopiedLayoutGraph) layout.currentGraph).SyncStructure();
        }
        finally {
          // Setting and pulsing happen under the action's monitor. That is the same monitor the
          // blocking caller waits on.
          lock (this) {
            structureSynced = true;
            Monitor.PulseAll(this);
          }
        }
      }
    }

    /// <summary>
    /// Synchronizes this layout algorithm with the current state of the graph
    /// being layouted. The graph must be a <see cref="zaldaNia.Layout.CopiedLayoutGraph"/>.
    /// </summary>
    /// <param name="block">
    /// If <code>true</code> it blocks until the structure is synced or the layout
    /// has stopped running.
    /// </param>
    public virtual void SyncStructure(bool block) {
      // When no layout is running, or no graph is bound, the call returns without queuing
      // anything.
      if (Running && currentGraph != null) {
        if (!(currentGraph is CopiedLayoutGraph)) {
          throw new InvalidOperationException("The given graph is not an instance of CopiedLayoutGraph");
        }
        SyncStructureAction action = new SyncStructureAction(this);
        if (block) {
          // The lock is taken before the command is queued. The layout thread's Execute then
          // cannot pulse before this thread is inside Monitor.Wait, so the pulse cannot be missed.
          lock (action) {
            layouter.InteractionHandler.SetCommand(action);
            do {
              // The layout thread is woken on every pass, in case it is sleeping and would
              // otherwise never run the queued action.
              layouter.SignalWaiters();
              // The 100 ms timeout lets the loop notice that the layout stopped; without it a
              // stopped layout could block the caller forever.
              Monitor.Wait(action, 100);
              if (action.structureSynced) {
                break;
              }
            } while (Running);
          }
        }
        else {
          layouter.InteractionHandler.SetCommand(action);
        }
      }
    }

    /// <summary>
    /// Determines the reaction of the layout algorithms to existing layouts.
    /// </summary>
    /// <value>A reaction of the layout to existing structures.</value>
    /// <seealso cref="zaldaNia.Layout.Organic.OutputRestriction"/>
    public virtual OutputRestriction OutputRestriction {
      get {
        return outputRestriction;
      }
      set {
        // The new restriction takes effect at the next BeginLayout. A run already in progress
        // keeps the previous one.
        outputRestriction = value;
      }
    }

    /// <summary>
    /// Does the same as {@link #Stop() Stop} but also waits for the thread to 
    /// have actually ceased execution.
    /// </summary>
    public virtual void StopAndWait() {
      layouter.StopAndWait();
    }
  }
}
