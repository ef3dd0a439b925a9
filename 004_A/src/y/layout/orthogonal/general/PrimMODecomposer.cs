/*
 * Builds the constraints that keep the horizontal and vertical segments of an orthogonal
 * representation apart, and carries helpers around that step. SegmentDependencyGraph makes one
 * node per segment and links each horizontal to each vertical segment sharing a face. It drops
 * pairs that meet at a node or are already ordered by a path in the constraint graphs, then
 * applies a constraint wherever exactly one ordering is possible. SegmentSeparation holds one such
 * candidate constraint, and SegmentGroup adds constraints between every pair of two groups.
 * SelfLoopHandler and SplitNodeHandler take self-loops and marked split nodes out of a graph and
 * insert them again with shapes and angles in the representation. NodeHeap is a binary min-heap
 * whose entries record their own slot.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace y.layout.orthogonal.general
{

	/// <summary>
	/// Dependency graph between the horizontal and the vertical segments
	/// of an orthogonal representation.
	/// </summary>
	internal sealed class SegmentDependencyGraph {
		/// <summary>
		/// Must be set through Representation before Initialize, because the dependency pass walks
		/// its faces and nodes.
		/// </summary>
		protected OrthogonalRepresentation representation;
		protected SegmentConstraintGraph horizontalSegments;
		protected SegmentConstraintGraph verticalSegments;
		protected Graph dependencyGraph;
		/// <summary>
		/// Maps each dependency-graph node back to its Segment; it is filled by CreateSegmentNodes
		/// and read by GetSegment.
		/// </summary>
		protected INodeMap nodeToSegment;

		/// <summary>
		/// End segments are assigned right away, so both constraint graphs must already hold their
		/// segments and each segment its node list.
		/// </summary>
		public SegmentDependencyGraph(SegmentConstraintGraph horizontal, SegmentConstraintGraph vertical) {
			horizontalSegments = horizontal;
			verticalSegments = vertical;
			AssignEndSegments();
		}

		public OrthogonalRepresentation Representation {
			set {
				representation = value;
			}
		}

		/// <summary>
		/// All dependencies as pairs of segments.
		/// </summary>
		public YList Dependencies {
			// A new list is built on every call, so changes made to it do not reach the graph;
			// each element is a two-element array holding the source segment first.
			get {
				YList dependencies = new YList();
				IEdgeCursor ec = dependencyGraph.GetEdgeCursor();
				while (ec.Ok) {
					Edge edge = ec.Edge;
					Segment[] pair = new Segment[2];
					pair[0] = GetSegment(edge.Source);
					pair[1] = GetSegment(edge.Target);
					dependencies.Add(pair);
					ec.Next();
				}
				return dependencies;
			}
		}

		/// <summary>
		/// The steps must run in this order: segment nodes exist before InitDependencyGraph creates
		/// edges from Segment.GetNode, and the path queries of IsSeparated and GetSeparations run
		/// only after both longest-path computations.
		/// </summary>
		public void Initialize() {
			dependencyGraph = new Graph();
			nodeToSegment = dependencyGraph.CreateNodeMap();
			CreateSegmentNodes(horizontalSegments);
			CreateSegmentNodes(verticalSegments);
			DebugLog.Write(this, 3, "-->> All Pair longest path");
			horizontalSegments.ComputeLongestPaths();
			verticalSegments.ComputeLongestPaths();
			DebugLog.Write(this, 3, "-->> Init Dependency Graph");
			InitDependencyGraph();
			DebugLog.Write(this, 5, DependencyString);
		}

		protected Segment GetSegment(Node node) {
			return (Segment) nodeToSegment.Get(node);
		}

		/// <summary>
		/// A pair counts as separated when either constraint graph already has a path in one of
		/// four directions, using s2's end segments in the horizontal graph and s1's in the
		/// vertical graph.
		/// </summary>
		protected bool IsSeparated(Segment s1, Segment s2) {
			return horizontalSegments.HasPath(s1, s2.GetEndSegment())
				|| horizontalSegments.HasPath(s2.GetStartSegment(), s1)
				|| verticalSegments.HasPath(s2, s1.GetEndSegment())
				|| verticalSegments.HasPath(s1.GetStartSegment(), s2);
		}

		/// <summary>
		/// Yields up to four candidate constraints, one per direction tested in IsSeparated, and
		/// keeps a candidate only when its graph has no path the opposite way; for example, s1
		/// before s2's end segment is offered only if no horizontal path leads from that end
		/// segment to s1.
		/// </summary>
		public IObjectList GetSeparations(Segment s1, Segment s2) {
			ObjectList separations = new ObjectList(4);
			if (!horizontalSegments.HasPath(s2.GetEndSegment(), s1)) {
				separations.Add(new SegmentSeparation(s1, s2.GetEndSegment(), horizontalSegments));
			}
			if (!horizontalSegments.HasPath(s1, s2.GetStartSegment())) {
				separations.Add(new SegmentSeparation(s2.GetStartSegment(), s1, horizontalSegments));
			}
			if (!verticalSegments.HasPath(s1.GetEndSegment(), s2)) {
				separations.Add(new SegmentSeparation(s2, s1.GetEndSegment(), verticalSegments));
			}
			if (!verticalSegments.HasPath(s2, s1.GetStartSegment())) {
				separations.Add(new SegmentSeparation(s1.GetStartSegment(), s2, verticalSegments));
			}
			return separations;
		}

		/// <summary>
		/// Only a pair with exactly one candidate is separated, by applying that constraint and
		/// returning true; with no candidate an error is printed, and with two or more the pair is
		/// left as it is and false is returned.
		/// </summary>
		protected bool TrySeparate(Segment s1, Segment s2) {
			IObjectList separations = GetSeparations(s1, s2);
			int count = separations.Count;
			switch (count) {
				case 1:
					SegmentSeparation separation = (SegmentSeparation) separations.Get(0);
					separation.Apply();
					return true;
				case 0:
					Console.Error.WriteLine("ERROR: No Possibilities to separate Segments: " + s1 + " " + s2);
					break;
			}
			return false;
		}

		private void InitDependencyGraph() {
			// Rows are horizontal segment indexes and columns vertical ones; an entry of 1 marks a
			// pair that depends on each other.
			DependencyMatrix matrix = new DependencyMatrix(horizontalSegments.GetSegmentCount(), verticalSegments.GetSegmentCount());
			DebugLog.Write(this, 3, "Init Dependency Matrix");
			YList faceHorizontals = new YList();
			YList faceVerticals = new YList();
			// The flags stop a segment from being listed twice when several edges of one face run
			// along it.
			bool[] verticalSeen = new bool[verticalSegments.GetSegmentCount()];
			bool[] horizontalSeen = new bool[horizontalSegments.GetSegmentCount()];

			// all horizontal and vertical segments of a face depend on each other
			IFaceCursor fc = representation.GetFaceCursor();
			while (fc.Ok) {
				Face face = fc.GetFace();
				faceHorizontals.Clear();
				faceVerticals.Clear();
				// The flags are cleared for each face, because a segment can border several faces
				// and must be listed again for each.
				for (int i = 0; i < verticalSeen.Length; i++) {
					verticalSeen[i] = false;
				}
				for (int i = 0; i < horizontalSeen.Length; i++) {
					horizontalSeen[i] = false;
				}
				IEdgeCursor ec = face.GetEdgeCursor();
				while (ec.Ok) {
					Node source = ec.Edge.Source;
					// Each edge's source node lies on one vertical and one horizontal segment, so
					// walking the face's edges collects every segment touching that face.
					Segment segment = verticalSegments.GetSegment(source);
					if (!verticalSeen[segment.GetIndex()]) {
						faceVerticals.Add(segment);
						verticalSeen[segment.GetIndex()] = true;
					}
					segment = horizontalSegments.GetSegment(source);
					if (!horizontalSeen[segment.GetIndex()]) {
						faceHorizontals.Add(segment);
						horizontalSeen[segment.GetIndex()] = true;
					}
					ec.Next();
				}
				// Every horizontal segment of the face is paired with every vertical one; two of
				// each set four entries.
				IIterator hi = faceHorizontals.GetIterator();
				while (hi.HasNext) {
					Segment horizontal = (Segment) hi.Next();
					IIterator vi = faceVerticals.GetIterator();
					while (vi.HasNext) {
						Segment vertical = (Segment) vi.Next();
						matrix.Set(horizontal.GetIndex(), vertical.GetIndex(), 1);
					}
				}
				fc.Next();
			}

			// segments meeting in a node do not depend on each other
			INodeCursor nc = representation.GetGraph().GetNodeCursor();
			while (nc.Ok) {
				Node node = nc.Node;
				// The horizontal and vertical segment through the same node cross there, so their
				// entry is reset to 0 even when an earlier face set it to 1.
				matrix.Set(horizontalSegments.GetSegment(node).GetIndex(), verticalSegments.GetSegment(node).GetIndex(), 0);
				nc.Next();
			}

			// Removes any edges already in the dependency graph so that only the pairs from the
			// matrix remain.
			IEdgeCursor removeCursor = dependencyGraph.GetEdgeCursor();
			removeCursor.ToLast();
			while (removeCursor.Ok) {
				Edge edge = removeCursor.Edge;
				dependencyGraph.RemoveEdge(edge);
				removeCursor.Prev();
			}

			// Edges are created in the order of the horizontal graph's iterator, then the vertical
			// one's, which fixes the order the sweeps below visit them.
			IIterator horizontalIt = horizontalSegments.GetIterator();
			while (horizontalIt.HasNext) {
				Segment horizontal = (Segment) horizontalIt.Next();
				IIterator verticalIt = verticalSegments.GetIterator();
				while (verticalIt.HasNext) {
					Segment vertical = (Segment) verticalIt.Next();
					if (matrix.Get(horizontal.GetIndex(), vertical.GetIndex()) == 1) {
						dependencyGraph.CreateEdge(horizontal.GetNode(), vertical.GetNode());
					}
				}
			}

			// remove dependencies of segments that are already separated
			IEdgeCursor dc = dependencyGraph.GetEdgeCursor();
			while (dc.Ok) {
				Edge edge = dc.Edge;
				Segment first = GetSegment(edge.Source);
				Segment second = GetSegment(edge.Target);
				// Pairs that a path already orders need no further constraint, so their edge is
				// dropped.
				if (IsSeparated(first, second)) {
					dependencyGraph.RemoveEdge(edge);
				}
				dc.Next();
			}

			DebugLog.Write(this, 3, "Check for simple Extensions");
			// Applying one constraint adds paths to a constraint graph and can change the
			// candidates of other pairs, so the sweep repeats until a full pass applies nothing;
			// every successful separation removes an edge, which bounds the number of passes.
			bool changed = true;
			while (changed) {
				changed = false;
				IEdgeCursor sc = dependencyGraph.GetEdgeCursor();
				while (sc.Ok) {
					Edge edge = sc.Edge;
					Segment first = GetSegment(edge.Source);
					Segment second = GetSegment(edge.Target);
					if (TrySeparate(first, second)) {
						changed = true;
						dependencyGraph.RemoveEdge(edge);
					}
					sc.Next();
				}
			}
		}

		/// <summary>
		/// Each segment gets its own node in the dependency graph, stored both on the segment and
		/// in nodeToSegment.
		/// </summary>
		private void CreateSegmentNodes(SegmentConstraintGraph segments) {
			IIterator it = segments.GetIterator();
			while (it.HasNext) {
				Segment segment = (Segment) it.Next();
				Node node = dependencyGraph.CreateNode();
				segment.SetNode(node);
				nodeToSegment.Set(node, segment);
			}
		}

		public string DependencyString {
			get {
				StringBuilder sb = new StringBuilder();
				sb.Append("Dependencies: ");
				ICursor cursor = Dependencies.GetCursor();
				while (cursor.Ok) {
					Segment[] pair = (Segment[]) cursor.Current;
					sb.Append(pair[0] + " -> " + pair[1] + "\n");
					cursor.Next();
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Runs for both orientations, so each horizontal segment gets vertical end segments and
		/// each vertical segment horizontal ones.
		/// </summary>
		private void AssignEndSegments() {
			AssignEndSegments(horizontalSegments, verticalSegments);
			AssignEndSegments(verticalSegments, horizontalSegments);
		}

		private void AssignEndSegments(SegmentConstraintGraph segments, SegmentConstraintGraph perpendicular) {
			IIterator it = segments.GetIterator();
			while (it.HasNext) {
				Segment segment = (Segment) it.Next();
				// The end segments are the perpendicular segments through the first and last node
				// of the segment's node list.
				ICursor cursor = segment.GetNodes().GetCursor();
				Node first = (Node) cursor.Current;
				cursor.ToLast();
				Node last = (Node) cursor.Current;
				segment.SetEndSegments(perpendicular.GetSegment(first), perpendicular.GetSegment(last));
			}
		}

		/// <summary>
		/// Sums up the lengths of all rightward and downward edges.
		/// </summary>
		public static int ComputeEdgeLength(OrthogonalRepresentation representation, SegmentConstraintGraph horizontal, SegmentConstraintGraph vertical) {
			// Right edges add the difference of their horizontal segments' coordinates and Down
			// edges that of their vertical ones; for a Right edge from a segment at 2 to one at 5
			// the sum grows by 3, and edges pointing any other way add nothing.
			int length = 0;
			IEdgeCursor ec = representation.GetGraph().GetEdgeCursor();
			while (ec.Ok) {
				Edge edge = ec.Edge;
				if (representation.GetDirection(edge).Equals(Direction.Right)) {
					Segment source = horizontal.GetSegment(edge.Source);
					Segment target = horizontal.GetSegment(edge.Target);
					length = length + target.GetCoordinate() - source.GetCoordinate();
				}
				if (representation.GetDirection(edge).Equals(Direction.Down)) {
					Segment source = vertical.GetSegment(edge.Source);
					Segment target = vertical.GetSegment(edge.Target);
					length = length + target.GetCoordinate() - source.GetCoordinate();
				}
				ec.Next();
			}
			return length;
		}
	}

	/// <summary>
	/// A possibility to separate two segments by an ordering constraint.
	/// </summary>
	internal sealed class SegmentSeparation {
		private Segment first;
		private Segment second;
		private SegmentConstraintGraph constraintGraph;

		public SegmentSeparation(Segment first, Segment second, SegmentConstraintGraph constraintGraph) {
			this.first = first;
			this.second = second;
			this.constraintGraph = constraintGraph;
		}

		/// <summary>
		/// Adds the constraint that places First before Second in the stored constraint graph.
		/// </summary>
		public void Apply() {
			constraintGraph.AddConstraint(first, second);
		}

		/// <summary>
		/// Only the first segment's fixed state is reported.
		/// </summary>
		public bool IsFixed {
			get {
				return first.IsFixed();
			}
		}

		public Segment First {
			get {
				return first;
			}
		}

		public Segment Second {
			get {
				return second;
			}
		}

		public override string ToString() {
			return first + " -> " + second;
		}
	}

	internal sealed partial class SegmentGroup {
		/// <summary>
		/// A group starts empty; the second constructor starts it with one segment.
		/// </summary>
		public SegmentGroup() {
			segments = new YList();
		}

		public SegmentGroup(Segment segment) : this() {
			Add(segment);
		}

		public void Add(Segment segment) {
			segments.Add(segment);
		}

		public ICursor GetCursor() {
			return segments.GetCursor();
		}

		/// <summary>
		/// Reads the current element of a new cursor, so it returns the segment added first.
		/// </summary>
		public Segment First {
			get {
				ICursor cursor = GetCursor();
				Segment first = (Segment) cursor.Current;
				return first;
			}
		}

		/// <summary>
		/// Adds one constraint with the same distance for every pair from the two groups, so groups
		/// of 2 and 3 segments give 6 constraints.
		/// </summary>
		public static void AddConstraints(SegmentConstraintGraph graph, SegmentGroup from, SegmentGroup to, int distance) {
			ICursor fromCursor = from.GetCursor();
			while (fromCursor.Ok) {
				Segment source = (Segment) fromCursor.Current;
				ICursor toCursor = to.GetCursor();
				while (toCursor.Ok) {
					Segment target = (Segment) toCursor.Current;
					graph.AddConstraint(source, target, distance);
					toCursor.Next();
				}
				fromCursor.Next();
			}
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			ICursor cursor = GetCursor();
			while (cursor.Ok) {
				Segment segment = (Segment) cursor.Current;
				sb.Append(segment.ToString() + "  ");
				cursor.Next();
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// Stores two segment groups with a corner type, a direction and a size; the marked and
	/// processed flags start as false and are set only through their properties.
	/// </summary>
	internal sealed class CornerInfo {
		private SegmentGroup first;
		private SegmentGroup second;
		private int type;
		private Direction direction;
		private int size;
		private bool marked;
		private bool processed;

		public CornerInfo(SegmentGroup first, SegmentGroup second, int type, Direction direction, int size) {
			this.first = first;
			this.second = second;
			this.type = type;
			this.direction = direction;
			this.size = size;
		}

		public int Type {
			get {
				return type;
			}
			set {
				type = value;
			}
		}

		public int Size {
			get {
				return size;
			}
		}

		public Direction Direction {
			get {
				return direction;
			}
		}

		public SegmentGroup First {
			get {
				return first;
			}
		}

		public SegmentGroup Second {
			get {
				return second;
			}
		}

		public bool Marked {
			get {
				return marked;
			}
			set {
				marked = value;
			}
		}

		public bool Processed {
			get {
				return processed;
			}
			set {
				processed = value;
			}
		}

		public override string ToString() {
			string typeName;
			// A type of 1 prints the first label and every other value the second.
			if (type == 1) {
				typeName = "KONKAVE";
			} else {
				typeName = "KONVEX";
			}
			return "type=" + typeName + " dir=" + direction;
		}
	}

	internal static class NodeSplitterKeys {
		/// <summary>
		/// Key string for attaching node-to-face data to a graph.
		/// </summary>
		public static readonly string NodeFaces = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
	}

	internal sealed class NodeSplitter {
		internal OrthogonalRepresentation representation;
		internal Graph graph;

		public NodeSplitter() {
		}
	}

	/// <summary>
	/// Removes self-loops from a graph and inserts them again into an
	/// orthogonal representation.
	/// </summary>
	internal sealed partial class SelfLoopHandler {
		/// <summary>
		/// Ordinals of the four directions, used to index the shape table and the per-side bend and
		/// edge counts.
		/// </summary>
		private static readonly int UpIndex;
		private static readonly int RightIndex;
		private static readonly int DownIndex;
		private static readonly int LeftIndex;
		private static readonly string[] LoopShapes;
		private PlanarInformation planarInformation;
		private OrthogonalRepresentation representation;
		private Graph graph;

		static SelfLoopHandler() {
			UpIndex = Direction.Up.GetOrdinal();
			RightIndex = Direction.Right.GetOrdinal();
			DownIndex = Direction.Down.GetOrdinal();
			LeftIndex = Direction.Left.GetOrdinal();
			// Each entry is the previous one rotated left by one character, so the table holds the
			// same four-character cycle starting at a different position for Up, Right, Down and
			// Left.
			LoopShapes = new string[4];
			LoopShapes[UpIndex] = "^>_<";
			LoopShapes[RightIndex] = ">_<^";
			LoopShapes[DownIndex] = "_<^>";
			LoopShapes[LeftIndex] = "<^>_";
		}

		public SelfLoopHandler() {
			selfLoops = new EdgeList();
		}

		/// <summary>
		/// Self-loops are kept in the order they are met and hidden from the graph; the stored list
		/// is what later insertion draws on.
		/// </summary>
		public void RemoveSelfLoops(Graph sourceGraph) {
			IEdgeCursor ec = sourceGraph.GetEdgeCursor();
			while (ec.Ok) {
				if (ec.Edge.IsSelfLoop) {
					selfLoops.AddLast(ec.Edge);
					sourceGraph.Hide(ec.Edge);
				}
				ec.Next();
			}
		}

		/// <summary>
		/// Also takes the planar information and its graph, which is the graph loops are unhidden
		/// in when they are inserted.
		/// </summary>
		public OrthogonalRepresentation Representation {
			set {
				representation = value;
				planarInformation = (PlanarInformation) representation.GetPlanarInformation();
				graph = planarInformation.GetGraph();
			}
		}

		/// <summary>
		/// Returns the side of the node with the fewest bends and, on a tie,
		/// the fewest edges.
		/// </summary>
		private Direction GetBestDirection(Node node) {
			// Each side's bend count adds slot 0 of that side to slot 2 of the next side
			// clockwise, and its edge count adds both sides' edges; for example, Up uses Up and
			// Right.
			int[][] bends = representation.GetBendCounts(node);
			int[] edges = representation.GetEdgeCounts(node);
			int upBends = bends[UpIndex][0] + bends[RightIndex][2];
			int upEdges = edges[UpIndex] + edges[RightIndex];
			int rightBends = bends[RightIndex][0] + bends[DownIndex][2];
			int rightEdges = edges[RightIndex] + edges[DownIndex];
			int downBends = bends[DownIndex][0] + bends[LeftIndex][2];
			int downEdges = edges[DownIndex] + edges[LeftIndex];
			int leftBends = bends[LeftIndex][0] + bends[UpIndex][2];
			int leftEdges = edges[LeftIndex] + edges[UpIndex];
			int minBends = upBends;
			int minEdges = upEdges;
			int best = UpIndex;
			// Comparisons are strict, so on a full tie the earlier side in Up, Right, Down, Left
			// order wins; Up with 2 bends and 3 edges loses to Right with 2 bends and 1 edge.
			if (rightBends < minBends || (rightBends == minBends && rightEdges < minEdges)) {
				minBends = rightBends;
				minEdges = rightEdges;
				best = RightIndex;
			}
			if (downBends < minBends || (downBends == minBends && downEdges < minEdges)) {
				minBends = downBends;
				minEdges = downEdges;
				best = DownIndex;
			}
			if (leftBends < minBends || (leftBends == minBends && leftEdges < minEdges)) {
				minBends = leftBends;
				minEdges = leftEdges;
				best = LeftIndex;
			}
			return Direction.FromOrdinal(best);
		}

		/// <summary>
		/// Inserts the loops at the given side of the node: the first one is placed next to an
		/// existing edge or on its own, and each later one follows the previous loop's reverse
		/// edge.
		/// </summary>
		private void InsertSelfLoops(Node node, Direction direction, EdgeList loops) {
			if (loops == null || loops.Count == 0) {
				return;
			}
			Edge bentEdge = null;
			// Looks for the first edge at the node with a positive angle; when none exists the
			// loop is inserted as the node's only edge.
			IEdgeCursor ec = node.GetEdgeCursor();
			while (ec.Ok) {
				if (representation.GetAngle(ec.Edge) > 0) {
					bentEdge = ec.Edge;
					break;
				}
				ec.Next();
			}
			Edge prevEdge = null;
			Edge nextEdge = null;
			if (bentEdge != null) {
				Direction bentDirection = representation.GetDirection(bentEdge);
				IEdgeCursor cursor = node.GetEdgeCursor(bentEdge);
				// Walks the edges cyclically from the bent edge and stops before the first one
				// whose direction lies past the target side; prevEdge is the last edge passed
				// before that.
				for (int i = 0; i < cursor.Size; i++) {
					Edge current = cursor.Edge;
					if (IsBetween(bentDirection, representation.GetDirection(current), direction)) {
						break;
					}
					prevEdge = current;
					cursor.CyclicNext();
				}
				// nextEdge is the edge after prevEdge in the cyclic order around the node, and the
				// first loop is inserted after it.
				cursor = node.GetEdgeCursor(prevEdge);
				cursor.CyclicNext();
				nextEdge = cursor.Edge;
			}

			Edge loop = loops.PopEdge();
			graph.Unhide(loop);
			Edge loopReverse;
			if (bentEdge != null) {
				planarInformation.InsertAfter(nextEdge, loop);
				loopReverse = representation.GetReverseEdge(loop);
				representation.SetShape(loop, LoopShapes[direction.GetOrdinal()]);
				representation.UpdateShape(loop);
				// The loop's angle is the number of turns from prevEdge's shape to the loop's, its
				// reverse gets 1, and nextEdge's angle is recomputed from the loop's reverse;
				// faces are then recalculated.
				representation.SetAngle(loop, GetTurns(prevEdge, loop));
				representation.SetAngle(loopReverse, 1);
				representation.SetAngle(nextEdge, GetTurns(loopReverse, nextEdge));
				((IFaceProvider) planarInformation).CalculateFaces();
			} else {
				// Without a bent edge the loop's reverse edge is created here, the loop gets angle
				// 3 and its reverse 1, and the first face from the recomputed faces becomes the
				// outer face.
				loopReverse = planarInformation.CreateReverseEdge(loop);
				representation.SetShape(loop, LoopShapes[direction.GetOrdinal()]);
				representation.UpdateShape(loop);
				representation.SetAngle(loop, 3);
				representation.SetAngle(loopReverse, 1);
				planarInformation.ClearFaces();
				planarInformation.SetOuterFace(((IFaceProvider) planarInformation).GetFaceCursor().GetFace());
			}

			// Each further loop follows the previous loop's reverse edge, so the loops are chained
			// one after another on the same side.
			nextEdge = loopReverse;
			IEdgeCursor lc = loops.GetEdgeCursor();
			while (lc.Ok) {
				Edge current = lc.Edge;
				graph.Unhide(current);
				planarInformation.InsertAfter(nextEdge, current);
				Edge currentReverse = representation.GetReverseEdge(current);
				representation.SetShape(current, LoopShapes[direction.GetOrdinal()]);
				representation.UpdateShape(current);
				representation.SetAngle(current, 0);
				representation.SetAngle(currentReverse, 1);
				// Nested loops get angle 0 for the loop and for the edge before it, and 1 for
				// their reverse, with faces recalculated after each insertion.
				representation.SetAngle(nextEdge, 0);
				((IFaceProvider) planarInformation).CalculateFaces();
				nextEdge = currentReverse;
				lc.Next();
			}
		}

		/// <summary>
		/// The string holds the four-direction cycle twice, so searching from the start direction
		/// finds every direction within the next four positions.
		/// </summary>
		private bool IsBetween(Direction start, Direction candidate, Direction target) {
			string directions = "^>_<^>_<";
			int startIndex = directions.IndexOf(start.ToString());
			int candidateIndex = directions.IndexOf(candidate.ToString(), startIndex);
			int targetIndex = directions.IndexOf(target.ToString(), startIndex);
			// True when the candidate comes after the target going forward from the start; with
			// the start at position 1, the target found at 2 and the candidate at 3, the result is
			// true, and a candidate equal to the start is found at the start and gives false.
			return candidateIndex > targetIndex;
		}

		/// <summary>
		/// Counts forward steps, from 0 to 3, from the first shape character of one edge to that of
		/// the other around the doubled cycle.
		/// </summary>
		private int GetTurns(Edge from, Edge to) {
			string directions = "^>_<^>_<";
			char fromChar = representation.GetShape(from)[0];
			char toChar = representation.GetShape(to)[0];
			int fromIndex = directions.IndexOf(fromChar);
			int toIndex = directions.IndexOf(toChar, fromIndex);
			// With the first character at position 3 and the second matching position 1, the
			// search from 3 finds it at 5, giving 2 turns.
			return toIndex - fromIndex;
		}
	}

	/// <summary>
	/// Hides marked split nodes and inserts them again into an orthogonal
	/// representation.
	/// </summary>
	internal sealed partial class SplitNodeHandler {
		private OrthogonalRepresentation representation;
		private GraphHider hider;
		/// <summary>
		/// A value of zero or less, as set here by default, leaves Restore without fixing any edge
		/// lengths.
		/// </summary>
		private double gridSpacing = -1d;

		public SplitNodeHandler() {
		}

		public double GridSpacing {
			set {
				gridSpacing = value;
			}
		}

		public OrthogonalRepresentation Representation {
			set {
				representation = value;
			}
		}

		/// <summary>
		/// Exactly one edge is stored per split node: its first out-edge, reversed, when it has no
		/// in-edges, otherwise its first in-edge. Restore treats the stored edge's target as the
		/// split node.
		/// </summary>
		public void HideSplitNodes(Graph graph) {
			// When the graph has no split-node data provider, nothing is hidden and the stored
			// edge list stays empty.
			IDataProvider splitNodes = graph.GetDataProvider(NodeSplitKeys.SplitNodeKey);
			splitEdges = new EdgeList();
			this.hider = new GraphHider(graph);
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok) {
				Node node = nc.Node;
				if (splitNodes != null && splitNodes.GetBool(node)) {
					// Reversing the out-edge makes the split node its target, which is the
					// orientation Restore expects.
					if (node.InDegree <= 0) {
						Edge outEdge = node.FirstOutEdge;
						graph.ReverseEdge(outEdge);
						splitEdges.Add(outEdge);
					} else {
						splitEdges.Add(node.FirstInEdge);
					}
					this.hider.Hide(node);
				}
				nc.Next();
			}
		}

		/// <summary>
		/// For each stored edge the split node is inserted again and the edge is placed at the
		/// first edge of the other endpoint that has a positive angle, splitting that angle between
		/// them.
		/// </summary>
		public void Restore() {
			InternalLayoutGraph layoutGraph = (InternalLayoutGraph) representation.GetGraph();
			PlanarInformation planar = (PlanarInformation) representation.GetPlanarInformation();
			double offset = 0d;
			IEdgeCursor ec = splitEdges.GetEdgeCursor();
			while (ec.Ok) {
				Edge edge = ec.Edge;
				// HideSplitNodes stored each edge so that its target is the split node and its
				// source the node it attaches to.
				Node splitNode = edge.Target;
				Node node = edge.Source;
				layoutGraph.ReInsertNode(splitNode);
				IEdgeCursor nodeEdges = node.GetEdgeCursor();
				while (nodeEdges.Ok) {
					Edge adjacent = nodeEdges.Edge;
					Direction direction = representation.GetDirection(adjacent);
					int angle = representation.GetAngle(adjacent);
					// Only the first edge with a positive angle is used; the break below ends the
					// scan once the edge has been inserted.
					if (angle > 0) {
						Edge reference = planar.GetReverse(planar.GetPrevious(adjacent));
						layoutGraph.ReInsertEdge(edge);
						planar.InsertEdge(edge, reference, null);
						layoutGraph.ChangeEdge(edge, adjacent, null, InsertionPosition.After, InsertionPosition.After);
						Edge reverse = planar.GetReverse(edge);
						planar.AddReverse(edge);
						planar.UpdateFaces(reverse);
						if (direction.Equals(Direction.Up)) {
							representation.SetShape(edge, "<^");
							representation.SetAngle(adjacent, 1);
							// The adjacent edge keeps 1 and the inserted edge takes the rest, so
							// an angle of 3 becomes 1 and 2 with the same total, while the reverse
							// edge gets 4.
							representation.SetAngle(edge, angle - 1);
							representation.SetAngle(reverse, 4);
							// Edges going up or down use half the split node's width, and edges
							// going left or right half its height.
							offset = layoutGraph.GetWidth(splitNode) * 0.5;
						} else if (direction.Equals(Direction.Down)) {
							representation.SetShape(edge, ">_");
							representation.SetAngle(adjacent, 1);
							representation.SetAngle(edge, angle - 1);
							representation.SetAngle(reverse, 4);
							offset = layoutGraph.GetWidth(splitNode) * 0.5;
						} else if (direction.Equals(Direction.Right)) {
							representation.SetShape(edge, "^>");
							representation.SetAngle(adjacent, 1);
							representation.SetAngle(edge, angle - 1);
							representation.SetAngle(reverse, 4);
							offset = layoutGraph.GetHeight(splitNode) * 0.5;
						} else if (direction.Equals(Direction.Left)) {
							representation.SetShape(edge, "_<");
							representation.SetAngle(adjacent, 1);
							representation.SetAngle(edge, angle - 1);
							representation.SetAngle(reverse, 4);
							offset = layoutGraph.GetHeight(splitNode) * 0.5;
						} else {
							throw new InvalidOperationException("Unknown direction!");
						}
						representation.UpdateShape(edge);
						break;
					}
					nodeEdges.Next();
				}
				// With a positive grid spacing the inserted edge's length is fixed and the
				// connection edge between the split node and its node, in both directions, gets
				// the offset in grid units.
				if (gridSpacing > 0d) {
					representation.FixLength(edge);
					Edge connection = splitNode.GetEdgeTo(node);
					// For a split node 40 wide on a vertical edge with spacing 10, the offset is
					// 20 and the length 2.
					int length = MathHelper.ToInt(MathHelper.Round(offset / gridSpacing));
					representation.SetLength(connection, length);
					representation.SetLength(planar.GetReverse(connection), length);
				}
				ec.Next();
			}
		}
	}

	/// <summary>
	/// Binary min-heap of <code>HeapEntry</code> elements.
	/// </summary>
	internal sealed class NodeHeap {
		/// <summary>
		/// Slots run from 1 to size, with slot 0 used as a sentinel by SiftUp, so a node at slot i
		/// has its children at 2i and 2i+1.
		/// </summary>
		private HeapEntry[] heap;
		private int size;

		public NodeHeap(int capacity) {
			// Two extra slots hold the sentinel at 0 and the copy SiftDown writes to size + 1 when
			// the heap is full.
			heap = new HeapEntry[capacity + 2];
			size = 0;
		}

		/// <summary>
		/// The key is stored on the entry before it is placed at the new last slot and moved up.
		/// </summary>
		public void Add(int key, HeapEntry entry) {
			size++;
			entry.Key = key;
			entry.Index = size;
			SiftUp(size, entry);
		}

		public void Clear() {
			for (int i = 1; i <= size; i++) {
				heap[i] = null;
			}
			size = 0;
		}

		/// <summary>
		/// Putting the entry into slot 0 stops the loop at the root, since its own key is never
		/// greater than itself; adding 5 then 3 moves 5 to slot 2 and puts 3 at slot 1.
		/// </summary>
		public void SiftUp(int index, HeapEntry entry) {
			heap[0] = entry;
			int parent = index / 2;
			HeapEntry parentEntry = heap[parent];
			while (parentEntry.Key > entry.Key) {
				heap[index] = parentEntry;
				parentEntry.Index = index;
				index = parent;
				parent >>= 1;
				parentEntry = heap[parent];
			}
			heap[index] = entry;
			entry.Index = index;
		}

		/// <summary>
		/// Moves the entry down, swapping it each time with its smaller child while that child's
		/// key is smaller, and updates the Index of every entry it moves.
		/// </summary>
		public void SiftDown(int index, HeapEntry entry) {
			int child = index << 1;
			heap[size + 1] = heap[size];
			while (child <= size) {
				HeapEntry childEntry = heap[child];
				if (child < size && heap[child + 1].Key < childEntry.Key) {
					child = child + 1;
					childEntry = heap[child];
				}
				if (entry.Key <= childEntry.Key) {
					break;
				}
				heap[index] = childEntry;
				childEntry.Index = index;
				index = child;
				child <<= 1;
			}
			heap[index] = entry;
			entry.Index = index;
		}

		/// <summary>
		/// The last entry fills the removed entry's slot and moves up or down from there depending
		/// on how its key compares with the removed one; removing the last entry itself only
		/// shrinks the heap.
		/// </summary>
		public void Remove(HeapEntry entry) {
			HeapEntry last = heap[size];
			heap[size] = null;
			size--;
			if (entry != last) {
				if (last.Key <= entry.Key) {
					SiftUp(entry.Index, last);
				} else {
					SiftDown(entry.Index, last);
				}
			}
		}

		/// <summary>
		/// Only moves the entry up, so the new key must not be greater than the old one.
		/// </summary>
		public void DecreaseKey(HeapEntry entry, int key) {
			entry.Key = key;
			SiftUp(entry.Index, entry);
		}

		/// <summary>
		/// Returns null on an empty heap, since emptied slots are set to null.
		/// </summary>
		public HeapEntry Min() {
			return heap[1];
		}

		public bool IsEmpty {
			get {
				return size == 0;
			}
		}

		public int Size() {
			return size;
		}
	}

	/// <summary>
	/// Key orders entries in the heap, Index is the slot kept current by every sift so Remove and
	/// DecreaseKey can find the entry, and Node and Value carry the entry's data.
	/// </summary>
	internal sealed class HeapEntry {
		internal int Key;
		internal Node Node;
		internal int Value;
		internal int Index;

		internal HeapEntry(Node node, int value) {
			Node = node;
			Value = value;
		}
	}
}
