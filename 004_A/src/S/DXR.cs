/*
 * Builds a node order in which nodes on a J-marked forward edge are placed by a worklist walk and
 * all other nodes by the inherited selection step. dw fills per-node counters, then ComputeOrder
 * seeds the worklist cph and drains it. Whenever cph runs empty, it falls back to db and Oy on the
 * set A until Oy pushes a node back onto cph. The walk and Oy share D, cpf, o, G and cpg, and J
 * and cpi must be set before yq runs.
 */
using System;

using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace S
{
	internal sealed class DXR : DXu
	{
		/// <summary>
		/// Set for both endpoints of each forward edge that J marks; every node pushed onto cph has
		/// it set.
		/// </summary>
		internal bool[] cpe;
		/// <summary>
		/// Per node, the forward J-marked out-edges whose target is not yet placed; the node is
		/// pushed onto cph when this reaches 0.
		/// </summary>
		internal int[] cpf;
		/// <summary>
		/// Per node, the forward unmarked out-edges whose target is not yet placed; a node taken
		/// from cph is only placed once this is 0.
		/// </summary>
		internal int[] D;
		internal bool[] G;
		/// <summary>
		/// Set once a node has been taken from cph; IsReady requires it, so unmarked edges alone
		/// never pull a node into the walk.
		/// </summary>
		internal bool[] cpg;
		internal KD A;
		/// <summary>
		/// Set by Oy when it pushes a ready node, which ends the fallback loop.
		/// </summary>
		internal bool N;

		internal Db J;

		public DXR() : base()
		{}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(Db c)
		{
			J = c;
		}

		private eK ComputeOrder(eK c)
		{
			// dw must run first, since it rebuilds every counter from the current edges.
			dw();

			cph = new eK();

			A = new KD();
			eK startNodes = new eK();
			eR nodes = cmh.pL();
			// Nodes on a J edge with no forward J out-edges start the walk; nodes on no J edge go
			// to A for the fallback.
			while (nodes.L)
			{
				eP node = nodes.A;
				if (cpe[node.K] && cpf[node.K] == 0)
				{
					startNodes.Add(node);
				}
				if (!cpe[node.K])
				{
					A.Add(node);
				}
				nodes.h();
			}

			eR starts;
			if (this.S)
			{
				starts = ShuffleNodes(startNodes.H());
			}
			else
			{
				starts = startNodes.H();
			}
			while (starts.L)
			{
				cph.n((object) starts.A);
				starts.h();
			}

			G = new bool[cmh.H];
			cpg = new bool[cmh.H];
			// Each pass places one node, skips a node taken from cph whose D is not yet 0, or runs
			// a fallback round.
			while (c.c < cmh.H)
			{
				if (((DX) cph).E)
				{
					// The fallback asks db for candidates in K, then in A. If both are empty, no
					// node can be placed and the code reports a cycle.
					N = false;
					do
					{
						db(K, T);
						if (T.E)
						{
							db(A, T);
						}
						if (T.E)
						{
							throw new System.Exception("UpwardGT: Graph contains a directed circle");
						}
						this.Oy(A, T, K, c);
					}
					while (!A.Empty && !N);
					continue;
				}

				eP current = cph.E();
				// cpg is set before the D test, so a node skipped here is pushed again by IsReady
				// once its last unmarked forward successor is placed.
				cpg[current.K] = true;
				if (D[current.K] != 0)
				{
					continue;
				}
				c.Add(current);
				// A node can be pushed more than once, but a second placement throws here.
				if (G[current.K])
				{
					throw new System.Exception(XR.I<object, object>("UpwardGT: already seen node ", current, 48, 114));
				}
				G[current.K] = true;

				eD inEdges;
				if (this.S)
				{
					inEdges = ShuffleEdges(current.v());
				}
				else
				{
					inEdges = current.v();
				}
				while (inEdges.L)
				{
					Dz edge = inEdges.h;
					// Following J-edges backwards pushes their sources, once all their forward
					// J-edges are placed, so the walk runs along J-edges.
					if (J.q(edge) && IsForward(edge) && --cpf[edge.c.K] == 0)
					{
						cph.n((object) edge.c);
					}
					((Df) inEdges).h();
				}

				// Every adjacent edge lowers the neighbour's o. An unplaced neighbour with an
				// unmarked forward edge into current also loses one from D and is pushed when
				// ready.
				eD edges = current.a();
				while (edges.L)
				{
					Dz edge = edges.h;
					eP neighbor = edge.L(current);
					int index = neighbor.K;
					if (!G[index] && IsForwardFrom(neighbor, edge))
					{
						D[index]--;
						if (IsReady(neighbor))
						{
							cph.n((object) neighbor);
						}
					}
					o[index]--;
					((Df) edges).h();
				}
			}
			c.L();
			return c;
		}

		/// <summary>
		/// Does not call base.dw or fill cpj. It counts only out-edges whose cpi value is 1,
		/// splitting them by J into cpf and D, and starts o at node.L.
		/// </summary>
		protected override void dw()
		{
			cpe = new bool[cmh.H];
			o = new int[cmh.H];
			cpf = new int[cmh.H];
			D = new int[cmh.H];
			eR c = cmh.pL();
			while (c.L)
			{
				eP node = c.A;
				int markedCount = 0;
				int openCount = 0;
				eD edges = node.I();
				while (edges.L)
				{
					Dz edge = edges.h;
					if (IsForward(edge))
					{
						if (J.q(edge))
						{
							markedCount++;
							cpe[edge.c.K] = true;
							cpe[edge.J.K] = true;
						}
						else
						{
							openCount++;
						}
					}
					((Df) edges).h();
				}
				o[node.K] = node.L;
				cpf[node.K] = markedCount;
				D[node.K] = openCount;
				c.h();
			}
		}

		/// <summary>
		/// Same selection as the base db, but gated on D instead of cpj.
		/// </summary>
		protected override void db(eI c, eI d)
		{
			d.Clear();
			int e = int.MaxValue;
			for (int f = 0; f < c.c; f++)
			{
				eP node = (eP) c.A(f);
				int value = o[node.K];
				if (D[node.K] > 0)
				{
					continue;
				}
				if (value >= e)
				{
					if (value != e)
					{
						continue;
					}
				}
				else
				{
					e = value;
					d.Clear();
				}
				d.Add(node);
			}
		}

		/// <summary>
		/// Mirrors the base Oy using G and D. Here o also drops for placed neighbours, ready
		/// neighbours go onto cph with N set, and only neighbours outside cpe go into e.
		/// </summary>
		public override void Oy(eI c, eI d, eI e, eK f)
		{
			eP node;

			if (this.S)
			{
				node = a(d);
			}
			else
			{
				node = (eP) d.A(0);
			}

			int position = c.IndexOf(node);

			if (position >= 0)
			{
				c.Remove(position);
			}

			f.Add(node);
			G[node.K] = true;
			e.Clear();
			eD edges = node.a();
			while (edges.L)
			{
				Dz edge = edges.h;
				eP neighbor = edge.L(node);
				int index = neighbor.K;
				if (!G[index])
				{
					if (IsForwardFrom(neighbor, edge))
					{
						D[index]--;
						if (IsReady(neighbor))
						{
							cph.n((object) neighbor);
							N = true;
						}
					}
					if (!cpe[index])
					{
						e.Add(neighbor);
					}
				}
				o[index]--;
				((Df) edges).h();
			}
		}

		/// <summary>
		/// Copies the cursor into an array, passes it to q.r and returns a cursor over the array in
		/// the order q.r leaves it.
		/// </summary>
		private eD ShuffleEdges(eD c)
		{
			Dz[] d = new eM(c).P();
			q.r(d);
			return new eM(d).c();
		}

		private eR ShuffleNodes(eR c)
		{
			eP[] d = new eK(c).W();
			q.r(d);
			return new eK(d).H();
		}

		/// <summary>
		/// All three must hold: the node is on a J edge, has been taken from cph once, and has no
		/// unplaced unmarked forward successors.
		/// </summary>
		private bool IsReady(eP c)
		{
			if (cpe[c.K] && cpg[c.K])
			{
				return D[c.K] == 0;
			}
			return false;
		}

		/// <summary>
		/// True only for an unmarked forward edge whose source is c.
		/// </summary>
		private bool IsForwardFrom(eP c, Dz d)
		{
			if (!J.q(d) && IsForward(d))
			{
				return ((object) d.c == (object) c);
			}
			return false;
		}

		private bool IsForward(Dz c)
		{
			return cpi.m(c) == 1;
		}

		/// <summary>
		/// c is cleared first because ComputeOrder stops by comparing c's count with the node
		/// count.
		/// </summary>
		public override void yq(eK c)
		{
			c.Clear();
			ComputeOrder(c);
		}
	}
}
