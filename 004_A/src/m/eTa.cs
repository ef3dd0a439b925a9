/*
 * Fills force by passing the node's h0 position to dj().Rh.
 */
namespace m {
	internal sealed class eTa : eWL {
		public eea gg(eeJ node, eeR context, eei force) {
			eea edgeForce = context.d().dj();
			edgeForce.Rh(node.h0(), force);
			return force;
		}

		public eTa() {
		}
	}
}
