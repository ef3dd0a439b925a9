/*
 * Defines the nested records that DVE uses to describe nodes and edge ends, plus two WKE helpers
 * that use them. Most node records derive from XKE, which keeps a swimlane, a group node, an XVE
 * orientation record and an orientation int. Each of these subclasses reports its kind through SE
 * and keeps its edges in an MBE list, in a single QEE, or not at all. Edge-end records expose
 * paired members J/H/U and O/G/W. ZFE subclasses read these members from a wrapped UVE. WFE, XFE
 * and BVE store them and swap sides when GFE's flag is set through V. WKE.HS moves the points of a
 * YFE record's nodes, and US wraps an edge record in EFE.
 */
using System.Runtime.CompilerServices;
using zaldaNia.yCollections.Generic;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;
using zaldaNia.jalsaTro.Util;

namespace A
{
    public partial class DVE : NO
    {
        internal sealed partial class WKE : YVE
        {
            /// <summary>
            /// Moves every point of the nodes listed in the YFE record stored for ghc. The offset
            /// is the difference between the FQE box that hl returns for ghc and the two
            /// coordinates the record kept when it was built. It then hands ghc to the XVE chosen
            /// by the record's M value and finally calls hl.QE(ghc). Example: record L=10, P=20 and
            /// box R=15, K=25 give dx=5 and dy=5, so a point at (3, 4) is set to (8, 9).
            /// </summary>
            public void HS(KSE ghc)
            {
                // The cast throws InvalidCastException if the record stored for ghc is not a YFE.
                // info.M dereferences the XVE given to S, so S must have been called on this
                // record before HS runs.
                DVE.YFE info = (DVE.YFE)this.K.Q(ghc);
                XVE target = this.R.R(info.M);
                FQE box = this.hl.IC(ghc);
                // dx pairs the box's R with the record's L, and dy pairs K with P; YFE's
                // constructor fills L from its first argument and P from its second.
                double dx = box.R - info.L;
                double dy = box.K - info.P;
                // An empty node array, or nodes with no points, leaves the geometry as it was, but
                // F and QE are still called.
                for (int i = 0; i < info.S.Length; i = i + 1)
                {
                    ABE node = info.S[i];
                    NQE points = this.hl.ZC(node);
                    for (int j = 0; j < points.T(); j = j + 1)
                    {
                        RY point = points.R(j);
                        // Index j is passed to K together with the shifted coordinates, so every
                        // point of the node gets the same dx and dy.
                        points.K(j, point.S + dx, point.P + dy);
                    }
                }
                // F and QE run only after all points of all nodes have been shifted.
                target.F(ghc);
                this.hl.QE(ghc);
            }
            /// <summary>
            /// Replaces the GKE record stored for e with an EFE that wraps it. Reads then go to the
            /// old record, except BE, which reports URE.R. The cast throws if the stored value is
            /// not a GKE. Calling US twice on the same edge nests one wrapper inside another.
            /// </summary>
            public void US(ABE e)
            {
                DVE.GKE gKE = (DVE.GKE)this.F.Q(e);
                gKE = new DVE.EFE(gKE);
                this.F.H(e, gKE);
            }
        }
        /// <summary>
        /// Base node record. It holds the data object, swimlane, group node, orientation record and
        /// orientation int, and gives defaults that subclasses override: Z, Q, K, R and EE throw
        /// NotSupportedException, W returns 0, and D, H, U, G and BE return null.
        /// </summary>
        internal abstract class XKE : DVE.OKE
        {
            /// <summary>
            /// Orientation record set by S. M reads its Z, so M throws NullReferenceException until
            /// S has been called.
            /// </summary>
            internal XVE hm = null;
            /// <summary>
            /// Orientation int set by P and read by J; it starts at 0.
            /// </summary>
            internal int hn = 0;
            internal KIE hp;
            /// <summary>
            /// Group node set by L and read by O; it is null until L is called.
            /// </summary>
            internal KSE hq = null;
            internal readonly RAE ho;
            public abstract GRE SE
            {
                get;
            }
            /// <summary>
            /// Only SFE and CFE pass a data object here; the other subclasses pass null. The
            /// swimlane can later be replaced through T.
            /// </summary>
            internal XKE(RAE data, KIE swimlane)
            {
                this.ho = data;
                this.hp = swimlane;
            }
            public virtual DVE.UKE F
            {
                get
                {
                    // SFE and CFE override this to return the origin given to their constructors.
                    return DVE.UKE.S;
                }
            }
            public KIE V
            {
                get
                {
                    return this.hp;
                }
            }
            public RAE I
            {
                get
                {
                    return this.ho;
                }
            }
            public virtual ABE Z
            {
                get
                {
                    throw new System.NotSupportedException();
                }
            }
            public virtual KSE Q
            {
                get
                {
                    throw new System.NotSupportedException();
                }
            }
            public virtual int M
            {
                get
                {
                    return this.hm.Z;
                }
            }
            public virtual KSE D
            {
                get
                {
                    return null;
                }
            }
            public virtual int J
            {
                get
                {
                    return this.hn;
                }
            }
            public virtual void S(XVE beor)
            {
                this.hm = beor;
            }
            public virtual void P(int orientation)
            {
                this.hn = orientation;
            }
            public virtual WVE H
            {
                get
                {
                    return null;
                }
            }
            public virtual object U
            {
                get
                {
                    return null;
                }
            }
            public virtual KSE O
            {
                get
                {
                    return this.hq;
                }
            }
            public virtual void L(KSE groupNode)
            {
                this.hq = groupNode;
            }
            public virtual QEE G
            {
                get
                {
                    return null;
                }
            }
            public virtual QEE K(ABE sourceEdge)
            {
                throw new System.NotSupportedException();
            }
            public virtual void R(QEE myEdge)
            {
                throw new System.NotSupportedException();
            }
            public virtual int W()
            {
                return 0;
            }
            public virtual QU BE(int i)
            {
                return null;
            }
            public virtual QU EE(int i, FQE box)
            {
                throw new System.NotSupportedException();
            }
            /// <summary>
            /// Replaces the swimlane given to the constructor, so V returns the new one from then
            /// on.
            /// </summary>
            public virtual void T(KIE swimlane)
            {
                this.hp = swimlane;
            }
        }
        /// <summary>
        /// Node record of kind GRE.U tied to a group node gn and a node e. Its MBE edge list is
        /// created on the first K and dropped again by R once the list's G flag is set, so W falls
        /// back to 0.
        /// </summary>
        internal class BFE : DVE.XKE
        {
            internal MBE S;
            private readonly KSE P;
            private readonly ABE L;
            internal BFE(KIE swimlane, KSE gn, XVE orientation, ABE e) : base(null, swimlane)
            {
                this.P = gn;
                this.L = e;
                // gn is stored in both P and the base group node, so Q and O return the same node
                // until L is called again; setting the orientation here lets M work right away.
                base.L(gn);
                base.S(orientation);
            }
            public override QEE G
            {
                get
                {
                    if (this.S == null)
                    {
                        return null;
                    }
                    return this.S.LE;
                }
            }
            public override QEE K(ABE sourceEdge)
            {
                // The list is created lazily; while S is null, G returns null and W returns 0.
                if (this.S == null)
                {
                    this.S = new MBE();
                }
                return this.S.I(sourceEdge);
            }
            public override void R(QEE myEdge)
            {
                // R needs K to have run at least once; with S still null this line throws
                // NullReferenceException.
                this.S.ME(myEdge);
                // Dropping the list when G is set makes W report 0, and the next K starts a fresh
                // MBE.
                if (this.S.G)
                {
                    this.S = null;
                }
            }
            public override int W()
            {
                if (this.S == null)
                {
                    return 0;
                }
                return this.S.Count;
            }
            public override ABE Z
            {
                get
                {
                    return this.L;
                }
            }
            public override KSE Q
            {
                get
                {
                    return this.P;
                }
            }
            public override GRE SE
            {
                get
                {
                    return GRE.U;
                }
            }
        }
        /// <summary>
        /// GKE wrapper installed by WKE.US. It forwards to the record it wraps, except that BE
        /// always reports URE.R.
        /// </summary>
        internal class EFE : DVE.GKE
        {
            private DVE.GKE S;
            internal EFE(DVE.GKE wrapped) : base()
            {
                this.S = wrapped;
            }
            public virtual JRE Z
            {
                get
                {
                    return this.S.Z;
                }
            }
            public virtual ABE Q
            {
                get
                {
                    return this.S.Q;
                }
            }
            public virtual KSE M
            {
                get
                {
                    return this.S.M;
                }
            }
            public virtual object D
            {
                get
                {
                    return this.S.D;
                }
            }
            public virtual RHE J
            {
                get
                {
                    return this.S.J;
                }
            }
            public virtual DES H
            {
                get
                {
                    return this.S.H;
                }
            }
            public virtual object U
            {
                get
                {
                    return this.S.U;
                }
            }
            public virtual RHE O
            {
                get
                {
                    return this.S.O;
                }
            }
            public virtual DES G
            {
                get
                {
                    return this.S.G;
                }
            }
            public virtual object W
            {
                get
                {
                    return this.S.W;
                }
            }
            public virtual URE BE
            {
                get
                {
                    return URE.R;
                }
            }
            public virtual bool EE
            {
                get
                {
                    return this.S.EE;
                }
            }
            public virtual bool SE
            {
                get
                {
                    return this.S.SE;
                }
            }
            public virtual UVE I(bool invert, RHE portConstraint)
            {
                this.S = (DVE.GKE)this.S.I(invert, portConstraint);
                return this;
            }
            public virtual void V(bool faked)
            {
                this.S.V(faked);
            }
            public virtual bool CE
            {
                get
                {
                    return this.S.CE;
                }
                set
                {
                    this.S.CE = value;
                }
            }
        }
        /// <summary>
        /// Node record whose kind is the sbyte passed in, cast to GRE by SE. Its F returns the
        /// given origin, or UKE.S when origin is null.
        /// </summary>
        internal class SFE : DVE.XKE, DVE.OKE
        {
            internal readonly sbyte S;
            internal readonly DVE.UKE P;
            internal SFE(sbyte type, RAE data, KIE swimlane, DVE.UKE origin) : base(data, swimlane)
            {
                this.S = type;
                DVE.UKE resolvedOrigin;
                if (origin != null)
                {
                    resolvedOrigin = origin;
                }
                else
                {
                    resolvedOrigin = DVE.UKE.S;
                }
                this.P = resolvedOrigin;
            }
            public override DVE.UKE F
            {
                get
                {
                    return this.P;
                }
            }
            public override GRE SE
            {
                get
                {
                    return (GRE)this.S;
                }
            }
        }
        /// <summary>
        /// Node record of kind GRE.S with an MBE edge list and a four-slot QU cache. Unlike BFE and
        /// PFE, R here never drops the list, so once K has created S it stays non-null.
        /// </summary>
        internal class CFE : DVE.XKE, DVE.OKE
        {
            internal MBE S;
            internal QU[] P = null;
            internal readonly DVE.UKE L;
            internal CFE(RAE data, KIE swimlane, DVE.UKE origin) : base(data, swimlane)
            {
                DVE.UKE resolvedOrigin;
                if (origin != null)
                {
                    resolvedOrigin = origin;
                }
                else
                {
                    resolvedOrigin = DVE.UKE.S;
                }
                this.L = resolvedOrigin;
            }
            public override DVE.UKE F
            {
                get
                {
                    return this.L;
                }
            }
            public override GRE SE
            {
                get
                {
                    return GRE.S;
                }
            }
            public override QEE G
            {
                get
                {
                    if (this.S == null)
                    {
                        return null;
                    }
                    return this.S.LE;
                }
            }
            /// <summary>
            /// Same lazy list creation as BFE.K.
            /// </summary>
            public override QEE K(ABE sourceEdge)
            {
                if (this.S == null)
                {
                    this.S = new MBE();
                }
                return this.S.I(sourceEdge);
            }
            public override void R(QEE myEdge)
            {
                // Throws NullReferenceException if K was never called, since S is still null.
                this.S.ME(myEdge);
            }
            public override int W()
            {
                if (this.S == null)
                {
                    return 0;
                }
                return this.S.Count;
            }
            /// <summary>
            /// Returns the cached QU for slot i and builds it from box on the first request. Slot 0
            /// gets (0, F, 0), 1 gets (0, V, F), 2 gets (0, F, V) and 3 gets (0, V, 0), using box.F
            /// and box.V. Later calls return the cached object whatever box is passed. Example: box
            /// F=30, V=10 with i=1 yields QU(0.0, 10, 30). An i outside 0 to 3 throws
            /// IndexOutOfRangeException.
            /// </summary>
            public override QU EE(int i, FQE box)
            {
                if (this.P == null)
                {
                    this.P = new QU[4];
                }
                if (this.P[i] == null)
                {
                    switch (i)
                    {
                        case 0:
                            this.P[i] = new QU(0.0, box.F, 0.0);
                            break;
                        case 1:
                            this.P[i] = new QU(0.0, box.V, box.F);
                            break;
                        case 2:
                            this.P[i] = new QU(0.0, box.F, box.V);
                            break;
                        case 3:
                            this.P[i] = new QU(0.0, box.V, 0.0);
                            break;
                    }
                }
                return this.P[i];
            }
            /// <summary>
            /// Reads the cache without filling it: returns null before any EE call, or for a slot
            /// not yet built.
            /// </summary>
            public override QU BE(int i)
            {
                if (this.P == null)
                {
                    return null;
                }
                return this.P[i];
            }
        }
        /// <summary>
        /// Node record of kind GRE.L pairing a group node with a node, which Q and Z return. The
        /// group node is kept in S only, so O stays null unless L is called.
        /// </summary>
        internal class NFE : DVE.XKE, DVE.OKE
        {
            internal KSE S;
            internal ABE P;
            internal NFE(KSE newGroupNode, ABE newNode, KIE swimlane) : base(null, swimlane)
            {
                this.S = newGroupNode;
                this.P = newNode;
            }
            public override GRE SE
            {
                get
                {
                    return GRE.L;
                }
            }
            public override KSE Q
            {
                get
                {
                    return this.S;
                }
            }
            public override ABE Z
            {
                get
                {
                    return this.P;
                }
            }
        }
        /// <summary>
        /// Node record whose kind comes from the sbyte type. It uses the same lazy MBE list and
        /// drop-on-G rule as BFE.
        /// </summary>
        internal class PFE : DVE.XKE, DVE.OKE
        {
            internal sbyte S;
            private MBE P;
            internal PFE(KIE swimlane, KSE gn, XVE orientation, sbyte type) : base(null, swimlane)
            {
                this.S = type;
                // This is the inherited XKE setter; it sets the group node that Q reads back
                // through O.
                this.L(gn);
                base.S(orientation);
            }
            public override GRE SE
            {
                get
                {
                    return (GRE)this.S;
                }
            }
            /// <summary>
            /// Reads O rather than a stored copy, so a later L call changes what Q returns.
            /// </summary>
            public override KSE Q
            {
                get
                {
                    return this.O;
                }
            }
            public override QEE G
            {
                get
                {
                    if (this.P == null)
                    {
                        return null;
                    }
                    return this.P.LE;
                }
            }
            public override QEE K(ABE sourceEdge)
            {
                if (this.P == null)
                {
                    this.P = new MBE();
                }
                return this.P.I(sourceEdge);
            }
            public override void R(QEE myEdge)
            {
                // Same precondition as BFE.R: K must have created P first, or this throws
                // NullReferenceException.
                this.P.ME(myEdge);
                if (this.P.G)
                {
                    this.P = null;
                }
            }
            public override int W()
            {
                if (this.P == null)
                {
                    return 0;
                }
                return this.P.Count;
            }
        }
        /// <summary>
        /// Node record of kind GRE.T pairing a group node and a node through Q and Z, with the same
        /// layout as NFE.
        /// </summary>
        internal class LFE : DVE.XKE, DVE.OKE
        {
            internal KSE S;
            internal ABE P;
            internal LFE(KSE gn, ABE e, KIE swimlane) : base(null, swimlane)
            {
                this.S = gn;
                this.P = e;
            }
            public override GRE SE
            {
                get
                {
                    return GRE.T;
                }
            }
            public override KSE Q
            {
                get
                {
                    return this.S;
                }
            }
            public override ABE Z
            {
                get
                {
                    return this.P;
                }
            }
        }
        /// <summary>
        /// Node record of kind GRE.I that holds at most one edge end. The first K builds a fresh
        /// MBE, keeps only the QEE it returns and makes W return 1. A second K throws
        /// NotSupportedException. R is not overridden, so it throws from XKE.
        /// </summary>
        internal class TFE : DVE.XKE, DVE.OKE
        {
            internal QEE S;
            private KSE P;
            private ABE L;
            internal TFE(ABE e, ABE ex, KSE gn, KIE swimlane) : base(null, swimlane)
            {
                this.L = e;
                this.P = gn;
            }
            public override GRE SE
            {
                get
                {
                    return GRE.I;
                }
            }
            public override QEE G
            {
                get
                {
                    return this.S;
                }
            }
            public override QEE K(ABE sourceEdge)
            {
                if (this.S == null)
                {
                    this.S = new MBE().I(sourceEdge);
                    return this.S;
                }
                throw new System.NotSupportedException();
            }
            public override int W()
            {
                if (this.S == null)
                {
                    return 0;
                }
                return 1;
            }
            public override KSE Q
            {
                get
                {
                    return this.P;
                }
            }
            public override ABE Z
            {
                get
                {
                    return this.L;
                }
            }
        }
        /// <summary>
        /// Same single-edge rules as TFE, with kind GRE.Z. Z returns the first constructor argument
        /// and Q returns the group node.
        /// </summary>
        internal class RFE : DVE.XKE, DVE.OKE
        {
            internal QEE S;
            private KSE P;
            private ABE L;
            internal RFE(ABE ex, ABE e, KSE gn, KIE swimlane) : base(null, swimlane)
            {
                this.L = ex;
                this.P = gn;
            }
            public override GRE SE
            {
                get
                {
                    return GRE.Z;
                }
            }
            public override QEE G
            {
                get
                {
                    return this.S;
                }
            }
            public override QEE K(ABE sourceEdge)
            {
                if (this.S == null)
                {
                    this.S = new MBE().I(sourceEdge);
                    return this.S;
                }
                throw new System.NotSupportedException();
            }
            public override int W()
            {
                if (this.S == null)
                {
                    return 0;
                }
                return 1;
            }
            public override KSE Q
            {
                get
                {
                    return this.P;
                }
            }
            public override ABE Z
            {
                get
                {
                    return this.L;
                }
            }
        }
        /// <summary>
        /// Node record of kind GRE.Q whose MBE is created in the constructor, so G and W need no
        /// null checks. R and Q are not overridden, so both throw NotSupportedException from XKE.
        /// </summary>
        internal class KFE : DVE.XKE, DVE.OKE
        {
            private MBE S;
            private ABE P;
            internal KFE(ABE ex, KIE swimlane) : base(null, swimlane)
            {
                this.S = new MBE();
                this.P = ex;
            }
            public override GRE SE
            {
                get
                {
                    return GRE.Q;
                }
            }
            public override QEE G
            {
                get
                {
                    return this.S.LE;
                }
            }
            public override QEE K(ABE sourceEdge)
            {
                return this.S.I(sourceEdge);
            }
            public override int W()
            {
                return this.S.Count;
            }
            public override ABE Z
            {
                get
                {
                    return this.P;
                }
            }
        }
        /// <summary>
        /// Node record of kind GRE.P that exposes the inner node through Z; its S() returns null.
        /// </summary>
        internal class FFE : DVE.XKE
        {
            private ABE hr;
            internal FFE(KSE groupNode, ABE innerNode, KIE swimlane) : base(null, swimlane)
            {
                this.hr = innerNode;
            }
            public override ABE Z
            {
                get
                {
                    return this.hr;
                }
            }
            public override GRE SE
            {
                get
                {
                    return GRE.P;
                }
            }
            public virtual MBE S()
            {
                return null;
            }
        }
        /// <summary>
        /// Node record of kind GRE.F that carries an arbitrary object, returned by U.
        /// </summary>
        internal class VFE : DVE.XKE
        {
            private object S;
            internal VFE(KSE gn, object data, KIE swimlane) : base(null, swimlane)
            {
                this.S = data;
            }
            public override object U
            {
                get
                {
                    return this.S;
                }
            }
            public override GRE SE
            {
                get
                {
                    return GRE.F;
                }
            }
        }
        /// <summary>
        /// Node record of kind GRE.V that carries an arbitrary object, returned by U; apart from
        /// the kind it matches VFE.
        /// </summary>
        internal class AFE : DVE.XKE
        {
            private object S;
            internal AFE(KSE gn, object data, KIE sl) : base(null, sl)
            {
                this.S = data;
            }
            public override object U
            {
                get
                {
                    return this.S;
                }
            }
            public override GRE SE
            {
                get
                {
                    return GRE.V;
                }
            }
        }
        /// <summary>
        /// Node record of kind GRE.R that implements OKE directly and reads most of its state from
        /// the HVE it wraps. K, R, S and P are forwarded through a cast to OKE, which throws
        /// InvalidCastException if the HVE does not implement it. L and T throw, and this object
        /// keeps its own EE/BE port cache rather than using the wrapped one.
        /// </summary>
        internal sealed class IFE : DVE.OKE
        {
            internal readonly HVE hs;
            internal QU[] ht;
            internal IFE(KSE gn, HVE reroutable)
            {
                this.hs = reroutable;
            }
            public DVE.UKE F
            {
                get
                {
                    return DVE.UKE.S;
                }
            }
            public KIE V
            {
                get
                {
                    return this.hs.V;
                }
            }
            public RAE I
            {
                get
                {
                    return null;
                }
            }
            public HVE S()
            {
                return this.hs;
            }
            public QEE K(ABE sourceEdge)
            {
                return ((DVE.OKE)this.hs).K(sourceEdge);
            }
            public void R(QEE myEdge)
            {
                ((DVE.OKE)this.hs).R(myEdge);
            }
            /// <summary>
            /// Same lazy four-slot cache as CFE.EE, stored in ht. Example: box F=30, V=10 with i=2
            /// yields QU(0.0, 30, 10).
            /// </summary>
            public QU EE(int i, FQE box)
            {
                if (this.ht == null)
                {
                    this.ht = new QU[4];
                }
                if (this.ht[i] == null)
                {
                    switch (i)
                    {
                        case 0:
                            this.ht[i] = new QU(0.0, box.F, 0.0);
                            break;
                        case 1:
                            this.ht[i] = new QU(0.0, box.V, box.F);
                            break;
                        case 2:
                            this.ht[i] = new QU(0.0, box.F, box.V);
                            break;
                        case 3:
                            this.ht[i] = new QU(0.0, box.V, 0.0);
                            break;
                    }
                }
                return this.ht[i];
            }
            public QU BE(int i)
            {
                if (this.ht == null)
                {
                    return null;
                }
                return this.ht[i];
            }
            public ABE Z
            {
                get
                {
                    return this.hs.Z;
                }
            }
            public KSE Q
            {
                get
                {
                    return this.hs.Q;
                }
            }
            public QEE G
            {
                get
                {
                    return this.hs.G;
                }
            }
            public object U
            {
                get
                {
                    return this.hs.U;
                }
            }
            public KSE O
            {
                get
                {
                    return this.hs.O;
                }
            }
            /// <summary>
            /// Always throws, because O reads the group node from the wrapped HVE.
            /// </summary>
            public void L(KSE groupNode)
            {
                throw new System.NotSupportedException("group cannot be set");
            }
            public WVE H
            {
                get
                {
                    return this.hs.H;
                }
            }
            public int M
            {
                get
                {
                    return this.hs.M;
                }
            }
            public KSE D
            {
                get
                {
                    return this.hs.D;
                }
            }
            public int J
            {
                get
                {
                    return this.hs.J;
                }
            }
            public GRE SE
            {
                get
                {
                    return GRE.R;
                }
            }
            public int W()
            {
                return this.hs.W();
            }
            public void S(XVE beor)
            {
                ((DVE.OKE)this.hs).S(beor);
            }
            public void P(int orientation)
            {
                ((DVE.OKE)this.hs).P(orientation);
            }
            /// <summary>
            /// Always throws, because V reads the swimlane from the wrapped HVE.
            /// </summary>
            public void T(KIE swimlane)
            {
                throw new System.NotSupportedException("swimlane cannot be set");
            }
        }
        internal class ZFE : DVE.GKE
        {
            internal readonly ABE S;
            internal readonly UVE P;
            internal ZFE(ABE h, UVE uvc) : base()
            {
                this.S = h;
                this.P = uvc;
            }
            public virtual JRE Z
            {
                get
                {
                    return this.P.Z;
                }
            }
            public virtual ABE Q
            {
                get
                {
                    return this.S;
                }
            }
            public virtual KSE M
            {
                get
                {
                    return null;
                }
            }
            public virtual object D
            {
                get
                {
                    return null;
                }
            }
            public virtual RHE J
            {
                get
                {
                    return null;
                }
            }
            public virtual DES H
            {
                get
                {
                    return null;
                }
            }
            public virtual object U
            {
                get
                {
                    return null;
                }
            }
            public virtual RHE O
            {
                get
                {
                    return null;
                }
            }
            public virtual DES G
            {
                get
                {
                    return null;
                }
            }
            public virtual object W
            {
                get
                {
                    return null;
                }
            }
            public virtual URE BE
            {
                get
                {
                    return URE.S;
                }
            }
            public virtual bool EE
            {
                get
                {
                    return this.P.EE;
                }
            }
            /// <summary>
            /// Returns CE here; the subclasses first consult the constraint they expose.
            /// </summary>
            public virtual bool SE
            {
                get
                {
                    return this.CE;
                }
            }
            public virtual void V(bool faked)
            {
                throw new System.NotSupportedException();
            }
            /// <summary>
            /// Builds a WFE from the members this view exposes and copies CE onto it. In both
            /// branches the constraint ends up visible through O when invert is false and through J
            /// when it is true, while H and G read as before. Trace for EE true, invert false: the
            /// WFE stores S=pc, L=G, P=null, T=H; V(true) then makes J read P (null), O read S
            /// (pc), H read T and G read L.
            /// </summary>
            public virtual UVE I(bool invert, RHE portConstraint)
            {
                UVE result;
                if (this.EE)
                {
                    // Everything is stored crosswise here, and the flag set by V(true) on the next
                    // line makes the getters read it crosswise again.
                    DVE.WFE wFE = new DVE.WFE(this.Q, this.Z, invert ? null : portConstraint, this.G, invert ? portConstraint : null, this.H);
                    wFE.V(true);
                    result = wFE;
                }
                else
                {
                    result = new DVE.WFE(this.Q, this.Z, invert ? portConstraint : null, this.H, invert ? null : portConstraint, this.G);
                }
                result.CE = this.CE;
                return result;
            }
            /// <summary>
            /// Reads and writes go to P, so a CE set through this view is shared with the wrapped
            /// UVE and with any other view over it.
            /// </summary>
            public virtual bool CE
            {
                get
                {
                    return this.P.CE;
                }
                set
                {
                    this.P.CE = value;
                }
            }
        }
        /// <summary>
        /// View that exposes the UVE's J, H, D and U on the same side, leaving O, G and W null. SE
        /// returns true if that J has H set and false if it has U set; otherwise it returns CE.
        /// </summary>
        internal class QFE : DVE.ZFE
        {
            internal QFE(ABE h, UVE uvc) : base(h, uvc)
            {
            }
            public override RHE J
            {
                get
                {
                    return this.P.J;
                }
            }
            public override DES H
            {
                get
                {
                    return this.P.H;
                }
            }
            public override object D
            {
                get
                {
                    return this.P.D;
                }
            }
            public override object U
            {
                get
                {
                    return this.P.U;
                }
            }
            public override bool SE
            {
                get
                {
                    // A constraint with both H and U set counts as true, because H is tested
                    // first. A null constraint falls through to CE.
                    RHE j = this.P.J;
                    if (j != null)
                    {
                        if (j.H)
                        {
                            return true;
                        }
                        if (j.U)
                        {
                            return false;
                        }
                    }
                    return this.CE;
                }
            }
        }
        /// <summary>
        /// View that moves the UVE's O, G and W into the J, H and U slots and negates EE, so the
        /// wrapped edge is read from its other end. SE follows P.O with the same H-then-U rule as
        /// QFE.
        /// </summary>
        internal class MFE : DVE.ZFE
        {
            internal MFE(ABE h, UVE uvc) : base(h, uvc)
            {
            }
            public override RHE J
            {
                get
                {
                    return this.P.O;
                }
            }
            public override DES H
            {
                get
                {
                    return this.P.G;
                }
            }
            public override object D
            {
                get
                {
                    return this.P.D;
                }
            }
            public override object U
            {
                get
                {
                    return this.P.W;
                }
            }
            public override bool SE
            {
                get
                {
                    RHE j = this.P.O;
                    if (j != null)
                    {
                        if (j.H)
                        {
                            return true;
                        }
                        if (j.U)
                        {
                            return false;
                        }
                    }
                    return this.CE;
                }
            }
            /// <summary>
            /// Negating EE makes ZFE.I take the opposite branch from the one it would take for P.
            /// </summary>
            public override bool EE
            {
                get
                {
                    return !this.P.EE;
                }
            }
        }
        internal class DFE : DVE.GKE
        {
            public DFE() : base()
            {
            }
            public virtual URE BE
            {
                get
                {
                    return URE.F;
                }
            }
            public virtual KSE M
            {
                get
                {
                    return null;
                }
            }
            public virtual ABE Q
            {
                get
                {
                    return null;
                }
            }
            public virtual RHE J
            {
                get
                {
                    return null;
                }
            }
            public virtual DES H
            {
                get
                {
                    return null;
                }
            }
            public virtual RHE O
            {
                get
                {
                    return null;
                }
            }
            public virtual DES G
            {
                get
                {
                    return null;
                }
            }
            public virtual object U
            {
                get
                {
                    return null;
                }
            }
            public virtual object W
            {
                get
                {
                    return null;
                }
            }
            public virtual object D
            {
                get
                {
                    return null;
                }
            }
            public virtual bool EE
            {
                get
                {
                    return false;
                }
            }
            public virtual bool SE
            {
                get
                {
                    return false;
                }
            }
            public virtual JRE Z
            {
                get
                {
                    return null;
                }
            }
            public virtual bool CE
            {
                get
                {
                    return false;
                }
                set
                {
                }
            }
            public virtual void V(bool faked)
            {
            }
            public virtual UVE I(bool invert, RHE portConstraint)
            {
                return this;
            }
        }
        /// <summary>
        /// View that exposes the UVE's O, G, D and W on the same side and leaves J, H and U null.
        /// SE follows P.O with the H-then-U rule.
        /// </summary>
        internal class JFE : DVE.ZFE
        {
            internal JFE(ABE h, UVE uvc) : base(h, uvc)
            {
            }
            public override RHE O
            {
                get
                {
                    return this.P.O;
                }
            }
            public override DES G
            {
                get
                {
                    return this.P.G;
                }
            }
            public override object D
            {
                get
                {
                    return this.P.D;
                }
            }
            public override object W
            {
                get
                {
                    return this.P.W;
                }
            }
            public override bool SE
            {
                get
                {
                    RHE j = this.P.O;
                    if (j != null)
                    {
                        if (j.H)
                        {
                            return true;
                        }
                        if (j.U)
                        {
                            return false;
                        }
                    }
                    return this.CE;
                }
            }
        }
        /// <summary>
        /// Mirror of JFE: P's J, H and U appear as O, G and W, EE is negated, and SE follows P.J.
        /// </summary>
        internal class HFE : DVE.ZFE
        {
            internal HFE(ABE h, UVE uvc) : base(h, uvc)
            {
            }
            public override RHE O
            {
                get
                {
                    return this.P.J;
                }
            }
            public override DES G
            {
                get
                {
                    return this.P.H;
                }
            }
            public override object D
            {
                get
                {
                    return this.P.D;
                }
            }
            public override object W
            {
                get
                {
                    return this.P.U;
                }
            }
            public override bool EE
            {
                get
                {
                    return !this.P.EE;
                }
            }
            public override bool SE
            {
                get
                {
                    RHE j = this.P.J;
                    if (j != null)
                    {
                        if (j.H)
                        {
                            return true;
                        }
                        if (j.U)
                        {
                            return false;
                        }
                    }
                    return this.CE;
                }
            }
        }
        internal class UFE : DVE.GKE
        {
            private object S;
            private object P;
            private ABE L;
            private JRE T;
            internal UFE(object sourcePort, object targetPort, ABE sourceMarker, JRE sp) : base()
            {
                this.T = sp;
                this.S = sourcePort;
                this.P = targetPort;
                this.L = sourceMarker;
            }
            public virtual JRE Z
            {
                get
                {
                    return this.T;
                }
            }
            public virtual ABE Q
            {
                get
                {
                    return this.L;
                }
            }
            public virtual KSE M
            {
                get
                {
                    return null;
                }
            }
            public virtual object D
            {
                get
                {
                    return null;
                }
            }
            public virtual RHE J
            {
                get
                {
                    return null;
                }
            }
            public virtual DES H
            {
                get
                {
                    return null;
                }
            }
            public virtual object U
            {
                get
                {
                    return this.S;
                }
            }
            public virtual RHE O
            {
                get
                {
                    return null;
                }
            }
            public virtual DES G
            {
                get
                {
                    return null;
                }
            }
            public virtual object W
            {
                get
                {
                    return this.P;
                }
            }
            public virtual URE BE
            {
                get
                {
                    return URE.T;
                }
            }
            public virtual bool EE
            {
                get
                {
                    return false;
                }
            }
            public virtual void V(bool faked)
            {
                throw new System.NotSupportedException();
            }
            public virtual bool SE
            {
                get
                {
                    return this.CE;
                }
            }
            public virtual UVE I(bool invert, RHE portConstraint)
            {
                throw new System.NotSupportedException("group node connector may not have portconstraints");
            }
            public virtual bool CE
            {
                get
                {
                    return false;
                }
                set
                {
                }
            }
        }
        /// <summary>
        /// SFE of type 11 with no data and the default origin. It holds the node array and the two
        /// coordinates that WKE.HS uses; P comes from the second constructor argument and L from
        /// the first.
        /// </summary>
        internal class YFE : DVE.SFE
        {
            internal readonly ABE[] S;
            internal readonly double P;
            internal readonly double L;
            internal YFE(double dragStartX, double dragStartY, ABE[] nodes, KIE swimlane) : base(11, null, swimlane, null)
            {
                this.S = nodes;
                this.P = dragStartY;
                this.L = dragStartX;
            }
        }
        /// <summary>
        /// UVE that replaces only Q with its own node S and forwards every other member, including
        /// CE writes, to P; BE reports URE.V.
        /// </summary>
        internal class OFE : UVE
        {
            internal ABE S;
            internal UVE P;
            internal OFE(ABE h, UVE uvc) : base()
            {
                this.S = h;
                this.P = uvc;
            }
            public virtual URE BE
            {
                get
                {
                    return URE.V;
                }
            }
            public virtual KSE M
            {
                get
                {
                    return this.P.M;
                }
            }
            public virtual ABE Q
            {
                get
                {
                    return this.S;
                }
            }
            public virtual RHE J
            {
                get
                {
                    return this.P.J;
                }
            }
            public virtual DES H
            {
                get
                {
                    return this.P.H;
                }
            }
            public virtual RHE O
            {
                get
                {
                    return this.P.O;
                }
            }
            public virtual DES G
            {
                get
                {
                    return this.P.G;
                }
            }
            public virtual object U
            {
                get
                {
                    return this.P.U;
                }
            }
            public virtual object W
            {
                get
                {
                    return this.P.W;
                }
            }
            public virtual object D
            {
                get
                {
                    return this.P.D;
                }
            }
            public virtual bool EE
            {
                get
                {
                    return this.P.EE;
                }
            }
            public virtual bool SE
            {
                get
                {
                    return this.P.SE;
                }
            }
            public virtual JRE Z
            {
                get
                {
                    return this.P.Z;
                }
            }
            public virtual bool CE
            {
                get
                {
                    return this.P.CE;
                }
                set
                {
                    this.P.CE = value;
                }
            }
        }
        /// <summary>
        /// Base GKE that stores its own CE value in S and a flag in P that V sets and EE reports.
        /// WFE, XFE and BVE read P to decide which stored side each getter returns.
        /// </summary>
        internal class GFE : DVE.GKE
        {
            internal bool S = false;
            /// <summary>
            /// Set only by V. While it is true, the WFE and BVE getters read their fields
            /// crosswise, and XFE and BVE keep their ports in wrapped form.
            /// </summary>
            internal bool P = false;
            internal readonly JRE L;
            internal GFE(JRE sp) : base()
            {
                this.L = sp;
            }
            public virtual bool CE
            {
                get
                {
                    return this.S;
                }
                set
                {
                    this.S = value;
                }
            }
            public virtual JRE Z
            {
                get
                {
                    return this.L;
                }
            }
            public virtual ABE Q
            {
                get
                {
                    return null;
                }
            }
            public virtual KSE M
            {
                get
                {
                    return null;
                }
            }
            public virtual object D
            {
                get
                {
                    return null;
                }
            }
            public virtual object U
            {
                get
                {
                    return null;
                }
            }
            public virtual object W
            {
                get
                {
                    return null;
                }
            }
            public virtual URE BE
            {
                get
                {
                    return URE.S;
                }
            }
            public virtual bool EE
            {
                get
                {
                    return this.P;
                }
            }
            public virtual void V(bool faked)
            {
                // Only records the flag; XFE and BVE rewrite their ports before calling this.
                this.P = faked;
            }
            public virtual RHE J
            {
                get
                {
                    return null;
                }
            }
            public virtual DES H
            {
                get
                {
                    return null;
                }
            }
            public virtual RHE O
            {
                get
                {
                    return null;
                }
            }
            public virtual DES G
            {
                get
                {
                    return null;
                }
            }
            public virtual bool SE
            {
                get
                {
                    return this.CE;
                }
            }
            /// <summary>
            /// Same WFE construction as ZFE.I, built from this record's virtual members, so
            /// subclass overrides of Q, H and G feed the new WFE. The result's CE starts false from
            /// its field initialiser.
            /// </summary>
            public virtual UVE I(bool invert, RHE portConstraint)
            {
                DVE.WFE wFE;
                if (this.EE)
                {
                    wFE = new DVE.WFE(this.Q, this.Z, invert ? null : portConstraint, this.G, invert ? portConstraint : null, this.H);
                    wFE.V(true);
                }
                else
                {
                    wFE = new DVE.WFE(this.Q, this.Z, invert ? portConstraint : null, this.H, invert ? null : portConstraint, this.G);
                }
                return wFE;
            }
        }
        /// <summary>
        /// GFE that stores both constraints (S, P), textures (L, T), port objects (R, K) and the
        /// original edge F. While the flag is false, J, H and U read S, L and R, and O, G and W
        /// read P, T and K. While it is true, each getter reads the other side.
        /// </summary>
        internal class WFE : DVE.GFE
        {
            /// <summary>
            /// S and P hide GFE's bool fields of the same names; inside WFE, base.P reaches the
            /// flag.
            /// </summary>
            internal RHE S = null;
            internal RHE P = null;
            internal DES L = null;
            internal DES T = null;
            internal object R = null;
            internal object K = null;
            internal ABE F = null;
            /// <summary>
            /// Short form with no port objects, so R and K stay null.
            /// </summary>
            internal WFE(ABE originalEdge, JRE sp, RHE sourcePortConstraint, DES sourcePortTexture, RHE targetPortConstraint, DES targetPortTexture) : this(originalEdge, sp, sourcePortConstraint, sourcePortTexture, targetPortConstraint, targetPortTexture, null, null)
            {
            }
            /// <summary>
            /// sp goes to GFE and is returned by Z; the other arguments fill the side fields one to
            /// one.
            /// </summary>
            internal WFE(ABE originalEdge, JRE sp, RHE sourcePortConstraint, DES sourcePortTexture, RHE targetPortConstraint, DES targetPortTexture, object sourcePort, object targetPort) : base(sp)
            {
                this.F = originalEdge;
                this.T = targetPortTexture;
                this.L = sourcePortTexture;
                this.S = sourcePortConstraint;
                this.P = targetPortConstraint;
                this.R = sourcePort;
                this.K = targetPort;
            }
            public override object U
            {
                get
                {
                    // base.P is GFE's flag, not WFE's constraint field P.
                    if (!base.P)
                    {
                        return this.R;
                    }
                    return this.K;
                }
            }
            public override object W
            {
                get
                {
                    if (!base.P)
                    {
                        return this.K;
                    }
                    return this.R;
                }
            }
            public override ABE Q
            {
                get
                {
                    return this.F;
                }
            }
            public override RHE J
            {
                get
                {
                    if (!base.P)
                    {
                        return this.S;
                    }
                    return this.P;
                }
            }
            public override DES H
            {
                get
                {
                    if (!base.P)
                    {
                        return this.L;
                    }
                    return this.T;
                }
            }
            public override RHE O
            {
                get
                {
                    if (!base.P)
                    {
                        return this.P;
                    }
                    return this.S;
                }
            }
            public override DES G
            {
                get
                {
                    if (!base.P)
                    {
                        return this.T;
                    }
                    return this.L;
                }
            }
            /// <summary>
            /// Checks J first, then O: a constraint with H set returns true, one with U set returns
            /// false, and CE decides only if neither settles it. Example: J null and O with H set
            /// gives true even when CE is false.
            /// </summary>
            public override bool SE
            {
                get
                {
                    RHE j = this.J;
                    RHE j2 = this.O;
                    if (j != null)
                    {
                        if (j.H)
                        {
                            return true;
                        }
                        if (j.U)
                        {
                            return false;
                        }
                    }
                    if (j2 != null)
                    {
                        if (j2.H)
                        {
                            return true;
                        }
                        if (j2.U)
                        {
                            return false;
                        }
                    }
                    return this.CE;
                }
            }
            /// <summary>
            /// Updates this record in place and returns it. invert false writes the field that O
            /// currently reads, and invert true the field that J currently reads. Example: with the
            /// flag set, invert false writes S, which O reads while the flag is on.
            /// </summary>
            public override UVE I(bool invert, RHE portConstraint)
            {
                if (invert)
                {
                    if (base.P)
                    {
                        this.P = portConstraint;
                    }
                    else
                    {
                        this.S = portConstraint;
                    }
                }
                else
                {
                    if (base.P)
                    {
                        this.S = portConstraint;
                    }
                    else
                    {
                        this.P = portConstraint;
                    }
                }
                return this;
            }
        }
        /// <summary>
        /// GFE that stores port objects hu and hv directly. U and W return them whatever the flag,
        /// and V rewrites them instead of the getters switching sides.
        /// </summary>
        internal class XFE : DVE.GFE
        {
            internal object hu;
            internal object hv;
            internal XFE(JRE sp, object sourcePort, object targetPort) : base(sp)
            {
                this.hu = sourcePort;
                this.hv = targetPort;
            }
            public override object U
            {
                get
                {
                    return this.hu;
                }
            }
            public override object W
            {
                get
                {
                    return this.hv;
                }
            }
            /// <summary>
            /// P and S here are methods that hide GFE's bool fields; P sets hu and S sets hv, and
            /// the flag is reached as base.P.
            /// </summary>
            public virtual void P(object port)
            {
                this.hu = port;
            }
            public virtual void S(object port)
            {
                this.hv = port;
            }
            /// <summary>
            /// Only a change of the flag rewrites the ports. Turning it on swaps the two ports and
            /// wraps each non-null one in a Tuple built by Tuple.S with DVE.J. Turning it off swaps
            /// them back and unwraps each by reading its o2. Null ports stay null. A call with the
            /// current value only reaches GFE.V.
            /// </summary>
            public override void V(bool faked)
            {
                if (base.P != faked)
                {
                    if (base.P)
                    {
                        object obj = this.hu;
                        // The casts expect ports wrapped by the branch below; any other object
                        // throws InvalidCastException.
                        this.hu = ((this.hv != null) ? ((Tuple)this.hv).o2 : null);
                        this.hv = ((obj != null) ? ((Tuple)obj).o2 : null);
                    }
                    else
                    {
                        object obj2 = this.hu;
                        // Wrapping also swaps sides: the new hu comes from the old hv and the new
                        // hv from the old hu.
                        this.hu = ((this.hv != null) ? Tuple.S(DVE.J, this.hv) : null);
                        this.hv = ((obj2 != null) ? Tuple.S(DVE.J, obj2) : null);
                    }
                }
                base.V(faked);
            }
            /// <summary>
            /// Returns a new BVE carrying the ports, constraints and textures instead of changing
            /// this record. In the EE branch these go in crosswise, and V(true) on the BVE then
            /// swaps and wraps its ports while its getters read the constraints and textures
            /// crosswise.
            /// </summary>
            public override UVE I(bool invert, RHE portConstraint)
            {
                DVE.BVE bVE;
                if (this.EE)
                {
                    bVE = new DVE.BVE(this.Q, this.Z, this.W, this.U, invert ? null : portConstraint, this.H, invert ? portConstraint : null, this.G);
                    bVE.V(true);
                }
                else
                {
                    bVE = new DVE.BVE(this.Q, this.Z, this.U, this.W, invert ? portConstraint : null, this.H, invert ? null : portConstraint, this.G);
                }
                return bVE;
            }
        }
        /// <summary>
        /// WFE that also carries port objects in its own S and P, which hide WFE's constraint
        /// fields and GFE's flags. U and W return them directly, and V rewrites them the same way
        /// XFE.V does.
        /// </summary>
        internal class BVE : DVE.WFE
        {
            internal object S;
            internal object P;
            /// <summary>
            /// Uses the short WFE constructor, so WFE's R and K stay null; U and W are overridden
            /// to return S and P instead.
            /// </summary>
            internal BVE(ABE originalEdge, JRE sp, object sourcePort, object targetPort, RHE sourcePortConstraint, DES sourcePortTexture, RHE targetPortConstraint, DES targetPortTexture) : base(originalEdge, sp, sourcePortConstraint, sourcePortTexture, targetPortConstraint, targetPortTexture)
            {
                this.S = sourcePort;
                this.P = targetPort;
            }
            public override object U
            {
                get
                {
                    return this.S;
                }
            }
            public override object W
            {
                get
                {
                    return this.P;
                }
            }
            public override void V(bool faked)
            {
                // The cast to GFE reads the flag, because P in this class names a port object.
                if (((DVE.GFE)this).P != faked)
                {
                    if (((DVE.GFE)this).P)
                    {
                        object s = this.S;
                        this.S = ((this.P != null) ? ((Tuple)this.P).o2 : null);
                        this.P = ((s != null) ? ((Tuple)s).o2 : null);
                    }
                    else
                    {
                        object s2 = this.S;
                        this.S = ((this.P != null) ? Tuple.S(DVE.J, this.P) : null);
                        this.P = ((s2 != null) ? Tuple.S(DVE.J, s2) : null);
                    }
                }
                base.V(faked);
            }
            /// <summary>
            /// Same in-place rule as WFE.I. Here base.S and base.P are WFE's constraint fields, and
            /// the cast to GFE reads the flag.
            /// </summary>
            public override UVE I(bool invert, RHE portConstraint)
            {
                if (invert)
                {
                    if (((DVE.GFE)this).P)
                    {
                        base.P = portConstraint;
                    }
                    else
                    {
                        base.S = portConstraint;
                    }
                }
                else
                {
                    if (((DVE.GFE)this).P)
                    {
                        base.S = portConstraint;
                    }
                    else
                    {
                        base.P = portConstraint;
                    }
                }
                return this;
            }
        }
        internal sealed partial class EVE : OVE
        {
            public EVE() : base()
            {
            }
        }
    }
}
