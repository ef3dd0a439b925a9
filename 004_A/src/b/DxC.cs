/*
 * Counts how often each UP of a UK layout has been used, through S, and sorts the UK's entries
 * against their limit L. b lists the entries still below their limit and a lists those that have
 * reached it. X fetches a stored instance for a wG, or builds one and stores it.
 */
using System;

namespace B
{
	internal sealed class DxC {
		
		/// <summary>
		/// Tries the value stored under r first. Otherwise it wraps the UK found under UK.i,
		/// returning null if there is none, and stores the new instance back through UD.m when the
		/// r provider exists.
		/// </summary>
		public static DxC X(wG a) {
			wz f = (wz)(object)a.x.BF(DxC.r);
			DxC eQ = null;
			if(f != null) {
				eQ = (DxC)((DS)f).m(a);
			}
			if(eQ != null) {
				return eQ;
			}

			DS objObsolete = a.x.BF(UK.i);
			if(objObsolete == null) {  return null; } 
			
			UK arch = (UK)objObsolete.m(a);
			if(arch == null) { return null; }

			eQ = new DxC(arch);
			if(f != null) {
				((UD)f).m(a, eQ) ;
			}
			return eQ;
		}
		
		private DxC(UK cwJAP) {
			this.portArch = cwJAP;
			this.partCounts = new UM();
		}
		
		public wR b() {
			wK buf = new wK();
			if(this.portArch != null) {
				wq it = this.portArch.t;
				while( it.M ) {
					UK.Fq vn = (UK.Fq)it.m();
					UP ptVoeArchCw = vn.y;

					System.Nullable<int> ACTUAL_PART = (System.Nullable<int>)partCounts.JB(ptVoeArchCw);
					// An entry is kept when it is uncounted or its count is below L. For example,
					// with L=2 a count of 1 keeps it, while a count of 2 skips it here and makes
					// it appear in a().
					if(ACTUAL_PART != null && vn.L <= wF.E(ACTUAL_PART)) { continue; }
					buf.Add(ptVoeArchCw);
				}
			}
			return buf;
		}

		public wR a() {
			wK buf = new wK();
			if(this.portArch != null) {
				wq it = this.portArch.t;
				while( it.M ) {
					UK.Fq vn = (UK.Fq)it.m();
					UP ptVoeArchCclow = vn.y;
					
					System.Nullable<int> ACTUAL_PART = (System.Nullable<int>)partCounts.JB(ptVoeArchCclow);
					if(ACTUAL_PART == null ) { continue; }
					if(vn.L > wF.E(ACTUAL_PART)) { continue; }
					buf.Add(ptVoeArchCclow);
				}
			}
			return buf;
		}

		public void S(UP a) {
			if(partCounts.Bz(a)) {
				System.Nullable<int> hoj = (System.Nullable<int>)partCounts.JB(a);
				partCounts.T(a, wF.E(hoj) + 1);
				return;
			}
			partCounts.T(a, 1);
		}
		
		internal static readonly object r = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
		
		readonly wS partCounts;
		UK portArch;
	}
}
