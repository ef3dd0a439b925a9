/*
 * Keeps an ordered list of bounds beside an HCj path d and moves the path onto an edge of a chosen
 * bound. A pKl bound holds one or two points and a margin that widens it on every side, and kb
 * appends a bound only if it has a point. Each move method picks a bound by index, optionally as a
 * copy with margin 20. It takes one of the four edge values of that bound and passes it to d.i
 * along with f() or g(). pKw starts its list from one point of an edge and can pass graph.gX's
 * list to d.ti().L, while pKJ starts with two bounds taken from the extents of two HCj paths.
 */
using System.Runtime.CompilerServices;
namespace E
{
	internal abstract class HCv
	{
		internal sealed class pKl
		{
			private Ha first;
			private Ha second;
			private double margin;
			
			internal pKl()
			{
			}
			
			/// <summary>
			/// The margin is replaced, not added: enlarging a bound with margin 5 by 20 gives
			/// margin 20. The point references are shared with the source bound.
			/// </summary>
			internal pKl(pKl source, double enlargement)
			{
				margin = enlargement;
				first = source.first;
				second = source.second;
			}
			
			internal pKl(Ha point)
			{
				first = point;
			}
			
			/// <summary>
			/// The first call fills first. A later point goes to second only when HHM.X on first
			/// and that point is false, so a point that passes the check is ignored. A third point
			/// that fails the check throws, so a bound never holds more than two points.
			/// </summary>
			internal void Wg(Ha point)
			{
				if (first == null)
				{
					first = point;
				}
				else if (!HHM.X<object, object>(first, point, 825, 840))
				{
					if (second != null)
					{
						throw new System.InvalidOperationException("RoutingBound still has two points assigned");
					}
					second = point;
				}
			}
			
			internal pKl Wg(double enlargement)
			{
				return new pKl(this, enlargement);
			}
			
			internal bool B()
			{
				return first != null;
			}
			
			internal double w()
			{
				return margin;
			}
			
			/// <summary>
			/// With one point the width is (m + margin) - (m - margin), which is twice the margin,
			/// so one point with margin 20 gives 40. With two points, RP and RR each combine both
			/// points through HHM.d.
			/// </summary>
			internal double D()
			{
				return RP() - RR();
			}
			
			internal double RP()
			{
				return second == null ? first.m + margin : HHM.d(first.m + margin, second.m + margin, 396, 510);
			}
			
			internal double RR()
			{
				return second == null ? first.m - margin : HHM.d(first.m - margin, second.m - margin, 462, 447);
			}
			
			internal double Rj()
			{
				return Ru() - Rh();
			}
			
			internal double Ru()
			{
				return second == null ? first.t + margin : HHM.d(first.t + margin, second.t + margin, 340, 294);
			}
			
			internal double Rh()
			{
				return second == null ? first.t - margin : HHM.d(first.t - margin, second.t - margin, 691, 706);
			}
			
			internal Ha RX()
			{
				return second;
			}
			
			internal Ha RV()
			{
				return first;
			}
			
			/// <summary>
			/// After the type check only the two points are compared and margin never is.
			/// GetHashCode also leaves margin out, computing 29 * h(first) + h(second) with 0 for a
			/// missing point.
			/// </summary>
			public override bool Equals(object a)
			{
				if (this == a)
				{
					return true;
				}
				if (a == null || oG.nI.P<object>(this, 'Ǵ', 436) != HCZ.F<object>(a, 7, 15))
				{
					return false;
				}
				pKl other = (pKl) a;
				if (first != null ? !HHM.X<object, object>(first, other.first, 102, 23) : other.first != null)
				{
					return false;
				}
				if (second != null ? !HHM.X<object, object>(second, other.second, 476, 429) : other.second != null)
				{
					return false;
				}
				return true;
			}
			
			public override int GetHashCode()
			{
				int hash = first != null ? HuT.t<object>(first, 95, '{') : 0;
				hash = 29 * hash + (second != null ? HuT.t<object>(second, 474, 'Ǿ') : 0);
				return hash;
			}
			
			public override string ToString()
			{
				return Iv.i(new object[]
				{"RoutingBound{point0=", first, ", point1=", second, " | width=", D(), ", height=", Rj(), "}"}, 27, 55);
			}
		}
		
		internal sealed class pKw : HCv
		{
			private Ha point;
			private aP targetPoints;
			private bool targetPointsAppended;
			
			/// <summary>
			/// The point read through graph.wg goes through HCy.O, which applies the orientation's
			/// inverse E. A bound built from a fresh copy of that point becomes bound 0.
			/// </summary>
			internal pKw(HCy.pKm orientation, Sk graph, HZ edge, HCj path) : base(path)
			{
				targetPoints = graph.gX(edge);
				targetPoints.Ha();
				point = HCy.O(orientation, graph.wg(edge));
				HCv.pKl bound;
				bound = new HCv.pKl();
				bound.Wg(new Ha(point.m, point.t));
				kb(bound);
			}
			
			internal Ha Q()
			{
				return point;
			}
			
			/// <summary>
			/// targetPointsAppended ensures the list reaches d at most once, and a second call
			/// throws.
			/// </summary>
			internal void i()
			{
				if (targetPointsAppended)
				{
					throw new System.InvalidOperationException("TargetPoints already have beend appended");
				}
				d.td();
				d.ti().L(targetPoints);
				targetPointsAppended = true;
			}
			
			public void YH()
			{
				d.i(point.m, point.t);
			}
			
			/// <summary>
			/// YH runs before i, and i throws once it has run, so YY succeeds at most once per
			/// instance and never after a direct call to i.
			/// </summary>
			public void YY()
			{
				YH();
				i();
				d.ta();
				d.td();
			}
		}
		
		internal sealed class pKJ : HCv
		{
			internal static char[] R;
			
			internal pKJ() : base(null)
			{
			}
			
			/// <summary>
			/// Bound 0 comes from the points (tJ, tP) and (tt, G) of first, and bound 1 from the
			/// same points of second. d is second. If HHM.X holds for a pair, that bound keeps only
			/// one point.
			/// </summary>
			internal pKJ(HCj first, HCj second) : base(second)
			{
				HCv.pKl bound;
				bound = new HCv.pKl();
				bound.Wg(new Ha(first.tJ(), first.tP()));
				bound.Wg(new Ha(first.tt(), first.G()));
				kb(bound);
				bound = new HCv.pKl();
				bound.Wg(new Ha(second.tJ(), second.tP()));
				bound.Wg(new Ha(second.tt(), second.G()));
				kb(bound);
			}
		}
		
		protected Sr I;
		protected HCj d;
		protected HCv(HCj path)
		{
			I = new Sy();
			d = path;
		}
		
		/// <summary>
		/// A bound without a point is rejected with ArgumentException. The indexes used by G and by
		/// the move methods follow the order of these calls.
		/// </summary>
		internal virtual void kb(pKl bound)
		{
			if (!bound.B())
			{
				throw new System.ArgumentException(WZ.M<object, object>("RoutingBound is not complete ", bound, 795, 819));
			}
			I.Add(bound);
		}
		
		internal virtual pKl G(int index)
		{
			return (pKl) I.J(index);
		}
		
		/// <summary>
		/// An enlarged request works on a copy with margin 20, so the stored bound is never
		/// changed. Example: a one-point bound with m = 10 and margin 0 gives RP 10 when plain and
		/// 30 when enlarged.
		/// </summary>
		private pKl BoundAt(int index, bool enlarged)
		{
			pKl bound = G(index);
			if (enlarged)
			{
				bound = bound.Wg(20.0);
			}
			return bound;
		}
		
		internal virtual int B()
		{
			return I.i;
		}
		
		public virtual HW kd(int a)
		{
			return SegmentToMinY(G(a));
		}
		
		private HW SegmentToMinY(pKl bound)
		{
			return new HW(bound.Rh(), f(), g());
		}
		
		public virtual HW kb(int a)
		{
			return SegmentToMaxY(G(a));
		}
		
		private HW SegmentToMaxY(pKl bound)
		{
			return new HW(f(), bound.Ru(), g());
		}
		
		internal virtual void kl(int index)
		{
			kl(BoundAt(index, false));
		}
		
		internal virtual void G(int index, bool enlarged)
		{
			kl(BoundAt(index, enlarged));
		}
		
		internal virtual void kl(pKl bound)
		{
			MoveHorizontally(bound.RP());
		}
		
		internal virtual void kZ(int index)
		{
			kd(BoundAt(index, false));
		}
		
		internal virtual void m(int index, bool enlarged)
		{
			kd(BoundAt(index, enlarged));
		}
		
		internal virtual void kd(pKl bound)
		{
			MoveHorizontally(bound.RR());
		}
		
		internal virtual void WP(int index)
		{
			kZ(BoundAt(index, false));
		}
		
		internal virtual void h(int index, bool enlarged)
		{
			kZ(BoundAt(index, enlarged));
		}

		internal virtual void kZ(pKl bound)
		{
			MoveVertically(bound.Rh());
		}
		
		internal virtual void w(int index)
		{
			WP(BoundAt(index, false));
		}
		
		internal virtual void D(int index, bool enlarged)
		{
			WP(BoundAt(index, enlarged));
		}
		
		internal virtual void WP(pKl bound)
		{
			MoveVertically(bound.Ru());
		}
		
		/// <summary>
		/// MoveHorizontally passes the new value first and f() second, while this method passes g()
		/// first and the new value second. In both cases the other argument is read from d at the
		/// time of the call.
		/// </summary>
		private void MoveVertically(double y)
		{
			d.i(g(), y);
		}
		
		private void MoveHorizontally(double x)
		{
			d.i(x, f());
		}
		
		[SpecialName]
		protected virtual double g()
		{
			return d.w();
		}
		
		[SpecialName]
		protected virtual double f()
		{
			return d.B();
		}
	}
}
