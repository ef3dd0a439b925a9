/*
 * Scores label placement candidates (DQE) as a weighted average of terms mostly in [0, 1],
 * optionally blended with an inner IDE model. The constructor gives each candidate of each TVS a
 * dense array index and records its owner. It then precomputes edge-distance and placement scores
 * from the graph geometry. Afterwards the three overlap S overloads add node, node-border and edge
 * overlaps per candidate, and SE reads all of these, so overlaps must be reported before profits
 * are requested.
 */
using System;

namespace A {
	internal class VVS : IDE {
		/// <summary>
		/// Added to the label's preferred distance to form the distance within which an end
		/// placement counts as fully met.
		/// </summary>
		internal const double akw = 15;
		/// <summary>
		/// Lower bound for the distance at which end and center placement stop lowering the score;
		/// longer edges use a fifth of their length instead.
		/// </summary>
		internal const double akx = 100;
		private const double MaxDistanceDeviation = 100;
		private IVC candidateIndices;
		private IVC candidateOwners;
		private double[] nodeOverlaps;
		private double[] nodeBorderOverlaps;
		private double[] edgeOverlaps;
		private double maxCandidateArea;
		private double[] edgeDistanceScores;
		private double[] placementScores;
		private IDE innerProfitModel;
		/// <summary>
		/// SE divides by the sum of these weights, so only their ratios matter; if they are all
		/// zero, SE returns 0.
		/// </summary>
		private double nodeOverlapWeight = 3;
		private double nodeBorderOverlapWeight = 3;
		private double edgeOverlapWeight = 1.5;
		private double sizeWeight = 1;
		private double ambiguityWeight = 2;
		private double placementWeight = 1;
		private double edgeDistanceWeight = 1;
		private double profitWeight = 1;
		private double innerProfitModelRatio = 0.1;
		/// <summary>
		/// Order matters: IndexCandidates must run before the arrays are sized and before
		/// ComputeEdgeScores looks up indices.
		/// </summary>
		public VVS(TVS[] labels, FZE graph) {
			candidateIndices = new VAC();
			candidateOwners = new VAC();
			maxCandidateArea = this.GetMaxCandidateArea(labels);
			int count = this.IndexCandidates(labels);
			nodeOverlaps = new double[count];
			nodeBorderOverlaps = new double[count];
			edgeOverlaps = new double[count];
			edgeDistanceScores = new double[count];
			placementScores = new double[count];
			this.ComputeEdgeScores(labels, graph);
		}
		
		public virtual double R() {
			return innerProfitModelRatio;
		}
		
		/// <summary>
		/// Clamps the blend ratio into [0, 1]; 0 turns the inner model off.
		/// </summary>
		public virtual void I(double ratio) {
			if (ratio < 0) {
				innerProfitModelRatio = 0;
			}
			else if (ratio > 1) {
				innerProfitModelRatio = 1;
			}
			else {
				innerProfitModelRatio = ratio;
			}
		}
		
		/// <summary>
		/// The getters and setters below pair up under differing names, e.g. V() with V(double) for
		/// node overlap, but I() with K(double) for edge distance.
		/// </summary>
		public virtual double V() {
			return nodeOverlapWeight;
		}
		
		public virtual void V(double weight) {
			nodeOverlapWeight = weight;
		}
		
		public virtual double I() {
			return edgeDistanceWeight;
		}
		
		public virtual void K(double weight) {
			edgeDistanceWeight = weight;
		}
		
		public virtual double T() {
			return edgeOverlapWeight;
		}
		
		public virtual void L(double weight) {
			edgeOverlapWeight = weight;
		}
		
		public virtual double P() {
			return sizeWeight;
		}
		
		public virtual void T(double weight) {
			sizeWeight = weight;
		}
		
		public virtual double S() {
			return ambiguityWeight;
		}
		
		public virtual void F(double weight) {
			ambiguityWeight = weight;
		}
		
		public virtual double L() {
			return placementWeight;
		}
		
		public virtual void R(double weight) {
			placementWeight = weight;
		}
		
		public virtual double K() {
			return profitWeight;
		}
		
		public virtual void P(double weight) {
			profitWeight = weight;
		}
		
		public virtual double F() {
			return nodeBorderOverlapWeight;
		}
		
		public virtual void S(double weight) {
			nodeBorderOverlapWeight = weight;
		}
		
		/// <summary>
		/// Each term is multiplied by its weight, and the sum is divided by the weight sum. Each
		/// overlap term is 1 - overlap and drops to 0 once the accumulated overlap exceeds 1.
		/// Ambiguity is 1 over the owner's candidate count, so 4 candidates add 0.25. Size is the
		/// area over maxCandidateArea.
		/// </summary>
		public virtual double SE(DQE candidate) {
			double weightSum = nodeOverlapWeight + edgeOverlapWeight + placementWeight + ambiguityWeight + sizeWeight + edgeDistanceWeight + profitWeight + nodeBorderOverlapWeight;
			if (weightSum != 0) {
				int index = MAC.P((System.IConvertible) (int?)candidateIndices.M(candidate));
				double profit = candidate.LS * profitWeight;
				profit += placementScores[index] * placementWeight;
				profit += edgeDistanceScores[index] * edgeDistanceWeight;
				double term = 0;
				if (edgeOverlaps[index] <= 1) {
					term = (1 - edgeOverlaps[index]);
				}
				profit += term * edgeOverlapWeight;
				term = 0;
				if (nodeOverlaps[index] <= 1) {
					term = (1 - nodeOverlaps[index]);
				}
				profit += term * nodeOverlapWeight;
				term = 0;
				if (nodeBorderOverlaps[index] <= 1) {
					term = (1 - nodeBorderOverlaps[index]);
				}
				profit += term * nodeBorderOverlapWeight;
				TVS owner = (TVS) candidateOwners.M(candidate);
				term = 1.0 / owner.L().Count;
				profit += term * ambiguityWeight;
				term = candidate.VS.UE * candidate.VS.HE / maxCandidateArea;
				profit += term * sizeWeight;
				double result = profit / weightSum;
				// Linear blend: with ratio 0.1, an inner score of 0.5 and an own score of 0.8, the
				// result is 0.05 + 0.72 = 0.77.
				if (innerProfitModel != null && innerProfitModelRatio > 0) {
					result = ((innerProfitModel.SE(candidate) * innerProfitModelRatio) + (result * (1 - innerProfitModelRatio)));
				}
				return result;
			}
			else {
				return 0;
			}
		}
		
		/// <summary>
		/// Builds a "; "-separated breakdown of the terms and the result. It leaves LS and
		/// profitWeight out of both the sum and the divisor, so its result differs from SE when
		/// those are non-zero.
		/// </summary>
		internal virtual string S(DQE candidate) {
			double weightSum = nodeOverlapWeight + edgeOverlapWeight + placementWeight + ambiguityWeight + sizeWeight + edgeDistanceWeight + nodeBorderOverlapWeight;
			if (weightSum != 0) {
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				double profit = 0;
				int index = MAC.P((System.IConvertible) (int?)candidateIndices.M(candidate));
				profit += placementScores[index] * placementWeight;
				builder.Append(placementScores[index] + "; ");
				profit += edgeDistanceScores[index] * edgeDistanceWeight;
				builder.Append(edgeDistanceScores[index] + "; ");
				double term = 0;
				if (edgeOverlaps[index] <= 1) {
					term = (1 - edgeOverlaps[index]);
				}
				profit += term * edgeOverlapWeight;
				builder.Append(term + "; ");
				term = 0;
				if (nodeOverlaps[index] <= 1) {
					term = (1 - nodeOverlaps[index]);
				}
				profit += term * nodeOverlapWeight;
				builder.Append(term + "; ");
				term = 0;
				if (nodeBorderOverlaps[index] <= 1) {
					term = (1 - nodeBorderOverlaps[index]);
				}
				profit += term * nodeBorderOverlapWeight;
				builder.Append(term + "; ");
				TVS owner = (TVS) candidateOwners.M(candidate);
				term = 1.0 / owner.L().Count;
				profit += term * ambiguityWeight;
				builder.Append(term + "; ");
				term = candidate.VS.UE * candidate.VS.HE / maxCandidateArea;
				profit += term * sizeWeight;
				builder.Append(term + "; ");
				double result = profit / weightSum;
				if (innerProfitModel != null && innerProfitModelRatio > 0) {
					result = (innerProfitModel.SE(candidate) * innerProfitModelRatio + result * (1 - innerProfitModelRatio));
					builder.Append(" (" + innerProfitModel.SE(candidate) + "); ");
				}
				builder.Append(" -> " + result);
				return builder.ToString();
			}
			else {
				return "-";
			}
		}
		
		/// <summary>
		/// Only UQE labels score; others get 0. Finds the smallest distance from any box corner to
		/// any segment between consecutive path points, then compares it with Z.CE, where negatives
		/// count as 0. Example: nearest 30 and preferred 10 give deviation 20 and score 0.8; a
		/// deviation above 100 gives 0. A path with fewer than two points leaves minDistance at
		/// double.MaxValue and scores 0.
		/// </summary>
		private double GetEdgeDistanceScore(FZE graph, DQE candidate) {
			TQE label = candidate.AS;
			if (label is UQE) {
				RY[] corners = TY.EC(candidate.VS);
				double minDistance = double.MaxValue;
				ABE edge = VVS.GetEdge(label, graph);
				VY path = graph.AN(edge);
				SY cursor = path.T();
				RY previous = cursor.NE;
				cursor.G();
				while (cursor.O) {
					CY segment = new CY(previous, cursor.NE);
					double segmentDistance = double.MaxValue;
					for (int i = 0; i < corners.Length; i++) {
						double distance = AVS.S(segment, corners[i]);
						if (distance < segmentDistance) {
							segmentDistance = distance;
						}
					}
					if (segmentDistance < minDistance) {
						minDistance = segmentDistance;
					}
					previous = cursor.NE;
					cursor.G();
				}
				double preferredDistance = System.Math.Max(0, ((UQE) label).Z.CE);
				double deviation = System.Math.Abs(minDistance - preferredDistance);
				if (deviation > 100) {
					return 0;
				}
				return 1 - deviation / 100;
			}
			return 0;
		}
		
		private double GetPathLength(FZE graph, ABE edge) {
			VY path = graph.AN(edge);
			double length = 0;
			DU cursor = path.D();
			while (cursor.O) {
				CY segment = cursor.U;
				length += segment.PE();
				cursor.G();
			}
			return length;
		}
		
		private static ABE GetEdge(TQE label, FZE graph) {
			return graph.UC((UQE) label);
		}
		
		/// <summary>
		/// Setting all or none of NE, PE and LE scores 1. Each set flag multiplies factor by
		/// distance / maxDistance, and the score is 1 - factor. Example: edge length 1000 gives
		/// maxDistance 200, and preferred 5 gives minDistance 20; an NE distance of 50 gives factor
		/// 0.25 and score 0.75.
		/// </summary>
		private double GetPlacementScore(FZE graph, DQE candidate) {
			TQE label = candidate.AS;
			if (label is UQE) {
				UQE edgeLabel = (UQE) label;
				AHE placement = edgeLabel.Z;
				if ((placement.NE && placement.PE && placement.LE) || (!placement.NE && !placement.PE && !placement.LE)) {
					return 1;
				}
				double factor = 1;
				ABE edge = VVS.GetEdge(label, graph);
				double edgeLength = this.GetPathLength(graph, edge);
				double preferredDistance = System.Math.Max(0, ((UQE) label).Z.CE);
				double minDistance = akw + preferredDistance;
				double maxDistance = System.Math.Max(akx, edgeLength * 0.2);
				TY box = candidate.VS;
				if (placement.NE) {
					AY sourceBounds = CJE.Q(graph, edge.O);
					double sourceDistance = AVS.S(sourceBounds, box);
					// Being within minDistance of either end returns 1 at once, before any later
					// flag is checked.
					if (sourceDistance <= minDistance) {
						return 1;
					}
					// At or beyond maxDistance the factor is left unchanged for this flag.
					if (sourceDistance < maxDistance) {
						factor *= sourceDistance / maxDistance;
					}
				}
				if (placement.LE) {
					AY targetBounds = CJE.Q(graph, edge.G);
					double targetDistance = AVS.S(targetBounds, box);
					if (targetDistance <= minDistance) {
						return 1;
					}
					if (targetDistance < maxDistance) {
						factor *= targetDistance / maxDistance;
					}
				}
				if (placement.PE) {
					VY path = graph.AN(edge);
					// The middle index is floor((Q() - 1) / 2), e.g. 2 when Q() returns 5, and the
					// midpoint of that segment is the reference. This factor isn't capped at
					// maxDistance, so the score can fall below 0.
					int middleIndex = MAC.S(System.Math.Floor((double) ((path.Q() - 1) * 0.5)));
					CY middleSegment = path.J(middleIndex);
					RY middlePoint = RY.Z(middleSegment.W, middleSegment.BE);
					double centerDistance = AVS.S(box, middlePoint);
					factor *= centerDistance / maxDistance;
				}
				return 1 - factor;
			}
			else {
				return 0;
			}
		}
		
		/// <summary>
		/// Walks labels and candidates in the same order as IndexCandidates and stores both
		/// precomputed scores at each candidate's index.
		/// </summary>
		private void ComputeEdgeScores(TVS[] labels, FZE graph) {
			for (int i = 0; i < labels.Length; ++i) {
				TVS label = labels[i];
				JU cursor = label.L().JE();
				while (cursor.O) {
					DQE candidate = (DQE) cursor.SE;
					int index = MAC.P((System.IConvertible) (int?)candidateIndices.M(candidate));
					edgeDistanceScores[index] = this.GetEdgeDistanceScore(graph, candidate);
					placementScores[index] = this.GetPlacementScore(graph, candidate);
					cursor.G();
				}
			}
		}
		
		private int IndexCandidates(TVS[] labels) {
			int count = 0;
			for (int i = 0; i < labels.Length; ++i) {
				TVS label = labels[i];
				JU cursor = label.L().JE();
				while (cursor.O) {
					DQE candidate = (DQE) cursor.SE;
					candidateIndices.D(candidate, count++);
					candidateOwners.D(candidate, label);
					cursor.G();
				}
			}
			return count;
		}
		
		internal virtual void S(DQE candidate, KSE node, AY bounds) {
			int index = MAC.P((System.IConvertible) (int?)candidateIndices.M(candidate));
			double overlap = OVS.S(candidate.VS, bounds);
			nodeOverlaps[index] += overlap;
		}
		
		/// <summary>
		/// Adds only the part of the overlap lying between the inner and outer bounds.
		/// </summary>
		internal virtual void S(DQE candidate, KSE node, AY innerBounds, AY outerBounds) {
			int index = MAC.P((System.IConvertible) (int?)candidateIndices.M(candidate));
			TY box = candidate.VS;
			double innerOverlap = OVS.S(box, innerBounds);
			double outerOverlap = OVS.S(box, outerBounds);
			nodeBorderOverlaps[index] += outerOverlap - innerOverlap;
		}
		
		/// <summary>
		/// Overlap with a segment of the candidate's own edge counts half, so lying on its own edge
		/// costs a label less than covering another edge.
		/// </summary>
		internal virtual void S(DQE candidate, ABE edge, CY segment) {
			int index = MAC.P((System.IConvertible) (int?)candidateIndices.M(candidate));
			double overlap = OVS.P(candidate.VS, segment);
			if (candidate.AS != null) {
				if (candidate.AS is UQE) {
					UQE edgeLabel = (UQE) candidate.AS;
					ABE ownEdge = edge.H is FZE ? ((FZE) edge.H).UC(edgeLabel) : (ABE) null;
					if (edge.Equals(ownEdge)) {
						overlap /= 2;
					}
				}
			}
			edgeOverlaps[index] += overlap;
		}
		
		/// <summary>
		/// Reads only the candidate that W returns for each label and skips labels whose G is set.
		/// </summary>
		private double GetMaxCandidateArea(TVS[] labels) {
			double maxArea = 0;
			for (int i = 0; i < labels.Length; ++i) {
				MBE candidates = labels[i].L();
				if (!candidates.G) {
					DQE candidate = (DQE) candidates.W;
					double area = candidate.VS.UE * candidate.VS.HE;
					if (area > maxArea) {
						maxArea = area;
					}
				}
			}
			return maxArea;
		}
		
		public virtual void S(IDE model) {
			innerProfitModel = model;
		}
	}
}
