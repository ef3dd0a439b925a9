/*
 * Defines the record objects that implement DTR.BVR, and the descriptors that implement DTR.EVR or
 * YTR, together with two HVR steps that use them. YA reads a PJR record and moves every point of
 * its edges' paths. PA wraps an edge's stored descriptor in an RJR. Each record reports a kind
 * through AR and keeps a VKR, an optional IOR and VAR, and in some cases an FXR or four cached GY
 * values. The descriptors carry two constraints (IQR), two DRA values and two object payloads,
 * plus a reversed flag RR that decides which stored field each getter reads. CJR.J, EJR.J and
 * NJR.J build a new HJR or XTR, while HJR.J and XTR.J change themselves and return this.
 */
namespace A {
    using System;
    using zaldaNia.jalsaTro.Algorithms;
    using zaldaNia.jalsaTro.Algorithms.Util;
    public partial class DTR : SB {

        internal sealed partial class HVR : PTR {
            /// <summary>
            /// Gets the PJR record that M.O returns for group, then moves every point of every path
            /// of the record's edges by the gap between the group's location from hl.KL and the two
            /// coordinates kept in the record. Example: with record S = 10 and L = 20, and location
            /// W = 15 and M = 18, dx = 5 and dy = -2, so a point (3, 4) is passed to path.M as (8,
            /// 2). The cast throws InvalidCastException if the stored value is a non-null object of
            /// another type.
            /// </summary>
            public void YA(VAR group) {
                DTR.PJR data = (DTR.PJR)M.O(group);
                NTR layer = W.W(data.K);
                JGR location = hl.KL(group);
                // PJR keeps its first constructor double in S and its second in L, so S pairs with
                // location.W and L with location.M.
                double dx = location.W - data.S;
                double dy = location.M - data.L;
                // If the edge array is empty, no path is touched, but layer.I and hl.FR still run
                // for the group.
                for (int i = 0; i < data.R.Length; i++) {
                    OXR edge = data.R[i];
                    SGR path = hl.CL(edge);
                    for (int j = 0; j < path.U(); j++) {
                        IP point = path.W(j);
                        // Both parts of the point are read before path.M is called, so each point
                        // moves by exactly (dx, dy): R by dx and L by dy.
                        path.M(j, point.R + dx, point.L + dy);
                    }
                }
                // These two calls come after both loops, so they receive the group only once every
                // edge path has been offset.
                layer.I(group);
                hl.FR(group);
            }
            /// <summary>
            /// Replaces the descriptor stored for the edge with an RJR that wraps it. The wrapper
            /// forwards every member except XR, which then reports YIR.W, and J, which swaps the
            /// inner descriptor. Calling PA twice on the same edge nests one RJR inside another.
            /// The cast throws if the stored descriptor is not a DTR.EVR. A null descriptor becomes
            /// an RJR whose forwarding getters throw NullReferenceException.
            /// </summary>
            public void PA(OXR edge) {
                DTR.EVR descriptor = (DTR.EVR)I.O(edge);
                descriptor = new DTR.RJR(descriptor);
                I.D(edge, descriptor);
            }
        }

        internal abstract class NVR : DTR.BVR {
            /// <summary>
            /// Set through R(NTR). K reads its T, so K throws NullReferenceException until R has
            /// been called with a non-null value.
            /// </summary>
            internal NTR hm;
            /// <summary>
            /// Read back unchanged by F and written by L(int); it starts at 0.
            /// </summary>
            internal int hn;
            /// <summary>
            /// Fixed at construction and returned by J. Only AJR and LJR pass in a caller-supplied
            /// item; every other subclass, and PJR through AJR, passes null.
            /// </summary>
            internal readonly IOR ho;
            /// <summary>
            /// Given at construction and returned by V. Unlike ho, it can be replaced later through
            /// U.
            /// </summary>
            internal VKR hp;
            /// <summary>
            /// Written only through S and read by Q. XJR and UJR set it in their constructors from
            /// the same VAR that they report through O.
            /// </summary>
            internal VAR hq;
            public virtual DTR.YVR I {
                get {
                    return DTR.YVR.R;
                }
            }
            public VKR V {
                get {
                    return this.hp;
                }
            }
            public IOR J {
                get {
                    return this.ho;
                }
            }
            public virtual OXR T {
                get {
                    throw new System.NotSupportedException();
                }
            }
            public virtual VAR O {
                get {
                    throw new System.NotSupportedException();
                }
            }
            /// <summary>
            /// Reads hm.T on every call instead of caching it, so a later call to R(NTR) changes
            /// what K reports.
            /// </summary>
            public virtual int K {
                get {
                    return this.hm.T;
                }
            }
            public virtual VAR G {
                get {
                    return null;
                }
            }
            public virtual int F {
                get {
                    return this.hn;
                }
            }
            public virtual void R(NTR R) {
                this.hm = R;
            }
            public virtual void L(int R) {
                this.hn = R;
            }
            public virtual HTR D {
                get {
                    return null;
                }
            }
            public virtual object Z {
                get {
                    return null;
                }
            }
            public virtual VAR Q {
                get {
                    return this.hq;
                }
            }
            public virtual void S(VAR R) {
                this.hq = R;
            }
            public virtual GRR P {
                get {
                    return null;
                }
            }
            /// <summary>
            /// Subclasses that keep edge containers override M, and override W where they allow
            /// removal. MJR, IJR and VJR override only M, so calling W on them still reaches the
            /// throwing default here.
            /// </summary>
            public virtual GRR M(OXR R) {
                throw new System.NotSupportedException();
            }
            public virtual void W(GRR R) {
                throw new System.NotSupportedException();
            }
            public virtual int H() {
                return 0;
            }
            public virtual GY XR(int R) {
                return null;
            }
            /// <summary>
            /// Among the NVR subclasses only LJR overrides this; KJR, which is not an NVR, has its
            /// own version.
            /// </summary>
            public virtual GY RR(int R, JGR L) {
                throw new System.NotSupportedException();
            }
            public virtual void U(VKR R) {
                this.hp = R;
            }
            /// <summary>
            /// Each concrete record reports a fixed kind here, except AJR and UJR, which cast a
            /// stored sbyte to EIR.
            /// </summary>
            public abstract EIR AR {
                get;
            }
            /// <summary>
            /// Sets only ho and hp. hm, hq and hn keep their defaults unless a subclass calls R, S
            /// or L itself, as XJR and UJR do.
            /// </summary>
            internal NVR(IOR R, VKR L) {
                this.ho = R;
                this.hp = L;
            }
        }

        /// <summary>
        /// Record tied to one OXR and one VAR. Its FXR is created by the first M call and dropped
        /// by W once the FXR's P flag is set. Before the first M, and after such a drop, P returns
        /// null and H returns 0.
        /// </summary>
        internal class XJR : DTR.NVR {
            /// <summary>
            /// May be null. Every member reads it only after a null check, except W.
            /// </summary>
            internal FXR R;
            private readonly VAR L;
            private readonly OXR S;
            public override GRR P {
                get {
                    if (this.R == null) {
                        return null;
                    }
                    return this.R.WR;
                }
            }
            public override GRR M(OXR R) {
                if (this.R == null) {
                    this.R = new FXR();
                }
                return this.R.J(R);
            }
            /// <summary>
            /// Expects M to have run since the container was last dropped; if R is null here, the
            /// call throws NullReferenceException. Clearing R after DR means the next M starts with
            /// a fresh FXR.
            /// </summary>
            public override void W(GRR R) {
                this.R.DR(R);
                if (this.R.P) {
                    this.R = null;
                }
            }
            public override int H() {
                if (this.R == null) {
                    return 0;
                }
                return this.R.Count;
            }
            public override OXR T {
                get {
                    return this.S;
                }
            }
            public override VAR O {
                get {
                    return this.L;
                }
            }
            public override EIR AR {
                get {
                    return EIR.Z;
                }
            }
            /// <summary>
            /// The VKR goes to the base and is returned by V. L is stored for O and also written
            /// through S, so Q starts equal to O. S is handed to R, so K reads S.T. U is kept as T.
            /// </summary>
            internal XJR(VKR R, VAR L, NTR S, OXR U) : base(null, R) {
                this.L = L;
                this.S = U;
                this.S(L);
                this.R(S);
            }
        }

        /// <summary>
        /// Wraps another DTR.EVR and forwards every getter and the LR setter to it. The exception
        /// is XR, which is fixed to YIR.W.
        /// </summary>
        internal class RJR : DTR.EVR {
            /// <summary>
            /// The only state of the wrapper. J replaces it, so the same RJR stays in place while
            /// its inner descriptor changes.
            /// </summary>
            private DTR.EVR R;
            public virtual ZIR T {
                get {
                    return this.R.T;
                }
            }
            public virtual OXR O {
                get {
                    return this.R.O;
                }
            }
            public virtual VAR K {
                get {
                    return this.R.K;
                }
            }
            public virtual object G {
                get {
                    return this.R.G;
                }
            }
            public virtual IQR F {
                get {
                    return this.R.F;
                }
            }
            public virtual DRA D {
                get {
                    return this.R.D;
                }
            }
            public virtual object Z {
                get {
                    return this.R.Z;
                }
            }
            public virtual IQR Q {
                get {
                    return this.R.Q;
                }
            }
            public virtual DRA P {
                get {
                    return this.R.P;
                }
            }
            public virtual object H {
                get {
                    return this.R.H;
                }
            }
            public virtual YIR XR {
                get {
                    return YIR.W;
                }
            }
            public virtual bool RR {
                get {
                    return this.R.RR;
                }
            }
            public virtual bool AR {
                get {
                    return this.R.AR;
                }
            }
            /// <summary>
            /// Passes the call to the inner descriptor, keeps whatever that returns as the new
            /// inner descriptor, and returns this wrapper, so callers keep holding the RJR. The
            /// returned object must be a DTR.EVR or the cast throws InvalidCastException. CJR.J and
            /// EJR.J return a new HJR. DJR.J returns the inner descriptor itself, so nothing
            /// changes.
            /// </summary>
            public virtual YTR J(bool R, IQR L) {
                this.R = (DTR.EVR)this.R.J(R, L);
                return this;
            }
            /// <summary>
            /// Forwards the flag. If the inner descriptor is a CJR or a YJR, this throws
            /// NotSupportedException.
            /// </summary>
            public virtual void V(bool R) {
                this.R.V(R);
            }

            public virtual bool LR {
                get {
                    return this.R.LR;
                }

                set {
                    this.R.LR = value;
                }
            }

            internal RJR(DTR.EVR R) {
                this.R = R;
            }
        }

        /// <summary>
        /// Record whose kind is chosen by its creator as an sbyte. Its mode defaults to YVR.R, and
        /// it has no edge container.
        /// </summary>
        internal class AJR : DTR.NVR, DTR.BVR {
            internal readonly sbyte R;
            internal readonly DTR.YVR L;
            public override DTR.YVR I {
                get {
                    return this.L;
                }
            }
            public override EIR AR {
                get {
                    // The sbyte is cast as it is, with no range check, so any value becomes an EIR
                    // even when no named member has that value.
                    return (EIR)this.R;
                }
            }
            internal AJR(sbyte type, IOR item, VKR swimlane, DTR.YVR mode) : base(item, swimlane) {
                this.R = type;
                this.L = mode != null ? mode : DTR.YVR.R;
            }
        }

        /// <summary>
        /// Record with an item, a mode, an FXR made on first use that W never drops, and four GY
        /// values built lazily from the bounds passed to RR.
        /// </summary>
        internal class LJR : DTR.NVR, DTR.BVR {
            internal FXR R;
            internal GY[] L;
            internal readonly DTR.YVR S;
            public override DTR.YVR I {
                get {
                    return this.S;
                }
            }

            public override EIR AR {
                get {
                    return EIR.R;
                }
            }

            public override GRR P {
                get {
                    if (this.R == null) {
                        return null;
                    }
                    return this.R.WR;
                }
            }

            public override GRR M(OXR R) {
                if (this.R == null) {
                    this.R = new FXR();
                }
                return this.R.J(R);
            }

            /// <summary>
            /// Unlike XJR and UJR, this keeps the container after DR, so H and P go on reading it.
            /// A W call before any M throws NullReferenceException, because R is still null.
            /// </summary>
            public override void W(GRR R) {
                this.R.DR(R);
            }

            public override int H() {
                if (this.R == null) {
                    return 0;
                }
                return this.R.Count;
            }

            /// <summary>
            /// Builds each of the four slots from bounds only the first time that index is
            /// requested. Later calls return the cached GY and ignore new bounds. With bounds.I =
            /// 30 and bounds.V = 50, index 0 gives GY(0, 30, 0), index 1 GY(0, 50, 30), index 2
            /// GY(0, 30, 50) and index 3 GY(0, 50, 0). An index outside 0 to 3 throws
            /// IndexOutOfRangeException.
            /// </summary>
            public override GY RR(int index, JGR bounds) {
                if (this.L == null) {
                    this.L = new GY[4];
                }
                if (this.L[index] == null) {
                    switch (index) {
                        case 0:
                            this.L[index] = new GY(0.0, bounds.I, 0.0);
                            break;
                        case 1:
                            this.L[index] = new GY(0.0, bounds.V, bounds.I);
                            break;
                        case 2:
                            this.L[index] = new GY(0.0, bounds.I, bounds.V);
                            break;
                        case 3:
                            this.L[index] = new GY(0.0, bounds.V, 0.0);
                            break;
                    }
                }
                return this.L[index];
            }

            /// <summary>
            /// Reads the cache without building anything. It returns null before any RR call, and
            /// null for an index that RR has not yet filled. The same index range applies.
            /// </summary>
            public override GY XR(int R) {
                if (this.L == null) {
                    return null;
                }
                return this.L[R];
            }

            internal LJR(IOR item, VKR swimlane, DTR.YVR mode) : base(item, swimlane) {
                this.S = mode != null ? mode : DTR.YVR.R;
            }
        }

        /// <summary>
        /// Record for one VAR, returned by O, and one OXR, returned by T, with kind EIR.S. It has
        /// no container, so M and W still throw from NVR.
        /// </summary>
        internal class SJR : DTR.NVR, DTR.BVR {
            internal VAR R;
            internal OXR L;
            public override EIR AR {
                get {
                    return EIR.S;
                }
            }

            public override VAR O {
                get {
                    return this.R;
                }
            }

            public override OXR T {
                get {
                    return this.L;
                }
            }

            /// <summary>
            /// S is not called here, so Q stays null even though O returns R.
            /// </summary>
            internal SJR(VAR R, OXR L, VKR S) : base(null, S) {
                this.R = R;
                this.L = L;
            }
        }

        /// <summary>
        /// Like XJR, but the kind is chosen by the caller and O reads the group back through Q. A
        /// later S call therefore changes O as well.
        /// </summary>
        internal class UJR : DTR.NVR, DTR.BVR {
            internal sbyte R;
            private FXR L;
            public override EIR AR {
                get {
                    return (EIR)this.R;
                }
            }

            public override VAR O {
                get {
                    return this.Q;
                }
            }

            public override GRR P {
                get {
                    if (this.L == null) {
                        return null;
                    }
                    return this.L.WR;
                }
            }

            public override GRR M(OXR R) {
                if (this.L == null) {
                    this.L = new FXR();
                }
                return this.L.J(R);
            }

            /// <summary>
            /// Same drop rule as XJR: the container is cleared once P is set after DR. Calling this
            /// while the container is null throws NullReferenceException.
            /// </summary>
            public override void W(GRR R) {
                this.L.DR(R);
                if (this.L.P) {
                    this.L = null;
                }
            }

            public override int H() {
                if (this.L == null) {
                    return 0;
                }
                return this.L.Count;
            }

            internal UJR(VKR R, VAR L, NTR S, sbyte U) : base(null, R) {
                this.R = U;
                this.S(L);
                this.R(S);
            }
        }

        /// <summary>
        /// Same shape as SJR: one VAR returned by O and one OXR returned by T, with kind EIR.U.
        /// </summary>
        internal class WJR : DTR.NVR, DTR.BVR {
            internal VAR R;
            internal OXR L;
            public override EIR AR {
                get {
                    return EIR.U;
                }
            }

            public override VAR O {
                get {
                    return this.R;
                }
            }

            public override OXR T {
                get {
                    return this.L;
                }
            }

            internal WJR(VAR R, OXR L, VKR S) : base(null, S) {
                this.R = R;
                this.L = L;
            }
        }

        /// <summary>
        /// Holds at most one GRR: the result of J on a fresh FXR made for that single call. H
        /// therefore reports only 0 or 1.
        /// </summary>
        internal class MJR : DTR.NVR, DTR.BVR {
            internal GRR R;
            private VAR L;
            private OXR S;
            public override EIR AR {
                get {
                    return EIR.J;
                }
            }

            public override GRR P {
                get {
                    return this.R;
                }
            }

            /// <summary>
            /// A second call throws NotSupportedException even for the same OXR. W is not
            /// overridden, so the stored GRR cannot be removed through this record.
            /// </summary>
            public override GRR M(OXR R) {
                if (this.R == null) {
                    this.R = new FXR().J(R);
                    return this.R;
                }
                throw new System.NotSupportedException();
            }

            public override int H() {
                if (this.R == null) {
                    return 0;
                }
                return 1;
            }

            public override VAR O {
                get {
                    return this.L;
                }
            }

            public override OXR T {
                get {
                    return this.S;
                }
            }

            /// <summary>
            /// The first OXR becomes T and the VAR becomes O; the VKR goes to the base as V.
            /// </summary>
            internal MJR(OXR R, OXR L, VAR S, VKR U) : base(null, U) {
                this.S = R;
                this.L = S;
            }
        }

        /// <summary>
        /// Same single-GRR behaviour as MJR, with kind EIR.T.
        /// </summary>
        internal class IJR : DTR.NVR, DTR.BVR {
            internal GRR R;
            private VAR L;
            private OXR S;
            public override EIR AR {
                get {
                    return EIR.T;
                }
            }

            public override GRR P {
                get {
                    return this.R;
                }
            }

            public override GRR M(OXR R) {
                if (this.R == null) {
                    this.R = new FXR().J(R);
                    return this.R;
                }
                throw new System.NotSupportedException();
            }

            public override int H() {
                if (this.R == null) {
                    return 0;
                }
                return 1;
            }

            public override VAR O {
                get {
                    return this.L;
                }
            }

            public override OXR T {
                get {
                    return this.S;
                }
            }

            /// <summary>
            /// Same mapping as MJR: R becomes T, S becomes O, and U goes to the base.
            /// </summary>
            internal IJR(OXR R, OXR L, VAR S, VKR U) : base(null, U) {
                this.S = R;
                this.L = S;
            }
        }

        /// <summary>
        /// Record for one OXR whose FXR is created in the constructor, so P, M and H read it
        /// without a null check. W is not overridden and still throws.
        /// </summary>
        internal class VJR : DTR.NVR, DTR.BVR {
            private FXR R;
            private OXR L;
            public override EIR AR {
                get {
                    return EIR.O;
                }
            }
            public override GRR P {
                get {
                    return this.R.WR;
                }
            }
            public override GRR M(OXR R) {
                return this.R.J(R);
            }
            public override int H() {
                return this.R.Count;
            }
            public override OXR T {
                get {
                    return this.L;
                }
            }
            internal VJR(OXR R, VKR L) : base(null, L) {
                this.R = new FXR();
                this.L = R;
            }
        }

        /// <summary>
        /// Record that exposes one OXR as T, with kind EIR.L. Its R() always returns null.
        /// </summary>
        internal class JJR : DTR.NVR {
            private OXR hr;
            public override OXR T {
                get {
                    return this.hr;
                }
            }

            public override EIR AR {
                get {
                    return EIR.L;
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual FXR R() {
                return null;
            }

            /// <summary>
            /// L becomes T, and S goes to the base as the VKR returned by V.
            /// </summary>
            internal JJR(VAR R, OXR L, VKR S) : base(null, S) {
                this.hr = L;
            }
        }

        /// <summary>
        /// Record that carries an arbitrary object payload through Z, with kind EIR.I.
        /// </summary>
        internal class TJR : DTR.NVR {
            private object R;
            public override object Z {
                get {
                    return this.R;
                }
            }
            public override EIR AR {
                get {
                    return EIR.I;
                }
            }
            internal TJR(VAR R, object L, VKR S) : base(null, S) {
                this.R = L;
            }
        }

        /// <summary>
        /// Same as TJR, with kind EIR.V.
        /// </summary>
        internal class OJR : DTR.NVR {
            private object R;
            public override object Z {
                get {
                    return this.R;
                }
            }
            public override EIR AR {
                get {
                    return EIR.V;
                }
            }
            internal OJR(VAR R, object L, VKR S) : base(null, S) {
                this.R = L;
            }
        }

        /// <summary>
        /// A DTR.BVR that stands in for a QTR. Most reads, and the R, L, M, W and H calls, go to
        /// hs, while its own kind is fixed to EIR.W and J returns null. S and U throw
        /// NotSupportedException, so the group and swimlane can only change on hs itself. The GY
        /// corner cache is kept on this wrapper, not taken from hs.
        /// </summary>
        internal sealed class KJR : DTR.BVR {
            /// <summary>
            /// Set once in the constructor. Every forwarding member dereferences it, so a null QTR
            /// makes them throw NullReferenceException.
            /// </summary>
            internal readonly QTR hs;
            internal GY[] ht;
            public DTR.YVR I {
                get {
                    return DTR.YVR.R;
                }
            }

            public VKR V {
                get {
                    return this.hs.V;
                }
            }

            public IOR J {
                get {
                    return null;
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            public QTR R() {
                return this.hs;
            }

            /// <summary>
            /// The cast selects the DTR.BVR view of hs, so the call reaches hs's implementation of
            /// that member.
            /// </summary>
            public GRR M(OXR R) {
                return ((DTR.BVR)this.hs).M(R);
            }

            public void W(GRR R) {
                ((DTR.BVR)this.hs).W(R);
            }

            /// <summary>
            /// Same lazy four-slot scheme and index range as LJR.RR, cached on this wrapper: with
            /// bounds.I = 30 and bounds.V = 50, index 2 first yields GY(0, 30, 50) and keeps it.
            /// </summary>
            public GY RR(int index, JGR bounds) {
                if (this.ht == null) {
                    this.ht = new GY[4];
                }
                if (this.ht[index] == null) {
                    switch (index) {
                        case 0:
                            this.ht[index] = new GY(0.0, bounds.I, 0.0);
                            break;
                        case 1:
                            this.ht[index] = new GY(0.0, bounds.V, bounds.I);
                            break;
                        case 2:
                            this.ht[index] = new GY(0.0, bounds.I, bounds.V);
                            break;
                        case 3:
                            this.ht[index] = new GY(0.0, bounds.V, 0.0);
                            break;
                    }
                }
                return this.ht[index];
            }

            /// <summary>
            /// Returns the cached slot without building it, so it gives null until RR has filled
            /// that index.
            /// </summary>
            public GY XR(int R) {
                if (this.ht == null) {
                    return null;
                }
                return this.ht[R];
            }

            public OXR T {
                get {
                    return this.hs.T;
                }
            }

            public VAR O {
                get {
                    return this.hs.O;
                }
            }

            public GRR P {
                get {
                    return this.hs.P;
                }
            }

            public object Z {
                get {
                    return this.hs.Z;
                }
            }

            public VAR Q {
                get {
                    return this.hs.Q;
                }
            }

            public void S(VAR R) {
                throw new System.NotSupportedException("group cannot be set");
            }

            public HTR D {
                get {
                    return this.hs.D;
                }
            }

            public int K {
                get {
                    return this.hs.K;
                }
            }

            public VAR G {
                get {
                    return this.hs.G;
                }
            }

            public int F {
                get {
                    return this.hs.F;
                }
            }

            public EIR AR {
                get {
                    return EIR.W;
                }
            }

            public int H() {
                return this.hs.H();
            }

            public void R(NTR R) {
                ((DTR.BVR)this.hs).R(R);
            }

            public void L(int R) {
                ((DTR.BVR)this.hs).L(R);
            }

            public void U(VKR R) {
                throw new System.NotSupportedException("swimlane cannot be set");
            }

            internal KJR(VAR R, QTR L) {
                this.hs = L;
            }
        }

        /// <summary>
        /// Descriptor built over an existing YTR L plus an OXR R, which it reports as O. T, RR and
        /// LR come from L. F, D, Q, P, Z, H, G and K are null here; GJR, FJR, ZJR and QJR fill some
        /// of them by mapping one side of L.
        /// </summary>
        internal class CJR : DTR.EVR {
            internal readonly OXR R;
            internal readonly YTR L;
            public virtual ZIR T {
                get {
                    return this.L.T;
                }
            }

            public virtual OXR O {
                get {
                    return this.R;
                }
            }

            public virtual VAR K {
                get {
                    return null;
                }
            }

            public virtual object G {
                get {
                    return null;
                }
            }

            public virtual IQR F {
                get {
                    return null;
                }
            }

            public virtual DRA D {
                get {
                    return null;
                }
            }
            public virtual object Z {
                get {
                    return null;
                }
            }

            public virtual IQR Q {
                get {
                    return null;
                }
            }

            public virtual DRA P {
                get {
                    return null;
                }
            }

            public virtual object H {
                get {
                    return null;
                }
            }

            public virtual YIR XR {
                get {
                    return YIR.R;
                }
            }

            public virtual bool RR {
                get {
                    return this.L.RR;
                }
            }

            public virtual bool AR {
                get {
                    return this.LR;
                }
            }

            /// <summary>
            /// Throws, so this family cannot be reversed directly; FJR and QJR instead report the
            /// opposite of L's RR.
            /// </summary>
            public virtual void V(bool R) {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Builds a new HJR from this descriptor's O, T, D and P and puts portConstraint on the
            /// requested side. With RR false and source true, the result's F is portConstraint and
            /// Q is null. With RR true, the constraints and DRA values go in swapped and V(true)
            /// flips them back, so F, D, Q and P read the same as in the false case while the HJR
            /// reports reversed. P, D and RR are virtual, so a subclass's mapping is carried over.
            /// LR is copied, and this descriptor is left unchanged.
            /// </summary>
            public virtual YTR J(bool source, IQR portConstraint) {
                DTR.HJR result;
                if (RR) {
                    result = new DTR.HJR(O, T, source ? null : portConstraint, P, source ? portConstraint : null, D);
                    result.V(true);
                } else {
                    result = new DTR.HJR(O, T, source ? portConstraint : null, D, source ? null : portConstraint, P);
                }
                result.LR = LR;
                return result;
            }

            /// <summary>
            /// Writes go to L, so every CJR built over the same L shares this flag.
            /// </summary>
            public virtual bool LR {
                get {
                    return this.L.LR;
                }

                set {
                    this.L.LR = value;
                }
            }

            internal CJR(OXR R, YTR L) {
                this.R = R;
                this.L = L;
            }
        }

        /// <summary>
        /// Exposes L's source-side data (F, D, G, Z) as its own. Its target side stays null from
        /// CJR.
        /// </summary>
        internal class GJR : DTR.CJR {
            public override IQR F {
                get {
                    return this.L.F;
                }
            }

            public override DRA D {
                get {
                    return this.L.D;
                }
            }

            public override object G {
                get {
                    return this.L.G;
                }
            }

            public override object Z {
                get {
                    return this.L.Z;
                }
            }

            /// <summary>
            /// A constraint with D set forces true; otherwise one with Z set forces false. With no
            /// constraint, or neither flag set, LR decides. D is tested first, so a constraint with
            /// both flags set gives true.
            /// </summary>
            public override bool AR {
                get {
                    IQR constraint = this.L.F;
                    if (constraint != null) {
                        if (constraint.D) {
                            return true;
                        }
                        if (constraint.Z) {
                            return false;
                        }
                    }
                    return this.LR;
                }
            }

            internal GJR(OXR R, YTR L) : base(R, L) {
            }
        }

        /// <summary>
        /// Presents L's target-side data (Q, P, H) as its own source side (F, D, Z) and reports RR
        /// as the opposite of L's. CJR.J therefore builds the mirrored HJR.
        /// </summary>
        internal class FJR : DTR.CJR {
            public override IQR F {
                get {
                    return this.L.Q;
                }
            }

            public override DRA D {
                get {
                    return this.L.P;
                }
            }

            public override object G {
                get {
                    return this.L.G;
                }
            }

            public override object Z {
                get {
                    return this.L.H;
                }
            }

            /// <summary>
            /// Same D-then-Z rule as GJR, applied to L.Q, which is what F returns here.
            /// </summary>
            public override bool AR {
                get {
                    IQR constraint = this.L.Q;
                    if (constraint != null) {
                        if (constraint.D) {
                            return true;
                        }
                        if (constraint.Z) {
                            return false;
                        }
                    }
                    return this.LR;
                }
            }

            /// <summary>
            /// When L.RR is false this reports true, so CJR.J takes the branch that calls V(true)
            /// on the new HJR.
            /// </summary>
            public override bool RR {
                get {
                    return !this.L.RR;
                }
            }

            internal FJR(OXR R, YTR L) : base(R, L) {
            }
        }

        /// <summary>
        /// Placeholder descriptor: every reference member is null, every flag false, LR writes and
        /// V calls are ignored, and XR is YIR.I. J returns the same instance, so an RJR wrapping it
        /// keeps the same inner object after J.
        /// </summary>
        internal class DJR : DTR.EVR {
            public virtual YIR XR {
                get {
                    return YIR.I;
                }
            }

            public virtual VAR K {
                get {
                    return null;
                }
            }

            public virtual OXR O {
                get {
                    return null;
                }
            }

            public virtual IQR F {
                get {
                    return null;
                }
            }

            public virtual DRA D {
                get {
                    return null;
                }
            }

            public virtual IQR Q {
                get {
                    return null;
                }
            }

            public virtual DRA P {
                get {
                    return null;
                }
            }

            public virtual object Z {
                get {
                    return null;
                }
            }

            public virtual object H {
                get {
                    return null;
                }
            }

            public virtual object G {
                get {
                    return null;
                }
            }

            public virtual bool RR {
                get {
                    return false;
                }
            }

            public virtual bool AR {
                get {
                    return false;
                }
            }

            public virtual ZIR T {
                get {
                    return null;
                }
            }

            public virtual bool LR {
                get {
                    return false;
                }

                set {
                }
            }

            public virtual void V(bool R) {
            }

            public virtual YTR J(bool R, IQR L) {
                return this;
            }
        }

        /// <summary>
        /// Exposes L's target-side data (Q, P, H) as its own target side. Its source side stays
        /// null from CJR.
        /// </summary>
        internal class ZJR : DTR.CJR {
            public override IQR Q {
                get {
                    return this.L.Q;
                }
            }

            public override DRA P {
                get {
                    return this.L.P;
                }
            }

            public override object G {
                get {
                    return this.L.G;
                }
            }

            public override object H {
                get {
                    return this.L.H;
                }
            }

            /// <summary>
            /// Same D-then-Z rule, applied to L.Q.
            /// </summary>
            public override bool AR {
                get {
                    IQR constraint = this.L.Q;
                    if (constraint != null) {
                        if (constraint.D) {
                            return true;
                        }
                        if (constraint.Z) {
                            return false;
                        }
                    }
                    return this.LR;
                }
            }

            internal ZJR(OXR R, YTR L): base(R, L) {
            }
        }

        /// <summary>
        /// Presents L's source-side data (F, D, Z) as its own target side (Q, P, H), with RR
        /// negated as in FJR.
        /// </summary>
        internal class QJR : DTR.CJR {
            public override IQR Q {
                get {
                    return this.L.F;
                }
            }

            public override DRA P {
                get {
                    return this.L.D;
                }
            }

            public override object G {
                get {
                    return this.L.G;
                }
            }

            public override object H {
                get {
                    return this.L.Z;
                }
            }

            public override bool RR {
                get {
                    return !this.L.RR;
                }
            }

            /// <summary>
            /// Reads L.F, which is what Q returns here, and applies the same D-then-Z rule.
            /// </summary>
            public override bool AR {
                get {
                    IQR constraint = this.L.F;
                    if (constraint != null) {
                        if (constraint.D) {
                            return true;
                        }
                        if (constraint.Z) {
                            return false;
                        }
                    }
                    return this.LR;
                }
            }

            internal QJR(OXR R, YTR L) : base(R, L) {
            }
        }

        /// <summary>
        /// Fixed descriptor with two object payloads (Z and H), an OXR and a ZIR. J and V throw, RR
        /// is false, and LR is always false and ignores writes, so AR is always false.
        /// </summary>
        internal class YJR : DTR.EVR {
            private object R;
            private object L;
            private OXR S;
            private ZIR U;
            public virtual ZIR T {
                get {
                    return this.U;
                }
            }
            public virtual OXR O {
                get {
                    return this.S;
                }
            }
            public virtual VAR K {
                get {
                    return null;
                }
            }
            public virtual object G {
                get {
                    return null;
                }
            }
            public virtual IQR F {
                get {
                    return null;
                }
            }
            public virtual DRA D {
                get {
                    return null;
                }
            }
            public virtual object Z {
                get {
                    return this.R;
                }
            }
            public virtual IQR Q {
                get {
                    return null;
                }
            }
            public virtual DRA P {
                get {
                    return null;
                }
            }
            public virtual object H {
                get {
                    return this.L;
                }
            }
            public virtual YIR XR {
                get {
                    return YIR.U;
                }
            }
            public virtual bool RR {
                get {
                    return false;
                }
            }
            public virtual void V(bool R) {
                throw new NotSupportedException();
            }
            public virtual bool AR {
                get {
                    return LR;
                }
            }
            public virtual YTR J(bool R, IQR L) {
                throw new NotSupportedException("group node connector may not have portconstraints");
            }

            public virtual bool LR {
                get {
                    return false;
                }

                set {
                }
            }

            /// <summary>
            /// Parameter mapping: R becomes Z, L becomes H, S becomes O and U becomes T.
            /// </summary>
            internal YJR(object R, object L, OXR S, ZIR U) {
                this.U = U;
                this.R = R;
                this.L = L;
                this.S = S;
            }
        }

        /// <summary>
        /// AJR built with sbyte 11, no item and the default mode. It carries the edges that HVR.YA
        /// moves and the two reference coordinates that YA subtracts.
        /// </summary>
        internal class PJR : DTR.AJR {
            internal readonly OXR[] R;
            internal readonly double L;
            internal readonly double S;
            /// <summary>
            /// The first double goes into S and the second into L. YA subtracts S from location.W
            /// and L from location.M, so callers must pass them in that order.
            /// </summary>
            internal PJR(double R, double L, OXR[] S, VKR U) : base(11, null, U, null) {
                this.R = S;
                this.L = L;
                this.S = R;
            }
        }

        /// <summary>
        /// YTR that forwards everything to L, including LR writes, except O, which returns its own
        /// R, and XR, which is fixed to YIR.V.
        /// </summary>
        internal class BJR : YTR {
            internal OXR R;
            internal YTR L;
            public virtual YIR XR {
                get {
                    return YIR.V;
                }
            }
            public virtual VAR K {
                get {
                    return this.L.K;
                }
            }
            public virtual OXR O {
                get {
                    return this.R;
                }
            }
            public virtual IQR F {
                get {
                    return this.L.F;
                }
            }
            public virtual DRA D {
                get {
                    return this.L.D;
                }
            }
            public virtual IQR Q {
                get {
                    return this.L.Q;
                }
            }
            public virtual DRA P {
                get {
                    return this.L.P;
                }
            }
            public virtual object Z {
                get {
                    return this.L.Z;
                }
            }
            public virtual object H {
                get {
                    return this.L.H;
                }
            }
            public virtual object G {
                get {
                    return this.L.G;
                }
            }
            public virtual bool RR {
                get {
                    return this.L.RR;
                }
            }
            public virtual bool AR {
                get {
                    return this.L.AR;
                }
            }
            public virtual ZIR T {
                get {
                    return this.L.T;
                }
            }

            public virtual bool LR {
                get {
                    return this.L.LR;
                }

                set {
                    this.L.LR = value;
                }
            }

            internal BJR(OXR R, YTR L) {
                this.R = R;
                this.L = L;
            }
        }

        /// <summary>
        /// Base for descriptors with their own reversed flag. R stores LR, L stores the flag
        /// returned by RR, and S is the fixed ZIR returned by T. All data getters return null here;
        /// HJR, NJR and XTR add the storage.
        /// </summary>
        internal class EJR : DTR.EVR {
            internal bool R;
            internal bool L;
            internal readonly ZIR S;

            public virtual bool LR {
                get {
                    return this.R;
                }

                set {
                    this.R = value;
                }
            }

            public virtual ZIR T {
                get {
                    return this.S;
                }
            }

            public virtual OXR O {
                get {
                    return null;
                }
            }

            public virtual VAR K {
                get {
                    return null;
                }
            }

            public virtual object G {
                get {
                    return null;
                }
            }

            public virtual object Z {
                get {
                    return null;
                }
            }

            public virtual object H {
                get {
                    return null;
                }
            }

            public virtual YIR XR {
                get {
                    return YIR.R;
                }
            }

            /// <summary>
            /// This is the same flag that HJR, NJR and XTR read as base.L to choose which stored
            /// field each getter returns.
            /// </summary>
            public virtual bool RR {
                get {
                    return this.L;
                }
            }

            /// <summary>
            /// Only sets the flag. NJR and XTR override this to rearrange their objects first, then
            /// call it.
            /// </summary>
            public virtual void V(bool R) {
                this.L = R;
            }

            public virtual IQR F {
                get {
                    return null;
                }
            }

            public virtual DRA D {
                get {
                    return null;
                }
            }

            public virtual IQR Q {
                get {
                    return null;
                }
            }

            public virtual DRA P {
                get {
                    return null;
                }
            }

            /// <summary>
            /// Equals LR here. HJR adds constraint checks in front of it.
            /// </summary>
            public virtual bool AR {
                get {
                    return this.LR;
                }
            }

            /// <summary>
            /// Same construction as CJR.J, using this descriptor's O, T, D, P and RR, so the
            /// result's F, D, Q and P match whatever RR is. Unlike CJR.J, LR is not copied, so the
            /// new HJR starts with LR false. This instance is not changed, while HJR and XTR
            /// override J to change themselves.
            /// </summary>
            public virtual YTR J(bool source, IQR portConstraint) {
                DTR.HJR result;
                if (this.RR) {
                    result = new DTR.HJR(this.O, this.T, source ? null : portConstraint, this.P, source ? portConstraint : null, this.D);
                    result.V(true);
                } else {
                    result = new DTR.HJR(this.O, this.T, source ? portConstraint : null, this.D, source ? null : portConstraint, this.P);
                }
                return result;
            }

            internal EJR(ZIR R) {
                this.S = R;
            }
        }

        /// <summary>
        /// Stores the two constraints (R and L), the two DRA values (S and U) and the two objects
        /// (W and M) in fixed fields; the reversed flag decides which field each getter reads.
        /// Unreversed, F reads R, D reads S, Q reads L, P reads U, Z reads W and H reads M;
        /// reversed, each pair swaps. Calling V therefore swaps the two sides without moving any
        /// data.
        /// </summary>
        internal class HJR : DTR.EJR {
            internal IQR R;
            internal IQR L;
            internal DRA S;
            internal DRA U;
            internal object W;
            internal object M;
            internal OXR I;

            public override object Z {
                get {
                    if (!base.L) {
                        return this.W;
                    }
                    return this.M;
                }
            }

            public override object H {
                get {
                    if (!base.L) {
                        return this.M;
                    }
                    return this.W;
                }
            }

            public override OXR O {
                get {
                    return this.I;
                }
            }

            public override IQR F {
                get {
                    if (!base.L) {
                        return this.R;
                    }
                    return this.L;
                }
            }

            public override DRA D {
                get {
                    if (!base.L) {
                        return this.S;
                    }
                    return this.U;
                }
            }

            public override IQR Q {
                get {
                    if (!base.L) {
                        return this.L;
                    }
                    return this.R;
                }
            }

            public override DRA P {
                get {
                    if (!base.L) {
                        return this.U;
                    }
                    return this.S;
                }
            }

            /// <summary>
            /// Checks the source constraint first: D set gives true, and Z set gives false. It then
            /// checks the target constraint the same way and otherwise falls back to LR. Example: a
            /// source constraint with neither flag set and a target constraint with Z set give
            /// false.
            /// </summary>
            public override bool AR {
                get {
                    IQR sourceConstraint = this.F;
                    IQR targetConstraint = this.Q;
                    if (sourceConstraint != null) {
                        if (sourceConstraint.D) {
                            return true;
                        }
                        if (sourceConstraint.Z) {
                            return false;
                        }
                    }
                    if (targetConstraint != null) {
                        if (targetConstraint.D) {
                            return true;
                        }
                        if (targetConstraint.Z) {
                            return false;
                        }
                    }
                    return this.LR;
                }
            }

            /// <summary>
            /// Writes into whichever field currently serves the requested side and returns this, so
            /// no new object is made. Example: when reversed, J(true, c) sets L, which F reads when
            /// reversed, so F then returns c.
            /// </summary>
            public override YTR J(bool source, IQR portConstraint) {
                if (source) {
                    if (!base.L) {
                        this.R = portConstraint;
                    } else {
                        this.L = portConstraint;
                    }
                } else {
                    if (!base.L) {
                        this.L = portConstraint;
                    } else {
                        this.R = portConstraint;
                    }
                }
                return this;
            }

            /// <summary>
            /// Chains to the full constructor with both objects null, so Z and H start null.
            /// </summary>
            internal HJR(OXR R, ZIR L, IQR S, DRA U, IQR W, DRA M) : this(R, L, S, U, W, M, null, null) {
            }

            internal HJR(OXR R, ZIR L, IQR S, DRA U, IQR W, DRA M, object I, object V) : base(L) {
                this.I = R;
                this.U = M;
                this.S = U;
                this.R = S;
                this.L = W;
                this.W = I;
                this.M = V;
            }
        }

        /// <summary>
        /// EJR with two object payloads: hu, returned by Z and set through L(object), and hv,
        /// returned by H and set through R(object). V rearranges them whenever the flag changes.
        /// </summary>
        internal class NJR : DTR.EJR {
            internal object hu;
            internal object hv;
            public override object Z {
                get {
                    return this.hu;
                }
            }

            public override object H {
                get {
                    return this.hv;
                }
            }

            public virtual void L(object R) {
                this.hu = R;
            }

            public virtual void R(object R) {
                this.hv = R;
            }

            /// <summary>
            /// Acts only when the flag actually changes. It then swaps hu and hv. When becoming
            /// reversed, each moved value is passed through Tuple.R with DTR.F; when returning,
            /// each is read from the o2 field of the Tuple it holds. Null values stay null. When
            /// returning, each non-null value must be a Tuple or the cast throws
            /// InvalidCastException. A call with the current value only re-sets the flag through
            /// base.V.
            /// </summary>
            public override void V(bool reversed) {
                if (base.L != reversed) {
                    if (base.L) {
                        object previous = this.hu;
                        this.hu = this.hv != null ? ((zaldaNia.jalsaTro.Algorithms.Util.Tuple)this.hv).o2 : null;
                        this.hv = previous != null ? ((zaldaNia.jalsaTro.Algorithms.Util.Tuple)previous).o2 : null;
                    } else {
                        object previous = this.hu;
                        this.hu = this.hv != null ? zaldaNia.jalsaTro.Algorithms.Util.Tuple.R(DTR.F, this.hv) : null;
                        this.hv = previous != null ? zaldaNia.jalsaTro.Algorithms.Util.Tuple.R(DTR.F, previous) : null;
                    }
                }
                base.V(reversed);
            }

            /// <summary>
            /// Builds an XTR that also carries the objects. With RR false, Z becomes the new XTR's
            /// Z and H its H. With RR true, objects and constraints go in swapped and V(true) on
            /// the new XTR swaps the objects again, so its Z is Tuple.R(DTR.F, this.Z) and its H is
            /// Tuple.R(DTR.F, this.H). LR is not copied, and this instance is unchanged.
            /// </summary>
            public override YTR J(bool source, IQR portConstraint) {
                DTR.XTR result;
                if (this.RR) {
                    result = new DTR.XTR(this.O, this.T, this.H, this.Z, source ? null : portConstraint, this.D, source ? portConstraint : null, this.P);
                    result.V(true);
                } else {
                    result = new DTR.XTR(this.O, this.T, this.Z, this.H, source ? portConstraint : null, this.D, source ? null : portConstraint, this.P);
                }
                return result;
            }

            internal NJR(ZIR R, object L, object S) : base(R) {
                this.hu = L;
                this.hv = S;
            }
        }

        /// <summary>
        /// HJR whose own object fields R and L hide HJR's constraint fields of the same names. Z
        /// and H read these fields directly without checking the flag, unlike HJR's W and M. V
        /// moves them the same way NJR moves its objects.
        /// </summary>
        internal class XTR : DTR.HJR {
            internal object R;
            internal object L;
            public override object Z {
                get {
                    return this.R;
                }
            }

            public override object H {
                get {
                    return this.L;
                }
            }

            public override void V(bool reversed) {
                // The cast is needed because L in this class is the object field; the reversed
                // flag lives in EJR.L.
                if (((DTR.EJR)this).L != reversed) {
                    if (((DTR.EJR)this).L) {
                        object previous = this.R;
                        this.R = this.L != null ? ((zaldaNia.jalsaTro.Algorithms.Util.Tuple)this.L).o2 : null;
                        this.L = previous != null ? ((zaldaNia.jalsaTro.Algorithms.Util.Tuple)previous).o2 : null;
                    } else {
                        object previous = this.R;
                        this.R = this.L != null ? zaldaNia.jalsaTro.Algorithms.Util.Tuple.R(DTR.F, this.L) : null;
                        this.L = previous != null ? zaldaNia.jalsaTro.Algorithms.Util.Tuple.R(DTR.F, previous) : null;
                    }
                }
                base.V(reversed);
            }

            /// <summary>
            /// Same logic as HJR.J. base.R and base.L reach HJR's constraint fields past the object
            /// fields that hide them.
            /// </summary>
            public override YTR J(bool source, IQR portConstraint) {
                if (source) {
                    if (!((DTR.EJR)this).L) {
                        base.R = portConstraint;
                    } else {
                        base.L = portConstraint;
                    }
                } else {
                    if (!((DTR.EJR)this).L) {
                        base.L = portConstraint;
                    } else {
                        base.R = portConstraint;
                    }
                }
                return this;
            }

            internal XTR(OXR R, ZIR L, object S, object U, IQR W, DRA M, IQR I, DRA V) : base(R, L, W, M, I, V) {
                this.R = S;
                this.L = U;
            }
        }

        internal sealed partial class RTR : BTR {
            public RTR() {
            }
        }
    }

}
