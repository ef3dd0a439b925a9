/*
 * Computes a radial tree layout in which each subtree is fitted into a wedge around its parent and
 * the root is placed at the origin. UV checks that the graph is a tree and picks a root. It then
 * makes a bottom-up pass (QUR). That pass orders each node's children, measures the angle each
 * child's hull needs, and rescales child distances by bisection until the needs fit the node's
 * wedge. It then rotates the child hulls into the parent's frame. A top-down pass (YUR) turns the
 * stored offsets into node positions. All per-node state lives in UUA records indexed by node.Z,
 * so both passes depend on UV allocating them first.
 */
using System;
using System.Collections;
namespace A{
///<summary>
///  Tree layout that places the root node in the center and arranges every
///  subtree within a wedge around its parent node, so that the nodes lie on
///  concentric circles.
///</summary>
public class OUA : SB{
	/// <summary>
	/// Added before flooring in EnlargeNode, so a half extent computed as 19.999999 becomes 20
	/// rather than 19.
	/// </summary>
	private const double Epsilon = 1e-05;
	/// <summary>
	/// Upper bound on bisection steps in ESR; the loop can stop earlier once a scale fits within
	/// the tolerance.
	/// </summary>
	private const int MaxIterations = 32;
	/// <summary>
	/// Child count at which mode 2 without a data provider interleaves a node with a full 360
	/// wedge; MarkInterleavedNodes scales it by the node's own wedge.
	/// </summary>
	private const int InterleavingThreshold = 12;
	/// <summary>
	/// JUA treats subtree weights closer than this as equal and falls back to comparing K.
	/// </summary>
	private const double WeightTolerance = 1000.0;
	bool useSimpleRadius;
	sbyte rootNodePolicy;
	bool fromSketch;
	int minimumNodeDistance;
	KRR subtreeWeights;
	sbyte childOrderingPolicy;
	bool considerNodeLabels;
	sbyte interleavedMode;
	sbyte nodeLabelingPolicy;
	bool integratedNodeLabeling;
	bool integratedEdgeLabeling;
	bool chainStraightening;
	/// <summary>
	/// Obtained from the graph in UV; QUR calls its Q once per node visit.
	/// </summary>
	GN abortHandler;
	/// <summary>
	/// One record per node, indexed by node.Z and allocated in UV. KUR and FUR are the only
	/// accessors, so they cannot be used before that allocation.
	/// </summary>
	OUA.UUA[] nodeInfos;
	/// <summary>
	/// The graph of the current UV run; most helpers read it here instead of taking a parameter.
	/// </summary>
	protected JCR QR;
	IComparer comparer;
	/// <summary>
	/// Node sizes saved by EnlargeNodesForLabels so RestoreNodeSizes can undo the enlargement; it
	/// stays null when no enlargement ran.
	/// </summary>
	KRR originalSizes;
	/// <summary>
	/// Marks the edges returned by ULR.K when integrated edge labeling is on; AddEdgeLabelHull uses
	/// the mark to swap the label side.
	/// </summary>
	NXR reversedEdges;
	/// <summary>
	/// Wedge values are compared with 180 and 360 in HSR, GUR and QUR.
	/// </summary>
	private double preferredChildWedge = 340;
	private double preferredRootWedge = 360;
	private double minimalEdgeLength = 40;
	private double compactnessFactor = 0.5;
	private double edgeLabelSpacing = 4;
	private double nodeLabelSpacing = 4;
	private sbyte alignmentPolicy = 2;
	public OUA()
	{
		// Only an NKL instance gets its UMR flag cleared; any other kind is left unchanged.
		RCR labeling = this.ZV;
		if (labeling is NKL)
		{
			((NKL) labeling).UMR = false;
		}
	}
	/// <summary>
	/// Data provider key that MarkInterleavedNodes reads from QR when interleaved mode is 2.
	/// </summary>
	public static readonly object ZM = "y.layout.tree.BalloonLayouter.INTERLEAVED_NODES_DPKEY";
	/// <summary>
	/// When set and sketch mode is off, BSR hands this comparer to node.RA instead of using the
	/// built-in orderings.
	/// </summary>
	public virtual System.Collections.IComparer EXR
	{
		get
		{
			return this.comparer;
		}
		set
		{
			this.comparer = value;
		}
	}
	/// <summary>
	/// In BSR, 0 selects ArrangeSymmetric and any other value selects ArrangeAlternating; it is
	/// ignored when sketch mode or a comparer applies.
	/// </summary>
	public virtual EQL NSR
	{
		get
		{
			return ((EQL)this.childOrderingPolicy);
		}
		set
		{
			this.childOrderingPolicy = ((sbyte)value);
		}
	}
	/// <summary>
	/// Half of this value is added to every radius from PUR, and the root's starting distance is at
	/// least this value.
	/// </summary>
	public virtual int SK
	{
		get
		{
			return this.minimumNodeDistance;
		}
		set
		{
			this.minimumNodeDistance = value;
		}
	}
	/// <summary>
	/// When true, BSR orders children by their current angle around the node instead of by comparer
	/// or policy.
	/// </summary>
	public virtual bool NP
	{
		get
		{
			return this.fromSketch;
		}
		set
		{
			this.fromSketch = value;
		}
	}
	/// <summary>
	/// Read by CUR: 1 and 2 select other ULR lookups, and every other value falls back to ULR.O.
	/// </summary>
	public virtual HQL XUR
	{
		get
		{
			return ((HQL)this.rootNodePolicy);
		}
		set
		{
			this.rootNodePolicy = ((sbyte)value);
		}
	}
	/// <summary>
	/// Values below 1 become 1 and values above 359 become 359, so 0 is stored as 1, 400 as 359 and
	/// 200 unchanged. The getter rounds through DOL.R.
	/// </summary>
	public virtual int RUR
	{
		get
		{
			return DOL.R(this.preferredChildWedge);
		}
		set
		{
			if(value >= 1)
			{
				if(value > 359)
				{
					value = 359;
				}
			}
			
			else
			{
				value = 1;
			}
			this.preferredChildWedge = value;
		}
	}
	/// <summary>
	/// Same clamping as RUR; the field's default of 360 is outside that range and lasts only until
	/// the setter is used.
	/// </summary>
	public virtual int AUR
	{
		get
		{
			return DOL.R(this.preferredRootWedge);
		}
		set
		{
			if(value >= 1)
			{
				if(value > 359)
				{
					value = 359;
				}
			}
			
			else
			{
				value = 1;
			}
			this.preferredRootWedge = value;
		}
	}
	/// <summary>
	/// Switches PUR to the cheaper radius formula.
	/// </summary>
	public virtual bool LUR
	{
		get
		{
			return this.useSimpleRadius;
		}
		set
		{
			this.useSimpleRadius = value;
		}
	}
	/// <summary>
	/// Values at or below 0 become 0.05 and values above 1 become 1. ESR multiplies it by 30% of
	/// the wedge to get the bisection tolerance, so larger values stop the search sooner.
	/// </summary>
	public virtual double SUR
	{
		get
		{
			return this.compactnessFactor;
		}
		set
		{
			if(value <= 0)
			{
				value = 0.05;
			}
			
			else
			{
				if(value > 1)
				{
					value = 1;
				}
			}
			this.compactnessFactor = value;
		}
	}
	/// <summary>
	/// Stored without clamping; UV adds it to the parent's radius to get each child's starting
	/// distance W.
	/// </summary>
	public virtual int UUR
	{
		get
		{
			return DOL.R(this.minimalEdgeLength);
		}
		set
		{
			this.minimalEdgeLength = value;
		}
	}
	/// <summary>
	/// When integrated node labeling is off, this makes EnlargeNodesForLabels grow each node box to
	/// cover its label boxes.
	/// </summary>
	public virtual bool AV
	{
		get
		{
			return this.considerNodeLabels;
		}
		set
		{
			this.considerNodeLabels = value;
		}
	}
	/// <summary>
	/// 1 interleaves each node with more than one child; 2 uses the ZM data provider or the
	/// InterleavingThreshold rule; other values interleave nothing.
	/// </summary>
	public virtual YQL WUR
	{
		get
		{
			return ((YQL)this.interleavedMode);
		}
		set
		{
			this.interleavedMode = ((sbyte)value);
		}
	}
	/// <summary>
	/// Read by AlignChildren: 0, 1 and 3 select an alignment routine, while 2 (the default) and
	/// other values align nothing.
	/// </summary>
	public virtual BQL MUR
	{
		get
		{
			return ((BQL)this.alignmentPolicy);
		}
		set
		{
			this.alignmentPolicy = ((sbyte)value);
		}
	}
	/// <summary>
	/// When on, QUR reserves hull space for node labels and PlaceNodeLabels positions them.
	/// </summary>
	public virtual bool IUR
	{
		get
		{
			return this.integratedNodeLabeling;
		}
		set
		{
			this.integratedNodeLabeling = value;
		}
	}
	/// <summary>
	/// When on, QUR reserves space for the labels of each node's in-edge, and UV applies their
	/// positions after all nodes are placed.
	/// </summary>
	public virtual bool DF
	{
		get
		{
			return this.integratedEdgeLabeling;
		}
		set
		{
			this.integratedEdgeLabeling = value;
		}
	}
	public virtual PQL VUR
	{
		get
		{
			return ((PQL)this.nodeLabelingPolicy);
		}
		set
		{
			this.nodeLabelingPolicy = ((sbyte)value);
		}
	}
	/// <summary>
	/// The negated comparison rejects NaN as well as negative values.
	/// </summary>
	public virtual double JUR
	{
		get
		{
			return this.nodeLabelSpacing;
		}
		set
		{
			if(!(value >= 0))
			{
				throw new System.ArgumentException("Node label spacing may not be negative");
			}
			this.nodeLabelSpacing = value;
		}
	}
	/// <summary>
	/// As with JUR, NaN or a negative value throws and the old spacing is kept.
	/// </summary>
	public virtual double TUR
	{
		get
		{
			return this.edgeLabelSpacing;
		}
		set
		{
			if(!(value >= 0))
			{
				throw new System.ArgumentException("Edge label spacing may not be negative");
			}
			this.edgeLabelSpacing = value;
		}
	}
	/// <summary>
	/// When on, GUR gives a lone child equal left and right angles, the larger of the two.
	/// </summary>
	public virtual bool OUR
	{
		get
		{
			return this.chainStraightening;
		}
		set
		{
			this.chainStraightening = value;
		}
	}
	/// <summary>
	/// The order of steps is fixed: sizes are enlarged before weights and radii are read, nodeInfos
	/// must exist before MarkInterleavedNodes and QUR, QUR must finish before YUR, and sizes are
	/// restored before labels are positioned against the final node boxes.
	/// </summary>
	public override void UV(JCR graph)
	{
		if (!ULR.I(graph))
		{
			throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
		}
		QR = graph;
		abortHandler = GN.RR(graph);
		// Per-run map filled by ComputeSubtreeWeight and read by JUA; it is released at the end of
		// UV.
		subtreeWeights = graph.XL();
		if (NeedsNodeSizeAdjustment(graph))
		{
			EnlargeNodesForLabels(graph);
		}
		VAR root = this.CUR();
		// The returned edges are kept until after placement and then passed one by one to
		// graph.PR.
		YXR edgesToReverse = ULR.K((zaldaNia.jalsaTro.Algorithms.Graph) graph, root);
		if (integratedEdgeLabeling)
		{
			reversedEdges = graph.RL();
			for (PXR edges = edgesToReverse.ZA(); edges.Q; edges.P())
			{
				reversedEdges.Z(edges.UR, true);
			}
		}
		// Runs after any enlargement, so subtree weights use the label-inclusive node sizes.
		this.ComputeSubtreeWeight(root, subtreeWeights);
		RZR.Q(graph);
		nodeInfos = new UUA[graph.RA];
		for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
		{
			VAR node = nodes.IR;
			// The root starts at the larger of the two spacing settings, and every other node at
			// minimalEdgeLength plus its parent's radius. With a parent radius of 25 and the
			// default edge length 40, W starts at 65.
			if (node == root)
			{
				this.FUR(node, new UUA(Math.Max(minimalEdgeLength, minimumNodeDistance)));
			}
			else
			{
				this.FUR(node, new UUA(minimalEdgeLength + this.PUR(node.PR().IR)));
			}
		}
		// GUR, ESR and ZUR read the interleaving flags, so they must be set before QUR.
		this.MarkInterleavedNodes();
		this.QUR(root);
		// The root gets the origin; YUR then places every descendant by adding the stored offsets.
		graph.US(root, 0, 0);
		this.YUR(root);
		if (NeedsNodeSizeAdjustment(graph))
		{
			RestoreNodeSizes(graph);
		}
		for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
		{
			VAR node = nodes.IR;
			this.PlaceNodeLabels(node);
			this.PositionEdgeLabels(node);
		}
		// Drains the list filled by ULR.K, calling graph.PR on each edge.
		while (!edgesToReverse.P)
		{
			OXR edge = edgesToReverse.PA();
			graph.PR(edge);
		}
		if (integratedEdgeLabeling)
		{
			// Uses the boxes computed by PositionEdgeLabels in the loop above, so it must run
			// after that loop.
			PlaceEdgeLabels(graph);
			graph.LL(reversedEdges);
		}
		graph.AL(subtreeWeights);
	}
	/// <summary>
	/// The same test guards both enlargement and restoring, so the two calls in UV stay paired.
	/// </summary>
	private bool NeedsNodeSizeAdjustment(JCR graph)
	{
		if(considerNodeLabels || integratedNodeLabeling || LZR.J(graph))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Each half extent is the larger distance from the center to either side of bounds, and the
	/// size is set to twice that before re-centering. A center x of 10 with bounds from 0 to 30
	/// gives max(10, 20) = 20 and a width of 40.
	/// </summary>
	private static void EnlargeNode(VAR node, OP bounds, JCR graph)
	{
		IP center = graph.EL(node);
		double width = System.Math.Floor(System.Math.Max(center.U - bounds.JA, bounds.JA + bounds.YR - center.U) + Epsilon);
		double height = System.Math.Floor(System.Math.Max(center.W - bounds.TA, bounds.TA + bounds.PR - center.W) + Epsilon);
		graph.WS(node, 2 * (width), 2 * (height));
		graph.US(node, center);
	}
	/// <summary>
	/// Turns each stored label box into a label value through the label's V.P, using the edge and
	/// its end nodes.
	/// </summary>
	private void PlaceEdgeLabels(JCR graph)
	{
		for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
		{
			VAR node = nodes.IR;
			IUA labelInfo = this.KUR(node).J;
			if (labelInfo == null)
			{
				continue;
			}
			OXR edge = labelInfo.S;
			YGR[] labels = graph.FL(edge);
			for (int i = 0; i < labels.Length; i++)
			{
				YGR label = labels[i];
				MP box = labelInfo.L[i];
				label.I = label.V.P(box, graph.CL(edge), graph.KL(edge.Q), graph.KL(edge.P));
			}
		}
	}
	/// <summary>
	/// Saves each original size, then grows nodes either for a centered stack of labels (integrated
	/// labeling with labels on the node) or for the union of the existing label boxes (AV).
	/// </summary>
	private void EnlargeNodesForLabels(JCR graph)
	{
		originalSizes = graph.XL();
		for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
		{
			VAR node = nodes.IR;
			originalSizes.D(node, graph.LS(node));
			OP bounds = LZR.O(graph, node);
			IGR[] labels = graph.GL(node);
			if (this.IUR)
			{
				if (PlacesLabelsOnNode(node))
				{
					double height = 0;
					double width = 0;
					// Heights stack with spacing between labels, and the width is the widest
					// label. Heights 10 and 12 with spacing 4 give 26.
					for (int i = 0; i < labels.Length; i++)
					{
						MP box = labels[i].M;
						height += box.PR;
						if (i > 0)
						{
							height += nodeLabelSpacing;
						}
						width = System.Math.Max(width, box.YR);
					}
					// The stacked box is centered on the node's box before the union.
					bounds = Union(bounds, new OP(bounds.JA + bounds.YR / 2 - width / 2, bounds.TA + bounds.PR / 2 - height / 2, width, height));
				}
			}
			else
			{
				if (AV)
				{
					for (int i = 0; i < labels.Length; i++)
					{
						bounds = Union(bounds, labels[i].W);
					}
				}
			}
			EnlargeNode(node, bounds, graph);
		}
	}
	/// <summary>
	/// Restores each saved size while keeping the node's current center, so nodes placed by YUR do
	/// not move.
	/// </summary>
	private void RestoreNodeSizes(JCR graph)
	{
		if (originalSizes == null)
		{
			return;
		}
		for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
		{
			VAR node = nodes.IR;
			IP center = graph.EL(node);
			object size = originalSizes.O(node);
			if (size == null)
			{
				continue;
			}
			graph.WS(node, (WP) size);
			graph.US(node, center);
		}
		graph.AL(originalSizes);
	}
	/// <summary>
	/// Bounding box of two boxes; a null argument yields the other one, and two nulls yield null.
	/// </summary>
	private static OP Union(OP first, OP second)
	{
		if (first == null)
		{
			return second;
		}
		if (second == null)
		{
			return first;
		}
		double minX = System.Math.Min(first.JA, second.JA);
		double maxX = System.Math.Max(first.JA + first.YR, second.JA + second.YR);
		double minY = System.Math.Min(first.TA, second.TA);
		double maxY = System.Math.Max(first.TA + first.PR, second.TA + second.PR);
		return new OP(minX, minY, maxX - minX, maxY - minY);
	}
	/// <summary>
	/// Post-order sum of QR.RS times QR.AS over the node and all nodes reached through node.OR and
	/// each edge's AR; every node's total is also written to weights.
	/// </summary>
	private double ComputeSubtreeWeight(VAR node, KRR weights)
	{
		double weight = QR.RS(node) * QR.AS(node);
		for (OXR edge = node.OR; edge != null; edge = edge.AR)
		{
			VAR child = edge.P;
			weight += this.ComputeSubtreeWeight(child, weights);
		}
		weights.Q(node, weight);
		return weight;
	}
	public override bool SV(JCR graph)
	{
		return ULR.I(graph);
	}
	/// <summary>
	/// Per-node layout record. R holds the subtree's hull, normalized by ZUR or DUR so its minimum
	/// coordinates are 0, and (T, O) is the node center inside it. After QUR handles the parent,
	/// (T, O) become the offset from the parent. W is the distance from the parent, and L, S and U
	/// are the angles that K sums.
	/// </summary>
	public class UUA
	{
		internal FXR R;
		public double L;
		public double S;
		public double U;
		public double W;
		public virtual double K
		{
			get
			{
				return L + S + U;
			}
		}
		internal double M;
		internal bool I;
		internal VUA V;
		internal IUA J;
		internal double T;
		internal double O;
		internal UUA(double distance)
		{
			V = null;
			J = null;
			W = distance;
			this.R = new FXR();
		}
	}
	/// <summary>
	/// Valid only after UV has allocated nodeInfos and FUR has filled the slot for the node.
	/// </summary>
	protected internal virtual OUA.UUA KUR(VAR node)
	{
		return nodeInfos[node.Z];
	}
	protected virtual VAR CUR()
	{
		switch (rootNodePolicy)
		{
		case 1:
			return ULR.T(QR);
		case 2:
			return ULR.G((zaldaNia.jalsaTro.Algorithms.Graph) QR);
		}
		return ULR.O(QR);
	}
	/// <summary>
	/// Orders the children and computes their angles. It then shrinks or grows child distances
	/// until the total fits the wedge, and splits the leftover angle evenly across both sides of
	/// the children that receive it.
	/// </summary>
	protected virtual void ESR(VAR node)
	{
		double wedge = this.HSR(node);
		double required = 0;
		bool interleaved = IsInterleaved(node);
		if(!interleaved)
		{
			BSR(node);
		}
		else
		{
			this.ArrangeInterleaved(node);
			for (PXR edges = node.QR(); edges.Q; edges.P())
			{
				VAR child = edges.UR.P;
				required += this.ComputeLeftAngle(child, 1);
				required += this.ComputeRightAngle(child, 1);
			}
			// Interleaving is kept only when the children would not fit side by side; the node
			// then takes its offset M from the child reached through node.OR, and otherwise the
			// flag is cleared for this node.
			if (required > wedge)
			{
				KUR(node).M = KUR(node.OR.P).M;
			}
			else
			{
				KUR(node).I = false;
				interleaved = false;
			}
		}
		// GUR also overwrites L and S on the children, so later reads see the values from the most
		// recent call.
		required = this.GUR(node);
		if (required > wedge)
		{
			bool fits = false;
			double upper = this.FindScaleUpperBound(node, wedge, required);
			double lower = upper / 2;
			// With the default factor 0.5 and a wedge of 340, the tolerance is 0.5 * 102 = 51.
			double tolerance = this.SUR * (wedge * 0.3);
			// Keeps halving the interval until a fitting scale is found whose need is within the
			// tolerance of the wedge, or the step count runs out.
			for (int i = 0; i < MaxIterations && (!fits || Math.Abs(required - wedge) > tolerance); i++)
			{
				double middle = (lower + upper) / 2;
				required = this.GUR(node, middle);
				if (required <= wedge)
				{
					upper = middle;
					fits = true;
				}
				else
				{
					lower = middle;
					fits = false;
				}
			}
			// Recomputed with upper because the last loop call may have used a scale that did not
			// fit, leaving stale angles on the children.
			required = this.GUR(node, upper);
			this.ScaleChildDistances(node, upper);
		}
		bool even = true;
		// Example: a wedge of 340, a need of 300 and 4 children give 40 / 8 = 5 extra on each side
		// of each child. In interleaved mode only every other child receives it.
		double spare = (wedge - required) / (2 * node.TR);
		for (IRR children = node.BR(); children.Q; children.P())
		{
			if (!interleaved || even)
			{
				UUA info = this.KUR(children.IR);
				info.L += spare;
				info.S += spare;
			}
			even = !even;
		}
	}
	/// <summary>
	/// Doubles the scale from 1 until GUR fits the wedge; the bisection then searches between half
	/// that scale and the scale itself.
	/// </summary>
	private double FindScaleUpperBound(VAR node, double wedge, double required)
	{
		double scale = 1;
		while (required > wedge)
		{
			scale *= 2;
			required = this.GUR(node, scale);
		}
		return scale;
	}
	/// <summary>
	/// Multiplies each child's W by the chosen scale.
	/// </summary>
	private void ScaleChildDistances(VAR node, double scale)
	{
		for (IRR children = node.BR(); children.Q; children.P())
		{
			VAR child = children.IR;
			UUA info = this.KUR(child);
			info.W *= scale;
		}
	}
	/// <summary>
	/// Priority: sketch order first, then the user comparer, then childOrderingPolicy.
	/// </summary>
	protected virtual void BSR(VAR node)
	{
		if(fromSketch)
		{
			this.SortBySketch(node);
		}
		else
		{
			if (comparer != null)
			{
				node.RA(comparer);
			}
			else
			{
				if (childOrderingPolicy == 0)
				{
					this.ArrangeSymmetric(node);
				}
				else
				{
					this.ArrangeAlternating(node);
				}
			}
		}
	}
	/// <summary>
	/// Angle of the vector from from to to, as given by Math.Atan2 on the R and L differences.
	/// </summary>
	internal static double R(IP from, IP to)
	{
		double dx = to.R - from.R;
		double dy = to.L - from.L;
		return System.Math.Atan2(dy, dx);
	}
	private void SortBySketch(VAR node)
	{
		JCR graph = (JCR) node.D;
		IP center = graph.EL(node);
		// Nodes with node.JR of 0 have no in-edge, so their reference angle is π.
		IP parentCenter = (node.JR > 0) ? graph.EL(node.KR.Q) : null;
		double referenceAngle = (parentCenter != null) ? OUA.R(center, parentCenter) : System.Math.PI;
		IComparer angleComparer = new AngleComparer(graph, center, referenceAngle);
		node.RA(angleComparer);
	}
	/// <summary>
	/// Sorts the out-edges ascending by the children's M (ties by K) and passes each edge to QR.BR.
	/// It then passes them to QR.ER from the middle outward: for five edges the order is 2, 4, 1,
	/// 3, 0, and for four it is 1, 3, 0, 2.
	/// </summary>
	private void ArrangeInterleaved(VAR node)
	{
		OXR[] edges = new OXR[node.TR];
		int count = 0;
		for (PXR cursor = node.QR(); cursor.Q; cursor.P())
		{
			edges[count] = cursor.UR;
			count++;
		}
		MWR.T((Array) edges, new ExtentComparer(this));
		for (int i = 0; i < edges.Length; i++)
		{
			QR.BR(edges[i]);
		}
		int middle = (edges.Length - 1) / 2;
		int left = middle;
		int right = edges.Length - 1;
		while (left >= 0)
		{
			QR.ER(edges[left]);
			if (right > middle)
			{
				QR.ER(edges[right]);
			}
			left--;
			right--;
		}
	}
	/// <summary>
	/// Sorts by subtree weight through JUA, then passes edges to QR.ER alternating from both ends
	/// toward the middle: five edges give 0, 4, 1, 3, 2 and four give 0, 3, 1, 2.
	/// </summary>
	private void ArrangeSymmetric(VAR node)
	{
		OXR[] edges = new OXR[node.TR];
		int count = 0;
		for (PXR cursor = node.QR(); cursor.Q; cursor.P())
		{
			edges[count] = cursor.UR;
			count++;
		}
		MWR.T((Array) edges, new JUA(this));
		for (int i = 0; i < edges.Length; i++)
		{
			QR.BR(edges[i]);
		}
		for (int i = 0; i < edges.Length; i++)
		{
			int mirror = edges.Length - 1 - i;
			if (mirror < i)
			{
				return;
			}
			QR.ER(edges[i]);
			if (mirror == i)
			{
				return;
			}
			QR.ER(edges[mirror]);
		}
	}
	/// <summary>
	/// Sorts by K through TUA, then passes even indexes ascending and odd indexes descending to
	/// QR.ER: five edges give 0, 2, 4, 3, 1 and four give 0, 2, 3, 1.
	/// </summary>
	private void ArrangeAlternating(VAR node)
	{
		OXR[] edges = new OXR[node.TR];
		int count = 0;
		for (PXR cursor = node.QR(); cursor.Q; cursor.P())
		{
			edges[count] = cursor.UR;
			count++;
		}
		MWR.T((Array) edges, new TUA(this));
		for (int i = 0; i < edges.Length; i++)
		{
			QR.BR(edges[i]);
		}
		for (int i = 0; i < edges.Length; i += 2)
		{
			QR.ER(edges[i]);
		}
		int back = edges.Length - 1;
		if (back % 2 == 0)
		{
			back--;
		}
		while (back > 0)
		{
			QR.ER(edges[back]);
			back -= 2;
		}
	}
	/// <summary>
	/// The root uses the root wedge; a node with node.TR of 2 is capped at 180; all other nodes use
	/// the child wedge.
	/// </summary>
	protected virtual double HSR(VAR node)
	{
		if (node.JR == 0)
		{
			return this.preferredRootWedge;
		}
		if (node.TR == 2)
		{
			return System.Math.Min(180, this.preferredChildWedge);
		}
		return this.preferredChildWedge;
	}
	protected virtual double GUR(VAR node)
	{
		return GUR(node, 1);
	}
	/// <summary>
	/// Sets L and S on every child at the given scale and returns their sum. A reserved in-edge
	/// label angle is added only when the wedge plus the label angle exceeds 360, split between the
	/// first and last child.
	/// </summary>
	protected virtual double GUR(VAR node, double scale)
	{
		if (this.IsInterleaved(node))
		{
			return this.ComputeInterleavedWedge(node, scale);
		}
		double total = 0;
		for (PXR edges = node.QR(); edges.Q; edges.P())
		{
			VAR child = edges.UR.P;
			UUA info = this.KUR(child);
			info.L = this.ComputeLeftAngle(child, scale);
			info.S = this.ComputeRightAngle(child, scale);
			if (this.OUR && node.TR == 1 && info.S != info.L)
			{
				double max = System.Math.Max(info.S, info.L);
				info.S = max;
				info.L = max;
			}
			total += info.L + info.S;
		}
		if (this.KUR(node).J != null)
		{
			double right = this.KUR(node).J.U;
			double left = this.KUR(node).J.W;
			double labelAngle = right + left;
			if (this.HSR(node) + labelAngle > 360)
			{
				this.KUR(node.OR.P).S += right;
				this.KUR(node.GR.P).L += left;
				total += labelAngle;
			}
		}
		return total;
	}
	/// <summary>
	/// Only even-position children get their own angles. Each one is widened so its span also
	/// covers the next child's right angle and the previous child's left angle, both measured at
	/// the node's offset M.
	/// </summary>
	private double ComputeInterleavedWedge(VAR node, double scale)
	{
		double total = 0;
		bool even = true;
		double offset = this.KUR(node).M;
		for (PXR edges = node.QR(); edges.Q; edges.P())
		{
			if (even)
			{
				OXR edge = edges.UR;
				VAR child = edge.P;
				UUA info = this.KUR(child);
				info.L = this.ComputeLeftAngle(child, scale);
				info.S = this.ComputeRightAngle(child, scale);
				double own = info.S + info.L;
				OXR next = edge.AR;
				double nextRight = 0;
				if (next != null)
				{
					nextRight = this.ComputeRightAngle(next.P, scale, offset);
				}
				double neighbours = nextRight;
				OXR previous = edge.SR;
				if (previous != null)
				{
					neighbours = this.ComputeLeftAngle(previous.P, scale, offset) + nextRight;
				}
				// Example: own angles totaling 30 against 50 needed by the neighbours add 10 to
				// each side.
				if (neighbours > own)
				{
					double extra = (neighbours - own) / 2;
					info.S += extra;
					info.L += extra;
				}
				total += info.L + info.S;
			}
			even = !even;
		}
		// With an even child count, the last child is odd and not otherwise counted, so its left
		// angle is added here.
		if (node.TR % 2 == 0)
		{
			VAR last = node.GR.P;
			total += this.ComputeLeftAngle(last, scale, offset);
		}
		if (this.KUR(node).J != null)
		{
			double right = this.KUR(node).J.U;
			double left = this.KUR(node).J.W;
			double labelAngle = right + left;
			if (this.HSR(node) + labelAngle > 360)
			{
				this.KUR(node.OR.P).S += right;
				this.KUR(node.GR.P).L += left;
				total += labelAngle;
			}
		}
		return total;
	}
	/// <summary>
	/// Returns false for null, which happens for the root's missing parent in ZUR.
	/// </summary>
	private bool IsInterleaved(VAR node)
	{
		if (node == null)
		{
			return false;
		}
		return this.KUR(node).I;
	}
	private double ComputeLeftAngle(VAR node, double scale)
	{
		return this.ComputeLeftAngle(node, scale, 0);
	}
	/// <summary>
	/// Walks the hull with hull.TR from its first cell, comparing each edge's slope with the slope
	/// of the line from the origin at x = -(W*scale+offset), y = O. It stops when the ray no longer
	/// rises faster than the edge. The result is the negated FY.V of that ray's arctangent.
	/// </summary>
	private double ComputeLeftAngle(VAR node, double scale, double offset)
	{
		UUA info = this.KUR(node);
		double originY = info.O;
		double originX = -(info.W * scale + offset);
		FXR hull = info.R;
		double edgeSlope = 0;
		// Starting the ray slope above the edge slope makes the loop run at least once.
		double raySlope = edgeSlope + 1;
		GRR cell = hull.WR;
		IP point = ((IP) (cell.M));
		while (raySlope > edgeSlope)
		{
			IP last = point;
			cell = hull.TR(cell);
			point = ((IP) (cell.M));
			edgeSlope = (point.W - last.W) / (point.U - last.U);
			raySlope = (last.W - originY) / (last.U - originX);
		}
		return - FY.V(System.Math.Atan(raySlope));
	}
	private double ComputeRightAngle(VAR node, double scale)
	{
		return this.ComputeRightAngle(node, scale, 0);
	}
	/// <summary>
	/// Mirror of ComputeLeftAngle: it walks with hull.JR, starts with the ray slope below the edge
	/// slope, and returns the result without negating it.
	/// </summary>
	private double ComputeRightAngle(VAR node, double scale, double offset)
	{
		UUA info = this.KUR(node);
		double originY = info.O;
		double originX = -(info.W * scale + offset);
		FXR hull = info.R;
		double edgeSlope = 0;
		double raySlope = edgeSlope - 1;
		GRR cell = hull.WR;
		IP point = ((IP) (cell.M));
		// Skips consecutive cells with the same x so the first slope division does not use a zero
		// x difference.
		while (((IP) (cell.U().M)).U == point.U)
		{
			cell = cell.U();
			point = ((IP) (cell.M));
		}
		while (raySlope < edgeSlope)
		{
			IP last = point;
			cell = hull.JR(cell);
			point = ((IP) (cell.M));
			edgeSlope = (point.W - last.W) / (point.U - last.U);
			raySlope = (last.W - originY) / (last.U - originX);
		}
		return FY.V(System.Math.Atan(raySlope));
	}
	/// <summary>
	/// Modes other than 1 and 2 leave every flag at its constructor default of false; the threshold
	/// rule only sets flags and never clears them.
	/// </summary>
	private void MarkInterleavedNodes()
	{
		if(interleavedMode == 1)
		{
			for (IRR nodes = QR.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				this.KUR(node).I = node.TR > 1;
			}
		}
		else
		{
			if (interleavedMode == 2)
			{
				BXR provider = QR.IR(ZM);
				if (provider != null)
				{
					for (IRR nodes = QR.CA(); nodes.Q; nodes.P())
					{
						VAR node = nodes.IR;
						UUA info = this.KUR(node);
						bool interleaved;
						if (node.TR <= 1)
						{
							interleaved = false;
						}
						else
						{
							interleaved = provider.K(node);
						}
						info.I = interleaved;
					}
				}
				else
				{
					for (IRR nodes = QR.CA(); nodes.Q; nodes.P())
					{
						VAR node = nodes.IR;
						// A wedge of 360 gives 12 before DOL.R and a wedge of 180 gives 6, so
						// narrower wedges interleave with fewer children.
						int threshold = DOL.R(this.HSR(node) / 360 * InterleavingThreshold);
						if (node.TR >= threshold)
						{
							this.KUR(node).I = true;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Stores the record at node.Z, replacing any earlier one.
	/// </summary>
	internal virtual void FUR(VAR node, OUA.UUA info)
	{
		nodeInfos[node.Z] = info;
	}
	/// <summary>
	/// Leaf hull: a square with side twice the radius, normalized so the node center is at (d/2,
	/// d/2). M is set to the full side length.
	/// </summary>
	internal virtual void DUR(VAR node)
	{
		UUA info = KUR(node);
		FXR points = new FXR();
		double diameter = 2 * PUR(node);
		points.K(new IP(0, 0));
		points.K(new IP(0, diameter));
		points.K(new IP(diameter, diameter));
		points.K(new IP(diameter, 0));
		info.R = points;
		info.T = diameter / 2;
		info.O = diameter / 2;
		info.M = diameter;
	}
	internal virtual void ZUR(VAR node)
	{
		// Leaves with no label hull can use DUR; with labeling, R already holds label points that
		// must be merged.
		if (node.TR == 0 && !integratedEdgeLabeling && !integratedNodeLabeling)
		{
			DUR(node);
			return;
		}
		UUA info = KUR(node);
		double radius = PUR(node);
		FXR points = new FXR();
		if (info.R != null)
		{
			points.RA(info.R);
		}
		points.K(new IP(- radius, - radius));
		points.K(new IP(- radius, radius));
		points.K(new IP(radius, - radius));
		points.K(new IP(radius, radius));
		// The child hulls were already rotated into this node's frame by QUR, so they can be
		// merged directly.
		for (IRR children = node.BR(); children.Q; children.P())
		{
			UUA childInfo = KUR(children.IR);
			points.RA(childInfo.R);
		}
		FXR convexHull = FY.M(points);
		double minX = double.MaxValue;
		double minY = double.MaxValue;
		for (ZY cursor = convexHull.QR(); cursor.Q; cursor.P())
		{
			IP corner = (IP) cursor.AR;
			if (corner.U < minX)
			{
				minX = corner.U;
			}
			if (corner.W < minY)
			{
				minY = corner.W;
			}
		}
		VAR parent = node.PR().Q ? node.PR().IR : null;
		// Only children of interleaved parents need M, which is taken from the hull corner
		// farthest from (minX, 0).
		if (IsInterleaved(parent))
		{
			double maxDistance = 0;
			IP origin = new IP(minX, 0);
			IP farthest = origin;
			for (ZY cursor = convexHull.QR(); cursor.Q; cursor.P())
			{
				IP corner = (IP) cursor.AR;
				double distance = System.Math.Sqrt((corner.U - origin.U) * (corner.U - origin.U) + (corner.W - origin.W) * (corner.W - origin.W));
				if (distance > maxDistance)
				{
					maxDistance = distance;
					farthest = corner;
				}
			}
			info.M = new KP(farthest.U - minX, farthest.W).J();
		}
		// Shifts the hull so its minimum corner is at 0; T and O then record where the node center
		// moved to.
		FXR normalized = new FXR();
		for (ZY cursor = convexHull.QR(); cursor.Q; cursor.P())
		{
			IP corner = (IP) cursor.AR;
			normalized.K(new IP(corner.U - minX, corner.W - minY));
		}
		info.R = normalized;
		info.T = -minX;
		info.O = -minY;
	}
	/// <summary>
	/// Policy 2 always keeps labels on the node, policy 0 does so when node.TR exceeds 1, and any
	/// other policy does so when node.TR is not 0.
	/// </summary>
	private bool PlacesLabelsOnNode(VAR node)
	{
		if (nodeLabelingPolicy == 2)
		{
			return true;
		}
		if (nodeLabelingPolicy == 0)
		{
			if (node.TR <= 1)
			{
				return false;
			}
			return true;
		}
		if (node.TR != 0)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Measures the label stack like EnlargeNodesForLabels and, when labels go beside the node,
	/// adds its corners to hull. A node with node.TR of 0 gets a box to the right of its radius.
	/// With node.TR of 1 the box is centered on the node and the single child is pushed out by half
	/// the width.
	/// </summary>
	private void AddNodeLabelHull(VAR node, double radius, FXR hull)
	{
		IGR[] labels = QR.GL(node);
		if (labels.Length > 0)
		{
			double height = 0;
			double width = 0;
			for (int i = 0; i < labels.Length; i++)
			{
				MP box = labels[i].M;
				height += box.PR;
				if (i > 0)
				{
					height += nodeLabelSpacing;
				}
				double labelWidth = box.YR;
				if (labelWidth > width)
				{
					width = labelWidth;
				}
			}
			bool onNode = PlacesLabelsOnNode(node);
			double distance = 0;
			if (!onNode)
			{
				double halfHeight = height / 2;
				if (node.TR == 0)
				{
					hull.K(new IP(radius + nodeLabelSpacing + width, halfHeight));
					hull.K(new IP(radius + nodeLabelSpacing + width, - halfHeight));
					hull.K(new IP(radius + nodeLabelSpacing, halfHeight));
					hull.K(new IP(radius + nodeLabelSpacing, - halfHeight));
					// Distance from the node center to the middle of the label box, read back by
					// PlaceNodeLabels.
					distance = radius + nodeLabelSpacing + width / 2;
				}
				else
				{
					if (node.TR == 1)
					{
						double halfWidth = width / 2;
						hull.K(new IP(halfWidth, halfHeight));
						hull.K(new IP(halfWidth, - halfHeight));
						hull.K(new IP(- halfWidth, halfHeight));
						hull.K(new IP(- halfWidth, - halfHeight));
						KUR(node.BR().IR).W += halfWidth;
					}
				}
			}
			this.KUR(node).V = new VUA(width, height, distance, 0, onNode);
		}
	}
	/// <summary>
	/// Stacks the labels along the up vector, which is (0, 1) unless the node has an in-edge and
	/// its labels go beside it. Each box is then passed to label.V.O.
	/// </summary>
	private void PlaceNodeLabels(VAR node)
	{
		VUA labelInfo = this.KUR(node).V;
		if (labelInfo == null)
		{
			return ;
		}
		KP up = new KP(0, 1);
		KP direction = null;
		double distance = labelInfo.W();
		double width = labelInfo.L();
		bool onNode = labelInfo.U();
		IP position = QR.EL(node);
		OXR inEdge = node.KR;
		if (inEdge != null && !onNode)
		{
			direction = new KP(QR.EL(node), QR.EL(inEdge.Q));
			up = KP.K(direction);
		}
		// Offsets run from half the stack height downward. Heights 10 and 12 with spacing 4 give
		// shifts of 13-5 = 8 and (13-10-4)-6 = -7, leaving a gap of 4 between the labels.
		double offset = labelInfo.R() / 2;
		IGR[] labels = QR.GL(node);
		for (int i = 0; i < labels.Length; i++)
		{
			IGR label = labels[i];
			MP box = label.M;
			box.BR(-up.S, -up.U);
			if (!onNode && direction != null)
			{
				direction.W();
				// A label narrower than the stack moves in by half the width difference: distance
				// 30, stack width 40 and label width 20 give 20.
				double shift = distance - (width - box.YR) / 2;
				if (shift > 0)
				{
					direction.V(shift);
					position = KP.I(QR.EL(node), direction);
				}
			}
			KP along = new KP(up);
			double labelShift = offset - box.PR / 2;
			if (labelShift != 0)
			{
				along.V(labelShift);
				box.RA = KP.I(position, along);
			}
			else
			{
				box.RA = position;
			}
			offset -= box.PR;
			offset -= nodeLabelSpacing;
			label.I = label.V.O(box, QR.KL(node));
		}
	}
	/// <summary>
	/// Reserves space for the labels of the node's in-edge. Labels are grouped by placement in
	/// positionOrder and laid out one after another, on the two sides or in the center, past the
	/// node radius. Each label's center goes into an IUA, and the covered points are appended to
	/// hull.
	/// </summary>
	private void AddEdgeLabelHull(VAR node, double radius, FXR hull)
	{
		OXR inEdge = node.KR;
		if (inEdge == null)
		{
			return ;
		}
		FXR points = new FXR();
		YGR[] labels = QR.FL(inEdge);
		bool reversed = reversedEdges.K(inEdge);
		if (labels.Length == 0)
		{
			return ;
		}
		sbyte[] positionOrder = new sbyte[]{2, 4, 0, 1, 5, 3, 6, 7};
		DXR negativeLabels = new KRA(2);
		DXR positiveLabels = new KRA(2);
		DXR centerLabels = new KRA(2);
		DXR negativeIndexes = new KRA(2);
		DXR positiveIndexes = new KRA(2);
		DXR centerIndexes = new KRA(2);
		IUA labelInfo = new IUA(labels.Length, inEdge);
		double offset = edgeLabelSpacing;
		// If the existing hull reaches further left than half of QR.RS, the first label is pushed
		// out by the excess.
		if (hull != null && !hull.P)
		{
			double minX = 0;
			for (ZY cursor = hull.QR(); cursor.Q; cursor.P())
			{
				double x = ((IP) cursor.AR).U;
				if (x < minX)
				{
					minX = x;
				}
			}
			if (minX < 0)
			{
				double overlap = -minX - QR.RS(node) / 2;
				if (overlap > 0)
				{
					offset += overlap;
				}
			}
		}
		for (int p = 0; p < positionOrder.Length; p++)
		{
			negativeLabels.Clear();
			positiveLabels.Clear();
			centerLabels.Clear();
			negativeIndexes.Clear();
			positiveIndexes.Clear();
			centerIndexes.Clear();
			for (int i = 0; i < labels.Length; i++)
			{
				YGR label = labels[i];
				OQR placement = label.T;
				sbyte position = (sbyte) placement.Z;
				if (position != positionOrder[p])
				{
					continue;
				}
				if (placement.IR)
				{
					centerLabels.K(label);
					centerIndexes.K(i);
				}
				else
				{
					// A reversed edge swaps which labels count as negative and which as positive.
					if (placement.MR ^ reversed)
					{
						negativeLabels.K(label);
						negativeIndexes.K(i);
					}
					else
					{
						positiveLabels.K(label);
						positiveIndexes.K(i);
					}
				}
			}
			double negativeOffset = offset;
			double positiveOffset = offset;
			for (int i = 0; i < negativeLabels.Count; i++)
			{
				// The gap is added only once the offset is positive, so with zero spacing and no
				// overlap the first label touches the radius.
				if (negativeOffset > 0)
				{
					negativeOffset += edgeLabelSpacing;
				}
				MP box = ((YGR) negativeLabels.UA(i)).M;
				IP center = new IP(radius + negativeOffset + box.YR * 0.5, -box.PR * 0.5);
				labelInfo.R(DOL.L((IConvertible) negativeIndexes.UA(i)), center);
				points.K(new IP(-(radius + negativeOffset), -box.PR));
				negativeOffset += box.YR;
				points.K(new IP(-(radius + negativeOffset), -box.PR));
			}
			for (int i = 0; i < positiveLabels.Count; i++)
			{
				if (positiveOffset > 0)
				{
					positiveOffset += edgeLabelSpacing;
				}
				MP box = ((YGR) positiveLabels.UA(i)).M;
				IP center = new IP(radius + positiveOffset + box.YR * 0.5, box.PR * 0.5);
				labelInfo.R(DOL.L((IConvertible) positiveIndexes.UA(i)), center);
				points.K(new IP(-(radius + positiveOffset), box.PR));
				positiveOffset += box.YR;
				points.K(new IP(-(radius + positiveOffset), box.PR));
			}
			// Center labels continue past the longer of the two side runs, and the next placement
			// group starts there.
			offset = System.Math.Max(negativeOffset, positiveOffset);
			for (int i = 0; i < centerLabels.Count; i++)
			{
				if (offset > 0)
				{
					offset += edgeLabelSpacing;
				}
				MP box = ((YGR) centerLabels.UA(i)).M;
				IP center = new IP(radius + offset + box.YR * 0.5, 0);
				labelInfo.R(DOL.L((IConvertible) centerIndexes.UA(i)), center);
				double halfHeight = box.PR * 0.5;
				points.K(new IP(-(radius + offset), halfHeight));
				points.K(new IP(-(radius + offset), -halfHeight));
				offset += box.YR;
				points.K(new IP(-(radius + offset), halfHeight));
				points.K(new IP(-(radius + offset), -halfHeight));
			}
		}
		// Converts the steepest slope y/x found among the label points into an angle and splits it
		// evenly as the reserved U and W read by GUR.
		if (node.TR > 0)
		{
			double maxUpSlope = double.Epsilon;
			double maxDownSlope = double.Epsilon;
			for (GRR cell = points.WR; cell.U() != null; cell = cell.U())
			{
				IP point = (IP) cell.M;
				double slope = point.W / point.U;
				if (slope > 0)
				{
					if (slope > maxUpSlope)
					{
						maxUpSlope = slope;
					}
				}
				else
				{
					if (slope < 0)
					{
						if (System.Math.Abs(slope) > maxDownSlope)
						{
							maxDownSlope = System.Math.Abs(slope);
						}
					}
				}
			}
			double maxSlope = System.Math.Max(maxUpSlope, maxDownSlope);
			double angle = FY.V(KP.F(new KP(1, -maxSlope), new KP(1, maxSlope)));
			double halfAngle = angle / 2;
			labelInfo.U = halfAngle;
			labelInfo.W = halfAngle;
		}
		if (hull == null)
		{
			hull = new FXR();
		}
		hull.RA(points);
		KUR(node).J = labelInfo;
	}
	/// <summary>
	/// Turns the centers stored by AddEdgeLabelHull into boxes: the W coordinate shifts along the
	/// normal and the negated U coordinate shifts along the edge direction. The boxes are kept for
	/// PlaceEdgeLabels.
	/// </summary>
	private void PositionEdgeLabels(VAR node)
	{
		if (node.JR == 0)
		{
			return ;
		}
		OXR inEdge = node.KR;
		YGR[] labels = QR.FL(inEdge);
		if (labels.Length == 0)
		{
			return ;
		}
		IUA labelInfo = this.KUR(node).J;
		if (labelInfo == null || labelInfo.positions == null)
		{
			return ;
		}
		KP direction = new KP(QR.EL(node), QR.EL(inEdge.Q));
		KP normal = KP.K(direction);
		direction.W();
		for (int i = 0; i < labels.Length; i++)
		{
			MP box = labels[i].M;
			double sideOffset = labelInfo.R(i).W;
			IP basePoint;
			if (sideOffset != 0)
			{
				KP shift = new KP(normal);
				shift.V(sideOffset);
				basePoint = KP.I(QR.EL(node), shift);
			}
			else
			{
				basePoint = QR.EL(node);
			}
			box.BR(-normal.S, -normal.U);
			double distance = -labelInfo.R(i).U;
			if (distance != 0)
			{
				KP along = new KP(direction);
				along.V(distance);
				box.RA = KP.I(basePoint, along);
			}
			else
			{
				box.RA = basePoint;
			}
			labelInfo.R(i, box);
		}
	}
	/// <summary>
	/// A single child is never realigned; policies outside 0, 1 and 3 do nothing.
	/// </summary>
	private void AlignChildren(VAR node)
	{
		if(node.TR == 1)
		{
			return ;
		}
		if (alignmentPolicy == 2)
		{
			return ;
		}
		if (alignmentPolicy == 0)
		{
			this.AlignEvenAndOddChildren(node);
		}
		if (alignmentPolicy == 1)
		{
			this.AlignToOuterRadius(node);
		}
		if (alignmentPolicy == 3)
		{
			this.AlignToMaxRadius(node);
		}
	}
	/// <summary>
	/// Applies only with integrated edge labeling. The distance T minus the radius is how far a
	/// child's hull reaches beyond its own square toward the parent, and children are pushed out so
	/// those distances line up.
	/// </summary>
	private void AlignEvenAndOddChildren(VAR node)
	{
		if (!integratedEdgeLabeling)
		{
			return ;
		}
		double[] distances = new double[node.TR];
		double maxEven = 0;
		double maxOdd = 0;
		double minEven = double.MaxValue;
		int index = 0;
		bool interleaved = IsInterleaved(node);
		bool even = true;
		for (IRR children = node.BR(); children.Q; children.P())
		{
			VAR child = children.IR;
			UUA info = this.KUR(child);
			double distance = info.T - this.PUR(child);
			distances[index] = distance;
			if (even)
			{
				if (distance > maxEven)
				{
					maxEven = distance;
				}
				if (distance < minEven)
				{
					minEven = distance;
				}
			}
			else
			{
				if (distance > maxOdd)
				{
					maxOdd = distance;
				}
			}
			index++;
			even = !even;
		}
		// Plain leaves from DUR have T equal to their radius, so a node whose children are all
		// such leaves returns here.
		if (maxEven == 0 && maxOdd == 0)
		{
			return ;
		}
		index = 0;
		// Example: distances 5, 0 and 12 increase W by 7, 12 and 0.
		if (!interleaved)
		{
			double maxDistance = System.Math.Max(maxEven, maxOdd);
			for (IRR children = node.BR(); children.Q; children.P())
			{
				this.KUR(children.IR).W += maxDistance - distances[index];
				index++;
			}
			return ;
		}
		// In interleaved mode odd children also move past the spread of the even ones, so the two
		// rings stay apart.
		double gap = maxEven - minEven;
		even = true;
		for (IRR children = node.BR(); children.Q; children.P())
		{
			if (even)
			{
				UUA info = this.KUR(children.IR);
				info.W += maxEven - distances[index];
			}
			index++;
			even = !even;
		}
		index = 0;
		even = true;
		for (IRR children = node.BR(); children.Q; children.P())
		{
			if (!even)
			{
				UUA info = this.KUR(children.IR);
				info.W += gap + (maxOdd - distances[index]);
			}
			index++;
			even = !even;
		}
	}
	/// <summary>
	/// Same scheme as AlignEvenAndOddChildren but on T directly, and without requiring edge
	/// labeling.
	/// </summary>
	private void AlignToOuterRadius(VAR node)
	{
		double maxEven = 0;
		double maxOdd = 0;
		double minEven = double.MaxValue;
		bool interleaved = IsInterleaved(node);
		bool even = true;
		for (IRR children = node.BR(); children.Q; children.P())
		{
			double distance = this.KUR(children.IR).T;
			if (even)
			{
				if (distance > maxEven)
				{
					maxEven = distance;
				}
				if (distance < minEven)
				{
					minEven = distance;
				}
			}
			else
			{
				if (distance > maxOdd)
				{
					maxOdd = distance;
				}
			}
			even = !even;
		}
		even = true;
		if (!interleaved)
		{
			double maxDistance = System.Math.Max(maxEven, maxOdd);
			for (IRR children = node.BR(); children.Q; children.P())
			{
				UUA info = this.KUR(children.IR);
				info.W += maxDistance - info.T;
			}
			return ;
		}
		double gap = maxEven - minEven;
		for (IRR children = node.BR(); children.Q; children.P())
		{
			if (even)
			{
				UUA info = this.KUR(children.IR);
				info.W += maxEven - info.T;
			}
			even = !even;
		}
		even = true;
		for (IRR children = node.BR(); children.Q; children.P())
		{
			if (!even)
			{
				UUA info = this.KUR(children.IR);
				info.W += gap + (maxOdd - info.T);
			}
			even = !even;
		}
	}
	/// <summary>
	/// Interleaved nodes are delegated to the even/odd routine, which returns immediately unless
	/// integrated edge labeling is on.
	/// </summary>
	private void AlignToMaxRadius(VAR node)
	{
		if (IsInterleaved(node))
		{
			this.AlignEvenAndOddChildren(node);
			return ;
		}
		double maxDistance = 0;
		for (IRR children = node.BR(); children.Q; children.P())
		{
			VAR child = children.IR;
			// Children with node.TR above 1 do not raise the target distance but are still moved
			// out if their T is below it.
			if (child.TR > 1)
			{
				continue;
			}
			UUA info = KUR(child);
			if (info.T > maxDistance)
			{
				maxDistance = info.T;
			}
		}
		for (IRR children = node.BR(); children.Q; children.P())
		{
			UUA info = KUR(children.IR);
			double difference = maxDistance - info.T;
			if (difference > 0)
			{
				info.W += difference;
			}
		}
	}
	/// <summary>
	/// Post-order pass: label hulls first, then the children, then angles and alignment. Each child
	/// hull is then rotated into this node's frame before ZUR merges them.
	/// </summary>
	internal virtual void QUR(VAR node)
	{
		abortHandler.Q();
		if(integratedNodeLabeling)
		{
			this.AddNodeLabelHull(node, PUR(node), KUR(node).R);
		}
		if (integratedEdgeLabeling)
		{
			this.AddEdgeLabelHull(node, PUR(node), KUR(node).R);
		}
		if (node.TR == 0)
		{
			this.ZUR(node);
			return ;
		}
		for (IRR children = node.BR(); children.Q; children.P())
		{
			this.QUR(children.IR);
		}
		ESR(node);
		AlignChildren(node);
		bool interleaved = IsInterleaved(node);
		double interleaveOffset = 0;
		if (interleaved)
		{
			interleaveOffset = KUR(node).M;
		}
		bool odd = false;
		double usedAngle = 0;
		// The children fill the wedge from this angle downward: a wedge of 340 starts at 170 and
		// the root's 360 starts at 180.
		double startAngle = 180D - (360 - this.HSR(node)) / 2;
		for (IRR children = node.BR(); children.Q; children.P())
		{
			UUA info = KUR(children.IR);
			if (interleaved && odd)
			{
				// Odd children of an interleaved node sit further out by the node's M.
				info.W += interleaveOffset;
			}
			odd = !odd;
			// The first child with S = 20 and U = 0 under a start of 170 gets 150, and the next
			// child starts after the first one's K.
			double angle = startAngle - usedAngle - (info.S + info.U);
			usedAngle += info.K;
			angle = FY.I(angle);
			double sin = System.Math.Sin(angle);
			double cos = System.Math.Cos(angle);
			for (GRR cell = info.R.WR; cell != null; cell = cell.U())
			{
				IP point = (IP) cell.M;
				// Shifting by W and by -O puts the child center at (T+W, 0) before the rotation.
				double x = point.U + info.W;
				double y = point.W - info.O;
				cell.M = new IP(x * cos - sin * y, x * sin + cos * y);
			}
			// Replaces the normalized center with the child's offset from this node, which YUR
			// reads.
			double distance = info.T + info.W;
			info.T = distance * cos;
			info.O = distance * sin;
		}
		this.ZUR(node);
	}
	/// <summary>
	/// Top-down pass: each child is placed at its parent's center plus its offset (T, O), rotated
	/// by the angle from the parent's parent to the parent; at the root no rotation is applied.
	/// </summary>
	internal virtual void YUR(VAR node)
	{
		IP center = QR.EL(node);
		double rotation = 0;
		if (node.JR > 0)
		{
			VAR parent = node.PR().IR;
			IP parentCenter = QR.EL(parent);
			rotation = System.Math.PI + System.Math.Atan2(parentCenter.W - center.W, parentCenter.U - center.U);
		}
		for (IRR children = node.BR(); children.Q; children.P())
		{
			VAR child = children.IR;
			UUA info = KUR(child);
			if (rotation != 0)
			{
				double cos = System.Math.Cos(rotation);
				double sin = System.Math.Sin(rotation);
				double x = info.T * cos - sin * info.O;
				double y = info.T * sin + cos * info.O;
				info.T = x;
				info.O = y;
			}
			QR.US(child, center.U + info.T, center.W + info.O);
			YUR(child);
		}
	}
	/// <summary>
	/// The simple formula gives (30+40)/4 = 17.5 for a 30 by 40 node, and the diagonal formula
	/// gives 25, each plus half the minimum node distance.
	/// </summary>
	internal virtual double PUR(VAR node)
	{
		if(useSimpleRadius)
		{
			return (QR.RS(node) + QR.AS(node)) / 4 + 0.5 * minimumNodeDistance;
		}
		double width = QR.RS(node);
		double height = QR.AS(node);
		return System.Math.Sqrt(width * width + height * height) / 2 + 0.5 * minimumNodeDistance;
	}
	/// <summary>
	/// Writes the title, the node count, each node's in-angle and each out-edge's out-angle from
	/// the two maps through ZDL.U.
	/// </summary>
	internal virtual void BUR(zaldaNia.jalsaTro.Algorithms.Graph graph, object title, NXR outAngles, KRR inAngles)
	{
		ZDL.U(title);
		ZDL.U("nodes: " + graph.RA);
		for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
		{
			VAR node = nodes.IR;
			ZDL.U(string.Concat(node, " inAngle: ", inAngles.O(node)));
			for (PXR edges = node.QR(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				VAR target = edge.P;
				ZDL.U(string.Concat(new object[]{" >edge to ", target, " outAngle: ", outAngles.O(edge)}));
			}
		}
	}
	/// <summary>
	/// Orders edges by the angle from center to their target, counting angles below the reference
	/// as a full turn larger, and puts larger angles first. With a reference of π/2, a target at
	/// angle 0 counts as 2π and ranks ahead of one at π.
	/// </summary>
	private sealed class AngleComparer : IComparer
	{
		public AngleComparer(JCR graph, IP center, double referenceAngle)
		{
			this.graph = graph;
			this.center = center;
			this.referenceAngle = referenceAngle;
		}
		public int Compare(object o1, object o2)
		{
			IP first = this.graph.EL(((OXR)o1).P);
			IP second = this.graph.EL(((OXR)o2).P);
			double firstAngle = OUA.R(this.center, first);
			if (firstAngle < this.referenceAngle)
			{
				firstAngle += 2 * System.Math.PI;
			}
			double secondAngle = OUA.R(this.center, second);
			if (secondAngle < this.referenceAngle)
			{
				secondAngle += 2 * System.Math.PI;
			}
			if (firstAngle > secondAngle)
			{
				return (- 1);
			}
			if (firstAngle < secondAngle)
			{
				return (1);
			}
			return (0);
		}
		private readonly JCR graph;
		private readonly IP center;
		private readonly double referenceAngle;
	}
	/// <summary>
	/// Ascending by the children's M, with ties broken by comparing K.
	/// </summary>
	private sealed class ExtentComparer : IComparer
	{
		public ExtentComparer(OUA layout)
		{
			this.layout = layout;
		}
		public int Compare(object o1, object o2)
		{
			VAR first = ((OXR)o1).P;
			VAR second = ((OXR)o2).P;
			double firstExtent = this.layout.KUR(first).M;
			double secondExtent = this.layout.KUR(second).M;
			if (firstExtent > secondExtent)
			{
				return (1);
			}
			if (firstExtent < secondExtent)
			{
				return (-1);
			}
			return (MWR.J(this.layout.KUR(first).K, this.layout.KUR(second).K));
		}
		private readonly OUA layout;
	}
	/// <summary>
	/// Per-edge label record: positions holds the label centers from AddEdgeLabelHull, L holds the
	/// boxes from PositionEdgeLabels, S is the edge, and U and W are the reserved half angles. The
	/// setters ignore indexes out of range, but the getter does not check.
	/// </summary>
	internal class IUA
	{
		internal IP[] positions;
		internal MP[] L;
		internal OXR S;
		internal double U;
		internal double W;
		internal IUA(int count, OXR edge)
		{
			this.positions = new IP[count];
			this.L = new MP[count];
			S = edge;
		}
		internal virtual void R(int index, IP position)
		{
			if ((index >= 0) && (index < this.positions.Length))
			{
				this.positions[index] = position;
			}
		}
		internal virtual void R(int index, MP box)
		{
			if ((index >= 0) && (index < this.L.Length))
			{
				this.L[index] = box;
			}
		}
		internal virtual IP R(int index)
		{
			return this.positions[index];
		}
	}
	/// <summary>
	/// Measurements of a node's label stack as computed by AddNodeLabelHull; the four-argument
	/// constructor sets onNode to false.
	/// </summary>
	internal class VUA
	{
		private double width;
		private double height;
		private double distance;
		private double extra;
		private bool onNode;
		internal VUA(double width, double height, double distance, double extra) : this(width, height, distance, extra, false)
		{
		}
		internal VUA(double width, double height, double distance, double extra, bool onNode)
		{
			this.width = width;
			this.height = height;
			this.distance = distance;
			this.extra = extra;
			this.onNode = onNode;
		}
		internal virtual double W()
		{
			return this.distance;
		}
		internal virtual double S()
		{
			return this.extra;
		}
		internal virtual double L()
		{
			return this.width;
		}
		internal virtual void L(double value)
		{
			this.width = value;
		}
		internal virtual double R()
		{
			return this.height;
		}
		internal virtual void R(double value)
		{
			this.height = value;
		}
		internal virtual bool U()
		{
			return this.onNode;
		}
	}
	/// <summary>
	/// Compares subtree weights with a tolerance of WeightTolerance: weights of 5000 and 5800 count
	/// as equal and fall back to K, while 5000 and 6200 do not.
	/// </summary>
	internal class JUA : IComparer, MWR.EUR
	{
		internal JUA(OUA layout)
		{
			this.layout = layout;
		}
		public virtual int Compare(object o1, object o2)
		{
			VAR first = ((OXR)o1).P;
			VAR second = ((OXR)o2).P;
			double firstWeight = this.layout.subtreeWeights.G(first);
			double secondWeight = this.layout.subtreeWeights.G(second);
			if (firstWeight > (secondWeight + WeightTolerance))
			{
				return (1);
			}
			if ((firstWeight + WeightTolerance) < secondWeight)
			{
				return (-1);
			}
			return (MWR.J(this.layout.KUR(first).K, this.layout.KUR(second).K));
		}
		private readonly OUA layout;
	}
	/// <summary>
	/// Orders edges only by their children's K.
	/// </summary>
	internal class TUA : IComparer
	{
		internal TUA(OUA layout)
		{
			this.layout = layout;
		}
		public virtual int Compare(object o1, object o2)
		{
			VAR first = ((OXR)o1).P;
			VAR second = ((OXR)o2).P;
			return (MWR.J(this.layout.KUR(first).K, this.layout.KUR(second).K));
		}
		private readonly OUA layout;
	}
}
}
