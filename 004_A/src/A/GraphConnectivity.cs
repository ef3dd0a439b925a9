/*
 * Answers connectivity questions about a graph and adds edges to make it connected or biconnected.
 * Plain components come from an iterative search that follows edges in both directions. Strong
 * components come from an iterative path-based search over FC chains only, and biconnected
 * components from a BiconnectedComponentsDfs whose hooks label each edge. Labeling methods write
 * ids into a node or edge map supplied by the caller and return the count. The GetComponents
 * overloads then group nodes or edges by those ids, so a map and its count must come from the same
 * labeling call.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A {
  public class GraphConnectivity {
    public GraphConnectivity() { }

    /// <summary>
    /// Labels the nodes in a fresh map, then uses the returned count to build one node list per
    /// component, indexed by component id.
    /// </summary>
    public static ABC[] GetComponents(Graph graph) {
      OCC componentMap = DNM.G(new int[graph.CB]);
      return GetComponents(graph, componentMap, GetComponents(graph, componentMap));
    }

    /// <summary>
    /// Every node is reset to -1 first, so the map may be reused. Ids 0..count-1 are handed out in
    /// the order in which the first node of each component is met during the graph's node
    /// iteration, and the returned count is the next unused id.
    /// </summary>
    public static int GetComponents(Graph graph, OCC componentMap) {
      for (SCC cursor = graph.AB(); cursor.J; cursor.Q()) {
        componentMap.Q(cursor.LC, -1);
      }
      CYB stack = new CYB(graph.CB);
      int i = 0;
      for (SCC cursor = graph.AB(); cursor.J; cursor.Q()) {
        DBC node = cursor.LC;
        if (componentMap.W(node) != -1) {
          continue;
        }
        Find(node, stack, componentMap, i++);
      }
      return i;
    }

    /// <summary>
    /// Links component i to component i+1 with one new edge from the VB node of the first to the GM
    /// node of the second. So k components get k - 1 edges forming a chain, and a graph with zero
    /// or one component gets none.
    /// </summary>
    public static XGC MakeConnected(Graph graph) {
      XGC result = new XGC();
      ABC[] components = GetComponents(graph);
      for (int i = 0; i < components.Length - 1; i++) {
        KGC edge = graph.KC(components[i].VB(), components[i + 1].GM());
        result.K(edge);
      }
      return result;
    }

    /// <summary>
    /// Each map value must lie in 0..count-1, otherwise the array index is out of range.
    /// </summary>
    public static ABC[] GetComponents(Graph graph, OCC componentMap, int count) {
      ABC[] components = new ABC[count];
      int i = 0;
      for (; i < count; i++) {
        components[i] = new ABC();
      }
      for (SCC cursor = graph.AB(); cursor.J; cursor.Q()) {
        DBC node = cursor.LC;
        components[componentMap.W(node)].S(node);
      }
      return components;
    }


    public static bool IsConnected(Graph graph) {
      if (graph.IB) {
        return true;
      }
      // Returns false without any traversal when MB is below CB - 1. Otherwise a full labeling
      // decides, and at most one component means connected.
      if (graph.MB < graph.CB - 1) {
        return false;
      }
      return GetComponents(graph, DNM.G(new int[graph.CB])) <= 1;
    }

    /// <summary>
    /// A label is written when a node is pushed rather than when it is popped, so each node enters
    /// the stack only once. Both the FC chain (taking each edge's Q end) and the AC chain (taking
    /// its J end) are followed, so edge direction is ignored.
    /// </summary>
    private static void Find(DBC node, CYB stack, OCC components, int component) {
      stack.G(node);
      components.Q(node, component);
      while (!stack.M()) {
        node = (DBC)stack.I();
        for (KGC edge = node.FC; edge != null; edge = edge.YC) {
          DBC opposite = edge.Q;
          if (components.W(opposite) != -1) {
            continue;
          }
          components.Q(opposite, component);
          stack.G(opposite);
        }
        for (KGC edge = node.AC; edge != null; edge = edge.IC) {
          DBC opposite = edge.J;
          if (components.W(opposite) != -1) {
            continue;
          }
          components.Q(opposite, component);
          stack.G(opposite);
        }
      }
    }


    public static XGC[] GetNodeBiconnectedComponents(Graph graph) {
      MCC eNodeComponent = DNM.M(new int[graph.MB]);
      int i = GetNodeBiconnectedComponents(graph, eNodeComponent);
      return GetComponents(graph, eNodeComponent, i);
    }


    public static int GetNodeBiconnectedComponents(Graph graph, MCC eNodeComponent) {
      return GetNodeBiconnectedComponents(graph, eNodeComponent, DNM.G(new bool[graph.CB]));
    }


    /// <summary>
    /// cutNodes receives true for each cut node, and the return value is the number of edge
    /// components.
    /// </summary>
    public static int GetNodeBiconnectedComponents(Graph graph, MCC eComponent, OCC nIsCutNode) {
      BiconnectedComponentsDfs dfs = new BiconnectedComponentsDfs(eComponent, nIsCutNode);
      dfs.PC(graph);
      return dfs.componentCount;
    }

    /// <summary>
    /// Edges labeled -1 are left out of every list, which is how edges that
    /// BiconnectedComponentsDfs labels -1 are dropped.
    /// </summary>
    public static XGC[] GetComponents(Graph graph, MCC componentMap, int count) {
      XGC[] components = new XGC[count];
      for (int i = 0; i < count; i++) {
        components[i] = new XGC();
      }
      for (VGC cursor = graph.KB(); cursor.J; cursor.Q()) {
        int num = componentMap.W(cursor.EC);
        if (num > -1) {
          components[num].K(cursor.EC);
        }
      }
      return components;
    }

    public static XGC MakeBiconnected(Graph graph) {
      XGC result = new XGC();
      OCC cutNodes = DNM.G(new bool[graph.CB]);
      MCC edgeComponents = DNM.M(new int[graph.MB]);
      int count = GetNodeBiconnectedComponents(graph, edgeComponents, cutNodes);
      XGC[] components = GetComponents(graph, edgeComponents, count);
      // A single component needs no extra edges, so result stays empty.
      if (components.Length > 1) {
        ABC leafNodes = new ABC();
        for (int j = 0; j < components.Length; j++) {
          XGC component = components[j];
          DBC node = null;
          // A one-edge component contributes its J end if IsEndNode accepts it in the forward
          // sense, otherwise its Q end in the backward sense, otherwise nothing.
          if (component.Count == 1) {
            KGC edge = component.TB();
            if (IsEndNode(edge.J, true)) {
              node = edge.J;
            } else if (IsEndNode(edge.Q, false)) {
              node = edge.Q;
            }
          } else {
            // A larger component counts only when exactly one distinct cut node touches its edges.
            // A second distinct cut node clears node and stops the scan, and having no cut node at
            // all also leaves node null.
            for (VGC cursor = component.WB(); cursor.J; cursor.Q()) {
              KGC edge = cursor.EC;
              if (cutNodes.K(edge.J)) {
                if (node == null) {
                  node = edge.J;
                } else if (node != edge.J) {
                  node = null;
                  break;
                }
              }
              if (cutNodes.K(edge.Q)) {
                if (node == null) {
                  node = edge.Q;
                } else if (node != edge.Q) {
                  node = null;
                  break;
                }
              }
            }
            // The chosen node is the end of the component's first edge that is not the cut node,
            // or that edge's J end when the first edge does not touch the cut node.
            if (node != null) {
              KGC first = component.TB();
              node = ((first.J == node) ? first.Q : first.J);
            }
          }
          if (node != null) {
            leafNodes.K(node);
          }
        }
        // Chosen nodes are joined in list order by consecutive new edges, so n nodes give n - 1
        // edges; for example, a, b and c yield edges a-b and b-c.
        DBC previous = leafNodes.CM();
        while (!leafNodes.Q) {
          DBC next = leafNodes.CM();
          result.MC(graph.KC(previous, next));
          previous = next;
        }
      }
      return result;
    }

    /// <summary>
    /// Accepts a node whose HC is 1. Otherwise, in the forward case DC - SC must equal 1 and every
    /// edge on the AC chain must have BC set; the backward case mirrors this with SC - DC and the
    /// FC chain.
    /// </summary>
    private static bool IsEndNode(DBC node, bool forward) {
      if (node.HC == 1) {
        return true;
      }
      if (forward) {
        if (node.DC - node.SC != 1) {
          return false;
        }
        for (KGC edge = node.AC; edge != null; edge = edge.IC) {
          if (!edge.BC) {
            return false;
          }
        }
        return true;
      }
      if (node.SC - node.DC != 1) {
        return false;
      }
      for (KGC edge = node.FC; edge != null; edge = edge.YC) {
        if (!edge.BC) {
          return false;
        }
      }
      return true;
    }

    public static bool IsBiconnected(Graph graph) {
      MCC edgeComponents = DNM.M(new int[graph.MB]);
      return GetNodeBiconnectedComponents(graph, edgeComponents) <= 1;
    }


    /// <summary>
    /// result is indexed by node Z and is cleared first. excludedEdges, when given, is indexed by
    /// edge Z.
    /// </summary>
    public static void GetReachableNodes(Graph graph, DBC startNode, bool consider_directedness, bool[] result) {
      for (int i = 0; i < result.Length; i++) {
        result[i] = false;
      }
      GetReachableNodes(startNode, consider_directedness, result, null);
    }


    public static void GetReachableNodes(Graph graph, DBC startNode, bool consider_directedness, bool[] excludedEdges, bool[] result) {
      for (int i = 0; i < result.Length; i++) {
        result[i] = false;
      }
      GetReachableNodes(startNode, consider_directedness, result, excludedEdges);
    }


    public static ABC GetSuccessors(Graph graph, ABC nodes, int maxDistance) {
      return GetNeighbors(graph, nodes, maxDistance, 1);
    }


    public static ABC GetPredecessors(Graph graph, ABC nodes, int maxDistance) {
      return GetNeighbors(graph, nodes, maxDistance, -1);
    }


    public static ABC GetNeighbors(Graph graph, ABC nodes, int maxDistance) {
      return GetNeighbors(graph, nodes, maxDistance, 0);
    }

    /// <summary>
    /// Runs a breadth-first expansion from all seeds at once. Seeds are marked visited up front, so
    /// they never appear in result. Each pass builds the next layer and then adds the current one
    /// to result, except in the first pass, whose layer is the seed set. For maxDistance 2, passes
    /// run with the counter at 2, 1 and 0, adding the distance 1 nodes and then the distance 2
    /// nodes, and the distance 3 layer built last is discarded. maxDistance 0 gives an empty
    /// result, and an empty layer stops the loop early.
    /// </summary>
    private static ABC GetNeighbors(Graph graph, ABC nodes, int maxDistance, int direction) {
      ABC result = new ABC();
      OCC visited = DNM.G(new bool[graph.CB]);
      if (!graph.IB && !nodes.Q) {
        ABC current = new ABC();
        for (SCC sCC = nodes.XB(); sCC.J; sCC.Q()) {
          DBC node = sCC.LC;
          visited.Z(node, true);
          current.S(node);
        }
        bool first = true;
        while (!current.Q && maxDistance-- >= 0) {
          ABC layer = current;
          current = new ABC();
          for (SCC sCC = layer.XB(); sCC.J; sCC.Q()) {
            DBC node = sCC.LC;
            // Direction 1 follows only FC chains via Q ends, -1 only AC chains via J ends, and 0
            // follows both.
            if (direction >= 0) {
              for (KGC edge = node.FC; edge != null; edge = edge.YC) {
                DBC opposite = edge.Q;
                if (visited.K(opposite)) {
                  continue;
                }
                visited.Z(opposite, true);
                current.S(opposite);
              }
            }
            if (direction <= 0) {
              for (KGC edge = node.AC; edge != null; edge = edge.IC) {
                DBC opposite = edge.J;
                if (visited.K(opposite)) {
                  continue;
                }
                visited.Z(opposite, true);
                current.S(opposite);
              }
            }
          }
          if (first) {
            first = false;
          } else {
            result.BB(layer);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Queue-based search in which a node is marked in result when it is enqueued, so each node is
    /// handled once. The flag chooses node.TC() over node.NC() as the edge source, and edge.V gives
    /// the endpoint opposite node.
    /// </summary>
    private static void GetReachableNodes(DBC startNode, bool consider_directedness, bool[] result, bool[] excludedEdges) {
      ABC queue = new ABC();
      queue.MC(startNode);
      result[startNode.Z] = true;
      while (!queue.Q) {
        DBC node = queue.CM();
        VGC edges = consider_directedness ? node.TC() : node.NC();
        for (VGC cursor = edges; cursor.J; cursor.Q()) {
          KGC edge = cursor.EC;
          if (excludedEdges != null && excludedEdges[edge.Z]) {
            continue;
          }
          DBC opposite = edge.V(node);
          if (result[opposite.Z]) {
            continue;
          }
          result[opposite.Z] = true;
          queue.MC(opposite);
        }
      }
    }


    public static ABC[] GetStronglyConnectedComponents(Graph graph) {
      OCC componentMap = DNM.G(new int[graph.CB]);
      return GetComponents(graph, componentMap, GetStronglyConnectedComponents(graph, componentMap));
    }


    public static int GetStronglyConnectedComponents(Graph graph, OCC components) {
      for (SCC cursor = graph.AB(); cursor.J; cursor.Q()) {
        components.Q(cursor.LC, -1);
      }
      return Find(graph, components);
    }

    public static bool IsStronglyConnected(Graph graph) {
      OCC componentMap = DNM.G(new int[graph.CB]);
      return GetStronglyConnectedComponents(graph, componentMap) <= 1;
    }

    /// <summary>
    /// Iterative path-based strong-component search. dfsNumber 0 means unvisited, and numbering
    /// starts at 1. currentEdge keeps each node's position in its FC chain, so a node that is back
    /// on top of path resumes with its next edge. path stands in for recursion, stack holds visited
    /// nodes not yet assigned, and roots holds the candidate root of each partly found component.
    /// </summary>
    private static int Find(Graph graph, OCC components) {
      bool[] onPath = new bool[graph.CB];
      bool[] onStack = new bool[graph.CB];
      int[] dfsNumber = new int[graph.CB];
      KGC[] currentEdge = new KGC[graph.CB];
      CYB path = new CYB(graph.CB);
      CYB roots = new CYB(graph.CB);
      CYB stack = new CYB(graph.CB);
      int num = 1;
      int componentCount = 0;
      for (SCC cursor = graph.AB(); cursor.J; cursor.Q()) {
        DBC root = cursor.LC;
        int rootIndex = root.Z;
        if (dfsNumber[rootIndex] != 0) {
          continue;
        }
        dfsNumber[rootIndex] = num;
        num++;
        path.G(root);
        onPath[rootIndex] = true;
        roots.G(root);
        stack.G(root);
        onStack[rootIndex] = true;
        while (!path.M()) {
          DBC node = (DBC)path.G();
          int index = node.Z;
          KGC edge;
          if (currentEdge[index] != null) {
            edge = currentEdge[index].YC;
            currentEdge[index] = edge;
          } else {
            edge = currentEdge[index] = node.FC;
          }
          // The top node has no edges left, so it leaves the path. If it is still the top root,
          // every stack node numbered at or above it forms one new component, and componentCount
          // gives its id.
          if (edge == null) {
            DBC finished = (DBC)path.I();
            int finishedIndex = finished.Z;
            onPath[finishedIndex] = false;
            if (finished != roots.G()) {
              continue;
            }
            roots.I();
            while (!stack.M() && dfsNumber[finishedIndex] <= dfsNumber[((DBC)stack.G()).Z]) {
              DBC member = (DBC)stack.I();
              onStack[member.Z] = false;
              components.Q(member, componentCount);
            }
            componentCount++;
            continue;
          }
          DBC target = edge.Q;
          int targetIndex = target.Z;
          if (dfsNumber[targetIndex] == 0) {
            dfsNumber[targetIndex] = num;
            num++;
            path.G(target);
            onPath[targetIndex] = true;
            stack.G(target);
            onStack[targetIndex] = true;
            roots.G(target);
          } else if (onPath[targetIndex] ? dfsNumber[targetIndex] <= dfsNumber[index] : (dfsNumber[targetIndex] < dfsNumber[index] && onStack[targetIndex])) {
            while (dfsNumber[targetIndex] < dfsNumber[((DBC)roots.G()).Z]) {
              roots.I();
            }
          }
        }
      }
      return componentCount;
    }

    /// <summary>
    /// Overrides hooks of the XV traversal to split edges into biconnected components. dfsNumber
    /// and lowNumber are indexed by node Z, edges are stacked as they are seen, and a block is cut
    /// off when a child's low number does not reach above its parent.
    /// </summary>
    internal class BiconnectedComponentsDfs : XV {
      internal int[] lowNumber;

      internal int[] dfsNumber;

      internal CYB edgeStack;

      internal MCC edgeComponents;

      internal OCC cutNodes;

      internal bool rootChildVisited;

      internal int componentCount;

      internal BiconnectedComponentsDfs(MCC edgeComponents, OCC cutNodes) {
        this.cutNodes = cutNodes;
        this.edgeComponents = edgeComponents;
        rootChildVisited = false;
      }

      /// <summary>
      /// The arrays and edge stack are allocated for each run, before the base traversal starts.
      /// </summary>
      public override void PC(Graph graph) {
        lowNumber = new int[graph.BB];
        dfsNumber = new int[graph.BB];
        edgeStack = new CYB(graph.MB);
        base.PC(graph);
      }

      protected override void BC(DBC node, int number) {
        dfsNumber[node.Z] = (lowNumber[node.Z] = number);
      }

      /// <summary>
      /// Every edge is stacked. A non-tree edge without BC lowers the low number of the end other
      /// than opposite to opposite's dfs number. One with BC is popped again at once and labeled
      /// -1, so it joins no component.
      /// </summary>
      protected override void MC(KGC edge, DBC opposite, bool treeEdge) {
        edgeStack.G(edge);
        if (!treeEdge) {
          if (!edge.BC) {
            DBC node = edge.V(opposite);
            lowNumber[node.Z] = System.Math.Min(lowNumber[node.Z], dfsNumber[opposite.Z]);
          } else {
            edgeComponents.Q(edge, -1);
            edgeStack.I();
          }
        }
      }

      protected override void RC(DBC node) {
        rootChildVisited = false;
      }

      /// <summary>
      /// When opposite's low number is not below node's dfs number, edges are popped down to and
      /// including edge and given a new id. node becomes a cut node if edges remain stacked. With
      /// an empty stack, node is treated as the root, which is marked only from its second such
      /// block, tracked by rootChildVisited and reset in RC.
      /// </summary>
      protected override void UC(KGC edge, DBC opposite) {
        DBC node = edge.V(opposite);
        if (lowNumber[opposite.Z] >= dfsNumber[node.Z]) {
          while (edgeStack.G() != edge) {
            edgeComponents.Q(edgeStack.I(), componentCount);
          }
          edgeComponents.Q(edgeStack.I(), componentCount);
          componentCount++;
          if (!edgeStack.M()) {
            cutNodes.Z(node, true);
          } else if (!rootChildVisited) {
            rootChildVisited = true;
          } else {
            cutNodes.Z(node, true);
          }
        }
        // The child's low number then carries up to node.
        lowNumber[node.Z] = System.Math.Min(lowNumber[node.Z], lowNumber[opposite.Z]);
      }
    }
  }
}
