/*
 * Lays out a tree as a balloon drawing, with each node's children spread over a wedge around it.
 * CA picks a root, orients the edges away from it and builds one YLU per node. HWU then works
 * bottom-up: it orders each node's children, measures their wedges against their hulls, stretches
 * or spreads the wedges to fit, and rotates the child hulls into the parent's frame. With the root
 * placed at the origin, BWU works top-down and turns the stored relative offsets into absolute
 * positions. Labels are placed and the edges are handed back afterwards. All steps share XU,
 * nodeInfos (indexed by node.I) and the label maps, so HWU must finish before BWU runs.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	
	/// <summary>
	/// Balloon layout algorithm for trees. The children of each node are placed on a wedge
	/// of a circle around their parent.
	/// </summary>
	public class HLU:KG
	{
		public HLU()
		{
			// When the inherited BA value is a DCO, its WCU flag is switched off before any layout
			// runs.
			JCU layoutGraph=BA;
			if (layoutGraph is DCO)
			{
				((DCO)layoutGraph).WCU = false;
			}
			
		}
		
		/// <summary>
		/// Added before flooring in EnlargeNode, so a half extent that lands just below a whole
		/// number because of rounding is not cut down by one.
		/// </summary>
		private const double Epsilon = 1e-05;
		/// <summary>
		/// Upper bound on the bisection steps in MQU that search for a stretch factor.
		/// </summary>
		private const int MaxSearchIterations = 32;
		/// <summary>
		/// Scaled by preferred wedge over 360 to give the child count from which InitInterleaving
		/// marks a node, e.g. 340 / 360 * 12 gives 11.
		/// </summary>
		private const int MaxInterleavedChildren = 12;
		/// <summary>
		/// Subtree areas that differ by no more than this are treated as equal by NLU, which then
		/// falls back to comparing G.
		/// </summary>
		private const double AreaTolerance = 1000.0;
		
		/// <summary> Key of a data provider that marks the nodes whose children are placed interleaved.
		/// <br />
		/// The data provider bound to this key should provide Boolean data.
		/// </summary>
		public static readonly System.Object BC = "y.layout.tree.BalloonLayouter.INTERLEAVED_NODES_DPKEY";
		
		
		private double preferredChildWedge = 340;
		private double preferredRootWedge = 360;
		private double minimalEdgeLength = 40;
		private bool useAverageSize;
		private sbyte rootPolicy;
		private double compactnessFactor = 0.5;
		private int minimalNodeDistance;
		private bool fromSketch;
		private BB subtreeAreas;
		private sbyte childOrderingPolicy;
		private bool considerNodeLabels;
		private sbyte interleavedMode;
		private sbyte labelPlacementPolicy;
		private bool integratedNodeLabeling;
		private bool integratedEdgeLabeling;
		private bool straightenChains;
		private double edgeLabelSpacing = 4;
		private double nodeLabelSpacing = 4;
		private sbyte childAlignmentPolicy = 2;
		private IX abortHandler;
		/// <summary>
		/// Per-node layout state indexed by node.I; filled in CA before InitInterleaving and HWU
		/// read it.
		/// </summary>
		private HLU.YLU[] nodeInfos;
		/// <summary>
		/// The graph being laid out; set at the start of CA and read by nearly every helper.
		/// </summary>
		protected NCU XU;
		private System.Collections.IComparer comparator;
		/// <summary>
		/// Original node sizes, written only when nodes are enlarged for labels, and used to
		/// restore them after layout.
		/// </summary>
		private BB originalSizes;
		/// <summary>
		/// Only created when integrated edge labeling is on; it marks the edges returned by YI.G so
		/// label sides can be flipped for them.
		/// </summary>
		private DB reversedEdges;
		
		/// <summary> The comparer used to order the outgoing edges of each node.</summary>
		virtual public System.Collections.IComparer MTU
		{
			get
			{
				return comparator;
			}
			
			set
			{
				this.comparator = value;
			}
			
		}
		/// <summary> The policy used to order the children of a node.</summary>
		virtual public QVO ZQU
		{
			get
			{
				return (QVO) childOrderingPolicy;
			}
			
			set
			{
				this.childOrderingPolicy = (sbyte) value;
			}
			
		}
		/// <summary> The minimal distance between nodes.</summary>
		virtual public int CV
		{
			get
			{
				return minimalNodeDistance;
			}
			
			set
			{
				minimalNodeDistance = value;
			}
			
		}
		/// <summary> Whether the order of the children is taken from the current drawing.</summary>
		virtual public bool ZP
		{
			get
			{
				return fromSketch;
			}
			
			set
			{
				fromSketch = value;
			}
			
		}
		/// <summary> The policy used to choose the root node.</summary>
		virtual public WVO TWU
		{
			get
			{
				return (WVO) rootPolicy;
			}
			
			set
			{
				this.rootPolicy = (sbyte) value;
			}
			
		}
		/// <summary> The preferred wedge angle in degrees for the children of a non-root node.</summary>
		/// <remarks> Values are clamped to the range 1 to 359.</remarks>
		virtual public int UWU
		{
			set
			{
				if (value < 1)
					value = 1;
				else if (value > 359)
					value = 359;
				// The stored value is read as a degree count by LQU and used as the target wedge
				// in MQU.
				preferredChildWedge = value;
			}
			
			get
			{
				return LWO.T(preferredChildWedge);
			}
			
		}
		/// <summary> The preferred wedge angle in degrees for the children of the root node.</summary>
		/// <remarks> Values are clamped to the range 1 to 359.</remarks>
		virtual public int EWU
		{
			set
			{
				if (value < 1)
					value = 1;
				else if (value > 359)
					value = 359;
				// The field starts at 360, which this setter cannot restore because it clamps to
				// 359.
				preferredRootWedge = value;
			}
			
			get
			{
				return LWO.T(preferredRootWedge);
			}
			
		}
		/// <summary>
		/// If <c>true</c> the radius of a node is computed from the average of its width and height;
		/// otherwise half the length of its diagonal is taken.
		/// </summary>
		virtual public bool OWU
		{
			get
			{
				return useAverageSize;
			}
			
			set
			{
				useAverageSize = value;
			}
			
		}
		/// <summary> The compactness of the layout.
		/// Values not greater than 0 are replaced by 0.05, values greater than 1 by 1.
		/// </summary>
		virtual public double QWU
		{
			get
			{
				return compactnessFactor;
			}
			
			set
			{
				// The stored factor sets the bisection tolerance in MQU: 0.5 with a 340 degree
				// wedge stops the search within 0.5 * 340 * 0.3 = 51 degrees.
				if (value <= 0.0)
					value = 0.05;
				else if (value > 1.0)
					value = 1;
				
				this.compactnessFactor = value;
			}
			
		}
		/// <summary> The minimal length of an edge.</summary>
		virtual public int WWU
		{
			get
			{
				return LWO.T(minimalEdgeLength);
			}
			
			set
			{
				minimalEdgeLength = value;
			}
			
		}
		/// <summary> Whether node labels are included in the bounds of their nodes.</summary>
		virtual public bool QA
		{
			get
			{
				return this.considerNodeLabels;
			}
			
			set
			{
				considerNodeLabels = value;
			}
			
		}
		/// <summary> Specifies which nodes get their children placed interleaved.</summary>
		virtual public UVO DWU
		{
			get
			{
				return (UVO) this.interleavedMode;
			}
			
			set
			{
				interleavedMode = (sbyte) value;
			}
			
		}
		/// <summary> The policy used to align the children of a node.</summary>
		virtual public OVO CWU
		{
			get
			{
				return (OVO) childAlignmentPolicy;
			}
			
			set
			{
				this.childAlignmentPolicy = (sbyte) value;
			}
			
		}
		/// <summary> Whether node labels are placed by this layouter and their space is reserved.</summary>
		virtual public bool JWU
		{
			get
			{
				return integratedNodeLabeling;
			}
			
			set
			{
				this.integratedNodeLabeling = value;
			}
			
		}
		/// <summary> Whether edge labels are placed by this layouter and their space is reserved.</summary>
		virtual public bool NF
		{
			get
			{
				return integratedEdgeLabeling;
			}
			
			set
			{
				this.integratedEdgeLabeling = value;
			}
			
		}
		/// <summary> The policy for placing node labels.</summary>
		virtual public EVO AWU
		{
			get
			{
				return (EVO) this.labelPlacementPolicy;
			}
			
			set
			{
				this.labelPlacementPolicy = (sbyte) value;
			}
			
		}
		/// <summary> The distance between node labels. May not be negative.</summary>
		virtual public double KWU
		{
			get
			{
				return nodeLabelSpacing;
			}
			
			set
			{
				// Written as a negated comparison so NaN, which fails every comparison, is also
				// rejected.
				if (!(value >= 0.0))
					throw new System.ArgumentException("Node label spacing may not be negative");
				nodeLabelSpacing = value;
			}
			
		}
		/// <summary> The distance between edge labels. May not be negative.</summary>
		virtual public double SWU
		{
			get
			{
				return edgeLabelSpacing;
			}
			
			set
			{
				if (!(value >= 0))
					throw new System.ArgumentException("Edge label spacing may not be negative");
				edgeLabelSpacing = value;
			}
			
		}
		/// <summary>
		/// Whether the wedge of a single child is made symmetric, so that chains are drawn straight.
		/// </summary>
		virtual public bool YWU
		{
			get
			{
				return this.straightenChains;
			}
			
			set
			{
				straightenChains = value;
			}
			
		}
		/// <summary>
		///  Calculates a balloon layout for the input graph.
		/// </summary>
		/// <param name="graph"> The input graph that is to be laid out </param>
		/// <throws>  InvalidGraphStructureException if the input graph does not form a tree. </throws>
		public override void CA(NCU graph)
		{
			// The same tree check that DA reports; any graph failing it ends in the exception at
			// the bottom.
			if (YI.J(graph))
			{
				XU = graph;
				abortHandler = IX.UU(graph);
				subtreeAreas = graph.ZE();
				// Nodes are enlarged to cover their labels before any radius or hull is computed,
				// so PWU sees the enlarged sizes.
				if (NeedsNodeSizeAdjustment(graph))
				{
					EnlargeNodesByLabels(graph);
				}
				FP root = this.RWU();
				// YI.G receives the chosen root; the edges it returns are handed one by one to
				// graph.BU after layout.
				UB reversed = YI.G((Graph) graph, root);
				if (integratedEdgeLabeling)
				{
					reversedEdges = graph.TO();
					for (EB cursor = reversed.NE(); cursor.M; cursor.L())
					{
						reversedEdges.I(cursor.WU, true);
					}
				}
				// Needs the edges pointing away from the root, since the recursion follows
				// outgoing edges only.
				CalcSubtreeAreas(root, subtreeAreas);
				JSU.M(graph);
				nodeInfos = new HLU.YLU[graph.TE];
				for (GB nodes = graph.VE(); nodes.M; nodes.L())
				{
					FP node = nodes.JU;
					if (node == root)
					{
						// Each non-root node starts at the minimal edge length plus its parent's
						// radius from PWU; e.g. 40 plus a 30x40 parent with zero node distance
						// gives 40 + 25 = 65.
						this.FWU(node, new HLU.YLU(System.Math.Max(minimalEdgeLength, (double) minimalNodeDistance)));
					}
					else
					{
						this.FWU(node, new HLU.YLU(minimalEdgeLength + PWU(node.BU().JU)));
					}
				}
				// Must follow the loop above, since it writes the J flag into the YLU objects
				// created there.
				InitInterleaving();
				this.HWU(root);
				// The root is pinned at the origin first, since BWU reads each node's own position
				// to place its children.
				graph.QQ(root, 0.0, 0.0);
				BWU(root);
				// Sizes are restored before labels are placed; RestoreNodeSizes keeps each center,
				// which is what the label placement reads.
				if (NeedsNodeSizeAdjustment(graph))
				{
					RestoreNodeSizes(graph);
				}
				for (GB nodes = graph.VE(); nodes.M; nodes.L())
				{
					FP node = nodes.JU;
					PlaceNodeLabels(node);
					PlaceEdgeLabels(node);
				}
				while (!reversed.L)
				{
					HH edge = reversed.BE();
					graph.BU(edge);
				}
				if (integratedEdgeLabeling)
				{
					// Turns the label boxes stored by PlaceEdgeLabels into model parameters, so it
					// must run after the loop above and before reversedEdges is disposed.
					ApplyEdgeLabelParameters(graph);
					graph.EO(reversedEdges);
				}
				graph.UO(subtreeAreas);
				return ;
			}
			throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
		}
		
		private bool NeedsNodeSizeAdjustment(NCU graph)
		{
			// Checked twice in CA, so enlarging and restoring happen under the same condition as
			// long as the flags and KSU.S give the same answer.
			return considerNodeLabels || integratedNodeLabeling || KSU.S(graph);
		}
		
		/// <summary>
		/// Resizes the node to twice its larger half extent measured from its current center, so
		/// the node stays centered and covers box. Example: center x 50 and a box from 30 to 80
		/// gives max(20, 30) = 30, so the width becomes 60. The center is set again after resizing.
		/// </summary>
		private static void EnlargeNode(FP node, XR box, NCU graph)
		{
			RR c_pos = graph.IO(node);
			double dx1 = System.Math.Floor(System.Math.Max(c_pos.Q - box.AE, box.AE + box.HU - c_pos.Q) + HLU.Epsilon);
			double dy1 = System.Math.Floor(System.Math.Max(c_pos.W - box.KE, box.KE + box.BU - c_pos.W) + HLU.Epsilon);
			graph.WQ(node, 2 * dx1, 2 * dy1);
			graph.QQ(node, c_pos);
		}
		
		private void ApplyEdgeLabelParameters(NCU graph)
		{
			// Only nodes whose incoming edge got a constraint in AddEdgeLabelsToHull are handled;
			// label i of that edge is matched with stored box i.
			for (GB cursor = graph.VE(); cursor.M; cursor.L())
			{
				HLU.GLU constr = this.VWU(cursor.JU).S;
				if (constr == null)
					continue;
				HH edge = constr.O;
				UAU[] labels = graph.GO(edge);
				for (int i = 0; i < labels.Length; i++)
				{
					UAU llayout = labels[i];
					VR nlLayout = constr.U[i];
					llayout.J = llayout.K.L(nlLayout, graph.VO(edge), graph.YO(edge.M), graph.YO(edge.L));
				}
			}
		}
		
		private void EnlargeNodesByLabels(NCU graph)
		{
			// Every node's size is recorded before it changes, so RestoreNodeSizes can undo each
			// one.
			originalSizes = graph.ZE();
			for (GB cursor = graph.VE(); cursor.M; cursor.L())
			{
				FP node = cursor.JU;
				originalSizes.P(node, graph.EQ(node));
				XR box = KSU.R(graph, node);
				GJU[] labels = graph.RO(node);
				// Without integrated labeling, the label boxes are merged only when node labels
				// are to be considered; with it, the stacked labels are merged only when they go
				// at the center.
				if (!this.JWU)
				{
					if (QA)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							box = HLU.Union(box, labels[i].W);
						}
					}
				}
				else if (PlaceLabelsAtCenter(node))
				{
					// The stack is as tall as all labels plus a spacing between each pair, and as
					// wide as the widest label; e.g. heights 10 and 12 with spacing 4 give 26.
					double height = 0;
					double width = 0;
					for (int i = 0; i < labels.Length; i++)
					{
						VR lbox = labels[i].D;
						height += lbox.BU;
						if (i > 0)
							height += nodeLabelSpacing;
						width = System.Math.Max(width, lbox.HU);
					}
					XR stack = new XR(box.AE + box.HU / 2 - width / 2, box.KE + box.BU / 2 - height / 2, width, height);
					box = HLU.Union(box, stack);
				}
				// Runs for every node, even when box is still the node's own bounds.
				HLU.EnlargeNode(node, box, graph);
			}
		}
		
		private void RestoreNodeSizes(NCU graph)
		{
			if (originalSizes != null)
			{
				for (GB cursor = graph.VE(); cursor.M; cursor.L())
				{
					FP obj = cursor.JU;
					RR oldPos = graph.IO(obj);
					object box_opt = originalSizes.R(obj);
					// Nodes without a recorded size keep their current one.
					if (box_opt == null) continue;
					graph.WQ(obj, (YR) box_opt);
					graph.QQ(obj, oldPos);
				}
				graph.UO(originalSizes);
			}
		}
		
		private static XR Union(XR first, XR second)
		{
			// A null side yields the other side unchanged, so merging with a missing box is a
			// no-op.
			if (first == null)
			{
				return second;
			}
			if (second == null)
			{
				return first;
			}
			double x1 = System.Math.Min(first.AE, second.AE);
			double x2 = System.Math.Max(first.AE + first.HU, second.AE + second.HU);
			double y1 = System.Math.Min(first.KE, second.KE);
			double y2 = System.Math.Max(first.KE + first.BU, second.KE + second.BU);
			return new XR(x1, y1, x2 - x1, y2 - y1);
		}
		
		/// <summary> Calculates the summed node area of every subtree starting at <c>node</c>.</summary>
		private double CalcSubtreeAreas(FP node, BB areas)
		{
			// Area is width times height; the sum of own and descendant areas is stored per node
			// and returned to the caller. Recursion depth equals the depth of the tree.
			double m = XU.TQ(node) * XU.UQ(node);
			for (HH outEdge = node.YU; outEdge != null; outEdge = outEdge.EU)
			{
				FP target = outEdge.L;
				m += this.CalcSubtreeAreas(target, areas);
			}
			areas.M(node, m);
			return m;
		}
		
		public override bool DA(NCU graph)
		{
			return YI.J(graph);
		}
		
		protected internal virtual HLU.YLU VWU(FP node)
		{
			// Valid only after CA has filled nodeInfos for the current graph.
			return nodeInfos[node.I];
		}
		
		protected virtual FP RWU()
		{
			// Policy 0 and any unlisted value both fall back to YI.R.
			switch (rootPolicy)
			{
				case 1:  return YI.V(XU);
				case 2:  return YI.F((Graph) XU);
				case 0:  return YI.R(XU);
			}
			return YI.R(XU);
		}
		
		/// <summary> Determines the wedge of the children of <c>node</c> and stretches or
		/// shrinks their distances to fit the preferred wedge.</summary>
		protected virtual void MQU(FP node)
		{
			// The target wedge from LQU; the children's combined wedge is stretched or spread to
			// meet it.
			double ideal_step = this.LQU(node);
			double layout_step = 0;
			bool bt = IsInterleaved(node);
			if (bt)
			{
				// Interleaving is tried first; if the children already fit into the wedge at their
				// normal distance, it is dropped for this node.
				OrderSymmetricBySize(node);
				for (EB cursor = node.XU(); cursor.M; cursor.L())
				{
					FP child = cursor.WU.L;
					layout_step += RightAngle(child, 1.0);
					layout_step += LeftAngle(child, 1.0);
				}
				if (layout_step > ideal_step)
				{
					// The node takes the first child's D as the outward offset that HWU and
					// CalcInterleavedStep apply to every second child.
					this.VWU(node).D = this.VWU(node.YU.L).D;
				}
				else
				{
					this.VWU(node).J = false;
					bt = false;
				}
			}
			else
			{
				IQU(node);
			}
			layout_step = this.GWU(node);
			
			// Too wide: FindStretchFactor doubles the distance factor until the wedge fits, then
			// bisection between half that value and that value narrows it. step_max always holds a
			// factor that fits, so the final call at step_max leaves fitting child angles behind.
			if (layout_step > ideal_step)
			{
				bool flag = false;
				double step_max = this.FindStretchFactor(node, ideal_step, layout_step);
				double step_min = step_max / 2.0;
				double acc = this.QWU * (ideal_step * 0.3);
				for (int i = 0; i < HLU.MaxSearchIterations; i++)
				{
					// Stops only when the last probe fit and came within the compactness tolerance
					// of the target.
					if (flag && System.Math.Abs(layout_step - ideal_step) <= acc)
					{
						break;
					}
					double j = (step_min + step_max) / 2.0;
					layout_step = this.GWU(node, j);
					if (layout_step <= ideal_step)
					{
						step_max = j;
						flag = true;
					}
					else
					{
						step_min = j;
						flag = false;
					}
				}
				layout_step = this.GWU(node, step_max);
				// Makes the chosen factor lasting by multiplying each child's distance W.
				ScaleChildDistances(node, step_max);
			}
			
			bool even = true;
			// Leftover angle is split over both sides of every child. Example: target 340, used
			// 300, four children gives 5 degrees more on each side, 40 in all. With interleaving
			// only every second child gets it, matching CalcInterleavedStep, which counts only
			// those children.
			double diff = (ideal_step - layout_step) / (2 * node.SU);
			for (GB children = node.PU(); children.M; children.L())
			{
				if (!bt || even)
				{
					HLU.YLU elt = this.VWU(children.JU);
					elt.U += diff;
					elt.O += diff;
				}
				even = !even;
			}
		}
		
		private double FindStretchFactor(FP node, double idealStep, double layoutStep)
		{
			double factor = 1.0;
			double step = layoutStep;
			// Doubles from 1 until the children's wedge no longer exceeds the target; e.g. 400 at
			// 1 and 250 at 2 against 340 returns 2.
			while (step > idealStep)
			{
				factor *= 2.0;
				step = this.GWU(node, factor);
			}
			return factor;
		}
		
		private void ScaleChildDistances(FP node, double factor)
		{
			for (GB children = node.PU(); children.M; children.L())
			{
				HLU.YLU elt = this.VWU(children.JU);
				elt.W *= factor;
			}
		}
		
		/// <summary>Orders the outgoing edges of <c>node</c>.</summary>
		protected virtual void IQU(FP node)
		{
			// Priority: order from the drawing, then a custom comparer, then the degree policy,
			// then subtree area.
			if (fromSketch)
			{
				SortBySketch(node);
			}
			else if (comparator != null)
			{
				node.TE(comparator);
			}
			else if (childOrderingPolicy != 0)
			{
				OrderByDegree(node);
			}
			else
			{
				OrderByArea(node);
			}
		}
		
		internal static double T(RR from, RR to)
		{
			// Angle in radians, from -pi to pi, of the vector from the first point to the second.
			double dx = to.T - from.T;
			double dy = to.U - from.U;
			return System.Math.Atan2(dy, dx);
		}
		
		private void SortBySketch(FP node)
		{
			NCU model = (NCU) node.P;
			RR point = model.IO(node);
			// A node with an incoming edge measures angles from the direction to its parent; the
			// root starts at pi.
			RR parentPoint = (node.KU > 0 ? model.IO(node.VU.M) : null);
			double md = (parentPoint != null
				             ? HLU.T(point, parentPoint)
				             : System.Math.PI);
			System.Collections.IComparer compare = new HLU.AngleComparer(model, point, md);
			node.TE(compare);
		}
		
		/// <summary>
		/// Sorts the outgoing edges ascending by child D, ties by G, then passes each to XU.PU and
		/// passes them to XU.IU in a new order. The middle-rank edge comes first, then positions
		/// alternate between the lower half, descending, and the upper half, descending. Example:
		/// five sorted edges s0..s4 come out as s2, s4, s1, s3, s0; four come out as s1, s3, s0,
		/// s2.
		/// </summary>
		private void OrderSymmetricBySize(FP node)
		{
			HH[] e = new HH[node.SU];
			int m = 0;
			for (EB cursor = node.XU(); cursor.M; cursor.L())
			{
				e[m] = cursor.WU;
				m++;
			}
			RZ.V((System.Array) e, (System.Collections.IComparer) new HLU.SizeComparer(this));
			for (int k = 0; k < e.Length; k++)
			{
				XU.PU(e[k]);
			}
			int mid = (e.Length - 1) / 2;
			int i = mid;
			int j = e.Length - 1;
			for (;i >= 0;i--, j--)
			{
				XU.IU(e[i]);
				if (j > mid)
					XU.IU(e[j]);
			}
		}
		
		/// <summary>
		/// Sorts ascending by subtree area, then alternates smallest and largest remaining toward
		/// the middle; five edges e0..e4 come out as e0, e4, e1, e3, e2.
		/// </summary>
		private void OrderByArea(FP node)
		{
			HH[] e = new HH[node.SU];
			int m = 0;
			for (EB cursor = node.XU(); cursor.M; cursor.L())
			{
				e[m] = cursor.WU;
				m++;
			}
			RZ.V((System.Array) e, (System.Collections.IComparer) new HLU.NLU(this));
			for (int k = 0; k < e.Length; k++)
			{
				XU.PU(e[k]);
			}
			for (int i = 0; i < e.Length; i++)
			{
				int j = e.Length - 1 - i;
				if (j < i)
					return ;
				XU.IU(e[i]);
				if (j == i)
					return ;
				XU.IU(e[j]);
			}
		}
		
		/// <summary>
		/// Sorts ascending with XLU, then emits the even indices rising and the odd indices
		/// falling, so the highest values end up in the middle; e0..e4 come out as e0, e2, e4, e3,
		/// e1.
		/// </summary>
		private void OrderByDegree(FP node)
		{
			HH[] e = new HH[node.SU];
			int m = 0;
			for (EB cursor = node.XU(); cursor.M; cursor.L())
			{
				e[m] = cursor.WU;
				m++;
			}
			RZ.V((System.Array) e, (System.Collections.IComparer) new HLU.XLU(this));
			for (int k = 0; k < e.Length; k++)
			{
				XU.PU(e[k]);
			}
			for (int i = 0; i < e.Length; i += 2)
				XU.IU(e[i]);
			m = e.Length - 1;
			if (m % 2 == 0)
				m--;
			for (; m > 0; m -= 2)
				XU.IU(e[m]);
		}
		
		/// <summary> Returns the preferred wedge angle in degrees for the children of <c>node</c>.</summary>
		protected virtual double LQU(FP node)
		{
			// A node with no incoming edge is the root.
			if (node.KU == 0)
			{
				return preferredRootWedge;
			}
			if (node.SU == 2)
			{
				// With two children the wedge is capped at 180 degrees, e.g. 340 becomes 180.
				return System.Math.Min(180, preferredChildWedge);
			}
			return preferredChildWedge;
		}
		
		/// <summary> Calculates the wedge angle needed by the children of <c>node</c>.</summary>
		protected virtual double GWU(FP node)
		{
			return GWU(node, 1.0);
		}
		
		/// <summary> Calculates the wedge angle needed by the children of <c>node</c> when their
		/// distances are multiplied by <c>factor</c>.</summary>
		protected virtual double GWU(FP node, double factor)
		{
			// Besides returning the total, this writes each child's left and right angles at the
			// given factor; MQU relies on these values being left behind.
			if (IsInterleaved(node))
			{
				return CalcInterleavedStep(node, factor);
			}
			double layout = 0;
			for (EB cursor = node.XU(); cursor.M; cursor.L())
			{
				FP child = cursor.WU.L;
				HLU.YLU info = this.VWU(child);
				info.U = RightAngle(child, factor);
				info.O = LeftAngle(child, factor);
				// Straightening makes a single child's wedge symmetric by taking its larger side
				// for both.
				if (YWU && node.SU == 1 && info.O != info.U)
				{
					double max = System.Math.Max(info.O, info.U);
					info.O = max;
					info.U = max;
				}
				layout += info.U + info.O;
			}
			// S holds the space that the labels of this node's incoming edge need. It is added
			// only if the target wedge plus that space would exceed a full circle, as the outer
			// sides of the first and last child and as part of the total. Example: 340 plus 30
			// gives 370, so it is added.
			if (this.VWU(node).S != null)
			{
				double left = this.VWU(node).S.Q;
				double right = this.VWU(node).S.W;
				double labelAngle = left + right;
				if (this.LQU(node) + labelAngle > 360.0)
				{
					this.VWU(node.YU.L).O += left;
					this.VWU(node.RU.L).U += right;
					layout += labelAngle;
				}
			}
			return layout;
		}
		
		private double CalcInterleavedStep(FP node, double factor)
		{
			double layout = 0;
			bool outer = true;
			double offset = this.VWU(node).D;
			for (EB cursor = node.XU(); cursor.M; cursor.L())
			{
				// Only every second child, starting with the first, is measured by its own wedge;
				// the children between are pushed out by offset and only checked against it.
				if (outer)
				{
					HH edge = cursor.WU;
					FP child = edge.L;
					HLU.YLU info = this.VWU(child);
					info.U = RightAngle(child, factor);
					info.O = LeftAngle(child, factor);
					double own = info.O + info.U;
					HH nextEdge = edge.EU;
					double nextLeft = 0;
					if (nextEdge != null)
					{
						nextLeft = LeftAngle(nextEdge.L, factor, offset);
					}
					// Room needed around this child for the shifted neighbors: the right side of
					// the previous one plus the left side of the next one. When it is wider than
					// the child's own wedge, the excess is split evenly over both sides.
					double needed = nextLeft;
					HH previousEdge = edge.QU;
					if (previousEdge != null)
					{
						needed = RightAngle(previousEdge.L, factor, offset) + nextLeft;
					}
					if (needed > own)
					{
						double half = (needed - own) / 2.0;
						info.O += half;
						info.U += half;
					}
					layout += info.U + info.O;
				}
				outer = !outer;
			}
			// With an even count the last child is a shifted one with no later child, so its right
			// side is added on its own.
			if (node.SU % 2 == 0)
			{
				layout += RightAngle(node.RU.L, factor, offset);
			}
			if (this.VWU(node).S != null)
			{
				double left = this.VWU(node).S.Q;
				double right = this.VWU(node).S.W;
				double labelAngle = left + right;
				if (this.LQU(node) + labelAngle > 360.0)
				{
					this.VWU(node.YU.L).O += left;
					this.VWU(node.RU.L).U += right;
					layout += labelAngle;
				}
			}
			return layout;
		}
		
		private bool IsInterleaved(FP node)
		{
			// The root's parent is passed in as null from XWU, so null counts as not interleaved.
			if (node == null)
			{
				return false;
			}
			return this.VWU(node).J;
		}
		
		private double RightAngle(FP node, double factor)
		{
			return this.RightAngle(node, factor, 0);
		}
		
		private double RightAngle(FP node, double factor, double shift)
		{
			// The parent sits at (h, b): distance W * factor plus shift to the left of the hull's
			// left edge (x = 0), at the height b of the child's center. The walk follows SU from
			// the hull's first vertex. m_0 is the slope of the current hull edge and m_1 the slope
			// from the parent to the previous vertex. It stops when the ray is no steeper than the
			// edge, and the angle of that ray, converted by PV.K, is the wedge taken on that side.
			HLU.YLU ln = this.VWU(node);
			double b = ln.R;
			double h = - (ln.W * factor + shift);
			MH polygon = ln.T;
			double m_0 = 0.0;
			double m_1 = m_0 + 1.0;
			IB palNode = polygon.DU;
			RR herePos = (RR) palNode.D;
			while (m_1 > m_0)
			{
				RR wP = herePos;
				palNode = polygon.SU(palNode);
				herePos = (RR) palNode.D;
				m_0 = (herePos.W - wP.W) / (herePos.Q - wP.Q);
				m_1 = (wP.W - b) / (wP.Q - h);
			}
			
			return - PV.K(System.Math.Atan(m_1));
		}
		
		private double LeftAngle(FP node, double factor)
		{
			return this.LeftAngle(node, factor, 0);
		}
		
		private double LeftAngle(FP node, double factor, double shift)
		{
			// Mirror of RightAngle: the first loop skips vertices that share the start vertex's x,
			// then the hull is walked with KU in the other direction until the ray from the parent
			// is no flatter than the edge.
			HLU.YLU ln = this.VWU(node);
			double b = ln.R;
			double h = - (ln.W * factor + shift);
			
			MH polygon = ln.T;
			double m_0 = 0.0;
			double m_1 = m_0 - 1.0;
			IB palNode = polygon.DU;
			RR herePos = (RR) palNode.D;
			while (((RR) palNode.Q().D).Q == herePos.Q)
			{
				palNode = palNode.Q();
				herePos = (RR) palNode.D;
			}
			RR nextPos;
			while (m_1 < m_0)
			{
				nextPos = herePos;
				palNode = polygon.KU(palNode);
				herePos = (RR) palNode.D;
				m_0 = (herePos.W - nextPos.W) / (herePos.Q - nextPos.Q);
				m_1 = (nextPos.W - b) / (nextPos.Q - h);
			}
			
			return PV.K(System.Math.Atan(m_1));
		}
		
		/// <summary> Marks the nodes whose children are placed interleaved.</summary>
		private void InitInterleaving()
		{
			// Mode 1 marks every node with more than one child.
			if (interleavedMode == 1)
			{
				for (GB nodes = XU.VE(); nodes.M; nodes.L())
				{
					FP n = nodes.JU;
					this.VWU(n).J = n.SU > 1;
				}
				return ;
			}
			if (interleavedMode == 2)
			{
				// Mode 2 reads the Boolean data provider under BC; a node with one child or none
				// is never marked.
				OB d_NMS = XU.JU(HLU.BC);
				if (d_NMS != null)
				{
					for (GB cursor = XU.VE(); cursor.M; cursor.L())
					{
						FP node = cursor.JU;
						HLU.YLU nesl = this.VWU(node);
						bool isInterleaved = node.SU > 1 && d_NMS.G(node);
						nesl.J = isInterleaved;
					}
					return ;
				}
				for (GB iterator = XU.VE(); iterator.M; iterator.L())
				{
					FP father = iterator.JU;
					// With no provider, the threshold scales with the node's wedge, e.g. 11 for
					// 340 degrees and 12 for the root at 360.
					int limit = LWO.T(this.LQU(father) / 360.0 * HLU.MaxInterleavedChildren);
					if (father.SU >= limit)
					{
						this.VWU(father).J = true;
					}
				}
			}
		}
		
		internal virtual void FWU(FP node, HLU.YLU info)
		{
			nodeInfos[node.I] = info;
		}
		
		/// <summary> Sets the hull of <c>node</c> to the square around the node.</summary>
		internal virtual void NWU(FP node)
		{
			// The hull is a square with side twice the node radius, from (0, 0) to (dia, dia), so
			// V and R put the center at its middle.
			HLU.YLU info = this.VWU(node);
			MH ch = new MH();
			double dia = 2 * PWU(node);
			ch.G(new RR(0d, 0d));
			ch.G(new RR(0d, dia));
			ch.G(new RR(dia, dia));
			ch.G(new RR(dia, 0d));
			info.T = ch;
			info.V = dia / 2;
			info.R = dia / 2;
			info.D = dia;
		}
		
		/// <summary> Builds the convex hull of the subtree rooted at <c>node</c>.</summary>
		internal virtual void XWU(FP node)
		{
			// Leaves with no integrated labels need only their square.
			if (node.SU == 0 && !integratedEdgeLabeling && !integratedNodeLabeling)
			{
				NWU(node);
				return ;
			}
			
			HLU.YLU ln = this.VWU(node);
			double d = PWU(node);
			MH ch = new MH();
			// The hull points so far include any label points added in HWU and, for inner nodes,
			// the children's hulls that HWU has already rotated into this node's center-based
			// frame.
			if (ln.T != null)
			{
				ch.TE(ln.T);
			}
			ch.G(new RR(- d, - d));
			ch.G(new RR(- d, d));
			ch.G(new RR(d, - d));
			ch.G(new RR(d, d));
			for (GB e = node.PU(); e.M; e.L())
			{
				HLU.YLU cln = this.VWU(e.JU);
				ch.TE(cln.T);
			}
			MH hull = PV.D(ch);
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			for (MV itc = hull.XU(); itc.M; itc.L())
			{
				RR p = (RR) itc.EU;
				if (p.Q < minX)
					minX = p.Q;
				if (p.W < minY)
					minY = p.W;
			}
			// When the parent interleaves, D is derived with HR.S from the vector between (minX,
			// 0) and the hull point farthest from it; it becomes the offset used for every second
			// sibling.
			FP parent = node.BU().M ? node.BU().JU : null;
			if (IsInterleaved(parent))
			{
				double maxDist = 0;
				RR origin = new RR(minX, 0d);
				RR farthest = origin;
				for (MV itc = hull.XU(); itc.M; itc.L())
				{
					RR p = (RR) itc.EU;
					double dist = System.Math.Sqrt((p.Q - origin.Q) * (p.Q - origin.Q) + (p.W - origin.W) * (p.W - origin.W));
					if (dist > maxDist)
					{
						maxDist = dist;
						farthest = p;
					}
				}
				ln.D = new HR(farthest.Q - minX, farthest.W).S();
			}
			// The hull is shifted so its smallest x and y are 0; V and R record where the node's
			// center now lies, e.g. a plain square of half size 10 gives V = R = 10.
			MH shifted = new MH();
			for (MV itc = hull.XU(); itc.M; itc.L())
			{
				RR p = (RR) itc.EU;
				shifted.G(new RR(p.Q - minX, p.W - minY));
			}
			ln.T = shifted;
			ln.V = - minX;
			ln.R = - minY;
		}
		
		private bool PlaceLabelsAtCenter(FP node)
		{
			// Policy 2 always centers; policy 0 centers only with more than one child; other
			// values center whenever there is any child.
			if (labelPlacementPolicy == 2)
				return true;
			if (labelPlacementPolicy == 0)
				return node.SU > 1;
			return node.SU != 0;
		}
		
		private void AddNodeLabelsToHull(FP node, double radius, MH hull)
		{
			GJU[] labels = XU.RO(node);
			if (labels.Length > 0)
			{
				double hh = 0;
				double ww = 0;
				for (int labelIndex = 0; labelIndex < labels.Length; labelIndex++)
				{
					VR lbox = labels[labelIndex].D;
					hh += lbox.BU;
					if (labelIndex > 0)
						hh += nodeLabelSpacing;
					double lww = lbox.HU;
					if (lww > ww)
						ww = lww;
				}
				bool centered = PlaceLabelsAtCenter(node);
				double l = 0;
				// Not centered implies at most one child, so the two branches cover every such
				// case. A leaf's labels go at positive x, the side away from the parent in the
				// hull frame. With one child, a box of label width sits on the node and pushes the
				// child out by half that width.
				if (!centered)
				{
					double mid = hh / 2;
					if (node.SU == 0)
					{
						hull.G(new RR(radius + nodeLabelSpacing + ww, mid));
						hull.G(new RR(radius + nodeLabelSpacing + ww, - mid));
						hull.G(new RR(radius + nodeLabelSpacing, mid));
						hull.G(new RR(radius + nodeLabelSpacing, - mid));
						l = radius + nodeLabelSpacing + ww / 2;
					}
					else if (node.SU == 1)
					{
						double w2 = ww / 2;
						hull.G(new RR(w2, mid));
						hull.G(new RR(w2, - mid));
						hull.G(new RR(- w2, mid));
						hull.G(new RR(- w2, - mid));
						this.VWU(node.PU().JU).W += w2;
					}
				}
				// Stored for PlaceNodeLabels: stack width and height, the distance from the center
				// to the stack's middle (0 unless beside a leaf), and the centered flag.
				this.VWU(node).K = new HLU.FLU(ww, hh, l, 0, centered);
			}
		}
		
		private void PlaceNodeLabels(FP node)
		{
			HLU.FLU labelConfiguration = this.VWU(node).K;
			if (labelConfiguration == null)
				return ;
			// Labels go upright by default; beside a node with a parent, the orientation v comes
			// from HR.G of the vector between node and parent.
			HR v = new HR(0.0, 1.0);
			HR direction = null;
			double distance = labelConfiguration.W();
			double width = labelConfiguration.U();
			bool centered = labelConfiguration.Q();
			RR gcenter = XU.IO(node);
			HH inEdge = node.VU;
			if (inEdge != null && !centered)
			{
				direction = new HR(XU.IO(node), XU.IO(inEdge.M));
				v = HR.G(direction);
			}
			// Stacks labels from the top. Example: heights 10 and 12 with spacing 4 give a stack
			// of 26 and currY 13. The first center is at 8, covering 3..13; currY then drops to
			// -1. The second center is at -7, covering -13..-1, leaving a gap of 4.
			double currY = labelConfiguration.T() / 2;
			GJU[] labels = XU.RO(node);
			for (int currLabelIndex = 0; currLabelIndex < labels.Length; ++currLabelIndex)
			{
				GJU label = labels[currLabelIndex];
				VR cbox = label.D;
				cbox.PU(- v.O, - v.Q);
				if (!centered && direction != null)
				{
					direction.W();
					// Narrower labels move in by half their width difference, so all labels start
					// at the same edge next to the node. Example: stack width 40, label width 20,
					// distance r + 4 + 20 gives a shift of r + 14, putting the label's near edge
					// at r + 4.
					double shift = distance - (width - cbox.HU) / 2;
					if (shift > 0)
					{
						direction.K(shift);
						gcenter = HR.J(XU.IO(node), direction);
					}
				}
				HR mvw = new HR(v);
				double half_height = currY - cbox.BU / 2;
				if (half_height != 0.0)
				{
					mvw.K(half_height);
					cbox.TE = HR.J(gcenter, mvw);
				}
				else
				{
					cbox.TE = gcenter;
				}
				currY -= cbox.BU;
				currY -= nodeLabelSpacing;
				// The label model turns the placed box into the label's parameter.
				label.J = label.K.R(cbox, XU.YO(node));
			}
		}
		
		/// <summary> Reserves space for the labels of the incoming edge of <c>node</c>.</summary>
		private void AddEdgeLabelsToHull(FP node, double radius, MH hull)
		{
			HH par = node.VU;
			if (par == null)
				return ;
			MH note_shape = new MH();
			UAU[] child_note_labels = XU.GO(par);
			// For edges recorded by CA, the above and below sides are swapped by the XOR below.
			bool reversed = reversedEdges.G(par);
			if (child_note_labels.Length == 0)
			{
				return ;
			}
			// Label groups are handled in this fixed order of model position codes; each group
			// starts beyond the farthest extent of the groups before it.
			sbyte[] childLblPos = new sbyte[]{2, 4, 0, 1, 5, 3, 6, 7};
			
			LH aboveLabels = new BBU(2);
			LH belowLabels = new BBU(2);
			LH centerLabels = new BBU(2);
			LH aboveIndices = new BBU(2);
			LH belowIndices = new BBU(2);
			LH centerIndices = new BBU(2);
			HLU.GLU constr = new HLU.GLU(child_note_labels.Length, par);
			double sep_dist = edgeLabelSpacing;
			// If the hull reaches toward the parent beyond half the node's width, the labels start
			// past that overhang.
			if (hull != null && !hull.L)
			{
				double minX = 0;
				for (MV ATtail = hull.XU(); ATtail.M; ATtail.L())
				{
					double x = ((RR) ATtail.EU).Q;
					if (x < minX)
						minX = x;
				}
				if (minX < 0)
				{
					double overhang = - minX - XU.TQ(node) / 2;
					if (overhang > 0)
						sep_dist += overhang;
				}
			}
			for (int p = 0; p < childLblPos.Length; p++)
			{
				aboveLabels.Clear();
				belowLabels.Clear();
				centerLabels.Clear();
				aboveIndices.Clear();
				belowIndices.Clear();
				centerIndices.Clear();
				for (int i = 0; i < child_note_labels.Length; i++)
				{
					UAU label = child_note_labels[i];
					HYU model = label.V;
					if ((sbyte) model.I != childLblPos[p])
						continue;
					if (model.JU)
					{
						centerLabels.G(label);
						centerIndices.G(i);
					}
					else if (model.CU ^ reversed)
					{
						aboveLabels.G(label);
						aboveIndices.G(i);
					}
					else
					{
						belowLabels.G(label);
						belowIndices.G(i);
					}
				}
				// Each label adds the spacing in front of itself whenever the running distance is
				// positive. Example: radius 20, spacing 4, one label 30 wide and 10 high gives
				// distance 8, center (43, -5) and hull points at x -28 and -58. The constraint
				// stores distance along the edge as x and the side offset as y; the hull copy uses
				// negative x, the parent side.
				double aboveDist = sep_dist;
				double belowDist = sep_dist;
				for (int i = 0; i < aboveLabels.Count; i++)
				{
					if (aboveDist > 0)
						aboveDist += edgeLabelSpacing;
					VR box = ((UAU) aboveLabels.QE(i)).D;
					RR gcenter = new RR(radius + aboveDist + box.HU * 0.5, - box.BU * 0.5);
					constr.T(LWO.U((System.IConvertible) aboveIndices.QE(i)), gcenter);
					note_shape.G(new RR(- (radius + aboveDist), - box.BU));
					aboveDist += box.HU;
					note_shape.G(new RR(- (radius + aboveDist), - box.BU));
				}
				for (int i = 0; i < belowLabels.Count; i++)
				{
					if (belowDist > 0)
						belowDist += edgeLabelSpacing;
					VR box = ((UAU) belowLabels.QE(i)).D;
					RR gcenter = new RR(radius + belowDist + box.HU * 0.5, box.BU * 0.5);
					constr.T(LWO.U((System.IConvertible) belowIndices.QE(i)), gcenter);
					note_shape.G(new RR(- (radius + belowDist), box.BU));
					belowDist += box.HU;
					note_shape.G(new RR(- (radius + belowDist), box.BU));
				}
				// Center labels start after whichever of the above and below rows reaches farther.
				sep_dist = System.Math.Max(aboveDist, belowDist);
				for (int i = 0; i < centerLabels.Count; i++)
				{
					if (sep_dist > 0)
						sep_dist += edgeLabelSpacing;
					VR box = ((UAU) centerLabels.QE(i)).D;
					RR gcenter = new RR(radius + sep_dist + box.HU * 0.5, 0d);
					constr.T(LWO.U((System.IConvertible) centerIndices.QE(i)), gcenter);
					double box_hh = box.BU * 0.5;
					note_shape.G(new RR(- (radius + sep_dist), box_hh));
					note_shape.G(new RR(- (radius + sep_dist), - box_hh));
					sep_dist += box.HU;
					note_shape.G(new RR(- (radius + sep_dist), box_hh));
					note_shape.G(new RR(- (radius + sep_dist), - box_hh));
				}
			}
			// For inner nodes the steepest slope of the label shape seen from the center is turned
			// into an angle via HR.H and PV.K. Half of it goes to each side, which GWU then
			// reserves in the child wedge.
			if (node.SU > 0)
			{
				double maxUp = double.Epsilon;
				double maxDown = double.Epsilon;
				for (IB cell = note_shape.DU; cell.Q() != null; cell = cell.Q())
				{
					RR point = (RR) cell.D;
					double slope = point.W / point.Q;
					if (slope > 0)
					{
						if (slope > maxUp)
							maxUp = slope;
					}
					else if (slope < 0)
					{
						if (System.Math.Abs(slope) > maxDown)
							maxDown = System.Math.Abs(slope);
					}
				}
				double maxSlope = System.Math.Max(maxUp, maxDown);
				double angle = PV.K(HR.H(new HR(1.0, - maxSlope), new HR(1.0, maxSlope)));
				double half = angle / 2;
				constr.Q = half;
				constr.W = half;
			}
			if (hull == null)
			{
				hull = new MH();
			}
			hull.TE(note_shape);
			// Read by GWU and CalcInterleavedStep for this node's children, and by PlaceEdgeLabels
			// and ApplyEdgeLabelParameters.
			this.VWU(node).S = constr;
		}
		
		private void PlaceEdgeLabels(FP node)
		{
			if (node.KU == 0)
				return ;
			HH inEdge = node.VU;
			UAU[] labels = XU.GO(inEdge);
			if (labels.Length == 0)
				return ;
			HLU.GLU constr = this.VWU(node).S;
			if (constr == null || constr.abu == null)
				return ;
			// Label boxes are oriented by up and shifted sideways by the stored y and along the
			// edge by the negated stored x, starting from the node center. The resulting box is
			// stored back into the constraint for ApplyEdgeLabelParameters.
			HR direction = new HR(XU.IO(node), XU.IO(inEdge.M));
			HR up = HR.G(direction);
			direction.W();
			for (int i = 0; i < labels.Length; i++)
			{
				VR box = labels[i].D;
				double lateral = constr.T(i).W;
				RR anchor;
				if (lateral != 0)
				{
					HR shift = new HR(up);
					shift.K(lateral);
					anchor = HR.J(XU.IO(node), shift);
				}
				else
				{
					anchor = XU.IO(node);
				}
				box.PU(- up.O, - up.Q);
				double along = - constr.T(i).Q;
				if (along != 0)
				{
					HR offset = new HR(direction);
					offset.K(along);
					box.TE = HR.J(anchor, offset);
				}
				else
				{
					box.TE = anchor;
				}
				constr.T(i, box);
			}
		}
		
		private void AlignChildren(FP node)
		{
			// A single child and policy 2 (the default) leave distances unchanged.
			if (node.SU == 1)
				return ;
			if (childAlignmentPolicy == 2)
				return ;
			if (childAlignmentPolicy == 0)
				AlignChildrenCompact(node);
			else if (childAlignmentPolicy == 1)
				AlignChildrenSameRadius(node);
			else if (childAlignmentPolicy == 3)
				AlignLeavesSameRadius(node);
		}
		
		private void AlignChildrenCompact(FP node)
		{
			// Acts only with integrated edge labeling, since dist below is the part of a child's
			// hull that reaches past its own square toward the parent.
			if (!integratedEdgeLabeling)
				return ;
			
			double[] distances = new double[node.SU];
			double maxEven = 0;
			double maxOdd = 0;
			double minEven = double.MaxValue;
			int si = 0;
			bool btc = IsInterleaved(node);
			bool isEven = true;
			for (GB mc = node.PU(); mc.M; mc.L())
			{
				FP child = mc.JU;
				HLU.YLU td = this.VWU(child);
				double dist = td.V - PWU(child);
				distances[si] = dist;
				if (isEven)
				{
					if (dist > maxEven)
						maxEven = dist;
					if (dist < minEven)
						minEven = dist;
				}
				else if (dist > maxOdd)
				{
					maxOdd = dist;
				}
				si++;
				isEven = !isEven;
			}
			// Nothing reaches past any square, so no child moves.
			if (maxEven == 0 && maxOdd == 0)
				return ;
			si = 0;
			// When interleaved, every second child is aligned among its kind; the children between
			// are also pushed out by the spread of the first group.
			if (btc)
			{
				isEven = true;
				double spread = maxEven - minEven;
				for (GB mc = node.PU(); mc.M; mc.L())
				{
					if (isEven)
					{
						HLU.YLU info = this.VWU(mc.JU);
						info.W += maxEven - distances[si];
					}
					si++;
					isEven = !isEven;
				}
				si = 0;
				isEven = true;
				for (GB mc = node.PU(); mc.M; mc.L())
				{
					if (!isEven)
					{
						HLU.YLU info = this.VWU(mc.JU);
						info.W += spread + (maxOdd - distances[si]);
					}
					si++;
					isEven = !isEven;
				}
			}
			else
			{
				// Moves every child out so the near edges of their own squares line up. Example:
				// dist values 0 and 15 add 15 to the first child and 0 to the second.
				double max = System.Math.Max(maxEven, maxOdd);
				for (GB mc = node.PU(); mc.M; mc.L())
				{
					this.VWU(mc.JU).W += max - distances[si];
					si++;
				}
			}
		}
		
		private void AlignChildrenSameRadius(FP node)
		{
			double maxEven = 0;
			double maxOdd = 0;
			double minEven = double.MaxValue;
			bool btc = IsInterleaved(node);
			bool isEven = true;
			for (GB cursor = node.PU(); cursor.M; cursor.L())
			{
				// V is the child's center position within its hull, measured from the hull's near
				// edge.
				double csrh = this.VWU(cursor.JU).V;
				if (isEven)
				{
					if (csrh > maxEven)
						maxEven = csrh;
					if (csrh < minEven)
						minEven = csrh;
				}
				else if (csrh > maxOdd)
				{
					maxOdd = csrh;
				}
				isEven = !isEven;
			}
			isEven = true;
			if (btc)
			{
				double spread = maxEven - minEven;
				for (GB cursor = node.PU(); cursor.M; cursor.L())
				{
					if (isEven)
					{
						HLU.YLU info = this.VWU(cursor.JU);
						info.W += maxEven - info.V;
					}
					isEven = !isEven;
				}
				isEven = true;
				for (GB cursor = node.PU(); cursor.M; cursor.L())
				{
					if (!isEven)
					{
						HLU.YLU info = this.VWU(cursor.JU);
						info.W += spread + (maxOdd - info.V);
					}
					isEven = !isEven;
				}
			}
			else
			{
				// Adding max minus V gives every child the same W + V, so the centers end up
				// equally far from the parent if their W values were equal. Example: V of 10 and
				// 25 adds 15 to the first child.
				double max = System.Math.Max(maxEven, maxOdd);
				for (GB cursor = node.PU(); cursor.M; cursor.L())
				{
					HLU.YLU info = this.VWU(cursor.JU);
					info.W += max - info.V;
				}
			}
		}
		
		private void AlignLeavesSameRadius(FP node)
		{
			// Interleaved nodes use the compact alignment instead, which acts only with integrated
			// edge labeling.
			if (IsInterleaved(node))
			{
				AlignChildrenCompact(node);
				return ;
			}
			
			// The target comes from children with at most one child of their own, but any child
			// whose V is below it is moved out.
			double maxRadius = 0;
			for (GB cursor = node.PU(); cursor.M; cursor.L())
			{
				FP child = cursor.JU;
				if (child.SU <= 1)
				{
					HLU.YLU childInfo = this.VWU(child);
					if (childInfo.V > maxRadius)
						maxRadius = childInfo.V;
				}
			}
			for (GB cursor = node.PU(); cursor.M; cursor.L())
			{
				HLU.YLU childInfo = this.VWU(cursor.JU);
				double dif = maxRadius - childInfo.V;
				if (dif > 0)
					childInfo.W += dif;
			}
		}
		
		/// <summary> Recursively computes the relative positions and hulls of the subtree rooted at <c>node</c>.</summary>
		internal virtual void HWU(FP node)
		{
			// Called once per visited node before any work on it.
			abortHandler.M();
			if (integratedNodeLabeling)
			{
				AddNodeLabelsToHull(node, PWU(node), this.VWU(node).T);
			}
			if (integratedEdgeLabeling)
			{
				AddEdgeLabelsToHull(node, PWU(node), this.VWU(node).T);
			}
			// Post-order: the children's hulls and offsets must exist before this node can measure
			// and place them.
			if (node.SU == 0)
			{
				XWU(node);
				return ;
			}
			for (GB c = node.PU(); c.M; c.L())
			{
				this.HWU(c.JU);
			}
			MQU(node);
			AlignChildren(node);
			bool bt = IsInterleaved(node);
			double offset = 0;
			if (bt)
			{
				offset = this.VWU(node).D;
			}
			bool odd = false;
			double oldAlpha = 0;
			// The wedge is centered on the axis facing away from the parent. 90 plus half the
			// wedge gives its starting edge, e.g. 170 for 340. Each child's center goes at that
			// edge minus the wedges before it minus its own left side.
			double rot = 180 - (360 - this.LQU(node))/2;
			for (GB c = node.PU(); c.M; c.L())
			{
				HLU.YLU ln = this.VWU(c.JU);
				if (bt && odd)
				{
					ln.W += offset;
				}
				odd = !odd;
				double alpha = rot - oldAlpha - (ln.O + ln.Q);
				oldAlpha += ln.G;
				alpha = PV.J(alpha);
				double sinA = System.Math.Sin(alpha);
				double cosA = System.Math.Cos(alpha);
				// Each hull point is moved so the hull's near edge sits W from the parent and the
				// child's center lies on the axis, then rotated by alpha. The old V and R are read
				// here before being replaced below.
				for (IB npos = ln.T.DU; npos != null; npos = npos.Q())
				{
					RR pos = (RR) npos.D;
					double x = pos.Q + ln.W;
					double y = pos.W - ln.R;
					npos.D = new RR(x*cosA-sinA*y, x*sinA+cosA*y);
				}
				// V and R become the child center's offset from this node, rotated by alpha.
				double dxs = ln.V + ln.W;
				ln.V = dxs*cosA;
				ln.R = dxs*sinA;
			}
			XWU(node);
		}
		
		/// <summary> Assigns the final coordinates to the children of <c>node</c> and recursively to their subtrees.</summary>
		internal virtual void BWU(FP node)
		{
			RR rcenter = XU.IO(node);
			double incomingEdgeAngle = 0;
			if (node.KU > 0)
			{
				FP tp = node.BU().JU;
				RR tpcenter = XU.IO(tp);
				// Direction from the parent toward this node; the children's offsets were computed
				// with that direction as the x axis.
				incomingEdgeAngle = System.Math.PI + System.Math.Atan2(tpcenter.W - rcenter.W, tpcenter.Q - rcenter.Q);
			}
			HLU.YLU ln;
			for (GB cursor = node.PU(); cursor.M; cursor.L())
			{
				FP cft;
				cft = cursor.JU;
				ln = this.VWU(cft);
				// A zero angle is an identity rotation, so skipping it changes nothing.
				if (incomingEdgeAngle != 0)
				{
					double cosRot = System.Math.Cos(incomingEdgeAngle);
					double sinRot = System.Math.Sin(incomingEdgeAngle);
					double dx = ln.V*cosRot-sinRot*ln.R;
					double dy = ln.V*sinRot+cosRot*ln.R;
					ln.V = dx;
					ln.R = dy;
				}
				// A child is placed before its own call, since that call reads the child's
				// position.
				XU.QQ(cft, rcenter.Q + ln.V, rcenter.W + ln.R);
				BWU(cft);
			}
		}
		
		/// <summary> Gets the radius of a node plus half the minimal node distance.</summary>
		internal virtual double PWU(FP node)
		{
			if (useAverageSize)
			{
				// Half the average of width and height: a 30x40 node with node distance 10 gives
				// 17.5 + 5 = 22.5; the diagonal rule gives 25 + 5 = 30.
				return (XU.TQ(node) + XU.UQ(node)) / 4.0 + 0.5 * minimalNodeDistance;
			}
			double w = XU.TQ(node);
			double h = XU.UQ(node);
			return System.Math.Sqrt(w*w + h*h) / 2.0 + 0.5 * minimalNodeDistance;
		}
		
		/// <summary> Provided for debugging. It prints the incoming angle of each node
		/// as well as the outgoing angle of each of its edges.
		/// </summary>
		/// <param name="graph"> the laid out graph
		/// </param>
		/// <param name="title"> the first line to print
		/// </param>
		/// <param name="outAngles"> the outgoing angle of each edge
		/// </param>
		/// <param name="inAngles"> the incoming angle of each node
		/// </param>
		internal virtual void IWU(Graph graph, object title, DB outAngles, BB inAngles)
		{
			// Output goes through ZKO.Q, one line per node and per outgoing edge.
			ZKO.Q(title);
			ZKO.Q("nodes: " + graph.TE);
			for (GB nodes = graph.VE(); nodes.M; nodes.L())
			{
				FP node = nodes.JU;
				ZKO.Q(string.Concat(node, " inAngle: ", inAngles.R(node)));
				for (EB edges = node.XU(); edges.M; edges.L())
				{
					HH edge = edges.WU;
					FP target = edge.L;
					ZKO.Q(string.Concat(new object[] { " >edge to ", target, " outAngle: ", outAngles.R(edge) }));
				}
			}
		}
		
		/// <summary>
		/// Per-node layout state. T is the hull; U and O are the right and left angles taken in the
		/// parent's wedge, and G is their sum plus Q. W is the distance from the parent to the
		/// hull's near edge. D is a size or the interleaving offset. V and R give the center inside
		/// the hull, and after HWU the center relative to the parent. J is the interleaving flag; K
		/// and S hold the node label and edge label settings.
		/// </summary>
		public class YLU
		{
			virtual public double G
			{
				get
				{
					return U + O + Q;
				}
				
			}
			
			internal MH T;
			public double U;
			public double O;
			public double Q;
			
			public double W;
			internal double D;
			
			internal double V;
			internal double R;
			
			internal bool J;
			
			internal HLU.FLU K;
			internal HLU.GLU S;
			
			internal YLU(double distance)
			{
				K = null;
				S = null;
				W = distance;
				this.T = new MH();
			}
		}
		private sealed class AngleComparer:System.Collections.IComparer
		{
			private readonly NCU graph;
			private readonly RR center;
			private readonly double startAngle;
			public AngleComparer(NCU graph, RR center, double startAngle)
			{
				this.graph = graph;
				this.center = center;
				this.startAngle = startAngle;
			}
			public int Compare(System.Object o1, System.Object o2)
			{
				// Sorts descending by angle around center. Angles below the start angle are lifted
				// by a full turn, so children just below the parent direction come first and those
				// just above it come last.
				RR p_t1 = graph.IO(((HH) o1).L);
				RR p_t2 = graph.IO(((HH) o2).L);
				double a1 = HLU.T(center, p_t1);
				if (a1 < startAngle)
				{
					a1 += 2 * System.Math.PI;
				}
				double a2 = HLU.T(center, p_t2);
				if (a2 < startAngle)
				{
					a2 += 2 * System.Math.PI;
				}
				if (a1 > a2)
				{
					return - 1;
				}
				else if (a1 < a2)
				{
					return 1;
				}
				return 0;
			}
		}
		private sealed class SizeComparer:System.Collections.IComparer
		{
			private readonly HLU layouter;
			public SizeComparer(HLU layouter)
			{
				this.layouter = layouter;
			}
			public int Compare(System.Object o1, System.Object o2)
			{
				// Ascending by D, ties decided by comparing G.
				FP o_child = ((HH) o1).L;
				FP n_child = ((HH) o2).L;
				double o_size = layouter.VWU(o_child).D;
				double n_size = layouter.VWU(n_child).D;
				if (o_size > n_size)
				{
					return 1;
				}
				else if (o_size < n_size)
				{
					return - 1;
				}
				return RZ.S(layouter.VWU(o_child).G, layouter.VWU(n_child).G);
			}
		}
		/// <summary>
		/// Per-edge label constraint: positions from AddEdgeLabelsToHull (x along the edge, y
		/// sideways), boxes from PlaceEdgeLabels, the edge, and the half angles reserved on each
		/// side. The setters ignore indices out of range; the getter does not check them.
		/// </summary>
		internal class GLU
		{
			internal RR[] abu;
			internal VR[] U;
			internal HH O;
			internal double Q;
			internal double W;
			internal GLU(int count, HH edge)
			{
				abu = new RR[count];
				this.U = new VR[count];
				O = edge;
			}
			internal virtual void T(int index, RR position)
			{
				if (index >= 0 && index < abu.Length)
				{
					abu[index] = position;
				}
			}
			internal virtual void T(int index, VR box)
			{
				if (index >= 0 && index < this.U.Length)
				{
					this.U[index] = box;
				}
			}
			internal virtual RR T(int index)
			{
				return abu[index];
			}
		}
		/// <summary>
		/// Settings for a node's label stack; offset is always passed as 0 in this class.
		/// </summary>
		internal class FLU
		{
			private double width;
			private double height;
			private double distance;
			private double offset;
			private bool centered;
			internal FLU(double width, double height, double distance, double offset):this(width, height, distance, offset, false)
			{
			}
			internal FLU(double width, double height, double distance, double offset, bool centered)
			{
				this.width = width;
				this.height = height;
				this.distance = distance;
				this.offset = offset;
				this.centered = centered;
			}
			internal virtual double W()
			{
				return distance;
			}
			internal virtual double O()
			{
				return offset;
			}
			internal virtual double U()
			{
				return width;
			}
			internal virtual void U(double value)
			{
				width = value;
			}
			internal virtual double T()
			{
				return height;
			}
			internal virtual void T(double value)
			{
				height = value;
			}
			internal virtual bool Q()
			{
				return centered;
			}
		}
		internal class NLU:System.Collections.IComparer, RZ.QZ
		{
			private readonly HLU layouter;
			internal NLU(HLU layouter)
			{
				this.layouter = layouter;
			}
			public virtual int Compare(object o1, object o2)
			{
				// Ascending by subtree area. Areas within the tolerance count as equal and fall
				// back to G, e.g. 5000 and 5800 are compared by G.
				FP n_child = ((HH) o1).L;
				FP o_child = ((HH) o2).L;
				double n_x = layouter.subtreeAreas.F(n_child);
				double o_x = layouter.subtreeAreas.F(o_child);
				
				if (n_x > o_x + HLU.AreaTolerance)
				{
					return 1;
				}
				else if (n_x + HLU.AreaTolerance < o_x)
				{
					return - 1;
				}
				return RZ.S(layouter.VWU(n_child).G, layouter.VWU(o_child).G);
			}
		}
		internal class XLU:System.Collections.IComparer
		{
			private readonly HLU layouter;
			internal XLU(HLU layouter)
			{
				this.layouter = layouter;
			}
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				FP o_child = ((HH) o1).L;
				FP n_child = ((HH) o2).L;
				// Orders two edges ascending by the G values of their target children.
				HLU.YLU o_block = layouter.VWU(o_child);
				HLU.YLU n_block = layouter.VWU(n_child);
				
				double n_degree = n_block.G;
				double o_degree = o_block.G;
				return RZ.S(o_degree, n_degree);
			}
		}
	}
}
