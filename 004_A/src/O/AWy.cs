/*
 * Acts as an Rt that accepts only AE items, storing values with Y and answering p from the same
 * cA.
 */
namespace O {
	sealed class AWy : Rt {
		private readonly cA values = new cA();
		public override bool Tl(object item) {
			return item is AE;
		}
		public override object p(object item) {
			return this.values.TS(item);
		}
		public void Y(AE edge, object value) {
			this.values.DV(edge, value);
		}
	}
}
