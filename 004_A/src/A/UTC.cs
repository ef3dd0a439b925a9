namespace A {
/// <summary>
/// Assigns to every cell (<see cref="T:A.PW"/>) the list of nodes whose minimal
/// node distance area, enlarged by the node insets (<see cref="T:A.CJE"/>),
/// overlaps the cell.
/// The nodes are determined during the update pass as an instance of the inner
/// class <see cref="T:A.UTC.NodeEntry"/> is put into every collision cell.
/// </summary>
internal class UTC : RG {
	public UTC() : base() {
	}
	public override void ME(AW data, OG settings) {
		base.ME(data, settings);
		FZE layout = data.K;
		double distance = data.V.GF;
		// Without a positive distance and without any insets, no area reaches past a node, so
		// nothing is registered.
		if (distance > 0 || CJE.I(layout)) {
			REE nodes = layout.IS();
			while (nodes.O) {
				KSE node = nodes.RE;
				AY bounds = layout.PN(node);
				CJE insets = CJE.Z(layout, node);
				// Nodes with neither a distance nor insets are skipped even when other nodes have
				// insets.
				if (distance > 0 || !CJE.P.Equals(insets)) {
					AY area = new AY(bounds.KS-distance-insets.T, bounds.FS-distance-insets.L, bounds.HE+2*distance+insets.T+insets.K, bounds
						.UE+2*distance+insets.L+insets.R);
					JE.GE(area, new UTC.NodeEntry(node));
				}
				nodes.G();
			}
		}
	}
	public override void QE(PW cell) {
		DBE entries = JE.W(cell);
		DBE covering = JE.OE(cell);
		IES closeNodes = new IES();
		HG iterator = entries.HE();
		while (iterator.I) {
			SW entry = (SW)iterator.Z();
			if (entry.T is NodeEntry) {
				KSE node = ((NodeEntry)entry.T).Node;
				// Nodes that cover the cell are removed; only nodes whose outer ring reaches the
				// cell count as close.
				if (!covering.Contains(node)) {
					closeNodes.M(node);
				}
			}
		}
		cell.V(EW.P, closeNodes);
	}
	/// <summary>
	/// The instance put into the cells of the minimal node distances maps.
	///</summary>
	private class NodeEntry {
		internal readonly KSE Node;
		internal NodeEntry(KSE node) : base() {
			this.Node = node;
		}
	}
}
}
