/*
 * Collects, restores and routes edges whose two ends lie in the same layer of a layered graph.
 * S(FZE) selects edges whose end nodes have equal layer index M and hands each to P(graph, edge),
 * which calls YE on the graph when PS reports true, registers the edge with the edge data and
 * stores it in the edges list; P(FZE) later drains that list and calls OE for each edge where PS
 * reports false. During routing, other methods pick the side of a layer each edge runs on and
 * register edge segments in a KKS channel structure. After the channels are solved, they read back
 * the assigned coordinates to write bend points, and build QU profiles from edge outlines. The
 * minimum edge distance and default thickness are shared settings, read from a data provider or
 * set directly, that feed the distances and thicknesses passed to the channels.
 */
using System;
namespace A
{
	class YKS
	{
		/// <summary>
		/// End gaps used by GetEndDistance when an edge has no style; which end gets the larger one
		/// depends on the edge's EE flag.
		/// </summary>
		private const double LargeDistance = 15.0;
		private const double SmallDistance = 10.0;
		/// <summary>
		/// Edges in the order P(graph, edge) collected them; P(FZE) empties this list.
		/// </summary>
		private UBE edges;
		private GVE layerInfo;
		private YVE edgeData;
		private double defaultThickness;
		/// <summary>
		/// Starts at 10 and is replaced through S(double), either directly or from the data
		/// provider; used as the base gap whenever an edge has no style.
		/// </summary>
		private double minimumEdgeDistance = SmallDistance;
		public YKS(GVE layerInfo, YVE edgeData)
		{
			this.edges = new UBE();
			this.layerInfo = layerInfo;
			this.edgeData = edgeData;
		}
		/// <summary>
		/// Divides style.W so that a 45-degree corner cut whose x and y offsets are both W/√2 has
		/// diagonal length W; for example, W 10 gives offsets of about 7.07.
		/// </summary>
		private static readonly double SquareRootOfTwo = System.Math.Sqrt(2.0);
		/// <summary>
		/// Each setting is applied only when the provider returns an IConvertible value; null or
		/// any other value leaves the current setting unchanged. The minimum distance goes through
		/// the S(double) setter.
		/// </summary>
		internal virtual void S(IVC dataProvider)
		{
			var distance = dataProvider.M("SameLayerEdgeSupport.minimumEdgeDistance");
			if (distance is System.IConvertible)
			{
				this.S(MAC.V((System.IConvertible) distance));
			}
			var thickness = dataProvider.M("SameLayerEdgeSupport.defaultThickness");
			if (thickness is System.IConvertible)
			{
				this.defaultThickness = MAC.V((System.IConvertible) thickness);
			}
		}
		/// <summary>
		/// Edges whose ends have different layer indexes are skipped; every other edge is passed to
		/// P(graph, edge).
		/// </summary>
		public virtual void S(FZE graph)
		{
			for (var cursor = graph.ZS(); cursor.O; cursor.G() )
			{
				var edge = cursor.PE;
				var sourceLayer = this.layerInfo.T(edge.O).M;
				var targetLayer = this.layerInfo.T(edge.G).M;
				if (sourceLayer != targetLayer)
				{
					continue;
				}
				this.P(graph, edge);
			}
		}
		/// <summary>
		/// YE is called only when PS reports true for the edge. Registration with the edge data and
		/// the append to the list happen in every case.
		/// </summary>
		public virtual void P(FZE graph, ABE edge)
		{
			if (graph.PS(edge))
			{
				graph.YE(edge);
			}
			this.edgeData.VS(edge);
			this.edges.M((object)edge);
		}
		/// <summary>
		/// Counterpart of P(graph, edge): calls OE only when PS reports false for the edge.
		/// </summary>
		public virtual void S(FZE graph, ABE edge)
		{
			if (!graph.PS(edge))
			{
				graph.OE(edge);
			}
		}
		/// <summary>
		/// Removes each cell from the collected list and restores its edge through S(graph, edge),
		/// in collection order.
		/// </summary>
		public virtual void P(FZE graph)
		{
			var cell = this.edges.LE;
			for (; cell != null; cell = cell.T() )
			{
				this.edges.ME(cell);
				this.S(graph, (ABE) cell.K);
			}
		}
		/// <summary>
		/// The body is empty, so calling it here has no effect.
		/// </summary>
		public virtual void S(FZE S, GVE P, QU L, KSE T, FQE R, HVE K, double F, bool V)
		{
		}
		/// <summary>
		/// Adds one profile to the given QU for each edge in the layer's J list. Edges with BE
		/// equal to URE.R get an outline that runs from the source port, through the bend points,
		/// to the target port. Other edges use only their bend points. Every point is pushed down
		/// by the label extent from the port calculator, and for URE.R edges also by offset. Points
		/// are emitted in left-to-right order.
		/// </summary>
		internal virtual void S(FZE graph, QU profile, XVE layer, GVE layerData, double offset, IVC dataProvider)
		{
			var portCalculator = WTS.S((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			var cursor = layer.J.HE();
			for (; cursor.I; )
			{
				var edge = ((ABE) cursor.Z() );
				var edgeInfo = layerData.L(edge);
				var path = graph.ZC(edge);
				var pointCount = path.T();
				if (edgeInfo.BE == URE.R)
				{
					double offsetX = 0d;
					double offsetY = 0d;
					// When the provider maps the edge to a group node, bend points are shifted by
					// the distance between the group's current box (R, K) and the values L and P
					// stored for it in the layer data.
					if (dataProvider.Q(edge))
					{
						var groupNode = (KSE) dataProvider.M(edge);
						var groupInfo = (DVE.YFE) (object) layerData.T(groupNode);
						var groupBox = graph.IC(groupNode);
						offsetX = groupBox.R - groupInfo.L;
						offsetY = groupBox.K - groupInfo.P;
					}
					// The capacity is sized for the bend points plus the two port points.
					var outline = new IES(pointCount + 2);
					var source = graph.YN(edge);
					var target = graph.ON(edge);
					var sourceX = source.T;
					var targetX = target.T;
					// Slot 1 of this array is used as the downward shift. When WTS.S returns no
					// calculator, both slots stay 0 and only offset applies.
					var labelExtents = new double[2];
					if (portCalculator != null)
					{
						portCalculator.S(graph, edge, ((sbyte) 0), labelExtents, true, sourceX < targetX);
					}
					var extent = labelExtents[1];
					// For example, with extent 4, offset 2 and a source port at y 50, the first
					// outline point lands at y 56. When the source lies right of the target, the
					// target is emitted first and the bend points are walked backwards.
					if (sourceX < targetX)
					{
						outline.M(new RY(source.T, source.R + extent + offset));
						for (var i = 0; i < pointCount; i++ )
						{
							var point = path.R(i);
							outline.M(new RY(offsetX + point.T, offsetY + point.R + extent + offset));
						}
						outline.M(new RY(target.T, target.R + extent + offset));
					}
					else
					{
						outline.M(new RY(target.T, target.R + extent + offset));
						for (var i = pointCount - 1; i >= 0; i-- )
						{
							var point = path.R(i);
							outline.M(new RY(offsetX + point.T, offsetY + point.R + extent + offset));
						}
						outline.M(new RY(source.T, source.R + extent + offset));
					}
					profile.BE(this.BuildProfile(outline));
					continue;
				}
				// A single bend point has no horizontal extent, so edges with fewer than two bend
				// points add no profile.
				if (pointCount < 2)
				{
					continue;
				}
				var shifted = new IES(pointCount);
				var firstX = path.R(0).T;
				var lastX = path.R(pointCount - 1).T;
				var extents = new double[2];
				if (portCalculator != null)
				{
					portCalculator.S(graph, edge, ((sbyte) 0), extents, true, firstX < lastX);
				}
				var shift = extents[1];
				// The shifted points are ordered by the x of the first and last bend point, so the
				// profile always runs left to right.
				if (firstX < lastX)
				{
					for (var i = 0; i < pointCount; i++ )
					{
						var point = path.R(i);
						shifted.M(new RY(point.T, point.R + shift));
					}
				}
				else
				{
					for (var i = pointCount - 1; i >= 0; i-- )
					{
						var point = path.R(i);
						shifted.M(new RY(point.T, point.R + shift));
					}
				}
				profile.BE(this.BuildProfile(shifted));
			}
		}
		/// <summary>
		/// Returns null when the point list reports G. Otherwise it registers one sloped piece for
		/// each consecutive pair of points with different x. Each piece spans minX to maxX, starts
		/// at the y of the left point and carries slope dy/dx. For example, (20,30) followed by
		/// (0,10) gives minX 0, maxX 20, startY 10 and slope 1.
		/// </summary>
		private QU BuildProfile(DBE points)
		{
			if (points.G)
			{
				return null;
			}
			var profile = new QU(double.MinValue);
			var segment = new QU(double.MinValue);
			RY previous = null;
			var cursor = points.HE();
			for (; cursor.I; )
			{
				var current = ((RY) cursor.Z() );
				if (previous != null)
				{
					var minX = System.Math.Min(previous.T, current.T);
					var maxX = System.Math.Max(previous.T, current.T);
					// Pairs with equal x would divide by zero in the slope, so they are skipped.
					if (minX != maxX)
					{
						var startY = previous.T < current.T ? previous.R : current.R;
						var endY = previous.T < current.T ? current.R : previous.R;
						var slope = endY == startY ? 0d : (endY - startY) / (maxX - minX);
						segment.Z(minX, maxX, startY, slope);
						profile.BE(segment);
						// The same segment object is refilled for each pair. It is reset only
						// after BE has taken it, so the next pair starts from the default bounds.
						segment.I(double.MinValue, double.MaxValue, double.MinValue);
					}
				}
				previous = current;
			}
			return profile;
		}
		/// <summary>
		/// Walks every layer except those with M equal to ORE.P. For each node, it looks at edges
		/// to an earlier node in the same layer and sets the edge's CE flag from a count of what
		/// lies between the two ends. It returns how many edges passed the filters.
		/// </summary>
		public virtual int S(FZE graph, WVE layers, GVE layerData, YVE edgeInfos)
		{
			var changedCount = 0;
			DBE processedCells = new IES(120);
			for (var layerIndex = 0; layerIndex < layers.V(); layerIndex++)
			{
				var layer = layers.R(layerIndex);
				if (layer.M == ORE.P)
				{
					continue;
				}
				// Holds the cells already walked in this layer, so a node's J value can be used as
				// an index into it.
				processedCells.Clear();
				for (var cell = layer.Q.LE; cell != null; cell = cell.T() )
				{
					var node = ((KSE) cell.K);
					var nodeInfo = layerData.T(node);
					if (nodeInfo.W() > 0)
					{
						for (var edgeCell = nodeInfo.G; edgeCell != null; edgeCell = edgeCell.T() )
						{
							var edge = ((ABE) edgeCell.K);
							var edgeInfo = layerData.L(edge);
							if (edgeInfo.BE == URE.R)
							{
								continue;
							}
							var opposite = edge.W(node);
							var oppositeInfo = layerData.T(opposite);
							// The opposite node must have type code 0, D, J or U.
							if ((sbyte) oppositeInfo.SE != 0 && oppositeInfo.SE != GRE.D && oppositeInfo.SE != GRE.J && oppositeInfo.SE != GRE.U)
							{
								continue;
							}
							var oppositePosition = oppositeInfo.J;
							// Only opposite nodes already walked qualify, so each pair of nodes is
							// handled once, from its later end.
							if (oppositePosition >= processedCells.Count)
							{
								continue;
							}
							// Both end constraints must be absent or have W, O or G set; any other
							// constraint leaves the edge alone.
							if (!(edgeInfo.J == null || edgeInfo.J.W || edgeInfo.J.O || edgeInfo.J.G))
							{
								continue;
							}
							if (!(edgeInfo.O == null || edgeInfo.O.W || edgeInfo.O.O || edgeInfo.O.G))
							{
								continue;
							}
							// The count is taken before the comparison, so edges where forward
							// equals backward are counted even though CE is left unchanged.
							changedCount++;
							var oppositeCell = (QEE) processedCells.NS(oppositePosition);
							var from = oppositeCell;
							var to = cell;
							// The walked range runs from the opposite cell up to, but not
							// including, the current cell. The start moves one cell past the
							// opposite node when that end's constraint lacks G. The end moves one
							// cell past the current node when this end's constraint has O. Which
							// constraint belongs to which end depends on whether the opposite node
							// is the edge's source.
							if (edge.O == opposite)
							{
								if (edgeInfo.J == null || !edgeInfo.J.G)
								{
									from = oppositeCell.T();
								}
								if (edgeInfo.O != null && edgeInfo.O.O)
								{
									to = to.T();
								}
							}
							else
							{
								if (edgeInfo.O == null || !edgeInfo.O.G)
								{
									from = oppositeCell.T();
								}
								if (edgeInfo.J != null && edgeInfo.J.O)
								{
									to = to.T();
								}
							}
							var forward = 0;
							var backward = 0;
							// Adds each in-between node's FE and VE weights. Each of its edges
							// that leaves the span is then counted as forward or backward by that
							// edge's SE flag.
							for (var current = from; current != to; current = current.T() )
							{
								var between = ((KSE) current.K);
								forward += between.FE;
								backward += between.VE;
								var betweenInfo = layerData.T(between);
								if (betweenInfo.W() > 0)
								{
									for (var crossCell = betweenInfo.G; crossCell != null; crossCell = crossCell.T() )
									{
										var crossEdge = ((ABE) crossCell.K);
										var crossPosition = layerData.T(crossEdge.W(between)).J;
										// An edge whose other end lies between the opposite node's
										// position and the current count stays inside the span, so
										// it is ignored.
										if (crossPosition >= oppositePosition && crossPosition <= processedCells.Count)
										{
											continue;
										}
										if (layerData.L(crossEdge).SE)
										{
											forward++;
										}
										else
										{
											backward++;
										}
									}
								}
							}
							if (forward != backward)
							{
								// For example, forward 3 and backward 5 set CE to true, and equal
								// counts keep CE as it was.
								edgeInfo.CE = forward < backward;
							}
						}
					}
					processedCells.M((object) cell);
				}
			}
			return changedCount;
		}
		/// <summary>
		/// Registers, in the channel structure, one segment for each edge on the requested side of
		/// the layer. Only the source end's node is visited, so each edge is handled once. The
		/// segment's bound is then set: G for above, O for below.
		/// </summary>
		public virtual void S(FZE graph, KKS channels, XVE layer, GVE layerData, bool above, double offset)
		{
			var portCalculator = WTS.S((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			var cell = layer.Q.LE;
			for (; cell != null; cell = cell.T() )
			{
				var node = ((KSE) cell.K);
				var nodeInfo = layerData.T(node);
				if (nodeInfo.W() <= 0)
				{
					continue;
				}
				for (var edgeCell = nodeInfo.G; edgeCell != null; edgeCell = edgeCell.T() )
				{
					var edge = ((ABE) edgeCell.K);
					if (edge.O != node || above != this.P(layerData, edge))
					{
						continue;
					}
					var lowerBound = double.MaxValue;
					var upperBound = double.MinValue;
					var edgeInfo = layerData.L(edge);
					// Edges with BE equal to URE.R get no segment here.
					if (edgeInfo.BE == URE.R)
					{
						continue;
					}
					RY sourcePoint;
					var sourceConstraint = edgeInfo.J;
					// An end constrained to DME.T or DME.R uses the edge's first or last bend
					// point as its position and gives no bound. Other ends use the port and, at
					// regular nodes, derive a bound.
					if (sourceConstraint != null && (sourceConstraint.J == DME.T || sourceConstraint.J == DME.R))
					{
						sourcePoint = graph.ZC(edge).R(0);
					}
					else
					{
						sourcePoint = graph.YN(edge);
						if (IsRegularNode(layerData.T(edge.O)))
						{
							if (above)
							{
								// For example, port y 100, offset 20, end distance 10 and node
								// inset L 5 give a lower bound of 105.
								lowerBound = sourcePoint.P + offset - this.GetEndDistance(layerData, edge, true) - CJE.Z(graph, edge.O).L;
							}
							else
							{
								upperBound = sourcePoint.P + this.GetEndDistance(layerData, edge, true) + CJE.Z(graph, edge.O).R;
							}
						}
					}
					RY targetPoint;
					var targetConstraint = edgeInfo.O;
					if (targetConstraint != null && (targetConstraint.J == DME.T || targetConstraint.J == DME.R))
					{
						var targetPath = graph.ZC(edge);
						targetPoint = targetPath.R(targetPath.T() - 1);
					}
					else
					{
						targetPoint = graph.ON(edge);
						if (IsRegularNode(layerData.T(edge.G)))
						{
							if (above)
							{
								// Taking the minimum across both ends keeps the tighter bound; the
								// below case takes the maximum instead.
								lowerBound = System.Math.Min(lowerBound, targetPoint.P + offset - this.GetEndDistance(layerData, edge, false) - CJE.Z(graph, edge.G).L);
							}
							else
							{
								upperBound = System.Math.Max(upperBound, targetPoint.P + this.GetEndDistance(layerData, edge, false) + CJE.Z(graph, edge.G).R);
							}
						}
					}
					var distance = this.S(graph, layerData, edge);
					var extents = new double[2];
					if (portCalculator != null)
					{
						portCalculator.S(graph, edge, ((sbyte) 0), extents, true, sourcePoint.S < targetPoint.S);
					}
					var style = layerData.L(edge).Z;
					// The same distance is given for both sides of the segment. The last argument
					// is the style's W, or 0 when the edge has no style.
					var segment = channels.S((object) edge, this.defaultThickness, distance, distance, extents[0], extents[1], sourcePoint.S, !above, targetPoint.S, !above, !this.HasPlainRouting(layerData, edge), style == null ? 0d : style.W);
					if (above)
					{
						segment.G = lowerBound;
					}
					else
					{
						segment.O = upperBound;
					}
				}
			}
		}
		/// <summary>
		/// Type code 0 or K counts as regular; only such end nodes contribute a bound.
		/// </summary>
		private static bool IsRegularNode(HVE nodeInfo)
		{
			return (sbyte) nodeInfo.SE == ((sbyte) 0) || nodeInfo.SE == GRE.K;
		}
		/// <summary>
		/// The large gap and style.Q go to the source end when EE is set and to the target end
		/// otherwise. The small gap and style.Z go to the other end. For example, without a style
		/// and with EE false, the source gets 10 and the target gets 15.
		/// </summary>
		private double GetEndDistance(GVE layerData, ABE edge, bool atSource)
		{
			var edgeInfo = layerData.L(edge);
			var style = edgeInfo.Z;
			if (style == null)
			{
				if (!atSource)
				{
					return edgeInfo.EE ? SmallDistance : LargeDistance;
				}
				return edgeInfo.EE ? LargeDistance : SmallDistance;
			}
			if (atSource)
			{
				if (edgeInfo.EE)
				{
					return style.Q;
				}
				return style.Z;
			}
			if (edgeInfo.EE)
			{
				return style.Z;
			}
			return style.Q;
		}
		/// <summary>
		/// Returns null when the graph has no provider under DVE.Z; otherwise it casts the
		/// provider's value for this graph to LY.
		/// </summary>
		private LY GetLayoutSpacing(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			var provider = graph.RE(DVE.Z);
			if (provider == null)
			{
				return null;
			}
			return (LY)provider.Q(graph);
		}
		/// <summary>
		/// The gap is style.D, or the minimum edge distance when the edge has no style. It grows by
		/// half of the spacing's P when either end has type code 15. For example, P 8, no style and
		/// minimum 10 give 14.
		/// </summary>
		protected virtual double S(FZE graph, GVE layerData, ABE edge)
		{
			var extra = 0d;
			var spacing = this.GetLayoutSpacing((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			if (spacing != null)
			{
				var sourceType = (sbyte) layerData.T(edge.O).SE;
				var targetType = (sbyte) layerData.T(edge.G).SE;
				if (sourceType == 15 || targetType == 15)
				{
					extra = spacing.P * 0.5;
				}
			}
			var style = layerData.L(edge).Z;
			return extra + (style == null ? this.minimumEdgeDistance : style.D);
		}
		/// <summary>
		/// Routes the listed edges between two nodes in two passes. The first pass clears each
		/// path, computes the port y at both nodes widened by label extents, and registers a
		/// segment. After channels.SE() assigns positions, the second pass writes vertical bend
		/// points at each segment's x. Returns null for an empty list; otherwise returns the
		/// rectangle the edges cover.
		/// </summary>
		public virtual JY.DY S(FZE graph, GVE layerData, KSE firstNode, KSE secondNode, DBE sameLayerEdges)
		{
			if (sameLayerEdges.Count <= 0)
			{
				return null;
			}
			var firstBox = graph.IC(firstNode);
			var secondBox = graph.IC(secondNode);
			var channels = new KKS();
			var minimumWidth = 0d;
			channels.V(0d);
			channels.S(true);
			channels.Z(double.NaN);
			var minY = double.MaxValue;
			var maxY = double.MinValue;
			var portCalculator = WTS.S((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			for (var index = 0; index < sameLayerEdges.Count; index++ )
			{
				var edge = ((ABE) sameLayerEdges.NS(index));
				var path = graph.ZC(edge);
				path.V();
				var distance = this.S(graph, layerData, edge);
				var thickness = this.defaultThickness;
				var extentsA = new double[2];
				var insetsA = new LY(0d, 0d);
				var extentsB = new double[2];
				var insetsB = new LY(0d, 0d);
				// When the edge does not start at firstNode, the y on firstNode comes from the
				// target port Z and the y on secondNode from the source port I; the else branch
				// swaps them.
				if (edge.O != firstNode)
				{
					if (portCalculator != null)
					{
						insetsA = portCalculator.S(graph, edge, ((sbyte) 0), extentsA, true, false, ((sbyte) 2));
						insetsB = portCalculator.S(graph, edge, ((sbyte) 0), extentsB, true, false, ((sbyte) 1));
					}
					var firstY = firstBox.K + firstBox.V * 0.5 + path.Z.P;
					var secondY = secondBox.K + secondBox.V * 0.5 + path.I.P;
					double firstOffset, secondOffset;
					// The upper end moves up and the lower end moves down by at least its own
					// label extent, or by how far the other end's extent reaches past the gap. For
					// example, firstY 100, secondY 60, extentsA[0] 5 and extentsB[0] 50 give
					// secondOffset -max(5, 10), which is -10.
					if (secondY < firstY)
					{
						secondOffset = -System.Math.Max(extentsA[0], extentsB[0] - firstY + secondY);
						firstOffset = System.Math.Max(extentsB[1], extentsA[1] - firstY + secondY);
					}
					else
					{
						secondOffset = System.Math.Max(extentsA[1], extentsB[1] - secondY + firstY);
						firstOffset = -System.Math.Max(extentsB[0], extentsA[0] - secondY + firstY);
					}
					minY = System.Math.Min(minY, System.Math.Min(secondY + secondOffset, firstY + firstOffset));
					maxY = System.Math.Max(maxY, System.Math.Max(secondY + secondOffset, firstY + firstOffset));
					var style = layerData.L(edge).Z;
					var bendSize = style == null ? 0d : style.W / SquareRootOfTwo;
					// Non-plain routing widens both gaps by the corner cut size.
					var margin = this.HasPlainRouting(layerData, edge) ? 0d : bendSize;
					channels.S((object) edge, thickness, System.Math.Max(distance, insetsB.S) + margin, System.Math.Max(distance, insetsA.S) + margin, firstY + firstOffset, true, secondY + secondOffset, false, false, 0d);
					if (style != null)
					{
						// Tracks how much wider than the vertical span the style's M demands; for
						// example, M 30 with a span of 20 needs width 10.
						minimumWidth = System.Math.Max(minimumWidth, style.M - System.Math.Abs(secondY - firstY));
					}
				}
				else
				{
					if (portCalculator != null)
					{
						insetsA = portCalculator.S(graph, edge, ((sbyte) 0), extentsA, true, true, ((sbyte) 2));
						insetsB = portCalculator.S(graph, edge, ((sbyte) 0), extentsB, true, true, ((sbyte) 1));
					}
					var firstY = firstBox.K + firstBox.V * 0.5 + path.I.P;
					var secondY = secondBox.K + secondBox.V * 0.5 + path.Z.P;
					double firstOffset, secondOffset;
					if (firstY >= secondY)
					{
						firstOffset = System.Math.Max(extentsA[1], extentsB[1] - firstY + secondY);
						secondOffset = -System.Math.Max(extentsB[0], extentsA[0] - firstY + secondY);
					}
					else
					{
						firstOffset = -System.Math.Max(extentsA[0], extentsB[0] - secondY + firstY);
						secondOffset = System.Math.Max(extentsB[1], extentsA[1] - secondY + firstY);
					}
					minY = System.Math.Min(minY, System.Math.Min(firstY + firstOffset, secondY + secondOffset));
					maxY = System.Math.Max(maxY, System.Math.Max(firstY + firstOffset, secondY + secondOffset));
					var style = layerData.L(edge).Z;
					var bendSize = style == null ? 0d : style.W / SquareRootOfTwo;
					var margin = this.HasPlainRouting(layerData, edge) ? 0d : bendSize;
					channels.S((object) edge, thickness, System.Math.Max(distance, insetsA.S) + margin, System.Math.Max(distance, insetsB.S) + margin, firstY + firstOffset, true, secondY + secondOffset, false, false, 0d);
					if (style != null)
					{
						minimumWidth = System.Math.Max(minimumWidth, style.M - System.Math.Abs(firstY - secondY));
					}
				}
			}
			// Must run after every segment is registered and before F reads back the assigned
			// positions.
			channels.SE();
			var minX = double.MaxValue;
			var maxX = double.MinValue;
			for (var index = 0; index < sameLayerEdges.Count; index++ )
			{
				var edge = ((ABE) sameLayerEdges.NS(index));
				var path = graph.ZC(edge);
				var segment = channels.F((object) edge);
				if (segment == null)
				{
					continue;
				}
				// Segments without an assigned x add no bend points and leave the x range
				// unchanged.
				if (double.IsNaN(segment.V))
				{
					continue;
				}
				minX = System.Math.Min(minX, segment.V - segment.Z);
				maxX = System.Math.Max(maxX, segment.V + segment.Q);
				var channelX = segment.V;
				var sourcePort = path.I;
				var targetPort = path.Z;
				// Plain routing adds only two points, both at channelX, which gives a straight
				// vertical run between the two port heights.
				if (this.HasPlainRouting(layerData, edge))
				{
					if (edge.O != firstNode)
					{
						path.F(channelX, secondBox.K + secondBox.V * 0.5 + sourcePort.P);
						path.F(channelX, firstBox.K + firstBox.V * 0.5 + targetPort.P);
					}
					else
					{
						path.F(channelX, firstBox.K + firstBox.V * 0.5 + sourcePort.P);
						path.F(channelX, secondBox.K + secondBox.V * 0.5 + targetPort.P);
					}
				}
				else if (edge.O != firstNode)
				{
					var startY = secondBox.K + secondBox.V * 0.5 + sourcePort.P;
					var endY = firstBox.K + firstBox.V * 0.5 + targetPort.P;
					var style = layerData.L(edge).Z;
					// style cannot be null here, because HasPlainRouting returns true whenever the
					// style is missing.
					var bendSize = style.W / SquareRootOfTwo;
					// When the gap is no more than two corner cuts, two points are offset by half
					// the gap. For example, bendSize 5, startY 100 and endY 92 give (x+4, 100) and
					// (x-4, 92). Larger gaps get four points with both corners cut by bendSize.
					if (2 == segment.S())
					{
						if (startY - endY <= 2.0 * bendSize)
						{
							path.F(channelX + (startY - endY) * 0.5, startY);
							path.F(channelX - (startY - endY) * 0.5, endY);
						}
						else
						{
							path.F(channelX + bendSize, startY);
							path.F(channelX, startY - bendSize);
							path.F(channelX, endY + bendSize);
							path.F(channelX - bendSize, endY);
						}
					}
					else
					{
						if (endY - startY <= 2.0 * bendSize)
						{
							path.F(channelX + (endY - startY) * 0.5, startY);
							path.F(channelX - (endY - startY) * 0.5, endY);
						}
						else
						{
							path.F(channelX + bendSize, startY);
							path.F(channelX, startY + bendSize);
							path.F(channelX, endY - bendSize);
							path.F(channelX - bendSize, endY);
						}
					}
				}
				else
				{
					var startY = firstBox.K + firstBox.V * 0.5 + sourcePort.P;
					var endY = secondBox.K + secondBox.V * 0.5 + targetPort.P;
					var style = layerData.L(edge).Z;
					var bendSize = style.W / SquareRootOfTwo;
					if (segment.S() != 2)
					{
						if (startY - endY <= 2.0 * bendSize)
						{
							path.F(channelX - (startY - endY) * 0.5, startY);
							path.F(channelX + (startY - endY) * 0.5, endY);
						}
						else
						{
							path.F(channelX - bendSize, startY);
							path.F(channelX, startY - bendSize);
							path.F(channelX, endY + bendSize);
							path.F(channelX + bendSize, endY);
						}
					}
					else
					{
						if (endY - startY <= 2.0 * bendSize)
						{
							path.F(channelX - (endY - startY) * 0.5, startY);
							path.F(channelX + (endY - startY) * 0.5, endY);
						}
						else
						{
							path.F(channelX - bendSize, startY);
							path.F(channelX, startY + bendSize);
							path.F(channelX, endY - bendSize);
							path.F(channelX + bendSize, endY);
						}
					}
				}
			}
			// If no segment got a position, minX stays above maxX; the rectangle then starts at x
			// 0 and is only as wide as the style minimum.
			if (minX > maxX)
			{
				return new JY.DY(0d, minY, minimumWidth, maxY - minY);
			}
			return new JY.DY(minX, minY, System.Math.Max(minimumWidth, maxX - minX), maxY - minY);
		}
		private bool HasPlainRouting(GVE layerData, ABE edge)
		{
			if (layerData == null)
			{
				return true;
			}
			if (layerData.L(edge) == null)
			{
				return true;
			}
			if (layerData.L(edge).Z == null)
			{
				return true;
			}
			JAE routing = layerData.L(edge).Z.G;
			if (TouchesSpecialNode(edge, layerData))
			{
				return routing.K == XRE.S;
			}
			if (HasSameLayerEnds(edge, layerData))
			{
				return routing.I == XRE.S;
			}
			return routing.V == XRE.S;
		}
		/// <summary>
		/// When edge info Q is set, the layers of Q's ends are compared, and the result is false if
		/// any end of either edge is a special node. Without Q, the current ends' layers are
		/// compared.
		/// </summary>
		private static bool HasSameLayerEnds(ABE edge, GVE layerData)
		{
			var original = layerData.L(edge).Q;
			var sourceInfo = layerData.T(edge.O);
			var targetInfo = layerData.T(edge.G);
			if (original == null)
			{
				return sourceInfo.M == targetInfo.M;
			}
			var originalSourceInfo = layerData.T(original.O);
			var originalTargetInfo = layerData.T(original.G);
			if (IsSpecialNode(sourceInfo) || IsSpecialNode(targetInfo) || IsSpecialNode(originalSourceInfo) || IsSpecialNode(originalTargetInfo))
			{
				return false;
			}
			return originalSourceInfo.M == originalTargetInfo.M;
		}
		/// <summary>
		/// Null info is not special; only type code U is.
		/// </summary>
		private static bool IsSpecialNode(HVE nodeInfo)
		{
			if (nodeInfo == null)
			{
				return false;
			}
			return nodeInfo.SE == GRE.U;
		}
		private static bool TouchesSpecialNode(ABE edge, GVE layerData)
		{
			var sourceInfo = layerData.T(edge.O);
			var targetInfo = layerData.T(edge.G);
			var original = layerData.L(edge).Q;
			var originalSourceInfo = original == null ? null : layerData.T(original.O);
			var originalTargetInfo = original == null ? null : layerData.T(original.G);
			if (sourceInfo.SE == GRE.I || sourceInfo.SE == GRE.Z || targetInfo.SE == GRE.I)
			{
				return true;
			}
			if (targetInfo.SE == GRE.Z || IsSpecialNode(sourceInfo) || IsSpecialNode(targetInfo) || IsSpecialNode(originalSourceInfo))
			{
				return true;
			}
			return IsSpecialNode(originalTargetInfo);
		}
		/// <summary>
		/// For each layer except those with M equal to ORE.P, resets the end constraints of
		/// qualifying edges. An edge qualifies when it joins a node of type 0, 12, 13 or 15 to an
		/// earlier node in the same layer. The new constraints are DME 8 at this node's end and DME
		/// 4 at the other end, each keeping its old D flag.
		/// </summary>
		public virtual void P(FZE graph, WVE layers, GVE layerData, YVE edgeInfos)
		{
			for (var layerIndex = 0; layerIndex < layers.V(); layerIndex++ )
			{
				var layer = layers.R(layerIndex);
				if (layer.M == ORE.P)
				{
					continue;
				}
				var position = 0;
				var nodes = layer.Q;
				var lastPosition = -1;
				QEE cell = nodes.LE;
				for (; cell != null; cell = cell.T() )
				{
					var node = ((KSE) cell.K);
					var nodeInfo = layerData.T(node);
					var nodeType = (sbyte) nodeInfo.SE;
					var changed = false;
					if (nodeType == 0 || nodeType == 12 || nodeType == 13 || nodeType == 15)
					{
						QEE edgeCell = nodeInfo.G;
						for (; edgeCell != null; edgeCell = edgeCell.T() )
						{
							var edge = ((ABE) edgeCell.K);
							var opposite = edge.W(node);
							var oppositeInfo = layerData.T(opposite);
							// The opposite node must sit before this node but no earlier than
							// lastPosition. For example, with lastPosition 0, an edge from
							// position 2 to position 0 qualifies.
							if (oppositeInfo.J < position && lastPosition <= oppositeInfo.J)
							{
								var edgeInfo = layerData.L(edge);
								RHE nearConstraint, farConstraint;
								var isSource = edge.O == node;
								if (isSource)
								{
									nearConstraint = edgeInfo.J;
									farConstraint = edgeInfo.O;
								}
								else
								{
									nearConstraint = edgeInfo.O;
									farConstraint = edgeInfo.J;
								}
								// The near end must be free or have W or G, and the far end must
								// be free or have W or O.
								if ((nearConstraint == null || nearConstraint.W || nearConstraint.G) && (farConstraint == null || farConstraint.W || farConstraint.O))
								{
									edgeInfos.US(edge);
									if (isSource)
									{
										edgeInfos.MS(edge, true, RHE.PE((DME) 8, nearConstraint != null && nearConstraint.D));
										edgeInfos.MS(edge, false, RHE.PE((DME) 4, farConstraint != null && farConstraint.D));
									}
									else
									{
										edgeInfos.MS(edge, false, RHE.PE((DME) 8, nearConstraint != null && nearConstraint.D));
										edgeInfos.MS(edge, true, RHE.PE((DME) 4, farConstraint != null && farConstraint.D));
									}
									changed = true;
								}
							}
						}
					}
					// Only type-0 nodes or nodes whose edges changed move the lower limit forward.
					if (nodeType == ((sbyte) 0) || changed)
					{
						lastPosition = position;
					}
					position++ ;
				}
			}
		}
		/// <summary>
		/// Writes bend points for each edge on the requested side, using the positions the channels
		/// assigned. The graph gets OE before each edge is edited and YE afterwards, including on
		/// the early exit for URE.R edges.
		/// </summary>
		public virtual void P(FZE graph, KKS channels, XVE layer, GVE layerData, bool above, double offset)
		{
			for (var cell = layer.Q.LE; cell != null; cell = cell.T() )
			{
				var node = ((KSE) cell.K);
				var nodeInfo = layerData.T(node);
				if (nodeInfo.W() <= 0)
				{
					continue;
				}
				for (var edgeCell = nodeInfo.G; edgeCell != null; edgeCell = edgeCell.T() )
				{
					var edge = ((ABE) edgeCell.K);
					if (edge.O != node || above != this.P(layerData, edge))
					{
						continue;
					}
					graph.OE(edge);
					var path = graph.ZC(edge);
					var edgeInfo = layerData.L(edge);
					if (edgeInfo.BE == URE.R)
					{
						graph.YE(edge);
						continue;
					}
					var sourceConstraint = edgeInfo.J;
					var sourceSide = sourceConstraint != null && (sourceConstraint.J == DME.T || sourceConstraint.J == DME.R);
					var targetConstraint = edgeInfo.O;
					var targetSide = targetConstraint != null && (targetConstraint.J == DME.T || targetConstraint.J == DME.R);
					// Plain routing runs orthogonally at the channel's y. A side-constrained
					// source moves its first point to the port height. A side-constrained target
					// replaces its last point, then ends with a point at the channel height and
					// one at the port height.
					if (this.HasPlainRouting(layerData, edge))
					{
						double sourceX;
						if (sourceSide)
						{
							sourceX = path.R(0).S;
							path.K(0, sourceX, graph.YN(edge).P + offset);
						}
						else
						{
							sourceX = graph.YN(edge).S;
						}
						if (targetSide)
						{
							double targetX = path.R(path.T() - 1).S;
							path.K(path.T() - 1, sourceX, channels.R((object) edge));
							path.F(targetX, channels.R((object) edge));
							path.F(targetX, graph.ON(edge).P + offset);
						}
						else
						{
							double targetX = graph.ON(edge).S;
							path.F(sourceX, channels.R((object) edge));
							path.F(targetX, channels.R((object) edge));
						}
					}
					else
					{
						double sourceX = sourceSide ? path.R(0).S : graph.YN(edge).S;
						double targetX = targetSide ? path.R(path.T() - 1).S : graph.ON(edge).S;
						var style = layerData.L(edge).Z;
						double bendSize = style.W / SquareRootOfTwo;
						var segment = channels.F((object) edge);
						// The segment runs upward when S() returns 0. Start and end heights are V
						// moved by (CE - K) and (F - NE): subtracted when upward, added otherwise.
						bool upward = segment.S() == 0;
						double startY = upward ? segment.V - (segment.CE - segment.K) : segment.V + (segment.CE - segment.K);
						double endY = upward ? segment.V - (segment.F - segment.NE) : segment.V + (segment.F - segment.NE);
						// The path is cleared here, so every point below rebuilds it from scratch.
						path.V();
						var leftToRight = sourceX < targetX;
						var firstY = leftToRight ? startY : endY;
						var lastY = leftToRight ? endY : startY;
						if (sourceSide)
						{
							var portY = graph.YN(edge).P + offset;
							var sourceLeft = sourceConstraint.J == DME.T;
							var portDistance = System.Math.Abs(portY - firstY);
							// A port farther than one corner cut from the run gets three points
							// with a 45-degree cut. A closer port gets one point offset sideways
							// by the distance, plus a vertical point only when the travel
							// direction differs from the port's side.
							if (portDistance > bendSize)
							{
								path.F(sourceLeft ? sourceX - bendSize : sourceX + bendSize, portY);
								path.F(sourceX, upward ? portY + bendSize : portY - bendSize);
								path.F(sourceX, firstY);
							}
							else
							{
								path.F(sourceLeft ? sourceX - portDistance : sourceX + portDistance, portY);
								if (leftToRight != sourceLeft)
								{
									path.F(sourceX, firstY);
								}
							}
						}
						else
						{
							path.F(sourceX, firstY);
						}
						// The horizontal run at height V goes from CE to NE in the direction of
						// travel.
						path.F(leftToRight ? segment.CE : segment.NE, segment.V);
						path.F(leftToRight ? segment.NE : segment.CE, segment.V);
						if (targetSide)
						{
							var portY = graph.ON(edge).P + offset;
							var targetRight = targetConstraint.J == DME.R;
							var portDistance = System.Math.Abs(portY - lastY);
							if (portDistance > bendSize)
							{
								path.F(targetX, lastY);
								path.F(targetX, upward ? portY + bendSize : portY - bendSize);
								path.F(targetRight ? targetX + bendSize : targetX - bendSize, portY);
							}
							else
							{
								if (leftToRight != targetRight)
								{
									path.F(targetX, lastY);
								}
								path.F(targetRight ? targetX + portDistance : targetX - portDistance, portY);
							}
						}
						else
						{
							path.F(targetX, lastY);
						}
					}
					graph.YE(edge);
				}
			}
		}
		/// <summary>
		/// The edge info's SE flag picks the side; both channel methods compare it with their above
		/// argument.
		/// </summary>
		public virtual bool P(GVE layerData, ABE edge)
		{
			var edgeInfo = layerData.L(edge);
			return edgeInfo.SE;
		}
		/// <summary>
		/// Returns the collected list itself, not a copy.
		/// </summary>
		public virtual UBE S()
		{
			return this.edges;
		}
		public virtual double P()
		{
			return this.minimumEdgeDistance;
		}
		public virtual void S(double value)
		{
			this.minimumEdgeDistance = value;
		}
	}
}
