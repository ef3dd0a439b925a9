/*
 * Supplies BDB's modifier list for a node from the map that UC finds on the layout graph. Falls
 * back to FSM.cdw when there is no map or no entry.
 */
namespace A {
	internal abstract class MDB : BDB {

		/// <summary>
		/// Abstract finder method.
		/// </summary>
		protected abstract GCC UC(OFC graph);

		protected MDB() {
		}



		protected override ZGC EC(BFB nodeInfo, WSB graph) {
			OFC layoutGraph = graph.O().HC();
			GCC map = UC(layoutGraph);
			if (map == null) {
				return FSM.cdw;
			}
			ZGC modifiers = (ZGC)map.F(nodeInfo.AC());
			if (modifiers == null) {
				return FSM.cdw;
			}
			return modifiers;
		}
	}
}
