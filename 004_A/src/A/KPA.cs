/*
 * Extends LPA with a temporary source and sink node in azj, so that EAR.U can be run from source
 * to sink for two VAR nodes or one edge. Each query first deletes the temporary edges of the
 * previous query. It then links source and sink to the nodes of the endpoints' azh.M edges and
 * adds crossing edges for every cluster between an endpoint and the common cluster. Per-edge type
 * and cluster data live in edgeDataMap, which T() releases together with source and sink.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace A
{
	internal class KPA : LPA
	{
		/// <summary>
		/// Type values used below: 0 marks source links, 1 marks sink links, 3 and 4 mark crossings
		/// made by R(cluster, direction), and 2 is what U reports when M(edge) is not null.
		/// </summary>
		public const int baj = 0;
		public const int bak = 1;
		public const int bal = 2;
		public const int bam = 3;
		public const int ban = 4;
		private VAR source;
		private VAR sink;
		private YXR temporaryEdges;
		private NXR edgeDataMap;
		public KPA(EYA layout):base(layout)
		{
			edgeDataMap = azj.RL();
			S();
			source = azj.KR();
			sink = azj.KR();
			temporaryEdges = new YXR();
		}
		public override void T()
		{
			RemoveTemporaryEdges();
			azj.FR(source);
			azj.FR(sink);
			azj.LL(edgeDataMap);
			base.T();
		}
		public virtual YXR L(VAR start, VAR end)
		{
			YXR path = null;
			RemoveTemporaryEdges();
			ConnectTerminals(start, end);
			path = EAR.U(azj, source, sink, true, EAR.K(azj));
			return path;
		}
		public virtual double R(VAR start, VAR end, YXR freeEdges, YXR result)
		{
			RemoveTemporaryEdges();
			ConnectTerminals(start, end);
			double[] costs = EAR.K(azj);
			PXR cursor = freeEdges.ZA();
			OXR edge, routingEdge;
			while (true)
			{
				if (!cursor.Q)
				{
					break;
				}
				edge = cursor.UR;
				routingEdge = I(edge);
				// Each routing edge I(edge) of a free edge costs zero; all other costs stay as
				// EAR.K returned them.
				costs[routingEdge.Z] = 0d;
				cursor.P();
			}
			OXR[] predecessors = new OXR[azj.XA];
			double cost = EAR.U(azj, source, sink, true, costs, predecessors);
			result.G((DRA)EAR.F(source, sink, predecessors));
			return cost;
		}
		public virtual double R(OXR edge, YXR result)
		{
			YXR freeEdges = azh.G(edge);
			RemoveTemporaryEdges();
			ConnectTerminals(edge.Q, edge.P);
			double[] costs = EAR.K(azj);
			PXR cursor = freeEdges.ZA();
			OXR freeEdge, routingEdge;
			while (true)
			{
				if (!cursor.Q)
				{
					break;
				}
				freeEdge = cursor.UR;
				routingEdge = I(freeEdge);
				costs[routingEdge.Z] = 0d;
				cursor.P();
			}
			OXR[] predecessors = new OXR[azj.XA];
			double cost = EAR.U(azj, source, sink, true, costs, predecessors);
			result.G((DRA)EAR.F(source, sink, predecessors));
			return cost;
		}
		private void ConnectTerminals(VAR start, VAR end)
		{
			PXR startEdges = azh.M(start).ZA();
			while (startEdges.Q)
			{
				OXR edge = startEdges.UR;
				VAR node = this.R(azh.T(edge));
				OXR link = azj.GR(source, node);
				this.R(link, 0);
				AddTemporaryEdge(link);
				startEdges.P();
			}
			PXR endEdges = azh.M(end).ZA();
			while (endEdges.Q)
			{
				OXR edge = endEdges.UR;
				VAR node = this.R(azh.T(edge));
				OXR link = azj.GR(node, sink);
				this.R(link, 1);
				AddTemporaryEdge(link);
				endEdges.P();
			}
			KQA startCluster = azk.R(start);
			KQA endCluster = azk.R(end);
			KQA commonCluster = ABA.S(startCluster, endCluster);
			// Example: with azk.R(start) at A, A.U() at B and B.U() at the common cluster C, A is
			// skipped, B gets R(B's VAR, 3), and the loop stops at C. The end side does the same
			// with type 4.
			startCluster = startCluster == commonCluster ? startCluster : startCluster.U();
			while (startCluster != commonCluster)
			{
				this.R(((XBA) startCluster).R(), 3);
				startCluster = startCluster.U();
			}
			endCluster = endCluster == commonCluster ? endCluster : endCluster.U();
			while (endCluster != commonCluster)
			{
				this.R(((XBA) endCluster).R(), 4);
				endCluster = endCluster.U();
			}
		}
		public virtual void R(VAR cluster, int direction)
		{
			YXR edges = azh.K(cluster);
			PXR cursor = edges.ZA();
			while (cursor.Q)
			{
				OXR edge = cursor.UR;
				CAL segment = azh.T(edge);
				VAR node = this.R(segment);
				OXR neighborEdge = azh.M(edge);
				// When neighborEdge.Q is the cluster itself, its azh.O counterpart is used instead
				// to find the neighbor node.
				if (neighborEdge.Q == cluster)
				{
					neighborEdge = azh.O(neighborEdge);
				}
				CAL neighborSegment = azh.T(neighborEdge);
				VAR neighborNode = this.R(neighborSegment);
				OXR link;
				if (direction == 3)
				{
					link = azj.GR(node, neighborNode);
					this.R(link, cluster);
					this.R(link, 3);
					AddTemporaryEdge(link);
				}
				else
				{
					link = azj.GR(neighborNode, node);
					this.R(link, cluster);
					this.R(link, 4);
					AddTemporaryEdge(link);
				}
				cursor.P();
			}
		}
		private void RemoveTemporaryEdges()
		{
			PXR cursor = temporaryEdges.ZA();
			while (cursor.Q)
			{
				// The WA check skips edges already gone from azj, and clearing the list lets the
				// next query start empty.
				if (azj.WA(cursor.UR))
				{
					azj.DR(cursor.UR);
				}
				cursor.P();
			}
			temporaryEdges.Clear();
		}
		private void AddTemporaryEdge(OXR edge)
		{
			temporaryEdges.K(edge);
		}
		public virtual void R(CAL original, CAL[] parts)
		{
			VAR node = this.R(original);
			PXR cursor = original.R();
			while (cursor.Q)
			{
				OXR edge = cursor.UR;
				OXR reverse = azh.O(edge);
				OXR routingEdge = I(edge);
				OXR reverseRoutingEdge = I(reverse);
				if (azj.WA(routingEdge))
				{
					azj.DR(routingEdge);
				}
				if (azj.WA(reverseRoutingEdge))
				{
					azj.DR(reverseRoutingEdge);
				}
				cursor.P();
			}
			azj.FR(node);
			// All part nodes are created before any edge is made, so the R(neighbor) lookup below
			// also finds nodes of parts that appear later in the array.
			for (int i = 0; i < parts.Length; i++)
			{
				CAL part = parts[i];
				VAR partNode = azj.KR();
				this.R(part, partNode);
			}
			bool[] connected = new bool[azi.AA];
			for (int i = 0; i < parts.Length; i++)
			{
				CAL part = parts[i];
				VAR partNode = this.R(part);
				PXR partCursor = part.R();
				while (partCursor.Q)
				{
					OXR edge = partCursor.UR;
					OXR reverse = azh.O(edge);
					CAL neighbor = azh.T(reverse);
					VAR neighborNode = this.R(neighbor);
					// connected is indexed by edge.Z and marks both an edge and its reverse, so
					// each pair yields one forward and one backward edge.
					if (!connected[edge.Z])
					{
						OXR forward = azj.GR(partNode, neighborNode);
						this.R(edge, forward);
						connected[edge.Z] = true;
						OXR backward = azj.GR(neighborNode, partNode);
						this.R(reverse, backward);
						connected[reverse.Z] = true;
					}
					partCursor.P();
				}
			}
		}
		public virtual void R(OXR edge, int type)
		{
			GetData(edge).Type = type;
		}
		public virtual int U(OXR edge)
		{
			// An edge with M(edge) set always reports 2. Other edges report their stored type,
			// which is 0 for an edge never tagged, because GetData creates a fresh entry.
			if (M(edge) != null)
			{
				return 2;
			}
			return GetData(edge).Type;
		}
		public virtual void R(OXR edge, VAR node)
		{
			GetData(edge).Node = node;
		}
		public virtual VAR W(OXR edge)
		{
			return GetData(edge).Node;
		}
		public virtual OXR S(OXR edge)
		{
			return M(edge);
		}
		private KPA.EdgeData GetData(OXR edge)
		{
			// Missing entries are created and stored on first access, so reads through U or W also
			// add an entry.
			KPA.EdgeData data = (KPA.EdgeData) edgeDataMap.O(edge);
			if (data == null)
			{
				data = CreateData();
				edgeDataMap.D(edge, data);
			}
			return data;
		}
		private KPA.EdgeData CreateData()
		{
			return new KPA.EdgeData();
		}
		private class EdgeData
		{
			internal int Type;
			internal VAR Node;
			public EdgeData()
			{
			}
		}
	}
}
