/*
 * Routes each edge of the graph one at a time and manages the node sides (ports) those routes may
 * use. Z resets counters and drives T per edge. T asks S(edge, terminals) for a path and, when
 * that fails, retries in other EL modes before giving up through L. Each attempt links two
 * temporary terminal nodes to allowed port nodes, runs a search, then removes the temporary edges.
 * VYE objects cached in KP count side usage and limit which ports may be offered; P and S(edge,
 * layout) reserve and release those slots. F and its helpers seed integer levels on neighbours of
 * the widest entries at the extreme sides of the current pair.
 */
using System;
using System.Collections;
namespace A
{
	public partial class MYE : JG
	{
		/// <summary>
		/// Sets the L flag for this end only when its side list has exactly one entry and that
		/// entry's H flag is set.
		/// </summary>
		private void S(ABE edge, bool atSource)
		{
			NPC info = (NPC)JS.Q(edge);
			DES sides = info.R(atSource);
			// When sides is null, the && chain stops before Count or HE() is reached.
			if (sides != null && sides.Count == 1 && ((EHE)sides.HE().Z()).H)
			{
				info.L(atSource, true);
			}
		}
		/// <summary>
		/// Order matters: the counters GS, HN and OS and the PNS objects must be fresh before any
		/// edge is routed, because T and the search increment them.
		/// </summary>
		private void Z()
		{
			GS = 0;
			HN = 0;
			OS = 0;
			PP = new PNS(false);
			NP = new PNS();
			Q();
			LPC builder = new LPC(SE, IE, this);
			UBE edges = builder.S();
			YBE cursor = edges.DS();
			// Edges are routed one by one in the order the LPC builder returns. Each routed edge
			// updates port usage, and that changes the capacity checks for later edges.
			while (cursor.O)
			{
				PL.O();
				ABE edge = cursor.PE;
				T(edge);
				cursor.G();
			}
			NP.T();
		}
		/// <summary>
		/// Builds the temporary edges from a terminal to every port node this end may use, and tags
		/// each edge in BL with its segment. It tries four stages, from strict to loose, and a
		/// later stage runs only if the earlier ones produced nothing.
		/// </summary>
		private UBE S(ABE edge, KSE node, KSE terminal, bool atSource)
		{
			UBE result = new UBE();
			NPC info = (NPC)JS.Q(edge);
			DES sides = info.R(atSource);
			// With no side list, EL alone picks the port nodes: 2 uses bso and bsq, 1 uses bsk and
			// bsm, and any other value links the terminal straight to the node.
			if (sides == null || sides.G)
			{
				if (EL == 2)
				{
					TPC cell = (TPC)IS.Q(node);
					this.S(cell.bso, terminal, result, (EHE)null);
					this.S(cell.bsq, terminal, result, (EHE)null);
				}
				else if (EL == 1)
				{
					TPC cell = (TPC)IS.Q(node);
					this.S(cell.bsk, terminal, result, (EHE)null);
					this.S(cell.bsm, terminal, result, (EHE)null);
				}
				else
				{
					this.S(node, terminal, result);
				}
			}
			else
			{
				if (EL == 1 || EL == 3)
				{
					// upward is true when the other end's box (BN plus CN) closes before this
					// node's BN begins. For example, the other end at BN 10 with CN 20 and this
					// node at BN 40 gives 30 < 40, so it is upward. Boxes that overlap on this
					// axis give neither direction.
					bool upward = atSource
						? SE.BN(edge.G) + SE.CN(edge.G) < SE.BN(edge.O)
						: SE.BN(edge.O) + SE.CN(edge.O) < SE.BN(edge.G);
					bool downward = atSource
						? SE.BN(edge.O) + SE.CN(edge.O) < SE.BN(edge.G)
						: SE.BN(edge.G) + SE.CN(edge.G) < SE.BN(edge.O);
					if (upward || downward)
					{
						MBE candidates = info.P(atSource);
						if (candidates != null)
						{
							for (JU cursor = candidates.JE(); cursor.O; cursor.G())
							{
								NPC.CPC candidate = (NPC.CPC)cursor.SE;
								// A candidate is offered only if its segment faces the chosen
								// direction and the node still has room on that side (see S(node,
								// candidate)).
								if (((upward && candidate.P.D(MME.S)) || (downward && candidate.P.D(MME.T))) && this.S(node, candidate))
								{
									KSE portNode = (KSE)QS.Q(candidate.S);
									ABE portEdge = AE.ZE(terminal, portNode);
									BL.D(portEdge, candidate.P);
									result.M((object)portEdge);
								}
							}
						}
						TPC cell = (TPC)IS.Q(node);
						HG segments = sides.HE();
						while (segments.I)
						{
							EHE segment = (EHE)segments.Z();
							// Segments with H set are never offered in this loop.
							if (segment.H)
							{
								continue;
							}
							// Direction 1 goes with MME.S and bsk, and direction 2 with MME.T and
							// bsm. P(edge, layout) uses the same pairing.
							if (upward && segment.D(MME.S) && this.S(node, 1))
							{
								this.S(cell.bsk, terminal, result, segment);
							}
							else if (downward && segment.D(MME.T) && this.S(node, 2))
							{
								this.S(cell.bsm, terminal, result, segment);
							}
						}
					}
				}
				// Mode 3 runs both this block and the vertical one above, so it can offer ports on
				// all four sides.
				if (EL == 2 || EL == 3)
				{
					bool leftward = atSource
						? SE.XC(edge.G) + SE.SN(edge.G) < SE.XC(edge.O)
						: SE.XC(edge.O) + SE.SN(edge.O) < SE.XC(edge.G);
					bool rightward = atSource
						? SE.XC(edge.O) + SE.SN(edge.O) < SE.XC(edge.G)
						: SE.XC(edge.G) + SE.SN(edge.G) < SE.XC(edge.O);
					if (leftward || rightward)
					{
						MBE candidates = info.P(atSource);
						if (candidates != null)
						{
							for (JU cursor = candidates.JE(); cursor.O; cursor.G())
							{
								NPC.CPC candidate = (NPC.CPC)cursor.SE;
								if (((leftward && candidate.P.D(MME.L)) || (rightward && candidate.P.D(MME.P))) && this.S(node, candidate))
								{
									KSE portNode = (KSE)QS.Q(candidate.S);
									ABE portEdge = AE.ZE(terminal, portNode);
									BL.D(portEdge, candidate.P);
									result.M((object)portEdge);
								}
							}
						}
						TPC cell = (TPC)IS.Q(node);
						HG segments = sides.HE();
						while (segments.I)
						{
							EHE segment = (EHE)segments.Z();
							if (segment.H)
							{
								continue;
							}
							if (leftward && segment.D(MME.L) && this.S(node, 8))
							{
								this.S(cell.bso, terminal, result, segment);
							}
							else if (rightward && segment.D(MME.P) && this.S(node, 4))
							{
								this.S(cell.bsq, terminal, result, segment);
							}
						}
					}
				}
				// allCandidates is filled only when the third stage runs. The last stage therefore
				// adds nothing if candidates is null.
				MBE allCandidates = new MBE();
				// Third stage: the direction filter is dropped, but capacity is still checked.
				if (result.G)
				{
					MBE candidates = info.P(atSource);
					if (candidates != null)
					{
						for (JU cursor = candidates.JE(); cursor.O; cursor.G())
						{
							NPC.CPC candidate = (NPC.CPC)cursor.SE;
							allCandidates.M((object)candidate);
							if (this.S(node, candidate))
							{
								KSE portNode = (KSE)QS.Q(candidate.S);
								ABE portEdge = AE.ZE(terminal, portNode);
								BL.D(portEdge, candidate.P);
								result.M((object)portEdge);
							}
						}
					}
					TPC cell = (TPC)IS.Q(node);
					HG segments = sides.HE();
					while (segments.I)
					{
						EHE segment = (EHE)segments.Z();
						if (segment.H)
						{
							continue;
						}
						if (segment.D(MME.S) && this.S(node, 1))
						{
							this.S(cell.bsk, terminal, result, segment);
						}
						if (segment.D(MME.T) && this.S(node, 2))
						{
							this.S(cell.bsm, terminal, result, segment);
						}
						if (segment.D(MME.L) && this.S(node, 8))
						{
							this.S(cell.bso, terminal, result, segment);
						}
						if (segment.D(MME.P) && this.S(node, 4))
						{
							this.S(cell.bsq, terminal, result, segment);
						}
					}
				}
				// Last stage: everything is added with no capacity check, so an end with any side
				// or candidate always gets at least one edge.
				if (result.G)
				{
					for (JU cursor = allCandidates.JE(); cursor.O; cursor.G())
					{
						NPC.CPC candidate = (NPC.CPC)cursor.SE;
						KSE portNode = (KSE)QS.Q(candidate.S);
						ABE portEdge = AE.ZE(terminal, portNode);
						BL.D(portEdge, candidate.P);
						result.M((object)portEdge);
					}
					TPC cell = (TPC)IS.Q(node);
					HG segments = sides.HE();
					while (segments.I)
					{
						EHE segment = (EHE)segments.Z();
						if (segment.H)
						{
							continue;
						}
						if (segment.D(MME.S))
						{
							this.S(cell.bsk, terminal, result, segment);
						}
						if (segment.D(MME.T))
						{
							this.S(cell.bsm, terminal, result, segment);
						}
						if (segment.D(MME.L))
						{
							this.S(cell.bso, terminal, result, segment);
						}
						if (segment.D(MME.P))
						{
							this.S(cell.bsq, terminal, result, segment);
						}
					}
				}
			}
			// The choice between these two calls depends only on the GP, WP, OP and YP flags.
			if (GP || (WP && OP) || YP)
			{
				this.S(result, node, terminal, edge, 1d, 0.5);
			}
			else
			{
				this.S(result, 1d);
			}
			return result;
		}
		/// <summary>
		/// Compares only the S coordinates of the segment's two endpoints. P(edge, layout) passes
		/// BE as the tolerance to tell segments whose endpoints match in S.
		/// </summary>
		private static bool S(CY segment, double tolerance)
		{
			return System.Math.Abs(segment.W.S - segment.BE.S) < tolerance;
		}
		/// <summary>
		/// Tells whether the segment runs from lower to higher P (when vertical is true) or lower
		/// to higher S (otherwise).
		/// </summary>
		private static bool S(CY segment, bool vertical)
		{
			if (vertical)
			{
				return segment.W.P < segment.BE.P;
			}
			return segment.W.S < segment.BE.S;
		}
		/// <summary>
		/// A node with no usage record in KP has unlimited room.
		/// </summary>
		private bool S(KSE node, int direction)
		{
			MYE.VYE usage = (MYE.VYE)KP.Q(node);
			if (usage == null)
			{
				return true;
			}
			// Room remains while the capacity for the direction is larger than the number of
			// entries already stored. For example, capacity 2 with one stored entry returns true.
			return usage.P(direction) > usage.S(direction).Count;
		}
		/// <summary>
		/// For a segment with H set, capacity is counted at its exact point (U, O) rather than for
		/// the whole side.
		/// </summary>
		private bool S(KSE node, NPC.CPC candidate)
		{
			EHE segment = candidate.P;
			// For a candidate whose segment does not have H set, J is used as the direction code.
			if (!segment.H)
			{
				return this.S(node, (int)segment.J);
			}
			MYE.VYE usage = (MYE.VYE)KP.Q(node);
			if (usage == null)
			{
				return true;
			}
			MBE occupied = usage.S((int)segment.J);
			int capacity = usage.P(segment.U, segment.O);
			// A value of -1 from P(U, O) means no per-point limit is defined, so the side must
			// still have room, and then at most one occupant near the point is allowed.
			if (capacity == -1)
			{
				if (!this.S(node, (int)segment.J))
				{
					return false;
				}
				capacity = 1;
			}
			int count = 0;
			for (JU cursor = occupied.JE(); cursor.O; cursor.G())
			{
				RY point = (RY)cursor.SE;
				// Occupied points closer than 2 to the segment's point count toward that point's
				// capacity.
				if (RY.F(point.S, point.P, segment.U, segment.O) < 2d)
				{
					count++;
					if (count >= capacity)
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Creates the usage record the first time it is needed, from the node's THE constraint if
		/// SE has one, and caches it in KP. Later calls return the cached object.
		/// </summary>
		private MYE.VYE P(KSE node)
		{
			if (KP.Q(node) == null)
			{
				OBE constraints = SE.RE(THE.S);
				MYE.VYE usage;
				if (constraints == null || constraints.Q(node) == null)
				{
					usage = new MYE.VYE();
				}
				else
				{
					usage = new MYE.VYE((THE)constraints.Q(node));
				}
				KP.H(node, usage);
				return usage;
			}
			return (MYE.VYE)KP.Q(node);
		}
		/// <summary>
		/// Reserves a side slot at each end of a routed edge, based on the direction of its first
		/// and last segments, and stores the entries in TP and RP so S(edge, layout) can release
		/// them.
		/// </summary>
		private void P(ABE edge, FZE layout)
		{
			VY path = layout.AN(edge);
			MYE.VYE sourceUsage = this.P(edge.O);
			CY firstSegment = path.J(0);
			QEE sourceEntry;
			if (MYE.S(firstSegment, BE))
			{
				if (!MYE.S(firstSegment, true))
				{
					// The first segment heads toward smaller P, so the edge leaves through side 1.
					// The target code below uses the mirrored mapping, since the last segment
					// arrives at the node.
					sourceEntry = sourceUsage.S(layout.DN(edge), 1);
				}
				else
				{
					sourceEntry = sourceUsage.S(layout.DN(edge), 2);
				}
			}
			else
			{
				if (!MYE.S(firstSegment, false))
				{
					sourceEntry = sourceUsage.S(layout.DN(edge), 8);
				}
				else
				{
					sourceEntry = sourceUsage.S(layout.DN(edge), 4);
				}
			}
			TP.H(edge, sourceEntry);
			MYE.VYE targetUsage = this.P(edge.G);
			// Q() - 2 selects the last segment; the code assumes the path has at least one
			// segment.
			CY lastSegment = path.J(path.Q() - 2);
			QEE targetEntry;
			if (MYE.S(lastSegment, BE))
			{
				if (!MYE.S(lastSegment, true))
				{
					targetEntry = targetUsage.S(layout.JN(edge), 2);
				}
				else
				{
					targetEntry = targetUsage.S(layout.JN(edge), 1);
				}
			}
			else
			{
				if (!MYE.S(lastSegment, false))
				{
					targetEntry = targetUsage.S(layout.JN(edge), 4);
				}
				else
				{
					targetEntry = targetUsage.S(layout.JN(edge), 8);
				}
			}
			RP.H(edge, targetEntry);
		}
		/// <summary>
		/// Undoes P(edge, layout). The path must have the same first and last segment directions as
		/// when it was reserved, or the entries are released from the wrong side.
		/// </summary>
		private void S(ABE edge, FZE layout)
		{
			VY path = layout.AN(edge);
			MYE.VYE sourceUsage = this.P(edge.O);
			CY firstSegment = path.J(0);
			QEE sourceEntry = (QEE)TP.Q(edge);
			if (MYE.S(firstSegment, BE))
			{
				if (!MYE.S(firstSegment, true))
				{
					sourceUsage.S(sourceEntry, 1);
				}
				else
				{
					sourceUsage.S(sourceEntry, 2);
				}
			}
			else
			{
				if (!MYE.S(firstSegment, false))
				{
					sourceUsage.S(sourceEntry, 8);
				}
				else
				{
					sourceUsage.S(sourceEntry, 4);
				}
			}
			TP.H(edge, null);
			MYE.VYE targetUsage = this.P(edge.G);
			CY lastSegment = path.J(path.Q() - 2);
			QEE targetEntry = (QEE)RP.Q(edge);
			if (MYE.S(lastSegment, BE))
			{
				if (!MYE.S(lastSegment, true))
				{
					targetUsage.S(targetEntry, 2);
				}
				else
				{
					targetUsage.S(targetEntry, 1);
				}
			}
			else
			{
				if (!MYE.S(lastSegment, false))
				{
					targetUsage.S(targetEntry, 4);
				}
				else
				{
					targetUsage.S(targetEntry, 8);
				}
			}
			RP.H(edge, null);
		}
		/// <summary>
		/// Loops until a path is found or stop is set. When FP is false, stop starts as true, so
		/// there is only one pass.
		/// </summary>
		private MBE S(ABE edge, KSE sourceTerminal, KSE targetTerminal)
		{
			MBE path;
			KSE source = edge.O;
			bool forward = true;
			bool stop = !FP;
			NPC info = (NPC)JS.Q(edge);
			while (true)
			{
				UBE sourceEdges = this.S(edge, source, sourceTerminal, forward);
				UBE targetEdges = this.S(edge, edge.W(source), targetTerminal, !forward);
				if (!forward)
				{
					path = this.S(targetTerminal, sourceTerminal, info);
				}
				else
				{
					path = this.S(sourceTerminal, targetTerminal, info);
				}
				// With FP set, each failed search halves KE (when NE) or VE, with a floor of 2.
				// For example, VE 9 becomes 4 and then 2, and reaching that floor ends the
				// retries.
				if (FP && path == null)
				{
					if (NE)
					{
						KE /= 2;
						if (KE < 2)
						{
							KE = 2;
							stop = true;
						}
					}
					else
					{
						VE = System.Math.Floor(0.5 * VE);
						if (VE < 2d)
						{
							VE = 2d;
							stop = true;
						}
					}
					if (!stop)
					{
						R();
					}
				}
				// The temporary terminal edges and the BL tags are removed on every pass,
				// including the last, so no search leaves them behind.
				this.S(sourceTerminal, sourceEdges);
				sourceEdges.Clear();
				this.S(targetTerminal, targetEdges);
				targetEdges.Clear();
				BL.U();
				if (stop || path != null)
				{
					return path;
				}
			}
		}
		/// <summary>
		/// Routes one edge. The fields ZE, QE and ME hold the current edge for the helpers F and
		/// S(terminals, info).
		/// </summary>
		private void T(ABE edge)
		{
			ZE = edge.O;
			QE = edge.G;
			ME = edge;
			MBE path;
			KSE sourceTerminal = AE.IE();
			KSE targetTerminal = AE.IE();
			NPC info = (NPC)JS.Q(edge);
			// Each routed edge gets the next sequence number in its NPC record.
			info.H = HL++;
			path = this.S(edge, sourceTerminal, targetTerminal);
			if (path == null && H() && !SL && !NE)
			{
				sbyte savedMode = EL;
				if (EL == 3)
				{
					// For mode 3, the axis with the larger distance between the nodes' XC or BN
					// values is tried first, then the other axis, and finally mode 0. EL is always
					// restored afterwards.
					bool preferVertical = System.Math.Abs(SE.XC(ZE) - SE.XC(QE)) < System.Math.Abs(SE.BN(ZE) - SE.BN(QE));
					EL = preferVertical ? (sbyte)1 : (sbyte)2;
					path = this.S(edge, sourceTerminal, targetTerminal);
					if (path == null)
					{
						EL = preferVertical ? (sbyte)2 : (sbyte)1;
						path = this.S(edge, sourceTerminal, targetTerminal);
					}
				}
				else if (EL == 1 || EL == 2)
				{
					EL = EL == 1 ? (sbyte)2 : (sbyte)1;
					path = this.S(edge, sourceTerminal, targetTerminal);
				}
				if (path == null)
				{
					EL = 0;
					path = this.S(edge, sourceTerminal, targetTerminal);
				}
				EL = savedMode;
			}
			if (path != null)
			{
				GS++;
				try
				{
					// RL is passed through as is. An InvalidOperationException from applying the
					// path or reserving ports makes the edge count as failed, and the VE and KE
					// resets are skipped.
					this.S(edge, path, RL);
					VE = FE;
					KE = LE;
					if (NL)
					{
						this.P(edge, SE);
					}
				}
				catch (System.InvalidOperationException)
				{
					L(edge);
				}
			}
			else
			{
				L(edge);
			}
		}
		/// <summary>
		/// Records a failed edge: it increments HN and IL and sets the VL and AL flags. Unless VP
		/// is set, the edge is drawn as a two-point line between YN and ON.
		/// </summary>
		private void L(ABE edge)
		{
			HN++;
			IL++;
			if (!VP)
			{
				MBE points = new MBE();
				points.M((object)SE.YN(edge));
				points.M((object)SE.ON(edge));
				SE.ZN(edge, points);
			}
			VL.U(edge, true);
			AL.U(edge, true);
		}
		/// <summary>
		/// Runs the search up to seven times and stops as soon as S(path, sourceFixed, targetFixed)
		/// accepts the path. After seven rejections it returns null.
		/// </summary>
		private MBE S(KSE sourceTerminal, KSE targetTerminal, NPC info)
		{
			UBE route = null;
			MBE path = null;
			bool done = false;
			int attempt = 1;
			while (!done && attempt < 8)
			{
				PP.P();
				route = this.S(AE, sourceTerminal, targetTerminal, false, (XBE)ZS, info);
				PP.T();
				OS++;
				path = this.S(route, sourceTerminal);
				EHE firstSegment = null;
				EHE lastSegment = null;
				if (!route.G)
				{
					firstSegment = (EHE)BL.M(route.JS());
					// When the route starts on a segment with H set, the edge's end point is set
					// to that segment's point and the end is flagged, so later checks treat it as
					// fixed.
					if (firstSegment != null && firstSegment.H)
					{
						SE.HN(ME, new RY(firstSegment.U, firstSegment.O));
						info.L(true, true);
					}
					lastSegment = (EHE)BL.M(route.HS());
					if (lastSegment != null && lastSegment.H)
					{
						SE.UN(ME, new RY(lastSegment.U, lastSegment.O));
						info.L(false, true);
					}
				}
				bool sourceFixed = (firstSegment != null && firstSegment.H) || info.K(true);
				bool targetFixed = (lastSegment != null && lastSegment.H) || info.K(false);
				done = this.S(path, sourceFixed, targetFixed);
				attempt++;
			}
			if (done)
			{
				return path;
			}
			return null;
		}
		/// <summary>
		/// Finds the extremes of car (minimum) and P (maximum) over the MS entries for which CE()
		/// is false. The maximums start at 0, so they never fall below 0.
		/// </summary>
		private void I()
		{
			double minX = double.MaxValue;
			double maxX = 0d;
			double minY = double.MaxValue;
			double maxY = 0d;
			REE cursor = AE.IS();
			while (cursor.O)
			{
				JKC entry = (JKC)this.MS.Q(cursor.RE);
				if (!entry.CE())
				{
					if (entry.car.S < minX)
					{
						minX = entry.car.S;
					}
					if (entry.car.P < minY)
					{
						minY = entry.car.P;
					}
					if (entry.P.S > maxX)
					{
						maxX = entry.P.S;
					}
					if (entry.P.P > maxY)
					{
						maxY = entry.P.P;
					}
				}
				cursor.G();
			}
			ZL = minX;
			QL = maxX;
			ML = minY;
			DL = maxY;
		}
		private void F()
		{
			KSE leftNode, topNode, rightNode, bottomNode;
			double first = SE.XC(ZE);
			double second = SE.XC(QE);
			double left = System.Math.Min(first, second);
			// Ties go to ZE: QE is picked only when its value is strictly better. The same holds
			// for the other three extremes.
			leftNode = left != first ? QE : ZE;
			first += SE.SN(ZE);
			second += SE.SN(QE);
			double right = System.Math.Max(first, second);
			rightNode = right != first ? QE : ZE;
			first = SE.BN(ZE);
			second = SE.BN(QE);
			double top = System.Math.Min(first, second);
			topNode = top != first ? QE : ZE;
			first += SE.CN(ZE);
			second += SE.CN(QE);
			double bottom = System.Math.Max(first, second);
			bottomNode = bottom != first ? QE : ZE;
			RY upperLeft = new RY(left, top);
			// The upper-left comparer serves the left and top sides, and the lower-right comparer
			// serves the right and bottom sides.
			BFC upperLeftComparer = new BFC(upperLeft, this.MS);
			RY lowerRight = new RY(right, bottom);
			BFC lowerRightComparer = new BFC(lowerRight, this.MS);
			REE cursor = AE.IS();
			// Every UKC level is reset to 0 before seeding, so levels from the previous edge do
			// not carry over.
			while (cursor.O)
			{
				UKC entry = (UKC)this.MS.Q(cursor.RE);
				if (entry != null)
				{
					entry.S(0);
				}
				cursor.G();
			}
			TPC cell = (TPC)IS.Q(leftNode);
			JKC widest = T(cell.bso);
			if (widest != null)
			{
				this.S(widest, upperLeftComparer);
			}
			cell = (TPC)IS.Q(topNode);
			widest = T(cell.bsk);
			if (widest != null)
			{
				this.S(widest, upperLeftComparer);
			}
			cell = (TPC)IS.Q(rightNode);
			widest = T(cell.bsq);
			if (widest != null)
			{
				this.S(widest, lowerRightComparer);
			}
			cell = (TPC)IS.Q(bottomNode);
			widest = T(cell.bsm);
			if (widest != null)
			{
				this.S(widest, lowerRightComparer);
			}
		}
		/// <summary>
		/// Returns the entry with the largest U(). Ties keep the first one, and null is returned
		/// when the list is empty or no value is above 0.
		/// </summary>
		private JKC T(MBE entries)
		{
			double best = 0d;
			JKC result = null;
			for (JU cursor = entries.JE(); cursor.O; cursor.G())
			{
				JKC entry = (JKC)cursor.SE;
				double value = entry.U();
				if (value > best)
				{
					result = entry;
					best = value;
				}
			}
			return result;
		}
		/// <summary>
		/// Walks the node's edges in comparer order and gives each neighbour's UKC a level at least
		/// as large as its position. Positions go 0, 2, 4, and so on; neighbours with no UKC do not
		/// use up a position.
		/// </summary>
		private void S(JKC entry, BFC comparer)
		{
			KSE node = (KSE)QS.Q(entry);
			comparer.S(node);
			UBE edges = new UBE(node.ME());
			edges.XE((IComparer)comparer);
			int level = 0;
			for (YBE cursor = edges.DS(); cursor.O; cursor.G())
			{
				ABE edge = cursor.PE;
				UKC neighbour = (UKC)this.MS.Q(edge.W(node));
				if (neighbour != null)
				{
					// Existing levels are only raised. For example, neighbours with levels 0, 5
					// and 0 end up with 0, 5 and 4.
					int value = System.Math.Max(level, neighbour.V());
					neighbour.S(value);
					level += 2;
				}
			}
		}
		/// <summary>
		/// Returns a shared, reused buffer that may be longer than size and may still hold old
		/// entries.
		/// </summary>
		internal virtual ABE[] WEE(int size)
		{
			if (CT == null)
			{
				CT = new ABE[System.Math.Max(size + 20, 500)];
			}
			else if (CT.Length < size)
			{
				// Growth gives size plus 20, because this branch runs only when the length is
				// below size. For example, a 500-slot buffer asked for 600 grows to 620.
				CT = new ABE[System.Math.Max(size + 20, CT.Length)];
			}
			return CT;
		}
	}
}
