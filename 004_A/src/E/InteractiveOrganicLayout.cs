/*
 * Drives an organic layout engine (HSI) for a graph in one of three ways: synchronously through
 * Ho, on a new thread through StartLayout, or step by step through StartIncrementalLayout. Prepare
 * and Cleanup bracket each run. Prepare records the current graph, resets the position committers,
 * hooks a structure listener for copied graphs when AutomaticStructureUpdate is on, and applies
 * the restriction; Cleanup undoes these steps. Per-node settings and handlers are queued through
 * engine.h() rather than applied directly. SyncStructure uses the same queue to resync a copied
 * graph and can block until that is done.
 */
using System;
using System.Threading;

namespace E
{
	public class InteractiveOrganicLayout : oZ
	{
		private readonly HSI engine;
		private HSv timing;
		private bool automaticStructureUpdate;
		private Hol restriction;
		private Sk currentGraph;
		private HoG graphListener;
		private Hor.pOQ positionCommitter;
		private Hor.pOp smoothPositionCommitter;

		public InteractiveOrganicLayout()
		{
			restriction = Hol.A;
			engine = new HSI(false);
			timing = new HSv();
			((HBZ)engine).a((HHB)timing);
			((HBZ)engine).a((HHo)new HHS());
			Reset();
		}

		public virtual void Reset()
		{
			engine.tG();
		}

		public virtual bool AutomaticStructureUpdate
		{
			get { return automaticStructureUpdate; }
			set { automaticStructureUpdate = value; }
		}

		public virtual bool He(Sk graph)
		{
			return engine.He(graph);
		}

		public virtual void Ho(Sk graph)
		{
			Prepare(graph);
			try
			{
				// Cleanup runs in finally, so the listener is detached and currentGraph cleared
				// even when the layout throws.
				engine.Ho(graph);
			}
			finally
			{
				Cleanup(graph);
			}
		}

		private void Prepare(Sk graph)
		{
			// A listener left from a previous run is detached from that run's original graph
			// before any new state is set.
			if (graphListener != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)((Xl)currentGraph).P).og(graphListener);
			}
			currentGraph = graph;
			// Committers are bound to one graph, so clearing them makes CommitPositions and
			// CommitPositionsSmoothly build fresh ones for this run.
			positionCommitter = null;
			smoothPositionCommitter = null;
			graphListener = null;
			if (graph is Xl)
			{
				Xl copiedGraph = (Xl)graph;
				aZ originalGraph = copiedGraph.P;
				if (automaticStructureUpdate && originalGraph is zaldaNia.jalsaTro.Algorithms.Graph)
				{
					graphListener = new HoG(engine, copiedGraph);
					((zaldaNia.jalsaTro.Algorithms.Graph)originalGraph).oI(graphListener);
				}
				// Copied graphs get an HSG bound to the engine, and other graphs get an HSk.
				engine.a((HHk)new HSG(engine));
			}
			else
			{
				engine.a((HHk)new HSk());
			}
			restriction.ss(engine);
			restriction.FU(engine, graph);
		}

		private void Cleanup(Sk graph)
		{
			restriction.FX(engine, graph);
			if (graphListener != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)((Xl)graph).P).og(graphListener);
				graphListener = null;
			}
			currentGraph = null;
		}

		public virtual Thread StartLayout(Sk graph)
		{
			LayoutRunner runner = new LayoutRunner();
			runner.Graph = graph;
			runner.Layouter = this;
			// engine.b(true) is set before the thread starts. The thread then runs Ho through
			// LayoutRunner, so Prepare and Cleanup happen on that thread.
			engine.b(true);
			Thread thread = new Thread(new ThreadStart(runner.Run));
			ZN.R<Thread>(thread, true, 721, 'ʨ');
			thread.Start();
			return thread;
		}

		public virtual IIncrementalLayoutContext StartIncrementalLayout(Sk graph)
		{
			// State from the previous run is cleaned up before the new graph is prepared; the
			// returned context is what continues or stops the incremental layout.
			Cleanup(currentGraph);
			Prepare(graph);
			return engine.a(graph);
		}

		/// <summary>
		/// The committer is created once per run, bound to the graph of that run, and reused by
		/// later commits of the run.
		/// </summary>
		public virtual void CommitPositions()
		{
			// Nothing is committed unless the engine is running and a graph has been prepared.
			if (!engine.r() || currentGraph == null)
			{
				return;
			}
			if (positionCommitter == null)
			{
				positionCommitter = new Hor.pOQ(engine, currentGraph);
			}
			positionCommitter.G();
		}

		public virtual double CommitPositionsSmoothly(double maxMovement, double factor)
		{
			if (!engine.r() || currentGraph == null)
			{
				// Returns 0 when nothing can be committed; otherwise it returns what the smooth
				// committer's j reports for maxMovement and factor.
				return 0d;
			}
			if (smoothPositionCommitter == null)
			{
				smoothPositionCommitter = new Hor.pOp(engine, currentGraph);
			}
			return smoothPositionCommitter.j(maxMovement, factor);
		}

		public virtual void WakeUp()
		{
			engine.EM();
		}

		public virtual long LastWakeUpTime
		{
			get { return engine.k(); }
		}

		public virtual void EnqueueHandler(EventHandler handler, EventArgs args)
		{
			// The handler is queued through engine.h() rather than invoked here.
			engine.h().sg(new HandlerInvocation(handler, args));
		}

		public virtual void Stop()
		{
			engine.Eu();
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

		public virtual double QualityTimeRatio
		{
			get { return engine.m(); }
			set { engine.a(value); }
		}

		public virtual double PreferredEdgeLength
		{
			set { engine.c(value); }
		}

		public virtual double PreferredNodeDistance
		{
			set { ((HBZ)engine).b(value); }
		}

		public virtual void SetEdgeLength(HZ edge, double length)
		{
			engine.h().FI(edge, length);
		}

		public virtual void SetInertia(SN node, double value)
		{
			engine.h().Fq(node, value);
		}

		public virtual void SetCenter(SN node, double x, double y)
		{
			engine.h().HU(node, x, y);
		}

		public virtual void SetCenterX(SN node, double x)
		{
			engine.h().Fs(node, x);
		}

		public virtual void SetCenterY(SN node, double y)
		{
			engine.h().FM(node, y);
		}

		public virtual double GetStress(SN node)
		{
			HBk nodeState = engine.a((object)node);
			// A node without state reports a stress of 0.
			if (nodeState == null)
			{
				return 0d;
			}
			return nodeState.h6();
		}

		public virtual void SetRadius(SN node, double radius)
		{
			engine.h().FN(node, radius);
		}

		public virtual void SetStress(SN node, double stress)
		{
			engine.h().Fa(node, stress);
		}

		public virtual Ha GetNodeLayout(SN node)
		{
			return engine.a(node);
		}

		public virtual double GetCenterX(SN node)
		{
			return engine.a(node).m;
		}

		public virtual double GetCenterY(SN node)
		{
			return engine.a(node).t;
		}

		public virtual long MaxTime
		{
			get { return timing.d(); }
			set { timing.a(value); }
		}

		public virtual double WorkingRatio
		{
			get { return timing.a(); }
			set { timing.b(value); }
		}

		public virtual void SyncStructure()
		{
			this.SyncStructure(false);
		}

		public virtual void SyncStructure(bool wait)
		{
			if (!IsRunning || currentGraph == null)
			{
				return;
			}
			// Only copied graphs (Xl) can be resynced, because StructureSync calls G() on the
			// copy.
			if (!(currentGraph is Xl))
			{
				throw new InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
			}
			StructureSync sync = new StructureSync(this);
			if (!wait)
			{
				// Without wait, the sync is only queued and may run after this method returns.
				engine.h().sg(sync);
				return;
			}
			NI.x<object>(sync, 'ϼ', 905);
			try
			{
				engine.h().sg(sync);
				do
				{
					// Each pass wakes the engine so the queued sync gets processed, then waits on
					// sync. The loop also ends when the engine stops running, so the caller is not
					// stuck if the sync never runs.
					engine.EM();
					HBB.pnR.i<object>(sync, 100, 'ô', '\u0096');
				}
				while (!sync.Done && IsRunning);
			}
			finally
			{
				Hj.O<object>(sync, 538, 'ɥ');
			}
		}

		public virtual Hol Restriction
		{
			get { return restriction; }
			set { restriction = value; }
		}

		public virtual void StopAndWait()
		{
			engine.EC();
		}

		private sealed class HandlerInvocation : HHF
		{
			private readonly EventHandler handler;
			private readonly EventArgs args;

			public HandlerInvocation(EventHandler handler, EventArgs args)
			{
				this.handler = handler;
				this.args = args;
			}

			public void Fd()
			{
				uq.s<EventArgs, EventHandler, object>(handler, null, args, 'ɖ', 629);
			}
		}

		private sealed class StructureSync : HHF
		{
			/// <summary>
			/// Done is volatile so the waiting thread sees the value written by the thread that
			/// runs Fd.
			/// </summary>
			internal volatile bool Done;
			private readonly InteractiveOrganicLayout owner;

			public StructureSync(InteractiveOrganicLayout owner)
			{
				this.owner = owner;
			}

			public void Fd()
			{
				try
				{
					((Xl)owner.currentGraph).G();
				}
				finally
				{
					StructureSync monitor = this;
					NI.x<object>(monitor, 'ϋ', 958);
					try
					{
						// Done is set in finally, so a waiting SyncStructure is released even when
						// G() throws.
						Done = true;
						Ny.AD.N<object>(this, 201, 'á');
					}
					finally
					{
						Monitor.Exit(monitor);
					}
				}
			}
		}

		private sealed class LayoutRunner
		{
			public InteractiveOrganicLayout Layouter;
			public Sk Graph;

			public void Run()
			{
				// Ho prepares and cleans up around the run on this thread.
				Layouter.Ho(this.Graph);
			}
		}

		public interface IIncrementalLayoutContext
		{
			void Continue(long time);
			void Stop();
		}
	}
}
