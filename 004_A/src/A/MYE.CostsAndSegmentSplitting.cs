/*
 * Sets edge values in the graph AE through ZS and moves per-cell data from one cell to another
 * when cells are split. P(MBE), K() and R() test each cell either against VE by its H() or, when
 * NE is set, by the count from S(start, end). Edges of failing cells get W and, if FP is set,
 * their nodes are flagged in HS; R later sets a flagged node's edges back to 1 and clears the flag
 * once it passes. The edge-list S overloads sort edges into four groups around a node, give the
 * nearest edge in each group the lower cost, then add extras from BL. The rest copy TPC lists, UKC
 * entries and graph edges from a source cell to a target, collapse interval arrays, and shrink and
 * split the neighbours of a grown cell.
 */
using System;

namespace A
{
	public partial class MYE : JG
	{
		/// <summary>
		/// Returns true only when no cell in the list is blocked. Blocking a cell sets every edge
		/// of its QS node to W and, with FP, flags the node in HS.
		/// </summary>
		private bool P(MBE cells)
		{
			// When cells.G is set the method returns false at once and changes no edge.
			if (cells.G)
			{
				return false;
			}
			bool result = true;
			if (!NE)
			{
				// Only cells with H() below 2*VE are tested. With VE = 3 the limit is 6. H = 3.5
				// is under VE + 1 and is always blocked, H = 5 is blocked only when S(cells, 6,
				// index) returns false, and H = 6 is skipped.
				double limit = 2 * VE;
				for (int index = 0; index < cells.Count; index++)
				{
					JKC cell = (JKC) cells.PE(index);
					if (cell == null)
					{
						continue;
					}
					KSE node = (KSE) QS.Q(cell);
					if (!(cell.H() < limit))
					{
						continue;
					}
					if (cell.H() < VE + 1 || !this.S(cells, limit, index))
					{
						YBE edges = node.ME();
						while (edges.O)
						{
							ZS.O(edges.PE, W);
							edges.G();
						}
						if (FP)
						{
							HS.U(node, true);
						}
						result = false;
					}
				}
			}
			else
			{
				JU cursor = cells.JE();
				while (cursor.O)
				{
					JKC cell = (JKC) cursor.SE;
					if (cell != null)
					{
						KSE node = (KSE) QS.Q(cell);
						// In the NE branch width does not matter: a cell is blocked when the count
						// from S over its W() to BE() span is below one.
						int count = this.S(cell.W(), cell.BE());
						if (count < 1)
						{
							YBE edges = node.ME();
							while (edges.O)
							{
								ZS.O(edges.PE, W);
								edges.G();
							}
							if (FP)
							{
								HS.U(node, true);
							}
							result = false;
						}
					}
					// The cursor is advanced outside the null check, so null entries are skipped
					// without stalling the loop.
					cursor.G();
				}
			}
			return result;
		}
		
		/// <summary>
		/// Walks every edge of AE after ZS.VE(1) and gives W to any edge with a failing endpoint.
		/// The source is tested first, so when both ends fail only the source node is flagged in
		/// HS.
		/// </summary>
		private void K()
		{
			ZS.VE(1);
			if (NE)
			{
				YBE edges = AE.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					JKC source = (JKC) this.MS.Q(edge.O);
					JKC target = (JKC) this.MS.Q(edge.G);
					int sourceCount = this.S(source.W(), source.BE());
					int targetCount = this.S(target.W(), target.BE());
					if (sourceCount < 1)
					{
						ZS.O(edge, W);
						if (FP)
						{
							HS.U(edge.O, true);
						}
					}
					else if (targetCount < 1)
					{
						ZS.O(edge, W);
						if (FP)
						{
							HS.U(edge.G, true);
						}
					}
					edges.G();
				}
			}
			else
			{
				// The limit here is VE + 1, not the 2 * VE used in P(MBE). With VE = 3, an
				// endpoint with H = 3.9 fails unless its K is set.
				double limit = VE + 1;
				YBE all = AE.ZS();
				while (all.O)
				{
					ABE edge = all.PE;
					JKC source = (JKC) this.MS.Q(edge.O);
					JKC target = (JKC) this.MS.Q(edge.G);
					if (source.H() < limit && !source.K)
					{
						ZS.O(edge, W);
						if (FP)
						{
							HS.U(edge.O, true);
						}
					}
					else if (target.H() < limit && !target.K)
					{
						ZS.O(edge, W);
						if (FP)
						{
							HS.U(edge.G, true);
						}
					}
					all.G();
				}
			}
		}
		
		/// <summary>
		/// Undoes K() and P(MBE) for nodes flagged in HS. A flagged node that now passes the same
		/// test K() uses has every incident edge set to 1 and its flag cleared; unflagged nodes are
		/// never touched.
		/// </summary>
		private void R()
		{
			if (NE)
			{
				REE nodes = AE.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					if (HS.M(node))
					{
						JKC cell = (JKC) this.MS.Q(node);
						int count = this.S(cell.W(), cell.BE());
						// With NE set, a count of at least one from S over the cell's span is the
						// passing condition, the mirror of the count < 1 test that blocked it.
						if (count >= 1)
						{
							YBE edges = node.ME();
							while (edges.O)
							{
								ABE edge = edges.PE;
								ZS.O(edge, 1);
								edges.G();
							}
							HS.U(node, false);
						}
					}
					nodes.G();
				}
			}
			else
			{
				double limit = VE + 1;
				REE all = AE.IS();
				while (all.O)
				{
					KSE node = all.RE;
					if (HS.M(node))
					{
						JKC cell = (JKC) this.MS.Q(node);
						// In this branch a node is restored when its cell is wide enough or when K
						// is set.
						if (!(cell.H() < limit) || cell.K)
						{
							YBE edges = node.ME();
							while (edges.O)
							{
								ABE edge = edges.PE;
								ZS.O(edge, 1);
								edges.G();
							}
							HS.U(node, false);
						}
					}
					all.G();
				}
			}
		}
		
		/// <summary>
		/// Gives each edge in the list a cost by where the cell at its far end (seen from opposite)
		/// lies relative to node's position from SE.WC. In each of four groups the nearest edge
		/// gets baseCost and the others baseCost + extraCost. Nodes passing YSE then have K cells
		/// overridden, and BL extras are added last.
		/// </summary>
		private void S(UBE edges, KSE node, KSE opposite, ABE edge, double baseCost, double extraCost)
		{
			RY position = SE.WC(node);
			UBE[] groups = new UBE[4];
			for (int i = 0; i < 4; i++)
			{
				groups[i] = new UBE();
			}
			YBE cursor = edges.DS();
			while (cursor.O)
			{
				ABE current = cursor.PE;
				// Cells with CE() split into groups 0 and 1 by G() against position.P; the others
				// split into groups 2 and 3 by O() against position.S.
				JKC cell = (JKC) this.MS.Q(current.W(opposite));
				if (cell.CE())
				{
					if (cell.G() < position.P)
					{
						groups[0].M(current);
					}
					else
					{
						groups[1].M(current);
					}
				}
				else
				{
					if (cell.O() < position.S)
					{
						groups[2].M(current);
					}
					else
					{
						groups[3].M(current);
					}
				}
				cursor.G();
			}
			ABE[] nearest = new ABE[4];
			for (int group = 0; group < 4; group++)
			{
				// An empty group leaves its nearest entry null, so nothing in it is assigned. Ties
				// keep the earlier candidate because the comparisons are strict.
				double distance = double.PositiveInfinity;
				YBE members = groups[group].DS();
				while (members.O)
				{
					ABE candidate = members.PE;
					JKC cell = (JKC) this.MS.Q(candidate.W(opposite));
					if (cell.CE())
					{
						// A cell whose span on this axis contains the position wins at once and
						// ends the search. Otherwise the closer end counts. With position.S = 5,
						// spans [0,2] and [7,9] are at distances 3 and 2, so the second wins.
						if (position.S >= cell.car.S && position.S <= cell.P.S)
						{
							nearest[group] = candidate;
							break;
						}
						double toStart = System.Math.Abs(position.S - cell.car.S);
						double toEnd = System.Math.Abs(position.S - cell.P.S);
						if (toStart < distance)
						{
							nearest[group] = candidate;
							distance = toStart;
						}
						if (toEnd < distance)
						{
							nearest[group] = candidate;
							distance = toEnd;
						}
					}
					else
					{
						if (position.P >= cell.car.P && position.P <= cell.P.P)
						{
							nearest[group] = candidate;
							break;
						}
						double toStart = System.Math.Abs(position.P - cell.car.P);
						double toEnd = System.Math.Abs(position.P - cell.P.P);
						if (toStart < distance)
						{
							nearest[group] = candidate;
							distance = toStart;
						}
						if (toEnd < distance)
						{
							nearest[group] = candidate;
							distance = toEnd;
						}
					}
					members.G();
				}
				YBE assigned = groups[group].DS();
				while (assigned.O)
				{
					ABE current = assigned.PE;
					if (current != nearest[group])
					{
						ZS.O(current, baseCost + extraCost);
					}
					else
					{
						ZS.O(current, baseCost);
					}
					assigned.G();
				}
			}
			// Overrides the group costs for K cells: 0 when node is the G end of edge, 0.5 when it
			// is the O end, and unchanged otherwise.
			if (this.YSE(node))
			{
				YBE others = edges.DS();
				while (others.O)
				{
					ABE current = others.PE;
					JKC cell = (JKC) this.MS.Q(current.W(opposite));
					if (cell.K)
					{
						if (edge.G == node)
						{
							ZS.O(current, 0);
						}
						else if (edge.O == node)
						{
							ZS.O(current, 0.5);
						}
					}
					others.G();
				}
			}
			// The BL extras are added after every base value is written, so each edge gets its
			// extra once per call.
			this.S(edges);
		}
		
		/// <summary>
		/// Sets one flat cost on every edge in the list, then adds BL extras through S(edges).
		/// </summary>
		private void S(UBE edges, double cost)
		{
			YBE cursor = edges.DS();
			while (true)
			{
				if (!cursor.O)
				{
					break;
				}
				ABE edge = cursor.PE;
				ZS.O(edge, cost);
				cursor.G();
			}
			this.S(edges);
		}
		
		/// <summary>
		/// Adds the BE of each edge's EHE from BL to the value already in ZS. Calling it twice on
		/// the same edges adds the extra twice.
		/// </summary>
		private void S(UBE edges)
		{
			YBE cursor = edges.DS();
			while (cursor.O)
			{
				ABE edge = cursor.PE;
				EHE extra = (EHE) BL.M(edge);
				if (extra != null)
				{
					ZS.O(edge, ZS.D(edge) + extra.BE);
				}
				cursor.G();
			}
		}
		
		/// <summary>
		/// Adds cell to one of the eight lists in the TPC that IS holds for each node. The
		/// direction code picks the list, and any code other than the eight listed adds nothing.
		/// </summary>
		private void S(MBE nodes, JKC cell, sbyte direction)
		{
			JU cursor = nodes.JE();
			while (cursor.O)
			{
				KSE node = (KSE) cursor.SE;
				TPC info = (TPC) IS.Q(node);
				switch (direction)
				{
					case 1:
						info.bsk.M(cell);
						break;
					case 2:
						info.bsm.M(cell);
						break;
					case 4:
						info.bsq.M(cell);
						break;
					case 8:
						info.bso.M(cell);
						break;
					case 10:
						info.bsl.M(cell);
						break;
					case 20:
						info.bsn.M(cell);
						break;
					case 40:
						info.bsr.M(cell);
						break;
					case 80:
						info.bsp.M(cell);
						break;
				}
				cursor.G();
			}
		}
		
		/// <summary>
		/// Gives target a new TPC holding the two lists of the source's TPC from AS chosen by
		/// direction. Each node in those lists gets target added to the paired list: 1 with 2, 10
		/// with 20, 4 with 8, 40 with 80.
		/// </summary>
		private void P(JKC source, JKC target, sbyte direction)
		{
			TPC original = (TPC) AS.Q(source);
			// A source without a TPC in AS leaves target unchanged.
			if (original == null)
			{
				return;
			}
			// For a direction outside 1, 2, 4 and 8, an empty TPC is still stored for target.
			TPC copy = new TPC();
			switch (direction)
			{
				case 1:
					copy.bsk = original.bsk;
					copy.bsl = original.bsl;
					this.S(original.bsk, target, 2);
					this.S(original.bsl, target, 20);
					break;
				case 2:
					copy.bsm = original.bsm;
					copy.bsn = original.bsn;
					this.S(original.bsm, target, 1);
					this.S(original.bsn, target, 10);
					break;
				case 4:
					copy.bsq = original.bsq;
					copy.bsr = original.bsr;
					this.S(original.bsq, target, 8);
					this.S(original.bsr, target, 80);
					break;
				case 8:
					copy.bso = original.bso;
					copy.bsp = original.bsp;
					this.S(original.bso, target, 4);
					this.S(original.bsp, target, 40);
					break;
			}
			((WKC) AS).R(target, copy);
		}
		
		/// <summary>
		/// Creates a new AE node for target and maps it in MS and QS. It then copies each edge of
		/// the source node, with its ZS.Q value, to neighbours whose cell is null or overlaps
		/// target. The source's own edges stay in place.
		/// </summary>
		private void P(JKC source, JKC target)
		{
			KSE sourceNode = (KSE) QS.Q(source);
			KSE node = AE.IE();
			this.MS.H(node, target);
			QS.R(target, node);
			double start = target.W();
			double end = target.BE();
			YBE cursor = sourceNode.ME();
			while (cursor.O)
			{
				ABE edge = cursor.PE;
				KSE neighbour = edge.W(sourceNode);
				JKC cell = (JKC) this.MS.Q(neighbour);
				// Requires EE() < end and SE() > start strictly. With target spanning 4 to 8, a
				// neighbour with EE() = 8 only touches and gets no edge.
				if (cell == null || (!(cell.EE() >= end) && !(cell.SE() <= start)))
				{
					ABE created = AE.ZE(node, neighbour);
					ZS.H(created, ZS.Q(edge));
				}
				cursor.G();
			}
		}

		/// <summary>
		/// Same list transfer as P(source, target, direction), with the pair chosen by two flags.
		/// Horizontal and leading use the code 1 lists, horizontal and trailing the code 2 lists,
		/// vertical and leading the code 8 lists, and vertical and trailing the code 4 lists.
		/// </summary>
		private void S(JKC source, JKC target, bool horizontal, bool leading)
		{
			TPC original = (TPC) AS.Q(source);
			if (original == null)
			{
				return;
			}
			TPC copy = new TPC();
			if (horizontal)
			{
				if (leading)
				{
					copy.bsk = original.bsk;
					copy.bsl = original.bsl;
					this.S(original.bsk, target, 2);
					this.S(original.bsl, target, 20);
				}
				else
				{
					copy.bsm = original.bsm;
					copy.bsn = original.bsn;
					this.S(original.bsm, target, 1);
					this.S(original.bsn, target, 10);
				}
			}
			else
			{
				if (leading)
				{
					copy.bso = original.bso;
					copy.bsp = original.bsp;
					this.S(original.bso, target, 4);
					this.S(original.bsp, target, 40);
				}
				else
				{
					copy.bsq = original.bsq;
					copy.bsr = original.bsr;
					this.S(original.bsq, target, 8);
					this.S(original.bsr, target, 80);
				}
			}
			((WKC) AS).R(target, copy);
		}
		
		/// <summary>
		/// Transfers both list pairs of the chosen axis at once: codes 1 and 2 when horizontal,
		/// codes 8 and 4 otherwise.
		/// </summary>
		private void S(JKC source, JKC target, bool horizontal)
		{
			TPC original = (TPC) AS.Q(source);
			if (original == null)
			{
				return;
			}
			TPC copy = new TPC();
			if (horizontal)
			{
				copy.bsk = original.bsk;
				copy.bsl = original.bsl;
				this.S(original.bsk, target, 2);
				this.S(original.bsl, target, 20);
				copy.bsm = original.bsm;
				copy.bsn = original.bsn;
				this.S(original.bsm, target, 1);
				this.S(original.bsn, target, 10);
			}
			else
			{
				copy.bso = original.bso;
				copy.bsp = original.bsp;
				this.S(original.bso, target, 4);
				this.S(original.bsp, target, 40);
				copy.bsq = original.bsq;
				copy.bsr = original.bsr;
				this.S(original.bsq, target, 8);
				this.S(original.bsr, target, 80);
			}
			((WKC) AS).R(target, copy);
		}
		
		/// <summary>
		/// When source's Z() holds, moves each UKC entry whose P lies in target's half-open range
		/// W() to BE() over to target. CPC records in both of the owner's NPC lists that point at
		/// source are repointed to target. An entry at exactly BE() stays with source.
		/// </summary>
		private void S(JKC source, JKC target)
		{
			UKC split = (UKC) source;
			if (split.Z())
			{
				MBE entries = split.Q();
				JU cursor = entries.JE();
				while (cursor.O)
				{
					UKC.HKC entry = (UKC.HKC) cursor.SE;
					if (entry.P >= target.W() && entry.P < target.BE())
					{
						NPC owner = (NPC) JS.Q(entry.S);
						MBE list = owner.P(true);
						if (list != null)
						{
							QEE item = list.LE;
							while (item != null)
							{
								NPC.CPC info = (NPC.CPC) item.K;
								if (source == info.S)
								{
									info.S = target;
									split.S(entry);
									((UKC) target).P(entry);
								}
								item = list.RE(item);
							}
						}
						list = owner.P(false);
						if (list != null)
						{
							QEE item = list.LE;
							while (item != null)
							{
								NPC.CPC info = (NPC.CPC) item.K;
								if (source == info.S)
								{
									info.S = target;
									split.S(entry);
									((UKC) target).P(entry);
								}
								item = list.RE(item);
							}
						}
					}
					cursor.G();
				}
			}
		}
		
		/// <summary>
		/// Same move as S(source, target) but limited to entries whose L equals direction.
		/// </summary>
		private void S(JKC source, JKC target, sbyte direction)
		{
			UKC split = (UKC) source;
			if (split.Z())
			{
				MBE entries = split.Q();
				JU cursor = entries.JE();
				while (cursor.O)
				{
					UKC.HKC entry = (UKC.HKC) cursor.SE;
					if (entry.L == direction && entry.P >= target.W() && entry.P < target.BE())
					{
						NPC owner = (NPC) JS.Q(entry.S);
						MBE list = owner.P(true);
						if (list != null)
						{
							QEE item = list.LE;
							while (item != null)
							{
								NPC.CPC info = (NPC.CPC) item.K;
								if (source == info.S)
								{
									info.S = target;
									split.S(entry);
									((UKC) target).P(entry);
								}
								item = list.RE(item);
							}
						}
						list = owner.P(false);
						if (list != null)
						{
							QEE item = list.LE;
							while (item != null)
							{
								NPC.CPC info = (NPC.CPC) item.K;
								if (source == info.S)
								{
									info.S = target;
									split.S(entry);
									((UKC) target).P(entry);
								}
								item = list.RE(item);
							}
						}
					}
					cursor.G();
				}
			}
		}
		
		/// <summary>
		/// Works on slots 0 and 1 of values. It returns true and sets values[1] to values[0] when
		/// the range is empty or may be closed, and false when it stays open. With check false,
		/// only an already empty range collapses. Without NE, VE = 3 collapses 10 to 15 (gap 5 &lt;
		/// 6), but 10 to 17 stays open.
		/// </summary>
		private bool P(double[] values, bool check)
		{
			if (values[1] <= values[0])
			{
				values[1] = values[0];
				return true;
			}
			if (!check)
			{
				return false;
			}
			// With NE, the range stays open only when S over it counts at least one.
			if (NE)
			{
				int count = this.S(values[0], values[1]);
				if (count >= 1)
				{
					return false;
				}
				values[1] = values[0];
				return true;
			}
			if (!(values[1] - values[0] < 2 * VE))
			{
				return false;
			}
			values[1] = values[0];
			return true;
		}
		
		/// <summary>
		/// Mirror of P(values, check) for slots 2 and 3, but the collapse moves values[2] up to
		/// values[3] instead of moving the upper end down.
		/// </summary>
		private bool S(double[] values, bool check)
		{
			if (values[2] >= values[3])
			{
				values[2] = values[3];
				return true;
			}
			if (!check)
			{
				return false;
			}
			if (NE)
			{
				int count = this.S(values[2], values[3]);
				if (count >= 1)
				{
					return false;
				}
				values[2] = values[3];
				return true;
			}
			if (!(values[3] - values[2] < 2 * VE))
			{
				return false;
			}
			values[2] = values[3];
			return true;
		}
		
		/// <summary>
		/// Links cell with each neighbour where other.EE() &lt; cell.SE() and other.SE() &gt;
		/// cell.EE(). The link is made from both sides with opposite after flags, so the two cells
		/// list each other.
		/// </summary>
		private void P(UKC cell, MBE neighbours, bool after)
		{
			JU cursor = neighbours.JE();
			while (cursor.O)
			{
				UKC other = (UKC) cursor.SE;
				if (!(other.EE() >= cell.SE()) && !(other.SE() <= cell.EE()))
				{
					cell.P(after, other);
					other.P(!after, cell);
				}
				cursor.G();
			}
		}
		
		/// <summary>
		/// For a grown UKC, the low-side growth W() - I() shrinks each neighbour in cbc and the
		/// high-side growth PE() - BE() shrinks each neighbour in cbd by moving one corner. Where a
		/// neighbour reaches past the grown cell's LE() or TE(), a split part is made first and
		/// linked to it and to its former side neighbours. TSE then runs on the cell's node.
		/// </summary>
		private void K(JKC cell)
		{
			UKC grown = (UKC) cell;
			double lowGrowth = grown.W() - grown.I();
			double highGrowth = grown.PE() - grown.BE();
			MBE neighbours = null;
			// first holds four S-axis values and second four P-axis values for the split calls.
			// Every slot is rewritten for each neighbour, so reusing the arrays carries nothing
			// over.
			double[] first = new double[4];
			double[] second = new double[4];
			if (lowGrowth > 0 && grown.cbc != null)
			{
				if (cell.CE())
				{
					JU cursor = grown.cbc.JE();
					while (cursor.O)
					{
						UKC neighbour = (UKC) cursor.SE;
						// The MBE over caw is built before L(false, null) and V(false) run on that
						// side. Split parts are later linked to its overlapping members.
						neighbours = new MBE((DES) neighbour.caw);
						neighbour.L(false, (UKC) null);
						neighbour.V(false);
						// With P.S = 20 and lowGrowth = 3, the corner becomes (17, P.P) and first
						// becomes car.S, 17, 20, 20.
						RY corner = new RY(((JKC) neighbour).P.S - lowGrowth, ((JKC) neighbour).P.P);
						first[0] = neighbour.car.S;
						first[1] = corner.S;
						first[2] = ((JKC) neighbour).P.S;
						first[3] = ((JKC) neighbour).P.S;
						second[0] = neighbour.car.P;
						second[1] = grown.LE();
						second[2] = grown.TE();
						second[3] = ((JKC) neighbour).P.P;
						// A part is split off below LE() and, on the next test, above TE(). Both
						// parts are linked to the neighbour before the neighbour's P is moved to
						// corner.
						if (neighbour.EE() < grown.LE())
						{
							UKC part = (UKC) this.P((JKC) neighbour, first, second, true);
							neighbour.P(false, part);
							part.P(true, neighbour);
							this.P(part, neighbours, false);
						}
						if (neighbour.SE() > grown.TE())
						{
							UKC part = (UKC) this.S((JKC) neighbour, first, second, true);
							neighbour.P(false, part);
							part.P(true, neighbour);
							this.P(part, neighbours, false);
						}
						((JKC) neighbour).P = corner;
						cursor.G();
					}
				}
				else
				{
					JU cursor = grown.cbc.JE();
					while (cursor.O)
					{
						UKC neighbour = (UKC) cursor.SE;
						neighbours = new MBE((DES) neighbour.caw);
						neighbour.L(false, (UKC) null);
						neighbour.V(false);
						RY corner = new RY(((JKC) neighbour).P.S, ((JKC) neighbour).P.P - lowGrowth);
						second[0] = neighbour.car.P;
						second[1] = corner.P;
						second[2] = ((JKC) neighbour).P.P;
						second[3] = ((JKC) neighbour).P.P;
						first[0] = neighbour.car.S;
						first[1] = grown.LE();
						first[2] = grown.TE();
						first[3] = ((JKC) neighbour).P.S;
						if (neighbour.EE() < grown.LE())
						{
							UKC part = (UKC) this.P((JKC) neighbour, first, second, false);
							neighbour.P(false, part);
							part.P(true, neighbour);
							this.P(part, neighbours, false);
						}
						if (neighbour.SE() > grown.TE())
						{
							UKC part = (UKC) this.S((JKC) neighbour, first, second, false);
							neighbour.P(false, part);
							part.P(true, neighbour);
							this.P(part, neighbours, false);
						}
						((JKC) neighbour).P = corner;
						cursor.G();
					}
				}
			}
			if (highGrowth > 0 && grown.cbd != null)
			{
				if (cell.CE())
				{
					JU cursor = grown.cbd.JE();
					while (cursor.O)
					{
						UKC neighbour = (UKC) cursor.SE;
						neighbours = new MBE((DES) neighbour.cav);
						neighbour.L(true, (UKC) null);
						neighbour.V(true);
						// On the high side the neighbour's car moves forward by highGrowth, and
						// cav and the true side flags replace caw and false.
						RY corner = new RY(neighbour.car.S + highGrowth, neighbour.car.P);
						first[0] = neighbour.car.S;
						first[1] = neighbour.car.S;
						first[2] = corner.S;
						first[3] = ((JKC) neighbour).P.S;
						second[0] = neighbour.car.P;
						second[1] = grown.LE();
						second[2] = grown.TE();
						second[3] = ((JKC) neighbour).P.P;
						if (neighbour.EE() < grown.LE())
						{
							UKC part = (UKC) this.P((JKC) neighbour, first, second, true);
							neighbour.P(true, part);
							part.P(false, neighbour);
							this.P(part, neighbours, true);
						}
						if (neighbour.SE() > grown.TE())
						{
							UKC part = (UKC) this.S((JKC) neighbour, first, second, true);
							neighbour.P(true, part);
							part.P(false, neighbour);
							this.P(part, neighbours, true);
						}
						neighbour.car = corner;
						cursor.G();
					}
				}
				else
				{
					JU cursor = grown.cbd.JE();
					while (cursor.O)
					{
						UKC neighbour = (UKC) cursor.SE;
						neighbours = new MBE((DES) neighbour.cav);
						neighbour.L(true, (UKC) null);
						neighbour.V(true);
						RY corner = new RY(neighbour.car.S, neighbour.car.P + highGrowth);
						second[0] = neighbour.car.P;
						second[1] = neighbour.car.P;
						second[2] = corner.P;
						second[3] = ((JKC) neighbour).P.P;
						first[0] = neighbour.car.S;
						first[1] = grown.LE();
						first[2] = grown.TE();
						first[3] = ((JKC) neighbour).P.S;
						if (neighbour.EE() < grown.LE())
						{
							UKC part = (UKC) this.P((JKC) neighbour, first, second, false);
							neighbour.P(true, part);
							part.P(false, neighbour);
							this.P(part, neighbours, true);
						}
						if (neighbour.SE() > grown.TE())
						{
							UKC part = (UKC) this.S((JKC) neighbour, first, second, false);
							neighbour.P(true, part);
							part.P(false, neighbour);
							this.P(part, neighbours, true);
						}
						neighbour.car = corner;
						cursor.G();
					}
				}
			}
			// TSE is handed the QS node of the grown cell only after every neighbour on both sides
			// has been reshaped.
			TSE((KSE) QS.Q(cell));
		}
	}
}
