/*
 * Builds a second graph, ringGraph, from graph and the embedding object passed to BE, then copies
 * positions computed on it back onto graph. A node whose VE is at most degreeThreshold becomes one
 * ring node. Any other node becomes a chain of ring nodes, one per incident edge, and the ring
 * face of that chain stands for the node and carries its size. The expected order is BE,
 * optionally S and EE, then SE to build the ring structures, CE to read them, and NE to place
 * nodes and, in modes 2 and 3, route edge ends. nodeMap, edgeMap, sourceMap, targetMap and
 * nodeSizes link the two graphs between SE and NE.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using System.Collections;
namespace A
{
	internal class OBC : MYS
	{
		/// <summary>
		/// Every branch on node.VE in this class compares against this value. At most 4 gives one
		/// shared ring node; above 4 gives one ring node per edge and, later, a ring face.
		/// </summary>
		private int degreeThreshold = 4;
		/// <summary>
		/// Key under which SE registers first faceSizes and then a SizeDataProvider on ringGraph
		/// through LC.
		/// </summary>
		public static readonly string F = "y.layout.orthogonal.ring.FixedSizeNodeSplitter#NODE_SIZE";
		/// <summary>
		/// blv and P equal the two mode values, 2 and 3, that NE tests.
		/// </summary>
		public const short blv = 2;
		public const short P = 3;
		/// <summary>
		/// Indices into the first dimension of the sides array in NE; SideEdgeComparer.side
		/// switches on the same numbers 0 to 3.
		/// </summary>
		private const int TopSide = 0;
		private const int LeftSide = 1;
		private const int BottomSide = 2;
		private const int RightSide = 3;
		private FZE graph;
		private EYS planarInformation;
		private FZE ringGraph;
		private AGS ringPlanarInformation;
		private short mode;
		private int orientation;
		/// <summary>
		/// The value type depends on the node. A low-VE node maps to its KSE ring node. A high-VE
		/// node maps first to the ABE returned by CreateRingEdge and then, inside SE's try block,
		/// to the ZSC face of that edge. NE casts high-VE entries to ZSC, so it relies on that
		/// block having completed.
		/// </summary>
		private IEE nodeMap;
		/// <summary>
		/// Maps each edge of graph to the connection edge made for it in ringGraph; SE copies
		/// per-edge data through it and NE reads bends through it.
		/// </summary>
		private XBE edgeMap;
		/// <summary>
		/// Filled by MapEdgeEnds with the ring node at each edge's own end; targetMap gets the
		/// reverse edge's entry from here.
		/// </summary>
		private XBE sourceMap;
		private XBE targetMap;
		/// <summary>
		/// Created in SE from ringGraph's XS and filled only for low-VE nodes with a positive size;
		/// NE passes it to EC and then clears the field.
		/// </summary>
		private IEE nodeSizes;
		public OBC()
		{ }
		/// <summary>
		/// SE and NE read graph and planarInformation, so this must run first; graph is the result
		/// of Q cast to FZE.
		/// </summary>
		public virtual void BE(AGS planarInformation)
		{
			graph = (FZE)planarInformation.Q();
			this.planarInformation = planarInformation;
		}
		public virtual void S(short mode)
		{
			this.mode = mode;
		}
		public virtual void EE(int orientation)
		{
			this.orientation = orientation;
		}
		/// <summary>
		/// Stays null until SE has run.
		/// </summary>
		public virtual AGS CE()
		{
			return ringPlanarInformation;
		}
		public virtual void SE()
		{
			// The outer edge is read before any ring structure exists so that its ring copy can
			// later pick the ring face passed to T.
			ZSC outerFace = planarInformation.W();
			ABE outerEdge = outerFace.S().PE;
			ringGraph = new VZE();
			ringPlanarInformation = new AGS(ringGraph);
			nodeMap = TJC.S(new object[graph.XE]);
			edgeMap = TJC.P(new object[graph.ES]);
			REE nodeCursor = graph.IS();
			// Only low-VE nodes get an entry here; MapEdgeEnds depends on these entries because
			// GetRingNode reads nodeMap for them.
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				if (node.VE <= degreeThreshold)
				{
					KSE ringNode = ringGraph.IE();
					nodeMap.H(node, ringNode);
				}
				nodeCursor.G();
			}
			sourceMap = TJC.P(new object[graph.ES]);
			targetMap = TJC.P(new object[graph.ES]);
			MapEdgeEnds(sourceMap, targetMap);
			REE ringCursor = graph.IS();
			while (ringCursor.O)
			{
				KSE node = ringCursor.RE;
				// A node with VE zero is skipped.
				if (node.VE != 0)
				{
					YBE nodeEdges = node.JE();
					ABE firstEdge = nodeEdges.PE;
					// previous starts at firstEdge's ring node and the cursor moves once with LE
					// before the loop, so firstEdge's pair is handled last, just before the break.
					// Edges e1, e2, e3 with ring nodes r1, r2, r3 give CreateRingEdge calls (r1,
					// r2), (r2, r3) and (r3, r1), which closes the chain.
					KSE previous = (KSE)sourceMap.Q(firstEdge);
					nodeEdges.LE();
					while (nodeEdges.O)
					{
						ABE edge = nodeEdges.PE;
						KSE current = (KSE)sourceMap.Q(edge);
						KSE opposite = (KSE)targetMap.Q(edge);
						// For a low-VE node every edge shares one ring node, so previous equals
						// current and CreateRingEdge returns null without calling ZE.
						ABE ringEdge = CreateRingEdge(previous, current);
						// Each step overwrites the entry, so only the last returned ring edge is
						// kept; its face later stands for the node.
						if (node.VE > degreeThreshold)
						{
							nodeMap.H(node, ringEdge);
						}
						previous = (KSE)sourceMap.Q(edge);
						// Joins this end's ring node to the other end's ring node; the result
						// becomes the edge's image in edgeMap.
						ABE connection = ringGraph.ZE(current, opposite);
						edgeMap.H(edge, connection);
						if (edge == firstEdge)
						{
							break;
						}
						nodeEdges.LE();
					}
				}
				ringCursor.G();
			}
			// Mirrors planarInformation.W(edge) onto the ring copy, calling V when false and H
			// when true. It then pairs the ring copies of the edge and its reverse with L, the
			// call CreateRingEdge also uses for its pairs.
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				if (!planarInformation.W(edge))
				{
					ringPlanarInformation.V((ABE)edgeMap.Q(edge));
				}
				else
				{
					ringPlanarInformation.H((ABE)edgeMap.Q(edge));
				}
				ABE reverse = planarInformation.U(edge);
				ringPlanarInformation.L((ABE)edgeMap.Q(edge), (ABE)edgeMap.Q(reverse));
				edgeCursor.G();
			}
			// ringFaceFlags marks the faces that stand for high-VE nodes. The SizeDataProvider
			// registered under F answers faces from faceSizes and nodes from nodeSizes.
			YSC ringFaceFlags = ringPlanarInformation.G();
			ringGraph.LC(NGS.S, ringFaceFlags);
			YSC faceSizes = ringPlanarInformation.G();
			ringGraph.LC(F, faceSizes);
			nodeSizes = ringPlanarInformation.Q().XS();
			ringGraph.LC(F, new OBC.SizeDataProvider(faceSizes, nodeSizes));
			// An exception here is printed to the error stream and not rethrown. The flag loop
			// after the block still runs with whatever flags were set by then.
			try
			{
				ringPlanarInformation.H();
				ABE outerRingEdge = (ABE)edgeMap.Q(outerEdge);
				ringPlanarInformation.T(ringPlanarInformation.G(outerRingEdge));
				QSC faces = ringPlanarInformation.J();
				// Every face flag is first cleared, so only faces set below for high-VE nodes end
				// up true.
				while (faces.O)
				{
					ringFaceFlags.SE(faces.FE(), false);
					faces.G();
				}
				REE sizeCursor = graph.IS();
				while (sizeCursor.O)
				{
					KSE node = sizeCursor.RE;
					if (node.VE <= degreeThreshold)
					{
						LY size = graph.NN(node);
						// A node sized 0 by 0 gets no nodeSizes entry.
						if (size.S > 0d || size.P > 0d)
						{
							KSE ringNode = (KSE)nodeMap.Q(node);
							nodeSizes.H(ringNode, graph.NN(node));
						}
					}
					else
					{
						// From here nodeMap holds this node's ring face in place of the stored
						// ring edge.
						ABE ringEdge = (ABE)nodeMap.Q(node);
						ZSC ringFace = ringPlanarInformation.G(ringEdge);
						nodeMap.H(node, ringFace);
						ringFaceFlags.SE(ringFace, true);
						double width = graph.SN(node);
						double height = graph.CN(node);
						// Width and height each pass through MAC.S before forming the TAC stored
						// for the face.
						TAC faceSize = new TAC(MAC.S(width), MAC.S(height));
						faceSizes.EE(ringFace, faceSize);
					}
					sizeCursor.G();
				}
			}
			catch (Exception ex)
			{
				System.Console.@Error.WriteLine("Internal Error in Face calculation !");
				MAC.S(ex, System.Console.@Error);
			}
			// For every flagged face, each face edge gets V and its reverse gets H. These are the
			// same two calls SE uses for edges whose W is false and true.
			JU faceCursor = ringPlanarInformation.J();
			while (faceCursor.O)
			{
				ZSC face = (ZSC)faceCursor.SE;
				if (ringFaceFlags.M(face))
				{
					YBE faceEdges = face.S();
					while (faceEdges.O)
					{
						ABE faceEdge = faceEdges.PE;
						ringPlanarInformation.H(ringPlanarInformation.U(faceEdge));
						ringPlanarInformation.V(faceEdge);
						faceEdges.G();
					}
				}
				faceCursor.G();
			}
		}
		/// <summary>
		/// Calls ringGraph.ZE for both directions and pairs the results with L. It returns the edge
		/// running from target to source, which SE may store in nodeMap. Equal nodes return null
		/// with nothing added.
		/// </summary>
		private ABE CreateRingEdge(KSE source, KSE target)
		{
			if (source.Equals(target))
			{
				return null;
			}
			ABE edge = ringGraph.ZE(source, target);
			ABE reverse;
			YBE cursor = target.JE();
			// If target's edge cursor has an entry, the reverse edge uses the ZE overload anchored
			// on the edge after one cursor step, with EEE.S and EEE.P; otherwise it uses the plain
			// two-node overload.
			if (cursor.O)
			{
				cursor.G();
				ABE next = cursor.PE;
				reverse = ringGraph.ZE(target, next, source, (ABE)null, EEE.S, EEE.P);
			}
			else
			{
				reverse = ringGraph.ZE(target, source);
			}
			ringPlanarInformation.L(edge, reverse);
			return reverse;
		}
		/// <summary>
		/// The first pass records a ring node for each edge at each node through GetRingNode. The
		/// second pass gives an edge's target entry the source entry of its reverse, and the
		/// reverse's target entry the source entry of the edge, so both directions name the same
		/// two ring nodes.
		/// </summary>
		private void MapEdgeEnds(XBE sources, XBE targets)
		{
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				YBE nodeEdges = node.JE();
				while (nodeEdges.O)
				{
					ABE edge = nodeEdges.PE;
					KSE ringNode = GetRingNode(edge);
					sources.H(edge, ringNode);
					nodeEdges.G();
				}
				nodeCursor.G();
			}
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				ABE reverse = planarInformation.U(edge);
				targets.H(edge, sources.Q(reverse));
				targets.H(reverse, sources.Q(edge));
				edgeCursor.G();
			}
		}
		/// <summary>
		/// When edge.O has VE above degreeThreshold, ringGraph.IE() is called anew for each edge,
		/// so every such edge gets a separate ring node; otherwise the shared node from nodeMap is
		/// returned.
		/// </summary>
		private KSE GetRingNode(ABE edge)
		{
			if (edge.O.VE > degreeThreshold)
			{
				return ringGraph.IE();
			}
			return (KSE)nodeMap.Q(edge.O);
		}
		/// <summary>
		/// Reads ringGraph positions, so it must follow SE. A second call skips the nodeSizes
		/// hand-off because that field is cleared at the end.
		/// </summary>
		public virtual void NE()
		{
			REE ringNodeCursor = ringGraph.IS();
			while (ringNodeCursor.O)
			{
				// The center is read before the 10 by 10 resize and written back after it, so each
				// ring node keeps its center.
				RY center = ringGraph.WC(ringNodeCursor.RE);
				ringGraph.TN(ringNodeCursor.RE, 10d, 10d);
				ringGraph.LN(ringNodeCursor.RE, center);
				ringNodeCursor.G();
			}
			IEE pointMap = graph.XS();
			REE pointCursor = graph.IS();
			while (pointCursor.O)
			{
				KSE node = pointCursor.RE;
				MBE points = new MBE();
				// A low-VE node contributes its single ring node's center. A high-VE node
				// contributes the center of edge.O for every edge of its ring face.
				if (node.VE <= degreeThreshold)
				{
					KSE ringNode = (KSE)nodeMap.Q(node);
					points.M(ringGraph.WC(ringNode));
				}
				else
				{
					ZSC ringFace = (ZSC)nodeMap.Q(node);
					YBE faceEdges = ringFace.S();
					while (faceEdges.O)
					{
						ABE faceEdge = faceEdges.PE;
						points.M(ringGraph.WC(faceEdge.O));
						faceEdges.G();
					}
				}
				pointMap.H(node, points);
				pointCursor.G();
			}
			REE boundsCursor = graph.IS();
			while (boundsCursor.O)
			{
				KSE node = boundsCursor.RE;
				// Bounds start at the int extremes so the first point sets all four; every stored
				// value passes through MAC.S.
				int minX = int.MaxValue;
				int maxX = int.MinValue;
				int minY = int.MaxValue;
				int maxY = int.MinValue;
				MBE points = (MBE)pointMap.Q(node);
				JU pointEnumerator = points.JE();
				while (pointEnumerator.O)
				{
					RY point = (RY)pointEnumerator.SE;
					if (point.T < minX)
					{
						minX = MAC.S(point.T);
					}
					if (point.R < minY)
					{
						minY = MAC.S(point.R);
					}
					if (point.T > maxX)
					{
						maxX = MAC.S(point.T);
					}
					if (point.R > maxY)
					{
						maxY = MAC.S(point.R);
					}
					pointEnumerator.G();
				}
				if (mode == 3 || mode == 2)
				{
					LY size = graph.NN(node);
					MBE topCoordinates = new MBE();
					MBE bottomCoordinates = new MBE();
					MBE leftCoordinates = new MBE();
					MBE rightCoordinates = new MBE();
					if (node.VE <= degreeThreshold)
					{
						// Integer midpoint of the bounds: minX 10 and maxX 25 give 35 / 2 = 17.
						graph.LN(node, (double)((minX + maxX) / 2), (double)((minY + maxY) / 2));
					}
					else
					{
						// Points on the minY or maxY line feed their horizontal value to the top
						// or bottom list. Points on minX or maxX feed their vertical value to the
						// left or right list. ComputeCoordinate then centers the node on those
						// values along each axis.
						ZSC ringFace = (ZSC)nodeMap.Q(node);
						YBE faceEdges = ringFace.S();
						while (faceEdges.O)
						{
							ABE faceEdge = faceEdges.PE;
							RY point = ringGraph.WC(faceEdge.O);
							if (point.T >= minX && point.T <= maxX)
							{
								if (point.R == minY)
								{
									topCoordinates.M(MAC.S(point.T));
								}
								if (point.R == maxY)
								{
									bottomCoordinates.M(MAC.S(point.T));
								}
							}
							if (point.R >= minY && point.R <= maxY)
							{
								if (point.T == minX)
								{
									leftCoordinates.M(MAC.S(point.R));
								}
								if (point.T == maxX)
								{
									rightCoordinates.M(MAC.S(point.R));
								}
							}
							faceEdges.G();
						}
						int x = ComputeCoordinate(topCoordinates, bottomCoordinates, minX, maxX, MAC.S(size.S));
						int y = ComputeCoordinate(leftCoordinates, rightCoordinates, minY, maxY, MAC.S(size.P));
						graph.LN(node, (double)x, (double)y);
					}
				}
				boundsCursor.G();
			}
			ringPlanarInformation.V();
			if (mode == 2)
			{
				// The box is the node rectangle grown by 1 on every side (x - 1, y - 1, w + 2, h +
				// 2). A ring end point inside it is passed to GN or WN. Otherwise it joins the
				// bends only when it differs from the edge's current port in both coordinates.
				JY.DY box = new JY.DY();
				YBE edgeCursor = graph.ZS();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					KSE source = edge.O;
					MBE bends = ringGraph.VN((ABE)edgeMap.Q(edge));
					if (source.VE > degreeThreshold)
					{
						RY sourcePoint = ringGraph.WC((KSE)sourceMap.Q(edge));
						box.V(graph.XC(source) - 1d, graph.BN(source) - 1d, graph.SN(source) + 2d, graph.CN(source) + 2d);
						if (box.J(sourcePoint.S, sourcePoint.P))
						{
							graph.GN(edge, sourcePoint);
						}
						else
						{
							RY sourcePort = graph.YN(edge);
							if (sourcePort.T != sourcePoint.T && sourcePort.R != sourcePoint.R)
							{
								bends.V(sourcePoint);
							}
						}
					}
					KSE target = edge.G;
					if (target.VE > degreeThreshold)
					{
						RY targetPoint = ringGraph.WC((KSE)targetMap.Q(edge));
						box.V(graph.XC(target) - 1d, graph.BN(target) - 1d, graph.SN(target) + 2d, graph.CN(target) + 2d);
						if (box.J(targetPoint.S, targetPoint.P))
						{
							graph.WN(edge, targetPoint);
						}
						else
						{
							RY targetPort = graph.ON(edge);
							if (targetPort.T != targetPoint.T && targetPort.R != targetPoint.R)
							{
								bends.I(targetPoint);
							}
						}
					}
					graph.QN(edge, bends);
					edgeCursor.G();
				}
			}
			else if (mode == 3)
			{
				// Each edge with W false has its ring bend list passed through S, so both
				// directions receive it.
				YBE edgeCursor = graph.ZS();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					MBE bends = ringGraph.IN((ABE)edgeMap.Q(edge));
					if (!planarInformation.W(edge))
					{
						S(edge, bends);
					}
					edgeCursor.G();
				}
				OBC.SideEdgeComparer comparer = new OBC.SideEdgeComparer(this);
				comparer.layoutGraph = graph;
				REE nodeCursor = graph.IS();
				while (nodeCursor.O)
				{
					KSE node = nodeCursor.RE;
					double left = graph.XC(node);
					double top = graph.BN(node);
					double right = left + graph.SN(node);
					double bottom = top + graph.CN(node);
					if (node.VE > degreeThreshold)
					{
						UBE[][] sides = new UBE[4][];
						sides[0] = new UBE[3];
						sides[1] = new UBE[3];
						sides[2] = new UBE[3];
						sides[3] = new UBE[3];
						for (int side = 0; side < sides.Length; side++)
						{
							for (int slot = 0; slot < sides[side].Length; slot++)
							{
								sides[side][slot] = new UBE();
							}
						}
						YBE nodeEdges = node.JE();
						while (nodeEdges.O)
						{
							ABE edge = nodeEdges.PE;
							MBE path = graph.IN(edge);
							RY first = (RY)path.BE();
							RY second = (RY)path.BE();
							// The edge goes to top or bottom when its first two points share the
							// horizontal value within 0.1. Column 0 is left of the node, 2 is
							// right of it and 1 is in between; it goes to top when first.P exceeds
							// second.P. For example, first (5, 50) and second (5.05, 10) with left
							// 10 give column 0 and 50 > 10, so sides[TopSide][0].
							if (Math.Abs(first.S - second.S) < 0.1)
							{
								int column;
								if (first.S < left)
								{
									column = 0;
								}
								else if (first.S > right)
								{
									column = 2;
								}
								else
								{
									column = 1;
								}
								if (first.P > second.P)
								{
									sides[TopSide][column].M(edge);
								}
								else
								{
									sides[BottomSide][column].M(edge);
								}
							}
							else
							{
								int row;
								if (first.P < top)
								{
									row = 0;
								}
								else if (first.P > bottom)
								{
									row = 2;
								}
								else
								{
									row = 1;
								}
								if (first.S > second.S)
								{
									sides[LeftSide][row].M(edge);
								}
								else
								{
									sides[RightSide][row].M(edge);
								}
							}
							nodeEdges.G();
						}
						// The comparer's side field is set before each bucket's XE call, so its
						// switch matches the bucket's side.
						for (int side = 0; side < sides.Length; side++)
						{
							for (int slot = 0; slot < sides[side].Length; slot++)
							{
								comparer.side = side;
								sides[side][slot].XE(comparer);
							}
						}
						// For middle-slot edges, after the first point is taken, path.EE receives
						// a point that keeps that point's coordinate along the side and uses the
						// node border for that side. S then stores the path for both directions.
						for (int side = 0; side < sides.Length; side++)
						{
							YBE straightEdges = sides[side][1].DS();
							while (straightEdges.O)
							{
								ABE edge = straightEdges.PE;
								MBE path = graph.IN(edge);
								RY first = (RY)path.BE();
								switch (side)
								{
									case TopSide:
										path.EE(new RY(first.S, top));
										break;
									case LeftSide:
										path.EE(new RY(left, first.P));
										break;
									case BottomSide:
										path.EE(new RY(first.S, bottom));
										break;
									case RightSide:
										path.EE(new RY(right, first.P));
										break;
								}
								S(edge, path);
								straightEdges.G();
							}
						}
						// space is the full side length, or, when the neighbour middle bucket has
						// edges, the distance from the border to the port of its end edge.
						// Positions sit step = space / Count apart, starting half a step in. For
						// top 0, space 40 and 4 edges: step 10, positions 35, 25, 15, 5.
						UBE corner = sides[0][0];
						if (!corner.G)
						{
							UBE neighbour = sides[1][1];
							double space = bottom - top;
							if (!neighbour.G)
							{
								space = graph.YN(neighbour.HS()).P - top;
							}
							double step = space / corner.Count;
							double position = top + space - 0.5 * step;
							while (!corner.G)
							{
								ABE edge = corner.US();
								MBE path = graph.IN(edge);
								RY first = (RY)path.BE();
								path.EE(new RY(first.S, position));
								path.EE(new RY(left, position));
								S(edge, path);
								neighbour.I(edge);
								position -= step;
							}
						}
						corner = sides[0][2];
						if (!corner.G)
						{
							UBE neighbour = sides[3][1];
							double space = bottom - top;
							if (!neighbour.G)
							{
								space = graph.YN(neighbour.JS()).P - top;
							}
							double step = space / corner.Count;
							double position = top + space - 0.5 * step;
							while (!corner.G)
							{
								ABE edge = (ABE)corner.NE();
								MBE path = graph.IN(edge);
								RY first = (RY)path.BE();
								path.EE(new RY(first.S, position));
								path.EE(new RY(right, position));
								S(edge, path);
								neighbour.V(edge);
								position -= step;
							}
						}
						// Middle buckets grow as corners are handled. sides[0][1] receives edges
						// here and is measured again for sides[3][0], and sides[1][1], sides[2][1]
						// and sides[3][1] are likewise filled before a later section measures
						// them. Reordering these sections changes the spacing.
						corner = sides[1][0];
						if (!corner.G)
						{
							UBE neighbour = sides[0][1];
							double space = right - left;
							if (!neighbour.G)
							{
								space = graph.YN(neighbour.JS()).S - left;
							}
							double step = space / corner.Count;
							double position = left + space - 0.5 * step;
							while (!corner.G)
							{
								ABE edge = (ABE)corner.NE();
								MBE path = graph.IN(edge);
								RY first = (RY)path.BE();
								path.EE(new RY(position, first.P));
								path.EE(new RY(position, top));
								S(edge, path);
								neighbour.V(edge);
								position -= step;
							}
						}
						corner = sides[1][2];
						if (!corner.G)
						{
							UBE neighbour = sides[2][1];
							double space = right - left;
							if (!neighbour.G)
							{
								space = graph.YN(neighbour.HS()).S - left;
							}
							double step = space / corner.Count;
							double position = left + space - 0.5 * step;
							while (!corner.G)
							{
								ABE edge = (ABE)corner.BE();
								MBE path = graph.IN(edge);
								RY first = (RY)path.BE();
								path.EE(new RY(position, first.P));
								path.EE(new RY(position, bottom));
								S(edge, path);
								neighbour.I(edge);
								position -= step;
							}
						}
						// These sections measure from the far border and move with += step. For
						// right 100, space 30 and 3 edges: 100 - 30 + 5 = 75, then 85 and 95.
						corner = sides[3][0];
						if (!corner.G)
						{
							UBE neighbour = sides[0][1];
							double space = right - left;
							if (!neighbour.G)
							{
								space = right - graph.YN(neighbour.HS()).S;
							}
							double step = space / corner.Count;
							double position = right - space + 0.5 * step;
							while (!corner.G)
							{
								ABE edge = (ABE)corner.BE();
								MBE path = graph.IN(edge);
								RY first = (RY)path.BE();
								path.EE(new RY(position, first.P));
								path.EE(new RY(position, top));
								S(edge, path);
								neighbour.I(edge);
								position += step;
							}
						}
						corner = sides[3][2];
						if (!corner.G)
						{
							UBE neighbour = sides[2][1];
							double space = right - left;
							if (!neighbour.G)
							{
								space = right - graph.YN(neighbour.JS()).S;
							}
							double step = space / corner.Count;
							double position = right - space + 0.5 * step;
							while (!corner.G)
							{
								ABE edge = (ABE)corner.NE();
								MBE path = graph.IN(edge);
								RY first = (RY)path.BE();
								path.EE(new RY(position, first.P));
								path.EE(new RY(position, bottom));
								S(edge, path);
								neighbour.I(edge);
								position += step;
							}
						}
						corner = sides[2][0];
						if (!corner.G)
						{
							UBE neighbour = sides[1][1];
							double space = bottom - top;
							if (!neighbour.G)
							{
								space = bottom - graph.YN(neighbour.JS()).P;
							}
							double step = space / corner.Count;
							double position = bottom - space + 0.5 * step;
							while (!corner.G)
							{
								ABE edge = (ABE)corner.NE();
								MBE path = graph.IN(edge);
								RY first = (RY)path.BE();
								path.EE(new RY(first.S, position));
								path.EE(new RY(left, position));
								S(edge, path);
								neighbour.I(edge);
								position += step;
							}
						}
						corner = sides[2][2];
						if (!corner.G)
						{
							UBE neighbour = sides[3][1];
							double space = bottom - top;
							if (!neighbour.G)
							{
								space = bottom - graph.YN(neighbour.HS()).P;
							}
							double step = space / corner.Count;
							double position = bottom - space + 0.5 * step;
							while (!corner.G)
							{
								ABE edge = (ABE)corner.BE();
								MBE path = graph.IN(edge);
								RY first = (RY)path.BE();
								path.EE(new RY(first.S, position));
								path.EE(new RY(right, position));
								S(edge, path);
								neighbour.I(edge);
								position += step;
							}
						}
					}
					nodeCursor.G();
				}
			}
			graph.EC(pointMap);
			// Clearing the field makes a later NE call skip this EC call.
			if (nodeSizes != null)
			{
				ringPlanarInformation.Q().EC(nodeSizes);
				nodeSizes = null;
			}
		}
		/// <summary>
		/// Passes path to graph.ZN for the edge, then calls path.WE() and passes the same list to
		/// graph.ZN for the reverse edge from planarInformation.U, so both directions are updated
		/// together.
		/// </summary>
		internal virtual void S(ABE edge, MBE path)
		{
			ABE reverse = planarInformation.U(edge);
			graph.ZN(edge, path);
			path.WE();
			graph.ZN(reverse, path);
		}
		internal class SizeDataProvider : PO
		{
			internal YSC faceSizes;
			internal IEE nodeSizes;
			internal SizeDataProvider(YSC faceSizes, IEE nodeSizes)
			{
				this.faceSizes = faceSizes;
				this.nodeSizes = nodeSizes;
			}
			/// <summary>
			/// Face keys read faceSizes, node keys read nodeSizes, and any other key throws
			/// InvalidOperationException naming the key.
			/// </summary>
			public override object Q(object key)
			{
				if (key is ZSC)
				{
					return faceSizes.Q(key);
				}
				else if (key is KSE)
				{
					return nodeSizes.Q(key);
				}
				throw new System.InvalidOperationException("Illegal Type " + key);
			}
		}
		/// <summary>
		/// Example with min 0 and max 100: size 20 and median 50 give 50, median 95 gives 100 - 10
		/// = 90, and median 5 gives 0 + 10 = 10. A size of 100 or more skips the median and gives
		/// min + size / 2.
		/// </summary>
		private int ComputeCoordinate(MBE lowerValues, MBE upperValues, int min, int max, int size)
		{
			if (size < max - min)
			{
				int median = this.ComputeMedian(lowerValues, upperValues, min, max);
				if (median - size / 2 >= min)
				{
					if (median + size / 2 <= max)
					{
						return median;
					}
					else
					{
						return max - size / 2;
					}
				}
				else
				{
					return min + size / 2;
				}
			}
			else
			{
				return min + size / 2;
			}
		}
		/// <summary>
		/// With no values it returns the midpoint, so min 10 and max 30 give 20; otherwise
		/// values.XE() runs before GetMedian.
		/// </summary>
		private int ComputeMedian(MBE lowerValues, MBE upperValues, int min, int max)
		{
			MBE values = new MBE();
			values.D(lowerValues);
			values.D(upperValues);
			if (values.Count == 0)
			{
				return (max + min) / 2;
			}
			values.XE();
			return this.GetMedian(values);
		}
		/// <summary>
		/// After XE with IntComparer, the cursor moves Count / 2 times, so both 4 and 5 values
		/// return the element at index 2.
		/// </summary>
		private int GetMedian(MBE values)
		{
			values.XE(new OBC.IntComparer(this));
			JU cursor = values.JE();
			for (int index = 0; index < values.Count / 2; index++)
			{
				cursor.G();
			}
			return MAC.P((int?)cursor.SE);
		}
		internal class SideEdgeComparer : System.Collections.IComparer
		{
			internal zaldaNia.jalsaTro.Algorithms.Graph layoutGraph;
			internal int side;
			private readonly OBC owner;
			internal SideEdgeComparer(OBC owner)
			{
				this.owner = owner;
			}
			/// <summary>
			/// Both ports come from owner.graph.YN. Side 0 compares S ascending, 1 compares P
			/// descending, 2 compares S descending and 3 compares P ascending; any other side value
			/// returns 0.
			/// </summary>
			public virtual int Compare(object o1, object o2)
			{
				RY a = owner.graph.YN((ABE)o1);
				RY b = owner.graph.YN((ABE)o2);
				int c = 0;
				switch (side)
				{
					case 0:
						c = TLE.I(a.S, b.S);
						break;
					case 1:
						c = TLE.I(b.P, a.P);
						break;
					case 2:
						c = TLE.I(b.S, a.S);
						break;
					case 3:
						c = TLE.I(a.P, b.P);
						break;
					default:
						break;
				}
				return c;
			}
		}
		internal class IntComparer : System.Collections.IComparer
		{
			private readonly OBC owner;
			internal IntComparer(OBC owner)
			{
				this.owner = owner;
			}
			/// <summary>
			/// Both boxed values are unwrapped through MAC.P before TLE.I compares them.
			/// </summary>
			public virtual int Compare(object o1, object o2)
			{
				int? a = (int?)o1;
				int? b = (int?)o2;
				return TLE.I(MAC.P(a), MAC.P(b));
			}
		}
	}
}
