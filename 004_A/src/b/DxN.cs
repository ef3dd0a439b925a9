/*
 * Keeps an indexed list of bounds and turns their edges into points sent to a router through its d
 * method. Each bound (VTi) spans one or two points, optionally widened on every side by a cap, and
 * only bounds with a first point may be added. Each out-helper pairs one edge value from a bound
 * with the router's current P() or S() value for the other argument. VTh seeds the list with one
 * point derived from a graph edge and appends that edge's path at most once; VTy seeds it with one
 * bound from each of two routers.
 */
using System;

namespace B
{
	abstract class DxN
    {
        /// <summary>
        /// Bounds in insertion order; S reads them back by index and casts them to VTi.
        /// </summary>
        protected wR ceg;
        protected DxS ceh;

		protected DxN(DxS bRouter) 
		{
			ceg = new wK();
			this.ceh = bRouter;
		}
		

		internal virtual void FJ(VTi bound)
		{
			// A bound without a first point would make every extent method fail, so it is rejected
			// before it is stored.
			if (!bound.E()) 
			{
				throw new System.ArgumentException("RoutingBound is not complete " + bound);
			}
			ceg.Add(bound);
		}

		internal virtual VTi S(int index)
		{
			return (VTi)ceg.k(index);
		}
		private VTi GetBound(int a_index, bool includeMargin)
		{
			VTi bound = S(a_index);
			// The margin copy keeps the same points with a cap of 20: a single point (5, 10) gives
			// DD 25, Du -15, Dp 30 and Do -10. The stored bound itself is unchanged.
			return includeMargin ? bound.FC(20d) : bound;
		}

		internal virtual int l() 
		{
			return ceg.C;
		}

		public virtual DL Fy(int a_index)
		{
			return CreateFromMinY(S(a_index));
		}
		private DL CreateFromMinY(VTi a_bound)
		{
			// Passes the bound's lowest b value, then the router's S() and P() values.
			return new DL(a_bound.Do(), f(), g());
		}

		public virtual DL FJ(int a_index)
		{
			return CreateFromMaxY(S(a_index));
		}
		private DL CreateFromMaxY(VTi a_bound)
		{
			// Passes the router's S() value, the bound's highest b value, then P().
			return new DL(f(), a_bound.Dp(), g());
		}

		/// <summary>
		/// The int overload and its margin variant resolve the bound, then emit its highest V value
		/// through the VTi overload FW.
		/// </summary>
		internal virtual void FW(int a_index) 
		{
			FW(GetBound(a_index, false));
		}
		internal virtual void l(int a_index, bool a_includeMargin) 
		{
			FW(GetBound(a_index, a_includeMargin));
		}
		internal virtual void FW(VTi a_bound)
		{
			yOut(a_bound.DD());
		}

		/// <summary>
		/// The int overload Fv forwards to the VTi overload Fy, so it emits the lowest V value.
		/// </summary>
		internal virtual void Fv(int a_index) 
		{
			Fy(GetBound(a_index, false));
		}
		internal virtual void t(int a_index, bool a_includeMargin) 
		{
			Fy(GetBound(a_index, a_includeMargin));
		}
		internal virtual void Fy(VTi a_bound)
		{
			yOut(a_bound.Du());
		}

		/// <summary>
		/// Forwards to the VTi overload Fv, emitting the lowest b value.
		/// </summary>
		internal virtual void Fs(int a_index) 
		{
			Fv(GetBound(a_index, false));
		}
		internal virtual void w(int a_index, bool a_includeMargin) 
		{
			Fv(GetBound(a_index, a_includeMargin));
		}
		internal virtual void Fv(VTi a_bound)
		{
			xOut(a_bound.Do());
		}

		/// <summary>
		/// Forwards to the VTi overload Fs, emitting the highest b value.
		/// </summary>
		internal virtual void Sn(int a_index) 
		{
			Fs(GetBound(a_index, false));
		}
		internal virtual void j(int a_index, bool a_includeMargin) 
		{
			Fs(GetBound(a_index, a_includeMargin));
		}
		internal virtual void Fs(VTi a_bound)
		{
			xOut(a_bound.Dp());
		}

		private void xOut(double a_x) 
		{
			// The bound value becomes the second argument of d; the first comes from the router's
			// P().
			ceh.d(g(), a_x);
		}
		private void yOut(double a_y) 
		{
			// The bound value becomes the first argument of d; the second comes from the router's
			// S().
			ceh.d(a_y, f());
		}


		[System.Runtime.CompilerServices.SpecialName]
		protected virtual double g() 
		{
			return ceh.P();
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected virtual double f() 
		{
			return ceh.S();
		}


        /// <summary> A routing bound spanned by up to two points, optionally widened by a cap.
        /// </summary>
        internal sealed class VTi
        {
            private DV first;
            private DV second;
            /// <summary>
            /// Added on both sides of every extent; it stays zero unless it is set through the copy
            /// constructor.
            /// </summary>
            private double cap;

			internal VTi() 
			{
			}

			internal VTi(VTi other, double capValue) 
			{
				this.cap = capValue;
				this.first = other.first;
				this.second = other.second;
			}

			internal VTi(DV point) 
			{
				this.first = point;
			}

			/// <summary>
			/// Fills first, then second. A point equal to first is ignored, but once both are set
			/// any further point throws, even one equal to second.
			/// </summary>
			internal void FC(DV a_other) 
			{
				if (first == null) 
				{
					first = a_other;
				} 
				else if (first.Equals(a_other))
				{
					return;
				}
				else if (second == null) 
				{
					second = a_other;
				}
				else
				{
					throw new System.InvalidOperationException("RoutingBound still has two points assigned");
				}
			}


			internal VTi FC(double a_cap) 
			{
				// The new bound takes a_cap in place of any existing cap and shares the same point
				// references.
				return new VTi(this, a_cap);
			}

			internal bool E() 
			{
				return first != null;
			}


			internal double Y() 
			{
				return cap;
			}

			internal double DN() 
			{
				// Width across V: with points at V=2 and V=8 and cap 1, DD is 9 and Du is 1, so DN
				// is 8.
				return DD() - Du();
			}

			internal double DD() 
			{
				// Requires a first point; with only one point, the extent is that point's value
				// plus the cap.
				return second == null 
					? (first.V + cap) 
					: System.Math.Max(first.V + cap, second.V + cap);
			}

			internal double Du() 
			{
				return second == null 
					? (first.V - cap) 
					: System.Math.Min(first.V - cap, second.V - cap);
			}

			internal double Dw() 
			{
				return Dp() - Do();
			}

			internal double Dp() 
			{
				return second == null
					? (first.b + cap) 
					: System.Math.Max(first.b + cap, second.b + cap);
			}

			internal double Do() 
			{
				return second == null 
					? (first.b - cap) 
					: System.Math.Min(first.b - cap, second.b - cap);
			}

			/// <returns> Returns the second added point.
			/// This method returns <code>null</code> when no second point was added.
			/// This method returns the actually added point without any cap.
			/// </returns>
			internal DV DB()  {
				return second;
			}

			/// <returns> Returns the first added point.
			/// This method returns <code>null</code> when there is no point added yet.
			/// This method returns the actually added point without any cap.
			/// </returns>
			internal DV DM()  {
				return first;
			}


			public override bool Equals(Object other) 
			{
				// The cap is ignored, so a widened copy equals its source, and GetHashCode
				// likewise hashes only the points. Points are compared by slot, so swapping first
				// and second breaks equality.
				return this == other || other != null 
					&& GetType().Equals(other.GetType()) 
					&& HasSamePoints((VTi)other);
			}
			private bool HasSamePoints(VTi a_bound) 
			{
				return !(first == null ? (a_bound.first != null) : !first.Equals(a_bound.first))
					&& !(second == null ? (a_bound.second != null) : !second.Equals(a_bound.second));
			}	

			public override int GetHashCode() 
			{
				int hash = first != null ? first.GetHashCode() : 0;
				hash = 29 * hash + (second != null ? second.GetHashCode() : 0);
				return hash;
			}

			public override System.String ToString() 
			{
				return "RoutingBound{" +
					"point0=" + first +
					", point1=" + second +
					" | width=" + DN() +
					", height=" + Dw() +
					'}';
			}
		}

		internal sealed class VTh : DxN 
		{
			private DV point;
			private VL path;
		
			private bool appended = false;

			internal VTh(Dxa.VTl kind, wa graph, Dz edge, DxS router):base(router) 
			{
				// Ja is called on the edge's path before it is kept for U; the stored bound holds
				// a new DV copied from the derived point.
				path = graph.BT(edge);
				path.Ja();
				this.point = Dxa.t(kind, graph.on(edge));

				VTi bound = new VTi();
				bound.FC(new DV(point.V, point.b));
				FJ(bound);
			}

			internal DV h() 
			{
				return point;
			}


			internal void U() 
			{
				// The path may be appended only once per instance.
				if (appended) 
				{
					throw new System.InvalidOperationException("TargetPoints already have beend appended");
				}
				ceh.HA();
				ceh.HT().E(path);
				appended = true;
			}

			/// <summary> Appends the point to the drawn path.
			/// </summary>
			public void X() 
			{
				ceh.d(point.V, point.b);
			}

			/// <summary> Appends the point, then the target points, and finishes the path.
			/// </summary>
			public void l() 
			{
				// The point is sent before the path is appended, and HJ and HA follow only after
				// both.
				X();
				U();
				ceh.HJ();
				ceh.HA();
			}
		}

        internal sealed class VTy : DxN
        {

            internal VTy()
                : base(null)
            {
            }

            /// <summary>
            /// Output goes through a_other's router. The bounds are a_this's corner pair (HH, Hf)
            /// and (Hc, E) at index 0, then a_other's at index 1; if a pair's points are equal,
            /// that bound keeps one point.
            /// </summary>
            internal VTy(DxS a_this, DxS a_other)
                : base(a_other)
            {
                VTi boundA = new VTi();
                boundA.FC(new DV(a_this.HH(), a_this.Hf()));
                boundA.FC(new DV(a_this.Hc(), a_this.E()));
                FJ(boundA);

                VTi boundB = new VTi();
                boundB.FC(new DV(a_other.HH(), a_other.Hf()));
                boundB.FC(new DV(a_other.Hc(), a_other.E()));
                FJ(boundB);
            }
        }
	}
}
