/*
 * Runs an organic layout continuously on an InteractiveOrganicCore, driven by a TimeScheduler, and
 * lets callers change the layout while it runs. DoLayout brackets the core run with Prepare and
 * Cleanup. Prepare records the graph, drops cached position writers, and chooses a graph adapter
 * by whether the graph is a CopiedLayoutGraph. When automatic structure updates are on, it also
 * attaches a listener to the original Graph before applying the output restriction; Cleanup
 * removes both and clears the graph. StartLayout runs DoLayout on a background thread, and
 * StartLayoutSingleThreaded returns a context instead. Most per-node setters and commits do not
 * touch the core's state directly; they go through the core's update queue for the running layout
 * to apply.
 */
using System;
using System.Threading;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout;

namespace zaldaNia.jalsaTro.Layout.Organic {
	/// <summary> An organic layouter that keeps running and accepts changes to the node
	/// positions while it is running.</summary>
	public class InteractiveOrganicLayouter : ILayouter {
		private readonly InteractiveOrganicCore core;
		private TimeScheduler scheduler;
		private bool automaticStructureUpdateEnabled;
		private OutputRestriction outputRestriction;
		private LayoutGraph graph;
		private StructureUpdateListener structureListener;
		private NodePositionWriter.Immediate positionWriter;
		private NodePositionWriter.Smooth smoothPositionWriter;

		/// <summary> Creates and initializes a new InteractiveOrganicLayouter.</summary>
		public InteractiveOrganicLayouter() {
			outputRestriction = OutputRestriction.None;
			core = new InteractiveOrganicCore(false);
			scheduler = new TimeScheduler();
			core.SetScheduler(scheduler);
			core.SetForceConfiguration(new ForceConfiguration());
			// Reset runs only after the scheduler and force configuration are set on the core.
			Reset();
		}

		public virtual void Reset() {
			core.Reset();
		}

		/// <summary> Specifies whether structural changes of the original graph are passed
		/// to the running layout.</summary>
		public virtual bool AutomaticStructureUpdateEnabled {
			get {
				return automaticStructureUpdateEnabled;
			}
			set {
				automaticStructureUpdateEnabled = value;
			}
		}

		public virtual bool CanLayout(LayoutGraph graph) {
			return core.CanLayout(graph);
		}

		public virtual void DoLayout(LayoutGraph graph) {
			Prepare(graph);
			try {
				core.DoLayout(graph);
			}
			finally {
				Cleanup(graph);
			}
		}

		private void Prepare(LayoutGraph graph) {
			// The graph field stays set until Cleanup; the commit methods do nothing while it is
			// null.
			this.graph = graph;
			positionWriter = null;
			smoothPositionWriter = null;
			structureListener = null;
			CopiedLayoutGraph copiedGraph = graph as CopiedLayoutGraph;
			// Only a copied graph gets the copied-graph adapter. The structure listener is
			// attached only when automatic updates are enabled and the original graph is a Graph.
			if (copiedGraph != null) {
				var originalGraph = copiedGraph.OriginalGraph;
				if (automaticStructureUpdateEnabled && originalGraph is Graph) {
					structureListener = new StructureUpdateListener(core, copiedGraph);
					((Graph) originalGraph).AddGraphListener(structureListener);
				}
				core.SetGraphAdapter(new CopiedGraphAdapter(core));
			}
			else {
				core.SetGraphAdapter(new DefaultGraphAdapter());
			}
			// The restriction is initialized and applied before the run, and Cleanup resets it
			// afterwards.
			outputRestriction.Initialize(core);
			outputRestriction.Apply(core, graph);
		}

		private void Cleanup(LayoutGraph graph) {
			outputRestriction.Reset(core, graph);
			// The listener exists only when Prepare saw a CopiedLayoutGraph over a Graph, so these
			// casts match the graph Prepare received.
			if (structureListener != null) {
				((Graph) ((CopiedLayoutGraph) graph).OriginalGraph).RemoveGraphListener(structureListener);
				structureListener = null;
			}
			this.graph = null;
		}

		/// <summary> Starts the layout in a new background thread.</summary>
		public virtual Thread StartLayout(LayoutGraph graph) {
			LayoutRunner runner = new LayoutRunner();
			runner.graph = graph;
			runner.layouter = this;
			// The core is switched to threaded mode before the thread starts, so the run begins in
			// that mode.
			core.SetThreaded(true);
			Thread thread = new Thread(new ThreadStart(runner.Run));
			// As a background thread, the layout does not keep the process alive on exit.
			thread.IsBackground = true;
			thread.Start();
			return thread;
		}

		/// <summary> Starts the layout without a thread of its own. The returned context
		/// drives the layout.</summary>
		public virtual ISingleThreadContext StartLayoutSingleThreaded(LayoutGraph graph) {
			// The previous run's restriction and listener are undone before the new graph is
			// prepared.
			Cleanup(this.graph);
			Prepare(graph);
			return core.StartSingleThreaded(graph);
		}

		/// <summary> Writes the current positions to the graph.</summary>
		public virtual void CommitPositions() {
			// Outside a running layout with a prepared graph, committing does nothing.
			if (!core.IsRunning() || graph == null) {
				return;
			}
			// The writer is created on first use in a run and then reused, bound to that run's
			// graph.
			if (positionWriter == null) {
				positionWriter = new NodePositionWriter.Immediate(core, graph);
			}
			positionWriter.Commit();
		}

		/// <summary> Moves the nodes of the graph a step towards the current positions.</summary>
		public virtual double CommitPositionsSmoothly(double maxMovement, double factor) {
			if (!core.IsRunning() || graph == null) {
				// Returns 0 when there is nothing to move; otherwise it returns the smooth
				// writer's result.
				return 0d;
			}
			if (smoothPositionWriter == null) {
				smoothPositionWriter = new NodePositionWriter.Smooth(core, graph);
			}
			return smoothPositionWriter.Commit(maxMovement, factor);
		}

		public virtual void WakeUp() {
			core.WakeUp();
		}

		public virtual long LastWakeupTime {
			get {
				return core.GetLastWakeupTime();
			}
		}

		/// <summary> Queues the given handler to be invoked by the layout.</summary>
		public virtual void AddStructureUpdate(EventHandler handler, EventArgs args) {
			// The handler is called later from inside the layout run, with a null sender.
			core.GetUpdateQueue().Enqueue(new UpdateAction(handler, args));
		}

		public virtual void Stop() {
			core.Stop();
		}

		public virtual bool Sleeping {
			get {
				return core.IsSleeping();
			}
		}

		public virtual bool Stopped {
			get {
				return core.IsStopped();
			}
		}

		public virtual bool Running {
			get {
				return core.IsRunning();
			}
		}

		public virtual double Quality {
			get {
				return core.GetQuality();
			}
			set {
				core.SetQuality(value);
			}
		}

		public virtual double PreferredNodeDistance {
			set {
				core.SetPreferredNodeDistance(value);
			}
		}

		public virtual double PreferredEdgeLength {
			set {
				core.SetPreferredEdgeLength(value);
			}
		}

		public virtual void SetPreferredEdgeLength(Edge edge, double length) {
			core.GetUpdateQueue().SetPreferredEdgeLength(edge, length);
		}

		public virtual void SetRadius(Node node, double radius) {
			core.GetUpdateQueue().SetRadius(node, radius);
		}

		public virtual void SetCenter(Node node, double x, double y) {
			core.GetUpdateQueue().SetCenter(node, x, y);
		}

		public virtual void SetCenterX(Node node, double x) {
			core.GetUpdateQueue().SetCenterX(node, x);
		}

		public virtual void SetCenterY(Node node, double y) {
			core.GetUpdateQueue().SetCenterY(node, y);
		}

		public virtual double GetStress(Node node) {
			Particle particle = core.GetParticle((object) node);
			// Nodes without a particle report a stress of 0.
			if (particle == null) {
				return 0d;
			}
			return particle.GetStress();
		}

		public virtual void SetInertia(Node node, double inertia) {
			core.GetUpdateQueue().SetInertia(node, inertia);
		}

		public virtual void SetStress(Node node, double stress) {
			core.GetUpdateQueue().SetStress(node, stress);
		}

		public virtual ParticleLayout GetNodeLayout(Node node) {
			return core.GetNodeLayout(node);
		}

		public virtual double GetCenterX(Node node) {
			return core.GetNodeLayout(node).CenterX;
		}

		public virtual double GetCenterY(Node node) {
			return core.GetNodeLayout(node).CenterY;
		}

		public virtual long MaxTime {
			get {
				return scheduler.MaxTime;
			}
			set {
				scheduler.MaxTime = value;
			}
		}

		public virtual double WorkingRatio {
			get {
				return scheduler.WorkingRatio;
			}
			set {
				scheduler.WorkingRatio = value;
			}
		}

		/// <summary> Writes the layout back to the original graph.</summary>
		public virtual void CommitToOriginalGraph() {
			CommitToOriginalGraph(false);
		}

		/// <summary> Writes the layout back to the original graph, waiting for the
		/// running layout to do so if requested.</summary>
		public virtual void CommitToOriginalGraph(bool waitForCompletion) {
			// Only a running layout over a prepared CopiedLayoutGraph can commit; anything else is
			// ignored or throws.
			if (!Running || graph == null) {
				return;
			}
			if (!(graph is CopiedLayoutGraph)) {
				throw new InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
			}
			CommitAction action = new CommitAction(this);
			if (waitForCompletion) {
				// The lock is held from the enqueue until Monitor.Wait releases it. The loop wakes
				// the core every 100 ms and ends when the action reports done or the layout stops
				// running, so a stopped layout cannot block the caller forever.
				lock (action) {
					core.GetUpdateQueue().Enqueue(action);
					do {
						core.WakeUp();
						Monitor.Wait(action, 100);
					} while (!action.done && Running);
				}
			}
			else {
				core.GetUpdateQueue().Enqueue(action);
			}
		}

		public virtual OutputRestriction OutputRestriction {
			get {
				return outputRestriction;
			}
			set {
				outputRestriction = value;
			}
		}

		public virtual void Shutdown() {
			core.Shutdown();
		}

		private sealed class UpdateAction : IUpdateAction {
			private readonly EventHandler handler;
			private readonly EventArgs args;

			public UpdateAction(EventHandler handler, EventArgs args) {
				this.handler = handler;
				this.args = args;
			}

			public void Execute() {
				handler(null, args);
			}
		}

		private sealed class CommitAction : IUpdateAction {
			internal volatile bool done;
			private readonly InteractiveOrganicLayouter layouter;

			public CommitAction(InteractiveOrganicLayouter layouter) {
				this.layouter = layouter;
			}

			public void Execute() {
				try {
					((CopiedLayoutGraph) layouter.graph).CommitLayoutToOriginalGraph();
				}
				finally {
					// Setting done in a finally block releases a waiting caller even when the
					// commit throws.
					lock (this) {
						done = true;
						Monitor.PulseAll(this);
					}
				}
			}
		}

		private sealed class LayoutRunner {
			public InteractiveOrganicLayouter layouter;
			public LayoutGraph graph;

			public LayoutRunner() {
			}

			public void Run() {
				// Runs the whole Prepare, layout and Cleanup sequence on the thread StartLayout
				// created.
				layouter.DoLayout(graph);
			}
		}

		/// <summary> Drives a layout that was started without a thread of its own.</summary>
		public interface ISingleThreadContext {
			void ContinueLayout(long duration);
			void StopAndCommit();
		}
	}
}
