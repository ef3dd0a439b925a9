/*
 * Wraps one eBh engine, an eBF timing object and a replaceable eCe lifecycle behind virtual
 * members. rc attaches a graph, runs the engine and detaches in a finally; U does the same on a
 * new thread, and K swaps the attached graph and returns an eUL. Attach and Detach keep graph,
 * changeListener, updater and stepper in step, and t and B create updater and stepper lazily.
 * Deferred work such as HandlerInvocation and CommitTask goes to engine.h().bM.
 */
using System;
using System.Runtime.CompilerServices;

namespace K
{
    using System;

    public class eCI : hW
    {
        private readonly eBh engine;
        private eBF timing;
        /// <summary>
        /// Read only in Attach, so changing k affects the next attached graph, not the current one.
        /// </summary>
        private bool trackGraphChanges;
        /// <summary>
        /// Starts as eCe.G. Attach and Detach call whichever instance is current at that moment, so
        /// replacing it through H between the two makes Detach call a different object than Attach
        /// did.
        /// </summary>
        private eCe lifecycle;
        private CQ graph;
        /// <summary>
        /// Non-null only between Attach and Detach, and only for nC graphs whose b is of the Graph
        /// type, attached while k was true.
        /// </summary>
        private eCB changeListener;
        /// <summary>
        /// updater and stepper are created lazily by t and B and cleared by Detach, so each
        /// attached graph gets its own.
        /// </summary>
        private eCC.eaC updater;
        private eCC.eah stepper;
        
        /// <summary>
        /// The timing object and a plain eIv are handed to the engine before F runs. Because F is
        /// virtual, an override runs here before the derived class's own constructor body.
        /// </summary>
        public eCI()
        {
            lifecycle = eCe.G;
            engine = new eBh(false);
            timing = new eBF();
            ((eID) this.engine).a((eIL) this.timing);
            ((eID) this.engine).a((eIn) new eIv());
            F();
        }
        
        public virtual void F()
        {
            this.engine.Pl();
        }

        public virtual bool k
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            get
            {
                return this.trackGraphChanges;
            }
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            set
            {
                this.trackGraphChanges = value;
            }
        }
        
        public virtual bool rX(CQ graph)
        {
            return this.engine.rX(graph);
        }
        
        /// <summary>
        /// Detach is given the field rather than the parameter, so it detaches whatever graph is
        /// attached when the engine returns. It also runs when engine.rc throws.
        /// </summary>
        public virtual void rc(CQ graph)
        {
            this.Attach(graph);
            try
            {
                this.engine.rc(graph);
            }
            finally
            {
                this.Detach(this.graph);
            }
        }
        
        private void Attach(CQ graph)
        {
            this.graph = graph;
            this.changeListener = null;
            // An nC graph gets an eBB bound to the engine. With k set and a b of the Graph type,
            // it also gets a change listener registered through UY. Any other graph gets an eBR.
            if (graph is nC)
            {
                nC copy = (nC) graph;
                Fg original = copy.b;
                if ((this.trackGraphChanges && original is zaldaNia.jalsaTro.Algorithms.Graph))
                {
                    this.changeListener = new eCB(this.engine, copy);
                    ((zaldaNia.jalsaTro.Algorithms.Graph) original).UY(this.changeListener);
                }
                this.engine.a((eeR) (new eBB(this.engine)));
            }
            else
            {
                this.engine.a((eeR) (new eBR()));
            }
            // Both lifecycle calls come after engine.a, with bP before MW.
            this.lifecycle.bP(this.engine);
            this.lifecycle.MW(this.engine, graph);
        }
        
        private void Detach(CQ graph)
        {
            // Mu runs while the listener is still registered. When K first calls Detach with a
            // null graph, Mu is still called, but the cast below is skipped because changeListener
            // is null.
            this.lifecycle.Mu(this.engine, graph);
            if (this.changeListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph) ((nC) graph).b).UK(this.changeListener);
                this.changeListener = null;
            }
            this.updater = null;
            this.stepper = null;
            this.graph = null;
        }
        
        /// <summary>
        /// Returns the started thread without waiting. engine.b(true) runs on the calling thread
        /// before the start, and the new thread runs rc, so attaching and detaching happen on that
        /// thread.
        /// </summary>
        public virtual System.Threading.Thread U(CQ graph)
        {
            eCI.LayoutRun run = new eCI.LayoutRun();
            run.Graph = graph;
            run.Owner = this;
            this.engine.b(true);
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(run.Run));
            pD.I<System.Threading.Thread>(thread, true, '_', 63);
            thread.Start();
            return thread;
        }
        
        /// <summary>
        /// Detaches the current graph before attaching the new one, so the old listener, updater
        /// and stepper are dropped first.
        /// </summary>
        public virtual eCI.eUL K(CQ graph)
        {
            this.Detach(this.graph);
            this.Attach(graph);
            return this.engine.a(graph);
        }
        
        /// <summary>
        /// Does nothing unless engine.r(), also exposed as Y, is true and a graph is attached. The
        /// eCC.eaC built here is reused until Detach.
        /// </summary>
        public virtual void t()
        {
            if (this.engine.r())
            {
                if (this.graph != null)
                {
                    if (this.updater == null)
                    {
                        this.updater = new eCC.eaC(this.engine, this.graph);
                    }
                    this.updater.H();
                }
            }
        }
        
        /// <summary>
        /// Returns 0 when engine.r() is false or no graph is attached. Otherwise it returns C(a, c)
        /// of a stepper that is cached the same way as updater in t.
        /// </summary>
        public virtual double B(double a, double c)
        {
            if (this.engine.r())
            {
                if (this.graph != null)
                {
                    if (this.stepper == null)
                    {
                        this.stepper = new eCC.eah(this.engine, this.graph);
                    }
                    return this.stepper.C(a, c);
                }
            }
            return 0;
        }
        
        public virtual void p()
        {
            this.engine.K();
        }

        public virtual long b
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            get
            {
                return this.engine.k();
            }
        }
        
        /// <summary>
        /// Queues the call on engine.h() instead of running it now.
        /// </summary>
        public virtual void C(System.EventHandler handler, System.EventArgs args)
        {
            this.engine.h().bM(new eCI.HandlerInvocation(handler, args));
        }
        
        public virtual void D()
        {
            this.engine.U();
        }

        public virtual bool w
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            get
            {
                return this.engine.i();
            }
        }

        public virtual bool X
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            get
            {
                return this.engine.f();
            }
        }

        public virtual bool Y
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            get
            {
                return this.engine.r();
            }
        }

        public virtual double N
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            get
            {
                return this.engine.m();
            }
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            set
            {
                this.engine.a(value);
            }
        }

        public virtual double W
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            set
            {
                this.engine.c(value);
            }
        }

        public virtual double g
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            set
            {
                ((eID) this.engine).b(value);
            }
        }
        
        /// <summary>
        /// These setters forward to engine.h(), the same object that receives queued items through
        /// bM.
        /// </summary>
        public virtual void F(BM edge, double value)
        {
            this.engine.h().MM(edge, value);
        }
        
        public virtual void U(BW node, double value)
        {
            this.engine.h().Mc(node, value);
        }
        
        public virtual void D(BW node, double first, double second)
        {
            this.engine.h().ru(node, first, second);
        }
        
        public virtual void p(BW node, double value)
        {
            this.engine.h().Mg(node, value);
        }
        
        public virtual void R(BW node, double value)
        {
            this.engine.h().MX(node, value);
        }
        
        /// <summary>
        /// Casting to object selects the engine overload that returns an eIR, which can be null; 0
        /// is returned for a node with no data. sT, sv and sM call the BW overload instead.
        /// </summary>
        public virtual double se(BW node)
        {
            eIR data = this.engine.a((object) node);
            if (data == null)
            {
                return 0;
            }
            return data.h6();
        }
        
        public virtual void D(BW node, double value)
        {
            this.engine.h().MT(node, value);
        }
        
        public virtual void n(BW node, double value)
        {
            this.engine.h().ML(node, value);
        }
        
        public virtual eQ sT(BW node)
        {
            return this.engine.a(node);
        }
        
        public virtual double sv(BW node)
        {
            return this.engine.a(node).a_;
        }
        
        public virtual double sM(BW node)
        {
            return this.engine.a(node).e;
        }

        /// <summary>
        /// v and s read and write the eBF that the constructor handed to the engine.
        /// </summary>
        public virtual long v
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            get
            {
                return this.timing.d();
            }
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            set
            {
                this.timing.a(value);
            }
        }

        public virtual double s
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            get
            {
                return this.timing.a();
            }
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            set
            {
                this.timing.b(value);
            }
        }
        
        public virtual void eC()
        {
            this.sX(false);
        }
        
        /// <summary>
        /// Acts only when Y is true and a graph is attached, and throws InvalidOperationException
        /// for a graph that is not nC. Without wait, the task is only queued. With wait, ehg.etC.W
        /// is called on the task before it is queued. The loop then alternates engine.K() with
        /// OO.kO.I on the task until Done is set or Y turns false, and eQO.S runs on it in the
        /// finally.
        /// </summary>
        public virtual void sX(bool wait)
        {
            if (this.Y)
            {
                if (this.graph != null)
                {
                    if ((this.graph is nC))
                    {
                        eCI.CommitTask task = new eCI.CommitTask(this);
                        if (wait)
                        {
                            eCI.CommitTask gate;
                            ehg.etC.W<object>(gate = task, 272, 315);
                            try
                            {
                                this.engine.h().bM(task);
                                do
                                {
                                    this.engine.K();
                                    OO.kO.I<object>(task, 100, '˪', 703);
                                }
                                while (!task.Done && this.Y);
                            }
                            finally
                            {
                                eQO.S<object>(gate, 105, 44);
                            }
                        }
                        else
                        {
                            this.engine.h().bM(task);
                        }
                    }
                    else
                    {
                        throw new System.InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
                    }
                }
            }
        }
        
        public virtual eCe H
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            get
            {
                return this.lifecycle;
            }
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            set
            {
                this.lifecycle = value;
            }
        }
        
        public virtual void eF()
        {
            this.engine.Xg();
        }
        
        private sealed class HandlerInvocation : eeW
        {
            private readonly System.EventHandler handler;
            private readonly System.EventArgs args;
            public HandlerInvocation(System.EventHandler handler, System.EventArgs args)
            {
                this.handler = handler;
                this.args = args;
            }

            /// <summary>
            /// When the engine runs the queued item, passes the stored handler, null and the stored
            /// args to eeh.r.
            /// </summary>
            public void XY()
            {
                eeh.r<System.EventHandler, System.EventArgs, object>(this.handler, null, this.args, 903, 932);
            }
        }
        
        private sealed class CommitTask : eeW
        {
            private readonly eCI owner;
            /// <summary>
            /// Volatile so the wait loop in sX sees the write made by the thread that runs XY.
            /// </summary>
            internal volatile bool Done;
            public CommitTask(eCI owner)
            {
                this.owner = owner;
            }
            
            /// <summary>
            /// Reads owner.graph when it runs, not when it was queued. Done is set in the finally,
            /// so the wait loop in sX also ends when n() throws. Monitor.Exit on this task runs
            /// only after Done is set and CC.R has been called.
            /// </summary>
            public void XY()
            {
                eCI.CommitTask gate;
                try
                {
                    ((nC) this.owner.graph).n();
                }
                finally
                {
                    ehg.etC.W<object>(gate = this, 996, 975);
                    try
                    {
                        this.Done = true;
                        CC.R<object>(this, 450, 430);
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit((object) gate);
                    }
                }
            }
        }
        
        /// <summary>
        /// Carries the graph and the owner to the thread that U starts. Run calls rc, so attach,
        /// run and detach all happen on that thread.
        /// </summary>
        private sealed class LayoutRun
        {
            public CQ Graph;
            public eCI Owner;
            public LayoutRun()
            {
            }
            
            public void Run()
            {
                this.Owner.rc(this.Graph);
            }
        }
        
        /// <summary>
        /// The handle K returns from engine.a(graph).
        /// </summary>
        public interface eUL
        {
            void bS(long p0);
            
            void XM();
        }
    }
}
