/*
 * Computes tree layouts by merging subtree contours, plus helpers used around such layouts. Fxu.MS
 * checks the graph with MD first. It then builds per-node TLy records in the nodeData map by a
 * postorder contour merge (ComputeContours) and turns the stored offsets into positions top-down
 * (AssignCoordinates). The map is taken from the graph before the layout and handed back to
 * layoutGraph.ww afterwards. Fxc wraps another layout manager, passes its results through, and
 * fits a group node to the union of the other nodes' boxes plus insets. FxA views a rectangle
 * under a layout direction, FxW maps edges and constraint flags to Jq values and categories, and
 * FxJ gives collections content-based equality, hashing and bulk removal.
 */
using System;
using System.Collections;

// ReSharper disable InconsistentNaming

namespace l
{
  /// <summary>
  /// Calculates x-coordinates for a tree by combining the contours of its subtrees.
  /// </summary>
  internal sealed partial class Fxu : pK
  {
    /// <summary>
    /// Built from the graph at the start of MS; supplies the root and the X test that stops
    /// ComputeContours from descending.
    /// </summary>
    private FgM treeInfo;
    private uM graph;

    private IComparer comparer;
    /// <summary>
    /// Per-node map holding each node's TLy; ComputeContours fills it in postorder and
    /// AssignChildCoordinates reads the offsets back.
    /// </summary>
    private uc nodeData;

    private int orientation;
    private int mode;
    /// <summary>
    /// Gap that ComputeContours keeps between neighbouring subtrees at their closest depth; default
    /// 20.
    /// </summary>
    private double horizontalDistance = 20;
    private double verticalDistance = 40;

    public Fxu()
    {
      // The comparer defaults to an FxY instance; setting it to null through a(IComparer) makes
      // SortChildren do nothing.
      comparer = new FxY();
    }

    /// <summary>
    /// returns our node order comparator
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public IComparer f()
    {
      return comparer;
    }

    /// <summary>
    /// sets our node order comparator to the specified value
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void a(IComparer value)
    {
      comparer = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int e()
    {
      return mode;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(int value)
    {
      mode = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int c()
    {
      return orientation;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void b(int value)
    {
      orientation = value;
    }

    /// <summary>
    /// returns the minimum distance we have to leave between two nodes
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public double d()
    {
      return horizontalDistance;
    }

    /// <summary>
    /// sets the minimum distance to leave between two nodes
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void a(double value)
    {
      horizontalDistance = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double b()
    {
      return verticalDistance;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void b(double value)
    {
      verticalDistance = value;
    }

    /// <summary>
    /// checks whether the graph is a tree
    /// </summary>
    public override bool MD(uM layoutGraph)
    {
      return Or.s(layoutGraph);
    }

    /// <summary>
    /// executes the algorithm
    /// </summary>
    public override void MS(uM layoutGraph)
    {
      // The check runs before any field or edge is touched, so a rejected graph leaves everything
      // as it was.
      if (!MD(layoutGraph))
      {
        throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
      }

      // Edges returned by Or.y are handed back one by one to layoutGraph.g in the loop at the end,
      // which runs even when the layout steps are skipped.
      uW reversedEdges = Or.y(layoutGraph);
      graph = layoutGraph;
      treeInfo = new FgM(layoutGraph);
      Au.Q(layoutGraph);
      nodeData = layoutGraph.OK();

      // When layoutGraph.p is true only the coordinate steps are skipped; the edge loop and the
      // map release still run.
      if (!layoutGraph.p)
      {
        // Order matters: children are ordered before contours are built, and nodeData must be
        // filled by ComputeContours before AssignCoordinates reads offsets from it.
        SortChildren();
        uA root = treeInfo.b();
        ComputeContours(root);
        AssignCoordinates(treeInfo);
        this.l(treeInfo);
      }

      while (!reversedEdges.t)
      {
        Fz edge = reversedEdges.E();
        Au.P(layoutGraph.xC(edge));
        layoutGraph.g(edge);
      }

      layoutGraph.ww(nodeData);
    }

    private void SortChildren()
    {
      if (comparer != null)
      {
        // Applies comparer through it.t.i to each node yielded by graph.OF().
        for (uY it = graph.OF(); it.l; it.D())
        {
          it.t.i(comparer);
        }
      }
    }

    private Ft[] BuildLayers(FgM info)
    {
      // One bucket per unit of info.c(); CollectLayers indexes buckets by depth, so info.c() must
      // exceed the deepest level or an IndexOutOfRangeException follows.
      Ft[] partes = new Ft[info.c()];
      int i;
      for (i = 0; i < partes.Length; ++i)
      {
        partes[i] = new Ft();
      }
      info.b();
      CollectLayers(info.b(), 0, partes);
      return partes;
    }

    private void CollectLayers(uA node, int level, Ft[] layer)
    {
      // Preorder: a node is appended to its depth's bucket before its successors are visited, so
      // each bucket lists nodes in successor order.
      layer[level].P(node);
      uY psucc = node.R();
      while (psucc.l)
      {
        CollectLayers(psucc.t, level + 1, layer);
        psucc.D();
      }
    }

    /// <summary>
    /// Determines the position of the root node and an initial layout for the sub
    /// trees.
    /// </summary>
    /// <param name="info"> </param>
    private void AssignCoordinates(FgM info)
    {
      uA root = info.b();
      // The root is put at 0 in the first coordinate and keeps its graph.E value; every other node
      // is placed relative to it.
      graph.W(root, 0, graph.E(root));
      AssignChildCoordinates(root);
    }

    private void AssignChildCoordinates(uA node)
    {
      uY psucc = node.R();
      while (psucc.l)
      {
        uA child = psucc.t;
        Fxu.TLy childNode = (Fxu.TLy) nodeData.U(child);
        // A child's first coordinate is its parent's graph.J plus the offset ComputeContours
        // stored; this preorder recursion places the parent before its children read it.
        graph.W(child, graph.J(node) + childNode.offset, graph.E(child));
        AssignChildCoordinates(child);
        psucc.D();
      }
    }

    /// <summary>
    /// Walks the nodes of a tree in postorder and merges the contours of the sub trees.
    /// Whenever two contours overlap, the later sub tree is shifted apart so that both
    /// keep <tt>horizontalDistance</tt>. Finally the children are centered below
    /// their parent.
    /// </summary>
    /// <param name="parent"> The actual parent node </param>
    private void ComputeContours(uA parent)
    {
      // Nodes for which treeInfo.X holds get a contour pair with one entry each (half of graph.w,
      // offset 0) and are not descended into.
      if (treeInfo.X(parent))
      {
        nodeData.S(parent, new Fxu.TLy(this, parent));
        return;
      }

      // Here at least one successor is expected, since the first child is taken before the
      // iterator's l is checked.
      uY computer = parent.R();
      uA firstChild = computer.t;
      computer.D();
      ComputeContours(firstChild);
      Fxu.TLy cNode = (Fxu.TLy) nodeData.U(firstChild);

      // result starts with the first child's contour objects (shared, not copied); offset 0 makes
      // the first child the reference that later siblings are measured from.
      Fxu.TLy result = new Fxu.TLy(this, cNode.v, cNode.N, 0);

      // With a single child no merge or centring is needed: the parent entry is added to both
      // contours and the child keeps offset 0.
      if (!computer.l)
      {
        result.v.j(new Fxu.TLU(graph.w(parent)/2, 0));
        result.N.j(new Fxu.TLU(graph.w(parent)/2, 0));
        nodeData.S(parent, result);
        return;
      }

      while (computer.l)
      {
        uA nextChild = computer.t;
        computer.D();
        ComputeContours(nextChild);
        cNode = (Fxu.TLy) nodeData.U(nextChild);

        // Entries hold offsets relative to the entry above, so the walk sums them: rightWidth
        // tracks the merged right contour, and leftWidth tracks the new subtree's left contour in
        // its own frame.
        Fp rContour = result.N.o();
        Fp lContour = cNode.v.o();

        // Start value folded through Fec.O; the walk only goes as deep as the shallower of the two
        // contours.
        double minDistance = Int32.MaxValue;
        double leftWidth = 0;
        double rightWidth = 0;

        while (rContour.l && lContour.l)
        {
          Fxu.TLU r = (Fxu.TLU) rContour.C;
          rContour.D();
          Fxu.TLU lPoint = (Fxu.TLU) lContour.C;
          lContour.D();
          rightWidth += r.offset;
          leftWidth += lPoint.offset;
          // Example at one depth: rightWidth 40, leftWidth 0, half widths 15 and 10 give 0 - 40 -
          // 15 - 10 = -65, the space between the two boxes if the new subtree had offset 0.
          minDistance = Fec.O(minDistance, leftWidth - rightWidth - r.halfWidth - lPoint.halfWidth, 'Α', 905);
        }

        // With minDistance -65 and horizontalDistance 20 the offset is 85, so the closest pair
        // ends 20 apart. It is measured from the first child, because rightWidth already includes
        // earlier siblings' offsets through the merged right contour's first entry.
        cNode.offset = horizontalDistance - minDistance;
        // Moves leftWidth into the merged frame so that the left-side extension below chains
        // correctly.
        leftWidth += cNode.offset;
        Fxu.TLU first = (Fxu.TLU) cNode.N.M;
        // The subtree's right contour carries its offset in its first entry, so summing that
        // contour gives positions in the merged frame; the next sibling's merge relies on this.
        first.offset = cNode.offset;

        // At most one branch runs, since the walk stopped when a contour ran out. The first
        // appended entry gets a shift that bridges the position reached so far to the end of the
        // contour being extended; later entries keep their relative offsets, so shift is reset to
        // 0.
        if (rContour.l)
        {
          // the right contour of the merged trees reaches deeper
          double shift = rightWidth - SumOffsets(cNode.N);
          while (rContour.l)
          {
            Fxu.TLU r = (Fxu.TLU) rContour.C;
            rContour.D();
            cNode.N.P(new Fxu.TLU(r.halfWidth, r.offset + shift));
            shift = 0;
          }
        }
        else if (lContour.l)
        {
          // the left contour of the new sub tree reaches deeper
          double shift = leftWidth - SumOffsets(result.v);
          // The same bridging happens on the left: result.v is extended with the new subtree's
          // deeper entries, shifted by where its left edge ended in the merged frame.
          while (lContour.l)
          {
            Fxu.TLU lPoint = (Fxu.TLU) lContour.C;
            lContour.D();
            result.v.P(new Fxu.TLU(lPoint.halfWidth, lPoint.offset + shift));
            shift = 0;
          }
        }

        // The merged right contour is now the newest sibling's object, so later edits to that
        // child's N, including centring, also show in result.N.
        result.N = cNode.N;
      }

      nodeData.S(parent, result);

      // center the children below the parent
      double delta = -cNode.offset/2.0;
      // cNode is the last child, whose offset spans from the first to the last child; shifting
      // every child by minus half of it centres the row, e.g. offsets 0, 45, 90 become -45, 0, 45.
      // Each child's first contour entries get the same shift.
      computer = parent.R();
      while (computer.l)
      {
        uA child = computer.t;
        computer.D();

        Fxu.TLy childNode = (Fxu.TLy) nodeData.U(child);
        childNode.offset += delta;
        Fxu.TLU cte = (Fxu.TLU) childNode.N.M;
        cte.offset += delta;
        cte = (Fxu.TLU) childNode.v.M;
        cte.offset += delta;
      }

      // The parent's entries are added after the centring loop, so the delta lands only on the
      // children's entries.
      result.v.j(new Fxu.TLU(graph.w(parent)/2, 0));
      result.N.j(new Fxu.TLU(graph.w(parent)/2, 0));
    }

    private double SumOffsets(Ft contour)
    {
      // Returns the accumulated offset from the first to the last entry; an empty contour gives 0.
      double offset = 0;
      Fp it = contour.o();
      while (it.l)
      {
        Fxu.TLU xVal = (Fxu.TLU) it.C;
        offset += xVal.offset;
        it.D();
      }
      return offset;
    }

    /// <summary>
    /// One contour entry: the half width at that depth and the centre's offset relative to the
    /// entry above it in the same contour.
    /// </summary>
    internal sealed class TLU
    {
      internal double halfWidth;
      internal double offset;

      internal TLU(double halfWidth, double offset)
      {
        this.halfWidth = halfWidth;
        this.offset = offset;
      }

      public override string ToString()
      {
        return "{offset:" + offset + " hw:" + halfWidth + "}";
      }
    }

    /// <summary>
    /// Container class that represents a node.
    /// </summary>
    internal sealed partial class TLy
    {
      /// <summary>
      /// The offset is relative to the first sibling until the parent's centring step, and relative
      /// to the parent afterwards.
      /// </summary>
      internal double offset; //the lateral offset
      private readonly Fxu owner;

      internal TLy(Fxu outerInstance) : this(outerInstance, new Ft(), new Ft(), 0.0)
      {
      }

      /// <summary>
      /// Each contour gets its own TLU, so adjusting one contour's first entry leaves the other
      /// untouched, which ComputeContours relies on.
      /// </summary>
      internal TLy(Fxu outerInstance, uA aNode) : this(outerInstance)
      {
        Fxu.TLU leftContourPoint = new Fxu.TLU(owner.graph.w(aNode)/2, 0);
        v.j(leftContourPoint);
        Fxu.TLU rightContourPoint = new Fxu.TLU(owner.graph.w(aNode)/2, 0);
        N.j(rightContourPoint);
      }

      /// <summary>
      /// Keeps the given contour objects as they are, without copying.
      /// </summary>
      internal TLy(Fxu outerInstance, Ft startContour, Ft endContour, double offset)
      {
        this.owner = outerInstance;
        this.v = startContour;
        this.N = endContour;
        this.offset = offset;
      }

      public override string ToString()
      {
        return "offset=" + offset;
      }
    }
  }


  public partial class FxY : IComparer, Fr.TP
  {
    internal static object M<T0>(T0 source, int index, short seed1, int seed2)
    {
      object result = null;
      int inner = 0, outer = 0;
      int counter = 0;
      byte[] table1 = Fvl.WL;
      byte[] table2 = Kq.S;
      char[] table3 = Fci.C;
      int[] table4 = pg.WF.Wf;
      int state = 3;
      // Transitions come from table entries and from seed1, seed2 and counter. Only state 9 reads
      // source, taking element index through Array.GetValue after a cast to Array, and state 4
      // returns result.
      while (true)
      {
        switch (state)
        {
          case 0:
            counter++;
            inner = 10;
            outer = 180;
            state = 1620 > outer - inner*9 ? 4 : 1;
            break;
          case 1:
          case 10:
            state = 6;
            break;
          case 3:
          case 5:
          case 8:
            counter = 0;
            state = table1[305] - 141;
            break;
          case 4:
            return result;
          case 6:
            state = ((seed2 ^ seed1) - 88 ^ counter) == 0 ? table3[90] - 62850 : table2[64];
            break;
          case 7:
            state = 1620 > outer - inner*9 ? 4 : 1;
            break;
          case 9:
            result = ((Array) (object) source).GetValue(index);
            state = 0;
            break;
          case 11:
            result = null;
            state = table4[51] - 36471;
            break;
          default:
            state = 3;
            break;
        }
      }
    }
  }


  internal sealed partial class Fxc : qz
  {
    /// <summary>
    /// The wrapped manager; j, AF and xk forward to it.
    /// </summary>
    private qz delegateManager;
    private uv insets;
    private uA groupNode;
    /// <summary>
    /// Node to qM.Fg layout map, read by LayoutOf when RelativePosition climbs the chain.
    /// </summary>
    private uc layouts;
    /// <summary>
    /// Written in j with groupNode mapped to node, and read in ComputeBounds for nodes whose N is
    /// null.
    /// </summary>
    private uc parents;
    /// <summary>
    /// When wrapping another Fxc, its a() is taken; since that one was resolved the same way,
    /// nested wrappers share one base manager.
    /// </summary>
    private qz baseManager;

    public Fxc(qz physicalManager, uA start, uu pi, uc layerer, uc assignment, uv layerConstraintFactory)
    {
      delegateManager = physicalManager;
      groupNode = start;
      layouts = layerer;
      p = pi;
      parents = assignment;

      if (physicalManager is Fxc)
      {
        baseManager = ((Fxc) physicalManager).a();
      }
      else
      {
        baseManager = physicalManager;
      }

      if (layerConstraintFactory == null)
      {
        // Null becomes an all-zero uv, so ComputeBounds can add the insets unconditionally.
        insets = new uv(0, 0, 0, 0);
      }
      else
      {
        insets = layerConstraintFactory;
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public qz a()
    {
      return baseManager;
    }

    public void AF(uA node, uz visitor)
    {
      delegateManager.AF(node, visitor);
    }

    public qM.Fg j(Fs sizeCache, Fs labelSizeCache, uM graph, uA node, qs info)
    {
      qM.Fg nodeLayout = delegateManager.j(sizeCache, labelSizeCache, graph, node, info);
      // ComputeBounds runs before parents is updated below, so it sees mappings from earlier calls
      // only. The delegate's h and F serve as the start node's position.
      Fb r = ComputeBounds(graph, node, nodeLayout); //RectD, representing the subtree-boundary
      nodeLayout.E(r.f, r.w, ((Fq) r).l, ((Fq) r).D);
      parents.S(groupNode, node);
      // groupNode takes the box's j and v values, then the box's cm and cn less the node layout's
      // h and F.
      graph.Q(groupNode, r.j, r.v);
      graph.o(groupNode, r.cm - nodeLayout.h, r.cn - nodeLayout.F);
      return nodeLayout;
    }

    private Fb ComputeBounds(uM graph, uA node, qM.Fg result)
    {
      // Starting from null lets Union return the first box unchanged; at least one node other than
      // groupNode is needed, because bounds is dereferenced after the loop.
      Fb bounds = null; //no bounding box
      uY it = p.v();
      while (it.l)
      {
        uA current = it.t;
        if (current != groupNode)
        {
          Fc position;
          // Nodes with a non-null N are positioned by climbing toward node. Others use their entry
          // in parents, positioned the same way and combined with graph.b(current) through Fc.W.
          if (current.N != null)
          {
            position = RelativePosition(current, node, graph, result);
          }
          else
          {
            uA parent = (uA) parents.U(current);
            Fc parentPosition = RelativePosition(parent, node, graph, result); //offset of parent
            Fc rootPosition = graph.b(current);
            position = Fc.W(parentPosition, rootPosition);
          }
          bounds = Union(bounds, new Fb(position, graph.g(current)));
        }
        it.D();
      }
      // Insets widen the box on every side: box (10,10,100,50) with o, h, E and a all 5 becomes
      // (5,5,110,60).
      bounds = new Fb(bounds.f - insets.o, bounds.w - insets.h, ((Fq) bounds).l + insets.o + insets.E, ((Fq) bounds).D + insets.h + insets.a);
      return bounds;
    }


    /// <summary>
    /// calculates the position of node relative to some other
    /// node start.
    ///  </summary>
    private Fc RelativePosition(uA node, uA start, uM graph, qM.Fg cachedLayout)
    {
      // start itself sits at the cached layout's h and F.
      if (node == start)
      {
        return new Fc(cachedLayout.h, cachedLayout.F);
      } //trivial
      double x = 0, y = 0;
      // Follows .D.u links from node up to start, which must lie on that chain. For node, a, b,
      // start: a adds its D and bhn, and b, the last link below start, adds h - D and F - bhn.
      uA indexParent = node.D.u;
      while (indexParent != start)
      {
        uA next = indexParent.D.u;
        qM.Fg indexBounds = LayoutOf(indexParent);
        if (next != start)
        {
          x += indexBounds.D;
          y += indexBounds.bhn;
        }
        else
        {
          x += indexBounds.h - indexBounds.D;
          y += indexBounds.F - indexBounds.bhn;
        }
        indexParent = next;
      }
      // graph.xS(node)'s J and E are added to the sums at the end.
      YK startBounds = graph.xS(node);
      return new Fc(startBounds.J + x, startBounds.E + y);
    }

    private qM.Fg LayoutOf(uA src)
    {
      return (qM.Fg) layouts.U(src);
    }

    private Fb Union(Fb bounds1, Fb bounds0)
    {
      // Either argument may be null, in which case the other is returned. Otherwise the box spans
      // the values Fec.O and Fxi.K give for the two boxes' edges.
      if (bounds1 == null)
      {
        return bounds0;
      }
      if (bounds0 == null)
      {
        return bounds1;
      }
      double minx = Fec.O(bounds1.f, bounds0.f, 'p', 104);
      double maxx = Fxi.K(bounds1.f + ((Fq) bounds1).l, bounds0.f + ((Fq) bounds0).l, 339, 'ş');
      double miny = Fec.O(bounds1.w, bounds0.w, 'ˁ', 729);
      double maxy = Fxi.K(bounds1.w + ((Fq) bounds1).D, bounds0.w + ((Fq) bounds0).D, 280, 'Ĕ');
      return new Fb(minx, miny, maxx - minx, maxy - miny);
    }

    public rg xk(qM nm, uM graph, uA node)
    {
      return delegateManager.xk(nm, graph, node);
    }

    internal static int M<T0>(T0 value, int seed1, int seed2)
    {
      int result = 0, first = 0, second = 0;
      int counter = 0;
      char[] table1 = FOh.Q;
      byte[] table2 = FOn.We;
      int state = 2;
      // Starts in state 2, resets counter, then state 6 picks state 4 (value.GetHashCode()) when
      // ((seed2 ^ seed1) - 56) ^ counter is 0, else state 9 (1). Both paths go 3 then 0, where
      // second becomes 216 + 216*216 = 46872, which is even, so state 8 returns result. FxJ passes
      // 44 and 20, and 44 ^ 20 = 56.
      while (true)
      {
        switch (state)
        {
          case 0:
            second = first + second;
            state = second%2 != 0 ? table2[348] : 8;
            break;
          case 2:
          case 7:
            counter = 0;
            state = 6;
            break;
          case 3:
            counter++;
            first = 216;
            second = first*first;
            state = 0;
            break;
          case 4:
            result = value.GetHashCode();
            state = 3;
            break;
          case 6:
            state = ((seed2 ^ seed1) - 56 ^ counter) == 0 ? 4 : 9;
            break;
          case 8:
            return result;
          case 9:
            result = 1;
            state = 3;
            break;
          case 10:
          case 11:
            state = 6;
            break;
          default:
            state = table1[167] - 11848;
            break;
        }
      }
    }

    internal static Type Q<T0>(T0 type, short seed1, int seed2) where T0 : Type
    {
      Type result = null;
      int square = 0;
      int counter = 0;
      byte[] table1 = Fvl.WL;
      byte[] table2 = vJ.EZ.EF.YW;
      int[] table3 = FJh.Tyg.Ym;
      int[] table4 = FcO.I;
      int state = 4;
      // State 1 rewrites entry 371 of the shared static Feb.WV array each time it runs. result
      // ends up as type.GetGenericTypeDefinition() or typeof(uJ), depending on table-driven
      // transitions and the seeds.
      while (true)
      {
        switch (state)
        {
          case 0:
          case 5:
            return result;
          case 1:
            Feb.WV[371] = (byte) ((Feb.WV[371] ^ seed2) & 87);
            state = (((seed1 ^ seed2) - 93) ^ counter) == 0 ? table2[119] - 70 : table1[8] - 38;
            break;
          case 2:
          case 11:
            result = type.GetGenericTypeDefinition();
            state = 8;
            break;
          case 4:
            counter = 0;
            state = 1;
            break;
          case 6:
            state = 1;
            break;
          case 7:
          case 9:
            result = typeof (uJ);
            state = table3[61] - 27960;
            break;
          case 8:
            counter++;
            square = seed1*seed1;
            square = seed1 + square;
            state = table2[43] - 77;
            break;
          case 10:
            state = square%2 != 0 ? 1 : table4[77] - 59813;
            break;
          default:
            state = 4;
            break;
        }
      }
    }
  }


  internal sealed class FxA
  {
    private Fxg.TLQ direction;
    private YK bounds;
    private double width;
    private double height;
    /// <summary>
    /// x, y, width and height are the bounds' location and size after the direction transform, made
    /// non-negative in size by the constructor.
    /// </summary>
    private double x;
    private double y;

    internal FxA(Fxg.TLQ direction, YK bounds)
    {
      this.direction = direction;
      this.bounds = bounds;
      // Size comes from bounds.Q and bounds.l, location from bounds.J and bounds.E; each goes
      // through kU(direction), and components 0 and 1 are kept.
      Fxg.TLT size = Fxg.TLT.l(bounds.Q, bounds.l);
      Fxg.TLT sizeTr = size.kU(direction);
      width = sizeTr.u(0);
      height = sizeTr.u(1);
      Fxg.TLT location = Fxg.TLT.l(bounds.J, bounds.E);
      Fxg.TLT locationTr = location.kU(direction);
      x = locationTr.u(0);
      y = locationTr.u(1);
      // A transform may flip an axis. Then the coordinate moves to the other edge and the size is
      // negated, e.g. x 100 with width -30 becomes x 70 with width 30, so x and y end as the
      // smaller edges.
      if (width < 0)
      {
        x += width;
        width = -width;
      }
      if (height < 0)
      {
        y += height;
        height = -height;
      }
    }

    /// <summary>
    /// Returns the layout direction.
    /// </summary>
    /// <returns> the direction </returns>
    internal Fxg.TLQ l()
    {
      return direction;
    }

    /// <summary>
    /// Returns the bounds associated with this object.
    /// </summary>
    /// <returns> the bounds for some node. </returns>
    internal YK K()
    {
      return bounds;
    }

    /// <summary>
    /// Returns the coordinate of a given direction.
    /// </summary>
    /// <param name="direction"> the direction </param>
    /// <returns> the coordinate </returns>
    /// <exception cref="ArgumentException"> if the direction is unknown </exception>
    public double l(Fxg.TLT direction)
    {
      // Fcr.T matches TLT.w to y, TLT.X to y + height, TLT.D to x and TLT.cou to x + width; any
      // other value throws ArgumentException.
      if (Fcr.T<object, object>(direction, Fxg.TLT.w, 149, 229))
      {
        return a();
      }
      else if (Fcr.T<object, object>(direction, Fxg.TLT.X, 180, 196))
      {
        return a() + g();
      }
      else if (Fcr.T<object, object>(direction, Fxg.TLT.D, 152, 232))
      {
        return c();
      }
      else if (Fcr.T<object, object>(direction, Fxg.TLT.cou, 133, 245))
      {
        return c() + k();
      }
      else
      {
        throw new ArgumentException(
          "Invalid direction " + direction);
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double g()
    {
      return height;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double k()
    {
      return width;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double c()
    {
      return x;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double a()
    {
      return y;
    }

    /// <summary>
    /// i and f return the same values as c and a.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public double i()
    {
      return x;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double f()
    {
      return y;
    }

    /// <summary>
    /// j, d and e give the far edges and the horizontal centre of the normalised box.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public double j()
    {
      return x + width;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double d()
    {
      return y + height;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double e()
    {
      return x + width/2;
    }

    internal static long t(long first, long second, short seed1, char seed2)
    {
      long result = 0;
      int counter = 0;
      int upper, lower;
      byte[] table1 = Feb.WV;
      int[] table2 = rW.FN.WS;
      int[] table3 = FJh.Tyg.Ym;
      byte[] table4 = Kq.S;
      int state = 2;
      // result is either Math.Max(first, second) or 13, chosen by transitions driven by the tables
      // and the seeds; state 9 returns it.
      while (true)
      {
        switch (state)
        {
          case 1:
            result = Math.Max(first, second);
            state = 5;
            break;
          case 2:
          case 7:
            counter = 0;
            state = 8;
            break;
          case 3:
          case 6:
            state = table4[44];
            break;
          case 4:
          case 10:
            result = 13;
            state = 5;
            break;
          case 5:
            counter++;
            upper = 236;
            lower = 78;
            state = 118 < upper/2 - lower ? 8 : table3[235] - 56096;
            break;
          case 8:
            state = ((seed1 ^ seed2) - 2 ^ counter) == 0 ? table2[61] - 35661 : table1[358];
            break;
          case 9:
            return result;
          default:
            state = 7;
            break;
        }
      }
    }
  }


  internal sealed class FxW
  {
    private uA node;
    private uM graph;

    internal FxW(uA node, uM graph)
    {
      this.node = node;
      this.graph = graph;
    }

    private Jq GetRequirement(Fz ne, sbyte direction)
    {
      // isR is true when the provider stored under qM.bgt returns non-null for the edge.
      ug provider = (ug) graph.xB(qM.bgt);
      bool isR = provider.U(ne) != null;
      // Directions 0 and 2 use the Jq.N/Jq.W pair in opposite order, and 1 and 3 the Jq.v/Jq.P
      // pair; e.g. direction 2 with isR gives Jq.W. Any other value throws
      // InvalidOperationException.
      switch (direction)
      {
        case 0:
          return isR ? Jq.N : Jq.W;
        case 1:
          return isR ? Jq.v : Jq.P;
        case 2:
          return isR ? Jq.W : Jq.N;
        case 3:
          return isR ? Jq.P : Jq.v;
      }
      throw new InvalidOperationException(
        "Unknown node placer direction " +
        direction
        );
    }

    private int Classify(JF nextNode, Jq required)
    {
      // constraints.J yields 4 before any other rule is tried.
      JY constraints = nextNode.T;
      if (constraints.J)
      {
        return 4;
      }

      // isVertical and isHorizontal let the U and k flags match either member of a pair, while A
      // tests the exact requirement.
      bool isVertical = required == Jq.P || required == Jq.v;
      bool isHorizontal = required == Jq.N || required == Jq.W;

      // Rules are tried in the order 3, 2, 0, 1 and the first match wins. For example, A with Jq.N
      // and both n and w set gives 3, not 2.
      if (constraints.A && required == Jq.N && constraints.n)
      {
        return 3;
      }
      if (constraints.A && required == Jq.W && constraints.w)
      {
        return 3;
      }
      if (constraints.U && isHorizontal && constraints.n)
      {
        return 3;
      }
      if (constraints.k && isHorizontal && constraints.n)
      {
        return 3;
      }

      if (constraints.A && required == Jq.N && constraints.w)
      {
        return 2;
      }
      if (constraints.A && required == Jq.W && constraints.n)
      {
        return 2;
      }
      if (constraints.U && isHorizontal && constraints.w)
      {
        return 2;
      }
      if (constraints.k && isHorizontal && constraints.w)
      {
        return 2;
      }

      if (constraints.A && required == Jq.P && constraints.w)
      {
        return 0;
      }
      if (constraints.A && required == Jq.v && constraints.n)
      {
        return 0;
      }
      if (constraints.U && isVertical && constraints.n)
      {
        return 0;
      }
      if (constraints.k && isVertical && constraints.w)
      {
        return 0;
      }

      if (constraints.A && required == Jq.P && constraints.n)
      {
        return 1;
      }
      if (constraints.A && required == Jq.v && constraints.w)
      {
        return 1;
      }
      if (constraints.U && isVertical && constraints.w)
      {
        return 1;
      }
      if (constraints.k && isVertical && constraints.n)
      {
        return 1;
      }

      return 4;
    }

    private sealed class TLE : IComparable
    {
      internal JF wrapped;
      internal int ordinal;

      internal TLE(JF wrapped, int ordinal)
      {
        this.wrapped = wrapped;
        this.ordinal = ordinal;
      }

      /// <summary>
      /// Ranks by the wrapped node's T flags: s gives -1, else Q gives 0, else 1. The result is the
      /// rank difference (-2 to 2); ordinal is not consulted, and a non-TLE argument fails the
      /// cast.
      /// </summary>
      public int CompareTo(object other)
      {
        TLE otherMe = (TLE) other;

        JY cCst = wrapped.T;
        JY oCst = otherMe.wrapped.T;

        int lftOfLft = cCst.s
          ? -1
          : (cCst.Q ? 0 : 1);

        int rgtOfLft = oCst.s
          ? -1
          : (oCst.Q ? 0 : 1);

        var result = lftOfLft - rgtOfLft;
        return result;
      }
    }
  }


  internal abstract class FxJ : ub, Yc
  {
    /// <summary>
    /// Reference identity returns true at once. Otherwise other must be Yc; it is then cast to un,
    /// must report the same count through l, and the element check is left to A.
    /// </summary>
    public override bool Equals(object other)
    {
      if (other == (object) this)
      {
        return true;
      }
      if (other is Yc)
      {
        un that = (un) other;
        if (that.l != get_Count())
        {
          return false;
        }
        return A(that);
      }
      return false;
    }

    public override int GetHashCode()
    {
      // Adds each element's Fxc.M value to 23. A sum does not depend on iteration order, so
      // collections with the same elements hash alike, and in an unchecked context it wraps on
      // overflow.
      int hash = 23;
      up iter = x();
      while (iter.J)
      {
        object o = iter.M();
        hash += Fxc.M<object>(o, 44, 20);
      }
      return hash;
    }


    public override bool x(un coll)
    {
      bool modified = false;
      // Iterates the smaller side: with 3 elements here and 10 in coll, it tests each own element
      // against coll and removes matches through iter.e(). Otherwise it calls Remove for each
      // element of coll, and modified becomes true once coll yields any element.
      if (get_Count() < coll.l)
      {
        up iter = x();
        while (iter.J)
        {
          object o = iter.M();
          if (coll.Contains(o))
          {
            iter.e();
            modified = true;
          }
        }
      }
      else
      {
        up iter = coll.x();
        while (iter.J)
        {
          object o = iter.M();
          Remove(o);
          modified = true;
        }
      }
      return modified;
    }


    protected FxJ()
    {
    }
  }
}
