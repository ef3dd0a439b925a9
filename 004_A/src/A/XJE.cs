/*
 * Sorts a graph's edges into groups: for each node, the first in-scope edge toward a given
 * neighbour becomes that pair's representative. Each later edge toward the same neighbour is added
 * to the representative's list in CN, appended to SN and passed to graph.YE. PF and RF both create
 * CN and call RX before the core pass, then UnhideEdges empties SN through graph.OE. Only PF then
 * runs TX, which gives each group to EJE.ME together with a line distance, derived from node
 * geometry when adaptive distances are on. CN is passed to graph.SC at the end, so it lasts only
 * for one call.
 */
using System;
using System.Collections;
namespace A
{
	public class XJE:JG
	{
		private void  InitBlock()
		{
			SN = new UBE();
			lineDistance = 10.0;
		}
		
		/// <summary>
		/// Chains to the parameterless constructor, so InitBlock runs before AV is assigned.
		/// </summary>
		public XJE(YCE coreLayouter) : this()
		{
			AV = coreLayouter;
		}
		
		public XJE():base()
		{
			InitBlock();
		}
		/// <summary>
		/// Tolerance used by IsDegenerate and Contains.
		/// </summary>
		private const double Epsilon = 0.001;
		/// <summary>
		/// Edges set aside by RX, in the order they were found.
		/// </summary>
		protected UBE SN;
		/// <summary>
		/// Maps each representative edge to the UBE of edges grouped with it. An edge with no
		/// followers has no entry.
		/// </summary>
		public XBE CN;
		private double lineDistance;
		internal bool directedMode;
		private double absJoinEndDistance = 20.0;
		/// <summary>
		/// When joinEnds is set, TX skips the adaptive branch entirely.
		/// </summary>
		private bool joinEnds;
		private double relJoinEndDistance = 0.1;
		private bool adjustLeadingEdge = true;
		private bool adaptiveLineDistances = true;
		/// <summary>
		/// Optional edge keys. With JC registered, only edges for which its M returns true are
		/// grouped. With EN registered, each node's edges are ordered by MasterEdgeComparer first.
		/// </summary>
		public static readonly System.Object JC = "y.layout.ParallelEdgeLayouter.SCOPE_DPKEY";
		public static readonly System.Object EN = "y.layout.ParallelEdgeLayouter.MASTER_EDGE_DPKEY";
		virtual public bool NX
		{
			set
			{
				directedMode = value;
			}
			
			get
			{
				return directedMode;
			}
			
		}
		virtual public bool PX
		{
			set
			{
				adaptiveLineDistances = value;
			}
			
			get
			{
				return adaptiveLineDistances;
			}
			
		}
		virtual public double LX
		{
			set
			{
				lineDistance = value;
			}
			
			get
			{
				return lineDistance;
			}
			
		}
		/// <summary>
		/// Line through (x, y) and (x + dx, y + dy), compared by intercept. For example, a line
		/// through (2, 0) with direction (1, 1) has slope 1 and intercept 0 - 2 = -2. A line within
		/// 1e-5 of vertical through x = 3 gets -3. Lines built in one call share one direction, so
		/// the intercept separates parallel lines.
		/// </summary>
		internal class DirectedLine : System.IComparable
		{
			internal DirectedLine(CY segment) : this(segment.W, segment.RE())
			{
			}
			
			internal DirectedLine(double x, double y, IY direction):this(x, y, direction.L, direction.T)
			{
			}
			
			internal DirectedLine(RY point, IY direction):this(point.T, point.R, direction.L, direction.T)
			{
			}
			
			private const double VerticalTolerance = 1.0E-05;
			private readonly double x1;
			private readonly double y1;
			private readonly double x2;
			private readonly double y2;
			private readonly double intercept;
			internal DirectedLine(double x, double y, double dx, double dy)
			{
				this.x1 = x;
				this.y1 = y;
				this.x2 = x + dx;
				this.y2 = y + dy;
				this.intercept = this.ComputeIntercept();
			}
			
			private double ComputeIntercept()
			{
				if (System.Math.Abs(x1 - x2) < VerticalTolerance)
				{
					return - x1;
				}
				double slope = (y2 - y1) / (x2 - x1);
				return y1 - x1 * slope;
			}
			
			/// <summary>
			/// Callers treat a null result as no crossing.
			/// </summary>
			public static RY Intersection(DirectedLine first, DirectedLine second)
			{
				return MU.I(first.x1, first.y1, first.x2, first.y2, second.x1, second.y1, second.x2, second.y2);
			}
			
			public virtual int CompareTo(System.Object o)
			{
				DirectedLine other = (DirectedLine) o;
				if (this.intercept < other.intercept)
				{
					return - 1;
				}
				if (this.intercept > other.intercept)
				{
					return 1;
				}
				return 0;
			}
		}
		/// <summary>
		/// The order matters: CN must be filled by RX before the core pass, and the set-aside edges
		/// must be back before TX reads each group's geometry.
		/// </summary>
		public override void  PF(FZE graph)
		{
			CN = graph.BC();
			RX(graph);
			TK(graph);
			QX.EE(graph).O();
			this.UnhideEdges(graph);
			TX(graph, CN);
			graph.SC(CN);
		}
		
		public override bool RF(FZE graph)
		{
			// Without AV, nothing is grouped and the result is true.
			if (AV == null)
			{
				return true;
			}
			CN = graph.BC();
			RX(graph);
			bool result = LK(graph);
			this.UnhideEdges(graph);
			graph.SC(CN);
			return result;
		}
		
		/// <summary>
		/// True when segments.Q() is 2 and the first entry's PE() is below Epsilon. Such groups
		/// skip the distance logic, and each edge goes to EJE.G on its own.
		/// </summary>
		private static bool IsDegenerate(VY segments)
		{
			return segments.Q() == 2 && segments.J(0).PE() < Epsilon;
		}
		
		protected virtual void  TX(FZE graph, XBE parallelEdges)
		{
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				if (parallelEdges.Q(edge) != null)
				{
					UBE edges = (UBE) parallelEdges.Q(edge);
					double distance = lineDistance;
					VY segments = GetSegments(edge, graph);
					if (IsDegenerate(segments))
					{
						YBE cursor = edges.DS();
						while (cursor.O)
						{
							EJE.G(graph, cursor.PE);
							cursor.G();
						}
					}
					else if (adaptiveLineDistances && !joinEnds)
					{
						// When BE holds, only edge.O's bounds are used: half the smaller of HE and
						// UE, split into count + 1 parts. For example, HE 60, UE 40 and two
						// grouped edges give count 3 and 20 / 4 = 5. joinEnds is forced false
						// here.
						if (edge.BE)
						{
							int count = edges.Count + 1;
							AY nodeBounds = graph.PN(edge.O);
							double adaptedDistance = System.Math.Min(nodeBounds.HE, nodeBounds.UE) * 0.5 / (double) (count + 1);
							EJE.ME(graph, edge, edges, System.Math.Floor(System.Math.Min(adaptedDistance, lineDistance)), adjustLeadingEdge, false, absJoinEndDistance, relJoinEndDistance);
						}
						else if (graph.VN(edge).G)
						{
							IY direction = new IY(graph.YN(edge), graph.ON(edge));
							AY sourceBounds = graph.PN(edge.O);
							MBE borderLines = CreateBorderLines(sourceBounds, direction);
							AY targetBounds = graph.PN(edge.G);
							borderLines.BS(CreateBorderLines(targetBounds, direction));
							borderLines.XE();
							DirectedLine first = (DirectedLine) borderLines.NS(1);
							DirectedLine second = (DirectedLine) borderLines.NS(2);
							DirectedLine edgeLine = new DirectedLine(graph.YN(edge), direction);
							double adaptedDistance = 2.0 * System.Math.Min(Distance(first, edgeLine, direction), Distance(second, edgeLine, direction)) / (double) (edges.Count + 2);
							EJE.ME(graph, edge, edges, System.Math.Floor(System.Math.Min(adaptedDistance, distance)), adjustLeadingEdge, joinEnds, absJoinEndDistance, relJoinEndDistance);
							AdjustEndPoints(edges, edge.O, graph.YN(edge), first, second, graph);
							AdjustEndPoints(edges, edge.G, graph.ON(edge), first, second, graph);
						}
						else
						{
							// The source side uses the first segment's direction, and the target
							// side uses segment Q() - 2. The target limit is the full width
							// between its two lines, without the factor 2, and the smaller of the
							// two limits wins.
							IY direction = segments.J(0).RE();
							AY sourceBounds = graph.PN(edge.O);
							MBE sourceLines = CreateBorderLines(sourceBounds, direction);
							DirectedLine edgeLine = new DirectedLine(graph.YN(edge), direction);
							double adaptedDistance = 2.0 * System.Math.Min(Distance((DirectedLine) sourceLines.W, edgeLine, direction), Distance((DirectedLine) sourceLines.CE, edgeLine, direction)) / (double) (edges.Count + 2);
							direction = segments.J(segments.Q() - 2).RE();
							AY targetBounds = graph.PN(edge.G);
							MBE targetLines = CreateBorderLines(targetBounds, direction);
							adaptedDistance = System.Math.Min(adaptedDistance, Distance((DirectedLine) targetLines.W, (DirectedLine) targetLines.CE, direction) / (double) (edges.Count + 2));
							EJE.ME(graph, edge, edges, System.Math.Floor(System.Math.Min(adaptedDistance, distance)), adjustLeadingEdge, joinEnds, absJoinEndDistance, relJoinEndDistance);
							AdjustEndPoints(edges, edge.O, graph.YN(edge), (DirectedLine) sourceLines.W, (DirectedLine) sourceLines.CE, graph);
							AdjustEndPoints(edges, edge.G, graph.ON(edge), (DirectedLine) targetLines.W, (DirectedLine) targetLines.CE, graph);
						}
					}
					else if (!edge.BE)
					{
						EJE.ME(graph, edge, edges, System.Math.Floor(distance), adjustLeadingEdge, joinEnds, absJoinEndDistance, relJoinEndDistance);
					}
					else
					{
						EJE.ME(graph, edge, edges, System.Math.Floor(distance), adjustLeadingEdge, false, absJoinEndDistance, relJoinEndDistance);
					}
				}
				edgeCursor.G();
			}
		}
		
		private static VY GetSegments(ABE edge, FZE graph)
		{
			return new VY((DBE) EJE.K(graph.IN(edge)));
		}
		
		/// <summary>
		/// Anchors a horizontal and a vertical line at point when it lies outside the node's PN
		/// bounds, otherwise at graph.WC(node). For each grouped edge, the crossing of the chosen
		/// line with the edge's segment at this node is passed to GN when node is edge.O, otherwise
		/// to WN. A null crossing stops the loop, so edges already handled keep their new points
		/// and the rest are untouched.
		/// </summary>
		private void  AdjustEndPoints(UBE edges, KSE node, RY point, DirectedLine first, DirectedLine second, FZE graph)
		{
			AY bounds = graph.PN(node);
			RY anchor;
			if (!bounds.TE(point))
			{
				anchor = point;
			}
			else
			{
				anchor = graph.WC(node);
			}
			DirectedLine horizontal = new DirectedLine(anchor, new IY(1.0, 0));
			DirectedLine vertical = new DirectedLine(anchor, new IY(0, 1.0));
			bool useHorizontal = UseHorizontalLine(bounds, vertical, horizontal, first, second);
			YBE edgeCursor = edges.DS();
			while (edgeCursor.O)
			{
				ABE parallelEdge = edgeCursor.PE;
				bool atSource = parallelEdge.O == node;
				VY segments = GetSegments(parallelEdge, graph);
				CY segment;
				if (atSource)
				{
					segment = segments.J(0);
				}
				else
				{
					segment = segments.J(segments.Q() - 2);
				}
				DirectedLine edgeLine = new DirectedLine(segment);
				RY intersection;
				if (useHorizontal)
				{
					intersection = DirectedLine.Intersection(horizontal, edgeLine);
				}
				else
				{
					intersection = DirectedLine.Intersection(vertical, edgeLine);
				}
				if (intersection == null)
				{
					return;
				}
				if (atSource)
				{
					graph.GN(parallelEdge, intersection);
				}
				else
				{
					graph.WN(parallelEdge, intersection);
				}
				edgeCursor.G();
			}
		}
		
		/// <summary>
		/// Picks the vertical line when both of its crossings lie within bounds, the horizontal
		/// line when both of its crossings do, and otherwise the one whose crossings are closer
		/// together. For example, an S span of 40 against a P span of 10 returns false.
		/// </summary>
		private bool UseHorizontalLine(AY bounds, DirectedLine vertical, DirectedLine horizontal, DirectedLine first, DirectedLine second)
		{
			RY verticalFirst = DirectedLine.Intersection(vertical, first);
			if (verticalFirst == null)
			{
				return true;
			}
			RY verticalSecond = DirectedLine.Intersection(vertical, second);
			if (Contains(bounds, verticalFirst) && Contains(bounds, verticalSecond))
			{
				return false;
			}
			RY horizontalFirst = DirectedLine.Intersection(horizontal, first);
			if (horizontalFirst == null)
			{
				return false;
			}
			RY horizontalSecond = DirectedLine.Intersection(horizontal, second);
			if (Contains(bounds, horizontalFirst) && Contains(bounds, horizontalSecond))
			{
				return true;
			}
			double horizontalSpan = System.Math.Abs(horizontalFirst.S - horizontalSecond.S);
			double verticalSpan = System.Math.Abs(verticalFirst.P - verticalSecond.P);
			return horizontalSpan < verticalSpan;
		}
		
		/// <summary>
		/// Inclusive test padded by Epsilon on every side. For example, with KS 0 and HE 100, a T
		/// of 100.0005 passes and 100.002 fails.
		/// </summary>
		private static bool Contains(AY bounds, RY point)
		{
			if (point.T + Epsilon >= bounds.KS && point.T - bounds.KS <= bounds.HE + Epsilon)
			{
				if (point.R + Epsilon >= bounds.FS && point.R - bounds.FS <= bounds.UE + Epsilon)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Gap between two lines measured along the line through the origin built from
		/// IY.M(direction). A missing crossing yields 0, which then floors the adapted distance to
		/// 0.
		/// </summary>
		private static double Distance(DirectedLine first, DirectedLine second, IY direction)
		{
			DirectedLine orthogonal = new DirectedLine(0.0, 0.0, IY.M(direction));
			RY firstPoint = DirectedLine.Intersection(first, orthogonal);
			RY secondPoint = DirectedLine.Intersection(second, orthogonal);
			if (firstPoint == null)
			{
				return 0.0;
			}
			if (secondPoint == null)
			{
				return 0.0;
			}
			return RY.F(firstPoint, secondPoint);
		}
		
		/// <summary>
		/// Makes four lines in the given direction through the midpoints of the bounds' sides, then
		/// keeps only lines.W and lines.CE of that list after XE.
		/// </summary>
		private static MBE CreateBorderLines(AY bounds, IY direction)
		{
			RY topCenter = new RY(bounds.KS + 0.5 * bounds.HE, bounds.FS);
			RY leftCenter = new RY(bounds.KS, bounds.FS + 0.5 * bounds.UE);
			RY bottomCenter = new RY(bounds.KS + 0.5 * bounds.HE, bounds.FS + bounds.UE);
			RY rightCenter = new RY(bounds.KS + bounds.HE, bounds.FS + 0.5 * bounds.UE);
			MBE lines = new MBE();
			lines.M(new DirectedLine(topCenter, direction));
			lines.M(new DirectedLine(leftCenter, direction));
			lines.M(new DirectedLine(rightCenter, direction));
			lines.M(new DirectedLine(bottomCenter, direction));
			lines.XE();
			MBE outerLines = new MBE();
			outerLines.M(lines.W);
			outerLines.M(lines.CE);
			return outerLines;
		}
		
		/// <summary>
		/// Used only when directedMode is off, so edges with BE set are never grouped in that mode.
		/// </summary>
		private UBE CollectEdges(KSE node)
		{
			UBE edges = new UBE(node.JE());
			YBE edgeCursor = node.DE();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				if (!edge.BE)
				{
					edges.M(edge);
				}
				edgeCursor.G();
			}
			return edges;
		}
		
		protected virtual void  RX(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Maps each neighbour to the first edge met from the current node. It is cleared after
			// every node, so representatives never carry over between nodes.
			IEE representatives = graph.XS();
			OBE scope = graph.RE(JC);
			OBE masterEdges = graph.RE(EN);
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				UBE edges;
				if (directedMode)
				{
					edges = new UBE(node.JE());
				}
				else
				{
					edges = this.CollectEdges(node);
				}
				if (masterEdges != null)
				{
					edges.XE(new MasterEdgeComparer(masterEdges));
				}
				YBE edgeCursor = edges.DS();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					if (scope == null || scope.M(edge))
					{
						KSE opposite = edge.W(node);
						ABE representative = (ABE) representatives.Q(opposite);
						// An edge can only equal its own representative if it appears twice in one
						// node's list. This check keeps such an edge out of its own group.
						if ((System.Object)representative != (System.Object)edge)
						{
							if (representative == null)
							{
								representatives.H(opposite, edge);
							}
							else
							{
								if (CN.Q(representative) == null)
								{
									CN.H(representative, new UBE());
								}
								UBE group = ((UBE) CN.Q(representative));
								group.M(edge);
								SN.EE(edge);
								graph.YE(edge);
							}
						}
					}
					edgeCursor.G();
				}
				// Resets this node's neighbours to null through node.ME(), so the next node starts
				// with an empty map.
				YBE resetCursor = node.ME();
				while (resetCursor.O)
				{
					ABE edge = resetCursor.PE;
					representatives.H(edge.W(node), null);
					resetCursor.G();
				}
				nodeCursor.G();
			}
			graph.EC(representatives);
		}
		
		/// <summary>
		/// Loops until SN.G holds, giving each SN.US() result to graph.OE. PF and RF call this
		/// after the core pass, before TX runs or RF returns.
		/// </summary>
		private void  UnhideEdges(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			while (true)
			{
				if (SN.G)
				{
					break;
				}
				graph.OE(SN.US());
			}
		}
		
		public virtual bool KX
		{
			set
			{
				joinEnds = value;
			}
			
			get
			{
				return joinEnds;
			}
			
		}
		public virtual double FX
		{
			set
			{
				absJoinEndDistance = value;
			}
			
			get
			{
				return absJoinEndDistance;
			}
			
		}
		public virtual double VX
		{
			set
			{
				relJoinEndDistance = value;
			}
			
			get
			{
				return relJoinEndDistance;
			}
			
		}
		public virtual bool AX
		{
			set
			{
				adjustLeadingEdge = value;
			}
			
			get
			{
				return adjustLeadingEdge;
			}
			
		}
		/// <summary>
		/// Ranks edges marked in masterEdges ahead of unmarked ones and returns 0 when both or
		/// neither are marked, so a marked edge is met first and becomes the representative.
		/// </summary>
		private class MasterEdgeComparer : System.Collections.IComparer
		{
			internal readonly OBE masterEdges;
			internal MasterEdgeComparer(OBE masterEdges)
			{
				this.masterEdges = masterEdges;
			}
			
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				if (masterEdges.M(o1) && !masterEdges.M(o2))
				{
					return - 1;
				}
				if (!masterEdges.M(o1) && masterEdges.M(o2))
				{
					return 1;
				}
				return 0;
			}
		}
	}
}
