/*
 * Keeps an ordered list of rectangular bounds, each spanning one or two points plus a margin, and
 * steers the shared AWl in C to their edges. Edges along F are reached through MoveToX, edges
 * along n through MoveToY; either way C.Y receives one new coordinate and the other value from f()
 * or g(). uC(int) and uu(int) build an AF from a bound's lower or upper n edge instead of moving.
 * mfm holds a single target point that can be appended to C once; mfu builds two bounds from the
 * corners of two AWl objects.
 */
using System;
namespace O {
abstract class AWF {
    protected DZ Y;
    protected AWl C;
    protected AWF (AWl a) {Y = new yx();C = a;}
    /// <summary>
    /// Holds at most two points, filled in order; margin widens the box on every side, so the edges
    /// are min/max of point coordinates minus/plus margin.
    /// </summary>
    internal sealed class mfd {
        AQ first;
        AQ second;
        double margin;
        internal mfd () {}
        internal mfd (AWF.mfd a,double b) {margin = b;first = a.first;second = a.second;}
        internal mfd (AQ a) {first = a;}
        /// <summary>
        /// A point equal to first is ignored, so passing the same point twice still leaves the
        /// bound with one point; a third distinct point throws.
        /// </summary>
        internal void uX (AQ a) {
            if (first == null) {first = a;return;}
            if (first.Equals(a)) {return;}
            if (second == null) {second = a;return;}
            throw new InvalidOperationException("RoutingBound still has two points assigned");
        }
        internal AWF.mfd uX (double a) {return new AWF.mfd(this,a);}
        internal bool H () {return first != null;}
        internal double x () {return margin;}
        /// <summary>
        /// Example: first.F=10, second.F=30, margin 20 gives w()=max(30,50)=50 and
        /// U()=min(-10,10)=-10, so P()=60.
        /// </summary>
        internal double P () {return w() - U();}
        internal double w () {if (second == null) {return first.F + margin;}return Math.Max(first.F + margin,second.F + margin);}
        internal double U () {if (second == null) {return first.F - margin;}return Math.Min(first.F - margin,second.F - margin);}
        internal double v () {return t() - L();}
        internal double t () {if (second == null) {return first.n + margin;}return Math.Max(first.n + margin,second.n + margin);}
        internal double L () {if (second == null) {return first.n - margin;}return Math.Min(first.n - margin,second.n - margin);}
        internal AQ A () {return second;} internal AQ Y () {return first;}
        /// <summary>
        /// Compares only the two points, so bounds differing only in margin are equal and hash
        /// alike.
        /// </summary>
        public override bool Equals (object a) {if (this == a) {return true;}if (a == null || this.GetType() != a.GetType()) {return false;}mfd b = (mfd)a;if (first != null ? !first.Equals(b.first) : b.first != null) {return false;}if (second != null ? !second.Equals(b.second) : b.second != null) {return false;}return true;}
        public override int GetHashCode () {int a = first != null ? first.GetHashCode() : 0;a = 29 * a + (second != null ? second.GetHashCode() : 0);return a;}
        public override string ToString () {
            return "RoutingBound{point0=" +
            this.Y() +
            ", " +
            "point1=" +
            this.A() +
            " | width=" +
            this.P() +
            ", height=" +
            this.v() +
            "}";
        }
    }
    /// <summary>
    /// Only bounds with at least one point are accepted, since the edge methods read first.F and
    /// first.n.
    /// </summary>
    virtual internal void uu (AWF.mfd a) {if (!a.H()) {throw new ArgumentException("RoutingBound is not complete "+a);}Y.Add(a);}
    virtual internal AWF.mfd B (int a) {return (AWF.mfd)Y.W(a);}
    /// <summary>
    /// With b true, returns a copy with margin 20; the stored bound keeps its own margin.
    /// </summary>
    AWF.mfd GetBound (int a,bool b) {AWF.mfd c = B(a);if (b) {c = c.uX(20);}return c;}
    virtual internal int o () {return Y.S;}
    virtual public AF uC (int a) {return CreateAtLowerBound(B(a));}
    AF CreateAtLowerBound (AWF.mfd a) {return new AF(a.L(),f(),g());}
    virtual public AF uu (int a) {return CreateAtUpperBound(B(a));}
    AF CreateAtUpperBound (AWF.mfd a) {return new AF(f(),a.t(),g());}
    virtual internal void uS (int a) {uS(GetBound(a,false));}
    virtual internal void j (int a,bool b) {uS(GetBound(a,b));}
    /// <summary>
    /// Moves to the right-hand F edge, max point F plus margin; uC(mfd) uses the opposite edge.
    /// </summary>
    virtual internal void uS (AWF.mfd a) {MoveToX(a.w());}
    virtual internal void uN (int a) {uC(GetBound(a,false));}
    virtual internal void w (int a,bool b) {uC(GetBound(a,b));}
    virtual internal void uC (AWF.mfd a) {MoveToX(a.U());}
    virtual internal void uQ (int a) {uN(GetBound(a,false));}
    virtual internal void m (int a,bool b) {uN(GetBound(a,b));}
    virtual internal void uN (AWF.mfd a) {MoveToY(a.L());}
    virtual internal void r (int a) {this.uQ(GetBound(a,false));}
    virtual internal void q (int a,bool b) {this.uQ(GetBound(a,b));}
    virtual internal void uQ (AWF.mfd a) {MoveToY(a.t());}
    /// <summary>
    /// g() comes first in C.Y, so only the second value changes here; MoveToX changes only the
    /// first.
    /// </summary>
    void MoveToY (double a) {C.Y(g(),a);}
    void MoveToX (double a) {C.Y(a,f());}
    protected virtual double g () {return C.s();}
    protected virtual double f () {return C.i();}
    internal sealed class mfm : AWF {
        AQ targetPoint;
        yl points;
        bool appended;
        internal mfm (AWG.mfx a,yW b,DA c,AWl d) : base(d) {
            points = b.Db(c);points.DN();
            targetPoint = AWG.f(a,b.KM(c));
            AWF.mfd e = new AWF.mfd();e.uX(new AQ(targetPoint.F,targetPoint.n));
            uu(e);
        }
        internal AQ n () {return targetPoint;}
        /// <summary>
        /// Can run only once per instance; the flag makes a second call throw.
        /// </summary>
        internal void m () {
            if (appended) {throw new InvalidOperationException("TargetPoints already have beend appended");}
            C.Fn();
            C.Fd().r(points);
            appended = true;
        }
        public void v () {C.Y(targetPoint.F,targetPoint.n);}
        /// <summary>
        /// Moves to the target before appending, so the points follow that position in C.
        /// </summary>
        public void L () {v();m();C.Fy();C.Fn();}
    }
    internal sealed class mfu : AWF {
        internal mfu () : base(null) {}
        /// <summary>
        /// Each bound uses two corners of one AWl, so each box spans it; bounds are stored a first,
        /// b second.
        /// </summary>
        internal mfu (AWl a,AWl b) : base(b) {
            AWF.mfd c = new AWF.mfd();
            c.uX(new AQ(a.A(),a.FW()));c.uX(new AQ(a.P(),a.B()));
            uu(c);
            c = new AWF.mfd();
            c.uX(new AQ(b.A(),b.FW()));c.uX(new AQ(b.P(),b.B()));
            uu(c);
        }
    }
}}
