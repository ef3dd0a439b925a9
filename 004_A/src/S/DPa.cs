/*
 * Builds a region from x, y, w, h and an orientation flag passed to the uy base, and records the
 * path segments that cross it. Segments live in crn, kept sorted by crp in ascending order and
 * clipped to the region. A inserts into crn, and the Oe, Rp, b and a(Dz) overloads find, remove,
 * replace or move entries without breaking that order. A second sorted list, cro, receives copies
 * of segments from a(Nri) and is queried by Rp(double, double, Dz). S holds two NrF lists: index 0
 * for a true flag and index 1 for false.
 */
using DLI;
using DLP;

namespace S
{
	using IDictionary = System.Collections.IDictionary;

    internal sealed class DPa:uy
	{
		private bool m_marked;
		/// <summary>
		/// H clears cro only when this flag is true, and a(Nri) sets it when it creates cro.
		/// </summary>
		private bool m_ownsList;

		/// <summary>
		/// While this is -1, Oe(Db, Db) counts distinct coordinates by walking crn instead of
		/// returning a stored value.
		/// </summary>
		private int m_count;

		/// <summary>
		/// Gives S two slots; each stays null until Rp(double, double, bool) fills it.
		/// </summary>
		public DPa(double _x, double _y, double _w, double _h, bool _h2v):base(_x,_y,_w,_h,_h2v)
		{
			m_count = -1;
			this.S = new DX[2];
		}

		/// <summary>
		/// Segment record holding path n, position crp and the interval H..v. Only crp changes
		/// after construction, through Q.
		/// </summary>
		internal sealed class Nri
		{
			public readonly Dz n;
			public double crp;
			public readonly double H;
			public readonly double v;
			public DH D;

			internal Nri(Dz pPath, double pCoord, double pStart, double pEnd)
			{
				this.n = pPath;
				this.crp = pCoord;
				// The ends are ordered so that H <= v. For example, start 7 and end 3 give H = 3
				// and v = 7.
				double tmp = (pStart < pEnd) ? pEnd : pStart;
				H = (pStart > pEnd) ? pEnd : pStart;
				v = tmp;
			}

			internal void Q(double pNewValue)
			{
				crp = pNewValue;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public DH a()
			{
				return D;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(DH pRoute)
			{
				D = pRoute;
			}

			public override string ToString()
			{
				return "[e=" + n + "; coord=" + crp + "; from=" + H + "; to=" + v + "]";
			}
		}

		/// <summary>
		/// Coordinates outside z()..q() are dropped without error, and the kept interval is clipped
		/// to u()..w().
		/// </summary>
		public void A(Dz pPath, double c_coord_2d, double pS, double pE)
		{
			if (c_coord_2d < z())
			{
				return;
			}
			if (c_coord_2d > q())
			{
				return;
			}

			// The ends are ordered first so that u() clips the smaller end and w() the larger. For
			// example, pS 9 and pE 2 with u() = 4 become 4..9 when w() >= 9.
			double tmp = (pS > pE) ? pE : pS;
			pE = (pS < pE) ? pE : pS;
			pS = tmp;
			if (pS < u())
			{
				pS = u();
			}

			if (pE > w())
			{
				pE = w();
			}

			Nri e_p;

			// The first segment creates the list, so no search for a position is needed.
			if (crn == null)
			{
				crn = new DX();
				e_p = new Nri(pPath, c_coord_2d, pS, pE);
				crn.Add(e_p);
			}
			else
			{
				Dn x;
				for (x = crn.L; x != null; x = crn.P(x))
				{
                    double temp_coord = ((Nri)x.a).crp;
					if (temp_coord >= c_coord_2d)
					{
						// At an equal crp, a second segment of the same path is ignored. Other
						// paths are stepped past, so the new entry lands after every entry already
						// at that coordinate.
						if (temp_coord == c_coord_2d)
						{
                            Dz _pPath = ((Nri)x.a).n;
							if (_pPath == pPath)
							{
								return;
							}
							else
							{
								continue;
							}
						}

						// insert before 'x'
						e_p = new Nri(pPath, c_coord_2d, pS, pE);
						crn.L(e_p, x);
						return;
					}
				}

				// append 

				e_p = new Nri(pPath, c_coord_2d, pS, pE);
				// Reached when no stored crp is greater than c_coord_2d, and no equal one belongs
				// to pPath.
				crn.Add(e_p);
			}

		}

		public void J()
		{
			{
				if (crn == null) return;
				DLI.NXS.R(59,'-').WriteLine("rp = " + this);

				Df c;
				for (c = crn.H(); c.L; c.h())
				{
                    DqG.d<string, System.IO.TextWriter>(DLI.NXS.R(264, 'Ğ'), "  reg seg = " + (DPa.Nri)c.N, 'Ǔ', 488);
				}
			}

		}

		/// <summary>
		/// Returns null while crn has not been created.
		/// </summary>
		public Df B()
		{
			if (crn != null)
			{
				return crn.H();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Removes only the first segment at c_coord_2d whose start equals u() (flag true) or whose
		/// end equals w() (flag false). The path is not checked.
		/// </summary>
		public void Oe(double c_coord_2d, bool o2_h2v)
		{
			if (crn == null) return;
			double ppStart = u();
			double e_end = w();
			for (Df c = crn.H(); c.L; c.h())
			{
				Nri e_p = (Nri)c.N;
				bool c_equal = o2_h2v ? (e_p.H == ppStart) : (e_p.v == e_end);

				if (c_coord_2d == e_p.crp && c_equal)
				{
					crn.RemoveAt(c);
					break;
				}
			}
		}

		/// <summary>
		/// Works like Oe(double, bool), but the segment must also belong to pPath.
		/// </summary>
		public void Rp(Dz pPath, double c_coord, bool o2_h2v)
		{
			if (crn == null) return;
			double pStart = u();
			double e_end = w();

			for (Df x_iter = crn.H(); x_iter.L; x_iter.h())
			{
				Nri e_p = (Nri)x_iter.N;
				bool c_equal = (o2_h2v ? e_p.H == pStart : e_p.v == e_end);
				if (c_equal && pPath == e_p.n && c_coord == e_p.crp)
				{
					crn.RemoveAt(x_iter);
					break;
				}
			}
        }

		/// <summary>
		/// Compares by reference. After RemoveAt the loop continues without calling h(), and later
		/// entries are only stepped through, so at most one node is removed.
		/// </summary>
		public void b(Nri pReg)
		{
			if (crn == null) return;
			bool x_del = false;
			for (Df x_iter = crn.H(); x_iter.L;)
			{
				if (!x_del)
				{
					Nri e_p = (Nri)x_iter.N;
					if (e_p == pReg)
					{
						crn.RemoveAt(x_iter);
						x_del = true;
						continue;
					}
				}
				x_iter.h();
			}
		}

		/// <summary>
		/// Returns the first segment of pPath whose start equals u() (flag true) or whose end
		/// equals w() (flag false), or null if there is none.
		/// </summary>
		public Nri Oe(Dz pPath, bool o2_h2v)
		{
			if (crn == null) return null;
			Nri e_r = null;
			double pStart = u();
			double e_end = w();

			bool x_del = false;
			for (Df x_iter = crn.H(); x_iter.L;)
			{
				Nri e_p = (Nri)x_iter.N;
				bool c_equal = (o2_h2v ? e_p.H == pStart : e_p.v == e_end);
				if (c_equal)
				{
					if (pPath == e_p.n)
					{
						e_r = e_p;
						x_del = true;
					}
					else
					{
                        x_iter.h();
                        continue;
					}
				}
                else
                {
                    x_iter.h();
                    continue;
                }
				break;
			}

			return e_r;
		}

		/// <summary>
		/// Walks the whole list and overwrites the result on each match, so it returns the last
		/// segment of pPath in crn order, which by the sort order has the highest crp.
		/// </summary>
		public Nri a(Dz pPath)
		{
			if (crn == null) return null;
			Nri e_r = null;
			double pStart = u();
			double e_end = w();

			for (Df x_iter = crn.H(); x_iter.L;)
			{
				Nri e_p = (Nri)x_iter.N;
                if (pPath == e_p.n) {
                    e_r = e_p;
                    x_iter.h();
                    continue;
                }
                x_iter.h();
            }

			return e_r;
		}

		/// <summary>
		/// Replaces pReg in place with a new Nri of the same path and crp. Its interval is spanned
		/// by pFrom and pTo on S when wg is false, or on J when wg is true, and clipped to
		/// u()..w(). Order stays valid because crp does not change.
		/// </summary>
		public void Rp(Nri pReg, DR pFrom, DR pTo)
		{
			if (crn == null) return;
			double pStart;
			double e_end;

			if (!wg)
			{
				pStart = (pFrom.S > pTo.S) ? pTo.S : pFrom.S;
				e_end = (pFrom.S < pTo.S) ? pTo.S : pFrom.S;
			}
			else
			{
				pStart = (pFrom.J > pTo.J) ? pTo.J : pFrom.J;
				e_end = (pFrom.J < pTo.J) ? pTo.J : pFrom.J;
			}
			pStart = (pStart > u()) ? pStart : u();
			e_end = (e_end < w()) ? e_end : w();
			Nri e_p = new Nri(pReg.n, pReg.crp, pStart, e_end);
			bool x_done = false;
			for (Dn x = crn.L; x != null; x = crn.P(x))
            {
                if (x.a == pReg)
                {
                    // replace this
                    x.a = e_p;
                    x_done = true;
                    break;
                }
			}
		}

		/// <summary>
		/// Moves pSgmt to pCoord while keeping crn sorted. A coordinate outside z()..q(), or equal
		/// to the current crp, changes nothing.
		/// </summary>
		public void Oe(Nri pSgmt, double pCoord)
		{
			if (crn == null) return;
			if (pCoord < z())
			{
				return;
			}
			if (pCoord > q())
			{
				return;
			}
			if (pCoord == pSgmt.crp)
			{
				return;
			}

			bool x_done = false;
			Dn x;
			// Moving down, the new slot lies before the old node. So pSgmt is inserted first, and
			// the scan goes on from x to remove the old node, which briefly leaves the same object
			// in the list twice. If another entry of the same path already sits at pCoord, nothing
			// is inserted and pSgmt is only removed.
			if (pCoord < pSgmt.crp)
			{
				// insert at the new position first, then drop the old entry behind it
				for (x = crn.L; x != null && !x_done;)
				{
					double c_coord_2d = ((Nri)x.a).crp;

					if (c_coord_2d < pCoord)
					{
						x = crn.P(x);
						continue;
					}

					if (c_coord_2d == pCoord)
					{
						Dz _pPath = ((Nri)x.a).n;
						if (_pPath == pSgmt.n)
						{
							x_done = true;
						}
						else
						{
							x = crn.P(x);
						}
						continue;
					}

					// insert before 'x'
					pSgmt.Q(pCoord);
					crn.L(pSgmt, x);
					x_done = true;
				}

				// The old entry lies behind the insertion point and is removed there.
				x_done = false;
				while (x != null && !x_done)
				{
					if ((Nri)x.a == pSgmt)
					{
						crn.C(x);
						x_done = true;
					}
					else
					{
						x = crn.P(x);
					}
				}
			}
			else
			{
				// remove the entry first, then insert it at the new position
				for (x = crn.L; x != null && !x_done;)
				{
					if ((Nri)x.a == pSgmt)
					{
						crn.C(x);
						x_done = true;
					}
					else
					{
						x = crn.P(x);
					}
				}

				// Moving up, the search resumes from the removed node, because every entry before
				// it has a crp below pCoord.
				x_done = false;
				while (x != null && !x_done)
				{
					double c_coord_2d = ((Nri)x.a).crp;

					if (c_coord_2d < pCoord)
					{
						x = crn.P(x);
						continue;
					}

					if (c_coord_2d == pCoord)
					{
						Dz _pPath = ((Nri)x.a).n;
						if (_pPath == pSgmt.n)
						{
							x_done = true;
						}
						else
						{
							x = crn.P(x);
						}
						continue;
					}

					// insert before 'x'
					pSgmt.Q(pCoord);
					crn.L(pSgmt, x);
					x_done = true;
				}

				// No larger crp was found, so pSgmt is appended. When an entry of the same path
				// already sits at pCoord, pSgmt stays out of the list.
				if (!x_done)
				{
					// append 
					pSgmt.Q(pCoord);
					crn.Add(pSgmt);
				}
			}
		}

		/// <summary>
		/// Returns NaN when crn is missing or crn.E holds, and otherwise the crp of crn.Q; f does
		/// the same with crn.a.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			if (crn == null || crn.E)
			{
				return double.NaN;
			}
			return ((Nri)crn.Q).crp;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			if (crn == null || crn.E)
			{
				return double.NaN;
			}
			return ((Nri)crn.a).crp;
		}

		/// <summary>
		/// Pairs a coordinate h with a length N. The fields x and S are not set by this
		/// constructor.
		/// </summary>
		internal sealed class NrF
		{
			public double h;
			public double N;

			public eP x;
			public bool S;

			internal NrF(double pCoords, double pLength)
			{
				this.h = pCoords;
				this.N = pLength;
			}

			public override string ToString()
			{
				return "c=" + h + "/l=" + N;
			}
		}

		/// <summary>
		/// A true flag selects S[0] and false selects S[1]. A list that was never created counts as
		/// 0.
		/// </summary>
		public int d(bool o2_h2v)
		{
            int x_idx;
            if (o2_h2v)
            {
                x_idx = 0;
            }
            else
            {
                x_idx = 1;
            }
			if (this.S[x_idx] == null)
			{
				return 0;
			}
			else
			{
				return this.S[x_idx].c;
			}
		}

		/// <summary>
		/// Creates the selected list on first use, then appends a new NrF and returns it.
		/// </summary>
		public NrF Rp(double pCoords, double pLength, bool o2_h2v)
		{
            int x_idx;
            if (o2_h2v)
            {
                x_idx = 0;
            }
            else
            {
                x_idx = 1;
            }
            if (this.S[x_idx] == null)
            {
                this.S[x_idx] = new DX();
            }
			NrF e_p = new NrF(pCoords, pLength);
			this.S[x_idx].Add(e_p);
			return e_p;
		}

		/// <summary>
		/// Removes, from each of the two lists, at most the first NrF whose h exactly equals
		/// pValue.
		/// </summary>
		public void a(double pValue)
		{
			for (int idx = 0;idx < 2;idx++)
			{

				if (this.S[idx] == null)
				{
					continue;
				}

				for (Df x_iter = this.S[idx].H();x_iter.L;x_iter.h())
				{
					NrF e_ppe = (NrF) x_iter.N;
					if (pValue == e_ppe.h)
					{
						this.S[idx].RemoveAt(x_iter);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns null while nothing has been added for that flag.
		/// </summary>
		public DX c(bool o2_h2v)
		{
            int x_idx;
            if (o2_h2v)
            {
                x_idx = 0;
            }
            else
            {
                x_idx = 1;
            }
            return this.S[x_idx];
		}

		public void a(bool o2_h2v)
		{
            {
                DqG.d<string, System.IO.TextWriter>(DLI.NXS.R(594, 'Ʉ'), "____DEBUG_printEstCoordsSpaceInfos()", 'Ŏ', 373);
                int x_idx;
                if (o2_h2v)
                {
                    x_idx = 0;
                }
                else
                {
                    x_idx = 1;
                }
                if (this.S[x_idx] == null)
                {
                    DqG.d<string, System.IO.TextWriter>(DLI.NXS.R(587, 'ɝ'), "  no estimated coords[" + x_idx + "] available", 'ƃ', 440);
                    return;
                }
                DLI.NXS.R(843,'͝').WriteLine("  estimated coords[" + x_idx + "] = " + this.S[x_idx]);
            }

		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool d()
		{
			return this.m_marked;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(bool pX)
		{
			this.m_marked = pX;
		}

		/// <summary>
		/// Empties the list but keeps the object, so d(bool) then returns 0.
		/// </summary>
		public void b(bool o2_h2v)
		{
            int x_idx;
            if (o2_h2v)
            {
                x_idx = 0;
            }
            else
            {
                x_idx = 1;
            }
            if (this.S[x_idx] == null)
            {
                return;
            }
            this.S[x_idx].Clear();
		}

		/// <summary>
		/// Adds a copy of pReg to cro, in the same sorted order that A uses. The copy is added only
		/// when crp lies in u()..w() and H..v overlaps z()..q() by more than a touching end. With
		/// z() = 0 and q() = 10, v = 0 or H = 10 is rejected. The copy's ends come from PR.x(z(),
		/// H) and DXH.S(q(), v).
		/// </summary>
		public void a(Nri pReg)
        {
            if (pReg.crp < u())
            {
                return;
            }
            if (pReg.crp > w())
            {
                return;
            }
            if (pReg.v <= z())
            {
                return;
            }
            if (pReg.H >= q())
            {
                return;
            }

            double pStart = PR.x(z(), pReg.H, 47, 73);
            double e_end = DXH.S(q(), pReg.v, 'ʘ', 669);

            // Creating cro here sets m_ownsList, which lets H clear the list later.
            if (cro == null)
            {
                cro = new DX();
                Nri e_p = new Nri(pReg.n,pReg.crp,pStart,e_end);
                cro.Add(e_p);
                this.m_ownsList = true;
            }
            else
            {
                Nri e_p;
                for (Dn x = cro.L;x != null;x = cro.P(x))
                {
                    double e_a = ((Nri)x.a).crp;
                    if (e_a >= pReg.crp)
                    {
                        if (e_a == pReg.crp)
                        {
                            Dz _pPath = ((Nri)x.a).n;
                            if (_pPath == pReg.n)
                            {
                                return;
                            }
                            continue;
                        }

                        // insert before 'x'
                        e_p = new Nri(pReg.n, pReg.crp, pStart, e_end);
                        cro.L(e_p, x);
                        return;
                    }
                }

                // append 
                e_p = new Nri(pReg.n, pReg.crp, pStart, e_end);
                cro.Add(e_p);
            }
		}

		/// <summary>
		/// Tells whether cro holds a segment of another path at crp == pTo whose interval contains
		/// pFrom, ends included. The scan stops once crp passes pTo. For example, an entry at crp
		/// 10 spanning 0..5 gives true for pFrom 5 and false for pFrom 6.
		/// </summary>
		public bool Rp(double pFrom, double pTo, Dz pPath)
		{
			if (cro == null)
			{
				return false;
			}
			bool x_found = false;
			bool x_result = false;
			for (Df x_iter = cro.H(); x_iter.L;)
			{
				if (x_found)
				{
					break;
				}
				Nri e_p = (Nri) x_iter.N;
				if (e_p.crp == pTo && e_p.n != pPath)
				{
					if (pFrom >= e_p.H && pFrom <= e_p.v)
					{
						x_found = true;
						x_result = true;
					}
				}
				else if (e_p.crp > pTo)
				{
					x_found = true;
				}

				x_iter.h();
			}

			return x_result;
		}


		/// <summary>
		/// Leaves cro untouched unless a(Nri) created it on this instance.
		/// </summary>
		public void H()
		{
			if (cro != null)
			{
				if (this.m_ownsList)
				{
					cro.Clear();
				}
			}
		}

		/// <summary>
		/// Counts the distinct coordinates by relying on the sort order.
		/// For example, coordinates 1, 1, 3 give 2. The start value z() - 1 makes the first entry
		/// count, since A only stores coordinates &gt;= z().
		/// </summary>
		public int Oe(Db pStart, Db pEnd)
		{
			if (crn == null) return 0;
			if (m_count == -1)
			{
				int x_cnt = 0;
				double c_coord_2d = z() - 1d;
				for (Df x_iter = crn.H(); x_iter.L; x_iter.h())
				{
					Nri e_p = (Nri)x_iter.N;
					if (e_p.crp > c_coord_2d)
					{
						x_cnt++;
						c_coord_2d = e_p.crp;
					}
				}

				return x_cnt;
			}
			else
			{
				return m_count;
			}
		}
	}

}
