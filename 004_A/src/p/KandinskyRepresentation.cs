/*
 * Holds an orthogonal drawing description on top of a planar embedding. It stores a node type
 * (dummy 0, original 1, bend 2) for each node, and an angle, a shape string of direction
 * characters, a bound, a factor and two marks for each edge. Most face, reverse-edge and planarity
 * queries pass straight through to the wrapped embedding. When the embedding is a Gdb, node types
 * live in that embedding, and edges can be split, merged and rewritten. AssignShapes derives
 * shapes from angles and bend strings. The Check methods throw when angle sums, simple shapes or
 * the Kandinsky rules are violated. Release must be called last to free the graph maps.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace   p{

/// <summary> Kandinsky support. </summary>
internal partial class KandinskyRepresentation
{
  /// <summary>
  /// Per-node record used only when the embedding is not a Gdb. Its type starts at 0, so a node
  /// never set reads as a dummy node.
  /// </summary>
  public sealed class NodeInfo
  {
	  internal int GetNodeType()
	  {
		  return this.nodeType;
	  }

	  internal void SetNodeType(int value)
	  {
		  this.nodeType = value;
	  }

	private int nodeType;
	  public NodeInfo()
	  {
	  }
  }

  /// <summary>
  /// Per-edge record stored in edgeInfoMap. The one-letter accessors pair up as d/b(int) for the
  /// angle, b()/a(string) for the shape, e/a(int) for the bound and c/a(double) for the factor.
  /// </summary>
  public class EdgeInfo : Gdb.jfa
  {
	  private readonly KandinskyRepresentation owner;
	  public virtual int d()
	  {
		  return this.angle;
	  }

	  public virtual void b(int value)
	  {
		  this.angle = value;
	  }

	  public virtual string b()
	  {
		  return this.shape;
	  }

	  public virtual void a(string value)
	  {
		  this.shape = value;
	  }

	  public virtual int e()
	  {
		  return this.bound;
	  }

	  public virtual void a(int value)
	  {
		  this.bound = value;
	  }

	  public virtual double c()
	  {
		  return this.factor;
	  }

	  public virtual void a(double value)
	  {
		  this.factor = value;
	  }

	private int angle;
	private string shape;
	/// <summary>
	/// int.MinValue marks "no bound set"; HasBound tests exactly this value.
	/// </summary>
	private int bound = int.MinValue;

	/// <summary>
	/// Starts at 1.0 until SetFactor changes it.
	/// </summary>
	private double factor = 1.0;
	internal int firstMark;
	internal int secondMark;

	internal EdgeInfo(KandinskyRepresentation owner)
	{
		this.owner = owner;
	}
  }

  /// <summary>
  /// The wrapped embedding that every face and reverse-edge query delegates to.
  /// </summary>
  private Guc embedding;
  /// <summary>
  /// Same object as embedding when it is a Gdb, otherwise null; this null check decides where node
  /// types are stored.
  /// </summary>
  private Gdb extendedEmbedding;
  private WV edgeInfoMap;
  /// <summary>
  /// Created only when extendedEmbedding is null; Release frees it under the same condition.
  /// </summary>
  private WQ nodeInfoMap;

  private static double epsilon = 0.001;
  /// <summary>
  /// True only when the graph constructor built the embedding itself, so Release disposes of it.
  /// </summary>
  private bool ownsEmbedding = false;

  /// <summary>
  /// Wraps the graph in a new embedding and takes ownership of it.
  /// </summary>
  public KandinskyRepresentation(zaldaNia.jalsaTro.Algorithms.Graph graph) : this(new Guc(graph))
  {
	  this.ownsEmbedding = true;
  }

  public KandinskyRepresentation(Guc embedding)
  {
      this.embedding = embedding;
    // With a Gdb, node types go to the embedding, so no node map is allocated. The edge map is
    // allocated in both branches.
    if (this.embedding is Gdb)
    {
        this.extendedEmbedding = (Gdb)this.embedding;
        this.K = new Gd();
        this.edgeInfoMap = this.GetGraph().UV();
    }
    else
    {
        this.extendedEmbedding = null;
        this.nodeInfoMap = this.GetGraph().Uk();
        this.K = new Gd();
        this.edgeInfoMap = this.GetGraph().UV();
    }
  }

  public KandinskyRepresentation(Gdb embedding) : this((Guc) embedding)
  {
  }

  public virtual zaldaNia.jalsaTro.Algorithms.Graph GetGraph()
  {
    return this.embedding.k();
  }

  public virtual Guc GetEmbedding()
  {
    return this.embedding;
  }

  public virtual GZ GetReverseEdge(GZ edge)
  {
    return this.embedding.x(edge);
  }

  public virtual void SetReverseEdge(GZ edge, GZ reverse)
  {
    this.embedding.F(edge, reverse);
  }

  public virtual Gks GetFaces()
  {
    return this.embedding.P();
  }

  public virtual Gki GetOuterFace()
  {
    return this.embedding.s();
  }

  public virtual void SetOuterFace(Gki face)
  {
    this.embedding.d(face);
  }

  public virtual int GetFaceCount()
  {
    return this.embedding.E();
  }

  public virtual Gki GetFace(GZ edge)
  {
    return this.embedding.y(edge);
  }

  public virtual void CalculateFaces()
  {
    this.embedding.Q();
  }

  public virtual void ResetFaces()
  {
    this.embedding.L();
  }

  public virtual Gkb CreateFaceMap()
  {
    return this.embedding.y();
  }

  public virtual void DisposeFaceMap(Gkb faceMap)
  {
    this.embedding.a(faceMap);
  }

  public virtual bool IsPlanar()
  {
    return this.embedding.p();
  }

  public virtual void InsertEdge(GZ edge)
  {
    this.embedding.v(edge);
  }

  public virtual bool IsInserted(GZ edge)
  {
    return this.embedding.Z(edge);
  }

  /// <summary>
  /// Routes the type to the lazily created NodeInfo or to the Gdb, matching the choice made in the
  /// constructor.
  /// </summary>
  protected virtual void SetNodeType(Wc node, int type)
  {
    if (this.extendedEmbedding == null)
    {
      this.GetNodeInfo(node).SetNodeType(type);
    }
    else
    {
      this.extendedEmbedding.ig(node, type);
    }
  }

  protected virtual int GetNodeType(Wc node)
  {
    if (this.extendedEmbedding == null)
    {
      return this.GetNodeInfo(node).GetNodeType();
    }
    else
    {
      return this.extendedEmbedding.d(node);
    }
  }

  /// <summary>
  /// Does nothing unless the embedding is a Gdb. The three checks run in sequence and each one
  /// overwrites the previous one. A node that passes several checks therefore ends as bend over
  /// original over dummy.
  /// </summary>
  public virtual void InitNodeTypes()
  {
	  if (!(this.embedding is Gdb))
	  {
		  return;
	  }
	  Gdb extended = (Gdb) this.embedding;
    for (Wu nodes = this.GetGraph().Ug(); nodes.e; nodes.V())
    {
      Wc node = nodes.h;
      if (extended.NK(node))
      {
        this.SetDummyNode(node);
      }
      if (extended.NJ(node))
      {
        this.SetOriginalNode(node);
      }
      if (extended.Nf(node))
      {
        this.SetBendNode(node);
      }
    }
  }

  public virtual bool IsOriginalNode(Wc node)
  {
    return this.GetNodeType(node) == 1;
  }

  public virtual void SetOriginalNode(Wc node)
  {
    this.SetNodeType(node, 1);
  }

  public virtual bool IsDummyNode(Wc node)
  {
    return this.GetNodeType(node) == 0;
  }

  public virtual void SetDummyNode(Wc node)
  {
    this.SetNodeType(node, 0);
  }

  public virtual int GetOriginalNodeCount()
  {
    int count = 0;
    for (Wu nodes = this.GetGraph().Ug(); nodes.e; nodes.V())
    {
      if (this.IsOriginalNode(nodes.h))
      {
        count++;
      }
    }
    return count;
  }

  public virtual void SetBendNode(Wc node)
  {
    this.SetNodeType(node, 2);
  }

  public virtual bool IsBendNode(Wc node)
  {
    return this.GetNodeType(node) == 2;
  }

  public virtual bool IsBendOrOriginalNode(Wc node)
  {
    return this.IsBendNode(node) || this.IsOriginalNode(node);
  }

  public virtual void SetAngle(GZ edge, int angle)
  {
    this.GetEdgeInfo(edge).b(angle);
  }

  public virtual void SetAngle(GZ edge, double angle)
  {
    this.GetEdgeInfo(edge).b(We.Wj(bQ.v(angle + KandinskyRepresentation.epsilon, 703, 750)));
  }

  public virtual int GetAngle(GZ edge)
  {
    return this.GetEdgeInfo(edge).d();
  }

  /// <summary> get the edge shape </summary>
  public virtual string GetShape(GZ edge)
  {
    return this.GetEdgeInfo(edge).b();
  }

  /// <summary> set the edge shape </summary>
  public virtual void SetShape(GZ edge, string shape)
  {
    this.GetEdgeInfo(edge).a(shape);
  }

  /// <summary> set the edge shape </summary>
  public virtual void SetShape(GZ edge, char shape)
  {
    char[] chars = new char[]{shape};
      this.GetEdgeInfo(edge).a(new string(chars));
  }

  public virtual void SetShape(GZ edge, Gkf shape)
  {
    this.GetEdgeInfo(edge).a(shape.ToString());
  }

  /// <summary>
  /// Copies the shape to the reverse edge, reversed, or copies null when there is no shape.
  /// </summary>
  public virtual void SetReverseShape(GZ edge)
  {
    GZ reverse = this.GetReverseEdge(edge);
    string shape = this.GetShape(edge);
    if (shape == null)
    {
      this.SetShape(reverse, (string) null);
    }
    else
    {
      this.SetShape(reverse, KandinskyRepresentation.ReverseShape(shape));
    }
  }

  /// <summary>
  /// Walks the characters from last to first and maps each through Gkf.I then d(). For example, a
  /// three-character shape yields three characters in opposite order. A null shape throws.
  /// </summary>
  public static string ReverseShape(string shape)
  {
    System.Text.StringBuilder builder = new System.Text.StringBuilder();
    for (int i = shape.Length - 1; i >= 0; i--)
    {
      Gkf direction = Gkf.I(shape[i]);
      direction = direction.d();
      builder.Append(direction.ToString());
    }
    return builder.ToString();
  }

  /// <summary>
  /// Assigns shapes face by face, starting from the reverse of startEdge. Each face is entered
  /// through a recorded entry edge. While walking the face, each edge's angle turns the running
  /// direction, and its bend string from bendMap extends the shape. The edge's reverse becomes the
  /// entry edge of the neighbouring face. The loop ends once every face has been processed. bendMap
  /// needs a non-null string for every edge on the walked faces.
  /// </summary>
  public virtual void AssignShapes(WV bendMap, GZ startEdge, Gkf startDirection)
  {
    Gki face;
    // Arrays indexed by the face index stored in faceIndices, assigned in enumeration order.
    bool[] done = new bool[this.GetFaceCount()];
    GZ[] entryEdges = new GZ[this.GetFaceCount()];
    Gkb faceIndices = this.CreateFaceMap();
    int index = 0;
    {
      Gks faces = this.GetFaces();
      for (; faces.e; faces.V())
      {
        Gki listed = faces.hd();
        faceIndices.mC(listed, index);
        entryEdges[index] = null;
        done[index] = false;
        index++;
      }
    }
    Gks faceCursor = this.GetFaces();
    GZ entry = this.GetReverseEdge(startEdge);
    Gki startFace = this.GetFace(entry);
    // Seeds the start: the reverse of the entry edge gets startDirection, and this is the shape
    // the first face reads its direction from.
    this.SetShape(this.GetReverseEdge(entry), startDirection.ToString());
    entryEdges[faceIndices.U(startFace)] = entry;
    int handled = 0;
    face = startFace;
    while (handled < this.GetFaceCount())
    {
      // A face is processed only once some neighbour has given it an entry edge. Otherwise the
      // cursor moves on to the next face, wrapping around, until one is ready.
      if (!done[faceIndices.U(face)] && entryEdges[faceIndices.U(face)] != null)
      {
        GZ edge = entryEdges[faceIndices.U(face)];
        // The running direction comes from the first character of the entry's reverse shape,
        // mapped through d().
        Gkf direction = Gkf.I(this.GetShape(this.GetReverseEdge(edge))[0]);
        direction = direction.d();
        WG edges = face.k();
        // Positions the face cursor on the entry edge so that the walk starts right after it and
        // stops when it comes back around.
        while (edges.e != edge)
        {
          edges.V();
        }
        GZ last = edge;
        do
        {
          edges.lb();
          edge = edges.e;
          Gkf current = direction;
          current = current.d();
          // The direction is mapped through d() again and then turned by this edge's angle through
          // Yp.
          current = current.Yp(this.GetAngle(edge));
          string bends = (string) bendMap.g(edge);
          string shape;
          // An empty bend string gives a one-character shape. Otherwise '<' applies h() and '>'
          // applies c() before each extra character is appended. For example, "<>" gives three
          // characters: start, after h, after c.
          if (bends.Length <= 0)
          {
            shape = current.ToString();
          }
          else
          {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(current.ToString());
            for (int i = 0; i < bends.Length; i++)
            {
              if (bends[i] == '<')
              {
                current = current.h();
              }
              if (bends[i] == '>')
              {
                current = current.c();
              }
              builder.Append(current.ToString());
            }
            shape = builder.ToString();
          }
          this.SetShape(edge, shape);
          // Records the reverse edge as the entry edge of the face across this edge. This
          // overwrites any earlier entry, but done keeps faces from being walked twice.
          entryEdges[faceIndices.U(this.GetFace(this.GetReverseEdge(edge)))] = this.GetReverseEdge(edge);
          // The last character becomes the incoming direction for the next edge of the face.
          direction = Gkf.I(shape[shape.Length - 1]);
        } while (edge != last);
        done[faceIndices.U(face)] = true;
        handled++;
      }
      else
      {
        faceCursor.V();
        if (!faceCursor.e)
        {
          faceCursor = this.GetFaces();
        }
        face = faceCursor.hd();
      }
    }
    // The face map is released only here, so an exception thrown earlier leaves it allocated.
    this.DisposeFaceMap(faceIndices);
  }

  /// <summary>
  /// Counts a node's wk() edges by the index o() of their first shape character. Every edge needs a
  /// non-empty shape, and o() must be 0 to 3.
  /// </summary>
  public virtual int[] GetDirectionCounts(Wc node)
  {
    int[] counts = new int[4];
    {
        WG edges = node.wk();
        for (; ((GA)edges).e; edges.V())
        {
            GZ edge = edges.e;
            Gkf direction = Gkf.I(this.GetShape(edge)[0]);
            counts[direction.o()]++;
        }
    }
    return counts;
  }

  /// <summary>
  /// Fills a 4×3 table: row is the first direction index, column is 1 when edge.s is dummy or
  /// original, otherwise 0 for a reverse angle of 1 and 2 for a reverse angle of 3. Any other angle
  /// goes to Wd.B and is not counted.
  /// </summary>
  public virtual int[][] ClassifyEdges(Wc node)
  {
    int[][] counts = new int[4][];
    for (int i = 0; i < 4; i++)
    {
        counts[i] = new int[3];
    }
      WG edges = node.wk();
    for (;((GA)edges).e;edges.V())
    {
        GZ edge = edges.e;
        Gkf direction = Gkf.I(this.GetShape(edge)[0]);
      if (this.IsDummyNode(edge.s) || this.IsOriginalNode(edge.s))
      {
          counts[direction.o()][1]++;
      }
      else if (this.GetAngle(this.GetReverseEdge(edge)) == 1)
      {
          counts[direction.o()][0]++;
      }
      else if (this.GetAngle(this.GetReverseEdge(edge)) == 3)
      {
          counts[direction.o()][2]++;
      }
      else
      {
          Wd.B("Cannot classify edge : " + edge);
      }
    }
    return counts;
  }

  public virtual int GetFirstDirectionIndex(GZ edge)
  {
    Gkf direction = Gkf.I(this.GetShape(edge)[0]);
    return direction.o();
  }

  public virtual Gkf GetFirstDirection(GZ edge)
  {
    return Gkf.I(this.GetShape(edge)[0]);
  }

  public virtual int GetBound(GZ edge)
  {
    KandinskyRepresentation.EdgeInfo info = this.GetEdgeInfo(edge);
    return info.e();
  }

  /// <summary>
  /// True when SetBound has stored any value other than int.MinValue.
  /// </summary>
  public virtual bool HasBound(GZ edge)
  {
    KandinskyRepresentation.EdgeInfo info = this.GetEdgeInfo(edge);
    return !(info.e() == int.MinValue);
  }

  public virtual void SetBound(GZ edge, int bound)
  {
    KandinskyRepresentation.EdgeInfo info = this.GetEdgeInfo(edge);
    info.a(bound);
  }

  public virtual double GetFactor(GZ edge)
  {
    KandinskyRepresentation.EdgeInfo info = this.GetEdgeInfo(edge);
    return info.c();
  }

  public virtual void SetFactor(GZ edge, double factor)
  {
    KandinskyRepresentation.EdgeInfo info = this.GetEdgeInfo(edge);
    info.a(factor);
  }

  public virtual void SetFirstMark(GZ edge, int value)
  {
    this.GetEdgeInfo(edge).firstMark = value;
  }

  public virtual void SetSecondMark(GZ edge, int value)
  {
    this.GetEdgeInfo(edge).secondMark = value;
  }

  public virtual int GetFirstMark(GZ edge)
  {
    return this.GetEdgeInfo(edge).firstMark;
  }

  public virtual int GetSecondMark(GZ edge)
  {
    return this.GetEdgeInfo(edge).secondMark;
  }

  public virtual void AddEntry(Gkd entry)
  {
    this.K.Add(entry);
  }

  public virtual GA GetEntries()
  {
    return this.K.S();
  }

  /// <summary>
  /// Needs a Gdb embedding and a one-character shape; otherwise it throws. Each piece from ig keeps
  /// the edge's direction and its reverse. The original end angles stay on the pieces touching the
  /// old endpoints, and the new inner nodes become dummy nodes with angle 2 on both sides.
  /// </summary>
  public virtual Wf SplitEdge(GZ edge, int count)
  {
    Gdb extended = (Gdb) this.GetEmbedding();
    if (this.GetShape(edge).Length == 1)
    {
      Gkf direction = this.GetFirstDirection(edge);
      Gkf reverseDirection = direction.d();
      int angle = this.GetAngle(edge);
      int reverseAngle = this.GetAngle(this.GetReverseEdge(edge));
      Wf parts = extended.ig(edge, count);
      {
        WG segments = parts.I();
        for (; ((GA)segments).e; segments.V())
        {
          GZ segment = segments.e;
          this.SetShape(segment, direction);
          this.SetShape(this.GetReverseEdge(segment), reverseDirection);
          if (segment.s == edge.s)
          {
            this.SetAngle(this.GetReverseEdge(segment), reverseAngle);
          }
          else
          {
            // Angle 2 at each new node keeps the face checks valid: adding one edge and one angle
            // of 2 raises both sum and 2*count by 2.
            this.SetAngle(this.GetReverseEdge(segment), 2);
          }
          if (segment.X == edge.X)
          {
            this.SetAngle(segment, angle);
          }
          else
          {
            this.SetAngle(segment, 2);
          }
          if (segment.s != edge.s)
          {
            this.SetDummyNode(segment.s);
          }
        }
      }
      return parts;
    }
    throw new Exception("Shape not simple: " + this.GetShape(edge));
  }

  /// <summary>
  /// Throws if the edge is already inserted. A one-character shape is left alone. Otherwise ig
  /// splits the edge into shape.Length - 1 parts, and segment j takes shape[j] and the mirrored
  /// character of the reverse shape. The reverse shape must be at least as long as the shape.
  /// </summary>
  public virtual void SplitEdgeAtBends(GZ edge)
  {
    if (!this.embedding.Z(edge))
    {
      string shape = this.GetShape(edge);
      if (shape.Length != 1)
      {
        GZ reverse = this.GetReverseEdge(edge);
        string reverseShape = this.GetShape(reverse);
        Gdb extended = (Gdb) this.GetEmbedding();
        Wf parts = extended.ig(edge, shape.Length - 1);
        int j = 0;
        {
          WG segments = parts.I();
          for (; ((GA)segments).e; segments.V())
          {
            GZ segment = segments.e;
            GZ reverseSegment = this.GetReverseEdge(segment);
            Wc target = segment.s;
            // The first segment inherits the edge's own angle. Later ones get the turn between
            // consecutive shape characters, computed from the difference of their o() indices
            // through Gkf.x.
            if (j == 0)
            {
              this.SetAngle(segment, this.GetAngle(edge));
            }
            else
            {
              int previous = Gkf.I(shape[j - 1]).o();
              int current = Gkf.I(shape[j]).o();
              this.SetAngle(segment, Gkf.x(previous - current).o());
            }
            // The last reverse segment inherits the reverse edge's angle. Every other segment ends
            // at a new node, which is marked as a bend and passed to extended.Ne.
            if (j == shape.Length - 1)
            {
              this.SetAngle(reverseSegment, this.GetAngle(reverse));
            }
            else
            {
              int previous = Gkf.I(reverseShape[reverseShape.Length - j - 2]).o();
              int current = Gkf.I(reverseShape[reverseShape.Length - j - 1]).o();
              this.SetAngle(reverseSegment, Gkf.x(previous - current).o());
              this.SetBendNode(target);
              extended.Ne(target);
            }
            // A '+' character leaves that segment's shape unset.
            if (shape[j] != '+')
            {
              this.SetShape(segment, shape[j]);
            }
            if (reverseShape[reverseShape.Length - j - 1] != '+')
            {
              this.SetShape(reverseSegment, reverseShape[reverseShape.Length - j - 1]);
            }
            j++;
          }
        }
      }
    }
    else
    {
        throw new ArgumentException("Edge: " + edge + " is inserted !");
    }
  }

  /// <summary>
  /// For each bend node, it checks its first two wk() edges with d() and Yp. If they pass, it
  /// merges them through Np into one edge that joins the two shapes. The merged edge keeps the
  /// outer-face role and the outer angles of the two parts. On a WO graph, the end points are
  /// copied as well. Faces are recomputed at the end.
  /// </summary>
  public virtual void Remove180DegreeBends()
  {
    zaldaNia.jalsaTro.Algorithms.Graph graph = this.GetGraph();
    Gdb extended = (Gdb) this.GetEmbedding();
    for (Wu nodes = graph.Ug(); nodes.e; nodes.V())
    {
      Wc node = nodes.h;
      if (!this.IsBendNode(node))
      {
        continue;
      }
      WG edges = node.wk();
      GZ first = edges.e;
      edges.V();
      GZ second = edges.e;
      if (!this.GetFirstDirection(first).d().Yp(this.GetFirstDirection(second)))
      {
        continue;
      }
      GZ firstReverse = extended.x(first);
      GZ secondReverse = extended.x(second);
      string shape = this.GetShape(firstReverse);
      shape = GVi.N<string,string>(shape, We.G(this.GetShape(second), 1), '\u0013',90);
      double firstAngle = this.GetAngle(firstReverse);
      double secondAngle = this.GetAngle(secondReverse);
      // These are captured before Np, because merging removes the faces these edges belong to.
      bool firstOuter = extended.y(first) == extended.s();
      bool reverseOuter = extended.y(firstReverse) == extended.s();
      GZ merged = extended.Np(node);
      GZ mergedReverse = extended.x(merged);
      // Np may return the merged edge in either orientation. The branch writes the shape on
      // whichever side runs from firstReverse's X to second's s, and any other result throws.
      if (merged.X == firstReverse.X && merged.s == second.s)
      {
        this.SetShape(merged, shape);
        this.SetReverseShape(merged);
        this.SetAngle(merged, firstAngle);
        this.SetAngle(mergedReverse, secondAngle);
        // If an old edge lay on the outer face, the face of the matching merged side is made the
        // outer face again.
        if (reverseOuter)
        {
            extended.d(extended.y(merged));
        }
        if (firstOuter)
        {
            extended.d(extended.y(mergedReverse));
        }
        if (graph is WO)
        {
            WO layoutGraph = (WO) graph;
            layoutGraph.t(merged, layoutGraph.fW(firstReverse));
            layoutGraph.A(merged, layoutGraph.fS(second));
            layoutGraph.K(merged, Ws.er);
        }
      }
      else if (merged.X == secondReverse.X && merged.s == first.s)
      {
        this.SetShape(mergedReverse, shape);
        this.SetReverseShape(mergedReverse);
        this.SetAngle(merged, secondAngle);
        this.SetAngle(mergedReverse, firstAngle);
        if (firstOuter)
        {
            extended.d(extended.y(merged));
        }
        if (reverseOuter)
        {
            extended.d(extended.y(mergedReverse));
        }
        if (graph is WO)
        {
            WO layoutGraph = (WO) graph;
            layoutGraph.t(merged, layoutGraph.fW(secondReverse));
            layoutGraph.A(merged, layoutGraph.fS(first));
            layoutGraph.K(merged, Ws.er);
        }
      }
      else
      {
        throw new Exception("Error in remove 180 degree bends");
      }
    }
    ((Guc)extended).Q();
  }

  /// <summary>
  /// Needs a WO graph and a Gdb embedding. For each bend node, the point list is firstReverse's
  /// points, then the node's centre, then second's points. It is placed on whichever side of the Np
  /// merge runs in the matching direction, and then Qk.K is called with the other side. Faces are
  /// recomputed afterwards.
  /// </summary>
  public virtual void RemoveBends()
  {
    WO graph = (WO) this.GetGraph();
    Gdb extended = (Gdb) this.GetEmbedding();
    for (Wu nodes = graph.Ug(); nodes.e; nodes.V())
    {
      Wc node = nodes.h;
      if (this.IsBendNode(node))
      {
        WG edges = node.wk();
        GZ first = edges.e;
        edges.V();
        GZ second = edges.e;
        GZ firstReverse = extended.x(first);
        GZ secondReverse = extended.x(second);
        GQ sourcePoint = graph.fW(firstReverse);
        GQ targetPoint = graph.fS(second);
        GQ center = graph.x(node);
        Gd points = graph.n(firstReverse);
        points.Add(center);
        points.L(graph.n(second));
        GZ merged = extended.Np(node);
        GZ mergedReverse = extended.x(merged);
        if (merged.X == firstReverse.X && merged.s == second.s)
        {
          graph.t(merged, sourcePoint);
          graph.A(merged, targetPoint);
          graph.K(merged, points);
          Qk.K(graph, mergedReverse, merged);
        }
        else if (merged.X == secondReverse.X && merged.s == first.s)
        {
          graph.t(mergedReverse, sourcePoint);
          graph.A(mergedReverse, targetPoint);
          graph.K(mergedReverse, points);
          Qk.K(graph, merged, mergedReverse);
        }
        else
        {
          throw new Exception("Error in remove bend");
        }
      }
    }
    ((Guc) extended).Q();
  }

  /// <summary>
  /// Every edge must have a non-null shape of exactly one character; otherwise it throws.
  /// </summary>
  public virtual void CheckSimpleShapes()
  {
    WG edges = this.GetGraph().Ue();
    for (; ((GA)edges).e; edges.V())
    {
      if (this.GetShape(edges.e) != null)
      {
        if (this.GetShape(edges.e).Length == 1)
        {
          continue;
        }
        else
        {
          throw new Exception("non-simple shape !");
        }
      }
      else
      {
        throw new Exception("Null shape !");
      }
    }
  }

  /// <summary>
  /// Inner faces must sum to 2*count - 4 and the outer face to 2*count + 4. For example, a
  /// four-edge inner face needs 4, so each angle is 1, while a four-edge outer face needs 12.
  /// </summary>
  public virtual void CheckAngleSums()
  {
    this.CheckSimpleShapes();
    for (Gks faces = this.GetFaces(); faces.e; faces.V())
    {
      Gki face = faces.hd();
      int sum = 0;
      int count = 0;
      {
        WG edges = face.k();
        for (; ((GA)edges).e; edges.V())
        {
          sum += this.GetAngle(edges.e);
          count++;
        }
      }
      if (face == this.GetOuterFace())
      {
        if (sum != 2 * count + 4)
        {
          throw new Exception(Gsy.jTf.Y(new object[]{"Outer Face ( ", face, " ) has wrong angle sum (", sum, " != ", 2 * count + 4, " ) !"}, 561, 578));
        }
      }
      else
      {
        if (sum != 2 * count - 4)
        {
          throw new Exception(Gsy.jTf.Y(new object[]{"Inner Face ( ", face, " ) has wrong angle sum (", sum, " != ", 2 * count - 4, " ) !"}, 793, 874));
        }
      }
    }
  }

  public virtual void CheckPlanarity()
  {
    if (!this.IsPlanar())
    {
      throw new Exception("Graph is not planar !");
    }
  }

  /// <summary>
  /// Reads the angle of WX applied to the edge's reverse: 1 gives true, 3 gives false, and any
  /// other value throws.
  /// </summary>
  protected virtual bool HasNinetyDegreeAngle(GZ edge)
  {
    GZ next = this.embedding.WX(this.embedding.x(edge));
    int angle = this.GetAngle(next);
    if (angle == 1)
    {
        return true;
    }
    else if (angle == 3)
    {
        return false;
    }
    throw new Exception("Undefined Angle: " + angle);
  }

  /// <summary>
  /// True only when edge.X is dummy, edge.s and next.s are bends, the edge's angle is 0, next
  /// passes HasNinetyDegreeAngle and the edge itself does not.
  /// </summary>
  protected virtual bool IsUBend(GZ edge)
  {
    GZ next = this.embedding.u(edge);
    if (this.IsDummyNode(edge.X))
    {
      if (this.IsBendNode(edge.s))
      {
        if (this.IsBendNode(next.s))
        {
          if (this.GetAngle(edge) == 0)
          {
            if (this.HasNinetyDegreeAngle(next))
            {
              return !this.HasNinetyDegreeAngle(edge);
            }
          }
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Walks around each node and groups its edges by the G() index of their first direction. Within
  /// one direction, at most one edge may lack a flag in the Tr() array indexed by edge.B. A second
  /// loop allows at most one flagged edge at each bend node.
  /// </summary>
  public virtual void CheckKandinskyProperty()
  {
    bool[] zeroAngleEdges = this.Tr();
    WX[] byDirection = new WX[4];
    {
      for (int i = 0; i < 4; i++)
      {
        byDirection[i] = new WX();
      }
    }
    for (Wu nodes = this.GetGraph().Ug(); nodes.e; nodes.V())
    {
      Wc node = nodes.h;
      for (int i = 0; i < 4; i++)
      {
        byDirection[i].Clear();
      }
      GZ start = null;
      {
        WG edges = node.wk();
        for (; ((GA)edges).e; edges.V())
        {
          if (this.GetAngle(edges.e) <= 0)
          {
            continue;
          }
          start = edges.e;
          break;
        }
      }
      if (start == null)
      {
        continue;
      }
      GZ current = start;
      // The walk around the node starts at an edge with a positive angle; a node without one
      // is skipped.
      do
      {
        current = this.embedding.WX(current);
        byDirection[this.GetFirstDirection(current).G()].Add(current);
      } while (current != start);
      for (int direction = 0; direction < 4; direction++)
      {
        int others = 0;
        for (int i = 0; i < byDirection[direction].get_Count(); i++)
        {
          GZ edge = (GZ) byDirection[direction].H(i);
          // Flagged edges are ignored, so any number of them can share a direction.
          if (zeroAngleEdges[edge.B])
          {
            continue;
          }
          if (others > 0)
          {
            throw new Exception("More than one non Kandinsky edge !");
          }
          others++;
        }
      }
    }
    for (Wu nodes = this.GetGraph().Ug(); nodes.e; nodes.V())
    {
      Wc bend = nodes.h;
      if (!this.IsBendNode(bend))
      {
        continue;
      }
      int count = 0;
      for (WG edges = bend.o(); ((GA)edges).e; edges.V())
      {
        GZ edge = edges.e;
        if (zeroAngleEdges[edge.B])
        {
          count++;
        }
      }
      if (count > 1)
      {
        throw new Exception("Bend: " + bend + " is assigned to two zero-degree angles !");
      }
    }
  }

   /// <summary>
   /// Frees the edge map, the node map only when it was created, and the embedding only when this
   /// object built it. Nothing may be used after this call.
   /// </summary>
   public virtual void Release()
  {
    this.GetGraph().UY(this.edgeInfoMap);
    if (this.extendedEmbedding == null)
    {
      this.GetGraph().Uj(this.nodeInfoMap);
    }
    if (this.ownsEmbedding)
    {
      this.embedding.ql();
    }
  }

  /// <summary>
  /// Sums shape length minus one over all edges and halves the total. For example, an edge and its
  /// reverse with three characters each give 2 + 2 = 4, and halving gives 2. Every edge needs a
  /// non-null shape.
  /// </summary>
  public virtual int GetBendCount()
  {
    int count = 0;
    {
        WG edges = this.GetGraph().Ue();
        for (; ((GA)edges).e; edges.V())
        {
            GZ edge = edges.e;
            count = count + this.GetShape(edge).Length - 1;
        }
    }
    return count / 2;
  }

  /// <summary>
  /// Builds one line per node-edge pair from wk(), in node order.
  /// </summary>
  public virtual string GetShapeString()
  {
    System.Text.StringBuilder builder = new System.Text.StringBuilder();
    {
        Wu nodes = this.GetGraph().Ug();
        for (; nodes.e; nodes.V())
        {
            {
                WG edges = nodes.h.wk();
                for (; ((GA)edges).e; edges.V())
                {
                    GZ edge = edges.e;
                    object[] parts = new object[]{edge, ": ", this.GetShape(edge), "\n"};
                    GQt.l(builder, Gsy.jTf.Y(parts, 311, 324), 783, 816);
                }
            }
        }
    }
    return builder.ToString();
  }

  public virtual string GetAngleString()
  {
    System.Text.StringBuilder builder = new System.Text.StringBuilder();
    {
        WG edges = this.GetGraph().Ue();
        for (; ((GA)edges).e; edges.V())
        {
            GZ edge = edges.e;
            object[] parts = new object[]{edge, ": ", this.GetAngle(edge), "\n"};
            GQt.l(builder, Gsy.jTf.Y(parts, 801, 850), 724, 747);
        }
    }
    return builder.ToString();
  }

  /// <summary>
  /// Creates the NodeInfo on first access. It is valid only when nodeInfoMap exists, which is the
  /// only case where SetNodeType and GetNodeType call it.
  /// </summary>
  protected virtual KandinskyRepresentation.NodeInfo GetNodeInfo(Wc node)
  {
    KandinskyRepresentation.NodeInfo info = (KandinskyRepresentation.NodeInfo) this.nodeInfoMap.g(node);
    if (info == null)
    {
      info = this.CreateNodeInfo();
      this.nodeInfoMap.V(node, info);
    }
    return info;
  }

  protected virtual KandinskyRepresentation.NodeInfo CreateNodeInfo()
  {
    return new KandinskyRepresentation.NodeInfo();
  }

  /// <summary>
  /// Creates the EdgeInfo on first access, so getters on an untouched edge return the defaults:
  /// angle 0, null shape, no bound, factor 1.0.
  /// </summary>
  protected virtual KandinskyRepresentation.EdgeInfo GetEdgeInfo(GZ edge)
  {
    KandinskyRepresentation.EdgeInfo info = (KandinskyRepresentation.EdgeInfo) this.edgeInfoMap.g(edge);
    if (info == null)
    {
      info = this.CreateEdgeInfo();
      this.edgeInfoMap.V(edge, info);
    }
    return info;
  }

  /// <summary>
  /// Virtual so a subclass can supply its own EdgeInfo; GetEdgeInfo stores whatever it returns.
  /// </summary>
  protected virtual KandinskyRepresentation.EdgeInfo CreateEdgeInfo()
  {
    return new KandinskyRepresentation.EdgeInfo(this);
  }
}
}
