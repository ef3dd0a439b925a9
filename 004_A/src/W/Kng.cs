/*
 * Keeps an ordered list of bounds and moves the path W to their edges. Each bound (OwI) holds one
 * or two points and a margin, and its edge values come from the points' w and u coordinates
 * shifted by that margin. Index-based methods fetch a stored bound, optionally as a copy with
 * margin 20, and hand it to a bound-based method. That method passes one of the bound's edge
 * values to W.t and takes the other coordinate from W's current values. OwO seeds the list with a
 * target point and can append the target points once; Owq seeds it with the extents of two paths.
 */
using System;
using KlK;
using KYu;
using Qf;
using lM;
using ni;
using qW;
using t;
using yH;
using yY;
using yp;
namespace W
{
	internal abstract class Kng
	{
		/// <summary>
		/// Bounds in insertion order; y(index) casts entries back to OwI and K() reports their
		/// count.
		/// </summary>
		protected sl clu;

		protected Klp W;

		/// <summary>
		/// path may be null, as in Owq's parameterless constructor; the bound list always starts
		/// empty.
		/// </summary>
		protected Kng(Klp path)
		{
			this.clu = new su();
			this.W = path;
		}

		/// <summary>
		/// Rejects a bound with no first point with ArgumentException; a bound with only one point
		/// is accepted.
		/// </summary>
		internal virtual void Rk(Kng.OwI bound)
		{
			if (!bound.w())
			{
				throw new System.ArgumentException(KlJ.r<object, object>("RoutingBound is not complete ", bound, 722, 'ʏ'));
			}
			this.clu.Add(bound);
		}

		internal virtual Kng.OwI y(int index)
		{
			return (Kng.OwI)this.clu.s(index);
		}

		/// <summary>
		/// With widened set, returns a copy whose margin is exactly 20, not the stored margin plus
		/// 20, because the copy constructor takes the new margin and keeps only the points.
		/// </summary>
		private Kng.OwI GetBound(int index, bool widened)
		{
			Kng.OwI bound = this.y(index);
			if (widened)
			{
				bound = bound.RO(20.0);
			}
			return bound;
		}

		internal virtual int K()
		{
			return this.clu.W;
		}

		public virtual Ke RT(int index)
		{
			return this.CreateLowerSegment(this.y(index));
		}

		/// <summary>
		/// Uses the bound's me() value with the current f() and g(); CreateUpperSegment uses f(),
		/// mm() and g() instead.
		/// </summary>
		private Ke CreateLowerSegment(Kng.OwI bound)
		{
			return new Ke(bound.me(), this.f(), this.g());
		}

		public virtual Ke Rk(int index)
		{
			return this.CreateUpperSegment(this.y(index));
		}

		private Ke CreateUpperSegment(Kng.OwI bound)
		{
			return new Ke(this.f(), bound.mm(), this.g());
		}

		/// <summary>
		/// Each index pair (RR/B, Ra/y, RG/M, o/L) differs only in whether the bound is widened;
		/// the bound overload decides which edge value is used.
		/// </summary>
		internal virtual void RR(int index)
		{
			this.RR(this.GetBound(index, false));
		}

		internal virtual void B(int index, bool widened)
		{
			this.RR(this.GetBound(index, widened));
		}

		/// <summary>
		/// Sends the bound's y() value as the first argument of W.t; RT(bound) sends z() the same
		/// way.
		/// </summary>
		internal virtual void RR(Kng.OwI bound)
		{
			this.MoveHorizontally(bound.y());
		}

		internal virtual void Ra(int index)
		{
			this.RT(this.GetBound(index, false));
		}

		internal virtual void y(int index, bool widened)
		{
			this.RT(this.GetBound(index, widened));
		}

		internal virtual void RT(Kng.OwI bound)
		{
			this.MoveHorizontally(bound.z());
		}

		internal virtual void RG(int index)
		{
			this.Ra(this.GetBound(index, false));
		}

		internal virtual void M(int index, bool widened)
		{
			this.Ra(this.GetBound(index, widened));
		}

		/// <summary>
		/// Sends me() as the second argument of W.t; RG(bound) sends mm().
		/// </summary>
		internal virtual void Ra(Kng.OwI bound)
		{
			this.MoveVertically(bound.me());
		}

		internal virtual void o(int index)
		{
			this.RG(this.GetBound(index, false));
		}

		internal virtual void L(int index, bool widened)
		{
			this.RG(this.GetBound(index, widened));
		}

		internal virtual void RG(Kng.OwI bound)
		{
			this.MoveVertically(bound.mm());
		}

		/// <summary>
		/// Keeps g() as the first argument, so only the second coordinate passed to W.t changes.
		/// </summary>
		private void MoveVertically(double y)
		{
			this.W.t(this.g(), y);
		}

		private void MoveHorizontally(double x)
		{
			this.W.t(x, this.f());
		}

		protected virtual double g()
		{
			return this.W.I();
		}

		protected virtual double f()
		{
			return this.W.e();
		}
		/// <summary>
		/// A bound is complete once it has a first point; the second point is optional, and margin
		/// stays 0 unless the copy constructor sets it.
		/// </summary>
		internal sealed class OwI
		{
			private Ki first;

			private Ki second;

			private double margin;

			internal OwI()
			{
			}

			internal OwI(Kng.OwI bound, double margin)
			{
				this.margin = margin;
				this.first = bound.first;
				this.second = bound.second;
			}

			internal OwI(Ki point)
			{
				this.first = point;
			}

			/// <summary>
			/// Fills first, then second; a point that Ke.v matches against first is ignored, and a
			/// third distinct point throws InvalidOperationException.
			/// </summary>
			internal void RO(Ki point)
			{
				if (this.first == null)
				{
					this.first = point;
					return;
				}
				if (!Ke.v<object, object>(this.first, point, 401, 446))
				{
					if (this.second == null)
					{
						this.second = point;
						return;
					}
					throw new System.InvalidOperationException("RoutingBound still has two points assigned");
				}
			}

			internal Kng.OwI RO(double margin)
			{
				return new Kng.OwI(this, margin);
			}

			internal bool w()
			{
				return this.first != null;
			}

			internal double t()
			{
				return this.margin;
			}

			/// <summary>
			/// With one point at w = 100 and margin 20, y() is 120 and z() is 80, so this width is
			/// 40; with margin 0 it is 0.
			/// </summary>
			internal double L()
			{
				return this.y() - this.z();
			}

			internal double y()
			{
				if (this.second == null)
				{
					return this.first.w + this.margin;
				}
				// With two points, each w is shifted by the margin before Qf.aI.m combines them;
				// z() and the u-based methods follow the same pattern.
				return Qf.aI.m(this.first.w + this.margin, this.second.w + this.margin, 'À', 174);
			}

			internal double z()
			{
				if (this.second == null)
				{
					return this.first.w - this.margin;
				}
				return ni.YK.C(this.first.w - this.margin, this.second.w - this.margin, 704, 727);
			}

			internal double mV()
			{
				return this.mm() - this.me();
			}

			internal double mm()
			{
				if (this.second == null)
				{
					return this.first.u + this.margin;
				}
				return Qf.aI.m(this.first.u + this.margin, this.second.u + this.margin, '\u001a', 116);
			}

			internal double me()
			{
				if (this.second == null)
				{
					return this.first.u - this.margin;
				}
				return ni.YK.C(this.first.u - this.margin, this.second.u - this.margin, 299, 316);
			}

			internal Ki mC()
			{
				return this.second;
			}

			internal Ki mO()
			{
				return this.first;
			}

			/// <summary>
			/// Equality and the hash use only the two points and ignore margin, so a widened copy
			/// equals the bound it came from.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (this == obj)
				{
					return true;
				}
				if (obj == null || JH.K<object>(this, 788, '\u0327') != lM.Kp.w<object>(obj, 'ǳ', 432))
				{
					return false;
				}
				Kng.OwI other = (Kng.OwI)obj;
				bool differs = (this.first != null) ? !Ke.v<object, object>(this.first, other.first, 342, 377) : (other.first != null);
				if (differs)
				{
					return false;
				}
				differs = (this.second != null) ? !Ke.v<object, object>(this.second, other.second, 531, 572) : (other.second != null);
				return !differs;
			}

			public override int GetHashCode()
			{
				int num = (this.first != null) ? Qf.aO.J<object>(this.first, 652, 694) : 0;
				num = 29 * num + ((this.second != null) ? Qf.aO.J<object>(this.second, 325, 383) : 0);
				return num;
			}

			public override string ToString()
			{
				return nu.Q(new object[]
				{
					"RoutingBound{point0=",
					this.first,
					", point1=",
					this.second,
					" | width=",
					this.L(),
					", height=",
					this.mV(),
					"}"
				}, 'ƅ', 449);
			}
		}
		/// <summary>
		/// Its single stored bound is the target point with margin 0; targetPoints is the layout's
		/// point list for the edge.
		/// </summary>
		internal sealed class OwO : Kng
		{
			private Ki targetPoint;

			private HX targetPoints;

			private bool appended;

			internal OwO(Knz.OwJ orientation, sv layout, Kz edge, Klp path) : base(path)
			{
				this.targetPoints = layout.Hi(edge);
				this.targetPoints.pn();
				// Maps the layout's tD point through Knz.L with this orientation; the bound below
				// gets its own Ki copy of it.
				this.targetPoint = Knz.L(orientation, layout.tD(edge));
				Kng.OwI bound = new Kng.OwI();
				bound.RO(new Ki(this.targetPoint.w, this.targetPoint.u));
				this.Rk(bound);
			}

			internal Ki w()
			{
				return this.targetPoint;
			}

			/// <summary>
			/// Runs only once per instance; a second call, including one made through L(), throws.
			/// </summary>
			internal void t()
			{
				if (this.appended)
				{
					throw new System.InvalidOperationException("TargetPoints already have beend appended");
				}
				this.W.ce();
				this.W.cI().L(this.targetPoints);
				this.appended = true;
			}

			public void v()
			{
				this.W.t(this.targetPoint.w, this.targetPoint.u);
			}

			/// <summary>
			/// Order: move W to the target point, append the target points, then call cc and ce on
			/// W.
			/// </summary>
			public void L()
			{
				this.v();
				this.t();
				this.W.cc();
				this.W.ce();
			}
		}
		/// <summary>
		/// Index 0 spans the corners (P, y) and (L, t) of source, and index 1 the same corners of
		/// path.
		/// </summary>
		internal sealed class Owq : Kng
		{
			internal Owq() : base(null)
			{
			}

			internal Owq(Klp source, Klp path) : base(path)
			{
				Kng.OwI bound = new Kng.OwI();
				bound.RO(new Ki(source.P(), source.y()));
				bound.RO(new Ki(source.L(), source.t()));
				this.Rk(bound);
				bound = new Kng.OwI();
				bound.RO(new Ki(path.P(), path.y()));
				bound.RO(new Ki(path.L(), path.t()));
				this.Rk(bound);
			}
		}
	}
}
