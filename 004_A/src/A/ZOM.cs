/*
 * Layout data for one graph: a COM record per node and an AOM record per edge, kept in maps taken
 * from the graph. It also keeps running sums of node positions, their squares and heat, which give
 * averages and spreads without rescanning. COM setters update those sums by the difference between
 * old and new values and report each move to registered listeners. Node records must exist before
 * edge records, because an AOM caches its two end nodes' records when it is built. W() refreshes
 * both maps after graph changes, and M hands the maps back to the graph.
 */
namespace A {
  internal class ZOM:KOM{
    public const double aot=0.9;
    protected int aou;
    private int nodeCount;
    private int movableNodeCount;
    private int edgeCount;
    private LBM averagePosition;
    private LBM positionSum;
    private LBM positionSquareSum;
    private double heatSum;
    private double heatSquareSum;
    private double averageHeat;

    private JBG graph;
    private BGG nodeDataMap;
    private SGG edgeDataMap;
    private ASG listeners;
    public ZOM(JBG graph) {
      averagePosition=new KKM();
      positionSum=new KKM();
      positionSquareSum=new KKM();
      listeners=new BGM();
      this.graph=graph;
      nodeDataMap=graph.LM();
      edgeDataMap=graph.ST();
      // Initialize runs last because each new COM updates the position sums and fires a move
      // event, which needs the sums and the listener list in place.
      Initialize();
    }
    public virtual void G(GPM listener) {
      // There is no duplicate check, so a listener added twice is notified twice per move.
      listeners.Q(listener);
    }
    public virtual void S(GPM listener) {
      int index = listeners.IndexOf(listener);
      if (index < 0) {
        return;
      }
      // Only the first matching entry is removed, and an unknown listener is ignored.
      listeners.TM(index);
    }
    internal virtual void S(NOM nodeData, double oldX, double oldY, double oldZ, 
    double newX, double newY, double newZ) {
      if (listeners.R) {
        return;
      }
      TPM.MPM movedEvent = new TPM.MPM(this,nodeData,oldX,oldY,oldZ,newX,newY,newZ);
      // Listeners are copied to an array first, so a listener that adds or removes listeners while
      // handling the event doesn't disturb this loop.
      GPM[] snapshot = new GPM[listeners.Count];
      ((AGM)listeners).YG(snapshot);
      for (int i=0;i<snapshot.Length;++i) {
        GPM listener=snapshot[i];
        listener.G(movedEvent);
      }
    }
    private void CreateNodeData(JBG graph) {
      FGG cursor = graph.OM();
      while (cursor.Z) {
        VMG node = cursor.HG;
        nodeDataMap.D(node,S(node));
        cursor.R();
      }
      // Every new COM starts with heat 0.9, so the sums are nodeCount×0.9 and nodeCount×0.81 (0.9
      // squared). Positions were already summed by each COM constructor.
      heatSum = nodeCount*0.9;
      heatSquareSum = 0.81*nodeCount;
      F();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual int U() {
      return movableNodeCount;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void S(int count) {
      movableNodeCount = count;
      // The average heat divides by this count, so it is recomputed whenever the count is set.
      F();
    }
    private void CreateEdgeData(JBG graph) {
      NSG cursor = graph.BM();
      while (cursor.Z) {
        OSG edge = cursor.WG;
        edgeDataMap.D(edge,CreateEdgeInfo(edge));
        cursor.R();
      }
    }
    protected internal virtual void W() {
      // Nodes are refreshed before edges because a new AOM reads its end nodes' records from the
      // node map.
      aou++;
      UpdateNodeData();
      UpdateEdgeData();
    }
    private void UpdateEdgeData() {
      edgeCount = graph.MM;
      NSG cursor = graph.BM();
      while (cursor.Z) {
        OSG edge = cursor.WG;
        XOM info = (XOM) edgeDataMap.J(edge);
        if (info == null) {
          info = CreateEdgeInfo(edge);
          edgeDataMap.D(edge,info);
        }
        cursor.R();
      }
    }
    private ZOM.AOM CreateEdgeInfo(OSG edge) {
      return new ZOM.AOM(this,edge);
    }
    private void UpdateNodeData() {
      nodeCount = graph.SM;
      // Counts and heat sums are rebuilt on each pass. P() is applied to both position sums before
      // every existing node's position is added back.
      movableNodeCount = 0;
      heatSum = heatSquareSum = 0;
      positionSum.P();
      positionSquareSum.P();
      FGG cursor = graph.OM();
      while (cursor.Z) {
        VMG node = cursor.HG;
        ZOM.COM info = (ZOM.COM) nodeDataMap.J(node);
        bool created = info == null;
        if (info == null) {
          info = S(node);
          nodeDataMap.D(node,info);
        }
        // A node counts as movable when its BG() value is below 1.
        if (info.BG() < 1) {
          movableNodeCount++;
        }
        double heat = info.JG();
        heatSum += heat;
        heatSquareSum += heat*heat;
        RBM position = info.WG();
        // A node created just above has already added its position through its constructor.
        if (!created) {
          positionSum.D(position);
          double x = position.V();
          positionSquareSum.SG(positionSquareSum.V()+x*x);
          double y = position.J();
          positionSquareSum.GG(positionSquareSum.J()+y*y);
          double z = position.Q();
          positionSquareSum.MG(positionSquareSum.Q()+z*z);
        }
        cursor.R();
      }
      F();
    }
    protected virtual ZOM.COM S(VMG node) {
      return new ZOM.COM(this,node);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual int HG() {
      return aou;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double EG() {
      return ZAM.S(graph.LG,heatSum,heatSquareSum);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double MG() {
      return ZAM.S(graph.LG,positionSum.V(),positionSquareSum.V());
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double TG() {
      return ZAM.S(graph.LG,positionSum.J(),positionSquareSum.J());
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double IG() {
      return ZAM.S(graph.LG,positionSum.Q(),positionSquareSum.Q());
    }
    internal void F() {
      // The heat sums cover all nodes, but the divisor is the movable count: 10 nodes at 0.9 with
      // 5 movable give 9/5 = 1.8. With no movable nodes the average is 0.
      averageHeat = movableNodeCount <= 0 ? 0 : heatSum/movableNodeCount;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual RBM UG() {
      // The same averagePosition object is refilled and returned on each call, so a caller holding
      // it sees its values change on the next call.
      averagePosition.SG(L());
      averagePosition.GG(SG());
      averagePosition.MG(GG());
      return averagePosition;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double L() {
      return nodeCount <= 0 ? 0 : positionSum.V()/nodeCount;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double SG() {
      return nodeCount <= 0 ? 0 : positionSum.J()/nodeCount;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double GG() {
      return nodeCount <= 0 ? 0 : positionSum.Q()/nodeCount;
    }
    public virtual NOM K(VMG node) {
      return(NOM) nodeDataMap.J(node);
    }
    public virtual ZOM.COM G(VMG node) {
      return(ZOM.COM) nodeDataMap.J(node);
    }
    private void Initialize() {
      edgeCount = graph.MM;
      // Every node starts counted as movable until the first W() recounts them by inertia.
      nodeCount = movableNodeCount = graph.SM;
      CreateNodeData(graph);
      CreateEdgeData(graph);
    }
    public virtual void I() {
      FGG cursor = graph.OM();
      while (cursor.Z) {
        VMG node = cursor.HG;
        ZOM.COM info = G(node);
        JPG layout = graph.KT(node);
        // Converts the stored centre back to the layout's corner: centre x 50 with width 20 gives
        // x 40.
        layout.F(info.EG()-layout.U/2,info.UG()-layout.H/2);
        cursor.R();
      }
    }
    internal virtual int T() {
      return edgeCount;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual JBG FG() {
      return graph;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double WG() {
      return averageHeat;
    }
    public virtual int R() {
      return nodeCount;
    }
    public virtual double H() {
      // The factor 2 cancels, so this is TG()/MG(); when MG() is 0, double division gives infinity
      // or NaN rather than throwing.
      double a=TG()*2;
      double b=MG()*2;
      return a/b;
    }
    public virtual XOM Z(OSG edge) {
      return(XOM) edgeDataMap.J(edge);
    }
    public virtual ZOM.AOM G(OSG edge) {
      return(ZOM.AOM) edgeDataMap.J(edge);
    }
    public virtual void M(JBG graph) {
      // Only the graph this instance was built for is accepted; any other graph throws.
      if (!ReferenceEquals(graph,this.graph)) {
        throw new System.InvalidOperationException();
      }
      graph.GT(nodeDataMap);
      nodeDataMap = null;
      graph.MT(edgeDataMap);
      edgeDataMap = null;
      // With the maps and graph set to null, later lookups through this instance throw a null
      // reference error.
      this.graph = null;
    }
    /// <summary>
    /// Per-edge record. The end nodes' records are looked up once at construction and kept, so they
    /// must already be in the node map.
    /// </summary>
    public class AOM:XOM {
      private OSG edge;
      /// <summary>
      /// The default edge length is 50, changed through S(double).
      /// </summary>
      private double length=50;
      private ZOM.COM sourceInfo;
      private ZOM.COM targetInfo;
      private LBM distance;
      private readonly ZOM owner;
      internal AOM(ZOM owner,OSG edge) {
        this.owner=owner;
        distance=new KKM();
        this.edge=edge;
        sourceInfo=owner.G(edge.Z);
        targetInfo=owner.G(edge.R);
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double U() {
        return length;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void S(double value) {
        length=value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double H() {
        // Target distance between the two centres: radii 10 and 15 with length 50 give 75.
        return sourceInfo.PG()+targetInfo.PG()+length;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual OSG S() {
        return edge;
      }
      public virtual VMG M() {
        return edge.Z;
      }
      public virtual VMG W() {
        return edge.R;
      }
      internal virtual COM G() {
        return sourceInfo;
      }
      internal virtual COM T() {
        return targetInfo;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual NOM F() {
        return sourceInfo;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual NOM V() {
        return targetInfo;
      }
      public virtual double I() {
        RBM sourcePosition=sourceInfo.WG();
        // The distance vector is reused across calls and overwritten here; the result is the
        // absolute value of its W().
        sourcePosition.U(targetInfo.WG(),distance);
        return System.Math.Abs(distance.W());
      }
    }
    /// <summary>
    /// Per-node record holding position, force, size, radius, heat, inertia, parent and a state
    /// code. Position and heat changes are mirrored into the owner's running sums.
    /// </summary>
    public class COM:NOM {
      /// <summary>
      /// Excluded and Marked act as bits that the setters below combine, while Active and Frozen
      /// are whole codes. Frozen (5) shares the Excluded bit, yet MG() does not report it as
      /// excluded.
      /// </summary>
      private const short StateNone=0,StateExcluded=1,StateMarked=2,StateExcludedMarked=3,StateActive=4,StateFrozen=5;
      private readonly ZOM owner;
      private LBM position;
      private LBM force;
      private double width;
      private double height;
      private double radius;
      private double customValue;
      private NOM parent;
      private VMG node;
      private double inertia;
      private double heat=0.9;
      private short state;
      internal COM(ZOM owner,VMG node) {
        this.owner=owner;
        position=new KKM();
        force=new KKM();
        this.node=node;
        G();
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual bool L() {
        return parent!=null;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual bool SG() {
        return state==StateExcludedMarked;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void G(bool value) {
        if (value) {
          // Marking an active node gives 4|2 = 6, which matches no named code, so TG() then
          // returns false.
          state|=StateMarked;
        } else {
          state&=~StateMarked;
        }
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual NOM GG() {
        return parent;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void S(NOM value) {
        parent=value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual bool MG() {
        return state==StateExcluded||state==StateExcludedMarked;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void S(bool value) {
        if (value) {
          state|=StateExcluded;
        } else {
          // Clearing Excluded on a frozen node gives 5 & ~1 = 4, the active code.
          state&=~StateExcluded;
        }
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual bool TG() {
        return state==StateActive;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual bool IG() {
        return state==StateFrozen;
      }
      /// <summary>
      /// W and U overwrite the whole code, dropping any Marked or Excluded bits.
      /// </summary>
      public virtual void W() {
        state=StateFrozen;
      }
      public virtual void U() {
        state=StateActive;
      }
      public virtual void G() {
        // Reads the node's layout box from the graph and stores its size, and its centre as the
        // position with z 0; this runs from the constructor.
        JPG layout=owner.graph.KT(node);
        I(layout.U,layout.H);
        S(layout.I+layout.U/2,layout.W+layout.H/2,0);
      }
      public virtual void I(double width,double height) {
        this.width=width;
        this.height=height;
        UpdateRadius();
      }
      private void UpdateRadius() {
        // The radius is the mean of half-width and half-height: 40 by 20 gives 15.
        radius=(width+height)/4;
      }
      public virtual void I() {
        UpdateRadius();
      }
      private void UpdateX(double oldValue,double newValue) {
        // Adjusts the owner's sums by the change, so they stay equal to the totals over all nodes
        // without a rescan. It must run before the position itself is overwritten.
        owner.positionSum.SG(owner.positionSum.V()-oldValue+newValue);
        owner.positionSquareSum.SG(owner.positionSquareSum.V()+(newValue*newValue-oldValue*oldValue));
      }
      private void UpdateY(double oldValue,double newValue) {
        owner.positionSum.GG(owner.positionSum.J()-oldValue+newValue);
        owner.positionSquareSum.GG(owner.positionSquareSum.J()+(newValue*newValue-oldValue*oldValue));
      }
      private void UpdateZ(double oldValue,double newValue) {
        owner.positionSum.MG(owner.positionSum.Q()-oldValue+newValue);
        owner.positionSquareSum.MG(owner.positionSquareSum.Q()+(newValue*newValue-oldValue*oldValue));
      }
      public virtual void S(double x,double y,double z) {
        double oldX=position.V(),oldY=position.J(),oldZ=position.Q();
        UpdateX(position.V(),x);position.SG(x);
        UpdateY(position.J(),y);position.GG(y);
        UpdateZ(position.Q(),z);position.MG(z);
        // One event carries all three old and new coordinates, rather than one event per axis.
        owner.S(this,oldX,oldY,oldZ,x,y,z);
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual RBM WG() {
        return position;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void M(RBM value) {
        S(value.V(),value.J(),value.Q());
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void U(double x) {
        double oldX=position.V();UpdateX(position.V(),x);position.SG(x);
        owner.S(this,oldX,position.J(),position.Q(),x,position.J(),position.Q());
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void W(double y) {
        double oldY=position.J();UpdateY(position.J(),y);position.GG(y);
        owner.S(this,position.V(),oldY,position.Q(),position.V(),y,position.Q());
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void G(double z) {
        double oldZ=position.Q();UpdateZ(position.Q(),z);position.MG(z);
        owner.S(this,position.V(),position.J(),oldZ,position.V(),position.J(),z);
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double EG() {
        return position.V();
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double UG() {
        return position.J();
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double HG() {
        return position.Q();
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double FG() {
        return height;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double VG() {
        return width;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double JG() {
        return heat;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void I(double value) {
        // The heat sums and the average heat are updated from the old value before it is replaced.
        UpdateHeat(heat,value);
        heat=value;
      }
      private void UpdateHeat(double oldValue,double newValue) {
        owner.heatSum+=newValue-oldValue;
        owner.heatSquareSum+=newValue*newValue-oldValue*oldValue;
        owner.F();
      }
      /// <summary>
      /// Resets the force that T(RBM) adds into.
      /// </summary>
      public virtual void M() {
        force.P();
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual RBM QG() {
        return force;
      }
      public virtual void T(RBM value) {
        force.D(value);
      }
      public virtual void G(RBM offset) {
        // Moves by an offset from the current position, through the same path that updates the
        // sums and fires the event.
        S(offset.V()+position.V(),offset.J()+position.J(),offset.Q()+position.Q());
      }
      public virtual void S(RBM value) {
        S(value.V(),value.J(),value.Q());
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual VMG OG() {
        return node;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double BG() {
        return inertia;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void T(double value) {
        inertia=value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double PG() {
        return radius;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void S(double value) {
        // Sets the radius directly; the next I(width, height) or I() recomputes it from the size.
        radius=value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double DG() {
        return customValue;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void M(double value) {
        customValue=value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double KG() {
        // Left edge, as centre x minus half the width; AG, CG and ZG give the other edges the same
        // way.
        return EG()-width/2;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double AG() {
        return EG()+width/2;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double CG() {
        return UG()-height/2;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double ZG() {
        return UG()+height/2;
      }
      internal virtual LBM T() {
        return force;
      }
    }
  }
}
