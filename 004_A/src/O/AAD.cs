/*
 * Abstract force that sums several forces: hu supplies them for the node, and W adds each result
 * into res.
 */
namespace O {
	using hI = ic.YS;

	internal abstract class AAD: oy {

		private AxD buffer;

		public AAD() {
			buffer = new Axy();
		}

		protected abstract DZ hu(hM edge, oc context);

		public virtual AxA W(hM edge, oc context, AxD res) {
			DZ list = hu(edge, context);
			if(list != null && !list.d) {
				for(int i = 0; i < list.S; i++) {
					oy force = (oy) list.W(i);
					// Cleared before each force so no result carries into the next.
					buffer.MG();
					res.JT(force.W(edge, context, buffer));
				}
			}
			return res;
		}
	}
}
