/*
 * Supplies AAD's force list for a node from a map the subclass picks through Ju. A missing map or
 * a missing entry yields cZ.F rather than null.
 */
namespace O {
	using hI = ic.YS;

	abstract class AAy: AAD {
		
		protected AAy(): base() {
		}
	
		protected override DZ hu(hM node, oc context) {
			// now check what contents the graph position contains
			yW model = context.d().it();
			Dx ngmodel = Ju(model);
			if(ngmodel == null) {
				return cZ.F;
			}
			DZ list = (DZ) ngmodel.p(node.gx());
			if(list == null) {
				return cZ.F;
			} else {
				return list;
			}
		}
		
		protected abstract Dx Ju(yW model);
	}
}
