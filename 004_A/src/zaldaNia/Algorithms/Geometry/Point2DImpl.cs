namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// Immutable point given by exact homogeneous coordinates.
	/// </summary>
	sealed class Point2DImpl
	{

		private readonly YYd _x;
		private readonly YYd _y;
		private readonly YYd _w;
		private readonly double _xdbl;
		private readonly double _ydbl;
		private readonly double _wdbl;

		/// <summary>
		/// Initializes this instance with the specified homogeneous coordinates. If the weight is not positive,
		/// all values are negated.
		/// </summary>
		/// <param name="x">The x-value.</param>
		/// <param name="y">The y-value.</param>
		/// <param name="w">The weight.</param>
		public Point2DImpl(YYd x, YYd y, YYd w)
		{
			// The weight is made positive so that each point has one sign convention.
			if (w.hL() > 0)
			{
				_x = x;
				_y = y;
				_w = w;
			}
			else
			{
				_x = x.hE();
				_y = y.hE();
				_w = w.hE();
			}
			// Double copies are taken once, at construction, and may be rounded.
			_xdbl = _x.hR();
			_ydbl = _y.hR();
			_wdbl = _w.hR();
		}

		/// <summary>
		/// Returns the x-value of this coordinate representation.
		/// </summary>
		public YYd X
		{
			get { return _x; }
		}

		/// <summary>
		/// Returns the y-value of this coordinate representation.
		/// </summary>
		public YYd Y
		{
			get { return _y; }
		}

		/// <summary>
		/// Returns the weight of this coordinate representation.
		/// </summary>
		public YYd W
		{
			get { return _w; }
		}


		public double XAsDouble
		{
			get { return _xdbl; }
		}

		public double YAsDouble
		{
			get { return _ydbl; }
		}

		public double WAsDouble
		{
			get { return _wdbl; }
		}

		public sealed override bool Equals(object o)
		{
			if (o == (object)this)
			{
				return true;
			}
			if (!(o is Point2DImpl))
			{
				return false;
			}

			Point2DImpl other = (Point2DImpl)o;
			// Homogeneous equality: x/w = x'/w' is checked exactly by cross-multiplying, x*w' =
			// x'*w, so scaled representations count as equal.
			int cx = _x.IZ(other.W).nP(other.X.IZ(_w));
			int cy = _y.IZ(other.W).nP(other.Y.IZ(_w));
			if (cx != 0)
			{
				return false;
			}
			return cy == 0;
		}

		/// <summary>
		/// The hash uses only the signs of x and y, which do not depend on the scale since w is
		/// positive, so two points that Equals treats as equal hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = _x.hL();
			hash = 31 * hash + _y.hL();
			return hash;
		}

		/// <summary>
		/// Returns a string representation of this point suitable for debugging.
		/// </summary>
		public override string ToString()
		{
			return "X: " + _x + " Y: " + _y + " W: " + _w;
		}
	}
}
