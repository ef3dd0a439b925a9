/*
 * Wraps the stage U: before U.nj runs, edges flagged in the map under key l and every edge outside
 * the pa.W list go through graph.z, and each edge from UV.N goes through graph.G. Afterward the
 * hiddenEdges and markedEdges lists go through graph.nf. The edges in hiddenEdges are then set
 * true in an edge map, which d hands to the optional edgeStage before nr releases it.
 */
namespace l {
	public class nQe:pV {
		public static readonly object l="TreeReductionStage#NON_TREE_EDGES_DPKEY";
		private sp edgeStage;
		private object edgeMapKey;
		public override bool nR(pn graph) {
			return true;
		}
		public override void nj(pn graph) {
			// With no map under l no edge is flagged, and only the pa.W list decides which edges
			// go into hiddenEdges.
			DD eds=graph.nO(l);
			De markedEdges=new De();
			if(eds!=null) {
				Di edges=graph.EC();
				while(edges.r) {
					if(eds.K(edges.T)) {
						graph.z(edges.T);
						markedEdges.Add(edges.T);
					}
					edges.e();
				}
			}
			De directedEdges=UV.N(graph);
			De otherEdges=pa.W(graph);
			De hiddenEdges=new De(graph.EC());
			hiddenEdges.n((Dy)otherEdges);
			Di cursor=directedEdges.u();
			while(cursor.r) {
				// The edges added to connect the graph are removed before the core layout runs.
				graph.G(cursor.T);
				cursor.e();
			}
			cursor=hiddenEdges.u();
			while(cursor.r) {
				graph.z(cursor.T);
				cursor.e();
			}
			U.nj(graph);
			cursor=hiddenEdges.u();
			while(cursor.r) {
				graph.nf(cursor.T);
				cursor.e();
			}
			cursor=markedEdges.u();
			while(cursor.r) {
				graph.nf(cursor.T);
				cursor.e();
			}
			hiddenEdges.t(markedEdges);
			Ds edgeMap=graph.EM();
			cursor=hiddenEdges.u();
			while(cursor.r) {
				edgeMap.Q(cursor.T,true);
				cursor.e();
			}
			d(graph,edgeMap);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nr(edgeMap);
		}
		protected virtual void d(pn graph,Ds edgeMap) {
			// Without edgeStage nothing else runs here, though nj still releases the edge map.
			if(edgeStage==null) {
				return;
			}
			DD da=null;
			// A provider already registered under edgeMapKey is saved and put back after edgeStage
			// finishes, so the temporary map does not stay in its place.
			if(edgeMapKey!=null) {
				da=graph.nO(edgeMapKey);
				graph.X(edgeMapKey,(DD)edgeMap);
			}
			if(edgeStage is nQe.MarkedEdgeStage) {
				((nQe.MarkedEdgeStage)edgeStage).edgeMap=edgeMap;
			}
			edgeStage.nj(graph);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nb(edgeMapKey);
			if(da!=null) {
				graph.X(edgeMapKey,da);
			}
		}
		public virtual sp Q {
			get {
				return edgeStage;
			}
			set {
				edgeStage=value;
			}
		}
		public virtual object EdgeMapKey {
			get {
				return edgeMapKey;
			}
			set {
				edgeMapKey=value;
			}
		}
		/// <summary>
		/// Returns a new MarkedEdgeStage without assigning it to Q.
		/// </summary>
		public virtual sp I() {
			return new nQe.MarkedEdgeStage();
		}
		internal sealed class MarkedEdgeStage:sp {
			internal DD edgeMap;
			public bool nR(pn graph) {
				return true;
			}
			public void nj(pn graph) {
				// Each edge the map flags true is passed to sU.v; with no map set nothing happens.
				if(edgeMap!=null) {
					Di edges=graph.EC();
					while(edges.r) {
						if(edgeMap.K(edges.T)) {
							sU.v(graph,edges.T);
						}
						edges.e();
					}
				}
			}
		}
	}
}
