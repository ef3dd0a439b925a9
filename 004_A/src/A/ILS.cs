/*
 * Adds port constraints at the ends of reversed edges, meaning edges whose O node has a higher
 * layer index than their G node. S builds the node-to-layer map, then asks HasFixedPort about each
 * end of every reversed edge. For each end that is not fixed, it passes the result of
 * CreatePortConstraint to itemFactory.MS. The constraint uses side 2 at the source end and 1 at
 * the target end.
 */
namespace A
{
	internal class ILS
	{
		internal static void S(FZE graph, WVE layers, GVE layoutData, YVE itemFactory, sbyte R, int K)
		{
			IEE layerIndex = TJC.L();
			int num = 0;
			while (num < layers.V())
			{
				REE layerNodes = layers.R(num).Q.OS();
				while (layerNodes.O)
				{
					layerIndex.G(layerNodes.RE, num);
					layerNodes.G();
				}
				num++;
			}
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				if (IsReversed(edge, layerIndex))
				{
					UVE edgeData = layoutData.L(edge);
					if (!HasFixedPort(edgeData, true))
					{
						itemFactory.MS(edge, true, CreatePortConstraint(edgeData, true, graph, edge, R, K));
					}
					if (!HasFixedPort(edgeData, false))
					{
						itemFactory.MS(edge, false, CreatePortConstraint(edgeData, false, graph, edge, R, K));
					}
				}
				edgeCursor.G();
			}
		}

		private static RHE CreatePortConstraint(UVE edgeData, bool atSource, FZE graph, ABE edge, sbyte R, int K)
		{
			sbyte side = atSource ? (sbyte)2 : (sbyte)1;
			// An existing constraint at this end only has its D flag carried over to the new side.
			RHE existing = atSource ? edgeData.J : edgeData.O;
			if (existing != null)
			{
				return RHE.PE((DME)side, existing.D);
			}
			EHE candidate = GetFixedCandidate(edgeData, atSource);
			if (candidate == null)
			{
				return RHE.PE((DME)side);
			}
			// When candidate.H is set, the offset computed from R and K is stored on the graph,
			// through HN at the source end or UN at the target end.
			if (candidate.H)
			{
				double w = candidate.SE((VME)R, (QME)K);
				double h = candidate.CE((VME)R, (QME)K);
				if (atSource)
				{
					graph.HN(edge, new RY(w, h));
				}
				else
				{
					graph.UN(edge, new RY(w, h));
				}
			}
			return RHE.PE((DME)side, candidate.H);
		}

		private static EHE GetFixedCandidate(UVE edgeData, bool atSource)
		{
			DES candidates = atSource ? edgeData.H : edgeData.G;
			// Only the first candidate in the collection is examined.
			EHE candidate = (candidates == null || candidates.G) ? null : (EHE)candidates.HE().Z();
			if (candidate != null && candidate.J == MME.I)
			{
				return candidate;
			}
			return null;
		}

		/// <summary>
		/// An end is fixed when its constraint has W false. With no constraint, it is fixed when it
		/// has several candidates, or a single candidate whose J is not MME.I. No constraint and no
		/// candidates means not fixed.
		/// </summary>
		private static bool HasFixedPort(UVE edgeData, bool atSource)
		{
			RHE constraint = atSource ? edgeData.J : edgeData.O;
			if (constraint != null)
			{
				return !constraint.W;
			}
			DES candidates = atSource ? edgeData.H : edgeData.G;
			if (candidates == null || candidates.G)
			{
				return false;
			}
			if (candidates.Count == 1)
			{
				EHE candidate = (EHE)candidates.HE().Z();
				return candidate.J != MME.I;
			}
			return true;
		}

		private static bool IsReversed(ABE edge, IEE layerIndex)
		{
			return layerIndex.J(edge.O) > layerIndex.J(edge.G);
		}
	}
}
