/*
 * Places a node's children in two groups against the node's own bounds, and can regroup the graph
 * around two dummy nodes. H takes the first a.H/2 children from N and the list from k, and shifts
 * each child so chosen bounds line up with the node's; alignment picks which bounds are used. Amp,
 * created by ng, rewires the graph: nw moves each group's edges onto a fresh dummy tagged with a
 * marker, and si moves them back and passes the dummies to Graph.r, so nw must run before si.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace l
{
	public partial class nUy : neM
	{
		/// <summary>
		/// Set on the dummies in Amp.nw. w returns firstMarker and E returns secondMarker.
		/// </summary>
		private readonly VH firstMarker;

		private readonly VH secondMarker;

		/// <summary>
		/// Only 0 versus non-zero is told apart in H; exposed as nUB through I.
		/// </summary>
		private sbyte alignment = 0;

		public nUy(neM.AEX a, VH b, VH c) : base(a)
		{
			this.firstMarker = b;
			this.secondMarker = c;
		}

		public override Ve ng(VM a, pn b, DH c)
		{
			return new nUy.Amp(this, b, c);
		}

		public override void pV(DH a, pp b)
		{
		}

		public override VM.Adg H(DD a, DD b, pn c, DH d, VC e)
		{
			if (d.H == 0)
			{
				return (VM.Adg)a.l(d);
			}
			// These shared fields are set from the arguments and a fresh DB before Y and L run,
			// and are not reset afterwards.
			cjb = a;
			cja = b;
			ciy = c;
			cjc = new DB();
			neC g = Y(d);
			double minX = g.d();
			double minY = g.J();
			double maxX = g.q();
			double top = g.I();
			double right = g.o();
			double bottom = g.k();
			DO firstHalf = N(d);
			DO secondHalf = k(d);
			// With alignment 0, the child's d() is lined up to minX and its k() to bottom; for
			// example, childBounds.d() = 5 and minX = 20 give BW(15). Otherwise its o() goes to
			// right and its J() to minY.
			for (int i = 0; i < firstHalf.i; i++)
			{
				DH child = (DH)firstHalf.M(i);
				neC childShape = L(child);
				neC childBounds = Y(child);
				if (this.alignment == 0)
				{
					childShape.BW(-childBounds.d() + minX);
					childShape.u(-childBounds.k() + bottom);
				}
				else
				{
					childShape.BW(-childBounds.o() + right);
					childShape.u(-childBounds.J() + minY);
				}
				g.wf(childShape);
			}
			for (int j = 0; j < secondHalf.i; j++)
			{
				DH child = (DH)secondHalf.M(j);
				neC childShape = L(child);
				neC childBounds = Y(child);
				// The second group uses q() against maxX in place of d() when alignment is 0, and
				// I() against top in place of J() otherwise.
				if (this.alignment == 0)
				{
					childShape.BW(-childBounds.q() + maxX);
					childShape.u(-childBounds.k() + bottom);
				}
				else
				{
					childShape.BW(-childBounds.o() + right);
					childShape.u(-childBounds.I() + top);
				}
				g.wf(childShape);
			}
			g.PP();
			return g.Pt();
		}

		/// <summary>
		/// Returns the first a.H / 2 children in edge order: the first 2 when a.H = 5, and none
		/// when a.H = 1.
		/// </summary>
		protected internal virtual DO N(DH a)
		{
			DO dO = new DO();
			int num = a.H / 2;
			int num2 = 0;
			Dp dp = a.b;
			while (dp != null)
			{
				if (num2 >= num)
				{
					break;
				}
				dO.Add(dp.A);
				num2++;
				dp = dp.Q;
			}
			return dO;
		}

		/// <summary>
		/// Both gR and Oj throw ArgumentException if called.
		/// </summary>
		protected override VC gR(DH a)
		{
			throw new System.ArgumentException("Should not reach");
		}

		protected override neC Oj(DH a, VC b)
		{
			throw new System.ArgumentException("Should not reach");
		}

		public virtual nUB I
		{
			get
			{
				return (nUB)this.alignment;
			}
			set
			{
				this.alignment = (sbyte)value;
			}
		}

		public virtual VH E
		{
			get
			{
				return this.secondMarker;
			}
		}

		public virtual VH w
		{
			get
			{
				return this.firstMarker;
			}
		}

		private sealed class Amp : Ve
		{
			private pn graph;

			private DH node;

			/// <summary>
			/// Created in nw and read in si, so calling si first dereferences null.
			/// </summary>
			private DH firstDummy;

			private DH secondDummy;

			private readonly nUy owner;

			internal Amp(nUy a, pn b, DH c)
			{
				this.owner = a;
				this.graph = b;
				this.node = c;
			}

			public void nw(pp a, pp b, pp c)
			{
				pj layout = this.graph.nU(this.node);
				this.firstDummy = this.graph.F();
				pj firstLayout = this.graph.nC(this.firstDummy);
				firstLayout.K(layout.d, layout.A);
				firstLayout.a(layout.E, layout.w);
				a.U(this.firstDummy, this.owner.firstMarker);
				this.secondDummy = this.graph.F();
				pj secondLayout = this.graph.nC(this.secondDummy);
				secondLayout.K(layout.d, layout.A);
				secondLayout.a(layout.E, layout.w);
				a.U(this.secondDummy, this.owner.secondMarker);
				DO firstHalf = this.owner.N(this.node);
				DO secondHalf = this.owner.k(this.node);
				// Each child's edge, found with node.I(child), is re-attached through graph.f to
				// start at its group's dummy, and graph.U then joins node to both dummies.
				DM firstCursor = firstHalf.P();
				while (firstCursor.r)
				{
					DH child = firstCursor.c;
					Dp edge = this.node.I(child);
					this.graph.f(edge, this.firstDummy, edge.A);
					firstCursor.e();
				}
				DM secondCursor = secondHalf.P();
				while (secondCursor.r)
				{
					DH child = secondCursor.c;
					Dp edge = this.node.I(child);
					this.graph.f(edge, this.secondDummy, edge.A);
					secondCursor.e();
				}
				this.graph.U(this.node, this.firstDummy);
				this.graph.U(this.node, this.secondDummy);
			}

			public void si()
			{
				// The next edge is read before dp is handed to f, so the walk does not use dp.Q
				// after dp is attached to this.node. graph is cast to Graph below, so a pn that is
				// not a Graph throws InvalidCastException.
				Dp dp = this.firstDummy.b;
				while (dp != null)
				{
					Dp dp2 = dp.Q;
					this.graph.f(dp, this.node, dp.A);
					dp = dp2;
				}
				((Graph)this.graph).r(this.firstDummy);
				Dp dp3 = this.secondDummy.b;
				while (dp3 != null)
				{
					Dp dp4 = dp3.Q;
					this.graph.f(dp3, this.node, dp3.A);
					dp3 = dp4;
				}
				((Graph)this.graph).r(this.secondDummy);
			}
		}
	}
}
