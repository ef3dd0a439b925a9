/*
 * Holds placers for tree layouts that handle assistant nodes and route node connectors, along with
 * a port assigner. epR passes insertions and spacing to an inner eps placer and builds a comparer
 * that sorts edges to marked assistants ahead of all others. epU and its processor work in two
 * steps: PM moves the root's children onto two dummy nodes that copy the root's bounds, and du
 * moves them back and deletes the dummies. epJ, eBL and eBH adjust a connector route in a separate
 * case for each pair of direction and port-constraint side. epC puts the incoming port either at a
 * fixed value or on the node side that a port constraint names, and gives the formulas for border
 * and gap when ports are spread along a length.
 */
using System;
using System.Collections;

namespace m
{
	/// <summary>
	/// Connector directions passed to the placers.
	/// </summary>
	internal static class PlacerDirection
	{
		/// <summary>
		/// Values 0 to 3 that the routing switches compare against a direction cast to sbyte; any
		/// other value matches no case, so the route is left as it was.
		/// </summary>
		internal const sbyte North = 0;
		internal const sbyte East = 1;
		internal const sbyte South = 2;
		internal const sbyte West = 3;
	}

	/// <summary>
	/// Sides of a port constraint.
	/// </summary>
	internal static class PlacerPortSide
	{
		/// <summary>
		/// Side values are powers of two and are compared with constraint.x cast to sbyte, so a
		/// value with more than one bit set matches none of the single-side cases.
		/// </summary>
		internal const sbyte North = 1;
		internal const sbyte South = 2;
		internal const sbyte East = 4;
		internal const sbyte West = 8;
	}

	/// <summary>
	/// Places assistant nodes for a tree layout.
	/// </summary>
	public partial class epR : emm
	{
		/// <summary>
		/// Strategy for placing assistants; BO only uses its comparer when it is an epO.
		/// </summary>
		private iW placementStrategy;
		/// <summary>
		/// Receives every insertion call and every spacing value, and gives BO the comparer it uses
		/// for assistant edges.
		/// </summary>
		private eps southernPlacer;

		/// <summary>
		/// Creates a new placer.
		/// </summary>
		public epR()
			: this(emm.RAY.y)
		{
		}

		/// <summary>
		/// Creates a new placer for the given direction.
		/// </summary>
		public epR(emm.RAY direction)
			: base(direction)
		{
			// The helper placer and the strategy use the same direction as this placer; the epa
			// casts below hold because the field was just assigned an epa.
			southernPlacer = new eps(direction);
			placementStrategy = new epa(direction, emm.RAz.J);
			((epa)placementStrategy).w = true;
			((epa)placementStrategy).B = emm.RAz.I;
		}

		/// <summary>
		/// Md and Fc both throw, so any layout path that reaches them on this placer is an error.
		/// </summary>
		protected override iL Md(WC node)
		{
			throw new InvalidOperationException("Should not be called");
		}

		public override void hu(WC node, Tv insertions)
		{
			// All insertions come from the southern placer.
			southernPlacer.hu(node, insertions);
		}

		protected virtual Jz.Sz q(WC node)
		{
			// A missing entry gives null; an entry of another type throws InvalidCastException.
			return (Jz.Sz)cct.U(node);
		}

		public override double o
		{
			set
			{
				// Also sets the southern placer, so both use the same value; reads go to the base
				// getter.
				base.o = value;
				southernPlacer.o = value;
			}
		}

		/// <summary>
		/// Returns the first outgoing edge of the given node whose target is not an assistant.
		/// </summary>
		private static Wv FindNonAssistantEdge(TK graph, WC node)
		{
			// The assistant marks are the map stored under key O; with no map, every edge counts
			// as non-assistant. Example: outgoing edges a (to an assistant), b, c returns b.
			WH assistants = graph.Pt(O);
			for (Wv edge = node.E; edge != null; edge = edge.S)
			{
				if (assistants == null || !assistants.O(edge.M))
				{
					return edge;
				}
			}
			// Reached when the node has no outgoing edges or when every one leads to an assistant.
			throw new InvalidOperationException("No edge found that is *not* an assistant");
		}

		protected override emp Fc(WC node, iL direction)
		{
			throw new InvalidOperationException("Should not be called");
		}

		/// <summary>
		/// Gets/sets the strategy to place the assistant nodes.
		/// </summary>
		public virtual iW u
		{
			get
			{
				return placementStrategy;
			}
			set
			{
				placementStrategy = value;
			}
		}

		public override IComparer BO()
		{
			// Assistant edges are sorted by the southern placer's comparer; other edges use the
			// strategy's comparer only when it is an epO, and otherwise compare as equal.
			IComparer southernComparer = southernPlacer.BP();
			epO orderedStrategy = placementStrategy as epO;
			IComparer strategyComparer = orderedStrategy != null ? orderedStrategy.BP() : null;
			return r(southernComparer, strategyComparer);
		}

		/// <summary>
		/// Creates a comparer that puts the edges to assistants first,
		/// orders them by the first comparer and the other edges by the second comparer.
		/// </summary>
		public static IComparer r(IComparer assistantComparer, IComparer otherComparer)
		{
			return new AssistantFirstComparer(assistantComparer, otherComparer);
		}

		/// <summary>
		/// Key under which the graph holds the assistant map; the map's O(node) is read as "this
		/// node is an assistant".
		/// </summary>
		public static readonly object O = "y.layout.tree.AssistantPlacer.ASSISTANT_DPKEY";

		private sealed class AssistantFirstComparer : IComparer
		{
			private readonly IComparer assistantComparer;
			private readonly IComparer otherComparer;

			public AssistantFirstComparer(IComparer assistantComparer, IComparer otherComparer)
			{
				this.assistantComparer = assistantComparer;
				this.otherComparer = otherComparer;
			}

			/// <summary>
			/// Example: x leads to an assistant and y does not, so the result is -1 and x sorts
			/// first. When both are in the same group, the matching comparer decides, and a null
			/// comparer gives 0.
			/// </summary>
			public int Compare(object x, object y)
			{
				Wv edge1 = (Wv)x;
				Wv edge2 = (Wv)y;
				zaldaNia.jalsaTro.Algorithms.Graph graph = edge1.L;
				// The graph is read from edge1 only, so both edges must belong to it; with no map,
				// all edges go to the non-assistant comparer.
				WH assistants = graph.Pt(O);
				bool assistant1 = assistants != null && assistants.O(edge1.M);
				bool assistant2 = assistants != null && assistants.O(edge2.M);

				if (assistant1 != assistant2)
				{
					return assistant1 ? -1 : 1;
				}
				if (assistant1)
				{
					return assistantComparer != null ? assistantComparer.Compare(x, y) : 0;
				}
				return otherComparer != null ? otherComparer.Compare(x, y) : 0;
			}
		}

		private sealed partial class AssistantProcessor : iT
		{
			/// <summary>
			/// Created with the default mode and a border ratio of 0.5.
			/// </summary>
			internal readonly epC portAssignment;
			private readonly TK graph;
			private readonly WC root;
			/// <summary>
			/// du reads this edge, whose target is the dummy node, so it has to be set before du
			/// runs.
			/// </summary>
			private Wv dummyEdge;
			private readonly epR owner;

			internal AssistantProcessor(epR owner, TK graph, WC root)
			{
				this.owner = owner;
				portAssignment = new epC();
				this.graph = graph;
				this.root = root;
			}

			public void du()
			{
				// Each edge leaving the dummy is moved back to root, and its path becomes the
				// dummy edge's points, then the point for the dummy, then its own points.
				WC dummy = dummyEdge.M;
				ex sourcePoint = graph.ws(dummyEdge);
				eB points = graph.wL(dummyEdge);
				points.Add(graph.s(dummy));
				Wv edge = dummy.E;
				while (edge != null)
				{
					// The next edge is read before the move, because moving the edge to root can
					// change its S link.
					Wv next = edge.S;
					graph.v(edge, root, edge.M);
					// A new list for each edge keeps the shared prefix from being aliased between
					// edges.
					eB path = new eB((WG)points);
					path.g((WG)graph.wL(edge));
					graph.u(edge, path);
					// Every moved edge gets the source point of the dummy edge.
					graph.q(edge, sourcePoint);
					edge = next;
				}
				// The dummy is removed only after all of its edges have been moved to root.
				graph.r(dummy);
			}
		}

		private sealed class EqualComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				// All pairs compare as equal.
				return 0;
			}

			public EqualComparer()
			{
			}
		}
	}

	/// <summary>
	/// Assigns the ports of the edges of a node, either centered or following the port constraints.
	/// </summary>
	public partial class epC : Jq
	{
		/// <summary>
		/// Mode value that makes o follow port constraints; with any other mode the incoming port
		/// gets ex.bb.
		/// </summary>
		private const sbyte PortConstraintMode = 1;

		private sbyte mode;
		private double borderRatio;
		private bool flag;

		/// <summary>
		/// The default border ratio is 0.5.
		/// </summary>
		public epC()
			: this(default(epy), 0.5)
		{
		}

		public epC(epy mode)
			: this(mode, 0.5)
		{
		}

		public epC(epy mode, double borderRatio)
		{
			this.mode = (sbyte)mode;
			this.borderRatio = borderRatio;
			flag = false;
		}

		public virtual void gn(TK graph, WC node)
		{
			// The incoming edge is handled first when there is one; then each outgoing edge gets
			// its index in list order, starting at 0.
			if (node.m != null)
			{
				o(graph, node, node.m);
			}
			int index = 0;
			for (Wv edge = node.E; edge != null; edge = edge.S)
			{
				w(graph, node, edge, index);
				index++;
			}
		}

		/// <summary>
		/// Assigns the port of the incoming edge at the given node.
		/// </summary>
		protected virtual void o(TK graph, WC node, Wv edge)
		{
			Ds port = graph.PK(edge);
			if (mode != PortConstraintMode)
			{
				port.g = ex.bb;
				return;
			}

			xW constraint = N(graph, edge);
			// A constraint with G set leaves the port unchanged.
			if (constraint != null && constraint.G)
			{
				return;
			}
			// With no constraint, or with q set, the port falls back to ex.bb.
			if (constraint == null || constraint.q)
			{
				port.g = ex.bb;
				return;
			}

			// Offsets are half the bounds' m or O. Example: O=40 and m=20 with L set give (0,-10);
			// with M set they give (20,0).
			DW bounds = graph.PW(node);
			if (constraint.L)
			{
				port.g = new ex(0d, -bounds.m * 0.5);
			}
			else if (constraint.M)
			{
				port.g = new ex(bounds.O * 0.5, 0d);
			}
			else if (constraint.s)
			{
				port.g = new ex(0d, bounds.m * 0.5);
			}
			else
			{
				port.g = new ex(-bounds.O * 0.5, 0d);
			}
		}

		/// <summary>
		/// Example: length 100, count 3, ratio 0.5 gives 0.5*(100/3)=16.67; then p gives
		/// (100-33.33)/2=33.33, so ports fall at 16.67, 50 and 83.33. A count of 0 or 1 gives half
		/// the length.
		/// </summary>
		protected virtual double b(double length, int count)
		{
			if (count <= 1)
			{
				return length * 0.5;
			}
			// A ratio of 0 gives a border of 0, which puts the first and last ports at the ends.
			return borderRatio * (length / (count - 1 + 2d * borderRatio));
		}

		protected virtual double p(double length, int count, double border)
		{
			if (count <= 1)
			{
				return 0d;
			}
			// With count 0 or 1 there is no gap, so the result is 0.
			return (length - 2d * border) / (count - 1);
		}

		protected virtual xW q(TK graph, Wv edge, int index)
		{
			// The index is ignored here, but overrides can use it to pick a constraint per edge.
			return xW.q(graph, edge);
		}

		protected virtual xW N(TK graph, Wv edge)
		{
			return xW.N(graph, edge);
		}

		public virtual epy u
		{
			get
			{
				return (epy)mode;
			}
			set
			{
				mode = (sbyte)value;
			}
		}

		public virtual double L
		{
			get
			{
				return borderRatio;
			}
			set
			{
				borderRatio = value;
			}
		}

		public virtual bool C
		{
			get
			{
				return flag;
			}
			set
			{
				flag = value;
			}
		}
	}

	/// <summary>
	/// Placer with no comparer whose Md throws; its routing helper changes the connector based on
	/// direction and port side.
	/// </summary>
	public class epJ : emm
	{
		public epJ()
			: base(emm.RAY.y)
		{
		}

		public epJ(emm.RAY direction)
			: base(direction)
		{
		}

		protected override iL Md(WC node)
		{
			throw new InvalidOperationException("Should not reach");
		}

		/// <summary>
		/// Routes the connector of the given node according to the direction and the side of its port constraint.
		/// </summary>
		private void ApplyConnectorRoute(WC node, sbyte direction, emp shape)
		{
			// The route is made before the first HB; a node with no incoming edge returns after
			// that call with no route changes.
			emO.RAU route = r(node, shape);
			shape.HB();
			if (node.m == null)
			{
				return;
			}

			xW constraint = this.m(node);
			// In each direction, the side adjustments are followed by that direction's final call
			// with argument 1.
			switch (direction)
			{
				case PlacerDirection.North:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.East:
							route.p(0, true);
							break;
						case PlacerPortSide.West:
							route.Y(0, true);
							break;
						case PlacerPortSide.South:
							route.C(0, true);
							route.p(0, true);
							break;
					}
					route.Mg(1);
					break;
				case PlacerDirection.East:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.South:
							route.C(0, true);
							route.p(0, true);
							route.A(1, true);
							break;
						case PlacerPortSide.East:
							route.p(0, true);
							route.A(1, true);
							break;
						case PlacerPortSide.West:
							route.Y(0, true);
							route.A(1, true);
							break;
						default:
							route.A(1, true);
							break;
					}
					route.MO(1);
					break;
				case PlacerDirection.South:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.South:
							route.C(0, true);
							route.p(0, true);
							route.A(1, true);
							route.p(1, true);
							break;
						case PlacerPortSide.East:
							route.p(0, true);
							route.A(1, true);
							route.p(1, true);
							break;
						case PlacerPortSide.West:
							route.Y(0, true);
							route.A(1, true);
							route.Y(1, true);
							break;
						default:
							route.A(1, true);
							route.Y(1, true);
							break;
					}
					route.p(1);
					break;
				case PlacerDirection.West:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.South:
							route.C(0, true);
							route.p(0, true);
							route.A(1, true);
							break;
						case PlacerPortSide.East:
							route.p(0, true);
							route.A(1, true);
							break;
						case PlacerPortSide.West:
							route.Y(0, true);
							route.A(1, true);
							break;
						default:
							route.A(1, true);
							break;
					}
					route.MP(1);
					break;
			}
			shape.HB();
		}

		/// <summary>
		/// The default returns null.
		/// </summary>
		public override IComparer BO()
		{
			return null;
		}
	}

	/// <summary>
	/// Places the assistants on a line below the assisted node.
	/// </summary>
	public partial class epU : emm
	{
		/// <summary>
		/// Both strategies are fixed at construction; PM gives the first to the first dummy and the
		/// second to the second dummy.
		/// </summary>
		private readonly iW placementStrategy;
		private readonly iW lineStrategy;
		private sbyte placerType;

		public epU(emm.RAY direction, iW placementStrategy, iW lineStrategy)
			: base(direction)
		{
			this.placementStrategy = placementStrategy;
			this.lineStrategy = lineStrategy;
		}

		public override iT PL(Jz placer, TK graph, WC node)
		{
			// Each call makes a new processor that holds this graph and node.
			return new AssistantLineProcessor(this, graph, node);
		}

		/// <summary>
		/// Adds no insertions.
		/// </summary>
		public override void hu(WC node, Tv insertions)
		{
		}

		protected override iL Md(WC node)
		{
			throw new ArgumentException("Should not reach");
		}

		protected override emp Fc(WC node, iL direction)
		{
			throw new ArgumentException("Should not reach");
		}

		/// <summary>
		/// Gets/sets the placer type.
		/// </summary>
		public virtual epq I
		{
			get
			{
				return (epq)placerType;
			}
			set
			{
				placerType = (sbyte)value;
			}
		}

		public virtual iW T
		{
			get
			{
				return lineStrategy;
			}
		}

		public virtual iW X
		{
			get
			{
				return placementStrategy;
			}
		}

		/// <summary>
		/// Moves the children of the assisted node to two dummy nodes before the layout and back afterwards.
		/// </summary>
		private sealed class AssistantLineProcessor : iT
		{
			private TK graph;
			private WC root;
			private WC firstDummy;
			private WC secondDummy;
			private readonly epU owner;

			internal AssistantLineProcessor(epU owner, TK graph, WC root)
			{
				this.owner = owner;
				this.graph = graph;
				this.root = root;
			}

			public void PM(Tv nodePlacers, Tv childAssignments, Tv comparators)
			{
				// Both dummies copy the root's O, m and q, C values, so they start with the same
				// bounds as the root.
				DW rootBounds = graph.PW(root);

				firstDummy = graph.w();
				DW firstBounds = graph.PM(firstDummy);
				firstBounds.x(rootBounds.O, rootBounds.m);
				firstBounds.c(rootBounds.q, rootBounds.C);
				((Tm)nodePlacers).U(firstDummy, owner.placementStrategy);

				secondDummy = graph.w();
				DW secondBounds = graph.PM(secondDummy);
				secondBounds.x(rootBounds.O, rootBounds.m);
				secondBounds.c(rootBounds.q, rootBounds.C);
				((Tm)nodePlacers).U(secondDummy, owner.lineStrategy);

				// Nodes from owner.r(root) go to the first dummy and nodes from owner.q(root) to
				// the second; each is found through root's edge to that node.
				Wp firstNodes = owner.r(root);
				Wp secondNodes = owner.q(root);
				for (WB cursor = firstNodes.r(); cursor.Q; cursor.L())
				{
					Wv edge = root.VV(cursor.f);
					graph.v(edge, firstDummy, edge.M);
				}
				for (WB cursor = secondNodes.r(); cursor.Q; cursor.L())
				{
					Wv edge = root.VV(cursor.f);
					graph.v(edge, secondDummy, edge.M);
				}
				// Root is linked to the dummies only after the moves, so these new edges are not
				// moved themselves.
				graph.x(root, firstDummy);
				graph.x(root, secondDummy);
			}

			public void du()
			{
				// Undoes PM: the children of each dummy go back to root, reading next before each
				// move, and then the dummy is removed.
				Wv edge = firstDummy.E;
				while (edge != null)
				{
					Wv next = edge.S;
					graph.v(edge, root, edge.M);
					edge = next;
				}
				graph.r(firstDummy);

				edge = secondDummy.E;
				while (edge != null)
				{
					Wv next = edge.S;
					graph.v(edge, root, edge.M);
					edge = next;
				}
				graph.r(secondDummy);
			}
		}
	}

	public class epG : epO
	{
		/// <summary>
		/// Both spacings start at 30.
		/// </summary>
		public virtual double J
		{
			get
			{
				return horizontalSpacing;
			}
			set
			{
				horizontalSpacing = value;
			}
		}

		public virtual double I
		{
			get
			{
				return verticalSpacing;
			}
			set
			{
				verticalSpacing = value;
			}
		}

		public virtual void hu(WC node, Tv insertions)
		{
			// Every child of the node gets 0 in the insertions map.
			for (Wv edge = node.E; edge != null; edge = edge.S)
			{
				WC child = edge.M;
				((Tm)insertions).L(child, 0);
			}
		}

		public virtual IComparer q()
		{
			return new emR();
		}

		public virtual iT PL(Jz placer, TK graph, WC node)
		{
			return null;
		}

		public virtual IComparer BP()
		{
			// Each call returns a new emR.
			return q();
		}

		private double verticalSpacing = 30d;
		private double horizontalSpacing = 30d;

		public epG()
		{
		}
	}

	/// <summary>
	/// Places the leaves of a subtree.
	/// </summary>
	public class eBL : emm
	{
		public eBL()
			: base(emm.RAY.y)
		{
		}

		/// <summary>
		/// Always returns iL.w.
		/// </summary>
		protected override iL Md(WC node)
		{
			return iL.w;
		}

		/// <summary>
		/// Routes the connector of the given node according to the direction and the side of its port constraint.
		/// </summary>
		private void ApplyConnectorRoute(WC node, sbyte direction, emp shape)
		{
			// Unlike the epJ version, this one returns before making a route when there is no
			// incoming edge, and it calls HB only at the end.
			if (node.m == null)
			{
				return;
			}

			xW constraint = this.m(node);
			emO.RAU route = r(node, shape);
			switch (direction)
			{
				case PlacerDirection.North:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.East:
							route.p(0, true);
							break;
						case PlacerPortSide.South:
							route.C(0, true);
							route.Y(0, true);
							break;
						case PlacerPortSide.West:
							route.Y(0, true);
							break;
					}
					route.Mg(1);
					break;
				case PlacerDirection.East:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.North:
							route.A(1, true);
							break;
						case PlacerPortSide.South:
							route.C(0, true);
							break;
						case PlacerPortSide.West:
							route.Y(0, true);
							route.A(1, true);
							break;
					}
					route.MO(1);
					break;
				case PlacerDirection.South:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.East:
							route.p(0, true);
							break;
						case PlacerPortSide.North:
							route.A(0, true);
							route.Y(1, true);
							break;
						case PlacerPortSide.West:
							route.Y(1, true);
							break;
					}
					route.p(1);
					break;
				case PlacerDirection.West:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.East:
							route.p(0, true);
							route.A(1, true);
							break;
						case PlacerPortSide.North:
							route.A(0, true);
							break;
						case PlacerPortSide.South:
							route.C(0, true);
							break;
					}
					route.MP(1);
					break;
			}
			shape.HB();
		}

		public override iT PL(Jz placer, TK graph, WC node)
		{
			// The processor needs only the node, not the graph.
			return new LeafProcessor(this, node);
		}

		/// <summary>
		/// Assigns this placer to all nodes of the subtree below the root.
		/// </summary>
		private sealed class LeafProcessor : iT
		{
			private readonly WC root;
			private readonly eBL owner;

			public LeafProcessor(eBL owner, WC root)
			{
				this.owner = owner;
				this.root = root;
			}

			public void PM(Tv nodePlacers, Tv childAssignments, Tv comparators)
			{
				AssignPlacer(root, nodePlacers);
			}

			/// <summary>
			/// Every descendant of the node, but not the node itself, is given this placer; the
			/// recursion is as deep as the subtree.
			/// </summary>
			internal void AssignPlacer(WC node, Tv nodePlacers)
			{
				for (Wv edge = node.E; edge != null; edge = edge.S)
				{
					((Tm)nodePlacers).U(edge.M, owner);
					AssignPlacer(edge.M, nodePlacers);
				}
			}

			/// <summary>
			/// There is nothing to undo after the layout.
			/// </summary>
			public void du()
			{
			}
		}
	}

	/// <summary>
	/// Strategy that makes no processor and no insertions, and builds routed node shapes on
	/// request.
	/// </summary>
	public class eBH : iW
	{
		public virtual iT PL(Jz placer, TK graph, WC node)
		{
			return null;
		}

		public virtual void hu(WC node, Tv insertions)
		{
		}

		/// <summary>
		/// Creates the shape of the given node with its connector routed according to the direction and its port constraint.
		/// </summary>
		public virtual Jz.Sz J(WH shapes, WH connectors, TK graph, WC node, iL direction)
		{
			Jz.Sz nodeShape = (Jz.Sz)shapes.U(node);
			emp shape = new emp(emm.RAY.y, nodeShape);
			// The route wraps the new shape, which is passed as both of its arguments.
			emO.RAU route = new emO.RAU(shape, shape);
			shape.HB();

			Wv inEdge = node.m;
			xW constraint = null;
			if (inEdge != null)
			{
				constraint = xW.N(graph, inEdge);
			}
			// With no incoming edge or no constraint, xW.s(default(xT)) supplies the constraint,
			// and its side picks the case.
			if (constraint == null)
			{
				constraint = xW.s(default(xT));
			}

			// A direction outside 0 to 3 matches no case, and the shape is returned with only the
			// HB and HC calls applied.
			switch ((sbyte)direction)
			{
				case PlacerDirection.North:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.South:
							route.C(0, true);
							route.p(0, true);
							break;
						case PlacerPortSide.East:
							route.p(0, true);
							break;
						case PlacerPortSide.West:
							route.Y(0, true);
							break;
					}
					route.Mg(1);
					break;
				case PlacerDirection.East:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.North:
							route.A(0, true);
							break;
						case PlacerPortSide.South:
							route.C(0, true);
							break;
						case PlacerPortSide.West:
							route.Y(0, true);
							route.A(0, true);
							break;
					}
					route.MO(1);
					break;
				case PlacerDirection.South:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.North:
							route.A(0, true);
							route.Y(1, true);
							break;
						case PlacerPortSide.East:
							route.p(0, true);
							break;
						case PlacerPortSide.West:
							route.Y(0, true);
							break;
					}
					route.p(1);
					break;
				case PlacerDirection.West:
					switch ((sbyte)constraint.x)
					{
						case PlacerPortSide.North:
							route.A(0, true);
							break;
						case PlacerPortSide.South:
							route.C(0, true);
							break;
						case PlacerPortSide.East:
							route.p(0, true);
							route.A(0, true);
							break;
					}
					route.MP(1);
					break;
			}

			// HB comes after routing and then HC; Hu gives the finished shape.
			shape.HB();
			shape.HC();
			return shape.Hu();
		}

		public eBH()
		{
		}
	}
}
