/*
 * Moves nodes and edges that carry a UKE type out of a graph and back in around layering. It also
 * writes per-node layer and position indices into maps registered on the graph, removes bends that
 * lie on a straight line, and checks group layer constraints. The PVE builders sort typed items by
 * F into the S, P, L and T lists of a PVE record and pass them to graph.YE. The later S overloads
 * walk those same lists and call graph.OE on them. When S is non-empty they rerun the layerer's AZ
 * before restoring the T edges. The PVE record is the state these steps share: restored edges are
 * taken out of L and T, and edges whose ends are absent stay for a later call. Nested types supply
 * comparers, map wrappers, type tokens and a WKE helper that creates nodes bound to layers.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public partial class DVE:NO
	{
		// Methods
		private static bool S(KSE node, HVE data, GVE layoutData, OBE typeMap, IEE marks)
		{
			// Decides from the node's type code SE. Code 1 checks its edge Z in typeMap and both
			// ends O and G in marks. Codes 8 and 9 check Q, then Z's type, then the O or the G end
			// of the edge held by cell G. Code 10 checks two consecutive edges, from cell G and
			// its successor, and their ends found through W. Code 15 always gives true, and every
			// other code gives false.
			sbyte type = (sbyte)data.SE;
			if(type == 1)
			{
				ABE edge = data.Z;
				if(typeMap.Q(edge) != null)
				{
					return true;
				}
				// Short-circuits, so G is tested only when the O end is not marked.
				return marks.M(edge.O) || marks.M(edge.G);
			}
			switch(type)
			{
				case 8:
				{
					if(marks.M(data.Q))
					{
						return true;
					}
					if((DVE.UKE)typeMap.Q(data.Z) != null)
					{
						return true;
					}
					return marks.M(((ABE)data.G.K).O);
				}
				case 9:
				{
					if(marks.M(data.Q))
					{
						return true;
					}
					if((DVE.UKE)typeMap.Q(data.Z) != null)
					{
						return true;
					}
					return marks.M(((ABE)data.G.K).G);
				}
				case 10:
				{
					if(typeMap.Q(data.Z) != null)
					{
						return true;
					}
					QEE cell = data.G;
					ABE edge = (ABE)cell.K;
					if((DVE.UKE)typeMap.Q(edge) != null)
					{
						return true;
					}
					if(marks.M(edge.W(node)))
					{
						return true;
					}
					// Precondition: cell G must have a successor, since cell.K is read without a
					// null check.
					cell = cell.T();
					edge = (ABE)cell.K;
					if((DVE.UKE)typeMap.Q(edge) != null)
					{
						return true;
					}
					return marks.M(edge.W(node));
				}
				case 15:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Reinserts the stored nodes into the graph and into their layers and reinserts
		/// the stored edges with cleared bends.
		/// </summary>
		/// <param name="info">the stored nodes and edges</param> 
		/// <param name="marks">receives a mark for each reinserted node</param> 
		/// <param name="graph">the graph</param> 
		/// <param name="layers">the layers</param> 
		/// <param name="layoutData">the layout data of the nodes</param> 
		private void S(DVE.PVE info, GBE marks, FZE graph, WVE layers, GVE layoutData)
		{
			// Nodes for which graph.PS returns true are skipped entirely, so they are neither
			// added to a layer again nor marked.
			for(int i = 0; i < info.P.Count; i++)
			{
				KSE node = (KSE)(info.P.NS(i));
				if(!graph.PS(node))
				{
					graph.OE(node);
					// The layer is chosen by the M index kept in the node's layout data, so that
					// data must outlive the removal.
					layers.R(layoutData.T(node).M).I(node);
					marks.U(node, true);
				}
			}
			// Unlike the node loop, T edges get no PS check before OE.
			for(int j = 0; j < info.T.Count; j++)
			{
				ABE edge = (ABE)(info.T.NS(j));
				graph.OE(edge);
				graph.ZC(edge).V();
			}
		}

		/// <summary> Stores for each node of a regular layer the index of that layer
		/// among the regular layers.
		/// </summary>
		/// <param name="graph">the graph to work on
		/// </param>
		protected virtual void AY(FZE graph, WVE layers)
		{
			// The target map comes from graph.RE(NC); when there is no such map, nothing is
			// written.
			OBE layerMap = graph.RE(NC);
			if(layerMap != null)
			{
				// A GBE map receives the index through G; any other map is only read, and the
				// index goes into a BAE value it holds, so nodes without one are left unchanged.
				bool isGraphMap = (layerMap is GBE);
				int layerIndex = 0;
				for(int i = 0; i < layers.V(); i++)
				{
					XVE layer = layers.R(i);
					// Layers whose M is ORE.L or ORE.T are skipped and do not advance layerIndex.
					// For example, layers of kind normal, ORE.L, normal give their nodes 0 and 1.
					if(layer.M == ORE.L || layer.M == ORE.T)
					{
						continue;
					}
					for(QEE cell = layer.Q.LE; cell != null; cell = cell.T())
					{
						KSE node = (KSE)cell.K;
						if(isGraphMap)
						{
							((GBE)layerMap).G(node, layerIndex);
						}
						else
						{
							object value = layerMap.Q(node);
							if(value is BAE)
							{
								((BAE)value).L = layerIndex;
							}
						}
					}
					layerIndex++;
				}
			}
		}

		/// <summary> Stores for each normal node of a regular layer its position
		/// among the normal nodes of that layer.
		/// </summary>
		/// <param name="graph">the graph to work on
		/// </param>
		protected virtual void IY(FZE graph, WVE layers, GVE layoutData)
		{
			OBE positionMap = graph.RE(PC);
			if(positionMap != null)
			{
				bool isGraphMap = (positionMap is GBE);
				for(int i = 0; i < layers.V(); i++)
				{
					XVE layer = layers.R(i);
					if(layer.M == ORE.L || layer.M == ORE.T)
					{
						continue;
					}
					// Position restarts at 0 in each layer.
					int position = 0;
					for(QEE cell = layer.Q.LE; cell != null; cell = cell.T())
					{
						KSE node = (KSE)cell.K;
						HVE data = layoutData.T(node);
						// Only nodes with SE code 0 are numbered; the others neither get a value
						// nor advance position. For example, codes 0, 5, 0 give positions 0 and 1.
						if(((sbyte)data.SE) != 0)
						{
							continue;
						}
						if(isGraphMap)
						{
							((GBE)positionMap).G(node, position);
							position++;
						}
						else
						{
							// Here position advances only when a BAE value was found, so nodes
							// without one leave no gap.
							object value = positionMap.Q(node);
							if(value is BAE)
							{
								((BAE)value).L = position;
								position++;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sorts every unfiltered node with a UKE type into S when F is 0 or into P when F is 1;
		/// other codes are not stored. S nodes hand all their edges to L before being passed to YE
		/// themselves. P nodes stay, but their edges outside excludedEdges go to T. A final pass
		/// stores the remaining typed edges that are not excluded, in T when F is 1 and in L
		/// otherwise. With a null typeMap an empty PVE is returned.
		/// </summary>
		private DVE.PVE S(FZE graph, OBE typeMap, VKE filter, OBE excludedEdges)
		{
			DVE.PVE info = new DVE.PVE();
			if(typeMap != null)
			{
				for(REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					// A node for which filter.RS is true is ignored even if it has a type.
					if(filter != null && filter.RS(node))
					{
						continue;
					}
					DVE.UKE type = (DVE.UKE)typeMap.Q(node);
					if(type == null)
					{
						continue;
					}
					if(type.F == 0)
					{
						info.S.M(node);
					}
					else if(type.F == 1)
					{
						info.P.M(node);
					}
				}
				for(int i = 0; i < info.S.Count; i++)
				{
					KSE node = (KSE)(info.S.NS(i));
					for(YBE edges = node.ME(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						info.L.M(edge);
						graph.YE(edge);
					}
					graph.YE(node);
				}
				for(int i = 0; i < info.P.Count; i++)
				{
					KSE node = (KSE)(info.P.NS(i));
					for(YBE edges = node.ME(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						// excludedEdges is read without a null check, so callers must pass a map
						// whenever typeMap is non-null and P nodes or typed edges exist.
						if(!excludedEdges.M(edge))
						{
							info.T.M(edge);
							graph.YE(edge);
						}
					}
				}
				for(YBE edges = graph.ZS(); edges.O; edges.G())
				{
					ABE edge = edges.PE;
					DVE.UKE type = (DVE.UKE)typeMap.Q(edge);
					if(!excludedEdges.M(edge) && type != null)
					{
						if(type.F == 1)
						{
							info.T.M(edge);
						}
						else
						{
							// Every edge code other than 1 lands in L here, 0 included.
							info.L.M(edge);
						}
						graph.YE(edge);
					}
				}
			}
			return info;
		}

		/// <summary>
		/// Hides the nodes and edges marked in the given map and stores them.
		/// </summary>
		/// <param name="graph">the graph</param> 
		/// <param name="typeMap">the types of the nodes and edges</param> 
		internal DVE.PVE P(FZE graph, OBE typeMap)
		{
			// Handles only code 0 nodes, which go to S with their edges in L, plus typed edges
			// whose F is not 1, which also go to L. Items with F equal to 1 stay in the graph, so
			// P and T stay empty.
			DVE.PVE info = new DVE.PVE();
			if(typeMap != null)
			{
				for(REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					DVE.UKE type = (DVE.UKE)typeMap.Q(node);
					if(type != null && type.F == 0)
					{
						info.S.M(node);
					}
				}
				for(int i = 0; i < info.S.Count; i++)
				{
					KSE node = (KSE)(info.S.NS(i));
					for(YBE edges = node.ME(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						info.L.M(edge);
						graph.YE(edge);
					}
					graph.YE(node);
				}
				for(YBE edges = graph.ZS(); edges.O; edges.G())
				{
					ABE edge = edges.PE;
					DVE.UKE type = (DVE.UKE)typeMap.Q(edge);
					if(type != null && type.F != 1)
					{
						info.L.M(edge);
						graph.YE(edge);
					}
				}
			}
			return info;
		}

		/// <summary>
		/// Passes every S node to OE and marks it. Each L edge whose two ends pass graph.PS goes to
		/// OE and is removed from L. If S was non-empty the layerer reruns AZ. T edges are then
		/// handled like L edges. Edges with a missing end remain in their list.
		/// </summary>
		internal void S(RNE layerer, FZE graph, WVE layers, GVE layoutData, DVE.PVE info, GBE marks, IEE nodeData)
		{
			HG nodes = info.S.HE();
			while(nodes.I)
			{
				KSE node = (KSE)(nodes.Z());
				graph.OE(node);
				marks.U(node, true);
			}
			int j = 0;
			while(j < info.L.Count)
			{
				ABE edge = (ABE)(info.L.NS(j));
				// Null entries are skipped but kept. j stays put after CS(j) so the entry shifted
				// into slot j is read next: with L = [a, b] and both restorable, a is removed at
				// j=0 and b is then read at j=0.
				if(edge != null && graph.PS(edge.O) && graph.PS(edge.G))
				{
					graph.OE(edge);
					info.L.CS(j);
				}
				else
				{
					j++;
				}
			}
			if(info.S.Count > 0)
			{
				// An NRE layerer first receives nodeData through NU; other layerers go straight to
				// AZ.
				if(layerer is NRE)
				{
					(layerer as NRE).NU(nodeData);
				}
				layerer.AZ(graph, layers, layoutData);
			}
			// T edges are restored only after AZ, so the layering run sees S nodes and L edges but
			// no T edges.
			int i = 0;
			while(i < info.T.Count)
			{
				ABE edge = (ABE)(info.T.NS(i));
				if(graph.PS(edge.O) && graph.PS(edge.G))
				{
					graph.OE(edge);
					info.T.CS(i);
				}
				else
				{
					i++;
				}
			}
		}

		/// <summary>
		/// Same sequence as the overload above, but only S nodes for which hierarchy.I returns
		/// groupNode are passed to OE and marked. AZ still runs whenever S is non-empty, and there
		/// is no NRE step.
		/// </summary>
		internal void S(RNE layerer, FZE graph, WVE layers, GVE layoutData, DVE.PVE info, GBE marks, OIC hierarchy, KSE groupNode)
		{
			HG nodes = info.S.HE();
			while(nodes.I)
			{
				KSE node = (KSE)(nodes.Z());
				if(hierarchy.I(node) == groupNode)
				{
					graph.OE(node);
					marks.U(node, true);
				}
			}
			int j = 0;
			while(j < info.L.Count)
			{
				ABE edge = (ABE)(info.L.NS(j));
				if(edge != null && graph.PS(edge.O) && graph.PS(edge.G))
				{
					graph.OE(edge);
					info.L.CS(j);
				}
				else
				{
					j++;
				}
			}
			if(info.S.Count > 0)
			{
				layerer.AZ(graph, layers, layoutData);
			}
			int i = 0;
			while(i < info.T.Count)
			{
				ABE edge = (ABE)(info.T.NS(i));
				if(graph.PS(edge.O) && graph.PS(edge.G))
				{
					graph.OE(edge);
					info.T.CS(i);
				}
				else
				{
					i++;
				}
			}
		}

		/// <summary> Removes the bends of each edge that lie on the straight line between
		/// their neighbouring points.
		/// </summary>
		/// <param name="graph">the graph
		/// </param>
		protected virtual void ZY(FZE graph)
		{
			// A bend is kept when its x differs by more than 0.5 from the x that the line through
			// the last kept point and the next point has at the bend's y.
			double epsilon = 0.5;
			for(YBE edges = graph.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				NQE points = graph.JC(edge);
				if(points.T() <= 0)
				{
					continue;
				}
				// The list is sized to the current bend count, the most it can hold.
				DBE reduced = new IES(points.T());
				VY path = graph.AN(edge);
				JU cursor = path.L();
				// The first point of the path AN becomes the initial anchor and is never added to
				// reduced; the last point is only ever used as next.
				RY point = (RY)(cursor.SE);
				cursor.G();
				double anchorX = point.T;
				double anchorY = point.R;
				if(cursor.O)
				{
					point = (RY)(cursor.SE);
					double x = point.T;
					double y = point.R;
					cursor.G();
					while(cursor.O)
					{
						RY next = (RY)(cursor.SE);
						double nextX = next.T;
						double nextY = next.R;
						// Example: anchor (0,0), bend (5,10), next (10,20) gives
						// ((0-10)*(10-20))/(0-20)+10 = 5, equal to x, so the bend is dropped; a
						// bend at (8,10) is off by 3 and kept, becoming the new anchor. When
						// anchorY equals nextY the division yields an infinity and the bend is
						// kept, or NaN when the numerator is also zero, and then it is dropped.
						double expectedX = (((anchorX - nextX) * (y - nextY)) / (anchorY - nextY)) + nextX;
						if(System.Math.Abs(expectedX - x) > epsilon)
						{
							reduced.M(point);
							anchorX = x;
							anchorY = y;
						}
						point = next;
						x = nextX;
						y = nextY;
						cursor.G();
					}
				}
				// Points are rewritten only when at least one bend was dropped: V is called on the
				// list, then the kept bends are added back through F with their S and P values.
				if(reduced.Count < points.T())
				{
					points.V();
					for(int i = 0; i < reduced.Count; i++)
					{
						RY bend = (RY)reduced.NS(i);
						points.F(bend.S, bend.P);
					}
				}
			}
		}
		#region PropertyGetters/Setters

		/// <summary>
		/// Each getter reads a setting by its key through MU; true.Equals makes a missing or
		/// non-boolean value read as false.
		/// </summary>
		private bool R()
		{
			return true.Equals(MU(((object)"y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.enabled")));
		}

		private bool T()
		{
			return true.Equals(MU(((object)"y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.interEdgePromotionEnabled")));
		}

		private bool L()
		{
			return true.Equals(MU(((object)"y.layout.hierarchic.incremental.HierarchicLayouter.considerGroupNodeEdges")));
		}

		private bool P()
		{
			return true.Equals(MU(((object)"y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.compactionEnabled")));
		}

		private bool S()
		{
			return true.Equals(MU(((object)"y.layout.hierarchic.incremental.HierarchicLayouter.useAspectRatioLayerer")));
		}

		internal LPE K()
		{
			// The setting is converted by MAC.I and cast to LPE; a value that is not IConvertible
			// throws InvalidCastException at the cast.
			return (LPE) MAC.I((System.IConvertible) MU(((object)"y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.alignment")));
		}
		#endregion

		private static void S(long value)
		{
		}

		public virtual JVE CD()
		{
			// Creates the YKE on first call and returns that same instance afterwards.
			if(hd == null)
			{
				hd = new DVE.YKE();
			}
			return hd;
		}

		public virtual SKE ND(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return new ERS(graph);
		}

		public virtual SAE PD(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			return new WRS(graph);
		}

		/// <summary>
		/// Runs only when constraints exist and OIC.EE accepts the graph. For each group, the
		/// children's RCE constraints are compared, taking groupData first and the VCE.P map
		/// otherwise. If all non-null ones share one R, the group gets that constraint in
		/// groupData, or null when no child had one. Each child whose map constraint has T set then
		/// gets constraints.G(R, K). Otherwise all children are marked in childMarks and the group
		/// is collected for consumer.J.
		/// </summary>
		private static void S(FZE graph, VCE constraints, KDC consumer, IEE childMarks, IEE groupData)
		{
			if(constraints != null && OIC.EE(graph))
			{
				OIC hierarchy = new OIC(graph);
				VSE inconsistentGroups = new VSE();
				IEE inconsistent = TJC.L();
				VSE groups = DVE.S(hierarchy);
				OBE constraintMap = graph.RE(VCE.P);
				for(REE groupCursor = groups.OS(); groupCursor.O; groupCursor.G())
				{
					KSE group = groupCursor.RE;
					RCE common = null;
					for(REE childCursor = hierarchy.Q(group).OS(); childCursor.O; childCursor.G())
					{
						KSE child = childCursor.RE;
						// The child's constraint is read from groupData when set and from the
						// constraint map otherwise, so the loop compares the children's layers.
						object value = groupData.Q(child) != null ? groupData.Q(child) : constraintMap.Q(child);
						RCE constraint = (RCE)value;
						// A child already flagged inconsistent makes its group inconsistent too,
						// so the outcome depends on the order in which groups are visited.
						if(inconsistent.M(child))
						{
							inconsistent.U(group, true);
							break;
						}
						if(constraint != null)
						{
							if(common == null)
							{
								common = constraint;
							}
							else if(common.R != constraint.R)
							{
								inconsistent.U(group, true);
								break;
							}
						}
					}
					if(!inconsistent.M(group))
					{
						groupData.H(group, common);
						for(REE childCursor = hierarchy.Q(group).OS(); childCursor.O; childCursor.G())
						{
							KSE child = childCursor.RE;
							RCE childConstraint = (RCE)constraintMap.Q(child);
							if(childConstraint != null && childConstraint.T)
							{
								groupData.H(child, constraints.G(childConstraint.R, childConstraint.K));
							}
						}
					}
					else
					{
						for(REE childCursor = hierarchy.Q(group).OS(); childCursor.O; childCursor.G())
						{
							childMarks.U(childCursor.RE, true);
						}
						inconsistentGroups.M(group);
					}
				}
				consumer.J(inconsistentGroups);
				hierarchy.W();
			}
		}

		private static VSE S(OIC hierarchy)
		{
			VSE groups = new VSE();
			// Starts from the children of hierarchy.Z; nodes passing hierarchy.D are collected and
			// their children queued, so nesting at any depth is reached while the other nodes are
			// dropped.
			VSE queue = hierarchy.Q(hierarchy.Z);
			while(!queue.G)
			{
				KSE node = queue.XS();
				if(hierarchy.D(node))
				{
					groups.V(node);
					queue.D((DES)hierarchy.Q(node));
				}
			}
			return groups;
		}

		// Nested Types

		public sealed class UKE
		{
			/// <summary>
			/// Exposes the stored sbyte code as YRE; the layering code in this class compares F
			/// with 0 and 1.
			/// </summary>
			public YRE V
			{
				get
				{
					return ((YRE) F);
				}
				
			}
			internal readonly sbyte F;
			
			/// <summary>
			/// The constructor is private, so the six static instances are the only UKE values.
			/// </summary>
			private UKE(YRE type):base()
			{
				this.F = (sbyte)type;
			}
			public static readonly UKE S = new UKE(YRE.S);
			internal static readonly UKE P = new UKE(YRE.P);
			internal static readonly UKE L = new UKE(YRE.L);
			internal static readonly UKE T = new UKE(YRE.T);
			internal static readonly UKE R = new UKE(YRE.K);
			internal static readonly UKE K = new UKE(YRE.R);
		}

		/// <summary>
		/// Default JVE implementation that returns the predefined types.
		/// </summary>
		private sealed class YKE:JVE
		{
			#region JVE Members

			/// <summary>
			/// Every method ignores its argument and returns a fixed UKE instance, so all items of
			/// one kind share a single type.
			/// </summary>
			public object S(object item)
			{
				return DVE.UKE.P;
			}
			public object P(object item)
			{
				return DVE.UKE.L;
			}
			public object K(ABE edge)
			{
				return DVE.UKE.P;
			}
			public object F(ABE edge)
			{
				return DVE.UKE.L;
			}
			public object L(object item)
			{
				return DVE.UKE.T;
			}
			public object T(object item)
			{
				return DVE.UKE.R;
			}
			public object R(object item)
			{
				return DVE.UKE.K;
			}
			#endregion

		}

		internal sealed partial class WKE:YVE
		{
			private XTS V;

			private MLS I;

			private const double hk = 0;

			private readonly FZE hl;
			internal System.Collections.IComparer RE;

			private readonly GVE L;

			private OVE T;
			internal System.Collections.IComparer KE;

			private readonly WVE R;

			private readonly IEE K;

			private readonly XBE F;

			private DTS Z;

			private YKS Q;

			private LFS M;

			private VKE D;

			private readonly OBE J;

			private readonly OBE H;

			private readonly OBE U;

			private readonly OBE O;

			private readonly OBE G;

			private readonly OBE W;

			private readonly OBE BE;

			private readonly OBE EE;

			private readonly OBE SE;

			private readonly OBE CE;

			private readonly XBE NE;

			private readonly DJC PE;

			private readonly IVC LE;

			private readonly IVC TE;

			// Methods
			public WKE(FZE graph, WVE layers, GVE layoutData, OVE helper, IEE nodeDataMap, XBE edgeDataMap, OBE firstMap, OBE secondMap, OBE thirdMap, OBE fourthMap, XBE otherEdgeDataMap, DJC descriptors):base()
			{
				// Stores the given layers, layout data and maps, and reads six more maps from the
				// graph by VHE and EHE keys. V, I, D, Q, M and Z stay null until their setters
				// below are called.
				LE = new VAC();
				TE = new VAC();
				hl = graph;
				this.R = layers;
				this.L = layoutData;
				this.T = helper;
				this.F = edgeDataMap;
				this.K = nodeDataMap;
				J = graph.RE(VHE.S);
				H = graph.RE(VHE.P);
				U = graph.RE(EHE.V);
				O = graph.RE(EHE.I);
				G = graph.RE(VHE.L);
				W = graph.RE(VHE.T);
				CE = fourthMap;
				EE = firstMap;
				BE = secondMap;
				SE = thirdMap;
				NE = otherEdgeDataMap;
				PE = descriptors;
			}
			internal void S(XTS value)
			{
				V = value;
			}

			internal void S(MLS value)
			{
				I = value;
			}

			internal void S(VKE value)
			{
				D = value;
			}

			internal void S(YKS value)
			{
				Q = value;
			}

			internal void S(LFS value)
			{
				M = value;
			}

			internal void S(DTS value)
			{
				Z = value;
			}

			public KSE S(object key)
			{
				// This method should actually never be called.
				throw new System.NotSupportedException();
			}

			public KSE S(XVE layer, ABE edge)
			{
				// The node from DE passes through FE, which runs P on it.
				KSE node = DE(layer, edge);
				FE(node);
				return node;
			}

			public void FE(KSE node)
			{
				P(node);
			}

			public void VE(KSE node)
			{
				// When the node's layout data is an IFE, the result of its S() replaces the entry
				// in the K map.
				HVE data = L.T(node);
				if(data is DVE.IFE)
				{
					data = (data as DVE.IFE).S();
					K.H(node, data);
				}
			}

			public KSE AE(XVE layer, KSE node, ABE edge)
			{
				return AE(layer, node, edge, null);
			}

			/// <summary>
			/// Creates a zero-sized node at hl.YN(edge) when node is the edge's O end, and at
			/// hl.ON(edge) otherwise. It binds the node to that end through P with the descriptor
			/// and appends it to layer.
			/// </summary>
			public KSE AE(XVE layer, KSE node, ABE edge, KIE descriptor)
			{
				KSE newNode = hl.IE();
				hl.TN(newNode, 0, 0);
				bool atSource = (node == edge.O);
				RY point = atSource?hl.YN(edge):hl.ON(edge);
				hl.RN(newNode, point.S, point.P);
				this.P(newNode, atSource?edge.O:edge.G, edge, descriptor);
				layer.I(newNode);
				return newNode;
			}

			public void IE(KSE node)
			{
				// Folds node into its edge Z. When the stored end Q is Z's O, a point is added and
				// all points shift up one slot: [p0, p1] becomes [p0, p1, (0,0)], then [p0, p0,
				// p1], and slot 0 is set to the node's YC with YN's R. Otherwise a point with YC
				// and ON's R is added at the end. The node then leaves its layer and goes to QE.
				HVE data = L.T(node);
				XVE layer = R.R(data.M);
				KSE endNode = data.Q;
				ABE edge = data.Z;
				NQE points = hl.ZC(edge);
				if(edge.O == endNode)
				{
					points.F(0, 0);
					for(int i = points.T() - 1; i >= 1; i--)
					{
						RY point = points.R(i - 1);
						points.K(i, point.S, point.P);
					}
					points.K(0, hl.YC(node), (hl.YN(edge)).R);
				}
				else
				{
					points.F(hl.YC(node), (hl.ON(edge)).R);
				}
				layer.F(node);
				hl.QE(node);
			}

			public KSE ZE(ABE edge, bool atSource)
			{
				return ZE(edge, atSource, null);
			}

			public KSE ZE(ABE edge, bool atSource, KIE descriptor)
			{
				// The layer index is the M of the end node's layout data: O when atSource, G
				// otherwise.
				int layerIndex = (atSource)? (this.L.T(edge.O)).M : (this.L.T(edge.G)).M;
				KSE newNode = hl.IE();
				hl.TN(newNode, 0, 0);
				RY point = (atSource)?hl.YN(edge):hl.ON(edge);
				hl.RN(newNode, point.S, point.P);
				this.S(newNode, atSource?edge.O:edge.G, edge, descriptor);
				(R.R(layerIndex)).I(newNode);
				// Before HE reconnects the edge to newNode, the current DN value (or JN) is saved
				// in LE (or TE) and replaced with A.RY.L.
				if(atSource)
				{
					LE.D(edge, hl.DN(edge));
					hl.HN(edge, A.RY.L);
					hl.HE(edge, newNode, edge.G);
				}
				else
				{
					TE.D(edge, hl.JN(edge));
					hl.UN(edge, A.RY.L);
					hl.HE(edge, edge.O, newNode);
				}
				return newNode;
			}
		}

		private sealed class IKE:PO
		{
			private readonly IEE marks;
			private readonly OBE fallback;
			
			public IKE(IEE marks, OBE fallback):base()
			{
				this.marks = marks;
				this.fallback = fallback;
			}
			
			public override object Q(object key)
			{
				// Marked keys yield null; any other key yields the fallback's value, or null when
				// there is no fallback.
				return (marks.M(key))?null:((fallback == null)?null:fallback.Q(key));
			}
		}

		/// <summary>
		/// Orders nodes by their layer and then by their index.
		/// </summary>
		internal class DKE:System.Collections.IComparer
		{
			private OBE constraintMap;
			private OBE indexMap;
			private int[] layers;
			internal DKE(OBE constraintMap, OBE indexMap, int[] layers):base()
			{
				this.constraintMap = constraintMap;
				this.indexMap = indexMap;
				this.layers = layers;
			}

			public virtual int Compare(object o1, object o2)
			{
				int index1 = indexMap.J(o1);
				int index2 = indexMap.J(o2);
				RCE constraint1 = (RCE)constraintMap.Q(o1);
				RCE constraint2 = (RCE)constraintMap.Q(o2);
				// A node's layer is the M of its constraint's R when it has a constraint, else
				// layers at its indexMap index; when TLE.I reports a tie, index order decides.
				int layer1 = (constraint1 != null) ? constraint1.R.M : layers[index1];
				int layer2 = (constraint2 != null) ? constraint2.R.M : layers[index2];
				int result = TLE.I(layer1, layer2);
				if(result == 0)
				{
					return TLE.I(index1, index2);
				}
				return result;
			}
		}

		private sealed class JKE:VKE.NKE
		{
			private readonly KSE excluded;
			private readonly QVC result;

			public JKE(KSE excluded, QVC result):base()
			{
				this.excluded = excluded;
				this.result = result;
			}

			public void L(KSE node, KSE other)
			{
				// Other is added unless it is null or the excluded node; node is always added.
				if(other != null && other != excluded)
				{
					result.M(other);
				}
				result.M(node);
			}
		}

		private sealed class HKE:PO
		{
			private readonly OIC hierarchy;
			
			public HKE(OIC hierarchy):base()
			{
				this.hierarchy = hierarchy;
			}
			
			public override bool M(object item)
			{
				KSE node = (KSE) item;
				// Accepts a node only when both hierarchy.D and hierarchy.J hold.
				return hierarchy.D(node) && hierarchy.J(node);
			}
		}

		private class MKE:DVE.ZKE
		{
			private XVE layer;
			
			internal MKE(XVE layer):base()
			{
				this.layer = layer;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public override bool L()
			{
				return false;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public override void P(ACE value)
			{
				// Each value set here is also written to the layer's V field, keeping the two in
				// step; this type reports L as false.
				base.P(value);
				this.layer.V = value;
			}
		}

		private class QKE:DVE.ZKE
		{
			internal QKE(ACE value):base()
			{
				// The content is fixed at construction, and this type reports L as true.
				P(value);
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public override bool L()
			{
				return true;
			}
		}

		private abstract class ZKE
		{
			abstract public bool L();
			private ACE content;
			[System.Runtime.CompilerServices.SpecialName]
			public virtual ACE S()
			{
				return this.content;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void P(ACE value)
			{
				this.content = value;
			}
		}

		/// <summary> Comparator that orders objects descending by the int values
		/// stored for them in a data map.
		/// </summary>
		private sealed class AKE:System.Collections.IComparer
		{
			public int Compare(object o1, object o2)
			{
				int i1 = map.J(o1);
				int i2 = map.J(o2);
				// Sorts descending: map values 7 and 3 give -1, so the object with 7 comes first;
				// equal values give 0.
				if(i1 > i2)
				{
					return - 1;
				}
				if(i1 < i2)
				{
					return 1;
				}
				return 0;
			}
			private OBE map;
			internal AKE(OBE map)
			{
				this.map = map;
			}
		}
	}
}
