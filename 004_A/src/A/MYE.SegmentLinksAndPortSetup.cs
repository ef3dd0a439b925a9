/*
 * Trims and splits segments where they meet the span around a node, then rewires the resulting
 * pieces into the segment graph reached through QS and MS. S(node,...) walks the segments next to
 * one segment in comparer order. It uses S(segment,side), P and S(list,segment) to drop paired
 * side-list entries, and L to connect each new piece to overlapping neighbours. D builds and
 * configures the WPC and assigns IE, which Q later walks. Q first runs M to fill each edge's
 * candidate lists at both ends, then P(edge,source) turns those candidates into segments for the
 * IE edges.
 */
using System;
namespace A {
	using System.Collections;
	using zaldaNia.jalsaTro.Algorithms;
	public partial class MYE:JG {
		/// <summary>
		/// Trims or splits each neighbour of segment's node against node's span. When CE() is true,
		/// the limit comes from SE.BN and SE.CN and the cuts fall at SE.XC and SE.XC+SE.SN;
		/// otherwise the two coordinate roles swap.
		/// </summary>
		private void S(KSE node,JKC segment,BFC comparer,double margin) {
			PL.O();
			bool done;
			bool before;
			double limit;
			KSE o = (KSE) QS.Q(segment);
			// The sort order set here decides which neighbour is met first, and so where the walk
			// stops.
			comparer.S(o);
			UBE edges = new UBE(o.ME());
			edges.XE((IComparer) comparer);
			if(segment.CE()) {
				// before decides both the limit and which of W() and BE() is compared with it.
				// Example: BN 10, CN 4 and margin 2 give a limit of 8 when before is true, and 16
				// otherwise.
				before = segment.G() < SE.WC(node).P;
				if(before) {
					limit = SE.BN(node) - margin;
				}
				else {
					limit = SE.BN(node) + SE.CN(node) + margin;
				}
				done = false;
				// The walk ends after the first neighbour that does not cross, through done, or
				// returns at once on a neighbour already past the limit. TSE runs for every other
				// visited neighbour node, including those with no segment.
				for(YBE it = edges.DS();it.O && !done;it.G()) {
					ABE edge = it.PE;
					JKC seg = (JKC) MS.Q(edge.W(o));
					if(seg != null) {
						bool reached;
						if(!before) {
							reached = seg.W() >= limit;
						}
						else {
							reached = seg.BE() <= limit;
						}
						// Nothing after this neighbour in comparer order is examined, and TSE is
						// not called for it.
						if(reached) {
							return;
						}
						// For a neighbour not yet past the limit, crosses tests its other end
						// against the same limit. A crossing segment is cut at both span ends;
						// otherwise it is trimmed to the limit.
						bool crosses;
						if(!before) {
							crosses = seg.BE() <= limit;
						}
						else {
							crosses = seg.W() >= limit;
						}
						// Four points: seg.car, then SE.XC(node) and SE.XC(node)+SE.SN(node), then
						// seg.P. When KT is set and the segment does not cross, the middle ys
						// values are overwritten with the limit.
						double[] xs = new double[4];
						double[] ys = new double[4];
						xs[0] = seg.car.S;
						xs[1] = SE.XC(node);
						xs[2] = SE.XC(node) + SE.SN(node);
						xs[3] = seg.P.S;
						ys[0] = seg.car.P;
						ys[1] = seg.car.P;
						ys[2] = seg.P.P;
						ys[3] = seg.P.P;
						// atLeft and atRight test whether seg's S range strictly contains each
						// span end. Example: car.S 0 and P.S 20 against a span of 5..12 set both.
						bool atLeft = seg.car.S < SE.XC(node) && seg.P.S > SE.XC(node);
						bool atRight = seg.P.S > SE.XC(node) + SE.SN(node) && seg.car.S < SE.XC(node) + SE.SN(node);
						if(crosses) {
							// With KT, seg is reshaped in place. Without it, the parts outside the
							// span become new UKC pieces linked by L, and seg is then reset.
							if(KT) {
								if(atLeft && atRight) {
									this.P(seg,xs,ys,seg.CE());
									// Side 8 is cleared so seg leaves its partners' opposite lists
									// before seg.car moves to the far span end.
									this.S(seg,(sbyte) 8);
									seg.car = new RY(SE.XC(node) + SE.SN(node),seg.car.P);
								}
								else if(atLeft) {
									seg.P = new RY(SE.XC(node),seg.P.P);
									this.S(seg,(sbyte) 4);
								}
								else if(atRight) {
									seg.car = new RY(SE.XC(node) + SE.SN(node),seg.car.P);
									this.S(seg,(sbyte) 8);
								}
								else if(!RT) {
									seg.P = new RY(seg.P.S,seg.car.P);
								}
								else {
									seg.car = new RY(SE.XC(node),seg.car.P);
									seg.P = new RY(SE.XC(node) + SE.SN(node),seg.car.P);
								}
							}
							else {
								if(atLeft) {
									// The left piece runs from seg.car to SE.XC(node). Side code 8
									// is passed only when a right piece also follows.
									UKC piece = new UKC(seg.car.S,seg.car.P,SE.XC(node),seg.P.P,seg.CE());
									if(atRight) {
										this.S(seg,piece,(sbyte) 8);
									}
									else {
										this.S(seg,piece);
									}
									this.S(seg,piece,seg.CE(),true);
									this.L(seg,piece);
								}
								if(atRight) {
									UKC piece = new UKC(SE.XC(node) + SE.SN(node),seg.car.P,seg.P.S,seg.P.P,seg.CE());
									if(atLeft) {
										this.S(seg,piece,(sbyte) 4);
									}
									else {
										this.S(seg,piece);
									}
									this.S(seg,piece,seg.CE(),false);
									this.L(seg,piece);
								}
								// After splitting, seg.P takes seg.car.P as its second coordinate
								// when RT is unset; otherwise seg is moved to cover exactly the
								// span.
								if(!RT) {
									seg.P = new RY(seg.P.S,seg.car.P);
								}
								else {
									seg.car = new RY(SE.XC(node),seg.car.P);
									seg.P = new RY(SE.XC(node) + SE.SN(node),seg.car.P);
								}
							}
						}
						else {
							// low and high bound the pieces between seg's own end and the limit.
							// Example: before false, car.P 3 and limit 16 give 3..16. With KT, the
							// same bound goes into ys instead.
							double low = 0.0;
							double high = 0.0;
							if(!KT) {
								if(!before) {
									low = seg.car.P;
									high = limit;
								}
								else {
									low = limit;
									high = seg.P.P;
								}
							}
							else {
								if(!before) {
									ys[1] = seg.car.P;
									ys[2] = limit;
								}
								else {
									ys[1] = limit;
									ys[2] = seg.P.P;
								}
							}
							if(KT) {
								if(atLeft && atRight) {
									this.P(seg,xs,ys,seg.CE());
									this.S(seg,xs,ys,seg.CE());
								}
								else if(atLeft) {
									this.P(seg,xs,ys,seg.CE());
								}
								else if(atRight) {
									this.S(seg,xs,ys,seg.CE());
								}
							}
							else {
								if(atLeft) {
									UKC piece = new UKC(seg.car.S,low,SE.XC(node),high,seg.CE());
									if(atRight) {
										this.S(seg,piece,(sbyte) 8);
									}
									else {
										this.S(seg,piece);
									}
									this.S(seg,piece,seg.CE(),true);
									this.L(seg,piece);
								}
								if(atRight) {
									UKC piece = new UKC(SE.XC(node) + SE.SN(node),low,seg.P.S,high,seg.CE());
									if(atLeft) {
										this.S(seg,piece,(sbyte) 4);
									}
									else {
										this.S(seg,piece);
									}
									this.S(seg,piece,seg.CE(),false);
									this.L(seg,piece);
								}
							}
							// The end facing the node moves to the limit (with KT) or to the piece
							// bound, and done then stops the walk.
							if(KT) {
								if(!before) {
									seg.car = new RY(seg.car.S,limit);
								}
								else {
									seg.P = new RY(seg.P.S,limit);
								}
							}
							else {
								if(!before) {
									seg.car = new RY(seg.car.S,high);
								}
								else {
									seg.P = new RY(seg.P.S,low);
								}
							}
							done = true;
						}
					}
					TSE(edge.W(o));
				}
			}
			else {
				// The same procedure with the coordinate roles swapped. The limit comes from SE.XC
				// and SE.SN, the cuts fall at SE.BN and SE.BN+SE.CN, and side codes 1 and 2
				// replace 8 and 4.
				before = segment.O() < SE.WC(node).S;
				if(!before) {
					limit = SE.XC(node) + SE.SN(node) + margin;
				}
				else {
					limit = SE.XC(node) - margin;
				}
				done = false;
				for(YBE it = edges.DS();it.O && !done;it.G()) {
					ABE edge = it.PE;
					JKC seg = (JKC) MS.Q(edge.W(o));
					if(seg != null) {
						bool reached;
						if(!before) {
							reached = seg.W() >= limit;
						}
						else {
							reached = seg.BE() <= limit;
						}
						if(reached) {
							return;
						}
						bool crosses;
						if(!before) {
							crosses = seg.BE() <= limit;
						}
						else {
							crosses = seg.W() >= limit;
						}
						double[] xs = new double[4];
						double[] ys = new double[4];
						xs[0] = seg.car.S;
						xs[1] = seg.car.S;
						xs[2] = seg.P.S;
						xs[3] = seg.P.S;
						ys[0] = seg.car.P;
						ys[1] = SE.BN(node);
						ys[2] = SE.BN(node) + SE.CN(node);
						ys[3] = seg.P.P;
						// atTop and atBottom are the P-coordinate counterparts of atLeft and
						// atRight.
						bool atTop = seg.car.P < SE.BN(node) && seg.P.P > SE.BN(node);
						bool atBottom = seg.P.P > SE.BN(node) + SE.CN(node) && seg.car.P < SE.BN(node) + SE.CN(node);
						if(crosses) {
							if(KT) {
								if(atTop && atBottom) {
									this.P(seg,xs,ys,seg.CE());
									this.S(seg,(sbyte) 1);
									seg.car = new RY(seg.car.S,SE.BN(node) + SE.CN(node));
								}
								else if(atTop) {
									seg.P = new RY(seg.P.S,SE.BN(node));
									this.S(seg,(sbyte) 2);
								}
								else if(atBottom) {
									seg.car = new RY(seg.car.S,SE.BN(node) + SE.CN(node));
									this.S(seg,(sbyte) 1);
								}
								else if(!RT) {
									seg.P = new RY(seg.car.S,seg.P.P);
								}
								else {
									seg.car = new RY(seg.car.S,SE.BN(node));
									seg.P = new RY(seg.car.S,SE.BN(node) + SE.CN(node));
								}
							}
							else {
								if(atTop) {
									UKC piece = new UKC(seg.car.S,seg.car.P,seg.P.S,SE.BN(node),seg.CE());
									if(atBottom) {
										this.S(seg,piece,(sbyte) 1);
									}
									else {
										this.S(seg,piece);
									}
									this.S(seg,piece,seg.CE(),true);
									this.L(seg,piece);
								}
								if(atBottom) {
									UKC piece = new UKC(seg.car.S,SE.BN(node) + SE.CN(node),seg.P.S,seg.P.P,seg.CE());
									if(atTop) {
										this.S(seg,piece,(sbyte) 2);
									}
									else {
										this.S(seg,piece);
									}
									this.S(seg,piece,seg.CE(),false);
									this.L(seg,piece);
								}
								if(!RT) {
									seg.P = new RY(seg.car.S,seg.P.P);
								}
								else {
									seg.car = new RY(seg.car.S,SE.BN(node));
									seg.P = new RY(seg.car.S,SE.BN(node) + SE.CN(node));
								}
							}
						}
						else {
							double low = 0.0;
							double high = 0.0;
							if(!KT) {
								if(!before) {
									low = seg.car.S;
									high = limit;
								}
								else {
									low = limit;
									high = seg.P.S;
								}
							}
							else {
								if(!before) {
									xs[1] = seg.car.S;
									xs[2] = limit;
								}
								else {
									xs[1] = limit;
									xs[2] = seg.P.S;
								}
							}
							if(KT) {
								if(atTop && atBottom) {
									this.P(seg,xs,ys,seg.CE());
									this.S(seg,xs,ys,seg.CE());
								}
								else if(atTop) {
									this.P(seg,xs,ys,seg.CE());
								}
								else if(atBottom) {
									this.S(seg,xs,ys,seg.CE());
								}
							}
							else {
								if(atTop) {
									UKC piece = new UKC(low,seg.car.P,high,SE.BN(node),seg.CE());
									if(atBottom) {
										this.S(seg,piece,(sbyte) 1);
									}
									else {
										this.S(seg,piece);
									}
									this.S(seg,piece,seg.CE(),true);
									this.L(seg,piece);
								}
								if(atBottom) {
									UKC piece = new UKC(low,SE.BN(node) + SE.CN(node),high,seg.P.P,seg.CE());
									if(atTop) {
										this.S(seg,piece,(sbyte) 2);
									}
									else {
										this.S(seg,piece);
									}
									this.S(seg,piece,seg.CE(),false);
									this.L(seg,piece);
								}
							}
							if(KT) {
								if(!before) {
									seg.car = new RY(limit,seg.car.P);
								}
								else {
									seg.P = new RY(limit,seg.P.P);
								}
							}
							else {
								if(!before) {
									seg.car = new RY(high,seg.car.P);
								}
								else {
									seg.P = new RY(low,seg.P.P);
								}
							}
							done = true;
						}
					}
					TSE(edge.W(o));
				}
			}
		}

		/// <summary>
		/// Removes every cell whose value is this segment, compared by reference, so duplicate
		/// entries are all removed.
		/// </summary>
		private void S(MBE list,JKC segment) {
			for(JU a = list.JE();a.O;a.G()) {
				if(a.SE == (object) segment) {
					list.DE(a);
				}
			}
		}

		/// <summary>
		/// For each cell, looks up the TPC of the node it holds and removes segment from that TPC's
		/// list picked by side. Codes other than the eight listed do nothing.
		/// </summary>
		private void P(MBE list,JKC segment,sbyte side) {
			for(JU a = list.JE();a.O;a.G()) {
				TPC b = (TPC) IS.Q((KSE) a.SE);
				switch(side) {
					case 1 :
						this.S(b.bsk,segment);
						break;
					case 2 :
						this.S(b.bsm,segment);
						break;
					case 4 :
						this.S(b.bsq,segment);
						break;

					case 8 :
						this.S(b.bso,segment);
						break;

					case 10 :
						this.S(b.bsl,segment);
						break;

					case 20 :
						this.S(b.bsn,segment);
						break;

					case 40 :
						this.S(b.bsr,segment);
						break;

					case 80 :
						this.S(b.bsp,segment);
						break;
				}
			}
		}

		/// <summary>
		/// Detaches segment from one side. Entries under that side are removed from each partner's
		/// opposite list and then cleared; the codes pair as 1/2, 4/8, 10/20 and 40/80. A segment
		/// with no TPC is left untouched.
		/// </summary>
		private void S(JKC segment,sbyte side) {
			TPC a = (TPC) AS.Q(segment);
			if(a == null) {
				return;
			}
			switch(side) {
				case 1 :
					this.P(a.bsk,segment,(sbyte) 2);
					a.bsk.Clear();
					this.P(a.bsl,segment,(sbyte) 20);
					a.bsl.Clear();
					break;

				case 2 :
					this.P(a.bsm,segment,(sbyte) 1);
					a.bsm.Clear();
					this.P(a.bsn,segment,(sbyte) 10);
					a.bsn.Clear();
					break;

				case 4 :
					this.P(a.bsq,segment,(sbyte) 8);
					a.bsq.Clear();
					this.P(a.bsr,segment,(sbyte) 80);
					a.bsr.Clear();
					break;

				case 8 :
					this.P(a.bso,segment,(sbyte) 4);
					a.bso.Clear();
					this.P(a.bsp,segment,(sbyte) 40);
					a.bsp.Clear();
					break;
			}
		}

		/// <summary>
		/// Registers piece under a fresh node mapped both ways. It then connects piece to each
		/// neighbour whose range overlaps piece's EE()..SE() range, copying the ZS value of the
		/// original edge. Example: a piece at 2..5 links a neighbour at 4..9 but not one at 5..9,
		/// since touching ends are excluded.
		/// </summary>
		private void L(JKC segment,JKC piece) {
			double[] a = new double[2];
			double b = piece.EE();
			double c = piece.SE();
			KSE o = (KSE) QS.Q(segment);
			KSE ao = AE.IE();
			MS.H(ao,piece);
			QS.R(piece,ao);
			for(YBE @as = o.ME();@as.O;@as.G()) {
				ABE bo = @as.PE;
				KSE by = bo.W(o);
				JKC @do = (JKC) MS.Q(by);
				if(@do == null) {
					continue;
				}
				// CE() selects the P coordinates for the overlap test; otherwise the S coordinates
				// are used.
				if(segment.CE()) {
					a[0] = @do.car.P;
					a[1] = @do.P.P;
				}
				else {
					a[0] = @do.car.S;
					a[1] = @do.P.S;
				}
				if(a[0] >= c) {
					continue;
				}
				if(a[1] <= b) {
					continue;
				}
				ABE @if = AE.ZE(ao,by);
				ZS.H(@if,ZS.Q(bo));
			}
		}

		/// <summary>
		/// Builds the WPC and sets its numeric options. IE is assigned here only when CE is
		/// nonzero, and it is the list Q iterates.
		/// </summary>
		private WPC D() {
			SP = new PNS();
			WPC a;
			// When CE is zero or KL is set, the WPC gets an empty list; otherwise it gets the
			// second list from L().
			if(CE == (sbyte) 0) {
				a = new WPC(SE,new UBE());
			}
			else {
				UBE[] b = L();
				IE = b[0];
				UBE c = b[1];
				if(KL) {
					a = new WPC(SE,new UBE());
				}
				else {
					a = new WPC(SE,c);
				}
			}
			SP.T();
			int o;
			// o is 5 unless ZP selects QP. Example: o 5, NE unset and FE 3 give 5*2*3 = 30, with
			// TEE added unless ZSE is set.
			if(!ZP) {
				o = 5;
			}
			else {
				o = QP;
			}
			double ao;
			if(NE) {
				ao = o * LE;
			}
			else {
				ao = o * 2 * FE;
			}
			if(!ZSE) {
				ao += this.TEE;
			}
			a.P(ao);
			double @as;
			if(NE) {
				@as = 0.5;
			}
			else {
				@as = FE;
			}
			a.S(@as);
			a.S(true);
			a.S((sbyte) 8);
			return a;
		}

		/// <summary>
		/// Fills both candidate lists of every edge. Then, for nodes marked in SE.RE(THE.S), it
		/// replaces each list that P(DES) rejects with the node's layout list.
		/// </summary>
		private void M() {
			for(YBE edges = SE.ZS();edges.O;edges.G()) {
				ABE a = edges.PE;
				NPC info = (NPC) JS.Q(a);
				DES b = MKC.P((zaldaNia.jalsaTro.Algorithms.Graph) SE,a,true);
				b = MKC.P(SE,a,b,true);
				DES c = MKC.P((zaldaNia.jalsaTro.Algorithms.Graph) SE,a,false);
				c = MKC.P(SE,a,c,false);
				// For edges with BE set, a missing list at either end becomes new IES(1), so MKC.P
				// receives both lists.
				if(a.BE) {
					if(b == null) {
						b = new IES(1);
					}
					if(c == null) {
						c = new IES(1);
					}
					MKC.P(SE,a,b,c);
				}
				info.S(true,b);
				info.S(false,c);
			}
			OBE marked = SE.RE(THE.S);
			// A null map ends the method after the first loop; nodes that the map gives null for
			// are skipped.
			if(marked == null) {
				return;
			}
			for(REE nodes = SE.IS();nodes.O;nodes.G()) {
				KSE by = nodes.RE;
				if(marked.Q(by) == null) {
					continue;
				}
				MYE.VYE layout = this.P(by);
				for(YBE @if = by.ME();@if.O;@if.G()) {
					ABE edge = @if.PE;
					NPC @in = (NPC) JS.Q(edge);
					// atSource picks which end's list belongs to this node; when the node is both
					// ends of an edge, the source end is used.
					bool atSource = edge.O.Equals(by);
					DES current = @in.R(atSource);
					// Lists that already pass P(DES) are kept. Others are replaced and flagged
					// through S(true, atSource).
					if(P(current)) {
						continue;
					}
					@in.S(atSource,(DES) layout.S());
					@in.S(true,atSource);
				}
			}
		}

		/// <summary>
		/// Returns true when the list is non-null, G is false, and some entry has H set or lacks
		/// any of the flags MME.S, T, P or L. Entries with H clear and all four flags do not count.
		/// </summary>
		private static bool P(DES candidates) {
			if(candidates == null) {
				return false;
			}
			if(candidates.G) {
				return false;
			}
			HG a = candidates.HE();
			while(a.I) {
				EHE b = (EHE) a.Z();
				if(b.H) {
					return true;
				}
				if(!b.D(MME.S)) {
					return true;
				}
				if(!b.D(MME.T)) {
					return true;
				}
				if(!b.D(MME.P)) {
					return true;
				}
				if(!b.D(MME.L)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs M first so every edge has its lists, turns them into segments for the IE edges, and
		/// hands every other edge to S(edge,true/false). a marks the IE edges and is passed to
		/// SE.SC at the end.
		/// </summary>
		private void Q() {
			M();
			XBE a = SE.BC();
			for(YBE b = IE.DS();b.O;b.G()) {
				ABE c = b.PE;
				this.P(c,true);
				this.P(c,false);
				a.U(c,true);
			}
			for(YBE o = SE.ZS();o.O;o.G()) {
				ABE ao = o.PE;
				if(a.M(ao)) {
					continue;
				}
				this.S(ao,true);
				this.S(ao,false);
			}
			SE.SC(a);
		}

		/// <summary>
		/// Turns one end's candidate list into segments. For each entry with H set, it asks
		/// S(b,coord,side) for a segment on each flagged side, attaches the edge with the opposite
		/// side code, and records the pair in o.
		/// </summary>
		private void P(ABE edge,bool source) {
			NPC a = (NPC) JS.Q(edge);
			KSE b;
			if(source) {
				b = edge.O;
			}
			else {
				b = edge.G;
			}
			DES c = a.R(source);
			MBE o = new MBE();
			if(c == null) {
				return;
			}
			if(c.G) {
				return;
			}
			// ao stays true only while every entry has H set; entries without H are skipped.
			bool ao = true;
			HG @as = c.HE();
			while(@as.I) {
				EHE bo = (EHE) @as.Z();
				if(!bo.H) {
					ao = false;
					continue;
				}
				if(bo.D(MME.S)) {
					// Sides 1 and 2 offset SE.YC(b) by bo.U, and sides 4 and 8 offset SE.OC(b) by
					// bo.O. Example: YC 10 and U 3 give 13.
					double by = SE.YC(b) + bo.U;
					JKC @do = this.S(b,by,(sbyte) 1);
					if(@do != null) {
						((UKC) @do).S(edge,by,(sbyte) 2,source);
						o.M(new NPC.CPC(@do,bo));
					}
				}
				if(bo.D(MME.T)) {
					double @if = SE.YC(b) + bo.U;
					JKC @in = this.S(b,@if,(sbyte) 2);
					if(@in != null) {
						((UKC) @in).S(edge,@if,(sbyte) 1,source);
						o.M(new NPC.CPC(@in,bo));
					}
				}
				if(bo.D(MME.P)) {
					double @is = SE.OC(b) + bo.O;
					JKC on = this.S(b,@is,(sbyte) 4);
					if(on != null) {
						((UKC) on).S(edge,@is,(sbyte) 8,source);
						o.M(new NPC.CPC(on,bo));
					}
				}
				if(bo.D(MME.L)) {
					double or = SE.OC(b) + bo.O;
					JKC and = this.S(b,or,(sbyte) 8);
					if(and != null) {
						((UKC) and).S(edge,or,(sbyte) 4,source);
						o.M(new NPC.CPC(and,bo));
					}
				}
			}
			// When every entry had H and o.G holds, the edge goes to XP.M and the list stays as it
			// is. When o.G is false, the collected pairs are stored for this end.
			if(ao && o.G) {
				XP.M(edge);
				return;
			}
			if(!o.G) {
				a.S(source,o);
			}
		}
	}
}
