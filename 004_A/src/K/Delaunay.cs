namespace K {
    using System;
    using System.Collections;
    
    /// <summary>
    /// Singleton predicate set: floating-point filters with exact-arithmetic fallback for
    /// orientation and point order.
    /// </summary>
    sealed internal class oYB : oYf {
        
        // Gets the sole instance of this class.
        // @return the sole instance of this class.
        public static oYB a() {
            return instance;
        }
        
        //--------------------------------------------------------------------------
        // The sole instance of this class
        //--------------------------------------------------------------------------
        // The sole instance of this class.
        private static readonly oYB instance = new oYB();
        //--------------------------------------------------------------------------
        // defs
        //--------------------------------------------------------------------------
        private static readonly double epsilon = MS.t(0.5, 52d, '̫', '̬');
        
        private static readonly IComparer pointComparer = new oYB.aKc();
        private static readonly IComparer xComparer = new oYB.aKU();
        private static readonly IComparer yComparer = new oYB.aKe();
        private static readonly IComparer segmentComparer = new oYB.aKt();
        
        // Tests the given point against the polygon formed by the given corners.
        // @return <code>true</code> if the point is classified positively
        // relative to the polygon; <code>false</code>, otherwise.
        public bool rG(oYJ[] corners, oYJ p) {
            // The polygon keeps the corners' own orientation, so P's sign depends on the winding
            // as given.
            oYM polygon = new oYM(corners, true, this);
            return polygon.P(p) > 0;
        }
        
        // Computes the x coordinate of the given node.
        public double fr(oYJ node) {
            return node.b()/node.d();
        }
        
        // Computes the y coordinate of the given node.
        public double fb(oYJ node) {
            return node.c()/node.d();
        }
        
        // Obtains the comparator for comparing two segments of the graph.
        // @return comparator for segments.
        public System.Collections.IComparer @as() {
            return segmentComparer;
        }
        
        // Obtains the comparator for comparing two points of the graph.
        // @return comparator.
        public System.Collections.IComparer at() {
            return pointComparer;
        }
        
        // Obtains the comparator for comparing the x values of two points of the
        // graph.
        // @return comparator for x values.
        public System.Collections.IComparer au() {
            return xComparer;
        }
        
        // Obtains the comparator for comparing the y values of two points of the
        // graph.
        // @return comparator for y values.
        public System.Collections.IComparer av() {
            return yComparer;
        }
        
        // Tells whether or not the given node is located to the right of the
        // directed line (a->b) by comparing the the angle {p,a,b) in clockwise
        // direction to pi: <ul>
        // <li> <b> -1</b>, if <i> p </i> is located 'right' of <i> a->b </i>,
        // <li> <b>0</b>, if <i> p </i> is located 'on' <i> a->b </i>,
        // <li> <b> 1</b>, if <i> p </i> is located 'left' of <i> a->b </i>; </ul>
        public int wj(oYJ start, oYJ end, oYJ p) {
            // Homogeneous coordinates are used without division; the determinant equals the true
            // orientation scaled by the product of weights.
            double x1 = start.b(), y1 = start.c(), w1 = start.d();
            double x2 = end.b(), y2 = end.c(), w2 = end.d();
            double x3 = p.b(), y3 = p.c(), w3 = p.d();
            double y1w2 = y1*w2, y2w1 = y2*w1;
            double x1w3 = x1*w3, x3w1 = x3*w1;
            double x1w2 = x1*w2, x2w1 = x2*w1;
            double y1w3 = y1*w3, y3w1 = y3*w1;
            // Floating-point estimate of the orientation determinant; its sign is trusted only
            // when outside the error bound.
            double determinant = ((x1w2-x2w1)*(y1w3-y3w1) - (y1w2-y2w1)*(x1w3-x3w1));
            y1w2 = dC.w(y1w2, 862, 853);
            y2w1 = dC.w(y2w1, 279, 284);
            x1w3 = dC.w(x1w3, 754, 761);
            x3w1 = dC.w(x3w1, 592, 603);
            x1w2 = dC.w(x1w2, 209, 218);
            x2w1 = dC.w(x2w1, 845, 838);
            y1w3 = dC.w(y1w3, 792, 787);
            y3w1 = dC.w(y3w1, 597, 606);
            // Error bound grows with the magnitudes of the products; results inside it are
            // recomputed exactly.
            double bound = 40d * ((y1w2+y2w1)*(x1w3+x3w1) + (x1w2+x2w1)*(y1w3+y3w1)) * epsilon;
            if (determinant > bound) {
                return 1;
            } else if (determinant < -bound) {
                return -1;
            } else if (bound < 1) {
                return 0;
            }
            return this.n(start, end, p);
        }
        
        // Computes the orientation test of wj(oYJ, oYJ, oYJ) with exact arithmetic.
        protected int n(oYJ start, oYJ end, oYJ p) {
            oYk x1 = start.f(), y1 = start.e(), w1 = start.a();
            oYk x2 = end.f(), y2 = end.e(), w2 = end.a();
            oYk x3 = p.f(), y3 = p.e(), w3 = p.a();
            oYk dx = x2.fU(w1).SZ(x1.fU(w2));
            oYk dy = y2.fU(w1).SZ(y1.fU(w2));
            // Exact sign of the same determinant, using the exact coordinate parts of each node.
            return dy.fU(x1.fU(w3).SZ(x3.fU(w1))).fp(dx.fU(y1.fU(w3).SZ(y3.fU(w1))));
        }
        
        // Creates a new segment for the given nodes.
        // @param s the first node of the segment
        // @param t the second node of the segment
        public oYg rN(oYJ s, oYJ t) {
            return new oYg(s, t, this);
        }
        
        // Creates a new node for the given 2D point.
        // @param point the point to create the node for.
        // @return the created Node object for the given coordinates.
        public oYJ fV(of point) {
            return rI(point.A, point.t);
        }
        
        // Creates a new node for the given coordinates, rounded to two decimal
        // places.
        // @param x the x coordinate of the node.
        // @param y the y coordinate of the node.
        // @return the created node.
        public oYJ rI(double x, double y) {
            // Each coordinate becomes value*100 rounded over 100, then reduced; e.g. 1.25 gives
            // 125/100, reduced to 5/4.
            long[] xFraction = P(Discretize(x, 100));
            long[] yFraction = P(Discretize(y, 100));
            // Shared factor of the two denominators lets both coordinates use one weight; e.g. 5/4
            // and 1/2 give divisor 2.
            long divisor = n(xFraction[1], yFraction[1]);
            oYk xNumerator = Exact(xFraction[0]);
            oYk xDenominator = Exact(xFraction[1]/divisor);
            oYk yNumerator = Exact(yFraction[0]);
            oYk yDenominator = Exact(yFraction[1]/divisor);
            // Node is (xn*(yd/g), yn*(xd/g), (xd/g)*yd); for 5/4 and 1/2: (5, 2, 4), i.e. x=1.25,
            // y=0.5.
            return new oYJ(xNumerator.fU(yDenominator), yNumerator.fU(xDenominator), xDenominator.fU(Exact(yFraction[1])));
        }
        
        // Converts the given long value to an exact value.
        // @param value the integer value to be converted.
        // @return exact value representing value.
        private static oYk Exact(long value) {
            return new oYE(value);
        }
        
        // Tells whether or not the given node is located to the right of the
        // given segment, see wj(oYJ, oYJ, oYJ).
        public int rh(oYg segment, oYJ p) {
            return wj(segment.d(), segment.b(), p);
        }
        
        // Tells whether or not p is located 'right' of the directed line
        // (start->end).
        public bool wQ(oYJ start, oYJ end, oYJ p) {
            return wj(start, end, p) < 0;
        }
        
        // Tells whether or not p is located 'left' of the directed line
        // (start->end).
        public bool wO(oYJ start, oYJ end, oYJ p) {
            return wj(start, end, p) > 0;
        }
        
        // Tells whether or not p is located 'on' the directed line
        // (start->end).
        public bool wD(oYJ start, oYJ end, oYJ p) {
            return wj(start, end, p) == 0;
        }
        
        // Computes a new point with absolute coordinates representing the given
        // node.
        // @param node the node to compute the absolute point for.
        // @return the absolute point of <code>node</code>.
        public of ft(oYJ node) {
            return new of(fr(node), fb(node));
        }
        
        // Reduces the given fraction by the greatest common divisor of its
        // numerator and denominator.
        // @param fraction the numerator and the denominator.
        // @return the reduced fraction.
        internal static long[] P(long[] fraction) {
            // If both parts are zero the divisor is 0 and the division throws.
            long divisor = n(fraction[0], fraction[1]);
            fraction[0] /= divisor;
            fraction[1] /= divisor;
            return fraction;
        }
        
        // Computes the greatest common divisor for the given pair of longs.
        // @param first the first long
        // @param second the second long
        // @return gcd(first,second)
        internal static long n(long first, long second) {
            // Euclid's algorithm; the result is returned as a non-negative value.
            long tmp;
            long x = first, y = second;
            while (true) {
                if (y == 0L) {
                    break;
                }
                tmp = x;
                x = y;
                y = tmp % y;
            }
            return Math.Abs(x);
        }
        
        // Converts the given double value to a fraction with the given
        // denominator.
        // @param value the value to be converted.
        // @param precision the denominator of the fraction.
        // @return the numerator and the denominator.
        private static long[] Discretize(double value, int precision) {
            long[] fraction = new long[2];
            fraction[0] = YR.tw(value*precision);
            fraction[1] = precision;
            return fraction;
        }
        
        //--------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------
        
        public oYB() {
        }
    
        /// <summary>
        /// Compares x by cross-multiplying weights: x1*w2 against x2*w1, avoiding division.
        /// </summary>
        sealed internal class aKU : IComparer, Yv.GZ {
            public int Compare(object o1, object o2) {
                oYJ first = (oYJ)o1, second = (oYJ)o2;
                double left = first.b()*second.d();
                double right = second.b()*first.d();
                double difference = left - right;
                left = dC.w(left, 556, 551);
                right = dC.w(right, 263, 268);
                // Relative error bound for the two products; only uncertain differences go to
                // exact arithmetic.
                double bound = 4d * (left + right) * epsilon;
                if (difference > bound) {
                    return 1;
                } else if (difference < -bound) {
                    return -1;
                } else if (bound < 1) {
                    return 0;
                }
                oYk exactLeft = first.f().fU(second.a());
                oYk exactRight = second.f().fU(first.a());
                return exactLeft.fp(exactRight);
            }
        }
    
        sealed internal class aKe : IComparer, Yv.GZ {
            public int Compare(object o1, object o2) {
                oYJ first = (oYJ)o1, second = (oYJ)o2;
                double left = first.c()*second.d();
                double right = second.c()*first.d();
                double difference = left - right;
                left = dC.w(left, 911, 900);
                right = dC.w(right, 858, 849);
                double bound = 4d * (left + right) * epsilon;
                if (difference > bound) {
                    return 1;
                } else if (difference < -bound) {
                    return -1;
                } else if (bound < 1) {
                    return 0;
                }
                oYk exactLeft = first.e().fU(second.a());
                oYk exactRight = second.e().fU(first.a());
                return exactLeft.fp(exactRight);
            }
        }
    
        /// <summary>
        /// Lexicographic order: x first, then y on ties.
        /// </summary>
        sealed internal class aKc : IComparer, Yv.GZ {
            public int Compare(object o1, object o2) {
                oYJ first = (oYJ)o1, second = (oYJ)o2;
                double left = first.b()*second.d();
                double right = second.b()*first.d();
                double difference = left - right;
                left = dC.w(left, 989, 982);
                right = dC.w(right, 581, 590);
                double bound = 4d * (left + right) * epsilon;
                if (difference > bound) {
                    return 1;
                } else if (difference < -bound) {
                    return -1;
                } else if (bound < 1) {
                    left = first.c()*second.d();
                    right = second.c()*first.d();
                    difference = left - right;
                    left = dC.w(left, 534, 541);
                    right = dC.w(right, 820, 831);
                    bound = 4d * (left + right) * epsilon;
                    if (difference > bound) {
                        return 1;
                    } else if (difference < -bound) {
                        return -1;
                    } else if (bound < 1) {
                        return 0;
                    }
                }
                oYk exactLeft = first.f().fU(second.a());
                oYk exactRight = second.f().fU(first.a());
                int result = exactLeft.fp(exactRight);
                if (result == 0) {
                    oYk exactTop = first.e().fU(second.a());
                    oYk exactBottom = second.e().fU(first.a());
                    return exactTop.fp(exactBottom);
                }
                return result;
            }
        }
    
        /// <summary>
        /// Orders segments by slope dy/dx; vertical segments sort after all others and compare
        /// equal among themselves.
        /// </summary>
        sealed internal class aKt : IComparer, Yv.GZ {
            public int Compare(object o1, object o2) {
                oYg first = (oYg)o1, second = (oYg)o2;
                oYk dx1 = first.c(), dx2 = second.c();
                oYk dy1 = first.e(), dy2 = second.e();
                if (dx1.bV() == 0) {
                    if (dx2.bV() == 0) {
                        return 0;
                    }
                    return 1;
                } else if (dx2.bV() == 0) {
                    return -1;
                }
                // Compares dy1/dx2 via cross products; the sign flips when exactly one dx is
                // negative, since multiplying by it reverses the inequality.
                int result = dy1.fU(dx2).fp(dy2.fU(dx1));
                if (dx1.bV()*dx2.bV() < 0) {
                    return -result;
                }
                return result;
            }
        }
    }
    
    /// <summary>
    /// Polygon over homogeneous corners with point location; despite the comments it accepts any
    /// corner count.
    /// </summary>
    sealed internal class oYM {
        
        // the underlying computer (e.g. the computer used for
        // discretizing)
        private oYf computer;
        
        // the corners of the triangles
        private oYJ[] corners;
        
        // the segments of the triangle
        private oYg[] segments;
        
        // the left extreme of this triangle
        private oYJ left;
        
        // the right extreme of this triangle
        private oYJ right;
        
        // the top extreme of this triangle
        private oYJ top;
        
        // the bottom extreme of this triangle
        private oYJ bottom;
        
        // the rotation value of the corners of this triangle
        internal int t;
        
        
        // Constructs a new triangle using the given points and the given computer.
        // @param
        //            points the corners of the triangle.
        // @param
        //            keepOrientation whether or not the rotation value of the
        //            corners is kept; otherwise the corners are reordered if needed.
        // @param
        //            computer the computer to discretize and to control the arrangement
        //            of the points within.
        public oYM(oYJ[] points, bool keepOrientation, oYf computer) {
            this.computer = computer;
            bool reverse = false;
            // Winding computed from the input order before corners are stored.
            int orientation = this.fS(points);
            if (keepOrientation) {
                t = orientation;
            } else {
                t = 0;
                // Without keepOrientation, winding 1 is reversed so t is always 0 and corners run
                // the other way.
                if (orientation == 1) {
                    reverse = true;
                }
            }
            int count = points.Length;
            corners = new oYJ[count];
            segments = new oYg[count];
            System.Collections.IComparer xComparer = computer.au(), yComparer = computer.av();
            left = points[0];
            right = points[0];
            top = points[0];
            bottom = points[0];
            for (int i = 0; i < count; i++) {
                oYJ k = points[i];
                if (reverse) {
                    corners[count - i - 1] = k;
                    // Reversed storage pairs each corner with its predecessor so segments still
                    // chain corner[i] to corner[i+1].
                    segments[count - i - 1] = computer.rN(k, points[(i - 1 + count)%count]);
                } else {
                    corners[i] = k;
                    segments[i] = computer.rN(k, points[(i + 1)%count]);
                }
                if (xComparer.Compare(k, left) < 0) {
                    left = k;
                }
                if (xComparer.Compare(k, right) > 0) {
                    right = k;
                }
                if (yComparer.Compare(k, top) < 0) {
                    top = k;
                }
                if (yComparer.Compare(k, bottom) > 0) {
                    bottom = k;
                }
            }
        }
        
        // Tells whether or not the given point is inside this triangle.
        // @param
        //            p the point to make the test with
        // @return the location of the given point relative to this triangles:
        // <ol>
        // <li>0 if p is on the border of this triangle</li>
        // <li>1 if p is inside this triangle</li>
        // <li>2 if p is outside this triangle</li>
        // </ol>
        public int fS(oYJ p) {
            System.Collections.IComparer comparer = computer.au();
            System.Collections.IComparer yOrder = computer.av();
            int i;
            {
                int c1 = comparer.Compare(p, left);
                int c2 = comparer.Compare(p, right);
                int c3 = yOrder.Compare(p, top);
                int c4 = yOrder.Compare(p, bottom);
                // Quick rejection by the bounding extremes before the exact segment tests.
                if (c1 < 0 || c2 > 0 || c3 < 0 || c4 > 0) {
                    return 2;
                }
                for (i = 0; i < segments.Length; i++) {
                    if (segments[i].fX(p)) {
                        return 0;
                    }
                }
            }
            // Ray-crossing count using x order; each edge is half-open in x so a vertex on the ray
            // is counted once.
            comparer = computer.au();
            {
                int crossings = 0;
                for (int k = 0; k < segments.Length; k++) {
                    oYg segment = segments[k];
                    oYJ start = segment.d(), end = segment.b();
                    int order = comparer.Compare(start, end);
                    // Vertical edges cannot cross a ray going along y and are skipped.
                    if (order == 0) {
                        continue;
                    }
                    if (order > 0) {
                        oYJ tmp = start;
                        start = end;
                        end = tmp;
                    }
                    if (comparer.Compare(start, p) > 0) {
                        continue;
                    }
                    if (comparer.Compare(p, end) >= 0) {
                        continue;
                    }
                    // Count edges with p on the right of the left-to-right edge, i.e. edges on one
                    // fixed side of p.
                    if (computer.wj(start, end, p) < 0) {
                        crossings++;
                    }
                }
                if (crossings%2 != 0) {
                    return 1;
                }
                return 2;
            }
        }
        
        // Tells where the given point is relative to this triangle.
        // 
        // @param
        //            p the point to be tested relative to this triangle.
        // @return 0 if the point is on the border of this triangle; otherwise 1 or
        // -1 depending on whether the point is inside or outside and on the
        // rotation value of this triangle.
        public int P(oYJ p) {
            int region = this.fS(p);
            switch (region) {
                case 0:
                    return 0;
                case 1: {
                    // With t 0, inside gives 1 and outside -1; with t 1 the signs swap.
                    if (t == 0) {
                        return 1;
                    }
                    return -1;
                }
                case 2: {
                    if (t == 0) {
                        return -1;
                    }
                    return 1;
                }
                default:
                    throw new System.Exception("Illegal return value of regionOf: "
                            + region);
            }
        }
        
        // Computes the intersection nodes of the given segment with the segments
        // of this triangle.
        // @param segment the segment to intersect with
        // @return the intersection nodes.
        public oYJ[] fS(oYg segment) {
            // An intersection shared by two adjacent edges, such as a corner, can be added more
            // than once.
            Yt intersections = new Yt();
            for (int i = 0; i < segments.Length; i++) {
                oYJ intersection = segment.L(segments[i]);
                if (intersection == null)
                    continue;
                intersections.Add(intersection);
            }
            return (oYJ[])intersections.V(new oYJ[intersections.get_Count()]);
        }
        
        // Obtains the rotation value of this triangle
        // @return the rotation value of this triangle.
        public int R() {
            return t;
        }
        
        //--------------------------------------------------------------------------
        // auxiliaries methods for triangle construction
        //--------------------------------------------------------------------------
        
        // Computes the rotation value of the given vertices around the most left
        // node of them.
        // @param points the corners of the triangle.
        // @return 0 if the neighbours of the most left node are not turning right,
        // 1 otherwise.
        protected int fS(oYJ[] points) {
            int count = points.Length;
            // Leftmost corner by the point comparer, so ties on x pick the lower y.
            oYJ leftmost = points[0];
            int index = 0;
            System.Collections.IComparer comparer = computer.at();
            for (int i = 1; i < count; i++) {
                oYJ candidate = points[i];
                if (comparer.Compare(candidate, leftmost) < 0) {
                    leftmost = candidate;
                    index = i;
                }
            }
            oYJ previous = points[index > 0 ? index - 1 : points.Length - 1];
            oYJ next;
            int side;
            // Skips neighbours collinear with previous and leftmost until a turn is found or the
            // loop returns to previous.
            do {
                next = points[index++ % count];
                side = computer.wj(previous, leftmost, next);
            } while (side == 0 && next != previous);
            // Zero side (all collinear) counts as orientation 0.
            return side >= 0 ? 0 : 1;
        }
    }
}
