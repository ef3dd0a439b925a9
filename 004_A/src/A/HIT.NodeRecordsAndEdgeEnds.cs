/*
 * Defines two families of small objects plus two helper methods on BZT. The first family hangs off
 * the abstract MZT (layer, position, data, swimlane, group) and reports a CQT kind through QT;
 * some of its members also own a lazily built UD of cells or a per-side ZB table. The second
 * family implements the CZT/OIT edge-end shape: source and target port (P/L), info (R/J), ids
 * (D/V), a reversed flag (TT) and a flag ZT. W puts a port constraint on one end and returns
 * either the same object or a freshly built BGT/YGT. BZT.RQ moves the bend points of a KGT
 * record's edges by the node's displacement, and BZT.DQ wraps an edge's record in a PZT.
 */
using System;

namespace A {
public partial class HIT:XM {
  internal sealed partial class BZT:KIT {
    /// <summary>
    /// Casts the node's record to KGT, so any other record type throws InvalidCastException. The
    /// layer is found through groupInfo.F, which reads hm.O, so S(layer) must already have been
    /// called on that record. Every point of every stored edge path is shifted by the gap between
    /// the node's current bounds and the x/y stored in the KGT. Only after that is the node passed
    /// to layer.U and hl.MT.
    /// </summary>
    public void RQ(VE node) {
      KGT groupInfo=(KGT)I.K(node);
      MIT layer=G.G(groupInfo.F);
      TNT bounds=hl.FZ(node);
      // KGT keeps x in Q and y in T. For example, stored (10,20) with bounds at (15,26) gives dx=5
      // and dy=6, so a bend at (100,40) is written back as (105,46).
      double dx=bounds.G-groupInfo.Q,dy=bounds.I-groupInfo.T;
      int i=0;
      // The edges array comes straight from the KGT constructor; a null array here would throw
      // when Length is read.
      for(; (i<groupInfo.S.Length); i++) {
        TD edge=groupInfo.S[i];
        EWT path=hl.CZ(edge);
        int j=0;
        for(; (j<path.Z()); j++) {
          AB point=path.G(j);
          // The point is read before the write, and the shifted coordinates go back into the same
          // index j, so the point count stays the same.
          path.I(j,point.S+dx,point.T+dy);
        }
      }
      // The bounds were read before these two calls, so the offset does not depend on what U or MT
      // do to the node.
      layer.U(node);
      hl.MT(node);
    }
    /// <summary>
    /// Replaces the edge's record with a PZT around it. PZT forwards every member except ST, which
    /// it reports as OQT.G. Calling DQ again on the same edge nests one more wrapper. A record that
    /// is not a CZT makes the cast throw.
    /// </summary>
    public void DQ(TD edge) {
      CZT data=(CZT)U.K(edge);
      data=new PZT(data);
      U.R(edge,data);
    }
  }
  /// <summary>
  /// Base for node records. It stores layer (hm), position (hn), readonly data (ho), swimlane (hp)
  /// and group (hq). Members that a subclass does not support either throw NotSupportedException
  /// (O, K, I, G, TT) or return a neutral value: null for M, R, D and J, 0 for V, OZT.S for U.
  /// </summary>
  internal abstract class MZT:FZT {
    internal MIT hm;
    internal int hn;
    internal readonly JIT ho;
    internal SHT hp;
    internal VE hq;
    internal MZT(JIT data,SHT swimlane):base() {
      ho=data;
      hp=swimlane;
    }
    public virtual OZT U {
      get {
        return OZT.S;
      }
    }
    public abstract CQT QT { get; }
    public SHT H {
      get {
        return hp;
      }
    }
    public JIT W {
      get {
        return ho;
      }
    }
    public virtual TD O {
      get {
        throw new System.NotSupportedException();
      }
    }
    public virtual VE K {
      get {
        throw new System.NotSupportedException();
      }
    }
    /// <summary>
    /// Reads the order value from the assigned layer, so it throws NullReferenceException until
    /// S(layer) has been called.
    /// </summary>
    public virtual int F {
      get {
        return hm.O;
      }
    }
    public virtual VE M {
      get {
        return null;
      }
    }
    public virtual int P {
      get {
        return hn;
      }
    }
    /// <summary>
    /// S and T only store their values; F and P read them back.
    /// </summary>
    public virtual void S(MIT layer) {
      hm=layer;
    }
    public virtual void T(int position) {
      hn=position;
    }
    public virtual BIT R {
      get {
        return null;
      }
    }
    public virtual object D {
      get {
        return null;
      }
    }
    public virtual VE L {
      get {
        return hq;
      }
    }
    public virtual void Q(VE group) {
      hq=group;
    }
    public virtual IE J {
      get {
        return null;
      }
    }
    public virtual IE I(TD element) {
      throw new System.NotSupportedException();
    }
    public virtual void G(IE cell) {
      throw new System.NotSupportedException();
    }
    public virtual int V() {
      return 0;
    }
    public virtual ZB ST(int side) {
      return null;
    }
    public virtual ZB TT(int side,TNT box) {
      throw new System.NotSupportedException();
    }
    /// <summary>
    /// Only the swimlane can be swapped later; the data passed to the constructor stays fixed
    /// because ho is readonly.
    /// </summary>
    public virtual void Z(SHT swimlane) {
      hp=swimlane;
    }
  }
  /// <summary>
  /// Record bound to a group and an edge. Its field S hides the inherited method S, which is why
  /// the constructor sets the layer through base.S.
  /// </summary>
  internal class YZT:MZT {
    internal UD S;
    private readonly VE group;
    private readonly TD edge;
    internal YZT(SHT swimlane,VE group,MIT layer,TD edge):base((JIT)null,swimlane) {
      this.group=group;
      this.edge=edge;
      this.Q(group);
      base.S(layer);
    }
    public override IE J {
      get {
        if((this.S==null)) {
          return null;
        }
        return this.S.UT;
      }
    }
    /// <summary>
    /// Creates the cell collection on the first request and adds the element through UD.W,
    /// returning the cell W produces.
    /// </summary>
    public override IE I(TD element) {
      if((this.S==null)) {
        this.S=new UD();
      }
      return this.S.W(element);
    }
    public override void G(IE cell) {
      this.S.YT(cell);
      if(this.S.J) {
        this.S=null;
      }
    }
    public override int V() {
      if((this.S==null)) {
        return 0;
      }
      return this.S.Count;
    }
    public override TD O {
      get {
        return this.edge;
      }
    }
    public override VE K {
      get {
        return this.group;
      }
    }
    public override CQT QT {
      get {
        return CQT.D;
      }
    }
  }
  /// <summary>
  /// Forwarding wrapper around another CZT. Every getter and the ZT setter pass straight through to
  /// inner; only ST answers OQT.G itself.
  /// </summary>
  internal class PZT:CZT {
    private CZT inner;
    internal PZT(CZT inner):base() {
      this.inner=inner;
    }
    public virtual WQT O {
      get {
        return inner.O;
      }
    }
    public virtual TD K {
      get {
        return inner.K;
      }
    }
    public virtual VE F {
      get {
        return inner.F;
      }
    }
    public virtual object M {
      get {
        return inner.M;
      }
    }
    public virtual VFT P {
      get {
        return inner.P;
      }
    }
    public virtual WET R {
      get {
        return inner.R;
      }
    }
    public virtual object D {
      get {
        return inner.D;
      }
    }
    public virtual VFT L {
      get {
        return inner.L;
      }
    }
    public virtual WET J {
      get {
        return inner.J;
      }
    }
    public virtual object V {
      get {
        return inner.V;
      }
    }
    public virtual OQT ST {
      get {
        return OQT.G;
      }
    }
    public virtual bool TT {
      get {
        return inner.TT;
      }
    }
    public virtual bool QT {
      get {
        return inner.QT;
      }
    }
    /// <summary>
    /// Replaces inner with whatever inner.W returns, then returns itself. Callers therefore keep
    /// the same wrapper even when inner builds a new object. A result that is not a CZT fails the
    /// cast.
    /// </summary>
    public virtual OIT W(bool atSource,VFT constraint) {
      this.inner=(CZT)this.inner.W(atSource,constraint);
      return this;
    }
    public virtual void H(bool reversed) {
      this.inner.H(reversed);
    }
    public virtual bool ZT {
      get {
        return inner.ZT;
      }
      set {
        inner.ZT=value;
      }
    }
  }
  /// <summary>
  /// Record whose kind is the raw sbyte passed in, cast to CQT. A null style falls back to OZT.S.
  /// </summary>
  internal class XZT:MZT, FZT {
    internal readonly sbyte S;
    internal readonly OZT T;
    internal XZT(sbyte type,JIT data,SHT swimlane,OZT style):base(data,swimlane) {
      this.S=type;
      OZT resolved;
      if((style!=null)) {
        resolved=style;
      }
      else {
        resolved=OZT.S;
      }
      this.T=resolved;
    }
    public override OZT U {
      get {
        return this.T;
      }
    }
    public override CQT QT {
      get {
        return (CQT)this.S;
      }
    }
  }
  /// <summary>
  /// Record that owns a cell collection and a four-slot ZB table. Unlike YZT and EZT, G never drops
  /// the collection once it is empty.
  /// </summary>
  internal class RZT:MZT, FZT {
    internal UD S;
    internal ZB[] T;
    internal readonly OZT Q;
    internal RZT(JIT data,SHT swimlane,OZT style):base(data,swimlane) {
      OZT resolved;
      if((style!=null)) {
        resolved=style;
      }
      else {
        resolved=OZT.S;
      }
      this.Q=resolved;
    }
    public override OZT U {
      get {
        return this.Q;
      }
    }
    public override CQT QT {
      get {
        return CQT.S;
      }
    }
    public override IE J {
      get {
        if((this.S==null)) {
          return null;
        }
        return this.S.UT;
      }
    }
    public override IE I(TD element) {
      if((this.S==null)) {
        this.S=new UD();
      }
      return this.S.W(element);
    }
    public override void G(IE cell) {
      this.S.YT(cell);
    }
    public override int V() {
      if((this.S==null)) {
        return 0;
      }
      return this.S.Count;
    }
    /// <summary>
    /// Builds the table on first use and creates each side's ZB only once, from the box passed at
    /// that moment. Later calls return the cached ZB even when the box is different. Sides 0 to 3
    /// map to ZB(0,U,0), ZB(0,H,U), ZB(0,U,H) and ZB(0,H,0). Any other side throws
    /// IndexOutOfRangeException.
    /// </summary>
    public override ZB TT(int side,TNT box) {
      if((this.T==null)) {
        this.T=new ZB[4];
      }
      if((this.T[side]==null)) {
        switch (side) {
        case 0:
          this.T[side]=new ZB(0,box.U,0);
          break;
        case 1:
          this.T[side]=new ZB(0,box.H,box.U);
          break;
        case 2:
          this.T[side]=new ZB(0,box.U,box.H);
          break;
        case 3:
          this.T[side]=new ZB(0,box.H,0);
          break;
        }
      }
      return this.T[side];
    }
    /// <summary>
    /// Read-only lookup: returns null before TT has ever run, and null for a side TT has not yet
    /// created.
    /// </summary>
    public override ZB ST(int side) {
      if((this.T==null)) {
        return null;
      }
      return this.T[side];
    }
  }
  /// <summary>
  /// Record holding a group and an edge with kind CQT.Q. It has no layer of its own until S is
  /// called.
  /// </summary>
  internal class DZT:MZT, FZT {
    internal VE S;
    internal TD T;
    internal DZT(VE group,TD edge,SHT swimlane):base((JIT)null,swimlane) {
      this.S=group;
      this.T=edge;
    }
    public override CQT QT {
      get {
        return CQT.Q;
      }
    }
    public override VE K {
      get {
        return this.S;
      }
    }
    public override TD O {
      get {
        return this.T;
      }
    }
  }
  /// <summary>
  /// Record with a caller-given kind whose K returns the group set through Q. Cells follow the same
  /// lazy create-and-drop rule as YZT.
  /// </summary>
  internal class EZT:MZT, FZT {
    internal sbyte S;
    private UD cells;
    internal EZT(SHT swimlane,VE group,MIT layer,sbyte type):base((JIT)null,swimlane) {
      this.S=type;
      this.Q(group);
      base.S(layer);
    }
    public override CQT QT {
      get {
        return (CQT)this.S;
      }
    }
    public override VE K {
      get {
        return L;
      }
    }
    public override IE J {
      get {
        if((this.cells==null)) {
          return null;
        }
        return this.cells.UT;
      }
    }
    public override IE I(TD element) {
      if((this.cells==null)) {
        this.cells=new UD();
      }
      return this.cells.W(element);
    }
    public override void G(IE cell) {
      this.cells.YT(cell);
      if(this.cells.J) {
        this.cells=null;
      }
    }
    public override int V() {
      if((this.cells==null)) {
        return 0;
      }
      return this.cells.Count;
    }
  }
  /// <summary>
  /// Same shape as DZT, reporting CQT.Z instead.
  /// </summary>
  internal class AZT:MZT, FZT {
    internal VE S;
    internal TD T;
    internal AZT(VE group,TD edge,SHT swimlane):base((JIT)null,swimlane) {
      this.S=group;
      this.T=edge;
    }
    public override CQT QT {
      get {
        return CQT.Z;
      }
    }
    public override VE K {
      get {
        return this.S;
      }
    }
    public override TD O {
      get {
        return this.T;
      }
    }
  }
  internal class LZT:MZT, FZT {
    internal IE S;
    private VE group;
    private TD edge;
    internal LZT(TD edge,TD other,VE group,SHT swimlane):base((JIT)null,swimlane) {
      this.edge=edge;
      this.group=group;
    }
    public override CQT QT {
      get {
        return CQT.W;
      }
    }
    public override IE J {
      get {
        return this.S;
      }
    }
    public override IE I(TD element) {
      if((this.S==null)) {
        this.S=new UD().W(element);
        return this.S;
      }
      else {
        throw new System.NotSupportedException();
      }
    }
    public override int V() {
      if((this.S==null)) {
        return 0;
      }
      return 1;
    }
    public override VE K {
      get {
        return this.group;
      }
    }
    public override TD O {
      get {
        return this.edge;
      }
    }
  }
  /// <summary>
  /// Same single-cell behaviour as LZT, reporting CQT.O.
  /// </summary>
  internal class JZT:MZT, FZT {
    internal IE S;
    private VE group;
    private TD edge;
    internal JZT(TD edge,TD other,VE group,SHT swimlane):base((JIT)null,swimlane) {
      this.edge=edge;
      this.group=group;
    }
    public override CQT QT {
      get {
        return CQT.O;
      }
    }
    public override IE J {
      get {
        return this.S;
      }
    }
    public override IE I(TD element) {
      if((this.S==null)) {
        this.S=new UD().W(element);
        return this.S;
      }
      else {
        throw new System.NotSupportedException();
      }
    }
    public override int V() {
      if((this.S==null)) {
        return 0;
      }
      return 1;
    }
    public override VE K {
      get {
        return this.group;
      }
    }
    public override TD O {
      get {
        return this.edge;
      }
    }
  }
  /// <summary>
  /// Unlike the lazy records, the collection is created in the constructor and never dropped. J and
  /// V therefore work without null checks, and V starts at 0.
  /// </summary>
  internal class VZT:MZT, FZT {
    private UD cells;
    private TD edge;
    internal VZT(TD edge,SHT swimlane):base((JIT)null,swimlane) {
      this.cells=new UD();
      this.edge=edge;
    }
    public override CQT QT {
      get {
        return CQT.K;
      }
    }
    public override IE J {
      get {
        return this.cells.UT;
      }
    }
    public override IE I(TD element) {
      return this.cells.W(element);
    }
    public override int V() {
      return this.cells.Count;
    }
    public override TD O {
      get {
        return this.edge;
      }
    }
  }
  /// <summary>
  /// Record of kind CQT.T that keeps only the edge; its S method always returns null.
  /// </summary>
  internal class SGT:MZT {
    private TD edge;
    internal SGT(VE group,TD edge,SHT swimlane):base((JIT)null,swimlane) {
      this.edge=edge;
    }
    public override TD O {
      get {
        return this.edge;
      }
    }
    public override CQT QT {
      get {
        return CQT.T;
      }
    }
    public virtual UD S() {
      return null;
    }
  }
  /// <summary>
  /// Record of kind CQT.U whose D returns the object given at construction.
  /// </summary>
  internal class TGT:MZT {
    private object data;
    internal TGT(VE group,object data,SHT swimlane):base((JIT)null,swimlane) {
      this.data=data;
    }
    public override object D {
      get {
        return this.data;
      }
    }
    public override CQT QT {
      get {
        return CQT.U;
      }
    }
  }
  /// <summary>
  /// Same as TGT, reporting CQT.H.
  /// </summary>
  internal class QGT:MZT {
    private object data;
    internal QGT(VE group,object data,SHT swimlane):base((JIT)null,swimlane) {
      this.data=data;
    }
    public override object D {
      get {
        return this.data;
      }
    }
    public override CQT QT {
      get {
        return CQT.H;
      }
    }
  }
  /// <summary>
  /// Record that passes most members through to a wrapped NIT and reports kind CQT.G. I, G, S and T
  /// go through FZT casts, so hs must implement FZT. It keeps its own ZB side table with the same
  /// rules as RZT.TT/ST. Setting the group or swimlane throws NotSupportedException.
  /// </summary>
  internal sealed class ZGT:FZT {
    internal readonly NIT hs;
    internal ZB[] ht;
    internal ZGT(VE group,NIT node):base() {
      this.hs=node;
    }
    public OZT U {
      get {
        return OZT.S;
      }
    }
    public SHT H {
      get {
        return this.hs.H;
      }
    }
    public JIT W {
      get {
        return null;
      }
    }
    public NIT S() {
      return this.hs;
    }
    public IE I(TD element) {
      return ((FZT)hs).I(element);
    }
    public void G(IE cell) {
      ((FZT)hs).G(cell);
    }
    public ZB TT(int side,TNT box) {
      if((this.ht==null)) {
        this.ht=new ZB[4];
      }
      if((this.ht[side]==null)) {
        switch (side) {
        case 0:
          this.ht[side]=new ZB(0,box.U,0);
          break;
        case 1:
          this.ht[side]=new ZB(0,box.H,box.U);
          break;
        case 2:
          this.ht[side]=new ZB(0,box.U,box.H);
          break;
        case 3:
          this.ht[side]=new ZB(0,box.H,0);
          break;
        }
      }
      return this.ht[side];
    }
    public ZB ST(int side) {
      if((this.ht==null)) {
        return null;
      }
      return this.ht[side];
    }
    public TD O {
      get {
        return this.hs.O;
      }
    }
    public VE K {
      get {
        return this.hs.K;
      }
    }
    public IE J {
      get {
        return this.hs.J;
      }
    }
    public object D {
      get {
        return this.hs.D;
      }
    }
    public VE L {
      get {
        return this.hs.L;
      }
    }
    public void Q(VE group) {
      throw new System.NotSupportedException("group cannot be set");
    }
    public BIT R {
      get {
        return this.hs.R;
      }
    }
    public int F {
      get {
        return this.hs.F;
      }
    }
    public VE M {
      get {
        return this.hs.M;
      }
    }
    public int P {
      get {
        return this.hs.P;
      }
    }
    public CQT QT {
      get {
        return CQT.G;
      }
    }
    public int V() {
      return this.hs.V();
    }
    public void S(MIT layer) {
      ((FZT)this.hs).S(layer);
    }
    public void T(int position) {
      ((FZT)this.hs).T(position);
    }
    public void Z(SHT swimlane) {
      throw new System.NotSupportedException("swimlane cannot be set");
    }
  }
  /// <summary>
  /// Edge-end view built from an edge and an inner OIT. O, TT and ZT come from inner and K is the
  /// given edge. Ports, infos and ids default to null; subclasses expose one side of inner.
  /// </summary>
  internal class GGT:CZT {
    internal readonly TD S;
    internal readonly OIT T;
    internal GGT(TD edge,OIT inner):base() {
      this.S=edge;
      this.T=inner;
    }
    public virtual WQT O {
      get {
        return this.T.O;
      }
    }
    public virtual TD K {
      get {
        return this.S;
      }
    }
    public virtual VE F {
      get {
        return null;
      }
    }
    public virtual object M {
      get {
        return null;
      }
    }
    public virtual VFT P {
      get {
        return null;
      }
    }
    public virtual WET R {
      get {
        return null;
      }
    }
    public virtual object D {
      get {
        return null;
      }
    }
    public virtual VFT L {
      get {
        return null;
      }
    }
    public virtual WET J {
      get {
        return null;
      }
    }
    public virtual object V {
      get {
        return null;
      }
    }
    public virtual OQT ST {
      get {
        return OQT.S;
      }
    }
    public virtual bool TT {
      get {
        return this.T.TT;
      }
    }
    public virtual bool QT {
      get {
        return ZT;
      }
    }
    public virtual void H(bool reversed) {
      throw new System.NotSupportedException();
    }
    /// <summary>
    /// Builds a new BGT that carries the constraint on the requested end and null on the other end.
    /// When reversed, the constraint goes into the opposite constructor slot and H(true) is called.
    /// For example, atSource=true while reversed stores the constraint as targetPort, and the
    /// reversed BGT then returns it from P. The infos are also placed crosswise, so R and J read
    /// the same as before. ZT is copied.
    /// </summary>
    public virtual OIT W(bool atSource,VFT constraint) {
      BGT result;
      if(TT) {
        result=new BGT(this.K,this.O,(atSource)?(null):(constraint),this.J,(atSource)?(constraint):(null),this.R);
        result.H(true);
      }
      else {
        result=new BGT(this.K,this.O,(atSource)?(constraint):(null),this.R,(atSource)?(null):(constraint),this.J);
      }
      result.ZT=this.ZT;
      return result;
    }
    public virtual bool ZT {
      get {
        return this.T.ZT;
      }
      set {
        this.T.ZT=value;
      }
    }
  }
  /// <summary>
  /// Shows inner's source side (P, R, D) as its own source side.
  /// </summary>
  internal class IGT:GGT {
    internal IGT(TD edge,OIT inner):base(edge,inner) {
    }
    public override VFT P {
      get {
        return this.T.P;
      }
    }
    public override WET R {
      get {
        return this.T.R;
      }
    }
    public override object M {
      get {
        return this.T.M;
      }
    }
    public override object D {
      get {
        return this.T.D;
      }
    }
    /// <summary>
    /// A source port with R set forces true; otherwise a port with D set forces false. With no
    /// port, or neither flag set, the ZT value decides.
    /// </summary>
    public override bool QT {
      get {
        VFT port=this.T.P;
        if((port!=null)) {
          if(port.R) {
            return true;
          }
          if(port.D) {
            return false;
          }
        }
        return this.ZT;
      }
    }
  }
  /// <summary>
  /// Shows inner's target side (L, J, V) as its own source side, so TT reports the opposite of
  /// inner.
  /// </summary>
  internal class UGT:GGT {
    internal UGT(TD edge,OIT inner):base(edge,inner) {
    }
    public override VFT P {
      get {
        return this.T.L;
      }
    }
    public override WET R {
      get {
        return this.T.J;
      }
    }
    public override object M {
      get {
        return this.T.M;
      }
    }
    public override object D {
      get {
        return this.T.V;
      }
    }
    public override bool QT {
      get {
        VFT port=this.T.L;
        if((port!=null)) {
          if(port.R) {
            return true;
          }
          if(port.D) {
            return false;
          }
        }
        return this.ZT;
      }
    }
    public override bool TT {
      get {
        return !this.T.TT;
      }
    }
  }
  /// <summary>
  /// Empty edge end: all references are null, both flags are false, the ZT setter and H do nothing,
  /// and W returns the same instance. ST is OQT.U.
  /// </summary>
  internal class HGT:CZT {
    public HGT():base() {
    }
    public virtual OQT ST {
      get {
        return OQT.U;
      }
    }
    public virtual VE F {
      get {
        return null;
      }
    }
    public virtual TD K {
      get {
        return null;
      }
    }
    public virtual VFT P {
      get {
        return null;
      }
    }
    public virtual WET R {
      get {
        return null;
      }
    }
    public virtual VFT L {
      get {
        return null;
      }
    }
    public virtual WET J {
      get {
        return null;
      }
    }
    public virtual object D {
      get {
        return null;
      }
    }
    public virtual object V {
      get {
        return null;
      }
    }
    public virtual object M {
      get {
        return null;
      }
    }
    public virtual bool TT {
      get {
        return false;
      }
    }
    public virtual bool QT {
      get {
        return false;
      }
    }
    public virtual WQT O {
      get {
        return null;
      }
    }
    public virtual bool ZT {
      get {
        return false;
      }
      set {}
    }
    public virtual void H(bool reversed) {}
    public virtual OIT W(bool atSource,VFT constraint) {
      return this;
    }
  }
  /// <summary>
  /// Shows inner's target side as its own target side; QT checks that target port first.
  /// </summary>
  internal class WGT:GGT {
    internal WGT(TD edge,OIT inner):base(edge,inner) {
    }
    public override VFT L {
      get {
        return this.T.L;
      }
    }
    public override WET J {
      get {
        return this.T.J;
      }
    }
    public override object M {
      get {
        return this.T.M;
      }
    }
    public override object V {
      get {
        return this.T.V;
      }
    }
    public override bool QT {
      get {
        VFT port=this.T.L;
        if((port!=null)) {
          if(port.R) {
            return true;
          }
          if(port.D) {
            return false;
          }
        }
        return this.ZT;
      }
    }
  }
  /// <summary>
  /// Shows inner's source side as its own target side, with TT inverted like UGT.
  /// </summary>
  internal class NGT:GGT {
    internal NGT(TD edge,OIT inner):base(edge,inner) {
    }
    public override VFT L {
      get {
        return this.T.P;
      }
    }
    public override WET J {
      get {
        return this.T.R;
      }
    }
    public override object M {
      get {
        return this.T.M;
      }
    }
    public override object V {
      get {
        return this.T.D;
      }
    }
    public override bool TT {
      get {
        return !this.T.TT;
      }
    }
    public override bool QT {
      get {
        VFT port=this.T.P;
        if((port!=null)) {
          if(port.R) {
            return true;
          }
          if(port.D) {
            return false;
          }
        }
        return this.ZT;
      }
    }
  }
  /// <summary>
  /// Edge end that carries only ids, edge and data. ZT is always false and its setter ignores
  /// writes, so QT is always false. H and W both throw NotSupportedException.
  /// </summary>
  internal class OGT:CZT {
    private object sourceId;
    private object targetId;
    private TD edge;
    private WQT data;
    internal OGT(object sourceId,object targetId,TD edge,WQT data):base() {
      this.data=data;
      this.sourceId=sourceId;
      this.targetId=targetId;
      this.edge=edge;
    }
    public virtual WQT O {
      get {
        return this.data;
      }
    }
    public virtual TD K {
      get {
        return this.edge;
      }
    }
    public virtual VE F {
      get {
        return null;
      }
    }
    public virtual object M {
      get {
        return null;
      }
    }
    public virtual VFT P {
      get {
        return null;
      }
    }
    public virtual WET R {
      get {
        return null;
      }
    }
    public virtual object D {
      get {
        return this.sourceId;
      }
    }
    public virtual VFT L {
      get {
        return null;
      }
    }
    public virtual WET J {
      get {
        return null;
      }
    }
    public virtual object V {
      get {
        return this.targetId;
      }
    }
    public virtual OQT ST {
      get {
        return OQT.Z;
      }
    }
    public virtual bool TT {
      get {
        return false;
      }
    }
    public virtual void H(bool reversed) {
      throw new System.NotSupportedException();
    }
    public virtual bool QT {
      get {
        return ZT;
      }
    }
    public virtual OIT W(bool atSource,VFT constraint) {
      throw new System.NotSupportedException("group node connector may not have portconstraints");
    }
    public virtual bool ZT {
      get {
        return false;
      }
      set {}
    }
  }
  /// <summary>
  /// Node record of kind 11 with no data and the default style. It keeps the edges plus the x (Q)
  /// and y (T) that RQ later compares with the node's bounds.
  /// </summary>
  internal class KGT:XZT {
    internal readonly TD[] S;
    internal readonly double T;
    internal readonly double Q;
    internal KGT(double x,double y,TD[] edges,SHT swimlane):base((sbyte)(11),(JIT)null,swimlane,null) {
      this.S=edges;
      this.T=y;
      this.Q=x;
    }
  }
  /// <summary>
  /// Forwards every member to inner except K, which is the given edge, and ST, which is OQT.H.
  /// </summary>
  internal class FGT:OIT {
    internal TD S;
    internal OIT T;
    internal FGT(TD edge,OIT inner):base() {
      this.S=edge;
      this.T=inner;
    }
    public virtual OQT ST {
      get {
        return OQT.H;
      }
    }
    public virtual VE F {
      get {
        return this.T.F;
      }
    }
    public virtual TD K {
      get {
        return this.S;
      }
    }
    public virtual VFT P {
      get {
        return this.T.P;
      }
    }
    public virtual WET R {
      get {
        return this.T.R;
      }
    }
    public virtual VFT L {
      get {
        return this.T.L;
      }
    }
    public virtual WET J {
      get {
        return this.T.J;
      }
    }
    public virtual object D {
      get {
        return this.T.D;
      }
    }
    public virtual object V {
      get {
        return this.T.V;
      }
    }
    public virtual object M {
      get {
        return this.T.M;
      }
    }
    public virtual bool TT {
      get {
        return this.T.TT;
      }
    }
    public virtual bool QT {
      get {
        return this.T.QT;
      }
    }
    public virtual WQT O {
      get {
        return this.T.O;
      }
    }
    public virtual bool ZT {
      get {
        return this.T.ZT;
      }
      set {
        this.T.ZT=value;
      }
    }
  }
  /// <summary>
  /// Base edge end with no ports or ids. S backs ZT, T is the reversed flag written by H and read
  /// by TT, and Q is the data. Subclasses hide S, T and Q with their own fields, so inside them
  /// base.T is still this reversed flag.
  /// </summary>
  internal class CGT:CZT {
    internal bool S;
    internal bool T;
    internal readonly WQT Q;
    internal CGT(WQT data):base() {
      this.Q=data;
    }
    public virtual bool ZT {
      get {
        return this.S;
      }
      set {
        this.S=value;
      }
    }
    public virtual WQT O {
      get {
        return this.Q;
      }
    }
    public virtual TD K {
      get {
        return null;
      }
    }
    public virtual VE F {
      get {
        return null;
      }
    }
    public virtual object M {
      get {
        return null;
      }
    }
    public virtual object D {
      get {
        return null;
      }
    }
    public virtual object V {
      get {
        return null;
      }
    }
    public virtual OQT ST {
      get {
        return OQT.S;
      }
    }
    public virtual bool TT {
      get {
        return this.T;
      }
    }
    public virtual void H(bool reversed) {
      this.T=reversed;
    }
    public virtual VFT P {
      get {
        return null;
      }
    }
    public virtual WET R {
      get {
        return null;
      }
    }
    public virtual VFT L {
      get {
        return null;
      }
    }
    public virtual WET J {
      get {
        return null;
      }
    }
    public virtual bool QT {
      get {
        return ZT;
      }
    }
    /// <summary>
    /// Same construction as GGT.W: the constraint lands on the requested outward end, the other
    /// end's port is null, the infos are carried over, and ZT is copied.
    /// </summary>
    public virtual OIT W(bool atSource,VFT constraint) {
      BGT result;
      if(TT) {
        result=new BGT(this.K,this.O,(atSource)?(null):(constraint),this.J,(atSource)?(constraint):(null),this.R);
        result.H(true);
      }
      else {
        result=new BGT(this.K,this.O,(atSource)?(constraint):(null),this.R,(atSource)?(null):(constraint),this.J);
      }
      result.ZT=this.ZT;
      return result;
    }
  }
  /// <summary>
  /// Stores ports, infos and ids in their original orientation. When the inherited reversed flag is
  /// set, the getters swap source and target. Reversing therefore never moves any data.
  /// </summary>
  internal class BGT:CGT {
    internal new VFT S;
    internal new VFT T;
    internal new WET Q;
    internal WET Z;
    internal object G;
    internal object I;
    internal TD U;
    internal BGT(TD edge,WQT data,VFT sourcePort,WET sourceInfo,VFT targetPort,WET targetInfo):this(edge,data,sourcePort,sourceInfo,targetPort,targetInfo,null,null) {
    }
    internal BGT(TD edge,WQT data,VFT sourcePort,WET sourceInfo,VFT targetPort,WET targetInfo,object sourceId,object targetId):base(data) {
      this.U=edge;
      this.Z=targetInfo;
      this.Q=sourceInfo;
      this.S=sourcePort;
      this.T=targetPort;
      this.G=sourceId;
      this.I=targetId;
    }
    /// <summary>
    /// Ids follow the same swap: with the reversed flag set, D gives the stored target id and V the
    /// stored source id.
    /// </summary>
    public override object D {
      get {
        if(!base.T) {
          return this.G;
        }
        else {
          return this.I;
        }
      }
    }
    public override object V {
      get {
        if(!base.T) {
          return this.I;
        }
        else {
          return this.G;
        }
      }
    }
    public override TD K {
      get {
        return this.U;
      }
    }
    public override VFT P {
      get {
        if(!base.T) {
          return this.S;
        }
        else {
          return this.T;
        }
      }
    }
    public override WET R {
      get {
        if(!base.T) {
          return this.Q;
        }
        else {
          return this.Z;
        }
      }
    }
    public override VFT L {
      get {
        if(!base.T) {
          return this.T;
        }
        else {
          return this.S;
        }
      }
    }
    public override WET J {
      get {
        if(!base.T) {
          return this.Z;
        }
        else {
          return this.Q;
        }
      }
    }
    /// <summary>
    /// Checks the source port first and then the target port; the first one with R set answers true
    /// and the first with D set answers false. For example, a source port with neither flag and a
    /// target port with R set gives true. If no port decides, ZT does.
    /// </summary>
    public override bool QT {
      get {
        VFT sourcePort=this.P;
        VFT targetPort=this.L;
        if((sourcePort!=null)) {
          if(sourcePort.R) {
            return true;
          }
          if(sourcePort.D) {
            return false;
          }
        }
        if((targetPort!=null)) {
          if(targetPort.R) {
            return true;
          }
          if(targetPort.D) {
            return false;
          }
        }
        return this.ZT;
      }
    }
    /// <summary>
    /// Changes this object in place instead of building a new one. It writes the field that the
    /// requested outward end currently reads. For example, when reversed with atSource=true, it
    /// writes field T, which P returns while reversed.
    /// </summary>
    public override OIT W(bool atSource,VFT constraint) {
      if(!atSource) {
        if(!base.T) {
          this.T=constraint;
          return this;
        }
        this.S=constraint;
        return this;
      }
      if(!base.T) {
        this.S=constraint;
        return this;
      }
      this.T=constraint;
      return this;
    }
  }
  /// <summary>
  /// Edge end whose source and target ids (hu, hv) can be replaced through T and S, and which
  /// physically swaps the ids when the reversed flag changes.
  /// </summary>
  internal class MGT:CGT {
    internal object hu;
    internal object hv;
    internal MGT(WQT data,object sourceId,object targetId):base(data) {
      this.hu=sourceId;
      this.hv=targetId;
    }
    public override object D {
      get {
        return this.hu;
      }
    }
    public override object V {
      get {
        return this.hv;
      }
    }
    public virtual void T(object value) {
      this.hu=value;
    }
    public virtual void S(object value) {
      this.hv=value;
    }
    /// <summary>
    /// Acts only when the flag actually changes. When turning reversed on, each id is wrapped as
    /// Tuple.S(HIT.P, id) and the two are crossed; turning it off unwraps o2 and crosses them back.
    /// For example, hu=a and hv=b become hu=(P,b) and hv=(P,a), then return to a and b. Null ids
    /// stay null. The swap runs before base.H because TT must still show the old flag.
    /// </summary>
    public override void H(bool reversed) {
      if(TT!=reversed) {
        if(TT) {
          object previous=this.hu;
          this.hu=((this.hv==null)?(null):(((zaldaNia.jalsaTro.Algorithms.Util.Tuple)this.hv).o2));
          this.hv=((previous==null)?(null):(((zaldaNia.jalsaTro.Algorithms.Util.Tuple)previous).o2));
        }
        else {
          object previous=this.hu;
          this.hu=((this.hv==null)?(null):(zaldaNia.jalsaTro.Algorithms.Util.Tuple.S((object)HIT.P,this.hv)));
          this.hv=((previous==null)?(null):(zaldaNia.jalsaTro.Algorithms.Util.Tuple.S((object)HIT.P,previous)));
        }
      }
      base.H(reversed);
    }
    /// <summary>
    /// Builds a YGT with ids, ports and infos placed the same way as CGT.W, passing the current D
    /// and V in the order that matches the flag.
    /// </summary>
    public override OIT W(bool atSource,VFT constraint) {
      YGT result;
      if(TT) {
        result=new YGT(this.K,this.O,this.V,this.D,(atSource)?(null):(constraint),this.R,(atSource)?(constraint):(null),this.J);
        result.H(true);
      }
      else {
        result=new YGT(this.K,this.O,this.D,this.V,(atSource)?(constraint):(null),this.R,(atSource)?(null):(constraint),this.J);
      }
      return result;
    }
  }
  /// <summary>
  /// BGT with its own id fields, which hide BGT's port fields S and T. So base.S and base.T here
  /// mean the source and target ports.
  /// </summary>
  internal class YGT:BGT {
    internal new object S;
    internal new object T;
    internal YGT(TD edge,WQT data,object sourceId,object targetId,VFT sourcePort,WET sourceInfo,VFT targetPort,WET targetInfo):base(edge,data,sourcePort,sourceInfo,targetPort,targetInfo) {
      this.S=sourceId;
      this.T=targetId;
    }
    /// <summary>
    /// Returns the stored ids without the BGT swap, because H moves the ids itself.
    /// </summary>
    public override object D {
      get {
        return this.S;
      }
    }
    public override object V {
      get {
        return this.T;
      }
    }
    /// <summary>
    /// Uses the same wrap-and-cross and unwrap-and-cross as MGT.H before recording the flag.
    /// </summary>
    public override void H(bool reversed) {
      if(TT!=reversed) {
        if(TT) {
          object previous=this.S;
          this.S=((this.T==null)?(null):(((zaldaNia.jalsaTro.Algorithms.Util.Tuple)this.T).o2));
          this.T=((previous==null)?(null):(((zaldaNia.jalsaTro.Algorithms.Util.Tuple)previous).o2));
        }
        else {
          object previous=this.S;
          this.S=((this.T==null)?(null):(zaldaNia.jalsaTro.Algorithms.Util.Tuple.S((object)HIT.P,this.T)));
          this.T=((previous==null)?(null):(zaldaNia.jalsaTro.Algorithms.Util.Tuple.S((object)HIT.P,previous)));
        }
      }
      base.H(reversed);
    }
    /// <summary>
    /// Same in-place choice as BGT.W, but it writes BGT's port fields through base, since this
    /// class's own S and T hold ids.
    /// </summary>
    public override OIT W(bool atSource,VFT constraint) {
      if(!atSource) {
        if(!TT) {
          base.T=constraint;
          return this;
        }
        base.S=constraint;
        return this;
      }
      if(!TT) {
        base.S=constraint;
        return this;
      }
      base.T=constraint;
      return this;
    }
  }
  internal sealed partial class PGT:FIT {
    public PGT():base() {}
  }
}
}
