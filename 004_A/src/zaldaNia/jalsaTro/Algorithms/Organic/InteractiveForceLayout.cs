/*
 * Runs a force layout that can be steered while it runs. Prepare binds a graph to the core,
 * choosing how positions are transferred and optionally listening to the original graph's changes.
 * CleanUp undoes that binding. Changes to nodes and edges go into the core's queue instead of
 * being applied directly. Commit helpers copy positions while the core runs, and CommitLayout
 * queues a task that writes the layout back to the original graph. StartLayout runs the same
 * prepare–apply–cleanup sequence on a background thread.
 */
using System;
using System.Threading;

namespace zaldaNia.jalsaTro.Algorithms.Organic
{
    /// <summary>
    /// Force directed layout that keeps running and can be influenced while it runs.
    /// </summary>
    public class InteractiveForceLayout : ILayoutAlgorithm
    {
        private readonly InteractiveForceCore core;
        private TimeSchedule schedule;
        private bool automaticStructureUpdate;
        private LayoutHooks hooks;
        private LayoutGraph graph;
        private GraphChangeListener graphListener;
        private PositionCommit.Immediate immediateCommit;
        private PositionCommit.Smooth smoothCommit;

        public InteractiveForceLayout()
        {
            hooks = LayoutHooks.Default;
            core = new InteractiveForceCore(false);
            schedule = new TimeSchedule();
            core.SetSchedule(schedule);
            core.AddConfigurator(new ForceConfigurator());
            Reset();
        }

        public virtual void Reset()
        {
            core.Reset();
        }

        public virtual bool AutomaticStructureUpdate
        {
            get { return automaticStructureUpdate; }
            set { automaticStructureUpdate = value; }
        }

        public virtual bool CanLayout(LayoutGraph graph)
        {
            return core.CanLayout(graph);
        }

        /// <summary>
        /// The finally block makes sure hooks are told the layout finished and the listener is
        /// removed, even if the core throws.
        /// </summary>
        public virtual void ApplyLayout(LayoutGraph graph)
        {
            Prepare(graph);
            try
            {
                core.ApplyLayout(graph);
            }
            finally
            {
                CleanUp(graph);
            }
        }

        private void Prepare(LayoutGraph graph)
        {
            // A listener left from the previous graph is detached from that graph's original
            // first, before this.graph is replaced.
            if (graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph) ((CopiedLayoutGraph) this.graph).OriginalGraph).RemoveGraphListener(graphListener);
            }
            this.graph = graph;
            // The commit helpers are tied to the old graph, so they are dropped here and rebuilt
            // lazily for the new one.
            immediateCommit = null;
            smoothCommit = null;
            graphListener = null;
            if (graph is CopiedLayoutGraph)
            {
                CopiedLayoutGraph copiedGraph = (CopiedLayoutGraph) graph;
                GraphInterface originalGraph = copiedGraph.OriginalGraph;
                // Structure changes are followed only when automatic updates are enabled and the
                // original is a Graph; otherwise the copy is not kept in sync.
                if (automaticStructureUpdate && originalGraph is zaldaNia.jalsaTro.Algorithms.Graph)
                {
                    graphListener = new GraphChangeListener(core, copiedGraph);
                    ((zaldaNia.jalsaTro.Algorithms.Graph) originalGraph).AddGraphListener(graphListener);
                }
                core.SetTransfer(new CopiedGraphTransfer(core));
            }
            else
            {
                core.SetTransfer(new DirectTransfer());
            }
            // Hooks configure the core before the start notification, so their setup is in place
            // when OnLayoutStarting runs.
            hooks.Configure(core);
            hooks.OnLayoutStarting(core, graph);
        }

        private void CleanUp(LayoutGraph graph)
        {
            hooks.OnLayoutFinished(core, graph);
            if (graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph) ((CopiedLayoutGraph) graph).OriginalGraph).RemoveGraphListener(graphListener);
                graphListener = null;
            }
            this.graph = null;
        }

        /// <summary>
        /// Threaded mode is switched on before the thread starts. Because the thread is a
        /// background thread, it does not keep the process alive. The caller gets the thread to
        /// join or inspect.
        /// </summary>
        public virtual Thread StartLayout(LayoutGraph graph)
        {
            Thread thread;
            LayoutRunner runner = new LayoutRunner();
            runner.Graph = graph;
            runner.Owner = this;
            core.SetThreaded(true);
            thread = new Thread(new ThreadStart(runner.Run));
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        public virtual ILayoutContext StartLayoutContext(LayoutGraph graph)
        {
            // The previous graph is released first, so one layout instance is bound to at most one
            // graph at a time.
            CleanUp(this.graph);
            Prepare(graph);
            return core.CreateContext(graph);
        }

        /// <summary>
        /// Does nothing unless the core is running with a prepared graph; the commit helper is
        /// created once per run and reused.
        /// </summary>
        public virtual void CommitPositions()
        {
            if (!core.IsRunning() || graph == null)
            {
                return;
            }
            if (immediateCommit == null)
            {
                immediateCommit = new PositionCommit.Immediate(core, graph);
            }
            immediateCommit.Commit();
        }

        public virtual double CommitPositionsSmoothly(double maxMovement, double factor)
        {
            if (!core.IsRunning() || graph == null)
            {
                // Zero is returned when nothing could be committed.
                return 0d;
            }
            if (smoothCommit == null)
            {
                smoothCommit = new PositionCommit.Smooth(core, graph);
            }
            return smoothCommit.Commit(maxMovement, factor);
        }

        public virtual void Wakeup()
        {
            core.Wakeup();
        }

        public virtual long LastWakeupTime
        {
            get { return core.GetLastWakeupTime(); }
        }

        /// <summary>
        /// The handler runs later, when the core processes its queue, and gets a null sender.
        /// </summary>
        public virtual void EnqueueEvent(EventHandler handler, EventArgs args)
        {
            core.GetQueue().Enqueue(new EventInvocation(handler, args));
        }

        public virtual void Stop()
        {
            core.Stop();
        }

        public virtual bool IsSleeping
        {
            get { return core.IsSleeping(); }
        }

        public virtual bool IsStopped
        {
            get { return core.IsStopped(); }
        }

        public virtual bool IsRunning
        {
            get { return core.IsRunning(); }
        }

        public virtual double EdgeLengthFactor
        {
            get { return core.GetEdgeLengthFactor(); }
            set { core.SetEdgeLengthFactor(value); }
        }

        public virtual double NodeDistanceFactor
        {
            set { core.SetNodeDistanceFactor(value); }
        }

        public virtual double ForceScale
        {
            set { core.SetForceScale(value); }
        }

        /// <summary>
        /// The edge and node setters below only enqueue the change; the core applies it when it
        /// next processes its queue.
        /// </summary>
        public virtual void SetEdgeLength(Edge edge, double length)
        {
            core.GetQueue().SetEdgeLength(edge, length);
        }

        public virtual void SetRadius(Node node, double radius)
        {
            core.GetQueue().SetRadius(node, radius);
        }

        public virtual void SetCenter(Node node, double x, double y)
        {
            core.GetQueue().SetCenter(node, x, y);
        }

        public virtual void SetCenterX(Node node, double x)
        {
            core.GetQueue().SetCenterX(node, x);
        }

        public virtual void SetCenterY(Node node, double y)
        {
            core.GetQueue().SetCenterY(node, y);
        }

        public virtual double GetHeat(Node node)
        {
            NodeState state = core.GetState(node);
            // Nodes without a state in the core report zero heat.
            if (state == null)
            {
                return 0d;
            }
            return state.GetHeat();
        }

        public virtual void SetInertia(Node node, double inertia)
        {
            core.GetQueue().SetInertia(node, inertia);
        }

        public virtual void SetStress(Node node, double stress)
        {
            core.GetQueue().SetStress(node, stress);
        }

        public virtual NodeInfo GetNodeInfo(Node node)
        {
            return core.GetNodeInfo(node);
        }

        public virtual double GetCenterX(Node node)
        {
            return core.GetNodeInfo(node).CenterX;
        }

        public virtual double GetCenterY(Node node)
        {
            return core.GetNodeInfo(node).CenterY;
        }

        public virtual long MaxTime
        {
            get { return schedule.GetMaxTime(); }
            set { schedule.SetMaxTime(value); }
        }

        public virtual double QualityTimeRatio
        {
            get { return schedule.GetQualityRatio(); }
            set { schedule.SetQualityRatio(value); }
        }

        public virtual void CommitLayout()
        {
            CommitLayout(false);
        }

        public virtual void CommitLayout(bool waitForCompletion)
        {
            if (!IsRunning || graph == null)
            {
                return;
            }
            // Only a copied graph has an original to write back to, so any other graph type is
            // rejected once a layout is running.
            if (!(graph is CopiedLayoutGraph))
            {
                throw new InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
            }
            CommitTask task = new CommitTask(this);
            if (waitForCompletion)
            {
                // The lock is taken before enqueuing, so the task cannot set Done and pulse before
                // this thread is waiting. The task needs the same lock to signal, and Wait
                // releases it.
                lock (task)
                {
                    core.GetQueue().Enqueue(task);
                    do
                    {
                        // The core is woken, and Done is checked again at least every 100 ms.
                        // Waiting ends when the task is done or the layout stops running, so a
                        // stopped core cannot block the caller forever.
                        core.Wakeup();
                        Monitor.Wait(task, 100);
                    } while (!task.Done && IsRunning);
                }
            }
            else
            {
                core.GetQueue().Enqueue(task);
            }
        }

        public virtual LayoutHooks Hooks
        {
            get { return hooks; }
            set { hooks = value; }
        }

        public virtual void Terminate()
        {
            core.Terminate();
        }

        private sealed class EventInvocation : IQueuedTask
        {
            private readonly EventHandler handler;
            private readonly EventArgs args;

            public EventInvocation(EventHandler handler, EventArgs args)
            {
                this.handler = handler;
                this.args = args;
            }

            public void Execute()
            {
                handler(null, args);
            }
        }

        private sealed class CommitTask : IQueuedTask
        {
            internal volatile bool Done;
            private readonly InteractiveForceLayout owner;

            public CommitTask(InteractiveForceLayout owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Done is set and waiters are pulsed in finally, so a failing write-back still
            /// releases a caller waiting in CommitLayout(true).
            /// </summary>
            public void Execute()
            {
                try
                {
                    ((CopiedLayoutGraph) owner.graph).CommitLayoutToOriginalGraph();
                }
                finally
                {
                    lock (this)
                    {
                        Done = true;
                        Monitor.PulseAll(this);
                    }
                }
            }
        }

        private sealed class LayoutRunner
        {
            public InteractiveForceLayout Owner;
            public LayoutGraph Graph;

            public LayoutRunner()
            {
            }

            /// <summary>
            /// Runs the full synchronous ApplyLayout, including prepare and cleanup, on the calling
            /// thread.
            /// </summary>
            public void Run()
            {
                Owner.ApplyLayout(Graph);
            }
        }

        public interface ILayoutContext
        {
            void Continue(long maxTime);
            void Finish();
        }
    }
}
