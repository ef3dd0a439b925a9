namespace m {
	///<summary>
	/// Assigns a force whose components are drawn from the interval [-1, 1].
	///</summary>
	internal sealed class eTR : eWL {

		public eea gg(eeJ node, eeR context, eei vector) {

			// Each component is drawn independently, giving a jitter inside the unit cube.
			vector.gu(context.j().j(-1.0, 1.0), context.j().j(-1.0, 1.0),
			          context.j().j(-1.0, 1.0));

			return vector;
		}

		public eTR() {
		}
	}
}
