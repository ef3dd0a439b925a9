/*
 * Lays out the graph of a planar model. EE takes out marked nodes and marked edges, hands the rest
 * to Planarize, then puts back and routes what it took out. Planarize cuts each edge's drawn path
 * into segments and builds a grid graph from them. It blocks original edges that pass over other
 * nodes or that meet in anything but a clean two-way or four-way point, then rebuilds the model
 * from the surviving grid with dummy nodes and ordered edges. The nested EndPointAdjuster runs
 * between those steps. The fields set through BE and the S overloads must be in place before EE
 * runs. EE's removedEdges list is shared with Planarize, which appends the edges it blocks so that
 * EE routes them afterwards.
 */
using System;
using System.Collections;
namespace A
{
	/// <summary>
	/// Computes an orthogonal edge layout for the graph of a planar model.
	/// </summary>
	/// <remarks>
	/// Marked nodes are removed first. The remaining graph is planarized on a grid that surrounds
	/// the node boxes, and the edge end points are spread along the node sides. Afterwards each
	/// removed node is inserted into the face that yields the cheapest routing.
	/// </remarks>
	internal class TSC:UHS
	{
		/// <summary>
		/// Read by EE and Planarize. EE returns at once while it is null, but SE uses it without a
		/// check.
		/// </summary>
		private AGS model;
		/// <summary>
		/// Chooses between the two final branches of Planarize: when true, bend nodes near a node
		/// are folded into that node's edge ports; when false, every node accepted by model.K is
		/// passed to model.R.
		/// </summary>
		private bool convertShapes;
		/// <summary>
		/// Used for both input and output. On entry, edges marked true are taken out before
		/// planarization. On exit, EE has marked true every edge of a removed node and every edge
		/// on the paths model.Z gives for removed edges. When it is null, both steps are skipped.
		/// </summary>
		private XBE edgeMarks;
		/// <summary>
		/// When null, no node is removed and nodeToEdges stays empty.
		/// </summary>
		private IEE nodeMarks;
		
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public TSC()
		{
		}
		private static readonly IES emptyList = new IES();
		
		/// <summary>
		/// Sets the model whose graph is laid out.
		/// </summary>
		public virtual void BE(AGS model)
		{
			this.model = model;
		}
		
		/// <summary>
		/// Sets the map that marks edges; removed and rerouted edges are marked in it.
		/// </summary>
		public virtual void S(XBE edgeMarks)
		{
			this.edgeMarks = edgeMarks;
		}
		
		/// <summary>
		/// Sets the map that marks the nodes which are removed before the planarization.
		/// </summary>
		public virtual void S(IEE nodeMarks)
		{
			this.nodeMarks = nodeMarks;
		}
		
		/// <summary>
		/// Returns whether the end points at bend nodes are adjusted to the node borders.
		/// </summary>
		public virtual bool S()
		{
			return convertShapes;
		}
		
		/// <summary>
		/// Sets whether the end points at bend nodes are adjusted to the node borders.
		/// </summary>
		public virtual void S(bool convertShapes)
		{
			this.convertShapes = convertShapes;
		}
		
		/// <summary>
		/// Computes the layout of the model's graph.
		/// </summary>
		public virtual void EE()
		{
			// Without a model there is nothing to lay out, so neither mark map is touched.
			if (model == null)
			{
				return ;
			}
			FZE graph = (FZE) model.Q();
			VSE removedNodes = new VSE();
			// Holds, for each removed node, the list of its edges, taken before the node is
			// hidden. The routing and marking steps later read that list back.
			IEE nodeToEdges = TJC.L();
			if (nodeMarks != null)
			{
				// remove the marked nodes, preferring those with few unmarked neighbours
				KMC nodeQueue = new ZMC(graph);
				// Priority is nodeCount minus the unmarked neighbours, counted per edge. With 10
				// nodes, a marked node joined by 3 edges to unmarked nodes gets 7. Parallel edges
				// to one neighbour count once per edge.
				int nodeCount = graph.SS;
				REE nodeCursor = graph.IS();
				while (nodeCursor.O)
				{
					KSE node = nodeCursor.RE;
					if (nodeMarks.M(node))
					{
						int unmarkedNeighbours = 0;
						YBE edgeCursor = node.ME();
						while (edgeCursor.O)
						{
							KSE neighbour = edgeCursor.PE.W(node);
							if (!nodeMarks.M(neighbour))
							{
								unmarkedNeighbours++;
							}
							edgeCursor.G();
						}
						nodeQueue.Q(node, nodeCount - unmarkedNeighbours);
					}
					nodeCursor.G();
				}
				// Each time a node leaves the queue, its neighbours still in the queue lose one
				// from their priority, so the order follows the nodes already taken.
				while (!nodeQueue.I)
				{
					KSE node = nodeQueue.D();
					removedNodes.M(node);
					YBE edgeCursor = node.ME();
					while (edgeCursor.O)
					{
						KSE neighbour = edgeCursor.PE.W(node);
						if (nodeQueue.Z(neighbour))
						{
							int priority = nodeQueue.U(neighbour);
							nodeQueue.J(neighbour, priority - 1);
						}
						edgeCursor.G();
					}
				}
				// The node's edges are copied into nodeToEdges before anything is hidden. Each
				// edge still in the graph is then hidden and marked, and the node last. An edge
				// between two removed nodes is hidden only once, because the second node sees
				// graph.PS false for it.
				for (QEE cell = removedNodes.TE; cell != null; cell = cell.R())
				{
					KSE node = (KSE) cell.K;
					nodeToEdges.H(node, new UBE(node.ME()));
					YBE edgeCursor = node.ME();
					while (edgeCursor.O)
					{
						ABE edge = edgeCursor.PE;
						if (graph.PS(edge))
						{
							graph.YE(edge);
							if (edgeMarks != null)
							{
								edgeMarks.U(edge, true);
							}
						}
						edgeCursor.G();
					}
					graph.YE(node);
				}
			}
			
			// remove the marked edges
			UBE removedEdges = new UBE();
			if (edgeMarks != null)
			{
				YBE edgeCursor = graph.ZS();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					// The graph.PS test skips edges already hidden with a removed node. Those were
					// marked true above, so without the test they would also enter removedEdges
					// and be routed a second time after their node.
					if (edgeMarks.M(edge) && graph.PS(edge))
					{
						graph.YE(edge);
						removedEdges.M(edge);
					}
					edgeCursor.G();
				}
			}
			// An empty graph, for example when every node was marked, skips Planarize. The
			// repeated test below then sends it to the fallback branch.
			if (graph.SS > 0)
			{
				Planarize(graph, removedEdges);
			}
			if (graph.SS > 0)
			{
				HDC.T(this, "==================== Route ====================");
				// One router serves every candidate face and every removed node, so the cost of a
				// face is measured with the edges routed so far.
				ISC router = new ISC(model);
				REE nodeCursor = removedNodes.OS();
				while (nodeCursor.O)
				{
					KSE node = nodeCursor.RE;
					graph.OE(node);
					UBE edges = (UBE) nodeToEdges.Q(node);
					if (!edges.G)
					{
						// find the face in which the node can be routed cheapest
						ABE bestEdge = null;
						int bestCost = int.MaxValue;
						// Each model face is tried in turn. The face's first edge whose target
						// passes model.L is the anchor. A probe edge from that target to the node
						// is inserted beside it, router.S prices routing the node's edges, and the
						// probe is taken out again.
						MBE faces = new MBE((JU) model.J());
						JU faceCursor = faces.JE();
						while (faceCursor.O)
						{
							ZSC face = (ZSC) faceCursor.SE;
							ABE faceEdge = null;
							YBE edgeCursor = face.S();
							while (edgeCursor.O)
							{
								ABE candidate = edgeCursor.PE;
								if (model.L(candidate.G))
								{
									faceEdge = candidate;
									break;
								}
								edgeCursor.G();
							}
							if (faceEdge != null)
							{
								ABE probe = graph.ZE(faceEdge.G, node);
								model.S(probe, faceEdge, (ABE) null);
								int cost = router.S(edges);
								// A strictly lower cost wins. On an equal cost, a face wins if the
								// probe's face is model.W(). With costs 5, 5 and 3 the face with 3
								// is kept; between two faces at 5, the later one replaces the
								// earlier only when it matches model.W().
								if (cost < bestCost || (cost == bestCost && (object) model.G(probe) == (object) model.W()))
								{
									bestCost = cost;
									bestEdge = faceEdge;
								}
								// The probe and the edge model.U gives for it go through the same
								// undo sequence as the connector below, before the next face is
								// tried.
								model.F(probe);
								graph.OE(probe);
								graph.ME(probe);
								graph.OE(model.U(probe));
								graph.ME(model.U(probe));
							}
							faceCursor.G();
						}
						// bestEdge is null when no face had a usable anchor edge. The node's edges are
						// then routed without a temporary anchor edge.
						if (bestEdge == null)
						{
							router.P(edges);
							// The cursor must be advanced here because continue skips the advance
							// at the end of the loop body. Without it, the same node would be
							// handled again and again.
							nodeCursor.G();
							continue;
						}
						// The connector of the cheapest face is inserted again so that router.P
						// routes the edges with the node placed in that face. It is removed once
						// routing is done.
						ABE connector = graph.ZE(bestEdge.G, node);
						model.S(connector, bestEdge, (ABE) null);
						router.P(edges);
						model.F(connector);
						graph.OE(connector);
						graph.ME(connector);
						graph.OE(model.U(connector));
						graph.ME(model.U(connector));
					}
					nodeCursor.G();
				}
				// By now removedEdges holds the marked edges plus those Planarize appended: edges
				// at shared nodes, edges whose end points are off the box sides, and blocked
				// edges.
				router.P(removedEdges);
			}
			else
			{
				// With no nodes left to planarize, every removed edge and node is restored,
				// together with each node edge not yet present, and ESC lays out the whole model
				// instead.
				ESC fallback = new ESC();
				YBE restoredEdges = removedEdges.DS();
				while (restoredEdges.O)
				{
					graph.OE(restoredEdges.PE);
					restoredEdges.G();
				}
				REE nodeCursor = removedNodes.OS();
				while (nodeCursor.O)
				{
					KSE node = nodeCursor.RE;
					graph.OE(node);
					UBE edges = (UBE) nodeToEdges.Q(node);
					YBE edgeCursor = edges.DS();
					while (edgeCursor.O)
					{
						ABE edge = edgeCursor.PE;
						// An edge between two removed nodes appears in both nodes' lists. The
						// graph.PS test keeps it from being restored twice.
						if (!graph.PS(edge))
						{
							graph.OE(edge);
						}
						edgeCursor.G();
					}
					nodeCursor.G();
				}
				fallback.BE(model);
				fallback.EE();
			}
			
			if (!model.Z())
			{
				HDC.T("Outer face");
				// When model.Z() is false, the outer face becomes the face of the graph's first
				// edge. The log lines show the face before and after.
				model.T(model.G(graph.ZS().PE));
				HDC.T("New Outer face: " + model.W());
			}
			model.O();
			
			// mark the edges that replace the removed edges and the edges of the removed nodes
			if (edgeMarks != null)
			{
				// Both each path edge and the edge model.U gives for it are marked, so the marks
				// hold for both directions.
				YBE removedCursor = removedEdges.DS();
				while (removedCursor.O)
				{
					YBE pathCursor = model.Z(removedCursor.PE);
					while (pathCursor.O)
					{
						ABE pathEdge = pathCursor.PE;
						edgeMarks.U(pathEdge, true);
						edgeMarks.U(model.U(pathEdge), true);
						pathCursor.G();
					}
					removedCursor.G();
				}
			}
			if (edgeMarks != null)
			{
				// The edges of removed nodes come from nodeToEdges because they were never part of
				// removedEdges.
				REE removedNodeCursor = removedNodes.OS();
				while (removedNodeCursor.O)
				{
					KSE node = removedNodeCursor.RE;
					UBE edges = (UBE) nodeToEdges.Q(node);
					YBE edgeCursor = edges.DS();
					while (edgeCursor.O)
					{
						YBE pathCursor = model.Z(edgeCursor.PE);
						while (pathCursor.O)
						{
							ABE pathEdge = pathCursor.PE;
							edgeMarks.U(pathEdge, true);
							edgeMarks.U(model.U(pathEdge), true);
							pathCursor.G();
						}
						edgeCursor.G();
					}
					removedNodeCursor.G();
				}
			}
		}
		
		// checks whether the end point of the edge lies on the border of its node's box
		private static bool IsOnNodeBorder(ABE edge, bool atSource, FZE graph)
		{
			// A point counts when it lies on any of the four side lines. Coordinates are compared
			// exactly, so an end point off by rounding makes Planarize remove the edge.
			FQE box = atSource ? graph.IC(edge.O) : graph.IC(edge.G);
			RY point = atSource ? graph.YN(edge) : graph.ON(edge);
			if (point.R == box.K)
			{
				return true;
			}
			if (point.T == box.R)
			{
				return true;
			}
			if (point.T == box.R + box.F)
			{
				return true;
			}
			return point.R == box.K + box.V;
		}
		
		/// <summary>
		/// Replaces the graph's edges by chains through dummy nodes placed where edge paths cross
		/// or bend. Edges that cannot take part are appended to removedEdges and left hidden on
		/// return, so that EE routes them afterwards. Nodes that share a center are hidden during
		/// the run and restored at the end, and the temporary maps created here are disposed before
		/// returning.
		/// </summary>
		private void Planarize(FZE graph, UBE removedEdges)
		{
			EJE.FE(graph);
			WBS factory = CES.S();
			HDC.T(this, "==================== Planarize ====================");
			IEE nodeCorners = graph.XS();
			IEE nodeCenters = graph.XS();
			XBE edgeSegments = graph.BC();
			VAC pointToNodes = new VAC();
			
			// collect the nodes located at the same grid point
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				double x = graph.YC(node);
				double y = graph.OC(node);
				// Nodes are grouped by the point factory makes from their center. Nodes whose
				// centers give equal points end up in one list only through pointToNodes matching
				// those points.
				object center = CreatePoint(x, y, factory);
				nodeCenters.H(node, center);
				IES nodesAtPoint = (IES) pointToNodes.M(center);
				if (nodesAtPoint == null)
				{
					nodesAtPoint = new IES();
					pointToNodes.D(center, nodesAtPoint);
				}
				nodesAtPoint.M(node);
				nodeCursor.G();
			}
			
			// the corners of the enlarged node boxes
			double margin = 1d;
			REE boxCursor = graph.IS();
			while (boxCursor.O)
			{
				KSE node = boxCursor.RE;
				double x = Math.Floor(graph.XC(node));
				double y = Math.Floor(graph.BN(node));
				double width = Math.Floor(graph.SN(node));
				double height = Math.Floor(graph.CN(node));
				NES[] corners = new NES[4];
				// Box values are floored first. For x 10, y 20, width 30 and height 40, the
				// corners are (9,19), (42,19), (42,62) and (9,62), so the box grows by 1 on the
				// low sides and by 2 on the high sides.
				corners[0] = CreatePoint(x - margin, y - margin, factory);
				corners[1] = CreatePoint(x + width + 2d * margin, y - margin, factory);
				corners[2] = CreatePoint(x + width + 2d * margin, y + height + 2d * margin, factory);
				corners[3] = CreatePoint(x - margin, y + height + 2d * margin, factory);
				nodeCorners.H(node, corners);
				boxCursor.G();
			}
			
			IEE sharedNodes = graph.XS();
			VAC pointToFirstNode = new VAC(pointToNodes.V());
			HG pointIterator = pointToNodes.O().HE();
			while (pointIterator.I)
			{
				object point = pointIterator.Z();
				IES nodesAtPoint = (IES) pointToNodes.M(point);
				// The node at index 0 keeps the point. Every later node at the same point is
				// marked shared and is hidden below with all its edges.
				for (int i = 1; i < nodesAtPoint.Count; i++)
				{
					KSE sharedNode = (KSE) nodesAtPoint.NS(i);
					sharedNodes.U(sharedNode, true);
				}
				pointToFirstNode.D(point, nodesAtPoint.NS(0));
			}
			
			// remove edges at shared nodes and edges not ending on their node borders
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				// One failing test on either end is enough; the edge joins removedEdges and is
				// routed by EE later.
				if (sharedNodes.M(edge.O) || sharedNodes.M(edge.G) || !IsOnNodeBorder(edge, true, graph) || !IsOnNodeBorder(edge, false, graph))
				{
					removedEdges.M(edge);
					graph.YE(edge);
				}
				edgeCursor.G();
			}
			VSE hiddenNodes = new VSE();
			REE sharedCursor = graph.IS();
			while (sharedCursor.O)
			{
				KSE node = sharedCursor.RE;
				if (sharedNodes.M(node))
				{
					hiddenNodes.M(node);
					graph.YE(node);
				}
				sharedCursor.G();
			}
			graph.EC(sharedNodes);
			
			EndPointAdjuster adjuster = new EndPointAdjuster(graph, factory, 1d);
			// ShiftAllEndPoints runs first, so SpreadSharedEndPoints groups edges by end points
			// that have already been moved off the corners.
			adjuster.ShiftAllEndPoints();
			adjuster.SpreadSharedEndPoints();
			
			// split the edge paths into segments
			MBE segments = new MBE();
			VAC segmentToEdge = new VAC();
			YBE segmentEdgeCursor = graph.ZS();
			while (segmentEdgeCursor.O)
			{
				ABE edge = segmentEdgeCursor.PE;
				// Each chain starts at the source center and ends at the target center, with the
				// path points between. A point equal to the one just added is skipped, so a path
				// of k points gives at most k+1 segments.
				IES points = new IES();
				NES sourcePoint = (NES) nodeCenters.Q(edge.O);
				NES targetPoint = (NES) nodeCenters.Q(edge.G);
				points.M(sourcePoint);
				NES lastPoint = sourcePoint;
				SY pathCursor = graph.AN(edge).T();
				while (pathCursor.O)
				{
					RY location = pathCursor.NE;
					NES gridPoint = CreatePoint(location.T, location.R, factory);
					if (!gridPoint.Equals(lastPoint))
					{
						points.M(gridPoint);
					}
					lastPoint = gridPoint;
					pathCursor.G();
				}
				if (!targetPoint.Equals(lastPoint))
				{
					points.M(targetPoint);
				}
				IES edgeSegmentList = new IES(points.Count - 1);
				for (int i = 1; i < points.Count; i++)
				{
					LES segment = factory.BE((NES) points.NS(i - 1), (NES) points.NS(i));
					segments.M(segment);
					edgeSegmentList.M(segment);
					// IdentityKey keeps segments of different edges apart even when they compare
					// equal, so each segment maps back to the edge that produced it.
					segmentToEdge.D(IdentityKey.Create(segment), edge);
				}
				edgeSegments.H(edge, edgeSegmentList);
				segmentEdgeCursor.G();
			}
			
			// build the grid graph of the segments
			zaldaNia.jalsaTro.Algorithms.Graph grid = new zaldaNia.jalsaTro.Algorithms.Graph();
			EYS gridEmbedding = new EYS(grid);
			IEE gridNodePoints = grid.XS();
			XBE gridEdgeSegments = grid.BC();
			new TSS().S(factory, (DES) segments, gridEmbedding, gridNodePoints, gridEdgeSegments);
			XBE gridToEdge = grid.BC();
			IEE gridToNode = grid.XS();
			YBE gridEdgeCursor = grid.ZS();
			while (gridEdgeCursor.O)
			{
				ABE gridEdge = gridEdgeCursor.PE;
				object segment = gridEdgeSegments.Q(gridEdge);
				ABE edge = (ABE) segmentToEdge.M(IdentityKey.Create(segment));
				gridToEdge.H(gridEdge, edge);
				// The grid edge and the edge gridEmbedding.U gives for it both map to the same
				// original edge, so later lookups work for either direction.
				gridToEdge.H(gridEmbedding.U(gridEdge), edge);
				gridEdgeCursor.G();
			}
			
			// block the edges that cannot be part of a planar representation
			XBE blockedEdges = graph.BC();
			XBE gridEdgeIndex = grid.BC();
			REE gridNodeCursor = grid.IS();
			while (gridNodeCursor.O)
			{
				KSE gridNode = gridNodeCursor.RE;
				// The out edges of each grid node are numbered from 0 in the order JE yields them.
				// These numbers later order the edges around graph nodes through
				// EdgeIndexComparer.
				int index = 0;
				YBE indexCursor = gridNode.JE();
				while (indexCursor.O)
				{
					gridEdgeIndex.G(indexCursor.PE, index++);
					indexCursor.G();
				}
				object point = gridNodePoints.Q(gridNode);
				KSE node = (KSE) pointToFirstNode.M(point);
				// At a node's grid point, only the first segment of an edge leaving this node or
				// the last segment of an edge entering it may attach. Any other edge touching the
				// point passes over the node and is blocked.
				if (node != null)
				{
					YBE nodeEdgeCursor = gridNode.JE();
					while (nodeEdgeCursor.O)
					{
						gridToNode.H(gridNode, node);
						ABE gridEdge = nodeEdgeCursor.PE;
						object segment = gridEdgeSegments.Q(gridEdge);
						ABE edge = (ABE) gridToEdge.Q(gridEdge);
						IES edgeSegmentList = (IES) edgeSegments.Q(edge);
						object firstSegment = edgeSegmentList.NS(0);
						object lastSegment = edgeSegmentList.NS(edgeSegmentList.Count - 1);
						bool startsHere = edge.O == node && segment == firstSegment;
						bool endsHere = edge.G == node && segment == lastSegment;
						if (!startsHere && !endsHere)
						{
							blockedEdges.U(edge, true);
						}
						nodeEdgeCursor.G();
					}
				}
				else
				{
					bool keep = true;
					ABE[] outEdges = new ABE[gridNode.VE];
					ABE[] inEdges = new ABE[gridNode.FE];
					int outCount = 0;
					YBE outCursor = gridNode.JE();
					while (outCursor.O)
					{
						outEdges[outCount++] = outCursor.PE;
						outCursor.G();
					}
					int inCount = 0;
					YBE inCursor = gridNode.DE();
					while (inCursor.O)
					{
						inEdges[inCount++] = inCursor.PE;
						inCursor.G();
					}
					// With two out edges and two in edges, the point is kept only if both out
					// edges map to one original edge and both in edges map to one original edge.
					// Two different edges merely touching here block each other.
					if (gridNode.VE == 2 && gridNode.FE == 2)
					{
						if (gridToEdge.Q(outEdges[0]) != gridToEdge.Q(outEdges[1]) || gridToEdge.Q(inEdges[0]) != gridToEdge.Q(inEdges[1]))
						{
							keep = false;
						}
					}
					else if (gridNode.VE == 4 && gridNode.FE == 4)
					{
						// With four out edges and four in edges, out edges 0 and 2 must share an
						// original edge, 1 and 3 another, and the two must differ. The pattern
						// A,B,A,B is kept; A,A,B,B, A,B,B,A and A,A,A,A are blocked.
						if (gridToEdge.Q(outEdges[0]) != gridToEdge.Q(outEdges[2]) || gridToEdge.Q(outEdges[1]) != gridToEdge.Q(outEdges[3]) || gridToEdge.Q(outEdges[0]) == gridToEdge.Q(outEdges[1]))
						{
							keep = false;
						}
					}
					else
					{
						// Any other count, such as three edges meeting, blocks every edge through
						// the point.
						YBE blockCursor = gridNode.JE();
						while (blockCursor.O)
						{
							blockedEdges.U((ABE) gridToEdge.Q(blockCursor.PE), true);
							blockCursor.G();
						}
					}
					if (!keep)
					{
						YBE blockCursor = gridNode.JE();
						while (blockCursor.O)
						{
							blockedEdges.U((ABE) gridToEdge.Q(blockCursor.PE), true);
							blockCursor.G();
						}
					}
				}
				gridNodeCursor.G();
			}
			
			// remove crossing points that do not have exactly two or four free edges
			bool pruned = true;
			// Blocking lowers the free count at other points, so the scan repeats until a full
			// pass removes nothing. For example, a crossing A,B,A,B where B was blocked elsewhere
			// keeps 2 free edges and stays; a bend of a blocked edge has 0 and is removed.
			while (pruned)
			{
				pruned = false;
				REE pruneCursor = grid.IS();
				while (pruneCursor.O)
				{
					KSE gridNode = pruneCursor.RE;
					if (gridToNode.Q(gridNode) == null)
					{
						int freeEdges = 0;
						YBE countCursor = gridNode.JE();
						while (countCursor.O)
						{
							ABE edge = (ABE) gridToEdge.Q(countCursor.PE);
							if (!blockedEdges.M(edge))
							{
								freeEdges++;
							}
							countCursor.G();
						}
						if (freeEdges != 4 && freeEdges != 2)
						{
							YBE blockCursor = gridNode.JE();
							while (blockCursor.O)
							{
								blockedEdges.U((ABE) gridToEdge.Q(blockCursor.PE), true);
								blockCursor.G();
							}
							grid.QE(gridNode);
							pruned = true;
						}
					}
					pruneCursor.G();
				}
			}
			// The grid edges of blocked original edges are removed, leaving only the grid paths of
			// edges that survived.
			YBE removalCursor = grid.ZS();
			while (removalCursor.O)
			{
				ABE gridEdge = removalCursor.PE;
				if (blockedEdges.M(gridToEdge.Q(gridEdge)))
				{
					grid.ME(gridEdge);
				}
				removalCursor.G();
			}
			
			// create dummy nodes for the remaining crossing and bend points
			REE dummyCursor = grid.IS();
			while (dummyCursor.O)
			{
				KSE gridNode = dummyCursor.RE;
				if (gridToNode.Q(gridNode) == null)
				{
					// Dummy nodes have size 0 and sit on the grid point. Points with four out
					// edges are passed to model.V and points with two to model.Z.
					KSE dummy = graph.IE();
					graph.TN(dummy, 0d, 0d);
					nodeCenters.H(dummy, gridNodePoints.Q(gridNode));
					graph.LN(dummy, factory.I((NES) gridNodePoints.Q(gridNode)));
					gridToNode.H(gridNode, dummy);
					if (gridNode.VE == 4)
					{
						model.V(dummy);
					}
					else if (gridNode.VE == 2)
					{
						model.Z(dummy);
					}
				}
				dummyCursor.G();
			}
			
			// determine the outer face of the grid
			gridEmbedding.H();
			// The first cycle whose polygon gives orientation 0 becomes the outer face. If none
			// does and cycles exist, the first cycle is used.
			QSC cycleCursor = gridEmbedding.J();
			while (cycleCursor.O)
			{
				ZSC cycle = cycleCursor.FE();
				MBE cyclePoints = new MBE();
				YBE cycleEdgeCursor = cycle.S();
				while (cycleEdgeCursor.O)
				{
					cyclePoints.M(gridNodePoints.Q(cycleEdgeCursor.PE.O));
					cycleEdgeCursor.G();
				}
				PES polygon = new PES((NES[]) cyclePoints.GE(new NES[0]), true, factory);
				int orientation = polygon.S();
				if (orientation == 0)
				{
					gridEmbedding.T(cycle);
					break;
				}
				cycleCursor.G();
			}
			if (gridEmbedding.W() == null && gridEmbedding.I() > 0)
			{
				gridEmbedding.T(gridEmbedding.J().FE());
			}
			
			// Blocked original edges are hidden now and join removedEdges, so EE routes them after
			// planarization.
			YBE markedEdgeCursor = graph.ZS();
			while (markedEdgeCursor.O)
			{
				ABE edge = markedEdgeCursor.PE;
				if (blockedEdges.M(edge))
				{
					removedEdges.M(edge);
					graph.YE(edge);
				}
				markedEdgeCursor.G();
			}
			graph.SC(blockedEdges);
			
			// transfer the grid edges to the graph
			XBE newToGrid = graph.BC();
			XBE edgeOrder = graph.BC();
			XBE gridToNew = grid.BC();
			// Forward grid edges are mapped first because the reverse pass below looks up each
			// forward twin in gridToNew. A grid edge between two original nodes reuses the
			// original edge; a grid edge with a dummy end gets a new graph edge.
			YBE mappingCursor = grid.ZS();
			while (mappingCursor.O)
			{
				ABE gridEdge = mappingCursor.PE;
				KSE source = (KSE) gridToNode.Q(gridEdge.O);
				KSE target = (KSE) gridToNode.Q(gridEdge.G);
				if (!gridEmbedding.W(gridEdge))
				{
					ABE newEdge;
					if (model.L(source) && model.L(target))
					{
						newEdge = (ABE) gridToEdge.Q(gridEdge);
					}
					else
					{
						newEdge = graph.ZE(source, target);
					}
					newToGrid.H(newEdge, gridEdge);
					gridToNew.H(gridEdge, newEdge);
					edgeOrder.G(newEdge, gridEdgeIndex.J(gridEdge));
				}
				mappingCursor.G();
			}
			// Each reverse grid edge gets its own new edge, which is passed to model.H and paired
			// with its forward twin through model.L.
			YBE reverseCursor = grid.ZS();
			while (reverseCursor.O)
			{
				ABE gridEdge = reverseCursor.PE;
				KSE source = (KSE) gridToNode.Q(gridEdge.O);
				KSE target = (KSE) gridToNode.Q(gridEdge.G);
				if (gridEmbedding.W(gridEdge))
				{
					ABE newEdge = graph.ZE(source, target);
					model.H(newEdge);
					model.L(newEdge, (ABE) gridToNew.Q(gridEmbedding.U(gridEdge)));
					newToGrid.H(newEdge, gridEdge);
					gridToNew.H(gridEdge, newEdge);
					edgeOrder.G(newEdge, gridEdgeIndex.J(gridEdge));
				}
				reverseCursor.G();
			}
			UBE unmapped = new UBE();
			// Graph edges without a grid edge are hidden. These include original edges whose route
			// now runs through a chain of new edges.
			YBE unmappedCursor = graph.ZS();
			while (unmappedCursor.O)
			{
				ABE edge = unmappedCursor.PE;
				if (newToGrid.Q(edge) == null)
				{
					unmapped.M(edge);
					graph.YE(edge);
				}
				unmappedCursor.G();
			}
			
			// assign the chains of new edges to the original edges
			REE chainNodeCursor = graph.IS();
			// From each original node, each forward edge leading to a dummy is followed until an
			// original node is reached. At each dummy, the next edge is an out edge that maps to
			// the same original edge and is not the reverse of the incoming one. At a crossing,
			// this skips both the way back and the other edge's pair.
			while (chainNodeCursor.O)
			{
				KSE node = chainNodeCursor.RE;
				if (model.L(node))
				{
					YBE outCursor = node.JE();
					while (outCursor.O)
					{
						ABE chainEdge = outCursor.PE;
						if (!model.W(chainEdge) && !model.L(chainEdge.G))
						{
							UBE chain = new UBE();
							ABE originalEdge = (ABE) gridToEdge.Q(newToGrid.Q(chainEdge));
							while (!model.L(chainEdge.G))
							{
								KSE inner = chainEdge.G;
								chain.M(chainEdge);
								ABE incomingReverse = model.U(chainEdge);
								YBE nextCursor = inner.JE();
								while (nextCursor.O)
								{
									chainEdge = nextCursor.PE;
									if (chainEdge != incomingReverse && gridToEdge.Q(newToGrid.Q(chainEdge)) == originalEdge)
									{
										break;
									}
									nextCursor.G();
								}
							}
							chain.M(chainEdge);
							model.S(originalEdge, chain.YS());
							model.S(originalEdge, chain, HSC.P);
						}
						outCursor.G();
					}
				}
				chainNodeCursor.G();
			}
			
			// sort the edges around each node according to the grid
			System.Collections.IComparer comparer = new TSC.EdgeIndexComparer(edgeOrder);
			REE sortCursor = graph.IS();
			while (sortCursor.O)
			{
				KSE node = sortCursor.RE;
				node.BS(comparer);
				sortCursor.G();
			}
			// The face of the new edge that replaced the first edge of the grid's outer cycle
			// becomes the model's outer face.
			if (gridEmbedding.W() != null)
			{
				model.H();
				ABE outerEdge = gridEmbedding.W().S().PE;
				model.T(model.G((ABE) gridToNew.Q(outerEdge)));
			}
			
			if (convertShapes)
			{
				// move the end points over bend nodes that lie inside the node box
				REE portNodeCursor = graph.IS();
				while (portNodeCursor.O)
				{
					KSE node = portNodeCursor.RE;
					if (model.L(node))
					{
						// nodeEdges is a copy taken before the walk because edges are replaced by
						// model.R while it runs.
						UBE nodeEdges = new UBE(node.JE());
						YBE nodeEdgeCursor = nodeEdges.DS();
						while (nodeEdgeCursor.O)
						{
							ABE edge = nodeEdgeCursor.PE;
							RY sourcePort = null;
							RY targetPort = null;
							NES[] corners = (NES[]) nodeCorners.Q(node);
							// The walk goes on while the next node passes model.K and its point
							// passes factory.SE against the enlarged corners. Each step takes the
							// bend's other edge and replaces the pair by the edge model.R returns,
							// reversed if needed so that it starts at node. It records the bend
							// point as the new source port and the other edge's source point as
							// the target port.
							while (model.K(edge.G))
							{
								KSE bend = edge.G;
								NES bendPoint = (NES) nodeCenters.Q(bend);
								if (!factory.SE(corners, bendPoint))
								{
									break;
								}
								ABE otherEdge = (edge == bend.IE) ? bend.QE : bend.IE;
								targetPort = graph.YN(otherEdge);
								edge = model.R(bend);
								if (edge.O != node)
								{
									edge = model.U(edge);
								}
								sourcePort = factory.I(bendPoint);
							}
							// Ports are set only if at least one step happened. The reverse edge
							// gets the same two points, swapped.
							if (sourcePort != null)
							{
								graph.GN(edge, sourcePort);
								graph.WN(model.U(edge), sourcePort);
							}
							if (targetPort != null)
							{
								graph.WN(edge, targetPort);
								graph.GN(model.U(edge), targetPort);
							}
							nodeEdgeCursor.G();
						}
					}
					portNodeCursor.G();
				}
			}
			else
			{
				// Without conversion, every node passing model.K is handed to model.R.
				REE bendNodeCursor = graph.IS();
				while (bendNodeCursor.O)
				{
					KSE node = bendNodeCursor.RE;
					if (model.K(node))
					{
						model.R(node);
					}
					bendNodeCursor.G();
				}
			}
			
			// clean up
			grid.EC(gridNodePoints);
			grid.EC(gridToNode);
			grid.SC(gridEdgeSegments);
			grid.SC(gridToEdge);
			grid.SC(gridEdgeIndex);
			grid.SC(gridToNew);
			graph.EC(nodeCenters);
			graph.EC(nodeCorners);
			// The hidden shared nodes come back, but their edges stay in removedEdges. All removed
			// edges are shown while the edge maps are disposed, then hidden again, so they leave
			// Planarize hidden.
			REE restoreNodeCursor = hiddenNodes.OS();
			while (restoreNodeCursor.O)
			{
				graph.OE(restoreNodeCursor.RE);
				restoreNodeCursor.G();
			}
			YBE restoreEdgeCursor = removedEdges.DS();
			while (restoreEdgeCursor.O)
			{
				graph.OE(restoreEdgeCursor.PE);
				restoreEdgeCursor.G();
			}
			graph.SC(edgeSegments);
			graph.SC(edgeOrder);
			graph.SC(newToGrid);
			YBE hideEdgeCursor = removedEdges.DS();
			while (hideEdgeCursor.O)
			{
				graph.YE(hideEdgeCursor.PE);
				hideEdgeCursor.G();
			}
			gridEmbedding.LE();
		}
		
		
		public virtual void SE()
		{
			// Unlike EE, this does not check model, so BE must have set a non-null model first.
			model.V();
			model.LE();
		}
		
		// builds a path out of the given points and registers it at its first point
		private static System.Object BuildPath(RY[] points, WBS factory, IVC sameDirectionPaths, IVC otherPaths, QVC markedPoints, IES axisPoints)
		{
			if (points.Length == 2)
			{
				return null; // a path needs more than two points
			}
			NES first = CreatePoint(points[0], factory);
			NES second = CreatePoint(points[1], factory);
			LES path = factory.BE(first, second);
			bool sameDirection = false;
			if (points.Length > 2)
			{
				NES third = CreatePoint(points[2], factory);
				sameDirection = factory.O(first, second, third);
			}
			// Paths whose first three points pass factory.O are kept apart from the rest, each map
			// keyed by the path's first point.
			IES paths = sameDirection ? (IES) sameDirectionPaths.M(first) : (IES) otherPaths.M(first);
			if (paths != null)
			{
				LES firstPath = (LES) paths.NS(0);
				// A further path for a first point that already has a list is added only if
				// factory.W accepts it against the P() of the first stored path. Either way, the
				// new path is returned.
				if (factory.W(firstPath.P(), first, second))
				{
					paths.M(path);
				}
				return path;
			}
			paths = new IES();
			paths.M(path);
			if (sameDirection)
			{
				sameDirectionPaths.D(first, paths);
			}
			else
			{
				otherPaths.D(first, paths);
			}
			// Only the path that opens a new list adds its first point to axisPoints, and only
			// when markedPoints holds that point.
			if (markedPoints.M(first))
			{
				axisPoints.M(first);
			}
			return path;
		}
		
		private static NES CreatePoint(RY point, WBS factory)
		{
			return CreatePoint(point.T, point.R, factory);
		}
		private static NES CreatePoint(double x, double y, WBS factory)
		{
			// Both overloads end here, so every point Planarize builds comes from factory.Z.
			return factory.Z(x, y);
		}
		
		// key that compares the wrapped object by reference
		private class IdentityKey
		{
			private IdentityKey(System.Object item)
			{
				this.item = item;
			}
			public static TSC.IdentityKey Create(System.Object item)
			{
				return new TSC.IdentityKey(item);
			}
			public  override bool Equals(System.Object o)
			{
				// Equality compares the wrapped items by reference, and the hash is the item's
				// own. Equal references give equal hashes, so the pair stays consistent for hash
				// maps.
				if ((object) this == o)
				{
					return true;
				}
				if (o == null || (this.GetType() != o.GetType()))
				{
					return false;
				}
				
				TSC.IdentityKey that = (TSC.IdentityKey) o;
				
				if (item != that.item)
				{
					return false;
				}
				
				return true;
			}
			public  override int GetHashCode()
			{
				return item.GetHashCode();
			}
		
			private readonly System.Object item;
		}
		
		// moves the edge end points away from the node box corners and spreads shared end points
		private class EndPointAdjuster
		{
			/// <summary>
			/// No side has the value 3. The test side &lt; 2 selects MinY and MaxY, whose length is
			/// box.F; the other two sides use box.V.
			/// </summary>
			private const int SideMinY = 0;
			private const int SideMaxY = 1;
			private const int SideMaxX = 2;
			private const int SideMinX = 4;
			/// <summary>
			/// The distance ShiftEndPoints moves a corner end point along a side.
			/// </summary>
			private const double ShiftDistance = 0.1;
			private FZE graph;
			private WBS factory;
			/// <summary>
			/// The upper bound for the spread of a group of shared end points; Planarize passes 1.
			/// </summary>
			private double minDist;
			
			internal EndPointAdjuster(FZE graph, WBS factory, double minDist)
			{
				this.graph = graph;
				this.factory = factory;
				this.minDist = minDist;
			}
			
			/// <summary>
			/// Spreads the end points of edges that share the same point along the side of their node.
			/// </summary>
			internal virtual void SpreadSharedEndPoints()
			{
				IVC pointToEdges = GetPointToEdges();
				HG entryIterator = pointToEdges.W().HE();
				while (entryIterator.I)
				{
					AAC entry = (AAC) entryIterator.Z();
					RY point = (RY) entry.F;
					UBE edges = (UBE) entry.V;
					if (edges.Count < 2)
					{
						continue;
					}
					ABE firstEdge = edges.DS().PE;
					// The node is the first edge's source if that edge's source point is the
					// shared point, otherwise its target. The whole group is spread along that
					// node's side.
					KSE node = graph.YN(firstEdge).Equals(point) ? firstEdge.O : firstEdge.G;
					FQE box = graph.IC(node);
					int side = GetSide(box, point);
					edges.XE(new EdgeAngleComparer(this, point, side));
					// With minDist 1 and three edges on a side 30 long, range is 1 and step is
					// 0.5. With no straight edge, the offsets are -0.5, 0 and 0.5; if the third
					// edge is straight, they are -1, -0.5 and 0, so that edge stays put. A side
					// shorter than minDist caps the range at its length.
					double sideLength = (side < 2) ? box.F : box.V;
					double range = Math.Min(minDist, sideLength);
					double step = range / (edges.Count - 1);
					int straightIndex = IndexOfFirstStraightEdge(graph, edges);
					double offset = (straightIndex < 0) ? -range / 2d : -straightIndex * step;
					YBE edgeCursor = edges.DS();
					while (edgeCursor.O)
					{
						ABE edge = edgeCursor.PE;
						int bendIndex = -1;
						bool atSource = edge.O.Equals(node);
						RY end = atSource ? graph.YN(edge) : graph.ON(edge);
						RY moved = Move(side, offset, end);
						int bendCount = graph.ZC(edge).T();
						if (atSource)
						{
							if (bendCount > 0)
							{
								bendIndex = 0;
							}
							graph.GN(edge, moved);
						}
						else
						{
							if (bendCount > 0)
							{
								bendIndex = bendCount - 1;
							}
							graph.WN(edge, moved);
						}
						// The bend next to the moved end point gets the same offset, so the first
						// or last segment moves sideways without changing direction.
						if (bendIndex != -1)
						{
							RY bend = graph.ZC(edge).R(bendIndex);
							bend = Move(side, offset, bend);
							graph.ZC(edge).K(bendIndex, bend.T, bend.R);
						}
						offset += step;
						edgeCursor.G();
					}
				}
			}
			
			// index of the first edge without bends, -1 if there is none
			private static int IndexOfFirstStraightEdge(FZE graph, UBE edges)
			{
				int index = 0;
				YBE edgeCursor = edges.DS();
				while (edgeCursor.O)
				{
					if (graph.ZC(edgeCursor.PE).T() == 0)
					{
						return index;
					}
					edgeCursor.G();
					index++;
				}
				return -1;
			}
			
			// moves the point along the given side of a node
			private static RY Move(int side, double distance, RY point)
			{
				// MinY and MaxY change the first RY coordinate with opposite signs, and MaxX and
				// MinX change the second. Any other side value throws.
				switch (side)
				{
					case SideMinY: 
						return new RY(point.S + distance, point.P);
						
					case SideMaxY: 
						return new RY(point.S - distance, point.P);
						
					case SideMaxX: 
						return new RY(point.S, point.P + distance);
						
					case SideMinX: 
						return new RY(point.S, point.P - distance);
						
					default: 
						throw new System.ArgumentException("Illegal value for pos: " + side);
				}
			}
			
			/// <summary>
			/// Edges are ordered by the direction from the shared point to each edge's neighbouring
			/// path point: by slope on MinY and MaxY, by CompareOnSide otherwise. On a tie, the
			/// first three path points decide. A result of ±2 falls back to the squared lengths of
			/// the first segments. Each path needs at least two points.
			/// </summary>
			private int CompareEdges(ABE first, ABE second, RY point, int side)
			{
				bool firstIsSource = graph.YN(first).Equals(point);
				bool secondIsSource = graph.YN(second).Equals(point);
				
				RY[] path1 = graph.AN(first).I();
				RY[] path2 = graph.AN(second).I();
				
				// the point next to the shared end point
				RY beforeCorner1 = (firstIsSource)?path1[1]:path1[path1.Length - 2];
				RY beforeCorner2 = (secondIsSource)?path2[1]:path2[path2.Length - 2];
				double x1 = beforeCorner1.T - point.T;
				double y1 = beforeCorner1.R - point.R;
				double x2 = beforeCorner2.T - point.T;
				double y2 = beforeCorner2.R - point.R;
				
				int result;
				if (side == SideMinY || side == SideMaxY)
				{
					result = CompareSlopes(x1, y1, x2, y2);
				}
				else
				{
					result = CompareOnSide(side, x1, y1, x2, y2);
				}
				
				if (result != 0)
				{
					return result;
				}
				
				// same direction -> check whether one path blocks the other
				NES[] criticalPath1 = GetCriticalPath(firstIsSource, path1);
				NES[] criticalPath2 = GetCriticalPath(secondIsSource, path2);
				int intersection = CompareCriticalPaths(criticalPath1, criticalPath2);
				if (intersection <= - 2 || intersection >= 2)
				{
					return CompareLengths(x1, y1, x2, y2, intersection == - 2);
				}
				return intersection;
			}
			private static int CompareLengths(double x1, double y1, double x2, double y2, bool firstShorter)
			{
				// Squared lengths avoid square roots. firstShorter only decides which argument
				// order TLE.I receives.
				if (!firstShorter)
				{
					return TLE.I(x2 * x2 + y2 * y2, x1 * x1 + y1 * y1);
				}
				return TLE.I(x1 * x1 + y1 * y1, x2 * x2 + y2 * y2);
			}
			
			private static int CompareSlopes(double x1, double y1, double x2, double y2)
			{
				// For neighbours (1,2) and (1,-3), the slopes 2 and -3 have opposite signs, ratio1
				// is positive, and the result is -1. A vertical neighbour (x 0) is compared with a
				// sloped one by the sign of that slope only.
				if (x1 == 0 && x2 == 0)
				{
					return 0;
				}
				if (x1 == 0)
				{
					if (y2 / x2 > 0)
					{
						return 1;
					}
					return - 1;
				}
				if (x2 == 0)
				{
					if (y1 / x1 > 0)
					{
						return - 1;
					}
					return 1;
				}
				
				double ratio1 = (y1 / x1);
				double ratio2 = (y2 / x2);
				if (ratio1 * ratio2 < 0)
				{
					if (ratio1 < 0)
					{
						return 1;
					}
					return - 1;
				}
				return TLE.I(ratio1, ratio2);
			}
			
			private static int CompareOnSide(int side, double x1, double y1, double x2, double y2)
			{
				// The sign flips results on side MinX only. On MaxX, a vertical neighbour (0,-1)
				// compared with (1,1) gives -1; on MinX it gives 1.
				int sign;
				if (side == SideMinX)
				{
					sign = - 1;
				}
				else
				{
					sign = 1;
				}
				
				// both are vertical
				if ((x1 == 0) && (x2 == 0))
				{
					// Two vertical neighbours on the same side of the point compare equal.
					// Opposite directions are ordered by the sign of y1, reversed on side MinX.
					if (y1 * y2 >= 0)
					{
						return 0;
					}
					int direction = (y1 < 0) ? - 1 : 1;
					return direction * sign;
				}
				if (x1 == 0)
				{
					if (y1 < 0)
					{
						return - sign;
					}
					return sign;
				}
				if (x2 == 0)
				{
					if (y2 < 0)
					{
						return sign;
					}
					return - sign;
				}
				
				return TLE.I(y1 / x1, y2 / x2);
			}
			
			private int CompareCriticalPaths(NES[] first, NES[] second)
			{
				// The values ±2 arise only when both paths have three points: 2 when factory.O
				// fails for the first and factory.G holds for the second, and -2 when factory.O
				// holds for both. When only one path has three points, it alone decides; 0 means
				// both have two points.
				if (first.Length < 3 && second.Length < 3)
				{
					return 0;
				}
				if (first.Length >= 3)
				{
					if (second.Length >= 3)
					{
						if (!factory.O(first[0], first[1], first[2]))
						{
							if (factory.G(second[0], second[1], second[2]))
							{
								return 2;
							}
							return 1;
						}
						if (factory.O(second[0], second[1], second[2]))
						{
							return - 2;
						}
						return - 1;
					}
					if (factory.O(first[0], first[1], first[2]))
					{
						return - 1;
					}
					return 1;
				}
				if (factory.G(second[0], second[1], second[2]))
				{
					return - 1;
				}
				return 1;
			}
			
			// the first points of the path starting at the shared end point
			private NES[] GetCriticalPath(bool atSource, RY[] path)
			{
				// Points are taken from the shared end inward, so index 0 is the shared end point.
				// A path of two points gives two.
				if (!atSource)
				{
					if (path.Length > 2)
					{
						return new NES[]{factory.Q(path[path.Length - 1]), factory.Q(path[path.Length - 2]), factory.Q(path[path.Length - 3])};
					}
					return new NES[]{factory.Q(path[path.Length - 1]), factory.Q(path[path.Length - 2])};
				}
				
				if (path.Length > 2)
				{
					return new NES[]{factory.Q(path[0]), factory.Q(path[1]), factory.Q(path[2])};
				}
				return new NES[]{factory.Q(path[0]), factory.Q(path[1])};
			}
			
			// the side of the box the point lies on, or the nearest one
			private static int GetSide(FQE box, RY point)
			{
				// Exact matches are tried in the order down, right, up, left, so the corner (R+F,
				// K) returns SideMinY. Otherwise the nearest side wins, and ties keep the earlier
				// one. For a box with R 0, F 10, K 0, V 5, the point (10.2, 3) has distances 3,
				// 0.2, 2 and 10.2 and gets SideMaxX.
				double leftSide = box.R;
				double rightSide = box.R + box.F;
				double downSide = box.K;
				double upSide = box.K + box.V;
				
				if (point.R == downSide)
				{
					return SideMinY;
				}
				if (point.T == rightSide)
				{
					return SideMaxX;
				}
				if (point.R == upSide)
				{
					return SideMaxY;
				}
				if (point.T == leftSide)
				{
					return SideMinX;
				}
				int pos = SideMinY;
				double diff = System.Math.Abs(downSide - point.R);
				double diff2 = System.Math.Abs(rightSide - point.T);
				if (diff2 < diff)
				{
					diff = diff2;
					pos = SideMaxX;
				}
				diff2 = System.Math.Abs(upSide - point.R);
				if (diff2 < diff)
				{
					diff = diff2;
					pos = SideMaxY;
				}
				diff2 = System.Math.Abs(leftSide - point.T);
				if (diff2 < diff)
				{
					diff = diff2;
					pos = SideMinX;
				}
				return pos;
			}
			
			// maps each end point to the edges ending there
			private IVC GetPointToEdges()
			{
				// Each edge is entered under both its source and its target point. These lists are
				// what SpreadSharedEndPoints sorts and spreads.
				IVC ret = new VAC();
				YBE edgeIt = graph.ZS();
				while (edgeIt.O)
				{
					ABE edge = edgeIt.PE;
					RY ptSource = graph.YN(edge);
					RY ptTarget = graph.ON(edge);
					
					UBE sourceEdges = (UBE) ret.M(ptSource);
					if (sourceEdges == null)
					{
						sourceEdges = new UBE();
						ret.D(ptSource, sourceEdges);
					}
					
					UBE targetEdges = (UBE) ret.M(ptTarget);
					if (targetEdges == null)
					{
						targetEdges = new UBE();
						ret.D(ptTarget, targetEdges);
					}
					sourceEdges.M(edge);
					targetEdges.M(edge);
					edgeIt.G();
				}
				return ret;
			}
			
			/// <summary>
			/// Moves the end points of all edges away from the corners of their nodes.
			/// </summary>
			internal virtual void ShiftAllEndPoints()
			{
				// Each edge is reached from both its nodes, and ShiftEndPoints only handles the
				// end at the node it is given.
				REE nodeIterator = graph.IS();
				while (nodeIterator.O)
				{
					ShiftEndPoints(nodeIterator.RE);
					nodeIterator.G();
				}
			}
			
			// moves end points lying on a corner of the node box along the side the path leaves on
			private void ShiftEndPoints(KSE node)
			{
				// Only an end point exactly equal to a box corner moves. The direction to the next
				// path point picks which of the corner's two sides it slides along, by
				// ShiftDistance, so it stays on the border.
				double newDistance = ShiftDistance;
				RY[] corners = GetCorners(graph.IC(node));
				YBE edgeIterator = node.ME();
				while (edgeIterator.O)
				{
					ABE edge = edgeIterator.PE;
					// check whether this edge leaves its source or its target
					bool leavesSource = edge.O.Equals(node);
					RY[] path = graph.AN(edge).I();
					RY zeroShift = leavesSource ? path[0] : path[path.Length - 1];
					RY nextPoint = leavesSource ? path[1] : path[path.Length - 2];
					RY diff = new RY(nextPoint.T - zeroShift.T, nextPoint.R - zeroShift.R);
					int corner = IndexOf(corners, zeroShift);
					switch (corner)
					{
						case 0:
						{
							// At corner 0, (R, K), a direction with diff.R >= 0 adds 0.1 to R.
							// Otherwise, a direction with diff.T >= 0 adds 0.1 to T. For (-3,-1),
							// diff.T < diff.R, so R grows; for (-1,-3), T grows.
							if (diff.R >= 0)
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T, zeroShift.R + newDistance));
								break;
							}
							
							if (!(diff.T < 0))
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T + newDistance, zeroShift.R));
								break;
							}
							
							if (!(diff.T < diff.R))
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T + newDistance, zeroShift.R));
								break;
							}
							
							SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T, zeroShift.R + newDistance));
							break;
						}
						
						case 1: 
						{
							// At corner 1, (R+F, K), the point either gains 0.1 in R or loses 0.1
							// in T, so it moves into the bottom or right side.
							if (diff.R >= 0)
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T, zeroShift.R + newDistance));
								break;
							}
							
							if (!(diff.T > 0))
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T - newDistance, zeroShift.R));
								break;
							}
							
							if (!(diff.T > -diff.R))
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T - newDistance, zeroShift.R));
								break;
							}
							
							SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T, zeroShift.R + newDistance));
							break;
						}
						
						case 2: 
						{
							// At corner 2, (R+F, K+V), the point loses 0.1 in R or in T.
							if (diff.R <= 0)
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T, zeroShift.R - newDistance));
								break;
							}
							
							if (!(diff.T > 0))
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T - newDistance, zeroShift.R));
								break;
							}
							
							if (!(diff.T > diff.R))
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T - newDistance, zeroShift.R));
								break;
							}
							
							SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T, zeroShift.R - newDistance));
							break;
						}
						
						case 3: 
						{
							// At corner 3, (R, K+V), the point either loses 0.1 in R or gains 0.1
							// in T.
							if (diff.R <= 0)
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T, zeroShift.R - newDistance));
								break;
							}
							
							if (!(diff.T < 0))
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T + newDistance, zeroShift.R));
								break;
							}
							
							if (!(diff.T < -diff.R))
							{
								SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T + newDistance, zeroShift.R));
								break;
							}
							
							SetEndPoint(graph, edge, leavesSource, new RY(zeroShift.T, zeroShift.R - newDistance));
							break;
						}
						
						default: 
							// An end point that is not on a corner is left unchanged.
							break;
						
					}
					
					edgeIterator.G();
				}
			}
			
			private static void SetEndPoint(FZE graph, ABE edge, bool atSource, RY point)
			{
				if (atSource)
				{
					graph.GN(edge, point);
				}
				else
				{
					graph.WN(edge, point);
				}
			}
			
			private static int IndexOf(RY[] points, RY point)
			{
				int position = 0;
				while (position < points.Length)
				{
					if (points[position].Equals(point))
					{
						return position;
					}
					position++;
				}
				return - 1;
			}
			
			private static RY[] GetCorners(FQE box)
			{
				// The corners are numbered (R,K), (R+F,K), (R+F,K+V), (R,K+V); the cases 0 to 3 in
				// ShiftEndPoints depend on this order.
				double upSide = box.K + box.V;
				double rightSide = box.R + box.F;
				RY[] corners = new RY[4];
				corners[0] = new RY(box.R, box.K);
				corners[1] = new RY(rightSide, box.K);
				corners[2] = new RY(rightSide, upSide);
				corners[3] = new RY(box.R, upSide);
				return corners;
			}
			
			private sealed class EdgeAngleComparer:System.Collections.IComparer
			{
				public EdgeAngleComparer(TSC.EndPointAdjuster owner, RY point, int side)
				{
					this.owner = owner;
					this.point = point;
					this.side = side;
				}
				public int Compare(System.Object o1, System.Object o2)
				{
					// The shared point and side are fixed at construction, so CompareEdges can be
					// used where an IComparer is needed.
					return owner.CompareEdges((ABE) o1, (ABE) o2, point, side);
				}
				private readonly RY point;
				private readonly int side;
				private readonly TSC.EndPointAdjuster owner;
			}
		}
		internal class EdgeIndexComparer:System.Collections.IComparer
		{
			private XBE indices;
			internal EdgeIndexComparer(XBE indices)
			{
				this.indices = indices;
			}

			public virtual int Compare(System.Object o1, System.Object o2)
			{
				// Edges are compared by the ints Planarize stored with edgeOrder.G, which are the
				// out-edge numbers at the matching grid nodes.
				return TLE.I(indices.J(o1), indices.J(o2));
			}
		}
	}
}
