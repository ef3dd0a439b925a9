/*
 * Expands a layered graph by adding extra layers of connector nodes where edges share group ids,
 * then folds the results back. For each pair of neighbouring layers, az(eB) gathers outgoing edges
 * by source group id and incoming edges by target group id. For each group found, it adds a
 * connector node in a new layer and sends the edges through it, chaining connectors of the same
 * group across layers. The original edges are removed at the end. After layout, G() rebuilds each
 * original edge's path from the pieces and deletes the connector nodes, and m() restores the mark
 * data and drops all references. The expected order of calls is the constructor, optionally f,
 * then az(eB), aS(eB), G and m.
 */
namespace m {
	using System;
	
	/// <summary>
	/// Holds the state shared by the insertion pass, the path rebuild and the cleanup; the
	/// connector lists and node lookups filled in by az(eB) are read by G, H and q.
	/// </summary>
	internal sealed class eWO {

		private WH sourceGroupIds = null;
		private WH targetGroupIds = null;
		private WR layerIndices = null;
		private WR auxiliaryData = null;
		private WO sourceEdgeData = null;
		private WO targetEdgeData = null;
		private TK graph = null;
		private eB sourceConnectors = null;
		private eB targetConnectors = null;
		private eB sourceConnectorLayers = null;
		private eB targetConnectorLayers = null;

		private TH sourceConnectorsByNode = null;
		private TH targetConnectorsByNode = null;
		private TB sourceConnectorLayerValues = null;
		private TB targetConnectorLayerValues = null;

		/// <summary>
		/// Replacement mark arrays written for the new edges; this stays null when the graph has no
		/// Kv.c data, and every write to it is reached only through a check of edgeMarks or of a
		/// non-empty mark list built from edgeMarksBackup.
		/// </summary>
		private WO edgeMarks = null;
		private aK edgeMarksBackup = null;
		private WR nodeDescriptors = null;
		private WH originalNodes = null;
		private WO edgeDescriptors = null;
		private WH originalEdges = null;
		private eB layerDescriptors = null;

		/// <summary>
		/// Mark handling is switched on only if the graph already carries Kv.c data; the original
		/// marks are then read through edgeMarksBackup while the new edges get theirs in edgeMarks.
		/// </summary>
		public eWO(TK layoutGraph, WR layerMap, eB descriptors, WR data, WH sourceGroups, WH targetGroups, WO sourceData, WO targetData) {
			layerDescriptors = descriptors;
			graph = layoutGraph;
			sourceGroupIds = sourceGroups;
			targetGroupIds = targetGroups;
			layerIndices = layerMap;
			auxiliaryData = data;
			sourceEdgeData = sourceData;
			targetEdgeData = targetData;
			WH markData = layoutGraph.Pt(Kv.c);
			if (markData != null) {
				edgeMarks = layoutGraph.Vn();
				edgeMarksBackup = new aK((WH)edgeMarks, (zaldaNia.jalsaTro.Algorithms.Graph)layoutGraph, Kv.c);
			}
		}

		/// <summary>
		/// Descriptor maps are optional; when f is never called they stay null and az skips every
		/// descriptor write guarded by a null check.
		/// </summary>
		public void f(WR nodeDescriptorMap, WH originalNodeMap, WO edgeDescriptorMap, WH originalEdgeMap) {
			nodeDescriptors = nodeDescriptorMap;
			edgeDescriptors = edgeDescriptorMap;
			originalNodes = originalNodeMap;
			originalEdges = originalEdgeMap;
		}

		public bool d() {
			return true;
		}

		/// <summary>
		/// Valid only after az(eB) has built both lookups.
		/// </summary>
		public bool aS(WC node) {
			return sourceConnectorsByNode.Px(node) || targetConnectorsByNode.Px(node);
		}

		/// <summary>
		/// Returns the group id of the connector behind a node, checking source connectors first,
		/// or null for ordinary nodes.
		/// </summary>
		public object az(WC node) {
			RGc connector;
			if ((connector = (eWO.RGc)sourceConnectorsByNode.Pz(node)) != null)
				return connector.I;
			if ((connector = (eWO.RGc)targetConnectorsByNode.Pz(node)) != null)
				return connector.I;
			return null;
		}

		/// <summary>
		/// Main insertion pass over layers, which is modified in place; on return, layerIndices
		/// holds the new layer number of every node.
		/// </summary>
		public void az(eB layers) {
			WR nodeTypes = sJ.Hu(graph);
			Wz edgesToRemove = new Wz(255);
			TB handledEdges = new TR();
			sourceConnectors = new eB();
			targetConnectors = new eB();
			sourceConnectorLayers = new eB();
			targetConnectorLayers = new eB();
			sourceConnectorsByNode = new TO();
			targetConnectorsByNode = new TO();
			int layerIndex = 0;
			TH pendingSourceConnectors = new TO();
			TH lastTargetConnectors = new TO();
			TH connectorsByGroup = new TO();
			WU connectors = new Wz(255);
			WU leadingMarks = new Wz();
			WU targetMarks = new Wz();
			WU trailingMarks = new Wz();
			eO layerDescriptorCell = layerDescriptors.L;
			eO layerCell = layers.L;
			// Stops one layer before the end because each step needs the following layer; the last
			// layer's indices are set after the loop.
			while (layerCell.m() != null) {
				Wp layer = (Wp)layerCell.E;
				Wp nextLayer = (Wp)layerCell.m().E;
				connectorsByGroup.gg();
				connectors.Clear();
				eO nodeCell = layer.L;
				while (nodeCell != null) {
					WC node = (WC)nodeCell.E;
					layerIndices.L(node, layerIndex);
					Wv edge = node.E;
					while (edge != null) {
						// Collects this layer's outgoing edges by source group id, in order of
						// first appearance, so each group gets one connector per layer.
						object groupId = sourceGroupIds.U(edge);
						if (groupId != null) {
							RGc connector = (RGc)connectorsByGroup.Pz(groupId);
							if (connector == null) {
								connector = new RGc(groupId);
								connectorsByGroup.V(groupId, connector);
								connectors.Add(connector);
							}
							connector.u.Add(edge);
						}
						edge = edge.S;
					}
					nodeCell = nodeCell.m();
				}

				if (connectorsByGroup.gO() > 0) {
					layerIndex++;
					Wp sourceLayer = new Wp();
					// The new layer goes right after the current one and layerCell moves onto it,
					// so a target layer added later lands between it and nextLayer.
					layerCell = layers.J(sourceLayer, layerCell);
					layerDescriptorCell = layerDescriptors.J(zaldaNia.jalsaTro.Algorithms.Util.Tuple.H(N, layerDescriptorCell.E), layerDescriptorCell);
					sourceConnectorLayers.Add(layerIndex);
					// Connectors are taken in reverse order of first appearance when nodes are
					// created.
					for (int index = connectors.u - 1; index >= 0; index--) {
						RGc connector = (RGc)connectors.I(index);
						sourceConnectors.Add(connector);
						WC connectorNode = graph.w();
						nodeTypes.U(connectorNode, sJ.asf);
						if (nodeDescriptors != null) {
							nodeDescriptors.U(connectorNode, zaldaNia.jalsaTro.Algorithms.Util.Tuple.w(bru, connector.I, layerDescriptorCell.E));
						}
						connector.O = connectorNode;
						graph.PW(connectorNode).x(0, 0);
						sourceConnectorsByNode.V(connectorNode, connector);
						sourceLayer.Add(connectorNode);
						layerIndices.L(connectorNode, layerIndex);
						// A connector of the same group from an earlier layer still has
						// target-group edges waiting in l. It is chained to the new connector: the
						// link between them becomes previous.k and connector.w, and the waiting
						// edges move to the new connector.
						RGc previous = (RGc)pendingSourceConnectors.Pz(connector.I);
						if (previous != null) {
							Wv link = graph.x(previous.O, connectorNode);
							if (edgeDescriptors != null) {
								edgeDescriptors.U(link, zaldaNia.jalsaTro.Algorithms.Util.Tuple.w(J, nodeDescriptors.U(previous.O), nodeDescriptors.U(connectorNode)));
							}
							previous.k = connector.w = link;
							connector.S = previous;
							previous.brz = connector;
							((WG)connector.l).g((WG)previous.l);
							previous.l.Clear();
							previous.l = null;
						}

						Wv inEdge = null;
						leadingMarks.Clear();
						eO edgeCell = connector.u.L;
						while (edgeCell != null) {
							Wv edge = (Wv)edgeCell.E;
							trailingMarks.Clear();
							WC source = edge.c;
							// One in-edge is made per run of consecutive edges that share a
							// source. For example, edges from A, A and B give two in-edges, and
							// the first one gets the leading marks from both A edges.
							if (inEdge == null || source != inEdge.c) {
								if (leadingMarks.u > 0 && inEdge != null) {
									edgeMarks.U(inEdge, ((WG)leadingMarks).F(new KH[leadingMarks.u]));
									leadingMarks.Clear();
								}
								inEdge = graph.x(source, connectorNode);
								if (edgeDescriptors != null) {
									edgeDescriptors.U(inEdge, zaldaNia.jalsaTro.Algorithms.Util.Tuple.w(brv, originalNodes.U(source), nodeDescriptors.U(connectorNode)));
								}
								graph.q(inEdge, graph.ws(edge));
								sourceEdgeData.U(inEdge, sourceEdgeData.U(edge));
							}
							if (edgeMarks != null) {
								KH[] marks = (KH[])edgeMarksBackup.U(edge);
								if (marks != null) {
									for (int markIndex = marks.Length - 1; markIndex >= 0; markIndex--) {
										// Marks whose g.g is set stay on the source side (the
										// in-edge); the rest go to the edge leaving the connector.
										if (marks[markIndex].g.g) {
											leadingMarks.Add(marks[markIndex]);
										} else {
											trailingMarks.Add(marks[markIndex]);
										}
									}
								}
							}
							// Edges that also have a target group get no out-edge yet; the target
							// pass connects them later from the pending connector.
							if (targetGroupIds.U(edge) != null) {
								connector.l.Add(edge);
							} else {
								Wv outEdge = graph.x(connectorNode, edge.M);
								if (edgeDescriptors != null) {
									edgeDescriptors.U(outEdge, zaldaNia.jalsaTro.Algorithms.Util.Tuple.S(brx, originalEdges.U(edge), nodeDescriptors.U(connectorNode), originalNodes.U(edge.M)));
								}
								graph.k(outEdge, graph.wa(edge));
								targetEdgeData.U(outEdge, targetEdgeData.U(edge));
								// B maps each original edge to the edge that carries it out of
								// this connector; G uses it to walk the path.
								connector.B.V(edge, outEdge);
								if (trailingMarks.u > 0) {
									edgeMarks.U(outEdge, ((WG)trailingMarks).F(new KH[trailingMarks.u]));
								}
							}
							// An edge can be handled in both the source and the target pass, so it
							// is queued for removal only once.
							if (handledEdges.Add(edge)) {
								edgesToRemove.Add(edge);
							}
							edgeCell = edgeCell.m();
						}
						if (leadingMarks.u > 0 && inEdge != null) {
							edgeMarks.U(inEdge, ((WG)leadingMarks).F(new KH[leadingMarks.u]));
							leadingMarks.Clear();
						}
						// A connector that still holds waiting edges stays pending, replacing any
						// earlier connector of that group, so later layers can chain to it or link
						// to it.
						if (!connector.l.k) {
							pendingSourceConnectors.V(connector.I, connector);
						}
					}
				}

				connectorsByGroup.gg();
				connectors.Clear();
				nodeCell = nextLayer.L;
				while (nodeCell != null) {
					WC node = (WC)nodeCell.E;
					// Same grouping as above, but over the incoming edges of the following
					// original layer, by target group id.
					Wv edge = node.m;
					while (edge != null) {
						object groupId = targetGroupIds.U(edge);
						if (groupId != null) {
							RGc connector = (RGc)connectorsByGroup.Pz(groupId);
							if (connector == null) {
								connector = new RGc(groupId);
								connectorsByGroup.V(groupId, connector);
								connectors.Add(connector);
							}
							connector.u.Add(edge);
						}
						edge = edge.U;
					}
					nodeCell = nodeCell.m();
				}

				if (connectorsByGroup.gO() > 0) {
					layerIndex++;
					Wp targetLayer = new Wp();
					layerCell = layers.J(targetLayer, layerCell);
					// The target layer's descriptor refers to the next original layer's descriptor
					// rather than the current one.
					layerDescriptorCell = layerDescriptors.J(zaldaNia.jalsaTro.Algorithms.Util.Tuple.H(S, layerDescriptorCell.m().E), layerDescriptorCell);
					targetConnectorLayers.Add(layerIndex);
					for (int index = connectors.u - 1; index >= 0; index--) {
						RGc connector = (RGc)connectors.I(index);
						targetConnectors.Add(connector);
						WC connectorNode = graph.w();
						if (nodeDescriptors != null) {
							nodeDescriptors.U(connectorNode, zaldaNia.jalsaTro.Algorithms.Util.Tuple.w(Y, connector.I, layerDescriptorCell.E));
						}
						nodeTypes.U(connectorNode, sJ.asf);
						connector.O = connectorNode;
						graph.PW(connectorNode).x(0, 0);
						targetConnectorsByNode.V(connectorNode, connector);
						targetLayer.Add(connectorNode);
						layerIndices.L(connectorNode, layerIndex);
						// Target connectors of one group are chained through S and brz, but the
						// link between them is only made on demand below.
						RGc previous = (RGc)lastTargetConnectors.Pz(connector.I);
						if (previous != null) {
							previous.brz = connector;
							connector.S = previous;
						}
						lastTargetConnectors.V(connector.I, connector);

						Wv outEdge = null;
						targetMarks.Clear();
						eO edgeCell = connector.u.L;
						while (edgeCell != null) {
							trailingMarks.Clear();
							leadingMarks.Clear();
							Wv edge = (Wv)edgeCell.E;
							WC target = edge.M;
							// One out-edge per run of consecutive edges that share a target, the
							// same way the in-edges are made on the source side.
							if (outEdge == null || target != outEdge.M) {
								if (targetMarks.u > 0 && outEdge != null) {
									edgeMarks.U(outEdge, ((WG)targetMarks).F(new KH[targetMarks.u]));
									targetMarks.Clear();
								}
								outEdge = graph.x(connectorNode, target);
								if (edgeDescriptors != null) {
									edgeDescriptors.U(outEdge, zaldaNia.jalsaTro.Algorithms.Util.Tuple.w(brw, nodeDescriptors.U(connectorNode), originalNodes.U(target)));
								}
								graph.k(outEdge, graph.wa(edge));
								targetEdgeData.U(outEdge, targetEdgeData.U(edge));
							}
							if (edgeMarks != null) {
								KH[] marks = (KH[])edgeMarksBackup.U(edge);
								if (marks != null) {
									for (int markIndex = marks.Length - 1; markIndex >= 0; markIndex--) {
										KO markInfo = marks[markIndex].g;
										// Marks whose B equals 2 go to the target-side out-edge;
										// the rest are split by g.g as on the source side.
										if ((sbyte)markInfo.B == 2) {
											targetMarks.Add(marks[markIndex]);
										} else if (markInfo.g) {
											leadingMarks.Add(marks[markIndex]);
										} else {
											trailingMarks.Add(marks[markIndex]);
										}
									}
								}
							}

							object sourceGroupId = sourceGroupIds.U(edge);
							RGc sourceConnector = null;
							RGc current = connector;
							WC source;
							if (sourceGroupId != null) {
								sourceConnector = (RGc)pendingSourceConnectors.Pz(sourceGroupId);
								source = sourceConnector.O;
								int sourceLayerIndex = layerIndices.L(source);
								// Walks back along the target chain while the previous connector
								// lies in a layer below the source connector, adding any missing
								// chain links. Example: source connector in layer 3, target
								// connectors of the group in layers 6 and 9. Starting at 9, the
								// 6→9 link is made, the walk stops at 6, and the source connector
								// links to 6.
								while (current.S != null && layerIndices.L(current.S.O) > sourceLayerIndex) {
									if (current.w == null) {
										current.w = current.S.k = graph.x(current.S.O, current.O);
										if (edgeDescriptors != null) {
											edgeDescriptors.U(current.w, zaldaNia.jalsaTro.Algorithms.Util.Tuple.w(J, nodeDescriptors.U(current.S.O), nodeDescriptors.U(current.O)));
										}
									}
									current = current.S;
								}
							} else {
								source = edge.c;
							}

							if (sourceConnector != null) {
								// An existing link between the two connectors is reused; its
								// trailing marks are merged with the earlier marks kept after the
								// new ones.
								Wv link = sourceConnector.O.Y(current.O);
								if (link == null) {
									link = graph.x(sourceConnector.O, current.O);
									if (edgeDescriptors != null) {
										edgeDescriptors.U(link, zaldaNia.jalsaTro.Algorithms.Util.Tuple.w(J, nodeDescriptors.U(sourceConnector.O), nodeDescriptors.U(current.O)));
									}
									if (trailingMarks.u > 0) {
										edgeMarks.U(link, ((WG)trailingMarks).F(new KH[trailingMarks.u]));
									}
								} else if (trailingMarks.u > 0) {
									KH[] existingMarks = (KH[])edgeMarks.U(link);
									if (existingMarks != null) {
										for (int markIndex = existingMarks.Length - 1; markIndex >= 0; markIndex--) {
											trailingMarks.Add(existingMarks[markIndex]);
										}
									}
									edgeMarks.U(link, ((WG)trailingMarks).F(new KH[trailingMarks.u]));
								}
								sourceConnector.B.V(edge, link);
								current.B.V(edge, link);
								// Once the source connector has no waiting edges left, it leaves
								// the pending table, so later layers start a new chain for that
								// group.
								sourceConnector.l.Remove(edge);
								if (sourceConnector.l.k) {
									pendingSourceConnectors.gO(sourceGroupId);
								}
							} else {
								// With no source group, the edge's own source connects straight to
								// the reached target connector, and the connector's leading marks
								// come before its trailing ones.
								Wv inEdge = graph.x(source, current.O);
								if (edgeDescriptors != null) {
									edgeDescriptors.U(inEdge, zaldaNia.jalsaTro.Algorithms.Util.Tuple.S(bry, originalEdges.U(edge), originalNodes.U(source), nodeDescriptors.U(current.O)));
								}
								current.B.V(edge, inEdge);
								graph.q(inEdge, graph.ws(edge));
								sourceEdgeData.U(inEdge, sourceEdgeData.U(edge));
								if (trailingMarks.u > 0) {
									if (leadingMarks.u > 0) {
										leadingMarks.g((WG)trailingMarks);
										edgeMarks.U(inEdge, ((WG)leadingMarks).F(new KH[leadingMarks.u]));
									} else {
										edgeMarks.U(inEdge, ((WG)trailingMarks).F(new KH[trailingMarks.u]));
									}
								} else if (leadingMarks.u > 0) {
									edgeMarks.U(inEdge, ((WG)leadingMarks).F(new KH[leadingMarks.u]));
								}
							}
							if (handledEdges.Add(edge)) {
								edgesToRemove.Add(edge);
							}
							edgeCell = edgeCell.m();
						}
						if (targetMarks.u > 0 && outEdge != null) {
							edgeMarks.U(outEdge, ((WG)targetMarks).F(new KH[targetMarks.u]));
							targetMarks.Clear();
						}
					}
				}

				// Skips past any inserted layers to the original next layer; layerIndex is raised
				// for it in the same way.
				layerDescriptorCell = layerDescriptorCell.m();
				layerCell = layerCell.m();
				layerIndex++;
			}

			// The last layer is never the current layer in the loop, so its indices are set here.
			eO lastLayerCell = ((Wp)layers.V).L;
			while (lastLayerCell != null) {
				layerIndices.L(lastLayerCell.E, layerIndex);
				lastLayerCell = lastLayerCell.m();
			}
			// Original edges are removed only after all layers are done, because later layers
			// still read their group ids and data.
			for (int index = edgesToRemove.Count - 1; index >= 0; index--) {
				graph.PB((Wv)edgesToRemove.I(index));
			}
		}

		/// <summary>
		/// Records the layer value of each connector node in connector order, for reading through
		/// r() and q().
		/// </summary>
		public void aS(eB layers) {
			sourceConnectorLayerValues = new TR();
			eO cell = sourceConnectors.L;
			while (cell != null) {
				RGc sourceConnector = (RGc)cell.E;
				sourceConnectorLayerValues.Add(layerIndices.U(sourceConnector.O));
				cell = cell.m();
			}
			targetConnectorLayerValues = new TR();
			cell = targetConnectors.L;
			while (cell != null) {
				RGc targetConnector = (RGc)cell.E;
				targetConnectorLayerValues.Add(layerIndices.U(targetConnector.O));
				cell = cell.m();
			}
		}

		/// <summary>
		/// Rebuilds each original edge's path from the pieces. The source-side walk runs first and
		/// appends points in order; the target-side walk then appends its points.
		/// </summary>
		public void G() {
			eO connectorCell = sourceConnectors.L;
			while (connectorCell != null) {
				RGc connector = (RGc)connectorCell.E;
				eO edgeCell = connector.u.L;
				while (edgeCell != null) {
					Wv edge = (Wv)edgeCell.E;
					Ds path;
					// When graph.Pa is false for the edge, graph.Py is called and gL() is called
					// on the path from graph.PK before points are appended.
					if (graph.Pa(edge)) {
						path = graph.PK(edge);
					} else {
						graph.Py(edge);
						path = graph.PK(edge);
						path.gL();
					}
					// Starts at the piece from the edge's source into its source connector.
					Wv part = connector.O.VS(edge.c);
					while (part != null) {
						Ds partPath = graph.PK(part);
						// Where a piece starts at a connector, that endpoint becomes a bend; where
						// it starts at the real source, its T value is copied onto the path.
						if (part.c != edge.c) {
							ex sourcePoint = graph.wG(part);
							path.PO(sourcePoint.y, sourcePoint.w);
						} else {
							path.T = partPath.T;
						}
						for (int i = 0; i < partPath.gt(); i++) {
							ex bend = partPath.gL(i);
							path.PO(bend.y, bend.w);
						}
						if (part.M != edge.M) {
							ex targetPoint = graph.wT(part);
							path.PO(targetPoint.y, targetPoint.w);
						} else {
							path.g = partPath.g;
						}
						part = H(part.M, edge);
					}
					edgeCell = edgeCell.m();
				}
				connectorCell = connectorCell.m();
			}

			WU points = new Wz(50);
			connectorCell = targetConnectors.L;
			while (connectorCell != null) {
				RGc connector = (RGc)connectorCell.E;
				eO edgeCell = connector.u.L;
				while (edgeCell != null) {
					Wv edge = (Wv)edgeCell.E;
					Ds path;
					if (graph.Pa(edge)) {
						path = graph.PK(edge);
					} else {
						graph.Py(edge);
						path = graph.PK(edge);
						path.gL();
					}
					// The target side walks backwards from the real target, so points are gathered
					// in reverse and appended from the end of the list.
					Wv part = connector.O.Y(edge.M);
					points.Clear();
					while (part != null) {
						Ds partPath = graph.PK(part);
						if (part.M != edge.M) {
							points.Add(graph.wT(part));
						} else {
							path.g = partPath.g;
						}
						for (int i = partPath.gt() - 1; i >= 0; i--) {
							points.Add(partPath.gL(i));
						}
						if (part.c != edge.c) {
							points.Add(graph.wG(part));
						} else {
							path.T = partPath.T;
						}
						part = q(part.c, edge);
					}
					for (int i = points.u - 1; i >= 0; i--) {
						ex point = (ex)points.I(i);
						path.PO(point.y, point.w);
					}
					edgeCell = edgeCell.m();
				}
				connectorCell = connectorCell.m();
			}

			// Connector nodes are removed only after all paths are rebuilt, because H and q read
			// their edges.
			connectorCell = sourceConnectors.L;
			while (connectorCell != null) {
				WC node = ((RGc)connectorCell.E).O;
				if (graph.Pa(node)) {
					graph.r(node);
				}
				connectorCell = connectorCell.m();
			}
			connectorCell = targetConnectors.L;
			while (connectorCell != null) {
				WC node = ((RGc)connectorCell.E).O;
				if (graph.Pa(node)) {
					graph.r(node);
				}
				connectorCell = connectorCell.m();
			}
		}

		
		/// <summary>
		/// Next piece after reaching source: null at the edge's real target, else the edge's own
		/// replacement at a source connector, falling back to the chain link k.
		/// </summary>
		private Wv H(WC source, Wv edge) {
			if(source == edge.M) {
				return null;
			}
			RGc connector = (RGc)sourceConnectorsByNode.Pz(source);
			if (connector != null) {
				Wv replacement = (Wv)connector.B.Pz(edge);
				if (replacement != null) {
					return replacement;
				} else {
					return connector.k;
				}
			}
			return null;
		}

		/// <summary>
		/// Previous piece before reaching target. It returns null at the source connector link,
		/// because the source-side walk in G already added that piece.
		/// </summary>
		private Wv q(WC target, Wv edge) {
			if (target == edge.c) {
				return null;
			}
			RGc connector = (RGc)targetConnectorsByNode.Pz(target);
			if (connector != null) {
				Wv replacement = (Wv)connector.B.Pz(edge);
				if (replacement == null) {
					replacement = connector.w;
				}
				if (replacement != null && sourceConnectorsByNode.Px(replacement.c)) {
					return null;
				}
				return replacement;
			}
			return null;
		}

		/// <summary>
		/// Restores the original marks and disposes the edgeMarks map before dropping references;
		/// after this the object can't be used again.
		/// </summary>
		public void m() {
			if (edgeMarksBackup != null) {
				edgeMarksBackup.m();
				graph.rD(edgeMarks);
				edgeMarks = null;
				edgeMarksBackup = null;
			}
			auxiliaryData = null;
			layerIndices = null;
			graph = null;
			sourceEdgeData = null;
			sourceGroupIds = null;
			sourceConnectorLayers = null;
			sourceConnectors = null;
			sourceConnectorsByNode = null;
			targetEdgeData = null;
			targetGroupIds = null;
			targetConnectorLayers = null;
			targetConnectors = null;
			targetConnectorsByNode = null;
			sourceConnectorLayerValues = null;
			targetConnectorLayerValues = null;
			nodeDescriptors = null;
			originalNodes = null;
			edgeDescriptors = null;
			originalEdges = null;
		}
		/// <summary>
		/// Tags put into the descriptor tuples for new layers, nodes and edges.
		/// </summary>
		internal static readonly string N = "SourceGroupNodeLayer";
		internal static readonly string S = "TargetGroupNodeLayer";
		internal static readonly string bru = "SourceGroupNode";
		internal static readonly string Y = "TargetGroupNode";
		internal static readonly string J = "GroupNodeConnectorEdge";
		internal static readonly string brv = "SourceGroupNodeConnector";
		internal static readonly string brw = "TargetGroupNodeConnector";
		internal static readonly string brx = "SimpleSourceGroupNodeConnector";
		internal static readonly string bry = "SimpleTargetGroupNodeConnector";
		internal TB q() {
			return targetConnectorLayerValues;
		}

		internal TB r() {
			return sourceConnectorLayerValues;
		}

		internal sealed class RGc {
			public object I = null;
			public eB u = null;
			public TB l = null;
			public WC O = null;
			public Wv k = null;
			public Wv w = null;
			public RGc S = null;
			public RGc brz = null;
			public TH B = null;

			public RGc(object groupId) {
				u = new eB();
				l = new TR();
				B = new TO();
				I = groupId;
			}
		}
	}
}
