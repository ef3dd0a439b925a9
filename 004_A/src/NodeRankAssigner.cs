using System;
using zaldaNia.Algorithms;

internal class NodeRankAssigner {
    /** Stores for each unvisited node a pointer to the runlist it belongs to, otherwise null. */
    private NodeList nodeList;
    private ListCell[] listCell;

    private System.Collections.Generic.IList<object> ilist;

    /** Number of visited nodes. */
    private int visitedCounter;

    /** Coordinates for each node, and the minimal
     * distance between the end nodes of each edge. */
    private int[] x;
    private int[] h;

    /** Remembers for each node the iteration when it has been inserted into
     * the stack, preventing a node to be inserted twice within the same iteration.
     * Avoids repeated memory allocation/deallocation. */
    private int[] stackIteration;
    private int numIterations;

    private NodeQueue nodeHashMap;

    public NodeRankAssigner() {}

    public virtual int ComputeRanksWithinTime(Graph G, int[] X, int[] W, long millis) {
        long t0 = LangSupport.GetFixedTimeMillis();

      AbortHandler abortHandler = AbortHandler.GetFromGraph(G);
      // Null means the node is not yet in the runlist; a node stays non-null once visited, since
      // only the list cell is removed.
      listCell = new ListCell[G.N];
      nodeList = new NodeList();

      x = X;
      h = W;

      stackIteration = new int[G.N];
      numIterations = 0;

      nodeHashMap = new NodeQueue(listCell.Length);

      // Holds, in order, visited nodes and the int shifts that were applied after them; reading it
      // backwards gives each node the total shift made after it was visited.
      ilist = new ObjectArrayList(G.N*2);

      visitedCounter = 0;
      Node node = G.FirstNode;
      int s = node.Index;
      nodeHashMap.Add(node);
      listCell[s] = nodeList.AddFirst(node);

      while(!nodeHashMap.IsEmpty()) {
        // On timeout the loop stops early; the shifts recorded so far are still applied, so the
        // result may be less compact but is still used.
        if (LangSupport.GetFixedTimeMillis() - t0 >= millis)
          break;

        abortHandler.Check();

        // Moves along edges that are already tight; when nothing more can move, NewVertex shifts
        // the runlist to tighten one more edge, while unvisited nodes remain.
        StackUnstackNode();
          if (nodeList.Count + visitedCounter < G.N)
            NewVertex();
      }

      int r = 0;

      // do the actual assignment
      for ( int i=ilist.Count-1; i >= 0; --i ) {
        object entity = ilist[i];
        if (entity is int)
          r += (int)(int?)entity;
        else
          X[((Node)entity).Index] += r;
      }

      int rmin = Int32.MaxValue;
      int rmax = 0;
      for( int i = X.Length-1; i>=0; --i )
      {
        rmin = Math.Min(rmin, X[i]);
        rmax = Math.Max(rmax, X[i]);
      }
      // Shift the bounding box to the zero
      for ( int i=X.Length-1; i>=0; i-- )
        X[i] -= rmin;

      listCell = null;
      nodeList = null;
      ilist = null;
      x = null;
      nodeHashMap = null;
      h = null;

      return rmax-rmin+1;
    }

    public virtual int ComputeRanks(Graph G, int[] X, int[] W) {
      return ComputeRanksWithinTime(G,X,W,Int64.MaxValue);
    }

    /**
     * Shifts the nodes of the runlist by the minimal positive slack
     * of their edges to unvisited nodes and adds the nodes attaining it.
     */
    private void NewVertex() {
        numIterations++;
        int mindist = Int32.MaxValue;
        bool b1 = true;

        for (ListCell lc1 = nodeList.FirstCell; lc1 != null; lc1 = lc1.Succ()) {
            Node v = (Node)lc1.Info;
            bool b2 = true;

            // first all incoming edges
            for (Edge e1 = v.FirstInEdge; e1 != null; e1 = e1.NextInEdge) {
                Node node = e1.Source;
                if (listCell[node.Index] == null) {
                    b2 = false;
                    // Slack of an edge to an unvisited source; only positive slack can be closed
                    // by moving the runlist toward it.
                    int distance = x[v.Index] - x[node.Index] - h[e1.Index];
                    if (distance > 0) {
                        if (distance < mindist) {
                            mindist = distance;
                            // A smaller slack drops the earlier candidates, and the counter bump
                            // lets nodes that were pushed before be pushed again.
                            nodeHashMap.Reset();
                            numIterations++;
                            nodeHashMap.Push(node);
                            stackIteration[node.Index] = numIterations;
                            // b1 records which side the smallest slack came from: true moves the
                            // runlist down toward a source, false moves it up toward a target.
                            b1 = true;
                        } else if (b1 && distance == mindist && stackIteration[node.Index] < numIterations) {
                            nodeHashMap.Push(node);
                            stackIteration[node.Index] = numIterations;
                        }
                    }
                }
            }

            //then all outgoing edges
            for (Edge e1 = v.FirstOutEdge; e1 != null; e1 = e1.NextOutEdge) {
                Node node = e1.Target;
                if (listCell[node.Index] == null) {
                    b2 = false;
                    int distance = x[node.Index] - x[v.Index] - h[e1.Index];
                    if (distance > 0) {
                        if (distance < mindist) {
                            mindist = distance;
                            nodeHashMap.Reset();
                            numIterations++;
                            nodeHashMap.Push(node);
                            stackIteration[node.Index] = numIterations;
                            b1 = false;
                        } else if (!b1 && distance == mindist && stackIteration[node.Index] < numIterations) {
                            nodeHashMap.Push(node);
                            stackIteration[node.Index] = numIterations;
                        }
                    }
                }
            }

            // Every neighbour is already in the runlist or visited, so shifting v no longer
            // changes anything and it is fixed now.
            if (b2) {
                ilist.Add(v);
                visitedCounter++;
                nodeList.RemoveCell(listCell[v.Index]);
            }
        }

        int mdist ;
        // If no positive slack exists, mindist stays Int32.MaxValue and the shift becomes that
        // huge value.
        if (b1) mdist = -mindist; else mdist = mindist;

        ilist.Add(mdist);

        for (ListCell lc1 = nodeList.FirstCell; lc1 != null; lc1 = lc1.Succ()) {
           x[((Node)lc1.Info).Index] += mdist;
        }

        // Cycles through the queue the same number of times as it holds nodes, so the queue still
        // ends with all of them for the next StackUnstackNode.
        for (int i = nodeHashMap.Count(); i > 0; --i) {
            // insert the new elements into the node list
            Node node = (Node)nodeHashMap.Pop();
            listCell[node.Index] = nodeList.AddFirst(node);
            nodeHashMap.Push(node);
        }
    }

    /**
     * Do one iteration of the algorithm.
     */
    private void StackUnstackNode() {
        while (!nodeHashMap.IsEmpty()) {
            bool ok = true;
            Node node = (Node)nodeHashMap.Pop();
            int i = node.Index;

            //first all outgoing edges of node: an edge gets assigned
            //if the difference of the target's x-coordinate and the source's
            //x-coordinate is equal to h.
            for ( Edge e = node.FirstOutEdge; e != null; e = e.NextOutEdge ) {
                Node node2 = e.Target;
                if ( listCell[node2.Index] == null ) {
                  // Only edges with zero slack pull a neighbour in, since its coordinate must move
                  // together with the runlist.
                  if (x[node2.Index] - x[i] - h[e.Index] == 0) {
                        nodeHashMap.Push(node2);
                        listCell[node2.Index] = nodeList.AddFirst(node2);
                  } else {
                     ok = false;
                  }
                }
            }

            //then all incoming edges of node
            for ( Edge e = node.FirstInEdge; e != null; e = e.NextInEdge) {
                Node node2 = e.Source;
                if ( listCell[node2.Index] == null ) {
                    if (x[i] - x[node2.Index] - h[e.Index] == 0) {
                        nodeHashMap.Push(node2);
                        listCell[node2.Index] = nodeList.AddFirst(node2);
                    } else {
                       ok = false;
                    }
                }
            }

            // A node whose unvisited neighbours were all tight is done, because every one of them
            // has now joined the runlist.
            if (ok) {
                ilist.Add(node);
                visitedCounter++;
                nodeList.RemoveCell(listCell[i]);
            }
        }
    }
}
