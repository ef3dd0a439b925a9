namespace A {
	/// <summary>
	/// Sums the results of several modifiers into displacement.
	/// </summary>
	internal abstract class BDB : IIB {
		/// <returns> the ZGC instance containing modifiers </returns>
		protected abstract ZGC EC(BFB nodeInfo, WSB graph);



		protected BDB() {
		}



		/// <returns>
		/// the new displacement vector
		/// </returns>
		public virtual YAB PC(BFB nodeInfo, WSB graph, IAB displacement) {
			ZGC modifiers = EC(nodeInfo, graph);

			if (modifiers != null && !modifiers.Q) {
				IAB partial = new QOB();
				for (int i = 0; i < modifiers.Count; i++) {
					IIB modifier = (IIB)modifiers.PB(i);
					// Each modifier gets a cleared scratch vector so results do not accumulate
					// inside partial.
					partial.W();
					displacement.T(modifier.PC(nodeInfo, graph, partial));
				}
				return displacement;
			} else {
				return displacement;
			}
		}
	}
}
