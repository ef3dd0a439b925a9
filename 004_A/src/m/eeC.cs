/*
 * Keeps a layout record for each node and edge of one graph, plus running aggregates over those
 * records, so means and spreads can be read without rescanning the nodes. The constructor takes a
 * node map and an edge map from the graph. The nested RFp records hold a node's center, size,
 * weight and force. Each position or weight setter patches the owner's sums (V, B, K, A, R) and
 * then calls G, which passes a change event to the registered listeners. s rebuilds the sums from
 * scratch, gN writes centers back into the graph's node bounds, and q(TK) returns both maps, after
 * which anything reaching D, N or M dereferences null.
 */
using System;

namespace m
{
	
	internal sealed partial class eeC:eWz
	{
		/// <summary>
		/// N and M are maps obtained from the graph itself; they are handed back only by q(TK),
		/// called with this same graph.
		/// </summary>
		public eeC(TK graph)
		{
			u = new eWT();
			V = new eWT();
			B = new eWT();
			v = new Wz();
			D = graph;
			N = graph.VP();
			M = graph.Vn();
			gi();
		}

        public void aO(eDe listener)
        {
            v.Add(listener);
        }

        /// <summary>
        /// Returns without change when the listener is not registered.
        /// </summary>
        public void aP(eDe listener)
        {
            int pos = v.IndexOf(listener);
            if (pos < 0)
            {
                return;
            }
            v.Remove(pos);
        }

        /// <summary>
        /// Builds one event with both old and new coordinates, copies the listeners into an array
        /// sized by v.u, and calls y on each entry of that array in order. When v.k is true,
        /// nothing is done and no event is allocated.
        /// </summary>
        internal void G(eeJ nodeLayout, double oldX, double oldY, double oldZ, double newX, double newY, double newZ)
		{
			if (v.k)
			{
				return;
			}
			eDW.RGB changeEvent = new eDW.RGB(this, nodeLayout, oldX, oldY, oldZ, newX, newY, newZ);
			eDe[] listeners = new eDe[v.u];
			((WG) v).F(listeners);
			for (int i = 0; i < listeners.Length; i++)
			{
				listeners[i].y(changeEvent);
			}
		}

		private void Y(TK graph)
		{
			WB nodes = graph.VD();
			while (nodes.Q)
			{
				WC node = nodes.f;
				N.U(node, aP(node));
				nodes.L();
			}
			K = 0.9 * I;
			A = 0.81 * I;
			q();
		}

		/// <summary>
		/// Builds one RFN per edge; the RFN constructor looks up both endpoint records in N, so
		/// node records must already be stored.
		/// </summary>
		private void m(TK graph)
		{
			Wm edges = graph.VA();
			while (edges.Q)
			{
				Wv edge = edges.M;
				M.U(edge, w(edge));
				edges.L();
			}
		}

		/// <summary>
		/// Advances the counter that de reports, then rebuilds the aggregates so that U runs
		/// against current sums.
		/// </summary>
		protected internal void o()
		{
			J = J + 1;
			s();
			U();
		}

		private RFN w(Wv edge)
		{
			return new RFN(this, edge);
		}

		private void s()
		{
			I = D.d;
			K = 0.0;
			A = 0.0;
			V.RK();
			B.RK();
			WB nodes = D.VD();
			for (; nodes.Q; nodes.L())
			{
				WC node = nodes.f;
				RFp nodeLayout = (RFp) N.U(node);
				if (nodeLayout == null)
				{
					nodeLayout = aP(node);
					N.U(node, nodeLayout);
				}
				double weight = nodeLayout.h6();
				K += weight;
				A += weight * weight;
				eea position = nodeLayout.h0();
				V.aJ(position);
				double x = position.ex();
				// B holds per-axis sums of squares; x positions 3 and 4 add 9 and then 16, giving
				// 25.
				B.ey(B.ex() + x * x);
				double y = position.ez();
				B.e0(B.ez() + y * y);
				double z = position.e1();
				B.e2(B.e1() + z * z);
			}
			// R depends on the finished K and I, so it is refreshed only after the loop.
			q();
		}
		
		protected RFp aP(WC node)
		{
			return new RFp(this, node);
		}

		
		
		public int de()
		{
			return J;
		}

		
		/// <summary>
		/// Passes the graph's A count, the weight sum and the sum of squared weights to eTW.E; dg,
		/// dh and di do the same per axis with V and B.
		/// </summary>
		public double df()
		{
            return eTW.E(((zaldaNia.jalsaTro.Algorithms.Graph) D).A, K, A);
		}

		public double dg()
		{
            return eTW.E(((zaldaNia.jalsaTro.Algorithms.Graph) D).A, V.ex(), B.ex());
		}

		public double dh()
		{
            return eTW.E(((zaldaNia.jalsaTro.Algorithms.Graph) D).A, V.ez(), B.ez());
		}

		public double di()
		{
            return eTW.E(((zaldaNia.jalsaTro.Algorithms.Graph) D).A, V.e1(), B.e1());
		}

		internal void q()
		{
			// Mean weight: four nodes totalling 3.6 give R = 0.9. With no nodes R is 0 rather than
			// NaN.
			R = (I>0)? K / I : 0;
		}

		

        public int RV()
        {
            return I;
        }


		/// <summary>
		/// Returns the same u object on every call, overwritten in place, so a caller that keeps it
		/// sees it change on the next call.
		/// </summary>
		public eea dj()
		{
			u.ey(dk());
			u.e0(dl());
			u.e2(dm());
			return u;
		}

		
		
		public double dk()
		{
			// Mean x: positions 10 and 30 give V.x = 40 and I = 2, so 20. With no nodes the result
			// is 0.
			return (I>0)? V.ex() / I : 0;
		}

		public double dl()
		{
			return (I>0)? V.ez() / I : 0;
		}

		public double dm()
		{
			return (I>0)? V.e1() / I : 0;
		}

		public eeJ ag(WC node)
		{
			return (eeJ) N.U(node);
		}

		public RFp aO(WC node)
		{
			return (RFp) N.U(node);
		}

		/// <summary>
		/// Writes each center back as the bounds' top-left corner: center (100, 50) with width 40
		/// and height 20 becomes (80, 40). The z coordinate is not written.
		/// </summary>
		public void gN()
		{
			WB nodes = D.VD();
			while (nodes.Q)
			{
				WC node = nodes.f;
				RFp nodeLayout = aO(node);
				DW bounds = D.PM(node);
				bounds.c(nodeLayout.h1() - bounds.O / ((double) 2), nodeLayout.h2() - bounds.m / ((double) 2));
				nodes.L();
			}
		}

        internal int go()
		{
			return bpv;
		}

		public TK @do()
		{
			return D;
		}

		public double dp()
		{
			return R;
		}

        /// <summary>
        /// Ratio of the y value from dh to the x value from dg; the two doublings cancel. Because
        /// this is double division, a zero from dg gives infinity or NaN, not an exception.
        /// </summary>
        public double gU()
        {
            double spreadY = dh() * 2;
            double spreadX = dg() * 2;
            return spreadY / spreadX;
        }

        public eTe ah(Wv edge)
        {
            return (eTe) M.U(edge); 
        }

        public RFN aO(Wv edge)
        {
            return (RFN) M.U(edge);
        }

        /// <summary>
        /// Rejects any graph other than the one given at construction, returns both maps to it and
        /// clears D, N and M; any later call that reaches them throws NullReferenceException.
        /// </summary>
        public void q(TK graph)
        {
            if (graph != D)
            {
                throw new InvalidOperationException();
            }
            graph.ra(N);
            N = null;
            graph.rD(M);
            M = null;
            D = null;
        }

        /// <summary>
        /// Change listeners called by G.
        /// </summary>
        private WU v;

        /// <summary>
        /// Scratch vector returned by dj.
        /// </summary>
        private eei u;

        /// <summary>
        /// Per-axis sums of node positions.
        /// </summary>
        private eei V;

        /// <summary>
        /// Per-axis sums of squared coordinates.
        /// </summary>
        private eei B;
        protected int J;

        /// <summary>
        /// Node count taken from D.d in s; the divisor for every mean.
        /// </summary>
        private int I;

        private int bpv;

        /// <summary>
        /// Sum of node weights.
        /// </summary>
        private double K;

        /// <summary>
        /// Sum of squared node weights.
        /// </summary>
        private double A;

        private double R;

        private TK D;

        /// <summary>
        /// Node-to-RFp map; M is the edge-to-RFN map.
        /// </summary>
        private WR N;

        private WO M;
     
		
		
		
		/// <summary>
		/// Layout record for one node. Changes to its center or weight must go through these
		/// methods so the owner's sums stay current; h0 returns the live position object, not a
		/// copy.
		/// </summary>
		public sealed class RFp:eeJ
		{

			/// <summary>
			/// owner is assigned first because o reads owner.D to seed size and center from the
			/// node's bounds.
			/// </summary>
			internal RFp(eeC owner, WC node)
			{
                this.owner = owner;
				position = new eWT();
				force = new eWT();
				this.node = node;
				o();
			}

            public bool hw()
            {
                return !(partner == null);
            }

            public bool hx()
            {
                // True only when both flag bits 1 and 2 are set.
                return flags == 3;
            }

            /// <summary>
            /// Sets or clears bit 2; masking with -3 keeps every other bit, so flags 3 becomes 1.
            /// </summary>
            public void b(bool enabled)
            {
                if (enabled)
                {
                    flags = (short) (flags|2);
                    return;
                }
                flags = (short) (flags & -3);
            }

            public eeJ hy()
            {
                return partner;
            }

            public void a(eeJ other)
            {
                partner = other;
            }

            public bool hz()
            {
                // True when either flag bit is set.
                return !(flags == 0);
            }

            /// <summary>
            /// Sets or clears bit 1; masking with -2 clears only the lowest bit, so 3 becomes 2.
            /// </summary>
            public void a(bool enabled)
            {
                if (enabled)
                {
                    flags = (short) (flags | 1);
                    return;
                }
                flags = (short) (flags & -2);
            }


			/// <summary>
			/// Reloads size and center from the graph's bounds: left q = 10 with width O = 40 gives
			/// x = 30. z is set to 0.
			/// </summary>
			public void o()
			{
				DW bounds = owner.D.PM(node);
				T(bounds.O,bounds.m);
				E(bounds.q + bounds.O / ((double) 2), bounds.C + bounds.m / ((double) 2), 0);
			}

			public void T(double newWidth, double newHeight)
			{
				width = newWidth;
				height = newHeight;
				UpdateRadius();
			}

			/// <summary>
			/// Average of half-width and half-height: 40 by 20 gives 15.
			/// </summary>
			private void UpdateRadius()
			{
				radius = (width + height) / 4;
			}

			/// <summary>
			/// Restores the size-derived radius after a(double) has overridden it.
			/// </summary>
			public void A()
			{
				UpdateRadius();
			}

			/// <summary>
			/// Patches the sums by the difference instead of rescanning: moving x from 2 to 5 adds
			/// 3 to V.x and 25 - 4 = 21 to B.x.
			/// </summary>
			private void UpdateXSums(double oldValue, double newValue)
			{
                owner.V.ey(owner.V.ex() - oldValue + newValue);
				owner.B.ey(owner.B.ex() + (newValue * newValue - oldValue * oldValue));
			}

			private void UpdateYSums(double oldValue, double newValue)
			{
				owner.V.e0(owner.V.ez() - oldValue + newValue);
				owner.B.e0(owner.B.ez() + (newValue * newValue - oldValue * oldValue));
			}

			private void UpdateZSums(double oldValue, double newValue)
			{
				owner.V.e2(owner.V.e1() - oldValue + newValue);
				owner.B.e2(owner.B.e1() + (newValue * newValue - oldValue * oldValue));
			}

			/// <summary>
			/// The old coordinates are saved first because the event needs them. Each axis sum is
			/// patched before that coordinate is written, since the patch reads the old value. The
			/// event fires once, after all three axes have changed.
			/// </summary>
			public void E(double x, double y, double z)
			{
				double oldX = position.ex();
				double oldY = position.ez();
				double oldZ = position.e1();
				UpdateXSums(position.ex(), x);
				position.ey(x);
				UpdateYSums(position.ez(), y);
				position.e0(y);
				UpdateZSums(position.e1(), z);
				position.e2(z);
				owner.G(this, oldX, oldY, oldZ, x, y, z);
			}

			
			public eea h0()
			{
				return position;
			}

			
			public void c(eea value)
			{
				E(value.ex(), value.ez(), value.e1());
			}

			
			
			/// <summary>
			/// Single-axis setter; the event repeats the unchanged y and z as both old and new
			/// values. f and b(double) do the same for y and z.
			/// </summary>
			public void g(double x)
			{
				double oldX = position.ex();
				UpdateXSums(position.ex(), x);
				position.ey(x);
				owner.G(this, oldX, position.ez(), position.e1(), x, position.ez(), position.e1());
			}

			
			public void f(double y)
			{
				double oldY = position.ez();
				UpdateYSums(position.ez(), y);
				position.e0(y);
				owner.G(this, position.ex(), oldY, position.e1(), position.ex(), y, position.e1());
			}

			
			public void b(double z)
			{
				double oldZ = position.e1();
				UpdateZSums(position.e1(), z);
				position.e2(z);
				owner.G(this, position.ex(), position.ez(), oldZ, position.ex(), position.ez(), z);
			}

			
			public double h1()
			{
				return position.ex();
			}

			
			
			public double h2()
			{
				return position.ez();
			}

			
			public double h3()
			{
				return position.e1();
			}

			
			
			public double h4()
			{
				return height;
			}

			
			
			public double h5()
			{
				return width;
			}

			
			
			public double h6()
			{
				return weight;
			}

			
            /// <summary>
            /// Sums are patched before the field is written, so the old weight is still available.
            /// </summary>
            public void e(double value)
			{
				UpdateWeightSums(weight, value);
				weight = value;
			}

			/// <summary>
			/// Changing the weight from 0.9 to 1.5 adds 0.6 to K and 2.25 - 0.81 = 1.44 to A, and
			/// then R is recomputed.
			/// </summary>
			private void UpdateWeightSums(double oldValue, double newValue)
			{
				owner.K += newValue - oldValue;
				owner.A += newValue * newValue - oldValue * oldValue;
				owner.q();
			}

			public void s()
			{
				force.RK();
			}

			
			public eea h7()
			{
				return force;
			}

			public void d(eea value)
			{
				force.aJ(value);
			}

			/// <summary>
			/// Moves by adding the offset to each axis, going through E so the sums and the event
			/// stay in step.
			/// </summary>
			public void b(eea offset)
			{
				E(offset.ex() + position.ex(), offset.ez() + position.ez(), offset.e1() + position.e1());
			}

			public void a(eea value)
			{
				E(value.ex(), value.ez(), value.e1());
			}

			
            public WC h8()
            {
                return node;
            }

            
            
            public double h9()
            {
                return stateValue;
            }

            public void d(double value)
            {
                stateValue = value;
            }

            
            public double ia()
            {
                return radius;
            }

            /// <summary>
            /// Overrides the radius directly; the next T or A replaces it with the size-derived
            /// value.
            /// </summary>
            public void a(double value)
            {
                radius = value;
            }

            
            
            public double ib()
            {
                return extraValue;
            }

            public void c(double value)
            {
                extraValue = value;
            }

            
            
            /// <summary>
            /// Low x edge, from center and width; id, ie and if give the high x, low y and high y
            /// edges the same way.
            /// </summary>
            public double ic()
            {
                return h1() - width / ((double) 2);
            }

            
            public double id()
            {
                return h1() + width / ((double) 2);
            }

            
            public double ie()
            {
                return h2() - height / ((double) 2);
            }

            
            public double @if()
            {
                return h2() + height / ((double) 2);
            }

			/// <summary>
			/// Returns force typed as the mutable eei.
			/// </summary>
			internal eei q()
			{
				return force;
			}

			

			private eei position;

			private double width;

			private double height;

			private eei force;

			private WC node;

			private double stateValue;

			private double radius;

			private eeJ partner;

			private short flags;

			private double extraValue;
            
            private readonly eeC owner;
			
			/// <summary>
			/// Default weight, the value behind Y's 0.9 and 0.81 factors.
			/// </summary>
			private double weight = 0.9;
		}

        #region Nested type: RFN

        /// <summary>
        /// Layout record for one edge, tying its two endpoint node records to a preferred length.
        /// </summary>
        public sealed class RFN : eTe
        {
            /// <summary>
            /// Endpoint records are looked up once here, so both must already be in N; a record
            /// stored later for the same node is not seen.
            /// </summary>
            internal RFN(eeC owner, Wv edge)
            {
                this.owner = owner;
                delta = new eWT();
                this.edge = edge;
                source = owner.aO(edge.c);
                target = owner.aO(edge.M);
            }

            public double al()
            {
                return length;
            }

            public void a(double value)
            {
                length = value;
            }

            /// <summary>
            /// Center-to-center distance that leaves a gap of length between the node radii: radii
            /// 15 and 10 with length 50 give 75.
            /// </summary>
            public double am()
            {
                return source.ia()+target.ia()+length;
            }

            public Wv a()
            {
                return edge;
            }

            public WC w()
            {
                return edge.c;
            }

            public WC m()
            {
                return edge.M;
            }
            
			internal RFp o()
			{
				return source;
			}

			internal RFp s()
			{
				return target;
			}

			

			private Wv edge;

			private RFp source;

			private RFp target;

			private eei delta;

            private readonly eeC owner;
			
			private double length = 50;

			
            public eeJ an()
            {
                return source;
            }

            public eeJ ao()
            {
                return target;
            }


			/// <summary>
			/// Writes the vector between the two endpoint positions into the delta field with Rh,
			/// then returns iB.Wj.W applied to delta.RW(). Calls on one record share delta.
			/// </summary>
			public double G()
			{
				eea sourcePosition = source.h0();
				sourcePosition.Rh(target.h0(), delta);
				return iB.Wj.W(delta.RW(), 'ʢ', 715);
			}
        }
        #endregion
	}
}
