/*
 * Wraps an interactive organic layout engine in a public API. The constructor builds the engine,
 * registers a stop criterion and a force setup on it, and resets it. Each run passes through
 * Prepare, which ties the engine to the graph, picks an adapter and may listen for graph changes,
 * and CleanUp, which runs the hooks' exit step and detaches the listener. yA runs synchronously,
 * StartLayout runs yA on a new thread, and StartSession hands back a stepwise session. The
 * remaining members forward node and edge settings, queries and position commits to the engine,
 * several of them through its h() object.
 */
using System;
using System.Threading;

namespace t
{
    public partial class InteractiveOrganicLayout : Yw
    {
        private readonly Frt engine;
        private FrJ stopCriterion;
        private bool observeGraphChanges;
        private Fle stageHooks;
        private rt currentGraph;
        private FlP graphListener;
        private FlX.Geq positionCommitter;
        private FlX.GeN smoothCommitter;

        /// <summary>
        /// The stop criterion is also kept in a field, so MaxTime and QualityThreshold can reach it
        /// after it has been handed to the engine.
        /// </summary>
        public InteractiveOrganicLayout()
        {
            stageHooks = Fle.I;
            engine = new Frt(false);
            stopCriterion = new FrJ();
            ((FFw)engine).a((FFu)stopCriterion);
            ((FFw)engine).a((FFd)new FFa());
            Reset();
        }

        public virtual void Reset()
        {
            engine.FW();
        }

        public virtual bool ObserveGraphChanges
        {
            get { return observeGraphChanges; }
            set { observeGraphChanges = value; }
        }

        public virtual bool yP(rt graph)
        {
            return engine.yP(graph);
        }

        /// <summary>
        /// CleanUp runs in finally, so the listener is detached and currentGraph is cleared even
        /// when the engine's run throws.
        /// </summary>
        public virtual void yA(rt graph)
        {
            Prepare(graph);
            try
            {
                engine.yA(graph);
            }
            finally
            {
                CleanUp(graph);
            }
        }

        /// <summary>
        /// Graph change listening is attached only when ObserveGraphChanges is set and the source
        /// is a jalsaTro Graph; the engine adapter depends on whether the graph is observable.
        /// </summary>
        private void Prepare(rt graph)
        {
            // A listener left over from the earlier graph is removed from that graph's source
            // before currentGraph is replaced. After the replacement, this method could no longer
            // reach the old source.
            if (graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph)(object)((eN)currentGraph).J).sa(graphListener);
            }
            currentGraph = graph;
            // Committers are bound to one graph, so they are dropped here and recreated lazily by
            // the commit methods for the new graph.
            positionCommitter = null;
            smoothCommitter = null;
            graphListener = null;
            eN observable = graph as eN;
            if (observable != null)
            {
                object source = observable.J;
                zaldaNia.jalsaTro.Algorithms.Graph listenedGraph = source as zaldaNia.jalsaTro.Algorithms.Graph;
                if (observeGraphChanges && listenedGraph != null)
                {
                    graphListener = new FlP(engine, observable);
                    listenedGraph.sC(graphListener);
                }
                engine.a((Frs)new FrP(engine));
            }
            else
            {
                engine.a((Frs)new Fls());
            }
            // The stage hooks run fl and then AJ, and only after the adapter has been chosen.
            stageHooks.fl(engine);
            stageHooks.AJ(engine, graph);
        }

        private void CleanUp(rt graph)
        {
            // The hooks' AU step runs before the listener is removed. The committers are not
            // cleared here, but with currentGraph null the commit methods return early until the
            // next Prepare resets them.
            stageHooks.AU(engine, graph);
            if (graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph)(object)((eN)graph).J).sa(graphListener);
                graphListener = null;
            }
            currentGraph = null;
        }

        public virtual Thread StartLayout(rt graph)
        {
            // engine.b(true) is set on the calling thread before the worker starts, so it is
            // already in place when yA begins.
            engine.b(true);
            Thread thread = new Thread(() => yA(graph));
            rB.cG.K<Thread>(thread, true, 25, 73);
            thread.Start();
            // The caller gets the started thread and can join it to wait for the run to finish.
            return thread;
        }

        public virtual ILayoutSession StartSession(rt graph)
        {
            // Ends whatever run is tied to currentGraph before preparing the new graph. This path
            // has no finally, so the listener stays attached until a later CleanUp.
            CleanUp(currentGraph);
            Prepare(graph);
            return engine.a(graph);
        }

        /// <summary>
        /// Does nothing unless the engine is running on a current graph; the committer is created
        /// once per run and reused.
        /// </summary>
        public virtual void CommitPositions()
        {
            if (!engine.r() || currentGraph == null)
            {
                return;
            }
            if (positionCommitter == null)
            {
                positionCommitter = new FlX.Geq(engine, currentGraph);
            }
            positionCommitter.b();
        }

        /// <summary>
        /// Returns 0 when the engine is not running or there is no current graph. Otherwise it
        /// returns what the smooth committer's W reports for the given maxMovement and factor.
        /// </summary>
        public virtual double CommitPositionsSmoothly(double maxMovement, double factor)
        {
            if (!engine.r() || currentGraph == null)
            {
                return 0d;
            }
            if (smoothCommitter == null)
            {
                smoothCommitter = new FlX.GeN(engine, currentGraph);
            }
            return smoothCommitter.W(maxMovement, factor);
        }

        public virtual void Stop()
        {
            engine.aU();
        }

        public virtual long LastWakeUpTime
        {
            get { return engine.k(); }
        }

        public virtual void InvokeInLayoutThread(EventHandler handler, EventArgs args)
        {
            engine.h().fP(new EventInvocation(handler, args));
        }

        public virtual void WakeUp()
        {
            engine.ax();
        }

        public virtual bool IsSleeping
        {
            get { return engine.i(); }
        }

        public virtual bool IsStopped
        {
            get { return engine.f(); }
        }

        public virtual bool IsRunning
        {
            get { return engine.r(); }
        }

        public virtual double QualityRatio
        {
            get { return engine.m(); }
            set { engine.a(value); }
        }

        public virtual double WorkingRatio
        {
            set { engine.c(value); }
        }

        public virtual double PreferredEdgeLength
        {
            set { ((FFw)engine).b(value); }
        }

        public virtual void SetPreferredEdgeLength(FZ edge, double length)
        {
            engine.h().As(edge, length);
        }

        public virtual void SetInertia(rB node, double value)
        {
            engine.h().AI(node, value);
        }

        public virtual void SetCenter(rB node, double x, double y)
        {
            engine.h().yJ(node, x, y);
        }

        public virtual void SetStress(rB node, double value)
        {
            engine.h().Af(node, value);
        }

        public virtual void SetRadius(rB node, double value)
        {
            engine.h().Ag(node, value);
        }

        public virtual double GetStress(rB node)
        {
            // Returns 0 when the engine has no item for the node, so an unknown node reads the
            // same as a zero stress.
            FFs item = engine.a((object)node);
            if (item == null)
            {
                return 0d;
            }
            return item.h6();
        }

        public virtual void SetWeight(rB node, double value)
        {
            engine.h().Ad(node, value);
        }

        public virtual void SetSpacing(rB node, double value)
        {
            engine.h().AO(node, value);
        }

        public virtual FY GetCenter(rB node)
        {
            return engine.a(node);
        }

        public virtual double GetCenterX(rB node)
        {
            return engine.a(node).b;
        }

        public virtual double GetCenterY(rB node)
        {
            return engine.a(node).a_;
        }

        /// <summary>
        /// This property and QualityThreshold both read and write the stop criterion registered in
        /// the constructor.
        /// </summary>
        public virtual long MaxTime
        {
            get { return stopCriterion.d(); }
            set { stopCriterion.a(value); }
        }

        public virtual double QualityThreshold
        {
            get { return stopCriterion.a(); }
            set { stopCriterion.b(value); }
        }

        public virtual void Release()
        {
            this.BQ(false);
        }

        public virtual Fle StageHooks
        {
            get { return stageHooks; }
            set { stageHooks = value; }
        }

        public virtual void Refresh()
        {
            engine.aC();
        }

        /// <summary>
        /// Wraps a handler so that InvokeInLayoutThread can queue it through engine.h().fP. sQ
        /// passes the handler, null and the stored args to Bt.FW.F.
        /// </summary>
        private sealed class EventInvocation : FrV
        {
            private readonly EventHandler handler;
            private readonly EventArgs args;

            public EventInvocation(EventHandler handler, EventArgs args)
            {
                this.handler = handler;
                this.args = args;
            }

            public void sQ()
            {
                Bt.FW.F<EventHandler, EventArgs, object>(handler, null, args, '\u0232', '\u0201');
            }
        }

        private sealed class GraphUpdateTask : FrV
        {
            /// <summary>
            /// Volatile, so another thread can poll it without taking a lock. It is set only after
            /// the graph update has finished or thrown.
            /// </summary>
            internal volatile bool Done;
            private readonly InteractiveOrganicLayout owner;

            public GraphUpdateTask(InteractiveOrganicLayout owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// V runs inside try, so the finally steps that set Done and end with
            /// Monitor.Exit(this) still run when the update throws.
            /// </summary>
            public void sQ()
            {
                try
                {
                    ((eN)owner.currentGraph).V();
                }
                finally
                {
                    Pi.b<object>(this, '\u0324', 829);
                    try
                    {
                        Done = true;
                        FaG.P<object>(this, '\u0176', 379);
                    }
                    finally
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }

        /// <summary>
        /// Returned by StartSession from engine.a(graph). Advance takes a long time value, and
        /// Complete takes no arguments.
        /// </summary>
        public interface ILayoutSession
        {
            void Advance(long time);
            void Complete();
        }
    }
}
