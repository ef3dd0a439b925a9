/*
 * Orders graph nodes in rounds. Positions taken from the edge map are queued. A position whose F()
 * holds adds its node S() to p_reihenfolge directly. Any other position sets up the bus and runs
 * the inherited RYS ordering, and the positions of the nodes it yields are queued in turn.
 */
namespace A {
	using zaldaNia.jalsaTro.Algorithms;
	
	internal class KYS : RYS {
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private GYS edgeMap;
		
		private BUS segmentBus;
		
		public KYS(zaldaNia.jalsaTro.Algorithms.Graph p_graph, GYS p_edgeToNode) {
			graph = p_graph;
			edgeMap = p_edgeToNode;
		}
		
		
		public override void Q(VSE p_reihenfolge) {
			BUS bus = new BUS(graph, edgeMap);
			bus.P();
			//... und aufsplitten.
			bus.I();
			
			MBE inqueue = new MBE();
			VSE read = new VSE();
			
			KDC adjList = new KDC(graph);
			
			bus.T();
			inqueue.EE(edgeMap.F());
			
			while (!inqueue.G) {
				BOS bendingBusCusor = (BOS) inqueue.BE();
				if (bendingBusCusor.F()) {
					p_reihenfolge.I(bendingBusCusor.S());
					continue;
				}
				
				bus.S(bendingBusCusor);
				
				adjList.Z();
				
				read.Clear();
				
				// Re-sizes the inherited RYS arrays and lists to the graph's current BS before
				// each inherited run.
				Z(graph);
				base.Q(read);
				
				REE it = read.OS();
				it.EE();
				while (it.O) {
					inqueue.EE(edgeMap.S(it.RE));
					it.W();
				}
				
				adjList.D();
				
				bus.P(bendingBusCusor);
			}
			bus.L();
			
			bus.S();
			bus.V();
		}
	}
}
