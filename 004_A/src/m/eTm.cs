namespace m {
	/// <summary>
	/// Base class of force actions that are applied to nodes.
	/// </summary>
	internal abstract class eTm : eWL {
		eei tempForce;

		/// <summary>
		/// Returns the force actions to apply for a source node in the given context.
		/// </summary>
		protected abstract WU RM(eeJ node, eeR context);

		public virtual eea gg(eeJ sourceNode, eeR graphLayoutContext, eei forceVector) {
			WU forcesSet = RM(sourceNode, graphLayoutContext);
			if (forcesSet != null && !forcesSet.k) {
				for (int i = 0; i < forcesSet.u; i++) {
					eWL action = (eWL)forcesSet.I(i);
					// The scratch vector is reset before each sub-action, so values from one
					// action never leak into the next.
					tempForce.RK();
					forceVector.aJ(action.gg(sourceNode, graphLayoutContext, tempForce));
				}
			}
			return forceVector;
		}

		public eTm() : base() {
			this.tempForce = new eWT();
		}
	}
}
