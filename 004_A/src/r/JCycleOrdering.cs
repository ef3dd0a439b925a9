/*
 * Keeps Link objects in a circular doubly linked list built around a sentinel cell, and supports
 * the surrounding ordering code with iterators, comparers and a value store. A Link records a
 * source and a target and remembers the LinkCell that holds it, so marking a link also drops it
 * from its list. TreeOrdering and ArrayTreeOrdering hand out read-only iterators over edges and
 * nodes. ArrayTreeOrdering walks its Nodes array when that array is set and otherwise falls back
 * to the base walk. The comparers rank edges or points for sorting, and NodeValueProvider stores
 * values keyed by tK nodes.
 */
namespace r {
  using System;
  using System.Collections;
  using zaldaNia.jalsaTro.Algorithms;

  /// <summary>
  /// The sentinel Head carries null data and is never removed, so inserts and removals at either
  /// end need no null checks; an empty list is just the sentinel pointing at itself.
  /// </summary>
  internal sealed class LinkList {
    internal LinkCell Head;

    internal LinkList() {
      // Self-links make First and Last both return Head on an empty list, which is what IsEmpty
      // and the iterator test against.
      Head = new LinkCell(null, null, null);
      Head.SetNext(Head);
      Head.SetPrev(Head);
    }

    internal bool IsEmpty() {
      return Head.GetNext() == Head;
    }

    public tG Iterator() {
      return new LinkIterator(this);
    }

    internal LinkCell AddLast(Link link) {
      // Head.Prev is the last cell, so inserting after it appends; on an empty list Head.Prev is
      // Head, and the new cell lands directly after the sentinel.
      return Head.Prev.InsertDataAfter(link);
    }

    internal void AddLast(LinkCell cell) {
      Head.Prev.InsertAfter(cell);
    }

    internal LinkCell AddFirst(Link link) {
      return Head.InsertDataAfter(link);
    }

    internal void AddFirst(LinkCell cell) {
      Head.InsertAfter(cell);
    }

    internal void Append(LinkList list) {
      // Cells are moved rather than copied: the argument's sentinel still points at the spliced
      // cells, so that list no longer stands on its own afterwards.
      Last().InsertListAfter(list);
    }

    internal void Prepend(LinkList list) {
      Head.InsertListAfter(list);
    }

    internal void AppendReversed(LinkList list) {
      // The argument is reversed in place before splicing, so the caller's list object is altered
      // too.
      list.Reverse();
      this.Append(list);
    }

    internal void PrependReversed(LinkList list) {
      list.Reverse();
      Prepend(list);
    }

    internal LinkCell First() {
      return Head.Next;
    }

    internal LinkCell Last() {
      return Head.Prev;
    }

    internal Link RemoveFirst() {
      // Comparing against the sentinel is the empty test; on an empty list this throws instead of
      // returning the sentinel's null data.
      LinkCell cell = Head.Next;
      if (cell != Head) {
        Link link = cell.GetData();
        cell.Unlink();
        return link;
      }
      else
        throw new System.Exception("List is empty! Cannot remove any elements!");
    }

    internal Link RemoveLast() {
      LinkCell cell = Head.Prev;
      if (cell != Head) {
        Link link = cell.GetData();
        cell.Unlink();
        return link;
      }
      else
        throw new System.Exception("List is empty! Cannot remove any elements!");
    }

    internal Link PeekFirst() {
      // Unlike RemoveFirst, peeking an empty list does not throw; it returns the sentinel's null
      // data.
      return Head.Next.GetData();
    }

    internal Link PeekLast() {
      return Head.Prev.GetData();
    }

    /// <summary>
    /// Swaps Next and Prev on every cell, the sentinel included; after the swap GetPrev holds the
    /// old Next, so the loop still advances in the original order. Example Head,A,B: Head gets
    /// Next=B and Prev=A, then A gets Next=Head and Prev=B, then B gets Next=A and Prev=Head, so
    /// the list reads Head,B,A.
    /// </summary>
    internal void Reverse() {
      LinkCell next = null;
      LinkCell cell = Head;
      do {
        next = cell.GetNext();
        cell.SetNext(cell.GetPrev());
        cell.SetPrev(next);
        cell = cell.GetPrev();
      } while (cell != Head);
    }

    public override System.String ToString() {
      System.String text = "[";
      tG iterator = Iterator();
      while (iterator.C) {
        if (CC.x<string, string>(text, "[", 800, 816))
          text = YEE.I<string, string>(text, ", ", 661, 760);
        text = tK.bA.i<string, string, string, string>(text, "(", ti.r<object>(iterator.d(), 318, 273), ")", 774, 890);
      }
      return text + "]";
    }

    /// <summary>
    /// Starts on the sentinel, so each d call first advances and then returns data, and C is false
    /// once the next cell is the sentinel again.
    /// </summary>
    private sealed class LinkIterator : tG {
      internal LinkCell current;
      private readonly LinkList list;

      public LinkIterator(LinkList list) {
        this.list = list;
        current = this.list.Head;
      }

      public bool C {
        get {
          return current.Next != list.Head;
        }
      }


      public System.Object d() {
        current = current.Next;
        return current.GetData();
      }

      public void n() {
        // Stepping back to the predecessor after unlinking lets the next d call continue with the
        // cell that followed the removed one.
        LinkCell previous = current.Prev;
        current.Unlink();
        current = previous;
      }
    }
  }

  internal sealed class LinkCell {
    internal Link Data;
    internal LinkCell Next;
    internal LinkCell Prev;

    internal LinkCell(Link data, LinkCell next, LinkCell prev) {
      Data = data;
      Next = next;
      Prev = prev;
    }

    internal Link GetData() {
      return Data;
    }

    internal void SetNext(LinkCell cell) {
      Next = cell;
    }

    internal void SetPrev(LinkCell cell) {
      Prev = cell;
    }

    internal LinkCell GetNext() {
      return Next;
    }

    internal LinkCell GetPrev() {
      return Prev;
    }

    /// <summary>
    /// Only the neighbours are rewired; this cell keeps its own Next and Prev values.
    /// </summary>
    internal void Unlink() {
      Next.SetPrev(Prev);
      Prev.SetNext(Next);
    }

    /// <summary>
    /// The new cell takes its links from Next before Next is overwritten; reversing these steps
    /// would lose the old successor.
    /// </summary>
    internal void InsertAfter(LinkCell cell) {
      cell.SetNext(Next);
      cell.SetPrev(this);
      Next.SetPrev(cell);
      SetNext(cell);
    }

    internal void InsertListAfter(LinkList list) {
      // An empty list is skipped, because its First and Last are its own sentinel, which must not
      // be spliced in.
      if (!list.IsEmpty()) {
        Next.SetPrev(list.Last());
        list.Last().SetNext(Next);
        SetNext(list.First());
        list.First().SetPrev(this);
      }
    }

    internal LinkCell InsertDataAfter(Link data) {
      // The constructor already sets the new cell's own links, so only the two neighbours need
      // updating.
      LinkCell cell = new LinkCell(data, Next, this);
      Next.SetPrev(cell);
      SetNext(cell);
      return cell;
    }
  }

  /// <summary>
  /// The cell field ties a link to its list position so that Mark can unlink it without a search.
  /// </summary>
  internal sealed class Link : YiR {
    private Yiw source;
    private Yiw target;
    private LinkCell cell;
    private bool marked;

    internal Link(Yiw source, Yiw target) {
      this.source = source;
      this.target = target;
    }

    public override System.String ToString() {
      if (v != null)
        return "" + LJ() + "^" + target.LJ() + ": " + ti.r<object>(v, 331, 356);
      else
        return "" + LJ() + "^" + target.LJ();
    }

    internal override string LF() {
      return YiC.i<object, System.Object, System.Object>(LJ(), "^", target.LJ(), 'ɜ', 519);
    }

    internal override Yiw LM() {
      return source;
    }

    internal Yiw GetTarget() {
      return target;
    }

    internal void Release() {
      v.s();
      if (target != null)
        target.BS().t();
    }

    /// <summary>
    /// Clearing cell after unlinking means a second Mark does not unlink again.
    /// </summary>
    internal void Mark() {
      marked = true;
      if (cell != null)
        cell.Unlink();
      cell = null;
    }

    /// <summary>
    /// Only the flag is reset; the link is not put back into any list, so SetCell must be called
    /// again if it is re-added.
    /// </summary>
    internal void Unmark() {
      marked = false;
    }

    internal void SetCell(LinkCell cell) {
      this.cell = cell;
    }

    internal override int LJ() {
      return source.LJ();
    }

    internal bool IsTargetBelow(int value) {
      return target.BI() < value;
    }

    internal bool IsTargetAt(int value) {
      return target.BI() == value;
    }

    internal override bool LS() {
      return marked;
    }
  }

  /// <summary>
  /// The weight is mutable through SetWeight, and Lb reports its current value.
  /// </summary>
  internal sealed class WeightedPair : Yii {
    internal int weight;

    public WeightedPair(YiR first, YiR second, int weight) : base(first, second) {
      this.weight = weight;
    }

    internal override int Lb() {
      return weight;
    }

    internal void SetWeight(int weight) {
      this.weight = weight;
    }

    internal override bool Lu() {
      return true;
    }

    internal override bool Lg() {
      return false;
    }
  }

  /// <summary>
  /// The edge and node iterators are read-only, and their n methods throw NotSupportedException.
  /// </summary>
  internal class TreeOrdering : Yis {

    internal TreeOrdering() {
    }

    internal TreeOrdering(Graph graph) : base(graph) {
    }

    protected override void Ly() {
    }

    internal override tG Ah(tK node) {
      return new EdgeIterator(node);
    }

    internal override tG LX() {
      return new NodeIterator(this);
    }

    private sealed class EdgeIterator : tG {
      internal tY cursor;
      private readonly tK node;

      public EdgeIterator(tK node) {
        this.node = node;
        cursor = node.SB();
      }

      public bool C {
        get {
          return cursor.I;
        }
      }


      /// <summary>
      /// The current element is read before the cursor advances, so each call returns one element
      /// and moves past it.
      /// </summary>
      public System.Object d() {
        Yz edge = cursor.C;
        cursor.X();
        return edge;
      }

      public void n() {
        throw new System.NotSupportedException(
          "You cannot remove an element" +
                 " from a tree ordering!");
      }
    }

    private sealed class NodeIterator : tG {
      internal tE cursor;
      private readonly TreeOrdering ordering;

      public NodeIterator(TreeOrdering ordering) {
        this.ordering = ordering;
        cursor = this.ordering.M.xh();
      }

      public bool C {
        get {
          return cursor.I;
        }
      }


      public System.Object d() {
        tK node = cursor.J;
        cursor.X();
        return node;
      }

      public void n() {
        throw new System.NotSupportedException(
          "You cannot remove an element" +
                 " from a tree ordering!");
      }
    }
  }

  /// <summary>
  /// A null Nodes array makes LX fall back to the inherited node iterator.
  /// </summary>
  internal sealed class ArrayTreeOrdering : TreeOrdering {
    internal tK[] Nodes;

    public ArrayTreeOrdering() {
      Nodes = null;
    }

    protected override void Ly() {
    }

    internal override tG LX() {
      if (Nodes == null) {
        return base.LX();
      } else {
        return new ArrayIterator(this);
      }
    }

    private sealed class ArrayIterator : tG {

      internal int index;

      private readonly ArrayTreeOrdering ordering;

      public ArrayIterator(ArrayTreeOrdering ordering) {
        this.ordering = ordering;
        index = 0;
      }

      public bool C {
        get {
          return index < this.ordering.Nodes.Length;
        }
      }


      public System.Object d() {
        // Incrementing first and then reading index - 1 returns the element at the old index: with
        // index 0 it returns Nodes[0] and leaves index at 1.
        index++;
        return this.ordering.Nodes[index - 1];
      }

      /// <summary>
      /// Removal is silently ignored here, unlike the base iterators, which throw.
      /// </summary>
      public void n() {
      }
    }
  }

  internal sealed partial class PortConstraintComparer : System.Collections.IComparer {
    private tx layout;
    private Ea provider;

    public PortConstraintComparer(tx layout, Ea provider) {
      this.layout = layout;
      this.provider = provider;
    }

    /// <summary>
    /// Both arguments are cast to Yz, so any other object type raises InvalidCastException.
    /// </summary>
    public int Compare(object first, object second) {
      return YM.v(l((Yz) first), l((Yz) second));
    }

    /// <summary>
    /// A null or empty constraint set yields 0. Otherwise each constraint starts at -16 when its C
    /// flag is set and at -4 when it is not, and gains 1 for each of the four Eh checks it
    /// satisfies; for example, C set with two checks true gives -14, which is then folded into the
    /// running result.
    /// </summary>
    private int ComputePriority(tf constraints) {
      int result = 0;
      if (constraints != null && !constraints.W)
        for (tG cursor = constraints.O(); cursor.C; ) {
          Eq constraint = (Eq) cursor.d();
          int priority;
          if (constraint.C)
            priority = -16;
          else
            priority = -4;
          if (constraint.t(Eh.C))
            priority++;
          if (constraint.t(Eh.S))
            priority++;
          if (constraint.t(Eh.t))
            priority++;
          if (constraint.t(Eh.E))
            priority++;
          result = YwM.C(priority, result, 944, 1001);
        }
      return result;
    }
  }

  internal sealed partial class NeighborComparer : System.Collections.IComparer {
    internal tx layout;
    internal tK node;

    public NeighborComparer(tx layout, tK node) {
      this.layout = layout;
      this.node = node;
    }

    /// <summary>
    /// The primary offset works on the T coordinate against layout.q(node); the secondary one is
    /// the absolute difference of be against layout.l(node).
    /// </summary>
    private double GetOffset(YN point, bool primary) {
      if (primary)
        return Rq.J(point.T - layout.q(node), 331, 346);
      else
        return System.Math.Abs(point.be - layout.l(node));
    }

    /// <summary>
    /// Which axis decides the answer depends on how the origin-to-reference differences compare: be
    /// is tested when the first measure is smaller, and T otherwise.
    /// </summary>
    private bool IsNotBeyond(YN origin, YN reference, YN candidate) {
      if (Rq.J(origin.be - reference.be, 33, 48) < Rq.J(origin.T - reference.T, 211, 194))
        return candidate.be <= reference.be;
      else
        return candidate.T <= reference.T;
    }

    private bool IsSteeper(YN first, YN second) {
      return Rq.J(first.be - second.be, 504, 489) < System.Math.Abs(first.T - second.T);
    }

    /// <summary>
    /// The state loop starts at 2, which hits the default branch, resets count and moves to state
    /// 8. State 8 loads the document from the stream when the key expression is zero; otherwise the
    /// next state is taken from a table entry.
    /// </summary>
    internal static void Load<TDocument, TStream>(TDocument document, TStream stream, System.Int16 key1, System.Int16 key2) where TDocument : System.Xml.XmlDocument where TStream : System.IO.Stream {
      int count = 0;
      int[] table = Cx.Oh;
      int state = 2;

      while (state != 6) {
        switch (state) {
        case 0:
        case 5:
          state = 8;
          break;
        case 1:
          state = 6;
          break;
        case 3:
          count++;
          state = 6;
          break;
        case 4:
          state = table[151] - 48951;
          break;
        case 7:
        case 9:
          document.Load(stream);
          count++;
          state = 6;
          break;
        case 8:
          state = (((key2 ^ key1) - 104) ^ count) == 0 ? 9 : 4;
          break;
        default:
          count = 0;
          state = 8;
          break;
        }
      }

      YNh.OS[171] = (char)(YNh.OS[171] + YRz.K[5] & 69);
    }
  }

  /// <summary>
  /// Any tK key is reported as accepted whether or not a value has been stored for it; g simply
  /// looks the key up in the EL store.
  /// </summary>
  internal sealed class NodeValueProvider : Et {
    private EL values;

    public NodeValueProvider() {
      values = new EL();
    }

    public override bool kO(System.Object key) {
      if (key is tK)
        return true;
      else
        return false;
    }

    public override System.Object g(System.Object key) {
      return values.kP(key);
    }

    public void Set(tK node, System.Object value) {
      values.A(node, value);
    }
  }
}
