/*
 * Keeps per-node and per-edge records for graph h in two maps taken from the graph, creating each
 * record on first access. X hands both maps back to the graph. Many readers first replace an edge
 * that U.R reports with U.H(edge); setters and flag readers store under the edge exactly as given.
 * The edge slot M holds one value, and the flags J, B and X record which typed reader may return
 * it. Edge lists on nodes can be edited in place and used to sort each node's edges. The remaining
 * methods print debug listings.
 */
using System.Collections;
using System.IO;

namespace l{
	internal sealed partial class FJF{
	
		internal zaldaNia.jalsaTro.Algorithms.Graph h;
		internal FJb U;
		private FJu router;
		private uc nodeData;
		private ug edgeData;
		private readonly Fti resolver;

 		public FJF(uM g, FJu sr){
 			resolver=new EdgeResolver(this);
 			h=g;
 			router=sr;
 			nodeData = g.OK();
 			edgeData=g.Ot();
 		}

 		[System.Runtime.CompilerServices.SpecialName]
 		public FJb l(){
	 		return U;
 		}
 		
 		[System.Runtime.CompilerServices.SpecialName]
 		public void a(FJb b){
	 		U=b;
 		}
 		
		/// <summary>
		/// Frees all resources held by this instance.
		/// </summary>
 		public void X() {
	 		// Returns the maps obtained in the constructor; records must not be read after this.
	 		h.ww(nodeData);
	 		h.wt(edgeData);
 		}
 
 		[System.Runtime.CompilerServices.SpecialName]
 		public FJu e(){
	 		return router;
 		}

 		[System.Runtime.CompilerServices.SpecialName]
 		public zaldaNia.jalsaTro.Algorithms.Graph d(){
	 		return h;
 		}

 		public bool O(Fz s) {
	 		return U.R(s);
 		}

 		public void BY(Fz m, bool v) {
	 		((Fuv)U).eU(m,v);
 		}

		public FWd X(Fz v) {
	 		return U.P(v);
		}

		public Fz E(Fz e) {
	 		return U.H(e);
		}

		public void BA(Fz e, Fz c) {
	 		U.u(e, c);
		}

		public FWl K() {
	 		return U.P();
		}
		
		public void At() {
	 		((Fuv)U).a(resolver);
		}

		/// <summary>
		/// X is set to whether yi is non-null and J is cleared, so R returns yi while TI returns
		/// null.
		/// </summary>
		public void Be(Fz w, uW yi) {
		    if (yi == null) {
		        Be(w, false);
		    } 
		    else {
		        Be(w, true);
		    }
			GetEdgeData(w).J=false;
	 		GetEdgeData(w).M=yi;
 		}

		/// <summary>
		/// Returns M only when flag X is set, which Be(Fz, uW) controls. BM clears X, so R then
		/// yields null.
		/// </summary>
		public uW R(Fz u) {
			if(U.R(u)) {
				u=U.H(u);
			}
			if(!TB(u)) {
				return null;
			}
			return (uW)GetEdgeData(u).M;
 		}

		public void BY(Fz c, Fz b) {
    		GetEdgeData(c).D=b;
		}

		public Fz Q(Fz a) {
			if(U.R(a)) {
				a=U.H(a);
			}				
			return GetEdgeData(a).D;
		}

		/// <summary>
		/// Reads the edge stored under b by BY, then returns that edge's list through R; null when
		/// nothing is stored.
		/// </summary>
		public uW N(Fz b) {
			if(U.R(b)) {
				b = U.H(b);
			}
			Fz c = Q(b);
			if(c == null) {
				return null;
			}
			return R(c);
 		}

		/// <summary>
		/// Steps from the edge's FJ entry with i() and returns its M; hh does the same with J().
		/// Both give null when either link is missing.
		/// </summary>
		public Fz hO(Fz c) {
			if(U.R(c)) {
				c = U.H(c);
			}
			FJ w=GetEdgeData(c).v;
			if(w == null) {
				return null;
			}
			w = w.i();
			if(w == null) {
				return null;
			}
			return (Fz)w.M;	
		}

		public Fz hh(Fz c) {
			if(U.R(c)) {
				c = U.H(c);
			}
			FJ ak=GetEdgeData(c).v;
			if(ak == null) {
				return null;
			}
			ak = ak.J();
			if(ak == null) {
				return null;
			}
			return (Fz)ak.M;	
		}

		public void Be(Fz b,Fz c) {
			GetEdgeData(b).K=c;
		}

		public Fz oZ(Fz a) {
			if(U.R(a)) {
				a=U.H(a);
			}				
			return GetEdgeData(a).K;
		}

		public void Be(Fz a, FJ b) {
			GetEdgeData(a).v=b;
		}

		public FJ Tp(Fz a) {
			return GetEdgeData(a).v;
		}

		public void hc(Fz a) {
			GetEdgeData(a).N=true;
		}

		public bool TY(Fz a) {
			return GetEdgeData(a).N;
		}

		public void hp(Fz a) {
			GetEdgeData(a).chs=true;
		}

		public bool hk(Fz a) {
			return GetEdgeData(a).chs;
		}

		public void TA(Fz a) {
			GetEdgeData(a).W=true;
		}

		public bool Te(Fz a) {
			return GetEdgeData(a).W;
		}

		public void hL(Fz a) {
			GetEdgeData(a).P=true;
		}

		public bool TM(Fz a) {
			return GetEdgeData(a).P;
		}

		public void hG(Fz a) {
			GetEdgeData(a).r=true;
		}

		public bool hi(Fz a) {
			return GetEdgeData(a).r;
		}

		public void Be(Fz a, bool b) {
			GetEdgeData(a).X=b;
		}

		public bool TB(Fz a) {
			return GetEdgeData(a).X;
		}

		public void BA(Fz a, bool b) {
			GetEdgeData(a).J=b;
		}

		public bool hX(Fz a) {
			return GetEdgeData(a).J;
		}

		/// <summary>
		/// J marks M as an edge for TI. B and X are cleared so hE and R return null for this
		/// record.
		/// </summary>
		public void BM(Fz a, Fz b) {
    		if(b == null) {
				GetEdgeData(a).J = false;
    		} 
    		else {
				GetEdgeData(a).J=true;
			}
			GetEdgeData(a).B=false;
			GetEdgeData(a).X=false;
			GetEdgeData(a).M=b;
		}

		public Fz TI(Fz a) {
			if (!GetEdgeData(a).J) {
				return null;
			} 
			return (Fz)GetEdgeData(a).M;
		}

		public void BM(Fz a, bool b) {
			GetEdgeData(a).B=b;
		}

		public bool hT(Fz a) {
			return GetEdgeData(a).B;
		}

		/// <summary>
		/// Sets B when b is non-null and clears J, but leaves X as it was.
		/// </summary>
		public void BA(Fz a, uW b) {
    		if(b == null) {
				GetEdgeData(a).B = false;
    		} 
    		else {
				GetEdgeData(a).B=true;
			}
			GetEdgeData(a).J=false;
			GetEdgeData(a).M=b;
		}

		public uW hE(Fz a) {
    		if (!GetEdgeData(a).B) {
	    		return null;	
    		} 
    		return (uW)GetEdgeData(a).M;
 		}

 		/// <summary>
 		/// Counter cht starts at 0 in a new record; hR and TC move it by one, and Be(Fz, int)
 		/// overwrites it.
 		/// </summary>
 		public void hR(Fz a) {
    		GetEdgeData(a).cht++;
		}

		public void TC(Fz a) {
	    	GetEdgeData(a).cht--;
		}

		public void Be(Fz a, int b) {
    		GetEdgeData(a).cht=b;
		}

		public int Tj(Fz a) {
			return GetEdgeData(a).cht;
		}

 		/// <summary>
 		/// Looks up the record and creates an empty one on a miss, so every getter yields a default
 		/// (false, null or 0) for unknown edges.
 		/// </summary>
 		EdgeData GetEdgeData(Fz b){
			EdgeData a = (EdgeData)edgeData.U(b);
			if(a == null) {
				a=CreateEdgeData();
				edgeData.S(b,a);
			}
			return a;
		}

		EdgeData CreateEdgeData(){
			return new EdgeData();
		}

		public uW oZ(uA b) {
			return GetNodeData(b).K;
		}
			
		public void BA(uA b, uW c) {
			GetNodeData(b).K=c;
		}
			
		public void BA(uA b, Fz c) {
			uW k = oZ(b);
			k.Remove(c); 
		}
			
		/// <summary>
		/// Places d at the position f.t reports for c in the outer list; P does the same through
		/// f.f, and YU also removes c, replacing it.
		/// </summary>
		public void R(uA b, Fz c, Fz d) {
			uW f=oZ(b);
			f.X(d, f.t(c));		
		}

 		public void P(uA b, Fz c, Fz d) {
	 		uW f=oZ(b);
	 		f.f(d, f.t(c));		
 		}

 		public void YU(uA b, Fz c, Fz d) {
	 		uW f=oZ(b);
	 		f.X(d, f.t(c));
	 		f.Remove(c);
 		}
			
 		public uW TM(uA b) {
	 		return GetNodeData(b).X;
 		}
			
 		public void Be(uA b, uW c) {
	 		GetNodeData(b).X=c;
 		}
 		
 		public void Be(uA b, Fz c) {
			uW l=TM(b);
			l.Remove(c);
 		}
			
 		/// <summary>
 		/// Same three edits as R, P and YU, applied to the inner list from TM.
 		/// </summary>
 		public void X(uA b, Fz c, Fz d) {
			uW f=TM(b);
			f.X(d, f.t(c));		
 		}

 		public void N(uA b, Fz c, Fz d) {
			uW f=TM(b);
			f.f(d, f.t(c));		
 		}

 		public void O(uA b, Fz c, Fz d) {
	 		uW f=TM(b);
	 		f.X(d, f.t(c));
	 		f.Remove(c); 
 		}
			
 		/// <summary>
 		/// Field p is a state: 0 when the record is created, 1 after Te, 2 after TC. TY, Tj and TI
 		/// test for those values.
 		/// </summary>
 		public void Te(uA a) {
    		GetNodeData(a).p=1;
 		}

 		public bool TY(uA a) {
    		return GetNodeData(a).p == 1;
 		}

 		public bool Tj(uA a) {
    		return GetNodeData(a).p == 0;
 		}

 		public void TC(uA a) {
    		GetNodeData(a).p=2;
 		}

 		public bool TI(uA a) {
    		return GetNodeData(a).p == 2;
 		}

 		public int Tp(uA a) {
    		return GetNodeData(a).p;
 		}

 		public void BY(uA a, uW b) {
    		GetNodeData(a).w=b;
 		}

 		public uW TB(uA a) {
    		return GetNodeData(a).w;
 		}

		/// <summary>
		/// New records get empty inner and outer lists, so list edits never meet null lists.
		/// </summary>
		TyT GetNodeData(uA b) {
			TyT a=(TyT)nodeData.U(b);
			if (a == null) {
				a = new TyT();
	    		a.X=new uW();
	    		a.K=new uW();
	    		a.p=0;
	    		a.w=null;
	    		nodeData.S(b,a);
			}
			return a;
		}	        

		public void Av() {
			uY gt=h.OF();
			while (gt.l) {
				Tx(gt.t);
				gt.D();
			}
		}

		public void AX() {
			uY gt=h.OF();
			while (gt.l) {
				TA(gt.t);
				gt.D();
			}
		}

		/// <summary>
		/// Joins the inner edges and then the outer edges into one list and hands h.i a TyO
		/// comparer that ranks edges by their place in that list.
		/// </summary>
		public void TA(uA h){
			uW bxh=new uW();
			bxh.p((Fp)TM(h).Q());
			bxh.p((Fp)oZ(h).Q());
			h.i(new TyO(bxh));
		}
		
        /// <summary>
        /// Removes paramsIn from U.l, then calls Yk for c and for its partner E(c). Both calls
        /// share one flag array sized h.U, so flags set by the first call are seen by the second.
        /// </summary>
        public FWd[] Be(FWd paramsIn, Fz c){
			U.l.Remove(paramsIn);
			FWd[] result=new FWd[2];
			bool[] b=new bool[h.U];
			result[0]=((Fuv)U).Yk(c,resolver,b);
			result[1]=((Fuv)U).Yk(E(c),resolver,b);
			return result;
		}
				
		public void Ay() {
			uY xs=h.OF();
			while (xs.l) {
				uA v = xs.t;
				FeM.X<TextWriter,string>(Fg.D('\u039c',976),MY.c<object,object,object>("\nNode [",v,"]: ",276,'\u0169'),'\u0005',91);
				uF vs = v.l();
				while (vs.l) {
					Fg.D('\u0383',975).WriteLine(string.Concat("\t",vs.W));
					vs.D();
				}
				xs.D();
			}
		}
 		
 		public void Af() {
			FeM.X<TextWriter,string>(Fg.D('\u03e2',942),"\nEdgeorders: \n-----------",'\u0099',199);
			uY Hh = h.OF();
			while (Hh.l) {
				uA i=Hh.t;
				FeM.X<TextWriter,string>(Fg.D('\u001b',87),MY.c<object,object,object>("\nNode [",i,"]: ",364,'\u0111'),'\u01d8',390);
				Fg.D('`',44).WriteLine("Inner edges: ");
				PrintEdges(TM(i));
				System.Console.Out.WriteLine("Outer edges: ");
				PrintEdges(oZ(i));
				Hh.D();
			}
 		}

 		public void Ac() {
			uY cI=h.OF();
			while (cI.l) {
				uA d=cI.t;
				FeM.X<TextWriter,string>(Fg.D('\u020d',577),MY.c<object,object,object>("\nNode [",d,"]: ",300,'\u0151'),'\u0168',310);
				FeM.X<TextWriter,string>(Fg.D('\u01d3',415),"Outedges: ",'\u020f',593);
				uF f = d.l();
				while (f.l) {
					TextWriter writer = Fg.D('\u00a5',233);
					object[] parts = {"\t",f.W,"\t",Q(f.W)};
					writer.WriteLine(string.Concat(parts));
					f.D();
				}
				cI.D();
			}
		}
			
 		private void PrintEdges(uW edges) {
	    	uF pp = edges.Q();
			while (pp.l) {
				Fg.D('\u035d',785).WriteLine(MY.c<object,object,object>(pp.W,"\t",Q(pp.W),758,'\u028b'));
				pp.D();
			}
		}
		
 		public void Ag() {
			FeM.X<TextWriter,string>(Fg.D('\u02f1',701),"\nFaces: \n------",'?',97);
			FWl io=U.P();
			while (io.l) {
				Fg.D('\u02fe',690).WriteLine(io.hd());
				io.D();
			}
		}

        /// <summary>
        /// Adapter that lets U call back into the owner's Tx through the Fti interface.
        /// </summary>
        private sealed class EdgeResolver:Fti{
	        private readonly FJF owner;

	        public EdgeResolver(FJF ps) {
		        owner=ps;
	        }
	        
	        public Fz De(Fz h){
		        return owner.Tx(h);
	        }
		}

        private sealed class EdgeData:Fuv.Trc{
	        internal object M;
	        internal Fz D;
	        internal Fz K;
	        internal FJ v;
	        internal bool N;
	        internal bool chs;
	        internal bool W;
	        internal bool P;
	        internal bool r;
	        internal bool X;
	        internal bool J;
	        internal bool B;
	        internal int cht;
 		}

	    private sealed partial class TyT{
   			internal int p;  
  		}

        internal sealed partial class TyO:IComparer{
			internal TyO(uW b){
				D=b;
			}

     		/// <summary>
     		/// Both arguments must be edges; their order follows their indexes in D, the list built
     		/// in TA.
     		/// </summary>
     		public int Compare(object b, object c){
	     		Fz bbb = (Fz) b; Fz ccc = (Fz) c;
	     		return Fr.j(D.IndexOf(bbb),D.IndexOf(ccc));
     		}
		}
	}
}
