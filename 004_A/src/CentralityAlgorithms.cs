/*
 * Computes shortest-path betweenness for nodes, edges or both, using every node in turn as a
 * source. For each source, a breadth-first search (unweighted) or a Dijkstra search over a
 * DistancePriorityQueue (weighted) records for every reached node its distance, its number of
 * shortest paths and its predecessors. It also pushes nodes in settling order onto a stack.
 * Popping that stack spreads dependencies back along the predecessors and adds each node's or
 * edge's share into the caller's map, so results pile up on whatever the maps already hold.
 * Weights pass through GetEdgeWeight, overflow to infinity raises ArithmeticException, and
 * directed set to false also walks in-edges so every edge works both ways.
 */
using System;
using zaldaNia.Algorithms.Util;
using zaldaNia.Algorithms;
using System.Collections;
using System.Collections.Generic;

using Edge = zaldaNia.Algorithms.Edge;
using IDataProvider = zaldaNia.Algorithms.IDataProvider;
using IEdgeCursor = zaldaNia.Algorithms.IEdgeCursor;
using IEdgeMap = zaldaNia.Algorithms.IEdgeMap;
using Node = zaldaNia.Algorithms.Node;
using INodeCursor = zaldaNia.Algorithms.INodeCursor;
using INodeMap = zaldaNia.Algorithms.INodeMap;
using Maps = zaldaNia.Algorithms.Util.Maps;

/// <summary>
/// Utility methods that compute betweenness centralities for the nodes and edges of a graph.
/// </summary>
internal static class CentralityAlgorithms
{
  /// <summary>
  /// Edge weights below this value are replaced by 1. Also the tolerance for equal
  /// distances when computing weighted node betweenness.
  /// </summary>
  internal const double MinimumEdgeWeight = 0.0001;


  /// <summary>
  /// Searches the shortest paths starting from each node individually.
  /// Derived from the fast betweenness centrality algorithm.
  /// Runtime: O(|V||E|)
  /// </summary>
  /// <param name="graph">Operate on this graph</param>
  /// <param name="nodeMap">Betweenness centrality values will be stored in this nodemap</param>
  /// <param name="directed">True if graph should be treated as directed</param>
  internal static void ComputeUnweightedNodeBetweenness( Graph graph, INodeMap nodeMap, bool directed ) {
    // A graph without edges returns at once and leaves nodeMap untouched; with no edges no
    // shortest path has an inner node, so every betweenness would be zero anyway.
    if( graph.EdgeCount == 0 ) return;

    int nNodes = graph.NodeCount;
    double value;
    double value2;

    // Per-source state with one array slot per node: nodeIndex1Map counts shortest paths from the
    // source and is a double so counts can grow past the int range; nodeIndex2Map holds the BFS
    // distance, with -1 meaning not reached yet.
    INodeMap nodeIndex1Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    INodeMap nodeIndex2Map = Maps.CreateIndexNodeMap( new int[nNodes] );
    INodeMap nodeIndex3Map, nodeIndex4Map;


    {
      // Predecessor node lists per node. The array's runtime element type is ObjectArrayList,
      // which is what the casts below expect. nodeIndex4Map holds each node's dependency on the
      // current source.
      object[] output = new ObjectArrayList[nNodes];
      nodeIndex3Map = Maps.CreateIndexNodeMap(output);
    }
    nodeIndex4Map = Maps.CreateIndexNodeMap( new double[nNodes] );

    // Each node is the source once. All per-node maps are reset for it, so only the sums in
    // nodeMap carry over from one source to the next.
    INodeCursor sourceCursor = graph.GetNodeCursor();
    while( sourceCursor.Ok ) {
      Node source = sourceCursor.Node;

      // Stack of nodes in the order BFS dequeues them, which is non-decreasing distance. Popping
      // it later visits farther nodes before nearer ones, and the dependency step relies on that.
      ObjectArrayList pred = new ObjectArrayList();
      //clear data

      INodeCursor targetCursor = graph.GetNodeCursor();
      while( targetCursor.Ok ) {
        Node target = targetCursor.Node;

        nodeIndex3Map.Set( target, new ObjectArrayList() );
        nodeIndex4Map.SetDouble( target, 0 );

        // The source starts with one path of length zero; every other node starts unreached with
        // zero paths.
        if( target != source ) {
          nodeIndex1Map.SetDouble( target, 0 );
          nodeIndex2Map.SetInt( target, -1 );
        } else {
          nodeIndex1Map.SetDouble( target, 1 );
          nodeIndex2Map.SetInt( target, 0 );
        }

        targetCursor.Next();
      }

      // A fresh queue per source, with room for every node; a node is appended only when its
      // distance is first set, so it enters at most once.
      NodeQueue q = new NodeQueue( nNodes );

      q.Append( source );
      while( !q.IsEmpty() ) {
        Node currentNode = (Node)q.Pop();

        pred.Add( currentNode );

        Edge currentEdge;

        for(
          currentEdge = currentNode.FirstOutEdge; currentEdge != null;
          currentEdge = currentEdge.NextOutEdge ) {
          Node targetNode = currentEdge.Target;

          // The first sighting of a node fixes its distance at one more than the current node's
          // and queues it. Later sightings cannot change it, because BFS reaches nodes in
          // non-decreasing distance order.
          if( nodeIndex2Map.GetInt( targetNode ) < 0 ) {
            q.Append( targetNode );
            nodeIndex2Map.SetInt( targetNode, nodeIndex2Map.GetInt( currentNode ) + 1 );
          }

          // The current node becomes a predecessor only if the edge leads exactly one level
          // deeper. Self-loops and edges to the same or an earlier level fail the test and are
          // ignored. Parallel edges pass once each, so each counts as a separate path: two edges
          // u→w add u's path count to w twice.
          if( nodeIndex2Map.GetInt( targetNode ) == nodeIndex2Map.GetInt( currentNode ) + 1 ) {
            // If the sum overflows it becomes positive infinity, the comparison fails, and the
            // method throws instead of storing an infinite count.
            if( nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) <= double.MaxValue ) {
              nodeIndex1Map.SetDouble(
                targetNode, nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) );
              ObjectArrayList preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
              preds.Add( currentNode );
              nodeIndex3Map.Set( targetNode, preds );
            } else {
              throw new ArithmeticException(
                "Number of Paths between " + source + " and " + targetNode + " overflows double" );
            }
          }
        }
        // For an undirected graph the in-edges are followed from their other end as well, so every
        // edge can be used in both directions; the body mirrors the out-edge loop.
        if( !directed ) {
          for(
            currentEdge = currentNode.FirstInEdge; currentEdge != null; currentEdge = currentEdge.NextInEdge ) {
            Node targetNode = currentEdge.Source;

            if( nodeIndex2Map.GetInt( targetNode ) < 0 ) {
              q.Append( targetNode );
              nodeIndex2Map.SetInt( targetNode, nodeIndex2Map.GetInt( currentNode ) + 1 );
            }

            if( nodeIndex2Map.GetInt( targetNode ) == nodeIndex2Map.GetInt( currentNode ) + 1 ) {
              if( nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) <= double.MaxValue ) {
                nodeIndex1Map.SetDouble(
                  targetNode, nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) );
                ObjectArrayList preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
                preds.Add( currentNode );
                nodeIndex3Map.Set( targetNode, preds );
              } else {
                throw new ArithmeticException(
                  "Number of Paths between " + source + " and " + targetNode + " overflows double" );
              }
            }
          }
        }
      }
      //compute dependencies
      while( !pred.IsEmpty() ) {
        // Nodes come off the stack farthest first, so a node's dependency is complete before it is
        // passed to its predecessors. Example with edges s→a, s→b, a→t, b→t: path counts are s=1,
        // a=1, b=1, t=2. Popping t gives a and b 1/2·(1+0)=0.5 each, and then each of b and a
        // gives s 1·(1+0.5)=1.5.
        Node currentNode = (Node)pred.RemoveAt( pred.Count - 1 );
        ObjectArrayList targetList = (ObjectArrayList)nodeIndex3Map.Get( currentNode );
        for( int i = targetList.Count; i != 0; i-- ) {
          Node targetNode = (Node)targetList[i - 1];
          // Each predecessor gains pathcount(pred)·(1+dependency(current))/pathcount(current),
          // with path counts from nodeIndex1Map and dependencies from nodeIndex4Map.
          value = nodeIndex4Map.GetDouble(
            targetNode ) + nodeIndex1Map.GetDouble( targetNode ) * ( 1 + nodeIndex4Map.GetDouble( currentNode ) ) /
              nodeIndex1Map.GetDouble( currentNode );
          if( value != double.PositiveInfinity )
            nodeIndex4Map.SetDouble( targetNode, value );
          else
            throw new ArithmeticException( "Centrality index of " + targetNode + " too high" );
        }
        // The source's own dependency is dropped. Every other node adds its dependency on this
        // source to the running total in nodeMap, which is never reset here; in the diamond
        // example a and b each gain 0.5 and t gains 0. In undirected mode a pair is searched from
        // both of its ends, so each unordered pair contributes twice.
        if( currentNode != source ) {
          value2 = nodeMap.GetDouble( currentNode ) + nodeIndex4Map.GetDouble( currentNode );
          if( value2 != double.PositiveInfinity )
            nodeMap.SetDouble( currentNode, value2 );
          else
            throw new ArithmeticException( "Centrality index of " + currentNode + " too high" );
        }
      }
      sourceCursor.Next();
    }
    // The working maps are released only after all sources are done, since every source reuses
    // them.
    graph.DisposeNodeMap( nodeIndex1Map );
    graph.DisposeNodeMap( nodeIndex4Map );
    graph.DisposeNodeMap( nodeIndex3Map );

    graph.DisposeNodeMap( nodeIndex2Map );
  }

  /// <summary>
  /// Searches the shortest path using Dijkstra starting from each node
  /// individually.
  ///
  /// Runtime: O(|V||E| + |V|^2 * log|V|)
  ///
  /// Derived from the fast betweenness centrality algorithm.
  /// </summary>
  /// <param name="graph">Operate on this graph</param>
  /// <param name="nodeMap">Betweenness centrality values will be stored in this nodemap</param>
  /// <param name="dataProvider">The used edgeweights</param>
  /// <param name="directed">True if graph should be treated as directed</param>
  internal static void ComputeWeightedNodeBetweenness(Graph graph, INodeMap nodeMap, IDataProvider dataProvider, bool directed) {
    // A graph without edges returns at once and leaves nodeMap as it was.
    if( graph.EdgeCount == 0 ) return;

    int nNodes = graph.NodeCount;

    // Working state: nodeIndex1Map is the dependency on the current source, nodeIndex2Map the
    // predecessor node lists, nodeIndex3Map the tentative distance and nodeIndex4Map the
    // shortest-path count. nodeMap1 marks nodes whose distance is final.
    INodeMap nodeIndex1Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    INodeMap nodeIndex2Map, nodeIndex3Map, nodeIndex4Map;
    DistancePriorityQueue q;

    {
      object[] output = new ObjectArrayList[nNodes];
      nodeIndex2Map = Maps.CreateIndexNodeMap(output);
    }

    nodeIndex3Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    nodeIndex4Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    INodeMap nodeMap1 = Maps.CreateIndexNodeMap( new bool[nNodes] );
    // One priority queue serves every source and is cleared at the start of each.
    q = new DistancePriorityQueue( graph );

    INodeCursor sourceCursor = graph.GetNodeCursor();
    while( sourceCursor.Ok ) {
      Node source = sourceCursor.Node;

      // Stack of nodes in settling order. The source is pushed before any queued node, so it is
      // popped last.
      IList<object> pred = new ObjectArrayList();

      INodeCursor targetCursor = graph.GetNodeCursor();
      while( targetCursor.Ok ) {
        Node target = targetCursor.Node;

        nodeIndex2Map.Set( target, new ObjectArrayList() );
        nodeIndex3Map.SetDouble( target, 0 );
        nodeIndex1Map.SetDouble( target, 0 );

        // Only the source starts settled, at distance 0 with one path. Every other node starts
        // unsettled at double.MaxValue with no paths, so any finite weight beats its start value.
        if( target != source ) {
          nodeMap1.SetBool( target, false );
          nodeIndex4Map.SetDouble( target, 0 );
          nodeIndex3Map.SetDouble( target, double.MaxValue );
        } else {
          nodeIndex4Map.SetDouble( target, 1 );
          nodeIndex3Map.SetDouble( target, 0 );
          nodeMap1.SetBool( target, true );
        }

        targetCursor.Next();
      }
      q.Clear();
      Edge currentEdge = source.FirstOutEdge;
      // A self-loop at the source never qualifies, because its weight is at least
      // MinimumEdgeWeight and so is not within tolerance of the source's distance 0; it is skipped
      // as larger.
      for( currentEdge = source.FirstOutEdge; currentEdge != null; currentEdge = currentEdge.NextOutEdge ) {
        Node targetNode = currentEdge.Target;

        // Weights below MinimumEdgeWeight become 1, and CheckValue rejects an infinite or NaN
        // weight, naming the neighbour.
        double weight = GetEdgeWeight( dataProvider, currentEdge );
        CheckValue( weight, targetNode );
        // The source's neighbours are placed in the queue before the main loop. The source itself
        // is never queued. Of parallel edges the shortest wins, and the source is added once for
        // each edge as short.
        if( System.Math.Abs( weight - nodeIndex3Map.GetDouble( targetNode ) ) < MinimumEdgeWeight ) {
          ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Add( source );
          continue;
        }
        // Past the tie test, a larger weight is skipped and a smaller one replaces the old
        // predecessors. Example: edges of weight 3 and then 2 to the same neighbour; the first
        // sets distance 3 with the source as predecessor, and the second clears that list, sets 2
        // and lowers the queue key.
        if( weight > nodeIndex3Map.GetDouble( targetNode ) ) continue;
        ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Clear();
        nodeIndex3Map.SetDouble( targetNode, weight );
        // The key drops strictly here, since ties and larger weights were filtered out above.
        InsertOrDecrease( q, targetNode, weight );
        ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Add( source );
      }

      // In undirected mode, in-edge neighbours of the source are seeded by the same rules.
      if( !directed ) {
        for( currentEdge = source.FirstInEdge; currentEdge != null; currentEdge = currentEdge.NextInEdge ) {
          Node targetNode = currentEdge.Source;

          double weight = GetEdgeWeight( dataProvider, currentEdge );
          CheckValue( weight, targetNode );
          if( System.Math.Abs( weight - nodeIndex3Map.GetDouble( targetNode ) ) < MinimumEdgeWeight ) {
            ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Add( source );
            continue;
          }
          if( weight > nodeIndex3Map.GetDouble( targetNode ) ) continue;
          ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Clear();
          nodeIndex3Map.SetDouble( targetNode, weight );
          InsertOrDecrease( q, targetNode, weight );
          ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Add( source );
        }
      }

      // The source is never queued, so it is pushed here by hand to take part in the dependency
      // step.
      pred.Add ( source );

      double v;
      while( !q.IsEmpty() ) {
        // RemoveMin yields the closest unsettled node. Every weight is positive, so its distance
        // is final, and the node is marked settled and pushed.
        Node currentNode = q.RemoveMin();

        v = nodeIndex3Map.GetDouble( currentNode );
        pred.Add( currentNode );
        nodeMap1.SetBool( currentNode, true );
        IList<object> preds = (IList<object>)nodeIndex2Map.Get( currentNode );

        // Its path count is the sum of its predecessors' counts. Every predecessor was settled
        // before this node was removed, so those counts are final. Example: predecessors with 2
        // and 3 paths give 5, and a node next to the source gets 1 for each equally short edge
        // from it.
        for( int i = preds.Count; i != 0; i-- )
          nodeIndex4Map.SetDouble(
            currentNode, nodeIndex4Map.GetDouble( currentNode ) +
              nodeIndex4Map.GetDouble( preds[i - 1] ) );

        // A path count that has reached infinity throws here, before it can spread.
        CheckValue( nodeIndex4Map.GetDouble( currentNode ), currentNode );

        for( currentEdge = currentNode.FirstOutEdge; currentEdge != null; currentEdge = currentEdge.NextOutEdge ) {
          Node targetNode = currentEdge.Target;

          // Settled nodes are skipped, so edges back toward nearer nodes are never relaxed.
          if( !nodeMap1.GetBool( targetNode ) ) {
            double vb = nodeIndex3Map.GetDouble( targetNode );
            double vv = v + GetEdgeWeight( dataProvider, currentEdge );

            // Checking the new distance keeps an infinite or NaN sum out of the queue.
            CheckValue( vv, currentNode );

            // Distances within MinimumEdgeWeight count as equal and add another predecessor; for
            // example 2.00005 against 2.0 ties, so both routes are counted. Only a clearly shorter
            // distance resets the list to this node alone.
            if( System.Math.Abs( vv - vb ) < MinimumEdgeWeight ) {
              ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Add( currentNode );
            } else if( vv < vb ) {
              nodeIndex3Map.SetDouble( targetNode, vv );
              InsertOrDecrease( q, targetNode, vv );

              ObjectArrayList targetPreds = (ObjectArrayList)nodeIndex2Map.Get( targetNode );
              targetPreds.Clear();
              targetPreds.Add( currentNode );
            }
          }
        }
        // In undirected mode, in-edges are relaxed from their other end by the same rules.
        if( !directed ) {
          for( currentEdge = currentNode.FirstInEdge; currentEdge != null; currentEdge = currentEdge.NextInEdge ) {
            Node targetNode = currentEdge.Source;

            if( !nodeMap1.GetBool( targetNode ) ) {
              double vb = nodeIndex3Map.GetDouble( targetNode );
              double vv = v + GetEdgeWeight( dataProvider, currentEdge );

              CheckValue( vv, currentNode );

              if( System.Math.Abs( vv - vb ) < MinimumEdgeWeight ) {
                ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Add( currentNode );
              } else if( vv < vb ) {
                nodeIndex3Map.SetDouble( targetNode, vv );
                InsertOrDecrease( q, targetNode, vv );

                ObjectArrayList targetPreds = (ObjectArrayList)nodeIndex2Map.Get( targetNode );
                targetPreds.Clear();
                targetPreds.Add( currentNode );
              }
            }
          }
        }
      }
      //compute dependencies
      while( !CollectionExtensions.IsEmptyCollection<object>( pred ) ) {
        // Popping reverses the settling order, so each node's dependency is complete when it is
        // passed to its predecessors; the source comes out last.
        Node currentNode = (Node)CollectionExtensions.TakeAt<object>( pred, pred.Count - 1 );

        IList<object> targetList = (IList<object>)nodeIndex2Map.Get( currentNode );

        for( int i = targetList.Count; i != 0; i-- ) {
          Node targetNode = (Node)targetList[i - 1];

          // Each predecessor gains pathcount(pred)·(1+dependency(current))/pathcount(current).
          // Example: a node with 4 paths and dependency 1 gives a predecessor with 1 path 1·2/4 =
          // 0.5.
          v = nodeIndex1Map.GetDouble(
            targetNode ) + nodeIndex4Map.GetDouble( targetNode ) * ( 1 + nodeIndex1Map.GetDouble( currentNode ) ) /
              nodeIndex4Map.GetDouble( currentNode );

          CheckValue( v, targetNode );
          nodeIndex1Map.SetDouble( targetNode, v );
        }
        // The source's dependency is not counted. Every other node adds its own to the caller's
        // nodeMap, which keeps its values across sources and is never cleared.
        if( currentNode != source ) {
          v = nodeMap.GetDouble( currentNode ) + nodeIndex1Map.GetDouble( currentNode );
          CheckValue( v, currentNode );
          nodeMap.SetDouble( currentNode, v );
        }
      }
      sourceCursor.Next();
    }
  }

  /// <summary>
  /// Searches the shortest paths starting from each node individually.
  /// Derived from the fast betweenness centrality algorithm.
  /// Runtime: O(|V||E|)
  /// </summary>
  /// <param name="graph">Operate on this graph</param>
  /// <param name="edgeMap">Betweenness centrality values will be stored in this edgemap</param>
  /// <param name="directed">True if graph should be treated as directed</param>
  internal static void ComputeUnweightedEdgeBetweenness(Graph graph, IEdgeMap edgeMap, bool directed) {
    // With no edges there is nothing to credit, and edgeMap is left untouched.
    if( graph.EdgeCount == 0 ) return;

    int nNodes = graph.NodeCount;

    // nodeIndex1Map counts shortest paths and nodeIndex2Map holds the BFS distance (-1 for
    // unreached). nodeIndex3Map lists the edges into each node that lie on shortest paths,
    // nodeIndex5Map is the node dependency, and edgeIndexMap is the share each edge gets from the
    // current source.
    INodeMap nodeIndex1Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    INodeMap nodeIndex2Map = Maps.CreateIndexNodeMap( new int[nNodes] );
    INodeMap nodeIndex3Map;
    IEdgeMap edgeIndexMap;
    INodeMap nodeIndex5Map;

    {
      // The array's element type ObjectArrayList matches the casts used when reading predecessor
      // lists.
      object[] output = new ObjectArrayList[nNodes];
      nodeIndex3Map = Maps.CreateIndexNodeMap(output);
    }

    edgeIndexMap = Maps.CreateIndexEdgeMap( new double[graph.EdgeCount] );
    nodeIndex5Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    INodeCursor sourceCursor = graph.GetNodeCursor();
    Node source;
    ObjectArrayList pred;
    IEdgeCursor edgeCursor;
    INodeCursor targetCursor;
    Node currentNode;
    Edge currentEdge;
    Node targetNode;
    ObjectArrayList preds;
    while( sourceCursor.Ok ) {
      source = sourceCursor.Node;
      pred = new ObjectArrayList();
      //clear data
      edgeCursor = graph.GetEdgeCursor();
      // Zeroes each edge's per-source share before the search; every share is also written before
      // it is read in the dependency step.
      while( edgeCursor.Ok ) {
        edgeIndexMap.SetDouble( edgeCursor.Edge, 0 );
        edgeCursor.Next();
      }

      targetCursor = graph.GetNodeCursor();
      while( targetCursor.Ok ) {
        Node target = targetCursor.Node;

        nodeIndex3Map.Set( target, new ObjectArrayList() );
        nodeIndex5Map.SetDouble( target, 0 );

        if( target != source ) {
          nodeIndex1Map.SetDouble( target, 0 );
          nodeIndex2Map.SetInt( target, -1 );
        } else {
          nodeIndex1Map.SetDouble( target, 1 );
          nodeIndex2Map.SetInt( target, 0 );
        }
        targetCursor.Next();
      }
      //clear finished

      NodeQueue q = new NodeQueue( nNodes );

      // Same BFS as the node variant, except that predecessor lists hold edges so the dependency
      // step can credit them.
      q.Append( source );
      while( !q.IsEmpty() ) {
        currentNode = (Node)q.Pop();

        pred.Add( currentNode );
        for( currentEdge = currentNode.FirstOutEdge; currentEdge != null; currentEdge = currentEdge.NextOutEdge ) {
          targetNode = currentEdge.Target;

          if( nodeIndex2Map.GetInt( targetNode ) < 0 ) {
            q.Append( targetNode );
            nodeIndex2Map.SetInt( targetNode, nodeIndex2Map.GetInt( currentNode ) + 1 );
          }

          if( nodeIndex2Map.GetInt( targetNode ) == nodeIndex2Map.GetInt( currentNode ) + 1 ) {
            if( nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) <= double.MaxValue ) {
              nodeIndex1Map.SetDouble(
                targetNode, nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) );
              preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
              // The edge itself is stored rather than its source node. Parallel edges each join
              // the list, and each later gets its own share.
              preds.Add( currentEdge );
              nodeIndex3Map.Set( targetNode, preds );
            } else {
              throw new ArithmeticException(
                "Number of Paths between " + source + " and " + targetNode + " overflows double" );
            }
          }
        }
        if( !directed ) {
          for( currentEdge = currentNode.FirstInEdge; currentEdge != null; currentEdge = currentEdge.NextInEdge ) {
            targetNode = currentEdge.Source;
            if( nodeIndex2Map.GetInt( targetNode ) < 0 ) {
              q.Append( targetNode );
              nodeIndex2Map.SetInt( targetNode, nodeIndex2Map.GetInt( currentNode ) + 1 );
            }

            if( nodeIndex2Map.GetInt( targetNode ) == nodeIndex2Map.GetInt( currentNode ) + 1 ) {
              if( nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) <= double.MaxValue ) {
                nodeIndex1Map.SetDouble(
                  targetNode, nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) );
                preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
                preds.Add( currentEdge );
                nodeIndex3Map.Set( targetNode, preds );
              } else {
                throw new ArithmeticException(
                  "Number of Paths between " + source + " and " + targetNode + " overflows double" );
              }
            }
          }
        }
      }
      //compute dependencies
      while( !pred.IsEmpty() ) {
        // Nodes come off the stack farthest first, so currentNode's dependency is final before it
        // is spread to its predecessor edges.
        currentNode = (Node)pred.RemoveAt( pred.Count - 1 );
        ObjectArrayList targetList = (ObjectArrayList)nodeIndex3Map.Get( currentNode );

        for( int i = targetList.Count - 1; i >= 0; i-- ) {
          Edge currEdge = (Edge)targetList[i];

          // Opposite gives the predecessor end of the edge, whichever direction the edge was
          // traversed in.
          Node opposite = currEdge.Opposite( currentNode );
          // The predecessor's dependency grows by exactly the share this edge carries.
          nodeIndex5Map.SetDouble(
            opposite, nodeIndex5Map.GetDouble(
              opposite ) +
                nodeIndex1Map.GetDouble( opposite ) / nodeIndex1Map.GetDouble( currentNode ) *
                  ( nodeIndex5Map.GetDouble( currentNode ) + 1 ) );

          // The edge's share is pathcount(opposite)/pathcount(current)·(dependency(current)+1). In
          // the diamond s→a, s→b, a→t, b→t, edges a→t and b→t get 1/2·1 = 0.5, and s→a and s→b get
          // 1/1·(0.5+1) = 1.5.
          edgeIndexMap.SetDouble(
            currEdge, nodeIndex1Map.GetDouble( opposite ) / nodeIndex1Map.GetDouble( currentNode ) *
              ( nodeIndex5Map.GetDouble( currentNode ) + 1 ) );

          // Added to the caller's edgeMap, which is never cleared, so values sum over all sources.
          edgeMap.SetDouble(
            currEdge, edgeMap.GetDouble( currEdge ) +
              edgeIndexMap.GetDouble( currEdge ) );
        }
      }
      sourceCursor.Next();
    }
  }

  /// <summary>
  /// Searches the shortest path using Dijkstra starting from each node
  /// individually.
  ///
  /// Runtime: O(|V||E| + |V|^2 * log|V|)
  ///
  /// Derived from the fast betweenness centrality algorithm.
  /// </summary>
  /// <param name="graph">Operate on this graph</param>
  /// <param name="edgeMap">Betweenness centrality values will be stored in this edgemap</param>
  /// <param name="dataProvider">The used edgeweights</param>
  /// <param name="directed">True if graph should be treated as directed</param>
  internal static void ComputeWeightedEdgeBetweenness(Graph graph, IEdgeMap edgeMap, IDataProvider dataProvider, bool directed) {
    // With no edges the method returns at once and leaves edgeMap untouched.
    if (graph.EdgeCount == 0 ) return;

    int nNodes = graph.NodeCount;
    // Tolerance below which two distances count as equal here. At 0.01 it is wider than the
    // MinimumEdgeWeight used by the weighted node method, so 3.005 and 3.0 tie.
    double delta = 0.01;

    // nodeIndex1Map counts shortest paths. nodeIndex4Map is the tentative distance, nodeIndex5Map
    // the distance once settled, nodeMap1 the settled flag and nodeIndex2Map the predecessor
    // edges. nodeIndex6Map is the node dependency and edgeIndexMap each edge's share from the
    // current source.
    INodeMap nodeIndex1Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    INodeMap nodeIndex3Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    INodeMap nodeIndex2Map, nodeIndex4Map, nodeIndex5Map, nodeIndex6Map, nodeMap1;
    IEdgeMap edgeIndexMap;
    DistancePriorityQueue q;

    {
      object[] output = new ObjectArrayList[nNodes];
      nodeIndex2Map = Maps.CreateIndexNodeMap(output);
    }

    nodeIndex4Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    nodeIndex5Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    nodeMap1 = Maps.CreateIndexNodeMap( new bool[nNodes] );
    nodeIndex6Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    edgeIndexMap = Maps.CreateIndexEdgeMap( new double[graph.EdgeCount] );
    q = new DistancePriorityQueue( graph );
    INodeCursor sourceCursor = graph.GetNodeCursor();
    Node source;
    ObjectArrayList pred;
    IEdgeCursor edgeCursor;
    INodeCursor targetCursor;
    Edge currentEdge;
    Node targetNode;
    ObjectArrayList preds;
    while( sourceCursor.Ok ) {
      source = sourceCursor.Node;
      pred = new ObjectArrayList();
      edgeCursor = graph.GetEdgeCursor();
      while( edgeCursor.Ok ) {
        edgeIndexMap.SetDouble( edgeCursor.Edge, 0 );
        edgeCursor.Next();
      }

      targetCursor = graph.GetNodeCursor();
      while( targetCursor.Ok ) {
        Node target = targetCursor.Node;

        nodeIndex2Map.Set( target, new ObjectArrayList() );
        nodeIndex3Map.SetDouble( target, 0 );
        nodeIndex6Map.SetDouble( target, 0 );

        // The source starts settled with distance 0 and one path; every other node starts
        // unsettled at double.MaxValue with no paths.
        if( target != source ) {
          nodeIndex1Map.SetDouble( target, 0 );
          nodeMap1.SetBool( target, false );
          nodeIndex5Map.SetDouble( target, double.MaxValue );
          nodeIndex4Map.SetDouble( target, double.MaxValue );
        } else {
          nodeIndex1Map.SetDouble( target, 1 );
          nodeIndex5Map.SetDouble( target, 0 );
          nodeMap1.SetBool( target, true );
        }

        targetCursor.Next();
      }
      q.Clear();
      currentEdge = source.FirstOutEdge;
      for( currentEdge = source.FirstOutEdge; currentEdge != null; currentEdge = currentEdge.NextOutEdge ) {
        targetNode = currentEdge.Target;

        // A source out-edge whose raw weight is positive infinity throws before use; GetEdgeWeight
        // would return such a value unchanged.
        if( dataProvider.GetDouble( currentEdge ) == double.PositiveInfinity ) {
          throw new ArithmeticException(
            "Edge weight between " + source + " and " + targetNode + " overflows double" );
        }
        double weight = GetEdgeWeight( dataProvider, currentEdge );
        // A tie with the best weight so far adds this edge as another predecessor. A larger weight
        // is skipped, and a smaller one replaces the list and sets or lowers the queue key.
        if( System.Math.Abs( weight - nodeIndex4Map.GetDouble( targetNode ) ) < delta ) {
          ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Add( currentEdge );
          continue;
        }
        if( weight > nodeIndex4Map.GetDouble( targetNode ) ) continue;
        ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Clear();
        nodeIndex4Map.SetDouble( targetNode, weight );

        // Adds the node if it is absent, otherwise lowers its key, as InsertOrDecrease does.
        if( !q.Contains( targetNode ) )
          q.Add( targetNode, nodeIndex4Map.GetDouble( targetNode ) );
        else
          q.DecreasePriority( targetNode, nodeIndex4Map.GetDouble( targetNode ) );

        preds = (ObjectArrayList)nodeIndex2Map.Get( targetNode );
        preds.Add( currentEdge );
        nodeIndex2Map.Set( targetNode, preds );
      }

      // In undirected mode, in-edge neighbours of the source are seeded by the same rules.
      if( !directed ) {
        for( currentEdge = source.FirstInEdge; currentEdge != null; currentEdge = currentEdge.NextInEdge ) {
          targetNode = currentEdge.Source;
          double weight = GetEdgeWeight( dataProvider, currentEdge );
          if( System.Math.Abs( weight - nodeIndex4Map.GetDouble( targetNode ) ) < delta ) {
            ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Add( currentEdge );
            continue;
          }
          if( weight > nodeIndex4Map.GetDouble( targetNode ) ) continue;
          ( (ObjectArrayList)nodeIndex2Map.Get( targetNode ) ).Clear();
          nodeIndex4Map.SetDouble( targetNode, weight );

          if( !q.Contains( targetNode ) )
            q.Add( targetNode, nodeIndex4Map.GetDouble( targetNode ) );
          else
            q.DecreasePriority( targetNode, nodeIndex4Map.GetDouble( targetNode ) );

          preds = (ObjectArrayList)nodeIndex2Map.Get( targetNode );
          preds.Add( currentEdge );
          nodeIndex2Map.Set( targetNode, preds );
        }
      }
      // The source is never queued, so it is pushed here by hand and comes off the stack last.
      pred.Add( source );

      while( !q.IsEmpty() ) {
        Node currentNode = q.RemoveMin();

        pred.Add( currentNode );
        // The removed node's distance becomes final. It is copied to nodeIndex5Map, which
        // relaxation below uses as the base.
        nodeIndex5Map.SetDouble( currentNode, nodeIndex4Map.GetDouble( currentNode ) );
        nodeMap1.SetBool( currentNode, true );
        preds = (ObjectArrayList)nodeIndex2Map.Get( currentNode );

        // The path count is the sum over the far ends of the predecessor edges, all of them
        // settled earlier. Example: edges in from nodes with 1 and 2 paths give 3.
        for( int i = preds.Count - 1; i >= 0; i-- ) {
          nodeIndex1Map.SetDouble(
            currentNode, nodeIndex1Map.GetDouble( currentNode ) +
              nodeIndex1Map.GetDouble( ( (Edge)preds[i] ).Opposite( currentNode ) ) );
        }

        // A path count that overflowed to infinity stops the computation here.
        if( nodeIndex1Map.GetDouble( currentNode ) == double.PositiveInfinity ) {
          throw new ArithmeticException(
            "Number of Paths between " + source + " and " + currentNode + " overflows double" );
        }

        for( currentEdge = currentNode.FirstOutEdge; currentEdge != null; currentEdge = currentEdge.NextOutEdge ) {
          targetNode = currentEdge.Target;

          // Settled nodes are skipped, so their final distances and predecessor lists stay fixed.
          if( !nodeMap1.GetBool( targetNode ) ) {
            double v1 = nodeIndex5Map.GetDouble( currentNode ) + GetEdgeWeight( dataProvider, currentEdge );
            double v2 = nodeIndex4Map.GetDouble( targetNode );

            // A distance that overflows throws, naming the node being expanded.
            if( v1 == double.PositiveInfinity ) {
              throw new ArithmeticException(
                "Distance between " + source + " and " + currentNode + " overflows double" );
            }

            // Within delta the edge joins the predecessors. A clearly shorter distance lowers the
            // key and makes this edge the only predecessor.
            if( System.Math.Abs( v1 - v2 ) < delta ) {
              preds = (ObjectArrayList)nodeIndex2Map.Get( targetNode );
              preds.Add( currentEdge );
              nodeIndex2Map.Set( targetNode, preds );
            } else if( v1 < v2 ) {
              nodeIndex4Map.SetDouble( targetNode, v1 );
              if( !q.Contains( targetNode ) )
                q.Add( targetNode, nodeIndex4Map.GetDouble( targetNode ) );
              else
                q.DecreasePriority( targetNode, nodeIndex4Map.GetDouble( targetNode ) );

              preds = (ObjectArrayList)nodeIndex2Map.Get( targetNode );
              preds.Clear();
              preds.Add( currentEdge );
              nodeIndex2Map.Set( targetNode, preds );
            }
          }
        }
        // In undirected mode, in-edges are relaxed from their other end by the same rules.
        if( !directed ) {
          for( currentEdge = currentNode.FirstInEdge; currentEdge != null; currentEdge = currentEdge.NextInEdge ) {
            targetNode = currentEdge.Source;

            if( !nodeMap1.GetBool( targetNode ) ) {
              double v1 = nodeIndex5Map.GetDouble( currentNode ) + GetEdgeWeight( dataProvider, currentEdge );
              double v2 = nodeIndex4Map.GetDouble( targetNode );

              if( v1 == double.PositiveInfinity ) {
                throw new ArithmeticException(
                  "Distance between " + source + " and " + currentNode + " overflows double" );
              }

              if( System.Math.Abs( v1 - v2 ) < delta ) {
                preds = (ObjectArrayList)nodeIndex2Map.Get( targetNode );
                preds.Add( currentEdge );
                nodeIndex2Map.Set( targetNode, preds );
              } else if( v1 < v2 ) {
                nodeIndex4Map.SetDouble( targetNode, v1 );
                if( !q.Contains( targetNode ) )
                  q.Add( targetNode, nodeIndex4Map.GetDouble( targetNode ) );
                else
                  q.DecreasePriority( targetNode, nodeIndex4Map.GetDouble( targetNode ) );

                preds = (ObjectArrayList)nodeIndex2Map.Get( targetNode );
                preds.Clear();
                preds.Add( currentEdge );
                nodeIndex2Map.Set( targetNode, preds );
              }
            }
          }
        }
      }
      //compute dependencies
      while( !pred.IsEmpty() ) {
        // Nodes come off the stack farthest first, so each node's dependency is final before it is
        // passed back along its predecessor edges.
        Node currentNode = (Node)pred.RemoveAt( pred.Count - 1 );
        ObjectArrayList targetList = (ObjectArrayList)nodeIndex2Map.Get( currentNode );

        for( int i = targetList.Count - 1; i >= 0; i-- ) {
          Edge currEdge = (Edge)targetList[i];

          Node opposite = currEdge.Opposite( currentNode );
          nodeIndex6Map.SetDouble(
            opposite, nodeIndex6Map.GetDouble(
              opposite ) +
                nodeIndex1Map.GetDouble( opposite ) / nodeIndex1Map.GetDouble( currentNode ) *
                  ( nodeIndex6Map.GetDouble( currentNode ) + 1 ) );
          // The edge's share is pathcount(opposite)/pathcount(current)·(dependency(current)+1).
          // Example: a node with 3 paths and dependency 0 gives an edge from a 1-path predecessor
          // 1/3.
          edgeIndexMap.SetDouble(
            currEdge, nodeIndex1Map.GetDouble( opposite ) / nodeIndex1Map.GetDouble( currentNode ) *
              ( nodeIndex6Map.GetDouble( currentNode ) + 1 ) );

          // Summed into the caller's edgeMap, which keeps its values across sources.
          edgeMap.SetDouble(
            currEdge, edgeMap.GetDouble( currEdge ) +
              edgeIndexMap.GetDouble( currEdge ) );
        }
      }
      sourceCursor.Next();
    }
  }

  /// <summary>
  /// Searches the shortest paths starting from each node individually.
  /// Derived from the fast betweenness centrality algorithm.
  /// Runtime: O(|V||E|)
  /// </summary>
  /// <param name="graph">Operate on this graph</param>
  /// <param name="nodeMap">Betweenness centrality values will be stored in this nodemap</param>
  /// <param name="edgeMap">Betweenness centrality values will be stored in this edgemap</param>
  /// <param name="directed">True if graph should be treated as directed</param>
  internal static void ComputeUnweightedNodeAndEdgeBetweenness(
    Graph graph, INodeMap nodeMap, IEdgeMap edgeMap, bool directed) {
    // With no edges the method returns at once, and both output maps keep their values.
    if( graph.EdgeCount == 0 ) return;

    int nNodes = graph.NodeCount;

    // nodeIndex1Map counts shortest paths and nodeIndex2Map holds the BFS distance (-1 for
    // unreached). nodeIndex3Map lists predecessor edges, nodeIndex4Map is the node dependency,
    // nodeIndex6Map the dependency used for edge shares, and edgeIndexMap each edge's share from
    // the current source.
    INodeMap nodeIndex1Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    INodeMap nodeIndex2Map = Maps.CreateIndexNodeMap( new int[nNodes] );
    INodeMap nodeIndex3Map, nodeIndex4Map;
    IEdgeMap edgeIndexMap;
    INodeMap nodeIndex6Map;

    {
      object[] output = new ObjectArrayList[nNodes];
      nodeIndex3Map = Maps.CreateIndexNodeMap(output);
    }

    nodeIndex4Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    edgeIndexMap = Maps.CreateIndexEdgeMap( new double[graph.EdgeCount] );
    nodeIndex6Map = Maps.CreateIndexNodeMap( new double[nNodes] );

    INodeCursor sourceCursor = graph.GetNodeCursor();
    while( sourceCursor.Ok ) {
      Node source = sourceCursor.Node;
      double value;
      double value2;

      ObjectArrayList pred = new ObjectArrayList();
      //clear data
      IEdgeCursor edgeCursor = graph.GetEdgeCursor();
      while( edgeCursor.Ok ) {
        edgeIndexMap.SetDouble( edgeCursor.Edge, 0 );
        edgeCursor.Next();
      }

      INodeCursor targetCursor = graph.GetNodeCursor();
      while( targetCursor.Ok ) {
        Node target = targetCursor.Node;

        nodeIndex3Map.Set( target, new ObjectArrayList() );
        nodeIndex4Map.SetDouble( target, 0 );
        nodeIndex6Map.SetDouble( target, 0 );

        if( target != source ) {
          nodeIndex1Map.SetDouble( target, 0 );
          nodeIndex2Map.SetInt( target, -1 );
        } else {
          nodeIndex1Map.SetDouble( target, 1 );
          nodeIndex2Map.SetInt( target, 0 );
        }

        targetCursor.Next();
      }

      NodeQueue q = new NodeQueue( nNodes );
      q.Append( source );

      // One BFS per source feeds both the node and the edge results.
      while( !q.IsEmpty() ) {
        Node currentNode = (Node)q.Pop();

        pred.Add( currentNode );

        Edge currentEdge;
        for( currentEdge = currentNode.FirstOutEdge; currentEdge != null; currentEdge = currentEdge.NextOutEdge ) {
          Node targetNode = currentEdge.Target;
          if( nodeIndex2Map.GetInt( targetNode ) < 0 ) {
            q.Append( targetNode );
            nodeIndex2Map.SetInt( targetNode, nodeIndex2Map.GetInt( currentNode ) + 1 );
          }

          if( nodeIndex2Map.GetInt( targetNode ) == nodeIndex2Map.GetInt( currentNode ) + 1 ) {
            if( nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) <= double.MaxValue ) {
              nodeIndex1Map.SetDouble(
                targetNode, nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) );
              ObjectArrayList preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
              preds.Add( currentEdge );
              nodeIndex3Map.Set( targetNode, preds );
            } else {
              throw new ArithmeticException(
                "Number of Paths between " + source + " and " + targetNode + " overflows double" );
            }
          }
        }
        if( !directed ) {
          for( currentEdge = currentNode.FirstInEdge; currentEdge != null; currentEdge = currentEdge.NextInEdge ) {
            Node targetNode = currentEdge.Source;
            if( nodeIndex2Map.GetInt( targetNode ) < 0 ) {
              q.Append( targetNode );
              nodeIndex2Map.SetInt( targetNode, nodeIndex2Map.GetInt( currentNode ) + 1 );
            }

            if( nodeIndex2Map.GetInt( targetNode ) == nodeIndex2Map.GetInt( currentNode ) + 1 ) {
              if( nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) <= double.MaxValue ) {
                nodeIndex1Map.SetDouble(
                  targetNode, nodeIndex1Map.GetDouble( targetNode ) + nodeIndex1Map.GetDouble( currentNode ) );
                ObjectArrayList preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
                preds.Add( currentEdge );
                nodeIndex3Map.Set( targetNode, preds );
              } else {
                throw new ArithmeticException(
                  "Number of Paths between " + source + " and " + targetNode + " overflows double" );
              }
            }
          }
        }
      }
      //compute dependencies

      while( !pred.IsEmpty() ) {
        Node currentNode = (Node)pred.RemoveAt( pred.Count - 1 );

        ObjectArrayList targetList = (ObjectArrayList)nodeIndex3Map.Get( currentNode );
        for( int i = targetList.Count - 1; i >= 0; i-- ) {
          Edge currEdge = (Edge)targetList[i];

          Node opposite = currEdge.Opposite( currentNode );
          // The node dependency gains
          // pathcount(opposite)·(1+dependency(current))/pathcount(current). nodeIndex6Map below
          // follows the same recurrence written as a ratio times (dependency+1), so both maps hold
          // the same value up to rounding.
          value = nodeIndex4Map.GetDouble( opposite ) +
            nodeIndex1Map.GetDouble( opposite ) * ( 1 + nodeIndex4Map.GetDouble( currentNode ) ) /
              nodeIndex1Map.GetDouble( currentNode );

          if( value == double.PositiveInfinity ) {
            throw new ArithmeticException( "Centrality index of " + opposite + " too high" );
          } else {
            nodeIndex4Map.SetDouble( opposite, value );

            nodeIndex6Map.SetDouble(
              opposite, nodeIndex6Map.GetDouble(
                opposite ) +
                  nodeIndex1Map.GetDouble( opposite ) / nodeIndex1Map.GetDouble( currentNode ) *
                    ( nodeIndex6Map.GetDouble( currentNode ) + 1 ) );

            // The edge's share uses nodeIndex6Map. In the diamond s→a, s→b, a→t, b→t, edge a→t
            // gets 0.5 and s→a gets 1.5, the same amounts node a passes on.
            edgeIndexMap.SetDouble(
              currEdge, nodeIndex1Map.GetDouble( opposite ) / nodeIndex1Map.GetDouble( currentNode ) *
                ( nodeIndex6Map.GetDouble( currentNode ) + 1 ) );
          }

          edgeMap.SetDouble(
            currEdge, edgeMap.GetDouble( currEdge ) +
              edgeIndexMap.GetDouble( currEdge ) );
        }
        // The source is excluded, and every other node adds its dependency to nodeMap, which is
        // never cleared.
        if( currentNode != source ) {
          value2 = nodeMap.GetDouble( currentNode ) + nodeIndex4Map.GetDouble( currentNode );
          if( value2 != double.PositiveInfinity ) {
            nodeMap.SetDouble( currentNode, value2 );
          } else {
            throw new ArithmeticException( "Centrality index of " + currentNode + " too high" );
          }
        }
      }
      sourceCursor.Next();
    }
  }

  /// <summary>
  /// Searches the shortest path using Dijkstra starting from each node
  /// individually.
  ///
  /// Runtime: O(|V||E| + |V|^2 * log|V|)
  ///
  /// Derived from the fast betweenness centrality algorithm.
  /// </summary>
  /// <param name="graph">Operate on this graph</param>
  /// <param name="nodeMap">Betweenness centrality values will be stored in this nodemap</param>
  /// <param name="edgeMap">Betweenness centrality values will be stored in this edgemap</param>
  /// <param name="dataProvider">The used edgeweights</param>
  /// <param name="directed">True if graph should be treated as directed</param>
  internal static void ComputeWeightedNodeAndEdgeBetweenness(
    Graph graph, INodeMap nodeMap, IEdgeMap edgeMap, IDataProvider dataProvider, bool directed) {
    // With no edges the method returns at once, and both output maps keep their values.
    if (graph.EdgeCount == 0) return;

    int nNodes = graph.NodeCount;
    // Tolerance below which two distances count as equal; with 0.01, 3.005 and 3.0 tie.
    double delta = 0.01;
    double value;
    double value2, value3;

    // nodeIndex1Map counts shortest paths and nodeIndex2Map is the settled distance. nodeIndex3Map
    // lists predecessor edges, nodeIndex4Map is the node dependency, nodeIndex5Map the tentative
    // distance, nodeIndex6Map the settled flag and nodeIndex7Map the dependency used for edge
    // shares. edgeMap1 holds each edge's share from the current source.
    INodeMap nodeIndex1Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    INodeMap nodeIndex2Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    INodeMap nodeIndex3Map, nodeIndex4Map, nodeIndex5Map, nodeIndex6Map, nodeIndex7Map;
    IEdgeMap edgeMap1;
    DistancePriorityQueue q;

    {
      object[] output = new ObjectArrayList[nNodes];
      nodeIndex3Map = Maps.CreateIndexNodeMap(output);
    }

    nodeIndex4Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    nodeIndex5Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    nodeIndex6Map = Maps.CreateIndexNodeMap( new bool[nNodes] );
    nodeIndex7Map = Maps.CreateIndexNodeMap( new double[nNodes] );
    edgeMap1 = Maps.CreateIndexEdgeMap( new double[graph.EdgeCount] );
    q = new DistancePriorityQueue( graph );
    INodeCursor sourceCursor = graph.GetNodeCursor();
    while( sourceCursor.Ok ) {
      Node source = sourceCursor.Node;
      ObjectArrayList pred = new ObjectArrayList();
      IEdgeCursor edgeCursor = graph.GetEdgeCursor();
      while( edgeCursor.Ok ) {
        edgeMap1.SetDouble( edgeCursor.Edge, 0 );
        edgeCursor.Next();
      }

      INodeCursor targetCursor = graph.GetNodeCursor();
      while( targetCursor.Ok ) {
        Node target = targetCursor.Node;
        nodeIndex3Map.Set( target, new ObjectArrayList() );
        nodeIndex4Map.SetDouble( target, 0 );
        nodeIndex7Map.SetDouble( target, 0 );

        // Only the source starts settled, with distance 0 and one path. Other nodes start at
        // double.MaxValue for both distances and with no paths.
        if( target != source ) {
          nodeIndex6Map.SetBool( target, false );
          nodeIndex1Map.SetDouble( target, 0 );
          nodeIndex2Map.SetDouble( target, double.MaxValue );
          nodeIndex5Map.SetDouble( target, double.MaxValue );
        } else {
          nodeIndex1Map.SetDouble( target, 1 );
          nodeIndex2Map.SetDouble( target, 0 );
          nodeIndex6Map.SetBool( target, true );
        }

        targetCursor.Next();
      }
      q.Clear();
      for( Edge currentEdge = source.FirstOutEdge; currentEdge != null; currentEdge = currentEdge.NextOutEdge ) {
        Node targetNode = currentEdge.Target;

        // A source out-edge whose raw weight is positive infinity throws before use, since
        // GetEdgeWeight would return it unchanged.
        if( dataProvider.GetDouble( currentEdge ) == double.PositiveInfinity ) {
          throw new ArithmeticException(
            "Edge weight between " + source + " and " + targetNode + " overflows double" );
        }
        double weight = GetEdgeWeight( dataProvider, currentEdge );
        // A tie within delta adds another predecessor edge. A larger weight is skipped, and a
        // smaller one clears the list and sets or lowers the key.
        if( System.Math.Abs( weight - nodeIndex5Map.GetDouble( targetNode ) ) < delta ) {
          ( (ObjectArrayList)nodeIndex3Map.Get( targetNode ) ).Add( currentEdge );
          continue;
        }
        if( weight > nodeIndex5Map.GetDouble( targetNode ) ) continue;
        ( (ObjectArrayList)nodeIndex3Map.Get( targetNode ) ).Clear();
        nodeIndex5Map.SetDouble( targetNode, weight );

        if( !q.Contains( targetNode ) )
          q.Add( targetNode, nodeIndex5Map.GetDouble( targetNode ) );
        else
          q.DecreasePriority( targetNode, nodeIndex5Map.GetDouble( targetNode ) );

        ObjectArrayList preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
        preds.Add( currentEdge );
        nodeIndex3Map.Set( targetNode, preds );
      }

      // In undirected mode, in-edge neighbours of the source are seeded by the same rules.
      if( !directed ) {
        for( Edge currentEdge = source.FirstInEdge; currentEdge != null; currentEdge = currentEdge.NextInEdge ) {
          Node targetNode = currentEdge.Source;
          double weight = GetEdgeWeight( dataProvider, currentEdge );
          if( System.Math.Abs( weight - nodeIndex5Map.GetDouble( targetNode ) ) < delta ) {
            ( (ObjectArrayList)nodeIndex3Map.Get( targetNode ) ).Add( currentEdge );
            continue;
          }
          if( weight > nodeIndex5Map.GetDouble( targetNode ) ) continue;
          ( (ObjectArrayList)nodeIndex3Map.Get( targetNode ) ).Clear();
          nodeIndex5Map.SetDouble( targetNode, weight );

          if( !q.Contains( targetNode ) )
            q.Add( targetNode, nodeIndex5Map.GetDouble( targetNode ) );
          else
            q.DecreasePriority( targetNode, nodeIndex5Map.GetDouble( targetNode ) );

          ObjectArrayList preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
          preds.Add( currentEdge );
          nodeIndex3Map.Set( targetNode, preds );
        }
      }

      // The source is never queued, so it is pushed by hand to come off the stack last.
      pred.Add( source );

      while( !q.IsEmpty() ) {
        // The closest unsettled node is final once removed: its distance is copied to
        // nodeIndex2Map, it is marked settled, and its path count is summed from its predecessors.
        Node currentNode = q.RemoveMin();

        pred.Add( currentNode );
        nodeIndex2Map.SetDouble( currentNode, nodeIndex5Map.GetDouble( currentNode ) );
        nodeIndex6Map.SetBool( currentNode, true );
        ObjectArrayList preds = (ObjectArrayList)nodeIndex3Map.Get( currentNode );

        // Every predecessor end was settled earlier, so its count is final. Example: edges in from
        // nodes with 2 and 2 paths give 4.
        for( int i = preds.Count - 1; i >= 0; i-- ) {
          nodeIndex1Map.SetDouble(
            currentNode, nodeIndex1Map.GetDouble( currentNode ) +
              nodeIndex1Map.GetDouble( ( (Edge)preds[i] ).Opposite( currentNode ) ) );
        }
        if( nodeIndex1Map.GetDouble( currentNode ) == double.PositiveInfinity ) {
          throw new ArithmeticException(
            "Number of Paths between " + source + " and " + currentNode + " overflows double" );
        }

        for( Edge currentEdge = currentNode.FirstOutEdge; currentEdge != null; currentEdge = currentEdge.NextOutEdge ) {
          Node targetNode = currentEdge.Target;

          if( !nodeIndex6Map.GetBool( targetNode ) ) {
            // The candidate distance through the current node is built from its settled distance,
            // and an infinite candidate throws.
            value2 = nodeIndex2Map.GetDouble( currentNode ) + GetEdgeWeight( dataProvider, currentEdge );
            value3 = nodeIndex5Map.GetDouble( targetNode );

            if( value2 == double.PositiveInfinity ) {
              throw new ArithmeticException(
                "Distance between " + source + " and " + currentNode + " overflows double" );
            }

            // Within delta the edge joins the predecessors. A clearly shorter distance lowers the
            // key and makes this edge the only predecessor.
            if( System.Math.Abs( value2 - value3 ) < delta ) {
              preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
              preds.Add( currentEdge );
              nodeIndex3Map.Set( targetNode, preds );
            } else if( value2 < value3 ) {
              nodeIndex5Map.SetDouble( targetNode, value2 );

              if( !q.Contains( targetNode ) )
                q.Add( targetNode, nodeIndex5Map.GetDouble( targetNode ) );
              else
                q.DecreasePriority( targetNode, nodeIndex5Map.GetDouble( targetNode ) );

              preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
              preds.Clear();
              preds.Add( currentEdge );
              nodeIndex3Map.Set( targetNode, preds );
            }
          }
        }
        // In undirected mode, in-edges are relaxed from their other end by the same rules.
        if( !directed ) {
          for( Edge currentEdge = currentNode.FirstInEdge; currentEdge != null; currentEdge = currentEdge.NextInEdge ) {
            Node targetNode = currentEdge.Source;

            if( !nodeIndex6Map.GetBool( targetNode ) ) {
              value2 = nodeIndex2Map.GetDouble( currentNode ) + GetEdgeWeight( dataProvider, currentEdge );
              value3 = nodeIndex5Map.GetDouble( targetNode );

              if( value2 == double.PositiveInfinity ) {
                throw new ArithmeticException(
                  "Distance between " + source + " and " + currentNode + " overflows double" );
              }

              if( System.Math.Abs( value2 - value3 ) < delta ) {
                preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
                preds.Add( currentEdge );
                nodeIndex3Map.Set( targetNode, preds );
              } else if( value2 < value3 ) {
                nodeIndex5Map.SetDouble( targetNode, value2 );

                if( !q.Contains( targetNode ) )
                  q.Add( targetNode, nodeIndex5Map.GetDouble( targetNode ) );
                else
                  q.DecreasePriority( targetNode, nodeIndex5Map.GetDouble( targetNode ) );

                preds = (ObjectArrayList)nodeIndex3Map.Get( targetNode );
                preds.Clear();
                preds.Add( currentEdge );
                nodeIndex3Map.Set( targetNode, preds );
              }
            }
          }
        }
      }
      //compute dependencies
      while( !pred.IsEmpty() ) {
        // Reverse settling order guarantees that both dependencies of currentNode are final before
        // they are spread.
        Node currentNode = (Node)pred.RemoveAt( pred.Count - 1 );
        ObjectArrayList targetList = (ObjectArrayList)nodeIndex3Map.Get( currentNode );

        for( int i = targetList.Count - 1; i >= 0; i-- ) {
          Edge currEdge = (Edge)targetList[i];

          Node opposite = currEdge.Opposite( currentNode );
          // The node dependency recurrence,
          // pathcount(opposite)·(1+dependency(current))/pathcount(current), is checked for
          // overflow before it is stored.
          value = nodeIndex4Map.GetDouble( opposite ) +
            nodeIndex1Map.GetDouble( opposite ) * ( 1 + nodeIndex4Map.GetDouble( currentNode ) ) /
              nodeIndex1Map.GetDouble( currentNode );

          if( value == double.PositiveInfinity ) {
            throw new ArithmeticException( "Centrality index of " + opposite + " too high" );
          } else {
            nodeIndex4Map.SetDouble( opposite, value );

            nodeIndex7Map.SetDouble(
              opposite, nodeIndex7Map.GetDouble(
                opposite ) +
                  nodeIndex1Map.GetDouble( opposite ) / nodeIndex1Map.GetDouble( currentNode ) *
                    ( nodeIndex7Map.GetDouble( currentNode ) + 1 ) );
            // The edge's share is the ratio of path counts times (edge dependency of current + 1),
            // and is then added to the caller's edgeMap.
            edgeMap1.SetDouble(
              currEdge, nodeIndex1Map.GetDouble( opposite ) / nodeIndex1Map.GetDouble( currentNode ) *
                ( nodeIndex7Map.GetDouble( currentNode ) + 1 ) );
          }
          edgeMap.SetDouble(
            currEdge, edgeMap.GetDouble( currEdge ) +
              edgeMap1.GetDouble( currEdge ) );
        }

        // The source is excluded, and every other node adds its dependency to nodeMap, which keeps
        // its values across sources.
        if( currentNode != source ) {
          value2 = nodeMap.GetDouble( currentNode ) + nodeIndex4Map.GetDouble( currentNode );

          if( value2 != double.PositiveInfinity ) {
            nodeMap.SetDouble( currentNode, value2 );
          } else {
            throw new ArithmeticException( "Centrality index of " + currentNode + " too high" );
          }
        }
      }
      sourceCursor.Next();
    }
  }

  /// <summary>
  /// Checks if a value becomes too high for an edge or node value
  /// </summary>
  /// <param name="value">value to be checked</param>
  /// <param name="element">edge or node</param>
  /// <exception cref="ArithmeticException">overflow</exception>
  private static void CheckValue( double value, object element) {
    // Both positive infinity and NaN are rejected; NaN needs IsNaN because it compares unequal to
    // every value, itself included.
    if( value == double.PositiveInfinity || double.IsNaN( value ) )
      throw new ArithmeticException(
        "Value of element '" + element + "' is too large." );
  }

  /// <summary>
  /// Helpfunction for inserting into queue, uses also decrease key if needed
  /// </summary>
  /// <param name="queue">The queue</param>
  /// <param name="node">current Node</param>
  /// <param name="key">current key</param>
  private static void InsertOrDecrease( DistancePriorityQueue queue, Node node, double key) {
    // Callers reach this only with a key below the node's current one, so DecreasePriority is only
    // asked to lower keys; a node not yet queued is added.
    if( queue.Contains( node ) )
      queue.DecreasePriority( node, key );
    else
      queue.Add( node, key );
  }

  /// <summary>
  /// Get the value of an edges weight. If it is smaller than MinimumEdgeWeight default it
  /// to a value of 1.
  /// </summary>
  /// <param name="dataProvider">Data provider for the weights</param>
  /// <param name="edge">Current edge</param>
  /// <returns>Edge's weight</returns >
  private static double GetEdgeWeight(IDataProvider dataProvider, Edge edge) {
    double val = dataProvider.GetDouble( edge );
    // Written as not-less-than, so NaN fails the comparison and is returned unchanged. Values
    // below MinimumEdgeWeight, including 0 and negatives, become 1. Example: 0.00005 gives 1.0,
    // while 0.0001 and 2.5 come back as they are.
    if ( !( val < MinimumEdgeWeight ) ) {
      return val;
    }
    return 1.0;
  }
}
