/*
 * Takes the self-loops out of a graph and later puts them back into an orthogonal representation
 * as a chain of loops on one side of their node. Collect hides every self-loop of a graph and
 * keeps it in streak. The Representation setter caches the planar information and the graph that
 * the later steps use. Split then groups the stored loops by source node, asks ChooseDirection for
 * the side with the lowest current use, and lets SplitNode put each loop back into the embedding
 * with a shape and angles. Collect and the setter must both run before Split.
 */
namespace y.layout.orthogonal.general
{
    sealed partial class AugmentingPath
    {
        private static readonly int UP;
        private static readonly int RIGHT;
        private static readonly int DOWN;
        private static readonly int LEFT;
        /// <summary>
        /// Indexed by a direction's Type, so the four Type values must be distinct indices 0 to 3.
        /// Each string begins with its own direction's symbol and goes on around the up, right,
        /// down, left cycle.
        /// </summary>
        private static readonly string[] Shapes;
        private PlanarInformation planarInfo;
        private OrthogonalRepresentation representation;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;

        static AugmentingPath()
        {
            UP = Direction.Up.Type;
            RIGHT = Direction.Right.Type;
            DOWN = Direction.Down.Type;
            LEFT = Direction.Left.Type;
            Shapes = new string[4];
            Shapes[UP] = "^>_<";
            Shapes[RIGHT] = ">_<^";
            Shapes[DOWN] = "_<^>";
            Shapes[LEFT] = "<^>_";
        }

        public AugmentingPath()
        {
            streak = new EdgeList();
        }

        public void Collect(zaldaNia.jalsaTro.Algorithms.Graph g)
        {
            for (var ec = g.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                if (ec.Edge.IsSelfLoop)
                {
                    // The loop stays in streak while hidden, so later steps see a graph without
                    // self-loops until SplitNode unhides it.
                    streak.Add(ec.Edge);
                    g.Hide(ec.Edge);
                }
            }
        }

        public OrthogonalRepresentation Representation
        {
            set
            {
                representation = value;
                planarInfo = (PlanarInformation)representation.GetPlanarInformation();
                graph = planarInfo.GetGraph();
            }
        }

        /// <summary>
        /// Scores each side as entry 0 of that side plus entry 2 of the next side in the up, right,
        /// down, left cycle, and keeps the lowest score. A tie goes to the smaller summed capacity,
        /// and a full tie keeps the earlier direction because the tests use strict less-than.
        /// Example: scores up 2, right 1, down 1, left 3 with capacities right 4 and down 3: right
        /// beats up, down ties right on score and wins on capacity, and left loses, so the result
        /// is down.
        /// </summary>
        private Direction ChooseDirection(Node node)
        {
            var sides = representation.GetSideDistribution(node);
            var caps = representation.GetSideCapacity(node);
            var up = sides[UP][0] + sides[RIGHT][2];
            var upCap = caps[UP] + caps[RIGHT];
            var right = sides[RIGHT][0] + sides[DOWN][2];
            var rightCap = caps[RIGHT] + caps[DOWN];
            var down = sides[DOWN][0] + sides[LEFT][2];
            var downCap = caps[DOWN] + caps[LEFT];
            var left = sides[LEFT][0] + sides[UP][2];
            var leftCap = caps[LEFT] + caps[UP];
            var best = up;
            var bestCap = upCap;
            var bestIndex = UP;
            if (right < best || right == best && rightCap < bestCap)
            {
                best = right;
                bestCap = rightCap;
                bestIndex = RIGHT;
            }
            if (down < best || down == best && downCap < bestCap)
            {
                best = down;
                bestCap = downCap;
                bestIndex = DOWN;
            }
            if (left < best || left == best && leftCap < bestCap)
            {
                bestIndex = LEFT;
            }
            return Direction.ValueOf(bestIndex);
        }

        /// <summary>
        /// Puts the hidden loops in edges back at node, all on side dir. The first loop is placed
        /// in the node's cyclic order relative to an edge that is already weighted. Each later loop
        /// goes right after the reverse of the loop before it, so the loops form a chain.
        /// </summary>
        private void SplitNode(Node node, Direction dir, EdgeList edges)
        {
            if (edges == null || edges.Count == 0)
                return;
            // The anchor is the first incident edge with positive weight. When there is none, the
            // else branch below builds the embedding from the first loop alone.
            Edge anchor = null;
            for (var ec = node.Edges(); ec.Ok; ec.Next())
            {
                if (representation.GetWeight(ec.Edge) > 0)
                {
                    anchor = ec.Edge;
                    break;
                }
            }
            Edge before = null;
            Edge after = null;
            if (anchor != null)
            {
                var anchorDir = representation.GetDirection(anchor);
                var cursor = node.EdgesFrom(anchor);
                // Walks once around the node from the anchor. before keeps the last edge whose
                // direction, counted from the anchor's direction, does not come after dir, and
                // after is then the edge that follows before.
                for (var i = 0; i < cursor.Size; i++)
                {
                    var e = cursor.Edge;
                    if (IsAfter(anchorDir, representation.GetDirection(e), dir))
                        break;
                    before = e;
                    cursor.CyclicNext();
                }
                cursor = node.EdgesFrom(before);
                cursor.CyclicNext();
                after = cursor.Edge;
            }
            // Pop takes the first loop off the list, so the loop further down handles only the
            // remaining ones.
            var first = edges.Pop();
            graph.Unhide(first);
            Edge reverse;
            if (anchor != null)
            {
                planarInfo.InsertEdge(after, first);
                reverse = representation.GetReverse(first);
                representation.SetShape(first, Shapes[dir.Type]);
                representation.UpdateEdge(first);
                // The loop gets the turn count from before's shape to its own shape, its reverse
                // gets 1, and after gets the turn count from the reverse's shape to its own.
                representation.SetAngle(first, GetTurns(before, first));
                representation.SetAngle(reverse, 1);
                representation.SetAngle(after, GetTurns(reverse, after));
                planarInfo.Update();
            }
            else
            {
                // With no weighted edge the loop is embedded on its own: angle 3 for the loop and
                // 1 for its reverse. The embedding is then reset, with its first face as the outer
                // face.
                reverse = ((PlanarEmbedding)planarInfo).CreateReverse(first);
                representation.SetShape(first, Shapes[dir.Type]);
                representation.UpdateEdge(first);
                representation.SetAngle(first, 3);
                representation.SetAngle(reverse, 1);
                planarInfo.Reset();
                planarInfo.SetOuterFace(planarInfo.GetFaces().First());
            }
            // Each further loop goes in right after the previous loop's reverse, with angle 0 on
            // both sides of the join, so the loops of a node follow one another on side dir.
            after = reverse;
            for (var ec = edges.Edges(); ec.Ok; ec.Next())
            {
                var e = ec.Edge;
                graph.Unhide(e);
                planarInfo.InsertEdge(after, e);
                var rev = representation.GetReverse(e);
                representation.SetShape(e, Shapes[dir.Type]);
                representation.UpdateEdge(e);
                representation.SetAngle(e, 0);
                representation.SetAngle(rev, 1);
                representation.SetAngle(after, 0);
                planarInfo.Update();
                after = rev;
            }
        }

        /// <summary>
        /// Finds each direction's string form at or after start's position in the doubled cycle, so
        /// both positions are counted as steps from start. Returns true when dir lies strictly
        /// further on than reference. Example: start at index 1, reference found at 2 and dir at 3
        /// give true; equal positions give false.
        /// </summary>
        private bool IsAfter(Direction start, Direction dir, Direction reference)
        {
            var shapes = "^>_<^>_<";
            var startIndex = shapes.IndexOf(start.ToString());
            var dirIndex = shapes.IndexOf(dir.ToString(), startIndex);
            var referenceIndex = shapes.IndexOf(reference.ToString(), startIndex);
            return dirIndex > referenceIndex;
        }

        /// <summary>
        /// Counts steps from the first shape symbol of from to that of to in the doubled cycle, so
        /// symbols in the cycle give 0 to 3. Example: '&gt;' sits at index 1, and the next '^' is
        /// found at index 4, which gives 3.
        /// </summary>
        private int GetTurns(Edge from, Edge to)
        {
            var shapes = "^>_<^>_<";
            var first = representation.GetShape(from)[0];
            var second = representation.GetShape(to)[0];
            var start = shapes.IndexOf(first);
            var end = shapes.IndexOf(second, start);
            return end - start;
        }

        public void Split()
        {
            // One list per source node index, created only for nodes that own stored loops.
            var lists = new EdgeList[graph.NodeCount];
            for (var ec = streak.Edges(); ec.Ok; ec.Next())
            {
                var edge = ec.Edge;
                var index = edge.Source.Index;
                if (lists[index] == null)
                    lists[index] = new EdgeList();
                lists[index].Add(edge);
            }
            for (var nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
            {
                var node = nc.Node;
                // Each node's side is chosen from its distribution before its own loops are added
                // back.
                if (lists[node.Index] != null)
                    SplitNode(node, ChooseDirection(node), lists[node.Index]);
            }
        }
    }
}
