/*
 * For every edge whose al() value is 0 or 50, stores algorithm.q() through a(value), replaced by
 * the eeN.J provider's integer for that edge when a provider exists and that integer is positive.
 */
namespace m {
	internal sealed class eTf : eeB {
		eeN algorithm;

		internal eTf(eeN algorithm) : base() {
			this.algorithm = algorithm;
		}

		public void dg(eeR context, eeC graph) {
			WH provider = graph.@do().Pt(eeN.J);
			Wm iter = graph.@do().VA();
			while (iter.Q) {
				Wv edge = iter.M;
				eeC.RFN edgeData = (eeC.RFN)(object)graph.ah(edge);

				if (edgeData.al() == 0.0 || edgeData.al() == 50.0) {
					double value = this.algorithm.q();
					if (provider != null) {
						int providedValue = provider.L(edge);
						if (providedValue > 0) {
							value = providedValue;
						}
					}
					edgeData.a(value);
				}
				iter.L();
			}
		}
	}
}
