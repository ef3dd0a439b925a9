/*
 * Computes a minimum-cost flow of a requested amount from a source to a target by repeated
 * shortest paths with node potentials, returning the total cost and writing each edge's flow
 * through h. f seeds per-edge capacity, cost and cyclic neighbour edges, then loops:
 * FindShortestPath builds a predecessor tree over residual forward edges and reversible backward
 * edges, f pushes the bottleneck amount along it, and W may raise the costs of partner edges
 * before the next search. Edges belong to nin groups whose used amount R is kept from exceeding Y,
 * which couples the capacities of their edges. Statistics counts augmentations and queue
 * extractions and times the run.
 */
namespace l
{

	sealed internal class nMa:nsR
	{
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private int[] capacity;
		private int[] cost;
		/// <summary>
		/// Per-node reduced distance from the source in the current search; int.MaxValue means
		/// unreached.
		/// </summary>
		private int[] distance;
		/// <summary>
		/// Per-node offset carried across searches and folded into every reduced distance; it
		/// changes only at the end of FindShortestPath.
		/// </summary>
		private int[] potential;
		private int[] flow;
		/// <summary>
		/// Maps an edge index to its nin group. f fills it from j and later code dereferences it
		/// for every edge, so each edge must appear in some group.
		/// </summary>
		private nin[] edgeGroups;
		private int edgeCount;
		private int nodeCount;
		private nMa.Statistics statistics;
		private MC queue;
		/// <summary>
		/// Set through a(DC) and used only to build log and exception text, so it must be set
		/// before any such message is produced.
		/// </summary>
		private DC nodeNames;
		private DB settledNodes;
		private DB groups;
		/// <summary>
		/// Per-edge cyclic successor and predecessor, read from maps n and m; W walks around a
		/// group with them.
		/// </summary>
		private l.Dp[] nextEdge;
		private l.Dp[] previousEdge;
		/// <summary>
		/// Interval boundaries found by W, indexed [side][interval]: two sides by four intervals.
		/// </summary>
		private l.Dp[][] intervalStart;
		private l.Dp[][] intervalEnd;
		public nMa()
		{
			statistics=new nMa.Statistics();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string a()
		{
			return gO.v<object>(this.statistics,'ƥ',506);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(l.DC b)
		{
			nodeNames=b;
		}
		/// <summary>
		/// b is the graph, c the source, d the target, e the per-edge cost, h receives flows, i is
		/// the amount to send, j the edge groups, k the group lists W scans, m and n the previous
		/// and next edge maps. Returns the sum of flow times cost.
		/// </summary>
		public int f(zaldaNia.jalsaTro.Algorithms.Graph b, l.DH c, l.DH d, l.Ds e, l.Ds h, int i, l.DB j, l.DB k, l.Ds m, l.Ds n)
		{
		  edgeCount = b.C;
		  nodeCount = b.R;
		  graph = b;
		  capacity = new int[edgeCount];
		  cost = new int[edgeCount];
		  distance = new int[nodeCount];
		  edgeGroups = new nin[edgeCount];
		  potential = new int[nodeCount];
		  flow = new int[edgeCount];
		  // Per node index, the edge through which the latest search reached that node, or null.
		  object[] predecessors = new object[nodeCount];
		  int[] residual = new int[edgeCount];
		  nextEdge = new l.Dp[edgeCount];
		  previousEdge = new l.Dp[edgeCount];
		  intervalStart = new l.Dp[2][];
		  intervalStart[0] = new l.Dp[4];
		  intervalStart[1] = new l.Dp[4];
		  intervalEnd = new l.Dp[2][];
		  intervalEnd[0] = new l.Dp[4];
		  intervalEnd[1] = new l.Dp[4];
		  groups = k;
		  settledNodes = new DB(b.R);
		  statistics.Reset();
		  queue = new Me(b);

		  // Each edge's capacity is its group's b(); an edge listed in several groups keeps the
		  // value from the last one.
		  for(int groupIndex=0; groupIndex<j.Count;++groupIndex)
		  {
		    nin group=((nin)(j.M(groupIndex)));
		    for(l.Di edges = group.d();edges.r;edges.e())
		    {
		      l.Dp edge = edges.T;
		      int index=edge.E;
		      edgeGroups[index]=group;
		      capacity[index]=group.b();
		      // Capacities are checked only here, so a negative group value aborts before any flow
		      // moves.
		      if (capacity[index] < 0)
		      {
		        throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found negative capacity");
		      }
		    }
		  }

		  int remaining = i;
		  for(l.Di edges = graph.EC();edges.r;edges.e())
		  {
		    l.Dp edge = edges.T;
		    int index = edge.E;
		    cost[index] = e.R(edge);
		    // Residual starts at full capacity; the flow array starts at zero from allocation.
		    residual[index] = capacity[index];
		    nextEdge[edge.E] = (l.Dp)n.l(edge);
		    previousEdge[edge.E] = (l.Dp)m.l(edge);
		  }

		  // Each round augments along one shortest path and subtracts what it moved; the loop ends
		  // once the requested amount has been sent.
		  while(remaining >= 1)
		  {
		    statistics.Augmentations++;
		    FindShortestPath(c, d, cost, residual, flow, predecessors);
		    // The amount starts at the remaining demand, so a path never carries more than is
		    // still needed.
		    int amount = remaining;
		    l.DH node = d;
		    // The first walk finds the bottleneck: forward edges limit it by residual capacity and
		    // the room left in their group, reverse steps by the flow that can be taken back.
		    while(node != c)
		    {
		      object predecessor = predecessors[node.k];
		      if (!(predecessor is l.Dp))
		      {
		        throw new System.Exception("Unknown predecesor type !");
		      }
		      l.Dp edge = (l.Dp)predecessor;
		      int index = edge.E;
		      int available;
		      // edge.A is the head: reaching node at its head means the edge was used forward,
		      // otherwise backward, and the walk steps to the other end. Example: residual 5 and a
		      // group with Y=7, R=4 give available 3.
		      if (node == edge.A)
		      {
		        available = residual[index];
		        if (edgeGroups[index].Y - edgeGroups[index].R < available)
		        {
		          available = edgeGroups[index].Y - edgeGroups[index].R;
		        }
		        node = edge.d;
		      }
		      else
		      {
		        available = flow[index];
		        node = edge.A;
		      }
		      if (available < amount)
		      {
		        amount = available;
		      }
		    }
		    // The second walk retraces the same path and applies amount: forward edges gain flow
		    // and group usage and lose residual, while backward edges give flow back to residual
		    // without changing the group's R.
		    node = d;
		    while(node != c)
		    {
		      int nodeIndex = node.k;
		      if (predecessors[nodeIndex] is l.Dp)
		      {
		        l.Dp edge = (l.Dp)predecessors[nodeIndex];
		        int index = edge.E;
		        if (node == edge.A)
		        {
		          flow[index] += amount;
		          edgeGroups[index].R += amount;
		          residual[index] -= amount;
		          node = edge.d;
		        }
		        else
		        {
		          flow[index] -= amount;
		          residual[index] += amount;
		          node = edge.A;
		        }
		      }
		    }
		    remaining -= amount;
		    // W runs after every augmentation, so any costs it raises affect the very next search.
		    W();
		  }

		  // The total uses the current cost array, so costs raised to 10000 by W count at that
		  // price.
		  int totalCost = 0;
		  for(l.Di edges = graph.EC();edges.r;edges.e())
		  {
		    l.Dp edge = edges.T;
		    int index = edge.E;
		    totalCost += flow[index] * cost[index];
		    h.g(edge, flow[index]);
		  }
		  statistics.Stop();
		  return totalCost;
		}

		/// <summary>
		/// Priority-queue search from source keyed by reduced distance. It stops as soon as target
		/// is extracted and then shifts the potentials of the settled nodes; results go into
		/// distance and predecessors.
		/// </summary>
		private void FindShortestPath(l.DH source, l.DH target, int[] costs, int[] residuals, int[] flows, object[] predecessors)
		{
		  queue.DT();
		  // Every node starts unreached with no predecessor; only settled nodes are tracked for
		  // the potential update.
		  for(int j = 0; j < nodeCount; ++j)
		  {
		    distance[j]=int.MaxValue;
		    predecessors[j]=null;
		  }
		  settledNodes.Clear();
		  distance[source.k] = 0;
		  queue.ne(source, 0);
		  while(!queue.E)
		  {
		    statistics.ExtractMins++;
		    l.DH node = queue.DQ();
		    int nodeIndex = node.k;
		    settledNodes.Add(node);
		    if (target == node)
		    {
		      break;
		    }
		    // reduced is the node's distance plus its potential, and neighbour keys subtract the
		    // neighbour's potential. Example: distance 4, potential 1, neighbour potential 3 and
		    // edge cost 2 give 4+1-3+2 = 4.
		    int reduced = distance[nodeIndex] + potential[nodeIndex];
		    // Outgoing edges (node.b, chained by Q) are usable only with residual left and with
		    // room left in the group (R below Y).
		    for(l.Dp edge = node.b; edge != null; edge = edge.Q)
		    {
		      int edgeIndex = edge.E;
		      if (residuals[edgeIndex] < 1)
		      {
		        continue;
		      }
		      if (edgeGroups[edgeIndex].R >= edgeGroups[edgeIndex].Y)
		      {
		        continue;
		      }
		      l.DH neighbor = edge.A;
		      int neighborIndex = neighbor.k;
		      int newDistance = reduced - potential[neighborIndex] + costs[edgeIndex];
		      if (newDistance >= distance[neighborIndex])
		      {
		        continue;
		      }
		      // A finite distance means the neighbour was already reached, so its key is lowered
		      // with nU; otherwise it is inserted with ne. A negative key is only logged and not
		      // queued, yet distance and predecessor are still recorded below.
		      if (distance[neighborIndex] != int.MaxValue)
		      {
		        if (newDistance >= 0)
		        {
		          queue.nU(neighbor, newDistance);
		        }
		        else
		        {
		          object[] message = new object[6];message[0]="decrease: Out edges smaller 0: ";message[1]=nodeNames.l(node);
		          message[2]=" -> ";message[3]=nodeNames.l(neighbor);message[4]=" : ";message[5]=(object)newDistance;DQ.d((object)nfM.b(message,'ǖ',480));
		        }
		      }
		      else
		      {
		        if (newDistance >= 0)
		        {
		          queue.ne(neighbor, newDistance);
		        }
		        else
		        {
		          object[] message = new object[6];message[0]="insert: Out edges smaller 0: ";message[1]=nodeNames.l(node);
		          message[2]=" -> ";message[3]=nodeNames.l(neighbor);message[4]=" : ";message[5]=(object)newDistance;DQ.d((object)nfM.b(message,'Ć',304));
		        }
		      }
		      distance[neighborIndex]=newDistance;
		      predecessors[neighborIndex]=edge;
		    }
		    // Incoming edges (node.a, chained by R) are traversed backward to cancel flow, only
		    // when they carry flow and their group's d().V is at most one; their cost is
		    // subtracted.
		    for(l.Dp edge = node.a; edge != null; edge = edge.R)
		    {
		      int edgeIndex = edge.E;
		      if (flows[edgeIndex] < 1)
		      {
		        continue;
		      }
		      if (edgeGroups[edgeIndex].d().V > 1)
		      {
		        continue;
		      }
		      l.DH neighbor = edge.d;
		      int neighborIndex = neighbor.k;
		      int newDistance = reduced - potential[neighborIndex] - costs[edgeIndex];
		      // Unlike the forward case, a negative key here is logged and the neighbour is still
		      // queued.
		      if (newDistance < 0)
		      {
		        DQ.d((object)nMK.R<object,object>("In edges smaller 0: ",(object)newDistance,591,601));
		      }
		      if (newDistance >= distance[neighborIndex])
		      {
		        continue;
		      }
		      if (distance[neighborIndex] != int.MaxValue)
		      {
		        queue.nU(neighbor, newDistance);
		      }
		      else
		      {
		        queue.ne(neighbor, newDistance);
		      }
		      distance[neighborIndex]=newDistance;
		      predecessors[neighborIndex]=edge;
		    }
		  }
		  // With target distance t, each settled node's potential grows by its distance minus t;
		  // e.g. t=5 and a node distance of 2 lower that potential by 3. Nothing changes when t is
		  // 0, and unsettled nodes keep their potential.
		  int targetDistance = distance[target.k];
		  if (targetDistance != 0)
		  {
		    for(int v = 0; v < settledNodes.Count; v++)
		    {
		      int settledIndex = ((l.DH)settledNodes.M(v)).k;
		      potential[settledIndex] += distance[settledIndex] - targetDistance;
		    }
		  }
		}

		/// <summary>
		/// For each group list in groups, scans the cyclic edge order for stretches where flow
		/// switches between an edge and its partner. When exactly four such interval pairs exist,
		/// the partners inside them get cost 10000.
		/// </summary>
		public void W()
		{
		  for(int groupIndex = 0; groupIndex < groups.Count; groupIndex++)
		  {
		    DB group = (DB)groups.M(groupIndex);
		    if (group.Count == 0)
		    {
		      continue;
		    }
		    // The search starts at the first edge of the list's first nin group and follows
		    // nextEdge for at most Count+3 steps.
		    nin first = (nin)group.M(0);
		    l.Dp edge = first.d().T;
		    l.Dp start = null;
		    l.Dp candidate = null;
		    int steps = 0;
		    do
		    {
		      // start becomes the partner of an edge, at or after one carrying flow, whose partner
		      // also carries flow; if none turns up within the step limit the group is skipped.
		      if (flow[edge.E] > 0)
		      {
		        candidate = edge;
		      }
		      if (candidate != null && flow[GetPartner(edge).E] > 0)
		      {
		        start = GetPartner(edge);
		      }
		      edge = nextEdge[edge.E];
		      steps++;
		    }
		    while(start == null && steps < group.Count + 3);
		    if (start == null)
		    {
		      continue;
		    }
		    int interval = 0;
		    intervalStart[0][0] = start;
		    intervalEnd[0][0] = start;
		    int side = 0;
		    // Walks previousEdge from start around the cycle back to start. On side 0 the edge
		    // itself extends the interval and its partner signals a switch; on side 1 the roles
		    // swap.
		    for(edge = previousEdge[start.E]; edge != start; edge = previousEdge[edge.E])
		    {
		      l.Dp current;
		      l.Dp other;
		      if (side != 0)
		      {
		        other = edge;
		        current = GetPartner(edge);
		      }
		      else
		      {
		        current = edge;
		        other = GetPartner(edge);
		      }
		      if (flow[current.E] > 0)
		      {
		        intervalEnd[side][interval] = current;
		      }
		      if (flow[other.E] > 0)
		      {
		        // interval grows only when switching from side 1 back to side 0, so the order is
		        // side 0 #0, side 1 #0, side 0 #1, and so on up to index 3; a fifth interval would
		        // overflow the four-slot arrays, so it throws.
		        interval += side;
		        if (interval > 3)
		        {
		          throw new System.Exception("Too many intervals !!!!");
		        }
		        side = 1 - side;
		        intervalStart[side][interval] = other;
		        intervalEnd[side][interval] = other;
		      }
		    }
		    // Only exactly four intervals trigger the cost change; fewer leave the costs as they
		    // are.
		    if (interval != 3)
		    {
		      continue;
		    }
		    for(int p = 0; p < 4; p++)
		    {
		      // Side 0 stretches are walked backward from start to end and side 1 stretches
		      // forward from end to start; the stopping edge itself is not changed.
		      for(l.Dp q = intervalStart[0][p]; q != intervalEnd[0][p]; q = previousEdge[q.E])
		      {
		        cost[GetPartner(q).E] = 10000;
		      }
		      for(l.Dp r = intervalEnd[1][p]; r != intervalStart[1][p]; r = nextEdge[r.E])
		      {
		        cost[GetPartner(r).E] = 10000;
		      }
		    }
		  }
		}
		/// <summary>
		/// Each group's a() yields a two-edge pair; this returns pair[0] unless that is b itself,
		/// in which case it returns pair[1].
		/// </summary>
		private l.Dp GetPartner(l.Dp b)
		{
		  l.Dp[] pair = edgeGroups[b.E].a();
		  if (pair[0] != b)
		  {
		    return pair[0];
		  }
		  return pair[1];
		}
		/// <summary>
		/// Invariant check over graph b, using flow and capacity from the last f call: it logs and
		/// throws if any edge has negative flow or flow above its capacity.
		/// </summary>
		public void a(zaldaNia.jalsaTro.Algorithms.Graph b)
		{
		  DQ.d((object)string.Empty);
		  DQ.d((object)"Check invariant");

		  for(l.Di edges = b.EC(); edges.r; edges.e())
		  {
		    l.Dp edge = edges.T;
		    string description = nUj.A<object,object,object>(nodeNames.l(edge.d)," -> ",nodeNames.l(edge.A),'ƚ','ǿ');
		    int index = edge.E;
		    if (flow[index] < 0)
		    {
		      DQ.d((object)"Negative flow");
		      throw new System.Exception(npH.m<string, string>("Negative flow: ", description, 768, 842));
		    }
		    if (flow[index] <= capacity[index])
		    {
		      continue;
		    }
		    DQ.d((object)"Flow > capacity");
		    throw new System.Exception("flow > capacity: "+description);
		  }
		}
		/// <summary>
		/// Counters and timer for one f run: f calls Reset at the start and Stop at the end, and
		/// a() formats the result.
		/// </summary>
		private sealed class Statistics
		{
			private string time;
			private nl timer;
			internal int Augmentations;
			internal int ExtractMins;
			internal Statistics()
			{
				timer=new nl();
			}
			/// <summary>
			/// Clears the counters and the time text, then calls timer.G and timer.F in that order.
			/// </summary>
			public void Reset()
			{
				Augmentations=0;
				ExtractMins=0;
				time="0";
				timer.G();
				timer.F();
			}
			public void Stop()
			{
				time=gO.v<object>(this.timer, '£', 252);
			}
			public override string ToString()
			{
				object[] b = new object[6];b[0]="\nMinCostFlow-Statistics:\n   Time: ";b[1]=time;
				            b[2]="\n   Augmentations : ";b[3]=Augmentations;b[4]="\n   ExtractMins: ";b[5]=ExtractMins;
				return nfM.b(b,'Ǭ',474);
			}
		}
	}
}
