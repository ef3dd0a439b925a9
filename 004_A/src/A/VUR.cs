/*
 * Layers a graph from fixed integer ids read from the provider under RL, closing the gaps between
 * ids, and then reverses edges that point upward.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;


namespace A
{
	public class VUR : USR,ISR {
		public VUR() {
		}
		public static readonly object RL = "y.layout.hierarchic.GivenLayersLayerer.LAYER_ID_KEY";

		public virtual int MG(Graph graph, BXR layerIds, EXR layers) {
			if (graph.SA) {
				return 0;
			}

			VAR[] nodes = graph.OA();
			MWR.T(nodes, MWR.W(layerIds));
			int firstId = layerIds.F(nodes[0]);
			int previousId = firstId;
			int offset = firstId;

			// For ids arriving as 3, 3, 5, 9, the offset starts at 3, grows by 1 at 5 and by 3 at
			// 9, which gives layers 0, 0, 1, 2 and a count of 3.
			for (int i = 0; i < nodes.Length; i++) {
				int id = layerIds.F(nodes[i]);
				if (id - previousId > 1) {
					offset += id - previousId - 1;
				}
				layers.P(nodes[i], id - offset);
				previousId = id;
			}

			return previousId - offset + 1;
		}


		public virtual int AC(JCR graph, KRR layers, YXR reversedEdges) {

			if (graph.SA) {
				return 0;
			}

			BXR layerIds = graph.IR(RL);
			if (layerIds == null) {

				throw new ArgumentException("Given graph does not yield LAYER_ID_KEY DataProvider");
			}


			int result = MG(graph, layerIds, layers);
			reversedEdges.RA(NSR.L(graph, layers));
			return result;
		}

		public virtual void VC(JCR graph, HTR layout, ETR data) {
			new VOR(this).VC(graph, layout, data);
		}
	}
}
