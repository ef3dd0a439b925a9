/*
 * Drives a layout run over a graph through an AYz core and keeps track of the graph currently
 * attached to it. Attaching a graph installs a handler on the core: an AYL handler for copied
 * graphs, an AjI handler for any other graph. It can also hook a listener onto the source of a
 * copied graph, and it then informs the observer; detaching undoes these steps in reverse order.
 * ML runs on the caller's thread and K runs ML on a new thread; both detach afterwards, while B
 * leaves its graph attached. Event callbacks and graph completion are queued through core.h().vY,
 * and most settings pass straight to the core or to the Ajc stage.
 */
namespace E
{
    public class AjB : Fk
    {
        /// <summary>
        /// Owns the layout state that nearly every member forwards to, so it is created in the
        /// constructor before U resets it.
        /// </summary>
        private readonly AYz core;
        private Ajc stage;
        /// <summary>
        /// When true, attaching a copied graph whose source is an algorithms Graph registers an AjL
        /// listener on that source.
        /// </summary>
        private bool copyOnWrite;
        /// <summary>
        /// Told on every attach (qJ, then gY) and every detach (gu); it starts as AjR.cdk and can
        /// be replaced through S.
        /// </summary>
        private AjR observer;
        private hY graph;
        /// <summary>
        /// Listener registered on the source of the attached copied graph; it is non-null only
        /// while such a graph is attached, which is why Attach and Detach can cast the graph to st
        /// before removing it.
        /// </summary>
        private AjL graphListener;
        /// <summary>
        /// Both helpers are cleared on every attach and rebuilt on first use, so each is bound to
        /// the graph that was attached when it was created.
        /// </summary>
        private Ajx.SVp crossingOptimizer;
        private Ajx.SVi crossingStatistics;

        public AjB()
        {
            this.observer = AjR.cdk;
            this.core = new AYz(false);
            this.stage = new Ajc();
            ((AAu) this.core).a((AAE) this.stage);
            ((AAu) this.core).a((AAv) new AAQ());
            this.U();
        }

        ///  <summary>
        ///  Resets the stored layout settings.
        ///  </summary>
        public virtual void U()
        {
            this.core.Qh();
        }

        public virtual bool j
        {
            get
            {
                return this.copyOnWrite;
            }
            set
            {
                this.copyOnWrite = value;
            }
        }

        public virtual bool MC(hY b)
        {
            return this.core.MC(b);
        }

        public virtual void ML(hY b)
        {
            // Attach runs before the try, so a failing attach triggers no detach; once attached,
            // the finally detaches whatever graph is current even when the core run throws.
            this.Attach(b);
            try
            {
                this.core.ML(b);
            }
            finally
            {
                this.Detach(this.graph);
            }
        }

        private void Attach(hY b)
        {
            // Removes the listener left by the previous attach; graph still refers to the previous
            // graph here because it is replaced only on the next line.
            if (this.graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph) ((st) this.graph).i).z((QG) this.graphListener);
            }
            this.graph = b;
            this.graphListener = null;
            this.crossingOptimizer = null;
            this.crossingStatistics = null;
            // The handler is installed on the core before the observer hears about the new graph.
            if (b is st)
            {
                // copied graph layout
                st copied = ((st) b);
                nn source = copied.i;
                if (this.copyOnWrite && (source is zaldaNia.jalsaTro.Algorithms.Graph))
                {
                    this.graphListener = new AjL(this.core, copied);
                    ((zaldaNia.jalsaTro.Algorithms.Graph) source).l(this.graphListener);
                }
                this.core.a(new AYL(this.core));
            }
            else
            {
                this.core.a(new AjI());
            }
            // Observer order is qJ with the core, then gY with the core and the graph; Detach
            // mirrors this with gu.
            this.observer.qJ(this.core);
            this.observer.gY(this.core, b);
        }

        private void Detach(hY b)
        {
            // The observer is told before the listener is removed; with a null graph it still
            // receives gu with null.
            this.observer.gu(this.core, b);
            if (this.graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph) ((st) b).i).z((QG) this.graphListener);
                this.graphListener = null;
            }
            this.graph = null;
        }

        ///  <summary>
        ///  Runs the layout of the given graph in a new thread.
        ///  </summary>
        ///  <returns>
        ///  the started thread.
        ///  </returns>
        public virtual System.Threading.Thread K(hY b)
        {
            System.Threading.Thread thread;
            AjB.LayoutRun run = new AjB.LayoutRun();
            run.Graph = b;
            run.Owner = this;
            // core.b(true) runs on the calling thread before the worker starts, so the flag is
            // already set when ML begins on the new thread.
            this.core.b(true);
            thread = new System.Threading.Thread(new System.Threading.ThreadStart(run.Execute));
            AnL.G<System.Threading.Thread>(thread, true, 717, 695);
            thread.Start();
            return thread;
        }

        ///  <summary>
        ///  Starts a layout run for the given graph and returns a handle to it.
        ///  </summary>
        public virtual AjB.SBz B(hY b)
        {
            // Unlike ML, this leaves the graph attached after returning; the next Attach replaces
            // it.
            this.Detach(this.graph);
            this.Attach(b);
            return this.core.a(b);
        }

        public virtual void X()
        {
            // Returns without work when the core's r reports that the calling thread may not run
            // the algorithm, or when no graph is attached.
            if (!this.core.r())
            {
                return;
            }
            if (this.graph == null)
            {
                return;
            }
            if (this.crossingOptimizer == null)
            {
                // Created lazily and reused for later calls, bound to the graph current at
                // first use after each attach.
                this.crossingOptimizer = new Ajx.SVp(this.core, this.graph);
            }
            this.crossingOptimizer.G();
        }

        /// <summary>
        /// Returns 0 in the same two cases as X; otherwise delegates to an SVi built lazily for the
        /// attached graph.
        /// </summary>
        public virtual double I(double b, double d)
        {
            if (!this.core.r())
            {
                return 0d;
            }
            if (this.graph == null)
            {
                return 0d;
            }
            if (this.crossingStatistics == null)
            {
                this.crossingStatistics = new Ajx.SVi(this.core, this.graph);
            }
            return this.crossingStatistics.U(b, d);
        }

        public virtual void V()
        {
            this.core.A();
        }

        public virtual long y
        {
            get
            {
                return this.core.k();
            }
        }

        public virtual void Q(System.EventHandler b, System.EventArgs d)
        {
            // The handler is not invoked here; it is queued in the core as an EventInvocation and
            // fires only when that item's gN runs.
            this.core.h().vY(new AjB.EventInvocation(b, d));
        }

        ///  <summary>
        ///  Cancels the current layout run.
        ///  </summary>
        public virtual void Cancel()
        {
            this.core.Q();
        }

        public virtual bool IsRunning
        {
            get
            {
                return this.core.i();
            }
        }

        public virtual bool CoreFlag
        {
            get
            {
                return this.core.f();
            }
        }

        ///  <summary>
        ///  Determines whether this algorithm can be executed by the calling thread.
        ///  </summary>
        public virtual bool q
        {
            get
            {
                return this.core.r();
            }
        }

        public virtual double t
        {
            get
            {
                return this.core.m();
            }
            set
            {
                this.core.a(value);
            }
        }

        public virtual double O
        {
            set
            {
                this.core.c(value);
            }
        }

        public virtual double e
        {
            set
            {
                ((AAu) this.core).b(value);
            }
        }

        public virtual void G(Az b, double d)
        {
            this.core.h().gf(b, d);
        }

        public virtual void K(YG b, double d)
        {
            this.core.h().ga(b, d);
        }

        public virtual void F(YG b, double d, double f)
        {
            this.core.h().bY(b, d, f);
        }

        public virtual void P(YG b, double d)
        {
            this.core.h().gq(b, d);
        }

        public virtual void B(YG b, double d)
        {
            this.core.h().gS(b, d);
        }

        /// <summary>
        /// Gets the weight of the specified node.
        /// </summary>
        /// <returns>the node's weight</returns>
        public virtual double F(YG b)
        {
            // Uses the object overload of core.a; a node without data reports weight 0 instead of
            // throwing.
            AAI data = this.core.a((object) b);
            return data == null ? 0 : data.h6();
        }

        public virtual void c(YG b, double d)
        {
            this.core.h().gk(b, d);
        }

        public virtual void n(YG b, double d)
        {
            this.core.h().gp(b, d);
        }

        public virtual Ah o(YG b)
        {
            return this.core.a(b);
        }

        public virtual double z(YG b)
        {
            // Unlike F, z and sU use the YG overload and read W or O directly, so they rely on the
            // core returning data for the node.
            return this.core.a(b).W;
        }

        public virtual double sU(YG b)
        {
            return this.core.a(b).O;
        }

        public virtual long a
        {
            get
            {
                return this.stage.d();
            }
            set
            {
                this.stage.a(value);
            }
        }

        public virtual double i
        {
            get
            {
                return this.stage.a();
            }
            set
            {
                this.stage.b(value);
            }
        }

        public virtual void m()
        {
            this.sg(false);
        }

        public virtual void sg(bool b)
        {
            // Returns without work when the calling thread may not run the algorithm or when no
            // graph is attached; a graph that is not st throws, because completion casts it to st.
            if (!this.q)
            {
                return;
            }
            if (this.graph == null)
            {
                return;
            }
            if (!(this.graph is st))
            {
                throw new System.InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
            }
            AjB.GraphCompletion completion = new AjB.GraphCompletion(this);
            if (b)
            {
                // In blocking mode the completion's monitor is entered before queuing. The loop
                // then drives core.A and calls AMn.M until gN sets done or q turns false.
                Ajs.N<object>(completion, 40, 'C');
                try
                {
                    this.core.h().vY(completion);
                    do
                    {
                        this.core.A();
                        AMn.M<object>(completion, 100, 'ˆ', 671);
                    }
                    while (!completion.done && this.q);
                }
                finally
                {
                    Aju.SBV.W<object>(completion, 'ˢ', 721);
                }
            }
            else
            {
                // Non-blocking mode only queues the completion, and its done flag is never read.
                this.core.h().vY(completion);
            }
        }

        public virtual AjR S
        {
            get
            {
                return this.observer;
            }
            set
            {
                this.observer = value;
            }
        }

        ///  <summary>
        ///  This methods blocks as long as the layout is performed.
        ///  </summary>
        public virtual void s()
        {
            this.core.I();
        }

        private sealed class EventInvocation : AYM
        {
            private readonly System.EventHandler handler;
            private readonly System.EventArgs args;
            public EventInvocation(System.EventHandler handler, System.EventArgs args)
            {
                this.handler = handler;
                this.args = args;
            }

            /// <summary>
            /// Passes the handler, a null sender and the stored args to AnL.r.
            /// </summary>
            public void gN()
            {
                AnL.r<System.EventHandler, object, System.EventArgs>(this.handler, null, this.args, 312, 365);
            }
        }

        private sealed class GraphCompletion : AYM
        {
            /// <summary>
            /// Volatile, so the loop condition in sg reads the latest value written by gN.
            /// </summary>
            internal volatile bool done;
            private readonly AjB owner;
            public GraphCompletion(AjB owner)
            {
                this.owner = owner;
            }

            public void gN()
            {
                try
                {
                    ((st) this.owner.graph).r();
                }
                finally
                {
                    // Because this sits in a finally, done becomes true even if completing the
                    // graph throws, so the blocking loop in sg still ends; done is written while
                    // this object's monitor is held.
                    Ajs.N<object>(this, 885, '\u031E');
                    try
                    {
                        this.done = true;
                        AAF.SAl.M<object>(this, 987, 910);
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }

        private sealed class LayoutRun
        {
            public AjB Owner;
            public hY Graph;

            /// <summary>
            /// Entry point of the thread started by K; it runs the full attach, layout and detach
            /// cycle of ML.
            /// </summary>
            public void Execute()
            {
                this.Owner.ML(this.Graph);
            }
        }

        ///  <summary>
        ///  Represents a currently running layout.
        ///  </summary>
        public interface SBz
        {
            void qM(long p0);

            void gu();
        }
    }
}
