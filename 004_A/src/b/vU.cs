/*
 * Provides the edge and ordering pieces used around TreeEdge objects. EdgeCell links TreeEdge
 * objects into a doubly linked chain, and a TreeEdge detaches its own cell when marked removed.
 * ForwardEdge carries a replaceable id. TreeOrdering and ArrayTreeOrdering hand out iterators over
 * a node's edges or over all nodes; the array version takes over once its nodes field is set.
 * EdgeScoreComparer ranks edges by whether their ends are in a marked set and by the candidates
 * LY.G returns, while BendDirectionComparer orders the edges at one node by the direction and bend
 * of the segments nearest it.
 */
using System;
using System.Collections;
namespace b
{
 /// <summary>
 /// A cell never checks its neighbours for null, so Unlink and every insert method need prev, and
 /// for Unlink also next, to be set already.
 /// </summary>
 internal sealed class EdgeCell
 {
  internal TreeEdge edge;
  internal EdgeCell prev;
  internal EdgeCell next;
  internal EdgeCell(TreeEdge value, EdgeCell previousCell, EdgeCell nextCell)
  {
   edge = value;
   prev = previousCell;
   next = nextCell;
  }
  internal TreeEdge GetEdge()
  {
   return edge;
  }
  internal void SetPrev(EdgeCell cell)
  {
   prev = cell;
  }
  internal void SetNext(EdgeCell cell)
  {
   next = cell;
  }
  internal EdgeCell GetPrev()
  {
   return prev;
  }
  internal EdgeCell GetNext()
  {
   return next;
  }
  /// <summary>
  /// Bypasses this cell by joining prev and next to each other; this cell keeps its own prev and
  /// next, so they still point into the chain afterwards.
  /// </summary>
  internal void Unlink()
  {
   prev.SetNext(next);
   next.SetPrev(prev);
  }
  /// <summary>
  /// The new cell takes its links from the current prev before prev and this are repointed, so the
  /// order of the four steps matters: calling SetPrev first would make the cell point to itself.
  /// </summary>
  internal void InsertBefore(EdgeCell cell)
  {
   cell.SetPrev(prev);
   cell.SetNext(this);
   prev.SetNext(cell);
   SetPrev(cell);
  }
  /// <summary>
  /// Splices the whole chain from list.Q() to list.l() between prev and this without copying it;
  /// when list.p() is true nothing changes.
  /// </summary>
  internal void InsertAllBefore(Yjs list)
  {
   if(!list.p())
   {
    prev.SetNext(list.Q());
    list.Q().SetPrev(prev);
    SetPrev(list.l());
    list.l().SetNext(this);
   }
  }
  /// <summary>
  /// Performs the same splice as the other InsertBefore, but builds the cell from the edge and
  /// returns it.
  /// </summary>
  internal EdgeCell InsertBefore(TreeEdge value)
  {
   EdgeCell cell = new EdgeCell(value, prev, this);
   prev.SetNext(cell);
   SetPrev(cell);
   return cell;
  }
 }
 internal sealed class TreeEdge : YjG
 {
  private Yjd source;
  private Yjd target;
  private EdgeCell cell;
  private bool removed;
  internal TreeEdge(Yjd from, Yjd to)
  {
   source = from;
   target = to;
  }
  /// <summary>
  /// With T null the text is source Ph, a caret and target Ph, for example 3^7; otherwise those
  /// parts, plus ": " and Cs.R of T, are joined by EY.t.
  /// </summary>
  public override string ToString()
  {
   if(T != null)
   {
    object[] parts = new object[5];
    parts[0] = Ph();
    parts[1] = "^";
    parts[2] = target.Ph();
    parts[3] = ": ";
    parts[4] = Cs.R<object>(T, 'i', 15);
    return EY.t(parts, 139, 180);
   }
   else
   {
    return Ph() + "^" + target.Ph();
   }
  }
  internal override string PG()
  {
   return Gx.H<object, object, object>((object)Ph(), "^", (object)target.Ph(), 717, 642);
  }
  internal override Yjd Pa()
  {
   return source;
  }
  internal Yjd GetTarget()
  {
   return target;
  }
  /// <summary>
  /// T.Y() runs unconditionally, so T must be non-null here; the target's YL().p() is only called
  /// when a target exists.
  /// </summary>
  internal void RemoveInfo()
  {
   T.Y();
   if(target!=null)
   {
    target.YL().p();
   }
  }
  /// <summary>
  /// Sets the flag, detaches the cell from its chain if one is attached, and drops the reference so
  /// that a second call does not unlink again.
  /// </summary>
  internal void MarkRemoved()
  {
   removed = true;
   if(cell!=null)
   {
    cell.Unlink();
   }
   cell = null;
  }
  /// <summary>
  /// Only resets the flag; the edge is not relinked into any chain, and its cell stays null until
  /// SetCell is called.
  /// </summary>
  internal void ClearRemoved()
  {
   removed = false;
  }
  internal void SetCell(EdgeCell value)
  {
   cell = value;
  }
  /// <summary>
  /// The edge reports its source's Ph, which is also the left part of ToString.
  /// </summary>
  internal override int Ph()
  {
   return source.Ph();
  }
  /// <summary>
  /// Compares the target's Yi() with level; for example, with Yi() 2, IsTargetBelow(3) is true and
  /// IsTargetAt(3) is false.
  /// </summary>
  internal bool IsTargetBelow(int level)
  {
   return target.Yi()<level;
  }
  internal bool IsTargetAt(int level)
  {
   return target.Yi()==level;
  }
  internal override bool PU()
  {
   return removed;
  }
 }
 /// <summary>
 /// Pn always answers true and PC always answers false; the id given to the constructor can be
 /// replaced later through SetId.
 /// </summary>
 internal sealed class ForwardEdge : YjE
 {
  internal int id;
  public ForwardEdge(YjG from, YjG to, int value)
   : base(from, to)
  {
   id = value;
  }
  internal override int Pv()
  {
   return id;
  }
  internal void SetId(int value)
  {
   id = value;
  }
  internal override bool Pn()
  {
   return true;
  }
  internal override bool PC()
  {
   return false;
  }
 }
 internal class TreeOrdering : Yjj
 {
  internal TreeOrdering()
  {
  }
  internal TreeOrdering(zaldaNia.jalsaTro.Algorithms.Graph graph)
   : base(graph)
  {
  }
  protected override void PE()
  {
  }
  internal override Rk Eb(RL node)
  {
   return new EdgeIterator(node);
  }
  internal override Rk PO()
  {
   return new NodeIterator(this);
  }
  /// <summary>
  /// Walks a cursor taken from owner.ye(); M returns the current S and only then advances, and
  /// removal is refused with an exception.
  /// </summary>
  private sealed class EdgeIterator : Rk
  {
   internal Rq cursor;
   private readonly RL node;
   public EdgeIterator(RL owner)
   {
    node = owner;
    cursor = owner.ye();
   }
   public bool HasNext
   {
    get
    {
     return cursor.h;
    }
   }
   public object M()
   {
    Yh edge = cursor.S;
    cursor.G();
    return edge;
   }
   public void R()
   {
    throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
   }
  }
  /// <summary>
  /// Follows the same pattern over ordering.A.fu(), yielding each d before advancing.
  /// </summary>
  private sealed class NodeIterator : Rk
  {
   internal RR cursor;
   private readonly TreeOrdering ordering;
   public NodeIterator(TreeOrdering owner)
   {
    ordering = owner;
    cursor = ordering.A.fu();
   }
   public bool HasNext
   {
    get
    {
     return cursor.h;
    }
   }
   public object M()
   {
    RL node = cursor.d;
    cursor.G();
    return node;
   }
   public void R()
   {
    throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
   }
  }
 }
 internal sealed class ArrayTreeOrdering : TreeOrdering
 {
  internal RL[] nodes;
  public ArrayTreeOrdering()
  {
   nodes = null;
  }
  protected override void PE()
  {
  }
  /// <summary>
  /// Without an array the base iterator over all nodes is used; once nodes is set, iteration
  /// follows the array order instead.
  /// </summary>
  internal override Rk PO()
  {
   if(nodes==null)
    return base.PO();
   return new ArrayTreeOrdering.ArrayNodeIterator(this);
  }
  private sealed class ArrayNodeIterator : Rk
  {
   internal int index;
   private readonly ArrayTreeOrdering ordering;
   public ArrayNodeIterator(ArrayTreeOrdering owner)
   {
    ordering = owner;
    index = 0;
   }
   public bool HasNext
   {
    get
    {
     return index<ordering.nodes.Length;
    }
   }
   /// <summary>
   /// index is increased before the read, so the first call returns nodes[0]; HasNext must be
   /// checked first, since reading past the end throws.
   /// </summary>
   public object M()
   {
    index++;
    return ordering.nodes[index-1];
   }
   public void R()
   {
   }
  }
 }
 internal sealed class EdgeScoreComparer : IComparer
 {
  private RW graph;
  private Li markedNodes;
  public EdgeScoreComparer(RW layoutGraph, Li marked)
  {
   graph = layoutGraph;
   markedNodes = marked;
  }
  /// <summary>
  /// Compares the two integer scores with YM.h; both arguments are cast to Yh, so any other object
  /// throws.
  /// </summary>
  public int Compare(object first, object second)
  {
   return YM.h(GetScore((Yh)first),GetScore((Yh)second));
  }
  /// <summary>
  /// A marked R end adds -128 and takes precedence over a marked e end, which adds -64; both
  /// candidate sets from LY.G, for true and false, are then added. For example, with R marked and
  /// no candidates the score is -128 even if e is marked too.
  /// </summary>
  private int GetScore(Yh edge)
  {
   int score = 0;
   if(markedNodes.VN(edge.R))
   {
    score+=-128;
   }
   else if(markedNodes.VN(edge.e))
   {
    score+=-64;
   }
   score+=GetCandidateScore(LY.G(graph,edge,true));
   score+=GetCandidateScore(LY.G(graph,edge,false));
   return score;
  }
  /// <summary>
  /// Each candidate starts at -16 when L is set or -4 otherwise, and gains 1 for each of LL.A,
  /// LL.Q, LL.y and LL.p it has; an L candidate with two of these flags gives -14. Values are
  /// folded into the running score by Yjd.t, and a null set or one with l set scores 0.
  /// </summary>
  private int GetCandidateScore(RE candidates)
  {
   int score = 0;
   if(candidates!=null && !candidates.l)
   {
    for(Rk cursor = candidates.y(); cursor.H; )
    {
     Lb candidate = (Lb)cursor.M();
     int value;
     if(candidate.L)
     {
      value = -16;
     }
     else
     {
      value = -4;
     }
     if(candidate.g(LL.A))
     {
      value+=1;
     }
     if(candidate.g(LL.Q))
     {
      value+=1;
     }
     if(candidate.g(LL.y))
     {
      value+=1;
     }
     if(candidate.g(LL.p))
     {
      value+=1;
     }
     score = Yjd.t(value,score,509,'Ǳ');
    }
   }
   return score;
  }
 }
 internal sealed class BendDirectionComparer : IComparer
 {
  internal RW layout;
  internal RL node;
  public BendDirectionComparer(RW layoutGraph, RL center)
  {
   layout = layoutGraph;
   node = center;
  }
  /// <summary>
  /// Each edge is read from the end at node: index 0 when node is its R, otherwise the last point,
  /// then one step inward. A third point is read only for bent edges, so every edge needs at least
  /// two points.
  /// </summary>
  public int Compare(object first, object second)
  {
   int firstCount, secondCount, index;
   double firstDistance, secondDistance;
   Yh firstEdge = (Yh)first;
   Yh secondEdge = (Yh)second;
   bool firstAtSource = (object)node == (object)firstEdge.R;
   bool secondAtSource = (object)node == (object)secondEdge.R;
   Yf firstPoints = layout.lG(firstEdge);
   firstCount = firstPoints.C;
   bool firstStraight = firstCount == 2;
   index = firstAtSource ? 0 : firstCount - 1;
   Yb firstEnd = (Yb)firstPoints.C(index);
   index += firstAtSource ? 1 : -1;
   Yb firstNext = (Yb)firstPoints.C(index);
   bool firstVertical = IsVertical(firstEnd, firstNext);
   bool firstBendsLow = false;
   if(!firstStraight)
   {
    index += firstAtSource ? 1 : -1;
    Yb firstAfter = (Yb)firstPoints.C(index);
    firstBendsLow = BendsTowardLower(firstEnd, firstNext, firstAfter);
   }
   Yf secondPoints = layout.lG(secondEdge);
   secondCount = secondPoints.C;
   bool secondStraight = secondCount == 2;
   index = secondAtSource ? 0 : secondCount - 1;
   Yb secondEnd = (Yb)secondPoints.C(index);
   index += secondAtSource ? 1 : -1;
   Yb secondNext = (Yb)secondPoints.C(index);
   bool secondVertical = IsVertical(secondEnd, secondNext);
   bool secondBendsLow = false;
   if(!secondStraight)
   {
    index += secondAtSource ? 1 : -1;
    Yb secondAfter = (Yb)secondPoints.C(index);
    secondBendsLow = BendsTowardLower(secondEnd, secondNext, secondAfter);
   }
   // Two straight edges are ordered only when both run vertical or both horizontal, using bt or Y
   // of their end point; mixed directions count as equal.
   if(firstStraight && secondStraight)
   {
    if(firstVertical!=secondVertical)
    {
     return 0;
    }
    double firstCoordinate = firstVertical ? firstEnd.bt : firstEnd.Y;
    double secondCoordinate = secondVertical ? secondEnd.bt : secondEnd.Y;
    if(firstCoordinate<secondCoordinate)
    {
     return -1;
    }
    if(firstCoordinate>secondCoordinate)
    {
     return 1;
    }
    return 0;
   }
   // A straight edge goes before a bent one unless the bent edge bends low, in which case the
   // straight edge goes after it.
   if(firstStraight)
   {
    return secondBendsLow ? 1 : -1;
   }
   if(secondStraight)
   {
    return firstBendsLow ? -1 : 1;
   }
   // Between two bent edges, the one that bends low comes first.
   if(firstBendsLow && !secondBendsLow)
   {
    return -1;
   }
   if(!firstBendsLow && secondBendsLow)
   {
    return 1;
   }
   // When both bend the same way, low-bending edges with the smaller bend distance come first, and
   // the others with the larger distance first. For example, two high-bending edges with distances
   // 3 and 5 return 1, so the edge at 3 sorts after the one at 5.
   firstDistance = DistanceToNode(firstNext, firstVertical);
   secondDistance = DistanceToNode(secondNext, secondVertical);
   if(firstBendsLow)
   {
    if(firstDistance<secondDistance)
    {
     return -1;
    }
    if(firstDistance>secondDistance)
    {
     return 1;
    }
    return 0;
   }
   if(secondDistance<firstDistance)
   {
    return -1;
   }
   if(secondDistance>firstDistance)
   {
    return 1;
   }
   return 0;
  }
  /// <summary>
  /// Vertical segments measure along Y against layout.Q(node) through RV.C; horizontal segments use
  /// the absolute bt gap to layout.l(node).
  /// </summary>
  private double DistanceToNode(Yb point, bool vertical)
  {
   if(vertical)
   {
    return RV.C(point.Y - layout.Q(node), '²', 158);
   }
   return Math.Abs(point.bt - layout.l(node));
  }
  /// <summary>
  /// When the first segment's bt change is smaller than its Y change, both compared through RV.C,
  /// the test looks at bt, otherwise at Y; a third point on or below the bend on that axis counts
  /// as low.
  /// </summary>
  private bool BendsTowardLower(Yb start, Yb bend, Yb end)
  {
   if(RV.C(start.bt - bend.bt, '͝', 881) < RV.C(start.Y - bend.Y, 'Έ', 932))
   {
    return end.bt <= bend.bt;
   }
   return end.Y <= bend.Y;
  }
  /// <summary>
  /// True when RV.C of the bt change is smaller than the absolute Y change.
  /// </summary>
  private bool IsVertical(Yb start, Yb end)
  {
   return RV.C(start.bt - end.bt, 'ɰ', 604) < Math.Abs(start.Y - end.Y);
  }
 }
}
