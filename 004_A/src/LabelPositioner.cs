/*
 * Positions an edge label beside its edge's port at the north or south side of a node, and checks
 * whether the label would clash with neighbouring ports there. The constructor splits the label's
 * horizontal footprint into a left and a right extent around the port. PositionLabel turns these,
 * the node center, the port's relative x and a caller-set vertical offset into the label's
 * location. NodeAnchors records, for one node, the relative x of each qualifying port on its south
 * and north sides, keeps one PortAnchor per edge and sorts both arrays. ConflictsWithLabel
 * binary-searches those arrays, so the sort must happen before any conflict check.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Positions an edge label beside the port of its edge at a node.
/// </summary>
internal class LabelPositioner
{
	private readonly double height;
	private readonly double rightExtent;
	private readonly double leftExtent;
	private readonly LabelLayoutData labelLayoutData;
	private readonly PortAnchor anchor;
	private readonly LayoutGraph graph;
	private readonly double offset;
	private double verticalOffset;

	internal LabelPositioner(LabelLayoutData data, bool mirrored, PortAnchor anchor, double offset, LayoutGraph graph)
	{
		labelLayoutData = data;
		this.anchor = anchor;
		this.graph = graph;
		this.offset = offset;
		height = data.Height;
		PreferredPlacementDescriptor descriptor = data.PreferredPlacementDescriptor;
		// On-edge labels straddle the port evenly. Side labels put their whole width plus the
		// label distance on one side, and mirrored flips that side through the XOR. Example: width
		// 40, distance 5, left of edge and not mirrored gives leftExtent 45 and rightExtent 0;
		// mirrored gives rightExtent 45 instead.
		if (descriptor.IsOnEdge)
		{
			double halfWidth = data.Width / 2.0;
			leftExtent = halfWidth;
			rightExtent = halfWidth;
		}
		else if (descriptor.IsLeftOfEdge ^ mirrored)
		{
			leftExtent = data.Width + EdgeLabelPlacer.GetLabelDistance(data);
			rightExtent = 0.0;
		}
		else
		{
			leftExtent = 0.0;
			rightExtent = data.Width + EdgeLabelPlacer.GetLabelDistance(data);
		}
	}

	public virtual void PositionLabel()
	{
		YPoint center = graph.GetCenter(anchor.Node);
		// Anchor.Position is relative to the node center, so it is added to center.X. Example with
		// anchor 100: on-edge width 40 gives rightExtent 20 and left 80, which centres the label.
		// rightExtent 45 gives left 55. leftExtent 45 with width 40 gives 100 + 45 - 40 = 105.
		double left = rightExtent > 0.0 ? center.X + anchor.Position - rightExtent : center.X + anchor.Position + leftExtent - labelLayoutData.Width;
		// Subtracting half the height centres the label vertically on the node center shifted by
		// verticalOffset.
		LabelData().SetLocation(left, center.Y + verticalOffset - Height * 0.5);
	}

	public virtual PortAnchor Anchor
	{
		get { return anchor; }
	}

	public virtual double Offset
	{
		get { return offset; }
	}

	/// <summary>
	/// A method, as EdgeLabelPlacer, PortLabelPlacer and SimplexNodePlacer call it.
	/// </summary>
	public virtual LabelLayoutData LabelData()
	{
		return labelLayoutData;
	}

	public virtual double VerticalOffset
	{
		get { return verticalOffset; }
		set { verticalOffset = value; }
	}

	public virtual double Height
	{
		get { return height; }
	}

	public virtual double TotalWidth
	{
		get { return rightExtent + leftExtent; }
	}

	public virtual double RightExtent
	{
		get { return rightExtent; }
	}

	public virtual double LeftExtent
	{
		get { return leftExtent; }
	}

	internal static NodeAnchors CreateAnchorSet(Node node, ILayoutDataProvider provider, LayoutGraph layoutGraph, double minDistance)
	{
		return new NodeAnchors(node, provider, layoutGraph, minDistance);
	}

	internal static bool MatchesSide(PortConstraint portConstraint, sbyte side)
	{
		// A missing constraint, or one allowing any side, matches every side; otherwise the
		// numeric side values must be equal.
		return portConstraint == null || portConstraint.AtAnySide || (sbyte) portConstraint.Side == side;
	}

	/// <summary>
	/// The position of an edge's port at the north or south side of a node.
	/// </summary>
	internal class PortAnchor
	{
		private readonly double position;
		private readonly bool isNorth;
		private readonly Node node;

		internal PortAnchor(Node node, bool isNorth, double position)
		{
			this.node = node;
			this.isNorth = isNorth;
			this.position = position;
		}

		public virtual Node Node
		{
			get { return node; }
		}

		public virtual bool IsNorth
		{
			get { return isNorth; }
		}

		public virtual double Position
		{
			get { return position; }
		}
	}

	/// <summary>
	/// The sorted port positions at the north and south side of a node, used to detect labels that clash with other ports.
	/// </summary>
	internal class NodeAnchors
	{
		private readonly Node node;
		private double[] northAnchors;
		private double[] southAnchors;
		private readonly double minDistance;
		private readonly IEdgeMap anchors;

		internal NodeAnchors(Node node, ILayoutDataProvider provider, LayoutGraph layoutGraph, double minDistance)
		{
			this.node = node;
			this.minDistance = minDistance;
			anchors = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			INodeData nodeData = provider.GetNodeData(node);
			int southCount = 0;
			// Sized for the worst case of all out-edges plus all same-layer edges. southCount
			// tracks the filled part, which is copied out at 426.
			double[] south = new double[node.OutDegree + nodeData.SameLayerEdgeCount()];
			IEdgeCursor outEdges = node.GetOutEdgeCursor(null);
			while (outEdges.Ok)
			{
				Edge edge = outEdges.Edge;
				if (MatchesSide(provider.GetEdgeData(edge).SourcePortConstraint, (sbyte) PortSide.South))
				{
					double x = layoutGraph.GetSourcePointRel(edge).X;
					anchors.Set(edge, new PortAnchor(node, false, x));
					south[southCount++] = x;
				}
				outEdges.Next();
			}
			int northCount = 0;
			double[] north = new double[node.InDegree + nodeData.SameLayerEdgeCount()];
			IEdgeCursor inEdges = node.GetInEdgeCursor(null);
			while (inEdges.Ok)
			{
				Edge edge = inEdges.Edge;
				if (MatchesSide(provider.GetEdgeData(edge).TargetPortConstraint, (sbyte) PortSide.North))
				{
					double x = layoutGraph.GetTargetPointRel(edge).X;
					anchors.Set(edge, new PortAnchor(node, true, x));
					north[northCount++] = x;
				}
				inEdges.Next();
			}
			// A same-layer edge counts only if it touches this node and its constraint at this end
			// is explicitly south or north. Null constraints are skipped here, unlike MatchesSide.
			for (ListCell listCell = nodeData.FirstSameLayerEdgeCell; listCell != null; listCell = listCell.Succ())
			{
				Edge edge = (Edge) listCell.Info;
				IEdgeData edgeData = provider.GetEdgeData(edge);
				bool atSource;
				if ((atSource = (edge.Source == node)) || edge.Target == node)
				{
					PortConstraint portConstraint = atSource ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint;
					if (portConstraint != null)
					{
						double x = atSource ? layoutGraph.GetSourcePointRel(edge).X : layoutGraph.GetTargetPointRel(edge).X;
						if (portConstraint.AtSouth)
						{
							anchors.Set(edge, new PortAnchor(node, false, x));
							south[southCount++] = x;
						}
						else if (portConstraint.AtNorth)
						{
							anchors.Set(edge, new PortAnchor(node, true, x));
							north[northCount++] = x;
						}
					}
				}
			}
			southAnchors = new double[southCount];
			System.Array.Copy(south, 0, southAnchors, 0, southCount);
			northAnchors = new double[northCount];
			System.Array.Copy(north, 0, northAnchors, 0, northCount);
			ArrayUtilities.SortDoubles(southAnchors);
			ArrayUtilities.SortDoubles(northAnchors);
		}

		public virtual bool ConflictsWithLabel(LabelPositioner positioner)
		{
			PortAnchor anchor = positioner.Anchor;
			double[] positions = anchor.IsNorth ? NorthAnchors : SouthAnchors;
			int index = ArrayUtilities.BinarySearchDoubles(positions, anchor.Position);
			if (index < 0)
			{
				// A negative index means the label's port x is not among the recorded positions,
				// and this is treated as a conflict.
				return true;
			}
			// The previous port plus minDistance must not pass the label's start at anchor minus
			// rightExtent. Example: positions 0, 50, 100, anchor 50, rightExtent 45, minDistance
			// 10 gives 0 + 10 > 5, a conflict.
			if (index > 0 && !(positions[index - 1] + minDistance <= anchor.Position - positioner.RightExtent))
			{
				return true;
			}
			// Symmetric check on the right: the next port minus minDistance must be at least
			// anchor plus leftExtent. The last port in the array has no right neighbour and
			// passes.
			return index + 1 < positions.Length && positions[index + 1] - minDistance < anchor.Position + positioner.LeftExtent;
		}

		public virtual PortAnchor GetAnchor(Edge edge)
		{
			return (PortAnchor) anchors.Get(edge);
		}

		public virtual double[] SouthAnchors
		{
			get { return southAnchors; }
		}

		public virtual Node Node
		{
			get { return node; }
		}

		public virtual double[] NorthAnchors
		{
			get { return northAnchors; }
		}
	}
}
