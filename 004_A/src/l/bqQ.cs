/*
 * Builds a min-cost flow network from the graph y and the embedding H, solves it through A.f, and
 * turns the resulting flow into per-dart values passed to H.iR and per-dart text descriptions. The
 * setters supply optional inputs: a starting selection, the edges that get bend arcs, the cost
 * provider cde and per-node item lists in cdd. sT must run before s, because it creates nodeEdge,
 * which s fills. s fills the shared per-dart arc maps t, F, G, r, C and arcByEdge along with the
 * link chains Y and bqd. f reads those maps back, so it must follow s, and it releases them at its
 * end. The second namespace block holds niM, which pairs a node with the parent and item list kept
 * by niT.
 */
using System;
using System.Text;
namespace l {
  internal class niD : Ky {
    public virtual void a(Ds value) {
      initialSelection = value;
    }
    public virtual void b(Ds value) {
      kandinskyEdges = value;
    }
    /// <summary>
    /// Replaces the per-item cost provider; s uses it for crossing, left/right and bend arcs. The
    /// constructor defaults it to UnitCost.
    /// </summary>
    public virtual void a(DD value) {
      cde = value;
    }
    /// <summary>
    /// Per-node item lists. s dereferences the entry of every auxiliary node without a null check;
    /// only the per-vertex loop tolerates a null map.
    /// </summary>
    public virtual void a(DC value) {
      cdd = value;
    }
    public virtual void a(bool value) {
      cdf = value;
    }
    protected DC cdd;
    protected DD cde;
    protected bool cdf;
    private Ds arcByEdge;
    private DC nodeEdge;
    private Ds initialSelection;
    private Ds kandinskyEdges;
    protected static readonly System.Nullable<int> X = new System.Nullable<int>(2);
    public niD() {
      cde = new niD.UnitCost();
    }
    /// <summary>
    /// When no initial selection is set, a temporary map is created and handed to c, then filled by
    /// H.G from the first dart of y.EC(), and then released with y.nr.
    /// </summary>
    public override void sT() {
      c(false);
      nodeEdge = y.EX();
      if (initialSelection != null) {
        c(initialSelection);
      } else {
        Ds selection = y.EM();
        c(selection);
        H.G(selection, y.EC().T, nsy.H);
        y.nr(selection);
      }
      y.nk(nodeEdge);
    }
    /// <summary>
    /// Returns the total supply routed out of the source. Arcs whose cost should stay fixed get
    /// Ky.L. Each nin added to arcs pairs an arc with its capacity.
    /// </summary>
    protected override int s(zaldaNia.jalsaTro.Algorithms.Graph graph, Ds costs, DB arcs, DH[] terminals, DC labels, DB groups) {
      t = y.EM();
      F = y.EM();
      G = y.EM();
      r = y.EM();
      C = y.EM();
      arcByEdge = y.EM();
      Ds edgeNodes = y.EM();
      nsK faceNodes = H.W();
      Y = graph.EM();
      bqd = graph.EM();
      DH source = graph.F();
      labels.U(source, "S");
      DH sink = graph.F();
      labels.U(sink, "T");
      terminals[0] = source;
      terminals[1] = sink;
      int supply = 0;
      Ds bendSides = y.EM();
      // Records a side for every listed edge: 1 when the matching item's a() is 0, 2 when it is 2,
      // else 0. The matching item is the one in edge.A's list whose first dart is the edge's
      // reverse. The bend loop later reads 2 as left, 1 as right and 0 as no bend.
      if (kandinskyEdges != null) {
        for (Di edges = y.EC(); edges.r; edges.e()) {
          Dp edge = edges.T;
          if (!kandinskyEdges.K(edge))
            continue;
          nH items = (nH)cdd.l(edge.A);
          Dp reverse = H.QO(edge);
          for (ng cursor = items.K(); cursor.r; cursor.e()) {
            nip item = (nip)cursor.t;
            if ((object)item.x().T != (object)reverse)
              continue;
            if (item.a() == 0)
              bendSides.g(edge, 1);
            else if (item.a() == 2)
              bendSides.g(edge, 2);
            else
              bendSides.g(edge, 0);
          }
        }
      }
      // Auxiliary nodes get one network node per dart instead of a single vertex node, so angles
      // are not counted at them.
      for (DM nodes = y.Eu(); nodes.r; nodes.e()) {
        DH node = nodes.c;
        if (!H.QQ(node))
          continue;
        Dp first = null;
        Dp last = null;
        nH items = (nH)cdd.l(node);
        for (ng cursor = items.K(); cursor.r; cursor.e()) {
          nip item = (nip)cursor.t;
          // If several items have a() == 0, the last one wins; last is read before the cursor is
          // moved, first after.
          if (item.a() == 0) {
            Di darts = item.x();
            last = darts.T;
            ((ng)darts).T();
            first = darts.T;
          }
        }
        if (first != null) {
          DH[] ends = new DH[2];
          Dp dart = first;
          // Walks two darts from first; only the one equal to last receives supply 2. The link
          // ends[1] → ends[0] with capacity 1 lets one unit pass between the pair.
          for (int index = 0; index < 2; index++) {
            ends[index] = graph.F();
            edgeNodes.U(dart, ends[index]);
            if ((object)dart == (object)last) {
              Dp supplyArc = graph.U(source, ends[index]);
              costs.U(supplyArc, Ky.L);
              arcs.Add(new nin(supplyArc, 2));
              supply += 2;
            }
            dart = H.o().eD(dart);
          }
          Dp link = graph.U(ends[1], ends[0]);
          arcs.Add(new nin(link, 1));
          nodeEdge.U(node, last);
        } else {
          // Without such an item, every dart gets its own network node with supply 1.
          DH[] ends = new DH[2];
          int index = 0;
          for (Di darts = node.WM(); darts.r; darts.e()) {
            Dp dart = darts.T;
            ends[index] = graph.F();
            Dp supplyArc = graph.U(source, ends[index]);
            costs.U(supplyArc, Ky.L);
            arcs.Add(new nin(supplyArc, 1));
            supply++;
            edgeNodes.U(dart, ends[index]);
            index++;
          }
        }
      }
      // Each remaining node becomes one vertex node with balance 4 - node.w. For example, w = 3
      // gives balance 1 and a supply arc of capacity 1; w = 6 gives a demand arc of capacity 2.
      for (DM nodes = y.Eu(); nodes.r; nodes.e()) {
        DH node = nodes.c;
        if (H.QQ(node))
          continue;
        DH vertex = graph.F();
        labels.U(vertex, nUj.A<object, object, object>("V(", node, ")", 'h', '\r'));
        int balance = 4 - node.w;
        if (cdd != null) {
          nH items = (nH)cdd.l(node);
          for (ng cursor = items.K(); cursor.r; cursor.e()) {
            nip item = (nip)cursor.t;
            // Each item gets a corner node joined to the vertex both ways at the item's cost. The
            // in-arc is capped at node.w and the out-arc at 3.
            DH corner = graph.F();
            Dp inArc = graph.U(corner, vertex);
            costs.U(inArc, item.b());
            arcs.Add(new nin(inArc, node.w));
            Dp outArc = graph.U(vertex, corner);
            costs.U(outArc, item.b());
            arcs.Add(new nin(outArc, 3));
            // The item's excess moves balance from the vertex to the corner. For example, a() = 2
            // and F() = 0 gives supply 2 at the corner and lowers the vertex balance by 2.
            int excess = item.a() - item.F();
            balance -= excess;
            if (excess > 0) {
              Dp supplyArc = graph.U(source, corner);
              costs.U(supplyArc, Ky.L);
              arcs.Add(new nin(supplyArc, excess));
              supply += excess;
            } else if (excess < 0) {
              Dp demandArc = graph.U(corner, sink);
              costs.U(demandArc, Ky.L);
              arcs.Add(new nin(demandArc, -excess));
            }
            // The item's first dart is skipped; every later dart is routed through the corner.
            Di darts = item.x();
            darts.e();
            while (darts.r) {
              Dp dart = darts.T;
              edgeNodes.U(dart, corner);
              darts.e();
            }
          }
        }
        // Darts not claimed by a corner attach to the vertex node itself.
        for (Di darts = node.WM(); darts.r; darts.e()) {
          Dp dart = darts.T;
          DH assigned = (DH)edgeNodes.l(dart);
          if (assigned == null)
            edgeNodes.U(dart, vertex);
        }
        if (balance > 0) {
          Dp supplyArc = graph.U(source, vertex);
          costs.U(supplyArc, Ky.L);
          arcs.Add(new nin(supplyArc, balance));
          supply += balance;
        } else if (balance < 0) {
          Dp demandArc = graph.U(vertex, sink);
          costs.U(demandArc, Ky.L);
          arcs.Add(new nin(demandArc, -balance));
        }
      }
      // Each face gets a node. Any face other than H.y() with V darts supplies 4 - V when V < 4
      // and demands V - 4 when V > 4. H.y() demands V + 4, so with 5 darts it demands 9.
      int faceIndex = 0;
      for (nsz faces = H.A(); faces.r; faces.e()) {
        nif face = faces.hd();
        DH faceNode = graph.F();
        labels.U(faceNode, nUj.A<object, object, object>("F(", faceIndex++, ")", '\u03AB', '\u03CE'));
        if (face.r().V < 4 && (object)H.y() != (object)face) {
          Dp supplyArc = graph.U(source, faceNode);
          costs.U(supplyArc, Ky.L);
          arcs.Add(new nin(supplyArc, 4 - face.r().V));
          supply += 4 - face.r().V;
        }
        if (face.r().V > 4 && (object)H.y() != (object)face) {
          Dp demandArc = graph.U(faceNode, sink);
          costs.U(demandArc, Ky.L);
          arcs.Add(new nin(demandArc, face.r().V - 4));
        }
        if ((object)H.y() == (object)face) {
          Dp demandArc = graph.U(faceNode, sink);
          costs.U(demandArc, Ky.L);
          arcs.Add(new nin(demandArc, face.r().V + 4));
        }
        faceNodes.ij(face, faceNode);
      }
      // For every dart, an unbounded crossing arc runs to the face on the reverse side, costed by
      // cde and kept in G. An angle arc runs from the dart's network node into its face, capped at
      // 3, or at 0 when H.QM(dart.d) holds, and is kept in t.
      for (nsz faces = H.A(); faces.r; faces.e()) {
        nif face = faces.hd();
        DH faceNode = (DH)faceNodes.l(face);
        for (Di darts = face.r(); darts.r; darts.e()) {
          Dp dart = darts.T;
          nif adjacent = H.Y(H.QO(dart));
          DH adjacentNode = (DH)faceNodes.l(adjacent);
          Dp crossing = graph.U(faceNode, adjacentNode);
          costs.U(crossing, cde.R(dart));
          G.U(dart, crossing);
          arcs.Add(new nin(crossing, int.MaxValue));
          DH dartNode = (DH)edgeNodes.l(dart);
          Dp angleArc = graph.U(dartNode, faceNode);
          costs.U(angleArc, Ky.L);
          if (!H.QM(dart.d))
            arcs.Add(new nin(angleArc, 3));
          else
            arcs.Add(new nin(angleArc, 0));
          t.U(dart, angleArc);
        }
      }
      Ds dartNodes = y.EM();
      DB boxNodes = new DB();
      // Nodes that are neither auxiliary nor, with bqf set, of w ≤ 4 get a box node per dart,
      // feeding that dart's network node with capacity 1 (kept in F).
      for (DM nodes = y.Eu(); nodes.r; nodes.e()) {
        DH node = nodes.c;
        if (IsAuxiliary(node))
          continue;
        if (bqf && node.w <= 4)
          continue;
        Di darts = node.WM();
        for (; darts.r; darts.e()) {
          Dp dart = darts.T;
          DH boxNode = graph.F();
          DH dartNode = (DH)edgeNodes.l(dart);
          object[] text = new object[5];
          text[0] = "H(";
          text[1] = node.k;
          text[2] = ",";
          text[3] = labels.l(faceNodes.l(H.Y(dart)));
          text[4] = ")";
          labels.U(boxNode, nfM.b(text, '\u01A6', 400));
          dartNodes.U(dart, boxNode);
          Dp boxArc = graph.U(boxNode, dartNode);
          costs.U(boxArc, Ky.L);
          arcs.Add(new nin(boxArc, 1));
          F.U(dart, boxArc);
        }
        darts.Q();
        Dp next = darts.T;
        Dp current = null;
        Dp lastLeft = null;
        Dp lastRight = null;
        Dp firstLeft = null;
        Dp firstRight = null;
        DB group = new DB();
        // Walks consecutive dart pairs around the node. Each pair gets a left node fed from the
        // face of next and a right node fed from the face of current, both costed by
        // cde.R(current).
        for (int index = 0; index < node.H; index++) {
          darts.nH();
          current = next;
          next = darts.T;
          nif nextFace = H.Y(next);
          nif currentFace = H.Y(current);
          DH left = graph.F();
          DH right = graph.F();
          boxNodes.Add(left);
          boxNodes.Add(right);
          object[] leftText = new object[5];
          leftText[0] = "NC-L (";
          leftText[1] = current.A;
          leftText[2] = ",";
          leftText[3] = node;
          leftText[4] = ")";
          labels.U(left, nfM.b(leftText, '\u023F', 521));
          object[] rightText = new object[5];
          rightText[0] = "NC-R (";
          rightText[1] = current.A;
          rightText[2] = ",";
          rightText[3] = node;
          rightText[4] = ")";
          labels.U(right, nfM.b(rightText, '\u02C2', 756));
          int cost = cde.R(current);
          Dp leftArc = graph.U((DH)faceNodes.l(nextFace), left);
          costs.g(leftArc, cost);
          arcs.Add(new nin(leftArc, 1));
          C.U(current, leftArc);
          Dp rightArc = graph.U((DH)faceNodes.l(currentFace), right);
          costs.g(rightArc, cost);
          arcs.Add(new nin(rightArc, 1));
          r.U(current, rightArc);
          Dp leftLink = graph.U(left, (DH)dartNodes.l(current));
          costs.U(leftLink, Ky.L);
          Dp rightLink = graph.U(right, (DH)dartNodes.l(next));
          costs.U(rightLink, Ky.L);
          // Consecutive left links, and consecutive right links, are chained through bqd and Y.
          // After the loop, the first and last entries close each chain into a ring.
          if (lastLeft != null) {
            bqd.U(leftLink, lastLeft);
            Y.U(lastLeft, leftLink);
          }
          if (lastRight != null) {
            Y.U(rightLink, lastRight);
            bqd.U(lastRight, rightLink);
          }
          lastRight = rightLink;
          lastLeft = leftLink;
          if (firstRight == null)
            firstRight = lastRight;
          if (firstLeft == null)
            firstLeft = lastLeft;
          // One shared capacity-1 constraint covers both links of the pair. The node's constraints
          // form one group.
          nin pair = new nin(1);
          pair.b(rightLink);
          pair.b(leftLink);
          arcs.Add(pair);
          group.Add(pair);
          // For a listed edge whose end is auxiliary, a bend arc runs from the network node of the
          // dart after that end's nodeEdge entry to the chosen side. Any side value other than 0,
          // 1 or 2 throws.
          if (kandinskyEdges != null && kandinskyEdges.K(current) && H.QQ(current.A)) {
            DH bendNode = null;
            if (bendSides.R(current) == 2)
              bendNode = left;
            else if (bendSides.R(current) == 1)
              bendNode = right;
            else if (bendSides.R(current) != 0)
              throw new Exception(nMK.R<object, object>("Cannot assign kandinsky bend !!!!! ", current, 160, 182));
            if (bendNode != null && current != null && nodeEdge.l(current.A) != null) {
              DH bendSource = (DH)edgeNodes.l(H.o().eD((Dp)nodeEdge.l(current.A)));
              Dp bendArc = graph.U(bendSource, bendNode);
              costs.g(bendArc, cost);
              arcs.Add(new nin(bendArc, 1));
              arcByEdge.U(current, bendArc);
            }
          }
        }
        groups.Add(group);
        bqd.U(firstLeft, lastLeft);
        Y.U(lastLeft, firstLeft);
        Y.U(firstRight, lastRight);
        bqd.U(lastRight, firstRight);
      }
      // Auxiliary nodes then override the angle-arc cost of each item's second dart with the
      // item's cost. The bend cost comes from the item with a() == 2 and defaults to 1073741823
      // (2^30 - 1) when none exists.
      for (DM nodes = y.Eu(); nodes.r; nodes.e()) {
        DH node = nodes.c;
        if (!H.QQ(node))
          continue;
        nH items = (nH)cdd.l(node);
        int bendCost = 1073741823;
        for (ng cursor = items.K(); cursor.r; cursor.e()) {
          nip item = (nip)cursor.t;
          int itemCost = DT.k((IConvertible)item.b());
          Di darts = item.x();
          darts.e();
          Dp angleArc = (Dp)t.l(darts.T);
          costs.g(angleArc, itemCost);
          if (item.a() == 2)
            bendCost = itemCost;
        }
        for (Di darts = node.WM(); darts.r; darts.e()) {
          Dp bendArc = (Dp)arcByEdge.l(H.QO(darts.T));
          if (bendArc != null)
            costs.g(bendArc, bendCost);
        }
      }
      // Left/right nodes whose w and H are both at most 1 move a positive cost from arc a onto arc
      // b when b is free. The total cost along that two-arc path stays the same.
      for (int index = 0; index < boxNodes.Count; index++) {
        DH boxNode = (DH)boxNodes.M(index);
        if (boxNode.w > 1 || boxNode.H > 1)
          continue;
        if (costs.R(boxNode.a) <= 0)
          continue;
        if (costs.R(boxNode.b) != 0)
          continue;
        costs.g(boxNode.b, costs.R(boxNode.a));
        costs.g(boxNode.a, 0);
      }
      // Only the maps local to s are released; the shared arc maps remain for f.
      y.nr(dartNodes);
      y.nr(edgeNodes);
      y.nr(bendSides);
      return supply;
    }
    /// <summary>
    /// Returns the solver's result. Along the way it converts the flow into per-dart values and
    /// description texts.
    /// </summary>
    protected override double f(zaldaNia.jalsaTro.Algorithms.Graph graph, int flowBound, Ds costs, DH[] terminals, DB arcs, DB groups, Ds descriptions, DC labels) {
      nl timer = new nl();
      Ds flow = graph.EM();
      double result = -1d;
      result = A.f(graph, terminals[0], terminals[1], costs, flow, flowBound, arcs, groups, bqd, Y);
      timer.F();
      for (Di darts = y.EC(); darts.r; darts.e()) {
        Dp dart = darts.T;
        Dp reverse = H.QO(darts.T);
        StringBuilder text = new StringBuilder();
        object leftArc = C.l(dart);
        object rightArc = r.l(dart);
        int leftFlow = leftArc == null ? 0 : flow.R(leftArc);
        int rightFlow = rightArc == null ? 0 : flow.R(rightArc);
        // The text lists, in order, the right and left flows of dart, the crossing flows of
        // reverse and dart, and the left and right flows of reverse. A missing left/right arc
        // counts as 0.
        Ky.E(text, rightFlow, '<');
        Ky.E(text, leftFlow, '>');
        int crossingFlow = flow.R(G.l(dart));
        int reverseCrossingFlow = flow.R(G.l(reverse));
        Ky.E(text, reverseCrossingFlow, '>');
        Ky.E(text, crossingFlow, '<');
        leftArc = C.l(reverse);
        rightArc = r.l(reverse);
        int reverseLeftFlow = leftArc == null ? 0 : flow.R(leftArc);
        int reverseRightFlow = rightArc == null ? 0 : flow.R(rightArc);
        Ky.E(text, reverseLeftFlow, '<');
        Ky.E(text, reverseRightFlow, '>');
        // Each dart's text covers both the dart and its reverse, so every edge is counted twice
        // here; bqe is halved after the loops.
        bqe += Bp.ANS.N<StringBuilder>(text, '\u0326', '\u0365');
        descriptions.U(dart, gO.v<object>(text, '\u030C', 851));
        // Angle flow minus box flow plus one goes to H.iR. For example, angle flow 2 and box flow
        // 1 give 2. Darts at auxiliary nodes have no box arc and use box flow 0.
        int angleFlow = flow.R(t.l(dart));
        int boxFlow = 0;
        if (!IsAuxiliary(dart.d))
          boxFlow = flow.R(F.l(dart));
        H.iR(dart, angleFlow - boxFlow + 1);
      }
      // Positive flow on a bend arc adds that many bends to the nodeEdge entry of the auxiliary
      // node. The dart's and reverse's texts are merged into the next dart around the node and
      // then cleared.
      for (DM nodes = y.Eu(); nodes.r; nodes.e()) {
        DH node = nodes.c;
        if (!H.QQ(node))
          continue;
        for (Di darts = node.WM(); darts.r; darts.e()) {
          Dp dart = H.QO(darts.T);
          if (kandinskyEdges == null || !kandinskyEdges.K(dart))
            continue;
          Dp bendEdge = (Dp)nodeEdge.l(node);
          Dp bendArc = (Dp)arcByEdge.l(dart);
          if (bendArc == null)
            continue;
          int bends = flow.R(bendArc);
          if (bends <= 0)
            continue;
          H.iR(bendEdge, H.QH(bendEdge) + bends);
          Dp reverse = H.QO(dart);
          string text = (string)descriptions.l(dart);
          string reverseText = (string)descriptions.l(reverse);
          Di around = node.N(reverse);
          around.nH();
          Dp neighbour = around.T;
          Dp neighbourReverse = H.QO(around.T);
          string neighbourText = (string)descriptions.l(neighbour);
          string neighbourReverseText = (string)descriptions.l(neighbourReverse);
          descriptions.U(neighbour, npH.m<string, string>(text, neighbourText, 478, 404));
          descriptions.U(neighbourReverse, npH.m<string, string>(neighbourReverseText, reverseText, 1020, 950));
          descriptions.U(dart, string.Empty);
          descriptions.U(reverse, string.Empty);
        }
      }
      bqe /= 2;
      // The shared arc maps are released here, so f cannot be run again without a fresh s.
      y.nr(t);
      y.nr(F);
      y.nr(G);
      y.nr(r);
      y.nr(C);
      y.nr(arcByEdge);
      graph.nr(flow);
      return result;
    }
    /// <summary>
    /// Matches nodes for which H.QM or H.QQ holds. Such nodes get no box nodes in s and a box flow
    /// of 0 in f.
    /// </summary>
    private bool IsAuxiliary(DH node) {
      return H.QM(node) || H.QQ(node);
    }
    /// <summary>
    /// Default cost provider: every crossing, left/right and bend arc costs 1.
    /// </summary>
    private sealed class UnitCost : pO {
      public UnitCost() {
      }
      public override int R(object item) {
        return 1;
      }
    }
  }
}
namespace l {
  internal sealed class niM : niT {
    protected DH node;
    internal static char[] nm;
    /// <summary>
    /// Starts with no parent, no item list and no node.
    /// </summary>
    public niM() : this(null, null, null) {
    }
    public niM(niM parent, nH items, DH value) : base(parent, items) {
      node = value;
    }
    public DH a() {
      return node;
    }
    public void a(DH value) {
      node = value;
    }
    /// <summary>
    /// Shows the held node and the inherited depth value d.
    /// </summary>
    public override string ToString() {
      object[] parts = new object[4];
      parts[0] = "\n\nNode: ";
      parts[1] = node;
      parts[2] = "\nDepth: ";
      parts[3] = d;
      return nfM.b(parts, '\u0084', 178);
    }
  }
}
