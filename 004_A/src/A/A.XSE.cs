/*
 * Provides graph routines over KSE nodes and ABE edges: a counting sort of nodes by integer key,
 * builders of spanning edge sets, and operations on acyclic graphs. One builder grows trees from a
 * priority queue using per-edge weights; the others keep an edge only when an SCS check on its
 * endpoints fails. The acyclic operations share one pipeline. ComputeRanks fills a rank per node
 * index, ISE.T lists nodes by those ranks, PartitionIntoChains splits that list into chains, and
 * ComputeReachability records the lowest reachable rank per chain. Working state lives in local
 * arrays indexed by node or edge U fields, so nothing is kept between calls.
 */
#pragma warning disable

using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Primitives;

namespace A
{
  public sealed class XSE
  {
    private XSE() {}

    /// <summary>
    /// Sorts by each node's KE, read through NodeKeyProvider.
    /// </summary>
    public static KSE[] S(Graph graph)
    {
      OBE keys = (OBE) new XSE.NodeKeyProvider();
      return XSE.P(graph, keys);
    }

    /// <summary>
    /// Counting sort in three passes over graph.IS(): find the largest key, count nodes per key,
    /// then place each node at its key's next free slot. Keys must lie in 0..maxKey because they
    /// index numArray directly. Nodes with equal keys keep their enumeration order, so the sort is
    /// stable.
    /// </summary>
    public static KSE[] P(Graph graph, OBE keys)
    {
      int maxKey = 0;
      KSE[] sortedNodes = new KSE[graph.XE];
      REE ree1 = graph.IS();
      while (ree1.O)
      {
        int num = keys.J((object) ree1.RE);
        if (num > maxKey)
          maxKey = num;
        ree1.G();
      }
      int[] numArray = new int[maxKey + 1];
      REE ree2 = graph.IS();
      while (ree2.O)
      {
        ++numArray[keys.J((object) ree2.RE)];
        ree2.G();
      }
      // Counts become start offsets: an inclusive prefix sum shifted one slot right. Keys 2,0,2
      // give counts [1,0,2], sums [1,1,3] and offsets [0,1,1], so the key-0 node lands at 0 and
      // the two key-2 nodes at 1 and 2.
      for (int index = 1; index < numArray.Length; ++index)
        numArray[index] += numArray[index - 1];
      for (int index = numArray.Length - 1; index > 0; --index)
        numArray[index] = numArray[index - 1];
      numArray[0] = 0;
      REE ree3 = graph.IS();
      while (ree3.O)
      {
        KSE node = ree3.RE;
        // The post-increment advances the slot, so the next node with the same key goes right
        // after this one.
        sortedNodes[numArray[keys.J((object) node)]++] = node;
        ree3.G();
      }
      return sortedNodes;
    }

    private sealed class NodeKeyProvider : PO
    {
      public override int J(object node)
      {
        return ((KSE) node).KE;
      }
    }
  }

  public class BCE
  {
    public BCE()
    {
    }

    /// <summary>
    /// Delegates to the queue-based builder T.
    /// </summary>
    public static UBE S(Graph graph, OBE weights)
    {
      return BCE.T(graph, weights);
    }

    /// <summary>
    /// Builds a separate UBE from graph.ZS() and hands it, with a fresh SCS over the graph, to
    /// AddSpanningEdges, which fills ube.
    /// </summary>
    public static UBE P(Graph graph, OBE weights)
    {
      UBE ube = new UBE();
      SCS scs = new SCS(graph);
      UBE edges = new UBE(graph.ZS());
      BCE.AddSpanningEdges(edges, weights, scs, ube);
      return ube;
    }

    /// <summary>
    /// edges.XE is called with the comparer that TLE.K builds from weights before the scan, so the
    /// scan order is whatever that call leaves. An edge is added only when sets.S reports false for
    /// its endpoints, and sets.P is then called on the same pair.
    /// </summary>
    private static void AddSpanningEdges(UBE edges, OBE weights, SCS sets, UBE result)
    {
      edges.XE(TLE.K(weights));
      YBE ybe = edges.DS();
      while (ybe.O)
      {
        ABE abe = ybe.PE;
        KSE source = abe.O;
        KSE target = abe.G;
        if (!sets.S(source, target))
        {
          result.M((object) abe);
          sets.P(source, target);
        }
        ybe.G();
      }
    }

    /// <summary>
    /// Grows trees from a priority queue keyed by the cheapest known edge weight per node. numArray
    /// holds that weight by node index U (+∞ unreached, −∞ already taken) and abeArray the edge
    /// that set it. Every node enters at +∞, so when one tree runs out the next popped node still
    /// has +∞ and starts a new tree without adding an edge.
    /// </summary>
    public static UBE T(Graph graph, OBE weights)
    {
      UBE ube = new UBE();
      AMC amc = (AMC) new IMC(graph);
      double[] numArray = new double[graph.XE];
      JVC.P(numArray, double.PositiveInfinity);
      ABE[] abeArray = new ABE[graph.XE];
      REE ree = graph.IS();
      while (ree.O)
      {
        amc.K(ree.RE, double.PositiveInfinity);
        ree.G();
      }
      while (!amc.T)
      {
        KSE kse2 = amc.F();
        int index2 = kse2.U;
        // A finite weight means some edge reached this node, and that edge joins the result.
        if (numArray[index2] != double.PositiveInfinity)
          ube.M((object) abeArray[index2]);
        // −∞ fails every later num1 < numArray test, so a taken node is never updated again.
        numArray[index2] = double.NegativeInfinity;
        // Outgoing edges (AE/SE, far end G) and incoming edges (IE/CE, far end O) are both
        // relaxed, so edge direction is ignored.
        for (ABE abe2 = kse2.AE; abe2 != null; abe2 = abe2.SE)
        {
          KSE kse1 = abe2.G;
          int index1 = kse1.U;
          double num1 = weights.D((object) abe2);
          // A cheaper edge lowers the node's queue key through amc.I and replaces its recorded
          // edge; weights 5 then 3 to the same node leave 3 and the second edge.
          if (num1 < numArray[index1])
          {
            amc.I((object) kse1, num1);
            numArray[index1] = num1;
            abeArray[index1] = abe2;
          }
        }
        for (ABE abe1 = kse2.IE; abe1 != null; abe1 = abe1.CE)
        {
          KSE kse1 = abe1.O;
          int index1 = kse1.U;
          double num1 = weights.D((object) abe1);
          if (num1 < numArray[index1])
          {
            amc.I((object) kse1, num1);
            numArray[index1] = num1;
            abeArray[index1] = abe1;
          }
        }
      }
      return ube;
    }

    /// <summary>
    /// Same acceptance rule as AddSpanningEdges, but edges are taken in graph.ZS() order and no
    /// weights are used.
    /// </summary>
    public static UBE R(Graph graph)
    {
      UBE ube = new UBE();
      SCS scs = new SCS(graph);
      YBE ybe = graph.ZS();
      while (ybe.O)
      {
        ABE abe = ybe.PE;
        KSE source = abe.O;
        KSE target = abe.G;
        if (!scs.S(source, target))
        {
          ube.M((object) abe);
          scs.P(source, target);
        }
        ybe.G();
      }
      return ube;
    }

    /// <summary>
    /// Sums weights.D over the edge list; an empty list yields 0.0.
    /// </summary>
    public static double K(UBE edges, OBE weights)
    {
      double d = 0.0;
      YBE ybe = edges.DS();
      while (ybe.O)
      {
        d += weights.D((object) ybe.PE);
        ybe.G();
      }
      return d;
    }
  }

  public class SCE
  {
    public SCE()
    {
    }

    /// <summary>
    /// Numbers nodes with a DFS, giving a first and second number per node index. It then selects
    /// edges whose source has a larger first number and a smaller second number than its target,
    /// adds each to edges and passes it to graph.YE. With a null argument the selected edges go to
    /// a local list that is dropped on return.
    /// </summary>
    private static void ProcessBackEdges(Graph graph, UBE edgesOrNull)
    {
      UBE edges = edgesOrNull != null ? edgesOrNull : new UBE();
      int[] firstNumbers = new int[graph.BS];
      int[] secondNumbers = new int[graph.BS];
      UX dfs = (UX) new SCE.NumberingDfs(firstNumbers, secondNumbers);
      dfs.SE = true;
      dfs.NE(graph);
      YBE ybe = graph.ZS();
      while (ybe.O)
      {
        ABE abe = ybe.PE;
        int source = abe.O.U;
        int target = abe.G.U;
        if (firstNumbers[source] > firstNumbers[target] && secondNumbers[source] < secondNumbers[target])
        {
          edges.M((object) abe);
          graph.YE(abe);
        }
        ybe.G();
      }
    }

    /// <summary>
    /// Returns false only when ComputeRanks gives an empty array; a cyclic graph throws there
    /// instead. Otherwise every current edge is passed to graph.ME, then graph.ZE is called for
    /// each consecutive pair inside every chain: first to second, second to third and so on.
    /// </summary>
    private static bool ReplaceEdgesByChains(Graph graph)
    {
      int[] ranks = SCE.ComputeRanks(graph);
      if (ranks.Length == 0)
        return false;
      VSE vse1 = ISE.T(graph, ranks);
      MBE mbe = new MBE();
      SCE.PartitionIntoChains(vse1, mbe);
      VSE[] chains = new VSE[mbe.Count];
      mbe.GE((Array) chains);
      YBE ybe = graph.ZS();
      while (ybe.O)
      {
        graph.ME(ybe.PE);
        ybe.G();
      }
      for (int index = 0; index < chains.Length; ++index)
      {
        // Every chain starts with one node in PartitionIntoChains, so reading RE before the loop
        // always finds a node.
        REE ree = chains[index].OS();
        KSE previous = ree.RE;
        ree.G();
        while (ree.O)
        {
          KSE source = previous;
          previous = ree.RE;
          graph.ZE(source, previous);
          ree.G();
        }
      }
      return true;
    }

    public static void L(Graph graph)
    {
      SCE.L(graph, (UBE) null);
    }

    /// <summary>
    /// For each node of rank r and each chain c, calls graph.ZE from the node to every node of c
    /// whose rank is at least reach[c][r], the lowest rank of c found reachable from r. The node
    /// itself and pairs for which graph.LS is true are skipped, and each returned edge is recorded
    /// when addedEdges is given.
    /// </summary>
    public static void L(Graph graph, UBE addedEdges)
    {
      int[] numArray1 = SCE.ComputeRanks(graph);
      VSE vse1 = ISE.T(graph, numArray1);
      MBE mbe = new MBE();
      SCE.PartitionIntoChains(vse1, mbe);
      VSE[] chains = new VSE[mbe.Count];
      mbe.GE((Array) chains);
      // A second ordered list is built because PartitionIntoChains removes every node from the
      // list it receives.
      int[][] numArray2 = SCE.ComputeReachability(chains, ISE.T(graph, numArray1), numArray1);
      REE ree1 = graph.IS();
      while (ree1.O)
      {
        KSE kse1 = ree1.RE;
        int rank = numArray1[kse1.U];
        int index = 0;
        while (index < chains.Length)
        {
          REE ree2 = chains[index].OS();
          while (ree2.O)
          {
            KSE kse3 = ree2.RE;
            // A chain with nothing reachable holds int.MaxValue, so no rank passes this test.
            if (numArray2[index][rank] <= numArray1[kse3.U] && kse1 != kse3 && !graph.LS(kse1, kse3))
            {
              ABE abe = graph.ZE(kse1, kse3);
              if (addedEdges != null)
                addedEdges.M((object) abe);
            }
            ree2.G();
          }
          ++index;
        }
        ree1.G();
      }
    }

    public static void T(Graph graph)
    {
      SCE.T(graph, (UBE) null);
    }

    /// <summary>
    /// Walks ranks from highest to lowest; flagArray[current] becomes the set of ranks reachable
    /// from the node at that rank, built by OR-ing in its direct successors' rows. An edge
    /// current→num2 is redundant when some rank strictly between them is reachable from current and
    /// reaches num2. With redundantEdges null such edges are passed to graph.ME; otherwise each is
    /// collected once, and collected is indexed by edge U.
    /// </summary>
    public static void T(Graph graph, UBE redundantEdges)
    {
      int[] numArray = SCE.ComputeRanks(graph);
      VSE vse2 = ISE.T(graph, numArray);
      KSE[] kseArray = vse2.BC();
      int num1 = numArray.Length;
      bool[][] flagArray = (bool[][]) MAC.S(typeof (bool), num1, num1);
      bool[] visited = new bool[num1];
      bool[] collected = redundantEdges != null ? new bool[graph.ES] : (bool[]) null;
      for (int current = num1 - 1; current > -1; --current)
      {
        for (int index = 0; index < num1; ++index)
          flagArray[current][index] = false;
        flagArray[current][current] = true;
        visited[current] = true;
        KSE kse1 = kseArray[current];
        for (ABE abe1 = kse1.AE; abe1 != null; abe1 = abe1.SE)
        {
          KSE kse2 = abe1.G;
          int num2 = numArray[kse2.U];
          // visited marks ranks already merged into this row, so a successor that is already
          // covered adds nothing. Only ranks from num2 upward are scanned, which relies on every
          // edge leading to a higher rank.
          if (!visited[num2])
          {
            for (int index = num2; index < num1; ++index)
            {
              if (flagArray[num2][index] && !visited[index])
              {
                visited[index] = true;
                flagArray[current][index] = true;
              }
            }
          }
          // Take ranks a=0, b=1, c=2 and edges a→b, b→c, a→c. When a→b is handled before a→c, row
          // a already holds 1 and row b holds 2 at num3=1, so a→c is flagged.
          for (int num3 = current + 1; num3 < num2; ++num3)
          {
            if (!flagArray[current][num3] || !flagArray[num3][num2])
              continue;
            if (redundantEdges == null)
            {
              // Comparing kse2.FE with kse1.VE chooses between scanning kse1's outgoing list and
              // kse2's incoming list; either list holds every edge from kse1 to kse2.
              if (kse2.FE >= kse1.VE)
              {
                for (ABE abe2 = kse1.AE; abe2 != null; abe2 = abe2.SE)
                {
                  if (abe2.G == kse2)
                    graph.ME(abe2);
                }
              }
              else
              {
                for (ABE abe2 = kse2.IE; abe2 != null; abe2 = abe2.CE)
                {
                  if (abe2.O == kse1)
                    graph.ME(abe2);
                }
              }
            }
            else if (kse2.FE >= kse1.VE)
            {
              for (ABE abe3 = kse1.AE; abe3 != null; abe3 = abe3.SE)
              {
                // Without this check, the same edge would be added again when several intermediate
                // ranks prove it redundant.
                if (abe3.G == kse2 && !collected[abe3.U])
                {
                  collected[abe3.U] = true;
                  redundantEdges.M((object) abe3);
                }
              }
            }
            else
            {
              for (ABE abe3 = kse2.IE; abe3 != null; abe3 = abe3.CE)
              {
                if (abe3.O == kse1 && !collected[abe3.U])
                {
                  collected[abe3.U] = true;
                  redundantEdges.M((object) abe3);
                }
              }
            }
          }
        }
        // Clears exactly the flags this row set, leaving visited all false for the next, lower
        // rank.
        for (int index = current; index < num1; ++index)
        {
          if (flagArray[current][index])
            visited[index] = false;
        }
      }
    }

    /// <summary>
    /// Greedy split: take nodes.GS() as the head, then scan the remaining list once. Each node for
    /// which the current tail's OE returns non-null is appended and becomes the new tail. Chosen
    /// nodes are removed from nodes, and the loop repeats until nodes.G holds.
    /// </summary>
    private static void PartitionIntoChains(VSE nodes, MBE chains)
    {
      while (!nodes.G)
      {
        VSE chain = new VSE();
        KSE kse1 = nodes.GS();
        nodes.Remove(kse1);
        chain.M((object) kse1);
        REE ree = nodes.OS();
        while (ree.O)
        {
          KSE kse2 = ree.RE;
          if (kse1.OE(kse2) != null)
          {
            nodes.Remove(kse2);
            chain.M((object) kse2);
            kse1 = kse2;
          }
          ree.G();
        }
        chains.M((object) chain);
      }
    }

    /// <summary>
    /// numArray1 maps each rank to the index of the chain holding it. The result reach[c][r] is the
    /// lowest rank in chain c reachable from the node of rank r, or int.MaxValue when none is. Each
    /// visited node takes, per chain, the minimum over its successors' rows, then sets its own
    /// chain's entry to its own rank.
    /// </summary>
    private static int[][] ComputeReachability(VSE[] chains, VSE orderedNodes, int[] ranks)
    {
      int[] numArray1 = new int[ranks.Length];
      int index1 = 0;
      while (index1 < chains.Length)
      {
        REE ree = chains[index1].OS();
        while (ree.O)
        {
          numArray1[ranks[ree.RE.U]] = index1;
          ree.G();
        }
        ++index1;
      }
      int[][] numArray2 = (int[][]) MAC.S(typeof (int), chains.Length, numArray1.Length);
      for (int index2 = 0; index2 < chains.Length; ++index2)
      {
        for (int index3 = 0; index3 < numArray1.Length; ++index3)
          numArray2[index2][index3] = int.MaxValue;
      }
      REE nodeCursor = orderedNodes.OS();
      nodeCursor.EE();
      while (nodeCursor.O)
      {
        int rank = ranks[nodeCursor.RE.U];
        YBE ybe = nodeCursor.RE.JE();
        while (ybe.O)
        {
          int num = ranks[ybe.PE.G.U];
          if (num <= numArray2[numArray1[num]][num])
          {
            for (int index = 0; index < chains.Length; ++index)
              numArray2[index][rank] = Math.Min(numArray2[index][rank], numArray2[index][num]);
          }
          ybe.G();
        }
        numArray2[numArray1[rank]][rank] = rank;
        nodeCursor.W();
      }
      return numArray2;
    }

    /// <summary>
    /// Fills one rank per node index through ISE.S and throws when ISE.S returns false. The ranks
    /// then go to graph.DS through TLE.P(TJC.S(...)) before being returned.
    /// </summary>
    private static int[] ComputeRanks(Graph graph)
    {
      int[] numArray = new int[graph.BS];
      if (!ISE.S(graph, numArray))
        throw new InvalidGraphStructureException("Graph must be acyclic for this operation");
      graph.DS((IComparer) null, TLE.P(TJC.S(numArray)));
      return numArray;
    }

    /// <summary>
    /// DFS visitor that stores both numbers reported for each node in the caller's arrays, indexed
    /// by node U.
    /// </summary>
    private sealed class NumberingDfs : UX
    {
      private readonly int[] firstNumbers;
      private readonly int[] secondNumbers;

      public NumberingDfs(int[] firstNumbers, int[] secondNumbers)
      {
        this.firstNumbers = firstNumbers;
        this.secondNumbers = secondNumbers;
      }

      protected override void PE(KSE node, int firstNumber, int secondNumber)
      {
        this.firstNumbers[node.U] = firstNumber;
        this.secondNumbers[node.U] = secondNumber;
      }
    }
  }
}
