/*
 * Lays out a multi-component graph by giving each larger component to a core layouter and
 * arranging the results with a second layouter. A graph that is one component over all nodes, or
 * that Eq.vs accepts, goes straight to the core, directly or wrapped in fO. Otherwise each
 * component above two nodes is laid out, measured, and replaced by a dummy node of its size,
 * joined to its e() node by a dummy edge. After the component layouter runs with the dummies
 * marked under I, each component is moved, mirrored if needed, onto its dummy, and the dummies are
 * removed.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
 
namespace b {
  public class Yqs : LO {
    
    public static readonly object I = "y.layout.tree.TreeComponentLayouter.DUMMY_NODE_DPKEY";
    
    private bool normalize = false;

    private Lj componentLayouter;

    private Lj coreLayouter;
    
    public Yqs(Lj core) {
      this.coreLayouter = core;
    }
    
    /// <summary>
    /// bL uses both layouters, so both must be set.
    /// </summary>
    public virtual bool bb(RW graph) {
      return this.componentLayouter != null && this.coreLayouter != null;
    }
    
    public virtual void bL(RW graph) {
      RY[] components = ER.yc(graph);
      // One component holding all graph.a nodes needs no splitting; Eq.vu decides whether the core
      // runs directly or wrapped in fO.
      if (components.Length == 1 && components[0].C == graph.a) {
        if (Eq.vu(graph)) {
          this.coreLayouter.bL(graph);
          return;
        }
        new fO(this.coreLayouter).bL(graph);
        return;
      } else if (Eq.vs(graph)) {
        this.coreLayouter.bL(graph);
        return;
      } else {
        // Reverses every edge that fp yields (kH), collects the trees of the reversed graph, and
        // then reverses the same edges back. If that gives one tree of all nodes, the graph is
        // treated as a single piece.
        Rq hiddenEdges = graph.fp();
        while (hiddenEdges.h) {
          graph.kH(hiddenEdges.S);
          hiddenEdges.G();
        }
        RY[] remainingComponents = ER.yc(graph);
        Rq restoredEdges = graph.fp();
        while (restoredEdges.h) {
          graph.kH(restoredEdges.S);
          restoredEdges.G();
        }
        if (remainingComponents.Length == 1 && remainingComponents[0].C == graph.a) {
          if (Eq.vu(graph)) {
            this.coreLayouter.bL(graph);
            return;
          }
          new fO(this.coreLayouter).bL(graph);
          return;
        } else {
          // The hider hides and restores parts of the graph between the steps below so that each
          // layouter sees only its own part.
          bh hider = new bh(graph);
          bL dummyNodes = new bU();
          RU[] componentEdges = ER.w(graph, components);
          RG infos = new Rt();
          hider.H();
          for (int i = 0; i < components.Length; i++) {
            RY component = components[i];
            RU edgesOfComponent = componentEdges[i];
            component.e();
            // Components of two nodes or fewer get no core layout and no dummy; the component
            // layouter handles them as they are.
            if (component.C > 2) {
              bh.l(graph, edgesOfComponent.A());
              // Read before the core layout, this location is later given to the dummy.
              Rp location = graph.yv();
              this.coreLayouter.bL(graph);
              double minX = double.MaxValue;
              double minY = double.MaxValue;
              double maxX = double.MinValue;
              double maxY = double.MinValue;
              RR nodes = component.H();
              nodes.G();
              while (nodes.h) {
                LU nodeLayout = graph.yG(nodes.d);
                // maxX and maxY grow over every node box and every bend of the component's edges;
                // minX and minY are updated through Eq.U from the same values.
                minX = Eq.U(minX, nodeLayout.D, 555, 'ȭ');
                minY = Eq.U(minY, nodeLayout.i, 158, '\u0098');
                maxX = Math.Max(maxX, nodeLayout.D + nodeLayout.G);
                maxY = Math.Max(maxY, nodeLayout.i + nodeLayout.x);
                nodes.G();
              }
              Rq edges = edgesOfComponent.A();
              while (edges.h) {
                LV path = graph.yh(edges.S);
                for (int j = 0; j < path.bT(); j++) {
                  Yb point = path.bW(j);
                  minX = Eq.U(minX, point.bt, 654, 'ʈ');
                  minY = Eq.U(minY, point.Y, 1001, 'ϯ');
                  maxX = Math.Max(maxX, point.bt);
                  maxY = Math.Max(maxY, point.Y);
                }
                edges.G();
              }
              RL dummy = graph.p();
              dummyNodes.Add(dummy);
              LU dummyLayout = graph.yG(dummy);
              // The dummy takes the measured size, so the component layouter reserves exactly that
              // space.
              dummyLayout.v(maxX - minX, maxY - minY);
              dummyLayout.a(location.fw, location.ge);
              // The direction this edge has after the component layout decides the mirroring
              // below.
              Yh dummyEdge = graph.o(component.e(), dummy);
              hider.bD(component);
              hider.H();
              Yqs.ComponentInfo info = new Yqs.ComponentInfo();
              info.dummyEdge = dummyEdge;
              info.dummyNode = dummy;
              info.bounds = new Yn.RG(minX, minY, maxX - minX, maxY - minY);
              info.component = component;
              info.edges = componentEdges[i];
              infos.Add(info);
            }
          }
          hider.YY();
          for (int j = 0; j < infos.C; j++) {
            Yqs.ComponentInfo info = (Yqs.ComponentInfo) infos.f(j);
            RR members = info.component.H();
            members.G();
            while (members.h) {
              hider.bD(members.d);
              members.G();
            }
          }
          // The provider answers only V, which reports whether a node is a dummy; its other
          // lookups throw NotSupportedException.
          Yx provider = new Yqs.DummyNodeProvider(dummyNodes);
          this.H(graph, provider);
          hider.YY();
          int directionX = 0;
          int directionY = 0;
          for (int k = 0; k < infos.C; k++) {
            Yqs.ComponentInfo info = (Yqs.ComponentInfo) infos.f(k);
            Yb targetPort = graph.yh(info.dummyEdge).H;
            LV dummyPath = graph.yh(info.dummyEdge);
            bool horizontalEntry;
            if (dummyPath.bT() > 0) {
              Yb start = graph.lY(info.dummyEdge);
              Yb firstBend = dummyPath.bW(0);
              // The first segment of the dummy edge, to its first bend or else to its end, counts
              // as horizontal when its x change exceeds its y change; ties count as vertical.
              horizontalEntry = (Math.Abs(start.bt - firstBend.bt) > Math.Abs(start.Y - firstBend.Y));
            } else {
              Yb start = graph.lY(info.dummyEdge);
              Yb end = graph.lk(info.dummyEdge);
              horizontalEntry = (Math.Abs(start.bt - end.bt) > Math.Abs(start.Y - end.Y));
            }
            LU placedLayout = graph.yG(info.dummyNode);
            // While the dummy keeps the size it was given, origin is the centre of the old bounds
            // and centre is the dummy's new centre.
            double originX = info.bounds.k + placedLayout.G / 2.0;
            double originY = info.bounds.i + placedLayout.x / 2.0;
            double centerX = placedLayout.D + placedLayout.G / 2.0;
            double centerY = placedLayout.i + placedLayout.x / 2.0;
            RR members = info.component.H();
            graph.yG(members.d);
            // A component is mirrored on each axis where the dummy edge ends at a smaller
            // coordinate than it starts.
            bool mirrorX = graph.lk(info.dummyEdge).bt < graph.lY(info.dummyEdge).bt;
            bool mirrorY = graph.lk(info.dummyEdge).Y < graph.lY(info.dummyEdge).Y;
            graph.e(info.dummyEdge);
            // Each component votes with its size: a mirrored 5-node component and an unmirrored
            // 3-node one give -5 + 3 = -2.
            directionX += (mirrorX ? (-info.component.C) : info.component.C);
            directionY += (mirrorY ? (-info.component.C) : info.component.C);
            members.G();
            while (members.h) {
              LU memberLayout = graph.yG(members.d);
              double memberX = memberLayout.D + memberLayout.G / 2.0;
              double memberY = memberLayout.i + memberLayout.x / 2.0;
              if (mirrorX) {
                // Offsets are measured from the bounds centre and added to the dummy's centre. For
                // example, with origin 0, centre 200 and a node at 30, the node goes to 170 when
                // mirrored and to 230 when not.
                memberX = centerX - (memberX - originX);
              } else {
                memberX = centerX + (memberX - originX);
              }
              if (mirrorY) {
                memberY = centerY - (memberY - originY);
              } else {
                memberY = centerY + (memberY - originY);
              }
              memberLayout.a(memberX - memberLayout.G / 2.0, memberY - memberLayout.x / 2.0);
              members.G();
            }
            RG points = new Rt(6);
            Rq edges = info.edges.A();
            
            while (edges.h) {
              points.Clear();
              LV path = graph.yh(edges.S);
              points.Clear();
              // Bends go through the same mapping as node centres, then replace the path's bends.
              for (int l = 0; l < path.bT(); l++) {
                Yb bend = path.bW(l);
                double bendX = bend.bt;
                double bendY = bend.Y;
                if (mirrorX) {
                  bendX = centerX - (bendX - originX);
                } else {
                  bendX = centerX + (bendX - originX);
                }
                if (mirrorY) {
                  bendY = centerY - (bendY - originY);
                } else {
                  bendY = centerY + (bendY - originY);
                }
                points.Add(new Yb(bendX, bendY));
              }
              path.bW();
              for (int m = 0; m < points.C; m++) {
                Yb point = (Yb) points.f(m);
                path.yx(point.bt, point.Y);
              }
              // Edges leaving the e() node get the mirrored source port, the dummy edge's H port
              // and an extra first bend, so their first segment follows the dummy edge's
              // horizontal or vertical entry.
              if (edges.S.R == info.component.e()) {
                Yb sourcePort = path.D;
                path.D = new Yb((!mirrorX) ? sourcePort.bt : (-sourcePort.bt), (!mirrorY) ? sourcePort.Y : (-sourcePort.Y));
                path.H = targetPort;
                Yb source = graph.lY(edges.S);
                Yb next;
                if (path.bT() > 0) {
                  next = path.bW(0);
                } else {
                  next = graph.lk(edges.S);
                }
                Yf bends = graph.lP(edges.S);
                if (horizontalEntry) {
                  // The corner keeps the source's y and takes the next point's x, so the first
                  // segment is horizontal.
                  bends.u(new Yb(next.bt, source.Y));
                } else {
                  bends.u(new Yb(source.bt, next.Y));
                }
                graph.G(edges.S, bends);
              } else {
                // Other edges only have both ports mirrored, matching the mirrored node offsets.
                Yb port = path.H;
                path.H = new Yb((!mirrorX) ? port.bt : (-port.bt), (!mirrorY) ? port.Y : (-port.Y));
                port = path.D;
                path.D = new Yb((!mirrorX) ? port.bt : (-port.bt), (!mirrorY) ? port.Y : (-port.Y));
              }
              edges.G();
            }
            graph.t(info.dummyNode);
          }
          // With A set, a negative vote flips the whole graph on that axis: a node at x 10 with
          // width 30 moves to -40, spanning -40 to -10, and ports and bends are negated.
          if (this.A && (directionX < 0 || directionY < 0)) {
            RR allNodes = graph.fu();
            while (allNodes.h) {
              RL node = allNodes.d;
              LU nodeLayout = graph.yG(node);
              if (directionX < 0) {
                nodeLayout.a(-nodeLayout.D - nodeLayout.G, nodeLayout.i);
              }
              if (directionY < 0) {
                nodeLayout.a(nodeLayout.D, -nodeLayout.i - nodeLayout.x);
              }
              // Each edge is flipped once, through its source's out-edges.
              Rq outEdges = node.yI();
              while (outEdges.h) {
                Yh edge = outEdges.S;
                LV path = graph.yh(edge);
                Yb port = path.H;
                path.H = new Yb((directionX < 0) ? (-port.bt) : port.bt, (directionY < 0) ? (-port.Y) : port.Y);
                port = path.D;
                path.D = new Yb((directionX < 0) ? (-port.bt) : port.bt, (directionY < 0) ? (-port.Y) : port.Y);
                Yf bends = graph.lP(edge);
                for (Yi cell = bends.U; cell != null; cell = cell.H()) {
                  Yb point = (Yb) cell.C;
                  cell.C = new Yb((directionX < 0) ? (-point.bt) : point.bt, (directionY < 0) ? (-point.Y) : point.Y);
                }
                graph.G(edge, bends);
                outEdges.G();
              }
              allNodes.G();
            }
          }
          infos.Clear();
        }
      }
    }
    
    protected virtual void H(RW graph, Yx provider) {
      Lj layouter = this.x;
      ((Graph) graph).l(Yqs.I, provider);
      layouter.bL(graph);
      graph.kR(Yqs.I);
    }
    
    public virtual Lj x {
      set { this.componentLayouter = value; }
      get { return this.componentLayouter; }
    }

    public virtual Lj V {
      set { this.coreLayouter = value; }
      get { return this.coreLayouter; }
    }

    public virtual bool A {
      set { this.normalize = value; }
      get { return this.normalize; }
    }
    
    /// <summary>
    /// Links one laid-out component to its dummy node and edge, the bounds measured after its core
    /// layout, and its edge list.
    /// </summary>
    internal sealed class ComponentInfo
    {
      public RL dummyNode;
      
      public Yh dummyEdge;
      
      public Yn bounds;
      
      public RY component;
      
      public RU edges;
    }
    
    internal sealed class DummyNodeProvider : Yx
    {
      internal DummyNodeProvider(bL nodes)
      {
        this.nodes = nodes;
      }
      
      public object j(object key)
      {
        throw new NotSupportedException("Objects not supported!");
      }
      
      public bool V(object key)
      {
        return this.nodes.Contains(key);
      }
      
      public double A(object key)
      {
        throw new NotSupportedException("doubles not supported!");
      }
      
      public int T(object key)
      {
        throw new NotSupportedException("ints not supported!");
      }

      private bL nodes;
    }
  }
}
