/*
 * Keeps a list of rectangular routing bounds (NrH) and moves a shared DqL cursor (locals) onto
 * their edges. Each NrH is built from one or two points plus a margin N, and its edges are the
 * points' coordinates widened by N. The int-index methods look up a bound and may swap in a copy
 * whose margin is 20.0. They then pass it to the NrH overloads, which set one argument of locals.n
 * to an edge and take the other from locals. Nrt seeds the list with one transformed node point,
 * and NrV seeds it with two boxes taken from the corners of two DqL layers.
 */
namespace S
{
	abstract class DPb
	{
		protected eI routingBounds;

		protected DqL locals;

		protected DPb (DqL locals) : base ()
		{
			this.routingBounds = new KD ();
			this.locals = locals;
		}

		/// <summary>
		/// Only bounds that have a first point are accepted. A one-point bound counts as complete
		/// and gives a box of width and height 2N around that point.
		/// </summary>
		internal virtual void Vy (DPb.NrH rb)
		{
			if (!rb.H ()) {
				throw new System.ArgumentException ("RoutingBound is not complete " + rb);
			}
			this.routingBounds.Add (rb);
		}

		internal virtual DPb.NrH o (int index)
		{
			return (DPb.NrH)this.routingBounds.A (index);
		}

		/// <summary>
		/// With layered set, the stored bound is left unchanged and a copy with margin 20.0 is
		/// returned, sharing its points. The copy's margin replaces the original margin rather than
		/// adding to it.
		/// </summary>
		private DPb.NrH H (int index, bool layered)
		{
			DPb.NrH rb = o (index);
			if (layered) {
				rb = rb.Vj (20.0);
			}
			return rb;
		}

		internal virtual int Q ()
		{
			return this.routingBounds.c;
		}

		/// <summary>
		/// The Dj takes the bound's lower b edge (Z) in its first slot and the current locals
		/// values from f and g in the others. Vy(int) below puts the upper b edge (J) in the second
		/// slot instead.
		/// </summary>
		public virtual Dj VG (int index)
		{
			return H (o (index));
		}

		private Dj H (DPb.NrH rb)
		{
			return new Dj (rb.Z (), f (), g ());
		}

		public virtual Dj Vy (int index)
		{
			return P (o (index));
		}

		private Dj P (DPb.NrH rb)
		{
			return new Dj (f (), rb.J (), g ());
		}

		/// <summary>
		/// The int overloads lead to NrH overloads with different names. VV(int) reaches VV(NrH),
		/// the upper a edge. VT(int) reaches VG(NrH), the lower a edge. Vx(int) reaches VT(NrH),
		/// the lower b edge, and U(int) reaches Vx(NrH), the upper b edge. Each two-argument form
		/// does the same with the optional 20.0 margin.
		/// </summary>
		internal virtual void VV (int index)
		{
			this.VV (H (index, false));
		}

		internal virtual void P (int index, bool layered)
		{
			this.VV (H (index, layered));
		}

		internal virtual void VV (DPb.NrH rb)
		{
			J (rb.W ());
		}

		internal virtual void VT (int index)
		{
			this.VG (H (index, false));
		}

		internal virtual void M (int index, bool layered)
		{
			this.VG (H (index, layered));
		}

		internal virtual void VG (DPb.NrH rb)
		{
			J (rb.P ());
		}

		internal virtual void Vx (int index)
		{
			this.VT (H (index, false));
		}

		internal virtual void B (int index, bool layered)
		{
			this.VT (H (index, layered));
		}

		internal virtual void VT (DPb.NrH rb)
		{
			W (rb.Z ());
		}

		internal virtual void U (int index)
		{
			this.Vx (H (index, false));
		}

		internal virtual void W (int index, bool layered)
		{
			this.Vx (H (index, layered));
		}

		internal virtual void Vx (DPb.NrH rb)
		{
			W (rb.J ());
		}

		/// <summary>
		/// W passes d as the second argument of locals.n and keeps the first from g (locals.E). J
		/// below passes d as the first argument and keeps the second from f (locals.Q).
		/// </summary>
		private void W (double d)
		{
			locals.n (g (), d);
		}

		private void J (double d)
		{
			locals.n (d, this.f ());
		}

		protected virtual double g ()
		{
			return locals.E ();
		}

		protected virtual double f ()
		{
			return locals.Q ();
		}

		internal sealed class NrH
		{
			private DR o;
			private DR crq;
			private double N;

			internal NrH ()
			{
			}

			internal NrH (DPb.NrH toScale, double s)
			{
				this.N = s;
				this.o = toScale.o;
				this.crq = toScale.crq;
			}

			internal NrH (DR point0)
			{
				this.o = point0;
			}

			/// <summary>
			/// The first call sets o, and a later point that Dnv.e matches to o is ignored. Any
			/// other point becomes crq, and a further unmatched point throws even if it matches
			/// crq.
			/// </summary>
			internal void Vj (DR point)
			{
				if (o == null) {
					o = point;
					return;
				}
				if (Dnv.e<object, object> (o, point, 428, '\u01AA')) {
					return;
				}
				if (crq != null) {
					throw new System.InvalidOperationException ("RoutingBound still has two points assigned");
				}
				crq = point;
			}

			internal DPb.NrH Vj (double s)
			{
				return new DPb.NrH (this, s);
			}

			internal bool H ()
			{
				return o != null;
			}

			internal double M ()
			{
				return N;
			}

			internal double E ()
			{
				// For a single point (10, 5) with N 20, W is 30 and P is -10, so the width E is
				// 40; the height n is likewise 2N. With two points, the edges come from PR.x and
				// DXH.S applied to both points' shifted values.
				return W () - P ();
			}

			internal double W ()
			{
				if (crq == null) {
					return o.a_ + N;
				}
				return PR.x (o.a_ + this.N, crq.a_ + N, 913, 1015);
			}

			internal double P ()
			{
				if (crq == null) {
					return o.a_ - N;
				}
				return DXH.S (o.a_ - this.N, crq.a_ - N, '\u0336', 819);
			}

			internal double n ()
			{
				return J () - Z ();
			}

			internal double J ()
			{
				if (crq == null) {
					return o.b_ + N;
				}
				return PR.x (o.b_ + this.N, crq.b_ + N, 375, 273);
			}

			internal double Z ()
			{
				if (crq == null) {
					return o.b_ - N;
				}
				return DXH.S (o.b_ - this.N, crq.b_ - N, '\u0301', 772);
			}

			internal DR HA ()
			{
				return crq;
			}

			internal DR HH ()
			{
				return o;
			}

			public override bool Equals (object obj)
			{
				// Only the two points are compared and the margin N is ignored, so a widened copy
				// from Vj(double) equals its source. This matches GetHashCode, which also leaves N
				// out.
				if ((object)this == obj) {
					return true;
				}
				if (obj == null || DLP.NXB.M<object> (this, 655, 640) != DLP.NXB.M<object> (obj, 114, 98)) {
					return false;
				}
				DPb.NrH that = (DPb.NrH)obj;
				bool differs = this.o != null ? !Dnv.e<object, object> (this.o, that.o, 196, '\u00C2') : that.o != null;
				if (differs) {
					return false;
				}
				differs = this.crq != null ? !Dnv.e<object, object> (this.crq, that.crq, 689, '\u02B7') : that.crq != null;
				return !differs;
			}

			public override int GetHashCode ()
			{
				int result = ((this.o != null) ? this.o.GetHashCode () : 0);
				result = 29 * result + ((this.crq != null) ? this.crq.GetHashCode () : 0);
				return result;
			}

			public override string ToString ()
			{
				object[] parts = new object[9];
				parts[0] = "RoutingBound{point0=";
				parts[1] = this.o;
				parts[2] = ", point1=";
				parts[3] = this.crq;
				parts[4] = " | width=";
				parts[5] = E ();
				parts[6] = ", height=";
				parts[7] = n ();
				parts[8] = "}";
				return DLP.NXB.n (parts, 614, 617);
			}

		}

		internal sealed class Nrt: DPb
		{
			private DR crr;
			private Ra crs;
			private bool A;

			/// <summary>
			/// The constructor calls SR on the node's Ra, then maps the node's Ux point through
			/// DPz.P with rf. It seeds the list with a one-point bound on a new DR built from that
			/// point's values, not on crr itself.
			/// </summary>
			internal Nrt (DPz.Nrr rf, KX layoutCtx, Dz node, DqL newLocals) : base (newLocals)
			{
				this.crs = layoutCtx.OC (node);
				this.crs.SR ();
				this.crr = DPz.P (rf, layoutCtx.Ux (node));
				DPb.NrH nrh = new DPb.NrH ();
				nrh.Vj (new DR (this.crr.a_, this.crr.b_));
				this.Vy (nrh);
			}

			internal DR o ()
			{
				return this.crr;
			}

			/// <summary>
			/// This may run once per instance: the flag A makes a second call throw, and that
			/// includes calling X after M. It calls locals.D before passing crs to locals.P().B.
			/// </summary>
			internal void M ()
			{
				if (A) {
					throw new System.InvalidOperationException ("TargetPoints already have beend appended");
				}
				locals.D ();
				locals.P ().B (crs);
				A = true;
			}

			public void n ()
			{
				locals.n (this.crr.a_, this.crr.b_);
			}

			/// <summary>
			/// The order is: set locals to the point, append through M, then call locals.v and a
			/// second locals.D.
			/// </summary>
			public void X ()
			{
				n ();
				M ();
				locals.v ();
				locals.D ();
			}
		}

		internal sealed class NrV : DPb
		{
			/// <summary>
			/// This instance has a null locals and an empty bound list.
			/// </summary>
			internal NrV () : base (null)
			{
			}

			/// <summary>
			/// Both boxes use a layer's (X, M) and (L, H) corners, the same accessors DPz.NrK.J
			/// reads as min and max. The first box comes from f and the second from t, and t also
			/// becomes locals.
			/// </summary>
			internal NrV (DqL f, DqL t) : base (t)
			{
				DPb.NrH nrh = new DPb.NrH ();
				nrh.Vj (new DR (f.X (), f.M ()));
				nrh.Vj (new DR (f.L (), f.H ()));
				this.Vy (nrh);
				nrh = new DPb.NrH ();
				nrh.Vj (new DR (t.X (), t.M ()));
				nrh.Vj (new DR (t.L (), t.H ()));
				this.Vy (nrh);
			}
		}

	}
}
