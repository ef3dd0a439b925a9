using System;
using A;
namespace A
{
	/// <summary> Layout stage for graphs that contain fixed groups.
	/// <para>
	/// The contents of every fixed group (marked via the data provider registered
	/// under <see cref="UT"/>) are hidden before the core layouter runs, so that the
	/// group is laid out like a single node. Edges that cross the border of such a
	/// group are connected to the group node in the meantime.
	/// </para>
	/// <para>
	/// Afterwards the contents are moved along with their group, the crossing edges
	/// are reconnected to their original end nodes and handled as specified by
	/// <see cref="STE"/>.
	/// </para>
	/// </summary>
	public class JIC : JG
	{
		/// <summary>
		/// Numeric values of the HIC modes that XD handles; any other mode value only reconnects
		/// the inter-edges.
		/// </summary>
		private const sbyte CenterPortsMode = 0;
		private const sbyte RouteMode = 3;
		private const sbyte ResetPathMode = 4;

		/// <summary>
		/// The fields below hold per-run state set up in WD and released again at the end of XD.
		/// </summary>
		private KDC hider;
		private IVC sourceMap;
		private IVC targetMap;
		private IVC offsetMap;
		private OBE nodeIdProvider;
		private OBE parentIdProvider;
		private OBE groupProvider;
		public JIC()
		{
		}
		
		public JIC(YCE S) : base(S)
		{
		}
		
		/// <summary> The data provider key that marks the group nodes whose contents are fixed.
		/// </summary>
		public static readonly System.Object UT = "y.layout.grouping.FixedGroupLayoutStage.FIXED_GROUP_NODES_DPKEY";
		
		/// <summary> The data provider key under which the inter-edges are marked for the router.
		/// </summary>
		public static readonly System.Object YT = "y.layout.grouping.FixedGroupLayoutStage.INTER_EDGES_DPKEY";
		private sbyte interEdgeMode;
		
		/// <summary> Specifies how the edges that cross the border of a fixed group
		/// are handled after layout.
		/// </summary>
		public virtual HIC STE
		{
			get
			{
				// STE is stored as an sbyte so that XD can compare it against the mode constants.
				return (HIC) interEdgeMode;
			}
			
			set
			{
				interEdgeMode = (sbyte) value;
			}
			
		}
		private YCE interEdgeRouter;
		
		/// <summary> Specifies the router that lays out the inter-edges in routing mode.
		/// A default router is created on first access.
		/// </summary>
		public virtual YCE CTE
		{
			get
			{
				// The default router is created lazily, so a router assigned earlier is never
				// replaced.
				if (interEdgeRouter == null)
				{
					interEdgeRouter = CreateInterEdgeRouter();
				}
				return interEdgeRouter;
			}
			
			set
			{
				interEdgeRouter = value;
			}
			
		}
		
		/// <summary>
		/// The default router only routes edges marked under YT, which XD fills with the
		/// reconnected inter-edges.
		/// </summary>
		private YCE CreateInterEdgeRouter()
		{
			DG orthogonalleAdaptor = new DG();
			orthogonalleAdaptor.FT = YT;
			orthogonalleAdaptor.MF = POE.P;
			orthogonalleAdaptor.FF.D = 4;
			orthogonalleAdaptor.GF = 0;
			WIC gl = new WIC();
			// Group nodes are not hidden unless they have children, so the router also sees empty
			// groups.
			gl.PTE = false;
			return new HZE(gl, orthogonalleAdaptor);
		}
		public override bool RF(FZE grh)
		{
			// Without a core layouter there is nothing to check, so every graph is accepted.
			if (AV != null)
			{
				// WD changes the graph it gets, so the check runs on a CQE built from grh rather
				// than on grh.
				CQE grh2 = new CQE(grh);
				WD(grh2);
				return AV.RF(grh2);
			}
			else
			{
				return true;
			}
		}
		
		/// <summary>
		/// Order matters: WD hides fixed contents, TK lays out, the finally block restores the
		/// grouping providers, and only then does XD rebuild the hierarchy from them.
		/// </summary>
		public override void PF(FZE grh)
		{
			if (AV != null)
			{
				WD(grh);
				try
				{
					TK(grh);
				}
				finally
				{
					// restore data
					if (groupProvider != null)
					{
						grh.LC(GIC.L, groupProvider);
						groupProvider = null;
					}
					if (nodeIdProvider != null)
					{
						grh.LC(GIC.S, nodeIdProvider);
						nodeIdProvider = null;
					}
					if (parentIdProvider != null)
					{
						grh.LC(GIC.P, parentIdProvider);
						parentIdProvider = null;
					}
				}
				XD(grh);
			}
		}
		
		/// <summary>
		/// Collects the outermost fixed groups, hides their contents and connects crossing edges to
		/// the groups. A missing UT provider makes every group fixed.
		/// </summary>
		internal virtual void  WD(FZE graph)
		{
			hider = new KDC(graph);
			sourceMap = new VAC();
			targetMap = new VAC();
			offsetMap = new VAC();
			OIC gTree = new OIC(graph);
			OBE fg = graph.RE(UT);
			if (fg == null)
			{
				fg = new JIC.AllNodesProvider();
			}
			OBE fg2 = fg;
			// A one-element array, so the collector can clear the flag while visiting.
			bool[] allGroupsFixed =
			{ true};
			VSE nodes = new VSE();
			// The collector stops at fixed groups, so groups nested inside a fixed group are never
			// collected on their own.
			VisitGroups(gTree, new JIC.FixedGroupCollector(this, fg2, nodes, allGroupsFixed, gTree, graph));
			VSE hiddenNodes = new VSE();
			REE it = nodes.OS();
			while (it.O)
			{
				// All descendants are gathered before any node is hidden, because hiding while
				// walking gTree would change the hierarchy it reads.
				hiddenNodes.D((DES) gTree.M(it.RE));
				it.G();
			}
			it = hiddenNodes.OS();
			while (it.O)
			{
				hider.J(it.RE);
				it.G();
			}
			// Released before the grouping providers are removed or replaced below.
			gTree.W();
			groupProvider = graph.RE(GIC.L);
			nodeIdProvider = graph.RE(GIC.S);
			parentIdProvider = graph.RE(GIC.P);
			// If every group is fixed, no grouping is left for the core layouter, so all three
			// grouping providers are removed.
			if (allGroupsFixed[0])
			{
				graph.TC(GIC.L);
				graph.TC(GIC.S);
				graph.TC(GIC.P);
				return;
			}
			// Fixed groups are no longer reported as groups, so the core layouter treats them like
			// plain nodes. Without a group provider nothing is replaced.
			if (groupProvider != null)
			{
				graph.LC(GIC.L, new JIC.NonFixedGroupProvider(this, fg2));
			}
		}
		
		/// <summary>
		/// Reverses WD after layout. Contents must be shown before gTree is built, or the moved
		/// groups would have no children.
		/// </summary>
		internal virtual void  XD(FZE graph)
		{
			// show the hidden group contents again
			hider.Q();
			
			// translate the FixedGroups for each n-node
			// to the right position
			OIC gTree = new OIC(graph);
			
			// Offsets come from offsetMap, filled in WD. A group that was not fixed then would
			// have no offset.
			VisitGroups(gTree, new JIC.FixedGroupMover(this, graph, gTree));
			
			XBE yy = graph.BC();
			
			// reconnect the inter-edges to their original nodes and mark them
			HG it = sourceMap.O().HE();
			while (it.I)
			{
				// The target point is saved before the source is changed back, so the end that
				// stays keeps its coordinates. The target loop below does the same for the source
				// point.
				ABE edge = (ABE) it.Z();
				RY ep1 = graph.YN(edge);
				graph.HE(edge, (KSE) sourceMap.M(edge), edge.G);
				graph.GN(edge, ep1);
				// yy marks every reconnected edge. An edge crossing two fixed groups is in both
				// maps and is marked twice.
				yy.U(edge, true);
			}
			it = targetMap.O().HE();
			while (it.I)
			{
				ABE edge = (ABE) it.Z();
				RY p = graph.ON(edge);
				graph.HE(edge, edge.O, (KSE) targetMap.M(edge));
				graph.WN(edge, p);
				yy.U(edge, true);
			}
			
			// In this mode the paths of all marked edges are reset.
			if (interEdgeMode == ResetPathMode)
			{
				YBE cursor = graph.ZS();
				while (cursor.O)
				{
					ABE otherEdge = cursor.PE;
					if (yy.M(otherEdge))
					{
						EJE.G(graph, otherEdge);
					}
					cursor.G();
				}
			}
			else if (interEdgeMode == RouteMode)
			{
				// yy is put under YT for the router only. The old provider is restored, or the key
				// removed, so the graph keeps its own data.
				OBE oldInterEdges = graph.RE(YT);
				graph.LC(YT, yy);
				CTE.PF(graph);
				if (oldInterEdges != null)
					graph.LC(YT, oldInterEdges);
				else
					graph.TC(YT);
			}
			else if (interEdgeMode == CenterPortsMode)
			{
				// Source ports of reconnected edges go back to RY.L unless the port constraint for
				// that edge says otherwise (see NTE).
				OBE sourceConstraints = graph.RE(VHE.S);
				it = sourceMap.O().HE();
				while (it.I)
				{
					ABE edge = (ABE) it.Z();
					if (!NTE(edge, sourceConstraints))
					{
						graph.HN(edge, RY.L);
					}
				}
				OBE targetConstraints = graph.RE(VHE.P);
				it = targetMap.O().HE();
				while (it.I)
				{
					ABE edge = (ABE) it.Z();
					if (!NTE(edge, targetConstraints))
					{
						graph.UN(edge, RY.L);
					}
				}
			}
			
			gTree.W();
			// yy was created on the graph, so it is given back to it here.
			graph.SC(yy);
			hider = null;
			sourceMap = null;
			targetMap = null;
			offsetMap = null;
		}
		
		/// <summary>
		/// Returns true only when portConstraints holds an RHE for the edge and that RHE's D flag
		/// is set. A missing provider or any other value gives false.
		/// </summary>
		internal virtual bool NTE(ABE edge, OBE portConstraints)
		{
			if (portConstraints == null)
				return false;
			if (!(portConstraints.Q(edge) is RHE))
				return false;
			return ((RHE) portConstraints.Q(edge)).D;
		}
		
		/// <summary>visits the group nodes top-down and passes them to callback </summary>
		private void  VisitGroups(OIC gTree, JIC.INodeVisitor callback)
		{
			VSE stack = new VSE();
			REE it = gTree.Q(gTree.Z).OS();
			
			while (it.O)
			{
				KSE v = it.RE;
				if (gTree.D(v))
				{
					// Node is a group
					stack.M((object) v);
				}
				
				it.G();
			}
			
			while (!stack.G)
			{
				KSE v = (KSE) stack.XS();

				if (callback.F(v))
				{
					callback.V(v);
				}
				else
				{
					REE children = gTree.Q(v).OS();
					children.EE();
					while (children.O)
					{
						KSE child = children.RE;
						if (gTree.D(child))
						{
							stack.EE(child);
						}

						children.W();
					}
				}
			}
		}
		
		/// <summary>visitor interface </summary>
		private interface INodeVisitor
		{
			/// <summary>should v be passed as a leaf to callback? Return false, if not </summary>
			bool F(KSE v);
			
			/// <summary>this node (leaf) shall be visited </summary>
			void  V(KSE v);
		}
		
		/// <summary>
		/// Stands in for a missing UT provider, so every group counts as fixed.
		/// </summary>
		private sealed class AllNodesProvider:PO
		{
			public AllNodesProvider()
			{
			}
			public override System.Object Q(System.Object O)
			{
				return true;
			}
			public override bool M(System.Object O)
			{
				return true;
			}
		}
		
		private sealed class FixedGroupCollector:JIC.INodeVisitor
		{
			public FixedGroupCollector(JIC enclosing_instance, OBE fg, VSE nodes, bool[] allGroupsFixed, OIC gTree, FZE graph)
			{
				InitBlock(enclosing_instance, fg, nodes, allGroupsFixed, gTree, graph);
			}
			private void  InitBlock(JIC enclosing_instance, OBE fg, VSE nodes, bool[] allGroupsFixed, OIC gTree, FZE graph)
			{
				this.e_enclosing_instance = enclosing_instance;
				this.fg = fg;
				this.nodes = nodes;
				this.allGroupsFixed = allGroupsFixed;
				this.gTree = gTree;
				this.graph = graph;
			}
			private JIC e_enclosing_instance;
			public JIC Enclosing_Instance
			{
				get
				{
					return e_enclosing_instance;
				}
				
			}
			private OBE fg;
			private VSE nodes;
			private bool[] allGroupsFixed;
			private OIC gTree;
			private FZE graph;
			/// <summary>
			/// Side effect: an accepted group is recorded in nodes. One rejection clears the shared
			/// allGroupsFixed flag.
			/// </summary>
			public bool F(KSE V)
			{
				if (this.fg.M(V))
				{
					nodes.M((object) V);
					return true;
				}
				else
				{
					allGroupsFixed[0] = false;
					return false;
				}
			}
			
			/// <summary>
			/// Edges that cross the border of V are connected to V itself. Their original end nodes
			/// are kept in targetMap or sourceMap, so XD can undo this.
			/// </summary>
			public void  V(KSE V)
			{
				YBE inEdges = gTree.U(V).DS();
				while (inEdges.O)
				{
					ABE inEdge = inEdges.PE;
					// An edge already ending at V needs no redirect. Only edges ending at a
					// descendant are moved.
					if (inEdge.G != V)
					{
						Enclosing_Instance.targetMap.D(inEdge, inEdge.G);

						// The target point is saved, so only the end node changes, not the drawn
						// point.
						RY p = graph.ON(inEdge);
						graph.HE(inEdge, inEdge.O, V);
						graph.WN(inEdge, p);
					}
					inEdges.G();
				}
				
				YBE outEdges = gTree.O(V).DS();
				while (outEdges.O)
				{
					ABE outEdge = outEdges.PE;
					if (outEdge.O != V)
					{
						Enclosing_Instance.sourceMap.D(outEdge, outEdge.O);

						RY p = graph.YN(outEdge);
						graph.HE(outEdge, V, outEdge.G);
						graph.GN(outEdge, p);
					}
					outEdges.G();
				}
				
				// Offset of the contents' box from the group's corner. Example: contents box at
				// (110,220) and group at (100,200) give (10,20).
				VSE subVertices = gTree.M(V);
				JY totalBox = EJE.PE(graph, subVertices.OS());
				RY q = new RY(totalBox.O - graph.XC(V), totalBox.G - graph.BN(V));
				Enclosing_Instance.offsetMap.D(V, q);
			}
		}
		
		/// <summary>
		/// Reports a node as group only if the original provider does and the node is not fixed.
		/// </summary>
		private sealed class NonFixedGroupProvider:PO
		{
			private readonly OBE _toBeLaidOutNodeDataProvider;
			private readonly OBE _fg;
			private readonly JIC enclosingInstance;
			public NonFixedGroupProvider(JIC enclosingInstance, OBE fg)
			{
				this.enclosingInstance = enclosingInstance;
				this._fg = fg;
				// The original group provider is read here, so WD must save groupProvider before
				// this object is created.
				_toBeLaidOutNodeDataProvider = this.enclosingInstance.groupProvider;
			}
			
			public override System.Object Q(System.Object O)
			{
				return M(O) ? true : false;
			}
			
			public override bool M(System.Object O)
			{
				return _toBeLaidOutNodeDataProvider.M(O) && !_fg.M(O);
			}
		}
		
		private sealed class FixedGroupMover:JIC.INodeVisitor
		{
			public FixedGroupMover(JIC enclosing_instance, FZE graph, OIC gTree)
			{
				InitBlock(enclosing_instance, graph, gTree);
			}
			private void  InitBlock(JIC enclosing_instance, FZE graph, OIC gTree)
			{
				this.e_enclosing_instance = enclosing_instance;
				this.graph = graph;
				this.gTree = gTree;
				OBE normBoundsProvider = graph.RE(UT);
				if (normBoundsProvider == null)
				{
					normBoundsProvider = new FixedGroupMover.AllFixedProvider();
				}
				this.fixedGroups = normBoundsProvider;
			}
			private JIC e_enclosing_instance;
			public JIC Enclosing_Instance
			{
				get
				{
					return e_enclosing_instance;
				}
				
			}
			private OBE fixedGroups;
			private FZE graph;
			private OIC gTree;
			public bool F(KSE V)
			{
				return fixedGroups.M(V);
			}
			
			/// <summary>
			/// Shifts all descendants so their box keeps its stored offset to the moved group.
			/// Example: group at (500,50), offset (10,20) and box at (0,0) move the box by
			/// (510,70).
			/// </summary>
			public void  V(KSE V)
			{
				VSE v = gTree.M(V);
				RY prt = (RY) Enclosing_Instance.offsetMap.M(V);
				JY adjustBox = EJE.PE(graph, v.OS());
				EJE.NE(graph, v.OS(), graph.XC(V) + prt.S - adjustBox.O, graph.BN(V) + prt.P - adjustBox.G);
			}
			private sealed class AllFixedProvider:PO
			{
				public AllFixedProvider()
				{
				}
				/// <summary> Every group counts as fixed.</summary>
				public override object Q(object S)
				{
					return true;
				}

				/// <summary> Every group counts as fixed.</summary>
				public override bool M(object S)
				{
					return true;
				}
			}
		}
	}
}
