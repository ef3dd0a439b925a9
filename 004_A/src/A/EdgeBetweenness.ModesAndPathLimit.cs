// Type: A.EdgeBetweenness
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
  /// <summary>
  /// Accumulates a double per edge into values. Modes 0 to 2 count shortest paths from each source
  /// and mode 3 draws seeded random values. Mode 1 uses a sample of sources; mode 2 stops the
  /// search from expanding past the maximum path length.
  /// </summary>
  internal class EdgeBetweenness
  {
    /// <summary>
    /// Both random paths reseed with this constant on every call, so runs over the same node order
    /// repeat their results.
    /// </summary>
    private const long RandomSeed = 1234L;
    private int maximumPathLength;
    private CQQ includedNodes;
    private int mode;
    private bool pathCountWeighted;

    internal EdgeBetweenness()
    {
      this.SetMode(0);
      this.SetMaximumPathLength(10);
      this.SetPathCountWeighted(false);
    }

    private void AssignRandomValues(Graph graph, UDQ nodes, NQQ values)
    {
      UPM random = new UPM(RandomSeed);
      CQQ contained = PUM.I(new bool[graph.YQ]);
      for (LQQ lqq = nodes.JD(); lqq.V; lqq.J())
        contained.R(lqq.SQ, true);
      for (LQQ lqq = nodes.JD(); lqq.V; lqq.J())
      {
        ADQ node = lqq.SQ;
        for (WIQ inEdge = node.PQ; inEdge != null; inEdge = inEdge.MQ)
        {
          if (contained.L(inEdge.V))
            values.V(inEdge, random.M());
        }
        for (WIQ outEdge = node.EQ; outEdge != null; outEdge = outEdge.DQ)
        {
          if (contained.L(outEdge.J))
            values.V(outEdge, random.M());
        }
      }
    }

    private void ComputeShortestPathBetweenness(Graph graph, UDQ nodes, NQQ values)
    {
      // Entries for nodes outside the given set stay null, and the traversal skips them as if
      // unreachable.
      EdgeBetweenness.NodeInfo[] infos = new EdgeBetweenness.NodeInfo[graph.YQ];
      this.InitializeValues(nodes, values, 0.0);
      VY abortHandler = VY.QQ(graph);
      for (LQQ sources = this.SelectSources(nodes).JD(); sources.V; sources.J())
      {
        abortHandler.V();
        ADQ source = sources.SQ;
        if (!this.IsIncluded(source))
          continue;
        UDQ stack = new UDQ();
        // Entries are rebuilt for every source, so distances, path counts and dependencies do not
        // carry over from the previous search.
        for (LQQ lqq = nodes.JD(); lqq.V; lqq.J())
        {
          ADQ node = lqq.SQ;
          infos[node.R] = new EdgeBetweenness.NodeInfo(node);
        }
        UDQ queue = new UDQ();
        queue.L((object) source);
        EdgeBetweenness.NodeInfo sourceInfo = infos[source.R];
        sourceInfo.PathCount = 1.0;
        sourceInfo.Distance = 0;
        // Forward breadth-first phase. Each dequeued node is pushed onto the stack, so popping
        // later visits nodes in non-increasing distance.
        while (!queue.J)
        {
          ADQ node = queue.IM();
          stack.K(node);
          EdgeBetweenness.NodeInfo nodeInfo = infos[node.R];
          for (DQQ edges = node.AQ(); edges.V; edges.J())
          {
            WIQ edge = edges.BQ;
            ADQ neighbor = edge.H(node);
            if (!this.IsIncluded(neighbor) || infos[neighbor.R] == null)
              continue;
            EdgeBetweenness.NodeInfo neighborInfo = infos[neighbor.R];
            // Distance starts at int.MinValue, so a negative value marks a node not yet reached.
            if (neighborInfo.Distance < 0)
            {
              neighborInfo.Distance = nodeInfo.Distance + 1;
              // In mode 2 a node past the limit still gets its distance, so it is not found again.
              // It is never enqueued, so it never reaches the stack and adds nothing to edge
              // values. With the default limit 10, a node at distance 11 is labelled but not
              // expanded.
              if (this.GetMode() != 2 || neighborInfo.Distance <= this.GetMaximumPathLength())
                queue.L((object) neighborInfo.GetNode());
            }
            // Each edge from the previous level adds that predecessor's path count. Example: a
            // node reached from two nodes with 1 path each ends with PathCount 2 and two
            // predecessor edges.
            if (neighborInfo.Distance == nodeInfo.Distance + 1)
            {
              neighborInfo.PathCount += nodeInfo.PathCount;
              neighborInfo.PredecessorEdges.L((object) edge);
            }
          }
        }
        // Nodes leave the stack in reverse discovery order, so a node's Dependency is complete
        // before it is passed to its predecessors.
        while (!stack.J)
        {
          ADQ node = stack.IM();
          EdgeBetweenness.NodeInfo nodeInfo = infos[node.R];
          for (DQQ edges = nodeInfo.PredecessorEdges.UD(); edges.V; edges.J())
          {
            WIQ edge = edges.BQ;
            EdgeBetweenness.NodeInfo predecessorInfo = infos[edge.H(node).R];
            if (this.IsPathCountWeighted())
            {
              // The predecessor gains Dependency + 1, and the edge gains that times the
              // predecessor's PathCount. Example: a leaf with Dependency 0 and a predecessor with
              // PathCount 2 adds 2 to the edge.
              double dependency = nodeInfo.Dependency + 1.0;
              predecessorInfo.Dependency += dependency;
              values.V(edge, values.Z(edge) + dependency * predecessorInfo.PathCount);
            }
            else
            {
              // (Dependency + 1) is shared by the ratio of path counts. Example: a leaf with
              // PathCount 2 reached from two predecessors of PathCount 1 gives each edge 0.5. The
              // positive check keeps the division off zero.
              double dependency = 0.0;
              if (nodeInfo.PathCount > 0.0)
                dependency = (nodeInfo.Dependency + 1.0) * predecessorInfo.PathCount / nodeInfo.PathCount;
              predecessorInfo.Dependency += dependency;
              values.V(edge, values.Z(edge) + dependency);
            }
          }
        }
      }
    }

    protected virtual bool IsIncluded(ADQ node)
    {
      if (this.includedNodes != null)
        return this.includedNodes.U(node) > 0;
      return true;
    }

    protected virtual UDQ SelectSources(UDQ nodes)
    {
      if (this.GetMode() == 1)
      {
        UPM random = new UPM(RandomSeed);
        UDQ sources = new UDQ();
        RQD candidates = new RQD((YQD) nodes);
        // Sample size is ten times log2 of the node count, passed through YEM.M and capped at the
        // count; 1000 nodes give about 100 sources.
        int count = System.Math.Min(nodes.Count, (int) YEM.M(System.Math.Log((double) nodes.Count) / System.Math.Log(2.0) * 10.0));
        for (int index = 0; index < count; ++index)
        {
          int randomIndex = random.D(candidates.get_Count());
          sources.L(candidates.BD(randomIndex));
          if (randomIndex != candidates.get_Count() - 1)
            candidates.MD(randomIndex, candidates.TD(candidates.get_Count() - 1));
          else
            candidates.TD(candidates.get_Count() - 1);
        }
        return sources;
      }
      return nodes;
    }

    internal virtual void Calculate(zaldaNia.jalsaTro.Algorithms.Graph graph, NQQ values)
    {
      this.Calculate(graph, new UDQ(graph.OD()), values);
    }

    internal virtual void Calculate(Graph graph, UDQ nodes, NQQ values)
    {
      if (graph.MD == 0 || nodes.J)
        return;
      if (this.GetMode() == 3)
        this.AssignRandomValues(graph, nodes, values);
      else
        this.ComputeShortestPathBetweenness(graph, nodes, values);
    }

    internal virtual void Calculate(Graph graph, UDQ nodes, CQQ included, NQQ values)
    {
      if (graph.DD == 0 || nodes.J)
        return;
      // The map is held in the field only for this call, so later calls without it count every
      // node.
      this.includedNodes = included;
      this.Calculate(graph, nodes, values);
      this.includedNodes = (CQQ) null;
    }

    internal virtual void SetMode(int mode)
    {
      this.mode = mode;
    }

    internal virtual int GetMode()
    {
      return this.mode;
    }

    internal virtual int GetMaximumPathLength()
    {
      return this.maximumPathLength;
    }

    internal virtual void SetMaximumPathLength(int length)
    {
      // Lengths of 1 or less are rejected; the value is read only in mode 2.
      if (length <= 1)
        throw new ArgumentException("Maximum path length must be greater than 1.");
      this.maximumPathLength = length;
    }

    internal virtual bool IsPathCountWeighted()
    {
      return this.pathCountWeighted;
    }

    internal virtual void SetPathCountWeighted(bool weighted)
    {
      this.pathCountWeighted = weighted;
    }

    /// <summary>
    /// Writes value only where IsIncluded holds for both the node and edge.H(node); other entries
    /// of values keep what they held.
    /// </summary>
    protected virtual void InitializeValues(UDQ nodes, NQQ values, double value)
    {
      for (LQQ lqq = nodes.JD(); lqq.V; lqq.J())
      {
        ADQ node = lqq.SQ;
        if (this.IsIncluded(node))
        {
          for (WIQ outEdge = node.EQ; outEdge != null; outEdge = outEdge.DQ)
          {
            if (this.IsIncluded(outEdge.H(node)))
              values.V(outEdge, value);
          }
          WIQ inEdge = node.PQ;
          while (inEdge != null)
          {
            if (this.IsIncluded(inEdge.H(node)))
              values.V(inEdge, value);
            inEdge = inEdge.MQ;
          }
        }
      }
    }

    /// <summary>
    /// Per-source search state: Distance, PathCount (shortest paths from the source), Dependency,
    /// and the edges through which shortest paths arrived.
    /// </summary>
    private class NodeInfo
    {
      private readonly ADQ node;
      internal readonly QQQ PredecessorEdges;
      internal double Dependency;
      internal double PathCount;
      internal int Distance;

      internal NodeInfo(ADQ node)
      {
        this.node = node;
        this.Dependency = 0.0;
        this.PathCount = 0.0;
        this.Distance = int.MinValue;
        this.PredecessorEdges = new QQQ();
      }

      internal virtual ADQ GetNode()
      {
        return this.node;
      }
    }
  }
}
