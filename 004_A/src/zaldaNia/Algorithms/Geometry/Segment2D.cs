/*
 * Models a segment between two points in homogeneous coordinates and answers containment and
 * intersection queries for it. The constructor derives the direction values from source to target
 * and orders the endpoints with the comparer the YYP instance supplies. Contains depends on that
 * order. Intersects and Intersection build on Contains and on the OA results of both segments, and
 * Intersection hands the general case to LineIntersection.
 */
namespace zaldaNia.Algorithms.Geometry
{
	using System.Collections;

	sealed class Segment2D
	{
		private readonly YYP _geometry;
		private readonly Point2DImpl _source;
		private readonly Point2DImpl _target;
		private readonly Point2DImpl _p0;
		private readonly Point2DImpl _p1;
		private readonly YYd _dx;
		private readonly YYd _dy;

		/// <summary>
		/// Initializes the instance with the given source and target points.
		/// </summary>
		public Segment2D(Point2DImpl src, Point2DImpl tgt, YYP geometry)
		{
			_source = src;
			_target = tgt;
			_dx = _target.X.IZ(_source.W).Ib(_source.X.IZ(_target.W));
			_dy = _target.Y.IZ(_source.W).Ib(_source.Y.IZ(_target.W));
			_geometry = geometry;
			// _p0 becomes the endpoint the comparer places first; when Compare returns zero or a
			// positive value, the target takes that role. Contains uses _p0 and _p1 as its lower
			// and upper bounds.
			if (_geometry.at().Compare(_source, _target) < 0)
			{
				_p0 = _source;
				_p1 = _target;
			}
			else
			{
				_p0 = _target;
				_p1 = _source;
			}
		}

		public Point2DImpl Source
		{
			get { return _source; }
		}

		public Point2DImpl Target
		{
			get { return _target; }
		}

		public YYd Dx
		{
			get { return _dx; }
		}

		public YYd Dy
		{
			get { return _dy; }
		}

		public bool IsPointSegment
		{
			// When hL of both direction values is zero, the segment is treated as a point, and the
			// query methods compare against the source alone.
			get { return _dx.hL() == 0 && _dy.hL() == 0; }
		}

		public bool Contains(Point2DImpl p)
		{
			if (IsPointSegment)
			{
				// The static object.Equals tolerates a null p and otherwise defers to
				// Point2DImpl.Equals.
				return Equals(_source, p);
			}

			Point2DImpl p0 = Source;
			Point2DImpl p1 = Target;

			// A nonzero kd result for source, target and p rejects p at once. Only when it is zero
			// is p tested against the range _p0 to _p1, both ends inclusive.
			if (_geometry.kd(p0, p1, p) != 0)
			{
				return false;
			}

			IComparer comparer = _geometry.at();
			if (comparer.Compare(_p0, p) > 0)
			{
				return false;
			}

			return comparer.Compare(p, _p1) <= 0;
		}

		/// <summary>
		/// Returns whether this segment and the given segment have at least one point in common.
		/// </summary>
		public bool Intersects(Segment2D other)
		{
			if (IsPointSegment)
			{
				return other.Contains(_source);
			}
			if (other.IsPointSegment)
			{
				return Contains(other.Source);
			}

			// s and t are the OA results of the other segment's endpoints against this one; u and
			// v are those of this segment's endpoints against the other.
			int s = _geometry.OA(this, other.Source);
			int t = _geometry.OA(this, other.Target);
			int u = _geometry.OA(other, Source);
			int v = _geometry.OA(other, Target);
			// When s and t are both zero, the answer rests only on testing the four endpoints with
			// Contains.
			if (s == 0 && t == 0)
			{
				return other.Contains(Source) || other.Contains(Target) || Contains(other.Source) || Contains(other.Target);
			}
			// Otherwise equal s and t mean no common point, and the remaining case needs u and v
			// to differ.
			if (s == t)
			{
				return false;
			}
			return u != v;
		}

		/// <summary>
		/// Returns a common point of this segment and the given segment or <c>null</c> if there is none.
		/// </summary>
		public Point2DImpl Intersection(Segment2D other)
		{
			Point2DImpl p0 = _source;
			Point2DImpl p1 = _target;
			Point2DImpl q0 = other.Source;
			Point2DImpl q1 = other.Target;

			if (IsPointSegment)
			{
				return other.Contains(p0) ? p0 : null;
			}
			if (other.IsPointSegment)
			{
				return Contains(q0) ? q0 : null;
			}

			int s = _geometry.OA(this, other.Source);
			int t = _geometry.OA(this, other.Target);
			int u = _geometry.OA(other, Source);
			int v = _geometry.OA(other, Target);
			if (s == 0 && t == 0)
			{
				// Endpoints are tried in the order p0, p1, q0, q1, so when several common points
				// exist, the first match in that order is returned.
				if (other.Contains(p0))
				{
					return p0;
				}
				if (other.Contains(p1))
				{
					return p1;
				}
				if (Contains(q0))
				{
					return q0;
				}
				if (Contains(q1))
				{
					return q1;
				}
				return null;
			}
			if (s == t || u == v)
			{
				return null;
			}
			return LineIntersection(other);
		}

		/// <summary>
		/// Returns the intersection point of the lines induced by this segment and the given segment or
		/// <c>null</c> if the lines are parallel.
		/// </summary>
		public Point2DImpl LineIntersection(Segment2D other)
		{
			Point2DImpl p0 = _source;
			Point2DImpl p1 = _target;
			Point2DImpl q0 = other.Source;
			Point2DImpl q1 = other.Target;

			// w becomes the weight of the result; when hL of w is zero, no point is built and null
			// is returned.
			YYd w = _dy.IZ(other.Dx).Ib(other.Dy.IZ(_dx));
			if (w.hL() == 0)
			{
				return null;
			}

			YYd c0 = p1.X.IZ(p0.Y).Ib(p0.X.IZ(p1.Y));
			YYd c1 = q1.X.IZ(q0.Y).Ib(q0.X.IZ(q1.Y));
			// c0 and c1 come from each segment's own endpoints, and x and y mix them with the
			// other segment's direction values before all three go to the Point2DImpl constructor.
			YYd x = c1.IZ(_dx).Ib(c0.IZ(other.Dx));
			YYd y = c1.IZ(_dy).Ib(c0.IZ(other.Dy));
			return new Point2DImpl(x, y, w);
		}

		public override bool Equals(object o)
		{
			if (o == (object)this)
			{
				return true;
			}
			if (!(o is Segment2D))
			{
				return false;
			}

			Segment2D other = (Segment2D)o;
			// Source is matched with source and target with target, so a segment and its reverse
			// are not equal; the hash below combines the hashes in the same order.
			if (!Equals(other.Source, _source))
			{
				return false;
			}
			return Equals(other.Target, _target);
		}

		public override int GetHashCode()
		{
			return 31 * _source.GetHashCode() + _target.GetHashCode();
		}

		public override string ToString()
		{
			return "[S: " + _source + " - T:" + _target + ']';
		}
	}
}
