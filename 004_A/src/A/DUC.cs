/*
 * DUC lays out a tree graph by building a shape for every subtree from the leaves up and then
 * moving each subtree by its ancestors' offsets from the root down. TK drives one run: it checks
 * the graph with LK, optionally handles group nodes, marks the edges listed by HKE in
 * reversedEdges, and reads per-node placers, port assignments and child comparators from graph
 * data. The per-run fields (JE, subtreeShapes, connectorDirections, the DJC lookups and
 * nodePlacerCache) are set inside TK and released in its finally block, so AKE, IKE, MKE and the
 * other helpers only work during a run. MUC holds a subtree's outline as four border lines plus an
 * origin, a connector point and an optional connector path, and placers merge child outlines into
 * it. LabelAwareBoundsProvider adds node and edge label boxes when group bounds are computed after
 * placement.
 */
namespace A
{
	using System;
	
	using System.Collections;
	
	public class DUC : NO
	{
		/// <summary>
		/// Graph data key whose per-node values TK reads into nodePlacers; GetNodePlacer uses such
		/// a value in place of the defaults.
		/// </summary>
		public static readonly System.Object KR = "y.layout.tree.GenericTreeLayouter.NODE_PLACER_DPKEY";
		/// <summary>
		/// Key read into portAssignments; ZKE returns a node's value under it before falling back
		/// to defaultPortAssignment.
		/// </summary>
		public static readonly System.Object FR = "y.layout.tree.GenericTreeLayouter.PORT_ASSIGNMENT_DPKEY";
		/// <summary>
		/// Key read into childComparators; QKE returns a node's comparator under it, which
		/// PlaceSubtrees uses to sort that node's children.
		/// </summary>
		public static readonly System.Object VR = "y.layout.tree.GenericTreeLayouter.CHILD_COMPARATOR_DPKEY";
		/// <summary>
		/// Key under which TK registers reversedEdges, with every edge returned by HKE set to true;
		/// the finally block removes it again.
		/// </summary>
		internal static readonly System.Object chv = "y.layout.tree.GenericTreeLayouter.EDGE_REVERSED_DPKEY";
		/// <summary>
		/// subtreeShapes maps each node to the MUC computed by IKE; connectorDirections holds the
		/// int direction that a parent's placer assigns to each child in PlaceSubtrees. Both are
		/// created from the graph in TK and handed back in finally.
		/// </summary>
		private IEE subtreeShapes, connectorDirections;
		/// <summary>
		/// Lookups handed to every placer in IKE: the first builds a fresh shape through DKE, the
		/// second returns the shape already stored for a child through AKE.
		/// </summary>
		private OBE initialShapeProvider, subtreeShapeProvider;
		/// <summary>
		/// These are non-null only during TK, which is why ZKE, QKE and GetNodePlacer check them
		/// for null before reading them.
		/// </summary>
		private DJC nodePlacers, portAssignments, childComparators, sourceGroups, targetGroups;
		/// <summary>
		/// Memo of MKE results for one run. Because it also caches the GFC wrapper chosen by
		/// WrapForGroups, groupsByAncestor must be filled before the first MKE call, or the cached
		/// placer would lack group handling.
		/// </summary>
		private IEE nodePlacerCache;
		protected FZE JE;
		private WFC defaultNodePlacer, defaultLeafPlacer;
		private TTE defaultPortAssignment;
		private System.Collections.IComparer defaultChildComparator;
		private bool nodeLabelingEnabled, edgeLabelingEnabled;
		/// <summary>
		/// groupsByAncestor maps a tree node to the VSE of groups whose non-group members all lie
		/// below it; ancestorByGroup maps each such group back to that node.
		/// </summary>
		private IEE groupsByAncestor, ancestorByGroup;
		private OIC grouping;
		private XBE reversedEdges;
		private QX abortHandler;
		private readonly GQE labelHelper;
		/// <summary>
		/// Spacing passed to NVC.S when edge labels are added to a shape in IKE.
		/// </summary>
		private double edgeLabelSpacing = 2;
		/// <summary>
		/// Kept in step with EF by the VKE setter, so EF is always its inverse.
		/// </summary>
		private bool groupingSupported = true;
		
		public DUC() : base()
		{
			defaultLeafPlacer = new NYC();
			initialShapeProvider = new InitialShapeProvider(this);
			subtreeShapeProvider = new SubtreeShapeProvider(this);
			defaultChildComparator = null;
			defaultPortAssignment = new ZHC();
			defaultNodePlacer = new IHC();
			// groupingSupported starts as true, so EF starts as false.
			EF = !VKE;
			// Orientation stage installed as YK with YF switched off.
			AJE orientationLayouter = new AJE();
			orientationLayouter.YF = false;
			YK = orientationLayouter;
			labelHelper = new GQE();
		}
		
		/// <summary>
		/// Lookup handed to placers that maps a node key to a new shape built from its bounds by
		/// DKE.
		/// </summary>
		private sealed class InitialShapeProvider : PO
		{
			private readonly DUC layouter;
			
			public InitialShapeProvider(DUC enclosingInstance)
			{
				layouter = enclosingInstance;
			}
			
			public override object Q(object key)
			{
				KSE node = (KSE) key;
				return layouter.DKE(node);
			}
		}
		
		/// <summary>
		/// Lookup handed to placers that maps a node key to its stored subtree shape; for children
		/// this is the result of the bottom-up pass.
		/// </summary>
		private sealed class SubtreeShapeProvider : PO
		{
			private readonly DUC layouter;
			
			public SubtreeShapeProvider(DUC enclosingInstance)
			{
				layouter = enclosingInstance;
			}
			
			public override object Q(object key)
			{
				return layouter.AKE((KSE) key);
			}
		}
		
		/// <summary>
		/// Bounds provider set on the KZC in TK, so the computed group bounds also cover node and
		/// edge labels.
		/// </summary>
		private sealed class LabelAwareBoundsProvider : BZC
		{
			private readonly DUC layouter;
			private readonly Hashtable movedLabels = new Hashtable();
			
			public LabelAwareBoundsProvider(DUC enclosingInstance)
			{
				layouter = enclosingInstance;
			}
			
			public override JY I(FZE graph, KSE node, VSE nodes)
			{
				// Starts from the box of all nodes and edges as computed by EJE.PE, then widens it
				// with label corners.
				JY result = EJE.PE(graph, graph.IS(), graph.ZS(), false, false, true);
				if (layouter.RPE)
				{
					OBE nodeLabels = graph.RE(JDE.P);
					if (nodeLabels != null)
					{
						REE nc = graph.IS();
						while (nc.O)
						{
							KSE v = nc.RE;
							ZDE[] labels = (ZDE[]) nodeLabels.Q(v);
							if (labels != null)
							{
								for (int labelIndex = 0; labelIndex < labels.Length; labelIndex++)
								{
									ZDE label = labels[labelIndex];
									// For nodes where grouping.D holds, the label is moved once by
									// the node centre. Example: node at (10,20) of size 40x30 has
									// centre offset (30,35), so a label at (-5,-5) moves to
									// (25,30).
									if (layouter.grouping.D(v) && !movedLabels.Contains(label))
									{
										FQE nodeBounds = graph.IC(v);
										label.F(label.V + nodeBounds.R + nodeBounds.F * 0.5, label.I + nodeBounds.K + nodeBounds.V * 0.5);
										movedLabels[label] = true;
									}
									// The top-left and bottom-right corners are both added so that
									// the whole label box is inside the result.
									result.U(label.V, label.I);
									result.U(label.V + label.R, label.I + label.K);
								}
							}
							nc.G();
						}
					}
				}
				
				if (layouter.DM)
				{
					OBE edgeLabels = graph.RE(JDE.S);
					if (edgeLabels != null)
					{
						// Edge label boxes are mapped by orientation and mirroring, swapping width
						// and height for orientations 1 and 3. Example: a label at (0,0) of size
						// 10x4 has centre (5,2); unmirrored orientation 1 adds (-4,0) and (0,10).
						bool mirrored = IsOrientationMirrored(graph);
						sbyte orientation = GetOrientation(graph);
						YBE ec = graph.ZS();
						while (ec.O)
						{
							ABE edge = ec.PE;
							ZDE[] labels = (ZDE[]) edgeLabels.Q(edge);
							if (labels != null)
							{
								for (int labelIndex = 0; labelIndex < labels.Length; labelIndex++)
								{
									ZDE label = labels[labelIndex];
									double halfWidth = label.R * 0.5;
									double halfHeight = label.K * 0.5;
									double centerX = label.V + halfWidth;
									double centerY = label.I + halfHeight;
									if (!mirrored)
									{
										switch (orientation)
										{
											
											case 0:  result.U(centerX - halfWidth, centerY - halfHeight); result.U(centerX + halfWidth, centerY + halfHeight); break;
											
											case 1:  result.U(- centerY - halfHeight, centerX - halfWidth); result.U(- centerY + halfHeight, centerX + halfWidth); break;
											
											case 2:  result.U(- centerX - halfWidth, - centerY - halfHeight); result.U(- centerX + halfWidth, - centerY + halfHeight); break;
											
											case 3:  result.U(centerY - halfHeight, - centerX - halfWidth); result.U(centerY + halfHeight, - centerX + halfWidth); break;
											}
									}
									else
									{
										switch (orientation)
										{
											
											case 0:  result.U(- centerX - halfWidth, centerY - halfHeight); result.U(- centerX + halfWidth, centerY + halfHeight); break;
											
											case 1:  result.U(centerY - halfHeight, centerX - halfWidth); result.U(centerY + halfHeight, centerX + halfWidth); break;
											
											case 2:  result.U(centerX - halfWidth, - centerY - halfHeight); result.U(centerX + halfWidth, - centerY + halfHeight); break;
											
											case 3:  result.U(- centerY - halfHeight, - centerX - halfWidth); result.U(- centerY + halfHeight, - centerX + halfWidth); break;
											}
									}
								}
							}
							ec.G();
						}
					}
				}
				
				// The widened box is passed to the base D together with the original arguments.
				return D(graph, node, nodes, result);
			}
			
			/// <summary>
			/// Reads the AJE stored for the whole graph under the partition orientation key and
			/// returns its MW; returns 0 when that key has no data.
			/// </summary>
			internal sbyte GetOrientation(zaldaNia.jalsaTro.Algorithms.Graph graph)
			{
				OBE d = graph.RE("PARTITION_ORIENTATION_DPKEY");
				if (d != null)
				{
					AJE result = (AJE) d.Q(graph);
					return (sbyte) result.MW;
				}
				return 0;
			}
			
			/// <summary>
			/// Returns whether the stored AJE reports its own MW orientation as mirrored via JW;
			/// returns false when the key has no data.
			/// </summary>
			internal bool IsOrientationMirrored(zaldaNia.jalsaTro.Algorithms.Graph graph)
			{
				OBE d = graph.RE("PARTITION_ORIENTATION_DPKEY");
				if (d != null)
				{
					AJE result = (AJE) d.Q(graph);
					return result.JW(result.MW);
				}
				return false;
			}
		}
		
		/// <summary>
		/// Setting this also sets EF to the opposite value.
		/// </summary>
		public virtual bool VKE
		{
			set
			{
				groupingSupported = value;
				EF = !value;
			}
			
			get
			{
				return groupingSupported;
			}
			
		}
		/// <summary>
		/// Tree test used by TK, honouring the current grouping setting.
		/// </summary>
		public override bool LK(FZE graph)
		{
			return S(graph, VKE);
		}
		internal virtual GQE FKE()
		{
			return labelHelper;
		}
		
		/// <summary>
		/// Returns false for a null graph. When grouping applies, S first collects every parent id
		/// used by any node, then passes each group node whose own id is among them, meaning a
		/// group with members, to the KDC. The tree test runs while those nodes are handed over,
		/// and Q is called before returning. Empty group nodes are not passed and take part in the
		/// test.
		/// </summary>
		internal static bool S(FZE graph, bool supportGrouping)
		{
			if (graph == null)
			{
				return false;
			}
			else
			{
				KDC groupHider = null;
				if (supportGrouping)
				{
					if (OIC.EE(graph))
					{
						groupHider = new KDC(graph);
						OBE parentIds = graph.RE(GIC.P);
						IAC usedParentIds = new IAC();
						REE nc = graph.IS();
						while (nc.O)
						{
							usedParentIds.M(parentIds.Q(nc.RE));
							nc.G();
						}
						
						OBE nodeIds = graph.RE(GIC.S);
						OBE groupNodes = graph.RE(GIC.L);
						REE currentNode = graph.IS();
						while (currentNode.O)
						{
							KSE node = currentNode.RE;
							if (groupNodes.M(node) && usedParentIds.Contains(nodeIds.Q(node)))
							{
								groupHider.J(node);
							}
							currentNode.G();
						}
					}
				}
				
				bool isTree = PCE.F(graph);
				if (groupHider != null)
				{
					groupHider.Q();
				}
				return isTree;
			}
		}
		
		/// <summary>
		/// Walks the grouping hierarchy from the children of its root Z; only nodes for which J
		/// holds are kept, and only their children are queued, so the walk stops at non-group
		/// nodes.
		/// </summary>
		private VSE GetGroupNodes(OIC groupingInfo)
		{
			VSE result = new VSE();
			VSE pending = groupingInfo.Q(groupingInfo.Z);
			while (!pending.G)
			{
				KSE node = pending.XS();
				if (groupingInfo.J(node))
				{
					result.M(node);
					pending.D((DES) groupingInfo.Q(node));
				}
			}
			result.WE();
			return result;
		}
		
		public override void TK(FZE graph)
		{
			// Any graph that fails LK causes InvalidGraphStructureException instead of a layout.
			if (LK(graph))
			{
				// IKE calls O on this handler for every subtree it builds.
				this.abortHandler = QX.EE(graph);
				// Grouping is used only when the graph carries grouping data and VKE is enabled.
				bool grouped = OIC.EE(graph) && this.groupingSupported;
				this.grouping = null;
				VSE groupNodes = null;
				KDC groupHider = null;
				if (grouped)
				{
					this.grouping = new OIC(graph);
					groupNodes = this.GetGroupNodes(this.grouping);
					groupHider = new KDC(graph);
					groupHider.J(groupNodes);
				}
				// When graph.CS holds and group nodes exist, the KDC and the grouping are undone
				// and the method returns before any placement.
				if (grouped && graph.CS && !groupNodes.G)
				{
					groupHider.Q();
					this.grouping.W();
					this.grouping = null;
					return;
				}
				
				// From here on every per-run field is set, and the finally block below resets each
				// of them, even if placement throws.
				this.JE = graph;
				this.subtreeShapes = graph.XS();
				this.connectorDirections = graph.XS();
				try
				{
					this.nodePlacers = DJC.IE(graph, KR);
					this.portAssignments = DJC.IE(graph, FR);
					this.childComparators = DJC.IE(graph, VR);
					this.nodePlacerCache = TJC.L();
					this.sourceGroups = DJC.AE(graph, VHE.S);
					this.targetGroups = DJC.AE(graph, VHE.P);
					// HKE applies UE to the edges that PCE.M lists. The same list is given to JG
					// here and again after placement, and every edge in it is flagged true in
					// reversedEdges.
					UBE layout = HKE();
					this.JG(layout);
					this.reversedEdges = graph.BC();
					graph.LC(chv, this.reversedEdges);
					YBE en = layout.DS();
					while (en.O)
					{
						ABE edge = en.PE;
						this.reversedEdges.H(edge, true);
						en.G();
					}
					
					KSE root = PCE.Q(graph);
					if (grouped)
					{
						// Depths from the root feed GetCommonAncestor. Each group with at least
						// one non-group member is tied to the common ancestor of those members;
						// groups without such members get no entry.
						IEE depths = this.GetNodeDepths(graph, root);
						this.groupsByAncestor = graph.XS();
						this.ancestorByGroup = graph.XS();
						REE groupCursor = groupNodes.OS();
						while (groupCursor.O)
						{
							KSE groupNode = groupCursor.RE;
							VSE children = this.GetNonGroupChildren(groupNode, this.grouping);
							if (!children.G)
							{
								KSE ancestor = DUC.GetCommonAncestor(root, children, depths);
								this.ancestorByGroup.H(groupNode, ancestor);
								if (this.groupsByAncestor.Q(ancestor) != null)
								{
									VSE groupsAtAncestor = (VSE) this.groupsByAncestor.Q(ancestor);
									groupsAtAncestor.M(groupNode);
								}
								else
								{
									VSE groupsAtAncestor = new VSE(groupNode);
									this.groupsByAncestor.H(ancestor, groupsAtAncestor);
								}
							}
							groupCursor.G();
						}
					}
					
					// Must follow the grouping maps, because CollectProcessors calls MKE, which
					// caches each node's possibly group-wrapped placer.
					DBE processors = this.CollectProcessors(root, graph);
					if (grouped && !groupNodes.G && graph.RE(CYC.P) != null)
					{
						this.AdjustGroupInsets(groupNodes);
					}
					// Order: shapes are placed, then the processors finish (after label positions
					// are restored), then JG runs a second time over the same edges and IHE runs
					// on the graph.
					this.PlaceSubtrees(root);
					this.FinishProcessors(graph, processors);
					this.JG(layout);
					new IHE().PF(graph);
					// The KDC is undone and set to null here, and the grouping maps are handed
					// back and set to null, so the finally block skips them.
					if (grouped)
					{
						groupHider.Q();
						groupHider = null;
						KZC tg = new KZC(KZC.GT);
						tg.MTE = false;
						tg.NM = new LabelAwareBoundsProvider(this);
						tg.PF(graph);
						graph.EC(this.groupsByAncestor);
						graph.EC(this.ancestorByGroup);
						this.groupsByAncestor = null;
						this.ancestorByGroup = null;
						this.grouping.W();
						
						this.grouping = null;
					}
				}
				finally
				{
					this.portAssignments.FE();
					this.portAssignments = null;
					this.nodePlacers.FE();
					this.nodePlacers = null;
					this.sourceGroups.FE();
					this.sourceGroups = null;
					this.targetGroups.FE();
					this.targetGroups = null;
					this.childComparators.FE();
					this.childComparators = null;
					if (this.reversedEdges != null)
					{
						graph.TC(chv);
						graph.SC(this.reversedEdges);
						this.reversedEdges = null;
					}
					JE.EC(connectorDirections);
					JE.EC(subtreeShapes);
					this.connectorDirections = null;
					this.subtreeShapes = null;
					JE = null;
					if (groupHider != null)
					{
						groupHider.Q();
					}
					if (this.groupsByAncestor != null)
					{
						graph.EC(this.groupsByAncestor);
						this.groupsByAncestor = null;
					}
					if (this.ancestorByGroup != null)
					{
						graph.EC(this.ancestorByGroup);
						this.ancestorByGroup = null;
					}
					if (this.grouping != null)
					{
						this.grouping.W();
						this.grouping = null;
					}
				}
			}
			else
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
		}
		/// <summary>
		/// For every group that has insets or a spacing other than CJE.P, the top inset plus
		/// spacing.L is added to its members with the lowest layer value T(), and the bottom inset
		/// plus spacing.R to those with the highest. Ties all receive the value, one child can get
		/// both, and sums accumulate across groups. Example: a child in the lowest layer of two
		/// groups, each with top inset 5 and spacing.L 0, gets 10. Afterwards each node with a
		/// callback whose placer is a CYC, after a GFC is unwrapped via S, receives its totals.
		/// </summary>
		private void  AdjustGroupInsets(VSE groupNodes)
		{
			OBE layoutCallbacks = this.JE.RE(CYC.P);
			OBE groupInsets = this.JE.RE(GIC.T);
			if (layoutCallbacks != null && groupInsets != null)
			{
				IEE topInsets = TJC.S(new double[this.JE.BS]);
				IEE bottomInsets = TJC.S(new double[this.JE.BS]);
				REE nc = groupNodes.OS();
				while (nc.O)
				{
					KSE groupNode = nc.RE;
					MY insets = MAC.S(groupInsets.Q(groupNode));
					CJE spacing = CJE.Z(this.JE, groupNode);
					if (insets != null || !CJE.P.Equals(spacing))
					{
						int minLayer = System.Int32.MaxValue;
						int maxLayer = System.Int32.MinValue;
						VSE minLayerNodes = new VSE();
						VSE maxLayerNodes = new VSE();
						VSE children = this.GetNonGroupChildren(groupNode, this.grouping);
						REE childCursor = children.OS();
						while (childCursor.O)
						{
							KSE child = childCursor.RE;
							CYC.SYC callback = (CYC.SYC) layoutCallbacks.Q(child);
							if (callback != null)
							{
								if (callback.T() >= maxLayer)
								{
									if (callback.T() > maxLayer)
									{
										maxLayer = callback.T();
										maxLayerNodes.Clear();
									}
									maxLayerNodes.M(child);
								}
								if (callback.T() <= minLayer)
								{
									if (callback.T() < minLayer)
									{
										minLayer = callback.T();
										minLayerNodes.Clear();
									}
									minLayerNodes.M(child);
								}
							}
							childCursor.G();
						}
						
						REE minCursor = minLayerNodes.OS();
						while (minCursor.O)
						{
							KSE v = minCursor.RE;
							double current = topInsets.D(v);
							double inset = insets != null ? insets.S : 0;
							topInsets.O(v, current + inset + spacing.L);
							minCursor.G();
						}
						
						REE maxCursor = maxLayerNodes.OS();
						while (maxCursor.O)
						{
							KSE v = maxCursor.RE;
							double current = bottomInsets.D(v);
							double inset = insets != null ? insets.L : 0;
							bottomInsets.O(v, current + inset + spacing.R);
							maxCursor.G();
						}
					}
					nc.G();
				}
				
				REE allNodes = this.JE.IS();
				while (allNodes.O)
				{
					KSE v = allNodes.RE;
					CYC.SYC callback = (CYC.SYC) layoutCallbacks.Q(v);
					if (callback != null)
					{
						WFC placer = MKE(v);
						if (placer is GFC)
						{
							placer = ((GFC) placer).S();
						}
						if (placer is CYC)
						{
							callback.S(v, this, ((CYC) placer).HE, topInsets.D(v), bottomInsets.D(v));
						}
					}
					allNodes.G();
				}
			}
		}
		/// <summary>
		/// MX.S returns the nodes in layers from the root; the layer index k is stored as each
		/// node's depth.
		/// </summary>
		private IEE GetNodeDepths(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE root)
		{
			IEE result = TJC.S(new int[graph.BS]);
			VSE[] nodeLists = MX.S(graph, new VSE(root));
			int k;
			for (k = 0; k < nodeLists.Length; k++)
			{
				REE nLIterator = nodeLists[k].OS();
				while (nLIterator.O)
				{
					result.G(nLIterator.RE, k);
					nLIterator.G();
				}
			}
			
			return result;
		}
		/// <summary>
		/// Lifts the deeper node through IE.O until both depths are equal, then lifts both together
		/// until they meet. Example: with depth(a)=1 and depth(b)=3, b is lifted twice before the
		/// joint lifting starts.
		/// </summary>
		private static KSE GetCommonAncestor(KSE first, KSE second, IEE depths)
		{
			if (first == second)
			{
				return first;
			}
			
			KSE a = first;
			KSE b = second;
			while (depths.J(a) < depths.J(b))
			{
				b = b.IE.O;
			}
			while (depths.J(a) > depths.J(b))
			{
				a = a.IE.O;
			}
			while (a != b)
			{
				a = a.IE.O;
				b = b.IE.O;
			}
			return a;
		}
		/// <summary>
		/// Folds the pairwise ancestor over all nodes and stops early at the root, since nothing
		/// lies above it. It needs a non-empty list, which TK ensures by checking children.G.
		/// </summary>
		private static KSE GetCommonAncestor(KSE root, VSE nodes, IEE depths)
		{
			KSE result = nodes.GS();
			REE nc = nodes.OS();
			while (nc.O)
			{
				KSE v = nc.RE;
				result = DUC.GetCommonAncestor(result, v, depths);
				if (result == root)
				{
					return root;
				}
				nc.G();
			}
			
			return result;
		}
		/// <summary>
		/// Members of the group, as given by grouping.M, that are not group nodes themselves.
		/// </summary>
		private VSE GetNonGroupChildren(KSE groupNode, OIC groupingInfo)
		{
			VSE modelNodes = groupingInfo.M(groupNode);
			VSE result = new VSE();
			REE nc = modelNodes.OS();
			while (nc.O)
			{
				KSE child = nc.RE;
				if (!groupingInfo.J(child))
				{
					result.M(child);
				}
				nc.G();
			}
			
			return result;
		}
		/// <summary>
		/// JKE puts every node after all of its children, with the root last. The first loop goes
		/// root-first: it sorts children and lets each placer set its children's connector
		/// directions. The second loop goes leaves-first: it builds each node's shape and records
		/// in L/T how far each child was moved. The third loop goes root-first again and adds each
		/// parent's total offset to its children.
		/// </summary>
		private void  PlaceSubtrees(KSE root)
		{
			KSE[] nodes = JKE(root);
			for (int i = nodes.Length - 1; i >= 0; i--)
			{
				KSE node = nodes[i];
				if (node.VE > 0)
				{
					System.Collections.IComparer comparator = this.QKE(node);
					if (comparator != null)
					{
						node.BS(comparator);
					}
					this.MKE(node).KE(node, this.connectorDirections);
				}
			}
			for (int i = 0; i < nodes.Length; i++)
			{
				KSE node = nodes[i];
				this.StoreChildOrigins(node);
				DUC.MUC nodeShape = this.IKE(node);
				this.subtreeShapes.H(node, nodeShape);
				this.ComputeChildOffsets(node);
			}
			for (int treeDepth = nodes.Length - 1; treeDepth >= 0; treeDepth--)
			{
				double parentDeltaXSum = 0;
				double parentDeltaYSum = 0;
				KSE claimNode = nodes[treeDepth];
				if (claimNode != root)
				{
					KSE parentNode = claimNode.IE.O;
					DUC.MUC parentShape = this.AKE(parentNode);
					parentDeltaXSum = parentShape.L;
					parentDeltaYSum = parentShape.T;
				}
				DUC.MUC childShape = this.AKE(claimNode);
				childShape.L += parentDeltaXSum;
				childShape.T += parentDeltaYSum;
				// Example: a child moved 10 right during its parent's placement (L=10), and the
				// parent's own total is 5, so the child's L becomes 15. Its shape moves 5 more,
				// and the bends of its outgoing edges move by 15.
				this.MoveSubtree(claimNode, parentDeltaXSum, parentDeltaYSum);
			}
		}
		/// <summary>
		/// Breadth-first walk from the root along out-edges; each node's placer may return a
		/// processor, which gets the three data maps and is kept in visit order. The MKE calls here
		/// fill nodePlacerCache.
		/// </summary>
		private DBE CollectProcessors(KSE root, FZE graph)
		{
			MBE processors = new MBE();
			MBE queue = new MBE();
			queue.M(root);
			while (!queue.G)
			{
				KSE node = (KSE) queue.NE();
				FHC processor = MKE(node).LE(this, graph, node);
				if (processor != null)
				{
					processor.Z(nodePlacers.PE, portAssignments.PE, childComparators.PE);
					processors.V(processor);
				}
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					queue.M(edge.G);
				}
			}
			return processors;
		}
		private void  FinishProcessors(FZE graph, DBE processors)
		{
			// Label positions are restored before any processor runs its Q, and processors then
			// run in the order they were collected.
			this.RestoreLabelPositions(graph);
			HG cursor = processors.HE();
			while (cursor.I)
			{
				FHC processor = (FHC) cursor.Z();
				if (processor != null)
				{
					processor.Q();
				}
			}
		}
		/// <summary>
		/// Adds each node's centre to the coordinates of its labels, and the target node's top-left
		/// corner to the coordinates of each edge label before passing the label to labelHelper.F.
		/// Example: node at (10,20) of size 40x30 moves a label at (-5,-5) to (25,30).
		/// </summary>
		private void  RestoreLabelPositions(FZE graph)
		{
			OBE nodeLabels = graph.RE(JDE.P);
			if (nodeLabels != null)
			{
				REE nc = graph.IS();
				while (nc.O)
				{
					KSE node = nc.RE;
					FQE nodeBounds = graph.IC(node);
					ZDE[] labels = (ZDE[]) nodeLabels.Q(node);
					if (labels != null)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							ZDE label = labels[i];
							double centerX = nodeBounds.R + nodeBounds.F * 0.5;
							double centerY = nodeBounds.K + nodeBounds.V * 0.5;
							label.F(label.V + centerX, label.I + centerY);
						}
					}
					nc.G();
				}
			}
			
			OBE edgeLabels = graph.RE(JDE.S);
			if (edgeLabels != null)
			{
				YBE ec = graph.ZS();
				while (ec.O)
				{
					ABE edge = ec.PE;
					FQE targetBounds = graph.IC(edge.G);
					ZDE[] labels = (ZDE[]) edgeLabels.Q(edge);
					if (labels != null)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							ZDE label = labels[i];
							double labelX = label.V;
							double labelY = label.I;
							label.F(labelX + targetBounds.R, labelY + targetBounds.K);
							labelHelper.F(graph, label);
						}
					}
					ec.G();
				}
			}
		}
		/// <summary>
		/// Called before the node's shape is built: each child's current origin is saved into its
		/// L/T.
		/// </summary>
		private void  StoreChildOrigins(KSE node)
		{
			ABE edge = node.AE;
			while (edge != null)
			{
				KSE child = edge.G;
				DUC.MUC childShape = AKE(child);
				childShape.L = childShape.VE;
				childShape.T = childShape.AE;
				edge = edge.SE;
			}
		}
		/// <summary>
		/// Called after the shape is built: L/T become the distance each child moved. Example: an
		/// origin x of 40 before and 70 after gives L=30.
		/// </summary>
		private void  ComputeChildOffsets(KSE node)
		{
			ABE edge = node.AE;
			while (edge != null)
			{
				KSE child = edge.G;
				DUC.MUC childShape = AKE(child);
				childShape.L = childShape.VE - childShape.L;
				childShape.T = childShape.AE - childShape.T;
				edge = edge.SE;
			}
		}
		/// <summary>
		/// Outline of a subtree. Sides 0 and 2 span x at the top and bottom y, sides 1 and 3 span y
		/// at the right and left x. L/T first hold a saved origin, then a move, then an accumulated
		/// offset. The connector and the path points are stored relative to the origin, so FE
		/// carries them along.
		/// </summary>
		public sealed class MUC
		{
			private const double AlmostZero = 0.0001;
			private QU[] borderLines;
			internal double L;
			internal double T;
			private double originX;
			private double originY;
			private DBE connectorPath;
			private double connectorX;
			private double connectorY;
			private sbyte direction;
			private KSE node;
			private FQE bounds;
			/// <summary>
			/// A width or height of zero or less becomes 1 and shifts the origin by -0.5; for
			/// example, a zero-size node at (10,10) gets a 1x1 box starting at 9.5. When FE is
			/// positive, the connector comes from JN of the node's IE plus half the size; otherwise
			/// it is (0,0).
			/// </summary>
			internal MUC(KSE treeNode, FQE nodeBounds)
			{
				borderLines = new QU[4];
				node = treeNode;
				bounds = nodeBounds;
				originX = nodeBounds.R;
				originY = nodeBounds.K;
				double width = nodeBounds.F;
				if (width <= 0)
				{
					width = 1;
					originX -= 0.5;
				}
				double height = nodeBounds.V;
				if (height <= 0)
				{
					height = 1;
					originY -= 0.5;
				}
				
				borderLines[0] = new QU(0, width, 0);
				borderLines[0].M(originX);
				borderLines[0].Q(originY);
				borderLines[2] = new QU(0, width, 0);
				borderLines[2].M(originX);
				borderLines[2].Q(originY + height);
				borderLines[1] = new QU(0, height, 0);
				borderLines[1].M(originY);
				borderLines[1].Q(originX + width);
				borderLines[3] = new QU(0, height, 0);
				borderLines[3].M(originY);
				borderLines[3].Q(originX);
				if (treeNode.FE > 0)
				{
					FZE enclosingGraph = (FZE) treeNode.H;
					RY connectorPoint = enclosingGraph.JN(treeNode.IE);
					connectorX = connectorPoint.S + width * 0.5;
					connectorY = connectorPoint.P + height * 0.5;
				}
				else
				{
					connectorX = 0;
					connectorY = 0;
				}
				direction = 1;
			}
			
			public JY.DY D
			{
				get
				{
					return new JY.DY(bounds.R, bounds.K, bounds.F, bounds.V);
				}
				
			}
			/// <summary>
			/// Box spanned by the current outline extents rather than by the node bounds.
			/// </summary>
			public JY J
			{
				get
				{
					double tX = PE;
					double tY = LE;
					return new JY.DY(tX, tY, TE - tX, RE - tY);
				}
				
			}
			/// <summary>
			/// Absolute connector x: the last path point if a path exists, otherwise the connector
			/// itself; U does the same for y.
			/// </summary>
			public double H
			{
				get
				{
					if (connectorPath == null)
						return connectorX + originX;
					return ((RY) connectorPath.NS(connectorPath.Count - 1)).S + originX;
				}
				
			}
			public double U
			{
				get
				{
					if (connectorPath == null)
						return connectorY + originY;
					return ((RY) connectorPath.NS(connectorPath.Count - 1)).P + originY;
				}
				
			}
			/// <summary>
			/// Adds the connector path to the outline as segments from the connector through each
			/// stored point.
			/// </summary>
			public void  O()
			{
				if (connectorPath != null)
				{
					double x = connectorX + originX;
					double y = connectorY + originY;
					for (int i = 0; i < connectorPath.Count; i++)
					{
						RY point = (RY) connectorPath.NS(i);
						SE(x, y, point.S + originX, point.P + originY);
						x = point.S + originX;
						y = point.P + originY;
					}
				}
			}
			/// <summary>
			/// Points are stored relative to the origin, so later FE moves keep them attached to
			/// the shape.
			/// </summary>
			public void  G(double pointX, double pointY)
			{
				if (connectorPath == null)
				{
					connectorPath = new IES(8);
				}
				connectorPath.M(new RY(pointX - originX, pointY - originY));
			}
			/// <summary>
			/// Adds the edge's route to the outline: source point, then each bend, then the target
			/// point.
			/// </summary>
			public void  W(FZE graph, ABE edge)
			{
				NQE bends = graph.ZC(edge);
				RY sourcePoint = graph.YN(edge);
				double x = sourcePoint.S;
				double y = sourcePoint.P;
				for (int i = 0; i < bends.T(); i++)
				{
					RY bend = bends.R(i);
					SE(x, y, bend.S, bend.P);
					x = bend.S;
					y = bend.P;
				}
				RY targetPoint = graph.ON(edge);
				SE(x, y, targetPoint.S, targetPoint.P);
			}
			/// <summary>
			/// Writes the connector path into the given path in reverse order, as absolute
			/// coordinates.
			/// </summary>
			public void  BE(NQE path)
			{
				if (connectorPath != null)
				{
					for (int i = connectorPath.Count - 1; i >= 0; i--)
					{
						RY point = (RY) connectorPath.NS(i);
						path.F(point.S + originX, point.P + originY);
					}
				}
			}
			public LUC EE
			{
				get
				{
					return (LUC) direction;
				}
				
			}
			/// <summary>
			/// Adds one segment to the outline. When both spans exceed 1, the slanted segment
			/// itself is merged into every side. A mainly horizontal or vertical segment is added
			/// exactly along its length and padded by 0.5 across it, and a tiny one is padded in
			/// both directions. Example: (0,0)-(10,0.5) sets side 0 over x 0..10 at y 0 and side 1
			/// over y -0.5..1.0 at x 10.
			/// </summary>
			public void  SE(double x1, double y1, double x2, double y2)
			{
				double minX = x1 < x2 ? x1 : x2;
				double maxX = x1 < x2 ? x2 : x1;
				double yAtMinX = x1 < x2 ? y1 : y2;
				double yAtMaxX = x1 < x2 ? y2 : y1;
				double minY = y1 < y2 ? y1 : y2;
				double maxY = y1 < y2 ? y2 : y1;
				double xAtMinY = y1 < y2 ? x1 : x2;
				double xAtMaxY = y1 < y2 ? x2 : x1;
				if (System.Math.Abs(x1 - x2) > 1.0 && System.Math.Abs(y1 - y2) > 1.0)
				{
					borderLines[0].EE(new QU(minX, maxX, yAtMinX, yAtMaxX));
					borderLines[1].BE(new QU(minY, maxY, xAtMinY, xAtMaxY));
					borderLines[2].BE(new QU(minX, maxX, yAtMinX, yAtMaxX));
					borderLines[3].EE(new QU(minY, maxY, xAtMinY, xAtMaxY));
				}
				else if (System.Math.Abs(x1 - x2) > 1.0)
				{
					borderLines[0].K(minX, maxX, minY);
					borderLines[1].F(minY - 0.5, maxY + 0.5, maxX);
					borderLines[2].F(minX, maxX, maxY);
					borderLines[3].K(minY - 0.5, maxY + 0.5, minX);
				}
				else if (System.Math.Abs(y1 - y2) > 1.0)
				{
					borderLines[0].K(minX - 0.5, maxX + 0.5, minY);
					borderLines[1].F(minY, maxY, maxX);
					borderLines[2].F(minX - 0.5, maxX + 0.5, maxY);
					borderLines[3].K(minY, maxY, minX);
				}
				else
				{
					borderLines[0].K(minX - 0.5, maxX + 0.5, minY);
					borderLines[1].F(minY - 0.5, maxY + 0.5, maxX);
					borderLines[2].F(minX - 0.5, maxX + 0.5, maxY);
					borderLines[3].K(minY - 0.5, maxY + 0.5, minX);
				}
			}
			/// <summary>
			/// Adds a rectangle; a zero width skips the top and bottom sides, a zero height skips
			/// the left and right ones.
			/// </summary>
			public void  CE(double x, double y, double width, double height)
			{
				QU line0 = KE(0);
				QU line1 = KE(1);
				QU line2 = KE(2);
				QU line3 = KE(3);
				if (width > 0)
				{
					line0.K(x, x + width, y);
					line2.F(x, x + width, y + height);
				}
				if (height > 0)
				{
					line1.F(y, y + height, x + width);
					line3.K(y, y + height, x);
				}
			}
			/// <summary>
			/// A shape with OE or GE below AlmostZero is added as its bounding rectangle; otherwise
			/// each polygon edge, including the closing one via the modulo, is added as a segment.
			/// </summary>
			internal void  P(TY shape)
			{
				if (IsAxisAligned(shape))
				{
					AY rb = shape.U;
					CE(rb.KS, rb.FS, rb.HE, rb.UE);
					return ;
				}
				RY[] points = TY.EC(shape);
				for (int i = 0; i < points.Length; i++)
				{
					RY p1 = points[i];
					RY p2 = points[(i + 1) % points.Length];
					SE(p1.S, p1.P, p2.S, p2.P);
				}
			}
			private static bool IsAxisAligned(TY shape)
			{
				return System.Math.Abs(shape.OE) < AlmostZero || System.Math.Abs(shape.GE) < AlmostZero;
			}
			/// <summary>
			/// Merges another outline into this one side by side.
			/// </summary>
			public void  NE(MUC other)
			{
				borderLines[0].EE(other.borderLines[0]);
				borderLines[1].BE(other.borderLines[1]);
				borderLines[2].BE(other.borderLines[2]);
				borderLines[3].EE(other.borderLines[3]);
			}
			/// <summary>
			/// Smallest x over sides 0, 2 and 3; LE, TE and RE give the smallest y, largest x and
			/// largest y in the same way.
			/// </summary>
			public double PE
			{
				get
				{
					return System.Math.Min(borderLines[0].D, System.Math.Min(borderLines[2].D, borderLines[3].H));
				}
				
			}
			public double LE
			{
				get
				{
					return System.Math.Min(borderLines[0].H, System.Math.Min(borderLines[1].D, borderLines[3].D));
				}
				
			}
			public double TE
			{
				get
				{
					return System.Math.Max(borderLines[0].J, System.Math.Max(borderLines[2].J, borderLines[1].U));
				}
				
			}
			public double RE
			{
				get
				{
					return System.Math.Max(borderLines[1].J, System.Math.Max(borderLines[2].U, borderLines[3].J));
				}
				
			}
			/// <summary>
			/// Only indices 0 to 3 exist; anything else throws ArgumentException.
			/// </summary>
			public QU KE(int index)
			{
				if (index < 0)
				{
					throw new System.ArgumentException("Unknown border line index" + index);
				}
				if (index > 3)
				{
					throw new System.ArgumentException("Unknown border line index" + index);
				}
				return borderLines[index];
			}
			/// <summary>
			/// Shifts every side, the origin and the bounds by (dx,dy).
			/// </summary>
			public void  FE(double dx, double dy)
			{
				borderLines[0].M(dx);
				borderLines[0].Q(dy);
				borderLines[1].M(dy);
				borderLines[1].Q(dx);
				borderLines[2].M(dx);
				borderLines[2].Q(dy);
				borderLines[3].M(dy);
				borderLines[3].Q(dx);
				originX += dx;
				originY += dy;
				bounds.I(bounds.R + dx, bounds.K + dy);
			}
			public double VE
			{
				get
				{
					return originX;
				}
				
			}
			public double AE
			{
				get
				{
					return originY;
				}
				
			}
			/// <summary>
			/// Copy built on new VQE bounds, keeping the direction, and then filled by ZE.
			/// </summary>
			public MUC IE(NHC.SHC transform)
			{
				MUC result = new MUC(node, new VQE());
				result.direction = direction;
				this.ZE(result, transform);
				return result;
			}
			/// <summary>
			/// Transforms size, origin and connector. Each side's flip flags come from the signs of
			/// the rows of transform.G(), and its new slot is found by transforming the index i
			/// itself. The path points are transformed one by one.
			/// </summary>
			public void  ZE(MUC target, NHC.SHC transform)
			{
				NHC.CHC size = NHC.CHC.S(bounds.F, bounds.V);
				NHC.CHC transformedSize = size.S(transform);
				target.bounds.Z(transformedSize.P(0), transformedSize.P(1));
				
				NHC.CHC origin = NHC.CHC.S(originX, originY);
				NHC.CHC transformedOrigin = origin.S(transform);
				target.originX = transformedOrigin.P(0);
				target.originY = transformedOrigin.P(1);
				target.bounds.I(transformedOrigin.P(0), transformedOrigin.P(1));
				
				NHC.CHC connector = NHC.CHC.S(connectorX, connectorY);
				NHC.CHC transformedConnector = connector.S(transform);
				target.connectorX = transformedConnector.P(0);
				target.connectorY = transformedConnector.P(1);
				
				QU[] lines = new QU[4];
				
				for (int i = 0; i < borderLines.Length; i++)
				{
					QU thisLine = borderLines[i];
					NHC.SHC matrix = transform.G();
					QU transformedLine;
					if (i == 0 || i == 2)
					{
						NHC.CHC firstRow = matrix.U(0);
						NHC.CHC secondRow = matrix.U(1);
						transformedLine = thisLine.R((secondRow.S() < 0), (firstRow.S() < 0));
					}
					else
					{
						NHC.CHC firstRow = matrix.U(0);
						NHC.CHC secondRow = matrix.U(1);
						transformedLine = thisLine.R((firstRow.S() < 0), (secondRow.S() < 0));
					}
					int index = NHC.CHC.S(i).S(transform).P();
					lines[index] = transformedLine;
				}
				
				target.borderLines = lines;
				
				if (connectorPath != null)
				{
					DBE pPath = new IES();
					HG cIter2 = connectorPath.HE();
					while (cIter2.I)
					{
						RY point = (RY) cIter2.Z();
						
						NHC.CHC r = NHC.CHC.S(point);
						
						NHC.CHC rEnd = r.S(transform);
						
						pPath.M(new RY(rEnd.P(0), rEnd.P(1)));
					}
					
					target.connectorPath = pPath;
				}
			}
			
			internal KSE P()
			{
				return node;
			}
			internal FQE S()
			{
				return bounds;
			}
			public override System.String ToString()
			{
				return "SubtreeShape{x=" + originX + ", y=" + originY + ", dx=" + L + ", dy=" + T + ", borderLines=" + (borderLines != null ? JVC.S(borderLines) : null) + "}";
			}
		}
		
		/// <summary>
		/// Initial shape from the node's bounds, with node labels added when RPE is enabled, and
		/// NVC.S applied when CJE.I holds for the graph.
		/// </summary>
		protected internal virtual DUC.MUC DKE(KSE S)
		{
			FQE nodeSize = JE.IC(S);
			MUC subtreeShape = new MUC(S, nodeSize);
			NVC liftLayoutGraph = new NVC(S, this.JE);
			if (nodeLabelingEnabled)
			{
				liftLayoutGraph.P(subtreeShape);
			}
			if (CJE.I(JE))
			{
				liftLayoutGraph.S(subtreeShape);
			}
			return subtreeShape;
		}
		
		/// <summary>
		/// Returns null for a node whose shape IKE has not stored yet.
		/// </summary>
		protected virtual DUC.MUC AKE(KSE S)
		{
			return (MUC) subtreeShapes.Q(S);
		}
		/// <summary>
		/// Moves the node's shape by the parent's offset, but moves the bends of its outgoing edges
		/// by the node's own accumulated L/T.
		/// </summary>
		private void  MoveSubtree(KSE node, double dx, double dy)
		{
			MUC nodeShape = AKE(node);
			nodeShape.FE(dx, dy);
			ABE edge = node.AE;
			while (edge != null)
			{
				NQE edgePath = JE.ZC(edge);
				int i;
				for (i = 0; i < edgePath.T(); i++)
				{
					RY currentBend = edgePath.R(i);
					edgePath.K(i, currentBend.S + nodeShape.L, currentBend.P + nodeShape.T);
				}
				edge = edge.SE;
			}
		}
		
		/// <summary>
		/// Checks for abort first; the port assignment is applied before the placer builds the
		/// shape from the node's connector direction, and edge labels are added afterwards when DM
		/// is enabled.
		/// </summary>
		protected virtual DUC.MUC IKE(KSE S)
		{
			abortHandler.O();
			TTE f = ZKE(S);
			WFC h = MKE(S);
			f.Q(JE, S);
			MUC nodeShape = h.PE(initialShapeProvider, subtreeShapeProvider, JE, S, (KUC) (sbyte) connectorDirections.J(S));
			if (this.DM)
			{
				NVC nt = new NVC(S, JE);
				nt.S(nodeShape, (sbyte) connectorDirections.J(S), edgeLabelSpacing, FKE());
			}
			return nodeShape;
		}
		protected virtual TTE ZKE(KSE S)
		{
			if (portAssignments != null)
			{
				TTE layoutProvider = (TTE) portAssignments.Q(S);
				if (layoutProvider != null)
				{
					return layoutProvider;
				}
			}
			return defaultPortAssignment;
		}
		protected virtual System.Collections.IComparer QKE(KSE S)
		{
			if (childComparators != null)
			{
				System.Collections.IComparer comparator = (System.Collections.IComparer) childComparators.Q(S);
				if (comparator != null)
				{
					return comparator;
				}
			}
			return defaultChildComparator;
		}
		/// <summary>
		/// First call per node derives and caches the placer; later calls return the same object.
		/// </summary>
		protected virtual WFC MKE(KSE S)
		{
			WFC provider = (WFC) nodePlacerCache.Q(S);
			if (provider != null)
			{
				return provider;
			}
			WFC derived = this.GetNodePlacer(S);
			nodePlacerCache.H(S, derived);
			return derived;
		}
		/// <summary>
		/// Without a registered placer, nodes with VE &gt; 0 get defaultNodePlacer and others get
		/// defaultLeafPlacer; every result goes through WrapForGroups.
		/// </summary>
		private WFC GetNodePlacer(KSE node)
		{
			WFC provider = null;
			if (nodePlacers != null)
			{
				provider = (WFC) nodePlacers.Q(node);
			}
			if (provider == null)
			{
				if (node.VE > 0)
					return this.WrapForGroups(node, defaultNodePlacer);
				return this.WrapForGroups(node, defaultLeafPlacer);
			}
			return this.WrapForGroups(node, provider);
		}
		/// <summary>
		/// Wraps the placer in one GFC per group tied to this node, each wrapping the previous one,
		/// so the last group listed ends up outermost. Returns the placer unchanged when there is
		/// no grouping or no group at this node.
		/// </summary>
		private WFC WrapForGroups(KSE node, WFC placer)
		{
			if (this.grouping != null && this.groupsByAncestor != null)
			{
				if (this.groupsByAncestor.Q(node) != null)
				{
					OBE groupInsets = this.JE.RE(GIC.T);
					VSE groups = (VSE) this.groupsByAncestor.Q(node);
					WFC result = null;
					REE groupCursor = groups.OS();
					while (groupCursor.O)
					{
						KSE groupNode = groupCursor.RE;
						object insetsObject = groupInsets != null ? groupInsets.Q(groupNode) : null;
						MY placementInformation = MAC.S(insetsObject);
						VSE groupChildren = this.grouping.M(groupNode);
						if (result == null)
						{
							result = new GFC(placer, groupNode, groupChildren, this.subtreeShapes, this.ancestorByGroup, placementInformation, this.RPE, this.DM);
						}
						else
						{
							result = new GFC(result, groupNode, groupChildren, this.subtreeShapes, this.ancestorByGroup, placementInformation, this.RPE, this.DM);
						}
						groupCursor.G();
					}
					return result;
				}
			}
			return placer;
		}
		
		/// <summary>
		/// Starts from every node with VE == 0 and adds a parent once all of its children are
		/// taken, so children always come before parents and S comes last. It relies on each node's
		/// U matching its position in JE.VS(), and throws when some node is never reached.
		/// </summary>
		protected virtual KSE[] JKE(KSE S)
		{
			DBE stack = new IES(JE.XE);
			int[] processed = new int[JE.XE];
			KSE[] nodes = JE.VS();
			for (int i = 0; i < nodes.Length; ++i)
			{
				int outdegree = nodes[i].VE;
				processed[i] = outdegree;
				if (outdegree == 0)
					stack.M(nodes[i]);
			}
			
			int nextFreeNode = 0;
			while (!stack.G)
			{
				KSE parent = (KSE) stack.CS(stack.Count - 1);
				if (parent != S)
				{
					KSE grandParent = parent.IE.O;
					if (--processed[grandParent.U] == 0)
						stack.M(grandParent);
				}
				nodes[nextFreeNode++] = parent;
			}
			
			if (nextFreeNode != JE.XE)
				throw new System.Exception("Not all nodes found!");
			return nodes;
		}
		
		/// <summary>
		/// Applies UE to every edge listed by PCE.M and returns that list for later use in TK.
		/// </summary>
		protected virtual UBE HKE()
		{
			UBE layout = PCE.M(this.JE);
			YBE edgeIter = layout.DS();
			while (edgeIter.O)
			{
				this.JE.UE(edgeIter.PE);
				edgeIter.G();
			}
			
			return layout;
		}
		protected virtual GBE UKE
		{
			get
			{
				return (WBE) sourceGroups.KE;
			}
			
		}
		protected virtual GBE YKE
		{
			get
			{
				return (WBE) targetGroups.KE;
			}
			
		}
		/// <summary>
		/// For each listed edge, reads source and target bend data before UE, then stores the
		/// target data in the source-group map and the source data in the target-group map.
		/// </summary>
		protected virtual void JG(UBE S)
		{
			QEE nc = S.LE;
			while (nc != null)
			{
				ABE edge = (ABE) nc.K;
				EJE.U(this.JE.JC(edge));
				RHE sourceBends = RHE.CE(this.JE, edge);
				RHE targetBends = RHE.NE(this.JE, edge);
				this.JE.UE(edge);
				this.UKE.H(edge, targetBends);
				this.YKE.H(edge, sourceBends);
				nc = nc.T();
			}
		}
		public virtual WFC OKE
		{
			set
			{
				defaultNodePlacer = value;
			}
			
			get
			{
				return defaultNodePlacer;
			}
			
		}
		public virtual WFC GKE
		{
			set
			{
				defaultLeafPlacer = value;
			}
			
			get
			{
				return defaultLeafPlacer;
			}
			
		}
		public virtual TTE WKE
		{
			set
			{
				defaultPortAssignment = value;
			}
			
			get
			{
				return defaultPortAssignment;
			}
			
		}
		public virtual System.Collections.IComparer XKE
		{
			set
			{
				defaultChildComparator = value;
			}
			
			get
			{
				return defaultChildComparator;
			}
			
		}
		/// <summary>
		/// Changing node labeling rebuilds the label stage through UpdateLabelLayouter.
		/// </summary>
		public virtual bool RPE
		{
			set
			{
				nodeLabelingEnabled = value;
				UpdateLabelLayouter();
			}
			
			get
			{
				return nodeLabelingEnabled;
			}
			
		}
		
		/// <summary>
		/// When either labeling flag is on, a new HDE is set as QK with both edge flags and the
		/// node flag copied in, and BF is switched on; otherwise BF is switched off.
		/// </summary>
		private void  UpdateLabelLayouter()
		{
			if (edgeLabelingEnabled || nodeLabelingEnabled)
			{
				QK = new HDE();
				EZE element = QK;
				if (element is HDE)
				{
					HDE helt = (HDE) element;
					helt.ZW = edgeLabelingEnabled;
					helt.KW = edgeLabelingEnabled;
					helt.IW = nodeLabelingEnabled;
				}
				else
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				BF = true;
			}
			else
			{
				BF = false;
			}
		}
		public virtual bool DM
		{
			set
			{
				edgeLabelingEnabled = value;
				UpdateLabelLayouter();
			}
			
			get
			{
				return edgeLabelingEnabled;
			}
			
		}
	}
}
