/*
 * Keeps per-edge and per-node attributes on top of a planar embedding. Each directed edge has an
 * integer angle, a shape string of direction entries, two integer slots, a number and a weight.
 * Each node has an integer type of 0, 1 or 2. The constructors decide where node types live: in a
 * map created here, or in the extended embedding when a Fan is supplied. M fills shapes face by
 * face, ra and N split edges into parts, PI and PA merge type-2 nodes away, and PN, Pj and Pg
 * check the result. PS hands the maps back and belongs last.
 */
using System;
using System.Text;

namespace n
{
  internal class FWJ {
    private Fo attachedItems;
    private FGt embedding;
    private Fan extendedEmbedding;
    private BG edgeData;
    /// <summary>
    /// Created only when the embedding is not a Fan. Otherwise it stays null and node types are
    /// read and written through extendedEmbedding.
    /// </summary>
    private Ba nodeData;
    /// <summary>
    /// Set only by the graph constructor, which builds its own FGt. PS calls Qp on the embedding
    /// only in that case.
    /// </summary>
    private bool ownsEmbedding;
    /// <summary>
    /// Added to double angles in QV before the helper conversion to an integer angle.
    /// </summary>
    private static double roundingOffset = 0.001;

    /// <summary>
    /// new FGt(graph) has runtime type FGt and so is never a Fan, which means this path always
    /// allocates nodeData. ownsEmbedding is set after the chained constructor has finished.
    /// </summary>
    public FWJ(zaldaNia.jalsaTro.Algorithms.Graph graph) : this(new FGt(graph)) {
      ownsEmbedding = true;
    }

    /// <summary>
    /// extendedEmbedding must be resolved before nodeData is chosen. edgeData is always taken from
    /// the embedding's graph.
    /// </summary>
    public FWJ(FGt planarEmbedding) {
      embedding = planarEmbedding;
      extendedEmbedding = embedding as Fan;
      if (extendedEmbedding == null) {
        nodeData = p().YK();
      }
      attachedItems = new Fo();
      edgeData = p().YM();
    }
    
    /// <summary>
    /// The cast makes the call bind to the FGt overload rather than to this constructor itself.
    /// </summary>
    public FWJ(Fan planarEmbedding) : this((FGt) planarEmbedding) {
    }

    public virtual zaldaNia.jalsaTro.Algorithms.Graph p() {
      return embedding.k();
    }

    public virtual FGt o() {
      return embedding;
    }

    public virtual Fz gp(Fz edge) {
      return embedding.Gn(edge);
    }

    public virtual void QU(Fz edge, Fz reverse) {
      embedding.J(edge, reverse);
    }

    public virtual FtK Y() {
      return embedding.G();
    }

    public virtual FtY y() {
      return embedding.s();
    }

    public virtual void a(FtY face) {
      embedding.d(face);
    }

    /// <summary>
    /// The value M uses to size its per-face arrays, and also its face loop bound.
    /// </summary>
    public virtual int E() {
      return embedding.L();
    }

    public virtual FtY L(Fz edge) {
      return embedding.GG(edge);
    }

    public virtual void L() {
      embedding.f();
    }

    public virtual void PQ() {
      embedding.Hk();
    }

    public virtual Ftn PP() {
      return embedding.HH();
    }

    public virtual void a(Ftn faceMap) {
      embedding.a(faceMap);
    }

    public virtual bool c() {
      return embedding.p();
    }

    public virtual void gs(Fz edge) {
      embedding.GJ(edge);
    }

    public virtual bool O(Fz edge) {
      return embedding.GM(edge);
    }

    /// <summary>
    /// Node types go to the lazily created dwN record when there is no Fan, and to the Fan through
    /// tU otherwise.
    /// </summary>
    protected virtual void QU(BI node, int type) {
      if (extendedEmbedding == null) {
        gk(node).f(type);
        return ;
      }
      
      extendedEmbedding.tU(node, type);
    }

    /// <summary>
    /// In the map path an untouched node reads as 0, because a fresh dwN keeps the int default.
    /// </summary>
    protected virtual int gW(BI node) {
      if (extendedEmbedding == null) {
        return gk(node).Y();
      }
      
      return extendedEmbedding.d(node);
    }

    /// <summary>
    /// Only acts for a Fan. It copies the Fan's IH, In and IR tests into types 0, 1 and 2. If
    /// several tests hold for one node, the later write wins, because each one goes through QU.
    /// </summary>
    public virtual void PY() {
      Fan extended = embedding as Fan;
      if (extended == null) {
        return ;
      }
      
      Bt nodes = p().Ya();
      while (nodes.g) {
        BI node = nodes.X;
        if (extended.IH(node)) {
          gx(node);
        }
        
        if (extended.In(node)) {
          go(node);
        }
        
        if (extended.IR(node)) {
          gp(node);
        }
        nodes.x();
      }
    }

    /// <summary>
    /// Type 1 is tested here and set by go(BI). Type 0 is tested by gF and set by gx. Type 2 is
    /// tested by gl(BI) and set by gp(BI).
    /// </summary>
    public virtual bool gs(BI node) {
      return gW(node) == 1;
    }

    public virtual void go(BI node) {
      QU(node, 1);
    }

    public virtual bool gF(BI node) {
      return gW(node) == 0;
    }

    public virtual void gx(BI node) {
      QU(node, 0);
    }

    /// <summary>
    /// Counts the nodes whose type is 1.
    /// </summary>
    public virtual int PW() {
      Bt nodes = p().Ya();
      int count = 0;
      while (nodes.g) {
        
        if (gs(nodes.X)) {
          count++;
        }
        
        nodes.x();
      }
      return count;
    }

    public virtual void gp(BI node) {
      QU(node, 2);
    }

    public virtual bool gl(BI node) {
      return gW(node) == 2;
    }

    /// <summary>
    /// True for type 2 or type 1, and false for type 0.
    /// </summary>
    public virtual bool gg(BI node) {
      return gl(node) || gs(node);
    }

    public virtual void QV(Fz edge, int angle) {
      gl(edge).b(angle);
    }

    /// <summary>
    /// The double overload is used by PI, which keeps its angles as doubles. The offset is added
    /// before the value passes to JP.F and Bn.Fc.
    /// </summary>
    public virtual void QV(Fz edge, double angle) {
      gl(edge).b(Bn.Fc(JP.F(angle + roundingOffset, 95, 119)));
    }

    public virtual int go(Fz edge) {
      return gl(edge).d();
    }

    public virtual string gI(Fz edge) {
      return gl(edge).b();
    }

    public virtual void QU(Fz edge, string shape) {
      gl(edge).a(shape);
    }

    /// <summary>
    /// Wraps the single character into a one-character shape string.
    /// </summary>
    public virtual void QU(Fz edge, char shape) {
      char[] buffer = new char[1];
      buffer[0] = shape;
      char[] characters = buffer;
      
      gl(edge).a(new string(characters));
    }

    public virtual void QU(Fz edge, Fta direction) {
      gl(edge).a(nc.g<object>(direction, 'Ȭ', 577));
    }

    /// <summary>
    /// Writes the reversed shape of this edge onto its reverse edge. A null shape is copied as
    /// null, so the pair stays consistent.
    /// </summary>
    public virtual void gF(Fz edge) {
      Fz reverse = gp(edge);
      string shape = gI(edge);
      if (shape == null) {
        QU(reverse, (string )null);
        return ;
      }
      
      
      QU(reverse, rN(shape));
    }

    /// <summary>
    /// Builds a new string from the last entry to the first, applying d() to each parsed direction.
    /// For entries p then q, the result is d(q) followed by d(p).
    /// </summary>
    public static string rN(string shape)
    {
      StringBuilder builder = new StringBuilder();
      
      for (int i = Jt.K<string>(shape, 374, 262) - 1; i >= 0; i--)
      {
        
        Fta direction = Fta.i((shape[i]));
        
        direction = direction.d();
        builder.Append(direction);
      }
      
      
      return builder.ToString();
    }

    public virtual void M(BG descriptions, Fz startEdge, Fta startDirection)
    {
      // Both arrays are indexed by face number. entryEdges holds the edge from which a face's
      // boundary walk starts, and done marks faces whose boundary already has shapes.
      bool[] done = new bool[E()];
      Fz[] entryEdges = new Fz[E()];
      
      Ftn faceIndex = PP();
      int index = 0;
      FtK faces = Y();
      while (faces.g) {
        FtY face = faces.hd();
        faceIndex.QZ(face, index);
        entryEdges[index] = null;
        done[index] = false;
        index++;
        faces.x();
      }
      
      // startEdge itself receives startDirection. The face holding the reverse of startEdge is
      // seeded as the first face to walk, with start as its entry edge.
      FtK faceCursor = Y();
      Fz start = gp(startEdge);
      FtY current = L(start);
      QU(gp(start), nc.g<object>(startDirection, 'Ɣ', 505));
      entryEdges[faceIndex.G(current)] = start;
      int processed = 0;
      // Each outer pass finishes exactly one face, so the loop ends after E() faces. A face that
      // never gets an entry edge keeps the search loop below cycling.
      while (processed < E())
      {
        // Cycles through the faces, wrapping around at the end, until one is found that is not
        // done but already has an entry edge.
        while (done[faceIndex.G(current)] || entryEdges[faceIndex.G(current)] == null)
        {
          faceCursor.x();
          if (!faceCursor.g) {
            faceCursor = Y();
          }
          current = faceCursor.hd();
        }
        
        Fz first = entryEdges[faceIndex.G(current)];
        // The walk begins facing opposite to the first entry of the entry edge's reverse shape.
        Fta direction = Fta.i(YY.iM.v<string>(gI(gp(first)), 0, 415, 466));
        direction = direction.d();
        BF cursor = current.Y();
        // Positions the cursor on the entry edge. The do-loop then advances with dI, so first is
        // the last edge shaped and ends the walk.
        while ((object) cursor.J != (object) first)
        {
          cursor.x();
        }
        
        Fz edge;
        do
        {
          cursor.dI();
          edge = cursor.J;
          // heading is d() of the incoming direction, turned by the edge's angle through gV.
          Fta heading = direction;
          heading = heading.d();
          heading = heading.gV(go(edge));
          string description = (string) descriptions.t(edge);
          string shape;
          // An empty description gives a one-entry shape. Otherwise the shape has one more entry
          // than the description: the first entry is the heading, and then each character adds the
          // heading after turning it with h() for '<' and c() for '>'.
          if (Jt.K<string>(description, 975, 959) <= 0)
          {
            shape = nc.g<object>(heading, 'α', 988);
          }
          else
          {
            StringBuilder builder = new StringBuilder(nc.g<object>(heading, 'Ƕ', 411));
            for (int i = 0; i < description.Length; i++)
            {
              if (description[i] == '<') {
                heading = heading.h();
              }
              if (YY.iM.v<string>(description, i, 800, 877) == '>') {
                heading = heading.c();
              }
              Bx.G<StringBuilder, string>(builder, nc.g<object>(heading, 'ʷ', 730), 32, 'a');
            }
            shape = nc.g<object>(builder, '¨', 197);
          }
          QU(edge, shape);
          // The reverse edge becomes the entry edge of the face on its side, which spreads the
          // walk to neighbouring faces. Later writes overwrite earlier entries for faces not yet
          // done.
          entryEdges[faceIndex.G(L(gp(edge)))] = gp(edge);
          // The last shape entry becomes the incoming direction for the next edge on the boundary.
          direction = Fta.i(YY.iM.v<string>(shape, Jt.K<string>(shape, 554, 602) - 1, 611, 558));
        } while ((object) edge != (object) first);
        
        done[faceIndex.G(current)] = true;
        processed++;
      }
      
      // The face map taken from PP is passed back to the embedding once all faces are finished.
      a(faceIndex);
    }

    /// <summary>
    /// Counts the node's Qu edges by the direction index O() of their first shape entry, using four
    /// slots.
    /// </summary>
    public virtual int[] gn(BI node)
    {
      int[] counts = new int[4];
      
      BF edges = node.Qu();
      while (edges.g) {
        Fz edge = edges.J;
        
        Fta direction = Fta.i(YY.iM.v<string>(gI(edge), 0, 583, 522));
        counts[direction.O()]++;
        edges.x();
      }
      
      return counts;
    }

    /// <summary>
    /// Rows are the direction index of the edge's first shape entry. Column 1 counts edges whose
    /// target has type 0 or 1. Column 0 counts edges whose reverse edge has angle 1, and column 2
    /// those whose reverse edge has angle 3. Any other edge is only reported through Bh.C and not
    /// counted.
    /// </summary>
    public virtual int[][] gI(BI node)
    {
      int[][] counts = new int[4][];
      counts[0] = new int[3];
      counts[1] = new int[3];
      counts[2] = new int[3];
      counts[3] = new int[3];
      
      BF edges = node.Qu();
      while (edges.g)
      {
        Fz edge = edges.J;
        
        Fta direction = Fta.i(YY.iM.v<string>(gI(edge), 0, 262, 331));
        
        if (gF(edge.y) || gs(edge.y))
        {
          counts[direction.O()][1]++;
        }
        else if (go(gp(edge)) == 1)
        {
          counts[direction.O()][0]++;
        }
        else if (go(gp(edge)) == 3)
        {
          counts[direction.O()][2]++;
        }
        else
        {
          Bh.C("Cannot classify edge : " + edge);
        }
        edges.x();
      }
      
      return counts;
    }

    public virtual int rr(Fz edge)
    {
      Fta direction = Fta.i(YY.iM.v<string>(gI(edge), 0, 832, 781));
      return direction.O();
    }

    public virtual Fta rB(Fz edge)
    {
      return Fta.i(YY.iM.v<string>(gI(edge), 0, 823, 890));
    }

    public virtual int gg(Fz edge) {
      dwz data = gl(edge);
      return data.e();
    }
    
    public virtual bool gn(Fz edge)
    {
      dwz data = gl(edge);
      // number starts at int.MinValue, so this tells whether QU(Fz, int) has ever set it.
      return data.e() != (-2147483647 - 1);
    }

    public virtual void QU(Fz edge, int value) {
      dwz data = gl(edge);
      data.a(value);
    }

    public virtual double gk(Fz edge) {
      dwz data = gl(edge);
      return data.c();
    }

    public virtual void QU(Fz edge, double value) {
      dwz data = gl(edge);
      data.a(value);
    }

    /// <summary>
    /// Y and W are plain integer slots on the edge record, with no checks applied.
    /// </summary>
    public virtual void S(Fz edge, int value) {
      gl(edge).Y = value;
    }

    public virtual void K(Fz edge, int value) {
      gl(edge).W = value;
    }

    public virtual int rS(Fz edge) {
      return gl(edge).Y;
    }

    public virtual int re(Fz edge) {
      return gl(edge).W;
    }

    public virtual void a(Ftv item) {
      attachedItems.Add(item);
    }

    public virtual Fc i() {
      return attachedItems.E();
    }

    /// <summary>
    /// Requires the embedding to be a Fan, or the cast throws. The shape must be a single entry.
    /// Every part keeps the edge's direction, and its reverse gets the opposite direction.
    /// </summary>
    public virtual Bv N(Fz edge, int count)
    {
      Fan extended = (Fan) o();
      if (Jt.K<string>(gI(edge), 392, 504) != 1)
      {
        throw new System.Exception("Shape not simple: " + gI(edge));
      }
      
      Fta direction = rB(edge);
      Fta opposite = direction.d();
      int angle = go(edge);
      int reverseAngle = go(gp(edge));
      // The Fan splits the edge. Only the part that starts at the original source keeps the
      // original angle, and only the part ending at the original target keeps the reverse angle.
      // Every other end gets angle 2.
      Bv parts = extended.tU(edge, count);
      BF cursor = parts.O();
      while (cursor.g)
      {
        Fz part = cursor.J;
        
        QU(part, direction);
        QU(gp(part), opposite);
        if ((object) part.y == (object) edge.y)
        {
          QV(gp(part), reverseAngle);
        }
        else
        {
          QV(gp(part), 2);
        }
        
        // Angle 2 on both sides of each new node keeps the face rule checked by PN. For example,
        // an inner face of k edges needs 2k-4. Splitting one edge adds one edge, so it needs 2
        // more, and it gains exactly one angle of 2.
        if ((object) part.X == (object) edge.X)
        {
          QV(part, angle);
        }
        else
        {
          QV(part, 2);
        }
        
        // Nodes created by the split are set to type 0.
        if ((object) part.y != (object) edge.y) {
          gx(part.y);
        }
        cursor.x();
      }
      
      return parts;
    }


    /// <summary>
    /// Throws when embedding.GM reports the edge. A single-entry shape needs no split and returns
    /// at once.
    /// </summary>
    public virtual void ra(Fz edge)
    {
      if (embedding.GM(edge))
      {
        throw new System.ArgumentException("Edge: " + edge + " is inserted !");
      }
      
      string shape = gI(edge);
      if (Jt.K<string>(shape, 373, 261) == 1)
      {
        return ;
      }
      
      Fz reverse = gp(edge);
      string reverseShape = gI(reverse);
      Fan extended = (Fan) o();
      // Asks the Fan for shape-length minus one subdivisions. segment counts the parts in order
      // and indexes the shape with it.
      Bv parts = extended.tU(edge, Jt.K<string>(shape, 182, 198) - 1);
      int segment = 0;
      BF cursor = parts.O();
      while (cursor.g)
      {
        Fz part = cursor.J;
        Fz reversePart = gp(part);
        BI bend = part.y;
        
        // The first part keeps the edge's own angle. Later parts get the angle that Fta.C derives
        // from the index difference between the previous and the current shape entry.
        if (segment == 0)
        {
          QV(part, go(edge));
        }
        else
        {
          int previous = Fta.i(YY.iM.v<string>(shape, segment - 1, 203, 134)).O();
          int next = Fta.i(YY.iM.v<string>(shape, segment, 84, 25)).O();
          
          QV(part, Fta.C(previous - next).O());
        }
        
        // The last reverse part keeps the reverse edge's angle. Earlier ones read the reverse
        // shape from its end: for a shape of length 3 at segment 0, positions 1 and 2 are used.
        if (segment == Jt.K<string>(shape, 874, 794) - 1)
        {
          QV(reversePart, go(reverse));
        }
        else
        {
          int reversePrevious = Fta.i(reverseShape[reverseShape.Length - segment - 2]).O();
          int reverseNext = Fta.i(reverseShape[reverseShape.Length - segment - 1]).O();
          
          QV(reversePart, Fta.C(reversePrevious - reverseNext).O());
          // The node at each inner part boundary becomes type 2 and is passed to the Fan's Ik.
          gp(bend);
          extended.Ik(bend);
        }
        
        // The entry '+' leaves a part's shape as it was. Any other entry becomes that part's
        // one-character shape, and the reverse part mirrors it from the end of the reverse shape.
        if (YY.iM.v<string>(shape, segment, 529, 604) != '+')
        {
          QU(part, YY.iM.v<string>(shape, segment, 249, 180));
        }
        
        if (YY.iM.v<string>(reverseShape, Jt.K<string>(reverseShape, 565, 581) - segment - 1, 630, 571) != '+')
        {
          QU(reversePart, YY.iM.v<string>(reverseShape, Jt.K<string>(reverseShape, 525, 637) - segment - 1, 33, 108));
        }
        segment++;
        cursor.x();
      }
    }

    /// <summary>
    /// Requires a Fan. Only type-2 nodes whose first two Qu edges pass the gV test on the opposite
    /// of the first direction are merged.
    /// </summary>
    public virtual void PI()
    {
      zaldaNia.jalsaTro.Algorithms.Graph graph = p();
      Fan extended = (Fan) o();
      Bt nodes = graph.Ya();
      while (nodes.g)
      {
        BI node = nodes.X;
        if (!gl(node)) {
          nodes.x();
          continue;
        }
        
        BF edges = node.Qu();
        Fz first = edges.J;
        edges.x();
        Fz second = edges.J;
        if (!(rB(first).d().gV(rB(second)))) {
          nodes.x();
          continue;
        }
        Fz firstReverse = extended.Gn(first);
        Fz secondReverse = extended.Gn(second);
        // The merged shape joins the first reverse shape with Bn.O of the second shape through
        // FnW.k.
        string shape = gI(firstReverse);
        shape = FnW.k<string, string>(shape, Bn.O(gI(second), 1), '®', 232);
        double firstAngle = go(firstReverse);
        double secondAngle = go(secondReverse);
        // Outer-face membership is read before IV removes the node, because the merge replaces the
        // faces' boundary edges.
        bool firstOnOuterFace = (object) extended.GG(first) == (object) extended.s();
        bool firstReverseOnOuterFace = (object) extended.GG(firstReverse) == (object) extended.s();
        Fz merged = extended.IV(node);
        Fz mergedReverse = extended.Gn(merged);
        // IV may return the merged edge in either orientation. Each branch gives the shape, the
        // angles and the outer-face choice to the matching side, and any other result throws.
        if ((object) merged.X == (object) firstReverse.X && (object) merged.y == (object) second.y)
        {
          QU(merged, shape);
          gF(merged);
          QV(merged, firstAngle);
          QV(mergedReverse, secondAngle);
          if (firstReverseOnOuterFace) {
            extended.d(extended.GG(merged));
          }
          if (firstOnOuterFace) {
            extended.d(extended.GG(mergedReverse));
          }
          // For a WW graph, the merged edge also takes the end point of the first reverse edge and
          // the end point of the second edge.
          if (graph is WW)
          {
            ((WW) graph).P(merged, ((WW) graph).rt(firstReverse));
            ((WW) graph).L(merged, ((WW) graph).ra(second));
            ((WW) graph).n(merged, BM.h);
          }
        }
        else if ((object) merged.X == (object) secondReverse.X && (object) merged.y == (object) first.y)
        {
          QU(mergedReverse, shape);
          gF(mergedReverse);
          QV(merged, secondAngle);
          QV(mergedReverse, firstAngle);
          if (firstOnOuterFace) {
            extended.d(extended.GG(merged));
          }
          if (firstReverseOnOuterFace) {
            extended.d(extended.GG(mergedReverse));
          }
          if (graph is WW)
          {
            ((WW) graph).P(merged, ((WW) graph).rt(secondReverse));
            ((WW) graph).L(merged, ((WW) graph).ra(first));
            ((WW) graph).n(merged, BM.h);
          }
        }
        else
        {
          throw new System.Exception("Error in remove 180 degree bends");
        }
        nodes.x();
      }
      
      extended.f();
    }

    /// <summary>
    /// Requires the graph to be WW and the embedding to be a Fan. Every type-2 node is merged, with
    /// geometry instead of shapes.
    /// </summary>
    public virtual void PA()
    {
      WW graph = (WW) p();
      Fan extended = (Fan) o();
      Bt nodes = graph.Ya();
      while (nodes.g)
      {
        BI node = nodes.X;
        if (gl(node)) {
          
          BF edges = node.Qu();
          Fz first = edges.J;
          edges.x();
          Fz second = edges.J;
          Fz firstReverse = extended.Gn(first);
          Fz secondReverse = extended.Gn(second);
          Ft sourcePoint = graph.rt(firstReverse);
          Ft targetPoint = graph.ra(second);
          Ft bendPoint = graph.u(node);
          // The new point list is the first reverse edge's points, then the removed node's
          // location u(node), then the second edge's points.
          Fo points = graph.rl(firstReverse);
          points.Add(bendPoint);
          points.xR(graph.rl(second));
          Fz merged = extended.IV(node);
          Fz mergedReverse = extended.Gn(merged);
          // The points go to whichever orientation of the merged edge runs from the first reverse
          // edge's source to the second edge's target. tL.K then receives the other orientation
          // first.
          if ((object) merged.X == (object) firstReverse.X && (object) merged.y == (object) second.y)
          {
            graph.P(merged, sourcePoint);
            graph.L(merged, targetPoint);
            graph.n(merged, points);
            tL.K(graph, mergedReverse, merged);
          }
          else if ((object) merged.X == (object) secondReverse.X && (object) merged.y == (object) first.y)
          {
            graph.P(mergedReverse, sourcePoint);
            graph.L(mergedReverse, targetPoint);
            graph.n(mergedReverse, points);
            tL.K(graph, merged, mergedReverse);
          }
          else
          {
            throw new System.Exception("Error in remove bend");
          }
        }
        nodes.x();
      }
      extended.f();
    }

    /// <summary>
    /// Writes each node's edge shapes through Bh.C. When an edge leads into a type-2 node, the
    /// shape of the edge continuing out of that node is appended too.
    /// </summary>
    public virtual void PU()
    {
      Bt nodes = p().Ya();
      while (nodes.g)
      {
        BI node = nodes.X;
        Bh.C("node: " + node + " index: " + node.L);
        
        string text = string.Empty;
        BF edges = node.Qu();
        for (int i = 0; i < edges.f; i++)
        {
          Fz edge = edges.J;
          text = FnW.k<string, string>(text, gI(edge), 'ˑ', 663);
          BI opposite = edge.O(node);
          if (gl(opposite))
          {
            BF continuation = opposite.Qu();
            // Skips the continuation edge if it is just the way back along the same edge.
            if ((object) continuation.J == (object) gp(edge))
            {
              continuation.dI();
            }
            text = FnW.k<string, string>(text, gI(continuation.J), 'ǈ', 398);
          }
          text = FnW.k<string, string>(text, " , ", 'œ', 277);
          
          edges.dI();
        }
        
        Bh.C(FnW.k<string, string>("\t", text, 'Ǉ', 385));
        nodes.x();
      }
    }

    /// <summary>
    /// Throws unless every edge has a non-null shape with a single entry, which is the state that
    /// the split edges from ra and N produce.
    /// </summary>
    public virtual void Pj() {
      BF edges = p().YD();
      while (edges.g)
      {
        Fz edge = edges.J;
        if (gI(edge) == null)
        {
          throw new System.Exception("Null shape !");
        }
        
        if (Jt.K<string>(gI(edge), 153, 233) != 1)
        {
          throw new System.Exception("non-simple shape !");
        }
        edges.x();
      }
    }

    /// <summary>
    /// Expects single-entry shapes. For example, an inner face of 4 edges must sum to 2*4-4 = 4,
    /// such as four angles of 1, and as the outer face it must sum to 2*4+4 = 12.
    /// </summary>
    public virtual void PN() {
      Pj();
      FtK faces = Y();
      while (faces.g) {
        FtY face = faces.hd();
        int angleSum = 0;
        int edgeCount = 0;
        
        BF edges = face.Y();
        while (edges.g) {
          angleSum += go(edges.J);
          edgeCount++;
          edges.x();
        }
        
        if ((object) y() == (object) face)
        {
          if (angleSum != 2 * edgeCount + 4)
          {
            throw new System.Exception("Outer Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount + 4) + " ) !");
          }
          faces.x();
          continue;
        }
        
        if (angleSum != 2 * edgeCount - 4)
        {
          throw new System.Exception("Inner Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount - 4) + " ) !");
        }
        faces.x();
      }
    }

    /// <summary>
    /// Fails when the embedding's p() reports that the graph is not planar.
    /// </summary>
    public virtual void Pc()
    {
      if (!c())
      {
        throw new System.Exception("Graph is not planar !");
      }
    }

    /// <summary>
    /// Reads the angle of Fx applied to the reverse edge. Angle 1 gives true, angle 3 gives false,
    /// and any other value throws.
    /// </summary>
    protected virtual bool gW(Fz edge)
    {
      Fz previous = embedding.Fx(embedding.Gn(edge));
      
      int angle = go(previous);
      if (angle == 1)
      {
        return true;
      }
      
      if (angle == 3)
      {
        return false;
      }
      
      throw new System.Exception("Undefined Angle: " + angle);
    }

    /// <summary>
    /// True only when the edge runs from a type-0 node to a type-2 node, the next edge also ends at
    /// a type-2 node, the edge's angle is 0, gW holds for the next edge and gW fails for this one.
    /// </summary>
    protected virtual bool gx(Fz edge)
    {
      Fz next = embedding.Gt(edge);
      if (gF(edge.X))
      {
        if (gl(edge.y))
        {
          if (gl(next.y))
          {
            if (go(edge) == 0)
            {
              if (gW(next))
              {
                return !gW(edge);
              }
            }
          }
        }
      }
      
      return false;
    }

    public virtual bool[] PE()
    {
      // Marks are indexed by the edge's M field, in an array sized by p().Q.
      bool[] marked = new bool[p().Q];
      Bt nodes = p().Ya();
      while (nodes.g)
      {
        BI node = nodes.X;
        // First pass: around each type-0 node, an edge into a type-2 node is marked when a zero
        // angle before or after it meets the gW conditions, or when the neighbouring edge does not
        // end at a type-2 node.
        if (gF(node))
        {
          BF edges = node.Qu();
          while (edges.g)
          {
            Fz edge = edges.J;
            if (gl(edge.y))
            {
              Fz previous = embedding.Fx(edge);
              Fz next = embedding.Gt(edge);
              if (go(previous) == 0)
              {
                if (gl(previous.y))
                {
                  if (gW(previous) && gW(edge))
                  {
                    marked[edge.M] = true;
                  }
                }
                else
                {
                  marked[edge.M] = true;
                }
              }
              
              if (go(edge) == 0)
              {
                if (gl(next.y))
                {
                  if (!gW(next) && !gW(edge))
                  {
                    marked[edge.M] = true;
                  }
                }
                else
                {
                  marked[edge.M] = true;
                }
              }
            }
            edges.x();
          }
        }
        nodes.x();
      }
      
      // Second pass: each face is walked once around from a stopping edge. Every edge for which gx
      // holds marks either itself or the next edge, depending on whether the edge opposite is
      // already marked.
      FtK faces = embedding.G();
      while (faces.g)
      {
        FtY face = faces.hd();
        Fz stop = null;
        BF cursor = face.Y();
        while (cursor.g)
        {
          stop = cursor.J;
          // The stopping edge is the first edge that is not skipped. When every edge is skipped,
          // n() repositions the cursor and stop stays at the last edge seen.
          bool skip = gF(stop.X) ? gx(stop) : gF(stop.y);
          if (!skip)
          {
            break;
          }
          cursor.x();
        }
        
        if (cursor.g)
        {
          cursor.dI();
        }
        else
        {
          cursor.n();
        }
        
        while ((object) cursor.J != (object) stop)
        {
          Fz edge = cursor.J;
          Fz next = embedding.Gt(edge);
          if (gx(edge))
          {
            Fz opposite = embedding.Gn(embedding.Fx(embedding.Gn(next)));
            if (marked[opposite.M])
            {
              marked[edge.M] = true;
            }
            else
            {
              marked[next.M] = true;
            }
          }
          cursor.dI();
        }
        faces.x();
      }
      
      return marked;
    }

    /// <summary>
    /// Checks the marks from PE. Around a node, each of the four direction groups may hold at most
    /// one unmarked edge, and each type-2 node may touch at most one marked edge. Either failure
    /// throws.
    /// </summary>
    public virtual void Pg()
    {
      bool[] marked = PE();
      BR[] buckets = new BR[4];
      for (int i = 0; i < 4; i++)
      {
        buckets[i] = new BR();
      }
      
      Bt nodes = p().Ya();
      while (nodes.g)
      {
        BI node = nodes.X;
        for (int i = 0; i < 4; i++)
        {
          buckets[i].Clear();
        }
        
        BF edges = node.Qu();
        Fz first = null;
        // Nodes without any positive angle are left unchecked.
        while (edges.g)
        {
          if (go(edges.J) > 0)
          {
            first = edges.J;
            break;
          }
          edges.x();
        }
        
        if (first == null)
        {
          nodes.x();
          continue;
        }
        Fz edge = first;
        // Follows Fx from the first edge with a positive angle until it comes back, grouping edges
        // by rB(edge).G().
        do
        {
          edge = embedding.Fx(edge);
          buckets[rB(edge).G()].Add(edge);
        } while ((object) edge != (object) first);
        
        for (int direction = 0; direction < 4; direction++)
        {
          int unmarked = 0;
          for (int i = 0; i < buckets[direction].Count; i++)
          {
            Fz candidate = (Fz) buckets[direction].n(i);
            if (!marked[candidate.M])
            {
              if (unmarked > 0)
              {
                throw new System.Exception("More than one non Kandinsky edge !");
              }
              unmarked++;
            }
          }
        }
        nodes.x();
      }
      
      Bt bends = p().Ya();
      while (bends.g)
      {
        BI bend = bends.X;
        if (gl(bend))
        {
          int count = 0;
          BF adjacent = bend.QH();
          while (adjacent.g)
          {
            Fz edge = adjacent.J;
            if (marked[edge.M])
            {
              count++;
            }
            adjacent.x();
          }
          
          if (count > 1)
          {
            throw new System.Exception("Bend: " + bend + " is assigned to two zero-degree angles !");
          }
        }
        bends.x();
      }
    }

    /// <summary>
    /// Returns edgeData, and nodeData when it was created, to the graph. It only calls Qp on an
    /// embedding that this object created, so no accessor should run afterwards.
    /// </summary>
    public virtual void PS()
    {
      p().JP(edgeData);
      if (extendedEmbedding == null)
      {
        p().Jx(nodeData);
      }
      
      if (ownsEmbedding)
      {
        embedding.Qp();
      }
    }

    /// <summary>
    /// Adds shape length minus one for every edge from YD, then halves the total. For example, a
    /// pair of three-entry shapes contributes 2+2 = 4, which counts as 2.
    /// </summary>
    public virtual int q()
    {
      int count = 0;
      BF edges = p().YD();
      while (edges.g)
      {
        Fz edge = edges.J;
        count += Jt.K<string>(gI(edge), 63, 79) - 1;
        edges.x();
      }
      return count / 2;
    }

    /// <summary>
    /// Lists every Qu edge of every node with its shape, one per line.
    /// </summary>
    public virtual string u()
    {
      StringBuilder builder = new StringBuilder();
      Bt nodes = p().Ya();
      while (nodes.g)
      {
        BF edges = nodes.X.Qu();
        while (edges.g)
        {
          Fz edge = edges.J;
          builder.Append(edge + ": " + gI(edge) + "\n");
          edges.x();
        }
        nodes.x();
      }
      return builder.ToString();
    }

    /// <summary>
    /// Lists every edge from YD with its angle, one per line.
    /// </summary>
    public virtual string n()
    {
      StringBuilder builder = new StringBuilder();
      BF edges = p().YD();
      while (edges.g)
      {
        Fz edge = edges.J;
        builder.Append(edge + ": " + go(edge) + "\n");
        edges.x();
      }
      return builder.ToString();
    }

    /// <summary>
    /// Creates the node record on first access and stores it in nodeData. It is reached only when
    /// there is no Fan, since nodeData is null otherwise.
    /// </summary>
    protected virtual FWJ.dwN gk(BI node)
    {
      FWJ.dwN data = (FWJ.dwN) nodeData.t(node);
      if (data == null)
      {
        data = Px();
        nodeData.t(node, data);
      }
      return data;
    }

    protected virtual FWJ.dwN Px()
    {
      return new FWJ.dwN();
    }

    /// <summary>
    /// Creates the edge record on first access, so any edge can be read without setup: angle 0,
    /// shape null, number int.MinValue and weight 1.
    /// </summary>
    protected virtual FWJ.dwz gl(Fz edge)
    {
      FWJ.dwz data = (FWJ.dwz) edgeData.t(edge);
      if (data == null)
      {
        data = Qy();
        edgeData.t(edge, data);
      }
      return data;
    }

    protected virtual FWJ.dwz Qy()
    {
      return new FWJ.dwz(this);
    }

    /// <summary>
    /// Holds only the node type. It is left at 0 until QU(BI, int) writes it.
    /// </summary>
    public sealed class dwN {
      private int type;

      internal int Y() {
        return type;
      }

      internal void f(int value) {
        type = value;
      }

      public dwN() {
      }
    }

    public class dwz : Fan.dRl {
      private int angle;
      private string shape;
      internal int Y;
      internal int W;
      private readonly FWJ owner;
      /// <summary>
      /// int.MinValue marks the number as unset, which gn(Fz) checks.
      /// </summary>
      private int number = -2147483648;
      /// <summary>
      /// The weight defaults to 1 until QU(Fz, double) sets it.
      /// </summary>
      private double weight = 1d;

      internal dwz(FWJ representation) {
        owner = representation;
      }

      public virtual int d() {
        return angle;
      }

      public virtual void b(int value) {
        angle = value;
      }

      public virtual string b() {
        return shape;
      }

      public virtual void a(string value) {
        shape = value;
      }

      public virtual int e() {
        return number;
      }

      public virtual void a(int value) {
        number = value;
      }

      public virtual double c() {
        return weight;
      }

      public virtual void a(double value) {
        weight = value;
      }
    }
  }
}
