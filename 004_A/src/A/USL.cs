/*
 * Merges edges that share a source-group or target-group key into extra group nodes, which sit in
 * new layers inserted between the existing layers, and later maps the connectors' geometry back
 * onto the original edges. The constructor stores the graph and data maps. M(VMM,LMM,TMM,LMM)
 * optionally supplies descriptor maps. M(RNM) builds the group layers, nodes and connectors.
 * L(RNM) records which layer ids hold group nodes. S() rebuilds every grouped edge's path from its
 * connector chain and hands the group nodes to graph.DM, and M() drops all references. SSL objects
 * carry each group's state across these passes.
 */
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;

namespace A
{
	internal class USL 
	{
		/// <summary>
		/// Per-edge key read in M(RNM): edges with the same non-null key in one layer share one
		/// source group node.
		/// </summary>
		private LMM sourceGroupIds;
		/// <summary>
		/// Per-edge key that groups edges by the next layer's nodes into target group nodes.
		/// </summary>
		private LMM targetGroupIds;
		/// <summary>
		/// Receives a layer index for every original and inserted node in M(RNM); S-phase chain
		/// walks compare these indices.
		/// </summary>
		private VMM layerIds;
		private VMM nodeData;
		private TMM edgeData;
		private TMM edgeLayoutData;
		private GIM graph;
		private RNM sourceGroupNodes;
		private RNM targetGroupNodes;
		private RNM sourceGroupLayers;
		private RNM targetGroupLayers;
		private CFO sourceGroupNodeMap;
		private CFO targetGroupNodeMap;
		private XFO sourceLayerIds;
		private XFO targetLayerIds;
		/// <summary>
		/// Candidate arrays per edge; non-null only when the constructor's M.JM(WAM.M) lookup is
		/// non-null, and every candidate step is skipped otherwise.
		/// </summary>
		private TMM edgeCandidates;
		private LMM auxiliaryMap;
		private XPO candidateProvider;
		private VMM nodeDescriptors;
		private LMM nodeLayerData;
		private TMM edgeDescriptors;
		private LMM edgeLayerData;
		private RNM layerDescriptors;
		
		/// <summary>
		/// Only stores its arguments; the candidate map and provider are created when the graph
		/// reports data under WAM.M.
		/// </summary>
		public USL(GIM M, VMM L, RNM O, VMM T, LMM S, LMM U, TMM J, TMM Z) 
		{
			layerDescriptors = O;
			graph = M;
			sourceGroupIds = S;
			targetGroupIds = U;
			layerIds = L;
			nodeData = T;
			edgeData = J;
			edgeLayoutData = Z;
			LMM candidateData = M.JM(WAM.M);
			if (candidateData!=null) 
			{
				edgeCandidates = M.NO();
				candidateProvider = new XPO((LMM) edgeCandidates,(zaldaNia.jalsaTro.Algorithms.Graph) M,WAM.M);
			}
		}
		
		/// <summary>
		/// Tags used as the first element of the descriptor tuples written for inserted layers,
		/// nodes and edges.
		/// </summary>
		internal static readonly string EM = "SourceGroupNodeLayer";
		internal static readonly string TM = "TargetGroupNodeLayer";
		internal static readonly string SM = "SourceGroupNode";
		internal static readonly string UM = "TargetGroupNode";
		internal static readonly string JM = "GroupNodeConnectorEdge";
		internal static readonly string ZM = "SourceGroupNodeConnector";
		internal static readonly string QM = "TargetGroupNodeConnector";
		internal static readonly string FM = "SimpleSourceGroupNodeConnector";
		internal static readonly string YM = "SimpleTargetGroupNodeConnector";

		/// <summary>
		/// Must run before M(RNM) to have effect; while nodeDescriptors or edgeDescriptors stay
		/// null, the descriptor tuples are not written.
		/// </summary>
		public virtual void M(VMM M,LMM L,TMM O,LMM T) 
		{
			nodeDescriptors = M;
			edgeDescriptors = O;
			nodeLayerData = L;
			edgeLayerData = T;
		}

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool T() 
		{
			return true;
		}

		/// <summary>
		/// Meaningful only after M(RNM), which fills both maps with each created group node and its
		/// SSL.
		/// </summary>
		public virtual bool L(DLM M) 
		{
			return sourceGroupNodeMap.K(M)||targetGroupNodeMap.K(M);
		}

		/// <summary>
		/// Tries the source map first, so a node found there never reaches the target lookup;
		/// returns the group key passed to new SSL(key), or null for an ordinary node.
		/// </summary>
		public virtual object M(DLM M) 
		{
			SSL group = (SSL) sourceGroupNodeMap.I(M);
			if (group==null) 
			{
				group = (SSL) targetGroupNodeMap.I(M);
			}
			if (group!=null) 
			{
				return group.M;
			}
			return null;
		}

		/// <summary>
		/// Walks the layer list pairwise (current layer, next layer). Between them it may insert a
		/// source-group layer, built from the current layer's grouped edges, and then a
		/// target-group layer, built from the next layer's grouped edges. Example: with both
		/// inserted, layer 0 keeps index 0, the source layer gets 1, the target layer 2, and the
		/// original next layer becomes 3.
		/// </summary>
		public virtual void M(RNM M) 
		{
			VMM nodeTypes = ATM.M((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			BML edgesToHide = new BML(255);
			XFO visitedEdges = new CYO();
			sourceGroupNodes = new RNM();
			targetGroupNodes = new RNM();
			sourceGroupLayers = new RNM();
			targetGroupLayers = new RNM();
			sourceGroupNodeMap = new VYO();
			targetGroupNodeMap = new VYO();
			// Running layer index, bumped once per inserted layer and once per loop pass.
			int layer = 0;
			// Source groups per key that still hold pending edges (SSL.O) whose target-group
			// connection is not yet made; the target phase looks the key up here.
			CFO openSourceGroups = new VYO();
			CFO lastTargetGroups = new VYO();
			CFO groupsByKey = new VYO();
			XNM groups = new BML(255);
			XNM groupCandidates = new BML();
			XNM connectorCandidates = new BML();
			XNM candidates = new BML();
			// Moves in step with layerCell, so the layer-descriptor list gains one entry for each
			// inserted layer.
			CMM descriptorCell = layerDescriptors.SM;
			CMM layerCell = M.SM;
			// Stops one layer short; the last layer's indices are assigned after the loop.
			while (layerCell.T()!=null) 
			{
				ALM layerNodes = (ALM) layerCell.U;
				ALM nextLayerNodes = (ALM) layerCell.T().U;
				groupsByKey.V();
				groups.Clear();
				for (CMM cell = layerNodes.SM; cell!=null; cell = cell.T()) 
				{
					DLM node = (DLM) cell.U;
					layerIds.H(node,layer);
					for (PNM edge = node.YM; edge!=null; edge = edge.LM) 
					{
						object key = sourceGroupIds.K(edge);
						if (key!=null) 
						{
							SSL group = (SSL) groupsByKey.I(key);
							if (group==null) 
							{
								group = new SSL(key);
								groupsByKey.D(key,group);
								groups.I(group);
							}
							group.L.I(edge);
						}
					}
				}
				// Appends a new layer after layerCell and moves layerCell onto it, so a target
				// layer inserted below lands after it.
				if (groupsByKey.Z()>0) 
				{
					layer++;
					ALM sourceLayer = new ALM();
					layerCell = M.R(sourceLayer,layerCell);
					descriptorCell = layerDescriptors.R(Tuple.M(EM,descriptorCell.U),descriptorCell);
					sourceGroupLayers.I(layer);
					// Groups are handled in reverse order of their first appearance in the layer.
					for (int i = groups.Count-1; i>=0; i--) 
					{
						SSL group = (SSL) groups.EL(i);
						sourceGroupNodes.I(group);
						DLM groupNode = graph.KM();
						nodeTypes.P(groupNode,ATM.MM);
						if (nodeDescriptors!=null) 
						{
							nodeDescriptors.P(groupNode,Tuple.M(SM,group.M,descriptorCell.U));
						}
						group.T = groupNode;
						graph.YO(groupNode).F(0d,0d);
						sourceGroupNodeMap.D(groupNode,group);
						sourceLayer.I(groupNode);
						layerIds.H(groupNode,layer);
						// A group from an earlier layer with the same key is chained to this one:
						// chainEdge links the two group nodes, and the older group's pending edges
						// move here so the target phase finds them on the newest group.
						SSL previous = (SSL) openSourceGroups.I(group.M);
						if (previous!=null) 
						{
							PNM chainEdge = graph.IM(previous.T,groupNode);
							if (edgeDescriptors!=null) 
							{
								edgeDescriptors.P(chainEdge,Tuple.M(JM,nodeDescriptors.K(previous.T),nodeDescriptors.K(groupNode)));
							}
							previous.S = group.U = chainEdge;
							group.J = previous;
							previous.Z = group;
							group.O.D(previous.O);
							previous.O.Clear();
							previous.O = null;
						}
						PNM inConnector = null;
						groupCandidates.Clear();
						for (CMM cell = group.L.SM; cell!=null; cell = cell.T()) 
						{
							PNM edge = (PNM) cell.U;
							candidates.Clear();
							DLM source = edge.R;
							// Only consecutive edges from the same source share one inConnector.
							// Example: sources a, a, b give two connectors, while a, b, a gives
							// three.
							if (inConnector==null||source!=inConnector.R) 
							{
								// Candidates whose K.EM is true accumulate per inConnector and are
								// flushed here when the source changes, and once more after the
								// loop.
								if (groupCandidates.Count>0&&inConnector!=null) 
								{
									edgeCandidates.P(inConnector,((HML) groupCandidates).XM(new CAM[groupCandidates.Count]));
									groupCandidates.Clear();
								}
								inConnector = graph.IM(source,groupNode);
								if (edgeDescriptors!=null) 
								{
									edgeDescriptors.P(inConnector,Tuple.M(ZM,nodeLayerData.K(source),nodeDescriptors.K(groupNode)));
								}
								graph.AE(inConnector,graph.DE(edge));
								edgeData.P(inConnector,edgeData.K(edge));
							}
							if (edgeCandidates!=null) 
							{
								CAM[] candidateArray = (CAM[]) candidateProvider.K(edge);
								if (candidateArray!=null&&candidateArray.Length>0) 
								{
									for (int j = candidateArray.Length-1; j>=0; j--) 
									{
										if (!candidateArray[j].K.EM) 
										{
											candidates.I(candidateArray[j]);
										}
										else 
										{
											groupCandidates.I(candidateArray[j]);
										}
									}
								}
							}
							// An edge that also has a target key stays pending in group.O and is
							// wired in the target phase; otherwise it gets its own outConnector
							// now, recorded in group.Q for S().
							object targetKey = targetGroupIds.K(edge);
							if (targetKey!=null) 
							{
								group.O.I(edge);
							}
							else 
							{
								PNM outConnector = graph.IM(groupNode,edge.H);
								if (edgeDescriptors!=null) 
								{
									edgeDescriptors.P(outConnector,Tuple.M(FM,edgeLayerData.K(edge),nodeDescriptors.K(groupNode),nodeLayerData.K(edge.H)));
								}
								graph.PE(outConnector,graph.GE(edge));
								edgeLayoutData.P(outConnector,edgeLayoutData.K(edge));
								group.Q.D(edge,outConnector);
								if (candidates.Count>0) 
								{
									edgeCandidates.P(outConnector,((HML) candidates).XM(new CAM[candidates.Count]));
								}
							}
							// Original edges are only queued here; graph.CM runs after all layers
							// because the target phase still reads edges handled in the source
							// phase.
							if (visitedEdges.I(edge)) 
							{
								edgesToHide.I(edge);
							}
						}
						if (groupCandidates.Count>0&&inConnector!=null) 
						{
							edgeCandidates.P(inConnector,((HML) groupCandidates).XM(new CAM[groupCandidates.Count]));
							groupCandidates.Clear();
						}
						// A group with pending edges stays open under its key; if it is later
						// superseded by a same-key group, its pending set moves there.
						if (!group.O.H) 
						{
							openSourceGroups.D(group.M,group);
						}
					}
				}
				groupsByKey.V();
				groups.Clear();
				for (CMM cell = nextLayerNodes.SM; cell!=null; cell = cell.T()) 
				{
					DLM node = (DLM) cell.U;
					for (PNM edge = node.KM; edge!=null; edge = edge.OM) 
					{
						object key = targetGroupIds.K(edge);
						if (key!=null) 
						{
							SSL group = (SSL) groupsByKey.I(key);
							if (group==null) 
							{
								group = new SSL(key);
								groupsByKey.D(key,group);
								groups.I(group);
							}
							group.L.I(edge);
						}
					}
				}
				if (groupsByKey.Z()>0) 
				{
					layer++;
					ALM targetLayer = new ALM();
					layerCell = M.R(targetLayer,layerCell);
					// Uses the next descriptor entry, because the target layer serves the original
					// next layer.
					descriptorCell = layerDescriptors.R(Tuple.M(TM,descriptorCell.T().U),descriptorCell);
					targetGroupLayers.I(layer);
					for (int i = groups.Count-1; i>=0; i--) 
					{
						SSL group = (SSL) groups.EL(i);
						targetGroupNodes.I(group);
						DLM groupNode = graph.KM();
						if (nodeDescriptors!=null) 
						{
							nodeDescriptors.P(groupNode,Tuple.M(UM,group.M,descriptorCell.U));
						}
						nodeTypes.P(groupNode,ATM.MM);
						group.T = groupNode;
						graph.YO(groupNode).F(0d,0d);
						targetGroupNodeMap.D(groupNode,group);
						targetLayer.I(groupNode);
						layerIds.H(groupNode,layer);
						// Same-key target groups are only linked through J/Z here; their chain
						// edge is created later, when an edge has to pass through them.
						SSL previous = (SSL) lastTargetGroups.I(group.M);
						if (previous!=null) 
						{
							previous.Z = group;
							group.J = previous;
						}
						lastTargetGroups.D(group.M,group);
						PNM outConnector = null;
						connectorCandidates.Clear();
						for (CMM cell = group.L.SM; cell!=null; cell = cell.T()) 
						{
							candidates.Clear();
							groupCandidates.Clear();
							PNM edge = (PNM) cell.U;
							DLM target = edge.H;
							// As in the source phase, an outConnector is shared only by
							// consecutive edges with the same target.
							if (outConnector==null||target!=outConnector.H) 
							{
								if (connectorCandidates.Count>0&&outConnector!=null) 
								{
									edgeCandidates.P(outConnector,((HML) connectorCandidates).XM(new CAM[connectorCandidates.Count]));
									connectorCandidates.Clear();
								}
								outConnector = graph.IM(groupNode,target);
								if (edgeDescriptors!=null) 
								{
									edgeDescriptors.P(outConnector,Tuple.M(QM,nodeDescriptors.K(groupNode),nodeLayerData.K(target)));
								}
								graph.PE(outConnector,graph.GE(edge));
								edgeLayoutData.P(outConnector,edgeLayoutData.K(edge));
							}
							if (edgeCandidates!=null) 
							{
								CAM[] candidateArray = (CAM[]) candidateProvider.K(edge);
								if (candidateArray!=null&&candidateArray.Length>0) 
								{
									for (int j = candidateArray.Length-1; j>=0; j--) 
									{
										VVM candidateInfo = candidateArray[j].K;
										sbyte kind = (sbyte) candidateInfo.V;
										// Candidates of kind 2 attach to the shared outConnector.
										// The rest go either to the per-edge link or connector, or
										// to the group candidates.
										if (kind==2) 
										{
											connectorCandidates.I(candidateArray[j]);
										}
										else if (!candidateInfo.EM) 
										{
											candidates.I(candidateArray[j]);
										}
										else 
										{
											groupCandidates.I(candidateArray[j]);
										}
									}
								}
							}
							object sourceKey = sourceGroupIds.K(edge);
							SSL sourceGroup = null;
							SSL current = group;
							DLM sourceNode;
							// For an edge in both kinds of group, current walks back along J while
							// the earlier target group lies in a higher layer than the source
							// group node. Missing chain edges are created on the way, so current
							// ends on the first target group after the source group.
							if (sourceKey!=null) 
							{
								sourceGroup = (SSL) openSourceGroups.I(sourceKey);
								sourceNode = sourceGroup.T;
								int sourceLayerId = layerIds.G(sourceNode);
								while (current.J!=null&&layerIds.G(current.J.T)>sourceLayerId) 
								{
									if (current.U==null) 
									{
										current.U = current.J.S = graph.IM(current.J.T,current.T);
										if (edgeDescriptors!=null) 
										{
											edgeDescriptors.P(current.U,Tuple.M(JM,nodeDescriptors.K(current.J.T),nodeDescriptors.K(current.T)));
										}
									}
									current = current.J;
								}
							}
							else 
							{
								sourceNode = edge.R;
							}
							// The existing link (via RM) or a new one joins the source group node
							// to current. Its candidates are merged with any already stored. When
							// the edge leaves the source group's pending set and that set reports
							// H, the key is no longer open.
							if (sourceGroup!=null) 
							{
								PNM link = sourceGroup.T.RM(current.T);
								if (link!=null) 
								{
									if (candidates.Count>0) 
									{
										CAM[] existing = (CAM[]) edgeCandidates.K(link);
										if (existing!=null) 
										{
											for (int j = existing.Length-1; j>=0; j--) 
											{
												candidates.I(existing[j]);
											}
										}
										edgeCandidates.P(link,((HML) candidates).XM(new CAM[candidates.Count]));
									}
								}
								else 
								{
									link = graph.IM(sourceGroup.T,current.T);
									if (edgeDescriptors!=null) 
									{
										edgeDescriptors.P(link,Tuple.M(JM,nodeDescriptors.K(sourceGroup.T),nodeDescriptors.K(current.T)));
									}
									if (candidates.Count>0) 
									{
										edgeCandidates.P(link,((HML) candidates).XM(new CAM[candidates.Count]));
									}
								}
								sourceGroup.Q.D(edge,link);
								current.Q.D(edge,link);
								sourceGroup.O.Remove(edge);
								if (sourceGroup.O.H) 
								{
									openSourceGroups.G(sourceKey);
								}
							}
							else 
							{
								// Without a source key, current is still this group, and the
								// edge's own source is connected directly.
								PNM connector = graph.IM(sourceNode,current.T);
								if (edgeDescriptors!=null) 
								{
									edgeDescriptors.P(connector,Tuple.M(YM,edgeLayerData.K(edge),nodeLayerData.K(sourceNode),nodeDescriptors.K(current.T)));
								}
								current.Q.D(edge,connector);
								graph.AE(connector,graph.DE(edge));
								edgeData.P(connector,edgeData.K(edge));
								if (candidates.Count>0) 
								{
									// Both candidate lists are stored together by adding
									// candidates into groupCandidates first.
									if (groupCandidates.Count>0) 
									{
										groupCandidates.D((HML) candidates);
										edgeCandidates.P(connector,((HML) groupCandidates).XM(new CAM[groupCandidates.Count]));
									}
									else 
									{
										edgeCandidates.P(connector,((HML) candidates).XM(new CAM[candidates.Count]));
									}
								}
								else if (groupCandidates.Count>0) 
								{
									edgeCandidates.P(connector,((HML) groupCandidates).XM(new CAM[groupCandidates.Count]));
								}
							}
							if (visitedEdges.I(edge)) 
							{
								edgesToHide.I(edge);
							}
						}
						if (connectorCandidates.Count>0&&outConnector!=null) 
						{
							edgeCandidates.P(outConnector,((HML) connectorCandidates).XM(new CAM[connectorCandidates.Count]));
							connectorCandidates.Clear();
						}
					}
				}
				// layerCell may now be an inserted layer; advancing from it reaches the original
				// next layer.
				descriptorCell = descriptorCell.T();
				layerCell = layerCell.T();
				layer++;
			}
			// Gives the nodes of the layer in M.OM the index following all earlier layers.
			for (CMM cell = ((ALM) M.OM).SM; cell!=null; cell = cell.T()) 
			{
				layerIds.H(cell.U,layer);
			}
			for (int i = edgesToHide.Count-1; i>=0; i--) 
			{
				graph.CM((PNM) edgesToHide.EL(i));
			}
		}

		/// <summary>
		/// Must follow M(RNM), whose group lists it reads; the indices feed the O() and L()
		/// accessors.
		/// </summary>
		public virtual void L(RNM M) 
		{
			sourceLayerIds = new CYO();
			CMM CMM = sourceGroupNodes.SM;
			while (CMM!=null)
			{
				SSL SSL = (SSL) CMM.U;
				sourceLayerIds.I(layerIds.K(SSL.T));
				CMM = CMM.T();
			}
			targetLayerIds = new CYO();
			CMM = targetGroupNodes.SM;
			while (CMM!=null)
			{
				SSL SSL = (SSL) CMM.U;
				targetLayerIds.I(layerIds.K(SSL.T));
				CMM = CMM.T();
			}
		}

		/// <summary>
		/// Must run after the connectors have their geometry. For each grouped edge, it walks the
		/// connector chain and feeds the bend points to the edge's path, copying the path's end
		/// values Q and F from the first and last connector.
		/// </summary>
		public virtual void S() 
		{
			for (CMM cell = sourceGroupNodes.SM; cell!=null; cell = cell.T()) 
			{
				SSL group = (SSL) cell.U;
				for (CMM edgeCell = group.L.SM; edgeCell!=null; edgeCell = edgeCell.T()) 
				{
					PNM edge = (PNM) edgeCell.U;
					QDM path;
					// When graph.TL(edge) is false, RM is called on the edge and its path is reset
					// with Z() before being refilled.
					if (graph.TL(edge)) 
					{
						path = graph.KO(edge);
					}
					else 
					{
						graph.RM(edge);
						path = graph.KO(edge);
						path.Z();
					}
					PNM connector = group.T.XM(edge.R);
					while (connector!=null) 
					{
						QDM connectorPath = graph.KO(connector);
						// Endpoints of inner connectors sit on group nodes, so their points are
						// added as bends, and only the outermost connectors pass on Q and F.
						if (connector.R!=edge.R) 
						{
							FC sourcePoint = graph.VE(connector);
							path.J(sourcePoint.M,sourcePoint.L);
						}
						else 
						{
							path.Q = connectorPath.Q;
						}
						for (int i = 0; i<connectorPath.T(); i++) 
						{
							FC point = connectorPath.S(i);
							path.J(point.M,point.L);
						}
						if (connector.H!=edge.H) 
						{
							FC targetPoint = graph.BE(connector);
							path.J(targetPoint.M,targetPoint.L);
						}
						else 
						{
							path.F = connectorPath.F;
						}
						// Continues through the group's connector for this edge, or the chain edge
						// S, until the walk reaches the edge's target or a node that is not a
						// source group node.
						connector = FindSourceConnector(connector.H,edge);
					}
				}
			}
			XNM points = new BML(50);
			for (CMM cell = targetGroupNodes.SM; cell!=null; cell = cell.T()) 
			{
				SSL group = (SSL) cell.U;
				for (CMM edgeCell = group.L.SM; edgeCell!=null; edgeCell = edgeCell.T()) 
				{
					PNM edge = (PNM) edgeCell.U;
					QDM path;
					if (graph.TL(edge)) 
					{
						path = graph.KO(edge);
					}
					else 
					{
						graph.RM(edge);
						path = graph.KO(edge);
						path.Z();
					}
					// Target chains are walked backward from the edge's target. Points are
					// gathered in reverse and replayed from the end of the list, so path.J still
					// receives them in source-to-target order.
					PNM connector = group.T.RM(edge.H);
					points.Clear();
					while (connector!=null) 
					{
						QDM connectorPath = graph.KO(connector);
						if (connector.H!=edge.H) 
						{
							points.I(graph.BE(connector));
						}
						else 
						{
							path.F = connectorPath.F;
						}
						for (int i = connectorPath.T()-1; i>=0; i--) 
						{
							points.I(connectorPath.S(i));
						}
						if (connector.R!=edge.R) 
						{
							points.I(graph.VE(connector));
						}
						else 
						{
							path.Q = connectorPath.Q;
						}
						connector = FindTargetConnector(connector.R,edge);
					}
					for (int i = points.Count-1; i>=0; i--) 
					{
						FC point = (FC) points.EL(i);
						path.J(point.M,point.L);
					}
				}
			}
			// Group nodes are passed to graph.DM only after every path has been rebuilt, since the
			// walks read their connectors.
			for (CMM cell = sourceGroupNodes.SM; cell!=null; cell = cell.T()) 
			{
				DLM groupNode = ((SSL) cell.U).T;
				if (graph.TL(groupNode)) 
				{
					graph.DM(groupNode);
				}
			}
			for (CMM cell = targetGroupNodes.SM; cell!=null; cell = cell.T()) 
			{
				DLM groupNode = ((SSL) cell.U).T;
				if (graph.TL(groupNode)) 
				{
					graph.DM(groupNode);
				}
			}
		}

		/// <summary>
		/// Returns null at the edge's target or at a node that is not a source group node.
		/// Otherwise it returns the group's own connector for the edge, falling back to the
		/// outgoing chain edge S.
		/// </summary>
		private PNM FindSourceConnector(DLM groupNode,PNM edge) 
		{
			if (groupNode==edge.H)
			{
				return null;
			}
			SSL SSL = (SSL) sourceGroupNodeMap.I(groupNode);
			if (SSL==null)
			{
				return null;
			}
			PNM POM = (PNM) SSL.Q.I(edge);
			if (POM==null)
			{
				POM = SSL.S;
			}
			return POM;
		}

		/// <summary>
		/// Falls back to the incoming chain edge U. It returns null when that connector starts at a
		/// source group node, because the source pass of S() already traced that segment.
		/// </summary>
		private PNM FindTargetConnector(DLM groupNode,PNM edge) 
		{
			if (groupNode==edge.R)
			{
				return null;
			}
			SSL SSL = (SSL) targetGroupNodeMap.I(groupNode);
			if (SSL==null)
			{
				return null;
			}
			PNM POM = (PNM) SSL.Q.I(edge);
			if (POM==null)
			{
				POM = SSL.U;
			}
			if (POM!=null&&sourceGroupNodeMap.K(POM.R))
			{
				return null;
			}
			return POM;
		}

		/// <summary>
		/// The candidate map is handed to graph.LO and the provider's UM runs only when candidates
		/// were set up; afterwards the instance cannot be reused.
		/// </summary>
		public virtual void M() 
		{
			if (candidateProvider!=null)
			{
				candidateProvider.UM();
				graph.LO(edgeCandidates);
				edgeCandidates = null;
				candidateProvider = null;
			}
			nodeData = null;
			layerIds = null;
			graph = null;
			edgeData = null;
			sourceGroupIds = null;
			sourceGroupLayers = null;
			sourceGroupNodes = null;
			sourceGroupNodeMap = null;
			edgeLayoutData = null;
			targetGroupIds = null;
			targetGroupLayers = null;
			targetGroupNodes = null;
			targetGroupNodeMap = null;
			sourceLayerIds = null;
			targetLayerIds = null;
			nodeDescriptors = null;
			nodeLayerData = null;
			edgeDescriptors = null;
			edgeLayerData = null;
		}

		internal virtual XFO L() 
		{
			return targetLayerIds;
		}

		internal virtual XFO O() 
		{
			return sourceLayerIds;
		}

		/// <summary>
		/// State of one group: M is the key, L its member edges, and O the member edges still
		/// waiting for a target-group link. T is the created group node, S and U the outgoing and
		/// incoming chain edges, and J and Z the previous and next groups with the same key. Q maps
		/// each member edge to the connector leaving the group node for it.
		/// </summary>
		internal sealed class SSL 
		{
			public object M;
			public RNM L;
			public XFO O;
			public DLM T;
			public PNM S;
			public PNM U;
			public USL.SSL J;
			public USL.SSL Z;
			public CFO Q;
			public SSL(object M) 
			{
				L = new RNM();
				O = new CYO();
				Q = new VYO();
				this.M = M;
			}
		}
	}
}
