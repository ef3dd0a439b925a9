/*
 * Chooses one candidate (UP) for each edge end at a node, taken from the edge's own list or from
 * the node's shared UK pool, and turns that choice into a constraint through r.Bv and, for
 * flexible candidates, into a point stored on the wa. e runs first over all nodes:
 * AssignPortsOfNode builds a per-node layered graph, hands it to ER.K, and records in bah either
 * the list of chosen candidates or null when some edge ended on the 100000-cost route. G works per
 * node and reads bah; without a usable record it falls back to AssignWithCandidateGraph or to each
 * edge's first candidate. AssignWithCandidateGraph builds a bipartite graph of candidate and edge
 * nodes, anneals and then pair-swaps the assignment under ComputeCost, and applies it. Side values
 * depend on the orientation read as ((KE)this).C through TranslateSide, GetSideMask,
 * GetLateralSide and C.
 */
using System;
using System.Collections;

namespace B
{
	public partial class KH : KE
	{
		/// <summary>
		/// When B is true, Anneal seeds its LU with 4242 instead of using the parameterless
		/// constructor.
		/// </summary>
		public virtual bool MinimalNodeCrossings
		{
			get
			{
				return B;
			}
			set
			{
				B = value;
			}
		}

		/// <summary>
		/// bag is used only by GetCandidateCost, which adds 6 * bag to a candidate that lies
		/// neither on the tested side mask nor on a lateral side.
		/// </summary>
		public virtual double ParallelEdgeDistance
		{
			get
			{
				return bag;
			}
			set
			{
				bag = value;
			}
		}

		/// <summary>
		/// baf is charged by ComputeCost once for every out-of-order pair of assigned candidates.
		/// </summary>
		public virtual double SelfLoopDistance
		{
			get
			{
				return baf;
			}
			set
			{
				baf = value;
			}
		}

		/// <summary>
		/// s is charged by ComputeCost per unit by which a candidate node's assigned count exceeds
		/// its capacity.
		/// </summary>
		public virtual double StartPortSideCumulativeLength
		{
			get
			{
				return s;
			}
			set
			{
				s = value;
			}
		}

		/// <summary>
		/// With these defaults a crossing pair costs 10, each unit of overload costs 100, and the
		/// off-side part of a candidate cost is 6.
		/// </summary>
		public KH()
		{
			baf = 10;
			bag = 1;
			s = 100;
			B = true;
		}

		/// <summary>
		/// These are eight shared instances, one for each Vt value and flag. GetConstraint returns
		/// them and tl recognises them by reference, so building equal new instances elsewhere
		/// would not pass tl.
		/// </summary>
		static KH()
		{
			D = new Vy(Vt.w, false);
			R = new Vy(Vt.O, false);
			bac = new Vy(Vt.R, false);
			bad = new Vy(Vt.N, false);
			t = new Vy(Vt.w, true);
			a = new Vy(Vt.O, true);
			F = new Vy(Vt.R, true);
			bae = new Vy(Vt.N, true);
		}

		private static bool IsMarkedEdge(Dz b, qG g)
		{
			return g.sC(b).t;
		}

		private static bool IsSameLayer(Dz b, qG g)
		{
			return g.ss(b.M).q == g.ss(b.H).q;
		}

		/// <summary>
		/// When C is 0 or 2 the candidate must carry UO.M or UO.o; when C is 1 or 3 it must carry
		/// UO.w or UO.L. Any other C accepts nothing.
		/// </summary>
		private bool AcceptsSide(UP b)
		{
			switch ((sbyte) ((KE) this).C)
			{
				case 0:
				case 2:
				{
					return b.U(UO.M) || b.U(UO.o);
				}

				case 1:
				case 3:
				{
					return b.U(UO.w) || b.U(UO.L);
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true when g has no bit of the mask that GetSideMask gives for the opposite flag.
		/// </summary>
		private bool IsNotOnSide(bool b, UP g)
		{
			return !(g.U((UO) GetSideMask(!b)));
		}

		/// <summary>
		/// Maps orientation B and flag d to a single-bit side. For example, B = 1 gives 4 when d is
		/// true and 8 when it is false. Values outside 0 to 3 fall back to 2 or 1.
		/// </summary>
		private static int GetLateralSide(sbyte B, bool d)
		{
			if (d)
			{
				switch (B)
				{
					case 0:
					{
						return 2;
					}

					case 2:
					{
						return 1;
					}

					case 1:
					{
						return 4;
					}

					case 3:
					{
						return 8;
					}

					default:
					{
						return 2;
					}
				}
			}
			else
			{
				switch (B)
				{
					case 3:
					{
						return 4;
					}

					case 0:
					{
						return 1;
					}

					case 1:
					{
						return 8;
					}

					case 2:
					{
						return 2;
					}

					default:
					{
						return 1;
					}
				}
			}
		}

		private bool IsOnLateralSide(bool b, UP g)
		{
			return g.U((UO) GetLateralSide((sbyte) ((KE) this).C, b));
		}

		/// <summary>
		/// Compares the G of every target candidate reached through b.rY(). Targets without an
		/// entry in g, such as the sink, are skipped, so zero or one candidate counts as uniform.
		/// </summary>
		private static bool HaveUniformSides(wG b, DS g)
		{
			UP d = null;
			for (wD j = b.rY(); j.C; j.T())
			{
				UP n = (UP) g.m(j.b.H);
				if (n == null)
				{
					continue;
				}
				if (d != null && d.G != n.G)
				{
					return false;
				}
				d = n;
			}
			return true;
		}

		/// <summary>
		/// Collects the target candidates that share a bit with j and stops once more than one is
		/// held. The candidate being tested is itself among the targets, so one other match is
		/// already enough to report a conflict.
		/// </summary>
		private bool HasConflictingCandidates(wG b, DS g, int j)
		{
			UU d = new UV(8);
			for (wD n = b.rY(); n.C; n.T())
			{
				UP o = (UP) g.m(n.b.H);
				if (o == null)
				{
					continue;
				}
				if ((j & (int) o.P(((KE) this).C)) != 0)
				{
					d.Add(o);
				}
				if (d.C > 1)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A candidate counts as single-sided only when G is exactly 1, 2, 4 or 8.
		/// </summary>
		private static bool IsSingleSide(UP B)
		{
			switch ((int) B.G)
			{
				case 1:
				case 2:
				case 4:
				case 8:
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The base cost is 0.5 for a flexible candidate and 0 otherwise. Example with the default
		/// bag = 1: a flexible, unmarked edge in another layer whose candidate fails both side
		/// tests costs 0.5 + 5 + 6 = 11.5.
		/// </summary>
		private double GetCandidateCost(UP b, bool g, bool j, bool n, bool o)
		{
			double r;
			double d;
			if (b.f)
			{
				d = 0.5;
			}
			else
			{
				d = 0;
			}
			r = d;
			// For a same-layer edge, the lateral side for !o costs 2 more than the base and the
			// lateral side for o costs 4 more; any other side costs only the base.
			if (n)
			{
				if (IsOnLateralSide(!o, b))
				{
					return r + 2;
				}
				if (IsOnLateralSide(o, b))
				{
					return r + 4;
				}
				return r;
			}
			// A candidate that carries a bit of the opposite mask costs the base if it is also on
			// the lateral side for g, and base + 1 otherwise.
			if (!IsNotOnSide(g, b))
			{
				if (IsOnLateralSide(g, b))
				{
					return r;
				}
				return r + 1;
			}
			return r + (j ? 3 : 5) + 6 * ParallelEdgeDistance;
		}

		/// <summary>
		/// Layers a graph from source r through one node per edge to sink u, with capacities in v
		/// and costs in y. After ER.K, the first edge leaving each edge node with a positive value
		/// in bi gives that edge's chosen candidate.
		/// </summary>
		private void AssignPortsOfNode(wG b, wa g, qG j, PG n)
		{
			zaldaNia.jalsaTro.Algorithms.Graph o = new zaldaNia.jalsaTro.Algorithms.Graph();
			wG r = o.d();
			wG u = o.d();
			wM v = Ux.U();
			wM y = Ux.U();
			wV z = Ux.E();
			DS aa = g.BF(UK.i);
			ww ab = new ww();
			// Each pool entry gets one node, whose edge to the sink carries the entry's L as
			// capacity.
			if (aa != null && aa.m(b) != null)
			{
				UK ac = (UK) aa.m(b);
				for (wq ad = ac.t; ad.M; )
				{
					UK.Fq ae = (UK.Fq) ad.m();
					wG af = o.d();
					z.m(af, ae.y);
					ab.Add(af);
					Dz ag = o.u(af, u);
					v.q(ag, ae.L);
					y.N(ag, xb.A(1000, 6 * (1 + ae.y.u), 202, 174));
				}
			}
			wM ah = Ux.U();
			for (wD aj = b.rj(); aj.C; aj.T())
			{
				Dz ak = aj.b;
				PF al = j.sC(ak);
				bool am = IsMarkedEdge(ak, j);
				// These four flags feed GetCandidateCost as g, j, n and o.
				bool an = yq.N<object, object>(ak.M, b, 908, 905);
				bool ao = IsSameLayer(ak, j);
				bool ap = j.sC(ak).u;
				wi aq;
				if (an)
				{
					aq = al.C;
				}
				else
				{
					aq = al.M;
				}
				bool ar = aq != null && !aq.A;
				// An edge with no candidates of its own is skipped only when the node also has no
				// pool entries.
				if (!ar && ab.A)
				{
					continue;
				}
				wG @as = o.d();
				ah.m(ak, @as);
				Dz at = o.u(r, @as);
				v.q(at, 1);
				y.N(at, 0);
				// This capacity-1 route to the sink at cost 100000 lets the edge pass the flow
				// without a candidate; a later check detects its use.
				Dz au = o.u(@as, u);
				v.q(au, 1);
				y.N(au, 100000);
				// av is rebuilt for each edge, so per-candidate nodes are never shared between
				// edges.
				wS av = new UM();
				if (ar)
				{
					for (wq aw = aq.B(); aw.M; )
					{
						UP ax = (UP) aw.m();
						wG ay = (wG) av.JB(KH.VXk.j(ax));
						if (ay == null)
						{
							ay = o.d();
							av.T(KH.VXk.j(ax), ay);
							z.m(ay, ax);
							Dz az = o.u(ay, u);
							// A per-candidate node has unlimited capacity to the sink, so only
							// pool entries limit how many edges share a candidate.
							v.q(az, int.MaxValue);
							double ba = xb.A(1000, 6 * (1 + ax.u), 178, 214);
							y.N(az, ba);
						}
						Dz bd = o.u(@as, ay);
						v.q(bd, 1);
						y.N(bd, xb.A(1000, GetCandidateCost(ax, an, am, ao, ap), 447, 475));
					}
				}
				if (!ab.A)
				{
					for (wU bb = ab.l(); bb.C; bb.T())
					{
						wG bc = bb.f;
						UP bg = (UP) z.m(bc);
						wG bh = (wG) av.JB(KH.VXk.j(bg));
						// An edge with its own list may link only to pool entries whose candidate
						// is also in that list.
						if (ar && bh == null)
						{
							continue;
						}
						Dz be = o.u(@as, bc);
						v.q(be, 1);
						y.N(be, xb.A(1000, GetCandidateCost(bg, an, am, ao, ap), 947, 983));
						if (bh != null && o.Bx(bh))
						{
							o.d(bh);
						}
					}
				}
			}
			wM bi = Ux.U();
			ER.K(o, r, u, v, y, bi, null);
			sbyte bk = (sbyte) ((KE) this).C;
			int bm = (int) ((KE) this).M;
			bool bs = true;
			wK bu = new wK();
			for (wD bw = b.rj(); bw.C; bw.T())
			{
				Dz bx = bw.b;
				wG by = (wG) ah.m(bx);
				if (by == null)
				{
					continue;
				}
				bool cl = yq.N<object, object>(bx.M, b, 906, 911);
				for (wD ct = by.rY(); ct.C; ct.T())
				{
					// Only the first out-edge with positive value in bi is read; the break at the
					// end of the loop ends the scan there.
					if (bi.q(ct.b) <= 0)
					{
						continue;
					}
					// An edge cost of 100000 or more, as on the bypass route, marks the whole node
					// as unresolved, so bah gets null for it.
					if (!(y.N(ct.b) < 100000))
					{
						bs = false;
						break;
					}
					UP cu = (UP) z.m(ct.b.H);
					bu.Add(cu);
					// A point and constraint are set only when the candidate avoids the opposite
					// mask, or when it is single-sided and all of this edge's candidates agree on
					// a side, or when the edge is same-layer and AcceptsSide holds.
					if (IsNotOnSide(cl, cu) || (IsSingleSide(cu) && HaveUniformSides(by, z)) || (IsSameLayer(bx, j) && AcceptsSide(cu)))
					{
						// The point is written only for a flexible candidate that has no rival on
						// the same mapped side; otherwise GetConstraint receives false.
						bool cv = cu.f && !HasConflictingCandidates(by, (DS) z, (int) cu.P((Gy) bk));
						if (cv)
						{
							double cw = cu.E((Gy) bk, (GC) bm);
							double da = cu.P((Gy) bk, (GC) bm);
							if (cl)
							{
								g.M(bx, new DV(cw, da));
							}
							else
							{
								g.U(bx, new DV(cw, da));
							}
						}
						n.Bv(bx, cl, GetConstraint(cu, cl, cv));
					}
					break;
				}
			}
			// bah holds the candidate list for the node only when no edge used the bypass; G
			// relies on this and checks the list's count against b.D.
			if (bs)
			{
				bah.m(b, bu);
			}
			else
			{
				bah.m(b, null);
			}
		}

		/// <summary>
		/// Clears bah before visiting the nodes, so G sees results only from the latest run.
		/// </summary>
		public override void e(wa b, qV g, qG j, PG n)
		{
			bah = Ux.E();
			wU o = b.OT();
			while (o.C)
			{
				AssignPortsOfNode(o.f, b, j, n);
				o.T();
			}
		}

		/// <summary>
		/// Reference test against the eight instances built by the static constructor; a Vy with
		/// equal content that is not one of them returns false.
		/// </summary>
		internal static bool tl(Vy g)
		{
			return g != null && (g == a || g == R || g == t || g == D || g == F || g == bac || g == bae || g == bad);
		}

		/// <summary>
		/// Override point for the pool lookup. Only AssignWithCandidateGraph calls it;
		/// AssignPortsOfNode reads g.BF directly.
		/// </summary>
		protected virtual DS tt(wa g)
		{
			return g.BF(UK.i);
		}

		/// <summary>
		/// Returns null when the map or the node's UK entry is absent.
		/// </summary>
		private static UK.FC GetPortCandidateSet(DS b, wG g)
		{
			if (b != null)
			{
				UK j = (UK) b.m(g);
				if (j != null)
				{
					return j.U();
				}
			}
			return null;
		}

		/// <summary>
		/// With no candidates (u == 0) and a complete stored result from the flow step, the stored
		/// candidates are spread over the four sides: the surplus on one side is filled from the
		/// flexible ones or borrowed from sides 1 and 3. An incomplete stored result assigns nothing.
		/// Otherwise the candidate graph is used when any edge has several candidates or some edges
		/// have none. If neither applies, each edge takes its first candidate.
		/// </summary>
		protected override void G(wG b, IComparer g, IComparer j, wa n, qG o, PG r)
		{
			if (b.D == 0)
			{
				return;
			}
			int u = 0;
			int v = 0;
			// u counts all candidates over the node's edges and v counts the surplus beyond one
			// per edge; e.g. lists of sizes 3, 1 and 0 give u = 4, v = 2.
			for (wD y = b.rj(); y.C; y.T())
			{
				Dz z = y.b;
				wi aa = (yq.N<object, object>(z.H, b, 285, 280) ? o.sC(z).M
					: o.sC(z).C);
				if (aa == null)
				{
					continue;
				}
				int ab = aa.C;
				u += ab;
				if ((ab > 1))
				{
					v += ab - 1;
				}
			}
			// ac holds the edges from b.rO() sorted by g, and ae holds those from b.rY() sorted by
			// j; later loops index them in these orders.
			Dz[] ac = new wL(b.rO()).d();
			DC.d(ac, g);
			wL ad = new wL(b.rY());
			ad.ae(j);
			((Dx) ad).U();
			Dz[] ae = ad.d();
			if (u == 0 && bah != null && bah.m(b) != null)
			{
				wi af = (wi) bah.m(b);
				if (af.C != b.D)
				{
					return;
				}
				wK[] ag = new wK[4];
				for (int ah = 0; ah < 4; ah++)
				{
					ag[ah] = new wK();
				}
				Dx aj = new Dx();
				for (wq ak = af.B(); ak.M; )
				{
					UP al = (UP) ak.m();
					if (IsSingleSide(al))
					{
						// C(1, 2, 1, 4, 8, 2, al) returns the group index 0 to 3 of the
						// candidate's mapped side, and this index chooses its group.
						int am = C(1, 2, 1, 4, 8, 2, al);
						ag[am].Add(al);
					}
					else
					{
						aj.Add(al);
					}
				}
				int an = ag[3].get_Count();
				int ao = ag[1].get_Count();
				// ac needs as many slots as it has edges beyond those filled by group 0. Flexible
				// candidates fill these first; after that one slot is taken from whichever of
				// groups 3 and 1 has the larger remaining count. Example: 3 slots, one in group 0,
				// two in group 3 and one in group 1 leave an = 1 and ao = 0.
				for (int ap = ac.Length - ag[0].get_Count(); ap > 0; ap--)
				{
					if (!aj.A)
					{
						ag[0].Add(aj.H());
					}
					else if (an > ao)
					{
						an--;
					}
					else
					{
						ao--;
					}
				}
				// Any flexible candidates still left join group 2.
				if (!aj.A)
				{
					ag[2].G(aj);
				}
				for (int aq = 0; aq < ag.Length; aq++)
				{
					UF.l(ag[aq], new KH.VXA(this, aq));
				}
				int ar = 0;
				// The tail of group 3 beyond an goes first into ac, then group 0, then the head of
				// group 1. The rest of group 1, group 2 and the head of group 3 go into ae.
				for (int @as = an; @as < ag[3].get_Count(); @as++)
				{
					ApplyPortCandidate(n, ac[ar++], (UP) ag[3].k(@as), false, r);
				}
				for (wq at = ag[0].B(); at.M; )
				{
					ApplyPortCandidate(n, ac[ar++], (UP) at.m(), false, r);
				}
				int au = 0;
				while (ar < ac.Length)
				{
					ApplyPortCandidate(n, ac[ar++], (UP) ag[1].k(au++), false, r);
				}
				int av = 0;
				for (int aw = au; aw < ag[1].get_Count(); aw++)
				{
					ApplyPortCandidate(n, ae[av++], (UP) ag[1].k(aw), true, r);
				}
				for (wq ax = ag[2].B(); ax.M; )
				{
					ApplyPortCandidate(n, ae[av++], (UP) ax.m(), true, r);
				}
				// The av guard stops once ae is full, so the head of group 3 never overruns ae.
				for (wq ay = ag[3].B(); ay.M && av < ae.Length; )
				{
					ApplyPortCandidate(n, ae[av++], (UP) ay.m(), true, r);
				}
				return;
			}
			// The candidate graph is used when some edge has several candidates or when the total
			// differs from the edge count.
			if (v > 0 || u != b.D)
			{
				AssignWithCandidateGraph(b, ac, ae, n, o, r);
				return;
			}
			for (int az = 0; az < ac.Length; az++)
			{
				Dz bb = ac[az];
				wK bc = (wK) o.sC(bb).M;
				if (bc != null && bc.get_Count() > 0)
				{
					ApplyPortCandidate(n, bb, (UP) bc.k(0), false, r);
				}
			}
			for (int bg = 0; bg < ae.Length; bg++)
			{
				Dz bh = ae[bg];
				wK bi = (wK) o.sC(bh).C;
				if (bi != null && bi.get_Count() > 0)
				{
					ApplyPortCandidate(n, bh, (UP) bi.k(0), true, r);
				}
			}
		}

		/// <summary>
		/// Builds candidate nodes in ad (keyed through VXk) and one node per edge in bx. It links
		/// each edge to the candidates that match its side, starts from the cheapest one, and
		/// improves that start with Anneal and ImproveBySwapping before ApplyAssignment.
		/// </summary>
		private void AssignWithCandidateGraph(wG b, Dz[] g, Dz[] j, wa n, qG o, PG r)
		{
			zaldaNia.jalsaTro.Algorithms.Graph u = new zaldaNia.jalsaTro.Algorithms.Graph();
			Dz[] v = new Dz[g.Length + j.Length];
			DK.dT.U<Array, Array>(g, 0, v, 0, g.Length, 554, 552);
			DK.dT.U<Array, Array>(j, 0, v, g.Length, j.Length, 340, 342);
			int y = GetSideMask(true);
			int z = GetSideMask(false);
			wM aa = u.OE();
			Dz[] ab = new Dz[v.Length];
			wV ac = u.OQ();
			wS ad = new UM();
			wR ae = new wK();
			wR af = new wK();
			DS ag = tt(n);
			UK ah = ag != null ? (UK) ag.m(b) : null;
			// Pool entries are added first, one node per distinct candidate, and are recorded in
			// ae as fallbacks.
			if (ah != null)
			{
				for (wq aj = ah.t; aj.M; )
				{
					UK.Fq ak = (UK.Fq) aj.m();
					if (ad.JB(KH.VXk.j(ak.y)) == null)
					{
						wG al = u.d();
						ad.T(KH.VXk.j(ak.y), al);
						ac.m(al, ak);
						af.Add(al);
						ae.Add(ak);
					}
				}
			}
			UK.FC am = GetPortCandidateSet(ag, b);
			if (am != null)
			{
				wL an = new wL(v);
				// Edges whose constraint passes tl sort first, so they get pool entries from am.G
				// before the others.
				an.ae(new KH.VXF(b, o));
				for (wD ao = an.h(); ao.C; ao.T())
				{
					Dz ap = ao.b;
					bool aq = yq.N<object, object>(ap.H, b, 546, 551);
					PF ar = o.sC(ap);
					wi @as = aq ? ar.M : ar.C;
					if (@as == null || @as.A)
					{
						continue;
					}
					int at;
					// The side comes from a known constraint through TranslateSide; without one it
					// is the side mask for the edge's flag.
					if (aq && tl(ar.l))
					{
						at = TranslateSide((sbyte) ar.l.E);
					}
					else if (!aq && tl(ar.i))
					{
						at = TranslateSide((sbyte) ar.i.E);
					}
					else
					{
						at = aq ? y : z;
					}
					UK.Fq au = am.G(ap, !aq, at);
					if (ad.JB(KH.VXk.j(au.y)) == null)
					{
						wG av = u.d();
						ad.T(KH.VXk.j(au.y), av);
						ac.m(av, au);
						af.Add(av);
						ae.Add(au);
					}
				}
			}
			for (int aw = 0; aw < v.Length; aw++)
			{
				Dz ax = v[aw];
				bool ay = yq.N<object, object>(ax.H, b, 93, 88);
				PF az = o.sC(ax);
				int bb;
				if (ay && tl(az.l))
				{
					bb = TranslateSide((sbyte) az.l.E);
				}
				else if (!ay && tl(az.i))
				{
					bb = TranslateSide((sbyte) az.i.E);
				}
				else
				{
					bb = ay ? y : z;
				}
				wi bc = ay ? az.M : az.C;
				int bg = 0;
				if (bc != null && bc.C > 0)
				{
					for (wq bh = bc.B(); bh.M; )
					{
						UP bi = (UP) bh.m();
						if (!bi.U((UO) bb))
						{
							continue;
						}
						bg++;
						if (ad.JB(KH.VXk.j(bi)) == null)
						{
							wG bk = u.d();
							ad.T(KH.VXk.j(bi), bk);
							ac.m(bk, bi);
							af.Add(bk);
						}
					}
				}
				// An edge with no matching candidate while no pool entry exists gets its own
				// candidate built from the plain mask. The node's self-loop at cost 0 becomes its
				// starting assignment.
				if (bg == 0 && ae.A)
				{
					wG bm = u.d();
					UP bs = UP.f((UO) (ay ? y : z));
					ad.T(KH.VXk.j(bs), bm);
					ac.m(bm, bs);
					af.Add(bm);
					Dz bu = u.u(bm, bm);
					aa.N(bu, 0);
					ab[aw] = bu;
				}
			}
			// VXG orders candidate nodes by group and then by position, and the index in bw
			// becomes each node's rank in ej.
			UF.l(af, new KH.VXG(this, ac));
			wG[] bw = new wG[af.C];
			((wi) af).C(bw);
			wG[] bx = new wG[v.Length];
			int[] by = new int[u.e];
			double cl = 0;
			Dz[][] ct = new Dz[v.Length][];
			for (int cu = 0; cu < v.Length; cu++)
			{
				Dz cv = v[cu];
				bool cw = yq.N<object, object>(cv.H, b, 32, 37);
				PF da = o.sC(cv);
				int db;
				if (cw && tl(da.l))
				{
					db = TranslateSide((sbyte) da.l.E);
				}
				else if (!cw && tl(da.i))
				{
					db = TranslateSide((sbyte) da.i.E);
				}
				else
				{
					db = cw ? y : z;
				}
				wG dd = u.d();
				bx[cu] = dd;
				// de tracks the cheapest candidate edge; by counts starting assignments per
				// candidate node and moves whenever a cheaper edge replaces ab[cu].
				double de = double.MaxValue;
				wi df = cw ? da.M : da.C;
				bool dg = false;
				if (df != null && df.C > 0)
				{
					for (wq dh = df.B(); dh.M; )
					{
						UP di = (UP) dh.m();
						if (!di.U((UO) db))
						{
							continue;
						}
						dg = true;
						wG dj = (wG) ad.JB(KH.VXk.j(di));
						Dz dk = u.u(dj, dd);
						double dl = di.u;
						aa.N(dk, dl);
						if (dl < de)
						{
							if (ab[cu] != null)
							{
								by[ab[cu].M.e]--;
							}
							ab[cu] = dk;
							de = dl;
							by[dj.e]++;
						}
					}
				}
				if (!dg)
				{
					for (int @do = 0; @do < ae.C; @do++)
					{
						UP dp = ((UK.Fq) ae.k(@do)).y;
						if (!dp.U((UO) db))
						{
							continue;
						}
						dg = true;
						wG dt = (wG) ad.JB(KH.VXk.j(dp));
						Dz du = u.u(dt, dd);
						double dv = dp.u;
						aa.N(du, dv);
						if (dv < de)
						{
							if (ab[cu] != null)
							{
								by[ab[cu].M.e]--;
							}
							ab[cu] = du;
							de = dv;
							by[dt.e]++;
						}
					}
					// If neither the edge's list nor the pool fits, the placeholder self-loop from
					// the earlier loop is passed to u.g with its node and dd, its cost is set to
					// 0, and its node's count is set to 1.
					if (!dg)
					{
						wG eb = ab[cu].M;
						Dz ec = ab[cu];
						u.g(ec, eb, dd);
						double ed = 0;
						aa.N(ec, ed);
						de = ed;
						by[eb.e] = 1;
					}
				}
				// ct[cu] lists every edge ending at dd, which are the choices RandomizeAssignment
				// picks from.
				ct[cu] = new Dz[dd.R];
				Dz ee = dd.S;
				for (int eg = 0; eg < ct[cu].Length; eg++)
				{
					ct[cu][eg] = ee;
					ee = ee.B;
				}
				// cl sums the cheapest per-edge costs, which is the level at which Anneal stops
				// early.
				cl += de;
			}
			wV eh = Ux.l(new object[u.y]);
			wV ei = Ux.S(new int[u.y]);
			wV ej = Ux.S(new int[u.y]);
			for (int ek = 0; ek < bw.Length; ek++)
			{
				wG em = bw[ek];
				object eq = ac.m(em);
				if (eq is UK.Fq)
				{
					UK.Fq er = (UK.Fq) eq;
					eh.m(em, er.y);
					// Pool entries take their L as capacity; other candidates get int.MaxValue, so
					// ComputeCost never charges overload on them.
					ei.q(em, er.L);
				}
				else
				{
					eh.m(em, eq);
					ei.q(em, int.MaxValue);
				}
				ej.q(bw[ek], ek);
			}
			wM es = Ux.X(new double[u.b]);
			for (wD et = u.OI(); et.C; et.T())
			{
				Dz eu = et.b;
				es.N(eu, aa.N(eu));
			}
			// Anneal and ImproveBySwapping change ab and by in place, and ApplyAssignment then
			// reads ab.
			Anneal(b, u, bx, bw, v, ab, (DS) es, by, (DS) ei, (DS) eh, (DS) ej, cl, ct);
			ImproveBySwapping(b, u, bx, bw, v, ab, (DS) es, by, (DS) ei, (DS) eh, (DS) ej);
			ApplyAssignment(b, v, ab, ac, n, r);
		}

		/// <summary>
		/// For every pair of edges with different candidates that pass both g.E checks, exchanges
		/// their assignment edges and keeps the exchange only if ComputeCost drops. After a swap
		/// the entries point at the other edge node, but only their source (.M) is read later.
		/// </summary>
		private void ImproveBySwapping(wG b, zaldaNia.jalsaTro.Algorithms.Graph g, wG[] j, wG[] n, Dz[] o, Dz[] r, DS u, int[] v, DS y, DS z, DS aa)
		{
			double ab = ComputeCost(b, j, n, o, r, u, v, y, z, aa);
			for (int ac = 0; ac < j.Length; ac++)
			{
				wG ad = j[ac];
				wG ae = r[ac].U(ad);
				for (int af = ac; af < j.Length; af++)
				{
					wG ag = j[af];
					wG ah = r[af].U(ag);
					if (ae == ah || !g.E(ae, ag) || !g.E(ah, ad))
					{
						continue;
					}
					Dz aj = r[ac];
					r[ac] = r[af];
					r[af] = aj;
					double ak = ComputeCost(b, j, n, o, r, u, v, y, z, aa);
					if (ak < ab)
					{
						ab = ak;
						// ae follows the kept swap, so later pairs compare against ac's new
						// candidate.
						ae = ah;
					}
					else
					{
						r[af] = r[ac];
						r[ac] = aj;
					}
				}
			}
		}

		/// <summary>
		/// Maps a single-bit side for orientation C. Orientation 0 keeps it, 1 maps 1→8, 2→4, 8→2
		/// and 4→1, 2 swaps 1 and 2, and the rest map 1→4, 2→8, 8→1 and 4→2. Any other input gives
		/// 255.
		/// </summary>
		private int TranslateSide(int b)
		{
			switch ((sbyte) ((KE) this).C)
			{
				case 0:
				{
					return b;
				}

				case 1:
				{
					if (b == 1)
					{
						return 8;
					}
					if (b == 2)
					{
						return 4;
					}
					if (b == 8)
					{
						return 2;
					}
					if (b == 4)
					{
						return 1;
					}
					return 255;
				}

				case 2:
				{
					if (b == 1)
					{
						return 2;
					}
					if (b == 2)
					{
						return 1;
					}
					if (b == 8)
					{
						return 8;
					}
					if (b == 4)
					{
						return 4;
					}
					return 255;
				}

				default:
				{
					if (b == 1)
					{
						return 4;
					}
					if (b == 2)
					{
						return 8;
					}
					if (b == 8)
					{
						return 1;
					}
					if (b == 4)
					{
						return 2;
					}
					return 255;
				}
			}
		}

		/// <summary>
		/// Returns one of two constants for each orientation, chosen by b. IsNotOnSide, IsFixedAt
		/// and the default sides compare against these values.
		/// </summary>
		private int GetSideMask(bool b)
		{
			if (!b)
			{
				switch ((sbyte) ((KE) this).C)
				{
					case 1:
					{
						return 215;
					}

					case 2:
					{
						return 221;
					}

					case 3:
					{
						return 219;
					}

					default:
					{
						return 222;
					}
				}
			}
			else
			{
				switch ((sbyte) ((KE) this).C)
				{
					case 1:
					{
						return 235;
					}

					case 2:
					{
						return 238;
					}

					case 3:
					{
						return 231;
					}

					default:
					{
						return 237;
					}
				}
			}
		}

		/// <summary>
		/// Repeatedly calls RandomizeAssignment and accepts or undoes each move by its cost change.
		/// af and ag hold the best state seen, which is restored at the end if the final state is
		/// worse.
		/// </summary>
		private void Anneal(wG b, zaldaNia.jalsaTro.Algorithms.Graph g, wG[] j, wG[] n, Dz[] o, Dz[] r, DS u, int[] v, DS y, DS z, DS aa, double ab, Dz[][] ac)
		{
			double ad = ComputeCost(b, j, n, o, r, u, v, y, z, aa);
			double ae = ad;
			int[] af = new int[v.Length];
			DK.dT.U<Array, Array>(v, 0, af, 0, v.Length, 190, 188);
			Dz[] ag = new Dz[r.Length];
			DK.dT.U<Array, Array>(r, 0, ag, 0, r.Length, 791, 789);
			int[] ah = new int[v.Length];
			Dz[] aj = new Dz[r.Length];
			LU ak = B ? new LU(4242L) : new LU();
			// al starts at g.V and is multiplied by 0.85 after each of at most 20 rounds. Each
			// round makes up to 20 * g.V moves, and both loops stop once the cost falls to ab.
			double al = g.V;
			for (int am = 0; am < 20 && ad > ab; am++)
			{
				bool an = true;
				for (int ao = 20 * g.V; ao > 0 && ad > ab; ao--)
				{
					double ap = ad;
					// ah and aj receive v and r only after a move was accepted or a change was
					// attempted, so an unchanged attempt keeps the earlier snapshot.
					if (an)
					{
						DK.dT.U<Array, Array>(v, 0, ah, 0, v.Length, 22, 20);
						DK.dT.U<Array, Array>(r, 0, aj, 0, r.Length, 744, 746);
					}
					an = RandomizeAssignment(j, r, ac, v, ak);
					if (!an)
					{
						continue;
					}
					ad = ComputeCost(b, j, n, o, r, u, v, y, z, aa);
					double aq = ad - ap;
					if (aq > 0)
					{
						// A rise aq is undone when ak.h() falls below 1 - bH.Oq.f(-aq / al), so
						// the chance of undoing it depends on aq relative to the current al.
						double ar = 1 - bH.Oq.f(-aq / al, 'Ϛ', 'α');
						if (ak.h() < ar)
						{
							DK.dT.U<Array, Array>(ah, 0, v, 0, v.Length, 142, 140);
							DK.dT.U<Array, Array>(aj, 0, r, 0, r.Length, 920, 922);
							ad = ap;
						}
					}
					if (ad < ae)
					{
						ae = ad;
						DK.dT.U<Array, Array>(v, 0, af, 0, v.Length, 111, 109);
						DK.dT.U<Array, Array>(r, 0, ag, 0, r.Length, 73, 75);
					}
				}
				al *= 0.85;
			}
			if (ad > ae)
			{
				ad = ae;
				DK.dT.U<Array, Array>(af, 0, v, 0, v.Length, 1013, 1015);
				Array.Copy(ag, 0, r, 0, r.Length);
			}
		}

		/// <summary>
		/// Each edge gets the candidate held on the source node of its assignment edge, unwrapped
		/// from UK.Fq when needed.
		/// </summary>
		private void ApplyAssignment(wG b, Dz[] g, Dz[] j, DS n, wa o, PG r)
		{
			for (int u = 0; u < g.Length; u++)
			{
				Dz v = g[u];
				Dz y = j[u];
				object aa = n.m(y.M);
				UP z;
				if (aa is UK.Fq)
				{
					z = ((UK.Fq) aa).y;
				}
				else
				{
					z = (UP) aa;
				}
				ApplyPortCandidate(o, v, z, yq.N<object, object>(v.M, b, 432, 437), r);
			}
		}

		private void ApplyPortCandidate(wa g, Dz j, UP n, bool o, PG r)
		{
			// A non-flexible candidate whose G equals the opposite mask is left unapplied, and so
			// is one whose G is UO.i.
			if (IsFixedAt(n, GetSideMask(!o)))
			{
				return;
			}
			if (!n.f && n.G == UO.i)
			{
				return;
			}
			r.Bv(j, o, CreateConstraint(n, o));
			// Only flexible candidates get a point, through g.M when o is true and g.U otherwise.
			if (n.f)
			{
				DV d = new DV(n.E(((KE) this).C, ((KE) this).M), n.P(((KE) this).C, ((KE) this).M));
				if (o)
				{
					g.M(j, d);
				}
				else
				{
					g.U(j, d);
				}
			}
		}

		/// <summary>
		/// Index 1, 2 and 3 give Vt.N, Vt.w and Vt.R, and 0 gives Vt.O. The argument sets differ by
		/// flag, so the same candidate can map to a different Vt.
		/// </summary>
		private Vy CreateConstraint(UP b, bool g)
		{
			int j = (g) ? C(1, 2, 1, 8, 4, 2, b) : C(1, 1, 2, 8, 4, 1, b);
			switch (j)
			{
				case 1:
				{
					return Vy.Q(Vt.N, b.f);
				}

				case 2:
				{
					return Vy.Q(Vt.w, b.f);
				}

				case 3:
				{
					return Vy.Q(Vt.R, b.f);
				}

				default:
				{
					return Vy.Q(Vt.O, b.f);
				}
			}
		}

		/// <summary>
		/// Uses the same index mapping as CreateConstraint but returns the shared instances; j
		/// picks the ones built with true.
		/// </summary>
		private Vy GetConstraint(UP b, bool g, bool j)
		{
			int r = (g) ? C(1, 2, 1, 8, 4, 2, b) : C(1, 1, 2, 8, 4, 1, b);
			switch (r)
			{
				case 1:
				{
					return j ? bae : bad;
				}

				case 2:
				{
					return j ? t : D;
				}

				case 3:
				{
					return j ? F : bac;
				}

				default:
				{
					return j ? a : R;
				}
			}
		}

		/// <summary>
		/// Gives each edge that has more than one choice a random choice, updates the per-node
		/// counts in n when the choice changes, and reports whether anything changed.
		/// </summary>
		private static bool RandomizeAssignment(wG[] b, Dz[] g, Dz[][] j, int[] n, LU o)
		{
			bool r = false;
			for (int u = 0; u < b.Length; u++)
			{
				int v = j[u].Length;
				if (v <= 1)
				{
					continue;
				}
				int y = o.yy(v);
				Dz z = j[u][y];
				Dz aa = g[u];
				if (aa != z)
				{
					r = true;
					n[aa.M.e]--;
					g[u] = z;
					n[z.M.e]++;
				}
			}
			return r;
		}

		/// <summary>
		/// The cost is the sum of the assigned edge costs, plus baf for each out-of-order pair,
		/// plus s for each unit a candidate node holds beyond its capacity in v.
		/// </summary>
		private double ComputeCost(wG b, wG[] g, wG[] j, Dz[] n, Dz[] o, DS r, int[] u, DS v, DS y, DS z)
		{
			int aa = GetSideMask(true);
			int ab = GetSideMask(false);
			double ac = 0;
			for (int ad = 0; ad < g.Length; ad++)
			{
				Dz ae = o[ad];
				ac += r.N(ae);
				bool af = n[ad].H == b;
				UP ag = (UP) y.m(ae.M);
				// Pairs are counted only when the earlier candidate is not fixed at the first mask
				// and the later one is not fixed at the second.
				if (IsFixedAt(ag, aa))
				{
					continue;
				}
				int ah = 0;
				for (int aj = ad + 1; aj < g.Length; aj++)
				{
					bool ak = n[aj].H == b;
					UP al = (UP) y.m(o[aj].M);
					if (IsFixedAt(al, ab))
					{
						continue;
					}
					// am compares the two ranks; whether a positive or negative result counts as a
					// crossing depends on which edges end at b and on their UO.w bits.
					int am = DC.X(z.q(ae.M), z.q(o[aj].M));
					if (af && !ak)
					{
						if (ag.U(UO.w) ? am < 0 : am > 0)
						{
							ah++;
						}
					}
					else if (af || ak)
					{
						if (ag.U(UO.w) == al.U(UO.w) ? am > 0 : am < 0)
						{
							ah++;
						}
					}
					else if (am > 0)
					{
						ah++;
					}
				}
				ac += baf * ah;
			}
			for (int ap = 0; ap < j.Length; ap++)
			{
				wG aq = j[ap];
				int ar = u[aq.e] - v.q(aq);
				if (ar > 0)
				{
					ac += ar * s;
				}
			}
			return ac;
		}

		private static bool IsFixedAt(UP b, int g)
		{
			return !b.f && (int) b.G == g;
		}

		/// <summary>
		/// Maps the candidate's mapped side and b each to an index 0 to 3: the codes 16, 32, 64,
		/// 128 and 255 first become g, j, o, n and r, then 4→1, 2→2, 8→3 and anything else → 0. It
		/// returns the difference modulo 4; e.g. side 8 with b = 1 gives 3 - 0 = 3.
		/// </summary>
		internal int C(int b, int g, int j, int n, int o, int r, UP u)
		{
			int y = (int) u.P(((KE) this).C);
			switch (y)
			{
				case 16:
				{
					y = g;
					break;
				}

				case 32:
				{
					y = j;
					break;
				}

				case 64:
				{
					y = o;
					break;
				}

				case 128:
				{
					y = n;
					break;
				}

				case 255:
				{
					y = r;
					break;
				}
			}
			int v;
			switch (y)
			{
				case 4:
				{
					v = 1;
					break;
				}

				case 2:
				{
					v = 2;
					break;
				}

				case 8:
				{
					v = 3;
					break;
				}

				default:
				{
					v = 0;
					break;
				}
			}
			int aa = b;
			switch (aa)
			{
				case 16:
				{
					aa = g;
					break;
				}

				case 32:
				{
					aa = j;
					break;
				}

				case 64:
				{
					aa = o;
					break;
				}

				case 128:
				{
					aa = n;
					break;
				}

				case 255:
				{
					aa = r;
					break;
				}
			}
			int z;
			switch (aa)
			{
				case 4:
				{
					z = 1;
					break;
				}

				case 2:
				{
					z = 2;
					break;
				}

				case 8:
				{
					z = 3;
					break;
				}

				default:
				{
					z = 0;
					break;
				}
			}
			if (v < z)
			{
				v += 4;
			}
			return v - z;
		}

		#region Nested type: VXA

		internal partial class VXA : IComparer
		{
			/// <summary>
			/// M chooses the sort key: 0 sorts by E ascending, 1 by P ascending, 3 by P descending,
			/// and any other value by E descending, all under Q's orientation.
			/// </summary>
			internal VXA(KH b, int g)
			{
				Q = b;
				M = g;
			}

			public virtual int Compare(object b, object g)
			{
				return this.l((UP) b, (UP) g, M);
			}

			internal virtual int l(UP b, UP g, int j)
			{
				if ((object) b == (object) g)
				{
					return 0;
				}
				// When either candidate is not flexible, flexible ones come first and two
				// non-flexible ones tie.
				if (!b.f || !g.f)
				{
					if (b.f)
					{
						return -1;
					}
					if (g.f)
					{
						return 1;
					}
					return 0;
				}
				sbyte n = (sbyte) ((KE) Q).C;
				int o = (int) ((KE) Q).M;
				switch (j)
				{
					case 0:
					{
						return DC.k(b.E((Gy) n, (GC) o), g.E((Gy) n, (GC) o));
					}

					case 1:
					{
						return DC.k(b.P((Gy) n, (GC) o), g.P((Gy) n, (GC) o));
					}

					case 3:
					{
						return DC.k(g.P((Gy) n, (GC) o), b.P((Gy) n, (GC) o));
					}

					default:
					{
						return DC.k(g.E((Gy) n, (GC) o), b.E((Gy) n, (GC) o));
					}
				}
			}
		}

		#endregion

		#region Nested type: VXG

		internal sealed partial class VXG : VXA
		{
			/// <summary>
			/// Compares graph nodes through the candidates mapped in G, first by group index and
			/// then with l using that group index; the base's M of 0 is never used here.
			/// </summary>
			internal VXG(KH b, DS g) : base(b, 0)
			{
				t = b;
				G = g;
			}

			private UP GetCandidate(wG b)
			{
				object j = G.m(b);
				if (j is UK.Fq)
				{
					return ((UK.Fq) j).y;
				}
				else
				{
					return (UP) j;
				}
			}

			public override int Compare(object b, object g)
			{
				UP j = GetCandidate((wG) b);
				UP n = GetCandidate((wG) g);
				if (j != n)
				{
					int o;
					int r;
					if ((o = t.C(1, 2, 1, 4, 8, 2, j)) == (r =
						t.C(1, 2, 1, 4, 8, 2, n)))
					{
						return this.l(j, n, o);
					}
					else
					{
						return DC.X(o, r);
					}
				}
				else
				{
					return 0;
				}
			}
		}

		#endregion

		#region Nested type: VXk

		internal sealed partial class VXk
		{
			/// <summary>
			/// Wraps a candidate as a key that compares by reference to the candidate, so a new
			/// wrapper made by j finds entries stored under an earlier wrapper of the same
			/// candidate.
			/// </summary>
			private VXk(UP g)
			{
				b = g;
			}

			public override bool Equals(object g)
			{
				if ((object) this == g)
				{
					return true;
				}
				// Wrappers are equal only when both the DVP.u and La.x results match and they hold
				// the same candidate object.
				if (g == null || ((object) DVP.u<object>(this, 409, 'ƻ') != (object) La.x<object>(g, 488, 476)))
				{
					return false;
				}
				return (object) b == (object) ((VXk) g).b;
			}

			public override int GetHashCode()
			{
				return xx.k<object>(b, 680, 675);
			}

			internal static VXk j(UP g)
			{
				return new VXk(g);
			}
		}

		#endregion

		#region Nested type: VXF

		private sealed partial class VXF : IComparer
		{
			/// <summary>
			/// Orders edges so that those whose relevant constraint passes tl come before those
			/// whose constraint does not; all others tie.
			/// </summary>
			internal VXF(wG b, qG g)
			{
				f = b;
				w = g;
			}

			public int Compare(object b, object g)
			{
				var j = (Dz) b;
				PF n = w.sC(j);
				Vy o;
				if (yq.N<object, object>(j.M, f, 781, 776))
				{
					o = n.i;
				}
				else
				{
					o = n.l;
				}
				bool v = KH.tl(o);
				var r = (Dz) g;
				PF u = w.sC(r);
				Vy z;
				if (yq.N<object, object>(r.M, f, 577, 580))
				{
					z = u.i;
				}
				else
				{
					z = u.l;
				}
				if (v)
				{
					if (KH.tl(z))
					{
						return 0;
					}
					else
					{
						return -1;
					}
				}
				else
				{
					if (KH.tl(z))
					{
						return 1;
					}
					else
					{
						return 0;
					}
				}
			}
		}

		#endregion
	}
}
