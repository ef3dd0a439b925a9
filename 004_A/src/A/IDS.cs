/*
 * Extends the force model OAS so that nodes stay inside the cells of a partition grid. One
 * GridSupport object holds the shared grid state. GridBuilder.TE creates the grid and one extra
 * node per border, and GridBuilder.CE wraps those nodes as ColumnBorder and RowBorder objects and
 * records each other node's cell span. BorderArranger.CE repairs the border order and clamps
 * nodes, and GridBuilder.RE writes border positions back to the columns and rows and nulls the
 * state. The grid forces read border positions from that state on each call. With groups enabled,
 * GroupSupport's initializer builds a grouping that its resizer and forces read until its disposer
 * releases it.
 */
namespace A
{
  /// <summary>
  /// Force model that keeps nodes inside the cells of a partition grid and optionally handles group nodes.
  /// </summary>
  internal class IDS : OAS
  {
    /// <summary>
    /// When true, K also hands the group stages and group forces to the spawner and sets spawner.EF
    /// to false; when false, EF is left as the spawner had it.
    /// </summary>
    private readonly bool groupsEnabled;
    /// <summary>
    /// Both helpers are created once per model and keep state between stage calls, so the stage
    /// objects registered in K must be these same instances.
    /// </summary>
    private readonly IDS.GridSupport grid;
    private readonly IDS.GroupSupport groups;

    public IDS(bool groupsEnabled)
    {
      this.groupsEnabled = groupsEnabled;
      groups = new IDS.GroupSupport();
      grid = new IDS.GridSupport();
    }

    /// <summary>
    /// Calls the base first, then adds the grid pieces, then the group pieces only when
    /// groupsEnabled. The same GridBuilder object is passed twice, once as GraphStage and once as
    /// BuilderStage, because it implements both interfaces. Each grid or group force is wrapped in
    /// an MJS with MJS.auy, 0 and 200.
    /// </summary>
    public override void K(ZIS spawner)
    {
      base.K(spawner);
      spawner.S(grid.GraphStage);
      spawner.P(grid.BuilderStage);
      spawner.F(grid.Arranger);
      spawner.S(new MJS(grid.BorderAttraction, MJS.auy, 0d, 200d));
      spawner.S(new MJS(grid.BorderRepulsion, MJS.auy, 0d, 200d));
      spawner.S(new MJS(grid.CellContainment, MJS.auy, 0d, 200d));

      if (groupsEnabled)
      {
        spawner.EF = false;
        spawner.P(groups.Initializer);
        spawner.L(groups.Resizer);
        // A new GroupDisposer is made on each K call, while Initializer and Resizer are the
        // instances created with GroupSupport.
        spawner.I(groups.CreateDisposer());
        spawner.S(new MJS(groups.ParentAttraction, MJS.auy, 0d, 200d));
        spawner.S(new MJS(groups.ChildAttraction, MJS.auy, 0d, 200d));
      }
    }

    /// <summary>
    /// The edge force gets this model so it can reach grid.columnBorders and the NodeInfo records
    /// when it measures cell distances.
    /// </summary>
    internal override GNS I()
    {
      return new IDS.EdgeAttraction(this);
    }

    internal override GNS Z()
    {
      return new IDS.NodeRepulsion();
    }

    public override int U()
    {
      // Assumes ana.T() yields the NodeRepulsion built by Z; any other type makes the cast throw
      // InvalidCastException. O below relies on the same assumption.
      return ((IDS.NodeRepulsion)ana.T()).Exponent;
    }

    public override void O(int value)
    {
      ((IDS.NodeRepulsion)ana.T()).Exponent = value;
    }

    public override int G()
    {
      // Assumes amz.T() yields the EdgeAttraction built by I; W below casts the same way.
      return ((IDS.EdgeAttraction)amz.T()).Exponent;
    }

    public override void W(int value)
    {
      ((IDS.EdgeAttraction)amz.T()).Exponent = value;
    }

    /// <summary>
    /// Exact comparison: only a ZE() of precisely 1 counts as fixed, so 0.999 is movable.
    /// </summary>
    internal static bool IsFixed(UIS node)
    {
      return node.ZE() == 1d;
    }

    /// <summary>
    /// The border forces treat CE() nodes as column borders, driven along their first coordinate,
    /// and NE() nodes as row borders, driven along the second.
    /// </summary>
    internal static bool IsBorder(UIS node)
    {
      return node.CE() || node.NE();
    }

    /// <summary>
    /// Returns false at once unless group.SE() holds. Otherwise the walk starts at node's EE(), not
    /// at node, so a node is never its own ancestor. Example: with the chain node, A, B, null and
    /// group B, the loop stops at B and the result is true.
    /// </summary>
    internal static bool IsAncestor(UIS group, UIS node)
    {
      if (!group.SE())
      {
        return false;
      }

      UIS ancestor = node.EE();
      while (ancestor != null)
      {
        if (ancestor == group)
        {
          break;
        }
        ancestor = ancestor.EE();
      }
      return ancestor != null;
    }

    /// <summary>
    /// Shared grid state for the builder, the arranger and the three grid forces. Every field is
    /// set during GridBuilder.TE and CE and cleared again at the end of GridBuilder.RE.
    /// </summary>
    internal sealed class GridSupport
    {
      /// <summary>
      /// Null means no partition grid: every grid stage and CellContainmentForce then returns
      /// without work.
      /// </summary>
      private VCE partitionGrid;
      /// <summary>
      /// Largest QE() among nodes whose cell id has T false. NodeInfo raises it, and GetColumnWidth
      /// and GetRowHeight use it to widen the cell sizes.
      /// </summary>
      private double maxNodeRadius;
      /// <summary>
      /// Holds one more entry than there are columns. Border i lies left of column i and right of
      /// column i-1. The field is internal so that EdgeAttraction can test it for null.
      /// </summary>
      internal IDS.GridSupport.ColumnBorder[] columnBorders;
      private IDS.GridSupport.RowBorder[] rowBorders;
      /// <summary>
      /// Indexed by each column's M value, as filled in GridBuilder.TE.
      /// </summary>
      private LCE[] columns;
      private ACE[] rows;
      /// <summary>
      /// Maps layout node infos to NodeInfo records, for border nodes as well as ordinary nodes.
      /// </summary>
      private VAC nodeInfos;
      private readonly IDS.GridSupport.BorderArranger arranger;
      private readonly IDS.GridSupport.GridBuilder builder;
      private readonly IDS.GridSupport.BorderAttractionForce borderAttraction;
      private readonly IDS.GridSupport.BorderRepulsionForce borderRepulsion;
      private readonly IDS.GridSupport.CellContainmentForce cellContainment;

      /// <summary>
      /// Each helper receives this object so that they all share one set of arrays.
      /// </summary>
      public GridSupport()
      {
        arranger = new IDS.GridSupport.BorderArranger(this);
        borderRepulsion = new IDS.GridSupport.BorderRepulsionForce(this);
        borderAttraction = new IDS.GridSupport.BorderAttractionForce(this);
        builder = new IDS.GridSupport.GridBuilder(this);
        cellContainment = new IDS.GridSupport.CellContainmentForce(this);
      }

      public YNS Arranger
      {
        get { return arranger; }
      }

      public YNS BuilderStage
      {
        get { return builder; }
      }

      /// <summary>
      /// Returns the same builder as BuilderStage; the builder's TE and RE methods serve this role.
      /// </summary>
      public YZS GraphStage
      {
        get { return builder; }
      }

      public GNS BorderAttraction
      {
        get { return borderAttraction; }
      }

      public IDS.GridSupport.CellContainmentForce CellContainment
      {
        get { return cellContainment; }
      }

      public IDS.GridSupport.BorderRepulsionForce BorderRepulsion
      {
        get { return borderRepulsion; }
      }

      /// <summary>
      /// An out-of-range index yields null instead of throwing. This lets the first and last
      /// borders pass index -1 and columns.Length when they look up their neighbours.
      /// </summary>
      internal LCE GetColumn(int index)
      {
        if (index < 0 || index >= columns.Length)
        {
          return null;
        }
        return columns[index];
      }

      internal ACE GetRow(int index)
      {
        if (index < 0 || index >= rows.Length)
        {
          return null;
        }
        return rows[index];
      }

      internal double GetSize(int index, bool vertical)
      {
        if (vertical)
        {
          return GetRowHeight(index);
        }
        return GetColumnWidth(index);
      }

      /// <summary>
      /// The width is the larger of the column's own J and its two insets plus one node diameter.
      /// Example: J 40, H 5, U 5, maxNodeRadius 20 gives max(40, 50) = 50. A missing column gives
      /// 0, which is why Distribute adds nothing after the last border.
      /// </summary>
      internal double GetColumnWidth(int index)
      {
        LCE column = GetColumn(index);
        if (column == null)
        {
          return 0d;
        }
        double minimum = column.J;
        double insets = column.H + column.U;
        return System.Math.Max(minimum, insets + 2d * maxNodeRadius);
      }

      internal double GetRowHeight(int index)
      {
        ACE row = GetRow(index);
        if (row == null)
        {
          return 0d;
        }
        double minimum = row.J;
        double insets = row.H + row.U;
        return System.Math.Max(minimum, insets + 2d * maxNodeRadius);
      }

      internal IDS.GridSupport.NodeInfo GetInfo(UIS node)
      {
        return (IDS.GridSupport.NodeInfo)nodeInfos.M(node);
      }

      /// <summary>
      /// Checks whether all column borders lie within their bounds and keep the required distances.
      /// </summary>
      internal bool AreColumnBordersValid()
      {
        // The first border needs only the bounds check. Each later border must also sit at least
        // minDistance past the previous one. Example: previous at 0 with InsetAfter 5, current
        // with InsetBefore 5, and columns[i-1].J 30 means current must be at 30 or more. This uses
        // J directly, so maxNodeRadius plays no part here.
        IDS.GridSupport.ColumnBorder previous = columnBorders[0];
        if (!previous.IsWithinBounds)
        {
          return false;
        }
        for (int i = 1; i < columnBorders.Length; i++)
        {
          IDS.GridSupport.ColumnBorder current = columnBorders[i];
          double minDistance = System.Math.Max(current.InsetBefore + previous.InsetAfter, columns[i - 1].J);
          if (!current.IsWithinBounds)
          {
            return false;
          }
          if (current.Position < previous.Position + minDistance)
          {
            return false;
          }
          previous = current;
        }
        return true;
      }

      /// <summary>
      /// Checks whether all row borders lie within their bounds and keep the required distances.
      /// </summary>
      internal bool AreRowBordersValid()
      {
        // Same rule as for columns, using rows[i-1].J and the row insets.
        IDS.GridSupport.RowBorder previous = rowBorders[0];
        if (!previous.IsWithinBounds)
        {
          return false;
        }
        for (int i = 1; i < rowBorders.Length; i++)
        {
          IDS.GridSupport.RowBorder current = rowBorders[i];
          double minDistance = System.Math.Max(current.InsetBefore + previous.InsetAfter, rows[i - 1].J);
          if (!current.IsWithinBounds)
          {
            return false;
          }
          if (current.Position < previous.Position + minDistance)
          {
            return false;
          }
          previous = current;
        }
        return true;
      }

      /// <summary>
      /// Repositions borders along each axis whose borders break their bounds or spacing, keeping
      /// fixed nodes where they are, and then moves the free nodes back into their cells.
      /// </summary>
      internal sealed class BorderArranger : YNS
      {
        private readonly IDS.GridSupport grid;

        internal BorderArranger(IDS.GridSupport grid)
        {
          this.grid = grid;
        }

        /// <summary>
        /// If CEE.S reports true for the graph, nothing is touched. Otherwise each cycle returned
        /// by VBE.L is broken at its first edge that runs from a fixed node to a non-fixed one.
        /// That edge is hidden together with every edge listed by source.DE() whose O is not fixed,
        /// and these edges are remembered per source node. Afterwards the hidden edges are handed
        /// back through hider.D, and graph.ME is called on them only if CEE.S is false again.
        /// </summary>
        private void RemoveCycles(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE isFixed)
        {
          if (CEE.S(graph))
          {
            return;
          }

          IEE hiddenEdges = TJC.L();
          VSE hiddenNodes = new VSE();
          KDC hider = new KDC(graph);
          UBE cycle;
          // The loop ends once VBE.L returns a cycle whose G holds.
          while (!(cycle = VBE.L(graph, true)).G)
          {
            for (YBE ec = cycle.DS(); ec.O; ec.G())
            {
              ABE edge = ec.PE;
              KSE source = edge.O;
              // Only an edge from a fixed node to a non-fixed node can be cut; the break after the
              // first cut sends control back to search for the next cycle.
              if (!isFixed.M(source) || isFixed.M(edge.G))
              {
                continue;
              }

              hiddenNodes.M((object)source);
              UBE edges = new UBE();
              hiddenEdges.H(source, edges);
              edges.M((object)edge);
              hider.J(edge);
              for (YBE oc = source.DE(); oc.O; oc.G())
              {
                ABE other = oc.PE;
                if (!isFixed.M(other.O))
                {
                  edges.M((object)other);
                  hider.J(other);
                }
              }
              break;
            }
          }

          // The hidden edges are restored per node, in the order in which the nodes were
          // collected.
          for (REE nc = hiddenNodes.OS(); nc.O; nc.G())
          {
            KSE node = nc.RE;
            UBE edges = (UBE)hiddenEdges.Q(node);
            hider.D(edges);
            if (!CEE.S(graph))
            {
              for (YBE ec = edges.DS(); ec.O; ec.G())
              {
                graph.ME(ec.PE);
              }
            }
          }
        }

        /// <summary>
        /// Packs the borders one after another. Border 0 goes to start, and each next border goes
        /// to the previous position plus GetSize of the cell in between. Example: start 0 with
        /// widths 50 and 80 gives borders at 0, 50 and 130. The position is written both to the
        /// border and, through graph.LN, to the first or second coordinate argument depending on
        /// vertical.
        /// </summary>
        private void Distribute(FZE graph, bool vertical, double start)
        {
          double position = start;
          IDS.GridSupport.Border[] borders;
          if (vertical)
          {
            borders = grid.rowBorders;
          }
          else
          {
            borders = grid.columnBorders;
          }
          for (int i = 0; i < borders.Length; i++)
          {
            IDS.GridSupport.Border border = borders[i];
            border.Position = position;
            if (!vertical)
            {
              graph.LN(border.Node.IE(), position, 0d);
            }
            else
            {
              graph.LN(border.Node.IE(), 0d, position);
            }
            position += grid.GetSize(i, vertical);
          }
        }

        /// <summary>
        /// Builds a constraint graph in which every edge carries a minimum length. Fixed nodes are
        /// chained in coordinate order, borders are chained by cell size, and each fixed node is
        /// tied to the borders around it. Layer numbers from OSE.S then become the new border
        /// positions. If PEE.T rejects the graph, the borders are packed instead, starting from the
        /// node in fixedNodes.W.
        /// </summary>
        private void Arrange(FZE graph, MBE fixedNodes, bool vertical)
        {
          // When fixedNodes.G holds, no constraint graph is built and the borders are packed from
          // 0.
          if (fixedNodes.G)
          {
            Distribute(graph, vertical, 0d);
            return;
          }

          zaldaNia.jalsaTro.Algorithms.Graph constraints = new zaldaNia.jalsaTro.Algorithms.Graph();
          XBE minLengths = TJC.R();
          IEE nodeData = TJC.L();
          VAC nodeMap = new VAC();
          // Sorting first makes each chain edge below run between neighbours along the axis being
          // arranged.
          fixedNodes.XE(new IDS.GridSupport.BorderArranger.CoordinateComparer(vertical));

          // chain the fixed nodes in their current order
          JIS.DIS previous = null;
          KSE previousNode = null;
          for (JU fc = fixedNodes.JE(); fc.O; fc.G())
          {
            JIS.DIS fixedNode = (JIS.DIS)fc.SE;
            KSE current = constraints.IE();
            nodeData.H(current, new IDS.GridSupport.BorderArranger.ArrangementNode(this, fixedNode, IDS.GridSupport.BorderArranger.ArrangementNode.FixedNode));
            nodeMap.D(fixedNode, current);
            if (previousNode != null)
            {
              ABE chainEdge = constraints.ZE(previousNode, current);
              int distance;
              if (vertical)
              {
                // Math.Ceiling rounds the gap up before MAC.S, so a gap of 12.3 becomes 13 and the
                // chain keeps at least the current spacing.
                distance = MAC.S(System.Math.Ceiling(fixedNode.TE() - previous.TE()));
              }
              else
              {
                distance = MAC.S(System.Math.Ceiling(fixedNode.LE() - previous.LE()));
              }
              minLengths.G(chainEdge, distance);
            }
            previous = fixedNode;
            previousNode = current;
          }

          // chain the borders and bind the fixed nodes to them
          int totalSize = 0;
          KSE previousBorder = null;
          IDS.GridSupport.Border[] borders;
          if (vertical)
          {
            borders = grid.rowBorders;
          }
          else
          {
            borders = grid.columnBorders;
          }
          for (int i = 0; i < borders.Length; i++)
          {
            IDS.GridSupport.Border border = borders[i];
            KSE borderNode = constraints.IE();
            nodeData.H(borderNode, new IDS.GridSupport.BorderArranger.ArrangementNode(this, border.Node, IDS.GridSupport.BorderArranger.ArrangementNode.BorderNode));
            nodeMap.D(border.Node, borderNode);
            if (i > 0)
            {
              ABE spacingEdge = constraints.ZE(previousBorder, borderNode);
              // The edge from border i-1 to border i must be at least the rounded-up size of cell
              // i-1; for example, GetSize 50.2 gives 51.
              int size = MAC.S(System.Math.Ceiling(grid.GetSize(i - 1, vertical)));
              minLengths.G(spacingEdge, size);
              totalSize += size;
            }

            for (JU bc = border.NodesBefore.JE(); bc.O; bc.G())
            {
              UIS before = (UIS)bc.SE;
              // Only fixed nodes get a binding edge. The nodeMap lookup works because the first
              // loop added exactly the nodes for which IsFixed holds.
              if (IDS.IsFixed(before))
              {
                KSE beforeNode = (KSE)nodeMap.M(before);
                ABE beforeEdge = constraints.ZE(beforeNode, borderNode);
                // The border must lie past the fixed node by the cell inset plus the node's QE(),
                // rounded up.
                int beforeLength = MAC.S(System.Math.Ceiling(border.InsetBefore + before.QE()));
                minLengths.G(beforeEdge, beforeLength);
              }
            }

            for (JU ac = border.NodesAfter.JE(); ac.O; ac.G())
            {
              UIS after = (UIS)ac.SE;
              if (IDS.IsFixed(after))
              {
                KSE afterNode = (KSE)nodeMap.M(after);
                ABE afterEdge = constraints.ZE(borderNode, afterNode);
                // Mirror of the edge above: the fixed node after the border must lie past it by
                // InsetAfter plus its QE().
                int afterLength = MAC.S(System.Math.Ceiling(border.InsetAfter + after.QE()));
                minLengths.G(afterEdge, afterLength);
              }
            }
            previousBorder = borderNode;
          }

          // RemoveCycles runs before SplitEdge adds helper nodes, so each key the predicate sees
          // has an ArrangementNode; a helper node would make the predicate throw.
          RemoveCycles(constraints, new IDS.GridSupport.BorderArranger.FixedNodePredicate(nodeData));

          if (!PEE.T(constraints))
          {
            UIS first = (UIS)fixedNodes.W;
            // The vertical axis starts from HE() of that node and the horizontal axis from its
            // DE().
            Distribute(graph, vertical, vertical ? first.HE() : first.DE());
            return;
          }

          XBE weights = TJC.R();
          int chainWeight = 2 * totalSize;
          // The edge array is taken before the loop, so helper edges added by SplitEdge are not
          // visited again.
          ABE[] edges = constraints.AS();
          for (int i = 0; i < edges.Length; i++)
          {
            ABE edge = edges[i];
            IDS.GridSupport.BorderArranger.ArrangementNode sourceData = (IDS.GridSupport.BorderArranger.ArrangementNode)nodeData.Q(edge.O);
            IDS.GridSupport.BorderArranger.ArrangementNode targetData = (IDS.GridSupport.BorderArranger.ArrangementNode)nodeData.Q(edge.G);
            if (sourceData.IsFixedNode && targetData.IsFixedNode)
            {
              weights.G(edge, chainWeight);
            }
            else
            {
              // Every edge that touches a border is moved onto a helper node, and the original
              // edge then gets minimum length 0 and weight 0.
              SplitEdge(constraints, edge, minLengths, weights);
              minLengths.G(edge, 0);
              weights.G(edge, 0);
            }
          }

          IEE layers = TJC.L();
          OSE.S(constraints, layers, (OBE)weights, (OBE)minLengths);
          IDS.GridSupport.BorderArranger.ArrangementNode last = (IDS.GridSupport.BorderArranger.ArrangementNode)nodeData.Q(previousNode);
          double reference = vertical ? last.Node.TE() : last.Node.LE();
          // Shifts all layers so that the last fixed node in sort order lands on its real
          // coordinate. Example: that node at 420.5 on layer 400 gives offset 20.5, so a border on
          // layer 130 moves to 150.5.
          double offset = reference - layers.J(previousNode);
          for (REE nc = constraints.IS(); nc.O; nc.G())
          {
            KSE n = nc.RE;
            IDS.GridSupport.BorderArranger.ArrangementNode data = (IDS.GridSupport.BorderArranger.ArrangementNode)nodeData.Q(n);
            // Helper nodes from SplitEdge have no entry and yield null here; fixed nodes keep
            // their positions.
            if (data == null || data.IsFixedNode)
            {
              continue;
            }
            int layer = layers.J(n);
            if (vertical)
            {
              data.Node.K(layer + offset);
            }
            else
            {
              data.Node.F(layer + offset);
            }
          }
        }

        /// <summary>
        /// Adds a helper node with two edges pointing into it. The edge from the original source
        /// keeps the original minimum length with weight 0, and the edge from the original target
        /// has length 0 and weight 1.
        /// </summary>
        private void SplitEdge(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE edge, XBE minLengths, XBE weights)
        {
          KSE helper = graph.IE();
          ABE sourceEdge = graph.ZE(edge.O, helper);
          minLengths.G(sourceEdge, minLengths.J(edge));
          weights.G(sourceEdge, 0);
          ABE targetEdge = graph.ZE(edge.G, helper);
          minLengths.G(targetEdge, 0);
          weights.G(targetEdge, 1);
        }

        /// <summary>
        /// Does nothing without a grid. Each axis is rearranged only when its borders fail the
        /// validity check, and ClampNodes runs in either case.
        /// </summary>
        public void CE(VAS graph, JIS layout)
        {
          if (grid.partitionGrid == null)
          {
            return;
          }

          FZE layoutGraph = graph.D().KE();
          MBE fixedNodes = CollectFixedNodes(layout);
          if (!grid.AreColumnBordersValid())
          {
            Arrange(layoutGraph, fixedNodes, false);
          }
          if (!grid.AreRowBordersValid())
          {
            Arrange(layoutGraph, fixedNodes, true);
          }
          ClampNodes(layout);
        }

        private MBE CollectFixedNodes(JIS layout)
        {
          MBE fixedNodes = new MBE();
          // Collects the fixed layout nodes once, so that both axes use the same set.
          for (REE nc = layout.KE().IS(); nc.O; nc.G())
          {
            JIS.DIS node = layout.P(nc.RE);
            if (IDS.IsFixed(node))
            {
              fixedNodes.M((object)node);
            }
          }
          return fixedNodes;
        }

        /// <summary>
        /// Moves all movable nodes back into their cells.
        /// </summary>
        public void ClampNodes(JIS layout)
        {
          // Group nodes (SE()), border nodes and fixed nodes are left where they are; only the
          // remaining nodes are clamped.
          for (REE nc = layout.KE().IS(); nc.O; nc.G())
          {
            KSE n = nc.RE;
            JIS.DIS node = layout.P(n);
            if (node.SE())
            {
              continue;
            }
            if (IDS.IsBorder(node))
            {
              continue;
            }
            if (IDS.IsFixed(node))
            {
              continue;
            }

            IDS.GridSupport.NodeInfo info = grid.GetInfo(node);
            // left and right are the inner edges of the node's cell span once the insets are
            // removed; the same holds for top and bottom below.
            double left = info.LeftBorder.Position + info.LeftBorder.InsetAfter;
            double right = info.RightBorder.Position - info.RightBorder.InsetBefore;
            double centerX = (right + left) / 2d;
            // A node reaching past the left edge is moved to left plus QE(), but never beyond the
            // centre. Example: left 10, right 30 and QE() 15 give centre 20 and left plus QE() 25,
            // so x becomes 20. At most one of the two branches runs for each axis.
            if (left > node.LE() - node.QE())
            {
              double x = System.Math.Min(centerX, left + node.QE());
              node.F(x);
            }
            else if (right < node.LE() + node.QE())
            {
              double x = System.Math.Max(centerX, right - node.QE());
              node.F(x);
            }

            double top = info.TopBorder.Position + info.TopBorder.InsetAfter;
            double bottom = info.BottomBorder.Position - info.BottomBorder.InsetBefore;
            double centerY = (bottom + top) / 2d;
            if (top > node.TE() - node.QE())
            {
              double y = System.Math.Min(centerY, top + node.QE());
              node.K(y);
            }
            else if (bottom < node.TE() + node.QE())
            {
              double y = System.Math.Max(centerY, bottom - node.QE());
              node.K(y);
            }
          }
        }

        /// <summary>
        /// Labels each constraint-graph node as either a fixed layout node or a border node, so the
        /// arranger can choose weights and skip fixed nodes when moving.
        /// </summary>
        internal class ArrangementNode
        {
          public const sbyte FixedNode = 0;
          public const sbyte BorderNode = 1;

          private readonly JIS.DIS node;
          private readonly sbyte type;
          private readonly IDS.GridSupport.BorderArranger owner;

          internal ArrangementNode(IDS.GridSupport.BorderArranger owner, JIS.DIS node, sbyte type)
          {
            this.owner = owner;
            this.node = node;
            this.type = type;
          }

          public virtual JIS.DIS Node
          {
            get { return node; }
          }

          public virtual bool IsFixedNode
          {
            get { return type == FixedNode; }
          }
        }

        /// <summary>
        /// Orders nodes by LE() for the horizontal pass and by TE() for the vertical pass, using
        /// TLE.I.
        /// </summary>
        private sealed class CoordinateComparer : System.Collections.IComparer
        {
          private readonly bool vertical;

          public CoordinateComparer(bool vertical)
          {
            this.vertical = vertical;
          }

          public int Compare(object o1, object o2)
          {
            UIS first = (UIS)o1;
            UIS second = (UIS)o2;
            if (!vertical)
            {
              return TLE.I(first.LE(), second.LE());
            }
            return TLE.I(first.TE(), second.TE());
          }
        }

        private sealed class FixedNodePredicate : PO
        {
          private readonly IEE nodeData;

          public FixedNodePredicate(IEE nodeData)
          {
            this.nodeData = nodeData;
          }

          /// <summary>
          /// The cast result is dereferenced directly, so a key with no ArrangementNode throws
          /// NullReferenceException.
          /// </summary>
          public override bool M(object key)
          {
            return ((IDS.GridSupport.BorderArranger.ArrangementNode)nodeData.Q(key)).IsFixedNode;
          }
        }
      }

      /// <summary>
      /// Runs in three steps: TE creates the grid and the border nodes, CE builds the border
      /// objects and node records, and RE writes the results out and clears the shared state. The
      /// steps must come in that order within one layout.
      /// </summary>
      internal sealed class GridBuilder : YNS, YZS
      {
        private KSE[] rowBorderNodes;
        private KSE[] columnBorderNodes;
        /// <summary>
        /// Set to true in CE as soon as any fixed node is seen, and passed to ZMS.S in RE.
        /// </summary>
        private bool hasFixedNodes;
        private IEE fixedMap;
        private readonly IDS.GridSupport grid;

        internal GridBuilder(IDS.GridSupport grid)
        {
          this.grid = grid;
        }

        /// <summary>
        /// Does nothing without a grid. Each column starts at its left border's clamped position
        /// and spans up to the next clamped border. A column narrower than its J pushes its right
        /// border to start plus J if that stays below the border's upper bound. Example: borders at
        /// 0 and 20, J 30 and upper bound 100 move the right border to 30 and set O to 30. The next
        /// column is then measured from that moved border, because the loop runs left to right.
        /// </summary>
        public void RE(FZE graph)
        {
          if (grid.partitionGrid == null)
          {
            return;
          }

          for (int i = 0; i < grid.columns.Length; i++)
          {
            LCE column = grid.columns[i];
            column.BE = grid.columnBorders[i].ClampedPosition;
            double width = grid.columnBorders[i + 1].ClampedPosition - grid.columnBorders[i].ClampedPosition;
            column.O = width;
            if (width < column.J)
            {
              double end = grid.columnBorders[i].ClampedPosition + column.J;
              if (end < grid.columnBorders[i + 1].upperBound)
              {
                grid.columnBorders[i + 1].Position = end;
                column.O = column.J;
              }
            }
          }

          for (int i = 0; i < grid.rows.Length; i++)
          {
            ACE row = grid.rows[i];
            row.BE = grid.rowBorders[i].ClampedPosition;
            double height = grid.rowBorders[i + 1].ClampedPosition - grid.rowBorders[i].ClampedPosition;
            row.O = height;
            if (height < row.J)
            {
              double end = grid.rowBorders[i].ClampedPosition + row.J;
              if (end < grid.rowBorders[i + 1].upperBound)
              {
                grid.rowBorders[i + 1].Position = end;
                row.O = row.J;
              }
            }
          }

          // graph.QE is called on every border node before EJE.PE takes the bounds below.
          for (int i = 0; i < columnBorderNodes.Length; i++)
          {
            graph.QE(columnBorderNodes[i]);
          }
          for (int i = 0; i < rowBorderNodes.Length; i++)
          {
            graph.QE(rowBorderNodes[i]);
          }

          // stretch the outer columns and rows so that they enclose the whole graph
          JY bounds = EJE.PE(graph, graph.IS(), graph.ZS(), true);
          // The end of the first column stays put while its start moves left, far enough to cover
          // the bounds plus the inset H and at least J. Example: end 100, J 40, bounds.SE 20 and H
          // 5 give start min(15, 60) = 15 and width 85.
          LCE firstColumn = grid.columns[0];
          double firstColumnEnd = firstColumn.BE + firstColumn.O;
          double firstColumnStart = System.Math.Min(bounds.SE - firstColumn.H, firstColumnEnd - firstColumn.J);
          firstColumn.BE = firstColumnStart;
          firstColumn.O = firstColumnEnd - firstColumnStart;
          LCE lastColumn = grid.columns[grid.columns.Length - 1];
          // The last column keeps its start and grows until it reaches bounds.NE plus its inset U,
          // but never drops below J.
          double lastColumnWidth = System.Math.Max(lastColumn.J, bounds.NE + lastColumn.U - lastColumn.BE);
          lastColumn.O = lastColumnWidth;

          ACE firstRow = grid.rows[0];
          double firstRowEnd = firstRow.BE + firstRow.O;
          double firstRowStart = System.Math.Min(bounds.CE - firstRow.H, firstRowEnd - firstRow.J);
          firstRow.BE = firstRowStart;
          firstRow.O = firstRowEnd - firstRowStart;
          ACE lastRow = grid.rows[grid.rows.Length - 1];
          double lastRowHeight = System.Math.Max(lastRow.J, bounds.PE + lastRow.U - lastRow.BE);
          lastRow.O = lastRowHeight;

          // After ZMS.S everything is nulled, so a new TE must run before CE or the arranger can
          // work again.
          ZMS.S(graph, hasFixedNodes, (XIC)null, (OBE)null);
          columnBorderNodes = null;
          rowBorderNodes = null;
          grid.columns = null;
          grid.rows = null;
          grid.columnBorders = null;
          grid.rowBorders = null;
          grid.partitionGrid = null;
          fixedMap = null;
        }

        public void TE(FZE graph)
        {
          // VCE.CE returns null when the graph carries no partition grid, and that null becomes
          // the no-grid flag for every other step.
          grid.partitionGrid = VCE.CE(graph);
          if (grid.partitionGrid == null)
          {
            return;
          }

          int columnCount = grid.partitionGrid.O.Count;
          grid.columns = new LCE[columnCount];
          for (JU cc = grid.partitionGrid.O.JE(); cc.O; cc.G())
          {
            LCE column = (LCE)cc.SE;
            // Each column is stored at its M index; this assumes the M values run from 0 to count
            // minus 1 without repeats.
            grid.columns[column.M] = column;
          }

          int rowCount = grid.partitionGrid.U.Count;
          grid.rows = new ACE[rowCount];
          for (JU rc = grid.partitionGrid.U.JE(); rc.O; rc.G())
          {
            ACE row = (ACE)rc.SE;
            grid.rows[row.M] = row;
          }

          // One more border node than columns, so that every column has a node on each side.
          columnBorderNodes = new KSE[columnCount + 1];
          for (int i = 0; i < columnBorderNodes.Length; i++)
          {
            columnBorderNodes[i] = graph.IE();
          }

          rowBorderNodes = new KSE[rowCount + 1];
          for (int i = 0; i < rowBorderNodes.Length; i++)
          {
            rowBorderNodes[i] = graph.IE();
          }
        }

        /// <summary>
        /// Border objects must exist before any ordinary NodeInfo is made, because that constructor
        /// reads columnBorders and rowBorders. maxNodeRadius is reset just before the node loop for
        /// the same reason.
        /// </summary>
        public void CE(VAS graph, JIS layout)
        {
          if (grid.partitionGrid == null)
          {
            return;
          }

          grid.nodeInfos = new VAC();
          grid.columnBorders = new IDS.GridSupport.ColumnBorder[columnBorderNodes.Length];
          for (int i = 0; i < columnBorderNodes.Length; i++)
          {
            JIS.DIS node = layout.P(columnBorderNodes[i]);
            node.F();
            // Index-based neighbours: border 0 gets a null column before it and the last border a
            // null column after it, so their outer insets are 0.
            IDS.GridSupport.ColumnBorder border = new IDS.GridSupport.ColumnBorder(node, i, grid.GetColumn(i - 1), grid.GetColumn(i));
            grid.columnBorders[i] = border;
            // A border's record names the border itself as both its left and right side; the
            // border forces read its Index from LeftBorder or TopBorder.
            grid.nodeInfos.D(node, new IDS.GridSupport.NodeInfo(grid, node, border, border));
          }

          grid.rowBorders = new IDS.GridSupport.RowBorder[rowBorderNodes.Length];
          for (int i = 0; i < rowBorderNodes.Length; i++)
          {
            JIS.DIS node = layout.P(rowBorderNodes[i]);
            node.K();
            IDS.GridSupport.RowBorder border = new IDS.GridSupport.RowBorder(node, i, grid.GetRow(i - 1), grid.GetRow(i));
            grid.rowBorders[i] = border;
            grid.nodeInfos.D(node, new IDS.GridSupport.NodeInfo(grid, node, border, border));
          }

          grid.maxNodeRadius = 0d;
          FZE layoutGraph = layout.KE();
          // Cell ids come from the data stored under VCE.P. A node without one receives a NodeInfo
          // that spans the whole grid.
          OBE cellIds = layoutGraph.RE(VCE.P);
          fixedMap = TJC.L();
          for (REE nc = layoutGraph.IS(); nc.O; nc.G())
          {
            KSE n = nc.RE;
            JIS.DIS info = layout.P(n);
            bool isFixed = IDS.IsFixed(info);
            fixedMap.U(n, isFixed);
            hasFixedNodes = hasFixedNodes || isFixed;
            // Border nodes already have their record from the loops above, so only other nodes get
            // a cell-based NodeInfo here.
            if (!IDS.IsBorder(info))
            {
              RCE cellId = (RCE)cellIds.Q(n);
              grid.nodeInfos.D(info, new IDS.GridSupport.NodeInfo(grid, info, cellId));
            }
          }
        }
      }

      /// <summary>
      /// Pulls each border node towards the borders on either side of it along its own axis, and
      /// pulls harder the farther away they are.
      /// </summary>
      internal sealed class BorderAttractionForce : GNS
      {
        private const double MinimumDistance = 300d;
        private readonly IDS.GridSupport grid;
        private int exponent = 2;

        internal BorderAttractionForce(IDS.GridSupport grid)
        {
          this.grid = grid;
        }

        public int Exponent
        {
          get { return exponent; }
          set { exponent = value; }
        }

        /// <summary>
        /// Returns factor times delta and returns nothing at all within 0.001. The scale is never
        /// less than 300. Example with exponent 2: delta 150 and size 100 give scale 300 and a
        /// result of 150 × 150 / 90000 = 0.25. With exponent 1 the result is delta divided by the
        /// scale.
        /// </summary>
        private double Attract(double position, double otherPosition, double size)
        {
          double delta = otherPosition - position;
          double distance = System.Math.Abs(delta);
          if (distance < 0.001)
          {
            return 0d;
          }

          double scale = System.Math.Max(MinimumDistance, size);
          double factor;
          switch (exponent)
          {
            case 2:
              factor = distance / (scale * scale);
              break;
            case 1:
              factor = 1d / scale;
              break;
            default:
              factor = JJS.S(distance / scale, exponent) / distance;
              break;
          }
          return factor * delta;
        }

        /// <summary>
        /// For a border record, LeftBorder is the border itself, so index is the border's own
        /// position in columnBorders. The first and last borders have only one neighbour to attract
        /// them.
        /// </summary>
        private double GetColumnForce(UIS node)
        {
          double force = 0d;
          int index = grid.GetInfo(node).LeftBorder.Index;
          if (index > 0)
          {
            force += Attract(node.LE(), grid.columnBorders[index - 1].Position, grid.GetColumnWidth(index - 1));
          }
          if (index + 1 < grid.columnBorders.Length)
          {
            force += Attract(node.LE(), grid.columnBorders[index + 1].Position, grid.GetColumnWidth(index));
          }
          return force;
        }

        private double GetRowForce(UIS node)
        {
          double force = 0d;
          int index = grid.GetInfo(node).TopBorder.Index;
          if (index > 0)
          {
            force += Attract(node.TE(), grid.rowBorders[index - 1].Position, grid.GetRowHeight(index - 1));
          }
          if (index + 1 < grid.rowBorders.Length)
          {
            force += Attract(node.TE(), grid.rowBorders[index + 1].Position, grid.GetRowHeight(index));
          }
          return force;
        }

        /// <summary>
        /// Column borders get the value in the first argument of force.CE and row borders in the
        /// second. Any other node is returned untouched.
        /// </summary>
        public OZS NE(UIS node, VAS graph, GZS force)
        {
          if (node.CE())
          {
            force.CE(GetColumnForce(node), 0d, 0d);
          }
          else if (node.NE())
          {
            force.CE(0d, GetRowForce(node), 0d);
          }
          return force;
        }
      }

      /// <summary>
      /// Keeps each border node on its side of the neighbouring borders, pushing back hard once it
      /// has reached or passed one.
      /// </summary>
      internal sealed class BorderRepulsionForce : GNS
      {
        private const double MinimumSize = 30d;
        private readonly IDS.GridSupport grid;
        private int exponent = 3;

        internal BorderRepulsionForce(IDS.GridSupport grid)
        {
          this.grid = grid;
        }

        public int Exponent
        {
          get { return exponent; }
          set { exponent = value; }
        }

        /// <summary>
        /// Reaching or passing the neighbour (delta 0 counts) gives a push that grows with the
        /// distance plus size and points back to the proper side; this also avoids dividing by
        /// zero. Otherwise the result shrinks with distance. Example with exponent 2: size 30 and
        /// distance 60 give 900 / 216000 times 60 = 0.25.
        /// </summary>
        private double Repel(double position, double otherPosition, double size, bool otherIsAfter)
        {
          double delta = position - otherPosition;
          bool crossed = otherIsAfter ? delta >= 0d : delta <= 0d;
          double distance = System.Math.Abs(delta);
          if (crossed)
          {
            double push = JJS.S(distance + size, exponent);
            if (otherIsAfter)
            {
              return -push;
            }
            return push;
          }

          double factor;
          switch (exponent)
          {
            case 1:
              factor = size / (distance * distance);
              break;
            case 2:
              factor = size * size / (distance * distance * distance);
              break;
            default:
              factor = JJS.S(size / distance, exponent) / distance;
              break;
          }
          return delta * factor;
        }

        private double GetColumnForce(UIS node)
        {
          double force = 0d;
          int index = grid.GetInfo(node).LeftBorder.Index;
          if (index > 0)
          {
            // The size passed to Repel is at least MinimumSize, 30, even for a narrow column.
            force += Repel(node.LE(), grid.columnBorders[index - 1].Position, System.Math.Max(MinimumSize, grid.GetColumnWidth(index - 1)), false);
          }
          if (index + 1 < grid.columnBorders.Length)
          {
            force += Repel(node.LE(), grid.columnBorders[index + 1].Position, System.Math.Max(MinimumSize, grid.GetColumnWidth(index)), true);
          }
          return force;
        }

        private double GetRowForce(UIS node)
        {
          double force = 0d;
          int index = grid.GetInfo(node).TopBorder.Index;
          if (index > 0)
          {
            force += Repel(node.TE(), grid.rowBorders[index - 1].Position, System.Math.Max(MinimumSize, grid.GetRowHeight(index - 1)), false);
          }
          if (index + 1 < grid.rowBorders.Length)
          {
            force += Repel(node.TE(), grid.rowBorders[index + 1].Position, System.Math.Max(MinimumSize, grid.GetRowHeight(index)), true);
          }
          return force;
        }

        public OZS NE(UIS node, VAS graph, GZS force)
        {
          if (node.CE())
          {
            force.CE(GetColumnForce(node), 0d, 0d);
          }
          else if (node.NE())
          {
            force.CE(0d, GetRowForce(node), 0d);
          }
          return force;
        }
      }

      /// <summary>
      /// Keeps ordinary nodes away from the borders of their cell span, and keeps border nodes away
      /// from the nodes recorded on each side of them.
      /// </summary>
      internal sealed class CellContainmentForce : GNS
      {
        private const double Margin = 0d;
        private readonly IDS.GridSupport grid;
        private int exponent = 3;

        internal CellContainmentForce(IDS.GridSupport grid)
        {
          this.grid = grid;
        }

        public int Exponent
        {
          get { return exponent; }
          set { exponent = value; }
        }

        /// <summary>
        /// A crossed border, including delta 0, gives a push built from distance plus radius plus
        /// inset. Otherwise the gap, the distance minus the radius, is held at 0.001 or more.
        /// Example with exponent 1: inset 10, radius 20 and distance 30 give gap 10 and a magnitude
        /// of 1. With Margin 0 and an inset of 0, exponents 1 and 2 give no force before a
        /// crossing.
        /// </summary>
        private double Repel(double position, double otherPosition, double radius, double inset, bool otherIsAfter)
        {
          double delta = position - otherPosition;
          bool crossed = otherIsAfter ? delta >= 0d : delta <= 0d;
          double distance = System.Math.Abs(delta);
          if (crossed)
          {
            double push = JJS.S(distance + radius + inset, exponent);
            if (otherIsAfter)
            {
              return -push;
            }
            return push;
          }

          double gap = System.Math.Max(distance - radius, 0.001);
          double factor;
          switch (exponent)
          {
            case 1:
              factor = inset / (gap * distance);
              break;
            case 2:
              factor = inset * inset / (gap * gap * distance);
              break;
            default:
              factor = JJS.S(inset / gap, exponent) / distance;
              break;
          }
          return delta * factor;
        }

        public OZS NE(UIS node, VAS graph, GZS force)
        {
          if (grid.partitionGrid == null)
          {
            return force;
          }
          // Group nodes (SE()) get no containment force.
          if (node.SE())
          {
            return force;
          }

          double x = node.LE();
          double y = node.TE();

          // Row borders are checked before column borders, so a node for which both NE() and CE()
          // hold gets only the row handling.
          if (node.NE())
          {
            IDS.GridSupport.RowBorder row = grid.GetInfo(node).TopBorder;
            double forceY = 0d;
            double insetBefore = row.InsetBefore + Margin;
            for (JU bc = row.NodesBefore.JE(); bc.O; bc.G())
            {
              UIS before = (UIS)bc.SE;
              // Nodes listed before this border push it away from them, and nodes listed after it
              // do the same from the other side.
              forceY += Repel(y, before.TE(), before.QE(), insetBefore, false);
            }
            double insetAfter = row.InsetAfter + Margin;
            for (JU ac = row.NodesAfter.JE(); ac.O; ac.G())
            {
              UIS after = (UIS)ac.SE;
              forceY += Repel(y, after.TE(), after.QE(), insetAfter, true);
            }
            force.CE(0d, forceY, 0d);
            return force;
          }

          if (node.CE())
          {
            IDS.GridSupport.ColumnBorder column = grid.GetInfo(node).LeftBorder;
            double forceX = 0d;
            double insetBefore = column.InsetBefore + Margin;
            for (JU bc = column.NodesBefore.JE(); bc.O; bc.G())
            {
              UIS before = (UIS)bc.SE;
              forceX += Repel(x, before.LE(), before.QE(), insetBefore, false);
            }
            double insetAfter = column.InsetAfter + Margin;
            for (JU ac = column.NodesAfter.JE(); ac.O; ac.G())
            {
              UIS after = (UIS)ac.SE;
              forceX += Repel(x, after.LE(), after.QE(), insetAfter, true);
            }
            force.CE(forceX, 0d, 0d);
            return force;
          }

          // An ordinary node feels all four borders of its span, each offset by that side's cell
          // inset.
          double cellForceX = 0d;
          IDS.GridSupport.ColumnBorder left = grid.GetInfo(node).LeftBorder;
          cellForceX += Repel(x, left.Position, node.QE(), left.InsetAfter + Margin, false);
          IDS.GridSupport.ColumnBorder right = grid.GetInfo(node).RightBorder;
          cellForceX += Repel(x, right.Position, node.QE(), right.InsetBefore + Margin, true);

          double cellForceY = 0d;
          IDS.GridSupport.RowBorder top = grid.GetInfo(node).TopBorder;
          cellForceY += Repel(y, top.Position, node.QE(), top.InsetAfter + Margin, false);
          IDS.GridSupport.RowBorder bottom = grid.GetInfo(node).BottomBorder;
          cellForceY += Repel(y, bottom.Position, node.QE(), bottom.InsetBefore + Margin, true);

          force.CE(cellForceX, cellForceY, 0d);
          return force;
        }
      }

      /// <summary>
      /// Records which borders enclose a node. Ordinary nodes get their cell span, and border nodes
      /// point at themselves.
      /// </summary>
      internal sealed class NodeInfo
      {
        public const sbyte ColumnBorderKind = 0;
        public const sbyte RowBorderKind = 1;
        public const sbyte NodeKind = 2;

        private readonly UIS node;
        private IDS.GridSupport.ColumnBorder leftBorder;
        private IDS.GridSupport.ColumnBorder rightBorder;
        private IDS.GridSupport.RowBorder topBorder;
        private IDS.GridSupport.RowBorder bottomBorder;
        private readonly sbyte kind;
        private readonly IDS.GridSupport grid;

        internal NodeInfo(IDS.GridSupport grid, UIS node, IDS.GridSupport.ColumnBorder leftBorder, IDS.GridSupport.ColumnBorder rightBorder)
        {
          this.grid = grid;
          this.leftBorder = leftBorder;
          this.rightBorder = rightBorder;
          this.node = node;
          bottomBorder = null;
          topBorder = null;
          kind = ColumnBorderKind;
        }

        internal NodeInfo(IDS.GridSupport grid, UIS node, IDS.GridSupport.RowBorder topBorder, IDS.GridSupport.RowBorder bottomBorder)
        {
          this.grid = grid;
          this.bottomBorder = bottomBorder;
          this.topBorder = topBorder;
          this.node = node;
          rightBorder = null;
          leftBorder = null;
          kind = RowBorderKind;
        }

        /// <summary>
        /// A null cell id makes the node span the whole grid. Otherwise the lowest and highest
        /// column and row M across the node's cells choose the borders. Example: cells in columns 1
        /// and 2 of row 0 give left border 1, right border 3, top 0 and bottom 1. If L yields no
        /// cells, the indices stay at int.MaxValue and indexing throws IndexOutOfRangeException.
        /// </summary>
        internal NodeInfo(IDS.GridSupport grid, UIS node, RCE cellId)
        {
          this.grid = grid;
          this.node = node;
          kind = NodeKind;
          if (cellId == null)
          {
            leftBorder = this.grid.columnBorders[0];
            rightBorder = this.grid.columnBorders[this.grid.columnBorders.Length - 1];
            topBorder = this.grid.rowBorders[0];
            bottomBorder = this.grid.rowBorders[this.grid.rowBorders.Length - 1];
          }
          else
          {
            int minColumn = int.MaxValue;
            int maxColumn = int.MinValue;
            int minRow = int.MaxValue;
            int maxRow = int.MinValue;
            HG cells = cellId.L.HE();
            while (cells.I)
            {
              RCE.TCE cell = (RCE.TCE)cells.Z();
              int column = cell.T.M;
              minColumn = System.Math.Min(minColumn, column);
              maxColumn = System.Math.Max(maxColumn, column);
              int row = cell.L.M;
              minRow = System.Math.Min(minRow, row);
              maxRow = System.Math.Max(maxRow, row);
            }
            leftBorder = this.grid.columnBorders[minColumn];
            rightBorder = this.grid.columnBorders[maxColumn + 1];
            topBorder = this.grid.rowBorders[minRow];
            bottomBorder = this.grid.rowBorders[maxRow + 1];
            if (!cellId.T)
            {
              this.grid.maxNodeRadius = System.Math.Max(this.grid.maxNodeRadius, node.QE());
            }
          }
          // Registering the node on its four borders also tightens their bounds when the node is
          // fixed, so the bounds depend on this constructor having run for every node.
          leftBorder.AddNodeAfter(node);
          rightBorder.AddNodeBefore(node);
          topBorder.AddNodeAfter(node);
          bottomBorder.AddNodeBefore(node);
        }

        public bool IsColumnBorder
        {
          get { return kind == ColumnBorderKind; }
        }

        public bool IsRowBorder
        {
          get { return kind == RowBorderKind; }
        }

        public UIS Node
        {
          get { return node; }
        }

        public IDS.GridSupport.RowBorder BottomBorder
        {
          get { return bottomBorder; }
        }

        public IDS.GridSupport.ColumnBorder LeftBorder
        {
          get { return leftBorder; }
        }

        public IDS.GridSupport.ColumnBorder RightBorder
        {
          get { return rightBorder; }
        }

        public IDS.GridSupport.RowBorder TopBorder
        {
          get { return topBorder; }
        }
      }

      /// <summary>
      /// Base for a movable grid line. It keeps the nodes on either side of it and the lowest and
      /// highest positions those fixed neighbours allow.
      /// </summary>
      internal abstract class Border
      {
        protected readonly JIS.DIS node;
        protected readonly MBE nodesBefore;
        protected readonly MBE nodesAfter;
        protected int index;
        /// <summary>
        /// The bounds start unbounded at double.MinValue and double.MaxValue and only narrow as
        /// fixed nodes are added. upperBound is internal so that GridBuilder.RE can test it.
        /// </summary>
        protected double lowerBound;
        protected internal double upperBound;

        public abstract double Position { get; set; }

        public abstract double InsetBefore { get; }

        public abstract double InsetAfter { get; }

        public abstract void AddNodeBefore(UIS node);

        public abstract void AddNodeAfter(UIS node);

        internal Border(JIS.DIS node, int index)
        {
          this.node = node;
          this.index = index;
          lowerBound = double.MinValue;
          nodesBefore = new MBE();
          upperBound = double.MaxValue;
          nodesAfter = new MBE();
        }

        public virtual int Index
        {
          get { return index; }
        }

        public virtual bool IsWithinBounds
        {
          get
          {
            // Both bounds are inclusive, so a position equal to a bound still counts as within
            // bounds.
            double position = Position;
            return position >= lowerBound && position <= upperBound;
          }
        }

        public virtual JIS.DIS Node
        {
          get { return node; }
        }

        public virtual double ClampedPosition
        {
          get
          {
            // Limits the position to the bounds without moving the node; GridBuilder.RE uses this
            // to place columns and rows.
            double position = Position;
            if (position < lowerBound)
            {
              return lowerBound;
            }
            if (position > upperBound)
            {
              return upperBound;
            }
            return position;
          }
        }

        public virtual MBE NodesBefore
        {
          get { return nodesBefore; }
        }

        public virtual MBE NodesAfter
        {
          get { return nodesAfter; }
        }
      }

      /// <summary>
      /// A vertical grid line whose position is its node's LE(). InsetBefore and InsetAfter come
      /// from the columns on either side, or 0 at the outer borders.
      /// </summary>
      internal sealed class ColumnBorder : IDS.GridSupport.Border
      {
        private readonly LCE columnBefore;
        private readonly LCE columnAfter;

        internal ColumnBorder(JIS.DIS node, int index, LCE columnBefore, LCE columnAfter) : base(node, index)
        {
          this.columnAfter = columnAfter;
          this.columnBefore = columnBefore;
        }

        public override double Position
        {
          get { return Node.LE(); }
          set { Node.F(value); }
        }

        public override double InsetBefore
        {
          get
          {
            if (columnBefore != null)
            {
              return columnBefore.U;
            }
            return 0d;
          }
        }

        public override double InsetAfter
        {
          get
          {
            if (columnAfter != null)
            {
              return columnAfter.H;
            }
            return 0d;
          }
        }

        public override void AddNodeBefore(UIS node)
        {
          if (IDS.IsFixed(node))
          {
            // A fixed node before the border raises the lower bound to its JE() plus the inset.
            // Example: JE() 100 with inset 5 keeps the border at 105 or more.
            lowerBound = System.Math.Max(lowerBound, node.JE() + InsetBefore);
          }
          nodesBefore.M((object)node);
        }

        public override void AddNodeAfter(UIS node)
        {
          if (IDS.IsFixed(node))
          {
            // A fixed node after the border lowers the upper bound to its DE() minus the inset
            // after.
            upperBound = System.Math.Min(upperBound, node.DE() - InsetAfter);
          }
          nodesAfter.M((object)node);
        }
      }

      /// <summary>
      /// A horizontal grid line whose position is its node's TE(), with insets taken from the
      /// neighbouring rows.
      /// </summary>
      internal sealed class RowBorder : IDS.GridSupport.Border
      {
        private readonly ACE rowBefore;
        private readonly ACE rowAfter;

        internal RowBorder(JIS.DIS node, int index, ACE rowBefore, ACE rowAfter) : base(node, index)
        {
          this.rowBefore = rowBefore;
          this.rowAfter = rowAfter;
        }

        public override double Position
        {
          get { return node.TE(); }
          set { node.K(value); }
        }

        public override double InsetBefore
        {
          get
          {
            if (rowBefore != null)
            {
              return rowBefore.U;
            }
            return 0d;
          }
        }

        public override double InsetAfter
        {
          get
          {
            if (rowAfter != null)
            {
              return rowAfter.H;
            }
            return 0d;
          }
        }

        public override void AddNodeBefore(UIS node)
        {
          if (IDS.IsFixed(node))
          {
            // Same rule as for columns, using UE() for the lower bound and HE() for the upper
            // bound.
            lowerBound = System.Math.Max(lowerBound, node.UE() + InsetBefore);
          }
          nodesBefore.M((object)node);
        }

        public override void AddNodeAfter(UIS node)
        {
          if (IDS.IsFixed(node))
          {
            upperBound = System.Math.Min(upperBound, node.HE() - InsetAfter);
          }
          nodesAfter.M((object)node);
        }
      }
    }

    internal sealed class GroupSupport
    {
      /// <summary>
      /// Built by GroupInitializer, read by the resizer and the group forces, and cleared by
      /// GroupDisposer. While it is null, all group pieces do nothing.
      /// </summary>
      internal OIC grouping;
      /// <summary>
      /// Node list taken from the grouping for its root Z; the initializer and the resizer both
      /// walk it in its stored order.
      /// </summary>
      private VSE descendants;
      private YNS resizer;
      private YNS initializer;
      private GNS childAttraction;
      private IDS.GroupSupport.ParentAttractionForce parentAttraction;

      public GroupSupport()
      {
        resizer = new IDS.GroupSupport.GroupResizer(this);
        initializer = new IDS.GroupSupport.GroupInitializer(this);
        childAttraction = new IDS.GroupSupport.ChildAttractionForce(this);
        parentAttraction = new IDS.GroupSupport.ParentAttractionForce();
      }

      public YNS Resizer
      {
        get { return resizer; }
      }

      public YNS Initializer
      {
        get { return initializer; }
      }

      public GNS ChildAttraction
      {
        get { return childAttraction; }
      }

      public IDS.GroupSupport.ParentAttractionForce ParentAttraction
      {
        get { return parentAttraction; }
      }

      public YNS CreateDisposer()
      {
        return new IDS.GroupSupport.GroupDisposer(this);
      }

      private sealed class GroupDisposer : YNS
      {
        private readonly IDS.GroupSupport groups;

        public GroupDisposer(IDS.GroupSupport groups)
        {
          this.groups = groups;
        }

        /// <summary>
        /// Calls W on the grouping and drops it, so that later calls to the group forces find null
        /// and add nothing.
        /// </summary>
        public void CE(VAS graph, JIS layout)
        {
          if (groups.grouping != null)
          {
            groups.grouping.W();
            groups.grouping = null;
          }
        }
      }

      /// <summary>
      /// Pulls a group node towards each of its children with a strength set by the group's own
      /// QE().
      /// </summary>
      internal sealed class ChildAttractionForce : GNS
      {
        private readonly IDS.GroupSupport groups;
        private int exponent = 1;

        internal ChildAttractionForce(IDS.GroupSupport groups)
        {
          this.groups = groups;
        }

        public int Exponent
        {
          get { return exponent; }
          set { exponent = value; }
        }

        public OZS NE(UIS node, VAS graph, GZS force)
        {
          KSE n = node.IE();
          if (groups.grouping != null && groups.grouping.D(n))
          {
            OZS position = node.PE();
            QIS layout = graph.D();
            double radius = node.QE();
            for (QEE cell = groups.grouping.Q(n).LE; cell != null; cell = cell.T())
            {
              KSE child = (KSE)cell.K;
              UIS childInfo = layout.U(child);
              OZS childPosition = childInfo.PE();
              double dx = childPosition.Z() - position.Z();
              double dy = childPosition.Q() - position.Q();
              double dz = childPosition.M() - position.M();
              double distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
              // A child within 0.001 of the group is skipped, and a zero radius becomes 0.001 so
              // the factors below never divide by zero.
              if (distance < 0.001)
              {
                continue;
              }

              if (radius == 0d)
              {
                radius = 0.001;
              }

              // Example with exponent 1: radius 50 and dx 100 give 100 / 50 = 2 passed to force.U
              // as the first component.
              double factor;
              switch (exponent)
              {
                case 2:
                  factor = distance / (radius * radius);
                  break;
                case 1:
                  factor = 1d / radius;
                  break;
                default:
                  factor = JJS.S(distance / radius, exponent) / distance;
                  break;
              }
              force.U(dx * factor, dy * factor, dz * factor);
            }
          }
          return force;
        }
      }

      internal sealed class GroupResizer : YNS
      {
        private readonly IDS.GroupSupport groups;

        internal GroupResizer(IDS.GroupSupport groups)
        {
          this.groups = groups;
        }

        /// <summary>
        /// For every group node in descendants that is not BE(), takes the box around its children
        /// from each child's position plus and minus QE(). The new radius is half the box's longest
        /// side, at least 50, blended as 40% of the old value and 60% of the new one. Example: old
        /// 100 and computed 200 give 40 + 120 = 160.
        /// </summary>
        public void CE(VAS graph, JIS layout)
        {
          OIC grouping = groups.grouping;
          if (grouping != null)
          {
            for (QEE cell = groups.descendants.TE; cell != null; cell = cell.R())
            {
              KSE groupNode = (KSE)cell.K;
              if (!grouping.D(groupNode))
              {
                continue;
              }
              if (layout.U(groupNode).BE())
              {
                continue;
              }

              VSE children = grouping.Q(groupNode);
              double minX = double.MaxValue;
              double minY = double.MaxValue;
              double minZ = double.MaxValue;
              double maxX = double.MinValue;
              double maxY = double.MinValue;
              double maxZ = double.MinValue;
              for (QEE childCell = children.LE; childCell != null; childCell = childCell.T())
              {
                KSE child = (KSE)childCell.K;
                UIS childInfo = layout.U(child);
                double x = childInfo.LE();
                double y = childInfo.TE();
                double z = childInfo.RE();
                double r = childInfo.QE();
                minX = System.Math.Min(minX, x - r);
                maxX = System.Math.Max(maxX, x + r);
                minY = System.Math.Min(minY, y - r);
                maxY = System.Math.Max(maxY, y + r);
                minZ = System.Math.Min(minZ, z - r);
                maxZ = System.Math.Max(maxZ, z + r);
              }

              JIS.DIS groupInfo = layout.P(groupNode);
              double radius = (maxX - minX) / 2d;
              radius = System.Math.Max(radius, (maxY - minY) / 2d);
              radius = System.Math.Max(radius, (maxZ - minZ) / 2d);
              radius = System.Math.Max(50d, radius);
              groupInfo.S(groupInfo.QE() * 0.4 + radius * 0.6);
            }
          }
        }
      }

      internal sealed class GroupInitializer : YNS
      {
        private readonly IDS.GroupSupport groups;

        internal GroupInitializer(IDS.GroupSupport groups)
        {
          this.groups = groups;
        }

        public void CE(VAS graph, JIS layout)
        {
          // Both fields are cleared first, so when OIC.EE rejects the graph the grouping stays
          // null and every group stage is a no-op.
          groups.grouping = null;
          groups.descendants = null;
          FZE layoutGraph = layout.KE();
          if (!OIC.EE(layoutGraph))
          {
            return;
          }

          groups.grouping = new OIC(layoutGraph);
          for (REE nc = layoutGraph.IS(); nc.O; nc.G())
          {
            KSE n = nc.RE;
            JIS.DIS info = layout.P(n);
            if (groups.grouping.D(n))
            {
              // Each node that has children is marked through info.S(true), and each node whose
              // parent is not the root Z is linked to its parent's info.
              info.S(true);
            }
            if (groups.grouping.I(n) != groups.grouping.Z)
            {
              info.S(layout.U(groups.grouping.I(n)));
            }
          }

          groups.descendants = groups.grouping.M(groups.grouping.Z);
          // baseSize is the mean of graph.EE() and graph.BE().
          double baseSize = graph.EE() * 0.5 + graph.BE() * 0.5;
          for (QEE cell = groups.descendants.TE; cell != null; cell = cell.R())
          {
            KSE groupNode = (KSE)cell.K;
            if (!groups.grouping.D(groupNode))
            {
              continue;
            }
            if (layout.U(groupNode).BE())
            {
              continue;
            }

            // Sums 3r² over the children, spreads it over count plus 1, grows the root by 0.9 ×
            // baseSize, and scales back by the count. Example: two children of radius 10 with
            // baseSize 20 give area 600, average 200, (14.14 + 18)² ≈ 1033, then √2066 × 0.5 + 20
            // ≈ 42.7, and groupInfo.L receives about 38.5.
            double area = 0d;
            VSE children = groups.grouping.Q(groupNode);
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double minZ = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            double maxZ = double.MinValue;
            for (QEE childCell = children.LE; childCell != null; childCell = childCell.T())
            {
              KSE child = (KSE)childCell.K;
              UIS childInfo = layout.U(child);
              double childRadius = childInfo.QE();
              area += childRadius * childRadius * 3d;
              double x = childInfo.LE();
              double y = childInfo.TE();
              double z = childInfo.RE();
              double r = childInfo.QE();
              minX = System.Math.Min(minX, x - r);
              maxX = System.Math.Max(maxX, x + r);
              minY = System.Math.Min(minY, y - r);
              maxY = System.Math.Max(maxY, y + r);
              minZ = System.Math.Min(minZ, z - r);
              maxZ = System.Math.Max(maxZ, z + r);
            }

            double average = area / (children.Count + 1);
            average = System.Math.Sqrt(average) + baseSize * 0.9;
            average *= average;
            double size = System.Math.Sqrt(average * children.Count) * 0.5 + baseSize;
            JIS.DIS groupInfo = layout.P(groupNode);
            groupInfo.L(size * 0.9);
            double radius = (maxX - minX) / 2d;
            radius = System.Math.Max(radius, (maxY - minY) / 2d);
            radius = System.Math.Max(radius, (maxZ - minZ) / 2d);
            radius = System.Math.Max(50d, radius);
            // The radius starts from half of the children's largest box side, at least 50.
            // GroupResizer later blends it towards its own value.
            groupInfo.S(radius);
          }
        }
      }

      /// <summary>
      /// Pulls a node back towards its parent once it lies farther away than half of the parent's
      /// ME().
      /// </summary>
      internal sealed class ParentAttractionForce : GNS
      {
        private int exponent = 1;

        public ParentAttractionForce()
        {
        }

        public int Exponent
        {
          get { return exponent; }
          set { exponent = value; }
        }

        public OZS NE(UIS node, VAS graph, GZS force)
        {
          UIS parent = node.EE();
          if (parent != null && !parent.BE())
          {
            OZS position = node.PE();
            OZS parentPosition = parent.PE();
            double dx = parentPosition.Z() - position.Z();
            double dy = parentPosition.Q() - position.Q();
            double dz = parentPosition.M() - position.M();
            double distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
            // Only the part of the distance beyond half of ME() counts. Example with exponent 1:
            // ME() 100 and distance 80 give excess 30 and a pull of magnitude 30 / 50 = 0.6
            // towards the parent.
            double excess = distance - parent.ME() * 0.5;
            if (excess < 0.001)
            {
              return force;
            }

            double halfSize = parent.ME() * 0.5;
            if (halfSize == 0d)
            {
              halfSize = 0.001;
            }

            double factor;
            switch (exponent)
            {
              case 2:
                factor = excess * excess / (halfSize * halfSize * distance);
                break;
              case 1:
                factor = excess / (halfSize * distance);
                break;
              default:
                factor = JJS.S(excess / halfSize, exponent) / distance;
                break;
            }

            // A parent whose QE() exceeds its ME() pulls harder, by the square root of their
            // ratio.
            if (parent.QE() > parent.ME())
            {
              factor *= System.Math.Sqrt(parent.QE() / parent.ME());
            }
            force.CE(dx * factor, dy * factor, dz * factor);
          }
          return force;
        }
      }
    }

    /// <summary>
    /// Pushes each non-border node away from every other non-border node that is not BE() and is
    /// neither its ancestor nor its descendant. Each call loops over all nodes, so one pass over
    /// the graph costs the square of the node count.
    /// </summary>
    internal sealed class NodeRepulsion : GNS
    {
      private int exponent = 3;

      public NodeRepulsion()
      {
      }

      public int Exponent
      {
        get { return exponent; }
        set { exponent = value; }
      }

      public OZS NE(UIS node, VAS graph, GZS force)
      {
        if (IDS.IsBorder(node))
        {
          return force;
        }

        KSE n = node.IE();
        OZS position = node.PE();
        QIS layout = graph.D();
        double radius = node.QE();
        for (REE nc = layout.KE().IS(); nc.O; nc.G())
        {
          KSE otherNode = nc.RE;
          if (otherNode == n)
          {
            continue;
          }

          UIS other = layout.U(otherNode);
          if (other.BE())
          {
            continue;
          }
          if (IDS.IsBorder(other))
          {
            continue;
          }
          if (IDS.IsAncestor(node, other) || IDS.IsAncestor(other, node))
          {
            continue;
          }

          OZS otherPosition = other.PE();
          double dx = position.Z() - otherPosition.Z();
          double dy = position.Q() - otherPosition.Q();
          double dz = position.M() - otherPosition.M();
          double distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
          // Nodes at exactly the same place are skipped, since they give no direction to push in.
          if (distance == 0d)
          {
            continue;
          }

          double otherRadius = other.QE();
          // The gap between the two circles is held at 0.001 or more, and graph.BE() sets the
          // strength. Example with exponent 1: strength 50, radii 10 and 10, and distance 45 give
          // gap 25 and a magnitude of 2.
          double gap = System.Math.Max(distance - (radius + otherRadius), 0.001);
          double strength = graph.BE();
          double factor;
          switch (exponent)
          {
            case 2:
              factor = strength * strength / (gap * gap * distance);
              break;
            case 1:
              factor = strength / (gap * distance);
              break;
            default:
              factor = JJS.S(strength / gap, exponent) / distance;
              break;
          }
          force.U(dx * factor, dy * factor, dz * factor);
        }
        return force;
      }
    }

    /// <summary>
    /// Pulls each node along its edges towards the other end. Edges that cross cells get a longer
    /// target length and their own exponent, and edges to nodes with a different parent get
    /// another.
    /// </summary>
    internal sealed class EdgeAttraction : GNS
    {
      private const int CellDistanceWeight = 100;
      private readonly IDS owner;
      private int exponent = 2;
      private int otherGroupExponent = 1;
      private int otherCellExponent = 1;
      private double otherGroupFactor = 1d;

      internal EdgeAttraction(IDS owner)
      {
        this.owner = owner;
      }

      public int Exponent
      {
        get { return exponent; }
        set { exponent = value; }
      }

      public int OtherGroupExponent
      {
        get { return otherGroupExponent; }
        set { otherGroupExponent = value; }
      }

      public int OtherCellExponent
      {
        get { return otherCellExponent; }
        set { otherCellExponent = value; }
      }

      public double OtherGroupFactor
      {
        get { return otherGroupFactor; }
        set { otherGroupFactor = value; }
      }

      /// <summary>
      /// Returns the distance between the grid cells of the two nodes, measured in cells.
      /// </summary>
      private double GetCellDistance(UIS first, UIS second)
      {
        // Returns 0 when there is no grid or either node lacks a NodeInfo, so such pairs are
        // treated as sharing a cell.
        if (owner.grid.columnBorders == null)
        {
          return 0d;
        }

        IDS.GridSupport.NodeInfo firstInfo = owner.grid.GetInfo(first);
        IDS.GridSupport.NodeInfo secondInfo = owner.grid.GetInfo(second);
        if (firstInfo == null || secondInfo == null)
        {
          return 0d;
        }

        // Each node spans border indices from left to right. Overlapping spans give 0, and
        // otherwise the gap counts cells. Example: column 0 (borders 0 to 1) against column 2
        // (borders 2 to 3) gives 2 − 1 + 1 = 2, and neighbouring columns 0 and 1 give 1.
        int firstLeft = firstInfo.LeftBorder.Index;
        int firstRight = firstInfo.RightBorder.Index;
        int secondLeft = secondInfo.LeftBorder.Index;
        int secondRight = secondInfo.RightBorder.Index;
        int columnDistance;
        if (firstLeft < secondRight)
        {
          if (secondLeft < firstRight)
          {
            columnDistance = 0;
          }
          else
          {
            columnDistance = secondLeft - firstRight + 1;
          }
        }
        else
        {
          columnDistance = firstLeft - secondRight + 1;
        }

        int firstTop = firstInfo.TopBorder.Index;
        int firstBottom = firstInfo.BottomBorder.Index;
        int secondTop = secondInfo.TopBorder.Index;
        int secondBottom = secondInfo.BottomBorder.Index;
        int rowDistance;
        if (firstTop < secondBottom)
        {
          if (secondTop < firstBottom)
          {
            rowDistance = 0;
          }
          else
          {
            rowDistance = secondTop - firstBottom + 1;
          }
        }
        else
        {
          rowDistance = firstTop - secondBottom + 1;
        }

        // If only one axis differs, its count is returned as is. If both differ, they combine as a
        // diagonal, so 1 and 1 give about 1.414.
        if (rowDistance == 0)
        {
          return columnDistance;
        }
        if (columnDistance == 0)
        {
          return rowDistance;
        }
        return System.Math.Sqrt(columnDistance * columnDistance + rowDistance * rowDistance);
      }

      public OZS NE(UIS node, VAS graph, GZS force)
      {
        KSE n = node.IE();
        OZS position = node.PE();
        // force.J() is called before any edge adds to the force.
        force.J();
        for (YBE ec = n.ME(); ec.O; ec.G())
        {
          ABE edge = ec.PE;
          KSE opposite = edge.W(n);
          if (opposite == n)
          {
            continue;
          }

          QIS layout = graph.D();
          UIS other = layout.U(opposite);
          if (IDS.IsAncestor(node, other))
          {
            continue;
          }
          if (IDS.IsAncestor(other, node))
          {
            continue;
          }

          // Example: a length of 80 with cellDistance 1 becomes 180 and uses otherCellExponent.
          // The cell check comes first, so otherGroupFactor applies only to edges within one cell
          // whose ends have different EE() parents.
          double length = layout.O(edge).V();
          int edgeExponent = exponent;
          double cellDistance = GetCellDistance(node, other);
          if (cellDistance > 0d)
          {
            length += cellDistance * CellDistanceWeight;
            edgeExponent = otherCellExponent;
          }
          else if (node.EE() != other.EE())
          {
            length *= otherGroupFactor;
            edgeExponent = otherGroupExponent;
          }

          // An exponent of 0 drops the edge from this force completely.
          if (edgeExponent == 0)
          {
            continue;
          }

          OZS otherPosition = other.PE();
          double dx = otherPosition.Z() - position.Z();
          double dy = otherPosition.Q() - position.Q();
          double dz = otherPosition.M() - position.M();
          double distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
          if (distance < 0.001)
          {
            continue;
          }

          // A zero length becomes 0.001 so the factor stays finite. With exponent 1 the pull is
          // the direction times distance over length.
          if (length == 0d)
          {
            length = 0.001;
          }

          double factor;
          switch (edgeExponent)
          {
            case 1:
              factor = 1d / length;
              break;
            case 2:
              factor = distance / (length * length);
              break;
            default:
              factor = JJS.S(distance / length, edgeExponent) / distance;
              break;
          }
          force.U(dx * factor, dy * factor, dz * factor);
        }
        return force;
      }
    }
  }
}
