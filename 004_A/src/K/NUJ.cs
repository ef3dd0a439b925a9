/*
 * Logs SSP compaction headings and runs P on vertical, then horizontal data; h stores a position
 * shift first and only then aborts once the shift passes 100000.
 */
using System;

namespace K {
	sealed partial class NUJ : NUY {
		public void sV(NUd layoutGraph, NIU sspcData, NIU prevCandsData) {
			AL.H(this, 3, "SSP Compaction");
			AL.H(this, 3, "Vertical: ");
			P(sspcData);
			AL.H(this, 3, "Horizontal: ");
			P(prevCandsData);
		}
		public void h(NIU sspcData, AH x, AW node, double posDelta) {
			x.L(node, posDelta);
			if (posDelta > 100000) throw new System.Exception("Compaction did not terminate ...");
		}
		internal static double H(double value, char key1, char key2) {
			return System.Math.Abs(value);
		}
	}
}
