/*
 * Converts edge routes between two forms: a hub form, where groups of edges meet at hub-marked
 * nodes, and a bus form, where each bus is a set of direct edges between its non-hub endpoints
 * whose paths trace the shared lines. ToEdgeLists groups the edges into buses.
 * ReplaceHubsBySubgraph turns each group into pairwise edges, builds a template graph of the hub
 * paths and lets BusEdgeRouter lay the new paths along it before removing the hubs.
 * ReplaceSubgraphByHubs goes the other way: it merges each bus's paths with an OrthogonalSweep,
 * BusGraphRebuilder rebuilds them as nodes and edges, and the work is rolled back on failure.
 * ReconnectBusEdges reuses the sweep and router to re-lay a bus's movable edges, and per-end id
 * data registered under the two keys is carried along in both directions.
 */
using static OrthogonalRouting;
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

#pragma warning disable 618
namespace zaldaNia.Layout.Router
{
  public class BusRepresentations
  {
    /// <summary>
    /// Keys under which a graph may register per-edge ids for the source end and the target end.
    /// Both directions copy these ids only when both registered providers are also acceptors.
    /// </summary>
    public static readonly EdgeDpKey<object> SourceIdDpKey = new EdgeDpKey<object>(typeof(BusRepresentations), "SourceIdDpKey");
    public static readonly EdgeDpKey<object> TargetIdDpKey = new EdgeDpKey<object>(typeof(BusRepresentations), "TargetIdDpKey");

    /// <summary>
    /// Only static members are used, so no instances are made.
    /// </summary>
    private BusRepresentations()
    {
    }

    /// <summary>
    /// Partitions the edges into buses. Every edge with no hub at either end becomes its own
    /// one-edge list. Each group of hubs joined by hub-to-hub edges is then searched once, and its
    /// edges to non-hub nodes plus its hub-to-hub edges go into one list. Example: hubs H1 and H2
    /// joined, with A and B on H1 and C on H2, yield the single list H1-A, H1-B, H1-H2, H2-C.
    /// </summary>
    public static EdgeList[] ToEdgeLists(Graph graph, IDataProvider hubMarker)
    {
      IList<object> edgeLists = new YList();
      INodeMap visited = graph.CreateNodeMap();
      IEdgeCursor edgeCursor = graph.GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        Edge edge = edgeCursor.Edge;
        if (!hubMarker.GetBool(edge.Source) && !hubMarker.GetBool(edge.Target))
        {
          EdgeList edgeList = new EdgeList();
          edgeList.Add(edge);
          edgeLists.Add(edgeList);
        }
        edgeCursor.Next();
      }
      INodeCursor nodeCursor = graph.GetNodeCursor();
      while (nodeCursor.Ok)
      {
        if (hubMarker.GetBool(nodeCursor.Node) && !visited.GetBool(nodeCursor.Node))
        {
          EdgeList edgeList = new EdgeList();
          NodeList search = new NodeList();
          search.Add(nodeCursor.Node);
          while (!search.IsEmpty())
          {
            // The visited check happens at pop time because a hub can be queued more than once
            // before it is first processed.
            Node node = search.PopNode();
            if (!visited.GetBool(node))
            {
              visited.SetBool(node, true);
              IEdgeCursor ec = node.GetEdgeCursor();
              while (ec.Ok)
              {
                Node opp = ec.Edge.Opposite(node);
                if (!hubMarker.GetBool(opp))
                {
                  edgeList.Add(ec.Edge);
                } else if (hubMarker.GetBool(opp) && !visited.GetBool(opp))
                {
                  // A hub-to-hub edge is added only from the side processed first. When the other
                  // hub is processed, its neighbor is already visited, so the edge is not added
                  // twice.
                  search.AddLast(opp);
                  edgeList.Add(ec.Edge);
                }
                ec.Next();
              }
            }
          }
          // A hub with no edges yields an empty list, which is dropped.
          if (!edgeList.IsEmpty())
          {
            edgeLists.Add(edgeList);
          }
        }
        nodeCursor.Next();
      }
      graph.DisposeNodeMap(visited);
      return (EdgeList[])CollectionExtensions.CopyToArray<object>(edgeLists, new EdgeList[edgeLists.Count]);
    }

    /// <summary>
    /// Convenience form: groups the edges with ToEdgeLists and treats no edge as fixed.
    /// </summary>
    public static EdgeList ReplaceHubsBySubgraph(LayoutGraph graph, IDataProvider hubMarker,
      IDataAcceptor descriptorAcceptor)
    {
      return ReplaceHubsBySubgraph(graph, ToEdgeLists(graph, hubMarker), hubMarker,
        DataProviders.CreateConstantDataProvider(false), descriptorAcceptor);
    }

    /// <summary>
    /// With no groups, the graph is left unchanged and an empty list is returned.
    /// </summary>
    public static EdgeList ReplaceHubsBySubgraph(LayoutGraph graph, EdgeList[] hubEdgesLists, IDataProvider hubMarker,
      IDataProvider fixedMarker, IDataAcceptor descriptorAcceptor)
    {
      if (hubEdgesLists.Length == 0)
      {
        return new EdgeList();
      }
      return DoReplaceHubsBySubgraph(graph, hubEdgesLists, hubMarker, fixedMarker, descriptorAcceptor);
    }

    /// <summary>
    /// Replaces each bus group by direct edges and then deletes the hub nodes. All edges are hidden
    /// first and only the current group's edges are unhidden, so node degrees and the template
    /// graph reflect that group alone. It returns every edge that now stands for a bus, each
    /// carrying a BusDescriptor with the group's index as bus id.
    /// </summary>
    private static EdgeList DoReplaceHubsBySubgraph(LayoutGraph layoutGraph, EdgeList[] edgeLists, IDataProvider hubMarker,
      IDataProvider fixedMarker, IDataAcceptor descriptorAcceptor)
    {
      IDataProvider sourceIdDp = layoutGraph.GetDataProvider(SourceIdDpKey);
      IDataProvider targetIdDp = layoutGraph.GetDataProvider(TargetIdDpKey);
      IDataAcceptor sourceIdAcceptor;
      IDataAcceptor targetIdAcceptor;
      // Ids are copied only if both providers can also accept values; otherwise the acceptors stay
      // null and copying is skipped.
      if (sourceIdDp is IDataAcceptor && targetIdDp is IDataAcceptor)
      {
        sourceIdAcceptor = (IDataAcceptor)sourceIdDp;
        targetIdAcceptor = (IDataAcceptor)targetIdDp;
      }
      else
      {
        sourceIdAcceptor = null;
        targetIdAcceptor = null;
      }

      // Map each new edge to the original edges at its two ends. They are later re-pointed to the
      // matching template-graph edges that BusEdgeRouter follows.
      IEdgeMap subgraphToTemplateSourceMap = layoutGraph.CreateEdgeMap();
      IEdgeMap subgraphToTemplateTargetMap = layoutGraph.CreateEdgeMap();

      LayoutGraphHider hider = new LayoutGraphHider(layoutGraph);
      hider.HideEdges();

      EdgeList replacementEdges = new EdgeList();
      NodeList replacementBends = new NodeList();
      for (int i = 0; i < edgeLists.Length; i++)
      {
        EdgeList edgeList = edgeLists[i];
        // The group's array index serves as bus id.
        object busId = i;

        hider.UnhideEdges(edgeList);

        if (!edgeList.IsEmpty())
        {
          NodeList interiorNodes = new NodeList();
          NodeList hubs = new NodeList();
          INodeCursor ec = layoutGraph.GetNodeCursor();
          while (ec.Ok)
          {
            Node node = ec.Node;
            // Degree counts only visible edges, so nodes outside this group have degree 0 and are
            // skipped.
            if (node.Degree != 0)
            {
              // Despite the list names, hub-marked nodes go to interiorNodes and non-hub endpoints
              // go to hubs.
              if (hubMarker.GetBool(node))
              {
                interiorNodes.Add(node);
              } else
              {
                hubs.Add(node);
              }
            }
            ec.Next();
          }

          // The hub nodes of every group are recorded so they can be removed after all groups are
          // done.
          replacementBends.AddAll(interiorNodes);
          // With fewer than two non-hub endpoints there is nothing to connect, so only the hub
          // nodes are hidden.
          if (hubs.Count < 2)
          {
            hider.Hide(interiorNodes.Nodes());
          } else if (edgeList.Count == 1)
          {
            // A group of one edge is a plain edge between two non-hub nodes. It is kept as it is,
            // with endpoint ids 0 and 0.
            Edge edge = edgeList.FirstEdge();
            replacementEdges.Add(edge);
            descriptorAcceptor.Set(edge, new BusDescriptor(busId, fixedMarker.GetBool(edge), 0, 0));
            hider.Hide(edge);
          } else
          {
            // ealea[k] snapshots the visible group edges at endpoint ea[k]. The snapshot is taken
            // before any new edge is created, so new edges are not included.
            Node[] ea = hubs.ToNodeArray();
            EdgeList[] ealea = new EdgeList[ea.Length];
            for (int k = 0; k < ea.Length; k++)
            {
              ealea[k] = new EdgeList(ea[k].GetEdgeCursor());
            }

            EdgeList templateEdgeList = new EdgeList();
            // Creates one edge for each pair of group edges at two different endpoints, with k
            // before l. Example: three endpoints with one group edge each give edges 0-1, 0-2 and
            // 1-2; an endpoint with two group edges paired with one that has a single edge gives
            // two new edges.
            for (int k = 0; k < ea.Length; k++)
            {
              Node node = ea[k];
              int nodeId = 0;
              IEdgeCursor inner = ealea[k].Edges();
              while (inner.Ok)
              {
                Edge replacementEdge = inner.Edge;
                // The new edge keeps the port offset that the original edge had at this endpoint.
                YPoint replacementNodeCenter = node.Equals(replacementEdge.Source)
                  ? layoutGraph.GetSourcePointRel(replacementEdge)
                  : layoutGraph.GetTargetPointRel(replacementEdge);

                for (int l = k + 1; l < ea.Length; l++)
                {
                  Node templateNode = ea[l];
                  int templateNodeId = 0;
                  IEdgeCursor ealeaCursor = ealea[l].Edges();
                  while (ealeaCursor.Ok)
                  {
                    Edge templateEdge = ealeaCursor.Edge;
                    YPoint templateNodeCenter = templateNode.Equals(templateEdge.Source)
                      ? layoutGraph.GetSourcePointRel(templateEdge)
                      : layoutGraph.GetTargetPointRel(templateEdge);

                    Edge newEdge = layoutGraph.CreateEdge(node, templateNode);
                    layoutGraph.SetSourcePointRel(newEdge, replacementNodeCenter);
                    layoutGraph.SetTargetPointRel(newEdge, templateNodeCenter);

                    // A new edge is fixed only if both original edges are. nodeId and
                    // templateNodeId are the positions of the two original edges in their
                    // endpoints' lists.
                    descriptorAcceptor.Set(newEdge, new BusDescriptor(busId,
                      fixedMarker.GetBool(replacementEdge) && fixedMarker.GetBool(templateEdge), nodeId,
                      templateNodeId));

                    subgraphToTemplateSourceMap.Set(newEdge, replacementEdge);
                    subgraphToTemplateTargetMap.Set(newEdge, templateEdge);

                    templateEdgeList.Add(newEdge);

                    // Each end takes the id of the original edge's end at the same node.
                    if (sourceIdAcceptor != null)
                    {
                      object startMapping = node.Equals(replacementEdge.Source)
                        ? sourceIdDp.Get(replacementEdge)
                        : targetIdDp.Get(replacementEdge);
                      object targetMapping = templateNode.Equals(templateEdge.Source)
                        ? sourceIdDp.Get(templateEdge)
                        : targetIdDp.Get(templateEdge);
                      sourceIdAcceptor.Set(newEdge, startMapping);
                      targetIdAcceptor.Set(newEdge, targetMapping);
                    }

                    ealeaCursor.Next();
                    // templateNodeId restarts for each l, while nodeId counts the edges at ea[k]
                    // across all l.
                    templateNodeId++;
                  }
                }
                inner.Next();
                nodeId++;
              }
            }

            replacementEdges.AddAll(templateEdgeList);

            // The new edges are hidden while the template graph is built, so the template holds
            // only the original group's paths.
            hider.Hide(templateEdgeList);
            IEdgeMap templateEdgeMap = layoutGraph.CreateEdgeMap();
            // templateEdgeMap receives, for each original edge, the template edge that ends at the
            // template node of its non-hub end.
            LayoutGraph templateGraph = CreateTemplateGraph(layoutGraph, hubMarker, templateEdgeMap);
            hider.UnhideEdges(templateEdgeList);

            // Re-points both maps from original edges to template edges, so the router starts at
            // the endpoint template nodes.
            IEdgeCursor edges = templateEdgeList.Edges();
            while (edges.Ok)
            {
              Edge edge = edges.Edge;
              subgraphToTemplateSourceMap.Set(edge, templateEdgeMap.Get(subgraphToTemplateSourceMap.Get(edge)));
              subgraphToTemplateTargetMap.Set(edge, templateEdgeMap.Get(subgraphToTemplateTargetMap.Get(edge)));
              edges.Next();
            }
            layoutGraph.DisposeEdgeMap(templateEdgeMap);
            BusEdgeRouter router = new BusEdgeRouter();
            // With routing disabled, the router only sets each new edge's path along the template
            // between its two ends and splices in no branches.
            router.SetRoutingEnabled(false);
            router.RouteEdges(templateEdgeList.Edges(), templateGraph, subgraphToTemplateSourceMap,
              subgraphToTemplateTargetMap);
            // Hiding the hub nodes and then all edges leaves nothing visible for the next group;
            // UnhideAll below restores the new edges.
            hider.Hide(interiorNodes.Nodes());

            hider.HideEdges();
          }
        }
      }
      hider.UnhideAll();

      // Removing the hub nodes takes the original edges still attached to them along.
      INodeCursor nc = replacementBends.Nodes();
      while (nc.Ok)
      {
        layoutGraph.RemoveNode(nc.Node);
        nc.Next();
      }

      layoutGraph.DisposeEdgeMap(subgraphToTemplateSourceMap);
      layoutGraph.DisposeEdgeMap(subgraphToTemplateTargetMap);

      return replacementEdges;
    }

    /// <summary>
    /// Inverse of ReplaceHubsBySubgraph: replaces each bus formed from the given edges by nodes and
    /// edges that follow the merged paths. Each new edge gets its bus id when an acceptor is given.
    /// </summary>
    public static void ReplaceSubgraphByHubs(LayoutGraph graph, IEdgeCursor edgeCursor, IDataProvider descriptorProvider,
      IDataAcceptor busIDAcceptor)
    {
      DoReplaceSubgraphByHubs(graph, edgeCursor, descriptorProvider, busIDAcceptor);
    }

    /// <summary>
    /// For each bus, an OrthogonalSweep merges all its edge paths into one orthogonal graph, and
    /// BusGraphRebuilder copies that graph into the layout graph, joined to the original endpoint
    /// nodes. The original bus edges are hidden during the work and removed once every bus is
    /// rebuilt. On an InvalidOperationException, every new edge and node is removed, hidden edges
    /// return, and the exception is rethrown.
    /// </summary>
    private static void DoReplaceSubgraphByHubs(LayoutGraph layoutGraph, IEdgeCursor iedgeCursor,
      IDataProvider descriptorProvider, IDataAcceptor busIdAcceptor)
    {
      IDataProvider sourceIdDp = layoutGraph.GetDataProvider(SourceIdDpKey);
      IDataProvider targetIdDp = layoutGraph.GetDataProvider(TargetIdDpKey);
      // Maps endpoint coordinates back to endpoint ids; it is built only if both id providers are
      // also acceptors.
      IDictionary<object, object> reverseSourceIdMap = sourceIdDp is IDataAcceptor && targetIdDp is IDataAcceptor
        ? new ReferenceDictionary()
        : null;

      EdgeBus[] buses = OrthogonalRouting.CreateBuses(layoutGraph, iedgeCursor, descriptorProvider);
      IDictionary<object, object> hubNodesToReplacementEdges = new ReferenceDictionary();

      // Marks every node that exists beforehand, so the rollback can tell created nodes by their
      // unset mark.
      INodeMap nodeMap = layoutGraph.CreateNodeMap();
      INodeCursor nodes = layoutGraph.GetNodeCursor();
      while (nodes.Ok)
      {
        nodeMap.SetBool(nodes.Node, true);
        nodes.Next();
      }

      LayoutGraphHider hider = new LayoutGraphHider(layoutGraph);
      try
      {
        for (int i = 0; i < buses.Length; i++)
        {
          EdgeBus bus = buses[i];
          // map coordinates to driver nodes
          IDictionary<object, object> driversByDriverCoords = GetDrivers(layoutGraph, bus.GetEdgeCursor());

          OrthogonalSweep sweep = new OrthogonalSweep();
          IEdgeCursor busEdges = bus.GetEdgeCursor();
          while (busEdges.Ok)
          {
            Edge busEdge = busEdges.Edge;
            // Points are rounded so that equal locations from different edges coincide in the
            // sweep and in the coordinate lookups.
            YPoint[] points = OrthogonalRouting.RoundPoints(layoutGraph.GetPath(busEdge).ToArray());
            sweep.AddSegmentPoints(points);
            // Endpoints are fixed points, so the sweep keeps a node at each of them.
            sweep.AddFixedPoint(points[0]);
            sweep.AddFixedPoint(points[points.Length - 1]);

            if (reverseSourceIdMap != null)
            {
              // A later entry at the same point replaces an earlier one.
              reverseSourceIdMap[points[0]] = sourceIdDp.Get(busEdge);
              reverseSourceIdMap[points[points.Length - 1]] = targetIdDp.Get(busEdge);
            }

            busEdges.Next();
          }
          // Hiding this bus's edges keeps them out of the graph while the rebuilder adds edges and
          // while later buses are processed.
          hider.Hide(bus.GetEdgeCursor());
          sweep.Run();
          EdgeList edgesForBus = new BusGraphRebuilder().RebuildEdges(layoutGraph, sweep.layoutGraph, driversByDriverCoords, reverseSourceIdMap);
          hubNodesToReplacementEdges[bus.GetBusId()] = edgesForBus;
          if (busIdAcceptor != null)
          {
            IEdgeCursor ec = edgesForBus.Edges();
            while (ec.Ok)
            {
              busIdAcceptor.Set(ec.Edge, bus.GetBusId());
              ec.Next();
            }
          }
        }
        // The original edges come back only to be removed, and only after all buses succeeded.
        hider.UnhideAll();

        for (int i = 0; i < buses.Length; i++)
        {
          IEdgeCursor edges = buses[i].GetEdgeCursor();
          while (edges.Ok)
          {
            layoutGraph.RemoveEdge(edges.Edge);
            edges.Next();
          }
        }
      } catch (InvalidOperationException)
      {
        // roll back the new edges, if anything goes wrong
        IToggleable valueIt = CollectionExtensions.AsIterator<object>(hubNodesToReplacementEdges.Values);
        // Removes the edges created for each bus that was rebuilt before the failure.
        while (valueIt.IsEnabled())
        {
          IEdgeCursor replacementEdges = ((EdgeList)valueIt.GetValue()).Edges();
          while (replacementEdges.Ok)
          {
            layoutGraph.RemoveEdge(replacementEdges.Edge);
            replacementEdges.Next();
          }
        }
        // Nodes whose mark is unset were created by the rebuilder and are removed.
        INodeCursor nc = layoutGraph.GetNodeCursor();
        while (nc.Ok)
        {
          Node node = nc.Node;
          if (!nodeMap.GetBool(node))
          {
            layoutGraph.RemoveNode(node);
          }
          nc.Next();
        }
        hider.UnhideAll();
        throw;
      } finally
      {
        layoutGraph.DisposeNodeMap(nodeMap);
      }
    }

    /// <summary>
    /// Re-lays a bus's movable edges over a merged graph of station lines and the given replacement
    /// paths. A movable edge is routed by BusEdgeRouter when both its anchor locations became sweep
    /// nodes with an incoming edge, and it is mapped to those incoming edges. All other movable
    /// edges are returned unrouted.
    /// </summary>
    internal static EdgeList ReconnectBusEdges(EdgeBus bus, EdgeList replacementEdges, ICollection<object> stationLines)
    {
      LayoutGraph templateGraph = bus.GetLayoutGraph();
      OrthogonalSweep sweep = new OrthogonalSweep();

      if (stationLines != null)
      {
        IToggleable e = CollectionExtensions.AsIterator<object>(stationLines);
        while (e.IsEnabled())
        {
          LineSegment ls = (LineSegment)e.GetValue();
          // Station lines join the sweep as orthogonal segments.
          sweep.AddOrthogonalSegment(ls.FirstEndPoint, ls.SecondEndPoint, true);
        }
      }

      IEdgeCursor replacementCursor = replacementEdges.Edges();
      while (replacementCursor.Ok)
      {
        sweep.AddSegmentPoints(OrthogonalRouting.RoundPoints(templateGraph.GetPath(replacementCursor.Edge).ToArray()));
        replacementCursor.Next();
      }

      IEdgeCursor bpEdges = bus.GetMovableEdgeCursor();
      while (bpEdges.Ok)
      {
        Edge bpEdge = bpEdges.Edge;
        // Anchor locations are fixed so the sweep leaves a node at each one for the lookup below.
        sweep.AddFixedPoint(bus.GetSourceAnchor(bpEdge).GetLocation());
        sweep.AddFixedPoint(bus.GetTargetAnchor(bpEdge).GetLocation());
        bpEdges.Next();
      }

      sweep.Run();

      IEdgeMap sMap = templateGraph.CreateEdgeMap();
      IEdgeMap tMap = templateGraph.CreateEdgeMap();
      EdgeList notMappable = new EdgeList();
      EdgeList mappable = new EdgeList();

      IEdgeCursor replacements2 = bus.GetMovableEdgeCursor();
      while (replacements2.Ok)
      {
        Edge edge = replacements2.Edge;
        Node sourceTemplateNode = (Node)sweep.nodesByPoint[bus.GetSourceAnchor(edge).GetLocation()];
        Node targetTemplateNode = (Node)sweep.nodesByPoint[bus.GetTargetAnchor(edge).GetLocation()];
        // Both anchors need a node with an incoming edge, because the router starts from that
        // edge's target.
        if (sourceTemplateNode != null && sourceTemplateNode.FirstInEdge != null
            && targetTemplateNode != null && targetTemplateNode.FirstInEdge != null)
        {
          mappable.Add(edge);
          sMap.Set(edge, sourceTemplateNode.FirstInEdge);
          tMap.Set(edge, targetTemplateNode.FirstInEdge);
        } else
        {
          notMappable.Add(edge);
        }
        replacements2.Next();
      }

      BusEdgeRouter router = new BusEdgeRouter();
      // Branch splicing runs only when the bus has no fixed edges.
      router.SetRoutingEnabled(bus.GetFixedEdgeCursor().Size == 0);
      router.RouteEdges(mappable.Edges(), sweep.layoutGraph, sMap, tMap);

      templateGraph.DisposeEdgeMap(sMap);
      templateGraph.DisposeEdgeMap(tMap);

      return notMappable;
    }

    /// <summary>
    /// Maps each rounded end point of the bus edges to its node, rewinding the cursor first. Where
    /// two ends share a point, the later one wins.
    /// </summary>
    private static IDictionary<object, object> GetDrivers(LayoutGraph layoutGraph, IEdgeCursor iedgeCursor)
    {
      IDictionary<object, object> driversByDriverCoords = new ReferenceDictionary();

      iedgeCursor.ToFirst();
      while (iedgeCursor.Ok)
      {
        Edge busEdge = iedgeCursor.Edge;
        driversByDriverCoords[OrthogonalRouting.RoundPoint(layoutGraph.GetSourcePointAbs(busEdge))] = busEdge.Source;
        driversByDriverCoords[OrthogonalRouting.RoundPoint(layoutGraph.GetTargetPointAbs(busEdge))] = busEdge.Target;
        iedgeCursor.Next();
      }
      return driversByDriverCoords;
    }

    /// <summary>
    /// Copies the visible part of the graph into a new graph of points. Each hub keeps its size and
    /// location, each non-hub end of an edge becomes its own 10x10 node at the rounded port point,
    /// and each bend becomes a 10x10 node, all linked by a chain of edges along the path. Example:
    /// a path of four points (source port, two bends, target port) gives two bend nodes and three
    /// chain edges. ownerAcceptor receives, for each edge with a non-hub end, the chain edge that
    /// points into that end's node.
    /// </summary>
    private static LayoutGraph CreateTemplateGraph(LayoutGraph layoutGraph, IDataProvider hubMarker, IDataAcceptor ownerAcceptor)
    {
      LayoutGraph template = new DefaultLayoutGraph();

      INodeMap replacementNodeMap = layoutGraph.CreateNodeMap();
      YDimension dimension = new YDimension(10, 10);

      INodeCursor nodeCursor0 = layoutGraph.GetNodeCursor();
      while (nodeCursor0.Ok)
      {
        Node node = nodeCursor0.Node;
        if (hubMarker.GetBool(node))
        {
          Node n = template.CreateNode();
          template.SetSize(n, layoutGraph.GetSize(node));
          template.SetLocation(n, layoutGraph.GetLocation(node));
          replacementNodeMap.Set(node, n);
        }
        nodeCursor0.Next();
      }

      IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        Edge replacementEdge = edgeCursor.Edge;

        Node source;
        if (hubMarker.GetBool(replacementEdge.Source))
        {
          source = (Node)replacementNodeMap.Get(replacementEdge.Source);
        } else
        {
          // A new node is created per edge end, so two edges from the same non-hub node get
          // separate template nodes.
          source = template.CreateNode();
          template.SetSize(source, dimension);
          template.SetCenter(source, OrthogonalRouting.RoundPoint(layoutGraph.GetSourcePointAbs(replacementEdge)));
        }

        Node target;
        if (hubMarker.GetBool(replacementEdge.Target))
        {
          target = (Node)replacementNodeMap.Get(replacementEdge.Target);
        } else
        {
          target = template.CreateNode();
          template.SetSize(target, dimension);
          template.SetCenter(target, OrthogonalRouting.RoundPoint(layoutGraph.GetTargetPointAbs(replacementEdge)));
        }

        YPoint[] points = layoutGraph.GetPath(replacementEdge).ToArray();

        EdgeList path = new EdgeList();
        Node prev = source;
        // Skips the first and last points, which are the ports handled as source and target.
        for (int i = 1; i < points.Length - 1; i++)
        {
          Node n = template.CreateNode();
          template.SetSize(n, dimension);
          template.SetCenter(n, OrthogonalRouting.RoundPoint(points[i]));
          path.Add(template.CreateEdge(prev, n));
          prev = n;
        }
        path.Add(template.CreateEdge(prev, target));

        // The first chain edge is reversed so it points into the non-hub source, since routing
        // uses the mapped edge's target as the endpoint node. When both ends are non-hub, only the
        // source end is recorded; when both are hubs, nothing is recorded.
        if (!hubMarker.GetBool(replacementEdge.Source))
        {
          Edge newEdge = path.FirstEdge();
          template.ReverseEdge(newEdge);
          ownerAcceptor.Set(replacementEdge, newEdge);
        } else if (!hubMarker.GetBool(replacementEdge.Target))
        {
          Edge newEdge = path.LastEdge();
          ownerAcceptor.Set(replacementEdge, newEdge);
        }

        edgeCursor.Next();
      }
      layoutGraph.DisposeNodeMap(replacementNodeMap);
      return template;
    }


    /// <summary>
    /// Copies a swept orthogonal graph into the layout graph, using one node per distinct point and
    /// connecting to the original endpoint nodes found through the driver coordinate map. Init runs
    /// at the start of RebuildEdges and Reset at its end, since the visited map belongs to the
    /// target graph and must be disposed.
    /// </summary>
    private class BusGraphRebuilder
    {
      LayoutGraph templateGraph;
      LayoutGraph graph;

      IDictionary<object, object> driverCoordsToDriverMap;

      /// <summary>
      /// Nodes already created for this bus, keyed by point, so each point gets at most one created
      /// node.
      /// </summary>
      readonly IDictionary<object, object> nodesByCoords;

      /// <summary>
      /// Marks original endpoint nodes used as edge ends, so their ports are set to the exact
      /// point.
      /// </summary>
      INodeMap visited;

      IDataMap parentEdgeMap;

      EdgeList newEdges;


      internal BusGraphRebuilder()
      {
        nodesByCoords = new ReferenceDictionary();
      }

      void Init(LayoutGraph graph, LayoutGraph templateGraph,
        IDictionary<object, object> driverCoordsToDriverMap)
      {
        this.templateGraph = templateGraph;
        this.graph = graph;
        this.driverCoordsToDriverMap = driverCoordsToDriverMap;
        newEdges = new EdgeList();
        visited = graph.CreateNodeMap();
        parentEdgeMap = null;
      }

      void Reset()
      {
        nodesByCoords.Clear();
        graph.DisposeNodeMap(visited);
        parentEdgeMap = null;
        templateGraph = null;
        graph = null;
        driverCoordsToDriverMap = null;
      }

      /// <summary>
      /// Creates one edge per template edge. Ends at original endpoint nodes get absolute ports at
      /// the template point and, when ids are available, the id recorded for that point.
      /// </summary>
      internal virtual EdgeList RebuildEdges(LayoutGraph graph, LayoutGraph templateGraph,
        IDictionary<object, object> driverCoordsToDriverMap, IDictionary<object, object> reverseOwnerMap)
      {
        Init(graph, templateGraph, driverCoordsToDriverMap);

        IDataAcceptor sourceIdAcceptor;
        IDataAcceptor targetIdAcceptor;
        if (this.graph.GetDataProvider(SourceIdDpKey) is IDataAcceptor
          && this.graph.GetDataProvider(TargetIdDpKey) is IDataAcceptor)
        {
          sourceIdAcceptor = (IDataAcceptor)this.graph.GetDataProvider(SourceIdDpKey);
          targetIdAcceptor = (IDataAcceptor)this.graph.GetDataProvider(TargetIdDpKey);
        }
        else
        {
          sourceIdAcceptor = null;
          targetIdAcceptor = null;
        }

        IEdgeCursor edgeCursor = templateGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
          Edge edge = edgeCursor.Edge;

          Node source = GetNode(edge.Source);
          Node target = GetNode(edge.Target);
          Edge newEdge = graph.CreateEdge(source, target);
          newEdges.Add(newEdge);
          // Only original endpoint nodes returned by GetNode are marked in visited.
          if (visited.GetBool(source))
          {
            YPoint point = templateGraph.GetCenter(edge.Source);
            graph.SetSourcePointAbs(newEdge, point);
            if (reverseOwnerMap != null && sourceIdAcceptor != null)
            {
              sourceIdAcceptor.Set(newEdge, reverseOwnerMap[point]);
            }
          }
          if (visited.GetBool(target))
          {
            YPoint point = templateGraph.GetCenter(edge.Target);
            graph.SetTargetPointAbs(newEdge, point);
            if (reverseOwnerMap != null && targetIdAcceptor != null)
            {
              targetIdAcceptor.Set(newEdge, reverseOwnerMap[point]);
            }
          }
          edgeCursor.Next();
        }

        Reset();
        return newEdges;
      }

      /// <summary>
      /// A template node at an endpoint location with degree 1 maps to the original endpoint node
      /// itself. One with more edges lies on the line, so it maps to a created node linked once to
      /// the endpoint by a connector edge whose target port is at that point. Any other point maps
      /// to a created node.
      /// </summary>
      private Node GetNode(Node templateNode)
      {
        YPoint point = templateGraph.GetCenter(templateNode);

        if (driverCoordsToDriverMap != null && driverCoordsToDriverMap.ContainsKey(point))
        {
          if (templateNode.Degree == 1)
          {
            Node n = (Node)driverCoordsToDriverMap[point];
            visited.SetBool(n, true);
            return n;
          }

          // A second visit to the same point returns the created node and adds no second
          // connector.
          if (nodesByCoords.ContainsKey(point))
          {
            return (Node)nodesByCoords[point];
          }

          Node n1 = GetGeneratedNode(templateNode);
          Node n2 = (Node)driverCoordsToDriverMap[point];
          Edge parentEdge = graph.CreateEdge(n1, n2);
          graph.SetTargetPointAbs(parentEdge, point);
          newEdges.Add(parentEdge);

          return n1;
        }

        return GetGeneratedNode(templateNode);
      }

      /// <summary>
      /// Returns the node for this point, creating and recording it on first use.
      /// </summary>
      private Node GetGeneratedNode(Node templateNode)
      {
        YPoint point = templateGraph.GetCenter(templateNode);
        if (nodesByCoords.ContainsKey(point))
        {
          return (Node)nodesByCoords[point];
        }
        Node n = graph.CreateNode();
        graph.SetCenter(n, point);
        nodesByCoords[point] = n;
        return n;
      }
    }

    /// <summary>
    /// Lays replacement edges' paths along a template graph of points. Each replacement maps to two
    /// template edges whose targets are its ends, and its path follows template edges between them.
    /// Template edges stay pending until a path covers them. When routing is enabled, the leftover
    /// pending edges are spliced into existing paths as out-and-back branches.
    /// </summary>
    internal class BusEdgeRouter
    {
      private LayoutGraph edgeGraph;

      private LayoutGraph templateGraph;

      private IDataProvider leafProvider;

      private IDictionary<object, object> nodesByCoords;

      /// <summary>
      /// Every point on a routed path, mapped to the replacement edge whose path contains it.
      /// </summary>
      private IDictionary<object, object> bendEdgesByCoordinates;

      /// <summary>
      /// Template edges not yet covered by any path.
      /// </summary>
      private PendingEdgeStack pendingEdges;

      /// <summary>
      /// Level 0 means the node was not reached from a leaf.
      /// </summary>
      private INodeMap levels;

      /// <summary>
      /// Replacement edges whose path search failed; they are still available after RouteEdges
      /// returns.
      /// </summary>
      private EdgeList unroutedEdges;

      private bool routingEnabled;

      /// <summary>
      /// For each template node, the edge it was reached by, leading one level toward its
      /// component's first leaf.
      /// </summary>
      private INodeMap parentEdgeMap;

      private IDataProvider sourceMap;

      private IDataProvider targetMap;

      internal BusEdgeRouter()
      {
        routingEnabled = true;
      }

      internal virtual bool IsRoutingEnabled()
      {
        return routingEnabled;
      }

      internal virtual void SetRoutingEnabled(bool enabled)
      {
        routingEnabled = enabled;
      }

      internal virtual EdgeList GetUnroutedEdges()
      {
        return unroutedEdges;
      }

      /// <summary>
      /// Requires the replacement edges to belong to a LayoutGraph, and does nothing for an empty
      /// cursor. It computes levels, marks all template edges pending, and builds each replacement
      /// path, which removes the template edges that path uses. It then attaches the remaining
      /// edges as branches.
      /// </summary>
      internal virtual void RouteEdges(IEdgeCursor replacementsCursor, LayoutGraph layoutGraph, IDataProvider sourceMap, IDataProvider targetMap)
      {
        if (replacementsCursor.Size == 0)
        {
          return;
        }
        replacementsCursor.ToFirst();
        if (replacementsCursor.Edge.Graph is LayoutGraph)
        {
          this.edgeGraph = (LayoutGraph)replacementsCursor.Edge.Graph;
          this.templateGraph = layoutGraph;
          this.sourceMap = sourceMap;
          this.targetMap = targetMap;
          InitMaps();
          CalculateLevels();

          IEdgeCursor ec = layoutGraph.GetEdgeCursor();
          while (ec.Ok)
          {
            Edge driver = ec.Edge;
            pendingEdges.Push(driver);
            ec.Next();
          }

          replacementsCursor.ToFirst();
          while (replacementsCursor.Ok)
          {
            ProcessEdge(replacementsCursor.Edge);
            replacementsCursor.Next();
          }

          IDataProvider queriedDriverMap = GetDriverMap(layoutGraph, bendEdgesByCoordinates);

          while (routingEnabled && !pendingEdges.IsEmpty())
          {
            Edge driverEdge = (Edge)pendingEdges.GetItems().GetValue();
            AddReplacementToTemplate(driverEdge, bendEdgesByCoordinates, queriedDriverMap);
          }
          DisposeMaps();
        } else
        {
          throw new InvalidOperationException("Edges must be part of a LayoutGraph.");
        }
      }

      /// <summary>
      /// Orders the template graph by a breadth-first layering from a node that lies on a routed
      /// path. For each node except the start, every edge to a node reached later is mapped to an
      /// edge to a node reached earlier, so following the map leads back toward the start. Returns
      /// an empty map when no template node lies on a path.
      /// </summary>
      private IDataProvider GetDriverMap(LayoutGraph layoutGraph, IDictionary<object, object> bendEdgesByCoordinates)
      {
        IEdgeMap primaryDriverMap = Maps.CreateHashedEdgeMap();
        INodeMap visited = Maps.CreateHashedNodeMap();
        Node startNode = GetRootNode(layoutGraph, bendEdgesByCoordinates);
        if (startNode == null)
        {
          return primaryDriverMap;
        }

        NodeList[] layers = Bfs.GetLayers(layoutGraph, new NodeList(startNode), false, visited, 0);

        for (int i = 1; i < layers.Length; i++)
        {
          INodeCursor ec = layers[i].Nodes();
          while (ec.Ok)
          {
            Node node = ec.Node;
            Edge primaryDriver = GetPrimaryDriver(node, visited);
            if (primaryDriver != null)
            {
              IEdgeCursor secondaries = GetSecondaryDrivers(node, visited).Edges();
              while (secondaries.Ok)
              {
                Edge ed0 = secondaries.Edge;
                primaryDriverMap.Set(ed0, primaryDriver);
                secondaries.Next();
              }
            }
            ec.Next();
          }
        }
        return primaryDriverMap;
      }

      /// <summary>
      /// Returns the first template node whose center is a point on a routed path, or null.
      /// </summary>
      private static Node GetRootNode(LayoutGraph layoutGraph, IDictionary<object, object> bendEdgesByCoordinates)
      {
        INodeCursor ec = layoutGraph.GetNodeCursor();
        while (ec.Ok)
        {
          Node node = ec.Node;
          if (bendEdgesByCoordinates.ContainsKey(layoutGraph.GetCenter(node)))
          {
            // found a root node
            return node;
          }
          ec.Next();
        }
        return null;
      }

      private static Edge GetPrimaryDriver(Node node, IDataProvider visited)
      {
        int visitedId = visited.GetInt(node);
        IEdgeCursor edges = node.GetEdgeCursor();
        while (edges.Ok)
        {
          Edge edge = edges.Edge;
          if (visited.GetInt(edge.Opposite(node)) < visitedId)
          {
            // found a node which was visited earlier
            // -> the connecting edge is a primary driver 
            return edge;
          }
          edges.Next();
        }
        return null;
      }

      private static EdgeList GetSecondaryDrivers(Node node, IDataProvider visited)
      {
        EdgeList edges = new EdgeList();
        int visitedId = visited.GetInt(node);
        IEdgeCursor ec = node.GetEdgeCursor();
        while (ec.Ok)
        {
          Edge edge = ec.Edge;
          if (visited.GetInt(edge.Opposite(node)) > visitedId)
          {
            // a node which was visited later on
            // -> the connecting edge is a secondary driver
            edges.Add(edge);
          }
          ec.Next();
        }
        return edges;
      }

      /// <summary>
      /// Allocates fresh state for each RouteEdges call. The node maps belong to the template graph
      /// and are released in DisposeMaps.
      /// </summary>
      private void InitMaps()
      {
        parentEdgeMap = templateGraph.CreateNodeMap();
        levels = templateGraph.CreateNodeMap();
        nodesByCoords = new ReferenceDictionary();
        bendEdgesByCoordinates = new ReferenceDictionary();
        pendingEdges = new PendingEdgeStack();
        unroutedEdges = new EdgeList();
        leafProvider = new LeafNodeProvider();
      }

      private void DisposeMaps()
      {
        templateGraph.DisposeNodeMap(levels);
        templateGraph.DisposeNodeMap(parentEdgeMap);
        pendingEdges = null;
        bendEdgesByCoordinates = null;
        sourceMap = null;
        targetMap = null;
        templateGraph = null;
      }

      /// <summary>
      /// Both ends are the targets of the mapped template edges, which CreateTemplateGraph and
      /// ReconnectBusEdges arrange to be the endpoint nodes. Equal ends give an out-and-back path;
      /// otherwise the path climbs the level tree. A search failure puts the edge into
      /// unroutedEdges and leaves its path unchanged.
      /// </summary>
      private void ProcessEdge(Edge replacement)
      {
        try
        {
          Node source = ((Edge)sourceMap.Get(replacement)).Target;
          Node target = ((Edge)targetMap.Get(replacement)).Target;

          YList path;
          if (source.Equals(target))
          {
            path = GenerateReverseAndForwardPath(source);
          } else
          {
            path = GenerateInnerPath(source, target);
          }

          edgeGraph.SetPath(replacement, path);

          ICursor cursor = path.Cursor();
          while (cursor.Ok)
          {
            YPoint bendPoint = (YPoint)cursor.Current;
            // A later replacement sharing a point replaces an earlier one as that point's owner.
            bendEdgesByCoordinates[bendPoint] = replacement;
            cursor.Next();
          }
        } catch (InvalidOperationException)
        {
          unroutedEdges.Add(replacement);
        }
      }

      /// <summary>
      /// Attaches one pending template edge to a routed path. If neither end lies on a path, its
      /// driver edge is attached first and the edge is tried again; without a driver, it is
      /// dropped. Otherwise the end on a path (source preferred) is the known point, the other end
      /// is registered to the same owner, and the owner's path gets a spur out to the new point and
      /// back. Example: path A,B,C with known point B and new point D becomes A,B,D,B,C.
      /// </summary>
      private void AddReplacementToTemplate(Edge replacement, IDictionary<object, object> bendEdgeByCoords,
        IDataProvider driverMap)
      {
        if (!bendEdgeByCoords.ContainsKey(templateGraph.GetCenter(replacement.Source))
            && !bendEdgeByCoords.ContainsKey(templateGraph.GetCenter(replacement.Target)))
        {
          Edge parent2 = (Edge)driverMap.Get(replacement);
          if (parent2 != null)
          {
            AddReplacementToTemplate(parent2, bendEdgeByCoords, driverMap);
            AddReplacementToTemplate(replacement, bendEdgeByCoords, driverMap);
            return;
          }
          pendingEdges.Remove(replacement);
          return;
        }

        YPoint knownPoint;
        YPoint newPoint;
        if (bendEdgeByCoords.ContainsKey(templateGraph.GetCenter(replacement.Source)))
        {
          knownPoint = templateGraph.GetCenter(replacement.Source);
          newPoint = templateGraph.GetCenter(replacement.Target);
        } else
        {
          knownPoint = templateGraph.GetCenter(replacement.Target);
          newPoint = templateGraph.GetCenter(replacement.Source);
        }
        Edge parent = (Edge)bendEdgeByCoords[knownPoint];
        bendEdgeByCoords[newPoint] = parent;
        pendingEdges.Remove(replacement);

        YPoint[] points = OrthogonalRouting.RoundPoints(edgeGraph.GetPath(parent).ToArray());

        YPoint[] newPoints = new YPoint[points.Length + 2];
        int y = 0;
        YPoint point = OrthogonalRouting.RoundPoint(knownPoint);
        // The rounded known point must occur in the owner's rounded path for this scan to stop
        // inside the array.
        while (!points[y].Equals(point))
        {
          newPoints[y] = points[y];
          y++;
        }
        newPoints[y] = point;
        newPoints[y + 1] = newPoint;
        while (y < points.Length)
        {
          newPoints[y + 2] = points[y];
          y++;
        }
        edgeGraph.SetPath(parent, new YPointPath(newPoints));
      }

      /// <summary>
      /// For a replacement whose two ends are the same node, the path goes from that node to the
      /// other end of its incoming edge and back. That point is listed twice, and the incoming edge
      /// is no longer pending.
      /// </summary>
      private YList GenerateReverseAndForwardPath(Node node)
      {
        YList points = new YList();
        points.Add(templateGraph.GetCenter(node));
        points.Add(templateGraph.GetCenter(node.FirstInEdge.Source));
        points.Add(templateGraph.GetCenter(node.FirstInEdge.Source));
        points.Add(templateGraph.GetCenter(node));
        pendingEdges.Remove(node.FirstInEdge);
        return points;
      }

      /** returns a path describing the path from bend point to bend point */
      private YList GenerateInnerPath(Node node1, Node node2)
      {
        // Climbs parent edges from the deeper node until both nodes are on one level, then from
        // both at once until they meet. Each climbed edge is covered and leaves the pending set.
        // Example: two level-3 nodes whose parents are the same level-2 node X give the path
        // node1, X, node2. Level 0 or a missing parent edge throws InvalidOperationException.
        int i1 = levels.GetInt(node1);
        int i2 = levels.GetInt(node2);
        if (i1 == 0 || i2 == 0)
        {
          throw new InvalidOperationException(
            "Reached level '0' which is not used in the template graph.");
        }
        if (i2 < i1)
        {
          Edge edgeToNode1 = (Edge)parentEdgeMap.Get(node1);
          if (edgeToNode1 == null)
          {
            throw new InvalidOperationException(
              "No parent edge for node 'point1' found.");
          }
          pendingEdges.Remove(edgeToNode1);
          YList path = GenerateInnerPath(edgeToNode1.Opposite(node1), node2);
          path.AddFirst(templateGraph.GetCenter(node1));
          return path;
        } else if (i1 < i2)
        {
          Edge edgeToNode2 = (Edge)parentEdgeMap.Get(node2);
          if (edgeToNode2 == null)
          {
            throw new InvalidOperationException(
              "No parent edge for node 'point2' found.");
          }
          pendingEdges.Remove(edgeToNode2);
          YList path = GenerateInnerPath(node1, edgeToNode2.Opposite(node2));
          path.AddLast(templateGraph.GetCenter(node2));
          return path;
        }
        // both are on the same level
        if (node1.Equals(node2))
        {
          YList points = new YList();
          points.Add(templateGraph.GetCenter(node1));
          return points;
        }
        Edge edgeToNode1_ = (Edge)parentEdgeMap.Get(node1);
        if (edgeToNode1_ == null)
        {
          throw new InvalidOperationException(
            "No parent edge for node 'point1' found.");
        }
        pendingEdges.Remove(edgeToNode1_);

        Edge edgeToNode2_ = (Edge)parentEdgeMap.Get(node2);
        if (edgeToNode2_ == null)
        {
          throw new InvalidOperationException(
            "No parent edge for node 'point2' found.");
        }

        pendingEdges.Remove(edgeToNode2_);
        YList innerPath =
          GenerateInnerPath(edgeToNode1_.Opposite(node1), edgeToNode2_.Opposite(node2));
        innerPath.AddFirst(templateGraph.GetCenter(node1));
        innerPath.AddLast(templateGraph.GetCenter(node2));
        return innerPath;
      }

      /// <summary>
      /// Assigns levels by breadth-first search from leaves. The first unreached leaf of each
      /// component gets level 1, and the rest of its component counts up from it, with each node
      /// recording its parent edge. Other leaves get a level and a parent, but the search does not
      /// continue through them. Nodes in components without a leaf keep level 0.
      /// </summary>
      private void CalculateLevels()
      {
        NodeList queue = new NodeList();
        INodeCursor nodeCursor = templateGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
          Node node = nodeCursor.Node;
          if (levels.GetInt(node) <= 0 && leafProvider.GetBool(node))
          {
            levels.SetInt(node, 1);
            nodesByCoords[templateGraph.GetCenter(node)] = node;
            queue.AddLast(node);
            while (!queue.IsEmpty())
            {
              Node current = queue.PopNode();
              int level = levels.GetInt(current) + 1;
              IEdgeCursor edges = current.GetEdgeCursor();
              while (edges.Ok)
              {
                Edge edge = edges.Edge;
                Node opposite = edge.Opposite(current);
                if (levels.GetInt(opposite) == 0)
                {
                  parentEdgeMap.Set(opposite, edge);
                  levels.SetInt(opposite, level);
                  nodesByCoords[templateGraph.GetCenter(opposite)] = opposite;
                  if (!leafProvider.GetBool(opposite))
                  {
                    queue.AddLast(opposite);
                  }
                }
                edges.Next();
              }
            }
          }
          nodeCursor.Next();
        }
      }

      /// <summary>
      /// Marks nodes with exactly one edge as leaves; anything else, including non-nodes, gives
      /// false.
      /// </summary>
      private sealed class LeafNodeProvider : DataProviderAdapter
      {
        public override object Get(object dataHolder)
        {
          return GetBool(dataHolder);
        }

        public override bool GetBool(object dataHolder)
        {
          return dataHolder is Node && ((Node)dataHolder).Degree == 1;
        }
      }
    }

    /// <summary>
    /// Set of edges kept in order, newest first. Each item is stored once, and the list cell kept
    /// per item lets Remove unlink it without searching.
    /// </summary>
    private class PendingEdgeStack
    {
      internal readonly IDictionary<object, object> edgeCells;

      internal readonly YList edgeOrder;

      internal PendingEdgeStack()
      {
        edgeCells = new ReferenceDictionary();
        edgeOrder = new YList();
      }

      internal virtual void Clear()
      {
        edgeCells.Clear();
        edgeOrder.Clear();
      }

      /// <summary>
      /// Pushing an item that is already present leaves its position unchanged.
      /// </summary>
      internal virtual void Push(object item)
      {
        if (!edgeCells.ContainsKey(item))
        {
          ListCell cell = edgeOrder.AddFirst(item);
          edgeCells[item] = cell;
        }
      }

      internal virtual void Remove(object item)
      {
        if (edgeCells.ContainsKey(item))
        {
          ListCell cell = (ListCell)CollectionExtensions.TakeValue<object, object>(edgeCells, item);
          edgeOrder.RemoveCell(cell);
        }
      }

      /// <summary>
      /// Iterates from the most recently pushed item.
      /// </summary>
      internal virtual IToggleable GetItems()
      {
        return edgeOrder.GetForwardIterator();
      }

      internal virtual bool IsEmpty()
      {
        return CollectionExtensions.IsEmptyDictionary<object, object>(edgeCells);
      }
    }
  }
}
#pragma warning restore 618
