/*
 * Runs an iterative layout over a graph. RW sets up, loops until a stop criterion holds, and tears
 * down in a finally block. Setup may preprocess the graph, then builds an eeC layout (bqj) and a
 * state object (bqi), runs setup handlers, configures bqg and runs post-setup handlers. Each
 * iteration checks for abort, advances the state, passes it to bqg and runs the per-iteration
 * handlers. Teardown runs the finish handlers, writes centers back to the graph and releases the
 * layout's maps.
 */
namespace m
{
	
	internal partial class eeN:RJ
	{
		public static readonly object J = eDL.bts;

		public eeN():this(true)
		{
		}

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool x()
        {
            return bql;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void c(bool e)
        {
            bql = e;
        }

        virtual protected void o()
        {
            a((eeq) new eeU());
        }
		
        virtual protected void G()
        {
            a((eeq) new eTL());
        }
		
        /// <summary>
        /// The stage registers itself with this algorithm before being stored; eeU, for example,
        /// adds its parameters through a(eWL) at this point.
        /// </summary>
        virtual public void a(eeq stage)
        {
            stage.an(this);
            D.Add(stage);
        }
		
		[System.Runtime.CompilerServices.SpecialName]
        virtual public WU ad()
        {
            return Ti.p(D);
        }
		
		public override bool gd(TK graph)
		{
			return RV(graph);
		}
		
		/// <summary>
		/// Reports the graph as usable only when its A count is nonzero; gd defers to this.
		/// </summary>
		public override bool RV(TK graph)
		{
			return (((zaldaNia.jalsaTro.Algorithms.Graph) graph).A != 0);
		}
		
		/// <summary>
		/// c runs outside the try, so a failure there skips at. Once the loop has started, at runs
		/// even when an abort or another exception ends it, which releases the graph maps.
		/// </summary>
		public override void RW(TK graph)
		{
			c(graph);
			try
			{
				a(0);
			}
			finally
			{
				at(graph);
			}
		}
		
        /// <summary>
        /// Order matters: Iu passes bqj into the new state, so b must come first, and the handlers
        /// run only after both exist.
        /// </summary>
        virtual protected internal void c(TK graph)
        {
            au(graph);
            bqj = b(graph);
            bqi = Iu();
            Ip();
            IJ();
            Z();
        }
		
        /// <summary>
        /// Returns the iteration number at which Rx first held: starting from 0 and stopping after
        /// three passes gives 3. Rx is checked before each pass, so a criterion already met runs no
        /// pass.
        /// </summary>
        virtual protected internal int a(int iteration)
        {
            bqk = true;
            for (; !Rx(); iteration++)
            {
                zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.U();
                aM(iteration);
                bqg.IF(bqi);
                Y();
                Rc();
            }
            return iteration;
        }
		
		/// <summary>
		/// The finish handlers and gN both need bqj, so d, which clears it, comes last, and bqk
		/// then reports the run as over.
		/// </summary>
		virtual protected internal void at(TK graph)
		{
			A();
			Io();
			d(graph);
			bqk = false;
		}
		
        virtual protected void d(TK graph)
        {
            bqj.q(graph);
            bqj = null;
        }
		
        /// <summary>
        /// Gives the state the iteration number, then a value that the criterion H computes from
        /// that state.
        /// </summary>
        virtual protected void aM(int iteration)
        {
            bqi.Qz(iteration);
            bqi.Qz(H.aK(bqi));
        }
		
		/// <summary>
		/// Empty hook called at the end of each iteration for subclasses.
		/// </summary>
		virtual protected void Rc()
		{
		}
		
		private void Y()
		{
			for (int i = 0; i < bqh.u; i++)
			{
				eeB handler = (eeB) bqh.I(i);
				handler.dg(bqi, bqj);
			}
		}
		
        private void A()
        {
            for (int i = 0; i < E.u; i++)
            {
                eeB handler = (eeB) E.I(i);
                handler.dg(bqi, bqj);
            }
        }
		
		private void Z()
		{
			for (int i = 0; i < B.u; i++)
			{
				eeB handler = (eeB) B.I(i);
				handler.dg(bqi, bqj);
			}
		}
		
		/// <summary>
		/// Stop test delegated to H; a null H throws here.
		/// </summary>
		virtual protected bool Rx()
		{
			return H.aW(bqi);
		}
		
        /// <summary>
        /// Hands bqg the parameter list V, w and bqf, then calls Fh.
        /// </summary>
        virtual protected void IJ()
        {
            bqg.Iy(V);
            bqg.IJ(w);
            bqg.IB(bqf);
            bqg.Fh();
        }
		
        /// <summary>
        /// Preprocesses the graph with Da.w only when the flag set through c(bool) is true.
        /// </summary>
        virtual protected void au(TK graph)
        {
            if (bql)
            {
                Da.w(graph);
            }
        }
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public eeR t()
		{
			return bqi;
		}
		
        internal virtual eeR II()
        {
            return bqi;
        }
		
        /// <summary>
        /// Replaces the state; c overwrites it again at the start of each run.
        /// </summary>
        internal virtual void a(eeR state)
        {
            bqi = state;
        }
		
        virtual protected void Io()
        {
            bqj.gN();
        }
		
		/// <summary>
		/// Layout factory; overriding it supplies an eeC subclass.
		/// </summary>
		virtual public eeC b(TK graph)
		{
			return new eeC(graph);
		}
		
		virtual protected void Ip()
		{
			for (int i = 0; i < bqe.u; i++)
			{
				eeB handler = (eeB) bqe.I(i);
				handler.dg(bqi, bqj);
			}
		}
		
		/// <summary>
		/// L is copied into the state when it is created, so a later d(bool) affects only later
		/// runs.
		/// </summary>
		virtual protected eeR Iu()
		{
			return new eeR(bqj, this, L);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public double q()
		{
			return O;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void c(double d)
		{
			O = d;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public double y()
		{
			return P;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void b(double d)
		{
			P = d;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public bool ae()
		{
			return L;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public void d(bool z)
		{
		    L = z;
		}

		/// <summary>
		/// Parameter list that IJ hands to bqg.
		/// </summary>
		virtual public void a(eWL item)
		{
			V.Add(item);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public WU ab()
		{
			return Ti.p(V);
		}
		
		virtual public void b(eWL item)
		{
			int pos = V.IndexOf(item);
			if (pos < 0)
			{
				return;
			}
			V.Remove(pos);
		}
		
        virtual public void Y(eeB handler)
        {
            B.Add(handler);
        }
		
        virtual public void a(eeB handler)
        {
            int pos = B.IndexOf(handler);
            if (pos < 0)
            {
                return;
            }
            B.Remove(pos);
        }
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public WU al()
		{
			return Ti.p(B);
		}
		
        virtual public void rq(eeB handler)
        {
            E.Add(handler);
        }
		
        virtual public void at(eeB handler)
        {
            int pos = E.IndexOf(handler);
            if (pos < 0)
            {
                return;
            }
            E.Remove(pos);
        }
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public WU u()
		{
			return Ti.p(E);
		}
		
        virtual public void c(eeB handler)
        {
            bqh.Add(handler);
        }
		
        virtual public void au(eeB handler)
        {
            int pos = bqh.IndexOf(handler);
            if (pos < 0)
            {
                return;
            }
            bqh.Remove(pos);
        }
		
		[System.Runtime.CompilerServices.SpecialName]
		virtual public WU ag()
		{
			return Ti.p(bqh);
		}
		
		/// <summary>
		/// True from the start of the loop until teardown finishes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		virtual public bool r()
		{
			return bqk;
		}
		
		/// <summary>
		/// Layout of the current run; null after teardown.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		virtual public eWz ac()
		{
			return bqj;
		}
		
        [System.Runtime.CompilerServices.SpecialName]
        virtual public eeC ah()
        {
            return bqj;
        }

        virtual internal eWy IL()
        {
            return bqf;
        }
		
        virtual internal void a(eWy value)
        {
            bqf = value;
        }
		
        [System.Runtime.CompilerServices.SpecialName]
        virtual public eef aj()
        {
            return H;
        }

        [System.Runtime.CompilerServices.SpecialName]
        virtual public void a(eef criterion)
        {
            H = criterion;
        }

        virtual internal eWf Iq()
        {
            return bqg;
        }

        virtual internal void a(eWf value)
        {
            bqg = value;
        }

        virtual internal eWU Ih()
        {
            return w;
        }

        virtual internal void a(eWU value)
        {
            w = value;
        }

        virtual public void b(eeB handler)
        {
            bqe.Add(handler);
        }
		
        virtual public void d(eeB handler)
        {
            int pos = bqe.IndexOf(handler);
            if (pos < 0)
            {
                return;
            }
            bqe.Remove(pos);
        }
		
		/// <summary>
		/// Handlers run during setup, before IJ.
		/// </summary>
		private WU bqe;
		
        private WU V;

        private eWU w;

        private eWy bqf;

        private eef H;

        private eWf bqg;

        /// <summary>
        /// Handlers run at the end of setup.
        /// </summary>
        private WU B;

        /// <summary>
        /// Handlers run at teardown.
        /// </summary>
        private WU E;

        /// <summary>
        /// Handlers run on each iteration.
        /// </summary>
        private WU bqh;

        private bool L;

        protected eeR bqi;

        private eeC bqj;
		
		private double O;
		
		private double P;
		
		private bool bqk;
		
		/// <summary>
		/// Stages added through a(eeq).
		/// </summary>
		private WU D;

        /// <summary>
        /// Enables Da.w preprocessing.
        /// </summary>
        private bool bql;
	}
}
