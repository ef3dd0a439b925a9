/*
 * Bundles the edges of a layered graph that share a source-group or target-group id. S(MBE) walks
 * the layer list and inserts a layer of new group nodes after a layer whose out-edges carry a
 * source-group id, and before the next layer whose in-edges carry a target-group id. It reroutes
 * each grouped edge through those nodes and passes the originals to graph.YE at the end. XPS
 * records chain same-id groups across layers and map each original edge to its replacement
 * segments, which R() later follows to rebuild every original edge's path before calling graph.QE
 * on the group nodes. S(MBE) must run before P(MBE), R(), P(KSE) and S(KSE), which read the lists
 * and maps it fills.
 */
namespace A{
	using System;
	using DGE=zaldaNia.jalsaTro.Algorithms.Util.Tuple;
	
	internal class BLS{
		/// <summary>
		/// Per-edge group id lookups for the source and target side; a null id means the edge takes
		/// no part in grouping on that side.
		/// </summary>
		private OBE sourceGroupIds;
		private OBE targetGroupIds;
		/// <summary>
		/// Written by S(MBE) for every node it visits, inserted group nodes included, and read back
		/// by P(MBE) and the layer comparison in the target phase.
		/// </summary>
		private IEE layerIds;
		private IEE nodeData;
		private XBE sourceEdgeData;
		private XBE targetEdgeData;
		private FZE graph;
		/// <summary>
		/// Every XPS created, in creation order; P(MBE) and R() walk these lists.
		/// </summary>
		private MBE sourceGroups;
		private MBE targetGroups;
		private MBE sourceGroupLayers;
		private MBE targetGroupLayers;
		/// <summary>
		/// Group node to XPS maps, used both to recognise group nodes and to find the next segment
		/// when rebuilding paths.
		/// </summary>
		private IVC sourceGroupMap;
		private IVC targetGroupMap;
		private QVC sourceGroupLayerSet;
		private QVC targetGroupLayerSet;
		/// <summary>
		/// Only created when S.RE(JDE.S) is non-null, so every edge-info step in S(MBE) is guarded
		/// by this field being set.
		/// </summary>
		private XBE edgeInfoMap;
		private OBE extraData;
		private DJC edgeInfoAccess;
		/// <summary>
		/// Optional label maps set by S(IEE, OBE, XBE, OBE); while they are null no labels are
		/// written.
		/// </summary>
		private IEE nodeLabels;
		private OBE nodeKeys;
		private XBE edgeLabels;
		private OBE edgeKeys;
		/// <summary>
		/// Descriptor list kept parallel to the layer list: each inserted layer also gets a
		/// descriptor cell next to the cursor.
		/// </summary>
		private MBE layerDescriptors;
		
		public BLS(FZE S, IEE P, MBE L, IEE T, OBE R, OBE K, XBE F, XBE V)
			
		{
			layerDescriptors = L;
			graph = S;
			sourceGroupIds = R;
			targetGroupIds = K;
			layerIds = P;
			nodeData = T;
			sourceEdgeData = F;
			targetEdgeData = V;
			// The edge-info map and its accessor exist only if the graph supplies JDE.S data;
			// otherwise both stay null.
			OBE edgeInfoProvider = S.RE(JDE.S);
			if (edgeInfoProvider != null){
				edgeInfoMap = S.BC();
				edgeInfoAccess = new DJC(edgeInfoMap,S,JDE.S);
			}
		}
		
		/// <summary>
		/// Label prefixes, used as the first element of the tuples built by DGE.S; NE and PE tag
		/// descriptors of inserted layers, LE and TE tag group nodes.
		/// </summary>
		internal static readonly System.String NE = "SourceGroupNodeLayer";
		
		internal static readonly System.String PE = "TargetGroupNodeLayer";
		
		internal static readonly System.String LE = "SourceGroupNode";
		
		internal static readonly System.String TE = "TargetGroupNode";
		
		/// <summary>
		/// RE tags links between two group nodes, KE and FE tag connectors between an original node
		/// and a group node, and VE and AE tag the replacement for the ungrouped end of an edge.
		/// </summary>
		internal static readonly System.String RE = "GroupNodeConnectorEdge";
		
		internal static readonly System.String KE = "SourceGroupNodeConnector";
		
		internal static readonly System.String FE = "TargetGroupNodeConnector";
		
		internal static readonly System.String VE = "SimpleSourceGroupNodeConnector";
		
		internal static readonly System.String AE = "SimpleTargetGroupNodeConnector";
		
		/// <summary>
		/// Has an effect only when called before S(MBE). When edgeLabels is non-null, the other
		/// three maps are read without null checks, so all four should be given together.
		/// </summary>
		public virtual void  S(IEE S, OBE P, XBE L, OBE T)

		{
			nodeLabels = S;
			edgeLabels = L;
			nodeKeys = P;
			edgeKeys = T;
		}
		
		public virtual bool  T()
		{
			return true;
		}
		
		/// <summary>
		/// True only for group nodes made by S(MBE), which must have run so that both maps exist.
		/// </summary>
		public virtual bool  P(KSE S)

		{
			return sourceGroupMap.Q(S)||targetGroupMap.Q(S);
		}
		
		/// <summary>
		/// Returns a group node's group id, looking in the source groups first; any other node
		/// gives null.
		/// </summary>
		public virtual System.Object  S(KSE S)

		{
			BLS.XPS a = (BLS.XPS) sourceGroupMap.M(S);
			if (a != null)
				return a.S;
			else 
			{
				a = (BLS.XPS) targetGroupMap.M(S);
				if (a != null)
					return a.S;
				else 
					return null;
			}
		}
		
		/// <summary>
		/// Example of layer numbering: with two original layers and one source group and one target
		/// group between them, the first layer's nodes get 0, the source group layer gets 1, the
		/// target group layer gets 2 and the second original layer gets 3.
		/// </summary>
		public virtual void  S(MBE S)
		{
			IEE nodeTypes = VPE.S(graph);
			IES removedEdges = new IES(255);
			QVC seenEdges = new IAC();
			sourceGroups = new MBE();
			targetGroups = new MBE();
			sourceGroupLayers = new MBE();
			targetGroupLayers = new MBE();
			sourceGroupMap = new VAC();
			targetGroupMap = new VAC();
			int layer = 0;
			// openSourceGroups holds, per id, the latest source group that still has edges waiting
			// for a target group; lastTargetGroups holds the latest target group per id.
			IVC openSourceGroups = new VAC();
			IVC lastTargetGroups = new VAC();
			IVC groupsInLayer = new VAC();
			DBE newGroups = new IES(255);
			DBE connectorInfos = new IES();
			DBE groupInfos = new IES();
			DBE edgeInfos = new IES();
			QEE layerCursor = layerDescriptors.LE;
			QEE current = S.LE;
			// The last layer is only ever a next layer here; its nodes get their index after the
			// loop.
			while (current.T() != null)
			{
				VSE layerNodes = (VSE) current.K;
				VSE nextLayerNodes = (VSE) current.T().K;
				groupsInLayer.U();
				newGroups.Clear();
				for (QEE cell = layerNodes.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE) cell.K;
					layerIds.G(node, layer);
					// Edges are gathered node by node, so in each group's list the edges of one
					// source node are adjacent, which lets the connector code below build one
					// connector per source run.
					for (ABE edge = node.AE; edge != null; edge = edge.SE)
					{
						System.Object groupId = sourceGroupIds.Q(edge);
						if (groupId != null)
						{
							BLS.XPS info = (BLS.XPS) groupsInLayer.M(groupId);
							if (info == null)
							{
								info = new BLS.XPS(groupId);
								groupsInLayer.D(groupId, info);
								newGroups.M(info);
							}
							info.P.M(edge);
						}
					}
				}
				
				if (groupsInLayer.V() > 0)
				{
					layer++;
					VSE groupLayer = new VSE();
					// The inserted layer becomes current, so the current.T() step at the end of
					// the pass skips past it to the next original layer.
					current = S.O(groupLayer, current);
					// The new descriptor wraps the current layer's descriptor, read before the
					// cursor moves.
					layerCursor = layerDescriptors.O(DGE.S(NE, layerCursor.K), layerCursor);
					sourceGroupLayers.M(layer);
					for (int i = newGroups.Count - 1; i >= 0; i--)
					{
						BLS.XPS info = (BLS.XPS) newGroups.NS(i);
						sourceGroups.M(info);
						KSE groupNode = graph.IE();
						nodeTypes.H(groupNode, VPE.EE);
						if (nodeLabels != null)
							nodeLabels.H(groupNode, DGE.S(LE, info.S, layerCursor.K));
						info.T = groupNode;
						graph.IC(groupNode).Z(0.0, 0.0);
						sourceGroupMap.D(groupNode, info);
						groupLayer.M(groupNode);
						layerIds.G(groupNode, layer);
						// A same-id group left open in an earlier layer is chained to this one: a
						// link edge joins the two group nodes and the pending edges move here, so
						// a long edge rides the chain layer by layer.
						BLS.XPS previous = (BLS.XPS) openSourceGroups.M(info.S);
						if (previous != null)
						{
							ABE link = graph.ZE(previous.T, groupNode);
							if (edgeLabels != null)
								edgeLabels.H(link, DGE.S(RE, nodeLabels.Q(previous.T), nodeLabels.Q(groupNode)));
							previous.R = info.K = link;
							info.F = previous;
							previous.V = info;
							info.L.D(previous.L);
							previous.L.Clear();
							previous.L = null;
						}
						
						ABE connector = null;
						connectorInfos.Clear();
						for (QEE edgeCell = info.P.LE; edgeCell != null; edgeCell = edgeCell.T())
						{
							ABE edge = (ABE) edgeCell.K;
							edgeInfos.Clear();
							KSE source = edge.O;
							// A new connector is started whenever the source changes, for example
							// edges a→x, a→y, b→z give connectors a→G and b→G. Connector infos
							// collected for the previous run are attached before it is replaced.
							if (connector == null || source != connector.O)
							{
								if (connectorInfos.Count > 0 && connector != null)
								{
									edgeInfoMap.H(connector, ((DES) connectorInfos).GE(new ZDE[connectorInfos.Count]));
									connectorInfos.Clear();
								}
								connector = graph.ZE(source, groupNode);
								if (edgeLabels != null)
									edgeLabels.H(connector, DGE.S(KE, nodeKeys.Q(source), nodeLabels.Q(groupNode)));
								graph.HN(connector, graph.DN(edge));
								sourceEdgeData.H(connector, sourceEdgeData.Q(edge));
							}
							// Infos whose Q.NE is set belong to the shared connector; the rest go
							// with the per-edge outgoing replacement.
							if (edgeInfoMap != null)
							{
								ZDE[] infos = (ZDE[]) edgeInfoAccess.Q(edge);
								if (infos != null)
								{
									for (int j = infos.Length - 1; j >= 0; j--)
									{
										if (!infos[j].Q.NE)
											edgeInfos.M(infos[j]);
										else
											connectorInfos.M(infos[j]);
									}
								}
							}
							// Edges that also have a target group wait in L until the target phase
							// links them; the others get their outgoing replacement now.
							if (targetGroupIds.Q(edge) != null)
							{
								info.L.M(edge);
							}
							else
							{
								ABE outgoing = graph.ZE(groupNode, edge.G);
								if (edgeLabels != null)
									edgeLabels.H(outgoing, DGE.S(VE, edgeKeys.Q(edge), nodeLabels.Q(groupNode), nodeKeys.Q(edge.G)));
								graph.UN(outgoing, graph.JN(edge));
								targetEdgeData.H(outgoing, targetEdgeData.Q(edge));
								info.I.D(edge, outgoing);
								if (edgeInfos.Count > 0)
									edgeInfoMap.H(outgoing, ((DES) edgeInfos).GE(new ZDE[edgeInfos.Count]));
							}
							// An edge can be reached in both phases; seenEdges decides whether it
							// is added to removedEdges at this point.
							if (seenEdges.M(edge))
								removedEdges.M(edge);
						}
						if (connectorInfos.Count > 0 && connector != null)
						{
							edgeInfoMap.H(connector, ((DES) connectorInfos).GE(new ZDE[connectorInfos.Count]));
							connectorInfos.Clear();
						}
						// A group with edges still waiting stays open so that a later source or
						// target group can pick it up.
						if (!info.L.G)
							openSourceGroups.D(info.S, info);
					}
				}
				
				groupsInLayer.U();
				newGroups.Clear();
				for (QEE cell = nextLayerNodes.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE) cell.K;
					for (ABE edge = node.IE; edge != null; edge = edge.CE)
					{
						System.Object groupId = targetGroupIds.Q(edge);
						if (groupId != null)
						{
							BLS.XPS info = (BLS.XPS) groupsInLayer.M(groupId);
							if (info == null)
							{
								info = new BLS.XPS(groupId);
								groupsInLayer.D(groupId, info);
								newGroups.M(info);
							}
							info.P.M(edge);
						}
					}
				}
				
				if (groupsInLayer.V() > 0)
				{
					layer++;
					VSE groupLayer = new VSE();
					current = S.O(groupLayer, current);
					// After any source insertion, the cursor's next cell is the next original
					// layer's descriptor, so the target layer's descriptor wraps that one.
					layerCursor = layerDescriptors.O(DGE.S(PE, layerCursor.T().K), layerCursor);
					targetGroupLayers.M(layer);
					for (int i = newGroups.Count - 1; i >= 0; i--)
					{
						BLS.XPS info = (BLS.XPS) newGroups.NS(i);
						targetGroups.M(info);
						KSE groupNode = graph.IE();
						if (nodeLabels != null)
							nodeLabels.H(groupNode, DGE.S(TE, info.S, layerCursor.K));
						nodeTypes.H(groupNode, VPE.EE);
						info.T = groupNode;
						graph.IC(groupNode).Z(0.0, 0.0);
						targetGroupMap.D(groupNode, info);
						groupLayer.M(groupNode);
						layerIds.G(groupNode, layer);
						// Same-id target groups are chained by F and V only; the link edge between
						// them is created later, only if an edge has to pass through it.
						BLS.XPS previous = (BLS.XPS) lastTargetGroups.M(info.S);
						if (previous != null)
						{
							previous.V = info;
							info.F = previous;
						}
						lastTargetGroups.D(info.S, info);
						
						ABE connector = null;
						groupInfos.Clear();
						for (QEE edgeCell = info.P.LE; edgeCell != null; edgeCell = edgeCell.T())
						{
							edgeInfos.Clear();
							connectorInfos.Clear();
							ABE edge = (ABE) edgeCell.K;
							KSE target = edge.G;
							// As in the source phase, one connector is built per run of equal
							// targets, and groupInfos gathers infos for that connector.
							if (connector == null || target != connector.G)
							{
								if (groupInfos.Count > 0 && connector != null)
								{
									edgeInfoMap.H(connector, ((DES) groupInfos).GE(new ZDE[groupInfos.Count]));
									groupInfos.Clear();
								}
								connector = graph.ZE(groupNode, target);
								if (edgeLabels != null)
									edgeLabels.H(connector, DGE.S(FE, nodeLabels.Q(groupNode), nodeKeys.Q(target)));
								graph.UN(connector, graph.JN(edge));
								targetEdgeData.H(connector, targetEdgeData.Q(edge));
							}
							if (edgeInfoMap != null)
							{
								ZDE[] infos = (ZDE[]) edgeInfoAccess.Q(edge);
								if (infos != null)
								{
									for (int j = infos.Length - 1; j >= 0; j--)
									{
										AHE data = infos[j].Q;
										// Infos with U equal to 2 go on the connector, those with
										// NE set go on the incoming replacement, and the rest go
										// on the edge from the source side.
										if (data.U == 2)
											groupInfos.M(infos[j]);
										else if (data.NE)
											connectorInfos.M(infos[j]);
										else
											edgeInfos.M(infos[j]);
									}
								}
							}
							
							System.Object sourceGroupId = sourceGroupIds.Q(edge);
							BLS.XPS sourceInfo = null;
							BLS.XPS targetInfo = info;
							KSE source;
							if (sourceGroupId != null)
							{
								// The source group is expected to still be open, because its
								// source phase left the edge pending in L.
								sourceInfo = (BLS.XPS) openSourceGroups.M(sourceGroupId);
								source = sourceInfo.T;
								int sourceLayer = layerIds.J(source);
								// The edge enters the earliest chained target group placed after
								// its source group. With target groups at layers 2 and 5 and a
								// source group at layer 1, the walk creates the 2→5 link if it is
								// missing and stops at layer 2. With the source group at layer 4,
								// it stays at 5.
								while (targetInfo.F != null && layerIds.J(targetInfo.F.T) > sourceLayer)
								{
									if (targetInfo.K == null)
									{
										targetInfo.K = targetInfo.F.R = graph.ZE(targetInfo.F.T, targetInfo.T);
										if (edgeLabels != null)
											edgeLabels.H(targetInfo.K, DGE.S(RE, nodeLabels.Q(targetInfo.F.T), nodeLabels.Q(targetInfo.T)));
									}
									targetInfo = targetInfo.F;
								}
							}
							else
							{
								source = edge.O;
							}
							
							if (sourceInfo != null)
							{
								// An existing link between the two group nodes is reused, and its
								// infos are merged with this edge's.
								ABE link = sourceInfo.T.OE(targetInfo.T);
								if (link == null)
								{
									link = graph.ZE(sourceInfo.T, targetInfo.T);
									if (edgeLabels != null)
										edgeLabels.H(link, DGE.S(RE, nodeLabels.Q(sourceInfo.T), nodeLabels.Q(targetInfo.T)));
									if (edgeInfos.Count > 0)
										edgeInfoMap.H(link, ((DES) edgeInfos).GE(new ZDE[edgeInfos.Count]));
								}
								else if (edgeInfos.Count > 0)
								{
									ZDE[] existing = (ZDE[]) edgeInfoMap.Q(link);
									if (existing != null)
									{
										for (int j = existing.Length - 1; j >= 0; j--)
											edgeInfos.M(existing[j]);
									}
									edgeInfoMap.H(link, ((DES) edgeInfos).GE(new ZDE[edgeInfos.Count]));
								}
								sourceInfo.I.D(edge, link);
								targetInfo.I.D(edge, link);
								// Once no edges are waiting, the source group is closed, so later
								// same-id source groups start a fresh chain.
								sourceInfo.L.Remove(edge);
								if (sourceInfo.L.G)
									openSourceGroups.J(sourceGroupId);
							}
							else
							{
								// With no source group, the edge's original source is connected
								// directly to the target group node, and the source-side data is
								// copied over.
								ABE incoming = graph.ZE(source, targetInfo.T);
								if (edgeLabels != null)
									edgeLabels.H(incoming, DGE.S(AE, edgeKeys.Q(edge), nodeKeys.Q(source), nodeLabels.Q(targetInfo.T)));
								targetInfo.I.D(edge, incoming);
								graph.HN(incoming, graph.DN(edge));
								sourceEdgeData.H(incoming, sourceEdgeData.Q(edge));
								if (edgeInfos.Count > 0)
								{
									if (connectorInfos.Count > 0)
									{
										connectorInfos.D((DES) edgeInfos);
										edgeInfoMap.H(incoming, ((DES) connectorInfos).GE(new ZDE[connectorInfos.Count]));
									}
									else
									{
										edgeInfoMap.H(incoming, ((DES) edgeInfos).GE(new ZDE[edgeInfos.Count]));
									}
								}
								else if (connectorInfos.Count > 0)
								{
									edgeInfoMap.H(incoming, ((DES) connectorInfos).GE(new ZDE[connectorInfos.Count]));
								}
							}
							if (seenEdges.M(edge))
								removedEdges.M(edge);
						}
						if (groupInfos.Count > 0 && connector != null)
						{
							edgeInfoMap.H(connector, ((DES) groupInfos).GE(new ZDE[groupInfos.Count]));
							groupInfos.Clear();
						}
					}
				}
				
				// Advance descriptor, layer and index together past the original layer just
				// handled.
				layerCursor = layerCursor.T();
				current = current.T();
				layer++;
			}
			
			// S.CE is the final layer, which the loop never made current.
			for (QEE cell = ((VSE) S.CE).LE; cell != null; cell = cell.T())
			{
				layerIds.G(cell.K, layer);
			}
			for (int i = removedEdges.Count - 1; i >= 0; i--)
			{
				graph.YE((ABE) removedEdges.NS(i));
			}
		}
		
		/// <summary>
		/// The parameter is not read; this collects the layer indices of all source and target
		/// group nodes into two sets.
		/// </summary>
		public virtual void  P(MBE S)

		{
			sourceGroupLayerSet = new IAC();
			QEE a = sourceGroups.LE;
			while (a != null)
			{
				BLS.XPS b = (BLS.XPS) a.K;
				sourceGroupLayerSet.M(layerIds.Q(b.T));
				a = a.T();
			}
			
			targetGroupLayerSet = new IAC();
			a = targetGroups.LE;
			while (a != null)
			{
				BLS.XPS b = (BLS.XPS) a.K;
				targetGroupLayerSet.M(layerIds.Q(b.T));
				a = a.T();
			}
		}
		
		/// <summary>
		/// Rebuilds each original edge's path from its replacement segments. Source groups run
		/// first, so points added by the target pass come after them in the path.
		/// </summary>
		public virtual void  R()

		{
			for (QEE cell = sourceGroups.LE; cell != null; cell = cell.T())
			{
				BLS.XPS group = (BLS.XPS) cell.K;
				for (QEE edgeCell = group.P.LE; edgeCell != null; edgeCell = edgeCell.T())
				{
					ABE edge = (ABE) edgeCell.K;
					NQE path;
					if (graph.PS(edge))
					{
						path = graph.ZC(edge);
					}
					else
					{
						graph.OE(edge);
						path = graph.ZC(edge);
						path.V();
					}
					// The first segment is the connector from the edge's source into its source
					// group node.
					ABE segment = group.T.GE(edge.O);
					while (segment != null)
					{
						NQE segmentPath = graph.ZC(segment);
						// Only the segment leaving the original source copies its I; later
						// segments start at a group node, and that point is added as a bend
						// instead.
						if (segment.O != edge.O)
						{
							RY start = graph.YN(segment);
							path.F(start.S, start.P);
						}
						else
						{
							path.I = segmentPath.I;
						}
						for (int i = 0; i < segmentPath.T(); i++)
						{
							RY bend = segmentPath.R(i);
							path.F(bend.S, bend.P);
						}
						// Likewise, only the segment reaching the original target copies Z; other
						// segments add their end point.
						if (segment.G != edge.G)
						{
							RY end = graph.ON(segment);
							path.F(end.S, end.P);
						}
						else
						{
							path.Z = segmentPath.Z;
						}
						segment = NextSourceSegment(segment.G, edge);
					}
				}
			}
			
			DBE points = new IES(50);
			for (QEE cell = targetGroups.LE; cell != null; cell = cell.T())
			{
				BLS.XPS group = (BLS.XPS) cell.K;
				for (QEE edgeCell = group.P.LE; edgeCell != null; edgeCell = edgeCell.T())
				{
					ABE edge = (ABE) edgeCell.K;
					NQE path;
					if (graph.PS(edge))
					{
						path = graph.ZC(edge);
					}
					else
					{
						graph.OE(edge);
						path = graph.ZC(edge);
						path.V();
					}
					// Target groups are walked backwards from the connector into the original
					// target, so points are collected in reverse order.
					ABE segment = group.T.OE(edge.G);
					points.Clear();
					while (segment != null)
					{
						NQE segmentPath = graph.ZC(segment);
						if (segment.G != edge.G)
							points.M(graph.ON(segment));
						else
							path.Z = segmentPath.Z;
						for (int i = segmentPath.T() - 1; i >= 0; i--)
						{
							points.M(segmentPath.R(i));
						}
						if (segment.O != edge.O)
							points.M(graph.YN(segment));
						else
							path.I = segmentPath.I;
						segment = PreviousTargetSegment(segment.O, edge);
					}
					// Reversing the buffer appends the points in source-to-target order.
					for (int i = points.Count - 1; i >= 0; i--)
					{
						RY point = (RY) points.NS(i);
						path.F(point.S, point.P);
					}
				}
			}
			
			// Group nodes are handed to graph.QE only where graph.PS holds for them.
			for (QEE cell = sourceGroups.LE; cell != null; cell = cell.T())
			{
				KSE groupNode = ((BLS.XPS) cell.K).T;
				if (graph.PS(groupNode))
					graph.QE(groupNode);
			}
			for (QEE cell = targetGroups.LE; cell != null; cell = cell.T())
			{
				KSE groupNode = ((BLS.XPS) cell.K).T;
				if (graph.PS(groupNode))
					graph.QE(groupNode);
			}
		}
		
		/// <summary>
		/// Stops at the edge's target or at any node that is not a source group. Otherwise it takes
		/// the group's mapped replacement, or the chain link R to the next same-id source group.
		/// </summary>
		private ABE NextSourceSegment(KSE node, ABE edge)
		{
			if (node == edge.G)
				return null;
			BLS.XPS group = (BLS.XPS) sourceGroupMap.M(node);
			if (group == null)
				return null;
			ABE segment = (ABE) group.I.M(edge);
			if (segment == null)
				segment = group.R;
			return segment;
		}
		
		/// <summary>
		/// Mirrors NextSourceSegment toward the source, using the chain link K. It stops at a link
		/// coming from a source group node, because the source pass has already added that segment.
		/// </summary>
		private ABE PreviousTargetSegment(KSE node, ABE edge)
		{
			if (node == edge.O)
				return null;
			BLS.XPS group = (BLS.XPS) targetGroupMap.M(node);
			if (group == null)
				return null;
			ABE segment = (ABE) group.I.M(edge);
			if (segment == null)
				segment = group.K;
			if (segment == null)
				return segment;
			if (sourceGroupMap.Q(segment.O))
				return null;
			return segment;
		}
		
		/// <summary>
		/// Releases the edge-info accessor and map before dropping every reference; the object
		/// cannot be used after this.
		/// </summary>
		public virtual void  S()
		{
			if (edgeInfoAccess != null)
			{
				edgeInfoAccess.TE();
				graph.SC(edgeInfoMap);
				edgeInfoMap = null;
				edgeInfoAccess = null;
			}
			nodeData = null;
			layerIds = null;
			graph = null;
			sourceEdgeData = null;
			sourceGroupIds = null;
			sourceGroupLayers = null;
			sourceGroups = null;
			sourceGroupMap = null;
			targetEdgeData = null;
			targetGroupIds = null;
			targetGroupLayers = null;
			targetGroups = null;
			targetGroupMap = null;
			sourceGroupLayerSet = null;
			targetGroupLayerSet = null;
			nodeLabels = null;
			nodeKeys = null;
			edgeLabels = null;
			edgeKeys = null;
		}
		
		/// <summary>
		/// Null until P(MBE) has run.
		/// </summary>
		internal virtual QVC  P()
		{
			return targetGroupLayerSet;
		}
		
		internal virtual QVC  L()
		{
			return sourceGroupLayerSet;
		}
		
		internal sealed class XPS{
			public System.Object S;
			public MBE P;
			public QVC L;
			public KSE T;
			public ABE R;
			public ABE K;
			public BLS.XPS F;
			public BLS.XPS V;
			public IVC I;
			
			public XPS(System.Object S)
			{
				P = new MBE();
				L = new IAC();
				I = new VAC();
				this.S = S;
			}
		}
	}
}
