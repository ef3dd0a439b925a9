/*
 * Keeps a simulation model over a graph and runs a step-driven simulation on it. DDK fills
 * nodeData with one NXz particle per node, seeded from the node's rectangle, and edgeData with one
 * NdL record per edge. Each particle reports position and weight changes back to its owner, which
 * keeps running totals so that averages and the center stay current without a rescan. DDX builds
 * the model in c, loops stepper and handlers in a until the stop criterion holds, and in hw runs
 * finish handlers, writes centers back into the graph's rectangles and releases the maps. Nodes
 * must exist before edges, because each NdL looks up its end particles when it is built.
 */
using System;
namespace S{
  internal sealed class DDK:Def{
    /// <summary>
    /// Incremented on every L call and returned by de.
    /// </summary>
    protected int updateCount;
    private int nodeCount;
    private int edgeCount;
    private DDn center;
    /// <summary>
    /// Running per-axis totals of particle coordinates. NXz shifts them by the old-to-new delta on
    /// every move, so they stay correct between the full rebuilds in UpdateNodeData.
    /// </summary>
    private DDn coordinateSums;
    /// <summary>
    /// Per-axis totals of squared coordinates, maintained in the same way as coordinateSums.
    /// </summary>
    private DDn squareSums;
    /// <summary>
    /// Sum of particle weights, with the sum of their squares in weightSquareSum. Both change
    /// through NXz.e via UpdateWeightSums and are rebuilt in UpdateNodeData.
    /// </summary>
    private double weightSum;
    private double weightSquareSum;
    /// <summary>
    /// Cached weightSum/nodeCount, refreshed only by n(). Any change to weightSum or nodeCount must
    /// be followed by a call to n().
    /// </summary>
    private double averageWeight;
    private KX graph;
    private eX nodeData;
    private eL edgeData;
    private eI listeners;

    /// <summary>
    /// The three work vectors are created before Initialize because the particles built there write
    /// into coordinateSums and squareSums through H. The node and edge maps taken from the graph
    /// are handed back in n(KX).
    /// </summary>
    public DDK(KX graph){
      center=new DDG();
      coordinateSums=new DDG();
      squareSums=new DDG();
      listeners=new KD();
      this.graph=graph;
      nodeData=graph.pN();
      edgeData=graph.pb();
      Initialize();
    }

    public void Aj(DKC listener)
      {listeners.Add(listener);}

    /// <summary>
    /// Looks up the index and removes by it; a listener that is not registered is ignored.
    /// </summary>
    public void AN(DKC listener){
      int index=listeners.IndexOf(listener);
      if(index<0)return;
      listeners.Remove(index);
    }

    /// <summary>
    /// Called by NXz after each coordinate change with the old and new coordinates. When
    /// listeners.E is set it returns before any event is allocated. Otherwise the listeners are
    /// first written into an array sized by listeners.c, and Q is called on each entry of that
    /// array rather than on the list.
    /// </summary>
    internal void E(DDj particle,double oldX,double oldY,double oldZ,double newX,double newY,double newZ){
      if(listeners.E)return;
      DKa.NFy moveEvent=new DKa.NFy(this,particle,oldX,oldY,oldZ,newX,newY,newZ);
      DKC[] current=new DKC[listeners.c];
      ((KL)listeners).w(current);
      for(int i=0;i<current.Length;i++)
        current[i].Q(moveEvent);
    }

    /// <summary>
    /// Creates one particle per node. No coordinate totals are added here, because each particle's
    /// constructor already adds its center through H.
    /// </summary>
    private void CreateNodeData(KX graph){
      eR nodes=graph.pL();
      while(nodes.L){
        eP node=nodes.A;
        nodeData.h(node,AN(node));
        nodes.h();
      }
      // The weight totals are set directly rather than summed, taking every new particle at the
      // default weight 0.9, whose square is 0.81. With 10 nodes this gives weightSum 9.0,
      // weightSquareSum 8.1 and averageWeight 0.9.
      weightSum=nodeCount*0.9;
      weightSquareSum=0.81*nodeCount;
      n();
    }

    /// <summary>
    /// Must run after CreateNodeData, since each NdL resolves its end particles from nodeData in
    /// its constructor.
    /// </summary>
    private void CreateEdgeData(KX graph){
      eD edges=graph.pj();
      while(edges.L){
        Dz edge=edges.h;
        edgeData.h(edge,CreateEdgeInfo(edge));
        ((Df)edges).h();
      }
    }

    /// <summary>
    /// Resynchronises the model with the graph. Nodes go first because new edge records look up
    /// particles that UpdateNodeData may have just created.
    /// </summary>
    protected internal void L(){
      updateCount++;
      UpdateNodeData();
      UpdateEdgeData();
    }

    /// <summary>
    /// Adds records only for edges that lack one, so existing NdL entries keep their lengths.
    /// </summary>
    private void UpdateEdgeData(){
      edgeCount=((zaldaNia.jalsaTro.Algorithms.Graph)graph).M;
      eD edges=graph.pj();
      while(edges.L){
        Dz edge=edges.h;
        DeC info=(DeC)edgeData.u(edge);
        if(info==null){
          info=CreateEdgeInfo(edge);
          edgeData.h(edge,info);
        }
        ((Df)edges).h();
      }
    }

    private DDK.NdL CreateEdgeInfo(Dz edge)
      {return new DDK.NdL(this,edge);}

    /// <summary>
    /// Recounts nodes and rebuilds the weight and coordinate totals from zero. A particle created
    /// inside the loop has already added its coordinates through the constructor's H call, so only
    /// pre-existing particles are added here; that is what created guards, and it keeps a new
    /// particle from being counted twice. Weights are summed for every particle.
    /// </summary>
    private void UpdateNodeData(){
      nodeCount=((zaldaNia.jalsaTro.Algorithms.Graph)graph).H;
      weightSum=0.0;
      weightSquareSum=0.0;
      coordinateSums.ei();
      squareSums.ei();
      eR nodes=graph.pL();
      while(nodes.L){
        eP node=nodes.A;
        DDK.NXz particle=(DDK.NXz)nodeData.u(node);
        bool created=particle==null;
        if(particle==null){
          particle=AN(node);
          nodeData.h(node,particle);
        }
        double weight=particle.h6();
        weightSum+=weight;
        weightSquareSum+=weight*weight;
        DDu position=particle.h0();
        if(!created){
          // hp accumulates the position into the per-axis totals; the squares are added axis by
          // axis below.
          coordinateSums.hp(position);
          double x=position.ex();
          squareSums.ey(squareSums.ex()+x*x);
          double y=position.ez();
          squareSums.e0(squareSums.ez()+y*y);
          double z=position.e1();
          squareSums.e2(squareSums.e1()+z*z);
        }
        nodes.h();
      }
      // Refreshes averageWeight from the rebuilt weightSum and the new nodeCount.
      n();
    }

    /// <summary>
    /// Particle factory used by both node passes. The new particle reads its rectangle from the
    /// graph immediately.
    /// </summary>
    protected DDK.NXz AN(eP node)
      {return new DDK.NXz(this,node);}

    [System.Runtime.CompilerServices.SpecialName]
    public int de()
      {return updateCount;}

    /// <summary>
    /// Passes graph.A, the weight sum and the sum of squared weights to Dea.Q.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public double df()
      {return Dea.Q(((zaldaNia.jalsaTro.Algorithms.Graph)graph).A,weightSum,weightSquareSum);}

    /// <summary>
    /// Uses the same pattern as df with the x totals; dh and di do the same for y and z.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public double dg()
      {return Dea.Q(((zaldaNia.jalsaTro.Algorithms.Graph)graph).A,coordinateSums.ex(),squareSums.ex());}

    [System.Runtime.CompilerServices.SpecialName]
    public double dh()
      {return Dea.Q(((zaldaNia.jalsaTro.Algorithms.Graph)graph).A,coordinateSums.ez(),squareSums.ez());}

    [System.Runtime.CompilerServices.SpecialName]
    public double di()
      {return Dea.Q(((zaldaNia.jalsaTro.Algorithms.Graph)graph).A,coordinateSums.e1(),squareSums.e1());}

    internal void n(){
      // Yields 0 instead of dividing when there are no nodes.
      averageWeight=nodeCount>0?weightSum/nodeCount:0.0;
    }

    /// <summary>
    /// Overwrites and returns the single center vector, so a caller that keeps the result will see
    /// it change on the next call.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public DDu dj(){
      center.ey(dk());
      center.e0(dl());
      center.e2(dm());
      return center;
    }

    /// <summary>
    /// Mean x of all particles, taken from the running total; 0 for an empty graph. dl and dm do
    /// the same for y and z.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public double dk(){
      if(nodeCount<=0)return 0.0;
      return coordinateSums.ex()/nodeCount;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double dl(){
      if(nodeCount<=0)return 0.0;
      return coordinateSums.ez()/nodeCount;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double dm(){
      if(nodeCount<=0)return 0.0;
      return coordinateSums.e1()/nodeCount;
    }

    public DDj Al(eP node)
      {return (DDj)nodeData.u(node);}

    public DDK.NXz Aj(eP node)
      {return (DDK.NXz)nodeData.u(node);}

    /// <summary>
    /// The counts are read before the node pass because CreateNodeData derives the weight totals
    /// from nodeCount.
    /// </summary>
    private void Initialize(){
      edgeCount=((zaldaNia.jalsaTro.Algorithms.Graph)graph).M;
      nodeCount=((zaldaNia.jalsaTro.Algorithms.Graph)graph).H;
      CreateNodeData(graph);
      CreateEdgeData(graph);
    }

    /// <summary>
    /// Writes each particle's center back as the corner of its node rectangle, dropping z. This
    /// inverts NXz.B: a rectangle at (10,20) sized 30 by 40 gives the center (25,40), and P writes
    /// back (25-15, 40-20) = (10,20). Every node needs a particle, since Aj's result is
    /// dereferenced.
    /// </summary>
    public void P(){
      eR nodes=graph.pL();
      while(nodes.L){
        eP node=nodes.A;
        DDK.NXz particle=Aj(node);
        RR bounds=graph.Oi(node);
        bounds.k(particle.h1()-bounds.h/2.0,particle.h2()-bounds.N/2.0);
        nodes.h();
      }
    }

    internal int s()
      {return edgeCount;}

    [System.Runtime.CompilerServices.SpecialName]
    public KX @do()
      {return graph;}

    [System.Runtime.CompilerServices.SpecialName]
    public double dp()
      {return averageWeight;}

    public int ed()
      {return nodeCount;}

    /// <summary>
    /// Ratio of the y value dh to the x value dg. The two factors of 2 cancel, so the result equals
    /// dh()/dg().
    /// </summary>
    public double M(){
      double heightSpread=dh()*2.0;
      double widthSpread=dg()*2.0;
      return heightSpread/widthSpread;
    }

    public DeC Au(Dz edge)
      {return (DeC)edgeData.u(edge);}

    public DDK.NdL Aj(Dz edge)
      {return (DDK.NdL)edgeData.u(edge);}

    /// <summary>
    /// Hands the node and edge maps back to the graph that supplied them and drops every reference;
    /// only that same graph instance is accepted. The model cannot be used afterwards, because
    /// graph, nodeData and edgeData are null.
    /// </summary>
    public void n(KX graph){
      if((object)graph!=(object)this.graph)
        throw new InvalidOperationException();
      graph.DX(nodeData);
      nodeData=null;
      graph.DQ(edgeData);
      edgeData=null;
      this.graph=null;
    }

    /// <summary>
    /// Particle for one node, holding its center, size, force accumulator and flags. Every
    /// coordinate setter goes through the owner's delta updates and move event.
    /// </summary>
    public sealed class NXz:DDj{
      private DDn position;
      private double width;
      private double height;
      // speichert aktuelle Partikelkraft
      private DDn force;
      private eP node;
      private double extent;
      private double innerRadius;
      private DDj linked;
      /// <summary>
      /// Bit 1 is set by a(bool) and bit 2 by b(bool). hz is true when either bit is set, and hx
      /// only when both are (value 3).
      /// </summary>
      private short flags;
      private double auxiliary;
      private readonly DDK owner;
      /// <summary>
      /// Default weight 0.9, which matches the totals CreateNodeData assumes.
      /// </summary>
      private double weight=0.9;
      ///<summary>Erzeugt einen neuen Mesoknoten.
      ///</summary>
      internal NXz(DDK owner,eP node):base()
      {this.owner=owner;position=new DDG();force=new DDG();this.node=node;B();}

      [System.Runtime.CompilerServices.SpecialName]
      public bool hw()
      {return !(linked==null);}

      [System.Runtime.CompilerServices.SpecialName]
      public bool hx()
      {return flags==3;}

      [System.Runtime.CompilerServices.SpecialName]
      public void b(bool value)
      {if(value)flags|=2;else flags&=~2;}

      [System.Runtime.CompilerServices.SpecialName]
      public DDj hy()
      {return linked;}

      [System.Runtime.CompilerServices.SpecialName]
      public void a(DDj value)
      {linked=value;}

      [System.Runtime.CompilerServices.SpecialName]
      public bool hz()
      {return !(flags==0);}

      [System.Runtime.CompilerServices.SpecialName]
      public void a(bool value)
      {if(value)flags|=1;else flags&=~1;}

      /// <summary>
      /// Seeds size and center from the node's rectangle, with h and N as width and height and A, L
      /// as its corner. z starts at 0.
      /// </summary>
      public void B(){
        RR rect=owner.graph.Oi(node);
        E(rect.h,rect.N);
        H(rect.A+rect.h/2,rect.L+rect.N/2,0.0);
      }

      public void E(double width,double height){this.width=width;this.height=height;UpdateInnerRadius();}

      /// <summary>
      /// Mean of half width and half height: a 30 by 50 node gives (30+50)/4 = 20.
      /// </summary>
      private void UpdateInnerRadius(){innerRadius=(width+height)/4.0;}

      /// <summary>
      /// Discards any radius set through a(double) and restores the value based on size.
      /// </summary>
      public void Q(){
        UpdateInnerRadius();
      }
      /// <summary>
      /// Each Update*Sums method shifts the owner's totals by the change: moving x from 2 to 5 adds
      /// 3 to the x total and 25-4 = 21 to the x square total. They are passed the current
      /// coordinate, so they must run before it is overwritten.
      /// </summary>
      private void UpdateXSums(double oldValue,double newValue){
        owner.coordinateSums.ey(owner.coordinateSums.ex()-oldValue+newValue);
        owner.squareSums.ey(owner.squareSums.ex()+(newValue*newValue-oldValue*oldValue));
      }
      private void UpdateYSums(double oldValue,double newValue){
        owner.coordinateSums.e0(owner.coordinateSums.ez()-oldValue+newValue);
        owner.squareSums.e0(owner.squareSums.ez()+(newValue*newValue-oldValue*oldValue));
      }
      private void UpdateZSums(double oldValue,double newValue){
        owner.coordinateSums.e2(owner.coordinateSums.e1()-oldValue+newValue);
        owner.squareSums.e2(owner.squareSums.e1()+(newValue*newValue-oldValue*oldValue));
      }

      /// <summary>
      /// The old coordinates are kept first so the event can carry both old and new values. Each
      /// axis updates the totals before writing its coordinate, and owner.E fires once, after all
      /// three axes have moved.
      /// </summary>
      public void H(double x,double y,double z)
      {
        double last_x=position.ex();
        double last_y=position.ez();
        double last_z=position.e1();
        UpdateXSums(position.ex(),x);
        position.ey(x);
        UpdateYSums(position.ez(),y);
        position.e0(y);
        UpdateZSums(position.e1(),z);
        position.e2(z);
        owner.E(this,last_x,last_y,last_z,x,y,z);
      }

      [System.Runtime.CompilerServices.SpecialName]
      public DDu h0()
      {return position;}

      [System.Runtime.CompilerServices.SpecialName]
      public void c(DDu vector)
      {H(vector.ex(),vector.ez(),vector.e1());}

      /// <summary>
      /// The single-axis setters g, f and b follow H but raise an event in which the other two axes
      /// are unchanged.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public void g(double x){
        double last_x=position.ex();
        UpdateXSums(position.ex(),x);
        position.ey(x);
        owner.E(this,last_x,position.ez(),position.e1(),x,position.ez(),position.e1());
      }

      [System.Runtime.CompilerServices.SpecialName]
      public void f(double y){
        double last_y=position.ez();
        UpdateYSums(position.ez(),y);
        position.e0(y);
        owner.E(this,position.ex(),last_y,position.e1(),position.ex(),y,position.e1());
      }

      [System.Runtime.CompilerServices.SpecialName]
      public void b(double z){
        double last_z=position.e1();
        UpdateZSums(position.e1(),z);
        position.e2(z);
        owner.E(this,position.ex(),position.ez(),last_z,position.ex(),position.ez(),z);
      }

      [System.Runtime.CompilerServices.SpecialName]
      public double h1(){return position.ex();}

      [System.Runtime.CompilerServices.SpecialName]
      public double h2(){return position.ez();}

      [System.Runtime.CompilerServices.SpecialName]
      public double h3(){return position.e1();}

      [System.Runtime.CompilerServices.SpecialName]
      public double h4(){return height;}

      [System.Runtime.CompilerServices.SpecialName]
      public double h5(){return width;}

      ///<summary>Gibt das Gewicht der Masse.
      ///</summary>
      [System.Runtime.CompilerServices.SpecialName]
      public double h6(){return weight;}

      ///<summary>Setzt das Gewicht der Masse.
      ///</summary>
      [System.Runtime.CompilerServices.SpecialName]
      public void e(double value){UpdateWeightSums(weight,value);weight=value;}

      /// <summary>
      /// Shifts the owner's weight totals by the delta and refreshes averageWeight at once.
      /// </summary>
      private void UpdateWeightSums(double oldValue,double newValue){
        owner.weightSum+=newValue-oldValue;
        owner.weightSquareSum+=newValue*newValue-oldValue*oldValue;
        owner.n();
      }

      /// <summary>
      /// Resets the force accumulator that d adds into.
      /// </summary>
      public void P(){
        force.ei();
      }

      [System.Runtime.CompilerServices.SpecialName]
      public DDu h7(){return force;}

      public void d(DDu vector)
      {force.hp(vector);}

      /// <summary>
      /// Moves by an offset from the current position, going through H so that totals and listeners
      /// follow.
      /// </summary>
      public void b(DDu offset)
      {H(offset.ex()+position.ex(),offset.ez()+position.ez(),offset.e1()+position.e1());}

      public void a(DDu vector){H(vector.ex(),vector.ez(),vector.e1());}

      [System.Runtime.CompilerServices.SpecialName]
      public eP h8(){return node;}

      [System.Runtime.CompilerServices.SpecialName]
      public double h9(){return extent;}

      [System.Runtime.CompilerServices.SpecialName]
      public void d(double value){extent=value;}

      ///<summary>Gibt den Radius, der die 'innere Kugel' des Partikels beschreibt.
      ///</summary>
      [System.Runtime.CompilerServices.SpecialName]
      public double ia(){return innerRadius;}

      ///<summary>Setzt den Radius, der die 'innere Kugel' des Partikels beschreibt.
      ///</summary>
      [System.Runtime.CompilerServices.SpecialName]
      public void a(double value){innerRadius=value;}

      [System.Runtime.CompilerServices.SpecialName]
      public double ib(){return auxiliary;}

      [System.Runtime.CompilerServices.SpecialName]
      public void c(double value){auxiliary=value;}

      /// <summary>
      /// ic, id, ie and if give the lower and upper x and y edges from center and size: center x 25
      /// with width 30 gives 10 and 40.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public double ic(){return h1()-width/2.0;}

      [System.Runtime.CompilerServices.SpecialName]
      public double id(){return h1()+width/2.0;}

      [System.Runtime.CompilerServices.SpecialName]
      public double ie(){return h2()-height/2.0;}

      [System.Runtime.CompilerServices.SpecialName]
      public double @if(){return h2()+height/2.0;}

      /// <summary>
      /// Returns the force vector itself as a DDn, whereas h7 exposes the same object as a DDu.
      /// </summary>
      internal DDn U()
      {return force;}

    }

    ///<summary>Diese Klasse pflegt Infos zu den Kanten.
    ///</summary>
    public sealed class NdL:DeC
    {
      private Dz edge;
      private NXz source;
      private NXz target;
      private DDn difference;
      private readonly DDK owner;
      /// <summary>
      /// Default length 50, added as the gap term in am.
      /// </summary>
      private double length=50.0;

      /// <summary>
      /// The end particles are resolved once here from edge.c and edge.J, so they must already
      /// exist in the owner.
      /// </summary>
      internal NdL(DDK owner,Dz edge):base()
      {
        this.owner=owner;
        difference=new DDG();
        this.edge=edge;
        source=this.owner.Aj(edge.c);
        target=this.owner.Aj(edge.J);
      }
      [System.Runtime.CompilerServices.SpecialName]
      public double al()
      {return length;}
      [System.Runtime.CompilerServices.SpecialName]
      public void a(double value)
      {length=value;}
      /// <summary>
      /// Inner radii of both ends plus the length: radii 20 and 15 with the default length give 85.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public double am()
      {return source.ia()+target.ia()+length;}
      ///<summary>Liefert die Kante, die das Tupel erzeugt hat.
      ///</summary>
      [System.Runtime.CompilerServices.SpecialName]
      public Dz a(){return edge;}
      public eP H(){return edge.c;}
      public eP M(){return edge.J;}
      internal NXz g(){return source;}
      internal NXz E(){return target;}
      [System.Runtime.CompilerServices.SpecialName]
      public DDj an(){return source;}
      [System.Runtime.CompilerServices.SpecialName]
      public DDj ao(){return target;}
      /// <summary>
      /// ee writes the difference of the two positions into this edge's own vector, so no vector is
      /// allocated per call; its ef() is then passed to DLP.NXB.b.
      /// </summary>
      public double W()
      {DDu sourcePosition=source.h0();
        sourcePosition.ee(target.h0(),difference);
        return DLP.NXB.b(difference.ef(),234,229);}
    }//end of nested NdL

  }//end of Nested DDK

  /// <summary>  Standardimplementation fuer eine Simulation.
  /// </summary>
  internal class DDX:Oq{
    private eI setupHandlers;
    private eI forceModels;
    private Des calculator;
    private Deq mover;
    private DDP stopCriterion;
    private DeP stepper;
    private eI initHandlers;
    private eI finishHandlers;
    private eI stepHandlers;
    /// <summary>
    /// Simulation state made by CC, recreated on each run once the model exists.
    /// </summary>
    protected DDe cdm;
    private DDK model;
    public DDX():this(true)
      {
      }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool x()
      {return checkInput;}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void c(bool value)
      {checkInput=value;}

    private bool simulationOption=true;
    private bool running;
    private eI motionModels;

    private double preferredLength=50.0;
    private double preferredDistance=50.0;
    private bool checkInput=true;
    /// <summary>
    /// Defaults are added in this order: the motion from P (only when withDefaultMotion is set),
    /// the DKP setup handler, then the motion from L, so DeH always ends the motion list. P and L
    /// are virtual and run here, before any derived constructor body.
    /// </summary>
    public DDX(bool withDefaultMotion):base()
      {setupHandlers=new KD();
        forceModels=new KD();
        calculator=new  DKX();
        mover=new  DKn();
        stopCriterion=new DDq();
        stepper=new DKf( false);
        initHandlers=new KD();
        finishHandlers=new KD();
        stepHandlers=new KD();
        motionModels=new KD();
        base.y=false;
        base.t=true;
        if(withDefaultMotion)
          {
            P();
          }
        b((DDD)new  DKP(this));
        L();
      }
    ///<summary>Fuegt einen Bewegungsmechanismus hinzu.
    ///</summary>
    protected virtual void P()
      {a((DDM)new DDs());}

    protected virtual void L()
      {a((DDM)new DeH());}

    /// <summary> Fuegt den Bewegungmechanismus am Ende der Liste der Bewegmechanismen an.
    /// </summary>
    public virtual void a(DDM motion)
      {motion.hh(this);
        motionModels.Add(motion);}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual eI ad()
      {return Ky.P(motionModels);}

    public override bool Om(KX graph)
      {return eA(graph);}

    /// <summary>
    /// A graph is accepted when its A count is non-zero; Om gives the same answer.
    /// </summary>
    public override bool eA(KX graph)
      {return ((zaldaNia.jalsaTro.Algorithms.Graph)graph).A!=0;}

    /// <summary>
    /// The finally block ensures that finish handlers, the position write-back and the model
    /// release still happen when the loop throws.
    /// </summary>
    public override void eh(KX graph)
    {
      c(graph);
      try
      {
        a(0);
      }
      finally
      {
        hw(graph);
      }
    }

    /// <summary> Initigert die Algorithmik. Modell anlegen, bestueckten.
    /// 
    /// </summary>
    protected internal virtual void c(KX graph)
    {
      // Order matters here: the input check, then the model, then the DDe built from that model,
      // then setup handlers that receive both, then stepper wiring, and last the init handlers.
      hf(graph);
      model=b(graph);
      cdm=CC();
      Cq();
      I();
      RunInitHandlers();
    }

    /// <summary> Startet die eigentliche Simulation.
    /// </summary>
    protected internal virtual int a(int step)
    {
      // Each pass checks for an abort, records step and progress through hd, lets the stepper act,
      // runs step handlers and the eA hook. The returned value is the next step number, so when
      // started at 0 it equals the number of steps done.
      running=true;
      while(!eh())
      {
        zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.P();
        hd(step);
        stepper.hm(cdm);
        RunStepHandlers();
        eA();
        step++;
      }
      return step;
    }

    /// <summary> Aufraeumen, Partikelverschiebung aufloesen.
    /// </summary>
    protected internal virtual void hw(KX graph)
    {
      // X must come before d, because d nulls the model's graph and maps that the write-back uses.
      RunFinishHandlers();
      X();
      d(graph);
      running=false;
    }

    /// <summary> Schliesst die Algorithmik ab. Modell abbauen.
    /// </summary>
    protected virtual void d(KX graph)
      {model.n(graph);model=null;}

    ///<summary>Fuehrt einen Algorithmusschritt aus.
    ///</summary>
    protected virtual void hd(int step)
      {cdm.Ax(step);
        cdm.Ax(stopCriterion.hA(cdm));}


    protected virtual void eA(){}


    /// <summary>
    /// Handlers run in registration order and receive the state and the model.
    /// </summary>
    private void RunStepHandlers()
      {for(int i=0;i<stepHandlers.c;i++)
        {DDD handler=(DDD)stepHandlers.A(i);
          handler.wR(cdm,model);}
      }

    private void RunFinishHandlers()
      {for(int i=0;i<finishHandlers.c;i++)
        {DDD handler=(DDD)finishHandlers.A(i);
          handler.wR(cdm,model);}}

    private void RunInitHandlers()
      {for(int i=0;i<initHandlers.c;i++)
        {DDD handler=(DDD)initHandlers.A(i);
          handler.wR(cdm,model);}
      }

    /// <summary> Meldet das Ende der Simulation.
    /// </summary>
    protected virtual bool eh()
      {return stopCriterion.hb(cdm);}

    /// <summary>
    /// Hands the force models, calculator and mover to the stepper, then calls ej.
    /// </summary>
    protected virtual void I()
      {stepper.hq(forceModels);
        stepper.hz(calculator);
        stepper.hk(mover);
        stepper.ej();}

    ///<summary>Prueft den Eingabegraph.
    ///</summary>
    protected virtual void hf(KX graph)
      {if(checkInput)RG.Q(graph);}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual DDe t()
    {return cdm;}

    internal virtual DDe D()
      {return cdm;}

    internal virtual void a(DDe simulation)
      {cdm=simulation;}

    /// <summary> Daten an den Graph beim Abschluss zurueckgeben.
    /// </summary>
    protected virtual void X()
      {model.P();}

    ///<summary>Erzeugt eine Instanz der Datenstruktur.
    ///</summary>
    public virtual DDK b(KX graph)
      {return new DDK(graph);}

    /// <summary> Bestuecken der Datenstruktur.
    /// </summary>
    protected virtual void Cq()
    {
      for(int i=0;i<setupHandlers.c;i++)
      {
        DDD handler=(DDD)setupHandlers.A(i);
        handler.wR(cdm,model);
      }
    }

    /// <summary> Liefert die Simulationsdatenstruktur.
    /// </summary>
    protected virtual DDe CC()
      {return new DDe(model,this,simulationOption);}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double q()
      {return preferredLength;}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void c(double value)
      {preferredLength=value;}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double y()
      {return preferredDistance;}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void b(double value)
      {preferredDistance=value;}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool ae()
      {return simulationOption;}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void d(bool value)
      {simulationOption=value;}

    public virtual void a(DDH forceModel)
      {forceModels.Add(forceModel);}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual eI ab()
      {return Ky.P(forceModels);}

    public virtual void b(DDH forceModel)
    {
      // Removal pattern shared by every list here: look up the index and ignore an item that is
      // absent.
      int i=forceModels.IndexOf(forceModel);
      if(i<0)return;
      forceModels.Remove(i);
    }

    public virtual void n(DDD handler)
      {initHandlers.Add(handler);}

    public virtual void a(DDD handler)
    {
      int i=initHandlers.IndexOf(handler);
      if(i<0)return;
      initHandlers.Remove(i);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual eI al()
      {return Ky.P(initHandlers);}

    public virtual void M(DDD handler)
      {finishHandlers.Add(handler);}

    public virtual void hw(DDD handler)
    {
      int i=finishHandlers.IndexOf(handler);
      if(i<0)return;
      finishHandlers.Remove(i);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual eI u()
      {return Ky.P(finishHandlers);}

    public virtual void c(DDD handler)
      {stepHandlers.Add(handler);}

    public virtual void hf(DDD handler)
    {
      int i=stepHandlers.IndexOf(handler);
      if(i<0)return;
      stepHandlers.Remove(i);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual eI ag()
      {return Ky.P(stepHandlers);}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool r()
      {return running;}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual Def ac()
      {return model;}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual DDK ah()
      {return model;}

    internal virtual Deq CP()
      {return mover;}

    internal virtual void a(Deq value){
      mover=value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual DDP aj()
      {return stopCriterion;}

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void a(DDP value){
      stopCriterion=value;
    }

    internal virtual DeP CO()
      {return stepper;}

    internal virtual void a(DeP value){
      stepper=value;
    }

    internal virtual Des CL()
      {return calculator;}

    internal virtual void a(Des value){
      calculator=value;
    }

    public virtual void b(DDD handler)
      {setupHandlers.Add(handler);}

    public virtual void d(DDD handler)
    {
      int i=setupHandlers.IndexOf(handler);
      if(i<0)return;
      setupHandlers.Remove(i);
    }

    public static readonly System.Object cdd=DKH.chp;
  }
}
