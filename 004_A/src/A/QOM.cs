using System;
namespace A
{
	/// <summary> Layout stage that keeps the contents of fixed group nodes in place.
	/// 
	/// Before the core layout runs, the inner nodes of every fixed group are hidden
	/// and the edges that cross the group border are attached to the group node.
	/// Afterwards the inner nodes are moved along with their group, the edges are
	/// reattached and the edges between groups are handled as configured.
	/// </summary>
	public class QOM : YJ
	{
		/// <summary> Specifies the DataProvider that can be used to influence the layout calculation.
		/// If the data provider registered to this key maps
		/// nodes of the graph to <b>true</b>, the
		/// corresponding node is considered to represent a group whose inner nodes
		/// should not be moved by this layout stage.
		/// </summary>
		public static readonly System.Object CF = "y.layout.grouping.FixedGroupLayoutStage.FIXED_GROUP_NODES_DPKEY";
		/// <summary> Identifies the DataProvider that marks the edges between groups
		/// while the inter-edge layout runs.
		/// </summary>
		/// <seealso cref="A.QOM.MFQ">
		/// </seealso>
		public static readonly System.Object RF = "y.layout.grouping.FixedGroupLayoutStage.INTER_EDGES_DPKEY";
		
		private const sbyte ResetPortsHandling = 0;
		private const sbyte RoutedHandling = 3;
		private const sbyte StraightHandling = 4;
		
		/// <summary> Gets or sets how the edges that cross the border of a fixed group
		/// are handled after the layout.
		/// </summary>
		public virtual DOM DFQ
		{
			set
			{
				this.interEdgeHandling = (sbyte) value;
			}
			
			get
			{
				return (DOM) this.interEdgeHandling;
			}
			
		}
		/// <summary> Returns the layout algorithm that is used to route inter edges, i.e.,
		/// edges between elements of different groups.
		/// This method returns an instance of <see cref="A.ILQ"/> by default.
		/// </summary>
		public virtual DTQ MFQ
		{
			get
			{
				if (this.interEdgeRouter == null)
				{
					this.interEdgeRouter = this.CreateInterEdgeRouter();
				}
				return this.interEdgeRouter;
			}
			
			set
			{
				this.interEdgeRouter = value;
			}
			
		}
		private ZZM hider;
		private VGM originalSources;
		private VGM originalTargets;
		private VGM groupOffsets;
		private MQQ savedNodeIdProvider;
		private MQQ savedParentIdProvider;
		private MQQ savedGroupProvider;
		private sbyte interEdgeHandling;
		private DTQ interEdgeRouter;
		
		
		
		public QOM()
		{
			;
		}
		
		public QOM(DTQ coreLayouter) : base(coreLayouter)
		{
			;
		}
		
		private DTQ CreateInterEdgeRouter()
		{
			HJ routerSettings = new HJ();
			routerSettings.KF = QOM.RF;
			routerSettings.OX = EVQ.Q;
			routerSettings.SX.Z = 4;
			routerSettings.RX = 0;
			FOM router = new FOM();
			router.BFQ = false;
			return new ILQ(router, routerSettings);
		}
		
		/// <summary> Determines whether the specified graph can be handled by this layout stage.</summary>
		public override bool NX(ZOQ graph)
		{
			if (XG != null)
			{
				XLQ copy = new XLQ(graph);
				this.RZ(copy);
				return XG.NX(copy);
			}
			return true;
		}
		
		/// <summary> Applies this layout stage to the specified graph.</summary>
		public override void TX(ZOQ graph)
		{
			if (XG != null)
			{
				this.RZ(graph);
				try
				{
					this.NK(graph);
				}
				finally
				{
					if (this.savedGroupProvider != null)
					{
						graph.NM(NOM.D, this.savedGroupProvider);
						this.savedGroupProvider = null;
					}
					if (this.savedNodeIdProvider != null)
					{
						graph.NM(NOM.I, this.savedNodeIdProvider);
						this.savedNodeIdProvider = null;
					}
					if (this.savedParentIdProvider != null)
					{
						graph.NM(NOM.Q, this.savedParentIdProvider);
						this.savedParentIdProvider = null;
					}
				}
				this.VZ(graph);
			}
		}
		
		/// <summary> Hides the contents of the fixed groups and attaches the edges
		/// crossing their borders to the group nodes.
		/// </summary>
		internal virtual void  RZ(ZOQ graph)
		{
			// A new hider and new maps are made on every run; VZ clears them again, so RZ and VZ
			// must always be called as a pair.
			this.hider = new ZZM(graph);
			this.originalSources = new CEM();
			this.originalTargets = new CEM();
			this.groupOffsets = new CEM();
			BOM hierarchy = new BOM(graph);
			MQQ fixedGroups = graph.SQ(QOM.CF);
			if (fixedGroups == null)
			{
				fixedGroups = new QOM.FixedByDefaultProvider();
			}
			// A one-element array so the collapser can clear the flag from inside its own object.
			bool[] allGroupsFixed = new bool[]{true};
			UDQ collapsedGroups = new UDQ();
			this.VisitGroups(hierarchy, new QOM.GroupCollapser(this, fixedGroups, collapsedGroups, allGroupsFixed, hierarchy, graph));
			UDQ innerNodes = new UDQ();
			// Inner nodes are gathered first and hidden in a second loop, so the hierarchy is
			// never queried for a node that is already hidden.
			for (LQQ groups = collapsedGroups.JD(); groups.V; groups.J())
			{
				innerNodes.Z((YQD) hierarchy.L((ADQ) groups.SQ));
			}
			for (LQQ nodes = innerNodes.JD(); nodes.V; nodes.J())
			{
				this.hider.U((ADQ) nodes.SQ);
			}
			hierarchy.H();
			
			// The three grouping providers are saved before they are removed or replaced; TX puts
			// them back in its finally block even if the core layout throws.
			this.savedGroupProvider = graph.SQ(NOM.D);
			this.savedNodeIdProvider = graph.SQ(NOM.I);
			this.savedParentIdProvider = graph.SQ(NOM.Q);
			
			// When every group is fixed, the core layout sees a flat graph with no grouping
			// information at all.
			if (allGroupsFixed[0])
			{
				graph.FM(NOM.D);
				graph.FM(NOM.I);
				graph.FM(NOM.Q);
			}
			else if (this.savedGroupProvider != null)
			{
				graph.NM(NOM.D, new QOM.NonFixedGroupProvider(this, fixedGroups));
			}
		}
		
		/// <summary> Restores the contents of the fixed groups and the edges
		/// crossing their borders after the core layout.
		/// </summary>
		internal virtual void  VZ(ZOQ graph)
		{
			// The inner nodes must be unhidden before the hierarchy is rebuilt, or the restorer
			// would find the fixed groups empty.
			this.hider.O();
			BOM hierarchy = new BOM(graph);
			this.VisitGroups(hierarchy, new QOM.GroupRestorer(this, graph, hierarchy));
			
			NQQ interEdges = graph.QM();
			
			// Edges go back to their original source, but the source point they got at the group
			// border is kept.
			IH edges = this.originalSources.V().WQ();
			while (edges.G)
			{
				WIQ edge = (WIQ) edges.P();
				OR sourcePoint = graph.CT(edge);
				graph.WQ(edge, (ADQ) this.originalSources.L(edge), edge.J);
				graph.VT(edge, sourcePoint);
				interEdges.R(edge, true);
			}
			
			edges = this.originalTargets.V().WQ();
			while (edges.G)
			{
				WIQ edge = (WIQ) edges.P();
				OR targetPoint = graph.RT(edge);
				graph.WQ(edge, edge.V, (ADQ) this.originalTargets.L(edge));
				graph.JT(edge, targetPoint);
				interEdges.R(edge, true);
			}
			
			// Edges that were redirected only at their target are also marked here, so every edge
			// crossing a fixed group border is treated as an inter edge.
			if (this.interEdgeHandling == StraightHandling)
			{
				for (DQQ cursor = graph.LD(); cursor.V; cursor.J())
				{
					WIQ edge = (WIQ) cursor.BQ;
					if (interEdges.L(edge))
					{
						SUQ.J(graph, edge);
					}
				}
			}
			else if (this.interEdgeHandling == RoutedHandling)
			{
				// Any provider already registered under RF is put back after routing, so a
				// caller's own marking survives this stage.
				MQQ previous = graph.SQ(QOM.RF);
				graph.NM(QOM.RF, interEdges);
				this.MFQ.TX(graph);
				if (previous != null)
				{
					graph.NM(QOM.RF, previous);
				}
				else
				{
					graph.FM(QOM.RF);
				}
			}
			else if (this.interEdgeHandling == ResetPortsHandling)
			{
				MQQ portConstraints = graph.SQ(UWQ.I);
				edges = this.originalSources.V().WQ();
				while (edges.G)
				{
					WIQ edge = (WIQ) edges.P();
					// Edges with a strong port constraint at that end keep their port; all others
					// get the point OR.D.
					if (!this.TFQ(edge, portConstraints))
						graph.UT(edge, OR.D);
				}
				
				portConstraints = graph.SQ(UWQ.Q);
				edges = this.originalTargets.V().WQ();
				while (edges.G)
				{
					WIQ edge = (WIQ) edges.P();
					if (!this.TFQ(edge, portConstraints))
						graph.WT(edge, OR.D);
				}
			}
			
			hierarchy.H();
			
			// The inter-edge map is created in this method and disposed here, after every handling
			// mode has used it.
			graph.MM(interEdges);
			
			this.hider = null;
			
			this.originalSources = null;
			
			this.originalTargets = null;
			
			this.groupOffsets = null;
		}
		
		internal virtual bool TFQ(WIQ edge, MQQ portConstraints)
		{
			if (portConstraints != null && portConstraints.O(edge) is LWQ)
			{
				return ((LWQ) portConstraints.O(edge)).Z;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Walks the group tree from the top. An accepted group is visited and its subtree is
		/// skipped, so a fixed group nested in another fixed group is never visited on its own.
		/// </summary>
		private void  VisitGroups(BOM hierarchy, QOM.IGroupVisitor visitor)
		{
			UDQ pending = new UDQ();
			for (LQQ children = hierarchy.O(hierarchy.P).JD(); children.V; children.J())
			{
				ADQ child = (ADQ) children.SQ;
				
				if (hierarchy.Z(child))
				{
					pending.L((object) child);
				}
			}
			
			while (!pending.J)
			{
				// Children are pushed at the front, so the walk goes depth first.
				ADQ group = (ADQ) pending.IM();
				
				if (visitor.Accepts(group))
				{
					visitor.Visit(group);
					continue;
				}
				
				LQQ innerChildren = hierarchy.O(group).JD();
				// Iterating from the end while pushing at the front keeps the children in their
				// original order.
				for (innerChildren.QQ(); innerChildren.V; innerChildren.H())
				{
					ADQ child = (ADQ) innerChildren.SQ;
					
					if (hierarchy.Z(child))
					{
						pending.QQ(child);
					}
				}
			}
		}
		
		/// <summary>
		/// Used when no CF provider is registered: then every group counts as fixed.
		/// </summary>
		private sealed class FixedByDefaultProvider : EV
		{
			public FixedByDefaultProvider()
			{
			}
			
			public override System.Object O(System.Object key)
			{
				return true;
			}
			
			public override bool L(System.Object key)
			{
				return true;
			}
		}
		
		private sealed class GroupCollapser : QOM.IGroupVisitor
		{
			private readonly MQQ fixedGroups;
			private readonly UDQ collapsedGroups;
			private readonly bool[] allGroupsFixed;
			private readonly BOM hierarchy;
			private readonly ZOQ graph;
			private readonly QOM stage;
			
			public GroupCollapser(QOM stage, MQQ fixedGroups, UDQ collapsedGroups, bool[] allGroupsFixed, BOM hierarchy, ZOQ graph)
			{
				this.stage = stage;
				this.fixedGroups = fixedGroups;
				this.collapsedGroups = collapsedGroups;
				this.allGroupsFixed = allGroupsFixed;
				this.hierarchy = hierarchy;
				this.graph = graph;
			}
			
			/// <summary> Returns true if the group is fixed and remembers it.</summary>
			public  bool Accepts(ADQ group)
			{
				if (this.fixedGroups.L(group))
				{
					this.collapsedGroups.L((object) group);
					return true;
				}
				else
				{
					// A single non-fixed group is enough to keep the grouping providers during the
					// core layout.
					this.allGroupsFixed[0] = false;
					return false;
				}
			}
			
			/// <summary> Attaches the edges crossing the border of the group to the group node
			/// and stores the offset of the group contents.
			/// </summary>
			public  void  Visit(ADQ group)
			{
				for (DQQ edges = this.hierarchy.R(group).UD(); edges.V; edges.J())
				{
					WIQ edge = (WIQ) edges.BQ;
					// Edges already ending at the group node keep it; only edges into inner nodes
					// are redirected.
					if (edge.J != group)
					{
						this.stage.originalTargets.Z(edge, edge.J);
						OR targetPoint = this.graph.RT(edge);
						this.graph.WQ(edge, edge.V, group);
						this.graph.JT(edge, targetPoint);
					}
				}
				
				for (DQQ edges = this.hierarchy.V(group).UD(); edges.V; edges.J())
				{
					WIQ edge = (WIQ) edges.BQ;
					if (edge.V != group)
					{
						this.stage.originalSources.Z(edge, edge.V);
						OR sourcePoint = this.graph.CT(edge);
						this.graph.WQ(edge, group, edge.J);
						this.graph.VT(edge, sourcePoint);
					}
				}
				
				UDQ innerNodes = this.hierarchy.L(group);
				YR bounds = SUQ.BQ(this.graph, innerNodes.JD());
				// Offset of the content box from the group's position. For example, contents at x
				// 120 and a group at x 100 give an offset of 20, which is kept after the group
				// moves.
				OR offset = new OR(bounds.V - this.graph.HM(group), bounds.J - this.graph.YM(group));
				this.stage.groupOffsets.Z(group, offset);
			}
		}
		
		private sealed class NonFixedGroupProvider : EV
		{
			private readonly MQQ groupProvider;
			private readonly MQQ fixedGroups;
			private readonly QOM stage;
			
			public NonFixedGroupProvider(QOM stage, MQQ fixedGroups)
			{
				this.stage = stage;
				this.fixedGroups = fixedGroups;
				this.groupProvider = this.stage.savedGroupProvider;
			}
			
			public override System.Object O(System.Object key)
			{
				return L(key);
			}
			
			public override bool L(System.Object key)
			{
				// A node counts as a group only if it was one before and is not fixed.
				return this.groupProvider.L(key) && !this.fixedGroups.L(key);
			}
		}
		
		private sealed class GroupRestorer : QOM.IGroupVisitor
		{
			private readonly MQQ fixedGroups;
			private readonly ZOQ graph;
			private readonly BOM hierarchy;
			private readonly QOM stage;
			
			public GroupRestorer(QOM stage, ZOQ graph, BOM hierarchy)
			{
				this.stage = stage;
				this.graph = graph;
				this.hierarchy = hierarchy;
				MQQ provider = graph.SQ(QOM.CF);
				// Must choose the same groups as the collapser did, because groupOffsets holds
				// entries only for those groups.
				this.fixedGroups = provider != null ? provider : new QOM.GroupRestorer.RestoreAllProvider();
			}
			
			public  bool Accepts(ADQ group)
			{
				return this.fixedGroups.L(group);
			}
			
			public  void  Visit(ADQ group)
			{
				UDQ innerNodes = hierarchy.L(group);
				OR offset = (OR) stage.groupOffsets.L(group);
				YR bounds = SUQ.BQ(graph, innerNodes.JD());
				// Shifts the contents by the distance between the wanted and the current box
				// position. For example, a group now at x 300 with offset 20 and contents at 120
				// gives a shift of 200.
				SUQ.TQ(graph, innerNodes.JD(), graph.HM(group) + offset.I - bounds.V, graph.YM(group) + offset.Q - bounds.J);
			}
			
			private sealed class RestoreAllProvider : EV
			{
				public RestoreAllProvider()
				{
				}
				public override System.Object O(System.Object key)
				{
					return true;
				}
				public override bool L(System.Object key)
				{
					return true;
				}
			}
		}
		private  interface IGroupVisitor
		{
			/// <summary> Returns true if visiting the group is allowed.</summary>
			bool Accepts(ADQ group);
			
			/// <summary> Visits the group.</summary>
			void  Visit(ADQ group);
		}
	}
}
