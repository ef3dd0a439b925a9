using System;

namespace Algorithms.Layout.Organic {

	/// <summary>
	/// An instance of <c><code>LocationHolder</code></c> represents the location and geometric properties of a graph element
	/// in a normalized working coordinate system. Changes are written back to the original shape by <c><code>Apply()</code></c>.
	/// </summary>
	/// <seealso cref="Algorithms.Layout.Organic.TargetOrientedElementsLayouter.TransformationMatrix">
	/// </seealso>
	public class LocationHolder {

		/// <summary>
		/// The original shape.
		/// </summary>
		private Mc.Up originalShape;

		/// <summary>
		/// The transformation that maps the working shape back to the original shape.
		/// </summary>
		private TargetOrientedElementsLayouter.TransformationMatrix inverse;

		/// <summary>
		/// The working shape the modifications are applied to.
		/// </summary>
		private Mc.Up workingShape;

		protected LocationHolder() {
		}

		/// <summary>
		/// Creates a holder for the provided shape using the provided transformation.
		/// </summary>
		/// <param name="inverse">the transformation of this instance.</param>
		/// <param name="representative">the original shape.</param>
		internal LocationHolder(TargetOrientedElementsLayouter.TransformationMatrix inverse, Mc.Up representative) {
			if (representative==null) {
				throw new System.ArgumentNullException("originalShape was null");
			}
			if (inverse==null) {
				throw new System.ArgumentNullException("modificationMatrix was null");
			}
			this.originalShape = representative;
			this.inverse = inverse;
			// The working shape is derived with the inverse of the stored matrix; Apply later maps
			// it back to the original shape with the stored matrix itself.
			this.workingShape = representative.DQ(inverse.GetInverse());
		}

		/// <summary>
		/// Sets the size of this instance.
		/// </summary>
		/// <param name="width">the width value to be used.</param>
		/// <param name="height">the height value to be used.</param>
		internal virtual void SetSize(double width, double height) {
			this.workingShape.X(width, height);
		}

		internal virtual void ApplyMargins(double top, double right, double bottom, double left) {
			workingShape.F(top, right, bottom, left);
		}

		internal virtual void ApplyInsets(double top, double right, double bottom, double left) {
			workingShape.i(top, right, bottom, left);
		}

		/// <summary>
		/// Returns the point of the working shape for the provided side.
		/// </summary>
		/// <param name="side">an integer value representing a side of a rectangle.</param>
		internal virtual Lk GetSidePoint(int side) {
			return
				workingShape.Di(side)
			;
		}

		/// <summary>
		/// Returns the current size of this instance.
		/// </summary>
		internal virtual Lj GetSize() {
			return workingShape.s;
		}

		internal virtual double GetHeight() {
			return workingShape.e;
		}

		internal virtual double GetWidth() {
			return workingShape.y;
		}

		internal virtual double GetMaxY() {
			return workingShape.d_;
		}

		internal virtual double GetCenterX() {
			return (workingShape.f+workingShape.t)*.5;
		}

		internal virtual double GetCenterY() {
			return (workingShape.d_+workingShape.P)*.5;
		}

		internal virtual double GetMaxX() {
			return workingShape.f;
		}

		internal virtual double GetMinX() {
			return workingShape.t;
		}

		internal virtual double GetMinY() {
			return workingShape.P;
		}

		internal virtual double GetX() {
			return workingShape.D;
		}

		internal virtual double GetY() {
			return workingShape.n;
		}

		/// <summary>
		/// Recalculates the boundaries of the working shape.
		/// </summary>
		internal virtual void RecalculateBounds() {
			workingShape.N();
		}

		internal virtual double GetMaxXPlus(double width) {
			return GetMaxX()+width;
		}

		internal virtual double GetMaxYPlus(double width) {
			return GetMaxY()+width;
		}

		internal virtual double GetMinXMinus(double height) {
			return GetMinX()-height;
		}

		internal virtual double GetMinYMinus(double height) {
			return GetMinY()-height;
		}

		/// <summary>
		/// Swaps the working shapes of this instance and the provided one and applies both.
		/// </summary>
		/// <param name="other">the <c><code>LocationHolder</code></c> to swap with.</param>
		internal virtual void SwapShapes(LocationHolder other) {
			// Swaps with the other holder's working shape, then applies both so the two original
			// shapes reflect the swap at once.
			workingShape.Db(other.workingShape);
			Apply();
			other.Apply();
		}

		internal virtual void TranslateEast(double distance) {
			TranslateX(
				distance
			);
		}

		internal virtual void TranslateNorth(double distance) {
			// North is negative y, so moving north by d is a translation by -d.
			TranslateY(
				-distance
			);
		}

		internal virtual void TranslateY(double distance) {
			Translate(0, distance);
		}

		internal virtual void TranslateSouth(double distance) {
			TranslateY(distance);
		}

		internal virtual void TranslateWest(double distance) {
			TranslateX(
				-distance
			);
		}

		internal virtual void TranslateX(double distance) {
			Translate(distance, 0);
		}

		/// <summary>
		/// Translates this instance's position in regards to its working coordinate system.
		/// </summary>
		internal virtual void Translate(double dx, double dy) {
			workingShape.N(dx, dy);
		}

		/// <summary>
		/// Returns the original shape.
		/// </summary>
		internal virtual Mc.Up GetOriginalShape() {
			return originalShape;
		}

		/// <summary>
		/// Applies the changes to the original coordinate system.
		/// </summary>
		internal virtual void Apply() {
			// Writes the working shape into the original shape. Nothing is written back until this
			// is called.
			workingShape.Y(originalShape, inverse);
		}

		internal virtual TargetOrientedElementsLayouter.DirectionVector MoveSouthTowards(Lk point, double distance) {
			return
				MoveTowards(TargetOrientedElementsLayouter.DirectionVector.South, point, distance, false);
		}

		internal virtual TargetOrientedElementsLayouter.DirectionVector MoveEastTowards(Lk point, double distance) {
			return
				MoveTowards(TargetOrientedElementsLayouter.DirectionVector.East, point, distance, false);
		}

		internal virtual TargetOrientedElementsLayouter.DirectionVector MoveWestTowards(Lk point, double distance) {
			return
				MoveTowards(TargetOrientedElementsLayouter.DirectionVector.West, point, distance, false);
		}

		internal virtual TargetOrientedElementsLayouter.DirectionVector MoveNorthTowards(Lk point, double distance) {
			return
				MoveNorthTowards(point, distance, false);
		}

		internal virtual TargetOrientedElementsLayouter.DirectionVector MoveSouthTo(Lk point) {
			return
				MoveTowards(TargetOrientedElementsLayouter.DirectionVector.South, point, 0, false);
		}

		internal virtual TargetOrientedElementsLayouter.DirectionVector MoveEastTo(Lk point) {
			return
				MoveTowards(TargetOrientedElementsLayouter.DirectionVector.East, point, 0, false);
		}

		internal virtual TargetOrientedElementsLayouter.DirectionVector MoveWestTo(Lk point) {
			return
				MoveTowards(TargetOrientedElementsLayouter.DirectionVector.West, point, 0, false);
		}

		internal virtual TargetOrientedElementsLayouter.DirectionVector MoveNorthTo(Lk point) {
			return
				MoveNorthTowards(point, 0, false);
		}

		internal virtual TargetOrientedElementsLayouter.DirectionVector MoveNorthTowards(Lk point, double distance, bool onlyForward) {

			return
				MoveTowards(TargetOrientedElementsLayouter.DirectionVector.North, point, distance, onlyForward);
		}

		private TargetOrientedElementsLayouter.DirectionVector MoveTowards(TargetOrientedElementsLayouter.DirectionVector direction, Lk point, double distance, bool onlyForward) {
			TargetOrientedElementsLayouter.DirectionVector ret = CalculateShift(direction, point, distance, onlyForward);
			this.Translate(ret.GetComponent(0), ret.GetComponent(1));
			return
				ret
			;
		}

		private TargetOrientedElementsLayouter.DirectionVector CalculateShift(TargetOrientedElementsLayouter.DirectionVector direction, Lk point, double distance, bool onlyForward) {
			// Positive means the point lies ahead of the side in that direction, so subtracting
			// distance stops short. Example: a gap of 10 with distance 4 moves the side 6 units
			// toward the point.
			double solution=GetDistance(direction, point)-distance;
			// With onlyForward, a negative result does not move the holder and the shared Zero
			// vector is returned.
			if (onlyForward && solution<0) {
				return
					TargetOrientedElementsLayouter.DirectionVector.Zero
				;
			}
			return
				direction.Scale(solution)
			;
		}

		internal virtual double GetDistance(TargetOrientedElementsLayouter.DirectionVector direction, Lk point) {
			// For North and West, whose component sums are negative, the operands are swapped so
			// that "ahead of the side" is measured the same way as for East and South.
			return
				(direction.Sum()<0)?
					point.fm(GetSidePoint(direction))
				:
					GetSidePoint(direction).fm(point)
			;
		}

		internal virtual double GetDistance(int direction, Lk point) {
			return GetDistance(TargetOrientedElementsLayouter.DirectionVector.FromIndex(direction), point);
		}

		internal virtual Lk GetSidePoint(TargetOrientedElementsLayouter.DirectionVector dimension) {
			if (dimension.Matches(TargetOrientedElementsLayouter.DirectionVector.North)) {
				return
					GetSidePoint(0)
				;
			}
			if (dimension.Matches(TargetOrientedElementsLayouter.DirectionVector.East)) {
				return
					GetSidePoint(1)
				;
			}
			if (dimension.Matches(TargetOrientedElementsLayouter.DirectionVector.South)) {
				return
					GetSidePoint(2)
				;
			}
			// Any vector that is not North, East or South, including Zero, falls back to side 3,
			// which is West.
			return
				GetSidePoint(3)
			;
		}

		internal virtual Lk LimitEast(Lk used) {
			return
				Limit(TargetOrientedElementsLayouter.DirectionVector.East, used)
			;
		}
		internal virtual Lk LimitSouth(Lk used) {
			return
				Limit(TargetOrientedElementsLayouter.DirectionVector.South, used)
			;
		}
		internal virtual Lk LimitWest(Lk used) {
			return
				Limit(TargetOrientedElementsLayouter.DirectionVector.West, used)
			;
		}
		internal virtual Lk LimitNorth(Lk used) {
			return
				Limit(TargetOrientedElementsLayouter.DirectionVector.North, used)
			;
		}

		private Lk Limit(TargetOrientedElementsLayouter.DirectionVector direction, Lk point) {
			Lk result=GetSidePoint(direction);
			// The point is adjusted against the side point, using K for North and West and h for
			// East and South, and the same point object is returned.
			if (direction.Sum()<0) {
				point.K(result);
			}
			else {
				point.h(result);
			}
			return
				point
			;
		}

		internal virtual void ExtendEast(Lk p) {
			Extend(TargetOrientedElementsLayouter.DirectionVector.East, p);
		}
		internal virtual void ExtendSouth(Lk p) {
			Extend(TargetOrientedElementsLayouter.DirectionVector.South, p);
		}
		internal virtual void ExtendWest(Lk p) {
			Extend(TargetOrientedElementsLayouter.DirectionVector.West, p);
		}
		internal virtual void ExtendNorth(Lk p) {
			Extend(TargetOrientedElementsLayouter.DirectionVector.North, p);
		}

		private void Extend(TargetOrientedElementsLayouter.DirectionVector position, Lk point) {
			Lk r=GetSidePoint(position);
			// The side point is changed against the given point, using K for North and West and h
			// for East and South.
			if (position.Sum()<0) {
				r.K(point);
				return;
			}
			r.h(point);
		}

		internal virtual void SwapShapes(nQ holders) {
			nU i=((nP)holders).r();
			while (i.u) {
				LocationHolder element=(LocationHolder) i.m();
				// Each swap also applies both holders, so the original shapes are rewritten on
				// every pass.
				this.SwapShapes(element);
			}
		}

		internal virtual Lj GetBaseSize() {
			return workingShape.V;
		}

		internal virtual void MoveTo(double x, double y) {
			// Moves by the difference from the current position, so an absolute target is reached
			// with a relative translation.
			Translate(
				x-GetX(),
				y-GetY()
			);
		}

		internal virtual void ExtendHorizontally(Lk point) {
			ExtendEast(point);
			ExtendWest(point);
		}

		internal virtual void ExtendVertically(Lk point) {
			ExtendSouth(point);
			ExtendNorth(point);
		}
		internal virtual double GetVerticalExtent() {
			return GetMaxY()-GetMinY();
		}
		internal virtual TargetOrientedElementsLayouter.TransformationMatrix GetInverse() {
			return inverse;
		}
		internal virtual double GetHorizontalExtent() {
			return GetMaxX()-GetMinX();
		}
	}
}
