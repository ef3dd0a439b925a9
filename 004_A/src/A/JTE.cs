/*
 * Places the nodes of a layered drawing that take no part in the measured layer extents onto their
 * layer's y coordinate, at an x taken from edge paths, and then hands the result to a router. DS
 * first collects, per layer, the top and bottom of its nodes with type code 0, fills layers that
 * had none from their neighbours, and derives one y per layer. It then walks every node of every
 * layer and picks its x by its type code, mostly by reading x off an edge path at that y through
 * InterpolateX. Last it runs EKE with CenterXComparer and passes the layers to the helper fetched
 * at the start.
 */
using System;
using System.Collections;

namespace A {
	
	public class JTE : MTE {
		
		/// <summary>
		/// Fetched at the start of each DS call and used by the code 12 and 13 cases and the final
		/// call, so DS must set it before any of these run.
		/// </summary>
		private VKE layerHelper;
		
		public JTE() {}
		
		public virtual void DS(FZE graph, WVE layers, GVE layoutData, YVE itemFactory) {
			layerHelper = (VKE)graph.RE(DVE.M).Q(graph);
			int layerCount = layers.V();
			double[] minY = new double[layerCount];
			double[] maxY = new double[layerCount];
			// Sentinels mark a layer with no type 0 node, which the two fill passes below test
			// for.
			JVC.P(minY, double.MaxValue);
			JVC.P(maxY, double.MinValue);
			for (int i = 0; i < layerCount; i++) {
				XVE layer = layers.R(i);
				for (QEE cell = layer.Q.LE; cell != null; cell = cell.T()) {
					KSE node = (KSE)cell.K;
					HVE data = layoutData.T(node);
					if ((sbyte)data.SE != 0) {
						continue;
					}
					double height = graph.CN(node);
					double top = graph.BN(node);
					double bottom = top + height;
					if (maxY[i] < bottom) {
						maxY[i] = bottom;
					}
					if (minY[i] > top) {
						minY[i] = top;
					}
				}
			}
			// Forward pass: an empty layer starts one unit below the previous layer's bottom, or
			// one unit past its top if that too was empty.
			for (int i = 0; i < layerCount; i++) {
				if (minY[i] == double.MaxValue) {
					if (i >= 1) {
						if (maxY[i - 1] == double.MinValue) {
							minY[i] = minY[i - 1] + 1.0;
						} else {
							minY[i] = maxY[i - 1] + 1.0;
						}
					} else {
						minY[i] = maxY[i] - 1.0;
					}
				}
			}
			// Backward pass runs after the forward pass so that minY[i + 1] is already filled when
			// an empty layer borrows it as its bottom.
			for (int i = layerCount - 1; i >= 0; i--) {
				if (maxY[i] == double.MinValue) {
					if (i >= layerCount - 1) {
						maxY[i] = minY[i] + 1.0;
					} else {
						maxY[i] = minY[i + 1];
					}
				}
			}
			double[] centerY = new double[layerCount];
			for (int i = 0; i < layerCount; i++) {
				XVE layer = layers.R(i);
				// An L layer followed by a T layer share one gap and split it into quarters: with
				// a bottom of 100 above and a top of 200 below, L gets 125 and T gets 175. Other L
				// or T layers sit in the middle of the gap, and any other layer at the middle of
				// its own extent.
				if (layer.M == ORE.L) {
					// Reads i + 1 and i - 1 without bounds checks, so L and T layers are expected
					// to have a neighbour on each side.
					if (layers.R(i + 1).M == ORE.T) {
						centerY[i] = (maxY[i - 1] * 3.0 + minY[i + 2]) * 0.25;
					} else {
						centerY[i] = (maxY[i - 1] + minY[i + 1]) * 0.5;
					}
				} else if (layer.M == ORE.T) {
					if (layers.R(i - 1).M == ORE.L) {
						centerY[i] = (maxY[i - 2] + minY[i + 1] * 3.0) * 0.25;
					} else {
						centerY[i] = (maxY[i - 1] + minY[i + 1]) * 0.5;
					}
				} else {
					centerY[i] = (minY[i] + maxY[i]) * 0.5;
				}
			}
			// previous and next skip over the paired layer in the same way, so codes 6 and 7 clamp
			// paths to the layers beyond the pair.
			for (int i = 0; i < layerCount; i++) {
				XVE layer = layers.R(i);
				int previous;
				int next;
				if (layer.M == ORE.L) {
					previous = i - 1;
					if (layers.R(i + 1).M == ORE.T) {
						next = i + 2;
					} else {
						next = i + 1;
					}
				} else if (layer.M == ORE.T) {
					next = i + 1;
					if (layers.R(i - 1).M == ORE.L) {
						previous = i - 2;
					} else {
						previous = i - 1;
					}
				} else {
					previous = i - 1;
					next = i + 1;
				}
				double y = centerY[i];
				for (QEE cell = layer.Q.LE; cell != null; cell = cell.T()) {
					KSE node = (KSE)cell.K;
					HVE data = layoutData.T(node);
					switch ((sbyte)data.SE) {
						case 1: {
							ABE edge = data.Z;
							UVE edgeData = layoutData.L(edge);
							HVE sourceData = layoutData.T(edge.O);
							HVE targetData = layoutData.T(edge.G);
							RY firstPoint = null;
							RY lastPoint = null;
							KSE source = edge.O;
							KSE target = edge.G;
							// For URE.T the real edge may be unknown; it is sought among the
							// in-edges of the source, then the out-edges of the target, matching
							// the U and W of each candidate's original against the U of both end
							// nodes.
							if (edgeData.BE == URE.T) {
								ABE original = edgeData.Q;
								if (original == null) {
									ABE candidate = edge.O.IE;
									original = layoutData.L(candidate).Q;
									UVE originalData = layoutData.L(original);
									while (candidate != null
											&& !(sourceData.U.Equals(originalData.U) && targetData.U.Equals(originalData.W))) {
										candidate = candidate.CE;
										if (candidate != null) {
											original = layoutData.L(candidate).Q;
											originalData = layoutData.L(original);
										}
									}
									if (candidate == null) {
										candidate = edge.G.AE;
										original = layoutData.L(candidate).Q;
										originalData = layoutData.L(original);
										while (candidate != null
												&& !(sourceData.U.Equals(originalData.U) && targetData.U.Equals(originalData.W))) {
											candidate = candidate.SE;
											original = layoutData.L(candidate).Q;
											originalData = layoutData.L(original);
										}
									}
								}
								edge = original;
								firstPoint = graph.YN(edge);
								lastPoint = graph.ON(edge);
							} else {
								// Endpoints of type F or V swap the edge for its original and take
								// that end's point from it, so the path runs to the real end.
								if (sourceData.SE == GRE.F || sourceData.SE == GRE.V) {
									source = edge.O;
									edge = layoutData.L(edge).Q;
									target = edge.G;
									firstPoint = graph.YN(edge);
								}
								if (targetData.SE == GRE.F || targetData.SE == GRE.V) {
									target = edge.G;
									edge = layoutData.L(edge).Q;
									source = edge.O;
									lastPoint = graph.ON(edge);
								}
							}
							MBE path = graph.VN(edge);
							if (firstPoint != null) {
								path.V(firstPoint);
							} else {
								// With no known first point, the chain of first in-edges is walked
								// back from the node until an edge from the source is met, and
								// that edge's point is used.
								ABE inEdge = node.IE;
								while (inEdge != null && inEdge.O != source) {
									inEdge = inEdge.O.IE;
								}
								if (inEdge != null) {
									path.V(graph.YN(inEdge));
								}
							}
							if (lastPoint != null) {
								path.I(lastPoint);
							} else {
								ABE outEdge = node.AE;
								while (outEdge != null && outEdge.G != target) {
									outEdge = outEdge.G.AE;
								}
								if (outEdge != null) {
									path.I(graph.ON(outEdge));
								}
							}
							graph.LN(node, InterpolateX(path, minY[i], maxY[i], y), y);
							break;
						}
						case 6: {
							// Code 6 averages the x of every incoming original path, each read
							// between its first point and the top of the next layer; the sum is
							// divided by node.FE.
							double sum = 0.0;
							for (ABE inEdge = node.IE; inEdge != null; inEdge = inEdge.CE) {
								ABE original = layoutData.L(inEdge).Q;
								UVE originalData = layoutData.L(original);
								if (originalData != null && originalData.Q != null) {
									original = originalData.Q;
								}
								MBE path = graph.IN(original);
								sum += InterpolateX(path, ((RY)path.W).P, minY[next], y);
							}
							sum /= node.FE;
							graph.LN(node, sum, y);
							break;
						}
						case 7: {
							// Code 7 mirrors code 6 for outgoing paths, read between the bottom of
							// the previous layer and each path's last point.
							double sum = 0.0;
							for (ABE outEdge = node.AE; outEdge != null; outEdge = outEdge.SE) {
								ABE original = layoutData.L(outEdge).Q;
								UVE originalData = layoutData.L(original);
								if (originalData != null && originalData.Q != null) {
									original = originalData.Q;
								}
								MBE path = graph.IN(original);
								sum += InterpolateX(path, maxY[previous], ((RY)path.CE).P, y);
							}
							sum /= node.VE;
							graph.LN(node, sum, y);
							break;
						}
						case 8: {
							ABE edge = data.Z;
							UVE edgeData = layoutData.L(edge);
							if (edgeData.Q != null) {
								edge = edgeData.Q;
							}
							MBE path = graph.VN(edge);
							ABE otherEdge = (ABE)data.G.K;
							path.V(graph.YN(otherEdge));
							path.I(graph.ON(edge));
							RY end = (RY)path.CE;
							RY start = (RY)path.W;
							// Walks the path backward for the first point lying below both the
							// current start and y, then interpolates between it and the point
							// after it.
							for (QEE pointCell = path.TE.R(); pointCell != null; pointCell = pointCell.R()) {
								RY point = (RY)pointCell.K;
								if (point.P < start.P && point.P < y) {
									start = point;
									end = (RY)pointCell.T().K;
									break;
								}
							}
							double x = start.S + (end.S - start.S) * ((y - start.P) / (end.P - start.P));
							graph.LN(node, x, y);
							break;
						}
						case 9: {
							ABE edge = data.Z;
							UVE edgeData = layoutData.L(edge);
							if (edgeData.Q != null) {
								edge = edgeData.Q;
							}
							MBE path = graph.VN(edge);
							ABE otherEdge = (ABE)data.G.K;
							path.I(graph.ON(otherEdge));
							path.V(graph.YN(edge));
							RY end = (RY)path.CE;
							RY start = (RY)path.W;
							// Mirror of code 8: walks forward for the first point beyond both the
							// current end and y, and interpolates from the point before it.
							for (QEE pointCell = path.LE.T(); pointCell != null; pointCell = pointCell.T()) {
								RY point = (RY)pointCell.K;
								if (point.P > end.P && point.P > y) {
									start = (RY)pointCell.R().K;
									end = point;
									break;
								}
							}
							double x = start.S + (end.S - start.S) * ((y - start.P) / (end.P - start.P));
							graph.LN(node, x, y);
							break;
						}
						case 10: {
							ABE edge = data.Z;
							RHE sourceInfo = layoutData.L(edge).J;
							RHE targetInfo = layoutData.L(edge).O;
							// ascending picks which direction of segment is searched: true if the
							// source info's H is set, else the target info's U, else false.
							bool ascending;
							if (sourceInfo != null && sourceInfo.H) {
								ascending = true;
							} else if (targetInfo != null) {
								ascending = targetInfo.U;
							} else {
								ascending = false;
							}
							MBE path = graph.VN(edge);
							ABE firstEdge = (ABE)data.G.K;
							ABE secondEdge = (ABE)data.G.T().K;
							if (firstEdge.W(node) == edge.O) {
								path.V(graph.YN(firstEdge));
								path.I(graph.ON(secondEdge));
							} else {
								path.V(graph.YN(secondEdge));
								path.I(graph.ON(firstEdge));
							}
							RY lower = (RY)path.W;
							RY upper = (RY)path.CE;
							double middle = (lower.P + upper.P) * 0.5;
							// Seeks the first segment running in the ascending direction that
							// straddles the midpoint of the path's end points; if none straddles
							// it, the last matching segment tried remains.
							for (QEE pointCell = path.LE.T(); pointCell != null; pointCell = pointCell.T()) {
								RY previousPoint = (RY)pointCell.R().K;
								RY currentPoint = (RY)pointCell.K;
								if (ascending != currentPoint.P > previousPoint.P) {
									continue;
								}
								lower = currentPoint.P < previousPoint.P ? currentPoint : previousPoint;
								upper = currentPoint.P > previousPoint.P ? currentPoint : previousPoint;
								if (lower.P < middle && upper.P >= middle) {
									break;
								}
							}
							double x;
							// A flat segment would divide by zero, so x falls back to the middle
							// of the path's two end points.
							if (upper.P - lower.P == 0.0) {
								x = (((RY)path.W).S + ((RY)path.CE).S) * 0.5;
							} else {
								x = lower.S + (upper.S - lower.S) * ((y - lower.P) / (upper.P - lower.P));
							}
							graph.LN(node, x, y);
							break;
						}
						case 12: {
							IRS info = layerHelper.XS(data.O);
							graph.LN(node, info.TE.S, y);
							break;
						}
						case 13: {
							IRS info = layerHelper.XS(data.O);
							graph.LN(node, info.TE.S + ((LY)info.TE).S, y);
							break;
						}
					}
				}
			}
			EKE router = new EKE();
			IComparer comparer = new CenterXComparer(graph);
			router.EC = comparer;
			router.DS(graph, layers, layoutData, itemFactory);
			layerHelper.RE(layers);
		}
		
		/// <summary>
		/// Returns x at y on the path. Paths of three or more points are first trimmed to the
		/// points inside minY..maxY; between points (S 10, P 0) and (S 30, P 100), y 25 gives 15.
		/// </summary>
		private static double InterpolateX(MBE path, double minY, double maxY, double y) {
			if (path.Count >= 3) {
				QEE first = path.LE.T();
				while (first.T() != null && ((RY)first.K).P < minY) {
					first = first.T();
				}
				QEE last = path.TE.R();
				while (last.R() != null && ((RY)last.K).P > maxY) {
					last = last.R();
				}
				// If trimming leaves a single point, its x is the answer.
				if (last == first) {
					return ((RY)first.K).S;
				}
				QEE current = first.R();
				while (current.T() != null && ((RY)current.K).P < y) {
					current = current.T();
				}
				// No point before current means y lies at or before the start, so that point's x
				// is kept without extrapolating.
				if (current.R() == null) {
					return ((RY)current.K).S;
				}
				RY before = (RY)current.R().K;
				RY after = (RY)current.K;
				if (before.P == after.P) {
					return (before.S + after.S) * 0.5;
				}
				return before.S + (after.S - before.S) * ((y - before.P) / (after.P - before.P));
			}
			// Paths of fewer than three points use the straight line between their two ends.
			RY start = (RY)path.W;
			RY end = (RY)path.CE;
			if (end.P == start.P) {
				return (start.S + end.S) * 0.5;
			}
			return start.S + (end.S - start.S) * ((y - start.P) / (end.P - start.P));
		}
		
		/// <summary>
		/// Orders nodes for the router by comparing their graph.YC values through TLE.I.
		/// </summary>
		private sealed class CenterXComparer : IComparer {
			
			private readonly FZE graph;
			
			public CenterXComparer(FZE graph) {
				this.graph = graph;
			}
			
			public int Compare(object o1, object o2) {
				return TLE.I(graph.YC((KSE)o1), graph.YC((KSE)o2));
			}
		}
		
	}
	
}
