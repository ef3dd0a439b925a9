namespace zaldaNia.Algorithms
{
    internal sealed class LLB
    {
        private readonly LLL detector;

        private readonly LLN origin;
        private readonly LLN destination;

        // those two values are used multiple times, so it pays off to cache them 
        private readonly Lgh _deltaX;
        private readonly Lgh _deltaY;

        private readonly LLN start;
        private readonly LLN end;

        public LLB(LLN start, LLN end, LLL detector)
        {
            this.origin = start;
            this.destination = end;

            // Homogeneous difference x_dest*w_orig - x_orig*w_dest: the x extent scaled by both
            // weights, with no division needed.
            _deltaX = this.destination.f().nV(this.origin.a()).nk(this.origin.f().nV(this.destination.a()));
            _deltaY = this.destination.e().nV(this.origin.a()).nk(this.origin.e().nV(this.destination.a()));

            this.detector = detector;

            // start/end follow the detector's ordering, while origin/destination keep the caller's
            // direction; containment tests use the ordered pair.
            if (this.detector.at().Compare(this.origin, this.destination) < 0)
            {
                /* compute the ordered endpoints, i.e. with the lower of both in start */
                this.start = this.origin;
                this.end = this.destination;
            }
            else
            {
                this.start = this.destination;
                this.end = this.origin;
            }
        }

        public LLN d()
        {
            return origin;
        }

        public LLN b()
        {
            return destination;
        }

        public Lgh c()
        {
            return _deltaX;
        }

        public Lgh e()
        {
            return _deltaY;
        }

        /// <summary> Checks if this segment has zero length, i.e. both end points
        /// describe the same point.
        /// </summary>
        public bool a()
        {
            return _deltaX.Qn() == 0 && _deltaY.Qn() == 0;
        }

        /// <summary>
        /// A point lies on the segment when it is collinear with the endpoints and falls between
        /// start and end in the detector's order.
        /// </summary>
        public bool nY(LLN s)
        {
            if (a())
            {
                return Equals(origin, s);
            }

            /* compute whether the given coordinates are in between the the end points */
            LLN startNode = d();
            LLN endNode = b();

            if (detector.kY(startNode, endNode, s) != 0)
            {
                return false;
            }

            /* the point is on the line formed by the given edge, now we compare the coords */
            System.Collections.IComparer comparer = detector.at();
            return comparer.Compare(start, s) <= 0 && comparer.Compare(s, end) <= 0;
        }

        public bool nY(LLB e)
        {
            /* easy way if one of the edges has zero length */
            if (a())
            {
                return e.nY(origin);
            }

            if (e.a())
            {
                return nY(e.d());
            }

            // s1/s2 give the side of this line that each end of e lies on, and s3/s4 the side of
            // e's line that each end of this segment lies on.
            int s1 = detector.MF(this, e.d());
            int s2 = detector.MF(this, e.b());

            int s3 = detector.MF(e, d());
            int s4 = detector.MF(e, b());

            if (s1 == 0 && s2 == 0)
            {
                /* collinear edges intersect if one contains an endpoint of the other */
                return e.nY(d()) || e.nY(b()) || nY(e.d()) || nY(e.b());
            }

            if (s1 == s2)
            {
                /* the endpoints of the second line are on the same side of the first line */
                return false;
            }

            /* the endpoints of the first line have to be on different sides of the second line */
            return s3 != s4;
        }

        /// <summary>
        /// Returns a crossing point, or null when the segments do not meet. For overlapping
        /// collinear segments it returns one contained endpoint, checked in this order.
        /// </summary>
        public LLN X(LLB e)
        {
            LLN x11 = origin;
            LLN x12 = destination;

            LLN x21 = e.d();
            LLN x22 = e.b();
            /* easy way if one of the edges has zero length */
            if (a())
            {
                if (e.nY(x11))
                {
                    return x11;
                }

                return null;
            }

            if (e.a())
            {
                if (nY(x21))
                {
                    return x21;
                }

                return null;
            }

            int s1 = detector.MF(this, e.d());
            int s2 = detector.MF(this, e.b());

            int s3 = detector.MF(e, d());
            int s4 = detector.MF(e, b());

            if (s1 == 0 && s2 == 0)
            {
                /* collinear edges: return a common endpoint, if any */
                if (e.nY(x11))
                {
                    return x11;
                }
                if (e.nY(x12))
                {
                    return x12;
                }
                if (nY(x21))
                {
                    return x21;
                }
                if (nY(x22))
                {
                    return x22;
                }

                return null;
            }

            if (s1 == s2)
            {
                /* the endpoints of the second line are on the same side of the first line */
                return null;
            }

            if (s3 == s4)
            {
                /* the endpoints of the first line are on the same side of the second line */
                return null;
            }

            // The endpoint tests above keep K from being called for segments that do not cross.
            return K(e);
        }

        public LLN K(LLB e)
        {
            LLN x11 = origin;
            LLN x12 = destination;

            LLN x21 = e.d();
            LLN x22 = e.b();

            // Cross product of the two direction vectors; it is zero exactly when the lines are
            // parallel.
            Lgh d = _deltaY.nV(e._deltaX).nk(e._deltaY.nV(_deltaX));

            /* parallel lines have no single intersection point */
            if (d.Qn() == 0)
            {
                return null;
            }

            // Line constant x2*y1 - x1*y2 of each segment, which together with the deltas gives
            // the intersection by Cramer's rule.
            Lgh _xNum = (x12.f().nV(x11.e())).nk(x11.f().nV(x12.e()));
            Lgh _xNum2 = (x22.f().nV(x21.e())).nk(x21.f().nV(x22.e()));

            Lgh x = _xNum2.nV(_deltaX).nk(_xNum.nV(e._deltaX));
            Lgh y = _xNum2.nV(_deltaY).nk(_xNum.nV(e._deltaY));

            // The denominator becomes the weight; LLN flips all signs if it is negative.
            return new LLN(x, y, d);
        }

        public override bool Equals(object obj)
        {
            if ((object) this == obj)
            {
                return true;
            }

            if (obj is LLB)
            {
                LLB e = (LLB) obj;
                // Direction matters: a segment and its reverse are not equal.
                return Equals(e.origin, origin) && Equals(e.destination, destination);
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return 31*origin.GetHashCode() + destination.GetHashCode();
        }

        /// <returns> A debug string containing this instance
        /// </returns>
        public override string ToString()
        {
            return "[S: " + origin + " - T:" + destination + ']';
        }
    }
}
