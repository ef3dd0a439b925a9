/*
 * Computes where groups of graph nodes may be placed relative to nodes already placed.
 * RowColumnBox turns an outer region and a list of obstacles into grid-cell terms for one item
 * size, then tests cells against them. RowColumnBoxArray sorts placed nodes into rows by vertical
 * overlap and offers the rows lying between a group's placed neighbors, adding a row at either end
 * when none is free. It shifts each group onto its chosen box and then counts that group as
 * placed. RowColumnBoxes builds horizontal and vertical candidate lines from offsets between group
 * nodes and other nodes, each with an integer cost.
 */
using System;
using System.Collections;
using K;

namespace zaldaNia.Algorithms
{
  sealed partial class RowColumnBox {
    /// <summary>
    /// Optional outer region; while null, Update leaves gridBounds alone and DoesNotFit returns
    /// false.
    /// </summary>
    public oC Bounds;
    public bool Marked;
    /// <summary>
    /// Free area in grid cells set by Update, or null when the item is larger than Bounds in both
    /// dimensions.
    /// </summary>
    oC gridBounds;
    bool considerBounds;
    public bool ConsiderBounds {
      get {
        return considerBounds;
      }

      set {
        considerBounds=value;
      }
    }
    /// <summary>
    /// Shrinks Bounds by the item size so that a center anywhere in the result keeps the item
    /// inside, and grows each obstacle in M by the same size. If only one dimension fits, the other
    /// collapses to zero at the middle of Bounds.
    /// </summary>
    internal void Update(oC size,double cellSize){
      double halfWidth=((oz)size).n/2;
      double halfHeight=((oz)size).U/2;
      if(Bounds!=null){
        if(((oz)size).n<=((oz)Bounds).n&&((oz)size).U<=((oz)Bounds).U){
          // Example: Bounds width 100 and item width 40 give a free width of 60 that starts 20 in
          // from Bounds.b_.
          oC free=new oC(Bounds.b_+halfWidth,Bounds.U+halfHeight,((oz)Bounds).n-((oz)size).n,((oz)Bounds).U-((oz)size).U);
          gridBounds=ToGrid(free,cellSize,false);
        }else if(((oz)size).n<=((oz)Bounds).n){
          oC free=new oC(Bounds.b_+halfWidth,Bounds.U+((oz)Bounds).U/2,((oz)Bounds).n-((oz)size).n,0);
          gridBounds=ToGrid(free,cellSize,false);
        }else if(((oz)size).U<=((oz)Bounds).U){
          oC free=new oC(Bounds.b_+((oz)Bounds).n/2,Bounds.U+halfHeight,0,((oz)Bounds).U-((oz)size).U);
          gridBounds=ToGrid(free,cellSize,false);
        }else{
          // Setting null here makes DoesNotFit true and stops IsAllowed from checking bounds.
          gridBounds=null;
        }
      }
      if(M!=null){
        oh cursor=M.h();
        while(cursor.D){
          oC obstacle=(oC)cursor.F;
          // Grows the obstacle by half the item size on each side, so any center inside this
          // region would overlap the obstacle.
          oC blocked=new oC(obstacle.b_-halfWidth,obstacle.U-halfHeight,((oz)obstacle).n+((oz)size).n,((oz)obstacle).U+((oz)size).U);
          cpw.Add(ToGrid(blocked,cellSize,true));
          cursor.h();
        }
      }
    }
    /// <summary>
    /// Divides coordinates by cellSize. The enclosing form, used for obstacles, adds one cell to
    /// each extent. The other form subtracts one, but never below 1. A null region is passed back
    /// as null.
    /// </summary>
    internal static oC ToGrid(oC rect,double cellSize,bool enclosing){
      if(rect==null){
        return null;
      }
      if(enclosing){
        return new oC((double)YR.th(olx.D(rect.m/cellSize,78,'?')),(double)YR.th(olx.D(rect.y/cellSize,166,'×')),(double)(YR.th(ong.F(((oz)rect).J/cellSize,896,981))+1),(double)(YR.th(ong.F(rect.du/cellSize,766,683))+1));
      }
      return new oC((double)YR.th(ong.F(rect.m/cellSize,556,633)),(double)YR.th(ong.F(rect.y/cellSize,755,678)),(double)Math.Max(1,YR.th(olx.D(((oz)rect).J/cellSize,196,'µ'))-1),(double)Math.Max(1,YR.th(Math.Floor(rect.du/cellSize))-1));
    }
    internal bool DoesNotFit(){return Bounds!=null&&gridBounds==null;}
    /// <summary>
    /// Derived from the sum of the squared grid width and height; int.MaxValue stands for no grid
    /// bounds.
    /// </summary>
    internal int GetDiagonal(){if(gridBounds!=null){return YR.th(ong.F(YM.a(((oz)gridBounds).n*((oz)gridBounds).n+((oz)gridBounds).U*((oz)gridBounds).U,'â',201),21,64));}return int.MaxValue;}
    /// <summary>
    /// Blocked regions are checked first, so a blocked cell is refused even inside the bounds. The
    /// bounds only restrict cells when ConsiderBounds is on and gridBounds exists.
    /// </summary>
    internal bool IsAllowed(of cell){
      if(cpw!=null){
        oh cursor=cpw.h();
        while(cursor.D){
          oC blocked=(oC)cursor.F;
          if(Contains(blocked,cell)){
            return false;
          }
          cursor.h();
        }
      }
      if(!ConsiderBounds||gridBounds==null){
        return true;
      }
      return Contains(gridBounds,cell);
    }
    /// <summary>
    /// All four edges are inclusive: a point offset by exactly the width or du still counts as
    /// inside.
    /// </summary>
    private static bool Contains(oC rect,of point){
      if(point.A>=rect.m&&point.A-rect.m<=((oz)rect).J&&point.t>=rect.y){
        return point.t-rect.y<=rect.du;
      }
      return false;
    }
    public RowColumnBox(){this.considerBounds=true;this.Bounds=null;this.M=new oM();this.cpw=new oM();this.gridBounds=null;}
  }
  sealed partial class RowColumnBoxArray {
    private double minExtent;
    private double margin;
    /// <summary>
    /// rowIndices maps each placed node to its row; rowCoordinates holds one coordinate per row
    /// index. ComputeRows rebuilds both.
    /// </summary>
    private YB rowIndices;
    private Yt rowCoordinates;
    private double space;
    internal RowColumnBoxes boxBuilder;
    private double scale=1;
    private double maxExtent=1.7976931348623157E+308;
    public RowColumnBoxArray()
    {
      space=30;
      boxBuilder=new RowColumnBoxes();
    }
    public double Space
    {
      get
      {
        return space;
      }
      set
      {
        space=value;
      }
    }
    /// <summary>
    /// Groups are handled in array order, and each is added to placed after its boxes are built, so
    /// later groups see earlier ones as neighbors.
    /// </summary>
    public kB BuildBoxes(kJ graph,YJ[] groups,YJ placedNodes)
    {
      YJ placed=new YJ(placedNodes);
      kB boxesByGroup=new kR();
      int index=0;
      while(index<groups.Length){
        YJ group=groups[index];
        oM boxes=BuildRowBoxes(graph,group,placed);
        boxesByGroup.N(group,boxes);
        ox best=(ox)boxes.n;
        // Offset between the chosen box's coordinate and graph.P of the group's v(); wY.R moves
        // the group by it.
        double shift=best.d.a_-graph.P(group.v());
        wY.R(graph,group.k(),0,shift);
        placed.U((YC)group);
        index++;
      }
      return boxesByGroup;
    }
    public oMh BuildCandidates(kJ graph,YJ group,YJ others,YB rowRange,kB boxesByGroup,of origin,bool considerOthers,RowColumnBox region,YB sourceRange,YB targetRange)
    {
      Yz bounds=graph.pZ();
      double minX=((ol)bounds).F;
      double maxX=bounds.I;
      Yi groupBoxes=(Yi)boxesByGroup.wp(group);
      RowColumnBoxArray.AnchoredBox stretch=F(graph,group,rowRange,groupBoxes,origin,region,sourceRange,targetRange);
      oMh candidates;
      if(considerOthers){
        candidates=boxBuilder.CreateCandidates(graph,others,group,stretch,origin,true);
      }else{
        // Without others there is one zero-cost line at the anchor, spanning the graph width again
        // on each side. Example: minX 0 and maxX 100 give a line from -100 to 200.
        candidates=new oYi(oMR.axa.Y);
        oMR.axa box=new oMR.axa(new of(minX-(maxX-minX),stretch.Anchor.a_),new of(maxX+(maxX-minX),stretch.Anchor.a_),0);
        candidates.Add(box);
      }
      return candidates;
    }
    /// <summary>
    /// upperRow is the highest row of placed WQ neighbors (0 if none) and lowerRow the lowest row
    /// of placed Wj neighbors (rowCount if none). Rows strictly between them become candidates,
    /// each spanning from one graph width left of the graph to two widths right of it.
    /// </summary>
    private oM BuildRowBoxes(kJ graph,YJ group,YJ placed)
    {
      double width=graph.pZ().l;
      double minX=((ol)graph.pZ()).F-width;
      double maxX=((ol)graph.pZ()).F+2*width;
      oM boxes=new oM();
      int upperRow=0;
      int rowCount=ComputeRows(graph,placed);
      int lowerRow=rowCount;
      int upperCount=0;
      int lowerCount=0;
      Yg groupCursor=group.k();
      while(groupCursor.D){
        YM node=groupCursor.x;
        Yg upperNeighbors=node.WQ();
        while(upperNeighbors.D){
          YM neighbor=upperNeighbors.x;
          if(placed.Contains(neighbor)){
            upperCount++;
            int row=rowIndices.A((object)neighbor);
            if(row>upperRow){
              upperRow=row;
            }
          }
          upperNeighbors.h();
        }
        Yg lowerNeighbors=node.Wj();
        while(lowerNeighbors.D){
          YM neighbor=lowerNeighbors.x;
          if(placed.Contains(neighbor)){
            lowerCount++;
            int row=rowIndices.A((object)neighbor);
            if(row<lowerRow){
              lowerRow=row;
            }
          }
          lowerNeighbors.h();
        }
        groupCursor.h();
      }
      // No row lies strictly between the neighbors. If there are fewer WQ neighbors, the row just
      // before lowerRow is used; otherwise the row just after upperRow. rowCount is the last row
      // index, so upperRow >= rowCount means a row must be appended.
      if(upperRow>=lowerRow-1){
        if(upperCount<lowerCount){
          if(lowerRow<=0){
            InsertRow(placed,true,group);
            // InsertRow at the start moved every placed node down one row, so lowerRow must
            // follow.
            lowerRow++;
          }
          double aboveY=YR.o((IConvertible)rowCoordinates.I(lowerRow-1));
          boxes.Add(new ox(new of(minX,aboveY),new of(maxX,aboveY)));
          return boxes;
        }
        if(upperRow>=rowCount){
          InsertRow(placed,false,group);
        }
        double belowY=YR.o((IConvertible)rowCoordinates.I(upperRow+1));
        boxes.Add(new ox(new of(minX,belowY),new of(maxX,belowY)));
        return boxes;
      }
      if(upperCount==0&&lowerCount==0){
        double firstY=YR.o((IConvertible)rowCoordinates.I(0));
        boxes.Add(new ox(new of(minX,firstY),new of(maxX,firstY)));
        return boxes;
      }
      // Example: upperRow 1 and lowerRow 4 yield boxes for rows 2 and 3.
      for(int row=upperRow+1;row<lowerRow;row++){
        double rowY=YR.o((IConvertible)rowCoordinates.I(row));
        boxes.Add(new ox(new of(minX,rowY),new of(maxX,rowY)));
      }
      if(upperCount==0){
        boxes.s();
      }
      return boxes;
    }
    /// <summary>
    /// The gap is taken from the first two coordinates (or the last two), else defaultRowGap.
    /// Example: coordinates 50 and 90 give a gap of 40, so a new first row goes at 10. Inserting at
    /// the start also raises every placed node's row index by one.
    /// </summary>
    private void InsertRow(YJ placed,bool atStart,YJ group)
    {
      double gap=defaultRowGap;
      if(atStart){
        Yg cursor=placed.k();
        while(cursor.D){
          YM node=cursor.x;
          int row=rowIndices.A((object)node)+1;
          rowIndices.A((object)node,row);
          cursor.h();
        }
        double first=0;
        if(rowCoordinates.Count>0){
          first=YR.o((IConvertible)rowCoordinates.I(0));
        }
        if(rowCoordinates.Count>1){
          double second=YR.o((IConvertible)rowCoordinates.I(1));
          gap=second-first;
        }
        rowCoordinates.r(0,(object)(first-gap));
        return;
      }
      double last=0;
      if(rowCoordinates.Count>0){
        last=YR.o((IConvertible)rowCoordinates.I(rowCoordinates.Count-1));
      }
      if(rowCoordinates.Count>1){
        double beforeLast=YR.o((IConvertible)rowCoordinates.I(rowCoordinates.Count-2));
        gap=last-beforeLast;
      }
      rowCoordinates.Add((object)(last+gap));
    }
    /// <summary>
    /// Nodes sorted by GetMinY are swept in order. A node starting at or before the current row's
    /// max joins that row and may extend it; otherwise a new row begins. Each row's coordinate is
    /// the midpoint of its merged span. Example: spans [0,20], [10,30], [50,60] give centers 15 and
    /// 55 and return 1, the last row index.
    /// </summary>
    private int ComputeRows(kJ graph,YJ placed)
    {
      int row=0;
      rowIndices=Ek.u();
      rowCoordinates=new Yt();
      YM[] nodes=placed.s();
      Ef.F((Array)nodes,(IComparer)new MinYComparer(this,graph));
      // With no placed nodes there is a single row 0.
      if(nodes==null||nodes.Length<=0){
        rowCoordinates.r(row,oio.J(0,808,876));
        return row;
      }
      double min=graph.o(nodes[0]);
      double max=graph.UU(nodes[0])+min;
      rowIndices.A((object)nodes[0],0);
      for(int i=1;i<nodes.Length;i++){
        YM node=nodes[i];
        double nodeMin=GetMinY(graph,node);
        double nodeMax=GetMaxY(graph,node);
        if(nodeMin>max){
          double center=min+(max-min)/2;
          rowCoordinates.r(row,(object)center);
          row++;
          min=nodeMin;
          max=nodeMax;
        }else if(nodeMax>max){
          max=nodeMax;
        }
        rowIndices.A((object)node,row);
      }
      double lastCenter=min+(max-min)/2;
      rowCoordinates.r(row,(object)lastCenter);
      return row;
    }
    /// <summary>
    /// The extent comes from minExtent, maxExtent and margin*2 plus the scaled height. The result
    /// centers a span of that extent on the node. Example: H 100, U 20 and extent 40 give 90 here
    /// and 130 from GetMaxY.
    /// </summary>
    protected double GetMinY(kJ graph,YM node)
    {
      ER bounds=graph.pC(node);double extent=YM.M(minExtent,dC.X(maxExtent,margin*2+bounds.U*scale,409,402),'ϩ',962);return bounds.H+0.5*(bounds.U-extent);}
    protected double GetMaxY(kJ graph,YM node)
    {
      ER bounds=graph.pC(node);double extent=YM.M(minExtent,dC.X(maxExtent,margin*2+bounds.U*scale,1018,1009),'E',110);return bounds.H+0.5*(bounds.U+extent);}
    protected double GetMinX(kJ graph,YM node)
    {
      ER bounds=graph.pC(node);double extent=YM.M(minExtent,dC.X(maxExtent,margin*2+bounds.c*scale,177,186),'ͦ',845);return bounds.A+0.5*(bounds.c-extent);}
    protected double GetMaxX(kJ graph,YM node)
    {
      ER bounds=graph.pC(node);double extent=YM.M(minExtent,dC.X(maxExtent,margin*2+bounds.c*scale,821,830),'˄',751);return bounds.A+0.5*(bounds.c+extent);}
    /// <summary>
    /// Row gap used when fewer than two row coordinates exist.
    /// </summary>
    private static double defaultRowGap=30;
    private sealed class MinYComparer:IComparer {
      private readonly kJ graph;
      private readonly RowColumnBoxArray owner;
      public MinYComparer(RowColumnBoxArray owner,kJ graph){
        this.owner=owner;
        this.graph=graph;}

      public int Compare(object first,object second){
        // Orders nodes by GetMinY, so ComputeRows sweeps them from the smallest minimum.
        return Yv.y(owner.GetMinY(graph,(YM)first),owner.GetMinY(graph,(YM)second));}
    }
    /// <summary>
    /// Pairs a double with one of the four side constants Top, Bottom, Left and Right below.
    /// </summary>
    internal sealed class TypedValue {
      private double value;
      private sbyte type;
      internal TypedValue(double value,sbyte type){
        this.type=type;
        this.value=value;}

      public sbyte Type {
        get {
          return type;}
        set {
          type=value;}
      }

      public double Value {
        get {
          return value;}
        set {
          this.value=value;}
      }


      public static sbyte Top=0;
      public static sbyte Bottom=1;
      public static sbyte Left=2;
      public static sbyte Right=3;}
    public sealed class AnchoredBox:oC
    {
      private of anchor;
      public AnchoredBox(double x,double y,double width,double height,of anchor):base(x,y,width,height)
      {
        this.anchor=anchor;
      }
      public of Anchor
      {
        get
        {
          return this.anchor;
        }
        set
        {
          this.anchor=value;
        }
      }
      /// <summary>
      /// The union is built through ol.GN and keeps only this box's Anchor.
      /// </summary>
      public RowColumnBoxArray.AnchoredBox Combine(oC other)
      {
        ol.GN own=new ol.GN(b_,U,((oz)this).n,((oz)this).U);ol.GN others=new ol.GN(other.b_,other.U,((oz)other).n,((oz)other).U);ol combined=own.E(others);return new RowColumnBoxArray.AnchoredBox(combined.h,combined.M,combined.l,combined.d,Anchor);}
    }
  }
  sealed class RowColumnBoxes {
    /// <summary>
    /// Each group/other node pair gives a vertical and a horizontal offset, and each distinct
    /// offset is tried once. A row or column is kept when it lies inclusively inside stretch. Lines
    /// extend past the others' bounds by graph.D times the group's size.
    /// </summary>
    public oMh CreateCandidates(kJ graph,YJ others,YJ group,RowColumnBoxArray.AnchoredBox stretch,of origin,bool considerOrigin)
    {
      oMh candidates=new oYi(oMR.axa.Y);
      ol groupBounds=wY.z(graph,group.k());
      ol otherBounds=wY.z(graph,others.k());
      kC yOffsets=new kC();
      kC xOffsets=new kC();
      double minX=otherBounds.F-graph.D*groupBounds.l;
      double maxX=otherBounds.I+graph.D*groupBounds.l;
      double minY=otherBounds.Q-graph.D*groupBounds.d;
      double maxY=otherBounds.e+graph.D*groupBounds.d;
      bool found=false;
      Yg groupCursor=group.k();
      while(groupCursor.D){
        YM node=groupCursor.x;
        Yg otherCursor=others.k();
        while(otherCursor.D){
          YM other=otherCursor.x;
          double dy=graph.P(other)-graph.P(node);
          if(yOffsets.Add((object)dy)){
            double rowY=groupBounds.x+dy;
            if(rowY>=stretch.U&&rowY<=stretch.U+((oz)stretch).U){
              int rowCost;
              // Without considerOrigin, row cost comes from of.U between the other node's position
              // and origin; with it, only the vertical distance to origin counts.
              if(!considerOrigin){
                rowCost=YR.th(of.U(graph.x(other),origin));
              }else{
                rowCost=YR.th(dC.w(graph.P(other)-origin.a_,365,358));
              }
              found=true;
              candidates.Add(new oMR.axa(new of(minX,rowY),new of(maxX,rowY),rowCost));
            }
          }
          double dx=graph.n(other)-graph.n(node);
          if(xOffsets.Add((object)dx)){
            double columnX=groupBounds.g+dx;
            if(columnX>=stretch.b_&&columnX<=stretch.b_+((oz)stretch).n){
              int columnCost=YR.th(of.U(graph.x(other),origin));
              candidates.Add(new oMR.axa(new of(columnX,minY),new of(columnX,maxY),columnCost));
            }
          }
          otherCursor.h();
        }
        groupCursor.h();
      }
      // Ensures that a considerOrigin call always yields at least the anchor's line when no offset
      // row fell inside stretch.
      if(!found&&considerOrigin){
        double anchorY=stretch.Anchor.a_;
        int anchorCost=YR.th(dC.w(anchorY-origin.a_,657,666));
        candidates.Add(new oMR.axa(new of(minX,anchorY),new of(maxX,anchorY),anchorCost));
      }
      return candidates;
    }
    public RowColumnBoxes()
    {
    }
  }
}
