/*
 * Wraps an Lgv layout core, configured with an LgQ settings object and an LnT, and binds one graph
 * to it at a time. rm binds the graph through U, runs the core and unbinds through o even on
 * failure. i does the same on a new thread, and Y swaps the bound graph for a new one and returns
 * the core's TjF. While a graph is bound, l and d advance step-wise runs, and Ld queues the
 * copying of results back into a WA graph. Most other members forward values to the core, its h()
 * object or the settings. The strategy receives xx and GE on bind and Gt on unbind.
 */
using System;
using System.Threading;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout;

namespace p
{
    public class Lyr : yr
    {
        public Lyr()
        {
            // X() runs last, after the settings and LnT are attached. Because X is virtual, a
            // subclass override runs before that subclass's own constructor body.
            this.strategy = LyS.u;
            this.core = new Lgv(false);
            this.settings = new LgQ();
            ((LLh)this.core).a((LLc)this.settings);
            ((LLh)this.core).a((LnL)new LnT());
            this.X();
        }

        public virtual void X()
        {
            this.core.EI();
        }

        public virtual bool m
        {
            get
            {
                return this.listenToGraph;
            }
            set
            {
                this.listenToGraph = value;
            }
        }

        public virtual bool rG(aq graph)
        {
            return this.core.rG(graph);
        }

        public virtual void rm(aq graph)
        {
            // The finally block makes sure o detaches the listener and clears currentGraph even
            // when core.rm throws.
            this.U(graph);
            try
            {
                this.core.rm(graph);
            }
            finally
            {
                this.o(graph);
            }
        }

        private void U(aq graph)
        {
            // A listener left by an earlier U is removed first, so o only removes one added in this call.
            if (this.graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph)(object)((WA)this.currentGraph).x).RA(this.graphListener);
            }
            // Both steppers are reset, so l and d build new ones for this graph.
            this.currentGraph = graph;
            this.graphListener = null;
            this.stepper = null;
            this.timedStepper = null;
            // Only a WA exposes an underlying graph through x, so only a WA can get a listener and
            // an LgA on the core; any other graph gets LgB.
            if (graph is WA)
            {
                WA copy = (WA)graph;
                yh original = copy.x;
                if (this.listenToGraph && original is zaldaNia.jalsaTro.Algorithms.Graph)
                {
                    this.graphListener = new LyA(this.core, copy);
                    ((zaldaNia.jalsaTro.Algorithms.Graph)(object)original).RF(this.graphListener);
                }
                this.core.a(new LgA(this.core));
            }
            else
            {
                this.core.a(new LgB());
            }
            this.strategy.xx(this.core);
            this.strategy.GE(this.core, graph);
        }

        /// <summary>
        /// Removes the listener from the graph passed in, then clears currentGraph so that l, d and
        /// Ld do nothing until the next bind.
        /// </summary>
        private void o(aq graph)
        {
            this.strategy.Gt(this.core, graph);
            if (this.graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph)(object)((WA)graph).x).RA(this.graphListener);
                this.graphListener = null;
            }
            this.currentGraph = null;
        }

        /// <summary>
        /// Calls core.b(true) first, then runs rm on a new thread and returns that thread without
        /// waiting for it.
        /// </summary>
        public virtual Thread i(aq value)
        {
            RunTask task = new RunTask();
            task.graph = value;
            task.owner = this;
            this.core.b(true);
            Thread thread = new Thread(new ThreadStart(task.Run));
            LAi.E<Thread>(thread, true, 412, 421);
            thread.Start();
            return thread;
        }

        private class RunTask
        {
            public RunTask()
            {
            }

            public void Run()
            {
                this.owner.rm(graph);
            }
            public Lyr owner;
            public aq graph;
        }

        /// <summary>
        /// Unbinds the current graph first, which removes its listener, then binds the new graph
        /// and returns core.a(graph).
        /// </summary>
        public virtual Lyr.TjF Y(aq graph)
        {
            this.o(this.currentGraph);
            this.U(graph);
            return this.core.a(graph);
        }

        /// <summary>
        /// Does nothing unless the core reports r() and a graph is bound. The stepper is built
        /// the first time after each bind, on the graph bound at that moment.
        /// </summary>
        public virtual void l()
        {
            if (this.core.r())
            {
                if (this.currentGraph != null)
                {
                    if (this.stepper == null)
                    {
                        this.stepper = new Lyj.TjH(this.core, this.currentGraph);
                    }
                    this.stepper.e();
                }
            }
        }

        /// <summary>
        /// Follows the same rules as l but uses its own stepper. Returns Gy's result, or 0 when r()
        /// is false or no graph is bound.
        /// </summary>
        public virtual double d(double maxDuration, double initTime)
        {
            if (this.core.r())
            {
                if (this.currentGraph != null)
                {
                    if (this.timedStepper == null)
                    {
                        this.timedStepper = new Lyj.TjD(this.core, this.currentGraph);
                    }
                    double gy = this.timedStepper.Gy(maxDuration, initTime);
                    return gy;
                }
            }
            return 0.0;
        }

        public virtual void J()
        {
            this.core.qn();
        }

        public virtual long R
        {
            get
            {
                long result = this.core.k();
                return result;
            }
        }

        /// <summary>
        /// Queues the handler on the core's h() object; when it runs, it receives a null sender and
        /// the given args.
        /// </summary>
        public virtual void X(System.EventHandler value, System.EventArgs e)
        {
            this.core.h().xn(new EventCall(value, e));
        }

        public virtual void N()
        {
            this.core.qt();
        }

        public virtual bool c
        {
            get
            {
                return this.core.i();
            }
        }

        public virtual bool s
        {
            get
            {
                return this.core.f();
            }
        }

        public virtual bool v
        {
            get
            {
                return this.core.r();
            }
        }

        public virtual double u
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

        public virtual double E
        {
            set
            {
                this.core.c(value);
            }
        }

        public virtual double j
        {
            set
            {
                ((LLh)this.core).b(value);
            }
        }

        public virtual void A(LZ edge, double value)
        {
            this.core.h().Gm(edge, value);
        }

        public virtual void N(nD node, double value)
        {
            this.core.h().GL(node, value);
        }

        public virtual void e(nD node, double value1, double value2)
        {
            this.core.h().rE(node, value1, value2);
        }

        public virtual void i(nD node, double value)
        {
            this.core.h().Gx(node, value);
        }

        public virtual void V(nD node, double value)
        {
            this.core.h().GD(node, value);
        }

        /// <summary>
        /// Returns 0 when the core has no layout node for this node.
        /// </summary>
        public virtual double LW(nD node)
        {
            LLB layoutNode = this.core.a((object)node);
            if (layoutNode == null)
            {
                return 0.0;
            }
            return layoutNode.h6();
        }

        public virtual void C(nD node, double value)
        {
            this.core.h().Gw(node, value);
        }

        public virtual void o(nD node, double value)
        {
            this.core.h().Gf(node, value);
        }

        public virtual Ly Lk(nD node)
        {
            return this.core.a(node);
        }

        public virtual double LM(nD node)
        {
            return this.core.a(node).u;
        }

        public virtual double LT(nD node)
        {
            return this.core.a(node).E;
        }

        public virtual long b
        {
            get
            {
                return this.settings.d();
            }
            set
            {
                this.settings.a(value);
            }
        }

        public virtual double Q
        {
            get
            {
                return this.settings.a();
            }
            set
            {
                this.settings.b(value);
            }
        }

        private sealed class EventCall : LnE
        {
            public EventCall(System.EventHandler handler, System.EventArgs args)
            {
                this.handler = handler;
                this.args = args;
            }

            public void mr()
            {
                this.handler(null, this.args);
            }
            private readonly System.EventHandler handler;
            private readonly System.EventArgs args;
        }

        public virtual void tv()
        {
            this.Ld(false);
        }

        /// <summary>
        /// Does nothing unless v is true and a graph is bound; a bound graph that is not a WA
        /// throws InvalidOperationException. With wait false, the apply task is only queued. With
        /// wait true, the caller calls core.qn() and waits up to 100 ms at a time until the task
        /// reports done or v becomes false.
        /// </summary>
        public virtual void Ld(bool wait)
        {
            if (this.v)
            {
                if (this.currentGraph != null)
                {
                    if (this.currentGraph is WA)
                    {
                        ApplyTask task = new ApplyTask(this);
                        if (wait)
                        {
                            // Queuing while holding the task's lock means the task's PulseAll can
                            // only run once this thread is inside Monitor.Wait, so the wake-up
                            // cannot be missed. The 100 ms timeout re-runs qn even without a
                            // pulse.
                            lock (task)
                            {
                                this.core.h().xn(task);
                                do
                                {
                                    this.core.qn();
                                    Monitor.Wait(task, 100);
                                }
                                while (!task.done && this.v);
                            }
                        }
                        else
                        {
                            this.core.h().xn(task);
                        }
                        return;
                    }
                    throw new InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
                }
            }
        }

        private sealed class ApplyTask : LnE
        {
            public ApplyTask(Lyr owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// done is set and PulseAll called in finally, so a waiting Ld wakes even when p()
            /// throws.
            /// </summary>
            public void mr()
            {
                try
                {
                    ((WA)this.owner.currentGraph).p();
                }
                finally
                {
                    lock (this)
                    {
                        this.done = true;
                        Monitor.PulseAll(this);
                    }
                }
            }
            /// <summary>
            /// Written under the task's lock on the thread that runs the task, and read by Ld's
            /// loop condition.
            /// </summary>
            internal volatile bool done;
            private readonly Lyr owner;
        }

        public virtual LyS W
        {
            get
            {
                LyS result = this.strategy;
                return result;
            }
            set
            {
                this.strategy = value;
            }
        }

        public virtual void tp()
        {
            this.core.qr();
        }

        internal static float G(float value1, float value2, char code1, char code2)
        {
            float result = 0f;
            int square = 0;
            byte[] first = LkA.OQ;
            byte[] second = LTZ.TFL.Os;
            char[] chars = Uy.Y;
            byte[] third = Lkc.Oh;
            int counter = 0;
            int state = 11;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        result = value1;
                        state = chars[91] - 21286;
                        break;
                    case 1:
                    case 9:
                        state = 11;
                        break;
                    case 2:
                        state = square % 2 != 0 ? 11 : 3;
                        break;
                    case 3:
                    case 8:
                        return result;
                    case 4:
                    case 6:
                        counter = 0;
                        state = 11;
                        break;
                    case 5:
                        result = Math.Max(value1, value2);
                        state = third[79] - 154;
                        break;
                    case 7:
                        counter++;
                        square = code1 * code1;
                        square = code1 + square;
                        state = first[120] - 100;
                        break;
                    case 11:
                        state = ((code1 ^ code2) - 20 ^ counter) == 0 ? second[145] - 241 : 0;
                        break;
                    default:
                        state = first[65];
                        break;
                }
            }
        }

        public interface TjF
        {
            void xf(long value);
            void mc();
        }

        private readonly Lgv core;
        private LgQ settings;
        /// <summary>
        /// Read during binding in U, so a change takes effect at the next bind, not the current
        /// one.
        /// </summary>
        private bool listenToGraph;
        private LyS strategy;
        private aq currentGraph;
        /// <summary>
        /// Non-null only while a listener added by U is attached; o or the next U removes it.
        /// </summary>
        private LyA graphListener;
        /// <summary>
        /// Both steppers are built on first use by l and d and reset to null on every bind.
        /// </summary>
        private Lyj.TjH stepper;
        private Lyj.TjD timedStepper;
    }
}
