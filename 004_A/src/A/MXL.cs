/*
 * Builds a node order in which a node waits until the targets of all its type-one out edges (type
 * read from bkm) are placed. J splits those edges into accepted and rejected ones. K sets up the
 * counters. BuildOrder drains the ready queue V with nodes that touch accepted edges. When V runs
 * dry, F places an unmarked node with the lowest azz value, which can free more nodes into V. The
 * predicate J must be set through R before O is called, and an exception is thrown when no node
 * can be placed.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal class MXL:WXL
	{
		/// <summary>
		/// bko marks nodes that touch any accepted type-one edge; only marked nodes go through V,
		/// the others wait in M.
		/// </summary>
		internal bool[] bko;
		/// <summary>
		/// L counts accepted type-one out edges whose targets are not yet placed; S counts rejected
		/// ones the same way.
		/// </summary>
		internal int[] L;
		internal int[] S;
		/// <summary>
		/// U marks placed nodes, W marks nodes already taken from V.
		/// </summary>
		internal bool[] U;
		internal bool[] W;
		internal KRA M;
		internal bool I;
		internal TAR V;
		internal BXR J;
		public MXL()
		{
			;
		}
		
		public virtual void R(BXR predicate)
		{
			J = predicate;
		}
		
		private TAR BuildOrder(TAR result)
		{
			K();
			V = new TAR();
			M = new KRA();
			TAR sources = new TAR();
			IRR nodes = azx.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				if (bko[node.Z] && L[node.Z] == 0)
					sources.K(node);
				if (!bko[node.Z])
					M.K(node);
				nodes.P();
			}
			IRR start;
			if (azy)
				start = SortNodes(sources.EA());
			else
				start = sources.EA();
			while (start.Q)
			{
				V.RR(start.IR);
				start.P();
			}
			U = new bool[azx.RA];
			W = new bool[azx.RA];
			while (result.Count < azx.RA)
			{
				while (!V.P)
				{
					VAR node = V.XL();
					W[node.Z] = true;
					// A node taken while S is nonzero is dropped; since W is now set, IsReady lets
					// it re-enter V once S reaches zero.
					if (S[node.Z] != 0)
						continue;
					result.K(node);
					if (U[node.Z])
						throw new System.Exception("UpwardGT: already seen node " + node);
					U[node.Z] = true;
					PXR inEdges;
					if (azy)
						inEdges = SortEdges(node.ZR());
					else
						inEdges = node.ZR();
					for (; inEdges.Q; inEdges.P())
					{
						OXR inEdge = inEdges.UR;
						// Placing node releases each source of an accepted type-one in edge; that
						// source joins V when its last such target is placed.
						if (J.K(inEdge) && IsTypeOne(inEdge) && --L[inEdge.Q.Z] == 0)
							V.RR(inEdge.Q);
					}
					PXR edges = node.DR();
					for (; edges.Q; edges.P())
					{
						OXR edge = edges.UR;
						VAR opposite = edge.H(node);
						int index = opposite.Z;
						if (!U[index] && ConstrainsNode(opposite, edge))
						{
							S[index]--;
							if (IsReady(opposite))
								V.RR(opposite);
						}
						// azz drops by one for each edge to a placed node, whatever its type; G
						// chooses by the smallest value.
						azz[index]--;
					}
				}
				I = false;
				while (!M.P && !I)
				{
					// Fallback: look first among pending neighbours of the last F placement, then
					// across all of M; if neither has a node with S at zero, nothing can be
					// placed.
					G(bac, bad);
					if (bad.P)
						G(M, bad);
					if (bad.P)
						throw new System.Exception("UpwardGT: Graph contains a directed circle");
					F(M, bad, bac, result);
				}
				// Both queues empty with nodes left over means no remaining node can be placed.
				if (V.P && M.P && result.Count < azx.RA)
					throw new System.Exception("UpwardGT: Graph contains a directed circle");
			}
			result.NR();
			return result;
		}
		
		protected override void  K()
		{
			bko = new bool[azx.RA];
			azz = new int[azx.RA];
			L = new int[azx.RA];
			S = new int[azx.RA];
			IRR nodes = azx.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				int accepted = 0;
				int rejected = 0;
				PXR edges = node.QR();
				for (; edges.Q; edges.P())
				{
					OXR edge = edges.UR;
					if (! IsTypeOne(edge))
						continue;
					if (J.K(edge))
					{
						accepted++;
						bko[edge.Q.Z] = true;
						bko[edge.P.Z] = true;
					}
					else
					{
						rejected++;
					}
				}
				azz[node.Z] = node.VR;
				L[node.Z] = accepted;
				S[node.Z] = rejected;
				nodes.P();
			}
		}
		
		
		protected override void  G(DXR candidates, DXR best)
		{
			best.Clear();
			int minimum = System.Int32.MaxValue;
			for (int i = 0; i < candidates.Count; i++)
			{
				VAR node = (VAR) candidates.UA(i);
				
				int value = azz[node.Z];
				
				// Only nodes with no unplaced rejected targets qualify, and all ties on the
				// minimum are kept: values 3, 1, 1 leave the two nodes with 1.
				if (S[node.Z] <= 0)
				{
					if (value < minimum)
					{
						minimum = value;
						best.Clear();
					}
					if (value == minimum)
						best.K(node);
				}
			}
		}
		
		public override void  F(DXR remaining, DXR candidates, DXR pending, TAR result)
		{
			VAR node;
			
			if (azy)
				node = this.R(candidates);
			else 
				node = (VAR) candidates.UA(0);
			
			int position = remaining.IndexOf(node);
			if (position >= 0)
				remaining.SA(position);
			
			result.K(node);
			U[node.Z] = true;
			
			pending.Clear();
			PXR edges = node.DR();
			while (edges.Q)
			{
				OXR edge = edges.UR;
				VAR opposite = edge.H(node);
				int index = opposite.Z;
				
				if (!U[index])
				{
					if (ConstrainsNode(opposite, edge))
					{
						S[index]--;
						if (IsReady(opposite))
						{
							V.RR(opposite);
							I = true;
						}
					}
					// Unplaced unmarked neighbours become the pending candidates for the next
					// fallback round.
					if (!bko[index])
						pending.K(opposite);
				}
				
				azz[index]--;
				edges.P();
			}
		}
		
		private PXR SortEdges(PXR edges)
		{
			OXR[] array = new YXR(edges).BA();
			bae.O(array);
			return new YXR(array).ZA();
		}
		
		private IRR SortNodes(IRR nodes)
		{
			VAR[] array = new TAR(nodes).RL();
			bae.O(array);
			return new TAR(array).EA();
		}
		
		private bool IsReady(VAR node)
		{
			// A marked node re-enters V only after it was taken once and has no rejected targets
			// left; nodes never taken enter through L reaching zero instead.
			if (bko[node.Z] && W[node.Z])
				return S[node.Z] == 0;
			return false;
		}
		
		private bool ConstrainsNode(VAR node, OXR edge)
		{
			if (! J.K(edge) && IsTypeOne(edge))
				return (System.Object) edge.Q == (System.Object) node;
			return false;
		}
		
		private bool IsTypeOne(OXR edge)
		{
			return bkm.F(edge) == 1;
		}
		
		public override void  O(TAR result)
		{
			result.Clear();
			BuildOrder(result);
		}
	}
}
