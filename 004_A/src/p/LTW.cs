namespace p
{
	/// 
	/// Represents a segment between two exact points.
	/// 
	sealed class LTW
	{
		private readonly LTF geometry;

		private readonly LTO first, second;

		// end points in lexicographic order and direction of the segment
		private readonly LTO lower, upper;
		private readonly LTP deltaX, deltaY;

		public LTW(LTO source, LTO target, LTF control)
		{
			first = source;
			second = target;
			// Homogeneous difference: x2*w1 - x1*w2, which is the direction scaled by w1*w2; since
			// both weights are positive, signs match the true direction.
			deltaX = second.f().wZ(first.a()).wa(first.f().wZ(second.a()));
			deltaY = second.e().wZ(first.a()).wa(first.e().wZ(second.a()));
			geometry = control;
			// Ordering the ends lexicographically lets the on-segment test use one range check
			// regardless of direction.
			if (geometry.at().Compare(first, second) < 0) 
			{
				lower = first;
				upper = second;
			} else 
			{
				lower = second;
				upper = first;
			}
		}

		/// 
		/// Start point.
		/// 
		public LTO d()
		{
			return first;
		}

		/// 
		/// End point.
		/// 
		public LTO b()
		{
			return second;
		}

		/// 
		/// X component of the direction from start to end.
		/// 
		public LTP c()
		{
			return deltaX;
		}

		/// 
		/// Y component of the direction from start to end.
		/// 
		public LTP e()
		{
			return deltaY;
		}

		/// 
		/// Returns whether start and end point coincide.
		/// 
		public bool a()
		{
			return deltaX.GD() == 0 && deltaY.GD() == 0;
		}

		/// 
		/// Returns true if the given point lies on this segment.
		/// 
		public bool fD(LTO point)
		{
			if (a()) 
			{
				return first.Equals(point);
			}
			LTO start = d();
			LTO end = b();
			// A point off the supporting line can never be on the segment; the range check below
			// is valid only for collinear points.
			if (geometry.rj(start, end, point) != 0) 
			{
				return false;
			}
			System.Collections.IComparer order = geometry.at();
			return order.Compare(lower, point) <= 0 && order.Compare(point, upper) <= 0;
		}

		/// 
		/// Checks if this segment intersects the given one.
		/// 
		public bool fD(LTW other)
		{
			if (a())
			{
				return other.fD(first);
			}
			if (other.a())
			{
				return fD(other.d());
			}

			int otherStartSide, otherEndSide;
			otherStartSide = geometry.cE(this, other.d());
			otherEndSide = geometry.cE(this, other.b());

			int startSide, endSide;
			startSide = geometry.cE(other, d());
			endSide = geometry.cE(other, b());
			// If the other segment is not collinear, it must straddle this line and this segment
			// must straddle its line; a zero on one side counts as touching.
			if (otherStartSide != 0 || otherEndSide != 0)
			{
				if (otherStartSide == otherEndSide)
				{
					return false;
				}
				return startSide != endSide;
			}

			// both segments lie on a common line
			if (other.fD(d()))
			{
				return true;
			}
			if (other.fD(b()))
			{
				return true;
			}
			if (fD(other.d()))
			{
				return true;
			}
			return fD(other.b());
		}

		///
		/// Computes a common point of this segment and the given one,
		/// or null if they do not intersect.
		/// 
		public LTO p(LTW other)
		{
			LTO start = first;
			LTO end = second;
			LTO otherStart = other.d();
			LTO otherEnd = other.b();
			if (a())
			{
				if (other.fD(start))
				{
					return start;
				}
				return null;
			}
			if (other.a())
			{
				if (fD(otherStart))
				{
					return otherStart;
				}
				return null;
			}
			int otherStartSide = geometry.cE(this, other.d());
			int otherEndSide = geometry.cE(this, other.b());
			int startSide = geometry.cE(other, d());
			int endSide = geometry.cE(other, b());
			if (otherStartSide == 0 && otherEndSide == 0)
			{
				// both segments lie on a common line
				if (other.fD(start))
				{
					return start;
				}
				if (other.fD(end))
				{
					return end;
				}
				if (fD(otherStart))
				{
					return otherStart;
				}
				if (fD(otherEnd))
				{
					return otherEnd;
				}
				return null;
			}
			if (otherStartSide == otherEndSide)
			{
				return null;
			}
			if (startSide == endSide)
			{
				return null;
			}
			// Reached only for a proper or touching crossing, so the line intersection is non-null
			// here.
			return o(other);
		}

		/// 
		/// Computes the intersection point of the lines through this segment
		/// and the given one, or null if the lines are parallel.
		/// 
		public LTO o(LTW other)
		{
			LTO start = first;
			LTO end = second;
			LTO otherStart = other.d();
			LTO otherEnd = other.b();
			// w is the cross product of the two directions; zero means parallel or collinear
			// lines.
			LTP w = deltaY.wZ(other.c()).wa(other.e().wZ(deltaX));
			if (w.GD() == 0)
			{
				return null;
			}
			else 
			{
				// Line coefficients in homogeneous form; the resulting weight w may be negative,
				// which the point constructor normalizes.
				LTP cross = end.f().wZ(start.e()).wa(start.f().wZ(end.e()));
				LTP otherCross = otherEnd.f().wZ(otherStart.e()).wa(otherStart.f().wZ(otherEnd.e()));
				LTP x = otherCross.wZ(deltaX).wa(cross.wZ(other.c()));
				LTP y = otherCross.wZ(deltaY).wa(cross.wZ(other.e()));
				return new LTO(x, y, w);
			}
		}

		public override bool Equals(object dObj)
		{
			if (dObj == this) 
			{
				return true;
			} 
			if (dObj is LTW) 
			{
				LTW other = (LTW)dObj;
				if (!other.d().Equals(first)) return false;
				return other.b().Equals(second);
			}
			return false;
		}

		public override int GetHashCode()
		{
			int result = (first == null ? 0 : first.GetHashCode());
			result = 31 * result + (second == null ? 0 : second.GetHashCode());
			return result;
		}

		public override string ToString()
		{
			return "[S: " + first + " - T:" + second + "]";
		}
	}
}
