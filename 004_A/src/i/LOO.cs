namespace i {
	/// <summary>
	/// Implementation of <see cref="T:i.LBw" /> that obtains the layout data of nodes and edges from the layout context.
	/// </summary>
	internal sealed class LOO : LBw {

		public override LNL.Ykr Qj(LNL lay, object node) {
			// The casts throw InvalidCastException if a caller passes anything other than a node
			// here or an edge below.
			return lay.YF((NF) node);
		}

		public override LNL.Ykj Qu(LNL lay, object edge) {
			return lay.YF((Lz) edge);
		}
	}
}
