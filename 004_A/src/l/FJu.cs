/*
 * Builds FJg tree nodes and records, in map u, which tree node belongs to each graph node, so a
 * can look them up later. TD sets the root R, making an empty node when given null.
 */
namespace l{
	internal sealed class FJu: Ftg{
		protected zaldaNia.jalsaTro.Algorithms.Graph L;
		protected us u;
		
		public FJu() {
			u=new Yg();
		}

		public FJu(zaldaNia.jalsaTro.Algorithms.Graph graph):this() {
			a(graph);
		}

		public void f() {
		}
			
		public FJg BB(FJg h, uA d) {
			return this.l(h,null,d);
		}
			
		/// <summary>
		/// Only nodes built with a non-null graph node are registered; the root from TD(null) is
		/// not.
		/// </summary>
		public FJg l(FJg c,Ft e,uA d) {
			FJg f=new FJg(c,e,d);
			if(d != null) {
			    BB(d,f);
			}
			return f;				
		}

		public void t() {
			R=null;
		}
		
		public void w() {
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(zaldaNia.jalsaTro.Algorithms.Graph b) {
			L=b;
		}

		public void TD(FJg b) {
			if(b==null){
				R=l(null,null,null);
			} 
			else{
				R=b;
			}
		}

		public void BB(uA b, FJg d) {
	    	u.W(b,d);
		}

		public FJg a(uA b) {
	    	return (FJg)u.xq(b);
		}

		public uA a(FJg b) {
			return b.a();
		}

		public override string ToString(){
			return FJx.K(this);
		}
			
		/// <summary>
		/// Walks the cursor from u.xq() and calls e on it for each entry whose node has a null N.
		/// </summary>
		public void y() {
			up b=((un)u.xq()).x();
			while (b.J) {
				uA h=(uA)b.M();
				if(h.N == null) {
					b.e();
				}
			}
		}
	}
}
