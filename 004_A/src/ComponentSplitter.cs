/*
 * Splits a graph into clusters by repeatedly removing the edge with the highest betweenness score
 * and keeping the best-scoring partition seen. FindBestCut starts a PartitionStrategy with the
 * graph's connected components. It then loops: the strategy dequeues the top edge, the edge is
 * hidden, and ClassifyCycleParity tells whether its component fell apart. The strategy then either
 * stores the intact component back or splits it, and after each split the partition is scored by
 * the ClusterMeasure and kept as a CutResult if it wins. LocalPartitionStrategy rescores only
 * around each removed edge, and RandomizedPartitionStrategy defers rescoring of large components
 * into batches held in a CandidateQueue. The nested strategies read the splitter's settings fields
 * through their owner reference.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class ComponentSplitter
{
    /// <summary>
    /// SetMode passes these values unchanged to the betweenness calculator; FindBestCut itself only
    /// checks for LocalMode, which selects LocalPartitionStrategy.
    /// </summary>
    internal const int DefaultMode = 0;
    internal const int PivotMode = 1;
    internal const int LocalMode = 2;
    internal const int RandomMode = 3;
    /// <summary>
    /// Shared by every strategy that FindBestCut creates; its mode, path length and uniform-flow
    /// flag are set through this class's setters.
    /// </summary>
    private readonly EdgeBetweennessCalculator betweennessCalculator;
    private int mode;
    private ClusterMeasure cutEvaluator;
    /// <summary>
    /// Components with more nodes than this get scored and have their edges queued; smaller ones
    /// have their edges taken out of the queue. The setter never stores less than 2.
    /// </summary>
    private int splitThreshold;
    private int minParts;
    /// <summary>
    /// Compared with the partition count in FindBestCut's loop, so it caps partitions rather than
    /// removed edges.
    /// </summary>
    private int maxIterations;
    private bool degreeRuleEnabled;
    private double densityFactor;
    private bool randomized;

    /// <summary>
    /// Adds the source value into the destination for each item the cursor yields; ToFirst comes
    /// first so that a cursor used before is read again from the start.
    /// </summary>
    internal static void AddDoubleValues(ICursor pCursor, IDataMap pDestMap, IDataProvider pSrcMap)
    {
      pCursor.ToFirst();
      while (pCursor.Ok)
      {
        pDestMap.SetDouble(pCursor.Current, pDestMap.GetDouble(pCursor.Current) + pSrcMap.GetDouble(pCursor.Current));
        pCursor.Next();
      }
    }

    /// <summary>
    /// LocalPartitionStrategy pairs this with AddDoubleValues to take out and later put back the
    /// local share of edge scores.
    /// </summary>
    internal static void SubtractDoubleValues(ICursor pCursor, IDataMap pDestMap, IDataProvider pSrcMap)
    {
      pCursor.ToFirst();
      while (pCursor.Ok)
      {
        pDestMap.SetDouble(pCursor.Current, pDestMap.GetDouble(pCursor.Current) - pSrcMap.GetDouble(pCursor.Current));
        pCursor.Next();
      }
    }

    /// <summary>
    /// Used both to snapshot component ids and to hand them to the caller; the destination must
    /// accept every node the cursor yields.
    /// </summary>
    internal static void CopyIntValues(ICursor pCursor, IDataProvider pSrcMap, IDataAcceptor pDestMap)
    {
      pCursor.ToFirst();
      while (pCursor.Ok)
      {
        pDestMap.SetInt(pCursor.Current, pSrcMap.GetInt(pCursor.Current));
        pCursor.Next();
      }
    }

    /// <summary>
    /// Labels the source with +pComp and the target with -pComp, then floods from both. Reaching a
    /// node that carries the opposite sign means the ends are still joined, so it returns 1; if
    /// both floods run out, it returns 2. The edge must already be hidden, or the search would
    /// cross it at once. Any other label, including zero or one left by an earlier call, counts as
    /// unvisited and is overwritten, so pComp must differ in magnitude from all earlier labels in
    /// the map.
    /// </summary>
    internal static int ClassifyCycleParity(Edge pEdge, INodeMap pCompMap, int pComp)
    {
      NodeList nodeList = new NodeList();
      nodeList.Add(pEdge.Source);
      pCompMap.SetInt(pEdge.Source, pComp);
      nodeList.Add(pEdge.Target);
      pCompMap.SetInt(pEdge.Target, -pComp);
      while (!nodeList.IsEmpty())
      {
        Node pNode = nodeList.PopNode();
        int component = pCompMap.GetInt(pNode);
        IEdgeCursor edgeCursor = pNode.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
          Node node = edgeCursor.Edge.Opposite(pNode);
          int neighborComponent = pCompMap.GetInt(node);
          // A differing label is either the other side's sign or a stale mark, and only the other
          // side's sign ends the search.
          if (neighborComponent != component)
          {
            if (neighborComponent == -component)
            {
              return 1;
            }
            pCompMap.SetInt(node, component);
            nodeList.Add(node);
          }
          edgeCursor.Next();
        }
      }
      // On this return every node of the old component carries +pComp or -pComp, which
      // SplitComponent depends on.
      return 2;
    }

    /// <summary>
    /// Collects the nodes within pMax levels of the edge ends, with both ends at level 1, plus
    /// every edge joining two collected nodes. pCompMap must start at zero and ends up holding each
    /// collected node's level. Example with pMax 2: the ends get 1 and their neighbours get 2.
    /// Nodes beyond that are never reached, so edges leaving the level-2 ring are skipped. A null
    /// edge leaves the lists untouched.
    /// </summary>
    internal static void CollectEdgesWithinDepth(Edge pEdge, int pMax, NodeList pNodes, EdgeList pEdges, INodeMap pCompMap)
    {
      if (pEdge == null)
      {
        return;
      }
      IEdgeMap hashedEdgeMap = Maps.CreateHashedEdgeMap();
      NodeList nodeList = new NodeList();
      nodeList.Add(pEdge.Source);
      pCompMap.SetInt(pEdge.Source, 1);
      nodeList.Add(pEdge.Target);
      pCompMap.SetInt(pEdge.Target, 1);
      while (!nodeList.IsEmpty())
      {
        Node node = nodeList.PopNode();
        int num = pCompMap.GetInt(node);
        pNodes.Add(node);
        IEdgeCursor edgeCursor = node.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
          Edge edge = edgeCursor.Edge;
          Node node2 = edge.Opposite(node);
          // Only unlabelled nodes (<= 0) are added, and a node at level pMax adds none.
          if (num + 1 <= pMax && pCompMap.GetInt(node2) <= 0)
          {
            pCompMap.SetInt(node2, num + 1);
            nodeList.Add(node2);
          }
          // The hashed map stops an edge from being added a second time when it is seen again from
          // its other end.
          if (pCompMap.GetInt(node2) > 0 && !hashedEdgeMap.GetBool(edge))
          {
            pEdges.Add(edge);
            hashedEdgeMap.SetBool(edge, true);
          }
          edgeCursor.Next();
        }
      }
    }

    /// <summary>
    /// Defaults are at least 2 parts, no partition cap, split threshold 1 (raised to 2 by the
    /// setter), default mode and the degree rule on.
    /// </summary>
    internal ComponentSplitter()
    {
      SetMinParts(2);
      SetMaxIterations(int.MaxValue);
      SetSplitThreshold(1);
      betweennessCalculator = new EdgeBetweennessCalculator();
      cutEvaluator = ClusterMeasure.CreateDefault();
      mode = 0;
      degreeRuleEnabled = true;
      randomized = false;
      densityFactor = 1.0;
    }

    /// <summary>
    /// Maps a ratio in [0,1] to a preset; values outside that range, and NaN, throw. Above 0.84
    /// gives default mode, above 0.69 gives pivot, and above 0.29 gives pivot with density factor
    /// 4.0. Anything lower gives local mode with path length 2. For example, 0.5 gives pivot with
    /// 4.0, and 0.2 falls past every test to local mode.
    /// </summary>
    internal virtual void ConfigureForRatio(double pRatio)
    {
      if (!(pRatio < 0.0) && pRatio <= 1.0)
      {
        SetDegreeRuleEnabled(true);
        SetMinParts(2);
        SetMaxIterations(int.MaxValue);
        SetSplitThreshold(4);
        SetMode(0);
        SetRandomized(false);
        SetDensityFactor(1.0);
        SetPartitionerLimit(2);
        if (pRatio > 0.84)
        {
          SetMode(0);
          return;
        }
        if (pRatio > 0.69)
        {
          SetMode(1);
          return;
        }
        if (pRatio > 0.29)
        {
          SetMode(1);
          SetDensityFactor(4.0);
          return;
        }
      }
      else
      {
        throw new System.ArgumentException("Ratio must be within [0,1]");
      }
      // Reached only for ratios from 0 to 0.29.
      SetMode(2);
      SetPartitionerLimit(2);
    }

    internal virtual ClusterMeasure GetCutEvaluator()
    {
      return cutEvaluator;
    }

    internal virtual void SetCutEvaluator(ClusterMeasure pCutEvaluator)
    {
      if (pCutEvaluator == null)
      {
        throw new System.ArgumentException();
      }
      cutEvaluator = pCutEvaluator;
    }

    internal virtual int GetSplitThreshold()
    {
      return splitThreshold;
    }

    /// <summary>
    /// Values of 1 or less become 2, so components of one or two nodes are never scored.
    /// </summary>
    internal virtual void SetSplitThreshold(int pSplit)
    {
      if (pSplit > 1)
      {
        splitThreshold = pSplit;
        return;
      }
      splitThreshold = 2;
    }

    internal virtual void SetPartitionerOption(bool pDynamicCut)
    {
      betweennessCalculator.SetUniformFlow(pDynamicCut);
    }

    internal virtual int GetMaxIterations()
    {
      return maxIterations;
    }

    /// <summary>
    /// Values of 1 or less mean no limit: 0 and 1 both store int.MaxValue.
    /// </summary>
    internal virtual void SetMaxIterations(int pStop)
    {
      if (pStop > 1)
      {
        maxIterations = pStop;
        return;
      }
      maxIterations = int.MaxValue;
    }

    internal virtual int GetMinParts()
    {
      return minParts;
    }

    /// <summary>
    /// Values of 0 or less become 1.
    /// </summary>
    internal virtual void SetMinParts(int pSeqMin)
    {
      if (pSeqMin > 0)
      {
        minParts = pSeqMin;
        return;
      }
      minParts = 1;
    }

    internal virtual int GetMode()
    {
      return mode;
    }

    /// <summary>
    /// Forwarded to the calculator as well, so the splitter and the calculator always hold the same
    /// mode.
    /// </summary>
    internal virtual void SetMode(int pMode)
    {
      mode = pMode;
      betweennessCalculator.SetMode(pMode);
    }

    internal virtual double GetDensityFactor()
    {
      return densityFactor;
    }

    /// <summary>
    /// Not range-checked. RandomizedPartitionStrategy uses it to size its batches, and Describe
    /// prints it.
    /// </summary>
    internal virtual void SetDensityFactor(double pParameter)
    {
      densityFactor = pParameter;
    }

    internal virtual bool IsRandomized()
    {
      return randomized;
    }

    internal virtual void SetRandomized(bool pMakeIndependent)
    {
      randomized = pMakeIndependent;
    }

    internal virtual void SetPartitionerLimit(int pWrapping)
    {
      betweennessCalculator.SetMaxPathLength(pWrapping);
    }

    internal virtual void SetDegreeRuleEnabled(bool pSpanningTreeOnly)
    {
      degreeRuleEnabled = pSpanningTreeOnly;
    }

    internal virtual EdgeBetweennessCalculator GetPartitioner()
    {
      return betweennessCalculator;
    }

    /// <summary>
    /// Builds a label such as "local_2 min:2 max:2147483647 split:4". The density factor is
    /// appended only in default and pivot modes when randomized is set.
    /// </summary>
    internal virtual string Describe()
    {
      System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
      switch (mode)
      {
        default:
          stringBuilder.Append("no mode");
          break;
        case 0:
          stringBuilder.Append("default");
          if (randomized)
          {
            stringBuilder.Append('_').Append(densityFactor);
          }
          break;
        case 1:
          stringBuilder.Append("pivot");
          if (randomized)
          {
            stringBuilder.Append('_').Append(densityFactor);
          }
          break;
        case 2:
          stringBuilder.Append("local");
          stringBuilder.Append('_').Append(betweennessCalculator.GetMaxPathLength());
          break;
        case 3:
          stringBuilder.Append("random");
          break;
      }
      stringBuilder.Append(" min:").Append(minParts);
      stringBuilder.Append(" max:").Append(maxIterations);
      stringBuilder.Append(" split:").Append(splitThreshold);
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns the partition count of the best partition found and writes its ids, numbered from 0,
    /// into pCompMap. Hidden edges are restored before returning.
    /// </summary>
    internal virtual int FindBestCut(Graph pGraph, INodeMap pCompMap)
    {
      LayoutGraphHider hider = new LayoutGraphHider(pGraph);
      Edge[] edges = pGraph.GetEdgeArray();
      PartitionStrategy strategy;
      // Local mode takes precedence over the randomized flag.
      if (mode == 2)
      {
        strategy = new LocalPartitionStrategy(this, pGraph);
      }
      else
      {
        if (randomized)
        {
          strategy = new RandomizedPartitionStrategy(this, pGraph);
        }
        else
        {
          strategy = new PartitionStrategy(this, pGraph);
        }
      }
      // Each connected component becomes a starting partition, with ids 0 to count-1 in the order
      // listed.
      NodeList[] components = GraphConnectivity.ConnectedComponents(pGraph);
      int i;
      for (i = 0; i < components.Length; i++)
      {
        strategy.AddComponent(components[i]);
      }
      // The unsplit components are the first candidate, so a graph with no queued edges returns
      // its component count.
      CutResult best = CutResult.Create(pGraph, strategy.GetNodeComponents(), strategy.GetPartitionCount(), cutEvaluator.Evaluate(edges, strategy.GetNodeComponents(), strategy.GetPartitionCount()));
      // Holds fresh labels for ClassifyCycleParity. num starts at 1 and is incremented before each
      // call, so removals use labels 2, 3, and so on, and marks left by earlier removals never
      // match the current ones.
      INodeMap nodeMap = Maps.CreateIndexNodeMap(new int[pGraph.N]);
      int num = 1;
      AbortHandler fromGraph = AbortHandler.GetFromGraph(pGraph);
      // Stops when the partition count reaches maxIterations or no key below 1.0 remains; edges
      // parked at MaxPriority do not keep the loop going.
      while (strategy.GetPartitionCount() < maxIterations && strategy.HasPendingEdges())
      {
        fromGraph.Check();
        Edge edge = strategy.DequeueEdge();
        // Hidden before classification so that the search cannot use the removed edge.
        hider.Hide(edge);
        // Looked up before any split, while edge.Source still maps to the component that held the
        // edge.
        NodeList nodeList = strategy.GetComponentOf(edge.Source);
        switch (ClassifyCycleParity(edge, nodeMap, ++num))
        {
          // The component is still connected, so it is stored back with the same nodes and
          // rescored as the strategy decides.
          case 1:
            strategy.StoreComponent(nodeList);
            continue;
          case 2:
          {
            strategy.SplitComponent(nodeList, nodeMap);
            CutResult candidate = CutResult.Create(pGraph, strategy.GetNodeComponents(), strategy.GetPartitionCount(), cutEvaluator.Evaluate(edges, strategy.GetNodeComponents(), strategy.GetPartitionCount()));
            // A candidate wins if its partition count equals minParts, even with a lower weight,
            // or if its weight is strictly higher. Each split adds one partition, so equality
            // holds for at most one split. Example: with minParts 2 and one starting component,
            // the first split is always kept, and later splits are kept only if they score higher.
            if (candidate.GetCutSize() == minParts || candidate.GetWeight() > best.GetWeight())
            {
              best = candidate;
            }
            continue;
          }
          default:
            // ClassifyCycleParity returns only 1 or 2.
            throw new System.InvalidOperationException("There shouldn't be more than 2 components after an edge removal.");
        }
      }
      CopyIntValues(pGraph.GetNodeCursor(), best.GetNodeMap(), pCompMap);
      strategy.Release();
      hider.UnhideEdges();
      return best.GetCutSize();
    }

    /// <summary>
    /// Holds one partition that never changes after creation. Create copies the ids into a new map
    /// because the strategy keeps rewriting its live map after each split.
    /// </summary>
    internal class CutResult
    {
      private readonly Graph graph;
      private readonly INodeMap nodeMap;
      private readonly int cutSize;
      private readonly double weight;

      internal static CutResult Create(Graph pGraph, INodeMap pNodeMap, int pCutSize, double pWeight)
      {
        INodeMap pDestMap = Maps.CreateIndexNodeMap(new int[pGraph.N]);
        ComponentSplitter.CopyIntValues(pGraph.GetNodeCursor(), pNodeMap, pDestMap);
        return new CutResult(pGraph, pDestMap, pCutSize, pWeight);
      }

      private CutResult(Graph pGraph, INodeMap pNodeMap, int pCutSize, double pWeight)
      {
        this.graph = pGraph;
        this.nodeMap = pNodeMap;
        this.cutSize = pCutSize;
        this.weight = pWeight;
      }

      internal virtual INodeMap GetNodeMap()
      {
        return this.nodeMap;
      }

      internal virtual int GetCutSize()
      {
        return this.cutSize;
      }

      internal virtual double GetWeight()
      {
        return this.weight;
      }

      internal virtual Graph GetGraph()
      {
        return this.graph;
      }
    }

    /// <summary>
    /// Updates betweenness only near each removed edge. Before the edge is hidden, the scores
    /// inside its pMax neighbourhood are subtracted. After the removal, split or not, they are
    /// recomputed without it and added back. Large components are never rescored in full.
    /// </summary>
    internal class LocalPartitionStrategy : PartitionStrategy
    {
      /// <summary>
      /// Nodes within the calculator's path length of the last dequeued edge, refilled by each
      /// DequeueEdge.
      /// </summary>
      internal readonly NodeList collectedNodes;

      /// <summary>
      /// Edges among collectedNodes, not counting the dequeued edge; their scores are subtracted
      /// and later added back and requeued.
      /// </summary>
      internal readonly EdgeList collectedEdges;

      /// <summary>
      /// The level map from CollectEdgesWithinDepth, replaced by a new zeroed map on each dequeue
      /// and passed to the calculator as a filter.
      /// </summary>
      internal INodeMap collectedIndex;

      /// <summary>
      /// Scratch scores from the local calculations, added into or subtracted from the base
      /// edgeWeights.
      /// </summary>
      internal readonly IEdgeMap edgeMarks;

      private readonly ComponentSplitter owner;

      /// <summary>
      /// Set by DequeueEdge and cleared by AddBackScores, so the subtracted scores return exactly
      /// once whether or not the edge split its component.
      /// </summary>
      private bool addBackPending;

      internal LocalPartitionStrategy(ComponentSplitter pOwner, Graph pGraph) : base(pOwner, pGraph)
      {
        this.owner = pOwner;
        this.edgeMarks = pGraph.CreateEdgeMap();
        this.collectedNodes = new NodeList();
        this.collectedEdges = new EdgeList();
      }

      internal override void Release()
      {
        this.graph.DisposeEdgeMap(this.edgeMarks);
        this.collectedNodes.Clear();
        this.collectedEdges.Clear();
        this.collectedIndex = null;
        base.Release();
      }

      /// <summary>
      /// The add-back runs before the base split. The split's StoreComponent calls therefore find
      /// addBackPending already false, and a half at or below the threshold then has the
      /// just-requeued edges removed from the queue again.
      /// </summary>
      internal override NodeList[] SplitComponent(NodeList pComp, INodeMap pCompMap)
      {
        this.AddBackScores(pComp);
        return base.SplitComponent(pComp, pCompMap);
      }

      /// <summary>
      /// Adds back, rescored within pComp, the scores DequeueEdge subtracted, and queues the
      /// collected edges again.
      /// </summary>
      private void AddBackScores(NodeList pComp)
      {
        // Cleared first so that the StoreComponent calls made inside base.SplitComponent do not
        // add the scores back a second time.
        this.addBackPending = false;
        this.owner.betweennessCalculator.CalculateWithNodeFilter(this.graph, pComp, this.collectedIndex, this.edgeMarks);
        ComponentSplitter.AddDoubleValues(this.collectedEdges.Edges(), this.edgeWeights, this.edgeMarks);
        IEdgeCursor edgeCursor = this.collectedEdges.Edges();
        while (edgeCursor.Ok)
        {
          this.QueueEdge(edgeCursor.Edge);
          edgeCursor.Next();
        }
      }

      /// <summary>
      /// Left empty on purpose. Rescoring is done by the local subtract and add in DequeueEdge,
      /// SplitComponent and StoreComponent.
      /// </summary>
      internal override void PartitionLargeComponent(NodeList pComp)
      {
      }

      internal override void StoreComponent(NodeList pComp)
      {
        // Without a split, the scores subtracted in DequeueEdge are added back here.
        if (this.addBackPending)
        {
          this.AddBackScores(pComp);
        }
        base.StoreComponent(pComp);
      }

      /// <summary>
      /// Must be called before the edge is hidden, since the neighbourhood and its scores are taken
      /// with the edge still in place.
      /// </summary>
      internal override Edge DequeueEdge()
      {
        Edge edge = base.DequeueEdge();
        this.collectedNodes.Clear();
        this.collectedEdges.Clear();
        this.collectedIndex = Maps.CreateIndexNodeMap(new int[this.graph.N]);
        ComponentSplitter.CollectEdgesWithinDepth(edge, this.owner.betweennessCalculator.GetMaxPathLength(), this.collectedNodes, this.collectedEdges, this.collectedIndex);
        this.owner.betweennessCalculator.CalculateWithNodeFilter(this.graph, this.collectedNodes, this.collectedIndex, this.edgeMarks);
        ComponentSplitter.SubtractDoubleValues(this.collectedEdges.Edges(), this.edgeWeights, this.edgeMarks);
        // Dropped from the list so the removed edge is neither credited back nor requeued.
        this.collectedEdges.Remove(edge);
        this.addBackPending = true;
        return edge;
      }
    }

    /// <summary>
    /// Holds the live state of one FindBestCut run: a component id per node, a table from id to
    /// node list, a score per edge, and a min-priority queue keyed by minus the score, so the
    /// highest-scored edge comes out first. Ids run from 0 to partitionCount-1, and slot i of the
    /// table holds that component's current list.
    /// </summary>
    internal class PartitionStrategy
    {
      /// <summary>
      /// Equal to double.MaxValue; used as the key that parks an edge outside HasPendingEdges.
      /// </summary>
      private const double MaxPriority = 1.7976931348623157E+308;

      internal Graph graph;

      internal IEdgeMap edgeWeights;

      internal INodeMap nodeComponents;

      internal int partitionCount;

      internal ObjectArrayList componentTable;

      private readonly DoublePriorityMap edgeQueue;

      private readonly IEdgeMap queueData;

      private readonly ComponentSplitter owner;

      internal PartitionStrategy(ComponentSplitter pOwner, Graph pGraph)
      {
        this.owner = pOwner;
        this.graph = pGraph;
        this.edgeWeights = pGraph.CreateEdgeMap();
        this.queueData = pGraph.CreateEdgeMap();
        this.edgeQueue = new DoublePriorityMap(pGraph.E, this.queueData, this.queueData);
        this.nodeComponents = Maps.CreateIndexNodeMap(new int[pGraph.N]);
        this.partitionCount = 0;
        this.componentTable = new ObjectArrayList();
      }

      internal virtual void Release()
      {
        this.edgeQueue.Dispose();
        this.graph.DisposeEdgeMap(this.edgeWeights);
        this.graph.DisposeEdgeMap(this.queueData);
        this.graph = null;
      }

      /// <summary>
      /// Gives the component the next id. If it is larger than the split threshold, it is scored
      /// and each of its edges is inserted once, through its source's out-edges, keyed by minus its
      /// score. Smaller components never enter the queue.
      /// </summary>
      internal virtual void AddComponent(NodeList pComp)
      {
        INodeCursor nodeCursor = pComp.Nodes();
        while (nodeCursor.Ok)
        {
          this.nodeComponents.SetInt(nodeCursor.Node, this.partitionCount);
          nodeCursor.Next();
        }
        this.componentTable.Add(pComp);
        if (pComp.Count > System.Math.Max(this.owner.splitThreshold, 1))
        {
          this.owner.betweennessCalculator.Calculate(this.graph, pComp, this.edgeWeights);
          INodeCursor nodeCursor2 = pComp.Nodes();
          while (nodeCursor2.Ok)
          {
            for (Edge edge = nodeCursor2.Node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
            {
              this.edgeQueue.Insert(edge, -this.edgeWeights.GetDouble(edge));
            }
            nodeCursor2.Next();
          }
        }
        this.partitionCount++;
      }

      /// <summary>
      /// Requires pCompMap to hold positive labels on the source side of the removed edge and
      /// non-positive labels elsewhere, as left by ClassifyCycleParity returning 2. The source side
      /// gets the new id and the target side keeps the old one. For example, splitting id 1 when
      /// partitionCount is 3 gives the source side id 3 and leaves 4 partitions.
      /// </summary>
      internal virtual NodeList[] SplitComponent(NodeList pComp, INodeMap pCompMap)
      {
        int num = 2;
        NodeList[] array = new NodeList[2];
        for (int i = 0; i < num; i++)
        {
          array[i] = new NodeList();
        }
        // Read before the loop below rewrites any ids.
        int oldComponent = this.nodeComponents.GetInt(pComp.FirstNode());
        int newComponent = this.partitionCount;
        INodeCursor nodeCursor = pComp.Nodes();
        while (nodeCursor.Ok)
        {
          if (pCompMap.GetInt(nodeCursor.Node) > 0)
          {
            array[1].AddLast(nodeCursor.Node);
            this.nodeComponents.SetInt(nodeCursor.Node, newComponent);
          }
          else
          {
            array[0].AddLast(nodeCursor.Node);
            this.nodeComponents.SetInt(nodeCursor.Node, oldComponent);
          }
          nodeCursor.Next();
        }
        // Reserves the table slot for the new id; StoreComponent then fills both slots by looking
        // up each half's id.
        this.componentTable.Add(new NodeList());
        this.partitionCount++;
        for (int j = 0; j < num; j++)
        {
          this.StoreComponent(array[j]);
        }
        return array;
      }

      /// <summary>
      /// Writes the list into the slot of its first node's id, so the list must be non-empty and
      /// all its nodes must carry that id. Large components are rescored and the rest have their
      /// edges removed from the queue.
      /// </summary>
      internal virtual void StoreComponent(NodeList pComp)
      {
        this.componentTable[this.nodeComponents.GetInt(pComp.FirstNode())] = pComp;
        if (pComp.Count > System.Math.Max(this.owner.splitThreshold, 1))
        {
          this.PartitionLargeComponent(pComp);
          return;
        }
        this.AddSmallComponentEdges(pComp);
      }

      /// <summary>
      /// Rescores the whole component and rekeys each of its edges through QueueEdge.
      /// </summary>
      internal virtual void PartitionLargeComponent(NodeList pComp)
      {
        this.owner.betweennessCalculator.Calculate(this.graph, pComp, this.edgeWeights);
        INodeCursor nodeCursor = pComp.Nodes();
        while (nodeCursor.Ok)
        {
          for (Edge edge = nodeCursor.Node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
          {
            this.QueueEdge(edge);
          }
          nodeCursor.Next();
        }
      }

      /// <summary>
      /// With the degree rule on, an edge with an endpoint of degree below 2 is parked at
      /// MaxPriority. Otherwise its key is minus its current score, so higher scores come out
      /// sooner.
      /// </summary>
      internal virtual void QueueEdge(Edge pEdge)
      {
        if (this.owner.degreeRuleEnabled && this.IsLowDegreeEdge(pEdge))
        {
          this.edgeQueue.ChangeKey(pEdge, MaxPriority);
          return;
        }
        this.edgeQueue.ChangeKey(pEdge, -this.edgeWeights.GetDouble(pEdge));
      }

      /// <summary>
      /// Takes every edge of the component out of the queue, so no edge of a small component is
      /// removed later.
      /// </summary>
      internal virtual void AddSmallComponentEdges(NodeList pComp)
      {
        INodeCursor nodeCursor = pComp.Nodes();
        while (nodeCursor.Ok)
        {
          for (Edge edge = nodeCursor.Node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
          {
            this.edgeQueue.Remove(edge);
          }
          nodeCursor.Next();
        }
      }

      /// <summary>
      /// Parks the other edges at an endpoint of degree 2, since after pEdge goes they would have
      /// an endpoint of degree 1. The target is examined only when the source also has degree 2.
      /// </summary>
      internal virtual void AdjustDegreeTwoEdges(Edge pEdge)
      {
        if (!this.owner.degreeRuleEnabled)
        {
          return;
        }
        if (pEdge.Source.Degree == 2)
        {
          IEdgeCursor edgeCursor = pEdge.Source.GetEdgeCursor();
          while (edgeCursor.Ok)
          {
            if (!edgeCursor.Edge.Equals(pEdge))
            {
              this.edgeQueue.ChangeKey(edgeCursor.Edge, MaxPriority);
            }
            edgeCursor.Next();
          }
          if (pEdge.Target.Degree == 2)
          {
            edgeCursor = pEdge.Target.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
              if (!edgeCursor.Edge.Equals(pEdge))
              {
                this.edgeQueue.ChangeKey(edgeCursor.Edge, MaxPriority);
              }
              edgeCursor.Next();
            }
          }
        }
      }

      /// <summary>
      /// Under the degree rule, an edge with an endpoint of degree below 2 is reinserted at
      /// MaxPriority and the next edge is taken. This repeats until another kind of edge comes out
      /// or no key below 1.0 remains; in that case the low-degree edge is returned anyway.
      /// </summary>
      internal virtual Edge DequeueEdge()
      {
        Edge edge = (Edge)this.edgeQueue.Dequeue();
        while (this.owner.degreeRuleEnabled)
        {
          if (!this.IsLowDegreeEdge(edge) || !this.HasPendingEdges())
          {
            break;
          }
          this.edgeQueue.Insert(edge, MaxPriority);
          edge = (Edge)this.edgeQueue.Dequeue();
        }
        this.AdjustDegreeTwoEdges(edge);
        return edge;
      }

      /// <summary>
      /// Only keys below 1.0 count: queued keys are minus a score, while parked keys are
      /// MaxPriority.
      /// </summary>
      internal virtual bool HasPendingEdges()
      {
        return !this.edgeQueue.IsEmpty() && this.edgeQueue.MinKey() < 1.0;
      }

      internal virtual bool IsLowDegreeEdge(Edge pEdge)
      {
        return pEdge.Source.Degree < 2 || pEdge.Target.Degree < 2;
      }

      /// <summary>
      /// SplitComponent and StoreComponent keep the table slot for each id current.
      /// </summary>
      internal virtual NodeList GetComponentOf(Node pNode)
      {
        return (NodeList)this.componentTable[this.nodeComponents.GetInt(pNode)];
      }

      internal virtual int GetPartitionCount()
      {
        return this.partitionCount;
      }

      internal virtual INodeMap GetNodeComponents()
      {
        return this.nodeComponents;
      }

      internal virtual DoublePriorityMap GetEdgeQueue()
      {
        return this.edgeQueue;
      }
    }

    /// <summary>
    /// Rescores large components in batches. A component needing a rescore waits in candidateQueue
    /// until batchSize edges have been dequeued since the last batch, and its edges keep their old
    /// keys meanwhile.
    /// </summary>
    internal class RandomizedPartitionStrategy : PartitionStrategy
    {
      internal int dequeuedCount;

      internal readonly CandidateQueue candidateQueue;

      internal int batchSize;

      private readonly ComponentSplitter owner;

      internal RandomizedPartitionStrategy(ComponentSplitter pOwner, Graph pGraph) : base(pOwner, pGraph)
      {
        this.owner = pOwner;
        this.dequeuedCount = 0;
        // The batch size is the rounded square root of E times the density factor, cut to E/15
        // when that would give fewer than 15 batches. With factor 1: E 10000 gives 100. E 100
        // gives 10, but 100/10 is under 15, so it becomes round(6.67) = 7. E 7 gives 3, then
        // round(0.47) = 0, so every large store triggers a batch.
        this.batchSize = (int)LangSupport.RoundToLong(System.Math.Sqrt((double)pGraph.E * this.owner.densityFactor));
        if ((double)pGraph.E / (double)this.batchSize < 15.0)
        {
          this.batchSize = LangSupport.RoundToInt((float)pGraph.E / 15f);
        }
        this.candidateQueue = new CandidateQueue(this.batchSize);
      }

      internal override void Release()
      {
        this.candidateQueue.Reset();
        base.Release();
      }

      internal override Edge DequeueEdge()
      {
        this.dequeuedCount++;
        return base.DequeueEdge();
      }

      internal override NodeList[] SplitComponent(NodeList pComp, INodeMap pCompMap)
      {
        // The old list is being replaced by the two halves, so it leaves the candidate list before
        // they are stored.
        this.candidateQueue.Remove(pComp);
        return base.SplitComponent(pComp, pCompMap);
      }

      /// <summary>
      /// A large component is only queued as a candidate here. Once the dequeue count reaches
      /// batchSize, every candidate is rescored, and the count and candidate list are reset. A
      /// small component is dropped from the candidates and its edges are removed from the queue.
      /// </summary>
      internal override void StoreComponent(NodeList pComp)
      {
        this.componentTable[this.nodeComponents.GetInt(pComp.FirstNode())] = pComp;
        if (pComp.Count > System.Math.Max(this.owner.splitThreshold, 1))
        {
          this.candidateQueue.Enqueue(pComp);
          if (this.dequeuedCount >= this.batchSize)
          {
            IToggleable iterator = this.candidateQueue.GetCellEnumerator();
            while (iterator.IsEnabled())
            {
              this.PartitionLargeComponent((NodeList)iterator.GetValue());
            }
            this.dequeuedCount = 0;
            this.candidateQueue.Reset();
            return;
          }
        }
        else
        {
          this.candidateQueue.Remove(pComp);
          this.AddSmallComponentEdges(pComp);
        }
      }
    }

    /// <summary>
    /// A set of pending items, with the newest first in the list. The dictionary maps each item to
    /// its list cell so Remove can unlink it without a search; Enqueue ignores an item already
    /// present, and Remove ignores an absent one.
    /// </summary>
    internal class CandidateQueue
    {
      internal readonly System.Collections.Generic.IDictionary<object, object> indexByItem;

      internal readonly YList itemList;

      internal CandidateQueue(int pCapacity)
      {
        this.indexByItem = new HashMap(pCapacity);
        this.itemList = new YList();
      }

      internal virtual void Reset()
      {
        this.indexByItem.Clear();
        this.itemList.Clear();
      }

      internal virtual void Enqueue(object pNodeList)
      {
        if (!this.indexByItem.ContainsKey(pNodeList))
        {
          ListCell cell = this.itemList.AddFirst(pNodeList);
          this.indexByItem[pNodeList] = cell;
        }
      }

      internal virtual void Remove(object pNodeList)
      {
        if (this.indexByItem.ContainsKey(pNodeList))
        {
          ListCell cell = (ListCell)CollectionExtensions.TakeValue<object, object>(this.indexByItem, pNodeList);
          this.itemList.RemoveCell(cell);
        }
      }

      internal virtual IToggleable GetCellEnumerator()
      {
        return this.itemList.GetForwardIterator();
      }
    }
}
