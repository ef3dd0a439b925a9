/*
 * Wraps a Fcs layouter with an output restriction and an optional graph listener, so a layout can
 * run synchronously (xn), on a new thread (N) or through a TgP handle (w). Prepare and Restore are
 * called around each run. Prepare records the graph, clears the probes, registers a FAK listener
 * on the original graph when autoFlip is set, picks FcK or FAJ, and applies the restriction.
 * Restore undoes the restriction and listener hooks and clears the graph. Most other members
 * forward to the layouter or queue TgW and TgS work on its h() queue.
 */
using System;
using System.Threading;

namespace l
{
	public class FAq : cA
	{
		private readonly Fcs layouter;

		private Fcz settings;

		private bool autoFlip;

		private FAr restriction;

		private uM currentGraph;

		private FAK graphListener;

		private FAM.TUO distanceProbe;

		private FAM.TUh rangeProbe;


		public FAq()
		{
			restriction = FAr.J;
			layouter = new Fcs(false);
			settings = new Fcz();
			((FYi)layouter).a((FYe)settings);
			((FYi)layouter).a((FYO)new FYx());
			f();
		}


		public virtual void f()
		{
			layouter.hC();
		}

		public virtual bool S
		{
			get
			{
				return autoFlip;
			}

			set
			{
				autoFlip = value;
			}
		}

		public virtual bool xV(uM graph)
		{
			return layouter.xV(graph);
		}

		/// <summary>
		/// The finally makes Restore run even when layouter.xn throws, so the listener and
		/// restriction hooks are undone either way.
		/// </summary>
		public virtual void xn(uM graph)
		{
			Prepare(graph);
			try
			{
				layouter.xn(graph);
			}
			finally
			{
				Restore(graph);
			}
		}

		/// <summary>
		/// Clearing the probes makes s() and f(double, double) rebuild them for the new graph.
		/// </summary>
		private void Prepare(uM graph)
		{
			currentGraph = graph;
			graphListener = null;
			distanceProbe = null;
			rangeProbe = null;
			if (graph is Kl)
			{
				Kl copiedGraph = (Kl)graph;
				Ai original = copiedGraph.C;
				// The listener is attached only to a Kl whose C is the Algorithms Graph type, and
				// only while S is set; Restore detaches it through the same casts.
				if (autoFlip && original is zaldaNia.jalsaTro.Algorithms.Graph)
				{
					graphListener = new FAK(layouter, copiedGraph);
					((zaldaNia.jalsaTro.Algorithms.Graph)original).R(graphListener);
				}
				layouter.a((FcJ)new FcK(layouter));
			}
			else
			{
				layouter.a((FcJ)new FAJ());
			}
			restriction.oA(layouter);
			restriction.MF(layouter, graph);
		}

		private void Restore(uM graph)
		{
			// MW is called on whatever restriction the field holds now, so OutputRestriction
			// should keep the value that ran MF until this point.
			restriction.MW(layouter, graph);
			if (graphListener != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)((Kl)graph).C).u(graphListener);
				graphListener = null;
			}
			currentGraph = null;
		}


		public virtual Thread N(uM graph)
		{
			layouter.b(true);
			Thread thread = new Thread(new ThreadStart(() => xn(graph)));
			Yn.jM.T<Thread>(thread, true, 911, 964);
			thread.Start();
			return thread;
		}


		public virtual TgP w(uM graph)
		{
			// Undoes the previous graph's preparation before preparing the new one; with no
			// previous graph, Restore gets null and only MW and the reset run.
			Restore(currentGraph);
			Prepare(graph);
			return layouter.a(graph);
		}


		public virtual void s()
		{
			if (!layouter.r())
			{
				return;
			}
			if (currentGraph == null)
			{
				return;
			}

			// The probes are created lazily and kept until the next graph is prepared.
			if (distanceProbe == null)
			{
				distanceProbe = new FAM.TUO(layouter, currentGraph);
			}

			distanceProbe.N();
		}


		/// <summary>
		/// Returns 0 unless v is true and a graph is prepared; the range probe is built lazily, as
		/// the distance probe is.
		/// </summary>
		public virtual double f(double first, double second)
		{
			if (!layouter.r())
			{
				return 0d;
			}
			if (currentGraph == null)
			{
				return 0d;
			}

			if (rangeProbe == null)
			{
				rangeProbe = new FAM.TUh(layouter, currentGraph);
			}

			return rangeProbe.J(first, second);
		}


		public virtual void X()
		{
			layouter.X();
		}


		public virtual long Iterations
		{
			get
			{
				return layouter.k();
			}
		}


		public virtual void w(EventHandler handler, EventArgs args)
		{
			layouter.h().SF(new TgW(handler, args));
		}


		public virtual void i()
		{
			layouter.vR();
		}


		public virtual bool T
		{
			get
			{
				return layouter.i();
			}
		}


		public virtual bool Q
		{
			get
			{
				return layouter.f();
			}
		}


		public virtual bool v
		{
			get
			{
				return layouter.r();
			}
		}


		public virtual double L
		{
			get
			{
				return layouter.m();
			}

			set
			{
				layouter.a(value);
			}
		}


		public virtual double F
		{
			set
			{
				layouter.c(value);
			}
		}

		public virtual double x
		{
			set
			{
				((FYi)layouter).b(value);
			}
		}


		public virtual void s(Fz edge, double value)
		{
			layouter.h().MB(edge, value);
		}


		public virtual void X(uA node, double value)
		{
			layouter.h().MC(node, value);
		}

		public virtual void l(uA node, double first, double second)
		{
			layouter.h().YF(node, first, second);
		}

		public virtual void E(uA node, double value)
		{
			layouter.h().Mo(node, value);
		}

		public virtual void i(uA node, double value)
		{
			layouter.h().MI(node, value);
		}

		/// <summary>
		/// Returns 0 when the layouter holds no data for the node.
		/// </summary>
		public virtual double K(uA node)
		{
			FYJ nodeData = layouter.a((object)node);
			if (nodeData == null)
			{
				return 0d;
			}
			return nodeData.h6();
		}

		public virtual void N(uA node, double value)
		{
			layouter.h().Mj(node, value);
		}

		public virtual void P(uA node, double value)
		{
			layouter.h().MD(node, value);
		}

		public virtual Fc J(uA node)
		{
			return layouter.a(node);
		}

		public virtual double z(uA node)
		{
			return layouter.a(node).a_;
		}

		public virtual double lu(uA node)
		{
			return layouter.a(node).Q;
		}


		public virtual long D
		{
			get
			{
				return settings.d();
			}

			set
			{
				settings.a(value);
			}
		}


		public virtual double a
		{
			get
			{
				return settings.a();
			}

			set
			{
				settings.b(value);
			}
		}

		public virtual void R()
		{
			lH(false);
		}


		/// <summary>
		/// Returns early when v is false or no graph is prepared, and throws for a graph that is
		/// not Kl. Without wait it queues a TgS and returns at once. With wait it queues the TgS,
		/// then loops calling X() and ts.J with the canceler and 100 until TgS.Mh sets finished or
		/// v turns false, with uA.Od.K before the loop and Fee.M after it.
		/// </summary>
		public virtual void lH(bool wait)
		{
			if (!v)
			{
				return;
			}
			if (currentGraph == null)
			{
				return;
			}
			if (!(currentGraph is Kl))
			{
				throw new InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
			}
			TgS canceler = new TgS(this);
			if (!wait)
			{
				layouter.h().SF(canceler);
				return;
			}

			uA.Od.K<object>(canceler, 393, 396);
			try
			{
				layouter.h().SF(canceler);
				do
				{
					layouter.X();
					ts.J<object>(canceler, 100, 718, 723);
				}
				while (!canceler.finished && v);
			}
			finally
			{
				Fee.M<object>(canceler, 902, 910);
			}
		}

		private sealed class TgW : Fct
		{
			private readonly EventHandler handler;
			private readonly EventArgs args;

			public TgW(EventHandler handler, EventArgs args)
			{
				this.handler = handler;
				this.args = args;
			}

			public void Mh()
			{
				xW.Ld.l<EventArgs, EventHandler, object>(handler, null, args, 0, 28);
			}
		}

		private sealed class TgS : Fct
		{
			/// <summary>
			/// volatile so the loop in lH sees a value set on the thread that runs Mh.
			/// </summary>
			internal volatile bool finished;
			private readonly FAq owner;

			public TgS(FAq owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Calls J on the prepared graph, then in a finally sets finished, calls FiJ.o and
			/// exits this TgS's monitor, so the loop in lH can end even when J throws.
			/// </summary>
			public void Mh()
			{
				try
				{
					((Kl)owner.currentGraph).J();
				}
				finally
				{
					uA.Od.K<object>(this, 771, 774);
					try
					{
						finished = true;
						FiJ.o<object>(this, 'Ǔ', 416);
					}
					finally
					{
						Monitor.Exit(this);
					}
				}
			}
		}


		public virtual FAr OutputRestriction
		{
			get
			{
				return restriction;
			}
			set
			{
				restriction = value;
			}
		}


		public virtual void m()
		{
			layouter.vv();
		}

		public interface TgP
		{
			void ox(long value);

			void MF();
		}
	}
}
