/*
 * Computes a node order around marked (I) forward edges. Nodes touching such an edge (bko) go
 * through queue V, entering it when their marked count P reaches 0 or through IsReady. All other
 * nodes sit in pool K. Whenever V runs dry, D and J take from K the node with the lowest azz. Q
 * clears the list and runs Order, which first calls M to rebuild every counter. If neither source
 * can progress before all nodes are placed, a directed-circle exception is thrown.
 */
namespace A
{
	using System;

	internal class TBC : LBC
	{
		/// <summary>
		/// True for both ends of any marked forward edge.
		/// </summary>
		internal bool[] bko;
		/// <summary>
		/// P counts marked forward edges and L counts unmarked forward edges, both taken from
		/// node.JE(). A node is placed only when its L count is 0.
		/// </summary>
		internal int[] P;
		internal int[] L;
		internal bool[] T; // bool m_nodeProcessed
		internal bool[] R; // bool m_nodeVisited
		internal IES K;
		/// <summary>
		/// F is set when J makes a marked node ready, which ends the K loop so V is drained again.
		/// </summary>
		internal bool F;
		internal VSE V;
		internal OBE I;

		public TBC() : base()
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(OBE S)
		{
			I = S;
		}

		private VSE Order(VSE S)
		{
			M();
			V = new VSE();
			K = new IES();
			VSE starts = new VSE();
			REE nodes = azx.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (bko[node.U] && P[node.U] == 0)
				{
					starts.M(node);
				}
				if (!bko[node.U])
				{
					K.M(node);
				}
				nodes.G();
			}
			REE startCursor = azy ? Shuffle(starts.OS()) : starts.OS();
			while (startCursor.O)
			{
				V.EE(startCursor.RE);
				startCursor.G();
			}
			T = new bool[azx.BS];
			R = new bool[azx.BS];
			while (S.Count < azx.BS)
			{
				while (!V.G)
				{
					KSE start = V.XS();
					R[start.U] = true;
					// A node with unmarked forward edges still pending is only marked visited
					// here; IsReady queues it again once its L count reaches 0.
					if (L[start.U] != 0)
					{
						continue;
					}
					S.M(start);
					if (T[start.U])
					{
						throw new System.Exception("UpwardGT: already seen node " + start);
					}
					T[start.U] = true;
					YBE inEdges = azy ? Shuffle(start.DE()) : start.DE();
					while (inEdges.O)
					{
						ABE edge = inEdges.PE;
						// The source of a marked forward in-edge is queued once all its marked
						// forward out-edges are placed.
						if (I.M(edge) && IsForward(edge) && --P[edge.O.U] == 0)
						{
							V.EE(edge.O);
						}
						inEdges.G();
					}
					YBE outEdges = start.ME();
					while (outEdges.O)
					{
						ABE edge = outEdges.PE;
						KSE opposite = edge.W(start);
						int index = opposite.U;
						if (!T[index] && IsUnmarkedForwardFrom(opposite, edge))
						{
							L[index]--;
							if (IsReady(opposite))
							{
								V.EE(opposite);
							}
						}
						azz[index]--;
						outEdges.G();
					}
				}
				F = false;
				// Candidates come first from bac, the neighbours J left last time, and otherwise
				// from all of K. D keeps those with L at most 0 and the lowest azz; finding none
				// means there is a cycle.
				while (!K.get_G() && !F)
				{
					D(bac, bad);
					if (bad.G)
					{
						D(K, bad);
					}
					if (bad.G)
					{
						throw new System.Exception("UpwardGT: Graph contains a directed circle");
					}
					J(K, bad, bac, S);
				}
				// V and K are both empty while nodes remain, so no further progress is possible.
				if (V.G && K.get_G() && S.Count < azx.BS)
				{
					throw new System.Exception("UpwardGT: Graph contains a directed circle");
				}
			}
			S.WE();
			return S;
		}

		protected override void M()
		{
			bko = new bool[azx.BS];
			azz = new int[azx.BS];
			P = new int[azx.BS];
			L = new int[azx.BS];
			REE nodes = azx.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				int num = 0;
				int num2 = 0;
				YBE edges = node.JE();
				while (edges.O)
				{
					ABE edge = edges.PE;
					if (IsForward(edge))
					{
						if (I.M(edge))
						{
							num++;
							bko[edge.O.U] = true;
							bko[edge.G.U] = true;
						}
						else
						{
							num2++;
						}
					}
					edges.G();
				}
				azz[node.U] = node.KE;
				P[node.U] = num;
				L[node.U] = num2;
				nodes.G();
			}
		}

		/// <summary>
		/// Follows the same selection as LBC.D but filters on L instead of bkn.
		/// </summary>
		protected override void D(DBE S, DBE P)
		{
			P.Clear();
			int num = System.Int32.MaxValue;
			int i = 0;
			while (i < S.Count)
			{
				KSE node = (KSE) S.NS(i);
				int num2 = azz[node.U];
				if (L[node.U] <= 0)
				{
					if (num2 < num)
					{
						num = num2;
						P.Clear();
					}
					if (num2 == num)
					{
						P.M(node);
					}
				}
				i++;
			}
		}

		public override void J(DBE S, DBE P, DBE L, VSE T)
		{
			KSE node;
			if (azy)
			{
				node = this.S(P);
			}
			else
			{
				node = (KSE) P.NS(0);
			}
			int num = S.IndexOf(node);
			if (num >= 0)
			{
				S.CS(num);
			}

			T.M(node);
			this.T[node.U] = true;
			L.Clear();
			YBE edges = node.ME();
			while (edges.O)
			{
				ABE edge = edges.PE;
				KSE opposite = edge.W(node);
				int index = opposite.U;
				if (!this.T[index])
				{
					if (IsUnmarkedForwardFrom(opposite, edge))
					{
						this.L[index]--;
						if (IsReady(opposite))
						{
							V.EE(opposite);
							F = true;
						}
					}
					if (!bko[index])
					{
						L.M(opposite);
					}
				}
				azz[index]--;
				edges.G();
			}
		}

		private YBE Shuffle(YBE S)
		{
			ABE[] eArray = new UBE(S).YS();
			bae.Q(eArray);
			return new UBE(eArray).DS();
		}

		private REE Shuffle(REE S)
		{
			KSE[] nArray = new VSE(S).BC();
			bae.Q(nArray);
			return new VSE(nArray).OS();
		}

		/// <summary>
		/// A node is ready when it is in bko, all its unmarked forward edges are resolved, and V
		/// has already popped it once.
		/// </summary>
		private bool IsReady(KSE S)
		{
            return bko[S.U] && L[S.U] == 0 && R[S.U];
		}

		private bool IsUnmarkedForwardFrom(KSE S, ABE P)
		{
            return !I.M(P) && IsForward(P) && P.O == S;
		}

		private bool IsForward(ABE S)
		{
			return bkm.J(S) == 1;
		}

		public override void Q(VSE S)
		{
			S.Clear();
			this.Order(S);
		}
	}
}
