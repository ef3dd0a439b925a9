/*
 * Supports path routing with three groups of types. FuP records an event with a coordinate, a
 * [minimum..maximum] range, an event type and an id, and FuX maps such events to values. Fut wraps
 * an lZ table taken from a data provider, caches itself per key, and splits its nodes into those
 * below and those at or above their limit as W counts uses. FuJ keeps an ordered list of GLx
 * bounds and appends points to an FhQ so that each new point lines up with one side of a chosen
 * bound; GLo seeds that list from a port point, and GLW from corner points of two FhQ objects.
 */
using System;

namespace t
{
    internal sealed partial class FuP
    {
        #region Fields

        private double coordinate;
        private double minimum;
        private double maximum;
        /// <summary>
        /// ToString prints OPEN for the value 8 and CLOSE for every other value.
        /// </summary>
        private sbyte eventType;
        /// <summary>
        /// id alone decides Equals and GetHashCode, so two events with the same id are equal even
        /// if their coordinates or ranges differ.
        /// </summary>
        private long id;
        /// <summary>
        /// Untyped payload read by c() and written by a(object); the constructor leaves it null.
        /// </summary>
        private object data;

        #endregion

        #region Constructors

        public FuP(double coordinate, double minimum, double maximum, sbyte eventType, long id)
        {
            this.coordinate = coordinate;

            this.minimum = minimum;

            this.maximum = maximum;

            this.eventType = eventType;

            this.id = id;

            // R and Q start empty; sw adds to R when first is true and to Q otherwise.
            R = new Fw();

            Q = new Fw();
        }

        #endregion

        #region Methods

        public override bool Equals(object other)
        {
            // Any non-FuP argument is unequal, and so is null, because the is test is false for
            // null.
            if (!(other is FuP))
            {
                return false;
            }

            return ((FuP)other).id == id;
        }

        public override int GetHashCode()
        {
            // Folds the 64-bit id into 32 bits by XORing its high half onto its low half; e.g. id
            // 0x1_0000_0002 gives 2 ^ 1 = 3. The ulong cast makes the shift logical, so a negative
            // id does not fill the high bits with sign bits.
            return (int)((ulong)id ^ (ulong)id >> 32);
        }

        /// <summary>
        /// Routes item into R when first is true, otherwise into Q; the BB overload below does the
        /// same for BB items.
        /// </summary>
        public void sw(bool first, FuP item)
        {
            if (first)
            {
                R.Add(item);
            }
            else
            {
                Q.Add(item);
            }
        }

        public void sw(bool first, BB item)
        {
            if (first)
            {
                R.Add(item);
            }
            else
            {
                Q.Add(item);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public object c()
        {
            return data;
        }

        /// <summary>
        /// Stores the payload that c() returns; any object, including null, is accepted.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void a(object value)
        {
            data = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double d()
        {
            return coordinate;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double b()
        {
            return minimum;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double f()
        {
            return maximum;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public sbyte a()
        {
            return eventType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public long e()
        {
            return id;
        }

        public override string ToString()
        {
            // Passes the tag, coordinate, range ends and id with their separators, in that order,
            // to MV.V; e.g. type 8, coordinate 5, range 1..3 and id 7 supply "OPEN;", 5, ";[", 1,
            // "..", 3, "];#", 7.
            return MV.V(new object[8]
      {
        (object) (eventType == (sbyte) 8 ? "OPEN;" : "CLOSE;"),
        (object) coordinate,
        (object) ";[",
        (object) minimum,
        (object) "..",
        (object) maximum,
        (object) "];#",
        (object) id
      }, 130, 178);
        }
        #endregion
    }

    /// <summary>
    /// Answers lookups for the lY contract: yh accepts only FuP keys, t reads the value stored in
    /// map for a key, and k stores one.
    /// </summary>
    internal sealed class FuX : lY
    {
        #region Fields

        private lQ map;
        #endregion

        #region Constructors

        public FuX()
        {
            map = new lQ();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Every other key type, and null, is rejected.
        /// </summary>
        public override bool yh(object key)
        {
            return key is FuP;
        }
        public override object t(object key)
        {
            return map.tZ(key);
        }

        public void k(FuP key, object value)
        {
            map.J(key, value);
        }
        #endregion
    }

    /// <summary>
    /// Counts uses per node against the value e of that node's entry in the wrapped lZ table;
    /// instances are made only by N, and only with a non-null lZ.
    /// </summary>
    internal sealed class Fut
    {
        /// <summary>
        /// Maps a node to the number of W calls made for it; a node never passed to W has no entry.
        /// </summary>
        private readonly rJ counts;
        private lZ portsInfo;

        private Fut(lZ info)
        {
            portsInfo = info;
            counts = new lQ();
        }

        /// <summary>
        /// Looks first in the cache registered under Fut.G for a Fut stored for c. On a miss it
        /// asks the provider under lZ.G for c's lZ, wraps it, and stores the new Fut when a cache
        /// exists. Returns null when there is no provider or it yields no lZ, and nothing is cached
        /// then.
        /// </summary>
        public static Fut N(rB c)
        {
            rZ cache = (rZ)c.b.tM(Fut.G);
            Fut result = cache == null ? (Fut)null : (Fut)((FJ)cache).t(c);
            if (result == null)
            {
                FJ provider = c.b.tM(lZ.G);
                if (provider != null)
                {
                    lZ info = (lZ)provider.t(c);
                    if (info != null)
                    {
                        result = new Fut(info);
                        if (cache != null)
                        {
                            ((lF)cache).t(c, result);
                        }
                    }
                }
            }
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public rK b()
        {
            // Collects nodes still below their limit: a node never counted, or one whose count is
            // less than its entry's e, e.g. e = 2 with count 1. Together with a(), each visited
            // entry lands in exactly one of the two lists.
            rM result = new rM();
            rN cursor = portsInfo != null ? portsInfo.x : (rN)null;
            while (cursor != null && cursor.V)
            {
                lZ.Us entry = (lZ.Us)cursor.I();
                YQ node = entry.x;
                int? count = (int?)counts.tZ(node);
                // A missing count means W was never called for this node, which always counts as
                // below the limit.
                if (!count.HasValue)
                {
                    result.Add(node);
                }
                else if (entry.e > ru.vi((IConvertible)count))
                {
                    result.Add(node);
                }
            }
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public rK a()
        {
            // Collects nodes whose count has reached or passed their entry's e, e.g. e = 2 with
            // count 2 or 3; uncounted nodes never appear here.
            rM result = new rM();
            rN cursor = portsInfo != null ? portsInfo.x : (rN)null;
            while (cursor != null && cursor.V)
            {
                lZ.Us entry = (lZ.Us)cursor.I();
                YQ node = entry.x;
                int? count = (int?)counts.tZ(node);

                if (count.HasValue && entry.e <= ru.vi((IConvertible)count))
                {
                    result.Add(node);
                }
            }
            return result;
        }

        /// <summary>
        /// The first call for c stores 1 and each later call stores the previous count plus one, so
        /// after three calls the count is 3.
        /// </summary>
        public void W(YQ c)
        {
            if (counts.tv(c))
            {
                int? count = (int?)counts.tZ(c);
                counts.J(c, ru.vi((IConvertible)count) + 1);
            }
            else
                counts.J(c, 1);
        }

        /// <summary>
        /// Key under which N looks up and stores the Fut cache.
        /// </summary>
        internal static readonly object G = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
    }

    /// <summary>
    /// Each point method takes a bound by index, optionally widened to a margin of 20 through
    /// GetBound, and adds one point to cgd whose one coordinate comes from that bound's side while
    /// the other comes from g() or f().
    /// </summary>
    internal abstract class FuJ
    {
        #region Methods

        /// <summary>
        /// Only a bound that already has its first point may be added; list order follows call
        /// order, which the index lookups in V(int) rely on.
        /// </summary>
        internal virtual void XQ(GLx a)
        {
            if (!a.m())
            {
                throw new ArgumentException(lN.YY.YR.b<object, object>("RoutingBound is not complete ", a, 'ʄ', 667));
            }
            cgc.Add(a);
        }

        internal virtual GLx V(int a)
        {
            return (GLx)cgc.r(a);
        }

        /// <summary>
        /// With enlarge set, returns a new GLx with margin 20 over the same points; the margin
        /// replaces the stored bound's margin instead of adding to it, and the stored bound stays
        /// unchanged.
        /// </summary>
        private GLx GetBound(int index, bool enlarge)
        {
            GLx bound = this.V(index);
            if (enlarge)
            {
                bound = bound.XA(20.0);
            }
            return bound;
        }

        internal virtual int G()
        {
            return cgc.I;
        }

        /// <summary>
        /// Builds an Fs from the bound's jX value and the values of f() and g(); XQ(int) below
        /// passes f() first and the bound's jj value second.
        /// </summary>
        public virtual Fs Xt(int a)
        {
            return this.CreateFromMinY(this.V(a));
        }

        private Fs CreateFromMinY(GLx bound)
        {
            return new Fs(bound.jX(), this.f(), this.g());
        }

        public virtual Fs XQ(int a)
        {
            return this.CreateToMaxY(this.V(a));
        }

        private Fs CreateToMaxY(GLx bound)
        {
            return new Fs(this.f(), bound.jj(), this.g());
        }

        /// <summary>
        /// Side chosen per family: Xy and N use q, Xh and D use N, XP and H use jX, sV and u use
        /// jj; the bool overloads pass b on as enlarge.
        /// </summary>
        internal virtual void Xy(int a)
        {
            this.Xy(this.GetBound(a, false));
        }

        internal virtual void N(int a, bool b)
        {
            this.Xy(this.GetBound(a, b));
        }

        internal virtual void Xy(GLx a)
        {
            this.AddPointAtX(a.q());
        }

        internal virtual void Xh(int a)
        {
            this.Xt(this.GetBound(a, false));
        }

        internal virtual void D(int a, bool b)
        {
            this.Xt(this.GetBound(a, b));
        }

        internal virtual void Xt(GLx a)
        {
            this.AddPointAtX(a.N());
        }

        internal virtual void XP(int a)
        {
            this.Xh(this.GetBound(a, false));
        }

        internal virtual void H(int a, bool b)
        {
            this.Xh(this.GetBound(a, b));
        }

        internal virtual void Xh(GLx a)
        {
            this.AddPointAtY(a.jX());
        }

        internal virtual void sV(int a)
        {
            this.XP(this.GetBound(a, false));
        }

        internal virtual void u(int a, bool b)
        {
            this.XP(this.GetBound(a, b));
        }

        internal virtual void XP(GLx a)
        {
            this.AddPointAtY(a.jj());
        }

        /// <summary>
        /// Passes g() as W's first argument and y as its second; AddPointAtX below passes x first
        /// and f() second, the same order GLo.V uses for an FY's b and a_.
        /// </summary>
        private void AddPointAtY(double y)
        {
            cgd.W(this.g(), y);
        }

        private void AddPointAtX(double x)
        {
            cgd.W(x, this.f());
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual double g()
        {
            return cgd.m();
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual double f()
        {
            return cgd.sW();
        }
        #endregion

        #region Fields

        /// <summary>
        /// The shown code adds to this list only through XQ(GLx), so every stored bound has a first
        /// point.
        /// </summary>
        protected rK cgc;
        /// <summary>
        /// Path that every point method writes to; GLW() leaves it null.
        /// </summary>
        protected FhQ cgd;
        #endregion

        #region Constructors

        protected FuJ(FhQ a)
        {
            cgc = new rM();
            cgd = a;
        }
        #endregion

        #region Nested Types

        /// <summary>
        /// Holds one or two FY points and a margin; q, N, jj and jX offset the points' b or a_
        /// coordinate by the margin, and with two points pass both offset values to Vh.b or MV.g.
        /// </summary>
        internal sealed class GLx
        {
            #region Fields

            private FY first;
            private FY second;
            /// <summary>
            /// Stays 0 unless set by the copy constructor.
            /// </summary>
            private double margin;
            #endregion

            #region Constructors

            internal GLx()
            {
            }

            /// <summary>
            /// Takes the points from source but the margin from the argument, so widening an
            /// already widened bound by 20 still gives margin 20.
            /// </summary>
            internal GLx(GLx source, double margin)
            {
                this.margin = margin;
                first = source.first;
                second = source.second;
            }

            internal GLx(FY point)
            {
                first = point;
            }
            #endregion

            #region Methods

            /// <summary>
            /// Fills first, then second; a point that MV.O matches with first is ignored, and any
            /// other point throws once second is set, even one matching second.
            /// </summary>
            internal void XA(FY a)
            {
                if (first == null)
                {
                    first = a;
                }
                else
                {
                    if (first != null && MV.O<object, object>((object)first, (object)a, 831, 783))
                    {
                        return;
                    }

                    if (second != null)
                    {
                        throw new InvalidOperationException("RoutingBound still has two points assigned");
                    }

                    second = a;
                }
            }

            internal GLx XA(double a)
            {
                return new GLx(this, a);
            }

            /// <summary>
            /// A bound counts as complete once first is set; second is optional.
            /// </summary>
            internal bool m()
            {
                return first != null;
            }

            internal double V()
            {
                return margin;
            }

            /// <summary>
            /// Value printed as width: q() minus N(); with one point of b = 10 and margin 20 this
            /// is 30 - (-10) = 40.
            /// </summary>
            internal double G()
            {
                return this.q() - this.N();
            }

            internal double q()
            {
                if (second == null)
                {
                    return first.b + margin;
                }

                return Vh.b(first.b + margin, second.b + margin, 88, 35);
            }

            internal double N()
            {
                if (second == null)
                {
                    return first.b - margin;
                }

                return MV.g(first.b - margin, second.b - margin, 549, 533);
            }

            /// <summary>
            /// Value printed as height: jj() minus jX(), computed from a_ the same way G() uses b.
            /// </summary>
            internal double jm()
            {
                return this.jj() - this.jX();
            }

            internal double jj()
            {
                if (second == null)
                {
                    return first.a_ + margin;
                }

                return Vh.b(first.a_ + margin, second.a_ + margin, 856, 803);
            }

            internal double jX()
            {
                if (second == null)
                {
                    return first.a_ - margin;
                }

                return MV.g(first.a_ - margin, second.a_ - margin, 860, 876);
            }

            internal FY jY()
            {
                return second;
            }

            internal FY jR()
            {
                return first;
            }

            public override bool Equals(object a)
            {
                if ((object)this == a)
                {
                    return true;
                }

                // After the reference check, null and any argument for which the two helper calls
                // return different objects are unequal.
                if (a == null || (object)lN.YG.d<object>(this, '$', 99) != (object)Fli.Gej.i<object>(a, 'Ó', 249))
                {
                    return false;
                }

                GLx other = (GLx)a;

                // Points are compared through MV.O, with null equal only to null; margin is not
                // compared, so bounds differing only in margin are equal, matching GetHashCode,
                // which also ignores it.
                if (this.first != null ? !MV.O<object, object>((object)this.first, (object)other.first, 333, 381) : other.first != null)
                {
                    return false;
                }

                return this.second != null ? MV.O<object, object>((object)this.second, (object)other.second, 874, 858) : other.second == null;
            }

            public override int GetHashCode()
            {
                int hash = first != null ? Kh.R<object>((object)first, 'Ë', 225) : 0;
                // Combines the point hashes as 29 * h(first) + h(second), using 0 for a missing
                // point.
                return 29 * hash + (second != null ? Kh.R<object>((object)second, 'ʀ', 682) : 0);
            }

            public override string ToString()
            {
                return MV.V(new object[9]
        {
          (object) "RoutingBound{point0=", (object) first, (object) ", point1=", (object) second, (object) " | width=", (object) this.G(), (object) ", height=", (object) this.jm(), (object) "}"
        }, 1018, 970);
            }
            #endregion

        }

        /// <summary>
        /// Starts a path at a port: the constructor registers a one-point bound at the port point,
        /// V writes that point, and j appends the target points at most once.
        /// </summary>
        internal sealed class GLo : FuJ
        {
            #region Fields

            private FY portPoint;
            private YG targetPoints;
            private bool targetPointsAppended;
            #endregion

            #region Constructors

            internal GLo(FuZ.GLK a, rt b, FZ c, FhQ d)
                : base(d)
            {
                targetPoints = b.tB(c);
                targetPoints.ye();
                // The port point comes from FuZ.D, given a and the YX value b returns for c.
                portPoint = FuZ.D(a, b.YX(c));
                GLx bound = new GLx();
                // The bound gets a new FY built from the port's coordinates rather than portPoint
                // itself.
                bound.XA(new FY(portPoint.b, portPoint.a_));
                this.XQ(bound);
            }
            #endregion

            #region Methods

            internal FY G()
            {
                return portPoint;
            }

            /// <summary>
            /// A second call throws because targetPointsAppended stays set; cgd.Qe() runs before
            /// targetPoints is handed to cgd.QO().G.
            /// </summary>
            internal void j()
            {
                if (targetPointsAppended)
                {
                    throw new InvalidOperationException("TargetPoints already have beend appended");
                }

                cgd.Qe();
                cgd.QO().G(targetPoints);
                targetPointsAppended = true;
            }

            public void V()
            {
                cgd.W(portPoint.b, portPoint.a_);
            }

            /// <summary>
            /// Writes the port point, appends the target points, then calls QP and Qe on cgd in
            /// that order; because it calls j, it throws if j has already run, so it can succeed
            /// only once per instance.
            /// </summary>
            public void N()
            {
                this.V();
                this.j();
                cgd.QP();
                cgd.Qe();
            }
            #endregion

        }

        /// <summary>
        /// Bound 0 spans the two corner points read from the first FhQ and bound 1 those read from
        /// the second, and points are written to the second FhQ.
        /// </summary>
        internal sealed class GLW : FuJ
        {
            #region Constructors

            /// <summary>
            /// Starts with no FhQ and no bounds.
            /// </summary>
            internal GLW()
                : base((FhQ)null)
            {
            }

            internal GLW(FhQ a, FhQ b)
                : base(b)
            {
                GLx c = new GLx();
                c.XA(new FY(a.Qs(), a.QQ()));
                c.XA(new FY(a.Qr(), a.sm()));
                this.XQ(c);
                c = new GLx();
                c.XA(new FY(b.Qs(), b.QQ()));
                c.XA(new FY(b.Qr(), b.sm()));
                this.XQ(c);
            }
            #endregion

            /// <summary>
            /// Runs a state loop whose transitions read entries from shared character and integer
            /// tables; only case 1 sets result, to a cast to string and lowercased, cases 7 and 9
            /// clear it, and cases 2 and 3 return it.
            /// </summary>
            internal static string V<T0>(T0 a, char b, int c) where T0 : class
            {
                IComparable result = null;
                int counter = 0;
                char[] tableA = aF.ajz;
                char[] tableB = uZ.F;
                char[] tableC = FQX.Nj;
                char[] tableD = FwQ.X;
                int[] tableE = Ph.Gcb.NS;
                int state = 5;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                            {
                                int h = 1492;
                                int i = 152;
                                state = 373 < h / 4 - i ? 8 : 2;
                                break;
                            }
                        case 1:
                            result = ((string)(object)a).ToLower();
                            state = tableE[366] - 65011;
                            break;
                        case 2:
                        case 3:
                            return (string)result;
                        case 4:
                            counter++;
                            state = 0;
                            break;
                        case 5:
                            counter = 0;
                            state = tableB[146] - 17002;
                            break;
                        case 6:
                            state = tableD[71] - 5766;
                            break;
                        case 7:
                        case 9:
                            result = null;
                            state = tableD[294] - 1286;
                            break;
                        case 8:
                            state = ((c ^ b) - 17 ^ counter) == 0 ? 1 : tableC[101] - 38971;
                            break;
                        default:
                            state = tableA[456] - 29796;
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
