using zaldaNia.Algorithms;

/**
 * Computes an ordering of the nodes of a graph that starts with
 * the end nodes of a given edge, based on a depth first numbering.
 */
internal class CycleFinder {
  /**
   * The graph
   */
  internal Graph graph;

  /**
   * Depth first number and low point of each node
   */
  internal INodeMap nodeInfos;

  /**
   * Nodes that have already been added to the ordering
   */
  internal INodeMap visitedNodes;

  /**
   * The edge by which the depth first search reached a node
   */
  internal INodeMap parentEdges;

  /**
   * The edge that determined the low point of a node
   */
  internal INodeMap lowEdges;

  /**
   * Edges that have already been processed
   */
  internal IEdgeMap usedEdges;

  public CycleFinder(Graph graph) {
    this.graph = graph;
  }

  /**
   * Computes the ordering starting with the first non self-loop edge
   * of the first node of the graph.
   * @return The ordered nodes.
   */
  public virtual NodeList FindFirstCycle() {
    // Throws if the graph has no nodes; if the first node has only self-loops, edge stays null and
    // FindCycleThroughEdge fails on it.
    Node node = graph.FirstNode;
    Edge edge = null;

    // find a non selfloop edge to start with
    IEdgeCursor ec = node.GetEdgeCursor();
    while(ec.Ok) {
      Edge e = ec.Edge;
      if (e.SelfLoop) {
        ec.Next();
      } else {
        edge = e;
        break;
      }
    }

    return FindCycleThroughEdge(edge);
  }


  /**
   * Computes the ordering starting with the end nodes
   * of the given edge.
   * @param edge The edge to start with
   * @return The ordered nodes.
   */
  public virtual NodeList FindCycleThroughEdge(Edge edge) {
      NodeList result = new NodeList();

      visitedNodes = graph.CreateNodeMap();
      nodeInfos = graph.CreateNodeMap();
      parentEdges = graph.CreateNodeMap();
      lowEdges = graph.CreateNodeMap();
      usedEdges = graph.CreateEdgeMap();

      Edge edge1 = edge;
      Node s = edge1.Source;
      Node t = edge1.Target;
      // Both end nodes point at the start edge, so stepping from either end along parentEdges
      // lands on the other end, which is already visited.
      parentEdges.Set(t, edge1);
      parentEdges.Set(s, edge1);

      //initializations
      INodeCursor nc = graph.GetNodeCursor();
      while (nc.Ok) {
        nodeInfos.Set(nc.Node, new DfsNodeInfo());
        nc.Next();
      }
      // The target gets number 1 ahead of the search, so the search starting at the source never
      // enters it as a new node and every other node numbers from 2.
      DfsNodeInfo td = (DfsNodeInfo) nodeInfos.Get(t);
      td.DfsNumber = 1;
      td.LowPoint = 1;

      //depth first numbering starting at the source
      AnotherNumber(s, (DfsNodeInfo)nodeInfos.Get(s), 2);

      visitedNodes.SetBool(s, true);
      visitedNodes.SetBool(t, true);
      usedEdges.SetBool(edge1, true);

      NodeList stack = new NodeList();
      stack.Push(t);
      stack.Push(s);

      NodeList newSegment = new NodeList();

      // The list grows while it is being walked: segments go in right after the current cell, so
      // they are visited before the nodes that were already queued.
      for (ListCell pc = stack.FirstCell; pc != null; pc = pc.Succ()) {
          Node v = (Node)pc.Info;
          result.AddLast(v);

          IEdgeCursor ec = v.GetEdgeCursor();
          while (ec.Ok) {
            edge1 = ec.Edge;
            if (!usedEdges.GetBool(edge1)) {
              usedEdges.SetBool(edge1, true);

              Node w = edge1.Opposite(v);

              if (v != w) {
                 newSegment.Clear();

                 // A tree edge into w: the path goes down through w and climbs back by low edges
                 // to a node already ordered, closing a cycle.
                 if (parentEdges.Get(w) == edge1) {
                    //stack w and all nodes along the low edges until
                    //a visited node is reached
                     Unstack(w, newSegment, lowEdges);
                 }else if (((DfsNodeInfo)nodeInfos.Get(v)).DfsNumber <
                        ((DfsNodeInfo)nodeInfos.Get(w)).DfsNumber) {
                    //stack w and all nodes along the parent edges until
                    //a visited node is reached
                    Unstack(w, newSegment, parentEdges);
                 }

                 //we insert the new Segment after our current node
                 for (ListCell pc1 = newSegment.FirstCell;
                      pc1 != null;
                      pc1 = pc1.Succ()) {
                       stack.InsertAfter(pc1.Info, pc);
                 }
              } //if (v != w)..
            }
            ec.Next();
          }//while..
       }// for pc...

       //dispose of memory
       graph.DisposeNodeMap(visitedNodes);
       graph.DisposeNodeMap(nodeInfos);
       graph.DisposeNodeMap(parentEdges);
       graph.DisposeNodeMap(lowEdges);
       graph.DisposeEdgeMap(usedEdges);

       return result;
   }


    /**
     * depth first enumeration of nodes
     */
    private int AnotherNumber(Node w, DfsNodeInfo pre_w, int depth_first_preorder_num) {
      // Low point starts as the node's own number and can only go down, to the smallest number
      // reachable through a subtree plus one back edge.
      pre_w.DfsNumber = depth_first_preorder_num;
      pre_w.LowPoint = depth_first_preorder_num;
      depth_first_preorder_num = depth_first_preorder_num + 1;

      IEdgeCursor ec = w.GetEdgeCursor();
      while (ec.Ok) {
        Edge e = ec.Edge;
        Node x = e.Opposite(w);

        //the adjacent nodes of our node w
        //ignore selfloops because trivial
        if (x != w) {
            DfsNodeInfo data_x = (DfsNodeInfo)nodeInfos.Get(x);

            //if the depth first number is not yet computed
            if (data_x.DfsNumber == 0) {
                 parentEdges.Set(x, e);
                 depth_first_preorder_num = AnotherNumber(x, data_x, depth_first_preorder_num);

                 // Takes the child's low point and records the tree edge that leads toward it,
                 // which Unstack follows later.
                 if (data_x.LowPoint <
                     pre_w.LowPoint) {
                     pre_w.LowPoint =
                         data_x.LowPoint;
                     lowEdges.Set(w, e);
                 }
            } else if (data_x.DfsNumber <
                     pre_w.LowPoint) {
                 pre_w.LowPoint = data_x.DfsNumber;
                 lowEdges.Set(w, e);
            }

        }//if (x != w)..
        ec.Next();
      }//while..

      return depth_first_preorder_num;
    }


    /**
     * stack the nodes reached from start by following the given
     * edges until a visited node is found
     */
    private void Unstack(Node start, NodeList newSegment, INodeMap edges) {
        Node w = start;
        // Stops at the first node already in the ordering; each node passed is marked and its edge
        // used, so no node is added twice.
        while (!visitedNodes.GetBool(w)) {
            Edge start_edge = (Edge)edges.Get(w);
            newSegment.Push(w);
            visitedNodes.SetBool(w, true);
            usedEdges.SetBool(start_edge, true);
            w = start_edge.Opposite(w);
        }
    }

    internal class DfsNodeInfo {
      internal int DfsNumber;
      internal int LowPoint;

      public DfsNodeInfo() {
      }
    }
}
