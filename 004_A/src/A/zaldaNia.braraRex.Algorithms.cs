using System;


namespace A
{
	
	
	using Math = System.Math;
	
	
	
	
	
	/// <summary> This layout stage routes edges that share a source or target group through
	/// additional nodes placed in inserted layers and afterwards rebuilds the paths of the
	/// original edges.
	/// </summary>
	internal class DTS
	{
		private const double Epsilon = 0.001;
		
		private static readonly double Sqrt2 = Math.Sqrt(2.0d);
		
		
		private MBE sourceGroupList;
		private MBE targetGroupList;
		
		
		private IVC sourceGroupsByNode;
		private IVC targetGroupsByNode;
		private DFS laneLookup;
		
		
		/// <summary> Gets the lookup that resolves the lane for a lane index.
		/// </summary>
		virtual internal DFS S()
		{
			return laneLookup;
		}
		
		/// <summary> Sets the lookup that resolves the lane for a lane index.
		/// </summary>
		virtual internal void S(DFS lookup)
		{
			laneLookup = lookup;
		}
		
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public DTS()
		{
		}
		
		
		/// <summary>
		/// Returns whether every edge of the group is marked with the default kind.
		/// </summary>
		private static bool AllEdgesMarked(DTS.MTS group, DVE.MVE edgeInfo)
		{
			if (edgeInfo == null)
				return false;
			
			JU cursor = group.P.JE();
			while (cursor.O)
			{
				DVE.UKE info = (DVE.UKE) edgeInfo.Q(cursor.SE);
				if (info == null)
					return false;
				if (info.V != YRE.L)
					return false;
				
				cursor.G();
			}
			
			
			return true;
		}
		
		/// <summary>
		/// Inserts the layers with the group nodes and routes the grouped edges through them.
		/// </summary>
		/// <param name="graph">The graph to layout.</param>
		/// <param name="layers">The layers of the graph.</param>
		/// <param name="layoutData">The data of the nodes and edges.</param>
		/// <param name="factory">Creates the group nodes and the new edges.</param>
		/// <param name="constraints">Receives the port constraints of the new edges.</param>
		/// <param name="originalConstraints">The port constraints of the original edges.</param>
		/// <param name="edgeInfo">The kind of each edge.</param>
		public virtual void  S(FZE graph, WVE layers, GVE layoutData, YVE factory, XBE constraints, DJC originalConstraints, DVE.MVE edgeInfo)
		{
			OBE groupingProvider = graph.RE(DVE.M);
			VKE grouping = groupingProvider != null ? (VKE) groupingProvider.Q(graph) : null;
			bool useLanes = grouping != null && grouping.O() && this.laneLookup != null;
			
			graph.RE(JDE.S);
			this.sourceGroupsByNode = new VAC();
			this.targetGroupsByNode = new VAC();
			IES replacedEdges = new IES(255);
			QVC replacedSet = new IAC();
			this.sourceGroupList = new MBE();
			this.targetGroupList = new MBE();
			IVC openSourceGroups = new VAC();
			IVC lastTargetGroups = new VAC();
			IVC groupsById = new VAC();
			DBE groups = new IES(255);
			DBE sourceSide = new IES();
			DBE targetSide = new IES();
			DBE remaining = new IES();
			int layerIndex = 0;
			
			// Each pass looks at one gap between adjacent layers; inserting group layers raises
			// the layer count, so the bound is read again on every pass.
			while (layerIndex < layers.V() - 1)
			{
				XVE layer = layers.R(layerIndex);
				XVE nextLayer = layers.R(layerIndex + 1);
				groupsById.U();
				groups.Clear();
				
				// outgoing edges of the current layer, by source group
				for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE) cell.K;
					for (ABE edge = node.AE; edge != null; edge = edge.SE)
					{
						// Only edges that point to a later layer are grouped here; same-layer and
						// backward edges keep their own route.
						if (layoutData.T(edge.G).M <= layer.Z)
							continue;
						object groupId = layoutData.L(edge).U;
						if (groupId == null)
							continue;
						DTS.MTS group = (DTS.MTS) groupsById.M(groupId);
						if (group == null)
						{
							group = new DTS.MTS(groupId);
							groupsById.D(groupId, group);
							groups.M((System.Object) group);
						}
						group.P.M((System.Object) edge);
					}
				}
				
				if (groupsById.V() > 0)
				{
					// The source group layer goes directly behind the current layer, so the index
					// moves forward first and the next layer slides down by one.
					layerIndex++;
					XVE groupLayer = layers.K(ORE.L, layerIndex);
					for (int i = groups.Count - 1; i >= 0; i--)
					{
						DTS.MTS group = (DTS.MTS) groups.NS(i);
						bool marked = DTS.AllEdgesMarked(group, edgeInfo);
						this.sourceGroupList.M((System.Object) group);
						KSE groupNode = factory.CS(groupLayer, group.S);
						group.R = groupNode;
						this.sourceGroupsByNode.D(groupNode, group);
						
						// A group id that already has a node in an earlier layer is chained to it,
						// so edges of the same source group share one trunk over several layers.
						DTS.MTS previous = (DTS.MTS) openSourceGroups.M(group.S);
						if (previous != null)
						{
							// The chain link takes its data from one edge that is still waiting,
							// or from no edge if none is waiting.
							ABE representative = previous.L.G ? null : (ABE) previous.L.HE().Z();
							ABE link = factory.FS(previous.R, groupNode, representative);
							if (marked)
								edgeInfo.R(link, DVE.UKE.L);
							previous.K = group.F = link;
							group.V = previous;
							previous.I = group;
							
							// the edges still waiting for their target group move on to this group
							HG pending = previous.L.HE();
							while (pending.I)
							{
								ABE pendingEdge = (ABE) pending.Z();
								if (group.T.M(pendingEdge))
									group.L.M((System.Object) pendingEdge);
							}
							// The earlier group is closed from now on; later lookups of this id
							// must find the new group in openSourceGroups.
							previous.L.Clear();
							previous.L = null;
							previous.T.Clear();
							previous.T = null;
						}
						
						KIE minSourceLane = null;
						KIE maxSourceLane = null;
						KIE minTargetLane = null;
						KIE maxTargetLane = null;
						ABE inEdge = null;
						sourceSide.Clear();
						for (QEE edgeCell = group.P.LE; edgeCell != null; edgeCell = edgeCell.T())
						{
							ABE edge = (ABE) edgeCell.K;
							bool reversed = layoutData.L(edge).EE;
							remaining.Clear();
							KSE source = edge.O;
							// Consecutive edges from the same source node share one incoming
							// segment; this test only merges them when the edge list holds them
							// next to each other.
							if (inEdge == null || source != inEdge.O)
							{
								// The source-side constraints gathered so far belong to the
								// segment that is being closed, so they are written out before a
								// new segment begins.
								if (sourceSide.Count > 0 && inEdge != null)
								{
									constraints.H(inEdge, ((DES) sourceSide).GE(new ZDE[sourceSide.Count]));
									sourceSide.Clear();
								}
								inEdge = factory.TS(source, groupNode, edge, true, false);
								if (marked)
									edgeInfo.R(inEdge, DVE.UKE.L);
								if (useLanes)
								{
									HVE sourceData = layoutData.T(source);
									if (sourceData != null)
									{
										KIE lane = sourceData.V;
										if (lane != null)
										{
											int index = lane.RE;
											if (minSourceLane == null || minSourceLane.RE > index)
												minSourceLane = lane;
											if (maxSourceLane == null || maxSourceLane.RE < index)
												maxSourceLane = lane;
										}
									}
								}
							}
							
							if (constraints != null)
							{
								ZDE[] edgeConstraints = (ZDE[]) originalConstraints.Q(edge);
								if (edgeConstraints != null && edgeConstraints.Length > 0)
								{
									for (int j = edgeConstraints.Length - 1; j >= 0; j--)
									{
										// For a reversed edge the roles of the sides swap, so the
										// other flag marks the constraint that belongs on the
										// source side.
										if (reversed ? edgeConstraints[j].Q.LE : edgeConstraints[j].Q.NE)
											sourceSide.M((System.Object) edgeConstraints[j]);
										else
											remaining.M((System.Object) edgeConstraints[j]);
									}
								}
							}
							
							object targetGroupId = layoutData.L(edge).W;
							if (targetGroupId != null)
							{
								// An edge with a target group is not routed on here; it waits at
								// this node until the target group in a later layer picks it up.
								if (group.T.M(edge))
									group.L.M((System.Object) edge);
							}
							else
							{
								ABE outEdge = factory.TS(groupNode, edge.G, edge, false, true);
								group.Z.D(edge, outEdge);
								if (edgeInfo != null)
									edgeInfo.R(outEdge, edgeInfo.Q(edge));
								if (remaining.Count > 0)
									constraints.H(outEdge, ((DES) remaining).GE(new ZDE[remaining.Count]));
							}
							
							if (useLanes)
							{
								HVE targetData = layoutData.T(edge.G);
								if (targetData != null)
								{
									KIE lane = targetData.V;
									if (lane != null)
									{
										int index = lane.RE;
										if (minTargetLane == null || minTargetLane.RE > index)
											minTargetLane = lane;
										if (maxTargetLane == null || maxTargetLane.RE < index)
											maxTargetLane = lane;
									}
								}
							}
							
							// The set keeps an edge that is in both a source and a target group
							// from being removed twice.
							if (replacedSet.M(edge))
								replacedEdges.M(edge);
						}
						
						// This flushes the constraints of the last run of same-source edges, which
						// the loop never reaches in its switch test.
						if (sourceSide.Count > 0 && inEdge != null)
						{
							constraints.H(inEdge, ((DES) sourceSide).GE(new ZDE[sourceSide.Count]));
							sourceSide.Clear();
						}
						
						if (!group.L.G)
							openSourceGroups.D(group.S, group);
						
						if (useLanes)
						{
							int laneIndex;
							if (minTargetLane != null)
							{
								// The group node is put in the middle lane of its targets and then
								// held inside the range of its sources. Targets in lanes 2 and 6
								// give 4; with sources in lanes 0 to 3 the result is 3.
								laneIndex = (minTargetLane.RE + maxTargetLane.RE) / 2;
								if (minSourceLane != null)
								{
									if (laneIndex < minSourceLane.RE)
										laneIndex = minSourceLane.RE;
									else if (laneIndex > maxSourceLane.RE)
										laneIndex = maxSourceLane.RE;
								}
							}
							else
							{
								// Without target lanes the node follows the lowest source lane,
								// and -1 means no lane is set.
								laneIndex = minSourceLane != null ? minSourceLane.RE : -1;
							}
							if (laneIndex > -1)
							{
								KIE lane = this.laneLookup.S(laneIndex);
								if (lane != null)
									((DVE.OKE) (object) layoutData.T(groupNode)).T(lane);
							}
						}
					}
				}
				
				groupsById.U();
				groups.Clear();
				
				// incoming edges of the next layer, by target group
				for (QEE cell = nextLayer.Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE) cell.K;
					for (ABE edge = node.IE; edge != null; edge = edge.CE)
					{
						if (layoutData.T(edge.O).M >= nextLayer.Z)
							continue;
						object groupId = layoutData.L(edge).W;
						if (groupId == null)
							continue;
						DTS.MTS group = (DTS.MTS) groupsById.M(groupId);
						if (group == null)
						{
							group = new DTS.MTS(groupId);
							groupsById.D(groupId, group);
							groups.M((System.Object) group);
						}
						group.P.M((System.Object) edge);
					}
				}
				
				if (groupsById.V() > 0)
				{
					layerIndex++;
					// The target group layer goes directly in front of the next layer, after any
					// source group layer that was inserted for this gap.
					XVE groupLayer = layers.K(ORE.T, layerIndex);
					for (int i = groups.Count - 1; i >= 0; i--)
					{
						DTS.MTS group = (DTS.MTS) groups.NS(i);
						bool marked = DTS.AllEdgesMarked(group, edgeInfo);
						this.targetGroupList.M((System.Object) group);
						KSE groupNode = factory.CS(groupLayer, group.S);
						group.R = groupNode;
						this.targetGroupsByNode.D(groupNode, group);
						
						// Target groups with the same id are chained so that later edges can go up
						// the chain toward their source group.
						DTS.MTS previous = (DTS.MTS) lastTargetGroups.M(group.S);
						if (previous != null)
						{
							previous.I = group;
							group.V = previous;
						}
						lastTargetGroups.D(group.S, group);
						
						KIE minSourceLane = null;
						KIE maxSourceLane = null;
						KIE minTargetLane = null;
						KIE maxTargetLane = null;
						ABE outEdge = null;
						targetSide.Clear();
						for (QEE edgeCell = group.P.LE; edgeCell != null; edgeCell = edgeCell.T())
						{
							remaining.Clear();
							sourceSide.Clear();
							ABE edge = (ABE) edgeCell.K;
							bool reversed = layoutData.L(edge).EE;
							KSE target = edge.G;
							if (outEdge == null || target != outEdge.G)
							{
								if (targetSide.Count > 0 && outEdge != null)
								{
									constraints.H(outEdge, ((DES) targetSide).GE(new ZDE[targetSide.Count]));
									targetSide.Clear();
								}
								outEdge = factory.TS(groupNode, target, edge, false, true);
								if (marked)
									edgeInfo.R(outEdge, DVE.UKE.L);
								if (useLanes)
								{
									HVE targetData = layoutData.T(target);
									if (targetData != null)
									{
										KIE lane = targetData.V;
										if (lane != null)
										{
											int index = lane.RE;
											if (minTargetLane == null || minTargetLane.RE > index)
												minTargetLane = lane;
											if (maxTargetLane == null || maxTargetLane.RE < index)
												maxTargetLane = lane;
										}
									}
								}
							}
							
							if (constraints != null)
							{
								ZDE[] edgeConstraints = (ZDE[]) originalConstraints.Q(edge);
								if (edgeConstraints != null && edgeConstraints.Length > 0)
								{
									for (int j = edgeConstraints.Length - 1; j >= 0; j--)
									{
										AHE side = edgeConstraints[j].Q;
										// Constraints on the target side go to the shared outgoing
										// segment and those on the source side go to the edge's
										// own incoming segment; any other constraints stay with
										// the segment that joins the group nodes.
										if (reversed ? side.NE : side.LE)
											targetSide.M((System.Object) edgeConstraints[j]);
										else if (reversed ? side.LE : side.NE)
											sourceSide.M((System.Object) edgeConstraints[j]);
										else
											remaining.M((System.Object) edgeConstraints[j]);
									}
								}
							}
							
							object sourceGroupId = layoutData.L(edge).U;
							DTS.MTS current = group;
							if (sourceGroupId != null)
							{
								// This lookup assumes that the source group is still open, since
								// its edge was added to the waiting list when it passed the source
								// group.
								DTS.MTS sourceGroup = (DTS.MTS) openSourceGroups.M(sourceGroupId);
								int sourceLayer = layoutData.T(sourceGroup.R).M;
								
								// connect the earlier target group nodes down to the source group
								while (current.V != null && layoutData.T(current.V.R).M > sourceLayer)
								{
									if (current.F == null)
									{
										current.F = current.V.K = factory.FS(current.V.R, current.R, edge);
										if (marked)
											edgeInfo.R(current.F, DVE.UKE.L);
									}
									current = current.V;
								}
								
								// A link between the two group nodes that already exists is
								// reused, and the constraints of this edge are merged into the
								// constraints it already holds.
								ABE link = sourceGroup.R.OE(current.R);
								if (link == null)
								{
									link = factory.FS(sourceGroup.R, current.R, edge);
									if (marked)
										edgeInfo.R(link, DVE.UKE.L);
									if (remaining.Count > 0)
										constraints.H(link, ((DES) remaining).GE(new ZDE[remaining.Count]));
								}
								else if (remaining.Count > 0)
								{
									ZDE[] existing = (ZDE[]) constraints.Q(link);
									if (existing != null)
									{
										for (int j = existing.Length - 1; j >= 0; j--)
											remaining.M((System.Object) existing[j]);
									}
									constraints.H(link, ((DES) remaining).GE(new ZDE[remaining.Count]));
								}
								
								sourceGroup.Z.D(edge, link);
								current.Z.D(edge, link);
								// Once every waiting edge of a source group has found its target
								// group, the group is closed so that it is not found again.
								sourceGroup.L.Remove(edge);
								sourceGroup.T.Remove(edge);
								if (sourceGroup.L.G)
									openSourceGroups.J(sourceGroupId);
							}
							else
							{
								ABE inEdge = factory.TS(edge.O, current.R, edge, true, false);
								if (edgeInfo != null)
									edgeInfo.R(inEdge, edgeInfo.Q(edge));
								current.Z.D(edge, inEdge);
								if (remaining.Count > 0)
								{
									if (sourceSide.Count > 0)
									{
										// When both lists hold constraints they are joined so that
										// none is lost, since the second write would replace the
										// first.
										sourceSide.D((DES) remaining);
										constraints.H(inEdge, ((DES) sourceSide).GE(new ZDE[sourceSide.Count]));
									}
									else
									{
										constraints.H(inEdge, ((DES) remaining).GE(new ZDE[remaining.Count]));
									}
								}
								else if (sourceSide.Count > 0)
								{
									constraints.H(inEdge, ((DES) sourceSide).GE(new ZDE[sourceSide.Count]));
								}
							}
							
							if (useLanes)
							{
								HVE sourceData = layoutData.T(edge.O);
								if (sourceData != null)
								{
									KIE lane = sourceData.V;
									if (lane != null)
									{
										int index = lane.RE;
										if (minSourceLane == null || minSourceLane.RE > index)
											minSourceLane = lane;
										if (maxSourceLane == null || maxSourceLane.RE < index)
											maxSourceLane = lane;
									}
								}
							}
							
							if (replacedSet.M(edge))
								replacedEdges.M(edge);
						}
						
						if (targetSide.Count > 0 && outEdge != null)
						{
							constraints.H(outEdge, ((DES) targetSide).GE(new ZDE[targetSide.Count]));
							targetSide.Clear();
						}
						
						if (useLanes)
						{
							int laneIndex;
							if (minSourceLane != null)
							{
								// This is the mirror of the source group case: the node sits in
								// the middle of its source lanes, held inside the range of its
								// target lanes.
								laneIndex = (minSourceLane.RE + maxSourceLane.RE) / 2;
								if (minTargetLane != null)
								{
									if (laneIndex < minTargetLane.RE)
										laneIndex = minTargetLane.RE;
									else if (laneIndex > maxTargetLane.RE)
										laneIndex = maxTargetLane.RE;
								}
							}
							else
							{
								laneIndex = minTargetLane != null ? minTargetLane.RE : -1;
							}
							if (laneIndex > -1)
							{
								KIE lane = this.laneLookup.S(laneIndex);
								if (lane != null)
									((DVE.OKE) (object) layoutData.T(groupNode)).T(lane);
							}
						}
					}
				}
				
				layerIndex++;
			}
			
			// The original edges are removed only after all new segments have been made, because
			// the segments are built from them.
			for (int i = replacedEdges.Count - 1; i >= 0; i--)
				graph.YE((ABE) replacedEdges.NS(i));
		}
		
		/// <summary>
		/// Returns whether the routing style of the edge is of kind 1 or 2.
		/// </summary>
		private static bool HasSmoothStyle(GVE layoutData, ABE edge)
		{
			if (layoutData == null || layoutData.L(edge) == null || layoutData.L(edge).Z == null)
				return false;
			JAE style = layoutData.L(edge).Z.G;
			
			sbyte kind = (sbyte) style.F;
			return kind == 1 || kind == 2;
		}
		
		/// <summary> Returns the distance stored with the routing style of the edge,
		/// or 0 if there is none.
		/// </summary>
		private static double GetStyleDistance(GVE layoutData, ABE edge)
		{
			if (layoutData == null || layoutData.L(edge) == null || layoutData.L(edge).Z == null)
				return 0.0d;
			return layoutData.L(edge).Z.W;
		}
		
		
		/// <summary> Restores the paths of the grouped edges from the paths of their segments
		/// and removes the group nodes.</summary>
		/// <param name="graph">The graph to layout.</param>
		/// <param name="layers">The layers of the graph.</param>
		/// <param name="layoutData">The data of the nodes and edges.</param>
		/// <param name="markedPoints">Receives the bends that lie at group nodes.</param>
		public virtual void S(FZE graph, WVE layers, GVE layoutData, IAC markedPoints)
		{
			DBE points = new IES(50);
			
			for (QEE groupCell = this.sourceGroupList.LE; groupCell != null; groupCell = groupCell.T())
			{
				DTS.MTS group = (DTS.MTS) groupCell.K;
				for (QEE edgeCell = group.P.LE; edgeCell != null; edgeCell = edgeCell.T())
				{
					ABE edge = (ABE) edgeCell.K;
					NQE path;
					// An edge that was removed is put back with an empty path, and its bends are
					// built again from its segments.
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
					
					// The route starts at the segment from the source into the group node and then
					// follows NextSegment until the target is reached.
					ABE segment = group.R.GE(edge.O);
					points.Clear();
					while (segment != null)
					{
						NQE segmentPath = graph.ZC(segment);
						// Ports of the group nodes become bends of the original edge, while the
						// ports of the end segments are the edge's own ports.
						if (segment.O != edge.O)
						{
							RY sourcePoint = graph.YN(segment);
							points.M((System.Object) sourcePoint);
							// Bends that lie at a group node are marked only when the group
							// bundles more than one edge, since only those may be slanted later.
							if (group.P.Count > 1)
								markedPoints.M(new DTS.MarkedPoint(edge, sourcePoint));
						}
						else
						{
							path.I = segmentPath.I;
						}
						for (int i = 0; i < segmentPath.T(); i++)
							points.M((System.Object) segmentPath.R(i));
						if (segment.G != edge.G)
						{
							RY targetPoint = graph.ON(segment);
							points.M((System.Object) targetPoint);
							if (group.P.Count > 1)
								markedPoints.M(new DTS.MarkedPoint(edge, targetPoint));
						}
						else
						{
							path.Z = segmentPath.Z;
						}
						segment = this.NextSegment(segment.G, edge);
					}
					
					RY previous = graph.YN(edge);
					for (int i = 0; i < points.Count; i++)
					{
						RY point = (RY) points.NS(i);
						// A marked bend that is higher than the point before it is moved down to
						// that point's height, so the path never goes back up at a group node; the
						// moved bend is marked as well.
						if (markedPoints.Contains(new DTS.MarkedPoint(edge, point)) && point.P < previous.P)
						{
							point = new RY(point.S, previous.P);
							markedPoints.M(new DTS.MarkedPoint(edge, point));
						}
						if (!previous.Equals((System.Object) point))
							path.F(point.S, point.P);
						previous = point;
					}
				}
			}
			
			for (QEE groupCell = this.targetGroupList.LE; groupCell != null; groupCell = groupCell.T())
			{
				DTS.MTS group = (DTS.MTS) groupCell.K;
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
					
					// Target groups are walked backward from the target, so the points are
					// gathered in reverse and added starting from the end of the list.
					ABE segment = group.R.OE(edge.G);
					points.Clear();
					while (segment != null)
					{
						NQE segmentPath = graph.ZC(segment);
						if (segment.G != edge.G)
						{
							RY targetPoint = graph.ON(segment);
							points.M((System.Object) targetPoint);
							if (group.P.Count > 1)
								markedPoints.M(new DTS.MarkedPoint(edge, targetPoint));
						}
						else
						{
							path.Z = segmentPath.Z;
						}
						for (int i = segmentPath.T() - 1; i >= 0; i--)
							points.M((System.Object) segmentPath.R(i));
						if (segment.O != edge.O)
						{
							RY sourcePoint = graph.YN(segment);
							points.M((System.Object) sourcePoint);
							if (group.P.Count > 1)
								markedPoints.M(new DTS.MarkedPoint(edge, sourcePoint));
						}
						else
						{
							path.I = segmentPath.I;
						}
						segment = this.PreviousSegment(segment.O, edge);
					}
					
					// The walk goes on from the last bend the source group pass already placed, if
					// there is one.
					RY previous = path.T() > 0 ? path.R(path.T() - 1) : graph.YN(edge);
					for (int i = points.Count - 1; i >= 0; i--)
					{
						RY point = (RY) points.NS(i);
						if (markedPoints.Contains(new DTS.MarkedPoint(edge, point)) && point.P < previous.P)
						{
							point = new RY(point.S, previous.P);
							markedPoints.M(new DTS.MarkedPoint(edge, point));
						}
						if (!previous.Equals((System.Object) point))
							path.F(point.S, point.P);
						previous = point;
					}
				}
			}
			
			// The group nodes are removed only after every path has been rebuilt, because the
			// rebuilding reads the segments attached to them.
			for (QEE groupCell = this.sourceGroupList.LE; groupCell != null; groupCell = groupCell.T())
			{
				KSE node = ((DTS.MTS) groupCell.K).R;
				if (graph.PS(node))
					graph.QE(node);
			}
			
			for (QEE groupCell = this.targetGroupList.LE; groupCell != null; groupCell = groupCell.T())
			{
				KSE node = ((DTS.MTS) groupCell.K).R;
				if (graph.PS(node))
					graph.QE(node);
			}
		}
		
		/// <summary>
		/// Returns whether the segment between the points goes straight downwards.
		/// </summary>
		private static bool IsVerticalDown(RY from, RY to)
		{
			return Math.Abs(from.S - to.S) < 0.001?from.P < to.P:false;
		}
		
		/// <summary>
		/// Returns whether both points have the same y-coordinate.
		/// </summary>
		private static bool IsHorizontal(RY first, RY second)
		{
			return Math.Abs(first.P - second.P) < 0.001;
		}
		
		/// <summary>
		/// Replaces the orthogonal steps of the grouped edges by 45 degree segments.
		/// </summary>
		/// <param name="graph">The graph to layout.</param>
		/// <param name="layoutData">The data of the nodes and edges.</param>
		/// <param name="markedPoints">The bends that lie at group nodes.</param>
		public virtual void  S(FZE graph, GVE layoutData, IAC markedPoints)
		{
			YBE cursor = graph.ZS();
			while (cursor.O)
			{
				ABE edge = cursor.PE;
				UVE data = layoutData.L(edge);
				
				// Only edges across layers that belong to a group and use a suitable routing style
				// are slanted.
				if (!edge.BE && !DTS.IsSameLayer(edge, layoutData) && (data.U != null || data.W != null) && DTS.HasSmoothStyle(layoutData, edge))
					DTS.SmoothEdge(edge, graph, layoutData, markedPoints);
				
				cursor.G();
			}
		}
		
		
		/// <summary>
		/// Returns whether source and target of the edge lie in the same layer.
		/// </summary>
		private static bool IsSameLayer(ABE edge, GVE layoutData)
		{
			return layoutData.T(edge.O).M == layoutData.T(edge.G).M;
		}
		
		/// <summary>
		/// Appends the point unless it equals the last point of the list.
		/// </summary>
		private static void AddPoint(MBE points, RY point)
		{
			if (points.G || !points.CE.Equals((System.Object) point))
				points.M((System.Object) point);
		}
		
		/// <summary>
		/// Appends a point with the given coordinates unless it equals the last point of the list.
		/// </summary>
		private static void AddPoint(MBE points, double x, double y)
		{
			RY last = (RY) points.CE;
			if (last == null || last.S != x || last.P != y)
				points.M((System.Object) new RY(x, y));
		}
		
		/// <summary>
		/// Returns whether the routing style of the edge is of kind 1 (octilinear), for which every
		/// step is slanted and not only those at marked bends.
		/// </summary>
		private static bool UsesSmoothStyle(ABE edge, GVE layoutData)
		{
			if (layoutData == null || layoutData.L(edge) == null || layoutData.L(edge).Z == null)
				return false;
			JAE style = layoutData.L(edge).Z.G;
			
			sbyte kind = (sbyte) style.F;
			return kind == 1;
		}
		
		
		/// <summary> Replaces each step down - sideways - down of the edge path by slanted
		/// segments, either for all steps or only for those at marked bends.
		/// </summary>
		private static void SmoothEdge(ABE edge, FZE graph, GVE layoutData, IAC markedPoints)
		{
			MBE path = graph.IN(edge);
			// At least four points are needed to make one down, sideways, down step.
			if (path.Count < 4)
				return;
			
			RY[] points = (RY[]) path.GE(new RY[path.Count]);
			bool smoothAll = DTS.UsesSmoothStyle(edge, layoutData);
			double distance = DTS.GetStyleDistance(layoutData, edge);
			// The cut length along each axis is chosen so that the slanted segment has the style
			// distance as its length; a distance of 10 gives about 7.07.
			double offset = distance / DTS.Sqrt2;
			MBE result = new MBE();
			RY start = points[0];
			RY corner = points[1];
			
			// The points are taken two at a time as a corner and the point after it, so every step
			// that is checked starts on an even index.
			for (int i = 2; i + 1 < points.Length; i += 2)
			{
				RY next = points[i];
				RY end = points[i + 1];
				
				if ((smoothAll || markedPoints.Contains(new DTS.MarkedPoint(edge, corner)) || markedPoints.Contains(new DTS.MarkedPoint(edge, next)))
					&& DTS.IsVerticalDown(start, corner) && DTS.IsHorizontal(corner, next) && DTS.IsVerticalDown(next, end))
				{
					double width = Math.Abs(corner.S - next.S);
					// When the step is wide enough, both corners are cut by the offset and the
					// horizontal part stays in the middle.
					if (width > 2.0d * offset)
					{
						DTS.AddPoint(result, start);
						DTS.AddPoint(result, corner.S, corner.P - offset);
						if (corner.S < next.S)
						{
							DTS.AddPoint(result, corner.S + offset, corner.P);
							DTS.AddPoint(result, next.S - offset, next.P);
						}
						else
						{
							DTS.AddPoint(result, corner.S - offset, corner.P);
							DTS.AddPoint(result, next.S + offset, next.P);
						}
						start = new RY(next.S, next.P + offset);
						DTS.AddPoint(result, start);
					}
					else
					{
						// the step is too narrow, use half of its width
						double half = width / 2.0d;
						DTS.AddPoint(result, start);
						DTS.AddPoint(result, corner.S, corner.P - half);
						start = new RY(next.S, next.P + half);
						DTS.AddPoint(result, start);
					}
				}
				else
				{
					DTS.AddPoint(result, start);
					DTS.AddPoint(result, corner);
					start = next;
				}
				
				corner = end;
				// On the last pass the points left over are added, together with the final point
				// when the count is odd.
				if (i + 3 >= points.Length)
				{
					DTS.AddPoint(result, start);
					DTS.AddPoint(result, corner);
					if (i + 2 < points.Length)
						DTS.AddPoint(result, points[i + 2]);
				}
			}
			graph.ZN(edge, DTS.RemoveCollinearPoints(result));
		}
		
		/// <summary>
		/// Removes the points that lie on the line through their neighbours.
		/// </summary>
		/// <param name="points">The points of an edge path.
		/// </param>
		/// <returns> The remaining points, or the given list if it holds less than three points.
		/// </returns>
		private static MBE RemoveCollinearPoints(MBE points)
		{
			if (points.Count < 3)
				return points;
			
			double tolerance = 0.5d;
			MBE result = new MBE();
			JU cursor = points.JE();
			RY current = (RY) cursor.SE;
			result.M((System.Object) current);
			cursor.G();
			double lastY = current.T;
			double lastX = current.R;
			if (!cursor.O)
				return result;
			
			current = (RY) cursor.SE;
			double currentY = current.T;
			double currentX = current.R;
			cursor.G();
			while (cursor.O)
			{
				RY next = (RY) cursor.SE;
				double nextY = next.T;
				double nextX = next.R;
				// The y value of the line through the neighbours is worked out at the x of the
				// middle point. When lastX equals nextX this divides by zero.
				double expectedY = (lastY - nextY) * (currentX - nextX) / (lastX - nextX) + nextY;
				if (Math.Abs(expectedY - currentY) > tolerance)
				{
					result.M((System.Object) current);
					lastY = currentY;
					lastX = currentX;
				}
				current = next;
				currentY = nextY;
				currentX = nextX;
				cursor.G();
			}
			result.M((System.Object) current);
			
			return result;
		}
		
		/// <summary>
		/// Returns the segment that continues the edge behind a source group node, or null.
		/// </summary>
		/// <param name="node">the node the previous segment ends at
		/// </param>
		/// <param name="edge">the original edge
		/// </param>
		private ABE NextSegment(KSE node, ABE edge)
		{
			if ((System.Object) node == (System.Object) edge.G)
				return null;
			
			DTS.MTS group = (DTS.MTS) sourceGroupsByNode.M(node);
			if (group == null)
				return null;
			// An edge with no segment of its own goes on along the chain link to the next group
			// with the same id.
			ABE segment = (ABE) group.Z.M(edge);
			if (segment == null)
				segment = group.K;
			return segment;
		}
		
		/// <summary>
		/// Returns the segment that leads to a target group node of the edge, or null.
		/// </summary>
		/// <param name="node">the node the previous segment starts at
		/// </param>
		/// <param name="edge">the original edge
		/// </param>
		private ABE PreviousSegment(KSE node, ABE edge)
		{
			if ((System.Object) node == (System.Object) edge.O)
				return null;
			
			DTS.MTS group = (DTS.MTS) targetGroupsByNode.M(node);
			if (group == null)
				return null;
			ABE segment = (ABE) group.Z.M(edge);
			if (segment == null)
				segment = group.F;
			// The walk stops at a link that comes from a source group node, because the source
			// group pass has already placed those points.
			if (segment != null && sourceGroupsByNode.Q(segment.O))
				return null;
			return segment;
		}
		
		
		/// <summary>
		/// Deallocation.
		/// </summary>
		public virtual void S(FZE graph)
		{
			sourceGroupsByNode = null;
			targetGroupsByNode = null;
			sourceGroupList = null;
			targetGroupList = null;
		}
		
		
		/// <summary> Pairs an edge with one of its bend points.</summary>
		private class MarkedPoint
		{
			public override bool Equals(System.Object o)
			{
				if (this == o)
					return true;
				if (o == null || GetType() != o.GetType())
					return false;
				
				MarkedPoint block = (MarkedPoint) o;
				
				return !(point != null?!point.Equals(block.point):block.point != null) && !(edge != null?!edge.Equals(block.edge):block.edge != null);
			}
			
			public override int GetHashCode()
			{
				return 31 * (point != null?point.GetHashCode():0) + (edge != null?edge.GetHashCode():0);
			}
			
			private readonly RY point;
			private readonly ABE edge;
			
			internal MarkedPoint(ABE edge, RY point)
			{
				this.edge = edge;
				this.point = point;
			}
		}
		
		internal sealed class MTS
		{
			public System.Object S;
			// group id
			public MBE P; // edges of the group
			public DBE L; // edges still waiting for their target group
			public QVC T;
			// the waiting edges as a set
			public KSE R; // the inserted group node
			public ABE K;
			// edge to the next node of the same group
			public ABE F;
			// edge from the previous node of the same group
			public DTS.MTS V;
			// previous group with the same id
			public DTS.MTS I;
			// next group with the same id
			public IVC Z;
			// maps original edges to the edges at the group node
			public MTS(System.Object id)
			{
				P = new MBE();
				L = new IES();
				T = new IAC();
				Z = new VAC();
				this.S = id;
			}
		}
	}
}
