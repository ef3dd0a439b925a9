namespace r
{
	/// <summary> This is the manager class of the Phase 2 and 3.
	/// It controls the routing and the node and egdge resizing of the graph.
	/// </summary>
	internal sealed class YKP {
		/* basic fields */
		
		/// <summary> Represents the input graph.
		/// </summary>
		private YKd m_graph;
		/// <summary>
		/// Routing is optional; sizing must be set before the run, since it is always called.
		/// </summary>
		private YLY m_routing;
		private YKi m_sizing;

		private bool m_subgraphMode;
		
		/// <summary> The grid size of the nodes.
		/// </summary>
		private int m_gridSize = 3;
		
		/// <summary> Storage for the time needed for the embedding. </summary>
		private int m_embeddingTime;
		
		/// <summary> Storage for the time needed for the routing. </summary>
		private int m_routingTime;
		
		/// <summary> Storage for the time needed for the node resizing. </summary>
		private int m_nodeSizingTime;
		
		/// <summary> Storage for the time needed for resizing the edges. </summary>
		private int m_edgeSizingTime;

		
		public YKP() {
		}
		
		public void a(YKd g) {
			m_graph = g;
		}
		
		public void a(YKi g) {
			m_sizing = g;
		}
		
		public void a(YLY g) {
			m_routing = g;
		}
		
		public int d() {
			return m_gridSize;
		}
		
		public void a(int g) {
			m_gridSize = g;
		}
		
		public bool b() {
			return m_subgraphMode;
		}
		
		public void a(bool g) {
			m_subgraphMode = g;
		}
		
		/// <summary>
		/// Runs the phases in order and writes each node's two degree values into g. The watch is
		/// reset after each measurement so every time covers a single phase. The embedding time
		/// only measures setup here.
		/// </summary>
		public void a(tN g) {
			Yh watch = new Yh();
			YsU uDegree = new YsU(0, m_graph);
			YsU dDegree = new YsU(1, m_graph);
			
			m_embeddingTime = (int) (watch.c());
			watch.j();
			if (m_routing != null) {
				m_routing.kR(m_graph, uDegree, dDegree);
				m_routingTime = (int) (watch.c());
				watch.j();
			}
			
			m_sizing.kS(m_graph, uDegree, dDegree);
			
			m_nodeSizingTime = (int) (watch.c());
			watch.j();
			
			if (m_gridSize != 3) {
				Ysx the_model = new Ysx();
				the_model.a(m_gridSize);
				the_model.kS(m_graph, uDegree, dDegree);
				m_edgeSizingTime = (int) watch.c();
			}
			
			tE nodeCursor = m_graph.p().xh();
			while (nodeCursor.I) {
				tK node = nodeCursor.J;
				
				int topDegree = uDegree.Wn(node).k();
				int leftDegree = dDegree.Wn(node).k();
				
				// Each entry takes its top value from the degree object built with 0 and its left
				// value from the one built with 1.
				g.g(node, new YN(topDegree, leftDegree));
				nodeCursor.X();
			}
			
			// Both degree objects are released after their values have been copied into g.
			dDegree.K();
			uDegree.K();
		}
		
		/// <summary>Returns the time used for embedding.
		/// </summary>
		public int c() {
			return m_embeddingTime;
		}
		
		/// <summary>Returns the time used for routing.
		/// </summary>
		public int e() {
			return m_routingTime;
		}
		
		/// <summary>Returns the time used for node placement.
		/// </summary>
		public int f() {
			return m_nodeSizingTime;
		}
		
		/// <summary>Returns the time used for edge size determination.
		/// </summary>
		public int a() {
			return m_edgeSizingTime;
		}
		
	}
}
