/*
 * Holds, for one region given by base-class bounds, ordered VTW lists B and C and two VTm lists in
 * D chosen by a flag. B takes segments whose coordinate lies in [z(), q()], clipped to [u(), w()];
 * C takes them with the two ranges swapped. Both lists stay sorted by coordinate t. Lookups and
 * removals pick a direction filter: W must equal u() or cee must equal w().
 */
using System;
using System.IO;

namespace B
{
	internal sealed class Dxi : GF
	{
		public Dxi(double minX, double minY, double maxX, double maxY, bool nullBoundsOk) : base(minX, minY, maxX, maxY, nullBoundsOk)
		{
			// A value of -1 means Bs(DS, DS) has no cached count. Index 0 of D serves calledFromY
			// true and index 1 serves false.
			this.cachedCount = -1;
			this.D = new Dx[2];
		}

		/// <summary>
		/// Adds a segment for iExpterm at newCoord unless newCoord lies outside [z(), q()]. The
		/// span is clipped to [u(), w()] after the two helpers combine its ends.
		/// </summary>
		public void L(Dz iExpterm, double newCoord, double segStart, double segEnd) {
			if(newCoord < z()) { return; }
			if(newCoord > q()) { return; }

			double nSegStart = xb.A(segStart, segEnd, 206, 170);
			segEnd = CE.VCO.e(segStart, segEnd, 'ͤ', 'ͨ');
			segStart = nSegStart;
			if(segStart < u()) { segStart = u(); }
			if(segEnd > w()) { segEnd = w(); }

			// Sorted insert by t. Entries with an equal t but another Dz are passed over, while an
			// equal t with the same Dz adds nothing. For example, with t = 1, 3 (other Dz), 5,
			// inserting at 3 goes before 5.
			Dxi.VTW newSeg = null;
			if(B != null) {
				bool inserted = false;
				Dj fg = B.G;
				while(fg != null && !inserted) {
					double a_lSegC = ((Dxi.VTW)fg.l).t;

					if(a_lSegC < newCoord) {
						fg = B.ar(fg);
						continue;
					}
					if(a_lSegC != newCoord) {
						newSeg = new Dxi.VTW(iExpterm, newCoord, segStart, segEnd);
						fg = B.C(newSeg, fg);
						inserted = true;
						continue;
					}
					Dz ao = ((Dxi.VTW)fg.l).k;
					if(ao == iExpterm) {
						// each space is connected at most once
						inserted = true;
						continue;
					}
					fg = B.ar(fg);
				}
				// Every entry has a smaller or equal t, so the segment is appended.
				if(!inserted) {
					newSeg = new Dxi.VTW(iExpterm, newCoord, segStart, segEnd);
					B.Add(newSeg);
				}
				return;
			}
			this.B = new Dx();
			newSeg = new Dxi.VTW(iExpterm, newCoord, segStart, segEnd);
			this.B.Add(newSeg);
		}

		public void E() {
			if(B != null) {
				Console.Out.WriteLine("rp = " + this);
				Dq buf_A = B.Y();
				while(buf_A.C) { 
					System.IO.TextWriter fg = Console.Out;
					fg.WriteLine("  reg seg = " + (Dxi.VTW)buf_A.M);
					buf_A.T();
				}
			}
		}

		/// <summary>
		/// Returns null rather than a cursor when nothing was ever inserted.
		/// </summary>
		public Dq X() {
			if (this.B != null) { return this.B.Y(); }
			return null;
		}
		
		/// <summary>
		/// Removes only the first entry at segCoordToRemove among those passing the direction
		/// filter. When horizontal, W must equal u(); otherwise cee must equal w().
		/// </summary>
		public void Bs(double segCoordToRemove, bool isHor) {
			if(B != null) {
				double buf_TrueSegRB_minAbs = u();
				double buf_TrueSegRB_maxAbs = w();
				bool removed = false;
					
				Dq regSegRB = B.Y();
				while(regSegRB.C && !removed) { 
					Dxi.VTW buf_regSegRB = (Dxi.VTW)regSegRB.M; 
					if(isHor) {
						if(buf_regSegRB.W != buf_TrueSegRB_minAbs) {
							regSegRB.T();
							continue;
						}
					} else {
						if(buf_regSegRB.cee != buf_TrueSegRB_maxAbs) {
							regSegRB.T();
							continue;
						}
					}
					
					if(segCoordToRemove == buf_regSegRB.t) {
						this.B.RemoveAt(regSegRB);
						removed = true;
					}
					regSegRB.T();
				}
			}
		}

		//
		// removes the first reg seg of [iExpterm] that has [segCoordToRemove] as coordinate
		public void yG(Dz iExpterm, double segCoordToRemove, bool isHor) {
			// Entries that fail the direction filter or belong to another Dz are skipped before
			// the coordinate is tested.
			if(B != null) {
				double buf_TrueSegRB_minAbs = u();
				double buf_TrueSegRB_maxAbs = w();
				bool removed = false;
					
				Dq regSegRB = B.Y();
				while(regSegRB.C && !removed) { 
					Dxi.VTW buf_regSegRB = (Dxi.VTW)regSegRB.M; 
					if(isHor) {
						if(buf_regSegRB.W != buf_TrueSegRB_minAbs) {
							regSegRB.T();
							continue;
						}
					} else {
						if(buf_regSegRB.cee != buf_TrueSegRB_maxAbs) {
							regSegRB.T();
							continue;
						}
					}

					if(! (buf_regSegRB.k == iExpterm)) { 
						regSegRB.T();
						continue; 
					}

					if(segCoordToRemove == buf_regSegRB.t) {
						this.B.RemoveAt(regSegRB);
						removed = true;
					}
					regSegRB.T();
				}
			}
			return;
		}
		
		/// <summary>
		/// Removes the first node holding this exact instance; matching is by reference, so an
		/// equal-valued copy stays.
		/// </summary>
		public void b(Dxi.VTW s) {
			if(B != null) {
				bool buf_b = false;
				Dq byUS = B.Y();
				while(byUS.C && !buf_b) { 
					Dxi.VTW buf_s = (Dxi.VTW)byUS.M; 
					if(buf_s == s) { 
						B.RemoveAt(byUS);
						buf_b = true;
					}
					byUS.T();
				}
			}
		}
		
		/// <summary>
		/// Returns the first iExpterm segment that passes the direction filter, or null; the scan
		/// stops at the first match.
		/// </summary>
		public Dxi.VTW Bs(Dz iExpterm, bool isHor) {
			if(B != null) {
				Dxi.VTW foundSeg = null;
				double segStart = u(), segEnd = w();
				bool nonOrthoSeg = false;

				Dq byUS = B.Y();
				while(byUS.C && !nonOrthoSeg) {
					Dxi.VTW s = (Dxi.VTW)byUS.M;
					
					bool buf_BOk = false;
					if(isHor) {
						buf_BOk = s.W == segStart;
					} else {
						buf_BOk = s.cee == segEnd;
					}
		
					if(! buf_BOk) {
						byUS.T(); 
						continue;
					}
	
					if(s.k == iExpterm) { 
						foundSeg = s;
						nonOrthoSeg = true;
					}
					byUS.T();
				}
				return foundSeg;
			}
			return null;
		}

		/// <summary>
		/// Scans all of B with no direction filter and keeps the last segment owned by ao.
		/// </summary>
		public Dxi.VTW a(Dz ao) {
			if(B != null) {
				Dxi.VTW foundSeg = null;
				double segStart = u(), segEnd = w();
				
				Dq byUS = B.Y();
				while(byUS.C) {
					Dxi.VTW s = (Dxi.VTW)byUS.M;
					if(s.k == ao) {
						foundSeg = s;
					}
					byUS.T();
				}
				return foundSeg;
			}
			return null;
		}
		
		/// <summary>
		/// Replaces obsoletOur in place with a new VTW of the same owner and t. Its span comes from
		/// the exits' bd values, or their r values when vt is set, combined with u() and w().
		/// Because t is unchanged, the order is kept; if obsoletOur is not in B, nothing changes.
		/// </summary>
		public void yG(Dxi.VTW obsoletOur, DV startExit, DV endExit) {
			if(B != null) {
				double ourNewMin = xb.A(startExit.bd, endExit.bd, 369, 277), ourNewMax = CE.VCO.e(startExit.bd, endExit.bd, '̢', '̮');
				if( vt ) {
					ourNewMin = xb.A(startExit.r, endExit.r, 240, 148);
					ourNewMax = CE.VCO.e(startExit.r, endExit.r, 'ȯ', 'ȣ');
				}
				ourNewMin = CE.VCO.e(ourNewMin, u(), 'Þ', 'Ò');
				ourNewMax = xb.A(ourNewMax, w(), 109, 9);
				
				Dxi.VTW updatedObsOur = new Dxi.VTW(obsoletOur.k, obsoletOur.t, ourNewMin, ourNewMax);	
				bool isAdapted = false;
				Dj under = B.G;
				while(under != null) {
					if(under.l == obsoletOur) {
						under.l = updatedObsOur;
						isAdapted = true;
						break;
					}
					under = B.ar(under);
				}
			}
			return;
		}
		
		/// <summary>
		/// Moves old to coordToInsert while keeping B ordered by t. A coordinate outside [z(),
		/// q()], or equal to the current one, is ignored.
		/// </summary>
		public void Bs(Dxi.VTW old, double coordToInsert) {
			if(B != null) {
				if(coordToInsert < z()) { return; }  
				if(coordToInsert > q()) { return; }  
				if(coordToInsert == old.t) { return; }
				
				bool actualOurSeg = false;
				// Moving down, the new slot lies before old's node. So old is inserted first, and
				// the scan that follows, starting at the slot, meets and removes its earlier node.
				if(coordToInsert < old.t) {
					Dj under = B.G;
					while(under != null && !actualOurSeg) {
						double bufA_our = ((Dxi.VTW)under.l).t;
						if(bufA_our < coordToInsert) {
							under = B.ar(under);
							continue;
						}
						
						if(bufA_our != coordToInsert) {
							// sorted insert old with new [coord] value...	
							old.f(coordToInsert);
							B.C(old, under);
							actualOurSeg = true;
							continue;
						}

						// If the same Dz already has an entry at coordToInsert, old is only
						// removed, not reinserted, and it keeps its t.
						Dz ao = ((Dxi.VTW)under.l).k;
						if(ao == old.k) {
							actualOurSeg = true;
							continue;
						}
						under = B.ar(under);
					}

					// remove the old entry from the current position on
					bool removed = false;
					while(under != null && !removed) {
						if((Dxi.VTW)under.l == old) {
							B.@as(under);
							removed = true;
							continue;
						}
						under = B.ar(under);
					}
					return;
				}

				// Moving up, old is unlinked first. The search for its new slot then resumes from
				// there, since every entry before it has a smaller t.
				bool foundSame = false;
				Dj over = B.G;
				while(over != null && !foundSame) {
					if((Dxi.VTW)over.l == old) {
						B.@as(over);
						foundSame = true;
						continue;
					}
					over = B.ar(over);
				}

				foundSame = false;
				while(over != null && !foundSame) {
					double bufA_our = ((Dxi.VTW)over.l).t;
					if(bufA_our < coordToInsert) {
						over = B.ar(over);
						continue;
					}
					
					if(bufA_our != coordToInsert) {
						// sorted insert old with new [coord] value...	
						old.f(coordToInsert);
						over = B.C(old, over);
						foundSame = true;
						continue;
					}

					Dz ao = ((Dxi.VTW)over.l).k;
					if(ao == old.k) {
						foundSame = true;
						continue;
					}
					over = B.ar(over);
				}
				// Reached when the end of the list is hit or old was not in B; old is appended
				// with the new coordinate.
				if(!foundSame) {
					old.f(coordToInsert);
					B.Add(old);
				}
			}
		}

		/// <summary>
		/// Returns NaN when B was never created or B.A holds; otherwise it returns the t of the
		/// entry B.t returns.
		/// </summary>
		public double c() {
			if( (this.B == null) || (this.B.A) ) { return double.NaN; }
			Dxi.VTW buf = (Dxi.VTW)this.B.t;
			return buf.t;
		}
		
		public double f() {
			if( (this.B == null) || (this.B.A) ) { return double.NaN; }
			Dxi.VTW buf = (Dxi.VTW)this.B.u;
			return buf.t;
		}

		/// <summary>
		/// Returns the number of VTm entries in D[0] for true or D[1] for false, and 0 before any
		/// were added.
		/// </summary>
		public int d(bool calledFromY) {
			int buf_selection = ((calledFromY)? 0 : 1);
			
			if (D[buf_selection] == null) { return 0; }
			return D[buf_selection].C;
		}
		
		/// <summary>
		/// Creates the selected list on first use and appends an entry for coord and term without
		/// checking for duplicates.
		/// </summary>
		public Dxi.VTm yG(double coord, double term, bool calledFromY) {
			int buf_index = (calledFromY)? 0 : 1;
			if (D[buf_index] == null) { D[buf_index] = new Dx(); }
			
			Dxi.VTm np = new VTm(coord, term);
			D[buf_index].Add(np);
			return np;
		}

		/// <summary>
		/// Removes from each of the two lists only the first VTm whose k equals coordinate.
		/// </summary>
		public void a(double coordinate) {
			for(int i = 0; i < 2; ++i) {
				if(D[i] != null) {
					Dq it = D[i].Y();
					while(it.C) {
						Dxi.VTm buf_rep = (Dxi.VTm)(it.M);
						if(coordinate != buf_rep.k) { it.T(); continue; }
						D[i].RemoveAt(it);
						break;
					}
				}
			}
		}
		
		public Dx c(bool calledFromY) {
			return D[((calledFromY)? 0 : 1)];
		}
		
		public void a(bool doIt) {
			Console.Out.WriteLine("____DEBUG_printEstCoordsSpaceInfos()");
			int buf_index = doIt ? 0 : 1;
			if(D[buf_index] == null) {  
				Console.Out.WriteLine("  no estimated coords[" + buf_index +"] available"); 
				return; 
			}
			Console.Out.WriteLine("  estimated coords[" + buf_index+ "] = "+ D[buf_index]);
		}

		public bool d() {
			return spaceUsageOk;
		}

		public void e(bool value) {
			spaceUsageOk = value;
		}
		
		public void b(bool doIt) {
			int i = doIt ? 0 : 1; 
			if(D[i] != null) {
				D[i].Clear();
			}
		}
		
		/// <summary>
		/// Compared with L, the ranges swap roles. t must lie within [u(), w()], and the span must
		/// overlap (z(), q()); merely touching at an end is rejected. The span is then combined
		/// with those bounds.
		/// </summary>
		public void a(VTW nSegYbcn) {
			if(nSegYbcn.t < u()) { return; }
			if(nSegYbcn.t > w()) { return; }
			if(nSegYbcn.cee <= z()) { return; }
			if(nSegYbcn.W >= q()) { return; }
			
			double segFrom = CE.VCO.e(z(), nSegYbcn.W, 'ɦ', 'ɪ');
			double segTo = xb.A(q(), nSegYbcn.cee, 393, 493);
			
			// Same sorted insert as L: entries with an equal t of other owners are passed over,
			// and an equal t of the same owner adds nothing.
			VTW newSeg = null;
			if(C != null) {
				bool inserted = false;
				Dj fp = C.G;
				while(fp != null && !inserted) {
					double under_AsSegC = ((Dxi.VTW)fp.l).t;
					if(under_AsSegC < nSegYbcn.t) {
						fp = C.ar(fp);
						continue;
					}
					
					if(under_AsSegC != nSegYbcn.t) {
						newSeg = new Dxi.VTW(nSegYbcn.k, nSegYbcn.t, segFrom, segTo);
						fp = C.C(newSeg, fp);
						inserted = true;
						continue;
					}

					Dz under_AsSegD = ((Dxi.VTW)fp.l).k;
					if(under_AsSegD == nSegYbcn.k) {
						// seg equalize => do nth
						inserted = true;
						continue;
					}
					fp = C.ar(fp);
				}
				if(!inserted) {
					newSeg = new Dxi.VTW(nSegYbcn.k, nSegYbcn.t, segFrom, segTo);
					C.Add(newSeg);
				}
				return;
			} 
			
			// ownsOrthSegs becomes true only when C is created here, and U() requires it before
			// clearing.
			this.C = new Dx();
			newSeg = new Dxi.VTW(nSegYbcn.k, nSegYbcn.t, segFrom, segTo);
			this.C.Add(newSeg);
			this.ownsOrthSegs = true;
		}

		/// <summary>
		/// True when another owner's segment at exactly coord spans pos, ends inclusive. Since C is
		/// sorted by t, the scan stops at the first larger t. For example, e1 at 4 spanning 0..10
		/// gives true for pos 5 with ao e2.
		/// </summary>
		public bool yG(double pos, double coord, Dz ao) {
			if(C != null) {
				bool done = false;
				bool found = false;
				Dq byUS = C.Y();
				while(byUS.C && !done) { 
					Dxi.VTW s = (Dxi.VTW)byUS.M;
					if(s.t == coord && s.k != ao) {
						if(pos >= s.W && pos <= s.cee) {
							done = true;
							found = true; // found()=true => early exit...
						}
					} else if(s.t > coord) {
						done = true;
					}
					byUS.T();
				}
				return found;
			}
			return false;
		}
		
		public void U() {
			if(this.C != null) {
				if(ownsOrthSegs) {
					this.C.Clear();
				}
			}
		}
	
		/// <summary>
		/// Counts distinct coordinates above z() - 1 by skipping any entry not larger than the last
		/// one counted; for example, coordinates 2, 2 and 5 give 2.
		/// </summary>
		public int Bs(DS optionalMarker, DS GWES) {
			if(this.cachedCount != -1) { return this.cachedCount; }
			if(this.B == null) { return 0; }
			
			int ind = 0;
			// Starting the threshold at z() - 1 also skips entries at or below that value. For
			// example, with z() = 0, coordinates -3, 0, 4 give 2.
			double _ma = z() - 1d;
	
			Dq it = this.B.Y();
			while(it.C) { 
				Dxi.VTW BOk = (Dxi.VTW)it.M;
				if(BOk.t <= _ma) { it.T(); continue; }

				ind++;
				_ma = BOk.t;
				it.T();
			}				
			return ind;
		}	

		private bool spaceUsageOk;
		private bool ownsOrthSegs;
		private int cachedCount;
		
		/// <summary>
		/// Entry of a D list: k is the coordinate matched by a(double) and C is the term given at
		/// creation.
		/// </summary>
		internal sealed class VTm {
			public double k;
	
			public double C;
			
			public wG X;
		
			public bool E;

			internal VTm(double coord, double term) {
				k = coord;
				C = term;
			}

			public override string ToString() {
				return "c=" + k + "/l=" + C;
			}
		}
	
		/// <summary>
		/// Segment of B or C with owner k and coordinate t. Its span W..cee is set from the two
		/// term ends through the helpers and is fixed afterwards.
		/// </summary>
		internal sealed class VTW {
			public readonly Dz k;
			
			public double t;
			
			public readonly double W;
			
			public readonly double cee;
			
			public Di M;
			
			internal VTW(Dz iExpterm, double qCoord, double termStart, double termEnd) {
				k = iExpterm;
				t = qCoord;
				double buf_termHull = CE.VCO.e(termStart, termEnd, '̔', '̘');
				W = xb.A(termStart, termEnd, 163, 199);
				cee = buf_termHull;
			}
			
			/// <summary>
			/// Only t changes here, and Bs(VTW, double) calls it just before reinserting, so B's
			/// order by t holds.
			/// </summary>
			internal void f(double mCoord) {
				this.t = mCoord;
			}

			public Di a() {
				return M;
			}

			public void a(Di __value) {
				M = __value;
			}
			
			public override string ToString() {
				return "[e="+this.k + 
					"; coord=" + this.t + 
					"; from=" + this.W + 
					"; to=" + this.cee + "]";
			}
		}
	}
}
