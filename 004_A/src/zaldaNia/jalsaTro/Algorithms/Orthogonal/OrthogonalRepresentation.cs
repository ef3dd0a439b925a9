/*
 * Keeps an orthogonal shape on top of a planar embedding. For each edge it stores an angle at its
 * source and a shape string of direction characters, plus a length, a weight and two integer
 * marks, all in a lazily filled edge map. The wrapped PlanarInformation supplies faces, reverse
 * edges and the outer face. Node types (0 real, 1 dummy, 2 bend) go to a node map, or to the
 * SplittablePlanarInformation when one is given. AssignShapes derives shapes from angles and turn
 * strings by walking faces from a start edge; ExpandBends, SplitEdge, RemoveStraightBends and
 * RemoveBends change the graph through the splittable information while keeping shapes and angles
 * in step, and the Check methods throw on the first broken invariant.
 */
using System;
using System.Text;

namespace zaldaNia.jalsaTro.Algorithms.Orthogonal
{
    internal partial class OrthogonalRepresentation
    {
        /// <summary>
        /// Tolerance added before flooring in SetAngle(double), so a computed 0.9996 becomes 1
        /// instead of 0; a value more than this above an integer is still truncated down, so 1.5
        /// gives 1.
        /// </summary>
        private static double epsilon = 0.001;

        private PlanarInformation planarInformation;
        /// <summary>
        /// Same object as planarInformation when that one is splittable, otherwise null; the null
        /// case decides that node types live in nodeData and that Dispose releases nodeData.
        /// </summary>
        private SplittablePlanarInformation splittableInformation;
        /// <summary>
        /// Per-edge EdgeInfo records, created on first access by GetEdgeInfo.
        /// </summary>
        private IEdgeMap edgeData;
        /// <summary>
        /// Per-node NodeInfo records; only created, and only read, when splittableInformation is
        /// null.
        /// </summary>
        private INodeMap nodeData;
        /// <summary>
        /// True only after the Graph constructor, which built the planar information itself;
        /// Dispose disposes it only in that case.
        /// </summary>
        private bool ownsPlanarInformation;

        /// <summary>
        /// Builds its own PlanarInformation for the graph and therefore takes over disposing it.
        /// </summary>
        public OrthogonalRepresentation(Graph graph) : this(new PlanarInformation(graph))
        {
            ownsPlanarInformation = true;
        }

        public OrthogonalRepresentation(PlanarInformation planarInformation)
        {
            // Must be assigned before the map creation below, because the Graph property reads it.
            this.planarInformation = planarInformation;
            // With splittable information the node types are stored there, so no node map is
            // created.
            if (this.planarInformation is SplittablePlanarInformation)
            {
                splittableInformation = (SplittablePlanarInformation)this.planarInformation;
            }
            else
            {
                splittableInformation = null;
                nodeData = Graph.CreateNodeMap();
            }
            // Listener list filled by AddListener and exposed through the Listeners cursor.
            listeners = new YList();
            edgeData = Graph.CreateEdgeMap();
        }

        /// <summary>
        /// Routes through the general constructor, whose runtime type test still detects the
        /// splittable case.
        /// </summary>
        public OrthogonalRepresentation(SplittablePlanarInformation planarInformation)
            : this((PlanarInformation)planarInformation)
        {
        }

        public virtual Graph Graph
        {
            get { return planarInformation.Graph; }
        }

        public virtual PlanarInformation PlanarInformation
        {
            get { return planarInformation; }
        }

        public virtual Edge GetReverse(Edge edge)
        {
            return planarInformation.GetReverse(edge);
        }

        public virtual void SetReverse(Edge edge, Edge reverse)
        {
            planarInformation.SetReverse(edge, reverse);
        }

        public virtual IFaceCursor Faces()
        {
            return planarInformation.Faces();
        }

        public virtual Face OuterFace
        {
            get { return planarInformation.OuterFace; }
            set { planarInformation.OuterFace = value; }
        }

        public virtual int FaceCount()
        {
            return planarInformation.FaceCount();
        }

        public virtual Face GetFace(Edge edge)
        {
            return planarInformation.GetFace(edge);
        }

        public virtual void CalculateFaces()
        {
            planarInformation.CalculateFaces();
        }

        public virtual void InitializeFaces()
        {
            planarInformation.InitializeFaces();
        }

        public virtual IFaceMap GetFaceIndexMap()
        {
            return planarInformation.GetFaceIndexMap();
        }

        public virtual void SetFaceIndexMap(IFaceMap faceIndexMap)
        {
            planarInformation.SetFaceIndexMap(faceIndexMap);
        }

        public virtual bool IsPlanar
        {
            get { return planarInformation.IsPlanar; }
        }

        public virtual void InsertEdge(Edge edge)
        {
            planarInformation.InsertEdge(edge);
        }

        public virtual bool IsInsertedEdge(Edge edge)
        {
            return planarInformation.IsInsertedEdge(edge);
        }

        /// <summary>
        /// Type codes are 0 real, 1 dummy, 2 bend, as used by the Mark and Is methods below.
        /// Without splittable information the code is kept in a NodeInfo whose default 0 makes an
        /// untouched node count as real.
        /// </summary>
        protected virtual void SetNodeType(Node node, int type)
        {
            if (splittableInformation == null)
            {
                GetNodeInfo(node).SetNodeType(type);
                return;
            }
            splittableInformation.SetNodeType(node, type);
        }

        /// <summary>
        /// Without splittable information, reading a node that was never set creates and stores its
        /// NodeInfo as a side effect.
        /// </summary>
        protected virtual int GetNodeType(Node node)
        {
            if (splittableInformation == null)
            {
                return GetNodeInfo(node).GetNodeType();
            }
            return splittableInformation.GetNodeType(node);
        }

        /// <summary>
        /// Copies the splittable information's node classification into the node types and does
        /// nothing for plain planar information. Each test overwrites the type, so a node reported
        /// as more than one kind keeps the last one: bend wins over dummy, dummy over real.
        /// </summary>
        public virtual void InitializeNodeTypes()
        {
            if (!(planarInformation is SplittablePlanarInformation))
            {
                return;
            }
            SplittablePlanarInformation info = (SplittablePlanarInformation)planarInformation;
            for (INodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (info.IsOriginalNode(node))
                {
                    MarkAsRealNode(node);
                }
                if (info.IsDummyNode(node))
                {
                    MarkAsDummyNode(node);
                }
                if (info.IsBendNode(node))
                {
                    MarkAsBend(node);
                }
            }
        }

        public virtual bool IsDummyNode(Node node)
        {
            return GetNodeType(node) == 1;
        }

        public virtual void MarkAsDummyNode(Node node)
        {
            SetNodeType(node, 1);
        }

        public virtual bool IsRealNode(Node node)
        {
            return GetNodeType(node) == 0;
        }

        public virtual void MarkAsRealNode(Node node)
        {
            SetNodeType(node, 0);
        }

        /// <summary>
        /// Linear scan over all nodes; nothing is cached.
        /// </summary>
        public virtual int DummyNodeCount()
        {
            int count = 0;
            for (INodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                if (IsDummyNode(nc.Node))
                {
                    count++;
                }
            }
            return count;
        }

        public virtual void MarkAsBend(Node node)
        {
            SetNodeType(node, 2);
        }

        public virtual bool IsBend(Node node)
        {
            return GetNodeType(node) == 2;
        }

        public virtual bool IsBendOrDummy(Node node)
        {
            return IsBend(node) || IsDummyNode(node);
        }

        public virtual void SetAngle(Edge edge, int angle)
        {
            GetEdgeInfo(edge).Angle = angle;
        }

        /// <summary>
        /// Rounds a fractional angle down after adding epsilon; see that field for worked values.
        /// </summary>
        public virtual void SetAngle(Edge edge, double angle)
        {
            GetEdgeInfo(edge).Angle = (int)Math.Floor(angle + epsilon);
        }

        public virtual int GetAngle(Edge edge)
        {
            return GetEdgeInfo(edge).Angle;
        }

        public virtual string GetShape(Edge edge)
        {
            return GetEdgeInfo(edge).Shape;
        }

        public virtual void SetShape(Edge edge, string shape)
        {
            GetEdgeInfo(edge).Shape = shape;
        }

        /// <summary>
        /// Stores a one-character shape, that is, an edge segment with no bends.
        /// </summary>
        public virtual void SetShape(Edge edge, char direction)
        {
            GetEdgeInfo(edge).Shape = new string(new[] { direction });
        }

        public virtual void SetShape(Edge edge, Direction direction)
        {
            GetEdgeInfo(edge).Shape = direction.ToString();
        }

        /// <summary>
        /// Keeps the reverse edge's shape in step with this edge: a null shape is copied as null,
        /// otherwise the mirrored reversal from ReverseShape is stored.
        /// </summary>
        public virtual void UpdateReverseShape(Edge edge)
        {
            Edge reverse = GetReverse(edge);
            string shape = GetShape(edge);
            if (shape == null)
            {
                SetShape(reverse, (string)null);
                return;
            }
            SetShape(reverse, ReverseShape(shape));
        }

        /// <summary>
        /// Describes the same path walked from the other end: characters are taken last to first
        /// and each is mirrored, so a shape d1 d2 d3 becomes mirror(d3) mirror(d2) mirror(d1). A
        /// null shape throws because Length is read.
        /// </summary>
        public static string ReverseShape(string shape)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = shape.Length - 1; i >= 0; i--)
            {
                Direction direction = Direction.FromChar(shape[i]).Mirror();
                builder.Append(direction.ToString());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Derives every edge's shape from the angles and from turnMap, which must hold a non-null
        /// string for each edge. In that string '&lt;' turns left, '&gt;' turns right, and each
        /// character adds one more direction, so a turn string of length k yields a shape of length
        /// k + 1. startEdge gets startDirection as its shape.
        /// </summary>
        public virtual void AssignShapes(IEdgeMap turnMap, Edge startEdge, Direction startDirection)
        {
            // Both arrays are indexed by the position given to each face in the loop below, which
            // is also written into the face index map.
            bool[] finished = new bool[FaceCount()];
            Edge[] entryEdges = new Edge[FaceCount()];
            IFaceMap faceIndex = GetFaceIndexMap();
            int index = 0;
            for (IFaceCursor fc = Faces(); fc.Ok; fc.Next())
            {
                Face face = fc.Face;
                faceIndex.SetInt(face, index);
                entryEdges[index] = null;
                finished[index] = false;
                index++;
            }

            IFaceCursor faceCursor = Faces();
            // The reverse of startEdge serves as the entry into its face, so that face has a known
            // neighbouring direction and is processed first.
            Edge reverseStart = GetReverse(startEdge);
            Face startFace = GetFace(reverseStart);
            // Seeds startEdge (the reverse of its reverse) with startDirection, which the first
            // face reads back through the reverse of its entry.
            SetShape(GetReverse(reverseStart), startDirection.ToString());
            entryEdges[faceIndex.GetInt(startFace)] = reverseStart;
            int processed = 0;
            Face current = startFace;
            // A pass either processes one face or moves the face cursor on. The loop ends only
            // once every face has received an entry edge through a neighbouring face, so all faces
            // must be reachable from the start face across reverse edges.
            while (processed < FaceCount())
            {
                int currentIndex = faceIndex.GetInt(current);
                if (!finished[currentIndex] && entryEdges[currentIndex] != null)
                {
                    Edge entry = entryEdges[currentIndex];
                    // Mirroring the first direction of the reverse edge gives the direction in
                    // which entry arrives at its target, where the walk round this face continues.
                    Direction previous = Direction.FromChar(GetShape(GetReverse(entry))[0]).Mirror();
                    IEdgeCursor ec = current.GetEdgeCursor();
                    // entry always lies on this face, because it was recorded under the face of
                    // that very edge.
                    while (ec.Edge != entry)
                    {
                        ec.Next();
                    }
                    Edge edge;
                    // Visits each edge of the face once, starting after entry and ending with
                    // entry itself, so entry's shape is recomputed here too.
                    do
                    {
                        ec.CyclicNext();
                        edge = ec.Edge;
                        // Points back along the previous segment and rotates by this edge's angle
                        // at its source to get the edge's first direction.
                        Direction direction = previous.Mirror().Rotate(GetAngle(edge));
                        string turns = (string)turnMap.Get(edge);
                        string shape;
                        // Example: direction d with turns "<>" gives the shape d, left(d),
                        // right(left(d)); any character other than '<' or '>' repeats the current
                        // direction.
                        if (turns.Length > 0)
                        {
                            StringBuilder builder = new StringBuilder(direction.ToString());
                            for (int i = 0; i < turns.Length; i++)
                            {
                                if (turns[i] == '<')
                                {
                                    direction = direction.TurnLeft();
                                }
                                else if (turns[i] == '>')
                                {
                                    direction = direction.TurnRight();
                                }
                                builder.Append(direction.ToString());
                            }
                            shape = builder.ToString();
                        }
                        else
                        {
                            shape = direction.ToString();
                        }
                        SetShape(edge, shape);
                        // Hands the reverse edge to the face on the other side as its entry,
                        // overwriting any earlier one; a finished face never reads it again.
                        entryEdges[faceIndex.GetInt(GetFace(GetReverse(edge)))] = GetReverse(edge);
                        // The last direction of this shape is what the next edge of the face
                        // starts from.
                        previous = Direction.FromChar(shape[shape.Length - 1]);
                    }
                    while (edge != entry);
                    finished[currentIndex] = true;
                    processed++;
                }
                else
                {
                    // Advances cyclically, restarting from Faces() when the cursor runs past the
                    // last face.
                    faceCursor.Next();
                    if (!faceCursor.Ok)
                    {
                        faceCursor = Faces();
                    }
                    current = faceCursor.Face;
                }
            }
            // Stores the map holding this method's face numbering as the face index map.
            SetFaceIndexMap(faceIndex);
        }

        /// <summary>
        /// Counts out-edges by the first direction of their shapes, in the four slots given by
        /// Direction.ToIndex; every out-edge needs a non-empty shape.
        /// </summary>
        public virtual int[] CountOutDirections(Node node)
        {
            int[] counts = new int[4];
            for (IEdgeCursor ec = node.GetOutEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                Direction direction = Direction.FromChar(GetShape(edge)[0]);
                counts[direction.ToIndex()]++;
            }
            return counts;
        }

        /// <summary>
        /// For each first direction, counts out-edges in three slots. Slot 1 takes edges whose
        /// target is real or dummy. For other targets, slot 0 takes those where the reverse edge's
        /// angle is 1 and slot 2 those where it is 3. Any other angle is only logged and not
        /// counted.
        /// </summary>
        public virtual int[][] ClassifyOutEdges(Node node)
        {
            int[][] counts = new int[][] { new int[3], new int[3], new int[3], new int[3] };
            for (IEdgeCursor ec = node.GetOutEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                Direction direction = Direction.FromChar(GetShape(edge)[0]);
                if (IsRealNode(edge.Target) || IsDummyNode(edge.Target))
                {
                    counts[direction.ToIndex()][1]++;
                }
                else if (GetAngle(GetReverse(edge)) == 1)
                {
                    counts[direction.ToIndex()][0]++;
                }
                else if (GetAngle(GetReverse(edge)) == 3)
                {
                    counts[direction.ToIndex()][2]++;
                }
                else
                {
                    DebugLog.Warn("Cannot classify edge : " + edge);
                }
            }
            return counts;
        }

        public virtual int GetDirectionIndex(Edge edge)
        {
            Direction direction = Direction.FromChar(GetShape(edge)[0]);
            return direction.ToIndex();
        }

        public virtual Direction GetDirection(Edge edge)
        {
            return Direction.FromChar(GetShape(edge)[0]);
        }

        public virtual int GetLength(Edge edge)
        {
            EdgeInfo info = GetEdgeInfo(edge);
            return info.Length;
        }

        /// <summary>
        /// int.MinValue, the EdgeInfo default, marks a length that was never set.
        /// </summary>
        public virtual bool HasLength(Edge edge)
        {
            EdgeInfo info = GetEdgeInfo(edge);
            return info.Length != int.MinValue;
        }

        public virtual void SetLength(Edge edge, int length)
        {
            EdgeInfo info = GetEdgeInfo(edge);
            info.Length = length;
        }

        /// <summary>
        /// Defaults to 1 for edges whose weight was never set.
        /// </summary>
        public virtual double GetWeight(Edge edge)
        {
            EdgeInfo info = GetEdgeInfo(edge);
            return info.Weight;
        }

        public virtual void SetWeight(Edge edge, double weight)
        {
            EdgeInfo info = GetEdgeInfo(edge);
            info.Weight = weight;
        }

        /// <summary>
        /// Two free integer marks per edge, default 0; the code here only stores and returns them.
        /// </summary>
        public virtual void SetFirstMark(Edge edge, int mark)
        {
            GetEdgeInfo(edge).firstMark = mark;
        }

        public virtual void SetSecondMark(Edge edge, int mark)
        {
            GetEdgeInfo(edge).secondMark = mark;
        }

        public virtual int GetFirstMark(Edge edge)
        {
            return GetEdgeInfo(edge).firstMark;
        }

        public virtual int GetSecondMark(Edge edge)
        {
            return GetEdgeInfo(edge).secondMark;
        }

        public virtual void AddListener(RepresentationListener listener)
        {
            listeners.Add(listener);
        }

        public virtual ICursor Listeners
        {
            get { return listeners.Cursor(); }
        }

        /// <summary>
        /// Splits a bend-free edge through the splittable information and returns the parts; any
        /// other shape length throws. Every part keeps the original direction, and its reverse
        /// keeps the mirrored one. Angles at the original endpoints are copied from edge and its
        /// reverse. Each new intermediate node gets angle 2 on both sides, which adds up to the
        /// required 4 around a node of degree two.
        /// </summary>
        public virtual EdgeList SplitEdge(Edge edge, int count)
        {
            SplittablePlanarInformation info = (SplittablePlanarInformation)PlanarInformation;
            if (GetShape(edge).Length != 1)
            {
                throw new Exception("Shape not simple: " + GetShape(edge));
            }
            Direction direction = GetDirection(edge);
            Direction reverseDirection = direction.Mirror();
            // Angles are read before the split so they can be reapplied to the end parts.
            int sourceAngle = GetAngle(edge);
            int reverseAngle = GetAngle(GetReverse(edge));
            EdgeList parts = info.SplitEdge(edge, count);
            for (IEdgeCursor ec = parts.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge part = ec.Edge;
                SetShape(part, direction);
                SetShape(GetReverse(part), reverseDirection);
                if (part.Target == edge.Target)
                {
                    SetAngle(GetReverse(part), reverseAngle);
                }
                else
                {
                    SetAngle(GetReverse(part), 2);
                }
                if (part.Source == edge.Source)
                {
                    SetAngle(part, sourceAngle);
                }
                else
                {
                    SetAngle(part, 2);
                }
                // Only the nodes created by the split are typed as real; edge's own target keeps
                // its type.
                if (part.Target != edge.Target)
                {
                    MarkAsRealNode(part.Target);
                }
            }
            return parts;
        }

        /// <summary>
        /// Replaces an edge whose shape has k + 1 directions by k + 1 straight parts with a bend
        /// node between each pair. Each part takes one character of the shape, and its reverse the
        /// matching character of the reverse shape. Inserted edges throw, and a bend-free shape
        /// returns unchanged.
        /// </summary>
        public virtual void ExpandBends(Edge edge)
        {
            if (planarInformation.IsInsertedEdge(edge))
            {
                throw new ArgumentException(string.Concat("Edge: ", edge, " is inserted !"));
            }
            string shape = GetShape(edge);
            if (shape.Length == 1)
            {
                return;
            }
            Edge reverse = GetReverse(edge);
            string reverseShape = GetShape(reverse);
            SplittablePlanarInformation info = (SplittablePlanarInformation)PlanarInformation;
            // Asks for shape.Length - 1 new nodes; the loop takes shape[j] for part j, so it
            // relies on the parts arriving in order from edge's source.
            EdgeList parts = info.SplitEdge(edge, shape.Length - 1);
            int j = 0;
            for (IEdgeCursor ec = parts.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge part = ec.Edge;
                Edge partReverse = GetReverse(part);
                Node target = part.Target;
                // The first part starts at the original source and inherits edge's angle. Later
                // parts start at a new bend node, where the angle comes from the turn between the
                // previous and the current shape direction.
                if (j == 0)
                {
                    SetAngle(part, GetAngle(edge));
                }
                else
                {
                    int before = Direction.FromChar(shape[j - 1]).ToIndex();
                    int after = Direction.FromChar(shape[j]).ToIndex();
                    SetAngle(part, Direction.FromIndex(before - after).ToIndex());
                }
                if (j == shape.Length - 1)
                {
                    SetAngle(partReverse, GetAngle(reverse));
                }
                else
                {
                    // Part j matches reverseShape's character at Length - j - 1, because the
                    // reverse shape lists the segments from the other end; the turn at the part's
                    // target uses that character and the one before it.
                    int before = Direction.FromChar(reverseShape[reverseShape.Length - j - 2]).ToIndex();
                    int after = Direction.FromChar(reverseShape[reverseShape.Length - j - 1]).ToIndex();
                    SetAngle(partReverse, Direction.FromIndex(before - after).ToIndex());
                    // Every target except the last part's is a newly created node, so it is typed
                    // as a bend and registered with the splittable information.
                    MarkAsBend(target);
                    info.RegisterBendNode(target);
                }
                // For '+' characters the part keeps whatever shape its record already holds.
                if (shape[j] != '+')
                {
                    SetShape(part, shape[j]);
                }
                if (reverseShape[reverseShape.Length - j - 1] != '+')
                {
                    SetShape(partReverse, reverseShape[reverseShape.Length - j - 1]);
                }
                j++;
            }
        }

        /// <summary>
        /// Joins the two halves at every bend node whose path runs straight through, then
        /// recomputes faces. Only the first two out-edges of a bend node are read, so bend nodes
        /// are expected to have two.
        /// </summary>
        public virtual void RemoveStraightBends()
        {
            Graph graph = Graph;
            SplittablePlanarInformation info = (SplittablePlanarInformation)PlanarInformation;
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (!IsBend(node))
                {
                    continue;
                }
                IEdgeCursor ec = node.GetOutEdgeCursor();
                Edge first = ec.Edge;
                ec.Next();
                Edge second = ec.Edge;
                // Straight when second leaves in the mirror of first's direction; otherwise the
                // node is a real turn and is kept.
                if (!GetDirection(first).Mirror().Matches(GetDirection(second)))
                {
                    continue;
                }
                Edge firstReverse = info.GetReverse(first);
                Edge secondReverse = info.GetReverse(second);
                string shape = GetShape(firstReverse);
                // The incoming half's shape is followed by the outgoing half's shape without its
                // first character, which at a straight bend matches the incoming half's last
                // direction. Example: shapes d and d e give d e.
                shape = shape + GetShape(second).Substring(1);
                // Angles at the two far endpoints are read before RemoveBendNode so they can be
                // reapplied to the joined pair.
                double angle = GetAngle(firstReverse);
                double reverseAngle = GetAngle(secondReverse);
                // Outer-face membership is read before the join, since the faces recorded for the
                // halves are replaced; afterwards the outer face is moved to the face of the
                // joined edge on the matching side.
                bool firstOnOuterFace = info.GetFace(first) == info.OuterFace;
                bool reverseOnOuterFace = info.GetFace(firstReverse) == info.OuterFace;
                Edge joined = info.RemoveBendNode(node);
                Edge joinedReverse = info.GetReverse(joined);
                // The joined edge may come back in either orientation. Both branches make the
                // shape run from firstReverse's source to second's target, and any other endpoint
                // pair throws.
                if (joined.Source == firstReverse.Source && joined.Target == second.Target)
                {
                    SetShape(joined, shape);
                    UpdateReverseShape(joined);
                    SetAngle(joined, angle);
                    SetAngle(joinedReverse, reverseAngle);
                    if (reverseOnOuterFace)
                    {
                        info.OuterFace = info.GetFace(joined);
                    }
                    if (firstOnOuterFace)
                    {
                        info.OuterFace = info.GetFace(joinedReverse);
                    }
                    // In a layout graph the joined edge keeps the far ports of the two halves and
                    // gets an empty bend list.
                    if (graph is LayoutGraph)
                    {
                        LayoutGraph layoutGraph = (LayoutGraph)graph;
                        layoutGraph.SetSourcePoint(joined, layoutGraph.GetSourcePoint(firstReverse));
                        layoutGraph.SetTargetPoint(joined, layoutGraph.GetTargetPoint(second));
                        layoutGraph.SetPoints(joined, YPointPath.Empty);
                    }
                }
                else if (joined.Source == secondReverse.Source && joined.Target == first.Target)
                {
                    SetShape(joinedReverse, shape);
                    UpdateReverseShape(joinedReverse);
                    SetAngle(joined, reverseAngle);
                    SetAngle(joinedReverse, angle);
                    if (firstOnOuterFace)
                    {
                        info.OuterFace = info.GetFace(joined);
                    }
                    if (reverseOnOuterFace)
                    {
                        info.OuterFace = info.GetFace(joinedReverse);
                    }
                    if (graph is LayoutGraph)
                    {
                        LayoutGraph layoutGraph = (LayoutGraph)graph;
                        layoutGraph.SetSourcePoint(joined, layoutGraph.GetSourcePoint(secondReverse));
                        layoutGraph.SetTargetPoint(joined, layoutGraph.GetTargetPoint(first));
                        layoutGraph.SetPoints(joined, YPointPath.Empty);
                    }
                }
                else
                {
                    throw new Exception("Error in remove 180 degree bends");
                }
            }
            // Faces are recalculated once, after all joins.
            info.CalculateFaces();
        }

        /// <summary>
        /// Turns every bend node into a bend point. The joined edge gets the far ports of the two
        /// halves and a point list made of the incoming half's points, the bend node's center and
        /// the outgoing half's points. Requires a LayoutGraph and splittable planar information,
        /// since either cast throws otherwise.
        /// </summary>
        public virtual void RemoveBends()
        {
            LayoutGraph graph = (LayoutGraph)Graph;
            SplittablePlanarInformation info = (SplittablePlanarInformation)PlanarInformation;
            for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (!IsBend(node))
                {
                    continue;
                }
                IEdgeCursor ec = node.GetOutEdgeCursor();
                Edge first = ec.Edge;
                ec.Next();
                Edge second = ec.Edge;
                Edge firstReverse = info.GetReverse(first);
                Edge secondReverse = info.GetReverse(second);
                // These values are read while first and second still connect to the bend node,
                // before RemoveBendNode runs.
                YPoint sourcePoint = graph.GetSourcePoint(firstReverse);
                YPoint targetPoint = graph.GetTargetPoint(second);
                YPoint bendPoint = graph.GetCenter(node);
                YList points = graph.GetPoints(firstReverse);
                points.Add(bendPoint);
                points.AddAll(graph.GetPoints(second));
                Edge joined = info.RemoveBendNode(node);
                Edge joinedReverse = info.GetReverse(joined);
                // The layout goes on whichever edge of the joined pair runs from firstReverse's
                // source to second's target, and that edge is then passed to
                // EdgeLayouts.AssignReversedLayout together with the other edge of the pair.
                if (joined.Source == firstReverse.Source && joined.Target == second.Target)
                {
                    graph.SetSourcePoint(joined, sourcePoint);
                    graph.SetTargetPoint(joined, targetPoint);
                    graph.SetPoints(joined, points);
                    EdgeLayouts.AssignReversedLayout(graph, joinedReverse, joined);
                }
                else if (joined.Source == secondReverse.Source && joined.Target == first.Target)
                {
                    graph.SetSourcePoint(joinedReverse, sourcePoint);
                    graph.SetTargetPoint(joinedReverse, targetPoint);
                    graph.SetPoints(joinedReverse, points);
                    EdgeLayouts.AssignReversedLayout(graph, joined, joinedReverse);
                }
                else
                {
                    throw new Exception("Error in remove bend");
                }
            }
            info.CalculateFaces();
        }

        /// <summary>
        /// Validates the whole representation and throws at the first violation, in five stages:
        /// shapes present and non-empty with angles in 0..4, reverse shapes equal to ReverseShape,
        /// angle sums of 4 at each node, angles agreeing with shape directions, and an outer face
        /// that is one of the faces.
        /// </summary>
        public virtual void CheckConsistency()
        {
            DebugLog.Trace(this, "Check if all necessary data is set..");
            for (IEdgeCursor ec = Graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                if (GetShape(edge) == null)
                {
                    throw new Exception("Null shape !");
                }
                if (GetShape(edge).Length == 0)
                {
                    throw new Exception("Empty shape !");
                }
                if (GetAngle(edge) < 0 || GetAngle(edge) > 4)
                {
                    throw new Exception("Angle out of bounds !");
                }
            }

            DebugLog.Trace(this, 0, "Check if reverse directions are compatible..");
            for (IEdgeCursor ec = Graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                string shape = GetShape(edge);
                string reversed = ReverseShape(shape);
                if (!string.Equals(reversed, GetShape(GetReverse(edge))))
                {
                    throw new Exception(string.Concat("Shapes are not compatible for ", edge, " !"));
                }
            }

            DebugLog.Trace(this, 0, "Check if sum of angles around a node is four..");
            for (INodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                int angleSum = 0;
                // A node without out-edges has no angles, so starting its sum at 4 accepts it.
                if (node.OutDegree == 0)
                {
                    angleSum = 4;
                }
                for (IEdgeCursor ec = node.GetOutEdgeCursor(); ec.Ok; ec.Next())
                {
                    angleSum += GetAngle(ec.Edge);
                }
                if (angleSum != 4)
                {
                    throw new Exception(string.Concat(new object[] { "Node [", node, "] has anglesum != 4 (", angleSum, ") !" }));
                }
            }

            DebugLog.Trace(this, 0, "Check if angles are compatible with shape..");
            for (INodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                for (IEdgeCursor ec = node.GetOutEdgeCursor(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    // An out-edge's angle must equal the turn, in direction indices modulo 4, from
                    // the out-edge before it in GetNextEdge order.
                    Edge next = planarInformation.GetNextEdge(edge);
                    int direction = GetDirectionIndex(edge);
                    int nextDirection = GetDirectionIndex(next);
                    int angle = GetAngle(next);
                    // C#'s % keeps the sign of the left operand, so a negative difference is
                    // shifted up: direction 1 and next direction 0 give -1, then 3.
                    int turn = (nextDirection - direction) % 4;
                    if (turn < 0)
                    {
                        turn += 4;
                    }
                    // angle % 4 lets an angle of 4, a full turn round a node with one out-edge,
                    // match a turn of 0.
                    if (turn != angle % 4)
                    {
                        throw new Exception(string.Concat(new object[]
                        {
                            "Angle <-> shape inconsistency ( ", edge, "[", GetShape(edge), "],  ",
                            next, "[", GetShape(next), "], angle field ", angle, ", shape: ", turn, " ) !"
                        }));
                    }
                }
            }

            DebugLog.Trace(this, 0, "Check if outer face is set correctly..");
            if (OuterFace == null)
            {
                throw new Exception("No outer face defined !");
            }
            Face outerFace = OuterFace;
            bool found = false;
            for (IFaceCursor fc = Faces(); fc.Ok; fc.Next())
            {
                if (outerFace == fc.Face)
                {
                    found = true;
                }
            }
            if (!found)
            {
                throw new Exception("Non existing face set to outer face : " + outerFace);
            }
        }

        /// <summary>
        /// Throws unless every edge has exactly one direction, that is, no bends.
        /// </summary>
        public virtual void CheckSimpleShapes()
        {
            for (IEdgeCursor ec = Graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                Edge edge = ec.Edge;
                if (GetShape(edge) == null)
                {
                    throw new Exception("Null shape !");
                }
                if (GetShape(edge).Length != 1)
                {
                    throw new Exception("non-simple shape !");
                }
            }
        }

        /// <summary>
        /// With bend-free shapes each face's angle sum is fixed by its edge count n: 2n - 4 for
        /// inner faces and 2n + 4 for the outer face. Example: a square inner face with four angles
        /// of 1 sums to 4 = 2*4 - 4, while the outer side with four angles of 3 sums to 12 = 2*4 +
        /// 4.
        /// </summary>
        public virtual void CheckAngleSums()
        {
            CheckSimpleShapes();
            for (IFaceCursor fc = Faces(); fc.Ok; fc.Next())
            {
                Face face = fc.Face;
                int angleSum = 0;
                int edgeCount = 0;
                for (IEdgeCursor ec = face.GetEdgeCursor(); ec.Ok; ec.Next())
                {
                    angleSum += GetAngle(ec.Edge);
                    edgeCount++;
                }
                if (OuterFace == face)
                {
                    if (angleSum != 2 * edgeCount + 4)
                    {
                        throw new Exception(string.Concat(new object[] { "Outer Face ( ", face, " ) has wrong angle sum (", angleSum, " != ", 2 * edgeCount + 4, " ) !" }));
                    }
                }
                else if (angleSum != 2 * edgeCount - 4)
                {
                    throw new Exception(string.Concat(new object[] { "Inner Face ( ", face, " ) has wrong angle sum (", angleSum, " != ", 2 * edgeCount - 4, " ) !" }));
                }
            }
        }

        public virtual void CheckPlanarity()
        {
            if (!IsPlanar)
            {
                throw new Exception("Graph is not planar !");
            }
        }

        /// <summary>
        /// Reads the angle at edge's target between the reverse of edge and the next edge there: 1
        /// counts as bending left, 3 as bending right, and any other value throws, so the target
        /// must be a bend node with such an angle.
        /// </summary>
        protected virtual bool BendsLeft(Edge edge)
        {
            Edge next = planarInformation.GetNextEdge(planarInformation.GetReverse(edge));
            int angle = GetAngle(next);
            if (angle == 1)
            {
                return true;
            }
            if (angle == 3)
            {
                return false;
            }
            throw new Exception("Undefined Angle: " + angle);
        }

        /// <summary>
        /// True for an edge from a real node to a bend when three things hold: the preceding edge
        /// at that node (GetPreviousEdge) also ends at a bend, the angle between the two is zero,
        /// and the previous edge bends left while this one bends right.
        /// </summary>
        protected virtual bool IsZeroDegreeBendEdge(Edge edge)
        {
            Edge previous = planarInformation.GetPreviousEdge(edge);
            if (!IsRealNode(edge.Source))
            {
                return false;
            }
            if (!IsBend(edge.Target) || !IsBend(previous.Target))
            {
                return false;
            }
            if (GetAngle(edge) != 0 || !BendsLeft(previous))
            {
                return false;
            }
            return !BendsLeft(edge);
        }

        /// <summary>
        /// Returns one flag per edge index, so edges must be numbered 0..EdgeCount-1;
        /// CheckKandinskyProperties tests these flags. The first pass handles zero angles next to a
        /// real node, and the second walks each face and settles the pairs found by
        /// IsZeroDegreeBendEdge.
        /// </summary>
        public virtual bool[] MarkZeroDegreeEdges()
        {
            bool[] marked = new bool[Graph.EdgeCount];
            for (INodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (!IsRealNode(node))
                {
                    continue;
                }
                for (IEdgeCursor ec = node.GetOutEdgeCursor(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    if (!IsBend(edge.Target))
                    {
                        continue;
                    }
                    Edge next = planarInformation.GetNextEdge(edge);
                    Edge previous = planarInformation.GetPreviousEdge(edge);
                    // Zero angle between edge and the next out-edge: mark edge when next does not
                    // end in a bend, or when both next and edge bend left.
                    if (GetAngle(next) == 0)
                    {
                        if (!IsBend(next.Target))
                        {
                            marked[edge.Index] = true;
                        }
                        else if (BendsLeft(next) && BendsLeft(edge))
                        {
                            marked[edge.Index] = true;
                        }
                    }
                    // Zero angle between the previous out-edge and edge: mark edge when previous
                    // does not end in a bend, or when neither bends left.
                    if (GetAngle(edge) == 0)
                    {
                        if (!IsBend(previous.Target))
                        {
                            marked[edge.Index] = true;
                        }
                        else if (!BendsLeft(previous) && !BendsLeft(edge))
                        {
                            marked[edge.Index] = true;
                        }
                    }
                }
            }

            for (IFaceCursor fc = planarInformation.Faces(); fc.Ok; fc.Next())
            {
                Face face = fc.Face;
                // Looks for a start edge: one leaving a real node that is not a zero-degree bend
                // edge, or one whose source and target are both not real. If none qualifies, start
                // ends as the face's last edge and the cursor is rewound to the first.
                Edge start = null;
                IEdgeCursor ec = face.GetEdgeCursor();
                while (ec.Ok)
                {
                    start = ec.Edge;
                    if (IsRealNode(start.Source))
                    {
                        if (!IsZeroDegreeBendEdge(start))
                        {
                            break;
                        }
                    }
                    else if (!IsRealNode(start.Target))
                    {
                        break;
                    }
                    ec.Next();
                }
                // The walk then goes cyclically from the edge after start back to start, so start
                // itself is never examined.
                if (ec.Ok)
                {
                    ec.CyclicNext();
                }
                else
                {
                    ec.ToFirst();
                }
                while (ec.Edge != start)
                {
                    Edge edge = ec.Edge;
                    Edge previous = planarInformation.GetPreviousEdge(edge);
                    if (IsZeroDegreeBendEdge(edge))
                    {
                        // opposite is found by taking the next edge after previous's reverse and
                        // reversing it; the mark goes to previous if opposite is unmarked,
                        // otherwise to edge.
                        Edge opposite = planarInformation.GetReverse(planarInformation.GetNextEdge(planarInformation.GetReverse(previous)));
                        if (!marked[opposite.Index])
                        {
                            marked[previous.Index] = true;
                        }
                        else
                        {
                            marked[edge.Index] = true;
                        }
                    }
                    ec.CyclicNext();
                }
            }
            return marked;
        }

        /// <summary>
        /// Throws in two cases, using the marks from MarkZeroDegreeEdges: when two unmarked
        /// out-edges of a node leave in the same direction, or when a bend node has more than one
        /// marked incident edge.
        /// </summary>
        public virtual void CheckKandinskyProperties()
        {
            bool[] marked = MarkZeroDegreeEdges();
            ObjectList[] edgesByDirection = new ObjectList[4];
            for (int i = 0; i < 4; i++)
            {
                edgesByDirection[i] = new ObjectList();
            }

            for (INodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                for (int i = 0; i < 4; i++)
                {
                    edgesByDirection[i].Clear();
                }
                IEdgeCursor ec = node.GetOutEdgeCursor();
                Edge first = null;
                // Needs an out-edge with positive angle to anchor the walk; nodes without one are
                // skipped.
                while (ec.Ok)
                {
                    if (GetAngle(ec.Edge) > 0)
                    {
                        first = ec.Edge;
                        break;
                    }
                    ec.Next();
                }
                if (first == null)
                {
                    continue;
                }
                Edge edge = first;
                // Goes once round the node in GetNextEdge order, starting after first and ending
                // with it, grouping the out-edges by direction ordinal.
                do
                {
                    edge = planarInformation.GetNextEdge(edge);
                    edgesByDirection[GetDirection(edge).ToOrdinal()].Add(edge);
                }
                while (edge != first);

                for (int direction = 0; direction < 4; direction++)
                {
                    // Within one direction the first unmarked edge is allowed and a second one
                    // throws.
                    int unmarked = 0;
                    for (int i = 0; i < edgesByDirection[direction].Count; i++)
                    {
                        Edge candidate = (Edge)edgesByDirection[direction].Get(i);
                        if (!marked[candidate.Index])
                        {
                            if (unmarked > 0)
                            {
                                throw new Exception("More than one non Kandinsky edge !");
                            }
                            unmarked++;
                        }
                    }
                }
            }

            for (INodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                Node node = nc.Node;
                if (!IsBend(node))
                {
                    continue;
                }
                int markedCount = 0;
                // Counts marks over all incident edges, incoming and outgoing.
                for (IEdgeCursor ec = node.GetEdgeCursor(); ec.Ok; ec.Next())
                {
                    if (marked[ec.Edge.Index])
                    {
                        markedCount++;
                    }
                }
                if (markedCount > 1)
                {
                    throw new Exception(string.Concat("Bend: ", node, " is assigned to two zero-degree angles !"));
                }
            }
        }

        /// <summary>
        /// Releases the edge map. The node map is released only when it exists (no splittable
        /// information), and the planar information only when the Graph constructor created it.
        /// </summary>
        public virtual void Dispose()
        {
            Graph.DisposeEdgeMap(edgeData);
            if (splittableInformation == null)
            {
                Graph.DisposeNodeMap(nodeData);
            }
            if (ownsPlanarInformation)
            {
                planarInformation.Dispose();
            }
        }

        /// <summary>
        /// A bend adds one character to an edge's shape and one to its reverse's, so the summed
        /// extra characters are halved. Example: an edge and its reverse with three directions each
        /// give 2 + 2, so 2 bends. Every edge needs a non-null shape.
        /// </summary>
        public virtual int BendCount
        {
            get
            {
                int count = 0;
                for (IEdgeCursor ec = Graph.GetEdgeCursor(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    count += GetShape(edge).Length - 1;
                }
                return count / 2;
            }
        }

        /// <summary>
        /// One line per out-edge, grouped by node, showing the edge and its shape.
        /// </summary>
        public virtual string ShapeText
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                for (INodeCursor nc = Graph.GetNodeCursor(); nc.Ok; nc.Next())
                {
                    for (IEdgeCursor ec = nc.Node.GetOutEdgeCursor(); ec.Ok; ec.Next())
                    {
                        Edge edge = ec.Edge;
                        builder.Append(string.Concat(new object[] { edge, ": ", GetShape(edge), "\n" }));
                    }
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// One line per edge, showing its angle.
        /// </summary>
        public virtual string AngleText
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                for (IEdgeCursor ec = Graph.GetEdgeCursor(); ec.Ok; ec.Next())
                {
                    Edge edge = ec.Edge;
                    builder.Append(string.Concat(new object[] { edge, ": ", GetAngle(edge), "\n" }));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Returns the stored NodeInfo, creating and storing one on first access; usable only when
        /// nodeData exists, that is, without splittable information.
        /// </summary>
        protected virtual NodeInfo GetNodeInfo(Node node)
        {
            NodeInfo info = (NodeInfo)nodeData.Get(node);
            if (info == null)
            {
                info = CreateNodeInfo();
                nodeData.Set(node, info);
            }
            return info;
        }

        /// <summary>
        /// Overridable factory used by GetNodeInfo.
        /// </summary>
        protected virtual NodeInfo CreateNodeInfo()
        {
            return new NodeInfo();
        }

        /// <summary>
        /// Creates the record on first access, so reads on untouched edges return the defaults:
        /// angle 0, shape null, length int.MinValue and weight 1.
        /// </summary>
        protected virtual EdgeInfo GetEdgeInfo(Edge edge)
        {
            EdgeInfo info = (EdgeInfo)edgeData.Get(edge);
            if (info == null)
            {
                info = CreateEdgeInfo();
                edgeData.Set(edge, info);
            }
            return info;
        }

        /// <summary>
        /// Overridable factory; each record gets this representation as its owner.
        /// </summary>
        protected virtual EdgeInfo CreateEdgeInfo()
        {
            return new EdgeInfo(this);
        }

        /// <summary>
        /// Per-node record holding the type code: 0 real, 1 dummy, 2 bend.
        /// </summary>
        public sealed class NodeInfo
        {
            private int nodeType;

            internal int GetNodeType()
            {
                return nodeType;
            }

            internal void SetNodeType(int type)
            {
                nodeType = type;
            }
        }

        /// <summary>
        /// Per-edge record behind the angle, shape, length, weight and mark accessors.
        /// </summary>
        public class EdgeInfo : SplittablePlanarInformation.EdgeData
        {
            /// <summary>
            /// Angle at the edge's source, in units where a full turn around a node is 4.
            /// </summary>
            private int angle;
            /// <summary>
            /// Direction characters along the edge, one per straight segment; null until assigned.
            /// </summary>
            private string shape;
            internal int firstMark;
            internal int secondMark;
            private readonly OrthogonalRepresentation owner;
            /// <summary>
            /// int.MinValue means unset, which is what HasLength tests for.
            /// </summary>
            private int length = int.MinValue;
            private double weight = 1d;

            internal EdgeInfo(OrthogonalRepresentation owner)
            {
                this.owner = owner;
            }

            public virtual int Angle
            {
                get { return angle; }
                set { angle = value; }
            }

            public virtual string Shape
            {
                get { return shape; }
                set { shape = value; }
            }

            public virtual int Length
            {
                get { return length; }
                set { length = value; }
            }

            public virtual double Weight
            {
                get { return weight; }
                set { weight = value; }
            }
        }
    }
}
