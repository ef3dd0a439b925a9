/*
 * Orders DA objects by the T value that map holds for the node each one's m returns for anchor;
 * smaller T sorts first and equal values give 0.
 */
namespace O {
	sealed class AWc : System.Collections.IComparer {
		private readonly ag anchor;
		private readonly Dx map;
		public AWc(ag node, Dx nodeMap) {
			this.anchor = node;
			this.map = nodeMap;
		}
		public int Compare(object x, object y) {
			DA first = (DA) x;
			DA second = (DA) y;
			ag firstNode = first.m(anchor);
			ag secondNode = second.m(anchor);
			// Each lookup result is cast to cW.Ku and its e() to cW.Kx, so an entry stored with
			// another type throws InvalidCastException.
			cW.Ku firstEntry = (cW.Ku) map.p(firstNode);
			cW.Ku secondEntry = (cW.Ku) map.p(secondNode);
			double firstValue = ((cW.Kx)firstEntry.e()).T;
			double secondValue = ((cW.Kx)secondEntry.e()).T;
			if (firstValue < secondValue) {
				return -1;
			} else if (firstValue > secondValue) {
				return 1;
			} else {
				return 0;
			}
		}
	}
}
