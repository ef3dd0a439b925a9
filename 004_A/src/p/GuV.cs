/*
 * Holds a segment between two GWZ points, with deltaX and deltaY derived from both and the
 * endpoints also kept in the order set by calculator.at(). A point lies on it when calculator.XV
 * returns 0 and the point falls between the ordered endpoints, ends included. Segment tests use
 * calculator.iK of each segment against the other's endpoints. G returns a shared point or null,
 * calling u when both iK pairs differ. When both deltas have ig() of 0, the segment is handled as
 * the lone point source.
 */
namespace p
{
    //basically it is a line segment
    internal sealed class GuV
    {
        private readonly GWt calculator;
        private readonly GWZ source;
        private readonly GWZ target;
        private readonly GWZ minPoint;
        private readonly GWZ maxPoint;
        private readonly GWR deltaX;
        private readonly GWR deltaY;

        public GuV(GWZ x, GWZ y, GWt ft)
        {
            this.source = x;
            this.target = y;
            // Each delta joins target's coordinate paired through be with source's w (a()) to
            // source's coordinate paired with target's w.
            this.deltaX = target.f().be(source.a()).bO(source.f().be(target.a()));
            this.deltaY = target.e().be(source.a()).bO(source.e().be(target.a()));

            calculator = ft;

            // Ties fall to the else branch, making target the minPoint.
            if (calculator.at().Compare(source, target) < 0)
            {
                minPoint = source;
                maxPoint = target;
            }
            else
            {
                minPoint = target;
                maxPoint = source;
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public GWZ d() { return source; }

        [System.Runtime.CompilerServices.SpecialName]
        public GWZ b() { return target; }

        [System.Runtime.CompilerServices.SpecialName]
        public GWR c() { return deltaX; }

        [System.Runtime.CompilerServices.SpecialName]
        public GWR e() { return deltaY; }

        [System.Runtime.CompilerServices.SpecialName]
        public bool a()
        {
            return deltaX.ig() == 0 && deltaY.ig() == 0;
        }

        /// <summary>
        /// A degenerate segment holds only points equal to source. Otherwise XV must be 0 and x
        /// must lie between minPoint and maxPoint, both inclusive.
        /// </summary>
        public bool bT(GWZ x)
        {
            if (a())
            {
                return source.Equals(x);
            }
            else
            {
                var geoS = d();
                var geoT = b();

                if (calculator.XV(geoS, geoT, x) == 0)
                {
                    var comparer = calculator.at();

                    if (comparer.Compare(minPoint, x) > 0)
                    {
                        return false;
                    }
                    else
                    {
                        return comparer.Compare(x, maxPoint) <= 0;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// A degenerate side reduces to containment in the other segment. When both of x's
        /// endpoints give iK 0 against this, any endpoint lying inside the other segment decides.
        /// Otherwise the result is true only when x's endpoints differ in iK against this and
        /// this's endpoints differ against x.
        /// </summary>
        public bool bT(GuV x)
        {
            if (a())
            {
                return x.bT(source);
            }
            else
            {
                if (x.a())
                {
                    return bT(x.d());
                }
                else
                {
                    int o1 = calculator.iK(this, x.d());
                    int o2 = calculator.iK(this, x.b());

                    int o3 = calculator.iK(x, d());
                    int o4 = calculator.iK(x, b());

                    if (o1 == 0 && o2 == 0)
                    {
                        if (x.bT(d()) || x.bT(b()))
                            return true;

                        return bT(x.d()) || bT(x.b());
                    }

                    if (o1 == o2)
                    {
                        return false;
                    }

                    return o3 != o4;
                }
            }
        }

        /// <summary>
        /// Follows the cases of bT(GuV). When both iK results are 0, it returns the first endpoint
        /// found inside the other segment, trying s, t, r, then ft. So for an overlap only one
        /// endpoint comes back.
        /// </summary>
        public GWZ G(GuV x)
        {
            GWZ s = source;
            GWZ t = target;

            GWZ r = x.d();
            GWZ ft = x.b();

            if (a())
            {
                if (x.bT(s))
                {
                    return s;
                }
                else
                {
                    return null;
                }
            }
            else if (x.a())
            {
                if (bT(r))
                {
                    return r;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                int o1 = calculator.iK(this, x.d());
                int o2 = calculator.iK(this, x.b());

                int o3 = calculator.iK(x, d());
                int o4 = calculator.iK(x, b());

                if (o1 == 0 && o2 == 0)
                {
                    if (x.bT(s))
                    {
                        return s;
                    }
                    else if (x.bT(t))
                    {
                        return t;
                    }
                    else if (bT(r))
                    {
                        return r;
                    }
                    else if (bT(ft))
                    {
                        return ft;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (o1 != o2 && o3 != o4)
                {
                    return u(x);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Checks no endpoint bounds; G tests them before calling. A d with ig() of 0 returns
        /// early, so d becomes the point's third coordinate only when ig() is nonzero. GWZ then
        /// swaps in iU() values when it is negative.
        /// </summary>
        public GWZ u(GuV x)
        {
            GWZ s = source;
            GWZ t = target;
            GWZ r = x.d();
            GWZ ft = x.b();

            var d = deltaY.be(x.c()).bO(x.e().be(deltaX));

            if (d.ig() == 0)
            {
                // no solution lines parallel
                return null;
            }
            else
            {
                var n = t.f().be(s.e()).bO(s.f().be(t.e()));
                var m = ft.f().be(r.e()).bO(r.f().be(ft.e()));

                var nrx = m.be(deltaX).bO(n.be(x.c()));
                var nry = m.be(deltaY).bO(n.be(x.e()));

                return new GWZ(nrx, nry, d);
            }
        }

        /// <summary>
        /// Requires the same source and target in the same order, so a reversed segment is not
        /// equal, matching GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            else if (obj is GuV m)
            {
                if (object.Equals(m.d(), source))
                {
                    return object.Equals(m.b(), target);
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return 31 * source.GetHashCode() + target.GetHashCode();
        }

        public override string ToString()
        {
            return "[S: " + source + " - T:" + target + ']';
        }
    }
}
