/*
 * Runs a layout core (FBs) over one attached graph at a time, either on the calling thread through
 * Bt or on a background thread through u. Attach binds the graph: it installs an FBq or an FWG
 * into the core depending on whether the graph is a JK, may register an FWq listener on the JK's
 * underlying Graph, and hands the core to the strategy. Detach undoes the strategy and listener
 * steps. Most other members forward to the core, to its h() queue or to the limits object. Work
 * that must go through the core, such as event callbacks and commits, is queued there as FBF items
 * through lp.
 */
using System;
using System.Threading;
using zaldaNia.jalsaTro.Algorithms;

namespace n
{
	public class FWM : tn
	{
		private readonly FBs core;

		private FBu limits;

		/// <summary>
		/// Only Attach reads this flag, so changing d takes effect at the next attach and leaves
		/// the listener state of the current graph as it is.
		/// </summary>
		private bool syncStructure;

		/// <summary>
		/// Detach calls QR on whichever strategy is current at that moment, so setting F while a
		/// graph is attached means a different strategy from the one that ran gm and Qk.
		/// </summary>
		private FWc strategy;

		private WW currentGraph;

		private FWq graphListener;

		/// <summary>
		/// Like smoothCommitter, this is reset to null on every attach and rebuilt on first use for
		/// the new graph.
		/// </summary>
		private FWE.dwt committer;

		private FWE.dwS smoothCommitter;

		public FWM()
		{
			this.strategy = FWc.f;
			this.core = new FBs(false);
			// The same limits object is linked into the core here and also kept in this field, so
			// P and t read and write the settings the core was given.
			this.limits = new FBu();
			((FFB) this.core).a((FFW) this.limits);
			((FFB) this.core).a((FFI) new FFa());
			this.O();
		}

		public virtual void O()
		{
			this.core.UI();
		}

		public virtual bool d
		{
			get
			{
				return this.syncStructure;
			}
			set
			{
				this.syncStructure = value;
			}
		}

		public virtual bool Bm(WW a)
		{
			return this.core.Bm(a);
		}

		public virtual void Bt(WW a)
		{
			// Attach runs before the try block, so if it throws, Detach is not called.
			this.Attach(a);
			try
			{
				this.core.Bt(a);
			}
			finally
			{
				// This detaches currentGraph rather than a, because i(WW) may swap the attached
				// graph while core.Bt is running.
				this.Detach(this.currentGraph);
			}
		}

		private void Attach(WW a)
		{
			this.currentGraph = a;
			this.graphListener = null;
			this.committer = null;
			this.smoothCommitter = null;
			// In the JK case the FWq listener is created only when syncStructure is set and the
			// wrapped k is a Graph. Detach depends on this: a non-null listener means currentGraph
			// is a JK over a Graph.
			if (a is JK)
			{
				JK copiedGraph = (JK) a;
				av original = copiedGraph.k;
				if (this.syncStructure && original is Graph)
				{
					this.graphListener = new FWq(this.core, copiedGraph);
					((Graph) original).Jv(this.graphListener);
				}
				this.core.a((FBG) new FBq(this.core));
			}
			else
			{
				this.core.a((FBG) new FWG());
			}
			// The strategy is called only after the graph-specific piece is installed, so gm and
			// Qk see the core in its final setup for this graph.
			this.strategy.gm(this.core);
			this.strategy.Qk(this.core, a);
		}

		private void Detach(WW a)
		{
			this.strategy.QR(this.core, a);
			if (this.graphListener != null)
			{
				((Graph) ((JK) a).k).JN(this.graphListener);
				this.graphListener = null;
			}
			this.currentGraph = null;
		}

		public virtual Thread u(WW a)
		{
			FWM.StartJob job = new FWM.StartJob();
			job.graph = a;
			job.owner = this;
			// core.b(true) is called on the caller's thread before the new thread starts, so the
			// flag is already set when u returns.
			this.core.b(true);
			Thread result = new Thread(new ThreadStart(job.Run));
			// As a background thread it does not keep the process alive. Callers that need the
			// result can Join the returned thread.
			result.IsBackground = true;
			result.Start();
			return result;
		}

		public virtual FWM.dwV i(WW a)
		{
			// When no graph is attached, currentGraph is null, so the strategy's QR receives null.
			this.Detach(this.currentGraph);
			this.Attach(a);
			return this.core.a(a);
		}

		public virtual void i()
		{
			if (this.core.r() && this.currentGraph != null)
			{
				// The committer is created lazily and bound to the graph current at that
				// moment; each attach drops it, so it is rebuilt for a new graph.
				if (this.committer == null)
				{
					this.committer = new FWE.dwt(this.core, this.currentGraph);
				}
				this.committer.Y();
			}
		}

		public virtual double v(double a, double b)
		{
			// The loop body always returns, so the loop runs at most once. When the core is not in
			// the r() state or no graph is attached, the result is 0.0.
			while (this.core.r() && this.currentGraph != null)
			{
				if (this.smoothCommitter == null)
				{
					this.smoothCommitter = new FWE.dwS(this.core, this.currentGraph);
				}
				return this.smoothCommitter.O(a, b);
			}
			return 0.0;
		}

		public virtual void Y()
		{
			this.core.G();
		}

		public virtual long Q
		{
			get
			{
				return this.core.k();
			}
		}

		public virtual void O(EventHandler a, EventArgs b)
		{
			this.core.h().lp(new FWM.EventInvocation(a, b));
		}

		public virtual void dO()
		{
			this.core.xE();
		}

		public virtual bool e
		{
			get
			{
				return this.core.i();
			}
		}

		public virtual bool M
		{
			get
			{
				return this.core.f();
			}
		}

		public virtual bool T
		{
			get
			{
				return this.core.r();
			}
		}

		public virtual double Ratio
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

		public virtual double H
		{
			set
			{
				this.core.c(value);
			}
		}

		public virtual double Strength
		{
			set
			{
				((FFB) this.core).b(value);
			}
		}

		public virtual void N(Fz a, double b)
		{
			this.core.h().QQ(a, b);
		}

		public virtual void f(BI a, double b)
		{
			this.core.h().Qs(a, b);
		}

		public virtual void X(BI a, double b, double c)
		{
			this.core.h().BR(a, b, c);
		}

		public virtual void u(BI a, double b)
		{
			this.core.h().Qx(a, b);
		}

		public virtual void S(BI a, double b)
		{
			this.core.h().Qp(a, b);
		}

		public virtual double Ky(BI a)
		{
			// The cast to object picks a different core.a overload from the BI one used by Kg, Kh
			// and KF. A null result from it gives 0.0.
			FFG nodeInfo = this.core.a((object) a);
			double result;
			if (nodeInfo == null)
			{
				result = 0.0;
			}
			else
			{
				result = nodeInfo.h6();
			}
			return result;
		}

		public virtual void r(BI a, double b)
		{
			this.core.h().QW(a, b);
		}

		public virtual void K(BI a, double b)
		{
			this.core.h().Qo(a, b);
		}

		public virtual Ft Kg(BI a)
		{
			return this.core.a(a);
		}

		public virtual double Kh(BI a)
		{
			// Unlike Ky, there is no null check here, so a null from core.a throws
			// NullReferenceException. KF behaves the same way.
			return this.core.a(a).v;
		}

		public virtual double KF(BI a)
		{
			return this.core.a(a).H;
		}

		public virtual long P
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

		public virtual double t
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

		public virtual void dY()
		{
			this.Kc(false);
		}

		public virtual void Kc(bool a)
		{
			if (!this.T || this.currentGraph == null)
			{
				return;
			}
			if (!(this.currentGraph is JK))
			{
				// Commits need a JK wrapper. A plain WW fails here, before any task is queued.
				throw new InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
			}
			FWM.CommitTask task = new FWM.CommitTask(this);
			if (a)
			{
				// The task is locked before it is enqueued, so QV's Monitor.Enter blocks until
				// Monitor.Wait releases the lock, and the Pulse cannot come before the wait.
				lock (task)
				{
					this.core.h().lp(task);
					do
					{
						this.core.G();
						// The 100 ms timeout lets the loop check T again, so it ends when the core
						// stops even if the task never ran. Each pass also calls core.G().
						Monitor.Wait(task, 100);
					}
					while (!task.Done && this.T);
				}
			}
			else
			{
				this.core.h().lp(task);
			}
		}

		public virtual FWc F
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

		public virtual void dS()
		{
			this.core.xA();
		}

		internal static bool q<T>(T a, ref bool b, char c, int g) where T : class
		{
			bool result = false;
			int h = 0;
			int state = Iq.KZ[56] - 45788;
			while (true)
			{
				switch (state)
				{
				case 0:
					result = false;
					state = 7;
					break;
				case 1:
					h = 0;
					state = Iq.KZ[56] - 45788;
					break;
				case 2:
				case 9:
					return result;
				case 3:
				case 5:
					state = ((g ^ c) - 101 ^ h) == 0 ? 8 : 0;
					break;
				case 4:
				case 6:
					state = 5;
					break;
				case 7:
					h++;
					state = 9;
					break;
				case 8:
					result = bool.TryParse((string) (object) a, out b);
					state = hB.KS[230] - 52061;
					break;
				default:
					state = FhE.N[405] - 22977;
					break;
				}
			}
		}

		private sealed class EventInvocation : FBF
		{
			private readonly EventHandler handler;

			private readonly EventArgs args;

			public EventInvocation(EventHandler a, EventArgs b)
			{
				this.handler = a;
				this.args = b;
			}

			public void QV()
			{
				FGa.X<object, EventHandler, EventArgs>(this.handler, null, this.args, 'ȱ', 'ɩ');
			}
		}

		private sealed class CommitTask : FBF
		{
			internal volatile bool Done;

			private readonly FWM owner;

			public CommitTask(FWM a)
			{
				this.owner = a;
			}

			public void QV()
			{
				// Done is set and the waiter is pulsed in a finally block, so a waiting Kc(true)
				// wakes even when E throws.
				try
				{
					((JK) this.owner.currentGraph).E();
				}
				finally
				{
					object obj;
					Monitor.Enter(obj = this);
					try
					{
						this.Done = true;
						Monitor.Pulse(this);
					}
					finally
					{
						Monitor.Exit(obj);
					}
				}
			}
		}

		private sealed class StartJob
		{
			public FWM owner;

			public WW graph;

			public void Run()
			{
				this.owner.Bt(this.graph);
			}
		}

		public interface dwV
		{
			void lZ(long p0);

			void Qe();
		}
	}
}
