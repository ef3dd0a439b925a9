namespace m {
	///<summary>
	/// Base class for force actions whose actual actions are retrieved per node
	/// from a data provider of the graph.
	///</summary>
	internal abstract class eTp : eTm {
		protected abstract WH II(TK graph);

		protected override WU RM(eeJ node, eeR context) {
			TK graph = context.d().@do();
			WH set = II(graph);
			if (set != null) {
				WU forces = (WU)set.U(node.h8());
				if (forces != null) {
					return forces;
				}
			}
			// Nodes without an entry, or graphs without a provider, use the shared default instead
			// of null.
			return Ti.l;
		}

		protected eTp() {
		}
	}
}
