/*
 * Routes a given amount of flow from source to sink by repeated augmentation along paths that V
 * records into a predecessor array. Each edge's capacity comes from its group, and the group's
 * running total N caps all its edges together. After each augmentation, y walks grouped edge rings
 * and raises partner edge costs to 10000 when flow splits a ring into enough intervals. H returns
 * the total cost and writes each edge's flow into a map; a(Graph) then checks flow bounds, using
 * labels supplied through a(si).
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
  internal sealed partial class KXe : KwB
  {
    private Graph graph;

    /// <summary>
    /// Per-edge arrays are indexed by edge.l and per-node arrays by node.X; H allocates them all
    /// anew on each call.
    /// </summary>
    private int[] capacities;

    private int[] costs;

    private int[] distances;

    private int[] potentials;

    private int[] flows;

    /// <summary>
    /// The group of each edge: its b() gives the capacity, and its N counts flow pushed forward on
    /// any of its edges.
    /// </summary>
    private KwJ[] edgeGroups;

    private int edgeCount;

    private int nodeCount;

    private KXe.Statistics statistics = new KXe.Statistics();

    private Ys graphData;

    private si nodeLabels;

    private su nodeList;

    private su groupLists;

    /// <summary>
    /// Ring neighbours of each edge, read from the predecessor and successor maps passed to H; y
    /// walks around these rings.
    /// </summary>
    private Kz[] predecessors;

    private Kz[] successors;

    /// <summary>
    /// Reused across calls by y, with room for four intervals on each of two sides.
    /// </summary>
    private Kz[][] intervalStarts;

    private Kz[][] intervalEnds;

    [System.Runtime.CompilerServices.SpecialName]
    public string a()
    {
      return JX.w<object>(this.statistics, 'Ƶ', 508);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a(si value)
    {
      this.nodeLabels = value;
    }

    public int H(Graph network, sH source, sH sink, sp costMap, sp flowMap, int amount, su groups, su lists, sp successorMap, sp predecessorMap)
    {
      this.edgeCount = network.M;
      this.nodeCount = network.J;
      this.graph = network;
      this.capacities = new int[this.edgeCount];
      this.costs = new int[this.edgeCount];
      this.distances = new int[this.nodeCount];
      this.edgeGroups = new KwJ[this.edgeCount];
      this.potentials = new int[this.nodeCount];
      this.flows = new int[this.edgeCount];
      object[] predecessorEdges = new object[this.nodeCount];
      int[] residuals = new int[this.edgeCount];
      this.predecessors = new Kz[this.edgeCount];
      this.successors = new Kz[this.edgeCount];
      this.intervalStarts = new Kz[2][];
      this.intervalStarts[0] = new Kz[4];
      this.intervalStarts[1] = new Kz[4];
      this.intervalEnds = new Kz[2][];
      this.intervalEnds[0] = new Kz[4];
      this.intervalEnds[1] = new Kz[4];
      this.groupLists = lists;
      this.nodeList = new su(network.J);
      this.statistics.Reset();
      this.graphData = new Yi(network);
      // Each grouped edge takes its group's capacity; an edge in no group keeps capacity 0 and so
      // starts with no residual.
      for (int index = 0; index < groups.get_Count(); index++)
      {
        KwJ group = (KwJ)groups.s(index);
        sK cursor = group.d();
        while (cursor.W)
        {
          Kz edge = cursor.D;
          int edgeIndex = edge.l;
          this.edgeGroups[edgeIndex] = group;
          this.capacities[edgeIndex] = group.b();
          if (this.capacities[edgeIndex] < 0)
          {
            throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found negative capacity");
          }
          cursor.V();
        }
      }
      int remaining = amount;
      sK edges = this.graph.A();
      while (edges.W)
      {
        Kz edge = edges.D;
        int edgeIndex = edge.l;
        this.costs[edgeIndex] = costMap.U(edge);
        // The residual starts at full capacity because all flows start at 0.
        residuals[edgeIndex] = this.capacities[edgeIndex];
        this.predecessors[edge.l] = (Kz)predecessorMap.D(edge);
        this.successors[edge.l] = (Kz)successorMap.D(edge);
        edges.V();
      }
      while (remaining >= 1)
      {
        this.statistics.augmentations++;
        // V must leave in predecessorEdges, for each node on the chosen path, the edge used to
        // reach it, because both walks back from the sink read it.
        this.V(source, sink, this.costs, residuals, this.flows, predecessorEdges);
        // Starts at the whole remaining amount and shrinks to the path's bottleneck. For example,
        // amount 5 with a bottleneck of 3 pushes 3 and leaves 2 for the next round.
        int augmentation = remaining;
        sH node = sink;
        while (node != source)
        {
          // A node reached through the edge target is a forward arc limited by residual capacity
          // and by what its group may still carry; otherwise it is a backward arc limited by
          // current flow.
          object predecessor = predecessorEdges[node.X];
          if (!(predecessor is Kz))
          {
            throw new System.Exception("Unknown predecesor type !");
          }
          Kz edge = (Kz)predecessor;
          int edgeIndex = edge.l;
          int available;
          if (node == edge.j)
          {
            available = residuals[edgeIndex];
            if (this.edgeGroups[edgeIndex].b() - this.edgeGroups[edgeIndex].N < available)
            {
              available = this.edgeGroups[edgeIndex].b() - this.edgeGroups[edgeIndex].N;
            }
            node = edge.F;
          }
          else
          {
            available = this.flows[edgeIndex];
            node = edge.j;
          }
          if (available < augmentation)
          {
            augmentation = available;
          }
        }
        node = sink;
        while (node != source)
        {
          int nodeIndex = node.X;
          // The first walk already threw on any non-edge predecessor along this same path, so this
          // check passes for each node visited.
          if (predecessorEdges[nodeIndex] is Kz)
          {
            Kz edge = (Kz)predecessorEdges[nodeIndex];
            int edgeIndex = edge.l;
            if (node == edge.j)
            {
              this.flows[edgeIndex] += augmentation;
              // A backward step changes flow and residual but leaves the group counter N as it is.
              this.edgeGroups[edgeIndex].N += augmentation;
              residuals[edgeIndex] -= augmentation;
              node = edge.F;
            }
            else
            {
              this.flows[edgeIndex] -= augmentation;
              residuals[edgeIndex] += augmentation;
              node = edge.j;
            }
          }
        }
        remaining -= augmentation;
        // Runs after every augmentation, so its cost changes affect the next path search.
        this.y();
      }
      int totalCost = 0;
      sK flowEdges = this.graph.A();
      while (flowEdges.W)
      {
        Kz edge = flowEdges.D;
        int edgeIndex = edge.l;
        // Uses the costs array, which y may have raised to 10000, rather than the values read from
        // costMap.
        totalCost += this.flows[edgeIndex] * this.costs[edgeIndex];
        flowMap.T(edge, this.flows[edgeIndex]);
        flowEdges.V();
      }
      this.statistics.Stop();
      return totalCost;
    }

    /// <summary>
    /// For each non-empty list in groupLists, finds a start edge in the ring of the list's first
    /// group and splits the ring into alternating flowing intervals. Only when count ends at
    /// exactly 3 does it raise partner costs inside every interval.
    /// </summary>
    public void y()
    {
      for (int index = 0; index < this.groupLists.get_Count(); index++)
      {
        su list = (su)this.groupLists.s(index);
        if (list.get_Count() == 0)
        {
          continue;
        }
        KwJ group = (KwJ)list.s(0);
        Kz edge = group.d().D;
        Kz start = null;
        Kz candidate = null;
        int steps = 0;
        // Walks backwards around the ring for at most the list size plus 3 steps. Once a flowing
        // edge has been seen and the current edge's partner also carries flow, that partner
        // becomes the start.
        do
        {
          if (this.flows[edge.l] > 0)
          {
            candidate = edge;
          }
          if (candidate != null && this.flows[this.GetPartner(edge).l] > 0)
          {
            start = this.GetPartner(edge);
          }
          edge = this.predecessors[edge.l];
          steps++;
        }
        while (start == null && steps < list.get_Count() + 3);
        if (start == null)
        {
          continue;
        }
        int count = 0;
        this.intervalStarts[0][0] = start;
        this.intervalEnds[0][0] = start;
        int side = 0;
        edge = this.successors[start.l];
        // Makes one lap from the start edge. Flow on the inner edge of the current side extends
        // that side's interval, while flow on the outer edge opens a new interval on the other
        // side. count grows only when switching back to side 0, so reaching 3 takes six side
        // switches.
        while (edge != start)
        {
          Kz inner;
          Kz outer;
          if (side != 0)
          {
            outer = edge;
            inner = this.GetPartner(edge);
          }
          else
          {
            inner = edge;
            outer = this.GetPartner(edge);
          }
          if (this.flows[inner.l] > 0)
          {
            this.intervalEnds[side][count] = inner;
          }
          if (this.flows[outer.l] > 0)
          {
            count += side;
            // The arrays hold four intervals per side, so a fifth interval throws.
            if (count > 3)
            {
              throw new System.Exception("Too many intervals !!!!");
            }
            side = 1 - side;
            this.intervalStarts[side][count] = outer;
            this.intervalEnds[side][count] = outer;
          }
          edge = this.successors[edge.l];
        }
        if (count != 3)
        {
          continue;
        }
        // Walks each side-0 interval forward from its start and each side-1 interval backward from
        // its end, setting the partner cost of every edge passed to 10000. The edge where each
        // walk stops is not changed.
        for (int interval = 0; interval < 4; interval++)
        {
          Kz current = this.intervalStarts[0][interval];
          while (current != this.intervalEnds[0][interval])
          {
            this.costs[this.GetPartner(current).l] = 10000;
            current = this.successors[current.l];
          }
          current = this.intervalEnds[1][interval];
          while (current != this.intervalStarts[1][interval])
          {
            this.costs[this.GetPartner(current).l] = 10000;
            current = this.predecessors[current.l];
          }
        }
      }
    }

    /// <summary>
    /// Returns the member of the edge's group pair that is not this edge, or pair[0] when the edge
    /// is neither member.
    /// </summary>
    private Kz GetPartner(Kz edge)
    {
      Kz[] pair = this.edgeGroups[edge.l].a();
      if (pair[0] != edge) return pair[0];
      return pair[1];
    }

    /// <summary>
    /// Reads flows from the last H call and labels from a(si), and throws on the first edge whose
    /// flow is negative or above its capacity.
    /// </summary>
    public void a(Graph network)
    {
      sY.y(string.Empty);
      sY.y("Check invariant");
      sK cursor = network.A();
      while (cursor.W)
      {
        Kz edge = cursor.D;
        string description = Hz.Xf.a<object, object, object>(this.nodeLabels.D(edge.F), " -> ", this.nodeLabels.D(edge.j), 651, '˷');
        int edgeIndex = edge.l;
        if (this.flows[edgeIndex] < 0)
        {
          sY.y("Negative flow");
          throw new System.Exception(KMp.J<string, string>("Negative flow: ", description, '&', 'A'));
        }
        if (this.flows[edgeIndex] > this.capacities[edgeIndex])
        {
          sY.y("Flow > capacity");
          throw new System.Exception("flow > capacity: " + description);
        }
        cursor.V();
      }
    }

    private sealed class Statistics
    {
      private string time;

      private Ko timer;

      internal int augmentations;

      internal int extractMins;

      internal Statistics()
      {
        this.timer = new Ko();
      }

      /// <summary>
      /// Called at the start of H, so the counters and time describe a single run.
      /// </summary>
      public void Reset()
      {
        this.augmentations = 0;
        this.extractMins = 0;
        this.time = "0";
        this.timer.S();
        this.timer.u();
      }

      public void Stop()
      {
        // Called at the end of H to keep the timer's text.
        this.time = JX.w<object>(this.timer, 'ż', 309);
      }

      public override string ToString()
      {
        object[] b = new object[6];
        b[0] = "\nMinCostFlow-Statistics:\n   Time: ";
        b[1] = this.time;
        b[2] = "\n   Augmentations : ";
        b[3] = this.augmentations;
        b[4] = "\n   ExtractMins: ";
        b[5] = this.extractMins;
        return nu.Q(b, 'ƹ', 509);
      }
    }
  }
}
