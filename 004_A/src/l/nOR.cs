/*
 * Builds a search graph on top of nOl's auxiliary graph and answers path queries between two DH
 * nodes of the context. Each query first deletes the previous query's temporary edges. It then
 * links an added source to the nodes behind from's Qz edges, links the nodes behind to's Qz edges
 * to an added sink, and adds crossing edges for the ancestor groups below the common ancestor. The
 * result is handed to the Tw routines. EdgeInfo keeps a kind and a group per edge, and Oi releases
 * the maps and nodes.
 */
namespace l
{
	using zaldaNia.jalsaTro.Algorithms;
	
	internal sealed partial class nOR : nOl
	{
		private DH source;
		private DH sink;
		private Ds edgeInfos;

		public nOR(niC context) : base(context)
		{
			// The map is stored on cez, so Oi releases it with cez.nr.
			edgeInfos = cez.EM();
			// I() starts with cez.k(), so source and sink must be added afterwards or they would
			// be wiped with the rest of cez.
			this.I();
			source = cez.F();
			sink = cez.F();
			// E collects the edges added for one query; RemoveTemporaryEdges empties it at the
			// start of every query.
			E = new De();
		}

		public override void Oi()
		{
			RemoveTemporaryEdges();
			cez.r(source);
			cez.r(sink);
			cez.nr(edgeInfos);
			base.Oi();
		}

		public De I(DH from, DH to)
		{
			De result = null;
			RemoveTemporaryEdges();
			ConnectTerminals(from, to);
			result = Tw.C(cez, source, sink, true, Tw.t(cez));
			return result;
		}

		public double I(DH from, DH to, De freeEdges, De path)
		{
			RemoveTemporaryEdges();
			ConnectTerminals(from, to);
			// Costs come from Tw.t(cez), and the auxiliary counterpart of every edge in freeEdges
			// is set to 0, so using those edges adds nothing to the returned cost.
			double[] costs = Tw.t(cez);
			Di cursor = freeEdges.u();
			while (cursor.r)
			{
				Dp edge = cursor.T;
				Dp auxiliaryEdge = o(edge);
				costs[auxiliaryEdge.E] = 0;
				cursor.e();
			}
			Dp[] predecessors = new Dp[cez.Q];
			// Tw.P fills predecessors and returns the cost; Tw.t rebuilds the source-to-sink
			// sequence from predecessors, which is passed to path.f.
			double cost = Tw.P(cez, source, sink, true, costs, predecessors);
			path.f(Tw.t(source, sink, predecessors));
			return cost;
		}

		public double Oe(Dp edge, De path)
		{
			// Works like the four-argument I, but the free edges come from cex.F(edge) and the
			// terminals are edge.d and edge.A.
			De freeEdges = cex.F(edge);
			RemoveTemporaryEdges();
			ConnectTerminals(edge.d, edge.A);
			double[] costs = Tw.t(cez);
			Di cursor = freeEdges.u();
			while (cursor.r)
			{
				Dp segment = cursor.T;
				Dp auxiliaryEdge = o(segment);
				costs[auxiliaryEdge.E] = 0;
				cursor.e();
			}
			Dp[] predecessors = new Dp[cez.Q];
			double cost = Tw.P(cez, source, sink, true, costs, predecessors);
			path.f(Tw.t(source, sink, predecessors));
			return cost;
		}

		private void ConnectTerminals(DH from, DH to)
		{
			Di cursor = cex.Qz(from).u();
			while (cursor.r)
			{
				Dp edge = cursor.T;
				// Kind 0 marks source edges and 1 marks sink edges; these have no original edge,
				// so N reports the stored kind for them instead of 2.
				DH node = an(cex.P(edge));
				Dp auxiliaryEdge = cez.U(source, node);
				Oe(auxiliaryEdge, 0);
				AddTemporaryEdge(auxiliaryEdge);
				cursor.e();
			}
			cursor = cex.Qz(to).u();
			while (cursor.r)
			{
				Dp edge = cursor.T;
				DH node = an(cex.P(edge));
				Dp auxiliaryEdge = cez.U(node, sink);
				Oe(auxiliaryEdge, 1);
				AddTemporaryEdge(auxiliaryEdge);
				cursor.e();
			}
			// Both walks start one level above the terminals' own tree nodes and stop before the
			// common ancestor, so that ancestor's group gets no crossing edges. Example: from sits
			// under G2, which is under G1, and to sits directly under G1; only G2 gets kind 3
			// edges.
			niO fromAncestor = cfa.a(from);
			niO toAncestor = cfa.a(to);
			niO common = niy.F(fromAncestor, toAncestor);
			fromAncestor = fromAncestor.iv();
			while (fromAncestor != common)
			{
				Oe(((niM)fromAncestor).a(), 3);
				fromAncestor = fromAncestor.iv();
			}
			toAncestor = toAncestor.iv();
			while (toAncestor != common)
			{
				Oe(((niM)toAncestor).a(), 4);
				toAncestor = toAncestor.iv();
			}
		}

		/// <summary>
		/// innerNode is the node of the edge's own nif, and outerNode is the node behind whichever
		/// of cex.Qz(edge) and its cex.J counterpart lacks d equal to group. Kind 3 gives
		/// inner-to-outer edges and every other kind gives outer-to-inner edges. Each edge records
		/// group and kind and is temporary.
		/// </summary>
		public void Oe(DH group, int kind)
		{
			De edges = cex.Ti(group);
			Di cursor = edges.u();
			while (cursor.r)
			{
				Dp edge = cursor.T;
				nif innerGroup = cex.P(edge);
				DH innerNode = an(innerGroup);
				Dp boundary = cex.Qz(edge);
				if (boundary.d == group)
				{
					boundary = cex.J(boundary);
				}
				nif outerGroup = cex.P(boundary);
				DH outerNode = an(outerGroup);
				if (kind == 3)
				{
					Dp auxiliaryEdge = cez.U(innerNode, outerNode);
					Oe(auxiliaryEdge, group);
					Oe(auxiliaryEdge, 3);
					AddTemporaryEdge(auxiliaryEdge);
				}
				else
				{
					Dp auxiliaryEdge = cez.U(outerNode, innerNode);
					Oe(auxiliaryEdge, group);
					Oe(auxiliaryEdge, 4);
					AddTemporaryEdge(auxiliaryEdge);
				}
				cursor.e();
			}
		}

		private void RemoveTemporaryEdges()
		{
			Di cursor = E.u();
			while (cursor.r)
			{
				// The np check skips edges that cez no longer contains.
				if (cez.np(cursor.T))
				{
					cez.G(cursor.T);
				}
				cursor.e();
			}
			E.Clear();
		}

		private void AddTemporaryEdge(Dp edge)
		{
			E.Add(edge);
		}

		/// <summary>
		/// Replaces group's node with one node per part, deleting the auxiliary edges of group's
		/// edges and their opposites first. All part nodes are registered before any edge is made,
		/// so an(neighbor) already returns the new node where two parts border each other.
		/// </summary>
		public void Oe(nif group, nif[] parts)
		{
			DH node = an(group);
			Di cursor = group.r();
			while (cursor.r)
			{
				Dp edge = cursor.T;
				Dp opposite = cex.J(edge);
				Dp auxiliaryEdge = o(edge);
				Dp oppositeAuxiliaryEdge = o(opposite);
				if (cez.np(auxiliaryEdge))
				{
					cez.G(auxiliaryEdge);
				}
				if (cez.np(oppositeAuxiliaryEdge))
				{
					cez.G(oppositeAuxiliaryEdge);
				}
				cursor.e();
			}
			cez.r(node);
			for (int i = 0; i < parts.Length; i++)
			{
				nif part = parts[i];
				DH partNode = cez.F();
				Oe(part, partNode);
			}
			// Indexed by edge.E of cey edges. Marking an edge and its opposite builds each pair
			// once: if parts A and B touch, A's loop makes A→B and B→A, and B's loop skips the
			// opposite edge.
			bool[] handled = new bool[cey.P];
			for (int i = 0; i < parts.Length; i++)
			{
				nif part = parts[i];
				DH partNode = an(part);
				Di edges = part.r();
				while (edges.r)
				{
					Dp edge = edges.T;
					Dp opposite = cex.J(edge);
					nif neighbor = cex.P(opposite);
					DH neighborNode = an(neighbor);
					if (!handled[edge.E])
					{
						Dp forward = cez.U(partNode, neighborNode);
						Oe(edge, forward);
						handled[edge.E] = true;
						Dp backward = cez.U(neighborNode, partNode);
						Oe(opposite, backward);
						handled[opposite.E] = true;
					}
					edges.e();
				}
			}
		}

		public void Oe(Dp edge, int kind)
		{
			GetInfo(edge).kind = kind;
		}

		/// <summary>
		/// Edges mapped to an original edge report 2. All other edges report their stored kind,
		/// which is 0 when it was never set.
		/// </summary>
		public int N(Dp edge)
		{
			if (I(edge) != null)
			{
				return 2;
			}
			return GetInfo(edge).kind;
		}

		public void Oe(Dp edge, DH group)
		{
			GetInfo(edge).group = group;
		}

		public DH L(Dp edge)
		{
			return GetInfo(edge).group;
		}
		
		public Dp q(Dp edge)
		{
			return I(edge);
		}

		/// <summary>
		/// Creates entries lazily, so even reading through N or L adds an entry to edgeInfos.
		/// </summary>
		private nOR.EdgeInfo GetInfo(Dp edge)
		{
			nOR.EdgeInfo info = (nOR.EdgeInfo)edgeInfos.l(edge);
			if (info == null)
			{
				info = CreateInfo();
				edgeInfos.U(edge, info);
			}
			return info;
		}

		private nOR.EdgeInfo CreateInfo()
		{
			return new nOR.EdgeInfo();
		}

		private sealed class EdgeInfo
		{
			internal int kind;
			internal DH group;
		}
	}
}
