/*
 * Defines an abstract graph whose nodes and edges each have geometry held in per-element objects
 * that subclasses supply through JC, along with label arrays through HC and a label-to-owner
 * lookup through UC. Every other member is built on those calls. Node center, corner, size and
 * rectangle are read and written through the node object's R, K, F and V. Edge points are read as
 * bends from the edge object. Edge end points are kept relative to the centers of the end nodes
 * S.O and S.G. DC merges node rectangles and edge bends into one outward-rounded bounding box.
 */
namespace A {
    public abstract class FZE : zaldaNia.jalsaTro.Algorithms.Graph, KZE {
        protected abstract override RBE.BBE  VE();
        public abstract FQE  JC(KSE  S);
        public abstract NQE  JC(ABE  S);
        public abstract RQE[] HC(KSE S);
        public abstract UQE[] HC(ABE S);
        public abstract KSE  UC(RQE  S);
        public abstract ABE  UC(UQE  S);
        public FZE() {
        }
        /// <summary>
        /// Passes S and the sequence from S.IS() to the base copy constructor; DC walks the same
        /// sequence as the graph's nodes.
        /// </summary>
        public FZE(FZE S):this(S, (JU)S.IS()) {
        }
        public FZE(FZE S, JU P):base((zaldaNia.jalsaTro.Algorithms.Graph)S, P) {
        }
        /// <summary>
        /// The object overloads only cast and forward to the typed JC and HC, so an argument of the
        /// other type throws InvalidCastException.
        /// </summary>
        public virtual FQE IC(object S) {
            return JC((KSE)S);
        }
        public virtual NQE ZC(object S) {
            return JC((ABE)S);
        }
        public virtual RQE[] QC(object S) {
            return HC((KSE)S);
        }
        public virtual UQE[] MC(object S) {
            return HC((ABE)S);
        }
        /// <summary>
        /// Center x is the left edge plus half the width: R = 10 and F = 40 give 30. OC does the
        /// same vertically with K and V.
        /// </summary>
        public virtual double YC(KSE S) {
            FQE layout= JC(S);
            return layout.R+layout.F/2;
        }
        public virtual double OC(KSE S) {
            FQE layout= JC(S);
            return layout.K+layout.V/2;
        }
        public virtual RY WC(KSE S) {
            return new RY(YC(S), OC(S));
        }
        public virtual double XC(KSE S) {
            return JC(S).R;
        }
        public virtual double BN(KSE S) {
            return JC(S).K;
        }
        public virtual RY EN(KSE S) {
            FQE layout= JC(S);
            return new RY(layout.R, layout.K);
        }
        public virtual double SN(KSE S) {
            return JC(S).F;
        }
        public virtual double CN(KSE S) {
            return JC(S).V;
        }
        public virtual LY NN(KSE S) {
            return new LY(SN(S), CN(S));
        }
        public virtual AY PN(KSE S) {
            return new AY(EN(S), NN(S));
        }
        public virtual void LN(KSE S, RY P) {
            LN(S, P.T, P.R);
        }
        public virtual void LN(KSE S, double P, double L) {
            FQE layout= JC(S);
            layout.I(P-layout.F/2, L-layout.V/2);
        }
        public virtual void TN(KSE S, double P, double L) {
            JC(S).Z(P, L);
        }
        public virtual void TN(KSE S, LY P) {
            TN(S, P.HE, P.UE);
        }
        public virtual void RN(KSE S, double P, double L) {
            JC(S).I(P, L);
        }
        public virtual void RN(KSE S, RY P) {
            RN(S, P.T, P.R);
        }
        /// <summary>
        /// Moves by a delta added to the current corner, unlike RN, which sets the corner outright.
        /// </summary>
        public virtual void KN(KSE S, double P, double L) {
            FQE layout= JC(S);
            layout.I(layout.R+P, layout.K+L);
        }
        /// <summary>
        /// Copies only the bends, T() of them read by index through R(i). End points are not
        /// included; AN adds them.
        /// </summary>
        public virtual VY FN(ABE S) {
            NQE edgeLayout= JC(S);
            IES points= new IES(edgeLayout.T());
            for (int i= 0; i < edgeLayout.T(); i++) {
                points.M(edgeLayout.R(i));
            }
            return new VY(points);
        }
        public virtual MBE VN(ABE S) {
            NQE edgeLayout= JC(S);
            MBE points= new MBE();
            for (int i= 0; i < edgeLayout.T(); i++) {
                points.M(edgeLayout.R(i));
            }
            return points;
        }
        /// <summary>
        /// Builds the full drawn path as absolute source end, then each bend, then absolute target
        /// end, so it has two more points than FN.
        /// </summary>
        public virtual VY AN(ABE S) {
            IES points= new IES();
            points.M(YN(S));
            JU cursor= FN(S).T();
            while (cursor.O) {
                points.M(cursor.SE);
                cursor.G();
            }
            points.M(ON(S));
            return new VY(points);
        }
        public virtual MBE IN(ABE S) {
            MBE points= new MBE();
            points.M(YN(S));
            JU cursor= FN(S).T();
            while (cursor.O) {
                points.M(cursor.SE);
                cursor.G();
            }
            points.M(ON(S));
            return points;
        }
        /// <summary>
        /// Replaces the whole path. V() is called on the edge object first. The first point becomes
        /// the source end through GN, and P.F becomes the target end through WN. Every point in
        /// between is added as a bend with F, and the loop stops when the cursor reaches P.F.
        /// </summary>
        public virtual void ZN(ABE S, VY P) {
            NQE edgeLayout= JC(S);
            edgeLayout.V();
            SY cursor= P.T();
            RY point= cursor.NE;
            GN(S, point);
            RY last= P.F;
            cursor.G();
            while (cursor.SE!=last) {
                point= cursor.NE;
                edgeLayout.F(point.T, point.R);
                cursor.G();
            }
            WN(S, last);
        }
        public virtual void ZN(ABE S, MBE P) {
            NQE edgeLayout= JC(S);
            edgeLayout.V();
            JU cursor= P.JE();
            RY point= (RY)cursor.SE;
            GN(S, point);
            RY last= (RY)P.CE;
            cursor.G();
            while (cursor.SE!=last) {
                point= (RY)cursor.SE;
                edgeLayout.F(point.T, point.R);
                cursor.G();
            }
            WN(S, last);
        }
        /// <summary>
        /// Unlike ZN, every point in P is added as a bend, and the end offsets are left as they
        /// are.
        /// </summary>
        public virtual void QN(ABE S, VY P) {
            NQE edgeLayout= JC(S);
            edgeLayout.V();
            SY cursor= P.T();
            while (cursor.O) {
                RY point= cursor.NE;
                edgeLayout.F(point.T, point.R);
                cursor.G();
            }
        }
        /// <summary>
        /// Walks P's cells from P.LE until null instead of using a cursor.
        /// </summary>
        public virtual void QN(ABE S, MBE P) {
            NQE edgeLayout= JC(S);
            edgeLayout.V();
            QEE cell= P.LE;
            while (cell!=null) {
                RY point= (RY)cell.K;
                edgeLayout.F(point.T, point.R);
                cell= cell.T();
            }
        }
        public virtual void MN(ABE S, RY P, RY L) {
            GN(S, P);
            WN(S, L);
        }
        public virtual RY DN(ABE S) {
            return JC(S).I;
        }
        public virtual RY JN(ABE S) {
            return JC(S).Z;
        }
        public virtual void HN(ABE S, RY P) {
            JC(S).I= P;
        }
        public virtual void UN(ABE S, RY P) {
            JC(S).Z= P;
        }
        /// <summary>
        /// A null offset means the end sits at the node center. Otherwise the offset is added to
        /// the center: center (50, 30) plus offset (10, -5) gives (60, 25).
        /// </summary>
        public virtual RY YN(ABE S) {
            RY offset= JC(S).I;
            if (offset==null) {
                return WC(S.O);
            }
            else {
                RY result= new RY(YC(S.O)+offset.T, OC(S.O)+offset.R);
                return result;
            }
        }
        public virtual RY ON(ABE S) {
            RY offset= JC(S).Z;
            if (offset==null) {
                return WC(S.G);
            }
            else {
                RY result= new RY(YC(S.G)+offset.T, OC(S.G)+offset.R);
                return result;
            }
        }
        /// <summary>
        /// Inverse of YN: stores the absolute point P as an offset from the source center, so (60,
        /// 25) with center (50, 30) stores (10, -5). If the node moves later, the end moves with
        /// it.
        /// </summary>
        public virtual void GN(ABE S, RY P) {
            RY offset= new RY(P.T-YC(S.O), P.R-OC(S.O));
            JC(S).I= offset;
        }
        public virtual void WN(ABE S, RY P) {
            RY offset= new RY(P.T-YC(S.G), P.R-OC(S.G));
            JC(S).Z= offset;
        }
        public virtual UBE XN {
            get {
                return new UBE(ZS());
            }
        }
        public virtual HY DC() {
            // Min starts at MaxValue and max at MinValue, so the first value seen replaces both.
            double minX, minY;
            minX= minY= double.MaxValue;
            double maxX, maxY;
            maxX= maxY= double.MinValue;
            REE nodes= IS();
            while (nodes.O) {
                RY location= EN(nodes.RE);
                LY size= NN(nodes.RE);
                minX= System.Math.Min(location.T, minX);
                minY= System.Math.Min(location.R, minY);
                maxX= System.Math.Max(location.T+size.HE, maxX);
                maxY= System.Math.Max(location.R+size.UE, maxY);
                nodes.G();
            }
            // Edges add only their bend points to the box, not their end points.
            YBE edges= ZS();
            while (edges.O) {
                JU points= FN(edges.PE).L();
                while (points.O) {
                    RY point= (RY)points.SE;
                    minX= System.Math.Min(point.T, minX);
                    minY= System.Math.Min(point.R, minY);
                    maxX= System.Math.Max(point.T, maxX);
                    maxY= System.Math.Max(point.R, maxY);
                    points.G();
                }
                edges.G();
            }
            // No node or bend was seen, so an empty box with width and height -1 is returned.
            if (minX==double.MaxValue && minY==double.MaxValue) {
                return new HY(0, 0, -1, -1);
            }
            // Rounds outward so fractional coordinates stay inside the box: a single node at (1.5,
            // 2.2) with size 10 by 5 gives corner (1, 2) and size 11 by 6.
            minX= System.Math.Floor(minX);
            minY= System.Math.Floor(minY);
            maxX= System.Math.Ceiling(maxX);
            maxY= System.Math.Ceiling(maxY);
            return new HY(MAC.S(minX), MAC.S(minY), MAC.S(maxX-minX), MAC.S(maxY-minY));
        }
    }
}
