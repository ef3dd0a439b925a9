using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms.Geometry {
	/// <summary>
	/// A finite <see cref="IPlaneObject">plane object</see> consisting of two points.
	/// </summary>
	public class LineSegment : IPlaneObject {
        /// <summary>
        /// Creates a new line segment.   
        /// </summary>
        /// <param name="sourcePoint">Start point of this segment.</param>
        /// <param name="targetPoint">End point of this segment.</param>
        public LineSegment(YPoint sourcePoint, YPoint targetPoint)
        {
            this.sourcePoint = sourcePoint;
            this.targePoint = targetPoint;
            // A vertical segment gets the extreme double as slope, chosen by direction, and NaN as
            // offset. This avoids dividing by zero.
            if (targetPoint.X == sourcePoint.X)
            {
                if (sourcePoint.Y < targetPoint.Y)
                {
                    this.slope = double.MaxValue;
                    this.xOffset = double.NaN;
                }
                else
                {
                    this.slope = double.MinValue;
                    this.xOffset = double.NaN;
                }
            }
            else
            {
                // The line is y = slope * x + xOffset. For example, (0,1) to (2,5) gives slope 2
                // and xOffset 1.
                slope = (targetPoint.Y - sourcePoint.Y) / (targetPoint.X - sourcePoint.X);
                xOffset = sourcePoint.Y - sourcePoint.X * slope;
            }
        }

        /// <summary>
        /// Is the line obviously vertical?
        /// </summary>
        public virtual bool IsVertical
        {
            get
            {
                return IsVerticalSegment(FirstEndPoint, SecondEndPoint);
            }
        }

        /// <summary>
        /// Is the line segment obviously vertical?
        /// </summary>
        public static bool IsVerticalSegment(YPoint s, YPoint t)
        {
            // The 1e-8 tolerance absorbs rounding. A segment with a tiny x difference counts as
            // vertical even though its slope is finite.
            return System.Math.Abs(s.X - t.X) < TOLERANCE;
        }

        /// <summary>
        /// Is the segment obviously horizontal?
        /// </summary>
        public virtual bool IsHorizontal
        {
            get
            {
                return IsHorizontalSegment(FirstEndPoint, SecondEndPoint);
            }
        }

        /// <summary>
        /// Is the line segment obviously horizontal?
        /// </summary>
        public static bool IsHorizontalSegment(YPoint s, YPoint t)
        {
            return System.Math.Abs(s.Y - t.Y) < TOLERANCE;
        }

        /// <summary>
        /// Gets the start point of this <see cref="LineSegment"/>.
        /// </summary>
        public virtual YPoint FirstEndPoint
        {
            get
            {
                return sourcePoint;
            }
        }

        ///<summary>
        /// Gets the end point of this <see cref="LineSegment"/>.
        ///</summary>
        public virtual YPoint SecondEndPoint
        {
            get
            {
                return targePoint;
            }
        }

        /// <summary>
        /// Is the given y position within the line?
        /// </summary>
        public virtual bool IsInYIntervall(double ypos)
        {
            // The test is strict, with the tolerance on top. Endpoints and points within 1e-8 of
            // them lie outside, so segments that meet only at shared endpoints are not reported as
            // intersecting.
            return sourcePoint.Y < targePoint.Y
                ? ypos > sourcePoint.Y + TOLERANCE && ypos < targePoint.Y - TOLERANCE
                : ypos > targePoint.Y + TOLERANCE && ypos < sourcePoint.Y - TOLERANCE;
        }

        /// <summary>
        /// Is the given x position within the line?
        /// </summary>
        public virtual bool IsInXIntervall(double xpos)
        {
            return sourcePoint.X < targePoint.X
                ? xpos > sourcePoint.X + TOLERANCE && xpos < targePoint.X - TOLERANCE
                : xpos > targePoint.X + TOLERANCE && xpos < sourcePoint.X - TOLERANCE;
        }

        /// <summary>
        /// Returns the <b>y</b> offset of the underlying <see cref="AffineLine"/>.
        /// </summary>
        public virtual double XOffset
        {
            get
            {
                return xOffset;
            }
        }

        /// <summary>
        /// Returns the slope of the underlying <see cref="AffineLine"/>.
        /// </summary>
        public virtual double Slope
        {
            get
            {
                return slope;
            }
        }

        /// <summary>
        /// Returns the euclidian length between the two points of this line.
        /// </summary>
        public virtual double Length()
        {
            return ToYVector().Length();
        }

        /// <summary>
        /// Returns the axis parallel <see cref="YRectangle"/> 
        /// that tightly bounds this line segment.
        /// </summary>
        public virtual YRectangle BoundingBox
        {
            get
            {
                // Cached on first use. The endpoints are set only in the constructor, so the cache
                // stays valid.
                if (boundingBox == null) {
                    double minX = sourcePoint.X < targePoint.X
                        ? sourcePoint.X : targePoint.X;
                    double maxX = sourcePoint.X > targePoint.X
                        ? sourcePoint.X : targePoint.X;
                    double minY = sourcePoint.Y < targePoint.Y
                        ? sourcePoint.Y : targePoint.Y;
                    double maxY = sourcePoint.Y > targePoint.Y
                        ? sourcePoint.Y : targePoint.Y;
                    boundingBox = new YRectangle(
                        minX,
                        minY,
                        maxX - minX,
                        maxY - minY);
                }
                return boundingBox;
            }
        }

        /// <summary>
        /// Returns <see langword="true"></see> iff the given rectangle
        /// intersects this line segment.
        /// </summary>
        /// <param name="r">The rectangle to check.</param>
        /// <returns>True iff this intersects the rectangle.</returns>
        public virtual bool Intersects([NotNull] YRectangle r)
        {
            return BoxIntersectsSegment(r, sourcePoint.X, sourcePoint.Y, targePoint.X, targePoint.Y);
        }

        /// <summary>
        /// Returns <see langword="true"></see> iff the given point
        /// lies on this line segment.
        /// </summary>
        /// <param name="point">The point to check.</param>
        /// <returns>True iff this contains the point.</returns>
        public virtual bool Contains(YPoint point)
        {
            double xpos = point.X - TOLERANCE;
            double ypos = point.Y - TOLERANCE;
            // The point is treated as a square box with side 2e-8 around it.
            return BoxIntersectsSegment(xpos, ypos, xpos + 2d * TOLERANCE, ypos + 2d * TOLERANCE,
                sourcePoint.X, sourcePoint.Y, targePoint.X, targePoint.Y);
        }

        /// <summary>
        /// Returns <see langword="true"></see> iff the given point
        /// intersects this <see cref="LineSegment "/>.
        /// </summary>
        /// <param name="p">The <see cref="YPoint"/> to check.</param>
        /// <returns>True iff this intersects the <see cref="YPoint"/>.</returns>
        public virtual bool Intersects([NotNull] YPoint p)
        {
            const double offset = 0.010000;
            double xpos = p.X - offset;
            double ypos = p.Y - offset;
            // Same test with a wider box of side 0.02.
            return BoxIntersectsSegment(xpos, ypos, xpos + 2d * offset, ypos + 2 * offset,
                sourcePoint.X, sourcePoint.Y, targePoint.X, targePoint.Y);
        }

        /// <summary>
        /// Returns <see langword="true"></see> iff the line sement
        /// <code>sps-stp</code> intersects the given
        /// rectangle.
        /// </summary>
        /// <param name="r">The rectangle to check.</param>
        /// <param name="sps">The start point of the given line segment.</param>
        /// <param name="stp">The target point of the given line segment.</param>
        public static bool BoxIntersectsSegment(YRectangle r, YPoint sps, YPoint stp)
        {
            return BoxIntersectsSegment(r, sps.X, sps.Y, stp.X, stp.Y);
        }

        /// <summary>
        /// Returns <see langword="true"></see> iff the line sement
        /// <code>(sX1,sY1)-(sX2,sY2)</code> intersects the given
        /// rectangle.
        /// </summary>
        /// <param name="r">The rectangle to check.</param>
        /// <param name="sx1">The x start coordinate of the given line segment.</param>
        /// <param name="sy1">The y start coordinate of the given line segment.</param>
        /// <param name="sx2">The x target coordinate of the given line segment.</param>
        /// <param name="sy2">The y target coordinate of the given line segment.</param>
        public static bool BoxIntersectsSegment(YRectangle r, double sx1, double sy1, double sx2, double sy2)
        {
            return BoxIntersectsSegment(r.X, r.Y, r.X + r.Width, r.Y + r.Height,
                sx1, sy1, sx2, sy2);
        }


        /// <summary>
        /// Returns <see langword="true"></see> iff the line sement
        /// <code>(sX1,sY1)-(sX2,sY2)</code> intersects the given
        /// rectangle <code>(boxX1, boxY1) - (boxX2, boxY2)</code>.
        /// </summary>
        /// <param name="boxX1">The x coordinate of the one corner of the rectangle.</param>
        /// <param name="boxY1">The y coordinate of the one corner of the rectangle.</param>
        /// <param name="boxX2">The x coordinate of the opposite corner of the rectangle.</param>
        /// <param name="boxY2">The y coordinate of the opposite corner of the rectangle.</param>
        /// <param name="sX1">The x start coordinate of the given line segment.</param>
        /// <param name="sY1">The y start coordinate of the given line segment.</param>
        /// <param name="sX2">The x target coordinate of the given line segment.</param>
        /// <param name="sY2">The y target coordinate of the given line segment.</param>
        public static bool BoxIntersectsSegment(double boxX1, double boxY1, double boxX2, double boxY2,
            double sX1, double sY1, double sX2, double sY2)
        {
            sbyte outcode1 = OutCode(boxX1, boxY1, boxX2, boxY2, sX1, sY1);
            // An endpoint inside the box already means an intersection.
            if (outcode1 == 0) return true;
            sbyte outcode2 = OutCode(boxX1, boxY1, boxX2, boxY2, sX2, sY2);
            if (outcode2 == 0) return true;
            // Use Cohen Sutherland Clipping
            while (true) {
                // Both endpoints beyond the same side means no intersection.
                if ((outcode1 & outcode2) != 0)
                    return false;
                // Bits 1 and 2 are LEFT and RIGHT. In that case the first endpoint is clipped to
                // that vertical boundary; otherwise it lies above or below and is clipped to a
                // horizontal boundary.
                if ((outcode1 & 3) != 0) {
                    double x = boxX1;
                    if ((outcode1 & RIGHT) != 0)
                        x = boxX2;
                    sY1 += (x - sX1) * (sY2 - sY1) / (sX2 - sX1);
                    sX1 = x;
                }
                else {
                    double y = boxY1;
                    if ((outcode1 & BOTTOM) != 0)
                        y = boxY2;
                    sX1 += (y - sY1) * (sX2 - sX1) / (sY2 - sY1);
                    sY1 = y;
                }
                // Repeats until the clipped point lies inside the box or shares an outside side
                // with the other endpoint.
                outcode1 = OutCode(boxX1, boxY1, boxX2, boxY2, sX1, sY1);
                if (outcode1 == 0) break;
            }
            return true;
        }

        /// <summary>
        /// Compute the bit code for a point (x,y) using the clip boundaries.
        /// </summary>
        static sbyte OutCode(double boxX1, double boxY1, double boxX2, double boxY2, double x, double y)
        {
            sbyte code = 0;

            // Left and right exclude each other, as do top and bottom, so at most one bit is set
            // per axis.
            if (x < boxX1)
                code = LEFT;
            else if (x > boxX2)
                code = RIGHT;
            if (y < boxY1)
                code |= TOP;
            else if (y > boxY2)
                code |= BOTTOM;

            return code;
        }

        /// <summary>
        /// Decides whether the two segments intersect each other.
        /// </summary>
        /// <returns>The intersection <see cref="YPoint">point</see> if both
        /// given segments intersect each other, <see langword="null"></see>
        /// otherwise.</returns>
        /// <seealso cref="IntersectionAlgorithm"/>
        /// <seealso cref="IIntersectionHandler"/>
        public static YPoint GetIntersection(LineSegment s1, LineSegment s2)
        {
            //swap lines if the second one is vertical
            if (s2.IsVertical) {
                // After the swap, s1 is the vertical segment whenever either segment is vertical.
                LineSegment swap = s1;
                s1 = s2;
                s2 = swap;
            }

            // check if first segment is vertical
            if (s1.IsVertical) {
                // If s2 is also vertical, its x interval is empty and null is returned.
                if (!s2.IsInXIntervall(s1.FirstEndPoint.X)) {
                    return null;
                }
                double s2Slope = s2.Slope;
                if (double.IsInfinity(s2Slope) || double.IsNaN(s2Slope)) {
                    return null;
                }

                double s2OffSet = s2.XOffset;
                if (double.IsInfinity(s2OffSet) || double.IsNaN(s2OffSet)) {
                    return null;
                }

                double yValue = s2.XOffset + s2.Slope * s1.FirstEndPoint.X;
                if (!s1.IsInYIntervall(yValue)) {
                    return null;
                }
                return new YPoint(s1.FirstEndPoint.X, yValue);
            }

            double slope1 = s1.Slope;
            double slope2 = s2.Slope;
            // Parallel segments return null, including collinear overlapping ones.
            if (slope1 == slope2) {
                return null;
            }
            // Solves slope1 * x + xOffset1 = slope2 * x + xOffset2 for x.
            double xValue = (s2.XOffset - s1.XOffset) / (slope1 - slope2);
            if (!s1.IsInXIntervall(xValue) || !s2.IsInXIntervall(xValue)) {
                return null;
            }
            return new YPoint(xValue, xValue * slope1 + s1.XOffset);
        }

        /// <summary>
        /// Converts this segment to a new <see cref="YVector"/>
        /// representation.
        /// </summary>
        public virtual YVector ToYVector()
        {
            return new YVector(targePoint, sourcePoint);
        }

        /// <summary>
        /// Converts this <see cref="LineSegment"/> to an <b>infinite</b> <see cref="AffineLine"/>
        /// </summary>
        public virtual AffineLine ToAffineLine()
        {
            return new AffineLine(targePoint, sourcePoint);
        }

        /// <summary>
        /// Returns the delta on the x-axis for start and end point of this LineSegment.
        /// </summary>
        public virtual double DeltaX
        {
            get
            {
                return targePoint.X - sourcePoint.X;
            }
        }

        /// <summary>
        /// Returns the delta on the y-axis for start and end point of this LineSegment.
        /// </summary>
        public virtual double DeltaY
        {
            get
            {
                return targePoint.Y - sourcePoint.Y;
            }
        }

        public override string ToString()
        {
            return "SP: " + sourcePoint + " TP: " + targePoint;
        }

        //bit code operations
        const sbyte LEFT = 1;   // 0001
        const sbyte RIGHT = 2;  // 0010
        const sbyte TOP = 4;    // 0100
        const sbyte BOTTOM = 8; // 1000

        static double TOLERANCE = 0.00000001;

        private YPoint sourcePoint;
        private YPoint targePoint;
        private double slope;
        private double xOffset;
        private YRectangle boundingBox;
	}
}
