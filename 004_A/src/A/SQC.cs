/*
 * Runs a core layout on a reoriented copy of the graph's partition grid and then writes the
 * results back onto the original grid. PF first has extract build the copy according to an
 * optional orientation provider, remap every node's cell onto it, and put the new cell map and
 * grid in place of VCE.P and VCE.S. Group nodes whose cells have several parts are hidden, group
 * cells are made to agree with their children's cells, and the core runs through TK, or assign
 * lays the rows and columns out. Afterwards the hidden groups are sized to their cells' bounds,
 * and update copies positions back through the two VAC maps. The saved providers are then
 * restored. mode, mirrorEdges and both maps are instance state that extract fills and update
 * reads, so update only makes sense after extract within the same PF call.
 */
using System;

namespace A
{
  /// <summary>
  /// 	<para>
  /// Layout stage that orients the partition grid for the core layout and writes the results back to the original grid.
  /// </para>
  /// </summary>
  public class SQC : JG
  {
    /// <summary>
    /// Only an LMC router is kept in pRouter; any other YCE leaves it null, and hasMarkedNodes then
    /// reports true.
    /// </summary>
    public SQC(YCE directedRouter) : base(directedRouter)
    {
      if (directedRouter is LMC)
      {
        this.pRouter = (LMC)directedRouter;
      }
      
    }
    internal SQC(LMC router)
    {
      pRouter = router;
    }

    /// <summary>
    /// Key of an optional provider that, queried with the graph itself, yields the AJE orientation;
    /// without it extract uses mode VME.S with no mirroring.
    /// </summary>
    private static readonly string PARTITION_ORIENTATION_DPKEY = "PARTITION_ORIENTATION_DPKEY";

    /// <summary>
    /// The VCE.S provider as it was when PF started; update queries it with the graph to reach the
    /// original grid, and PF puts it back at the end.
    /// </summary>
    private OBE cluster;
    /// <summary>
    /// Orientation case 0 to 3, chosen by extract and switched on again by update, so the cases of
    /// the two methods must agree one for one.
    /// </summary>
    private sbyte mode;
    /// <summary>
    /// Picks which rows or columns extract places at reversed indexes; update reads the far edge BE
    /// + O for exactly those.
    /// </summary>
    private bool mirrorEdges;
    /// <summary>
    /// Maps each original column to its counterpart in the copy: a column in modes 0 and 2, a row
    /// in modes 1 and 3.
    /// </summary>
    private VAC clusterSourceNodes;
    /// <summary>
    /// Maps each original row to its counterpart in the copy: a row in modes 0 and 2, a column in
    /// modes 1 and 3.
    /// </summary>
    private VAC clusterTargetNodes;
    private LMC pRouter;

    
    public override bool RF(FZE graph)
    {
      return LK(graph);
    }

    /// <summary>
    /// True when no LMC router is kept; false when the router's ZEE is zero or no LMC.NR provider
    /// exists; otherwise true only if that provider marks at least one node. While this is true, PF
    /// skips the grid's BE and W calls.
    /// </summary>
    private bool hasMarkedNodes(FZE graph)
    {
      if (this.pRouter == null)
      {
        return true;
      }
      if (this.pRouter.ZEE == 0 || graph.RE(LMC.NR) == null)
      {
        return false;
      }

      OBE markedNodes = graph.RE(LMC.NR);
      for (REE nodes = graph.IS(); nodes.O; nodes.G())
      {
        if (markedNodes.M(nodes.RE))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// True as soon as a node passing gh.D has LMC.RR or LMC.TR as its LMC.PR policy; PF throws for
    /// such graphs.
    /// </summary>
    private bool hasFixedGroups(FZE graph)
    {
      OBE groupPolicies = graph.RE(LMC.PR);
      if (groupPolicies == null || !OIC.EE(graph))
      {
        return false;
      }

      OIC gh = new OIC(graph);
      bool found = false;
      for (REE nodes = graph.IS(); nodes.O; nodes.G())
      {
        KSE node = nodes.RE;
        if (gh.D(node))
        {
          object policy = groupPolicies.Q(node);
          if (policy == LMC.RR || policy == LMC.TR)
          {
            found = true;
            break;
          }
        }
      }
      gh.W();
      return found;
    }

    /// <summary>
    /// Builds a cell map where every child of a node passing gh.D shares one cell, and registers it
    /// with the current VCE.P provider in a DJC under VCE.P. The shared cell is the node's own cell
    /// if it has one, else the first non-null child cell, and children without a cell inherit it.
    /// Example: node without a cell and children in c1, none, c1 gives all three c1; children in c1
    /// and c2 throw.
    /// </summary>
    private static void fixEdgeSplitters(FZE graph)
    {
      if (VCE.CE(graph) == null || OIC.SE(graph))
      {
        return;
      }

      OIC gh = new OIC(graph);
      OBE cpp = graph.RE(VCE.P);
      IEE cellMap = TJC.L();

      for (REE nodes = gh.Q(gh.Z).OS(); nodes.O; nodes.G())
      {
        KSE node = nodes.RE;
        RCE cell = (RCE)cpp.Q(node);
        cellMap.H(node, cell);
        if (!gh.D(node))
        {
          continue;
        }

        // all children of a group must lie in the same cell
        RCE groupCell = cell;
        VSE children = gh.M(node);
        for (REE childCursor = children.OS(); childCursor.O; childCursor.G())
        {
          RCE childCell = (RCE)cpp.Q(childCursor.RE);
          if (childCell == null)
          {
            continue;
          }
          if (groupCell == null)
          {
            groupCell = childCell;
          }
          else if (!childCell.Equals(groupCell))
          {
            // W is called before throwing, just as on the normal exit below.
            gh.W();
            throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Found group that spans multiple cell!");
          }
        }

        if (groupCell != null)
        {
          for (REE childCursor = children.OS(); childCursor.O; childCursor.G())
          {
            cellMap.H(childCursor.RE, groupCell);
          }
        }
      }
      gh.W();
      graph.LC(VCE.P, new DJC(cellMap, cpp));
    }

    public override void PF(FZE graph)
    {
      // Without AV the method returns and the graph is left unchanged.
      if (AV == null)
      {
        return;
      }

      VCE grid = VCE.CE(graph);
      // With no partition grid the core runs straight through TK, with no reorientation.
      if (grid == null)
      {
        TK(graph);
        return;
      }

      if (hasFixedGroups(graph))
      {
        throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Found group that has fixed contents or bounds!");
      }

      // Both providers are saved because extract, collectGroupNodes and fixEdgeSplitters replace
      // them.
      cluster = graph.RE(VCE.S);
      OBE cellProvider = graph.RE(VCE.P);
      // grid.BE and grid.W run only here, before extract copies the grid, and only when
      // hasMarkedNodes is false and graph.CS is not set.
      if (!hasMarkedNodes(graph) && !graph.CS)
      {
        if (grid.F)
        {
          grid.BE(graph);
        }
        if (grid.V)
        {
          grid.W(graph);
        }
      }

      // From here on grid is the reoriented copy, and VCE.P and VCE.S refer to it.
      grid = extract(graph, grid);
      OBE groupIds = graph.RE(GIC.P);
      VSE groupNodes = new VSE();
      KDC nodeHider = new KDC(graph);
      if (OIC.EE(graph))
      {
        collectGroupNodes(groupNodes, graph);
        nodeHider.J(groupNodes);
      }

      fixEdgeSplitters(graph);
      // With a positive graph.BS the core runs through TK; otherwise assign places the rows and
      // columns end to end by their J sizes.
      if (graph.BS > 0)
      {
        TK(graph);
      }
      else
      {
        assign(grid);
      }
      nodeHider.Q();

      // fit the group nodes to the bounds of their cells
      OBE newCellProvider = graph.RE(VCE.P);
      for (REE nodes = groupNodes.OS(); nodes.O; nodes.G())
      {
        KSE node = nodes.RE;
        RCE cell = (RCE)newCellProvider.Q(node);
        // Min starts at MaxValue and max at MinValue so the first part sets both bounds. Example:
        // rows BE 10, O 20 and BE 30, O 15 with one column BE 0, O 50 give minRow 10 and maxRow
        // 45, so TN gets 35 and 50 and RN gets 10 and 0.
        double minRow = double.MaxValue;
        double minColumn = double.MaxValue;
        double maxRow = double.MinValue;
        double maxColumn = double.MinValue;
        // Every collected group node needs a cell in the current VCE.P provider, since cell.L is
        // read without a null check.
        HG parts = cell.L.HE();
        while (parts.I)
        {
          RCE.TCE part = (RCE.TCE)parts.Z();
          LCE row = part.T;
          minRow = Math.Min(minRow, row.BE);
          maxRow = Math.Max(maxRow, row.BE + row.O);
          ACE column = part.L;
          minColumn = Math.Min(minColumn, column.BE);
          maxColumn = Math.Max(maxColumn, column.BE + column.O);
        }
        graph.TN(node, maxRow - minRow, maxColumn - minColumn);
        graph.RN(node, minRow, minColumn);
      }

      // Runs only after every group node has been resized and moved; each edge at those nodes goes
      // to EJE.G.
      for (REE nodes = groupNodes.OS(); nodes.O; nodes.G())
      {
        for (YBE edges = nodes.RE.ME(); edges.O; edges.G())
        {
          EJE.G(graph, edges.PE);
        }
      }

      update(graph);
      // The GIC.P provider is put back only if one was registered before collectGroupNodes
      // replaced it.
      if (groupIds != null)
      {
        graph.LC(GIC.P, groupIds);
      }
      graph.LC(VCE.P, cellProvider);
      graph.LC(VCE.S, cluster);
    }

    /// <summary>
    /// For each original row and column, finds its counterpart in the copy and takes its size O and
    /// its position BE. Where extract placed the counterpart at a reversed index (last − M), BE is
    /// read from the far edge BE + O, otherwise from BE. Example: in mode 0 with mirrorEdges, a new
    /// row with BE 100 and O 40 gives the original row BE 140.
    /// </summary>
    private void update(FZE graph)
    {
      VCE mdg = (VCE)cluster.Q(graph);
      switch (mode)
      {
      // Mode 0: rows stay rows and are reversed only with mirrorEdges; columns are copied
      // straight.
      case 0:
      {
        for (JU rows = mdg.O.JE(); rows.O; rows.G())
        {
          LCE row = (LCE)rows.SE;
          LCE newRow = (LCE)clusterTargetNodes.M(row);
          row.BE = mirrorEdges ? newRow.BE + newRow.O : newRow.BE;
          row.O = newRow.O;
        }
        for (JU columns = mdg.U.JE(); columns.O; columns.G())
        {
          ACE column = (ACE)columns.SE;
          ACE newColumn = (ACE)clusterSourceNodes.M(column);
          column.BE = newColumn.BE;
          column.O = newColumn.O;
        }
      }
      break;
      // Mode 1: rows became columns that are never reversed; columns became rows that are reversed
      // unless mirrorEdges is set.
      case 1:
      {
        for (JU rows = mdg.O.JE(); rows.O; rows.G())
        {
          LCE row = (LCE)rows.SE;
          ACE newColumn = (ACE)clusterTargetNodes.M(row);
          row.BE = newColumn.BE;
          row.O = newColumn.O;
        }
        for (JU columns = mdg.U.JE(); columns.O; columns.G())
        {
          ACE column = (ACE)columns.SE;
          LCE newRow = (LCE)clusterSourceNodes.M(column);
          column.BE = mirrorEdges ? newRow.BE : newRow.BE + newRow.O;
          column.O = newRow.O;
        }
      }
      break;
      // Mode 2: rows are reversed unless mirrorEdges is set; columns are always reversed.
      case 2:
      {
        for (JU rows = mdg.O.JE(); rows.O; rows.G())
        {
          LCE row = (LCE)rows.SE;
          LCE newRow = (LCE)clusterTargetNodes.M(row);
          row.BE = mirrorEdges ? newRow.BE : newRow.BE + newRow.O;
          row.O = newRow.O;
        }
        for (JU columns = mdg.U.JE(); columns.O; columns.G())
        {
          ACE column = (ACE)columns.SE;
          ACE newColumn = (ACE)clusterSourceNodes.M(column);
          column.BE = newColumn.BE + newColumn.O;
          column.O = newColumn.O;
        }
      }
      break;
      // Mode 3: rows became columns that are always reversed; columns became rows that are
      // reversed only with mirrorEdges.
      case 3:
      {
        for (JU rows = mdg.O.JE(); rows.O; rows.G())
        {
          LCE row = (LCE)rows.SE;
          ACE newColumn = (ACE)clusterTargetNodes.M(row);
          row.BE = newColumn.BE + newColumn.O;
          row.O = newColumn.O;
        }
        for (JU columns = mdg.U.JE(); columns.O; columns.G())
        {
          ACE column = (ACE)columns.SE;
          LCE newRow = (LCE)clusterSourceNodes.M(column);
          column.BE = mirrorEdges ? newRow.BE + newRow.O : newRow.BE;
          column.O = newRow.O;
        }
      }
      break;
      }
    }

    /// <summary>
    /// Places the rows and then the columns end to end from 0, each sized by its J. Example: rows
    /// with J 30, 50, 20 get BE 0, 30, 80, and the columns start again at 0.
    /// </summary>
    private void assign(VCE mdg)
    {
      double pos = 0.0d;
      int i = 0;

      while (i < mdg.O.Count)
      {
        LCE row = mdg.H(i);
        row.BE = pos;
        row.O = row.J;
        pos += row.O;
        i++;
      }

      pos = 0.0d;
      i = 0;

      while (i < mdg.U.Count)
      {
        ACE column = mdg.J(i);
        column.BE = pos;
        column.O = column.J;
        pos += column.O;

        i++;
      }
    }

    /// <summary>
    /// Adds to groupNodes each node passing gh.D whose cell has several parts (T set). For every
    /// other node it registers a parent id under GIC.P that climbs past parents in such cells. It
    /// then registers a fresh VCE.P map and gives each remaining group and all its children one
    /// cell.
    /// </summary>
    private void collectGroupNodes(VSE groupNodes, FZE graph)
    {
      OBE groupIds = graph.RE(GIC.S);
      VCE mdg = VCE.CE(graph);
      // Returns before any provider is replaced when VCE.CE finds no grid.
      if (mdg == null)
      {
        return;
      }

      OIC gh = new OIC(graph);
      IEE parentIds = TJC.L();
      OBE cellProvider = graph.RE(VCE.P);

      for (REE nodes = graph.IS(); nodes.O; nodes.G())
      {
        KSE node = nodes.RE;
        RCE cell = (RCE)cellProvider.Q(node);
        if (gh.D(node) && cell != null && cell.T)
        {
          groupNodes.M(node);
          continue;
        }

        // skip parents that span several cells
        KSE parent = gh.I(node);
        RCE parentCell = (RCE)cellProvider.Q(parent);
        // Climbs until a parent has no cell or a single-part cell; nodes added to groupNodes above
        // get no parent entry.
        while (parentCell != null && parentCell.T)
        {
          parent = gh.I(parent);
          parentCell = (RCE)cellProvider.Q(parent);
        }

        // The id comes from GIC.S when it has one for the parent; otherwise the parent node itself
        // is used.
        object parentId = parent;
        if (groupIds != null && groupIds.Q(parent) != null)
        {
          parentId = groupIds.Q(parent);
        }
        parentIds.H(node, parentId);
      }
      gh.W();
      graph.LC(GIC.P, parentIds);

      IEE cellMap = TJC.L();
      graph.LC(VCE.P, cellMap);
      // newGh is created only after GIC.P and VCE.P have both been replaced, unlike gh above.
      OIC newGh = new OIC(graph);
      for (REE nodes = graph.IS(); nodes.O; nodes.G())
      {
        KSE node = nodes.RE;
        cellMap.H(node, cellProvider.Q(node));
      }

      for (REE nodes = graph.IS(); nodes.O; nodes.G())
      {
        KSE node = nodes.RE;
        if (!newGh.D(node))
        {
          continue;
        }

        VSE children = newGh.M(node);
        // The group cell is the first child cell that has a single part. If every non-null child
        // cell has several parts, it is mdg.G of the first one's R and K. Example: children in
        // multi-part m and single s give s; children only in m give mdg.G(m.R, m.K).
        RCE groupCell = null;
        for (REE childCursor = children.OS(); childCursor.O; childCursor.G())
        {
          RCE childCell = (RCE)cellMap.Q(childCursor.RE);
          if (childCell == null)
          {
            continue;
          }
          if (!childCell.T)
          {
            groupCell = childCell;
            break;
          }
          if (groupCell == null)
          {
            groupCell = mdg.G(childCell.R, childCell.K);
          }
        }

        // The group and all its children, including those without a cell, move into groupCell, and
        // groups handled later in this loop read the updated entries.
        if (groupCell != null)
        {
          cellMap.H(node, groupCell);
          for (REE childCursor = children.OS(); childCursor.O; childCursor.G())
          {
            cellMap.H(childCursor.RE, groupCell);
          }
        }
      }
      newGh.W();
    }

    private static AJE getAlternativePartitionOrientation(FZE graph)
    {
      OBE altOrientationProvider = graph.RE(PARTITION_ORIENTATION_DPKEY);
      if (altOrientationProvider != null)
      {
        return (AJE)altOrientationProvider.Q(graph);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Builds a grid oriented by mode and fills it from the old grid. In modes 0 and 2 rows stay
    /// rows; in 1 and 3 rows and columns swap, and so do the sizes passed to the new VCE. Each
    /// element copied to a reversed index last − M has its U and H swapped. The overload below then
    /// moves every node's cell onto the copy.
    /// </summary>
    private VCE extract(FZE graph, VCE mdg)
    {
      AJE orientation = getAlternativePartitionOrientation(graph);
      // With no orientation the mode is VME.S and mirrorEdges is false; only modes 0 to 3 have a
      // case below.
      mode = (sbyte)(orientation == null ? VME.S : orientation.MW);
      mirrorEdges = orientation != null && orientation.JW(orientation.MW);
      clusterSourceNodes = new VAC();
      clusterTargetNodes = new VAC();
      // Read before the providers are replaced at the end, so these cells still refer to the old
      // grid's rows and columns.
      OBE cellProvider = graph.RE(VCE.P);
      VCE mdgn = null;
      IEE cellMap = TJC.L();

      switch (mode)
      {
      case 0:
      {
        // Example: with 4 rows and mirrorEdges set, the row with M 1 goes to index 3 − 1 = 2.
        int lastRow = mdg.O.Count - 1;
        mdgn = new VCE(mdg.U.Count, mdg.O.Count);
        for (JU rows = mdg.O.JE(); rows.O; rows.G())
        {
          LCE row = (LCE)rows.SE;
          LCE newRow;
          if (mirrorEdges)
          {
            newRow = mdgn.H(lastRow - row.M);
            newRow.U = row.H;
            newRow.H = row.U;
          }
          else
          {
            newRow = mdgn.H(row.M);
            newRow.U = row.U;
            newRow.H = row.H;
          }
          newRow.SE = row.SE;
          newRow.J = row.J;
          newRow.EE = row.EE;
          clusterTargetNodes.D(row, newRow);
        }
        for (JU columns = mdg.U.JE(); columns.O; columns.G())
        {
          ACE column = (ACE)columns.SE;
          ACE newColumn = mdgn.J(column.M);
          newColumn.SE = column.SE;
          newColumn.J = column.J;
          newColumn.H = column.H;
          newColumn.U = column.U;
          newColumn.EE = column.EE;
          clusterSourceNodes.D(column, newColumn);
        }
        // source is true where columns map to columns (modes 0 and 2) and false where they map to
        // rows.
        extract(graph, mdgn, cellProvider, cellMap, true);
      }
      break;
      case 1:
      {
        mdgn = new VCE(mdg.O.Count, mdg.U.Count);
        for (JU rows = mdg.O.JE(); rows.O; rows.G())
        {
          LCE row = (LCE)rows.SE;
          ACE newColumn = mdgn.J(row.M);
          newColumn.SE = row.SE;
          newColumn.J = row.J;
          newColumn.H = row.H;
          newColumn.U = row.U;
          newColumn.EE = row.EE;
          clusterTargetNodes.D(row, newColumn);
        }
        int lastColumn = mdg.U.Count - 1;
        for (JU columns = mdg.U.JE(); columns.O; columns.G())
        {
          ACE column = (ACE)columns.SE;
          LCE newRow;
          if (mirrorEdges)
          {
            newRow = mdgn.H(column.M);
            newRow.U = column.U;
            newRow.H = column.H;
          }
          else
          {
            newRow = mdgn.H(lastColumn - column.M);
            newRow.U = column.H;
            newRow.H = column.U;
          }
          newRow.SE = column.SE;
          newRow.J = column.J;
          newRow.EE = column.EE;
          clusterSourceNodes.D(column, newRow);
        }
        extract(graph, mdgn, cellProvider, cellMap, false);
      }
      break;
      case 2:
      {
        mdgn = new VCE(mdg.U.Count, mdg.O.Count);
        int lastRow = mdg.O.Count - 1;
        for (JU rows = mdg.O.JE(); rows.O; rows.G())
        {
          LCE row = (LCE)rows.SE;
          LCE newRow;
          if (mirrorEdges)
          {
            newRow = mdgn.H(row.M);
            newRow.U = row.U;
            newRow.H = row.H;
          }
          else
          {
            newRow = mdgn.H(lastRow - row.M);
            newRow.U = row.H;
            newRow.H = row.U;
          }
          newRow.SE = row.SE;
          newRow.J = row.J;
          newRow.EE = row.EE;
          clusterTargetNodes.D(row, newRow);
        }
        int lastColumn = mdg.U.Count - 1;
        for (JU columns = mdg.U.JE(); columns.O; columns.G())
        {
          ACE column = (ACE)columns.SE;
          ACE newColumn = mdgn.J(lastColumn - column.M);
          newColumn.SE = column.SE;
          newColumn.J = column.J;
          newColumn.H = column.U;
          newColumn.U = column.H;
          newColumn.EE = column.EE;
          clusterSourceNodes.D(column, newColumn);
        }
        extract(graph, mdgn, cellProvider, cellMap, true);
      }
      break;
      case 3:
      {
        mdgn = new VCE(mdg.O.Count, mdg.U.Count);
        int lastRow = mdg.O.Count - 1;
        for (JU rows = mdg.O.JE(); rows.O; rows.G())
        {
          LCE row = (LCE)rows.SE;
          ACE newColumn = mdgn.J(lastRow - row.M);
          newColumn.SE = row.SE;
          newColumn.J = row.J;
          newColumn.H = row.U;
          newColumn.U = row.H;
          newColumn.EE = row.EE;
          clusterTargetNodes.D(row, newColumn);
        }
        int lastColumn = mdg.U.Count - 1;
        for (JU columns = mdg.U.JE(); columns.O; columns.G())
        {
          ACE column = (ACE)columns.SE;
          LCE newRow;
          if (mirrorEdges)
          {
            newRow = mdgn.H(lastColumn - column.M);
            newRow.U = column.H;
            newRow.H = column.U;
          }
          else
          {
            newRow = mdgn.H(column.M);
            newRow.U = column.U;
            newRow.H = column.H;
          }
          newRow.SE = column.SE;
          newRow.J = column.J;
          newRow.EE = column.EE;
          clusterSourceNodes.D(column, newRow);
        }
        extract(graph, mdgn, cellProvider, cellMap, false);
      }
      break;
      }

      // Both providers are replaced only after every cell has been moved, because the overload
      // read the old VCE.P.
      graph.LC(VCE.P, cellMap);
      graph.LC(VCE.S, TDC.L(mdgn));
      return mdgn;
    }

    /// <summary>
    /// Rebuilds each node's cell on mdgn. A multi-part cell collects the counterparts of its parts'
    /// columns L and rows T for mdgn.Z; a single cell maps its R and K for mdgn.G. With source
    /// true, columns are looked up in clusterSourceNodes and rows in clusterTargetNodes; with
    /// source false the lookups cross over, so the ACE and LCE casts still fit the new grid. Nodes
    /// without a cell get no entry.
    /// </summary>
    private void extract(FZE graph, VCE mdgn, OBE OA, IEE clusterMap, bool source)
    {
      VAC cA = source ? clusterSourceNodes : clusterTargetNodes;
      VAC tA = source ? clusterTargetNodes : clusterSourceNodes;
      REE nodeCursor = graph.IS();
      while (nodeCursor.O)
      {
        KSE node = nodeCursor.RE;
        RCE grB = (RCE)OA.Q(node);
        if (grB != null)
        {
          if (grB.T)
          {
            MBE rdrz = new MBE();
            MBE rdr = new MBE();

            HG lA = grB.L.HE();
            while (lA.I)
            {
              RCE.TCE rmA = (RCE.TCE)lA.Z();
              object nodeSource, nodeTarget;
              if (source)
              {
                nodeSource = rmA.L;
              }
              else
              {
                nodeSource = rmA.T;
              }
              object pAB = cA.M(nodeSource);
              rdrz.M((ACE)pAB);

              if (source)
              {
                nodeTarget = rmA.T;
              }
              else
              {
                nodeTarget = rmA.L;
              }
              object wAB = tA.M(nodeTarget);
              rdr.M((LCE)wAB);
            }

            RCE sB = mdgn.Z(rdrz, rdr);
            clusterMap.H(node, sB);
          }
          else
          {
            object o1;
            if (source)
            {
              o1 = grB.R;
            }
            else
            {
              o1 = grB.K;
            }
            ACE eA = (ACE)cA.M(o1);
            object o2;
            if (source)
            {
              o2 = grB.K;
            }
            else
            {
              o2 = grB.R;
            }
            LCE iA = (LCE)tA.M(o2);
            RCE ytA = mdgn.G(eA, iA);
            clusterMap.H(node, ytA);
          }
        }
        nodeCursor.G();
      }
    }
  }
}
