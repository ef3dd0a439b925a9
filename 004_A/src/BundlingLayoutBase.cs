using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using Geom = zaldaNia.Algorithms.Geometry.Geom;
using YVector = zaldaNia.Algorithms.Geometry.YVector;
using zaldaNia.Layout;
using Util = zaldaNia.Algorithms.Util;

/// <summary>
/// Common base class for layout graph edge bundling algorithms.
/// </summary>
internal abstract class BundlingLayoutBase : ILayoutAlgorithm
{
	/// <summary>
	/// Key instance that is used to register the <see cref="EdgeBundling"/> instance for a graph.
	/// </summary>
	internal static readonly GraphDpKey<EdgeBundling> EdgeBundlingDpKey = new GraphDpKey<EdgeBundling>(typeof(BundlingLayoutBase), "EdgeBundlingDpKey");

	/// <summary>
	/// The node mapping.
	/// </summary>
	protected INodeMap NodeInfoMap;

	/// <summary>
	/// The layout graph.
	/// </summary>
	protected LayoutGraph Graph;

	/// <summary>
	/// The <see cref="EdgeBundling"/> to apply.
	/// </summary>
	protected EdgeBundling Bundling;

	/// <summary>
	/// Traverses a chain towards the successor nodes.
	/// </summary>
	protected const sbyte Forward = 0;

	/// <summary>
	/// Traverses a chain towards the predecessor nodes.
	/// </summary>
	protected const sbyte Backward = 1;

	/// <summary>
	/// Traverses a chain towards the sibling nodes.
	/// </summary>
	protected const sbyte Both = 2;

	/// <summary>
	/// Per-node helper class.
	/// </summary>
	protected class BundlingNodeInfo
	{
		/// <summary>
		/// Creates a new node info with the specified degree. </summary>
		/// <param name="degree"> the degree of the node info </param>
		public BundlingNodeInfo(int degree)
		{
			this.degree = degree;
		}

		/// <summary>
		/// Gets the parent node. </summary>
		/// <returns> the parent node </returns>
		internal virtual Node GetParent()
		{
			return this.parent;
		}

		/// <summary>
		/// Sets the parent node. </summary>
		/// <param name="parent"> the parent node </param>
		internal virtual void SetParent(Node parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// Sets the anchor node. </summary>
		/// <param name="anchor"> the anchor node </param>
		internal virtual void SetAnchor(Node anchor)
		{
			this.anchor = anchor;
		}

		/// <summary>
		/// Gets the anchor node. </summary>
		/// <returns> the anchor node </returns>
		internal virtual Node GetAnchor()
		{
			return this.anchor;
		}

		/// <summary>
		/// Sets the sibling node. </summary>
		/// <param name="sibling"> the sibling node </param>
		internal virtual void SetSibling(Node sibling)
		{
			this.sibling = sibling;
		}

		/// <summary>
		/// Gets the sibling node. </summary>
		/// <returns> the sibling node </returns>
		internal virtual Node GetSibling()
		{
			return this.sibling;
		}

		/// <summary>
		/// Sets the predecessor node. </summary>
		/// <param name="predecessor"> the predecessor node </param>
		internal virtual void SetPredecessor(Node predecessor)
		{
			this.predecessor = predecessor;
		}

		/// <summary>
		/// Gets the predecessor node. </summary>
		/// <returns> the predecessor node </returns>
		internal virtual Node GetPredecessor()
		{
			return this.predecessor;
		}

		/// <summary>
		/// Sets the successor node. </summary>
		/// <param name="successor"> the successor node </param>
		internal virtual void SetSuccessor(Node successor)
		{
			this.successor = successor;
		}

		/// <summary>
		/// Gets the successor node. </summary>
		/// <returns> the successor node </returns>
		internal virtual Node GetSuccessor()
		{
			return this.successor;
		}

		/// <summary>
		/// Sets the partner node. </summary>
		/// <param name="partner"> the partner node </param>
		internal virtual void SetPartner(Node partner)
		{
			this.partner = partner;
		}

		/// <summary>
		/// Gets the partner node. </summary>
		/// <returns> the partner node </returns>
		internal virtual Node GetPartner()
		{
			return this.partner;
		}

		/// <summary>
		/// Sets the origin node. </summary>
		/// <param name="origin"> the origin node </param>
		internal virtual void SetOrigin(Node origin)
		{
			this.origin = origin;
		}

		/// <summary>
		/// Gets the origin node. </summary>
		/// <returns> the origin node </returns>
		internal virtual Node GetOrigin()
		{
			return this.origin;
		}

		/// <summary>
		/// Sets the level. </summary>
		/// <param name="level"> the level </param>
		internal virtual void SetLevel(int level)
		{
			this.level = level;
		}

		/// <summary>
		/// Gets the level. </summary>
		/// <returns> the level </returns>
		internal virtual int GetLevel()
		{
			return this.level;
		}

		/// <summary>
		/// Returns the degree given at construction. </summary>
		/// <returns> the degree </returns>
		internal virtual int GetDegree()
		{
			return this.degree;
		}

		private Node parent;
		private Node anchor;
		private Node predecessor;
		private Node successor;
		private Node partner;
		private Node sibling;
		private Node origin;
		private int degree;
		private int level;

		public const int KindNormal = 0;
		public const int KindMarked = 1;
	}

	/// <summary>
	/// Computes the bend points of an edge.
	/// </summary>
	/// <param name="edge"> the edge </param>
	/// <param name="strength"> the bundling strength </param>
	/// <param name="considerDirection"> whether the edge direction is considered </param>
	/// <returns> the control points for the edge </returns>
	protected abstract YPoint[] ComputeBendPoints(Edge edge, double strength, bool considerDirection);

	protected virtual bool IsSourceLeaf(Edge edge)
	{
		return this.IsFreeNode(edge.Source);
	}

	/// <summary>
	/// Checks whether a node has a node info whose degree is zero.
	/// </summary>
	protected virtual bool IsFreeNode(Node node)
	{
		// A node without an info counts as not free.
		return this.GetNodeInfo(node) != null && this.GetNodeInfo(node).GetDegree() == 0;
	}

	/// <summary>
	/// Finds the node where the chain starting at <paramref name="node"/> meets the chain starting at <paramref name="otherNode"/>. </summary>
	/// <param name="node"> the node to start from </param>
	/// <param name="otherNode"> the node to locate </param>
	/// <param name="dir">the direction to search in: <see cref="Forward"/> or any other value for <see cref="Both"/>. </param>
	/// <returns> the meeting node, or <c>null</c> if such a node does not exist </returns>
	protected virtual Node FindMeetingNode(Node node, Node otherNode, sbyte dir)
	{
		Node nextNode = null;
		NodeList bundle1, bundle2;

		if (dir == Forward)
		{
			bundle1 = this.CollectChain(node, Forward);
			bundle2 = this.CollectChain(otherNode, Backward);
		}
		else
		{
			bundle1 = this.CollectChain(node, Both);
			bundle2 = this.CollectChain(otherNode, Both);
		}

		// The set lets each node of the first chain be tested against the whole second chain
		// without rescanning it.
		HashSet bundle2Set = new HashSet(bundle2);
		// A chain of one node means that node has no link in that direction, so it is itself taken
		// as the meeting node.
		if (bundle1.Count == 1)
		{
			//if node is only the one in bundle
			nextNode = node;
		}
		else if (bundle2.Count == 1)
		{
			//if otherNode is only the one in bundle
			nextNode = otherNode;
		}
		else
		{
			IToggleable it1 = bundle1.GetForwardIterator();

			Node bundle1Node;
			while (it1.IsEnabled())
			{
				bundle1Node = (Node)it1.GetValue();
				if (dir == Forward)
				{
					// In the Forward case the parent of a chain node is tested before the node
					// itself. A node whose parent lies on the other chain is returned even if the
					// node itself is not on it.
					if (bundle2Set.Contains(this.GetNodeInfo(bundle1Node).GetParent()))
					{
						nextNode = bundle1Node;
						break;
					}
					else if (bundle2Set.Contains(bundle1Node))
					{
						nextNode = bundle1Node;
						break;
					}
				}
				else
				{
					if (bundle2Set.Contains(bundle1Node))
					{
						nextNode = bundle1Node;
						break;
					}
				}
			}
		}
		// The result stays null when the two chains share no node.
		return nextNode;
	}

	/// <summary>
	/// Assigns a new marked node info to each node. </summary>
	protected virtual void InitNodeInfos()
	{
		INodeCursor inc = this.Graph.GetNodeCursor();
		while (inc.Ok)
		{
			// KindMarked (1) is passed as the degree. Every info created here therefore has degree
			// 1, and IsFreeNode returns false for it.
			BundlingNodeInfo ebu = new BundlingNodeInfo(BundlingNodeInfo.KindMarked);
			this.NodeInfoMap.Set(inc.Node, ebu);
			inc.Next();
		}
	}

	/// <summary>
	/// Collects all nodes connected with <c>node</c> in direction <c>dir</c>. </summary>
	/// <param name="node"> the start node of the chain </param>
	/// <param name="dir">the direction, in which the chain is traversed: <see cref="Forward"/>, <see cref="Backward"/>
	/// or <see cref="Both"/>. </param>
	/// <returns> a list of all nodes in the chain, starting with <c>node</c>. </returns>
	protected virtual NodeList CollectChain(Node node, sbyte dir)
	{
		NodeList bundle = new NodeList();
		bundle.Add(node);

		Node next = this.GetNextNode(node, dir);

		// This walks until a successor, predecessor or sibling link is null. A cyclic chain would
		// never end.
		while (next != null)
		{
			bundle.Add(next);
			next = this.GetNextNode(next, dir);
		}
		return bundle;
	}

	/// <summary>
	/// Moves along the chain from a node until the given goal node is reached. </summary>
	/// <param name="node">          the node to start from </param>
	/// <param name="goalRight">     the node at which to stop </param>
	/// <param name="dir">the direction to go, one of: <see cref="Forward"/>, <see cref="Backward"/>, or <see cref="Both"/>. </param>
	/// <returns> a node list containing the nodes from <c>node</c> up to <c>goalRight</c> </returns>
	protected virtual NodeList CollectPath(Node node, Node goalRight, sbyte dir)
	{
		NodeList bundle = new NodeList();
		bool found = false;
		Node currentNode = node;
		// goalRight must lie on the chain from node in direction dir. Otherwise GetNextNode
		// eventually returns null and the next Equals call throws.
		while (!found)
		{
			bundle.Add(currentNode);

			if (currentNode.Equals(goalRight))
			{ //if goalRight has been reached, stop
				found = true;
			} //otherwise continue collecting nodes in direction dir
			else
			{
				currentNode = this.GetNextNode(currentNode, dir);
			}
		}
		return bundle;
	}

	/// <summary>
	/// Returns the <see cref="BundlingNodeInfo"/> stored for a node. </summary>
	/// <param name="node">          node, to get the node info for </param>
	/// <returns> the node's info </returns>
	protected virtual BundlingNodeInfo GetNodeInfo(Node node)
	{
	   return (BundlingNodeInfo)this.NodeInfoMap.Get(node);
	}

	/// <summary>
	/// Sets the node info for a node. </summary>
	/// <param name="node">          node, to set the node info for </param>
	/// <param name="bundle">         the node info </param>
	protected virtual void SetNodeInfo(Node node, BundlingNodeInfo bundle)
	{
		this.NodeInfoMap.Set(node, bundle);
	}

	/// <summary>
	/// Applies a <see cref="CurveFittingLayoutStage"/> to those edges whose bundle descriptor requests Bezier fitting. </summary>
	/// <param name="layoutGraph"> the graph to be laid out </param>
	/// <param name="edges"> the <see cref="IEdgeCursor"/> denoting the edges to which Bezier fitting may be applied </param>
	/// <param name="error"> the maximal error threshold used in Bezier fitting </param>
	protected virtual void ApplyCurveFitting(LayoutGraph layoutGraph, IEdgeCursor edges, double error)
	{
		CurveFittingLayoutStage layouter = new CurveFittingLayoutStage(null);
		layouter.MaximumError = error;

		object affectedEdgesKey = layouter.AffectedEdgesDpKey;
		IEdgeMap affectedEdges = Util.Maps.CreateHashedEdgeMap();

		// The curve fitting stage only runs if at least one edge asks for Bezier fitting. Its edge
		// map is registered just for that run and removed afterwards.
		bool isEmpty = true;
		while (edges.Ok)
		{
			Edge currEdge = edges.Edge;
			if (this.GetBundleDescriptor(layoutGraph, currEdge).BezierFitting)
			{
				affectedEdges.SetBool(currEdge, true);
				isEmpty = false;
			}
			edges.Next();
		}

		if (!isEmpty)
		{
			layoutGraph.AddDataProvider(affectedEdgesKey, affectedEdges);
			layouter.ApplyLayout(layoutGraph);
			layoutGraph.RemoveDataProvider(affectedEdgesKey);
		}
	}

	/// <summary>
	/// Replaces the bends of the given edges by points of a spline through their computed control points. </summary>
	/// <param name="layoutGraph"> The graph to be laid out </param>
	/// <param name="edges">       The <see cref="EdgeList"/> denoting the edges to route </param>
	protected virtual void RouteBundledEdges(LayoutGraph layoutGraph, EdgeList edges)
	{
		if (edges != null && !edges.IsEmpty())
		{
			IEdgeCursor edgeCursor = edges.Edges();

			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;

				EdgeBundleDescriptor ebd = this.GetBundleDescriptor(layoutGraph, edge);
				YPoint[] yps = ComputeBendPoints(edge, Bundling.BundlingStrength, ebd.ConsiderDirection);

				IEdgeLayout el = layoutGraph.GetLayout(edge);
				// The old bends are cleared before the new ones are added. Without this the spline
				// points would be appended to the previous route.
				el.ClearPoints();
				ObjectArrayList pointList = CreateSplinePoints(yps);
				// The first and last spline points are left out, and only the interior ones become
				// bends. The edge layout holds bends only, while the ends belong to the edge's
				// source and target.
				for (int i = 1; i < pointList.Count - 1; i++)
				{
					YPoint pp = (YPoint)pointList[i];
					el.AddPoint(pp.X, pp.Y);
				}

				edgeCursor.Next();
			}
		}
	}

	/// <summary>
	/// Implements one or more bundle processing algorithm(s) for the given graph.
	/// </summary>
	/// <param name="graph"> the graph to apply the algorithm to </param>
	public abstract void ApplyLayout(LayoutGraph graph);

	/// <summary>
	/// Returns the successor, the predecessor or the sibling node of <c>node</c> depending on <c>dir</c>. </summary>
	/// <param name="node">          the current node </param>
	/// <param name="dir">the direction to go, either <see cref="Forward"/>, <see cref="Backward"/>, or <see cref="Both"/> </param>
	private Node GetNextNode(Node node, sbyte dir)
	{
		// The node must have an info, because a missing one throws here. Any dir other than
		// Forward or Backward is treated as Both.
		BundlingLayoutBase.BundlingNodeInfo bundle = this.GetNodeInfo(node);
		if (dir == Forward)
		{
			return bundle.GetSuccessor();
		}
		else if (dir == Backward)
		{
			return bundle.GetPredecessor();
		}
		else
		{
			return bundle.GetSibling();
		}
	}

	/// <summary>
	/// Computes an intermediate point of the cubic B-spline curve segment defined by the given four control points at the given
	/// parameter value.
	/// </summary>
	/// <param name="points">    The array of control points </param>
	/// <param name="t">         The parameter value </param>
	/// <returns>        A point on the curve defined by the control points. </returns>
	private static YPoint ComputeBSplinePoint(YPoint[] points, double t)
	{
		// This is the row vector [t³, t², t, 1]. Multiplying it by the basis matrix gives the four
		// blending weights.
		double[][] t1 = new double[][] { new double[] { System.Math.Pow(t, 3), System.Math.Pow(t, 2), t, 1 } };
		double[][] t2 = new double[][] { new double[] { -1, 3, -3, 1 }, new double[] { 3, -6, 3, 0 }, new double[] { -3, 0, 3, 0 }, new double[] { 1, 4, 1, 0 } };
		t2 = MultiplyMatrices(t1, t2);
		double[][] x = new double[][] { new double[] { points[0].X }, new double[] { points[1].X }, new double[] { points[2].X }, new double[] { points[3].X } };
		double[][] y = new double[][] { new double[] { points[0].Y }, new double[] { points[1].Y }, new double[] { points[2].Y }, new double[] { points[3].Y } };

		// The basis matrix is the uniform cubic B-spline matrix without its 1/6 factor, so the
		// factor is applied here. At t = 0 the point is (p0 + 4·p1 + p2) / 6.
		double xVal = MultiplyMatrices(t2, x)[0][0] / 6;
		double yVal = MultiplyMatrices(t2, y)[0][0] / 6;

		return new YPoint(xVal, yVal);
	}

	/// <summary>
	/// Computes an intermediate point of the quadratic Bezier curve defined by the three control points at the given parameter value.
	/// </summary>
	/// <param name="points">    The array of control points </param>
	/// <param name="t">         The parameter value </param>
	/// <returns>        A point on the curve defined by the control points. </returns>
	private static YPoint ComputeBezierPoint(YPoint[] points, double t)
	{

		// This is a quadratic Bezier curve: t = 0 gives points[0] and t = 1 gives points[2].
		// points[1] is only approached, never passed through.
		double xVal = System.Math.Pow((1.0 - t), 2) * points[0].X + 2 * (1 - t) * t * points[1].X + System.Math.Pow(t, 2) * points[2].X;
		double yVal = System.Math.Pow((1.0 - t), 2) * points[0].Y + 2 * (1 - t) * t * points[1].Y + System.Math.Pow(t, 2) * points[2].Y;

		return new YPoint(xVal, yVal);
	}

	/// <summary>
	/// Multiplies two 2D-matrices.
	/// </summary>
	/// <param name="mat1">     The first matrix </param>
	/// <param name="mat2">     The second matrix </param>
	/// <returns>    The product of both matrices </returns>
	private static double[][] MultiplyMatrices(double[][] mat1, double[][] mat2)
	{

		// The result has as many rows as mat1 and as many columns as mat2. The number of columns
		// in mat1 must equal the number of rows in mat2.
		double[][] result = (double[][])LangSupport.NewJaggedArray(typeof(double), mat1.Length, mat2[0].Length);
		for (int i = 0; i < mat1.Length; i++)
		{
			for (int j = 0; j < mat2[0].Length; j++)
			{
				result[i][j] = 0.0;
				for (int k = 0; k < mat1[0].Length; k++)
				{
					result[i][j] += (mat1[i][k] * mat2[k][j]);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Removes points at the start of a polyline that are closer to its first point than a given threshold, and
	/// points at the end that are closer to its last point than that threshold.
	/// </summary>
	/// <param name="points">The polyline</param>
	/// <param name="distance">The threshold distance</param>
	private static void TrimEnds(ObjectArrayList points, double distance)
	{
		//return if only one or two points are there
		if (points.Count < 3)
		{
			// With fewer than three points there is nothing between the ends to trim.
			return;
		}

		// Find first point that is at least distance away
		IToggleable pointIt1 = points.GetIterator();
		YPoint firstPoint = (YPoint)pointIt1.GetValue();
		while (pointIt1.IsEnabled())
		{
			YPoint yp = (YPoint)pointIt1.GetValue();
			if (firstPoint.DistanceTo(yp) < distance)
			{
				pointIt1.Toggle();
			}
			else
			{
				break;
			}
		}

		//return if only one or two points are left
		if (points.Count < 3)
		{
			return;
		}

		// Now find the last point that is at least distance away
		IListIterator pointIt2 = points.GetListIterator(points.Count);
		YPoint lastPoint = (YPoint)pointIt2.Previous();
		while (pointIt2.HasPrevious())
		{
			YPoint yp = (YPoint)pointIt2.Previous();
			if (lastPoint.DistanceTo(yp) < distance)
			{
				pointIt2.Toggle();
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Removes points of a polyline that contribute only very low to its overall shape.
	/// </summary>
	/// <param name="points">The polyline</param>
	/// <param name="startPos">The start index</param>
	/// <param name="endPos">The end index</param>
	/// <param name="error">The maximum error to allow</param>
	/// <returns>The simplified polyline</returns>
	private static ObjectArrayList SimplifyPolyline(ObjectArrayList points, int startPos, int endPos, float error)
	{
		float maxDist = 0;
		int maxPos = startPos;

		for (int i = startPos + 1; i < endPos; i++)
		{
			YPoint yp1 = (YPoint)points[i];
			YPoint yp2 = (YPoint)points[startPos];
			YPoint yp3 = (YPoint)points[endPos];
			// This is the distance of the inner point from the segment between the two span ends.
			// The farthest point decides whether the span is split.
			float dis = (float)Geom.DistanceToLineSegment(yp1.X, yp1.Y, yp2.X, yp2.Y, yp3.X, yp3.Y);
			if (dis > maxDist)
			{
				maxPos = i;
				maxDist = dis;
			}
		}

		ObjectArrayList simp = new ObjectArrayList();
		if (maxDist > error)
		{
			// The split point ends the first half and starts the second, and both halves are
			// appended.
			ObjectArrayList p1 = SimplifyPolyline(points, startPos, maxPos, error);
			ObjectArrayList p2 = SimplifyPolyline(points, maxPos, endPos, error);
			simp.AddAll(p1);
			simp.AddAll(p2);
		}
		else
		{
			//only start and end are kept
			simp.Add((YPoint)points[startPos]);
			simp.Add((YPoint)points[endPos]);
		}
		return simp;
	}

	/// <summary>
	/// Gets the <see cref="EdgeBundleDescriptor"/> of the given <see cref="Edge"/>.
	/// </summary>
	/// <param name="lg">The layout graph.</param>
	/// <param name="e">The edge.</param>
	/// <returns>The <see cref="EdgeBundleDescriptor"/> of the <see cref="Edge"/> or, if none can be found, a copy of the default descriptor of <c>Bundling</c>.</returns>
	private EdgeBundleDescriptor GetBundleDescriptor(LayoutGraph lg, Edge e)
	{
		IDataProvider dp = lg.GetDataProvider(EdgeBundling.EdgeBundleDescriptorDpKey);
		if (dp != null)
		{
			object o = dp.Get(e);
			if (o != null)
			{
				return (EdgeBundleDescriptor)o;
			}
		}
		// When no descriptor is found, a new copy of the default is returned on every call.
		// Changes to it are not kept.
		return new EdgeBundleDescriptor(Bundling.DefaultBundleDescriptor);
	}

	/// <summary>
	/// Creates intermediate points of a spline through the given control points. </summary>
	/// <param name="yppoints">   An array of control points </param>
	/// <returns>         A list with the simplified curve points </returns>
	internal static ObjectArrayList CreateSplinePoints(YPoint[] yppoints)
	{
		ObjectArrayList newPoints = new ObjectArrayList();
		YPoint sPoint;
		int sLength = yppoints.Length;

		// Fewer than three control points give an empty list. RouteBundledEdges then adds no
		// bends, so the edge becomes straight.
		if (yppoints.Length < 3)
		{
			return newPoints;
		}
		else if (sLength == 3)
		{
			// we only have three points: quadratic interpolation
			sPoint = ComputeBezierPoint(yppoints, 0.0);
			newPoints.Add(sPoint);
			for (double j = 0.01; j <= 1.0; j += 0.01)
			{
				sPoint = ComputeBezierPoint(yppoints, j);
				newPoints.Add(sPoint);
			}
		}
		else
		{
			// cubic B-spline through the control points
			YPoint[] np = new YPoint[4]; //array of points

			// duplicate the first point
			for (int i = 0; i < np.Length - 1; i++)
			{
				np[i] = yppoints[0];
			}

			YPoint p1 = np[0];
			YPoint p2 = null;
			// The first three window slots start as copies of the first control point, and the
			// loop runs two steps past the last index so the last point is repeated too. A uniform
			// cubic B-spline only reaches an end point when that point is tripled, so this makes
			// the curve start and end on the first and last control points. With 4 control points
			// the loop runs for i = 1..5, giving 5 segments of 11 points each, 55 points in all,
			// before trimming.
			for (int i = 1; i < yppoints.Length + 2; i++)
			{ // watch the +2 to repeat the last point
				if (i < sLength)
				{
					np[3] = yppoints[i];
				}
				else
				{
					np[3] = yppoints[sLength - 1];
				}
				newPoints.Add(p1); // set the starting point
				// t runs 0.1 to 1.0 and leaves out 0. The segment start is added once from p1,
				// which is the end of the previous segment, so shared points are not doubled.
				for (double j = 1.0; j <= 10.0; j++)
				{ // interpolate in 10 points
					p2 = ComputeBSplinePoint(np, j / 10.0);
					newPoints.Add(p2);
				} // j for
				p1 = p2;
				// This shifts the four-point window by one control point. Changing the order of
				// these assignments would overwrite np[1] or np[2] before it is copied.
				np[0] = np[1]; // now that we went one curve ahead...
				np[1] = np[2]; // ...we reuse some points in the next
				np[2] = np[3];
			} // i for
		}
		// Points within 5 units of either end are dropped before simplifying. The spline crowds
		// points near the repeated end points.
		TrimEnds(newPoints, 5.0);

		// This keeps only points that lie more than 1 unit off the chord of their span, applied
		// recursively. The result always holds the first and last remaining points.
		return SimplifyPolyline(newPoints, 0, newPoints.Count - 1, 1f);
	}

	/// <summary>
	/// Creates a polyline through points equally spaced between the start and end points of the given polyline.
	/// </summary>
	/// <param name="points">        The possibly shaped polyline </param>
	/// <param name="percentage">    The amount of distortion </param>
	/// <returns>        The straightened polyline </returns>
	internal static YPoint[] StraightenPoints(ObjectArrayList points, double percentage)
	{
		YPoint[] straightPoints = new YPoint[points.Count];

		// The input needs at least one point. With one point, both ends are the same slot and the
		// loop does not run.
		int newLength = points.Count - 1;
		straightPoints[0] = (YPoint)points[0];
		straightPoints[newLength] = (YPoint)points[newLength];

		for (int i = 1; i < newLength; i++)
		{
			YPoint point = (YPoint)points[i];
			// percentage 1 keeps the point unchanged, and percentage 0 puts it at its evenly
			// spaced place on the start–end line. For example, with ends (0,0) and (10,0), middle
			// point (5,4) and percentage 0.5, the result is (5,2).
			double xVal = percentage * point.X + (1d - percentage) * (straightPoints[0].X + (double)i / newLength * (straightPoints[newLength].X - straightPoints[0].X));
			double yVal = percentage * point.Y + (1d - percentage) * (straightPoints[0].Y + (double)i / newLength * (straightPoints[newLength].Y - straightPoints[0].Y));
			straightPoints[i] = new YPoint(xVal, yVal);
		}

		return straightPoints;
	}

	/// <summary>
	/// Calculates an intermediate vector between two vectors with respect to the ratio and the angle between the two
	/// vectors.
	/// </summary>
	/// <param name="vec1"> The first vector </param>
	/// <param name="vec2"> The second vector </param>
	/// <param name="ratio"> The additional rotation in degrees </param>
	/// <returns>       The normalized vector between <c>vec1</c> and <c>vec2</c> </returns>
	internal static YVector ComputeBisector(YVector vec1, YVector vec2, double ratio)
	{
		YVector vec;
		double rad;
		// Rotation starts from whichever vector makes the angle of at most π. That way the half
		// angle always points into the smaller gap. ratio is in degrees and is added after
		// conversion.
		if (YVector.Angle(vec1, vec2) <= System.Math.PI)
		{
			rad = YVector.Angle(vec1, vec2);
			vec = vec1;
		}
		else
		{
			rad = YVector.Angle(vec2, vec1);
			vec = vec2;
		}
		YVector res = vec.Rotate(rad / 2 + Geom.ToRadians(ratio));
		// The result is normalized, so only its direction matters.
		res.Norm();
		return res;
	}

	/// <summary>
	/// Returns the dominant point of the nodes of the given cursor. </summary>
	/// <param name="nodes"> Cursor over the nodes </param>
	/// <param name="graph"> The corresponding layout graph </param>
	/// <returns> The center of the nodes </returns>
	internal static YPoint ComputeCenterIntersection(INodeCursor nodes, LayoutGraph graph)
	{
		// With fewer than two nodes there is no centre, so null is returned. Two nodes give their
		// midpoint. Three or more nodes use only the first three centres, and the result is where
		// the perpendicular bisectors of m1–m2 and m2–m3 cross, the circumcentre.
		if (nodes.Size < 2)
		{
			return null; //undefined dominant point
		}
		else if (nodes.Size == 2)
		{
			YPoint m1 = graph.GetCenter(nodes.Node);
			// This advances the cursor that the caller passed in. Callers see it moved past the
			// nodes that were read.
			nodes.Next();
			YPoint m2 = graph.GetCenter(nodes.Node);
			return YPoint.MidPoint(m1, m2);
		}
		else
		{
			// Three fictional segments
			YPoint m1 = graph.GetCenter(nodes.Node);
			nodes.Next();
			YPoint m2 = graph.GetCenter(nodes.Node);
			nodes.Next();
			YPoint m3 = graph.GetCenter(nodes.Node);
			// Now calculate intersection of both mid perpendiculars
			return Geom.CalcIntersection(YPoint.MidPoint(m1, m2), YVector.OrthoNormal(new YVector(m1, m2)), YPoint.MidPoint(m2, m3), YVector.OrthoNormal(new YVector(m2, m3)));
		}
	}

	/// <summary>
	/// Returns a point at distance <c>dpDistance</c> from the source node's center, in a direction derived from
	/// the angle between the x-axis and the direction to the target node. </summary>
	/// <param name="lg"> The corresponding layout graph </param>
	/// <param name="src"> The source node </param>
	/// <param name="tgt"> The target node </param>
	/// <param name="ws"> The Width of the source node's surrounding rectangle </param>
	/// <param name="wt"> The Width of the target node's surrounding rectangle </param>
	/// <param name="dpDistance"> The distance from the source center to the resulting point </param>
	/// <returns> <c>YPoint</c> that has the calculated coordinates </returns>
	internal static YPoint ComputeSelfLoopPoint(LayoutGraph lg, Node src, Node tgt, double ws, double wt, double dpDistance)
	{

		YPoint pSrc = lg.GetCenter(src);
		YPoint pTgt = lg.GetCenter(tgt);

		// pieWidth only sets the length of v1, which is scaled away later. Only the direction
		// taken from it is used.
		double pieWidth = System.Math.Min(ws, wt) / 2;

		// The first vector is parallel to the x-axis
		YVector v1 = new YVector(new YPoint(pSrc.X + pieWidth, pSrc.Y), pSrc);

		// The second vector points to the target node center
		YVector v2 = new YVector(pTgt, pSrc);

		// Calculate the angle between the two vectors.
		double rot = YVector.Angle(v1, v2);

		// resulting vector starts in the same direction as v1, is rotated by angle rot and has length dpDistance
		YVector vRes = v1.Rotate(rot);
		// Normalizing before scaling makes the offset exactly dpDistance long, whatever the length
		// of v1.
		vRes.Norm();
		vRes.Scale(dpDistance);

		// Add calculated vector onto source center position to get result
		return new YPoint(pSrc.X + vRes.X, pSrc.Y + vRes.Y);
	}
}
