/*
 * Runs the base eT with an edge cost map in which every edge costs 1, except the partners of edges
 * gathered from the traversal tree, which cost 50000. The partition data and the traversal must be
 * set through the two a methods before eT runs.
 */
namespace l{
	internal sealed partial class FWM : FWr{
	
        public override void eT() {
	        ug costs = v.p().Ot();
	        uF edges = v.p().Oi();
	        while (edges.l) {
	            Fz edge = edges.W;
	            costs.G(edge, 1);
	            edges.D();
	        }

	        uF collected = CollectEdges().Q();
	        while (collected.l) {
	            Fz edge = collected.W;
	            costs.G(v.oB(edge), 50000);
	            collected.D();
	        }

            // The costs must be handed over before base.eT reads them, and are released only after
            // it returns.
            a((Fs)costs);
            base.eT();

	        v.p().wt(costs);
        }

		uW CollectEdges() {
			TUF eo=new TUF(this);
			FJY.v(eo,traversal);
			return eo.x;
		}
	        
		[System.Runtime.CompilerServices.SpecialName]
		public void a(FJF b){
			partitionData=b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(FJu b){
			traversal=b;
		}

        private FJF partitionData;
        private FJu traversal;

        private sealed partial class TUF:FWs{
			readonly FWM owner;
			
			/// <summary>
			/// Skips nodes where ix or iw holds; every other node is treated as an FJg, and all
			/// edges in its graph node's w list are collected.
			/// </summary>
			public void oV(FWz b){
				if(b.ix()){
					return;
				} 
				if(b.iw()){
					return;
				} 
				FJg d=(FJg)(object)b;
				uA nw=d.a();
				uF gH=owner.partitionData.TB(nw).Q();
				while(gH.l){
					Fz gT=gH.W;
					x.Add(gT);
					gH.D();
				}
			}
			
			public TUF(FWM d){
				owner=d;
				x=new uW();
			}
		}
	}
}
