/*
 * Pairs an original shape with a matrix and a working copy, modifiedShape. The constructor builds
 * the copy from modification.i(), and td rebuilds it through Y from the original and the matrix.
 * Every query, resize and move acts on the copy alone. The directional helpers pick one side with
 * WF (i, j and X map to 0, 1 and 2, anything else to 3). They measure the distance from that side
 * to a point with Il, subtract a margin, and shift the copy along the direction by that amount.
 */
using System;

namespace E
{
	public partial class HCj
	{
		private yM.mQ originalShape;

		private HCy.pKm matrix;

		private yM.mQ modifiedShape;

		internal virtual void i(double x, double y)
		{
			modifiedShape.j(x, y);
		}

		internal virtual void K(double x, double y, double width, double height)
		{
			modifiedShape.O(x, y, width, height);
		}

		internal virtual void C(double x, double y, double width, double height)
		{
			modifiedShape.G(x, y, width, height);
		}

		internal virtual HW WF(int index)
		{
			return modifiedShape.w(index);
		}

		internal virtual double w()
		{
			return modifiedShape.f_;
		}

		internal virtual double B()
		{
			return modifiedShape.l;
		}

		/// <summary>
		/// Midpoint of the copy's H and g_ values.
		/// </summary>
		internal virtual double L()
		{
			return (modifiedShape.H + modifiedShape.g_) * 0.5;
		}

		internal virtual double tt()
		{
			return modifiedShape.H;
		}

		internal virtual double tJ()
		{
			return modifiedShape.g_;
		}

		internal virtual double tP()
		{
			return modifiedShape.p;
		}

		internal virtual double tV()
		{
			return modifiedShape.A;
		}

		internal virtual double tR()
		{
			return modifiedShape.c;
		}

		internal virtual void ta()
		{
			modifiedShape.D();
		}

		internal virtual double u(double offset)
		{
			return tt() + offset;
		}

		internal virtual double B(double offset)
		{
			return G() + offset;
		}

		internal virtual double f(double offset)
		{
			return tJ() - offset;
		}

		internal virtual double w(double offset)
		{
			return tP() - offset;
		}

		/// <summary>
		/// Merges the other copy in through u. Both objects then call td, so each modifiedShape
		/// goes back through Y with its own original and matrix.
		/// </summary>
		internal virtual void WI(HCj other)
		{
			modifiedShape.u(other.modifiedShape);
			td();
			other.td();
		}

		/// <summary>
		/// D and RB move along the first axis and RV the reverse. Ru and Rh move along the second
		/// axis and Rj the reverse; all of them end in j.
		/// </summary>
		internal virtual void D(double distance)
		{
			RB(distance);
		}

		internal virtual void Rj(double distance)
		{
			Ru(-distance);
		}

		internal virtual void Ru(double distance)
		{
			j(0.0, distance);
		}

		internal virtual void Rh(double distance)
		{
			Ru(distance);
		}

		internal virtual void RV(double distance)
		{
			RB(-distance);
		}

		internal virtual void RB(double distance)
		{
			j(distance, 0.0);
		}

		internal virtual void j(double dx, double dy)
		{
			modifiedShape.O(dx, dy);
		}

		internal virtual yM.mQ ti()
		{
			return originalShape;
		}

		internal virtual void td()
		{
			modifiedShape.Y(originalShape, matrix);
		}

		/// <summary>
		/// These helpers and the margin-free RA, Rf, RO and Rt move the copy toward a point in
		/// direction X, j, H or i and return the movement. Only h lets a caller set ignoreNegative.
		/// </summary>
		internal virtual HCy.pKz w(HW point, double margin)
		{
			return MoveInDirection(HCy.pKz.X, point, margin, false);
		}

		internal virtual HCy.pKz S(HW point, double margin)
		{
			return MoveInDirection(HCy.pKz.j, point, margin, false);
		}

		internal virtual HCy.pKz G(HW point, double margin)
		{
			return MoveInDirection(HCy.pKz.H, point, margin, false);
		}

		internal virtual HCy.pKz p(HW point, double margin)
		{
			return h(point, margin, false);
		}

		internal virtual HCy.pKz RA(HW point)
		{
			return MoveInDirection(HCy.pKz.X, point, 0, false);
		}

		internal virtual HCy.pKz Rf(HW point)
		{
			return MoveInDirection(HCy.pKz.j, point, 0, false);
		}

		internal virtual HCy.pKz RO(HW point)
		{
			return MoveInDirection(HCy.pKz.H, point, 0, false);
		}

		internal virtual HCy.pKz Rt(HW point)
		{
			return h(point, 0, false);
		}

		internal virtual HCy.pKz h(HW point, double margin, bool ignoreNegative)
		{
			return MoveInDirection(HCy.pKz.i, point, margin, ignoreNegative);
		}

		private HCy.pKz MoveInDirection(HCy.pKz direction, HW point, double margin, bool ignoreNegative)
		{
			HCy.pKz movement = ComputeMovement(direction, point, margin, ignoreNegative);
			j(movement.Q(0), movement.Q(1));
			return movement;
		}

		/// <summary>
		/// For example, a distance of 30 with margin 5 moves 25 units along direction. With
		/// ignoreNegative, a negative result gives pKz.k instead.
		/// </summary>
		private HCy.pKz ComputeMovement(HCy.pKz direction, HW point, double margin, bool ignoreNegative)
		{
			double distance = Il(direction, point) - margin;
			if (ignoreNegative && distance < 0.0)
			{
				return HCy.pKz.k;
			}
			return direction.Wo(distance);
		}

		/// <summary>
		/// The operand order flips for directions whose Q() is negative, so the measure runs from
		/// the side toward the point in either case.
		/// </summary>
		internal virtual double Il(HCy.pKz direction, HW point)
		{
			double result = (!(direction.Q() < 0.0)) ? WF(direction).QM(point) : point.QM(WF(direction));
			return result;
		}

		internal virtual double Il(int direction, HW point)
		{
			return Il(HCy.pKz.G(direction), point);
		}

		internal virtual HW WF(HCy.pKz direction)
		{
			if (direction == HCy.pKz.i)
			{
				return WF(0);
			}
			if (direction == HCy.pKz.j)
			{
				return WF(1);
			}
			if (direction == HCy.pKz.X)
			{
				return WF(2);
			}
			return WF(3);
		}

		internal virtual HW Rw(HW point)
		{
			return ApplyCorner(HCy.pKz.j, point);
		}

		internal virtual HW RD(HW point)
		{
			return ApplyCorner(HCy.pKz.X, point);
		}

		internal virtual HW RS(HW point)
		{
			return ApplyCorner(HCy.pKz.H, point);
		}

		internal virtual HW Rz(HW point)
		{
			return ApplyCorner(HCy.pKz.i, point);
		}

		/// <summary>
		/// A direction with non-negative Q() calls s on point with the corner. A negative one calls
		/// u. The point is changed and returned.
		/// </summary>
		private HW ApplyCorner(HCy.pKz direction, HW point)
		{
			HW corner = WF(direction);
			if (!(direction.Q() < 0.0))
			{
				point.s(corner);
			}
			else
			{
				point.u(corner);
			}
			return point;
		}

		internal virtual void jP(HW point)
		{
			UpdateCorner(HCy.pKz.j, point);
		}

		internal virtual void jR(HW point)
		{
			UpdateCorner(HCy.pKz.X, point);
		}

		internal virtual void jj(HW point)
		{
			UpdateCorner(HCy.pKz.H, point);
		}

		internal virtual void ju(HW point)
		{
			UpdateCorner(HCy.pKz.i, point);
		}

		/// <summary>
		/// Same split as ApplyCorner, but the corner is the object changed.
		/// </summary>
		private void UpdateCorner(HCy.pKz direction, HW point)
		{
			HW corner = WF(direction);
			if (direction.Q() < 0.0)
			{
				corner.u(point);
			}
			else
			{
				corner.s(point);
			}
		}

		/// <summary>
		/// Every element must be an HCj, or the cast throws.
		/// </summary>
		internal virtual void WI(Sr shapes)
		{
			SI cursor = ((Sv)shapes).g();
			while (cursor.HasNext)
			{
				HCj shape = (HCj)cursor.F();
				WI(shape);
			}
		}

		/// <summary>
		/// Moves the copy so that its A and c land on x and y. For example, A = 3 and c = 4 with
		/// target (10, 10) move it by (7, 6).
		/// </summary>
		internal virtual void O(double x, double y)
		{
			j(x - tV(), y - tR());
		}

		/// <summary>
		/// jh updates the j and H corners from one point, and jX updates the X and i corners.
		/// </summary>
		internal virtual void jh(HW point)
		{
			jP(point);
			jj(point);
		}

		internal virtual void jX(HW point)
		{
			jR(point);
			ju(point);
		}

		internal virtual double tN()
		{
			return G() - tP();
		}

		internal virtual HCy.pKm tw()
		{
			return matrix;
		}

		internal virtual double to()
		{
			return tt() - tJ();
		}

		protected HCj()
		{
		}

		/// <summary>
		/// Both arguments must be non-null. A null shape or matrix throws ArgumentNullException
		/// before any field is set.
		/// </summary>
		internal HCj(HCy.pKm modification, yM.mQ shape)
		{
			if (shape == null)
			{
				throw new ArgumentNullException("originalShape was null");
			}
			if (modification == null)
			{
				throw new ArgumentNullException("modificationMatrix was null");
			}
			originalShape = shape;
			matrix = modification;
			modifiedShape = shape.D(modification.i());
		}
	}
}
