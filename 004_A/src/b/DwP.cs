/*
 * Wraps a DDC engine, set up with a DDN timer and a DMF, and runs it on a graph. JC, also used by
 * the thread that P(wa) starts, prepares the run, executes engine.JC and always cleans up; S swaps
 * the graph in place and returns a VRR. Prepare records currentGraph, hands the engine a DwV or
 * DDy depending on whether the graph is an ON, and, when G is on, attaches a Dwy listener to the
 * ON's underlying Graph. Cleanup detaches that listener and drops cached committers. Commits,
 * smooth moves and commit commands act only while engine.r() is true and currentGraph is set.
 */
using System;

namespace B
{
    public class DwP : Uz
    {
        private readonly DDC engine;
        private DDN timer;
        /// <summary>
        /// Set through G; read only in Prepare to decide whether a Dwy listener is attached.
        /// </summary>
        private bool structureUpdates;
        private DwO hook;
        /// <summary>
        /// Set by Prepare and cleared by Cleanup; P(), M and DF do nothing while it is null.
        /// </summary>
        private wa currentGraph;
        private Dwy structureListener;
        /// <summary>
        /// Created lazily by P() and M for currentGraph and dropped in Cleanup, so a new graph
        /// always gets new ones.
        /// </summary>
        private Dwt.VRz committer;
        private Dwt.VpX smoothCommitter;

        public DwP()
        {
            hook = DwO.bxg;
            engine = new DDC(false);
            timer = new DDN();
            ((DML)engine).a((DMj)timer);
            ((DML)engine).a((DMH)new DMF());
            // X is virtual and called from the constructor, so an override runs before any
            // subclass constructor body.
            X();
        }

        public virtual void X()
        {
            engine.RP();
        }

        public virtual bool G
        {
            get
            {
                return structureUpdates;
            }

            set
            {
                structureUpdates = value;
            }
        }

        public virtual bool Js(wa graph)
        {
            return engine.Js(graph);
        }

        /// <summary>
        /// The finally block detaches any listener and clears per-run state even when engine.JC
        /// throws.
        /// </summary>
        public virtual void JC(wa graph)
        {
            Prepare(graph);

            try
            {
                engine.JC(graph);
            }
            finally
            {
                Cleanup(graph);
            }
        }

        private void Prepare(wa graph)
        {
            currentGraph = graph;
            structureListener = null;
            // Non-ON graphs get a DwV; ON graphs always get a DDy.
            if (!(graph is ON))
            {
                engine.a(new DwV());
            }
            else
            {
                ON copy = (ON)graph;
                Vq original = copy.y;
                // A listener is attached only when G is true and the ON's y is the Graph type from
                // the algorithms namespace.
                if (!structureUpdates || !(original is zaldaNia.jalsaTro.Algorithms.Graph))
                {
                    engine.a(new DDy(engine));
                }
                else
                {
                    structureListener = new Dwy(engine, copy);
                    ((zaldaNia.jalsaTro.Algorithms.Graph)original).Th(structureListener);
                    engine.a(new DDy(engine));
                }
            }

            // hook.uq and hook.vD run after the engine has received its component; Cleanup calls
            // hook.vo with the same engine and graph.
            hook.uq(engine);
            hook.vD(engine, graph);
        }

        private void Cleanup(wa graph)
        {
            hook.vo(engine, graph);
            // Non-null only when Prepare attached a listener, which happens only for an ON graph,
            // so the casts back to ON and Graph match what Prepare used for that graph.
            if (structureListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph)((ON)graph).y).Tc(structureListener);
                structureListener = null;
            }

            committer = null;
            smoothCommitter = null;
            currentGraph = null;
        }

        public virtual System.Threading.Thread P(wa graph)
        {
            ThreadStarter starter = new ThreadStarter();
            starter.Graph = graph;
            starter.Owner = this;
            // engine.b(true) is called on the calling thread before the new thread starts.
            engine.b(true);
            // The thread runs JC on the given graph, so Prepare, engine.JC and Cleanup all happen
            // on it.
            System.Threading.Thread thread = new System.Threading.Thread(starter.Run);
            DwM.M(thread, true, 32, 50);
            thread.Start();
            return thread;
        }

        public virtual DwP.VRR S(wa graph)
        {
            // Cleanup runs on currentGraph even when it is null, so hook.vo is still called.
            Cleanup(currentGraph);
            Prepare(graph);
            return engine.a(graph);
        }

        public virtual void P()
        {
            if (!engine.r())
                return;
            if (currentGraph == null)
                return;
            // Built once per graph and reused by later calls until Cleanup clears it.
            if (committer == null)
            {
                committer = new Dwt.VRz(engine, currentGraph);
            }

            committer.Y();
        }

        /// <summary>
        /// Returns 0 without work when engine.r() is false or no graph is set; otherwise returns
        /// what the cached VpX's P reports for maxMovement and factor.
        /// </summary>
        public virtual double M(double maxMovement, double factor)
        {
            if (!engine.r())
                return 0d;
            if (currentGraph == null)
                return 0d;
            if (smoothCommitter == null)
            {
                smoothCommitter = new Dwt.VpX(engine, currentGraph);
            }

            return smoothCommitter.P(maxMovement, factor);
        }

        public virtual void U()
        {
            engine.U();
        }

        public virtual long EngineClock
        {
            get
            {
                return engine.k();
            }
        }

        public virtual void w(System.EventHandler handler, System.EventArgs args)
        {
            // Hands the handler and its arguments to engine.h().uJ inside an EventCommand instead
            // of calling the handler here.
            engine.h().uJ(new EventCommand(handler, args));
        }

        public virtual void qq()
        {
            engine.qX();
        }

        public virtual bool s
        {
            get
            {
                return engine.i();
            }
        }

        public virtual bool m
        {
            get
            {
                return engine.f();
            }
        }

        public virtual bool t
        {
            get
            {
                return engine.r();
            }
        }

        public virtual double EngineParameter
        {
            get
            {
                return engine.m();
            }

            set
            {
                engine.a(value);
            }
        }

        public virtual double L
        {
            set
            {
                engine.c(value);
            }
        }

        public virtual double EngineWeight
        {
            set
            {
                ((DML)engine).b(value);
            }
        }

        public virtual void E(Dz edge, double value)
        {
            engine.h().vC(edge, value);
        }

        public virtual void i(wG node, double value)
        {
            engine.h().vm(node, value);
        }

        public virtual void d(wG node, double x, double y)
        {
            engine.h().Jk(node, x, y);
        }

        public virtual void X(wG node, double value)
        {
            engine.h().vx(node, value);
        }

        public virtual void A(wG node, double value)
        {
            engine.h().vL(node, value);
        }

        public virtual double DU(wG node)
        {
            // The object cast picks the overload that returns a DMV cell, unlike DV below; nodes
            // without a cell read as 0.
            DMV cell = engine.a((object)node);
            if (cell == null)
                return 0d;
            return cell.h6();
        }

        public virtual void U(wG node, double value)
        {
            engine.h().vH(node, value);
        }

        public virtual void c(wG node, double value)
        {
            engine.h().vI(node, value);
        }

        public virtual DV DV(wG node)
        {
            return engine.a(node);
        }

        public virtual double DG(wG node)
        {
            // Reads V straight from engine.a(node) with no null check; DL does the same with b.
            return engine.a(node).V;
        }

        public virtual double DL(wG node)
        {
            return engine.a(node).b;
        }

        public virtual long TimeLimit
        {
            get
            {
                return timer.d();
            }

            set
            {
                timer.a(value);
            }
        }

        public virtual double o
        {
            get
            {
                return timer.a();
            }

            set
            {
                timer.b(value);
            }
        }

        public virtual void qe()
        {
            this.DF(false);
        }

        /// <summary>
        /// Without wait, the command is only passed to engine.h().uJ. With wait, the caller takes
        /// the command's lock and passes the command on. It then keeps calling engine.U() and wy.M
        /// with 100 until sB sets Finished or t turns false.
        /// </summary>
        public virtual void DF(bool wait)
        {
            if (!t)
                return;
            if (currentGraph == null)
                return;
            if (!(currentGraph is ON))
            {
                throw new System.InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
            }

            CommitCommand command = new CommitCommand(this);
            if (wait)
            {
                CommitCommand monitor;
                // tF.H and DjM.n bracket the waiting loop on the same command object that sB locks
                // before setting Finished.
                tF.H(monitor = command, 'ʕ', 767);

                try
                {
                    engine.h().uJ(command);

                    do
                    {
                        engine.U();
                        wy.M(command, 100, 728, 647);
                    }
                    while (!command.Finished && t);
                }
                finally
                {
                    DjM.n(monitor, 336, 356);
                }
            }
            else
            {
                engine.h().uJ(command);
            }
        }

        public virtual DwO C
        {
            get
            {
                return hook;
            }

            set
            {
                hook = value;
            }
        }

        public virtual void qH()
        {
            engine.qo();
        }

        private sealed class EventCommand : DDG
        {
            private readonly System.EventHandler handler;
            private readonly System.EventArgs args;

            public EventCommand(System.EventHandler handler, System.EventArgs args)
            {
                this.handler = handler;
                this.args = args;
            }

            public void sB()
            {
                // The handler is passed with a null sender.
                Djx.T<System.EventHandler, object, System.EventArgs>(handler, null, args, 'Ȯ', 'ɍ');
            }
        }

        private sealed class CommitCommand : DDG
        {
            /// <summary>
            /// volatile so the waiting loop in DF sees the value written by whichever thread runs
            /// sB.
            /// </summary>
            internal volatile bool Finished;
            private readonly DwP owner;

            public CommitCommand(DwP owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Calls E on the ON held in currentGraph when the command runs, not when it was
            /// queued. The finally block sets Finished and pulses waiters even if E throws, so
            /// DF(true) stops waiting after a failed commit.
            /// </summary>
            public void sB()
            {
                try
                {
                    ((ON)owner.currentGraph).E();
                }
                finally
                {
                    CommitCommand monitor;
                    // Monitor.PulseAll requires the caller to hold this lock, which is taken here
                    // before Monitor.Exit releases it.
                    tF.H(monitor = this, '˕', 703);

                    try
                    {
                        Finished = true;
                        System.Threading.Monitor.PulseAll(this);
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(monitor);
                    }
                }
            }
        }

        /// <summary>
        /// Carries the owner and graph to the thread that P(wa) starts; Run blocks that thread
        /// until JC returns.
        /// </summary>
        private sealed class ThreadStarter
        {
            public DwP Owner;
            public wa Graph;

            public void Run()
            {
                Owner.JC(Graph);
            }
        }

        public interface VRR
        {
            void ux(long p0);

            void sy();
        }
    }
}
