/*
 * Assigns horizontal coordinates to nodes that are already arranged in layers. It builds an
 * auxiliary graph with integer ranks (coordinates times PositionScale, rounded) and lets BAR.R
 * optimise them. Each layer becomes a chain of fixed separation edges. Each weighted original edge
 * becomes a helper node whose two edges measure how far that edge bends. Weights favour ETR chain
 * nodes and the middle edges of odd-degree nodes, and are reduced for marked edges and high-degree
 * ends. The optimised ranks are divided back to give x, y is kept, and temporary reference edges
 * are deleted.
 */
using System;
namespace A
{
	public class AMR : NLR
	{
		private const int PositionScale = 2520;
		/// <summary>
		/// When true, a chain node shares its predecessor's auxiliary node, and the per-layer
		/// reference alignment and fixing are skipped.
		/// </summary>
		private bool mergeStraightChains;
		/// <summary>
		/// Passed as the last argument to both BAR.R calls.
		/// </summary>
		private long maximumDuration = 9223372036854775807L;
		/// <summary>
		/// Base weight for unmarked edges between two ETR nodes; it replaces edgeWeight and far
		/// outweighs its 40.
		/// </summary>
		private int straightEdgeWeight = 32000;
		private int edgeWeight = 40;
		public AMR()
		{
		}
		public virtual int DQ
		{
			get
			{
				return this.straightEdgeWeight;
			}
			set
			{
				this.straightEdgeWeight = value;
			}
		}
		public virtual long QO
		{
			get
			{
				return this.maximumDuration;
			}
			set
			{
				this.maximumDuration = value;
			}
		}
		protected override void AK(TAR[] R, BXR L)
		{
			this.IK(this.QR, R);
			// Each node's index within its layer, keyed by node.Z; YWR.BTR uses it to choose
			// marked edges.
			int[] positions = new int[this.QR.XA];
			int layer = 0;
			while (layer < R.Length)
			{
				int position = 0;
				IRR cursor = R[layer].EA();
				while (cursor.Q)
				{
					VAR node = cursor.IR;
					positions[node.Z] = position++;
					cursor.P();
				}
				layer++;
			}
			YXR addedEdges = new YXR();
			// One reference edge per pair of adjacent layers: the first out-edge of the last node
			// in the layer with out-degree above zero. If there is none, a temporary edge is built
			// between R[layer].HA() and R[layer+1].HA() and kept in addedEdges so it can be
			// deleted at the end.
			OXR[] referenceEdges = new OXR[R.Length - 1];
			for (layer = 0; layer < R.Length - 1; layer++)
			{
				IRR cursor = R[layer].EA();
				while (cursor.Q)
				{
					if (cursor.IR.TR > 0)
					{
						referenceEdges[layer] = cursor.IR.OR;
					}
					cursor.P();
				}
				if (referenceEdges[layer] == null)
				{
					referenceEdges[layer] = this.QR.GR(R[layer].HA(), R[layer + 1].HA());
					addedEdges.K(referenceEdges[layer]);
				}
			}
			NXR markedEdges = UZL.L(new bool[this.QR.AA]);
			YWR.BTR(R, markedEdges, this.WA, positions);
			zaldaNia.jalsaTro.Algorithms.Graph auxiliary = new zaldaNia.jalsaTro.Algorithms.Graph();
			NXR edgeWeights = auxiliary.RL();
			NXR edgeLengths = auxiliary.RL();
			NXR fixedEdges = auxiliary.RL();
			KRR ranks = auxiliary.XL();
			VAR[] edgeNodes = new VAR[this.QR.AA];
			VAR[] nodeMap = new VAR[this.QR.XA];
			for (layer = 0; layer < R.Length; layer++)
			{
				VAR previous = null;
				VAR previousNode = null;
				int position = 0;
				IRR cursor = R[layer].EA();
				while (cursor.Q)
				{
					VAR node = cursor.IR;
					int index = node.Z;
					// The node, its in-neighbour and its out-neighbour must all be ETR and the
					// incoming edge unmarked; the node then reuses the predecessor's auxiliary
					// node, so both end with equal x.
					if (this.mergeStraightChains && AMR.ETR(this.QR, node) && AMR.ETR(this.QR, node.KR.Q) && AMR.ETR(this.QR, node.OR.P) && !markedEdges.K(node.KR))
					{
						nodeMap[index] = nodeMap[node.KR.Q.Z];
					}
					else
					{
						nodeMap[index] = auxiliary.KR();
					}
					if (previous != null)
					{
						// Layer neighbours are joined by a fixed edge of weight zero whose length
						// is the scaled gap NK plus half of both widths. Gap 1 and widths 2 and 4
						// give 2520*(1+3)=10080, and the running position puts the initial ranks
						// exactly that far apart.
						OXR separation = auxiliary.GR(previous, nodeMap[index]);
						fixedEdges.Z(separation, true);
						edgeWeights.P(separation, 0);
						int distance = DOL.R((double)PositionScale * (this.NK(previousNode) + (this.QR.RS(previousNode) + this.QR.RS(node)) * 0.5));
						edgeLengths.P(separation, distance);
						position += distance;
					}
					ranks.P(nodeMap[index], position);
					previous = nodeMap[index];
					previousNode = node;
					cursor.P();
				}
			}
			if (!this.mergeStraightChains)
			{
				for (layer = 0; layer < R.Length - 1; layer++)
				{
					OXR reference = referenceEdges[layer];
					double sourceOffset = this.QR.FS(reference).U;
					double targetOffset = this.QR.DS(reference).U;
					// Moves the whole next layer so the reference edge's ends line up, port
					// offsets included. Layers go top-down, so each shift builds on the already
					// shifted layer above.
					int shift = ranks.F(nodeMap[reference.Q.Z]) - ranks.F(nodeMap[reference.P.Z]) + DOL.R((double)PositionScale * (sourceOffset - targetOffset));
					IRR cursor = R[layer + 1].EA();
					while (cursor.Q)
					{
						AMR.ShiftRank(nodeMap[cursor.IR.Z], ranks, shift);
						cursor.P();
					}
				}
			}
			int[] weights = new int[this.QR.AA];
			for (IRR cursor = this.QR.CA(); cursor.Q; cursor.P())
			{
				VAR node = cursor.IR;
				// For odd out-degree, the out-edge at offset 0 (the middle one) gets an extra
				// 4*edgeWeight; out-degree 3 gives offsets -1, 0, 1. Edges whose ends share an
				// auxiliary node keep weight 0 and get no helper later.
				bool odd = (node.TR & 1) == 1;
				int offset = -node.TR / 2;
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					if (nodeMap[edge.Q.Z] != nodeMap[edge.P.Z])
					{
						int weight = this.edgeWeight;
						if (!markedEdges.K(edge) && AMR.ETR(this.QR, edge.Q) && AMR.ETR(this.QR, edge.P))
						{
							weight = this.straightEdgeWeight;
						}
						if (odd && offset == 0)
						{
							weight += this.edgeWeight * 4;
						}
						weights[edge.Z] = weight;
					}
					offset++;
				}
			}
			for (IRR cursor = this.QR.CA(); cursor.Q; cursor.P())
			{
				VAR node = cursor.IR;
				// The same median bonus goes to the middle in-edge of nodes with odd in-degree.
				if ((node.JR & 1) == 1)
				{
					int offset = -node.JR / 2;
					for (OXR edge = node.KR; edge != null; edge = edge.LR)
					{
						if (nodeMap[edge.Q.Z] != nodeMap[edge.P.Z] && offset == 0)
						{
							weights[edge.Z] += this.edgeWeight * 4;
						}
						offset++;
					}
				}
			}
			for (PXR edges = this.QR.GA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				int index = edge.Z;
				// Loses 10% per degree unit beyond one out-edge at the source and one in-edge at
				// the target, capped at 80%. Out 3 and in 2 give 0.7, so 40 becomes 28; marked
				// edges are then halved.
				weights[index] = (int)(weights[index] * (1.0 - 0.1 * System.Math.Min(8, edge.Q.TR + edge.P.JR - 2)));
				if (markedEdges.K(edge))
				{
					weights[index] = (int)(weights[index] * 0.5);
				}
			}
			for (IRR cursor = this.QR.CA(); cursor.Q; cursor.P())
			{
				for (OXR edge = cursor.IR.OR; edge != null; edge = edge.AR)
				{
					int index = edge.Z;
					int weight = weights[index];
					if (weight > 0)
					{
						VAR source = nodeMap[edge.Q.Z];
						VAR target = nodeMap[edge.P.Z];
						// The helper gets edges of equal weight to both ends, and their lengths
						// carry the scaled port offset difference. The helper's slack thus grows
						// with the edge's horizontal misalignment.
						VAR helper = auxiliary.KR();
						edgeNodes[index] = helper;
						OXR toSource = auxiliary.GR(helper, source);
						OXR toTarget = auxiliary.GR(helper, target);
						edgeWeights.P(toSource, weight);
						edgeWeights.P(toTarget, weight);
						double sourceOffset = (double)PositionScale * this.QR.FS(edge).U;
						double targetOffset = (double)PositionScale * this.QR.DS(edge).U;
						if (sourceOffset > targetOffset)
						{
							int difference = DOL.R(DOL.J(sourceOffset - targetOffset));
							edgeLengths.P(toSource, 0);
							edgeLengths.P(toTarget, difference);
							// The highest start rank that still keeps both helper edges at least
							// their length.
							ranks.P(helper, System.Math.Min(ranks.F(source), ranks.F(target) - difference));
						}
						else
						{
							int difference = DOL.R(DOL.J(targetOffset - sourceOffset));
							edgeLengths.P(toSource, difference);
							edgeLengths.P(toTarget, 0);
							ranks.P(helper, System.Math.Min(ranks.F(source) - difference, ranks.F(target)));
						}
						// Fixes whichever helper edge is tight under these ranks, or toSource when
						// both are.
						if (ranks.F(source) - ranks.F(helper) != edgeLengths.F(toSource))
						{
							fixedEdges.Z(toTarget, true);
						}
						else
						{
							fixedEdges.Z(toSource, true);
						}
					}
				}
			}
			if (!this.mergeStraightChains)
			{
				for (layer = 0; layer < R.Length - 1; layer++)
				{
					// Both helper edges of every reference edge are fixed too, alongside the
					// separation edges.
					for (PXR edges = edgeNodes[referenceEdges[layer].Z].QR(); edges.Q; edges.P())
					{
						fixedEdges.Z(edges.UR, true);
					}
				}
				BAR.R(auxiliary, ranks, edgeWeights, edgeLengths, fixedEdges, null, true, this.maximumDuration);
			}
			else
			{
				BAR.R(auxiliary, ranks, edgeWeights, edgeLengths, this.maximumDuration);
			}
			for (IRR cursor = this.QR.CA(); cursor.Q; cursor.P())
			{
				VAR node = cursor.IR;
				// Rank 10080 becomes x 4.0; y from BL is kept.
				this.QR.US(node, ranks.F(nodeMap[node.Z]) / (double)PositionScale, this.QR.BL(node));
			}
			for (PXR edges = addedEdges.ZA(); edges.Q; edges.P())
			{
				// Removes the temporary reference edges so only the original edges remain.
				this.QR.DR(edges.UR);
			}
		}
		/// <summary>
		/// Sums weight times slack over all edges, where slack is target rank minus source rank
		/// minus length. Ranks 0 and 5040 with length 2520 and weight 40 give 100800.
		/// </summary>
		protected virtual int ZQ(zaldaNia.jalsaTro.Algorithms.Graph R, KRR L, NXR S, NXR U)
		{
			int total = 0;
			PXR edges = R.GA();
			while (edges.Q)
			{
				OXR edge = edges.UR;
				total += (L.F(edge.P) - L.F(edge.Q) - U.F(edge)) * S.F(edge);
				edges.P();
			}
			return total;
		}
		private static void ShiftRank(VAR R, KRR L, int S)
		{
			L.P(R, L.F(R) + S);
		}
		/// <summary>
		/// True only for a node of width at most 1 with exactly one in-edge and one out-edge.
		/// </summary>
		protected static bool ETR(JCR R, VAR L)
		{
			if (R.RS(L) > 1.0)
			{
				return false;
			}
			return L.JR == 1 && L.TR == 1;
		}
	}
}
