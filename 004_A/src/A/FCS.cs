/*
 * Assigns integer layers to graph nodes by network simplex. Starting from given layers or a
 * longest-path pass, it builds a spanning tree of zero-slack edges and computes a cut value for
 * every tree edge. The main loop then repeatedly swaps a tree edge that has a negative cut value
 * for the least-slack non-tree edge that crosses the same cut in the opposite direction. The
 * per-node and per-edge arrays are shared state: Initialize fills all of them, NumberSubtree keeps
 * postOrder, lowOrder, depths and layers in step with the tree, and Exchange updates cut values,
 * parents and child lists on each swap. When the total weight can overflow int, cut values are
 * kept as High/Low int pairs with manual carry. At the end the layers are shifted so the smallest
 * is zero, written back, and the layer count is returned.
 */
namespace  A
{
  using System;
  using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

  internal class FCS
  {
    private Graph graph;
    /// <summary>
    /// Weight per edge, indexed like every other per-edge array; it is 1 for each edge when no
    /// weights are given.
    /// </summary>
    private int[] edgeWeights;
    /// <summary>
    /// Minimum span each edge must have between its two end layers; it defaults to 1.
    /// </summary>
    private int[] minLengths;
    /// <summary>
    /// Current layer of each node; NumberSubtree shifts whole subtrees of it after each exchange.
    /// </summary>
    private int[] layers;
    private KSE root;
    /// <summary>
    /// Exit number from the last tree numbering; a child's number is always below its parent's.
    /// </summary>
    private int[] postOrder;
    /// <summary>
    /// Entry number per node: the subtree of v is exactly the nodes whose postOrder lies in
    /// [lowOrder[v], postOrder[v]], so its size is postOrder[v] - lowOrder[v] + 1.
    /// </summary>
    private int[] lowOrder;
    /// <summary>
    /// Tree edge linking each non-root node to its parent; the root's entry is not read.
    /// </summary>
    private ABE[] parentEdge;
    /// <summary>
    /// Number of tree edges between each node and the root, as set by NumberSubtree.
    /// </summary>
    private int[] depths;
    /// <summary>
    /// Child cells per node; each cell's Target is the child node's index.
    /// </summary>
    private FCS.TreeCellList[] treeChildren;
    /// <summary>
    /// Tree-edge cell at which the next FindLeavingEdge scan resumes, so scans rotate through the
    /// tree.
    /// </summary>
    private FCS.TreeCell searchStart;
    private bool[] isTreeEdge;
    private FCS.TreeCellList treeEdges;
    /// <summary>
    /// Cut value of each tree edge, or its low 32 bits when cutValuesHigh is in use.
    /// </summary>
    private int[] cutValues;
    /// <summary>
    /// High 32 bits of the cut values; it is null when the summed weights fit in an int, and every
    /// cut-value routine branches on that.
    /// </summary>
    private int[] cutValuesHigh;
    private int nodeCount;
    private int edgeCount;
    /// <summary>
    /// Orientation flag per edge on the current cycle (false means it runs along the walk order);
    /// Exchange compares each flag with the leaving edge's flag.
    /// </summary>
    private bool[] edgeDirections;
    /// <summary>
    /// Parity marks whether NumberSubtree is entering (even) or leaving (odd) a node; each pass
    /// adds two per node, so the parity is even again afterwards.
    /// </summary>
    private int[] visitCount;
    /// <summary>
    /// Sized 2 * nodeCount because FindEnteringEdge pushes an (edge, node) pair for each reached
    /// node.
    /// </summary>
    private int[] stack;
    /// <summary>
    /// Layer offset a node inherits from its tree parent during NumberSubtree.
    /// </summary>
    private int[] pendingShift;
    /// <summary>
    /// Looked up by the same edge index that nodeEdges and isTreeEdge use, so position i must hold
    /// the edge with that index.
    /// </summary>
    private ABE[] edges;
    private int[] edgeSource;
    private int[] edgeTarget;
    /// <summary>
    /// Tree path between the entering edge's ends, filled by CollectCycle and walked by Exchange.
    /// </summary>
    private IES cycleEdges;
    /// <summary>
    /// Scratch list for the half of the cycle that CollectCycle collects in reverse.
    /// </summary>
    private IES pathEdges;
    private FCS.TreeCell[] childCells;
    /// <summary>
    /// A second cell per edge for treeEdges, because a cell can sit in only one list at a time and
    /// childCells are already in treeChildren.
    /// </summary>
    private FCS.TreeCell[] treeEdgeCells;
    /// <summary>
    /// Incident edge indices per node, read by FindEnteringEdge without going back to the graph.
    /// </summary>
    private int[][] nodeEdges;
    /// <summary>
    /// Shared scratch Cost: FindLeavingEdge keeps its best value here and Exchange reuses it as an
    /// accumulator.
    /// </summary>
    private FCS.Cost bestValue;
    /// <summary>
    /// Counts down from PIVOT; when it reaches zero, the next leaving-edge search scans the whole
    /// tree.
    /// </summary>
    private int searchCounter;
    /// <summary>
    /// The result of a partial search is good enough to take at once when it beats this value.
    /// </summary>
    private FCS.Cost threshold;

    public FCS()
    {
    }

    /// <summary>
    /// Period of forced full scans; it also splits small time limits from large ones in
    /// checkInterval.
    /// </summary>
    private static int PIVOT = 100;
    /// <summary>
    /// The next early-stop threshold is this fraction of the best cut value just found.
    /// </summary>
    private static double PROGRESSFACTOR = 0.7;
    private static float COREPERTIME = 30000f;

    /// <summary>
    /// A signed 64-bit quantity held as two ints: High is the upper half, Low the lower 32 bits.
    /// </summary>
    private sealed class Cost
    {
      internal int High;
      internal int Low;

      public Cost()
      {
      }
    }

    /// <summary>
    /// Link node of TreeCellList; Next and Previous belong to whichever list last added the cell.
    /// </summary>
    internal sealed class TreeCell
    {
      internal FCS.TreeCell Next;
      internal FCS.TreeCell Previous;
      internal readonly int EdgeIndex;
      internal int Target;
      internal readonly ABE Edge;

      internal TreeCell(int edgeIndex, ABE edge)
      {
        this.EdgeIndex = edgeIndex;
        this.Edge = edge;
      }
    }

    /// <summary>
    /// Intrusive doubly linked list of TreeCells; removal takes constant time because each cell
    /// carries its own links.
    /// </summary>
    internal sealed class TreeCellList
    {
      public FCS.TreeCell Head;
      public FCS.TreeCell Tail;

      public TreeCellList()
      {
      }

      /// <summary>
      /// The links are reset first, so a cell just removed from another list can be appended
      /// safely.
      /// </summary>
      public void Add(FCS.TreeCell cell)
      {
        cell.Previous = null;
        cell.Next = null;
        if (this.Tail == null)
        {
          this.Head = this.Tail = cell;
        }
        else
        {
          this.Tail.Next = cell;
          cell.Previous = this.Tail;
          this.Tail = cell;
        }
      }

      /// <summary>
      /// The cell must be in this list; its own Next and Previous are left as they are until the
      /// next Add.
      /// </summary>
      public void Remove(FCS.TreeCell cell)
      {
        if (cell == this.Head)
        {
          this.Head = cell.Next;
        }
        else
        {
          cell.Previous.Next = cell.Next;
        }
        if (cell == this.Tail)
        {
          this.Tail = cell.Previous;
        }
        else
        {
          cell.Next.Previous = cell.Previous;
        }
      }

      /// <summary>
      /// Only drops head and tail; the cells keep their old links.
      /// </summary>
      public void Clear()
      {
        this.Head = this.Tail = null;
      }
    }

    /// <summary>
    /// With no time limit, checkInterval becomes int.MaxValue, so the loop checks the clock only
    /// once.
    /// </summary>
    public virtual int S(Graph S, IEE P, OBE L, OBE T)
    {
      return this.S(S, P, L, T, null, null, false, long.MaxValue);
    }

    public virtual int S(Graph S, IEE P, OBE L, OBE T, long R)
    {
      return this.S(S, P, L, T, null, null, false, R);
    }

    /// <summary>
    /// Lets the caller supply starting layers (read from P when F is true), a root K, and tree
    /// edges marked in R.
    /// </summary>
    public virtual int S(Graph S, IEE P, OBE L, OBE T, OBE R, KSE K, bool F)
    {
      return this.S(S, P, L, T, R, K, F, long.MaxValue);
    }

    /// <summary>
    /// S is the graph, L the weights and T the minimum lengths; V is the time limit compared
    /// against MAC.T differences. P is passed to Initialize as initialLayers and is later given
    /// each node's final layer.
    /// </summary>
    public virtual int S(Graph S, IEE P, OBE L, OBE T, OBE R, KSE K, bool F, long V)
    {
      // An empty graph needs no layers.
      if (S.BS < 1)
      {
        return 0;
      }
      // One node goes straight to layer 0 as a single layer, with no tree building.
      if (S.BS == 1)
      {
        P.G(S.TS, 0);
        return 1;
      }
      long start = MAC.T();
      FCS.NotifyStart(start);
      QX handler = QX.EE(S);
      this.graph = S;

      // Builds layers, the tight tree, the numbering and the cut values that the loop below needs.
      this.Initialize(P, L, T, F, K, R, V, start);

      // No limit means the clock is never polled again; a limit of at most PIVOT is checked every
      // iteration. Otherwise the period is 1 plus a value capped at 10000, derived from PIVOT *
      // COREPERTIME / nodeCount.
      int checkInterval = V == long.MaxValue ? int.MaxValue : V <= FCS.PIVOT ? 1 : (1 + Math.Min(10000, MAC.S((float)FCS.PIVOT * FCS.COREPERTIME / this.nodeCount)));
      int iterations = 0;

      while (!handler.O())
      {
        // iterations starts at 0, so the first pass checks elapsed time before any exchange.
        if (iterations-- < 1)
        {
          if (MAC.T() - start >= V)
            break;
          iterations = checkInterval;
        }
        // Null means no tree edge has a negative cut value, so no exchange can lower the cost any
        // further.
        ABE leaving = this.FindLeavingEdge();
        if (leaving == null)
          break;
        // The entering edge must be chosen before Exchange, because it depends on the current
        // numbering.
        ABE entering = this.FindEnteringEdge(leaving);
        this.Exchange(leaving, entering);
      }

      // Shifting has to happen before write-back, so the written layers start at 0.
      int layerCount = this.NormalizeLayers();

      for (REE ree = S.IS(); ree.O; ree.G())
      {
        P.G(ree.RE, this.layers[ree.RE.U]);
      }

      return layerCount;
    }

    /// <summary>
    /// The order of steps matters: minLengths must exist before AssignLongestPathLayers, layers
    /// before BuildTightTree, and the tree lists before InitCutValues numbers the tree.
    /// </summary>
    private void Initialize(IEE initialLayers, OBE weights, OBE lengths, bool useInitialLayers, KSE rootNode, OBE treeEdgeMarks, long maxDuration, long startTime)
    {
      this.nodeCount = this.graph.BS;
      this.edgeCount = this.graph.SS;
      this.edgeWeights = new int[this.edgeCount];

      int index;
      // Each weight is stored at the index of its edge, so lookups later need no graph access.
      if (weights != null)
      {
        for (YBE ybe = this.graph.ZS(); ybe.O; ybe.G())
        {
          ABE edge = ybe.PE;
          this.edgeWeights[edge.U] = weights.J(edge);
        }
      }
      else
      {
        for (index = 0; index < this.edgeWeights.Length; ++index)
          this.edgeWeights[index] = 1;
      }
      this.minLengths = new int[this.edgeCount];

      if (lengths != null)
      {
        for (YBE ybe = this.graph.ZS(); ybe.O; ybe.G())
        {
          ABE edge = ybe.PE;
          this.minLengths[edge.U] = lengths.J(edge);
        }
      }
      else
      {
        for (index = 0; index < this.minLengths.Length; ++index)
          this.minLengths[index] = 1;
      }

      this.layers = new int[this.nodeCount];
      // Given layers are used as they are; otherwise they are computed from minLengths.
      if (useInitialLayers)
      {
        for (REE ree = this.graph.IS(); ree.O; ree.G())
        {
          KSE node = ree.RE;
          this.layers[node.U] = initialLayers.J(node);
        }
      }
      else
      {
        this.AssignLongestPathLayers();
      }

      this.postOrder = new int[this.nodeCount];
      this.lowOrder = new int[this.nodeCount];
      this.depths = new int[this.nodeCount];
      this.parentEdge = new ABE[this.nodeCount];
      this.cutValues = new int[this.edgeCount];
      // The two-word cut values are needed only when summing the weights wraps past int.MaxValue.
      this.cutValuesHigh = this.WeightsMayOverflow() ? new int[this.edgeCount] : null;
      this.treeEdges = new FCS.TreeCellList();

      if (rootNode != null)
      {
        this.root = rootNode;
      }
      else
      {
        // Without an explicit root, the first node that IS yields becomes the root.
        this.root = this.graph.IS().RE;
      }

      // Cells are created once per edge and only relinked later, so exchanges allocate nothing.
      this.childCells = new FCS.TreeCell[this.edgeCount];
      this.treeEdgeCells = new FCS.TreeCell[this.edgeCount];
      for (YBE ybe = this.graph.ZS(); ybe.O; ybe.G())
      {
        ABE edge = ybe.PE;
        int edgeIndex = edge.U;
        this.childCells[edgeIndex] = new FCS.TreeCell(edgeIndex, edge);
        this.treeEdgeCells[edgeIndex] = new FCS.TreeCell(edgeIndex, edge);
      }

      this.treeChildren = new FCS.TreeCellList[this.nodeCount];
      for (index = 0; index < this.treeChildren.Length; ++index)
        this.treeChildren[index] = new FCS.TreeCellList();

      this.isTreeEdge = new bool[this.edgeCount];
      // With marks given, the marked edges are taken as the tree; BuildTreeLists still ignores any
      // marked edge that would reach an already visited node.
      if (treeEdgeMarks == null)
      {
        this.BuildTightTree(maxDuration);
      }
      else
      {
        for (YBE ybe = this.graph.ZS(); ybe.O; ybe.G())
        {
          ABE edge = ybe.PE;
          if (treeEdgeMarks.M(edge))
            this.isTreeEdge[edge.U] = true;
        }
      }

      // Orients the marked edges away from the root, filling parentEdge, treeChildren and
      // treeEdges.
      this.BuildTreeLists();

      this.searchStart = this.treeEdges.Head;
      this.edgeDirections = new bool[this.edgeCount];
      this.visitCount = new int[this.nodeCount];
      this.pendingShift = new int[this.nodeCount];
      this.edgeSource = new int[this.edgeCount];
      this.edgeTarget = new int[this.edgeCount];
      this.edges = this.graph.AS();
      // Copies the end indices into flat arrays for the hot loops in NumberSubtree and
      // FindEnteringEdge.
      for (index = 0; index < this.edgeCount; ++index)
      {
        ABE edge = this.edges[index];
        this.edgeSource[index] = edge.O.U;
        this.edgeTarget[index] = edge.G.U;
      }

      this.cycleEdges = new IES(this.nodeCount);
      this.pathEdges = new IES(this.nodeCount);
      this.stack = new int[2 * this.nodeCount];
      this.nodeEdges = new int[this.nodeCount][];
      for (REE ree = this.graph.IS(); ree.O; ree.G())
      {
        KSE node = ree.RE;
        int nodeIndex = node.U;
        // The array length is taken from KE, and the ME loop below fills exactly that many slots.
        this.nodeEdges[nodeIndex] = new int[node.KE];
        int count = 0;
        for (YBE ybe = node.ME(); ybe.O; ybe.G())
        {
          this.nodeEdges[nodeIndex][count] = ybe.PE.U;
          count++;
        }
      }

      this.bestValue = new FCS.Cost();
      this.threshold = new FCS.Cost();
      this.searchCounter = 0;

      // If the time limit is already spent, cut values stay zero; no edge then counts as leaving,
      // and the loop ends at once.
      long remaining = maxDuration - MAC.T() + startTime;
      if (remaining > 0L)
      {
        this.InitCutValues();
      }
    }

    /// <summary>
    /// Returns true as soon as the running sum of weights turns negative. Example: two weights of
    /// 2^30 sum to 2^31, which wraps to a negative int. A negative weight also gives true.
    /// </summary>
    private bool WeightsMayOverflow()
    {
      int sum = 0;
      for (int index = 0; index < this.edgeWeights.Length; ++index)
      {
        int weight = this.edgeWeights[index];
        sum += weight;
        if (sum < 0)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Layers start at zero. Visiting nodes in the order from ISE.S, each node raises the layer at
    /// the G end of each JE edge to at least its own layer plus that edge's minLength. Example: a
    /// node at layer 2 with a length-1 edge to a node at layer 1 lifts that node to 3.
    /// </summary>
    private void AssignLongestPathLayers()
    {
      VSE order = ISE.S(this.graph);

      for (REE ree = order.OS(); ree.O; ree.G())
      {
        KSE node = ree.RE;
        int layer = this.layers[node.U];
        for (YBE ybe = node.JE(); ybe.O; ybe.G())
        {
          ABE edge = ybe.PE;
          if (layer + this.minLengths[edge.U] > this.layers[edge.G.U])
            this.layers[edge.G.U] = layer + this.minLengths[edge.U];
        }
      }
    }

    /// <summary>
    /// After ICS.S has worked on the layers, this runs a depth-first walk from the root that marks
    /// a zero-slack edge to each newly reached node. Each node keeps its own edge cursor, so its
    /// scan resumes where it last stopped.
    /// </summary>
    private void BuildTightTree(long maxDuration)
    {
      ICS tightener = new ICS();
      tightener.S(this.graph, this.layers, this.minLengths, maxDuration);
      IES nodeStack = new IES();
      nodeStack.M(this.root);
      bool[] visited = new bool[this.nodeCount];
      YBE[] cursors = new YBE[this.nodeCount];

      for (REE ree = this.graph.IS(); ree.O; ree.G())
      {
        cursors[ree.RE.U] = ree.RE.ME();
      }
      while (!nodeStack.get_G())
      {
        KSE node = (KSE)nodeStack.NS(nodeStack.get_Count() - 1);
        visited[node.U] = true;
        YBE cursor = cursors[node.U];
        while (cursor.O)
        {
          ABE edge = cursor.PE;
          KSE opposite = edge.W(node);
          // Slack is the span minus minLength; only edges with slack 0 may join the tree.
          if (!visited[opposite.U] && this.layers[edge.G.U] - this.layers[edge.O.U] - this.minLengths[edge.U] == 0)
          {
            this.isTreeEdge[edge.U] = true;
            nodeStack.M(opposite);
            break;
          }
          cursor.G();
        }
        // If no new node was pushed, the node is still on top and has nothing left to reach, so it
        // is popped.
        if (nodeStack.NS(nodeStack.get_Count() - 1) == (object)node)
        {
          nodeStack.CS(nodeStack.get_Count() - 1);
        }
      }
    }

    /// <summary>
    /// Runs the same cursor-based walk as BuildTightTree, but follows isTreeEdge marks. For each
    /// newly reached node it sets the parent edge, the child cell and the treeEdges entry.
    /// </summary>
    private void BuildTreeLists()
    {
      IES nodeStack = new IES();
      nodeStack.M(this.root);
      bool[] visited = new bool[this.nodeCount];
      YBE[] cursors = new YBE[this.nodeCount];

      for (REE ree = this.graph.IS(); ree.O; ree.G())
      {
        cursors[ree.RE.U] = ree.RE.ME();
      }
      while (!nodeStack.get_G())
      {
        KSE node = (KSE)nodeStack.NS(nodeStack.get_Count() - 1);
        visited[node.U] = true;
        YBE cursor = cursors[node.U];
        while (cursor.O)
        {
          ABE edge = cursor.PE;
          KSE opposite = edge.W(node);
          if (!visited[opposite.U] && this.isTreeEdge[edge.U])
          {
            // Target is set here because a child cell only records the node it leads to, relative
            // to this orientation.
            FCS.TreeCell cell = this.childCells[edge.U];
            cell.Target = opposite.U;
            this.treeChildren[node.U].Add(cell);
            this.parentEdge[opposite.U] = edge;
            this.treeEdges.Add(this.treeEdgeCells[edge.U]);
            nodeStack.M(opposite);
            break;
          }
          cursor.G();
        }
        if (nodeStack.NS(nodeStack.get_Count() - 1) == (object)node)
        {
          nodeStack.CS(nodeStack.get_Count() - 1);
        }
      }
    }

    /// <summary>
    /// Sums weight * (span - minLength) over all edges whose span is at least their minimum length.
    /// Example: span 3, length 1 and weight 2 add 4.
    /// </summary>
    private double ComputeCost()
    {
      int[] sources = this.edgeSource;
      int[] targets = this.edgeTarget;
      int[] layerArray = this.layers;
      int[] lengths = this.minLengths;
      int[] weights = this.edgeWeights;
      double cost = 0.0;
      for (int index = 0; index < this.edgeCount; ++index)
      {
        double span = layerArray[targets[index]] - layerArray[sources[index]];
        if (span >= lengths[index])
        {
          cost += (span - lengths[index]) * weights[index];
        }
      }
      return cost;
    }

    private void InitCutValues()
    {
      // The first numbering starts at order 1 and depth 0 with no shift node, so the layers keep
      // their values.
      this.Renumber(this.root, null, 1, 0);
      int count = this.graph.BS;
      // Priority count - depth is smaller for deeper nodes. Each parent edge's cut value needs its
      // children's cut values first, so nodes must come out deepest first.
      VMC queue = new VMC(this.graph, count + 1);
      for (REE ree = this.graph.IS(); ree.O; ree.G())
      {
        KSE node = ree.RE;
        queue.Q(node, count - this.depths[node.U]);
      }
      while (!queue.I)
      {
        this.ComputeCutValue(queue.D());
      }
      queue.O();
    }

    /// <summary>
    /// Computes the cut value of the node's parent edge from the node's own incident edges only.
    /// The parent edge's weight is the start value. A non-tree edge adds its weight when not
    /// chained with the parent edge and subtracts it when chained. A child tree edge contributes
    /// its weight minus its cut value, with the sign flipped when chained. Example: parent weight 1
    /// plus one unchained non-tree edge of weight 2 gives 3.
    /// </summary>
    private void ComputeCutValue(KSE node)
    {
      if (node == this.root)
      {
        return;
      }
      ABE parent = this.parentEdge[node.U];
      int low = this.edgeWeights[parent.U];
      int high = 0;
      FCS.Cost sum = new FCS.Cost();

      // The two-word branch applies the same rules with carry-aware Add and Subtract on High/Low
      // pairs.
      if (this.cutValuesHigh != null)
      {
        for (YBE ybe = node.ME(); ybe.O; ybe.G())
        {
          ABE edge = ybe.PE;
          int index = edge.U;
          if (!this.isTreeEdge[index])
          {
            if (!this.AreChained(edge, parent))
              FCS.Add(high, low, 0, this.edgeWeights[index], sum);
            else
              FCS.Subtract(high, low, 0, this.edgeWeights[index], sum);
            high = sum.High;
            low = sum.Low;
          }
          else if (edge != parent)
          {
            // Both branches form (weight - cut) or (cut - weight) into sum first, then fold it
            // into the running total.
            if (!this.AreChained(edge, parent))
              FCS.Subtract(0, this.edgeWeights[index], this.cutValuesHigh[index], this.cutValues[index], sum);
            else
              FCS.Subtract(this.cutValuesHigh[index], this.cutValues[index], 0, this.edgeWeights[index], sum);
            // Passing sum as both input and output works, because Add reads its int arguments
            // before writing.
            FCS.Add(high, low, sum.High, sum.Low, sum);
            high = sum.High;
            low = sum.Low;
          }
        }
      }
      else
      {
        for (YBE ybe = node.ME(); ybe.O; ybe.G())
        {
          ABE edge = ybe.PE;
          int index = edge.U;
          if (!this.isTreeEdge[index])
          {
            if (!this.AreChained(parent, edge))
              low += this.edgeWeights[index];
            else
              low -= this.edgeWeights[index];
          }
          else if (edge != parent)
          {
            if (!this.AreChained(edge, parent))
              low += this.edgeWeights[index] - this.cutValues[index];
            else
              low += this.cutValues[index] - this.edgeWeights[index];
          }
        }
      }

      // Only the parent edge's entry changes; the root has none, which is why it returns early.
      this.cutValues[parent.U] = low;
      if (this.cutValuesHigh != null)
      {
        this.cutValuesHigh[parent.U] = high;
      }
    }

    /// <summary>
    /// True when the end one edge records as edgeSource is the other's edgeTarget, in either order.
    /// </summary>
    private bool AreChained(ABE first, ABE second)
    {
      return first.O == second.G || first.G == second.O;
    }

    private void Renumber(KSE start, KSE shiftNode, int order, int level)
    {
      this.NumberSubtree(start, shiftNode, order, level);
    }

    /// <summary>
    /// Numbers the tree below start with an explicit stack. On entry it sets lowOrder to the
    /// current counter and depth to level; on exit it sets postOrder and advances the counter. When
    /// shiftNode is reached, it computes the shift that makes shiftNode's parent edge tight and
    /// passes it to every node below through pendingShift. All other nodes inherit shift 0 from
    /// start.
    /// </summary>
    private void NumberSubtree(KSE start, KSE shiftNode, int order, int level)
    {
      int top = 0;
      // -1 never matches a node index, so a null shiftNode means no layer changes.
      int shiftIndex = shiftNode == null ? -1 : shiftNode.U;
      int startIndex = start.U;
      int[] nodeStack = this.stack;
      nodeStack[0] = startIndex;
      int[] shifts = this.pendingShift;
      shifts[startIndex] = 0;
      int[] lengths = this.minLengths;
      FCS.TreeCellList[] children = this.treeChildren;
      int[] layerArray = this.layers;
      ABE[] parents = this.parentEdge;
      int[] visits = this.visitCount;
      int[] lows = this.lowOrder;
      int[] depthArray = this.depths;
      int[] posts = this.postOrder;
      int[] sources = this.edgeSource;
      int[] targets = this.edgeTarget;

      while (top >= 0)
      {
        int node = nodeStack[top];
        // Odd parity means the node's children are finished, so this is its exit.
        if (visits[node] % 2 != 0)
        {
          visits[node]++;
          posts[node] = order++;
          --top;
          --level;
        }
        else
        {
          int shift = shifts[node];
          visits[node]++;
          lows[node] = order;
          depthArray[node] = level;
          // Example with shiftNode as the edge's source: source layer 1, target layer 5 and length
          // 1 give shift -1 - 1 + 5 = 3. The source moves to 4, leaving slack 5 - 4 - 1 = 0.
          if (node == shiftIndex)
          {
            int edgeIndex = parents[shiftIndex].U;
            int source = sources[edgeIndex];
            int target = targets[edgeIndex];
            if (source == shiftIndex)
              shift = -lengths[edgeIndex] - layerArray[source] + layerArray[target];
            else
              shift = lengths[edgeIndex] + layerArray[source] - layerArray[target];
          }
          // The shift has to be applied before the children are pushed, since they copy it
          // unchanged.
          layerArray[node] += shift;
          ++level;
          for (FCS.TreeCell cell = children[node].Head; cell != null; cell = cell.Next)
          {
            int child = cell.Target;
            shifts[child] = shift;
            nodeStack[++top] = child;
          }
        }
      }
    }

    /// <summary>
    /// True when the tree edge does not separate node from the root, meaning node stays on the
    /// root's side once the edge is removed.
    /// </summary>
    private bool IsAbove(ABE edge, KSE node)
    {
      return !this.IsOnPath(edge, node, this.root);
    }

    private bool IsOnPath(ABE edge, KSE first, KSE second)
    {
      int target = edge.G.U;
      int source = edge.O.U;
      return this.IsOnPath(target, source, first.U, second.U);
    }

    /// <summary>
    /// For a tree edge, the end with the smaller postOrder is the child, and its [lowOrder,
    /// postOrder] range is the side cut off from the root. The edge lies on the tree path between
    /// node1 and node2 exactly when one of them is inside that range and the other is not.
    /// </summary>
    private bool IsOnPath(int end1, int end2, int node1, int node2)
    {
      int post;
      int low;
      if (this.postOrder[end1] <= this.postOrder[end2])
      {
        post = this.postOrder[end1];
        low = this.lowOrder[end1];
      }
      else
      {
        post = this.postOrder[end2];
        low = this.lowOrder[end2];
      }
      int order1 = this.postOrder[node1];
      int order2 = this.postOrder[node2];
      bool contains1 = low <= order1 && order1 <= post;
      bool contains2 = low <= order2 && order2 <= post;
      return contains1 != contains2;
    }

    /// <summary>
    /// Climbs from both nodes to their lowest common ancestor. The first node's edges are appended
    /// in climbing order. The second node's edges are gathered in pathEdges and appended in
    /// reverse, so path runs from first to the ancestor and then down to second. A directions entry
    /// is false when the edge's O end comes first along that path; the two halves test opposite
    /// ends because the second half is walked backwards.
    /// </summary>
    private KSE CollectCycle(KSE first, KSE second, IES path, bool[] directions)
    {
      int firstIndex = first.U;
      int secondIndex = second.U;
      ABE firstEdge;
      ABE secondEdge;
      this.pathEdges.Clear();
      // Only the deeper side climbs until both depths are equal; after that both sides climb
      // together until they meet.
      while (this.depths[firstIndex] < this.depths[secondIndex])
      {
        secondEdge = this.parentEdge[secondIndex];
        this.pathEdges.M(secondEdge);
        directions[secondEdge.U] = secondEdge.G != second;
        second = secondEdge.W(second);
        secondIndex = second.U;
      }
      while (this.depths[firstIndex] > this.depths[secondIndex])
      {
        firstEdge = this.parentEdge[firstIndex];
        path.M(firstEdge);
        directions[firstEdge.U] = firstEdge.O != first;
        first = firstEdge.W(first);
        firstIndex = first.U;
      }
      while (first != second)
      {
        firstEdge = this.parentEdge[firstIndex];
        path.M(firstEdge);
        directions[firstEdge.U] = firstEdge.O != first;
        first = firstEdge.W(first);
        firstIndex = first.U;
        secondEdge = this.parentEdge[secondIndex];
        this.pathEdges.M(secondEdge);
        directions[secondEdge.U] = secondEdge.G != second;
        second = secondEdge.W(second);
        secondIndex = second.U;
      }
      for (int index = this.pathEdges.get_Count() - 1; index >= 0; --index)
      {
        path.M(this.pathEdges.NS(index));
      }
      return first;
    }

    /// <summary>
    /// Scans up to nodeCount cells from searchStart, wrapping at the end, which covers every tree
    /// edge. It keeps the most negative cut value. A partial scan stops early at the first
    /// improvement below threshold; every PIVOT calls, a full scan runs instead.
    /// </summary>
    private ABE FindLeavingEdge()
    {
      bool fullSearch = false;
      if (this.searchCounter == 0)
      {
        this.searchCounter = FCS.PIVOT;
        fullSearch = true;
      }
      --this.searchCounter;
      FCS.Cost best = this.bestValue;
      best.High = 0;
      best.Low = 0;
      ABE result = null;
      int[] lowValues = this.cutValues;
      int[] highValues = this.cutValuesHigh;
      bool lowOnly = highValues == null;
      FCS.TreeCell cell = this.searchStart;
      FCS.TreeCell found = null;

      for (int index = 0; index < this.nodeCount; ++index)
      {
        if (cell == null)
        {
          cell = this.treeEdges.Head;
        }
        int edgeIndex = cell.EdgeIndex;
        bool better = false;
        if (lowOnly)
        {
          if (lowValues[edgeIndex] < best.Low)
          {
            best.Low = lowValues[edgeIndex];
            better = true;
          }
        }
        else
        {
          int low = lowValues[edgeIndex];
          int high = highValues[edgeIndex];
          // In two-word mode, a negative value always has a negative High, so High < 0 is the test
          // for a negative cut value.
          if (high < 0 && (high < best.High || (high <= best.High && low < best.Low)))
          {
            best.High = high;
            best.Low = low;
            better = true;
          }
        }
        if (better)
        {
          result = cell.Edge;
          found = cell;
          if (!fullSearch && FCS.Compare(best, this.threshold, !lowOnly) < 0)
            break;
        }
        cell = cell.Next;
      }

      // When nothing is negative, the scan position is kept and null reports that the optimum is
      // reached.
      if (result == null)
      {
        this.searchStart = cell;
        return null;
      }

      // Example: a best value of -10 sets the next threshold to MAC.S(-7.0), so later partial
      // scans take the first edge that is at least about that good.
      if (lowOnly)
        this.threshold.Low = MAC.S(best.Low * FCS.PROGRESSFACTOR);
      else
        this.threshold.High = MAC.S(best.High * FCS.PROGRESSFACTOR);
      this.searchStart = found.Next;
      return result;
    }

    /// <summary>
    /// Removing the leaving edge splits the tree into two parts. This walks the tree edges of the
    /// smaller part and looks at every non-tree edge that leaves it. It accepts only edges whose
    /// edgeSource is on the same side as the leaving edge's target, so they cross the cut opposite
    /// to the leaving edge. It returns the one with least slack. At least one such edge must exist,
    /// as bestEdge starts at -1.
    /// </summary>
    private ABE FindEnteringEdge(ABE leaving)
    {
      int bestEdge = -1;
      int bestSlack = int.MaxValue;
      int source = leaving.O.U;
      int target = leaving.G.U;
      int[] posts = this.postOrder;
      int[] lows = this.lowOrder;
      int targetPost = posts[target];
      int sourcePost = posts[source];
      int[] layerArray = this.layers;
      int[] lengths = this.minLengths;
      int[][] adjacency = this.nodeEdges;
      int[] sources = this.edgeSource;
      int[] targets = this.edgeTarget;
      bool[] inTree = this.isTreeEdge;
      // total is nodeCount - 1. When the source is the child end, the two parts have sourceSize +
      // 1 and total - sourceSize nodes, which together make nodeCount.
      int sourceSize = sourcePost - lows[source];
      int targetSize = targetPost - lows[target];
      int rootIndex = this.root.U;
      int total = posts[rootIndex] - lows[rootIndex];
      int sizeAtSource;
      int sizeAtTarget;
      int subtreeHigh;
      int subtreeLow;
      if (sourcePost <= targetPost)
      {
        sizeAtSource = sourceSize + 1;
        sizeAtTarget = total - sourceSize;
        subtreeHigh = sourcePost;
        subtreeLow = lows[source];
      }
      else
      {
        sizeAtSource = total - targetSize;
        sizeAtTarget = targetSize + 1;
        subtreeHigh = targetPost;
        subtreeLow = lows[target];
      }
      // Records which side of the cut holds the leaving edge's target, so crossing direction can
      // be tested by postOrder ranges alone.
      bool targetInside = subtreeLow <= targetPost && targetPost <= subtreeHigh;
      // Walking the smaller part bounds the work by that part's size; a tie walks from the source.
      int start = sizeAtSource > sizeAtTarget ? target : source;
      int leavingIndex = leaving.U;
      int[] nodeStack = this.stack;
      // The stack holds (arrival edge, node) pairs; -1 marks the start node, which has no arrival
      // edge.
      nodeStack[0] = -1;
      nodeStack[1] = start;
      int top = 1;

      while (top >= 0)
      {
        int node = nodeStack[top--];
        int fromEdge = nodeStack[top--];
        for (int index = adjacency[node].Length - 1; index >= 0; --index)
        {
          int edge = adjacency[node][index];
          // Skipping the arrival edge stops the walk from going back up, and skipping the leaving
          // edge keeps it on one side of the cut.
          if (edge == fromEdge || edge == leavingIndex)
            continue;
          if (inTree[edge])
          {
            nodeStack[++top] = edge;
            int first = sources[edge];
            nodeStack[++top] = first == node ? targets[edge] : first;
          }
          else
          {
            int sourceOrder = posts[sources[edge]];
            int targetOrder = posts[targets[edge]];
            bool sourceIn = subtreeLow <= sourceOrder && sourceOrder <= subtreeHigh;
            bool targetIn = subtreeLow <= targetOrder && targetOrder <= subtreeHigh;
            if (sourceIn != targetIn && sourceIn == targetInside)
            {
              int slack = layerArray[targets[edge]] - layerArray[sources[edge]] - lengths[edge];
              if (slack < bestSlack)
              {
                bestSlack = slack;
                bestEdge = edge;
                // Slack 0 cannot be beaten, so the walk ends at once.
                if (bestSlack == 0)
                {
                  top = -1;
                  break;
                }
              }
            }
          }
        }
      }
      return this.edges[bestEdge];
    }

    /// <summary>
    /// Swaps leaving out of the tree and entering in. It collects the tree cycle from the entering
    /// end below the leaving edge and adjusts each cycle edge's cut value by the leaving cut value:
    /// added when its direction differs from the leaving edge's, subtracted otherwise. On the
    /// stretch up to the leaving edge, parent links and child cells are reversed. Finally the
    /// entering edge is attached and the affected subtree is renumbered and shifted.
    /// </summary>
    private void Exchange(ABE leaving, ABE entering)
    {
      this.cycleEdges.Clear();
      KSE node;
      KSE lca;
      int leavingIndex = leaving.U;
      int enteringIndex = entering.U;
      KSE enteringSource = entering.O;
      KSE enteringTarget = entering.G;
      // The entering end that lies below the leaving edge starts the cycle, so the first half of
      // the cycle contains the leaving edge.
      if (this.IsAbove(leaving, enteringTarget))
      {
        node = enteringSource;
        this.edgeDirections[enteringIndex] = true;
        lca = this.CollectCycle(enteringSource, enteringTarget, this.cycleEdges, this.edgeDirections);
      }
      else
      {
        node = enteringTarget;
        this.edgeDirections[enteringIndex] = false;
        lca = this.CollectCycle(enteringTarget, enteringSource, this.cycleEdges, this.edgeDirections);
      }

      ABE previous = entering;
      bool reorienting = true;
      // The leaving edge's old cut value is read before the loop, because the loop overwrites it.
      int cutLow = this.cutValues[leavingIndex];
      int cutHigh = this.cutValuesHigh == null ? 0 : this.cutValuesHigh[leavingIndex];
      bool direction = this.edgeDirections[leavingIndex];
      int current = node.U;
      FCS.Cost sum = this.bestValue;
      sum.High = 0;
      sum.Low = 0;

      if (this.cutValuesHigh != null)
      {
        for (int index = 0; index < this.cycleEdges.get_Count(); ++index)
        {
          ABE edge = (ABE)this.cycleEdges.NS(index);
          int edgeIndex = edge.U;
          if (this.edgeDirections[edgeIndex] != direction)
            FCS.Add(this.cutValuesHigh[edgeIndex], this.cutValues[edgeIndex], cutHigh, cutLow, sum);
          else
            FCS.Subtract(this.cutValuesHigh[edgeIndex], this.cutValues[edgeIndex], cutHigh, cutLow, sum);
          this.cutValuesHigh[edgeIndex] = sum.High;
          this.cutValues[edgeIndex] = sum.Low;
          // Until the leaving edge is met, each edge's upper end becomes the child of its lower
          // end. The leaving edge's cell is removed and not re-added, which detaches it from the
          // tree.
          if (reorienting)
          {
            this.parentEdge[current] = previous;
            int child = current;
            node = edge.W(node);
            current = node.U;
            FCS.TreeCell cell = this.childCells[edgeIndex];
            this.treeChildren[current].Remove(cell);
            if (edge == leaving)
            {
              reorienting = false;
            }
            else
            {
              this.treeChildren[child].Add(cell);
              cell.Target = current;
              previous = edge;
            }
          }
        }
      }
      else
      {
        for (int index = 0; index < this.cycleEdges.get_Count(); ++index)
        {
          ABE edge = (ABE)this.cycleEdges.NS(index);
          int edgeIndex = edge.U;
          if (this.edgeDirections[edgeIndex] != direction)
            this.cutValues[edgeIndex] += cutLow;
          else
            this.cutValues[edgeIndex] -= cutLow;
          if (reorienting)
          {
            this.parentEdge[current] = previous;
            int child = current;
            node = edge.W(node);
            current = node.U;
            FCS.TreeCell cell = this.childCells[edgeIndex];
            this.treeChildren[current].Remove(cell);
            if (edge == leaving)
            {
              reorienting = false;
            }
            else
            {
              this.treeChildren[child].Add(cell);
              cell.Target = current;
              previous = edge;
            }
          }
        }
      }

      // The entering edge takes the leaving cut value, negated when both have the same direction
      // flag.
      if (this.cutValuesHigh != null)
      {
        if (this.edgeDirections[leavingIndex] != this.edgeDirections[enteringIndex])
        {
          this.cutValuesHigh[enteringIndex] = cutHigh;
          this.cutValues[enteringIndex] = cutLow;
        }
        else
        {
          FCS.Negate(cutHigh, cutLow, sum);
          this.cutValuesHigh[enteringIndex] = sum.High;
          this.cutValues[enteringIndex] = sum.Low;
        }
      }
      else
      {
        this.cutValues[enteringIndex] = this.edgeDirections[leavingIndex] == this.edgeDirections[enteringIndex] ? -cutLow : cutLow;
      }

      this.isTreeEdge[leavingIndex] = false;
      this.isTreeEdge[enteringIndex] = true;
      this.treeEdges.Remove(this.treeEdgeCells[leavingIndex]);
      this.treeEdges.Add(this.treeEdgeCells[enteringIndex]);
      int lcaIndex = lca.U;
      FCS.TreeCell enteringCell = this.childCells[enteringIndex];
      // IsAbove still sees the old numbering here; Renumber must come after it. Renumbering from
      // lca with its old lowOrder reuses the same number range, because the subtree's node set
      // does not change. The endpoint that was cut off is shifted so the entering edge becomes
      // tight.
      if (this.IsAbove(leaving, enteringSource))
      {
        enteringCell.Target = enteringTarget.U;
        this.treeChildren[enteringSource.U].Add(enteringCell);
        this.Renumber(lca, enteringTarget, this.lowOrder[lcaIndex], this.depths[lcaIndex]);
      }
      else
      {
        enteringCell.Target = enteringSource.U;
        this.treeChildren[enteringTarget.U].Add(enteringCell);
        this.Renumber(lca, enteringSource, this.lowOrder[lcaIndex], this.depths[lcaIndex]);
      }
    }

    /// <summary>
    /// Shifts all layers so the minimum is 0 and returns the number of layers. Example: layers from
    /// -2 to 3 become 0 to 5, and the method returns 6.
    /// </summary>
    private int NormalizeLayers()
    {
      int min = int.MaxValue;
      int max = -2147483647;

      for (int index = 0; index < this.layers.Length; ++index)
      {
        int layer = this.layers[index];
        if (layer < min)
          min = layer;
        if (layer > max)
          max = layer;
      }

      if (min != 0)
      {
        for (int index = 0; index < this.layers.Length; ++index)
          this.layers[index] -= min;
        max -= min;
      }

      return max + 1;
    }

    /// <summary>
    /// Walks the tree from the root through child lists and prints each mismatch it finds: a wrong
    /// parent edge, a missing tree mark, a node reached twice, or a tree edge with nonzero slack.
    /// It also prints any edge with negative slack and any node the walk never reached, then prints
    /// the overall result.
    /// </summary>
    private void CheckConsistency()
    {
      VSE queue = new VSE();
      queue.M((object)this.root);
      bool consistent = true;
      bool[] visited = new bool[this.nodeCount];

      while (!queue.G)
      {
        KSE node = queue.XS();
        visited[node.U] = true;
        for (FCS.TreeCell cell = this.treeChildren[node.U].Head; cell != null; cell = cell.Next)
        {
          ABE edge = this.edges[cell.EdgeIndex];
          queue.EE(edge.W(node));
          if (this.parentEdge[edge.W(node).U] != edge)
          {
            consistent = false;
            Console.Out.WriteLine("Parent inconsistent");
          }
          if (!this.isTreeEdge[cell.EdgeIndex])
          {
            consistent = false;
            Console.Out.WriteLine("treeEdge mark inconsistent");
          }
          if (visited[edge.W(node).U])
          {
            consistent = false;
            Console.Out.WriteLine("Loop !");
          }
          if (this.layers[edge.G.U] - this.layers[edge.O.U] - this.minLengths[edge.U] != 0)
          {
            consistent = false;
            Console.Out.WriteLine("Slack int Tree != 0");
          }
        }
      }

      for (YBE ybe = this.graph.ZS(); ybe.O; ybe.G())
      {
        ABE edge = ybe.PE;
        if (this.layers[edge.G.U] - this.layers[edge.O.U] - this.minLengths[edge.U] < 0)
        {
          consistent = false;
          Console.Out.WriteLine("Slack < 0");
        }
      }

      for (int index = 0; index < this.nodeCount; ++index)
      {
        if (!visited[index])
        {
          consistent = false;
          Console.Out.WriteLine("Node not visited !");
        }
      }

      Console.Out.WriteLine("Conistent:" + consistent);
    }

    private static void NotifyStart(long start)
    {
    }

    /// <summary>
    /// Adds two 64-bit values held as High/Low int pairs. The carry out of the unsigned low sum is
    /// bit 31 of (a &amp; b) | ((a | b) &amp; ~sum). Example: low -1 plus low 1 gives low 0 with
    /// carry 1.
    /// </summary>
    private static void Add(int high1, int low1, int high2, int low2, FCS.Cost result)
    {
      int low = low1 + low2;
      int carry = (int)((uint)(low1 & low2 | (low1 | low2) & ~low) >> 31);
      int high = high1 + high2 + carry;
      result.High = high;
      result.Low = low;
    }

    /// <summary>
    /// Subtracts the second pair from the first. The borrow is bit 31 of (~a &amp; b) | (~(a ^ b)
    /// &amp; diff). Example: low 0 minus low 1 gives low -1 and takes 1 from High.
    /// </summary>
    private static void Subtract(int high1, int low1, int high2, int low2, FCS.Cost result)
    {
      int low = low1 - low2;
      int borrow = (int)((uint)(~low1 & low2 | ~(low1 ^ low2) & low) >> 31);
      int high = high1 - high2 - borrow;
      result.High = high;
      result.Low = low;
    }

    /// <summary>
    /// Negates a pair by two's complement. High gets the +1 carry only when low is 0, because only
    /// then do both ~low and ~negatedLow have bit 31 set.
    /// </summary>
    private static void Negate(int high, int low, FCS.Cost result)
    {
      int negatedLow = ~low + 1;
      int carry = (int)((uint)(~low & ~negatedLow) >> 31);
      int negatedHigh = ~high + carry;
      result.High = negatedHigh;
      result.Low = negatedLow;
    }

    /// <summary>
    /// Orders by High first when compareHigh is set, then by Low compared as a signed int; it
    /// returns -1, 0 or 1.
    /// </summary>
    private static int Compare(FCS.Cost first, FCS.Cost second, bool compareHigh)
    {
      if (compareHigh)
      {
        if (first.High < second.High)
          return -1;
        if (first.High > second.High)
          return 1;
      }
      if (first.Low < second.Low)
        return -1;
      if (first.Low > second.Low)
        return 1;
      return 0;
    }
  }
}
