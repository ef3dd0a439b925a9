/*
 * Runs a YvE layout algorithm on a graph and lets callers tune it, inspect it and queue changes to
 * it while it runs. mD runs the layout synchronously, and i runs it on a new thread. Each run is
 * bracketed by Prepare and Release. Prepare records the graph in currentGraph, registers a YvU or
 * a Yvl depending on whether the graph is an Rw, can attach a YpU listener to the Rw's source
 * graph, and lets the strategy set up. Release undoes the listener and the strategy work. Most
 * tuning calls go through the algorithm.h() queue, and Yx sends a CommitRequest through the same
 * queue to write the copied graph back, blocking until it runs if asked.
 */
namespace T
{

    using System;
    using System.Threading;

    public class YpA : pq
    {
        private readonly YvE algorithm;

        /// <summary>
        /// The same instance is passed to algorithm.a in the constructor; R and T read and write it
        /// directly.
        /// </summary>
        private YvO limits;

        /// <summary>
        /// Read only in Prepare, so changing g affects the next prepared graph, not the one already
        /// in use.
        /// </summary>
        private bool observeGraph;

        private Ypq strategy;

        /// <summary>
        /// The graph of the current run, set by Prepare and cleared by Release. While it is null, Y
        /// and Yx do nothing and r returns 0.0.
        /// </summary>
        private vt currentGraph;

        /// <summary>
        /// Non-null only while a YpU is attached to the source graph of an Rw. Both Prepare and
        /// Release detach it through s.
        /// </summary>
        private YpU graphListener;

        /// <summary>
        /// Created lazily by Y for currentGraph and set back to null by Prepare, so a helper is
        /// never reused across graphs.
        /// </summary>
        private YpB.bxG commitHelper;

        /// <summary>
        /// Created lazily by r and discarded by Prepare in the same way as commitHelper.
        /// </summary>
        private YpB.bxo evaluator;

        /// <summary>
        /// Registration order is limits, then a fresh Yfv, then k, which calls algorithm.z. The
        /// default strategy is Ypq.w.
        /// </summary>
        public YpA()
            : base()
        {
            this.strategy = Ypq.w;
            this.algorithm = new YvE(false);
            this.limits = new YvO();
            this.algorithm.a(this.limits);
            this.algorithm.a(new Yfv());
            this.k();
        }

        /// <summary>
        /// Virtual and called from the constructor, so an override runs before the body of a
        /// derived class's constructor.
        /// </summary>
        public virtual void k()
        {
            this.algorithm.z();
        }

        public virtual bool g
        {
            get
            {
                return this.observeGraph;
            }

            set
            {
                this.observeGraph = value;
            }
        }

        public virtual bool mT(vt b)
        {
            return this.algorithm.mT(b);
        }

        /// <summary>
        /// Runs the layout on the calling thread. The finally makes Release run even if
        /// algorithm.mD throws, so the listener is detached and currentGraph is cleared either way.
        /// </summary>
        public virtual void mD(vt b)
        {
            this.Prepare(b);
            try
            {
                this.algorithm.mD(b);
            }
            finally
            {
                this.Release(b);
            }
        }

        private void Prepare(vt b)
        {
            // Detaches a listener left over from the previous graph before switching. The cast of
            // currentGraph to Rw holds because a listener is only ever created for an Rw.
            if (this.graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph) ((Rw) this.currentGraph).t).s(this.graphListener);
            }
            this.currentGraph = b;
            this.graphListener = null;
            this.commitHelper = null;
            this.evaluator = null;
            // An Rw gets a YvU bound to the algorithm; any other graph gets a Yvl.
            if (b is Rw)
            {
                Rw copied = (Rw) b;
                xY source = copied.t;
                // The listener is only attached when observation is turned on and the copied
                // graph's source is a zaldaNia.jalsaTro.Algorithms.Graph. Release removes it from
                // the same source.
                if (this.observeGraph && source is zaldaNia.jalsaTro.Algorithms.Graph)
                {
                    this.graphListener = new YpU(this.algorithm, copied);
                    ((zaldaNia.jalsaTro.Algorithms.Graph) source).n(this.graphListener);
                }

                this.algorithm.a(new YvU(this.algorithm));
            }
            else
            {
                this.algorithm.a(new Yvl());
            }

            // The strategy hooks run after the graph-specific object is registered: first Nb with
            // the algorithm alone, then Jf with the graph. Release calls the matching Jo.
            this.strategy.Nb(this.algorithm);
            this.strategy.Jf(this.algorithm, b);
        }

        private void Release(vt b)
        {
            // Jo runs before the listener is removed. b must be the graph passed to Prepare,
            // because the listener is detached from that graph's source.
            this.strategy.Jo(this.algorithm, b);
            if (this.graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph) ((Rw) b).t).s(this.graphListener);
                this.graphListener = null;
            }

            this.currentGraph = null;
        }

        /// <summary>
        /// Returns as soon as the thread starts; the new thread calls mD(b) through LayoutRunner.
        /// algorithm.b(true) is called on the caller's thread before the thread exists.
        /// </summary>
        public virtual Thread i(vt b)
        {
            LayoutRunner runner = new LayoutRunner();
            runner.graph = b;
            runner.owner = this;
            this.algorithm.b(true);
            Thread thread = new Thread(runner.Run);
            DO.M(thread, true, 726, 734);
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Switches the prepared graph without running the layout. It releases the previous graph
        /// (currentGraph may be null), prepares b and returns the boD from algorithm.a(b). b stays
        /// prepared until a later Release.
        /// </summary>
        public virtual boD B(vt b)
        {
            this.Release(this.currentGraph);
            this.Prepare(b);
            return this.algorithm.a(b);
        }

        public virtual void Y()
        {
            // Does nothing unless the algorithm is running and a graph is prepared.
            if (this.algorithm.r() && this.currentGraph != null)
            {
                if (this.commitHelper == null)
                {
                    this.commitHelper = new YpB.bxG(this.algorithm, this.currentGraph);
                }

                this.commitHelper.k();
            }
        }

        public virtual double r(double b, double c)
        {
            // Returns 0.0 when the algorithm is not running or no graph is prepared; otherwise it
            // returns the cached evaluator's X(b, c).
            if (this.algorithm.r() && this.currentGraph != null)
            {
                if (this.evaluator == null)
                {
                    this.evaluator = new YpB.bxo(this.algorithm, this.currentGraph);
                }

                return this.evaluator.X(b, c);
            }

            return 0.0;
        }

        public virtual void P()
        {
            this.algorithm.P();
        }

        public virtual long H
        {
            get
            {
                return this.algorithm.k();
            }
        }

        /// <summary>
        /// The handler is not called here. EventDispatch is queued with Uf and calls it with a null
        /// sender when the queue runs JC.
        /// </summary>
        public virtual void k(EventHandler b, EventArgs c)
        {
            this.algorithm.h().Uf(new EventDispatch(b, c));
        }

        public virtual void i()
        {
            this.algorithm.Jt();
        }

        public virtual bool A
        {
            get
            {
                return this.algorithm.i();
            }
        }

        public virtual bool n
        {
            get
            {
                return this.algorithm.f();
            }
        }

        public virtual bool Running
        {
            get
            {
                return this.algorithm.r();
            }
        }

        public virtual double a
        {
            get
            {
                return this.algorithm.m();
            }

            set
            {
                this.algorithm.a(value);
            }

        }

        public virtual double Tuning
        {
            set
            {
                this.algorithm.c(value);
            }
        }

        public virtual double J
        {
            set
            {
                this.algorithm.b(value);
            }
        }

        /// <summary>
        /// This setter and the similar ones below queue the change through algorithm.h() instead of
        /// applying it immediately.
        /// </summary>
        public virtual void Y(YZ b, double c)
        {
            this.algorithm.h().Jg(b, c);
        }

        public virtual void P(fU b, double c)
        {
            this.algorithm.h().JK(b, c);
        }

        public virtual void k(fU b, double c, double e)
        {
            this.algorithm.h().xf(b, c, e);
        }

        public virtual void B(fU b, double c)
        {
            this.algorithm.h().JN(b, c);
        }

        public virtual void h(fU b, double c)
        {
            this.algorithm.h().JH(b, c);
        }

        public virtual double l(fU b)
        {
            // Returns 0 when the algorithm has no YYl for b.
            YYl item = this.algorithm.a((object) b);
            return (item == null) ? 0 : item.h6();
        }

        public virtual void V(fU b, double c)
        {
            this.algorithm.h().JW(b, c);
        }

        public virtual void u(fU b, double c)
        {
            this.algorithm.h().Jv(b, c);
        }

        public virtual Yp Yk(fU b)
        {
            return this.algorithm.a(b);
        }

        public virtual double YY(fU b)
        {
            return this.algorithm.a(b).h;
        }

        public virtual double Yf(fU b)
        {
            return this.algorithm.a(b).A;
        }

        public virtual long R
        {
            get
            {
                return this.limits.d();
            }

            set
            {
                this.limits.a(value);
            }

        }

        public virtual double T
        {
            get
            {
                return this.limits.a();
            }

            set
            {
                this.limits.b(value);
            }

        }

        public virtual void s()
        {
            this.Yx(false);
        }

        /// <summary>
        /// Does nothing unless the algorithm is running and a graph is prepared. With b false, the
        /// request is only queued. With b true, the caller holds the request's monitor, queues it,
        /// then loops calling algorithm.P() and YO.T on the request until JC sets Done. The Running
        /// check ends the wait if the algorithm stops before the request runs.
        /// </summary>
        public virtual void Yx(bool b)
        {
            if (this.Running && this.currentGraph != null)
            {
                // CommitRequest.JC casts currentGraph to Rw, so any other kind of graph is
                // rejected before anything is queued.
                if (!(this.currentGraph is Rw))
                {
                    throw new InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
                }

                CommitRequest request = new CommitRequest(this);
                if (!b)
                {
                    this.algorithm.h().Uf(request);
                    return;
                }

                YYB.bsf.Y<object>(request, 160, '\u00EE');
                try
                {
                    this.algorithm.h().Uf(request);
                    do
                    {
                        this.algorithm.P();
                        YO.T<object>(request, 100, 889, 871);
                    }
                    while (!request.Done && this.Running);
                }
                finally
                {
                    // Releases the request's monitor that was held during the wait.
                    Monitor.Exit(request);
                }
            }
        }

        public virtual Ypq Strategy
        {
            get
            {
                return this.strategy;
            }

            set
            {
                this.strategy = value;
            }

        }

        public virtual void d()
        {
            this.algorithm.JY();
        }

        private sealed class EventDispatch : YfZ
        {

            private readonly EventHandler eventHandler;

            private readonly EventArgs eventArgs;

            public EventDispatch(EventHandler eventHandler, EventArgs eventArgs)
            {
                this.eventHandler = eventHandler;
                this.eventArgs = eventArgs;
            }

            public void JC()
            {
                this.eventHandler(null, this.eventArgs);
            }

        }

        private sealed class CommitRequest : YfZ
        {

            /// <summary>
            /// Volatile so the loop in Yx sees the write that JC makes on whichever thread runs the
            /// queue.
            /// </summary>
            internal volatile bool Done;

            private readonly YpA owner;

            public CommitRequest(YpA owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Commits the copied graph, then sets Done under this object's monitor and calls xO.k,
            /// even if B throws. A blocking Yx therefore stops waiting instead of looping until the
            /// algorithm stops.
            /// </summary>
            public void JC()
            {
                try
                {
                    ((Rw) this.owner.currentGraph).B();
                }
                finally
                {
                    YYB.bsf.Y<object>(this, 954, '\u03F4');
                    try
                    {
                        this.Done = true;
                        xO.k<object>(this, '\u0166', '\u012F');
                    }
                    finally
                    {
                        Monitor.Exit(this);
                    }
                }
            }

        }

        /// <summary>
        /// Carries the owner and the graph into the thread started by i.
        /// </summary>
        private sealed class LayoutRunner
        {

            public YpA owner;

            public vt graph;

            public void Run()
            {
                this.owner.mD(this.graph);
            }

        }

        /// <summary>
        /// Handle that B returns for the newly prepared graph.
        /// </summary>
        public interface boD
        {

            void Nm(long f);

            void Jf();

        }

    }

}
