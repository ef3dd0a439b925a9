/*
 * Casts a node or edge entity and passes it to the structure's aO overload.
 */
namespace m {
	internal sealed class eTJ : eWN {
		public override eeC.RFp Rt(eeC structure, object entity) {
			return structure.aO((WC)entity);
		}

		public override eeC.RFN Re(eeC structure, object entity) {
			return structure.aO((Wv)entity);
		}

		public eTJ() {
		}
	}
}
