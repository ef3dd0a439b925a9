/*
 * Drives a GcM engine over one attached WO graph at a time, after the constructor has registered a
 * Gch limits object and a GQf with it. ld attaches a graph, runs the engine synchronously and
 * detaches it in a finally block. o runs ld on a new thread, while E swaps graphs and leaves the
 * new one attached. Attach and Detach share the graph, listener and helper fields, and most other
 * members forward to the engine or queue work through engine.h().
 */
using System;
using System.Threading;
using zaldaNia.jalsaTro.Algorithms;
namespace p
{
	public class GfA : uZ
	{
		public interface jWR
		{
			void Yl(long p0);

			void qK();
		}

		private sealed class jWx : GcW
		{
			private readonly EventHandler handler;

			private readonly EventArgs args;

			public jWx(EventHandler a, EventArgs b)
			{
				this.handler = a;
				this.args = b;
			}

			public void qe()
			{
				this.handler(null, this.args);
			}
		}

		private sealed class jWH : GcW
		{
			/// <summary>
			/// Completion flag polled by the waiting loop in lE; it is volatile so a poll from
			/// another thread sees the write.
			/// </summary>
			internal volatile bool s;

			private readonly GfA owner;

			public jWH(GfA a)
			{
				this.owner = a;
			}

			public void qe()
			{
				try
				{
					((Oc)this.owner.graph).E();
				}
				finally
				{
					// This runs in finally so a waiting lE caller still sees completion when E
					// throws; the Monitor.Exit below requires the task's monitor to be held at
					// that point.
					jWH lockTarget = this;
					Geh.t<object>(lockTarget, 'ė', 'Đ');
					try
					{
						this.s = true;
						Geh.t<object>(this, 'Ģ', 'Ī');
					}
					finally
					{
						Monitor.Exit(lockTarget);
					}
				}
			}
		}

		private sealed class jWB
		{
			public GfA t;

			public WO chc;

			public jWB()
			{
			}

			public void B()
			{
				this.t.ld(this.chc);
			}
		}

		private readonly GcM engine;

		private GfP handler = GfP.t;

		private Gch limits;

		private bool listenToGraph;

		private WO graph;

		private GfX graphListener;

		private Gfn.jas stepHelper;

		private Gfn.jad measureHelper;

		public GfA()
		{
			this.engine = new GcM(false);
			this.limits = new Gch();
			((GQu)this.engine).a((GQQ)this.limits);
			((GQu)this.engine).a((GQk)new GQf());
			this.t();
		}

		public virtual void t()
		{
			((Xh)this.engine).y();
		}

		public virtual bool ListenToGraphChanges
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

		public virtual bool lU(WO a)
		{
			return this.engine.lU(a);
		}

		/// <summary>
		/// Detach sits in finally so the listener and handler are released even when engine.ld
		/// throws.
		/// </summary>
		public virtual void ld(WO a)
		{
			this.Attach(a);
			try
			{
				this.engine.ld(a);
			}
			finally
			{
				this.Detach(a);
			}
		}

		/// <summary>
		/// Binds a as the current graph. It drops any stale listener, clears the lazily built
		/// helpers so G and t(a, b) rebuild them for a, picks GcX for Oc graphs or GfG otherwise,
		/// and then notifies the handler.
		/// </summary>
		private void Attach(WO a)
		{
			if (this.graphListener != null)
			{
				((Graph)((Oc)this.graph).W).UU(this.graphListener);
			}
			this.graph = a;
			this.graphListener = null;
			this.stepHelper = null;
			this.measureHelper = null;
			if (a is Oc)
			{
				Oc oc = (Oc)a;
				QA q = oc.W;
				// ListenToGraphChanges is read only here, so a change takes effect on the next
				// attach.
				if (this.listenToGraph && q is Graph)
				{
					this.graphListener = new GfX(this.engine, oc);
					((Graph)q).Uw(this.graphListener);
				}
				this.engine.a((GcG)new GcX(this.engine));
			}
			else
			{
				this.engine.a((GcG)new GfG());
			}
			this.handler.Ya(this.engine);
			this.handler.qK(this.engine, a);
		}

		/// <summary>
		/// Reverses Attach: the handler is told first, then the listener is removed from the W of a
		/// and the current graph is cleared.
		/// </summary>
		private void Detach(WO a)
		{
			this.handler.qS(this.engine, a);
			if (this.graphListener != null)
			{
				((Graph)((Oc)a).W).UU(this.graphListener);
				this.graphListener = null;
			}
			this.graph = null;
		}

		/// <summary>
		/// engine.b(true) is set on the calling thread before the new thread starts; Attach, the
		/// run and Detach then all happen on the new thread, which is returned so callers can join
		/// it.
		/// </summary>
		public virtual Thread o(WO a)
		{
			jWB runner = new jWB();
			runner.chc = a;
			runner.t = this;
			this.engine.b(true);
			Thread thread = new Thread(runner.B);
			GcM.s<Thread>(thread, true, 'Ĵ', 324);
			thread.Start();
			return thread;
		}

		/// <summary>
		/// Unlike ld, the new graph stays attached after return; Detach runs on the current graph,
		/// which is null if nothing is attached.
		/// </summary>
		public virtual jWR E(WO a)
		{
			this.Detach(this.graph);
			this.Attach(a);
			return this.engine.a(a);
		}

		/// <summary>
		/// Does nothing unless the engine reports r(); the helper is created once per attached graph
		/// and kept for later calls.
		/// </summary>
		public virtual void G()
		{
			if (!this.engine.r())
			{
				return;
			}
			if (this.graph != null)
			{
				if (this.stepHelper == null)
				{
					this.stepHelper = new Gfn.jas(this.engine, this.graph);
				}
				this.stepHelper.j();
			}
		}

		/// <summary>
		/// Returns 0.0 when the engine reports no r() or no graph is attached; otherwise the
		/// measure helper, built once per attached graph, computes the result from a and b.
		/// </summary>
		public virtual double t(double a, double b)
		{
			if (!this.engine.r())
			{
				return 0.0;
			}
			if (this.graph != null)
			{
				if (this.measureHelper == null)
				{
					this.measureHelper = new Gfn.jad(this.engine, this.graph);
				}
				return this.measureHelper.F(a, b);
			}
			return 0.0;
		}

		public virtual void A()
		{
			this.engine.L();
		}

		public virtual long EngineTicks => this.engine.k();

		/// <summary>
		/// The handler is not called here; it is wrapped in a jWx and handed to the engine's queue
		/// through VK, and it later receives a null sender.
		/// </summary>
		public virtual void x(EventHandler a, EventArgs b)
		{
			this.engine.h().VK(new jWx(a, b));
		}

		public virtual void I()
		{
			this.engine.ix();
		}

		public virtual bool O => this.engine.i();

		public virtual bool L => this.engine.f();

		public virtual bool M => this.engine.r();

		public virtual double h
		{
			get
			{
				return this.engine.m();
			}
			set
			{
				this.engine.a(value);
			}
		}

		public virtual double T
		{
			set
			{
				this.engine.c(value);
			}
		}

		public virtual double WorkingValue
		{
			set
			{
				((GQu)this.engine).b(value);
			}
		}

		public virtual void G(GZ a, double b)
		{
			this.engine.h().qm(a, b);
		}

		public virtual void A(Wc a, double b)
		{
			this.engine.h().qH(a, b);
		}

		public virtual void B(Wc a, double b, double c)
		{
			this.engine.h().XK(a, b, c);
		}

		public virtual void P(Wc a, double b)
		{
			this.engine.h().qY(a, b);
		}

		public virtual void I(Wc a, double b)
		{
			this.engine.h().qr(a, b);
		}

		public virtual double x(Wc a)
		{
			GQG nodeInfo = this.engine.a((object)a);
			if (nodeInfo == null)
			{
				return 0.0;
			}
			return nodeInfo.h6();
		}

		public virtual void n(Wc a, double b)
		{
			this.engine.h().qb(a, b);
		}

		public virtual void j(Wc a, double b)
		{
			this.engine.h().qW(a, b);
		}

		public virtual GQ lI(Wc a)
		{
			return this.engine.a(a);
		}

		public virtual double lG(Wc a)
		{
			return this.engine.a(a).t;
		}

		public virtual double lR(Wc a)
		{
			return this.engine.a(a).x;
		}

		public virtual long q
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

		public virtual double D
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

		public virtual void Yx()
		{
			this.lE(false);
		}

		/// <summary>
		/// Queues a jWH task only when M is true and a graph is attached, throwing
		/// InvalidOperationException if the graph is not an Oc. With a true, the caller blocks
		/// until the task's flag is set or M turns false.
		/// </summary>
		public virtual void lE(bool a)
		{
			if (!this.M)
			{
				return;
			}
			if (this.graph != null)
			{
				if (!(this.graph is Oc))
				{
					throw new InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
				}
				jWH task = new jWH(this);
				if (a)
				{
					jWH lockTarget = task;
					Geh.t<object>(lockTarget, 'đ', 'Ė');
					try
					{
						this.engine.h().VK(task);
						// Each pass calls engine.L and then tc.W on the task with 100; checking M
						// as well keeps the caller from being held once the engine stops reporting
						// M.
						do
						{
							this.engine.L();
							tc.W<object>(task, 100, 614, 553);
						}
						while (!task.s && this.M);
					}
					finally
					{
						Xs.d<object>(lockTarget, 591, 621);
					}
				}
				else
				{
					this.engine.h().VK(task);
				}
			}
		}

		public virtual GfP Handler
		{
			get
			{
				return this.handler;
			}
			set
			{
				this.handler = value;
			}
		}

		public virtual void YA()
		{
			this.engine.iE();
		}
	}
}
