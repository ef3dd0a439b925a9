/*
 * Inserts edges into an existing embedding by routing them across faces. For each edge that is not
 * flagged b, r asks a router (nOR) for a list of route segments. router.N sorts each segment into
 * one of five kinds: start, finish, cross an existing edge, or pass through a node in one of two
 * orientations. The handlers share currentEdge, currentTwin, routedEdge and the piece list ceb, so
 * StartRoute must run before the other handlers for each edge. When keepRouter is true, faces are
 * split after every step and the router is kept; when it is false, the router is released after
 * each edge. The static helpers x and S test and perform a single reroute.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
  sealed internal partial class nOf
  {
    private niC embedding;
    private zaldaNia.jalsaTro.Algorithms.Graph graph;
    private niH layers;
    private nOR router;
    /// <summary>
    /// Open piece of the edge being routed. The split handlers end it at a node and start a new
    /// piece from there toward routedEdge.A.
    /// </summary>
    private Dp currentEdge;
    private Dp currentTwin;
    /// <summary>
    /// Input edge whose route is being built; its endpoints are the first source and the last
    /// target of every piece chain.
    /// </summary>
    private Dp routedEdge;
    /// <summary>
    /// True unless set through a(): it keeps the router across edges and enables face updates.
    /// </summary>
    private bool keepRouter;
    
    public void OD()
    {
      if (router != null)
      {
        router.Oi();
      }
    }
    
    public bool b()
    {
      return keepRouter;
    }
    
    public void a(bool c)
    {
      keepRouter = c;
    }
    
    public nOf(niC c)
    {
      keepRouter = true;
      embedding = c;
      graph = embedding.d();
      layers = embedding.e();
    }
    
    /// <summary>
    /// Reroutes one edge with a temporary router. Because keepRouter is false, r releases the
    /// router after the edge, so the trailing OD finds router null.
    /// </summary>
    public static void S(niC c, Dp d)
    {
      nOf rerouter = new nOf(c);
      rerouter.a(false);
      rerouter.r(new De(d));
      rerouter.OD();
    }
    
    /// <summary>
    /// Creates a router for d and gets a cost from Oe, then compares it with the size of the list
    /// c.F(d). It returns true when the cost does not exceed that size. For example, a cost of 2
    /// against 3 entries gives true, and a cost of 4 gives false.
    /// </summary>
    public static bool x(niC c, Dp d)
    {
      De path = new De();
      De crossings = c.F(d);
      nOf rerouter = new nOf(c);
      rerouter.router = new nOR(c);
      rerouter.a(false);
      double cost = rerouter.router.Oe(d, path);
      rerouter.OD();
      if (cost > crossings.i)
        return false;
      return true;
    }
    
    public void r(De c)
    {
      for (Di cursor = c.u(); cursor.r; cursor.e())
      {
        // The router is created lazily, because an earlier edge may have released it when
        // keepRouter is false.
        if (router == null)
          router = new nOR(embedding);
        routedEdge = (Dp) cursor.T;
        if (!routedEdge.b)
        {
          De segments = router.I(routedEdge.d, routedEdge.A);
          RouteSegments(segments);
        }
        else
        {
          EmbedDirectly(routedEdge);
        }
        if (!keepRouter)
        {
          router.Oi();
          router = null;
        }
      }
    }
    
    /// <summary>
    /// Appends the edge and its new twin (from Od) to the source's adjacency list. The last entry
    /// is then that twin, and its face is the one split when keepRouter is set.
    /// </summary>
    private void EmbedDirectly(Dp edge)
    {
      DH source = edge.d;
      Dp twin = embedding.Od(edge);
      De adjacent = embedding.Qz(source);
      adjacent.R(edge);
      adjacent.R(twin);
      if (!keepRouter)
        return;
      Dp last = (Dp) adjacent.m();
      nif face = embedding.P(last);
      UpdateFaces(face, edge);
    }
    
    /// <summary>
    /// Each handler returns the piece it completed, or null at the start. After every kind except
    /// 0, the face at the segment's source is split along that piece, so the router sees the
    /// updated faces for the next segment.
    /// </summary>
    private void RouteSegments(De segments)
    {
      Dp result = (Dp) null;
      for (Di cursor = segments.u(); cursor.r; cursor.e())
      {
        Dp segment = (Dp) cursor.T;
        int type = router.N(segment);
        switch (type)
        {
          case 0:
            result = StartRoute(segment);
            break;
          case 1:
            result = FinishRoute(segment);
            break;
          case 2:
            result = SplitCrossedEdge(segment);
            break;
          case 3:
            result = SplitAtNode(segment);
            break;
          case 4:
            result = SplitAtNodeReversed(segment);
            break;
          // Any kind outside 0 to 4 aborts routing with an exception.
          default:
            throw new Exception("Bad routing edge type!");
        }
        if (keepRouter && type != 0)
        {
          nif face = router.an(segment.d);
          UpdateFaces(face, result);
        }
      }
    }
    
    /// <summary>
    /// Opens the route: a new piece from routedEdge's source to its target is inserted at the
    /// source next to the edge that FindEdgeFrom finds on the face around segment.A. A fresh ceb
    /// starts with that piece, which is mapped back to routedEdge.
    /// </summary>
    private Dp StartRoute(Dp segment)
    {
      currentEdge = graph.U(routedEdge.d, routedEdge.A);
      Dp anchor = FindEdgeFrom(routedEdge.d, segment.A);
      embedding.F(routedEdge.d, anchor, currentEdge);
      ceb = new De();
      nC entry = ceb.U(currentEdge);
      embedding.Os(currentEdge, entry);
      embedding.OD(currentEdge, routedEdge);
      return (Dp) null;
    }
    
    /// <summary>
    /// Closes the route: the open piece's twin is inserted at the target next to the matching face
    /// edge, and ceb is stored as routedEdge's piece list.
    /// </summary>
    private Dp FinishRoute(Dp segment)
    {
      currentTwin = embedding.Od(currentEdge);
      Dp anchor = FindEdgeFrom(routedEdge.A, segment.d);
      embedding.F(routedEdge.A, anchor, currentTwin);
      embedding.Os(routedEdge, ceb);
      return currentEdge;
    }
    
    /// <summary>
    /// Ends the open piece at the router's node and inserts its twin after the first edge leaving
    /// that node along the Tn cycle. A new piece from the node to the target is then inserted next
    /// to that edge's Qz link and added to ceb.
    /// </summary>
    private Dp SplitAtNode(Dp segment)
    {
      DH node = router.L(segment);
      graph.f(currentEdge, currentEdge.d, node);
      currentTwin = embedding.Od(currentEdge);
      Dp successor = FindNextFrom(node, currentTwin);
      embedding.J(node, successor, currentTwin);
      Dp previous = currentEdge;
      currentEdge = graph.U(node, routedEdge.A);
      Dp anchor = embedding.Qz(successor);
      // Qz may give either direction; the anchor must be the one leaving node.
      if (anchor.d != node)
        anchor = embedding.J(anchor);
      embedding.E(node, anchor, currentEdge);
      embedding.Os(previous, currentEdge);
      nC entry = ceb.U(currentEdge);
      embedding.Os(currentEdge, entry);
      embedding.OD(currentEdge, routedEdge);
      return previous;
    }
    
    /// <summary>
    /// Same split as SplitAtNode, but with the insertion sides exchanged. The twin goes next to the
    /// Qz link of the edge that leaves node on the face around segment.A, the new piece goes next
    /// to that edge, and the new piece is linked back to the ended piece.
    /// </summary>
    private Dp SplitAtNodeReversed(Dp segment)
    {
      DH node = router.L(segment);
      graph.f(currentEdge, currentEdge.d, node);
      currentTwin = embedding.Od(currentEdge);
      Dp incoming = FindEdgeFrom(node, segment.A);
      Dp anchor = embedding.Qz(incoming);
      if (anchor.d != node)
        anchor = embedding.J(anchor);
      embedding.E(node, anchor, currentTwin);
      Dp previous = currentEdge;
      currentEdge = graph.U(node, routedEdge.A);
      embedding.J(node, incoming, currentEdge);
      nC entry = ceb.U(currentEdge);
      embedding.Os(currentEdge, entry);
      embedding.OD(currentEdge, routedEdge);
      embedding.Os(currentEdge, previous);
      return previous;
    }
    
    /// <summary>
    /// Cuts the crossed edge that router.q names with a new bend node, so the route passes through
    /// it. The new bend is added to the layers. Each half-edge pair takes the old edge's position
    /// in its owner's piece group and the old edge's links to neighbouring pieces. The ends of the
    /// old edge are then swapped for the halves, and the old edge and twin are discarded. Finally
    /// the open piece ends at the bend, and a new piece continues to the target.
    /// </summary>
    private Dp SplitCrossedEdge(Dp segment)
    {
      Dp edge = router.q(segment);
      Dp twin = embedding.J(edge);
      Dp firstEdge = (Dp) null;
      Dp secondTwin = (Dp) null;
      Dp firstTwin = (Dp) null;
      Dp secondEdge = (Dp) null;
      DH endA = edge.A;
      DH endB = edge.d;
      DH bend = (DH) null;
      niM layerA = layers.a(endA);
      niM layerB = layers.a(endB);
      bool swapped = false;
      // When endB's layer is layerA.iv(), ends, layers and edge/twin are swapped so that
      // afterwards layerA equals layerB.iv(). The flag later decides which half each piece sits
      // next to at the bend.
      if (layerB == layerA.iv())
      {
        swapped = true;
        DH node = endA;
        endA = endB;
        endB = node;
        niM layer = layerA;
        layerA = layerB;
        layerB = layer;
        Dp other = twin;
        twin = edge;
        edge = other;
      }
      // If the ends are not in that layer relation, the bend is placed under layerA.iv();
      // otherwise, at 419, it is placed under layerA.
      if (layerA != layerB.iv())
      {
        bend = graph.F();
        embedding.Ts(bend);
        niM neighbour = (niM) layerA.iv();
        niM inserted = layers.OO(neighbour, bend);
        neighbour.a((niT) inserted);
        // G decides which direction is treated as stored. The halves are created from endB to endA
        // in that direction, and their twins come from Od.
        if (embedding.G(twin))
        {
          secondEdge = graph.U(endB, bend);
          secondTwin = embedding.Od(secondEdge);
          firstEdge = graph.U(bend, endA);
          firstTwin = embedding.Od(firstEdge);
          Dp original = embedding.Z(edge);
          if (original != null)
          {
            embedding.Hv(original);
            De group = embedding.F(original);
            Dp next = embedding.Ov(edge);
            Dp previous = embedding.OG(edge);
            nC cell = group.E(secondEdge, embedding.Tf(edge));
            embedding.Os(secondEdge, cell);
            cell = group.E(firstEdge, embedding.Tf(edge));
            embedding.Os(firstEdge, cell);
            group.Remove(edge);
            embedding.OD(secondEdge, original);
            embedding.OD(firstEdge, original);
            if (next != null && embedding.Qz(next) == edge)
              embedding.Os(next, firstEdge);
            if (previous != null && embedding.Qz(previous) == edge)
              embedding.Os(previous, secondEdge);
          }
          else
          {
            // The edge has no owner yet, so it becomes one: a new group holding both halves is
            // stored for it, and both halves map back to it.
            De group = new De();
            embedding.Os(edge, group);
            nC cell = group.U(secondEdge);
            embedding.Os(secondEdge, cell);
            cell = group.U(firstEdge);
            embedding.Os(firstEdge, cell);
            embedding.OD(secondEdge, edge);
            embedding.OD(firstEdge, edge);
            embedding.Hv(edge);
          }
        }
        else
        {
          firstTwin = graph.U(endA, bend);
          firstEdge = embedding.Od(firstTwin);
          secondTwin = graph.U(bend, endB);
          secondEdge = embedding.Od(secondTwin);
          Dp original = embedding.Z(twin);
          if (original != null)
          {
            embedding.Hv(original);
            De group = embedding.F(original);
            Dp next = embedding.Ov(twin);
            Dp previous = embedding.OG(twin);
            nC cell = group.E(firstTwin, embedding.Tf(twin));
            embedding.Os(firstTwin, cell);
            cell = group.E(secondTwin, embedding.Tf(twin));
            embedding.Os(secondTwin, cell);
            group.Remove(twin);
            embedding.OD(firstTwin, original);
            embedding.OD(secondTwin, original);
            if (next != null && embedding.Qz(next) == twin)
              embedding.Os(next, secondTwin);
            if (previous != null && embedding.Qz(previous) == twin)
              embedding.Os(previous, firstTwin);
          }
          else
          {
            De group = new De();
            embedding.Os(twin, group);
            nC cell = group.U(firstTwin);
            embedding.Os(firstTwin, cell);
            cell = group.U(secondTwin);
            embedding.Os(secondTwin, cell);
            embedding.OD(firstTwin, twin);
            embedding.OD(secondTwin, twin);
            embedding.Hv(twin);
          }
        }
        // The old edge and twin are replaced at their ends by the halves, and the bend's adjacency
        // list receives the two half ends that leave it.
        embedding.Dl(endA, twin, firstTwin);
        embedding.Qz(bend).Add(firstEdge);
        embedding.Dl(endB, edge, secondEdge);
        embedding.Qz(bend).Add(secondTwin);
        DiscardEdge(twin);
        DiscardEdge(edge);
      }
      else
      {
        bend = graph.F();
        embedding.Ts(bend);
        niM inserted = layers.OO(layerA, bend);
        layerA.a((niT) inserted);
        if (embedding.G(twin))
        {
          Dp previous = embedding.OG(edge);
          Dp linked = embedding.Qz(edge);
          Dp original = embedding.Z(edge);
          De group = embedding.F(original);
          embedding.Hv(original);
          firstEdge = graph.U(bend, endA);
          firstTwin = embedding.Od(firstEdge);
          secondEdge = graph.U(endB, bend);
          secondTwin = embedding.Od(secondEdge);
          embedding.OD(firstEdge, original);
          embedding.OD(secondEdge, original);
          nC cell = group.E(secondEdge, embedding.Tf(edge));
          embedding.Os(secondEdge, cell);
          cell = group.E(firstEdge, embedding.Tf(edge));
          embedding.Os(firstEdge, cell);
          group.Remove(edge);
          embedding.Os(firstEdge, linked);
          // The previous piece is relinked only when its Qz link is not null.
          if (previous != null && embedding.Qz(previous) != null)
            embedding.Os(previous, secondEdge);
        }
        else
        {
          Dp next = embedding.Ov(twin);
          Dp linked = embedding.Qz(twin);
          Dp original = embedding.Z(twin);
          De group = embedding.F(original);
          embedding.Hv(original);
          firstTwin = graph.U(endA, bend);
          firstEdge = embedding.Od(firstTwin);
          secondTwin = graph.U(bend, endB);
          secondEdge = embedding.Od(secondTwin);
          embedding.OD(firstTwin, original);
          embedding.OD(secondTwin, original);
          nC cell = group.E(firstTwin, embedding.Tf(twin));
          embedding.Os(firstTwin, cell);
          cell = group.E(secondTwin, embedding.Tf(twin));
          embedding.Os(secondTwin, cell);
          group.Remove(twin);
          embedding.Os(firstTwin, linked);
          if (next != null && embedding.Qz(next) != null)
            embedding.Os(next, secondTwin);
        }
        embedding.P(endA, twin, firstTwin);
        embedding.Qz(bend).Add(firstEdge);
        embedding.Dl(endB, edge, secondEdge);
        embedding.Qz(bend).Add(secondTwin);
        DiscardEdge(twin);
        DiscardEdge(edge);
      }
      embedding.Hv(routedEdge);
      // The open piece is retargeted to the bend and returned as finished. Its twin and the new
      // piece sit at the bend next to opposite halves, chosen by swapped.
      graph.f(currentEdge, currentEdge.d, bend);
      Dp finishedEdge = currentEdge;
      Dp finishedTwin = embedding.Od(finishedEdge);
      if (swapped)
        embedding.E(bend, firstEdge, finishedTwin);
      else
        embedding.E(bend, secondTwin, finishedTwin);
      currentEdge = graph.U(bend, routedEdge.A);
      if (swapped)
        embedding.E(bend, secondTwin, currentEdge);
      else
        embedding.E(bend, firstEdge, currentEdge);
      embedding.OD(currentEdge, routedEdge);
      nC entry = ceb.U(currentEdge);
      embedding.Os(currentEdge, entry);
      return finishedEdge;
    }
    
    /// <summary>
    /// Follows Tn from start to the first edge whose source is node. The caller must ensure that
    /// such an edge is on the cycle, or the loop does not end.
    /// </summary>
    private Dp FindNextFrom(DH node, Dp start)
    {
      Dp edge = embedding.Tn(start);
      while (edge.d != node)
        edge = embedding.Tn(edge);
      return edge;
    }
    
    /// <summary>
    /// Returns the first edge on the face around target whose source is source, or null if there is
    /// none.
    /// </summary>
    private Dp FindEdgeFrom(DH source, DH target)
    {
      Dp found = (Dp) null;
      nif face = router.an(target);
      for (Di cursor = face.r(); cursor.r; cursor.e())
      {
        if (((Dp) cursor.T).d == source)
        {
          found = (Dp) cursor.T;
          break;
        }
      }
      return found;
    }
    
    /// <summary>
    /// When edge.A passes TD, the face is split through that node with Dl; otherwise it is split
    /// along the edge with Os. The old face and the resulting faces are passed to router.Oe.
    /// </summary>
    private void UpdateFaces(nif face, Dp edge)
    {
      nif[] faces;
      if (embedding.TD(edge.A))
        faces = embedding.Dl(face, edge, edge.A);
      else
        faces = embedding.Os(face, edge);
      router.Oe(face, faces);
    }
    
    /// <summary>
    /// Edges that pass TD are removed with graph.G; all others use graph.z.
    /// </summary>
    private void DiscardEdge(Dp edge)
    {
      if (embedding.TD(edge))
        graph.G(edge);
      else
        graph.z(edge);
    }
  }
}
