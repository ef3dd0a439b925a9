/*
 * Lays out a chosen subset of a graph's nodes while leaving the other nodes where they are. Nodes
 * marked in the node map registered under U count as partial and are collected in bxd, and all
 * other nodes go to a. uF drives a run: uS builds the hierarchy helper bxw and the working sets,
 * the bxf edges are handled with the partial nodes hidden, then ut and C place the component array
 * bxg, and unless Z is set the bxe edges are routed by Q. The helpers read state filled earlier in
 * the same run (bxw, bxv, bxg, bxs, bxh, bxi), so uS has to run first, and bxw is released with
 * d() at the end.
 */
#region Using directives

using System;
using System.Collections;

#endregion

namespace k {
public partial class ccX : Xz{
	/// <summary>
	/// Core layouter from the second constructor, also exposed through t. When it is null, NM
	/// accepts every graph.
	/// </summary>
	private Fd bxc;
  /// <summary>
  /// Key for the node map that uW and ud use to tell partial nodes from the rest.
  /// </summary>
  public static readonly System.Object U = "y.layout.partial.PartialLayouter.PARTIAL_NODES_DPKEY";
  public static readonly System.Object N = "y.layout.partial.PartialLayouter.PARTIAL_EDGES_DPKEY";
  /// <summary>
  /// Key under which Q registers the current edge selection while a router runs. Any map that was
  /// already stored under this key is put back afterwards.
  /// </summary>
  public static readonly string bxb = "y.layout.partial.PartialLayouter.ROUTE_EDGE_DPKEY";
  public static readonly System.Object K = "y.layout.PartialLayouter.COMPONENT_ASSIGNMENT_DPKEY";
  
  /// <summary>
  /// Component name that uV ignores when it raises the priority of neighbouring components.
  /// </summary>
  internal const string G="remain";
  internal const string bxp="component";
  
  /// <summary>
  /// All-zero insets that x returns when a node has no insets entry.
  /// </summary>
  private static readonly HM byj = new HM(0.0,0.0,0.0,0.0);
  
  private He bxh; 
  private He bxi; 
  
  /// <summary>
  /// Backs Y. When set, p adds other groups as obstacles and n adds group-to-ancestor ordering
  /// edges. bxx.i() can turn on the same behaviour.
  /// </summary>
  private bool I = false;
  
  private long bxk = 0; 
  
  /// <summary>
  /// bxl, bxm, bxn and bxo store the enum values of A, D, j and H as sbyte. bxo stays -1 until H is
  /// assigned, and uQ tests for that value.
  /// </summary>
  private sbyte bxl;
  private sbyte bxm;
  private sbyte bxn;
  private sbyte bxo = -1;
  
  private He bxq = null; 
  private He bxv = null; 
  
  private XV bxr = null; 
  private XV T = null; 
  private He bxs = null; 
  private XV b = null; 
  private XV bxt = null; 
  private XV L = null; 
  private XV bxu = null; 
  
  private ya bxw = null; 
  private Hg X = null; 
  
  private cVQ bxx = null; 
  private bool bxy = false; 
  
  /// <summary>
  /// Backs V and is passed to bxx.f in um.
  /// </summary>
  private bool J = false; 
  private double bxz; 
  /// <summary>
  /// Spacing used for obstacle padding and for the gaps between stacked children. bxz always equals
  /// this value plus five.
  /// </summary>
  private int bya;
  
  private Fd byb = null; 
  /// <summary>
  /// True after s is assigned and cleared whenever A is set. Q uses it to choose between the s
  /// layouter and the A dispatch.
  /// </summary>
  private bool M = false; 
  private cF byc = null; 
  private bool byd = false; 
  private bool bye = false; 
  
  /// <summary>
  /// Backs h and is forwarded to bxx.a in um. It defaults to int.MaxValue.
  /// </summary>
  private long byf = 2147483647;
  private bool byg = true;
  private bool byh = false;
  private cdX byi = null;
  
  /// <summary>
  /// Sets the defaults: mode ctg.z, D as ccF.q, H unset (-1) and spacing 15, so bxz starts at 20. A
  /// is assigned last because its setter also clears M and calls uh.
  /// </summary>
  public ccX():base(){
	
    bxv = XO.i();
    bxc = null;
    bxn = (sbyte)ctg.z;
    bxm = (sbyte)ccF.q;
    bxo = -1;
    bya = 15;
    bxz = bya + 5;
    bxx = new cVQ();
    
    bxy = false;
    bye = false;
    byd = false;
    A = cci.u;
}

/// <summary>
/// Chains to the default constructor before storing the core layouter, so every default is already
/// in place.
/// </summary>
public ccX(Fd coreLayouter):this(){
	bxc = coreLayouter;
}

override public Fd t{
	get{return bxc;}
	set{bxc = value;}
}

public virtual long h{
  get { return byf; }
  set { byf = value; }
}
public virtual bool Z{
  get { return byh; }
  set { byh = value; }
}
public virtual bool S{
  get { return byg; }
  set { byg = value; }
}


public virtual bool Y{
  get{ return I; }
  set{ I = value; }
}
public virtual ctg j{
  get { return (ctg) bxn; }
  set { bxn = (sbyte) value; }
}
/// <summary>
/// The setter keeps bxz in step with the spacing: setting 15 gives 20, and setting 0 gives 5.
/// </summary>
public virtual int E{
  get { return bya; }
  set {
    bya = value;
    bxz = value + 5;
  }
}
public virtual bool V{
  get{ return J; }
  set{ J = value; }
}

public override bool NM(Xa graph){
  return bxc == null || bxc.NM(graph);
}

public virtual ccF D{
  get { return (ccF) bxm; }
  set { bxm = (sbyte) value; }
}
public virtual bool e{
  get{ return byd; }
  set{ byd = value; }
}

/// <summary>
/// Assigning a layouter sets M, so Q runs it instead of the strategy chosen through A. This lasts
/// until A is set again.
/// </summary>
public virtual Fd s{
  get{ return byb; }
  set{
    byb = value;
    M = true;
  }
}
  
/// <summary>
/// Setting A clears M, so the next Q dispatches on this value rather than on the s layouter. The
/// raw sbyte is also passed to uh.
/// </summary>
public virtual cci A {
  get { return (cci) bxl; }
  set {
    bxl = (sbyte) value;
    M = false;
    uh(bxl);
  }
}

/// <summary>
/// bxy becomes true for every value except ccl.m. With bxy set, uY only compares the unmirrored
/// state with the horizontal mirror.
/// </summary>
public virtual ccl H{
  get
    {
    return (ccl) bxo;
    }
  set {
	bxo = (sbyte) value;
	bxy = !(value == ccl.m);
  }
}

public virtual bool q{
  get{ return bye; }
  set{ bye = value; }
}

/// <summary>
/// Copies the current settings into bxx before placement. Compact placement passes 200 to bxx.d and
/// the other placement mode passes 500.
/// </summary>
void um(bool compact){
  bxx.a(bya);
  bxx.f(J);
  bxx.c(true);
  bxx.e(byg);
  bxx.b(true);
  bxx.c(int.MaxValue);
  bxx.a(byf);
  if(compact){
    bxx.d(200);
  }
  else{
    bxx.d(500);
  }
}

/// <summary>
/// Takes the first node not marked partial as the anchor X, falls back to the graph's y when every
/// node is partial, and returns the anchor's position or null. bJ later uses X to shift the drawing
/// back to a target point.
/// </summary>
private cF uW(Xa graph){
  X=null;
  HV partialNodes=graph.Nc(U);
  HN nodes=graph.Hg();
  while(nodes.j){ 
    Hg node=nodes.W;
    if(partialNodes==null || !partialNodes.J(node)){
      X=node;
      break;
    }
    nodes.G();
  }
  if(X==null && ((zaldaNia.jalsaTro.Algorithms.Graph)graph).y!=null){
    X=((zaldaNia.jalsaTro.Algorithms.Graph)graph).y;
  }
  if(X!=null){
    return graph.n(X);
  }
  return null;
}

/// <summary>
/// The order matters. uS builds every shared structure, the partial nodes are hidden only while the
/// bxf edges are processed, and only then are components placed and the bxe edges routed.
/// </summary>
public virtual void uF(Xa graph){
  uS(graph);
  
  // The hider hides bxd so that Y treats the bxf edges without the partial nodes present.
  // hider.d() is called right after, before ut runs.
  if(!bxf.H){
    XQ hider = new XQ(graph);
    hider.KN(bxd);
    Y(graph, bxf);
    hider.d();
  }
  ut(graph);
  C(graph, bxg);
  // When Z is true, the bxe edges are left exactly as placement produced them.
  if(!byh){
    s(graph, bxe);
  }
  // Releases the hierarchy helper built in uS. Any helper that reads bxw must run before this
  // line.
  bxw.d();

}

/// <summary>
/// Builds the cdX helper only when H has been assigned and D is ccF.q. After that, p and x use byi
/// only when it is non-null.
/// </summary>
void uQ(Xa graph){
  if(bxo != -1 && bxm == (sbyte) ccF.q){
  	byi = new cdX(bya);
  	byi.d(graph, bxw);
  }
}


/// <summary>
/// ud has to run first, because it resets bxv, bxd and a, which the later steps read.
/// </summary>
private void uS(Xa graph){
  bxw = new ya(graph);
  
  ud(graph);
  uQ(graph);
  
  uX(graph);
  
  uR(graph);
  
  uk(graph);
  
  // Each bxe edge is passed to FS.H with false. Then any source or target port that iV.d or iV.e
  // rejects is set to cF.ba.
  HK edges = bxe.Y();
  while (edges.j){
    Hd edge = edges.Q;
    FS.H(graph, edge, false);
    if (!iV.d(graph, edge)){
      graph.J(edge, cF.ba);
    }
    if (!iV.e(graph, edge)){
      graph.g(edge, cF.ba);
    }
    edges.G();
  }
}

/// <summary>
/// Each node goes either to bxd (marked partial) or to a. A partial node is also recorded in bxv
/// when bxw.k is true for it. byc takes the position of the first non-partial node, but only while
/// byc is still null.
/// </summary>
void ud(Xa graph){
  bxd = new Ht();
  
  a = new Ht();
  bxv = XO.i();
  
  HV partialNodes=graph.Nc(U);
  HN nodes=graph.Hg();
  while(nodes.j){
    Hg node=nodes.W;
    if(partialNodes!=null && partialNodes.J(node)){
      bxd.Add(node);
      if(bxw.k(node)){
        bxv.h(node, true);
      }
    } else {
      a.Add(node);
      if(byc == null){
        byc = graph.m(node);
      }
    }
    nodes.G();
  }
}

/// <summary>
/// Runs the core layouter bxc through a UH wrapper on the whole graph.
/// </summary>
protected virtual void uj(Xa graph){
  new UH(bxc).Nw(graph);
}


/// <summary>
/// Returns the mean of the nodes' d and u values. For example, nodes at x 0 and 10 give x 5. An
/// empty list gives NaN, because a double 0/0 divides by a zero count.
/// </summary>
private cF n(Xa graph, Ht nodes){
  double sumX=0;
  double sumY=0;
  HN cursor=nodes.R();
  while(cursor.j){
    Hg node=cursor.W;
    sumX+=graph.d(node);
    sumY+=graph.u(node);
    cursor.G();
  }
  return new cF(sumX/((cN)nodes).j, sumY/((cN)nodes).j);
}

/// <summary>
/// In mode ctg.z, components are placed, then groups are resized by uI. When q is set, mirroring is
/// tried with uY and both steps run again. Mode ctg.e places components once in compact form and
/// resizes no group. Any other mode only configures bxx.
/// </summary>
protected virtual void C(Xa graph, Ht[] components){
  bxt = new Xj();
  
  um(bxn==(sbyte)ctg.e);
  if(bxn==(sbyte)ctg.z){
    C(graph, components, false);
    uI(graph);
    if(bye){
      uY(graph);
      C(graph, components, false);
      uI(graph);
    }
  } else if(bxn==(sbyte)ctg.e){
    C(graph, components, true);
  }
}

/// <summary>
/// Builds a group size. The content extent is first scaled by 1.5 and then adjusted against
/// contentBounds when present. Insets are added next, and the iH.W minimum size for the group is
/// applied last. Example with no bounds and no minimum: content 100 by 40 with insets of 5 on every
/// side gives 150+10 by 60+10, that is 160 by 70.
/// </summary>
Hi q(Hg group, HH contentBounds, double width, double height, Xa graph){
    double newWidth=width*1.5;
    double newHeight=height*1.5;
    if(contentBounds!=null){
      newWidth=cyH.u(newWidth, ((Hi)contentBounds).h, '§', 193);
      newHeight=cyH.u(newHeight, contentBounds.S, 'ï', 137);
    }
    HM insets=x(group, (zaldaNia.jalsaTro.Algorithms.Graph)graph);
    newWidth+=insets.s+insets.W;
    newHeight+=insets.Q+insets.y;
    HV minimumSizes=graph.Nc(iH.W);
    if(minimumSizes!=null){
      Hi minimumSize=(Hi)minimumSizes.F(group);
      if(minimumSize!=null){
        newWidth=cyH.u(newWidth, minimumSize.h, 'į', 329);
        newHeight=System.Math.Max(newHeight, minimumSize.S);
      }
    }
    
    return new Hi(newWidth, newHeight);
}

/// <summary>
/// Calls V on the group list from bxw.R(bxw.U), then resizes only the groups marked in bxv. The
/// list order decides which nested groups are handled first.
/// </summary>
private void uI(Xa graph){
  Ht groups=bxw.R(bxw.U);
  groups.V();
  HN cursor=groups.R();
  while(cursor.j){
    Hg group=cursor.W;
    if(bxv.J(group)){
      W(group, graph);
    }
    cursor.G();
  }
}

/// <summary>
/// Reads the node's insets from the iH.H map. It falls back to the shared zero insets when the map
/// or the entry is missing.
/// </summary>
HM x(Hg node, zaldaNia.jalsaTro.Algorithms.Graph graph){
  HV insetsMap=graph.Nc(iH.H);
  if(insetsMap != null){
  	HM insets=Hr.Ge(insetsMap.F(node));
    if(insets != null){
      return insets;
    }
  }
  return byj;
}

/// <summary>
/// Builds placement constraints for a component. The allowed region is the parent's box minus its
/// insets, intersected with bounds and then with the grid bounds from m. Obstacles are the other
/// groups padded by bya when h is set, plus siblings that are in movedNodes or not marked in bxv.
/// </summary>
private cVz p(Ht component, Xa graph, He movedNodes, HH bounds){
    cVz constraints=new cVz();
    
    Hg first=component.n();
    Hg parent=bxw.W(first);
    if(parent!=null){
      HH parentBox=graph.Z(parent);
      
      HM insets=x(parent, (zaldaNia.jalsaTro.Algorithms.Graph)graph);
      constraints.r=new HH(parentBox.J+insets.s, parentBox.t+insets.Q, ((Hi)parentBox).h-insets.s-insets.W, parentBox.S-insets.Q-insets.y);
      
      constraints.h=!bxv.J(parent)&&I || bxx.i();
    }
    
    if(bounds!=null){
      constraints.r=H(constraints.r, bounds);
    }
    
    if(constraints.h){
    	HH firstBox=graph.Z(first);
      
      HN groups=bxj.R();
      while(groups.j){
        Hg group=groups.W;
        HH groupBox=graph.Z(group);
        if(((Object)group)!=((Object)parent)&&!groupBox.P(firstBox)&&!firstBox.P(groupBox)){
          // Padding grows the box by bya on every side. For example, left 10, top 20 and size 30
          // by 40 with bya 15 become -5, 5 and 60 by 70.
          HH obstacle=new HH(groupBox.J-bya, groupBox.t-bya, ((Hi)groupBox).N+2*bya, ((Hi)groupBox).u+2*bya);
          constraints.cst.Add(obstacle);
        }
        groups.G();
      }
    }
      
    HN siblings=bxw.Q(parent).R();
    while(siblings.j){
      Hg sibling=siblings.W;
      if(bxw.k(sibling)){
   		  if(movedNodes.J(sibling) || !bxv.J(sibling)){
   		    HH siblingBox=graph.Z(sibling);
   		    HH obstacle=new HH(siblingBox.J-bya, siblingBox.t-bya, ((Hi)siblingBox).N+2*bya, ((Hi)siblingBox).u+2*bya);
   		    constraints.cst.Add(obstacle);
   		  }
      }
      siblings.G();
    }
    
    HH layerBounds=m(graph, first);
    if(layerBounds != null){
      constraints.r=H(constraints.r, layerBounds);
    }

  	// The byi region is tried only when no region has been set yet. It is kept only if the
  	// combined box has positive width and height.
  	if(byi != null && constraints.r == null) {
      HH extraBounds = byi.O(first, graph, movedNodes);
  		if(extraBounds != null) {
  		  HH combined=H(constraints.r, extraBounds);
  		  if(((Hi)combined).h > 0 && combined.S > 0) {
     	    constraints.r = combined;
  		  }
  		}    
  	}

    return constraints;
}

/// <summary>
/// Walks up past the ancestors marked in bxv to the first unmarked one and returns its box. At top
/// level the result is a 0 by 0 size.
/// </summary>
private Hi p(Xa graph, Hg node){
    Hg parent=bxw.W(node);
    while(parent!=null && bxv.J(parent)){
      parent=bxw.W(parent);
    }
    if(parent!=null){
      return graph.Z(parent);
    }
    else{
      return new Hi(0, 0);
    }
}

/// <summary>
/// Returns the row offset that m uses. Its value depends on the orientation stored in bxo.
/// </summary>
private double uG(yB row){
    if(bxo==(sbyte)ccl.v){
      return row.E-row.W;
    } else if(bxo==(sbyte)ccl.y){
      return row.E;
    } else if(bxo==(sbyte)ccl.e){
      return row.E-row.W;     
    }
    return row.E;
}

/// <summary>
/// Returns the column offset that m uses. It subtracts S for ccl.v and ccl.y and uses F alone
/// otherwise.
/// </summary>
private double uE(yQ column){
    if(bxo==(sbyte)ccl.v){
      return column.F-column.S;
    }
    else if(bxo==(sbyte)ccl.y){
      return column.F-column.S;
    }
    return column.F;
}

/// <summary>
/// Folds every cell of the node's grid from the yy.ack map into minimum and maximum row and column
/// coordinates. For ccl.y and ccl.e the column range becomes x and the row range becomes y.
/// Otherwise the two swap. It returns null when the node has no grid.
/// </summary>
private HH m(Xa graph, Hg node){
    HV grids=graph.Nc(yy.ack);
    if(grids!=null){
      if(grids.F(node)!=null){
        double rowMin=double.MaxValue;
    	  double columnMin=double.MaxValue;
    	  double rowMax=double.MinValue;
    	  double columnMax=double.MinValue;
    	  yz grid=(yz) grids.F(node);
    	  Hz cells=grid.h.N();
    
        while(cells.W){
          yz.AP cell=(yz.AP) cells.X();
          yB row=cell.n;
          rowMin=NF.xH.j(rowMin, uG(row)+row.n, 770, '̛');
          rowMax=cyH.u(rowMax, uG(row)+row.W-row.m, 'Ō', 298);
          
          yQ column=cell.W;
          columnMin=NF.xH.j(columnMin, uE(column)+column.R, 970, 'ϓ');
          columnMax=System.Math.Max(columnMax, uE(column)+column.S-column.A);    
        }
        if(bxo==(sbyte)ccl.y || bxo==(sbyte)ccl.e){
          return new HH(columnMin, rowMin, columnMax-columnMin, rowMax-rowMin);
      	} else {
      	  return new HH(rowMin, columnMin, rowMax-rowMin, columnMax-columnMin);
      	}
      }
    }    
  return null;
}

/// <summary>
/// Estimates a group's content size by greedily stacking fixed children, nested groups and
/// components. Content bounds are saved in bxi and sizes in bxh. The method returns true only when
/// the new size differs from the one stored before.
/// </summary>
private bool W(Xa graph, Hg group, bool keepSize, He fixedNodes){
    double spacing=5+bya;
    cN boxes=new cN();
    
    Hi parentSize=this.p(graph, group);
    Hi limit=m(graph, group);
    Hi available;
    
    if(limit!=null){
      available=new Hi(NF.xH.j(parentSize.h, limit.h, 876, '͵'), NF.xH.j(parentSize.S, limit.S, 198, 'ß'));
    }
    else{
      available=parentSize;
    }
    
    double width=0;
    double height=0;
    HN children=bxw.Q(group).R();
    while(children.j){
      Hg child=children.W;
      if(fixedNodes.J(child)){
      	boxes.Add(graph.Z(child));
      	// The choice is greedy. An item stacks vertically when the room left in u after stacking
      	// exceeds the room left in N after widening. For example, with available u 200 and N 100,
      	// a child with e 30 and t 40 gives 170 > 60, so height grows by 30 plus spacing (20 by
      	// default).
      	if(available.u-(height+graph.e(child))>available.N-(width+graph.t(child))){
      	  height+=graph.e(child)+spacing;
          width=cyH.u(width, graph.t(child), '̚', 892);
        } else {
          height=cyH.u(height, graph.e(child), 'ˋ', 685);
          width+=graph.t(child)+spacing;
        }
      }
      children.G();
    }
    
    cN components=(cN)bxs.F(group);
    if(components!=null){
      cQ cursor=components.y();
      while(cursor.j){
        Ht component=(Ht)cursor.g;
        Hg first=component.n();
        if(bxw.k(first)){
          // Nested groups contribute the size already stored in bxh. This requires inner groups to
          // be processed before their parents.
          Hi groupSize=(Hi)bxh.F(first);
          if(available.u-(height+groupSize.u)>available.N-(width+groupSize.N)){
            height+=groupSize.u+spacing;
            width=cyH.u(width, groupSize.N, 'ę', 383);
          } else {
            height=cyH.u(height, groupSize.u, '\u0002', 100);
            width+=groupSize.N+spacing;
          }
          HH groupBounds=(HH)bxi.F(first);
          if(groupBounds!=null){
            HM insets=x(first, (zaldaNia.jalsaTro.Algorithms.Graph)graph);
            boxes.Add(new HH(groupBounds.J-insets.s, groupBounds.t-insets.Q, ((Hi)groupBounds).h+insets.s+insets.W, groupBounds.S+insets.Q+insets.y));
          }
        } else {
          cO componentBounds=bW(graph, component);
          if(available.u-(height+componentBounds.r)>available.N-(width+componentBounds.o)){
            height+=componentBounds.r+spacing;
            width=cyH.u(width, componentBounds.o, '9', 95);
          } else {
            height=cyH.u(height, componentBounds.r, '˓', 693);
            width+=componentBounds.o+spacing;
          }
        }
        cursor.G();
      }
    }
      
    HH contentBounds=ub(boxes);
    bxi.D(group, contentBounds);
    // With keepSize, the current box is recorded and the method reports no change.
    if(keepSize){
	  bxh.D(group, graph.Z(group));
	  return false;
    }
    
    // A group with no children keeps its current box.
    if(((cN)bxw.Q(group)).j <=0)
    {
       bxh.D(group, graph.Z(group));
       return false;
    }
    
    Hi oldSize=(Hi) bxh.F(group);
    Hi newSize=q(group, contentBounds, width, height, graph);
    bxh.D(group, newSize);
    
	if (oldSize == null)
	{
	    return false;
	}

    // A missing earlier size counts as unchanged. Otherwise the result is true when Hi.G reports
    // that the sizes differ.
    return !Hi.G<object, object>(oldSize, newSize, 'â', 137);
}

/// <summary>
/// Starts fresh size and bounds maps, then updates every group marked in bxv in the order V leaves
/// them.
/// </summary>
private void W(Xa graph, bool keepSize, He fixedNodes){
    bxh=XO.i();
    bxi=XO.i();
    Ht groups=bxw.R(bxw.U);
    groups.V();
    HN cursor=groups.R();
    while(cursor.j){
      Hg group=cursor.W;
      if(bxv.J(group)){
	 W(graph, group, keepSize, fixedNodes);
      }
      cursor.G();
    }
}

/// <summary>
/// For each component, the cost O is compared across the unmirrored state, the horizontal mirror,
/// both mirrors and the vertical mirror. The trial sequence h, v, h, v returns the component to its
/// start. The switch then reapplies the winner: case 2 gives h then v, and case 3's h, v, h equals
/// a single v. With bxy set, the second h undoes the first, so only choices 0 and 1 are compared.
/// </summary>
private void uY(Xa graph){
    for(int index=0; index<bxg.Length; index++){
      Ht component=bxg[index];
      double best=O(graph, component);
      sbyte choice=0;
      
      H(graph, component, true);
      double cost=O(graph, component);
      if(cost < best){
        best = cost;
        choice = 1;
      }
      
      if(bxy){
        H(graph, component, true);
      } else {
        H(graph, component, false);
        cost = O(graph, component);
        if(cost < best){
          best = cost;
          choice = 2;
        }
        
        H(graph, component, true);
        cost = O(graph, component);
        if(cost < best){
          best = cost;
          choice = 3;
        }
        
        H(graph, component, false);
      }
      
      switch(choice){
       case 1: H(graph, component, true); break;
       case 2: H(graph, component, true); H(graph, component, false); break;
       case 3: H(graph, component, true); H(graph, component, false); H(graph, component, true); break;
      }
    }
}


/// <summary>
/// Mirrors the component's nodes, bends and ports within its bounding box. The component is moved
/// to the origin, negated, and its mirrored box is moved back onto the old one. Example: nodes
/// spanning x from 100 to 160 still span 100 to 160. Only edges stored for the component in bxu
/// are changed.
/// </summary>
private void H(Xa graph, Ht component, bool horizontal){
    HU edges=(HU)bxu.NA((System.Object)component);
    cO box=FS.H(graph, component.R());
    double dx=0-box.N;
    double dy=0-box.U;
    FS.h(graph, component.R(), dx, dy);
    if(horizontal){
      HN nodes=component.R();
      while(nodes.j){
        Hg node=nodes.W;
        graph.j(node, -graph.d(node), graph.u(node));
        nodes.G();
      }
      HK edgeCursor=edges.Y();
      while(edgeCursor.j){
        Hd edge=edgeCursor.Q;
        HB path=graph.dq(edge);
        Xc points=new Xc();
        Hy pointCursor=path.k();
        while(pointCursor.j){
          cF point=pointCursor.e;
          points.Add(new cF(-point.a_, point.b_));
          pointCursor.G();
        }
        HB mirroredPath=new HB(points);
        graph.y(edge, mirroredPath);
        
        cF sourcePort=graph.dn(edge);
        cF mirroredSource=new cF(-sourcePort.a_, sourcePort.b_);
        graph.J(edge, mirroredSource);
        cF targetPort=graph.@do(edge);
        cF mirroredTarget=new cF(-targetPort.a_, targetPort.b_);
        graph.g(edge, mirroredTarget);
        edgeCursor.G();
      }
    } else {
      HN nodes=component.R();
      while(nodes.j){
        Hg node=nodes.W;
        graph.j(node, graph.d(node), -graph.u(node));
        nodes.G();
      }
      HK edgeCursor=edges.Y();
      while(edgeCursor.j){
        Hd edge=edgeCursor.Q;
        HB path=graph.dq(edge);
        Xc points=new Xc();
        Hy pointCursor=path.k();
        while(pointCursor.j){
          cF point=pointCursor.e;
          points.Add(new cF(point.a_, -point.b_));
          pointCursor.G();
        }
        HB mirroredPath=new HB(points);
        graph.y(edge, mirroredPath);
        
        cF sourcePort=graph.dn(edge);
        cF mirroredSource=new cF(sourcePort.a_, -sourcePort.b_);
        graph.J(edge, mirroredSource);
        cF targetPort=graph.@do(edge);
        cF mirroredTarget=new cF(targetPort.a_, -targetPort.b_);
        graph.g(edge, mirroredTarget);
        edgeCursor.G();
      }
    }
    cO mirroredBox=FS.H(graph, component.R());
    dx=box.N-mirroredBox.N;
    dy=box.U-mirroredBox.U;
    FS.h(graph, component.R(), dx, dy);
}

/// <summary>
/// Marks each group that has a direct child in a or a child that is already marked. The marks
/// spread upward in this single pass only when children come before parents in the order left by V.
/// </summary>
private void ul(He marked){
    He fixedNodes=XO.i();
    
    HN cursor=a.R();
    while(cursor.j){
      fixedNodes.h(cursor.W, true);
      cursor.G();
    }
    
    Ht groups=bxw.R(bxw.U);
    groups.V();
    HN groupCursor=groups.R();
    while(groupCursor.j){
      Hg group=groupCursor.W;
      if(bxw.k(group)){
        HN children=bxw.Q(group).R();
        while(children.j){
          Hg child=children.W;
          if(fixedNodes.J(child) || marked.J(child)){
            marked.h(group, true);
            break;
          }
          children.G();
        }
      }
      groupCursor.G();
    }
}

private zaldaNia.jalsaTro.Algorithms.Graph n(Xa graph, He nodeMap, Ht constraintNodes){
    zaldaNia.jalsaTro.Algorithms.Graph constraints=new zaldaNia.jalsaTro.Algorithms.Graph();
    
    He innerMap=XO.i();
    bxj=new Ht();
    
    HN nodes=graph.Hg();
    while(nodes.j){
      Hg node=nodes.W;
      if(bxw.k(node)){
        // Only the inner node is added to constraintNodes for every group. The outer node is added
        // only for groups not marked in bxv, and those groups also go to bxj.
        Hg outer=constraints.t();
        nodeMap.D(node, outer);
        if(!bxv.J(node)){
          constraintNodes.Add(outer);
          bxj.Add(node);
        }
        Hg inner=constraints.t();
        constraintNodes.Add(inner);
        innerMap.D(node, inner);
      }
      nodes.G();
    }
    
    Hg source=constraints.t();
    constraintNodes.Add(source);
    Hg sink=constraints.t();
    constraintNodes.Add(sink);
    
    for(int index=0; index<bxg.Length; index++){
      Ht component=bxg[index];
      Hg first=component.n();
      Hg parent=bxw.W(first);
      Hg from;
      if(parent!=null){
        from=(Hg)nodeMap.F(parent);
      }else{
        from=source;
      }
      Hg to;
      if(bxw.k(first)){
        to=(Hg)nodeMap.F(first);
      }else{
        to=constraints.t();
        nodeMap.D(first, to);
      }
      constraints.t(from, to);
    }
    
    if(I || bxx.i()){
      HN groups=bxj.R();
      while(groups.j){
        Hg group=groups.W;
        Hg groupNode=(Hg)nodeMap.F(group);
        Hg ancestor=bxw.W(group);
        while(ancestor!=null && bxv.J(ancestor)){
          ancestor=bxw.W(ancestor);
        }
        Hg ancestorNode;
        if(ancestor!=null){
          ancestorNode=(Hg)nodeMap.F(ancestor);
        }else{
          ancestorNode=source;
        }
        constraints.t(groupNode, ancestorNode);
        
        cN queue=(cN)bxs.F(group);
        if(queue!=null){
          // Drains the group's component list and also appends the component lists of marked
          // nested groups. Components of those inner groups therefore get the same ancestor link.
          while(!queue.H){
            Ht component=(Ht)queue.c();
            Hg first=component.n();
            constraints.t((Hg)nodeMap.F(first), ancestorNode);
            if(bxv.J(first) && bxs.F(first)!=null){
              queue.U((XW)bxs.F(first));
            }
          }
        }
        groups.G();
      }
    }
    
    He marked=XO.i();
    ul(marked);
    for(int index=0; index<bxg.Length; index++){
      Ht component=bxg[index];
      Hg first=component.n();
      Hg componentNode=(Hg)nodeMap.F(first);
      Hg parent=bxw.W(first);
      Hg boundary;
      if(parent!=null){
        boundary=(Hg)innerMap.F(parent);
      }else{
        boundary=sink;
      }
      if(marked.J(first)){
        constraints.t(componentNode, boundary);
      }else{
        constraints.t(boundary, componentNode);
      }
    }
    
    if(Ng.n(constraints)){
      throw new System.Exception("constraint graph is cyclic!");
    }
    
    return constraints;
}

/// <summary>
/// Reorders bxg by repeatedly taking the component with the lowest priority from a DOC queue. The
/// queue is ordered by the constraint graph built by n.
/// </summary>
private void uV(Xa graph){
    He nodeMap=XO.i();
    
    Ht constraintNodes=new Ht();
    zaldaNia.jalsaTro.Algorithms.Graph constraints=n(graph, nodeMap, constraintNodes);

    DOC queue=new DOC(graph, constraints, nodeMap, constraintNodes);
    
    int count=bxg.Length;
    for(int index=0; index<count; index++){
      Ht component=bxg[index];
      string name=(string)bxq.F(component.n());
      Ht members=(Ht)bxr.NA(name);
      int priority=x(component.n(), graph, members);
      queue.NG(component.n(), priority);
    }
    
    Ht[] ordered=new Ht[count];
    int position=0;
    
    Xc placed=new Xc();
    while(!queue.Empty){
      Hg next=queue.Kb();
      Ht component=(Ht)b.NA(next);
      ordered[position]=component;
      position++;
      string componentName=(string)bxq.F(next);
      placed.Add(componentName);
      HN nodes=component.R();
      while(nodes.j){
        Hg node=nodes.W;
        HK edges=node.j();
        while(edges.j){
          Hd edge=edges.Q;
          Hg opposite=edge.C(node);
          string name=(string)bxq.F(opposite);
          Ht oppositeComponent=(Ht)b.NA(opposite);
          // For each edge into a still-queued component that is not named G and not yet placed,
          // this node is added to that component's members and the edge to its edge list. This
          // lowers the component's priority value by one, so it is taken sooner.
          if(!XH.OF.N<string,string>(name, G, 581, 597) && !placed.Contains(name) && queue.KP(oppositeComponent.n())){
            Ht members=(Ht)bxr.NA(name);
            members.Add(node);
            HU componentEdges=(HU)T.NA(name);
            componentEdges.Add(edge);
            int priority=x(oppositeComponent.n(), graph, members);
            queue.ND(oppositeComponent.n(), priority);
          }
          edges.G();
        }
        nodes.G();
      }
    }
    bxg=ordered;
}

/// <summary>
/// Priority is factor times graph.V minus the member count, and lower values are taken first. For
/// example, factor 1, V 50 and 3 members give 47. byi raises the factor to its u value plus 2.
/// </summary>
private int x(Hg node, Xa graph, Ht members){
   int factor; if(byi != null){
	factor= byi.u(node) + 2;
   } else {
	factor= 1;
   }
   int weight=factor;
   return weight*graph.V-((cN)members).j;
}

/// <summary>
/// Returns the filter-accepted nodes of the first layer after layer 0 that has any. It returns an
/// empty list when no later layer matches.
/// </summary>
private static Ht B(Xa graph, Ht nodes, He filter){
    Ht result=new Ht();
    Ht[] layers=tM.W((zaldaNia.jalsaTro.Algorithms.Graph)graph, nodes);
    int index=1;
    while(index<layers.Length && result.H){
      Ht layer=layers[index];
      HN cursor=layer.R();
      while(cursor.j){
        Hg node=cursor.W;
        if(filter.J(node)){
          result.Add(node);
        }
        cursor.G();
      }
      index++;
    }
    return result;
}

/// <summary>
/// Both routing hooks pass every given edge to Q. Subclasses can override either one.
/// </summary>
protected virtual void s(Xa graph, HU edges){
  Q(graph, edges.Y());
}

protected virtual void Y(Xa graph, HU edges){
  Q(graph, edges.Y());
}

/// <summary>
/// Marks the edges in a temporary selection and registers it under bxb. It then runs the chosen
/// router: the s layouter when M is set, otherwise the strategy from bxl. Afterwards the key is
/// removed, any earlier map is restored and the selection is released with UU.
/// </summary>
private void Q(Xa graph, HK edges){
	Hj selection=graph.Hf();
	while(edges.j){
      selection.h(edges.Q, true);
      edges.G();
	}
  
	object key=bxb;
	HV previous=graph.Nc(key);
	((zaldaNia.jalsaTro.Algorithms.Graph)graph).d(key, selection);
	
	if (M){
      up(graph);
	} else if(bxl==(sbyte) cci.q){
	  bC(graph, selection);
    } else if(bxl==(sbyte) cci.u) {
	  uC(graph);
	} else if(bxl==2) {
	  bb(graph, selection);
	} else if(bxl==3) {
      bH(graph, selection);
	}
	
	graph.Ux(key);
	if (previous!=null){
		((zaldaNia.jalsaTro.Algorithms.Graph)graph).d(key, previous);
	}
	graph.UU(selection);
}

/// <summary>
/// Counts the filtered edges whose segments are all orthogonal. A segment fails when both measured
/// deltas and their difference exceed 0.001. It returns true when every counted edge is orthogonal,
/// including when none are counted. It returns false when orthogonal edges do not outnumber
/// two-point edges. Otherwise it needs a strict majority, for example 6 of 10 with 2 two-point
/// edges.
/// </summary>
static bool bn(Xa graph, HV edgeFilter){
  int counted=0;
  int orthogonalCount=0;
  int twoPointCount=0;
  
  HK edges=graph.Hq();
  while(edges.j){
    Hd edge=edges.Q;
    if(edgeFilter == null || edgeFilter.J(edge)){
      counted++;
      HB path=graph.du(edge);
      if(path.Y()==2){
        twoPointCount++;
      }
      
      bool orthogonal=true;
      cB segments=path.B();
      while(segments.j){
        HW segment=segments.f;
        double dx=cyO.DAQ.H(segment.g, 573, 625);
        double dy=cyO.DAQ.H(segment.b, 610, 558);
        if (dx > 0.001 && dy > 0.001 && cyO.DAQ.H(dx-dy,156,208)>0.001){
          orthogonal=false;
          break;
        }
        segments.G();
      }
      if(orthogonal){
        orthogonalCount++;
      }
    }
    edges.G();
  }
  if(orthogonalCount==counted){ return true; }
  if(orthogonalCount<=twoPointCount){ return false; }
  return orthogonalCount>0.5*counted;
}

/// <summary>
/// Passes byb to uZ and then runs it on the graph. uC does the same.
/// </summary>
private void up(Xa graph){
    uZ(byb);
    byb.Nw(graph);
}

private void uC(Xa graph){
    uZ(byb);
    byb.Nw(graph);
}

/// <summary>
/// Lays the selection temporarily over the yt.adl key while byb runs. The key is removed afterwards
/// and any earlier map restored.
/// </summary>
private void bH(Xa graph, HV selection){
    HV previous=graph.Nc(yt.adl);
    ((zaldaNia.jalsaTro.Algorithms.Graph)graph).d(yt.adl, selection);
    uZ(byb);
    byb.Nw(graph);
    graph.Ux(yt.adl);
    if (previous!=null){
      ((zaldaNia.jalsaTro.Algorithms.Graph)graph).d(yt.adl, previous);
    }
}

private cO bW(Xa graph, Ht component){
    return FS.H(graph, component.R());
}

/// <summary>
/// Moves every node by the same amount so the anchor X lands on target. For example, a current
/// position of (30,40) and a target of (10,10) shift everything by (-20,-30).
/// </summary>
private void bJ(Xa graph, cF target){
    if(X!=null && target!=null){
      cF current=graph.n(X);
      if(current.a_!=target.a_||current.b_!=target.b_){
    	double dx=-(current.a_-target.a_);
    	double dy=-(current.b_-target.b_);
    	FS.h(graph, graph.Hg(), dx, dy);
      }
    }
}

/// <summary>
/// Groups the nodes by connected component. Ids come from Nr.N, the nodes are sorted by id and the
/// ids are renumbered consecutively, so 4, 4, 7 become 0, 0, 1. The id map is disposed with Uy. A
/// null or empty list gives an empty array.
/// </summary>
private static Ht[] bl(zaldaNia.jalsaTro.Algorithms.Graph graph, Ht nodes){
    if(nodes!=null && !nodes.H){
      He componentIds=graph.HK();
	  Nr.N(graph, componentIds, false, 1, graph.S, null);
      Hg[] sorted=nodes.u();
      XM.R(sorted, Hl.k(componentIds));
      int current=componentIds.M(sorted[0]);
      int group=0;
      for(int index=0; index<sorted.Length; index++){
        Hg node=sorted[index];
        int id=componentIds.M(node);
        if(id!=current){
          current=id;
          group++;  
        }
        componentIds.q(node, group);
      }
	  Ht[] result=new Ht[group+1];
	  for(int index=0; index<result.Length; index++) result[index]=new Ht();
	  for(int index=0; index<sorted.Length; index++){
	    Hg node=sorted[index];
	    result[componentIds.M(node)].Add(node);
	  }
	  graph.Uy(componentIds);
	  return result;
    }
    return new Ht[0];
}

private class DON:Xt{
	private readonly HV E;
	private readonly HV B;
	public DON(HV c, HV d){
		E=c;
		this.B=d;
	}
}
/// <summary>
/// Wraps the core layouter so that its KS step runs the owner's uF.
/// </summary>
private class DOQ:yH{
	private readonly ccX layouter;
	public DOQ(ccX owner, ccX core):base(core){
		layouter=owner;
	}
	protected internal override void KS(Xa graph){
		layouter.uF(graph);
	}
}
/// <summary>
/// Key pair compared by both values, where two nulls count as equal. The hash combines the two as
/// 31 times first plus second, with a null counting as 0.
/// </summary>
private sealed class DOK{
	private readonly object first;
	private readonly object second;
	private readonly ccX owner;
	internal DOK(ccX layouter, object firstValue, object secondValue){
		owner=layouter;
		first=firstValue;
		second=secondValue;
	}
	public override bool Equals(object other){
		if((object)this==other){
			return true;
		}
		if(other==null || (object)Hg.FH.Fs.h<object>(this, 'ʁ', '˾')!=(object)NF.xH.A<object>(other, 797, '̄')){
			return false;
		}
		DOK that=(DOK)other;
		bool secondDiffers;
		if(second!=null){
			secondDiffers=!Hi.G<object, object>(second, that.second, 'Ɣ', 511);
		}else{
			secondDiffers=that.second!=null;
		}
		if(secondDiffers){
			return false;
		}
		bool firstDiffers;
		if(first!=null){
			firstDiffers=!Hi.G<object, object>(first, that.first, 'Μ', 1015);
		}else{
			firstDiffers=that.first!=null;
		}
		if(firstDiffers){
			return false;
		}
		return true;
	}
	public override int GetHashCode(){
		int hash=first!=null ? tX.xG.q<object>(first, 582, 599) : 0;
		hash=31*hash+(second!=null ? tX.xG.q<object>(second, 235, 250) : 0);
		return hash;
	}
}
/// <summary>
/// Routes each edge accepted by the map registered under h, which defaults to iB.S, or every edge
/// when no map is registered. Assigning null to h throws.
/// </summary>
public class DOx:Fd{
  internal System.Object N=iB.S;
  public virtual System.Object h{
    get{return N;}
    set{
      if(value==null){
        throw new System.ArgumentException("null");
      }
      else{
        N=value;
      }
    }
  }
public virtual bool NM(Xa graph){
	return true;
}
public virtual void Nw(Xa graph){
	HV selection=graph.Nc(h);
	HK edges=graph.Hq();
	while(edges.j){
	Hd edge=edges.Q;
	if(selection==null || selection.J(edge)){
		FS.Q(graph, edge);
	}
	edges.G();
  }
 }
}
/// <summary>
/// Accepts items that the base filter accepts, except the nodes in bxw.R for the given group, which
/// are collected once at construction.
/// </summary>
internal sealed class DOm:Xt{
  private He excluded;
  private HV filter;
  private readonly ccX layouter;
  internal DOm(ccX owner, Hg group, HV baseFilter):base(){
    layouter=owner;
    filter=baseFilter;
    excluded=XO.i();
    HN nodes=layouter.bxw.R(group).R();
    while(nodes.j){
      Hg node=nodes.W;
      excluded.h(node, true);
      nodes.G();
    }
  }
  public override bool J(object item){
    return filter.J(item) && !excluded.J(item);
  }
}
/// <summary>
/// Accepts nodes present in the given map for which bxw.k is false.
/// </summary>
private sealed class DOA:Xt{
	private readonly He nodes;
    private readonly ccX layouter;
    public DOA(ccX owner, He selectedNodes):base(){
        layouter=owner;
        nodes=selectedNodes;
    }
	public override bool J(object item){
		return nodes.J(item) && !(layouter.bxw.k((Hg)item));
	}
}
internal sealed partial class DOt: IComparer {
  internal int[] N;
  
  /// <summary>
  /// Refuses a cyclic constraint graph and stores the yr.u numbering of its nodes in N, an array
  /// sized by c.h.
  /// </summary>
  internal DOt(zaldaNia.jalsaTro.Algorithms.Graph c){
      if (Ng.n(c)){
        throw new System.Exception("Found cycle in constraint graph!");
      }
      N = new int[c.h];
      yr.u(c, N);
  }
}
internal sealed partial class DOC:yO{
    private Xa N;
    private zaldaNia.jalsaTro.Algorithms.Graph byl;
    private He byn;
    private He u;
	/// <summary>
	/// Sorts the constraint nodes g with DOt. The queue set bym and the priority map byn start
	/// empty.
	/// </summary>
	internal DOC(Xa c, zaldaNia.jalsaTro.Algorithms.Graph d, He f, Ht g):base(){
	   N=c;
	   byl=d;
	   u=f;
	   bym=new Ht();
	   byn=XO.i();
	   byo=g;
	   g.j(new DOt(d));
	}
	public bool Empty{
	   get{return bym.H;}
	}
	public bool KP(Hg c){
	   return bym.Contains(c);
	}
	public void NG(Hg c, int d){
	   bym.Add(c);
	   byn.q(c, d);
	}
	/// <summary>
	/// Removes the lowest entry from the queue set and passes its mapped constraint node to byl.m.
	/// </summary>
	public Hg Kb(){
	   Hg c=get_Min();
	   bym.Remove(c);
	   Hg d=(Hg)u.F(c);
	   byl.m(d);
	   return c;
	}
	/// <summary>
	/// Changes only the stored priority and does not add c to the queue set. Callers check KP
	/// first.
	/// </summary>
	public void ND(Hg c, int d){
	   byn.q(c, d);
	}
	public void Kh(){
	   bym.Clear();
	   byn=XO.i();
	}
	public int KF(Hg c){
	   return byn.M(c);
	}
	public void KT(){
	   Kh();
	}
}
private class DOL:Xt{
	private readonly HV N;
	private readonly HV u;
	public DOL(HV c, HV d){
		N=c;
		u=d;
	}
}
}
}
